/*
 * Melee attack state. Enter stops scrolling, takes the next enemy and the level's attack power,
 * and Update lands one hit during the attack animation, then returns to WAIT when the animation
 * ends. Exit spends one unit of the player's attack gauge.
 */
using UnityEngine;

public class State_Player_Battle : State<Player> {
	
	private int attack_state_name_hash = Animator.StringToHash("Base Layer.Attack");
	
	private Animator animator;
	
	private Enemy enemy;
	
	//備考
	//副作用対策用
	private int current_loop_num;
	private int old_loop_num;
	
	//備考
	//何故か２回攻撃しなくなったのでflagを入れた
	private bool effect_flag;
	private int attack_power;
	
	/// <summary>
	/// 状態開始
	/// </summary>
	public override void Enter () {
		animator = owner.GetAnimator();
		animator.SetBool("Battle", true);
		
		//プレイヤーの攻撃力をレベル別に取得しておく
		int player_lv = SaveData.save_field.level;
		attack_power = GameData.PlayerData.GetAttackPower(player_lv);
		
		MapController controller = EL_Singleton<MapController>.GetInstance();
		// 移動をやめる
		controller.RequestScroll(false);
		// controllerから敵を取得する
		enemy = controller.GetNextEnemy();
		
		// 敵がいなかったら走りの時に戻す
		if( enemy==null ) {
			// With no enemy, the player returns to RUN right away.
			owner.ChangeState(Player.STATE.RUN );
			return;
		}
	}
	
	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	private void Update() {
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		if(	info.nameHash == attack_state_name_hash ) {
			//備考
			//normalizedTimeに100をかけてから100で割った余りで、再生中の位置を求める
			//normalizedTimeが１なら、attack_state_name_hashは全て再生し終わったことを意味する
			//normalizedTimeが０～１だと再生途中。再生途中に条件
			
			float adjust_state_time = info.normalizedTime * 100;
			
			// The integer percent of normalizedTime modulo 100 gives the position within the
			// current loop: 1.23 becomes 123, then 23.
			int amari = (int)adjust_state_time % 100;
			
			bool effect_frag = false;
			
			// effect_flag latches on the first frame past 20 percent, so the slash, sound and
			// damage happen once while it stays set; effect_frag marks only that frame.
			if( !effect_flag && amari > 20 ) {
				effect_flag = true;
				effect_frag = true;
			}
			
			if( effect_frag ) 
			{
			  // Offsets the slash effect randomly by 0 to 0.2 in x and 0.8 to 1.2 in y from the
			  // enemy's position.
			  float enemy_pos_x = Random.Range(0.0f,0.2f);
			  float enemy_pos_y = Random.Range(0.8f,1.2f);
			  Vector3 enemy_pos = enemy.GetTransform().position+ new Vector3( enemy_pos_x, enemy_pos_y , 0.0f);
			  EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_SLASH05,enemy_pos );
			
				//攻撃時の音
				SoundManager.PlaySE("SWORD_ATTACK", -1.0f);
				
			//攻撃力値をプレイヤーのレベルから計算して受け渡すようにする
				enemy.TakeDamage( attack_power );
				// 次の状態に遷移する
				if( owner.EnemyDieCheck(enemy) ) {
					// When the enemy died, EnemyDieCheck has already changed state, so the
					// end-of-animation check is skipped.
					return ;
				}

			}
			// アニメーションが終了したら
			if( info.normalizedTime >= 0.99f ) {
				//待機状態に変更
				owner.ChangeState( Player.STATE.WAIT );
			}

			
		}
	}
	
	/// <summary>
	/// 状態終了
	/// </summary>
	public override void Exit ()
	{
		animator.SetBool("Battle",false);
		// ゲージを減らしておく
		EL_Singleton<BattleController>.GetInstance().PlayerAttackGauge.UseOneGauge();
	}
}
