/*
 * Base class for a state component. The state machine sets the owner before Enter; Enter and Exit
 * do nothing by default.
 */
using UnityEngine;

public abstract class State<T> : MonoBehaviour where T : class
{
    protected T owner;
    public T Owner
    {
        set
        {
            owner = value;
        }
    }

    public virtual void Enter() { }

    public virtual void Exit() { }
}
