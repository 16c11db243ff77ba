/*
 * A state that does nothing on Enter, Update, Exit or Dispose, and whose IsSwitch returns true, so
 * a switch to any next state is allowed.
 */
namespace Bramevan.Core
{
    public class StateBasic : IState
    {
        public void Dispose()
        {
            
        }

        public void Enter(global::Core.State.IStateEnterData iStateEnterData)
        {
           
        }

        public void Update(float t)
        {
           
        }

        public void Exit()
        {
         
        }

        public bool IsSwitch(IState nextState)
        {
            return true;
        }
    }
}
