/*
 * Base class for effects: it stores an EffectParam for subclasses, so SetParam must come before
 * Initialize.
 */
using UnityEngine;

public class EffectBase : MonoBehaviour
{
    protected EffectParam eff_param;

    public void SetParam(EffectParam param)
    {
        eff_param = param;
    }

    public virtual void Initialize()
    {
    }
}
