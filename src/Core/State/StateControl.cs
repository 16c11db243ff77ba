/*
 * Holds named IState objects and runs one at a time: AddState stores them, ChangeState moves
 * between them, Update forwards frame time to the current one, and Dispose disposes each stored
 * state.
 */
using System;
using Utility;

namespace Core.State
{
    public class StateControl: IDisposable
    {
        private Map<string, IState> _states = new Map<string, IState>();
        private IState _currIState;
        public Map<string, IState> States => _states;

        public IState CurrIState => _currIState;

        public string CurrStateName;

        public void AddState(string name,IState state)
        {
            // Reusing a name replaces the earlier state without calling Exit or Dispose on it.
            _states[name] = state;
        }

        public void Update(float t)
        {
            if (_currIState != null)
            {
                _currIState.Update(t);
            }
        }

        /// <summary>
        /// Returns early if name matches CurrStateName, is not registered, or the current state's
        /// IsSwitch rejects the target while isQiangZhi is false; name must not be null since
        /// Equals is called on it.
        /// </summary>
        public void ChangeState(string name,IStateEnterData iStateEnterData = null,bool isQiangZhi = false)
        {
            if (name.Equals(CurrStateName))
            {
                return;
            }

            IState state;
            if (!_states.TryGetValue(name, out state))
            {
                return;
            }

            if (_currIState != null)
            {
                if (!isQiangZhi && !_currIState.IsSwitch(state))
                {
                    return;
                }
                _currIState.Exit();
            }

            CurrStateName = name;
            _currIState = state;
            _currIState.Enter(iStateEnterData);
        }

        public void Dispose()
        {
            for (int i = 0; i < _states.Count; i++)
            {
                IState state = _states.GetValueByIndex(i);
                if (state != null)
                {
                    state.Dispose();
                }
            }
        }
    }
}
