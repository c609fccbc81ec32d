using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
	public abstract partial class ControlStateMachine
	{
		/// <summary>
		/// <para>Get the running name of a state: the name in its state table row, else the enum name.</para>
		/// </summary>
		public override string StateName(AnState state)
		{
			return m_stateTbl[(int)state].name ?? ((ControlAnState)state).ToString();
		}
	}
}
