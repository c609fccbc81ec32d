/*
 * Extends the scale controls with a wrap selector and a phase reference entry, laid out below them
 * at fixed positions. Nothing is bound until PhaseParameters is set, which points the two controls
 * at the wrap and reference parameters.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Scale settings of the Phase vs Time view, with the phase wrap and phase reference.
    /// </summary>
    public class PhaseScaleControl : ScaleControl
    {
        private EnumControl<PhaseWrap> eecWrap = new EnumControl<PhaseWrap>();
        private NumericEntryControl necPhaseReference = new NumericEntryControl();

        public PhaseScaleControl()
        {
            // Labels sit at x 8 and their controls at x 120, in rows 30 pixels apart (226 and
            // 256), each control 4 pixels above its label.
            Label labelWrap = new Label { Text = "Wrap:", AutoSize = true, Location = new Point(8, 226) };
            Label labelReference = new Label { Text = "Phase reference:", AutoSize = true, Location = new Point(8, 256) };
            eecWrap.Location = new Point(120, 222);
            eecWrap.Size = new Size(120, 22);
            necPhaseReference.Location = new Point(120, 252);
            necPhaseReference.Size = new Size(120, 22);
            Controls.AddRange(new Control[] { labelWrap, eecWrap, labelReference, necPhaseReference });
        }

        public IPhaseVsTimeParameters PhaseParameters
        {
            set
            {
                // Write-only, and a null value throws here before either control is bound.
                eecWrap.Parameter = value.YAxisBehaviour;
                necPhaseReference.Parameter = value.PhaseReference;
            }
        }
    }
}
