/*
 * Enemy attack state. Entry starts the Attack animation. Each frame while the player is alive, it
 * watches the Attack animator state; once per loop, when playback passes the kind's threshold
 * percent, it spawns the attack object under the enemy and damages the player. At 0.99 normalized
 * time it returns to WAIT, and leaving clears the battle's enemy attack gauge.
 */
using UnityEngine;

/// <summary>
/// 攻撃中
/// </summary>
public class State_Enemy_Battle : State<Enemy>
{
	private Animator animator;
	private Player player;
	private bool attack_flag;
	
	/// <summary>
	/// Whole animation loops played so far; a change resets attack_flag so one hit can land per
	/// loop.
	/// </summary>
	private int current_loop_num;
	private int old_loop_num;
	private readonly int animator_attack_hash = Animator.StringToHash("Base Layer.Attack");

	//===========================================================================
	// 攻撃モーションの内で何パーセントの部分でATKオブジェクトを生成するかのテーブル
	//===========================================================================
	private readonly int[] ATTACK_START_FRAME = 
	{
		0,  // NONE,

		50, // SLIME,

		60, // YELLOW_SMALL_BEE,
		60, // YELLOW_BIG_BEE,
		60, // BLACK_SMALL_BEE,
		60, // BLACK_BIG_BEE,
		60, // QUEEN_BEE,

		50, // SMALL_DRUID,
		50, // BIG_DRUID,

		50, // FIGHTER,
		50, // KNITE,
		50, // SWORD_MASTER,

		50, // MAGE,
		50, // SORCERER,
		50, // WARROCK,

		50, // PALADIN,
		50, // EVIL,
	};

	//===========================================================================
	// アニメーションを開始
	//===========================================================================
	public override void Enter()
	{
		animator = owner.GetAnimator();
		animator.SetBool("Attack", true);

		player = EL_Singleton<BattleController>.GetInstance().GetPlayer();
	}

	//===========================================================================
	// 更新
	//===========================================================================
	void Update()
	{
		if(player.GetCurrentState() == Player.STATE.DEAD){ return; }

		AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);

		if(state_info.nameHash == animator_attack_hash)
		{
			current_loop_num = (int)state_info.normalizedTime;
			if(current_loop_num != old_loop_num)
			{
				attack_flag = false;
			}
			old_loop_num = current_loop_num;

			// 一回きり
			if(attack_flag == false)
			{
				// For example, normalizedTime 1.62 gives loop 1 and 62 percent, which is past the
				// bee threshold of 60.
				int percent = (int)((state_info.normalizedTime - current_loop_num)*100);
				// The table is indexed by the KIND value, so it needs one entry per kind in the
				// same order.
				if(ATTACK_START_FRAME[(int)owner.GetKind()] < percent)
				{
					GameObject attack_object = owner.CreateAttackObject();
					if(attack_object != null)
					{
						attack_object.transform.parent = owner.GetTransform();
					}

					attack_flag = true;

					int result = player.TakeDamage(owner.AttackPoint);

					// ダメージを与える
					if(result == 0)
					{
						player.ChangeState(Player.STATE.DEAD);
					}
					else if(player.GetCurrentState() == Player.STATE.WAIT)
					{
						player.ChangeState(Player.STATE.DAMAGE);
					}
				}
			}

			// At 0.99 the attack ends and the enemy goes back to waiting.
			if(state_info.normalizedTime >= 0.99f)
			{
				owner.ChangeState(Enemy.STATE.WAIT);
			}
		}
	}

	//===========================================================================
	// 後始末
	//===========================================================================
	public override void Exit()
	{
		animator.SetBool("Attack", false);
        // Clearing the gauge makes the WAIT state count up again before the next attack.
        EL_Singleton<BattleController>.GetInstance().EnemyAttackGauge.ClearValue();
	}
}
