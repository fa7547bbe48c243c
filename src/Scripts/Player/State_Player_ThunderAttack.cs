/*
 * Runs the player's thunder special attack. Enter starts the attack animation and picks a target,
 * or switches to RUN when there is no enemy. The Start coroutine watches the animator, strikes ten
 * times once the animation is past its halfway point, and switches to WAIT when the clip nears its
 * end. Exit clears the thunder gauge and resets the animation flag.
 */
using UnityEngine;
using System.Collections;

public class State_Player_ThunderAttack : State<Player>
{
    const float ATTACK_EEFECT_FRAME = 0.5f;
    const int ATTACK_NUM = 10;
    const int ATTACK_RATE = 6;

    bool attack_effect;

    Enemy enemy;
    Animator animator;

    string fire_attack_state = "FireAttack";
    /// <summary>
    /// The hash has to match the full layer path of the state, so that the coroutine can tell when
    /// the animator has actually entered the attack clip.
    /// </summary>
    int fire_attack_state_name_hash = Animator.StringToHash("Base Layer.FireAttack");

    public override void Enter()
    {
        animator = owner.GetAnimator();
        //攻撃状態にする
        animator.SetBool(fire_attack_state, true);

        //攻撃対象を取る
        enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
        if (enemy == null)
        {
            //敵が居ないので走る
            owner.ChangeState(Player.STATE.RUN);
            return;
        }
    }

    IEnumerator Start()
    {
        while (true)
        {
            // The check runs every frame. Until the animator reports the attack state, nothing
            // else happens, because normalizedTime would belong to another clip.
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

            if (info.nameHash != fire_attack_state_name_hash )
            {
                yield return null;
                continue;
            }

            //アニメーションの終了タイミングまで攻撃を遅らせる
            //最後までアニメーションが再生されると、遷移が起こり別の物をフェッチすることが出来ないので、再生し終わるまで状態を保持する
            if (attack_effect)
            {
                //終了したら遷移
                if (info.normalizedTime > 0.99f)
                {
                    owner.ChangeState(Player.STATE.WAIT);
                }
                yield return null;
            }
            else if (info.normalizedTime > ATTACK_EEFECT_FRAME)
            {
                // This flag makes the strikes happen only once per entry into the state. Later
                // frames only wait for the clip to end.
                attack_effect = true;

                //Vibration
                Common.Vibrate();
                yield return new WaitForSeconds(0.05f);   

                // The base power comes from the level table for the saved player level.
                int lv = SaveData.save_field.level;
                int attack_power = GameData.PlayerData.GetAttackPower(lv);

                //ダメージ計算
                for (int loop = 0; loop < ATTACK_NUM; ++loop)
                {
                    // Each strike is placed at a random x and z offset of up to one unit around
                    // the enemy.
                    float x_offset = Random.Range(-1f, 1f);
                    float z_offset = Random.Range(-1f, 1f);
                    SoundManager.PlaySE("THUNDER");
                    EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_THUNDER_ATTACK, enemy.GetTransform().position + new Vector3(x_offset, 0f, z_offset));
                    // Power goes up by 10 before each strike and is then divided by 6 using
                    // integer division. With a base of 50, the strikes deal 10, 11, 13, 15, 16,
                    // 18, 20, 21, 23 and 25, for a total of 172.
                    attack_power += 10;
                    enemy.TakeDamage(attack_power / 6);
                    yield return new WaitForSeconds(0.1f);
                }

                // The death check runs once, after all ten strikes.
                owner.EnemyDieCheck(enemy);
            }
            yield return null;
        }
    }

    public override void Exit()
    {
        //ゲージ初期化
        EL_Singleton<BattleController>.GetInstance().ThunderAttackGauge.ClearValue();

        animator.SetBool(fire_attack_state, false);
    }
}
