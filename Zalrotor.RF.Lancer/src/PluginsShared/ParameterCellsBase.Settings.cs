using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ParameterCellsBase
    {
        /// <summary>True while a saved setup is being restored into the cells.</summary>
        protected bool RestoringSetup
        {
            get { return ISDB.RestoreInProgress != SaveSubset.None; }
        }

        /// <summary>A change of this parameter (possibly outside these cells) counts as a settings change.</summary>
        protected void AddParameterForSettingsChange(IParameter parameter)
        {
            MakeDependentOn(parameter);
        }

        /// <summary>
        /// The maximum (or, with maximum false, the minimum) of the parameter follows the maximum
        /// (minimum) of limit's range from now on; applyNow sets it at once.
        /// </summary>
        protected void SetupRangeDependency(INumericParameter parameter, INumericSetting limit, bool maximum, bool applyNow)
        {
            NumericCell cell = (NumericCell)parameter;
            EventHandler follow = delegate
            {
                double minimum, maximumOfLimit;
                limit.GetRange(out minimum, out maximumOfLimit);
                if (maximum)
                {
                    cell.SetRange(cell.Minimum, maximumOfLimit);
                }
                else
                {
                    cell.SetRange(minimum, cell.Maximum);
                }
            };
            limit.RangeChanged += follow;
            if (applyNow)
            {
                follow(this, EventArgs.Empty);
            }
        }
    }
}
