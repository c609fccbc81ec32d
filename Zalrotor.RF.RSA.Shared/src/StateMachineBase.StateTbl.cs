namespace Zalrotor.RF.RSA.Shared
{
    public abstract partial class StateMachineBase
    {
        /// <summary>
        /// Row built from a state, its parent state, its while function, its enter and exit
        /// functions and a display name. The while function decides each transition, so the
        /// row's next-state function keeps the machine in this state.
        /// </summary>
        protected partial struct StateTbl
        {
            public string name;

            public StateTbl(AnState state, AnState parentState, OnWhileDelegate whileDelegate,
                            OnEnterDelegate enterDelegate, OnExitDelegate exitDelegate, string stateName)
            {
                onEnter = enterDelegate;
                onWhile = whileDelegate;
                onExit = exitDelegate;
                nextState = () => state;
                name = stateName;
            }
        }
    }
}
