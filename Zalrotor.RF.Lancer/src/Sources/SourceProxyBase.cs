/*
 * Shared base for source proxies. It holds the IRSASystem, the span, center frequency and
 * next-center-frequency hint cells that subclasses create, and the current measurement with its
 * status-condition interface. Setting Measurement looks up the status conditions for that
 * measurement type, and SetMeasurmentStatusCondition adds or removes condition numbers through
 * them.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Sources
{
    public class SourceProxyBase
    {
        protected IRSASystem system;
        protected NumericCell cellSpan;
        protected NumericCell cellCenterFrequency;
        protected NumericCell cellNextCenterFrequencyHint;
        protected NumericCell cellReferenceLevel;
        
        private IMeasurementInternal measurement;
        private IStatusConditions measurementConditions;
        
        public SourceProxyBase()
        {
        }

        public SourceProxyBase(IRSASystem system)
        {
            this.system = system;            
        }

        public IMeasurementInternal Measurement
        {
            get
            {
                return measurement;
            }
            // The value must not be null: the setter dereferences it right away to fetch the
            // status-condition interface for that measurement type.
            set
            {
                measurement = value;
                measurementConditions = measurement.Analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(measurement.Type.MeasurementIdentifier);
            }
        }

        public INumericSetting Span
        {
            get
            {
                return cellSpan;
            }
        }

        public INumericSetting CenterFrequency
        {
            get
            {
                return cellCenterFrequency;
            }
        }

        public INumericSetting NextCenterFrequencyHint
        {
            get
            {
                return cellNextCenterFrequencyHint;
            }
        }

        public INumericSetting ReferenceLevel
        {
            get
            {
                return null;
            }
        }

        // The proxy object must support this interface (public with set/get).
        public bool SpanValid
        {
            get { return m_spanValid; }
            // cellSpan must already exist; marking the span invalid sets cellSpan.AlwaysChanged to
            // true, and marking it valid clears it.
            set
            {
                m_spanValid = value;
                cellSpan.AlwaysChanged = !m_spanValid;
            }
        }

        public void StatusCondition(int id, bool add, string additionalMessage)
        {
            SetMeasurmentStatusCondition(id, add, additionalMessage);
        }

        public void SetMeasurmentStatusCondition(int piErrorNumber, bool add, string additionalMessage)
        {
            // Nothing happens until a Measurement has been assigned, and condition number 0 is
            // ignored; when removing a condition, additionalMessage is not used.
            if (measurementConditions != null && piErrorNumber != 0)
            {
                if (add)
                {
                    measurementConditions.AddStatusCondition(piErrorNumber, additionalMessage);
                }
                else
                {
                    measurementConditions.RemoveStatusCondition(piErrorNumber);
                }
            }
        }
        private bool m_spanValid = true;
    }
}
