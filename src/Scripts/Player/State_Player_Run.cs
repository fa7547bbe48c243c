/*
 * Runs the player's run state, which scrolls the map one block at a time until an enemy appears in
 * the camera and then switches to WAIT. The StateManager calls Enter right after it attaches the
 * component, so the animator and map controller are stored before the Start coroutine uses them.
 * Start waits for fixed delays and for any GUI pause, starts the first scroll, and shows the
 * battle count and a boss alert.
 */
using UnityEngine;
using System.Collections;

public class State_Player_Run : State<Player>
{
    GameObject effect_object;

    float center_x = -1.5f;

    MapController map_controller;

    Animator animator;

    void CreateRunEffect()
    {
        effect_object = EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_RUN, new Vector3(center_x, 0f, 0f));
    }

    /// <summary>
    /// The map scroll calls this by name when it finishes. Each call starts the next one-block
    /// scroll, so the scrolling repeats until an enemy is in view.
    /// </summary>
    public void OnCompleteMoveToNextBlock()
    {
        if (!map_controller.isExistEnemyInCamera())
        {
            map_controller.ScrollGround(-MapController.BLOCK_WIDTH, this.gameObject, "OnCompleteMoveToNextBlock");
        }
        else
        {
            owner.ChangeState(Player.STATE.WAIT);
        }
    }

    public override void Enter()
    {
        animator = owner.GetAnimator();

        map_controller = EL_Singleton<MapController>.GetInstance();
        //俺がセットされたらマップスクロールしてOnCompleteMoveToNextBlockに進む
    }

    /// <summary>
    /// Because Start returns IEnumerator, Unity runs it as a coroutine. Each delay is followed by a
    /// check for a GUI pause, so a pause that begins during the wait still holds the run.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);

        while (EL_Singleton<GUIManager>.GetInstance().CheckPause()) yield return null;

		GUIManager.ReqEnemyStatus();
		
		yield return new WaitForSeconds(0.5f);
		
		while (EL_Singleton<GUIManager>.GetInstance().CheckPause()) yield return null;
		
        map_controller.ScrollGround(-MapController.BLOCK_WIDTH, this.gameObject, "OnCompleteMoveToNextBlock");

        if (animator != null)
        {
            animator.SetBool("Run", true );
        }

		// The count shown is the number of enemies defeated in the chain plus one, which is the
		// battle about to begin.
		GUIManager.ReqBattleCount( EL_Singleton<BattleController>.GetInstance().DefeatEnemyChainNum+1 );

        Enemy next_enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
        if( next_enemy!=null ){
            if( next_enemy.BossAlert ){
                GUIManager.ReqBossAlert();
            }
        }
    }

    /// <summary>
    /// Before the next state takes over, the next enemy is switched to its WAIT state.
    /// </summary>
    public override void Exit()
    {
        if (effect_object != null)
        {
            Object.Destroy(effect_object);
        }
        owner.GetAnimator().SetBool("Run", false);

        //次の敵を待機状態にする
        Enemy enemy = map_controller.GetNextEnemy();
        if (enemy != null)
        {
            enemy.ChangeState(Enemy.STATE.WAIT);
        }
    }

}
