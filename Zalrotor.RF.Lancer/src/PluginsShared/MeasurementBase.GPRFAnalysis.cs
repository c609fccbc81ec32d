using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementBase
    {
        private int m_numberAcquisitionsNeeded = 1;
        private StatusConditionInformation[] m_statusConditions = new StatusConditionInformation[0];

        /// <summary>Acquisitions the measurement needs for one full result (int.MaxValue: as many as it asks for).</summary>
        protected void SetNumberAcquisitionsNeeded(int count)
        {
            if (count != m_numberAcquisitionsNeeded)
            {
                m_numberAcquisitionsNeeded = count;
                if (NumberAcquisitionsNeededChanged != null)
                {
                    NumberAcquisitionsNeededChanged(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>True once the measurement is stopped and not re-analysing stored records: record processing gives up.</summary>
        protected bool Aborting
        {
            get { return Stopped && !Reanalyzing; }
        }

        /// <summary>The status conditions this measurement raises.</summary>
        protected void InitializeMeasurementStatusConditions(StatusConditionInformation[] conditions)
        {
            m_statusConditions = conditions;
        }

        /// <summary>Adds (or removes) a status condition of this measurement, with text after its message.</summary>
        protected void MeasurementStatusCondition(StatusConditionInformation info, bool add, string additionalMessage)
        {
            IStatusConditions conditions = m_analysis == null || Type == null ? null
                : m_analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(Type.MeasurementIdentifier);
            if (conditions == null || info == null)
            {
                return;
            }
            if (add)
            {
                conditions.AddStatusCondition(info, additionalMessage);
            }
            else
            {
                conditions.RemoveStatusCondition(info.Identifier);
            }
        }

        protected void MeasurementStatusCondition(StatusConditionInformation info, bool add)
        {
            MeasurementStatusCondition(info, add, null);
        }

        /// <summary>The settings of the RF source the measurement is set up on, or null.</summary>
        protected IRFInputSourceSettings GetRFSettings()
        {
            return SourceProxy as IRFInputSourceSettings;
        }
    }
}
