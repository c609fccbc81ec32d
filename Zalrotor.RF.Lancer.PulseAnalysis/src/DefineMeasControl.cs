/*
 * Builds a panel for the pulse define-measurement settings and binds its controls to an
 * IPulseParameters object. Assigning Parameters binds the fixed settings directly and subscribes
 * to the measurement-time type, then calls Initialize on the helper. On each change of that type,
 * the five time-window controls are bound to the IPulseMeasTime of the chosen result kind. Dispose
 * releases the helper that holds the subscription.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Define-measurement tab of the pulse settings: which part of each pulse a kind of result is
    /// measured over (reference level, start offset, absolute or relative length), the phase
    /// measurement location and the impulse response options.
    /// </summary>
    public class DefineMeasControl : UserControl
    {
        /// <summary>
        /// Holds the single subscription to the measurement-time type and is disposed with the
        /// control.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Kept so MeasTimeTypeChanged can read the current type and its time settings; it is null
        /// until Parameters is set.
        /// </summary>
        IPulseParameters m_parameters;
        EnumControl<PulseMeasurementTimeType> m_timeType = new EnumControl<PulseMeasurementTimeType>();
        EnumControl<PulseMeasurementTimeMethodType> m_method = new EnumControl<PulseMeasurementTimeMethodType>();
        /// <summary>
        /// These four controls, and m_method, are rebound to a different IPulseMeasTime whenever
        /// the measurement-time type changes.
        /// </summary>
        NumericEntryControl m_refLevel = new NumericEntryControl(), m_start = new NumericEntryControl();
        NumericEntryControl m_absolute = new NumericEntryControl(), m_relative = new NumericEntryControl();
        NumericEntryControl m_phaseLocation = new NumericEntryControl(), m_keepOut = new NumericEntryControl();
        ParameterCheckBox m_ampCorrection = new ParameterCheckBox { Text = "IPR amplitude correction" };

        public DefineMeasControl()
        {
            // Four columns hold two label/control pairs per row. The 17 controls fill four rows,
            // so the check box sits alone in a fifth row.
            TableLayoutPanel t = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, AutoSize = true };
            Control[] c = { new Label { Text = "Measure:", AutoSize = true }, m_timeType, new Label { Text = "Length:", AutoSize = true }, m_method,
                new Label { Text = "Ref level (%):", AutoSize = true }, m_refLevel, new Label { Text = "Start offset:", AutoSize = true }, m_start,
                new Label { Text = "Absolute length:", AutoSize = true }, m_absolute, new Label { Text = "Relative length (%):", AutoSize = true }, m_relative,
                new Label { Text = "Phase location:", AutoSize = true }, m_phaseLocation, new Label { Text = "IPR keep-out:", AutoSize = true }, m_keepOut, m_ampCorrection };
            t.Controls.AddRange(c);
            Controls.Add(t);
        }

        public IPulseParameters Parameters
        {
            set
            {
                m_parameters = value;
                m_timeType.Parameter = value.MeasTimeType;
                m_phaseLocation.Parameter = value.PhaseMeasurementLocation;
                m_keepOut.Parameter = value.IPRKeepOutTime;
                m_ampCorrection.Parameter = value.EnableIPRAmpCorrection;
                // Only the measurement-time type is watched; the other settings are bound once
                // above and need no handler.
                m_notifyHelper.Add(value.MeasTimeType, MeasTimeTypeChanged, true);
                m_notifyHelper.Initialize();
            }
        }

        void MeasTimeTypeChanged(object sender, EventArgs e)
        {
            IPulseMeasTime time;
            // Impulse response, ripple and overshoot each have their own time settings, and any
            // other type falls back to the frequency-domain ones. For example, choosing Ripple
            // binds the method, reference level, offset and lengths to RippleMeasTime.
            switch (m_parameters.MeasTimeType.Value)
            {
                case PulseMeasurementTimeType.ImpulseResponse: time = m_parameters.ImpulseResponseMeasTime; break;
                case PulseMeasurementTimeType.Ripple: time = m_parameters.RippleMeasTime; break;
                case PulseMeasurementTimeType.Overshoot: time = m_parameters.OvershootMeasTime; break;
                default: time = m_parameters.FreqDomainMeasTime; break;
            }
            m_method.Parameter = time.TimeMethod;
            m_refLevel.Parameter = time.RefLevel;
            m_start.Parameter = time.StartOffset;
            m_absolute.Parameter = time.AbsoluteLength;
            m_relative.Parameter = time.RelativeLength;
        }

        /// <summary>
        /// The helper is disposed before the base, which releases the subscription to the
        /// measurement-time type.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
