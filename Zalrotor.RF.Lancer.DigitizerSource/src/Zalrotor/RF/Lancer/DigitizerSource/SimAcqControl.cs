/*
 * Simulates an acquisition control with constant limits and readings: sample rate 1e6 to 5e10,
 * record length 2 to 1e9, bandwidth 2e10 and a trigger at 50 percent. Sample rate, record length,
 * vertical scale and termination are the only stored settings, and all but vertical scale raise
 * their change event when the value changes. Setup, initialisation, default and dispose calls do
 * nothing, and WaitForStartup returns true at once, so callers need no particular call order.
 */
using System;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class SimAcqControl : IAcqControl
	{
        public string DigitizerType
        {
            get { return "Simulation"; }
        }

        public bool IsSimulation
        {
            get { return true; }
        }

        /// <summary>
        /// Starts at the maximum rate, so a new instance reports the same value as
        /// MaxSamplingFrequency.
        /// </summary>
        private double fs = 5e10;
        /// <summary>
        /// The change event fires only when the new value differs, so setting the same rate
        /// repeatedly stays silent. No range check against the min and max rates is made.
        /// </summary>
        public double SamplingFrequency
        {
            get { return fs; }
            set
            {
                // This is an exact double comparison: on a new instance, setting 5e10 raises
                // nothing, while setting 4.9e10 stores the value and raises the event.
                if (fs != value)
                {
                    fs = value;
                    // The field is updated before the event, so handlers reading SamplingFrequency
                    // see the new rate; with no subscriber, nothing is raised.
                    if (SamplingFrequencyChanged != null)
                        SamplingFrequencyChanged(this, EventArgs.Empty);
                }
            }
        }

        public double MaxSamplingFrequency
        {
            get { return 5e10; }
        }

        public double MinSamplingFrequency
        {
            get { return 1e6; }
        }

        public event EventHandler SamplingFrequencyChanged;
        public event EventHandler MaxSamplingFrequencyChanged;
        public event EventHandler MinSamplingFrequencyChanged;

        private long recordLength;

        /// <summary>
        /// Record length starts at 0, below MinRecordLength, until a caller sets it.
        /// </summary>
        public long RecordLength
        {
            get { return recordLength; }
            set
            {
                // Any value is stored, including ones outside MinRecordLength and MaxRecordLength
                // such as 0 or negatives.
                if (recordLength != value)
                {
                    recordLength = value;
                    if (RecordLengthChanged != null)
                        RecordLengthChanged(this, EventArgs.Empty);
                }
            }
        }

        public long MaxRecordLength
        {
            get { return 1000000000; }
        }

        public long MinRecordLength
        {
            get { return 2; }
        }

        public event EventHandler RecordLengthChanged;
        public event EventHandler MaxRecordLengthChanged;
        public event EventHandler MinRecordLengthChanged;

        /// <summary>
        /// Setting true only raises RunningChanged; Running still reads false afterwards.
        /// </summary>
        public bool Run
        {
            set
            {
                // Setting false does nothing and raises no event.
                if (value)
                {
                    if (RunningChanged != null)
                        RunningChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool Running
        {
            // This is a constant, so a RunningChanged handler that reads it still sees false.
            get { return false; }
        }

        public event EventHandler RunningChanged;

        public string InputDescription
        {
            get { return "Ch"; }
        }

        /// <summary>
        /// Callers get null rather than an empty array for inputs and for supported terminations.
        /// </summary>
        public ISourceOfData[] InputsAvailable
        {
            get { return null; }
        }

        public int InputSelected
        {
            // Stays 0 whatever SetInputSelected is given.
            get { return 0; }
        }

        /// <summary>
        /// Both arguments are ignored, so InputSelected does not change.
        /// </summary>
        public void SetInputSelected(int index, bool controlVert)
        {
        }

        public double Bandwidth
        {
            get { return 2e10; }
        }

        public double MaximumBandwidth
        {
            get { return 2e10; }
        }

        public event EventHandler BandwidthChanged;
        public event EventHandler MaxBandwidthChanged;

        /// <summary>
        /// Starts at 0; unlike the other setters, changes are stored without a comparison or an
        /// event.
        /// </summary>
        private double verticalScale=0;
        public double VerticalScale
        {
            get { return verticalScale; }
            set { verticalScale = value; }
        }

        public string Coupling
        {
            get { return string.Empty; }
        }

        public event EventHandler CouplingChanged;

        /// <summary>
        /// With no initialiser, this starts at the enum's zero value until Termination is set.
        /// </summary>
        private InputTermination termination;

        public InputTermination Termination
        {
            get
            {
                return termination;
            }
            set
            {
                // Uses the same change-only raise as SamplingFrequency, with the field updated
                // before handlers run.
                if (termination != value)
                {
                    termination = value;
                    if (TerminationChanged != null)
                    {
                        TerminationChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public InputTermination[] SupportedTerminations
        {
            get
            {
                return null;
            }
        }

        public event EventHandler SupportedTerminationsChanged;
        public event EventHandler TerminationChanged;


        public double TriggerPositionPercent
        {
            get
            {
                // Fixed at 50 whatever RecordLength or SamplingFrequency is set to.
                return 50.0;
            }
        }

        public event EventHandler TriggerPositionPercentChanged;

        public event EventHandler InternalParameterChanged;

        /// <summary>
        /// All four arguments are ignored, including recordLength, which does not update
        /// RecordLength.
        /// </summary>
        public void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert, int recordLength)
        {
        }

        public bool WaitForStartup()
        {
            // Reports success at once without waiting.
            return true;
        }

        public void Initialize()
        {
        }
        public void SetToDefaultSettings()
        {
            
        }

        /// <summary>
        /// Always succeeds and reports an option mask with only bit 0 set.
        /// </summary>
        public bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask)
        {
            nomenclature = "simulation";
            sn = "simulation";
            optionMask = new OptionMaskWrapper();
            optionMask.Set(0, true);
            return true;
        }

        public double GetVerticalScaleMargin()
        {
            // No margin is added to the vertical scale.
            return 0.0;
        }


        public void Dispose()
        {
        }
    }
}
