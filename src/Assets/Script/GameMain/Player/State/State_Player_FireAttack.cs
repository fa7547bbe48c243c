/*
 * Fire special attack. Enter starts the FireAttack animation and picks the next enemy, falling
 * back to RUN if there is none. The Start coroutine waits for the FireAttack animator state,
 * strikes once past half its length, and waits a second before judging death. It returns to WAIT
 * once the animation passes 99 percent, and Exit clears the fire gauge and the animation flag.
 */
using UnityEngine;
using System.Collections;

public class State_Player_FireAttack : State<Player> {
	
	private const float ATTACK_EEFECT_FRAME = 0.5f;
	private const int ATTACK_NUM = 5;
	private const int ATTACK_RATE = 3;
	
	private string fire_attack_state = "FireAttack";
	private int fire_attack_state_name_hash = Animator.StringToHash( "Base Layer." + "FireAttack" );
	
	private Enemy enemy;
	private Animator animator;
	
	private bool attack_effect;
	
	/// <summary>
	/// 攻撃の開始
	/// </summary>
	public override void Enter () {
		animator = owner.GetAnimator();
		animator.SetBool(fire_attack_state, true);
		enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
		// 敵がいなかったら走りの時に戻す
		if( enemy==null ) {
			owner.ChangeState(Player.STATE.RUN );
			return;
		}
	}
	
	private IEnumerator Start() {
		
		
		while( true ) {
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			// Until the animator enters the FireAttack state, normalizedTime belongs to another
			// state, so nothing is checked.
			if( info.nameHash != fire_attack_state_name_hash ) {
				yield return null;
				continue;
			}
			
			if( attack_effect ) {
				// エフェクトを発生させてから
				if( info.normalizedTime > 0.99f ) {
					owner.ChangeState(Player.STATE.WAIT);
				}
				yield return null;
			} else {
				if( info.normalizedTime > ATTACK_EEFECT_FRAME ) {
					// Set before the yields below, so later frames take the finish branch instead
					// of striking again.
					attack_effect = true;
					// 振動させる
					Common.Vibrate();
					// フレームで待たすと誤差が出るためここだけ固定
					yield return new WaitForSeconds(0.05f);
					
					Vector3 effect_pos = enemy.GetTransform().position;
					
					//攻撃エフェクトを生成
					EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_FIRE_ATTACK, effect_pos );
					
					//プレイヤーの攻撃力をレベル別に取得しておく
					int player_lv = SaveData.save_field.level;
					// Damage is the level's attack power times ATTACK_RATE, so a power of 12 deals
					// 36.
					int attack_power = GameData.PlayerData.GetAttackPower(player_lv);
					
					//火属性攻撃時の音を再生
					SoundManager.PlaySE("FIRE", -1.0f);
					
					//攻撃力のATTACK_RATE倍のダメージを与える
					enemy.TakeDamage( attack_power * ATTACK_RATE );
					//１秒待ってから死亡判定を行う
					yield return new WaitForSeconds(1.0f);
					// Death is judged one second after the damage; the result is not used because
					// EnemyDieCheck changes states itself.
					owner.EnemyDieCheck( enemy );
				}
		    }
			yield return null;
		}
	}
	
	/// <summary>
	/// 攻撃の終了
	/// </summary>
	public override void Exit ()
	{ 
		// パワーゲージをクリアしておく
		EL_Singleton<BattleController>.GetInstance().FireAttackGauge.ClearValue();
		animator.SetBool(fire_attack_state, false); 
	}
}
