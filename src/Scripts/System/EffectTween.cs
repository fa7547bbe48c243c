/*
 * Effect that moves along a given path at a given speed with an ease-out sine curve, using iTween.
 */
using UnityEngine;

public class EffectTween : EffectBase 
{
    public override void Initialize()
    {
    }

    public void SetPath(Vector3[] path, float speed )
    {
        // The completion callback is named here, but OnComplete does nothing.
        iTween.MoveTo(this.gameObject, iTween.Hash("path", path, "speed", speed, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnComplete"));
    }

    void OnComplete()
    {
    }


}
