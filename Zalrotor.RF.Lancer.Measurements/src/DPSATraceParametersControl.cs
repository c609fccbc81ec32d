/*
 * Shows a set of DPSA traces (bitmap, +peak, -peak, average and math) behind one selector and
 * binds each trace's editing controls to its parameters. The Traces setter wires the controls to
 * the parameter objects and registers change handlers with collectionHelper before calling
 * Initialize. When a trace's Active flag changes, DoActiveValueChangedActions picks the active
 * trace by a fixed priority, syncs the combo box, shows only that trace kind's controls and passes
 * its parameters to the base class. Picking an entry in the combo box writes Active back to the
 * chosen trace. Traces must be set before any handler runs, since most handlers dereference traces
 * without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public partial class DPSATraceParametersControl : PluginsShared.TraceParametersControl
    {
        #region Fields

        /// <summary>
        /// These indices must match the order of the items the designer puts in
        /// comboBoxSelectedTrace: Bitmap, +Peak Trace, -Peak Trace, Avg Trace, Math Trace.
        /// Reordering either side means changing both.
        /// </summary>
        private const int IndexBitmapTrace = 0;
        private const int IndexMaxTrace = 1;
        private const int IndexMinTrace = 2;
        private const int IndexAvgTrace = 3;
        private const int IndexMathTrace = 4;

        /// <summary>
        /// Null until the Traces setter runs; only SupportsIndependentTraces_ValueChanged guards
        /// against that.
        /// </summary>
        private IDPSATraces traces;

        /// <summary>
        /// Holds every handler registration made in the Traces setter and is disposed with the
        /// control in Dispose.
        /// </summary>
        private IsdbNotifyHelper collectionHelper = new IsdbNotifyHelper();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DPSATraceParametersControl"/>
        /// class.
        /// </summary>
        public DPSATraceParametersControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Write-only. The controls are bound to their parameters first, so they already have
        /// parameters when the handlers are registered and Initialize is called.
        /// </summary>
        public IDPSATraces Traces
        {
            set
            {
                traces = value;

                traceSelectionControlLeftOperand.Parameter = traces.MathTrace.LeftOperand;
                traceSelectionControlRightOperand.Parameter = traces.MathTrace.RightOperand;

                checkBoxDotPersistence.Parameter = traces.BitmapTrace.DotPersistenceEnable;
                necVariablePersistence.Parameter = traces.BitmapTrace.VariableDotPersistence;
                necIntensity.Parameter = traces.BitmapTrace.Intensity;

                // Each of the five Active flags shares one handler. Among them, only the MaxTrace
                // registration passes true as the third argument.
                collectionHelper.Add(traces.BitmapTrace.Active, this.Active_ValueChanged, false);
                collectionHelper.Add(traces.MaxTrace.Active, this.Active_ValueChanged, true);
                collectionHelper.Add(traces.MinTrace.Active, this.Active_ValueChanged, false);
                collectionHelper.Add(traces.AvgTrace.Active, this.Active_ValueChanged, false);
                collectionHelper.Add(traces.MathTrace.Active, this.Active_ValueChanged, false);

                collectionHelper.Add(traces.BitmapTrace.DotPersistence, DotPersistenceChanged, true);
                collectionHelper.Add(traces.BitmapTrace.DotPersistenceEnable, DotPersistenceEnable_ValueChanged, true);

                collectionHelper.Add(traces.SupportsIndependentTraces, SupportsIndependentTraces_ValueChanged, true);

                collectionHelper.Initialize();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Chooses the trace to show by priority: Max, then Min, then Avg, then Math, then Bitmap.
        /// For example, with both MinTrace and MathTrace active, MinTrace wins, the combo box moves
        /// to index 2 and the label reads "-Pk".
        /// </summary>
        protected override void DoActiveValueChangedActions()
        {
            // Stays Normal for the three detector traces (+Pk, -Pk, Average), which share one
            // control layout.
            WhichTrace whichTrace = WhichTrace.Normal;
            ITraceParameters traceParameters = null;

            if (traces.MaxTrace.Active.Value)
            {
                traceParameters = traces.MaxTrace;
                // Setting SelectedIndex can raise comboBoxSelectedTrace_SelectedIndexChanged,
                // which returns early while IgnoreSelectedTraceIndexChanged is set.
                comboBoxSelectedTrace.SelectedIndex = IndexMaxTrace;
                labelDetectionSetting.Text = "+Pk";
            }
            else
            {
                if (traces.MinTrace.Active.Value)
                {
                    traceParameters = traces.MinTrace;
                    comboBoxSelectedTrace.SelectedIndex = IndexMinTrace;
                    labelDetectionSetting.Text = "-Pk";
                }
                else
                {
                    if (traces.AvgTrace.Active.Value)
                    {
                        traceParameters = traces.AvgTrace;
                        comboBoxSelectedTrace.SelectedIndex = IndexAvgTrace;
                        labelDetectionSetting.Text = "Average";
                    }
                    else
                    {
                        if (traces.MathTrace.Active.Value)
                        {
                            whichTrace = WhichTrace.Math;
                            traceParameters = traces.MathTrace;
                            comboBoxSelectedTrace.SelectedIndex = IndexMathTrace;
                        }
                        else
                        {
                            if (traces.BitmapTrace.Active.Value)
                            {
                                whichTrace = WhichTrace.Bitmap;
                                traceParameters = traces.BitmapTrace;
                                comboBoxSelectedTrace.SelectedIndex = IndexBitmapTrace;
                            }
                            else
                            {
                                // With no trace active at all, the bitmap trace is still the one
                                // shown.
                                whichTrace = WhichTrace.Bitmap;
                                traceParameters = traces.BitmapTrace;
                                comboBoxSelectedTrace.SelectedIndex = IndexBitmapTrace;
                            }
                        }
                    }
                }
            }

            // show or hide some controls
            ShowHideControls(whichTrace);

            // Access additional properties
            IDPSATraceParameters parameters = traceParameters as IDPSATraceParameters;
            if (parameters != null)
            {
                // A detection choice is handed to the base only when the range offers more than
                // one value. With a range of length 1 it becomes null, and the fixed text label is
                // shown in place of a selector.
                IEnumParameter<TraceDetection> detection =
                    parameters.Detection.Range.Length > 1 ? parameters.Detection : null;

                // This runs after ShowHideControls, so the visibility set here overrides the one
                // that method gave labelDetectionSetting.
                if (detection == null)
                {
                    labelDetectionSetting.Visible = true;
                }
                else
                {
                    labelDetectionSetting.Visible = false;
                }
                
                base.SetTraceParameters(parameters, parameters.MultiTraceProcessing, detection);
            }
            else
            {
                // Parameters that are not IDPSATraceParameters go through the overload without
                // processing or detection.
                base.SetTraceParameters(traceParameters);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Handles the dot persistence enable changed event for the bitmap trace.
        /// </summary>
        private void DotPersistenceEnable_ValueChanged(object sender, EventArgs e)
        {
            // Both radio buttons follow the enable flag. The numeric entry also needs the Variable
            // type, so enabled plus Infinite leaves it disabled.
            bool trueColorDot = traces.BitmapTrace.DotPersistenceEnable.Value;
            bool variableDot = traces.BitmapTrace.DotPersistence.Value == DotPersistenceType.Variable;

            radioButtonInfinitePersistence.Enabled = trueColorDot;
            radioButtonVariableDotPersistence.Enabled = trueColorDot;
            necVariablePersistence.Enabled = trueColorDot && variableDot;
        }

        /// <summary>
        /// Can be raised during setup before traces is assigned, hence the null check.
        /// </summary>
        private void SupportsIndependentTraces_ValueChanged(object sender, EventArgs e)
        {
            if (traces == null)
            {
                return;
            }

            // Only the three detector entries are renamed from Trace1 to Trace3. The Bitmap and
            // Math entries keep the designer text.
            comboBoxSelectedTrace.Items[IndexMaxTrace] = traces.Trace1.ShortDescription;
            comboBoxSelectedTrace.Items[IndexMinTrace] = traces.Trace2.ShortDescription;
            comboBoxSelectedTrace.Items[IndexAvgTrace] = traces.Trace3.ShortDescription;
        }

        /// <summary>
        /// Handles the dot persistence changed event for the bitmap trace.
        /// </summary>
        private void DotPersistenceChanged(object sender, EventArgs e)
        {
            // Mirrors the parameter into the radio buttons. Setting Checked raises
            // radioButtonVariable_CheckedChanged, which writes back the value that was just read.
            bool dotsAreVariable = traces.BitmapTrace.DotPersistence.Value == DotPersistenceType.Variable;

            this.radioButtonVariableDotPersistence.Checked = dotsAreVariable;
            this.radioButtonInfinitePersistence.Checked = !dotsAreVariable;
            // This enables the value entry only when the Variable type is chosen and the enable
            // flag is on, matching the enable handler.
            this.necVariablePersistence.Enabled = dotsAreVariable && traces.BitmapTrace.DotPersistenceEnable.Value;
        }

        /// <summary>
        /// Only the Variable button is wired. Checking Infinite unchecks Variable, because both
        /// buttons share this control as their parent, and that raises this handler with Checked
        /// false, which selects Infinite.
        /// </summary>
        private void radioButtonVariable_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonVariableDotPersistence.Checked == true)
            {
                traces.BitmapTrace.DotPersistence.Value = DotPersistenceType.Variable;
            }
            else
            {
                traces.BitmapTrace.DotPersistence.Value = DotPersistenceType.Infinite;
            }
        }

        /// <summary>
        /// Changes the visibility of this dialog's controls so that previously
        /// inactive controls become enabled and previously active controls become
        /// disabled.
        /// </summary>
        /// <param name="which"></param>
        private void ShowHideControls(WhichTrace which)
        {
            // Exactly one of these three flags is true for any WhichTrace value.
            bool showAllTheStuffTheMathTraceDoes = which == WhichTrace.Math;
            bool showAllTheStuffThatNormalTraceDoes = which == WhichTrace.Normal;
            bool showAllTheStuffTheBitmapTraceDoes = which == WhichTrace.Bitmap;

            // The function parameter controls are only ever hidden here. For Normal their
            // visibility is left as the base class set it.
            if (!showAllTheStuffThatNormalTraceDoes)
            {
                // disable the function parameters
                necFunctionParameter.Visible = false;
                this.labelFunctionParameter.Visible = false;
            }

            // things that only the normal trace does
            this.eecProcessing.Visible = showAllTheStuffThatNormalTraceDoes;
            this.labelDetectionSetting.Visible = showAllTheStuffThatNormalTraceDoes;
            this.labelDetection.Visible = showAllTheStuffThatNormalTraceDoes;
            this.labelFunction.Visible = showAllTheStuffThatNormalTraceDoes;

            // things that only the math trace does
            this.labelMathMinus.Visible = showAllTheStuffTheMathTraceDoes;
            this.traceSelectionControlLeftOperand.Visible = showAllTheStuffTheMathTraceDoes;
            this.traceSelectionControlRightOperand.Visible = showAllTheStuffTheMathTraceDoes;

            // things that only the bitmap trace does
            this.checkBoxDotPersistence.Visible = showAllTheStuffTheBitmapTraceDoes;
            this.radioButtonVariableDotPersistence.Visible = showAllTheStuffTheBitmapTraceDoes;
            this.radioButtonInfinitePersistence.Visible = showAllTheStuffTheBitmapTraceDoes;
            this.necVariablePersistence.Visible = showAllTheStuffTheBitmapTraceDoes;

            // the "intensity" stuff only appears when the bitmap has no density
            bool hasDensity = traces.BitmapTrace.SupportsDensity.Value;
            this.labelIntensity.Visible = showAllTheStuffTheBitmapTraceDoes && !hasDensity;
            this.necIntensity.Visible = showAllTheStuffTheBitmapTraceDoes && !hasDensity;
        }

        /// <summary>
        /// Sets Active on the chosen trace only and never clears the others, so the priority order
        /// in DoActiveValueChangedActions decides what is displayed. A SelectedIndex of -1 matches
        /// no case and changes nothing.
        /// </summary>
        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreSelectedTraceIndexChanged)
            {
                return;
            }

            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexBitmapTrace: // Bitmap
                    traces.BitmapTrace.Active.Value = true;
                    break;

                case IndexMaxTrace: // +Peak
                    traces.MaxTrace.Active.Value = true;
                    break;

                case IndexMinTrace: // -Peak
                    traces.MinTrace.Active.Value = true;
                    break;

                case IndexAvgTrace: // Average
                    traces.AvgTrace.Active.Value = true;
                    break;

                case IndexMathTrace: // Math
                    traces.MathTrace.Active.Value = true;
                    break;
            }
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Indicates which kind of trace is chosen in the selector.
        /// </summary>
        private enum WhichTrace
        {
            /// <summary>
            /// Indicates that the normal trace was chosen.
            /// </summary>
            Normal,

            /// <summary>
            /// Indicates that the math trace was chosen.
            /// </summary>
            Math,

            /// <summary>
            /// Indicates that the bitmap trace was chosen.
            /// </summary>
            Bitmap
        }

        #endregion
    }
}
