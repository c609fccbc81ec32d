/*
 * Declares the queries for general-purpose demodulation results: scalar summaries, IQ and error
 * arrays, decoded symbols, timing offsets and the modulation settings in effect. Array queries
 * take the caller's array object as an argument, while scalar queries return their value.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// DSPL Results
    /// </summary>
    public interface IGPDemodResults
    {
        void GetScalarResults(GPDemodScalarResults scalarResults);
        /// <summary>
        /// The Boolean result and parameter are marshalled as single bytes, matching a one-byte
        /// native bool rather than a four-byte BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetIQAtResultPoints(IQArray iqOut, [MarshalAs(UnmanagedType.U1)]bool removedQOffset);
        /// <summary>
        /// This overload has no offset flag and no Boolean result.
        /// </summary>
        void GetIQAtResultPoints(IQArray iqOut);
        void GetRefIQAtResultPoints(IQArray iqOut);
        void GetEVMAtSamples(FloatArray @out);
        void GetMagErrorAtSamples(FloatArray @out);
        void GetPhaseErrorAtSamples(FloatArray @out);
        void GetDecodedSymbols(ShortArray symbolsOut);
        /// <summary>
        /// The flag uses the same one-byte marshalling as the other Boolean parameters.
        /// </summary>
        double GetSymbolOffsetSeconds([MarshalAs(UnmanagedType.U1)]bool secondary);
        double GetArrayOffsetSeconds([MarshalAs(UnmanagedType.U1)]bool removedQOffset);
        void GetPhaseAtResultPoints(FloatArray @out);
        void GetPhaseAtSymbolMiddle(FloatArray @out);
        void GetFrequencyAtResultPoints(FloatArray @out);
        void GetFreqDevStat(FloatArray min, FloatArray max, FloatArray ave);
        GPCPMModulationIndex GetCPMModulationIndex();
        Int32 GetSyncPosition();
        GPModulationType GetResultsModulationType();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetResultsFSKSymbolTimingSearch();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetResultsFSKFrequencyDeviationAuto();
        Double GetResultsSymbolRate();
    }
}
