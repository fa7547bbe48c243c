/*
 * Each frame, sends the battle camera's view matrix and its inverse to all shaders as _view and
 * _viewInv.
 */
using UnityEngine;



public class PlaneShadow : MonoBehaviour
{
    public Camera target_Camera; 

    void Start()
    {
        BattleController controller = EL_Singleton<BattleController>.GetInstance();
        if ( controller != null )
        {
            target_Camera = controller.BattleCamera;
        }
	}
    /// <summary>
    /// While the camera is missing, each frame only tries to find it again. No matrices are sent
    /// until it is found.
    /// </summary>
    void Update()
    {
        if (target_Camera == null)
        {
            BattleController controller = EL_Singleton<BattleController>.GetInstance();
            if (controller != null)
            {
                target_Camera = controller.BattleCamera;
            }
        }
        else
        {
            Shader.SetGlobalMatrix("_viewInv", target_Camera.cameraToWorldMatrix);
            Shader.SetGlobalMatrix("_view", target_Camera.worldToCameraMatrix);
        }
    }
}
