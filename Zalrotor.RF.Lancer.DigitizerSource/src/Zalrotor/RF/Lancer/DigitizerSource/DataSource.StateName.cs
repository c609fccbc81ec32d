namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.RSA.Shared;

    public partial class DataSource
    {
        /// <summary>
        /// Name of a state, as CurStateName and PrevStateName give it.
        /// </summary>
        public override string StateName(StateMachineBase.AnState state)
        {
            return ((State)state).ToString();
        }
    }
}
