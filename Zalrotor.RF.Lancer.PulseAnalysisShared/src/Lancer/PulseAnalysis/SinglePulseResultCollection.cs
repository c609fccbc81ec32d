using System;
using System.Xml.Serialization;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// SinglePulseResultCollection Interface
    /// </summary>
    public interface ISinglePulseResultCollection
    {
        /// <summary>
        /// Gets the number of pulses in the collection
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns the scalar result for the specified index
        /// </summary>
        IScalarResult GetResult(PulseResultType resultType, int pulseIndex);

        /// <summary>
        /// Returns a Nullable PulseDetails structure for the specified index
        /// </summary>
        PulseDetails? GetDetails(int pulseIndex);

        /// <summary>
        /// Retrieves the intensity waveform with the given pulse number into the waveform provided
        /// </summary>
        PulseValueStatus GetIntensityWaveform(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform);

        /// <summary>
        /// Requests the maximum possible width value
        /// </summary>
        double MaxPulseWidth { get; }
        
        /// <summary>
        /// Requests the maximum possible repetition interval
        /// </summary>
        double MaxRepetitionInterval { get; }

        /// <summary>
        /// Determines if the pulse-pulse phase result of the specified pulse is invalid
        /// </summary>
        bool PulsePulsePhaseInvalid(PulseResultType resultType, int pulseIndex);

        /// <summary>
        /// Requests the pulse margin value
        /// </summary>
        double PulseMargin { get; }
    }

    /// <summary>
    /// SinglePulseResultCollection Internal Interface
    /// </summary>
    public interface ISinglePulseResultCollectionInternal : ISinglePulseResultCollection
    {        
        /// <summary>
        /// Sets the details structure for a pulse at the given output index in the output
        /// </summary>
        void SetDetails(int pulseIndex, PulseDetails details, int fragmentIndex, double samplingInterval, long fragmentOffset, bool analysisComplete);

        /// <summary>
        /// Sets the scalar results structure
        /// </summary>
        void SetScalars(int pulseIndex, PulseScalars scalars, AcquisitionTimeSpan timeSpan, bool analysisComplete);

        /// <summary>
        /// Sets the sample number t = 0.
        /// </summary>
        void SetReference(long referenceSamples);

        /// <summary>
        /// Retrieves the intensity vector for a given analysis fragment
        /// </summary>
        bool GetIntensityVector(int fragmentIndex, out FloatArray intensityVector, out UIntArray intensityVectorIndex);

        /// <summary>
        /// Update the intensity vector to reflect a completed fragment
        /// </summary>
        void IntensityVectorComplete(int fragmentIndex, long fragmentStart, long fragmentEnd, long vectorStart, long vectorEnd);

        /// <summary>
        /// Get a vector attached to a certain pulse index
        /// </summary>
        bool GetVector(PulseVectors which, int pulseIndex, out FloatArray vector);

        /// <summary>
        /// Get the fragment number and offset associated with a Pulse
        /// </summary>
        bool GetFragmentInfo(int pulseIndex, out long fragmentOffset, out int fragmentNumber);

        /// <summary>
        /// Clears data within the collection
        /// </summary>
        void Clear();

        /// <summary>
        /// Add's the next available element to the collection
        /// </summary>
        void AddElement();

        /// <summary>
        /// Retrieves the memory usage of the collection (for all pulses)
        ///  or for a limited number of pulses
        /// </summary>
        long GetMemoryUsage(int firstNPulses);
        
        /// <summary>
        /// Invalidates all elements in the collection
        /// </summary>
        void InvalidateAll();

        /// <summary>
        /// Does everything that needs to be done for a new analysis
        /// </summary>
        void InitializeNewAnalysis();

        /// <summary>
        /// Sets the number of valid pulses in the collection
        /// </summary>
        void SetNumberValidPulses(int totalNumberPulses);
    }
}
