/*
 * Death state. Entry plays the death animation, raises the battle's defeat chain, gives the player
 * the enemy's experience, detaches the enemy from its map block and spawns a death effect. Once
 * the Dead animation reaches 1.39 normalized time, it frees the enemy once, either through the
 * block so the block's reference is cleared, or by destroying its own game object.
 */
using UnityEngine;

/// <summary>
/// 死亡
/// </summary>
public class State_Enemy_Dead : State<Enemy>
{
    private bool ready_for_dead = false;
	private readonly int dead_state_name_hash = Animator.StringToHash("Base Layer.Dead");

	MapBlock parent_component;

    public State_Enemy_Dead() { }

	private Animator animator;
    public override void Enter()
    {
		animator = owner.GetAnimator();
		animator.SetBool("Dead", true);

		BattleController battle_controller = EL_Singleton<BattleController>.GetInstance();
		if(battle_controller != null)
		{
			battle_controller.DefeatEnemyChainNum++;
            battle_controller.GetPlayer().AddExp(owner.Exp);
		}

		Transform enemy = owner.GetTransform();
		if((enemy != null) && (enemy.parent != null))
		{
			// The block is remembered before detaching, so its enemy reference can be cleared
			// later.
			parent_component = enemy.parent.gameObject.GetComponent<MapBlock>();
		}
		// Unparenting stops the dying enemy from scrolling with its block.
		enemy.parent = null;

		EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_DEAD, enemy.position);
	}

    private void Update()
    {
        // 解放可能フラグが立っていたら処理終了
        if(this.ready_for_dead)
        {
            return;
        }

        // 解放可能かチェック
        AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);

        // Waits past the end of a single playthrough (1.0) before freeing.
        if((state_info.nameHash == this.dead_state_name_hash) &&
            (state_info.normalizedTime >= 1.39f))
        {
            // Set first so the free happens only once.
            this.ready_for_dead = true;

            if(parent_component != null)
            {
				parent_component.DestroyEnemy();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
