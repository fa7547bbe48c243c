/*
 * Pauses a trail by setting its lifetime to zero. Resuming puts back the lifetime that was read in
 * Awake.
 */
using UnityEngine;

public class PauseTrailHelper : MonoBehaviour
{
    TrailRenderer traile_render;

    /// <summary>
    /// This is read only once, so a change to the trail's time made after Awake is lost on the next
    /// resume.
    /// </summary>
    float original_time;

    void Awake()
    {
        traile_render = gameObject.GetComponent<TrailRenderer>();

        if (traile_render != null)
        {
            original_time = traile_render.time;
        }
    }

    public void SetPause(bool pause)
    {
        if (traile_render != null)
        {
            if (pause)
            {
                traile_render.time = 0f;
            }
            else
            {
                traile_render.time = original_time;
            }
        }
    }
}
