/*
 * Contract for a state: Enter with data, Update with a float, Exit, and a check on whether it may
 * switch to a given next state.
 */
using System;
using Core.State;

/// <summary>
/// 状态接口
/// </summary>
public interface IState : IDisposable
{
    void Enter(IStateEnterData iStateEnterData);

    void Update(float t);

    void Exit();

    bool IsSwitch(IState nextState);
}
