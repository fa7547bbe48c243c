/*
 * Shows the player's HP, attack and experience on a status panel. Start calls Init, which finds
 * bars, labels, the level counter and two effect objects by child path. Init also writes the
 * localized titles, hides both effects and prepares the counter with the common atlas. Each frame,
 * Update calls UpdateText, which derives the bar fills and numbers from the saved level and
 * experience. ReqLevelUpOpen and ReqClassChangeOpen clear a completion flag that their scale
 * animation's callback sets again. Callers poll CheckLevelUpOpen or CheckClassChangeOpen and then
 * call the matching close method, whose callback hides the effect.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour 
{
	//HP表示バー
	exSpriteBorder	m_HitPointBar;
	exSpriteBorder	m_ExpPointBar;
	exSpriteBorder	m_AtkBar;
	GameObject		m_Level;
	CountGraphics	m_LevelNum;
	exSpriteFont	m_ExpText;
	exSpriteFont	m_HitPointText;
	exSpriteFont	m_AtkText;
	exSpriteFont	m_ExpTitleText;
	exSpriteFont	m_HitPointTitleText;
	exSpriteFont	m_AtkTitleText;
	GameObject		m_AtkFrame;
	GameObject		m_ExpFrame;

	GameObject		m_LevelUp;
	GameObject		m_ClassChange;
		/// <summary>
		/// These flags are false from each open request until the open animation's callback method
		/// runs.
		/// </summary>
		bool			m_LevelUpOpenCompleteFlag = false;
		bool			m_ClassChangeOpenCompleteFlag = false;
	// エフェクトスケールデータ
	public UIPosition EffectScale = new UIPosition();

	public void Init()
	{
		Transform obj = null;

		obj = transform.FindChild( "BackGround/HP/BarFrame/Bar" );
		if ( obj != null )
		{
			m_HitPointBar = obj.GetComponent<exSpriteBorder>();
		}
		obj = transform.FindChild( "BackGround/HP/HPText" );
		if ( obj != null )
		{
			m_HitPointTitleText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/HP/HPText/Text" );
		if ( obj != null )
		{
			m_HitPointText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/Another/ExpFrame" );
		if ( obj != null )
		{
			m_ExpFrame = obj.gameObject;
		}
		obj = transform.FindChild( "BackGround/Another/ExpFrame/Bar" );
		if ( obj != null )
		{
			m_ExpPointBar = obj.GetComponent<exSpriteBorder>();
		}
		obj = transform.FindChild( "BackGround/NextExpText" );
		if ( obj != null )
		{
			m_ExpTitleText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/NextExpText/Text" );
		if ( obj != null )
		{
			m_ExpText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/AtkLine/BarFrame/Bar" );
		if ( obj != null )
		{
			m_AtkBar = obj.GetComponent<exSpriteBorder>();
		}
		obj = transform.FindChild( "BackGround/AtkLine/Title" );
		if ( obj != null )
		{
			m_AtkTitleText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/AtkLine/Title/Text" );
		if ( obj != null )
		{
			m_AtkText = obj.GetComponent<exSpriteFont>();
		}
		obj = transform.FindChild( "BackGround/Another/Lv" );
		if ( obj != null )
		{
			m_LevelNum = obj.GetComponent<CountGraphics>();
		}
		

		

		obj = transform.FindChild( "BackGround/Another/Lv" );
		if ( obj != null )
		{

		}


		obj = transform.FindChild( "BackGround/LevelUp" );
		if ( obj != null )
		{
			m_LevelUp = obj.gameObject;
		}

		obj = transform.FindChild( "BackGround/ClassChange" );
		if ( obj != null )
		{
			m_ClassChange = obj.gameObject;
		}

		// 文字表示
		// エキスパ
		m_ExpTitleText.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_NEXT) + ":";
		// アタック
		m_AtkTitleText.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_ATK) + ":";
		// HP
		m_HitPointTitleText.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_HP) + ":";

		// Both effects start hidden; only the ReqLevelUpOpen and ReqClassChangeOpen calls show
		// them.
		m_LevelUp.SetActive (false);
		m_ClassChange.SetActive (false);




		m_LevelNum.Init(GUIManager.GetInstance().CommonAtlas);
	}

	// Use this for initialization
	void Start () 
	{
		Init();
    }
	// リソースのクリア
	public void Clear()
	{
	}

	public void UpdateText()
	{	
		int LV = SaveData.save_field.level;
		float HP = 0.0f;
		float ATK = 0.0f;
		float EXP = 0.0f;
		
		
		// Each bar is the current value divided by the level-99 value; for example, GetHP(LV) =
		// 500 and GetHP(99) = 1000 give a half-filled bar. The counter shows LV + 1, so a stored
		// level of 0 displays as 1.
		HP = (float)GameData.PlayerData.GetHP (LV) / (float)GameData.PlayerData.GetHP (99);
		ATK = (float)GameData.PlayerData.GetAttackPower (LV) / (float)GameData.PlayerData.GetAttackPower (99);
		// LV が 99 以下の場合 経験値を更新する。
		// HP と ATK は常時更新する。
		if (LV < 99) {
			// Experience fill is the saved exp over the requirement for the next level; for
			// example, 30 of 120 gives 0.25.
			EXP = (float)SaveData.save_field.exp / (float)GameData.PlayerData.GetNextLVExp (LV);
			m_ExpFrame.SetActive (true);
		} else {
			// LV が 99 の時は EXP 表示は不要
			EXP = 0.0f;
			m_ExpFrame.SetActive (false);
		}

		// Lvの更新
		m_LevelNum.SetCount( LV + 1 );

		// 0 ～ 1 の間に 値を抑える。
		if( HP >= 1.0f) { HP = 1.0f; }
		// Only the upper bound is clamped, so an over-full value such as 1.3 shows as a full bar.
		if (ATK >= 1.0f) { ATK = 1.0f; }
		if (EXP >= 1.0f) { EXP = 1.0f; }
		
		// The x scale of each border sprite acts as the fill ratio, with the height kept at 1.
		m_HitPointBar.scale = new Vector2 (HP, 1.0f);
		m_AtkBar.scale = new Vector2 (ATK, 1.0f);
		m_ExpPointBar.scale = new Vector2 (EXP, 1.0f);
		
		m_HitPointText.text = "" +  GameData.PlayerData.GetHP (LV)+"";
		m_AtkText.text = "" + GameData.PlayerData.GetAttackPower (LV) + "";
		// LV が 99 以下の場合 経験値のテキストを更新する。
		// HP と ATK は常時更新する。
		if ( LV +1 < SaveData.MaxLevel ) {
			// Remaining experience is floored at 0; for example, a requirement of 120 with 150
			// saved shows 0. This text uses SaveData.MaxLevel, while the bar above uses the fixed
			// 99.
			int nextExp = GameData.PlayerData.GetNextLVExp (LV) - SaveData.save_field.exp;
			if (nextExp < 0 ) {
				nextExp = 0 ;
			}
			m_ExpText.text = "" + nextExp + "";
		} else {
			// LV が 100 の時は EXP 表示は不要
			m_ExpText.text = " -----";
		}

	}

	// Update is called once per frame
	void Update () 
	{
		UpdateText();
	}

		/// <summary>
		/// The method name must match the callback string in ReqLevelUpOpen exactly, including its
		/// spelling.
		/// </summary>
		void LevelUpOpenComlete()
		{
			m_LevelUpOpenCompleteFlag = true;
		}

		void ClassChangeOpenComlete()
		{
			m_ClassChangeOpenCompleteFlag = true;
		}
	



	// 取得の音が鳴っていない、開く処理が完了している場合、Trueを返す。
	public bool CheckLevelUpOpen()
	{
		// Returns false while the LEVEL_UP sound plays or until the open animation finishes; the
		// class-change check tests only its flag.
		if( SoundManager.CheckPlay( "LEVEL_UP" ) == true )
		{
			return false;
		}

		if (m_LevelUpOpenCompleteFlag == false) 
		{
			return false;
		}

		return true;
	}

	public bool CheckClassChangeOpen()
	{
		if (m_ClassChangeOpenCompleteFlag == false) 
		{
			return false;
		}
		
		return true;
	}


	void LevelUpCloseComlete()
	{
		m_LevelUp.SetActive (false);
	}

	void ClassChangeCloseComlete()
	{
		m_ClassChange.SetActive (false);
	}
		
		public void ReqLevelUpOpen()
		{
			// The flag is cleared before the effect is shown, so a poll made before the animation
			// ends returns false.
			m_LevelUpOpenCompleteFlag = false;
			m_LevelUp.SetActive (true);
			Common.UIOpenScale( m_LevelUp , EffectScale, gameObject , true, 0.4f ,0f ,"LevelUpOpenComlete" );
		}

		public void ReqClassChangeOpen()
		{
			m_ClassChangeOpenCompleteFlag = false;
			m_ClassChange.SetActive (true);
			Common.UIOpenScale( m_ClassChange , EffectScale, gameObject , true, 0.4f ,0f ,"ClassChangeOpenComlete" );

		}

		public void ReqLevelUpClose()
		{
			// Closing does not reset the completion flag, so the check stays true until the next
			// open request. LevelUpCloseComlete deactivates the object when the animation ends.
			Common.UICloseScale( m_LevelUp , EffectScale , gameObject ,true,0.4f,1f,"LevelUpCloseComlete" );
		}

		public void ReqClassChangeClose()
		{
			Common.UICloseScale( m_ClassChange ,EffectScale , gameObject , true,0.4f,2f,"ClassChangeCloseComlete" );
		}
}
