/*
 * Singleton that loads each effect prefab once into a dictionary keyed by TYPE and spawns copies
 * on request. Create instantiates the prefab, parents it under the Effects child and places it at
 * the parameter's start position. When the copy carries an EffectBase, Create hands that component
 * the EffectParam before initialising it. Keeping live effects under that one folder lets SetPause
 * reach them by walking its children.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Parameter bundle given to EffectBase.SetParam; the parameterless constructor leaves both
/// positions zero and sets no handler.
/// </summary>
public class EffectParam {
	public Vector3 start_pos;
	public Vector3 target_pos;
	public OnCompleteEffect complete_handler;
	public int complete_handler_arg1;
	public string complete_handler_arg2;
	
	public EffectParam() { }
	public EffectParam(Vector3 start, Vector3 target) {
		start_pos = start;
		target_pos = target;
		complete_handler = null;
	}
	
	public EffectParam(Vector3 start, Vector3 target, OnCompleteEffect complete, int arg1 = 0, string arg2 = "") {
		this.start_pos = start;
		this.target_pos = target;
		// += on the still-null field just stores complete.
		this.complete_handler += complete;
		this.complete_handler_arg1 = arg1;
		this.complete_handler_arg2 = arg2;
	}
}

/// <summary>
/// Completion callback type; it receives the two arguments stored in EffectParam.
/// </summary>
public delegate void OnCompleteEffect(int arg1, string arg2);

public class EffectManager : EL_Singleton<EffectManager> {
	public enum TYPE {
		PUZZLE_BLUE,		              // ブルー・・・属性が変わるときに床に表示される。
		PUZZLE_HIT_SP,	              // SP加算エフェクト
		
		PUZZLE_TRAIL_AGL,	              // 床に延びる、ブルー軌跡
		PUZZLE_TRAIL_ATK,	              // 床に延びる、レッド軌跡
		PUZZLE_TRAIL_STA,	              // 床に延びる、グリーン軌跡
		PUZZLE_TRAIL_TIME,	            // 床に延びる、オレンジ軌跡
		PUZZLE_TRAIL_SP,	              // Waterドロップが指でつながるとき発生されるエフェクト 

		BATTLE_BOLT,		              // ボルト発射エフェクト
		BATTLE_BOLT_HIT,	          // ボルトヒットエフェクト
		BATTLE_SLASH05,	              // ナイトの通常混継時エフェクト
		BATTLE_BISHOP_ATTACK,		// ビショップ攻撃エフェクト
		BATTLE_RUN,
		BATTLE_DEAD,		              // 敵の死亡エフェクト
		BATTLE_CURE,		              // ビショップのキュアエフェクト
		BATTLE_CURE_SP,		        // SPキュア発生時エフェクト
		BATTLE_AURA,		              // ナイト スキルエフェクト
		BATTLE_FIRE_ATTACK,		    // 火属性 攻撃時エフェクト
		BATTLE_ICE_ATTACK,		      // 氷属性 攻撃時エフェクト
		BATTLE_THUNDER_ATTACK,		  // 電撃属性 攻撃時エフェクト
		UI_CLASS_CHANGE,		            // 職業変化エフェクト
		
		
		/// <summary>
		/// Count of effect types; it has no dictionary entry, so passing it to Create throws
		/// KeyNotFoundException.
		/// </summary>
		MAX_NUM
	}
	
	private Camera		effectCamera;	// エフェクトが使用するカメラ

	private Transform	effectFolder;	// エフェクトの表示用フォルダ

	/// <summary>
	/// Filled only in Initialize; a path that fails to load leaves a null value under its key.
	/// </summary>
	public Dictionary<TYPE, GameObject> 	m_EffectPrefabs = new Dictionary<TYPE, GameObject>();		// エフェクトプレハブパス配列

	public Camera EffectCamera { get { return effectCamera; } }


	/// <summary>
	/// Expects children named EffectCamera and Effects under this object. Create and SetPause rely
	/// on effectFolder, so this must run before them. A second run would throw on the duplicate Add
	/// calls.
	/// </summary>
	protected override void Initialize() {	// データを読み込む
		effectCamera 	= transform.FindChild("EffectCamera").GetComponent<Camera>();
		effectFolder 	= transform.FindChild("Effects");
		
		System.Func<string, GameObject> load_prefab = (effect_path) => {
			var prefab = Resources.Load(effect_path) as GameObject;
			if(prefab == null) { DebugUtil.LogError("Effect Path is Not Found, : " + effect_path); }
			return prefab;
		};
		
		// プレハブをキャッシュして置く。
		m_EffectPrefabs.Add(TYPE.PUZZLE_BLUE, 					load_prefab("Effect/puzzle/Eff_blue"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_HIT_SP, 				load_prefab("Effect/3D/sp_hitEffect"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_TRAIL_AGL, 				load_prefab("Effect/3D/Trail_AGL"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_TRAIL_ATK, 				load_prefab("Effect/3D/Trail_ATK"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_TRAIL_STA, 				load_prefab("Effect/3D/Trail_STA"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_TRAIL_TIME, 			load_prefab("Effect/3D/Trail_Time"));
		m_EffectPrefabs.Add(TYPE.PUZZLE_TRAIL_SP, 				load_prefab("Effect/3D/Projectile/RainbowBallBase"));
		m_EffectPrefabs.Add(TYPE.BATTLE_BOLT,					load_prefab("Effect/3D/Proton Bolt"));			
		m_EffectPrefabs.Add(TYPE.BATTLE_BOLT_HIT,				load_prefab("Effect/3D/Warp Blast"));			
		m_EffectPrefabs.Add(TYPE.BATTLE_SLASH05,				load_prefab("Effect/3D/Slash05"));
		m_EffectPrefabs.Add(TYPE.BATTLE_BISHOP_ATTACK,			load_prefab("Effect/3D/Slash09"));
		m_EffectPrefabs.Add(TYPE.BATTLE_RUN,					load_prefab("Effect/3D/cloud_of_dust"));
		m_EffectPrefabs.Add(TYPE.BATTLE_DEAD,					load_prefab("Effect/3D/monster_die/die_blue"));
		m_EffectPrefabs.Add(TYPE.BATTLE_CURE,					load_prefab("Effect/3D/healing/heailngRitual"));
		m_EffectPrefabs.Add(TYPE.BATTLE_AURA,					load_prefab("Effect/3D/player/aura/forceFieldBase"));	
		m_EffectPrefabs.Add(TYPE.BATTLE_FIRE_ATTACK, 			load_prefab("Effect/3D/player/fire/MagmaEffect"));
		m_EffectPrefabs.Add(TYPE.BATTLE_ICE_ATTACK, 			load_prefab("Effect/3D/player/ice/iceBlockBase"));
		m_EffectPrefabs.Add(TYPE.BATTLE_THUNDER_ATTACK, 		load_prefab("Effect/3D/player/thunder/LightningStrike"));
		m_EffectPrefabs.Add(TYPE.BATTLE_CURE_SP, 				load_prefab("Effect/3D/healing/sp_heailng"));
		m_EffectPrefabs.Add(TYPE.UI_CLASS_CHANGE,			load_prefab("Effect/UI/crass_change"));
	}

	public GameObject Create(TYPE type, EffectParam param) {
		// Indexing the dictionary throws for a type with no entry.
		GameObject obj = Instantiate(m_EffectPrefabs[type]) as GameObject;
		if(obj != null) {
			// Parenting under effectFolder is what lets SetPause find this effect.
			obj.transform.parent = effectFolder;
			obj.transform.position = param.start_pos;
			EffectBase comp = obj.GetComponent<EffectBase>();
			if(comp != null){
				// SetParam runs first so the parameters are in place when Initialize runs.
				comp.SetParam(param);
				comp.Initialize();
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Convenience overload: target_pos stays zero and no completion handler is set.
	/// </summary>
	public GameObject Create(TYPE type, Vector3 start_pos) {
		EffectParam param = new EffectParam();
		param.start_pos = start_pos;
		return Create(type, param);
	}
	
	/// <summary>
	/// ポーズモードに切り替わる。
	/// </summary>
	public void SetPause(bool pause) {
		// Only direct children of effectFolder are toggled; updating is enabled when not paused
		// and disabled when paused.
		int num = effectFolder.GetChildCount();
		for(int i=0; i < num; ++i) {
			Transform tr = effectFolder.GetChild(i);
			if(tr == null) { continue; }
			UnityEnginetypeExtension.SetUpdateEnable(tr.gameObject, !pause);
		}
	}
}
