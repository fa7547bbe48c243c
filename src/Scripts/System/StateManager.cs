/*
 * Runs a simple state machine that attaches one state component at a time to the owner's game
 * object. Each key maps to a component type. Changing state calls Exit on the current component,
 * destroys it, adds a new component of the mapped type, sets its owner and then calls Enter. A new
 * component is made on every change, so no state data is kept between entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 役割通りに扱うには別クラスにInvokeしたり工夫してください
/// </summary>
public class StateManager<T_NUMBER, T_OWNER> where T_OWNER : MonoBehaviour
{
    T_OWNER owner;
    T_NUMBER action_number;
    T_NUMBER old_action_number;
    State<T_OWNER> current_state;

    Dictionary<T_NUMBER, Type> states = new Dictionary<T_NUMBER, Type>();

    //オーナー設定　基本的にコンストラクタ
    public StateManager(T_OWNER owner)
    {
        this.owner = owner;
    }

    //状態入力
    public void AddState(T_NUMBER number, Type state_type)
    {
        // Adding a key that is already registered throws ArgumentException.
        states.Add(number, state_type);
    }

    /// <summary>
    /// 状態変更
    /// </summary>
    /// <param name="number">変更する状態</param>
    public void ChangeState(T_NUMBER number)
    {
        // The previous number is saved only when a state was active. Until the second change, it
        // keeps its default value.
        if (current_state != null)
        {
            old_action_number = action_number;

            //現在の状態を破棄
            current_state.Exit();

            UnityEngine.Object.Destroy(current_state);

            current_state = null;
        }

        // An unregistered key throws KeyNotFoundException, and by then the old state has already
        // been removed.
        action_number = number;
        
        //状態を取る
        Type state = states[action_number];

        //状態をアタッチ
        current_state = owner.gameObject.AddComponent(state) as State<T_OWNER>;

        // If the mapped type does not derive from State<T_OWNER>, the cast gives null. The
        // component stays on the object but never gets an owner and is never entered.
        if (current_state != null)
        {
            //オーナー取得
            current_state.Owner = owner;

            //状態開始
            current_state.Enter();
        }
    }

    /// <summary>
    /// 状態を返す
    /// </summary>
    public T_NUMBER GetStateNumber()
    {
        return action_number;
    }

    public T_NUMBER GetOldStateNumber()
    {
        return old_action_number;
    }

    public State<T_OWNER> GetCurrentState()
    {
        return current_state;
    }
}
