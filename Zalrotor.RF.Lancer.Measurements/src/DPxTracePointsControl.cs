using System.Security.Permissions;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements 
{
	
	/// <summary>
	/// Picker whose choices come from the DPxTracePointsType enumeration.
	/// </summary>
	public class DPxTracePointsControl : EnumControl<DPxTracePointsType>
	{

        /// <summary>
        /// Initializes a new instance of the <see cref="DPxTracePointsControl" /> class.
        /// </summary>
        public DPxTracePointsControl()
        {
        }
    }
}
