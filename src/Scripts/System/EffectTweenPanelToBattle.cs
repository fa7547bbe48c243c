/*
 * Flies an effect from its position on the puzzle screen to a target in the battle view, in the
 * effect camera's space. The path bends sideways through a middle point. When the move finishes,
 * the object is destroyed and the completion handler in the EffectParam is called. Initialize
 * needs eff_param to be set first.
 */
using UnityEngine;

public class EffectTweenPanelToBattle : EffectBase
{
    const int PATH_POINT_NUM = 3;
    
    /// <summary>
    /// Builds a three-point path. Both ends are projected to screen positions by their own cameras
    /// and then turned back into world space by the effect camera, so they line up on screen.
    /// </summary>
    public override void Initialize()
    {
        Vector3[] path = new Vector3[PATH_POINT_NUM];

        Camera puzzle_camera = EL_Singleton<PuzzleController>.GetInstance().PuzzleCamera;
        Camera effect_camera = EL_Singleton<EffectManager>.GetInstance().EffectCamera;
        Camera battle_camera = EL_Singleton<BattleController>.GetInstance().BattleCamera;

        Vector3 current_pos = this.gameObject.transform.position;
        Vector3 screen_pos = puzzle_camera.WorldToScreenPoint(current_pos);
        
        path[0] = effect_camera.ScreenToWorldPoint(screen_pos);
        
        Vector3 world_target_pos = eff_param.target_pos;
        screen_pos = battle_camera.WorldToScreenPoint(world_target_pos);
        
        int count_max = PATH_POINT_NUM - 1;

        path[count_max] = effect_camera.ScreenToWorldPoint(screen_pos);

        // Swapping the components and negating one turns the direction by 90 degrees. For example,
        // (1, 0) becomes (0, -1).
        Vector3 dir = path[count_max] - path[0];

        dir = new Vector3(dir.y, -dir.x, 0f);

        dir.Normalize();

        // The side of the bend is random, but an x position below 2.7 or above 3.3 forces the
        // side.
        bool add = ((Random.Range(0,2) == 0));

        //両サイドの値により強制補正する
        if (current_pos.x < 2.7f)
        {
            add = false;
        }
        else if (3.3f < current_pos.x)
        {
            add = true;
        }
        
        // The z values are flattened only after the perpendicular has been worked out. This keeps
        // the whole path, and the middle point built from it, on the z = 0 plane.
        if (!add) dir *= -1f;

        for (int count = 0; count < PATH_POINT_NUM; ++count)
        {
            path[count] = new Vector3(path[count].x, path[count].y, 0f);
        }

        // The middle point sits halfway between the ends, moved one unit to the side, because dir
        // was normalized.
        path[1] = Vector3.Lerp(path[0], path[count_max], 0.5f) + dir;

        // The move takes 0.4 seconds, and its iTween id is the handler's second argument.
        iTween.MoveTo(this.gameObject, iTween.Hash("path", path, "time", 0.4f, "id", eff_param.complete_handler_arg2,"oncomplete", "OnComplete"));
    }

    void OnComplete()
    {
        // Destroy takes effect only at the end of the frame, so the handler call and the
        // unsubscribe below still run.
        Object.Destroy( this.gameObject );

        //パネル加算処理
        eff_param.complete_handler(eff_param.complete_handler_arg1, eff_param.complete_handler_arg2);

        PuzzleController controller = EL_Singleton<PuzzleController>.GetInstance();
        if (controller != null)
        {
            // Removes the puzzle-power handler from the delegate after the call, so it does not
            // stay attached to this parameter object.
            eff_param.complete_handler -= controller.PanelController.AddPuzzlePower;
        }
    }
}
