/*
 * Boolean cell that is never saved. Every true assignment notifies, and false clears the value
 * without notifying.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	public class TriggerCell : BooleanCell
	{
		public TriggerCell(InstrumentStateDatabase db, string name)
			: base(db, name, false, false)
		{
			Savable = false;
			AlwaysChanged = true;
		}

		protected override SetVal setValue(bool val)
		{
			// Setting false bypasses base.setValue, so it sends no notification.
			if (!val)
			{
				m_value = false;
				return SetVal.OK;
			}
			return base.setValue(val);
		}
	}
}
