using System;
using System.Xml.Serialization;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Returns every declared result type, in the order Enum.GetValues gives them, which is sorted
    /// by underlying value.
    /// </summary>
    public class PulseResults
    {
        /// <summary>
        /// Gets all Pulse Result Types
        /// </summary>
        public static PulseResultType[] GetResultTypes()
        {
            // The CLR allows treating an enum array as an int array. This cast
            // throws InvalidCastException if PulseResultType's underlying type ever stops being
            // int.
            int[] allTypes = (int[])Enum.GetValues(typeof(PulseResultType));
            // Same length as the value list, so each declared value gets exactly one slot.
            // Duplicate underlying values appear once each.
            PulseResultType[] types = new PulseResultType[allTypes.Length]; 
            
            for (int i = 0; i < allTypes.Length; i++)
            {
                // Converts back to the enum type so callers get a typed array rather than the
                // CLR's reinterpreted view.
                types[i] = (PulseResultType)allTypes[i];
            }
            return types;
        }
    }

    /// <summary>
    /// Pulse Scalar Value
    /// </summary>
    [Serializable]
    public struct PulseScalarValue
    {
        /// Pulse Scalar result value
        public float Value;
        /// Pulse Scalar result units
        public UnitsType Units;
        /// Pulse Scalar result value status
        public PulseValueStatus Status;

        /// <summary>
        /// Initialize the Pulse Scalar Value with the value provided
        /// </summary>
        public void Set(float val, UnitsType units, PulseValueStatus status)
        {
            // This is a struct, so calling Set on a copy, such as a property getter's result,
            // leaves the stored value unchanged.
            Value = val;
            Units = units;
            Status = status;
        }
    }

    /// <summary>
    /// Status of the FFT Trace Results
    /// </summary>
    [Serializable]
    public enum FFTTraceResultStatus
    {
        /// Trace Results are OK
        OK = 0,
        /// Trace FFT results invalid - not enough points in FFT window
        InvalidResult,
        /// Trace FFT results invalid - not enough pulses to make a FFT
        NotEnoughPulses,
    }


    /// <summary>
    /// Pulse frequency offset type
    /// </summary>
    [Serializable]
    public enum PulseFrequencyOffsetType
    {
        /// Frequency offset is set automatically
        Auto = 0,

        /// Frequency offset is set manually
        Manual,
    }

    /// <summary>
    /// Pulse Power Fifty Percent Level measurement method
    /// </summary>
    [Serializable]
    public enum PulseFiftyPercentLevel
    {
        /// fifty percent level is based on peak voltage
        Voltage = 0,

        /// fifty percent level is based on peak power
        Power,
    }

    /// <summary>
    /// Pulse measurement filter parameter
    /// </summary>
    [Serializable]
    public enum PulseMeasurementFilter
    {
        /// No filter - full available max bandwidth
        [ValueDescription("No Filter - Max BW")]
        NoFilterMaxBW = 0,

        /// No filter
        [ValueDescription("No Filter")]
        NoFilter,

        /// Gaussian Filter
        Gaussian,
    }

    /// <summary>
    /// Pulse Ripple and Droop Point Location Method
    /// </summary>
    [Serializable]
    public enum PulsePointLocationMethod
    {
        /// Pulse Average Amplitude
        [ValueDescription("Pulse Average Amplitude")]
        PulseAverageAmplitude = 0,

        /// Independent (adjusts for droop)
        [ValueDescription("Independent (adjusts for droop)")]
        Independent,
    }

    /// Pulse Trace pulse full scale locking
    [Serializable]
    public enum PulsePulseTraceFullScaleType
    {
        /// Locked to the selected pulse.
        SelectedPulse = 0,

        /// Updated to the maximum pulse in the signal.
        MaxPulse = 1,
    }

    /// <summary>
    /// Pulse rise and fall measurement levels
    /// </summary>
    [Serializable]
    public enum PulseRiseFall
    {
        /// Ten to ninety percent.
        TenNinety = 0,

        /// Twenty to eighty percent.
        TwentyEighty = 1,
    }
}
