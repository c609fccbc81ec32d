using System.Collections.Generic;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The half of SpuriousDSP that calls the DSPL spurious engine, the filter-to-window mapping and the
    /// release.
    /// </summary>
    public partial class SpuriousDSP
    {
        public unsafe SpuriousDSP()
        {
            rangePlans = new List<RangePlan>();
            pDSP = DSPL.Spurious.New();
            vecCplx32 = DSPL.VecCplx32.New(0);
            vecReal32 = DSPL.VecReal32.New(0);
            m_simulation = InSimulationMode();
        }

        /// <summary>
        /// Plans the ranges (tunings, samples, trace points per tuning); the plans are recomputed only when
        /// a range or the reference settings changed.
        /// </summary>
        public unsafe RangePlan[] GetRanges(RangeSettings[] settings, bool includeCarrier, float referencePowerW, float carrierThreshold_dBm,
            double carrierFrequency, double carrierIntegrationBW)
        {
            rangeSettingsChanged = CopyAllSettingsIn(settings);
            rangeSettingsChanged |= CacheReferenceParameters(includeCarrier, referencePowerW, carrierThreshold_dBm, carrierFrequency, carrierIntegrationBW);
            if (rangeSettingsChanged || pRangePlans == null || numRangePlans != settings.Length)
            {
                pRangePlans = DSPL.Engine<DSPL.SpuriousEngine>(pDSP).Plan(pRangeSettings, settings.Length, includeCarrier, referencePowerW,
                    carrierThreshold_dBm, carrierFrequency, carrierIntegrationBW);
                numRangePlans = settings.Length;
            }
            AllocateRangePlans(numRangePlans);
            int memoryUsageFactor = 0;
            for (int j = 0; j < numRangePlans; j++)
            {
                memoryUsageFactor = System.Math.Max(memoryUsageFactor, CopyOneRangePlanOut(settings[j], pRangePlans + j, j));
            }
            slowMode = DetermineMode(memoryUsageFactor);
            return rangePlans.ToArray();
        }

        /// <summary>Selects the range whose data follows, with the number of CISPR pieces combined for it.</summary>
        public void Init(int rangeIndex, int cisprPieces)
        {
            currentRangeIndex = rangeIndex;
        }

        public unsafe DSPLErrorCode SetData(IQArray iq, int dataSetIndex, int tuningIndex, int rangeIndex)
        {
            Helper.CopyIQ32(iq, vecCplx32, 0, iq.Count);
            return (DSPLErrorCode)DSPL.Engine<DSPL.SpuriousEngine>(pDSP).SetData(vecCplx32, dataSetIndex, tuningIndex, rangeIndex);
        }

        /// <summary>The detected trace (dBm) of a tuning; trace index 0 starts the detection, later ones add frames.</summary>
        public unsafe void GetTrace(FloatArray trace, int rangeIndex, int tuningIndex, int traceIndex, DetectorType detector)
        {
            DSPL.Engine<DSPL.SpuriousEngine>(pDSP).GetTrace(vecReal32, rangeIndex, tuningIndex, traceIndex, (DSPL.DetectorType)detector);
            Helper.CopyFloat(vecReal32, trace);
        }

        /// <summary>Carrier power (W) in the integration band, found with the reference range's data.</summary>
        public unsafe double GetCarrierPower(int rangeIndex)
        {
            return DSPL.Engine<DSPL.SpuriousEngine>(pDSP).CarrierPower(rangeIndex);
        }

        static DSPL.WindowType ConvertToWindowType(Filter filter)
        {
            switch (filter)
            {
                case Filter.MIL6dB:
                    return DSPL.WindowType.Mil6dB;
                case Filter.CISPR:
                    return DSPL.WindowType.CISPR;
                default:
                    return DSPL.WindowType.Gaussian;
            }
        }

        unsafe void DisposeNative()
        {
            if (!disposed)
            {
                disposed = true;
                DSPL.Delete(pDSP);
                DSPL.Free(pRangeSettings);
                DSPL.VecCplx32.Delete(vecCplx32);
                DSPL.VecReal32.Delete(vecReal32);
                pDSP = null;
                pRangeSettings = null;
            }
        }
    }
}
