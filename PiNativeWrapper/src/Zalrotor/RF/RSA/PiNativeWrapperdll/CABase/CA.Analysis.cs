/*
 * Carries out the remote set and query commands for the timing, frequency, power-unit, marker and
 * window settings of the selected analysis. Each public handler looks up the parameter object it
 * needs from the selected analysis. It then passes that object to a small private wrapper, which
 * reads the new value from the input list or writes the current value to the output list. Keyword
 * text is converted through the EnumMappings tables declared as static fields, each built and
 * finished once when the class is initialized. When a lookup gives null, the handler stops there:
 * it reads no input and writes no output.
 */
using System;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public static partial class CABase
    {
        /// <summary>
        /// Analysis time, spectrum time, frequency, power units, markers and measurement windows of the
        /// active analysis.
        /// </summary>
        public static unsafe partial class CA
        {
            // Keywords of the analysis settings that have no map in the Globals files (from the enum members).
            public static EnumMappings MapTimingReference = Map("ACQuisition", "AcquisitionStart", "TRIGger", "TriggerPoint", "EXTernal", "EXT2RisingEdge");
            /// <summary>
            /// Pairs the COMMon and INDependent keywords with the Common and Independent names, in
            /// the order Map expects.
            /// </summary>
            public static EnumMappings MapSpectrumTimeMode = Map("COMMon", "Common", "INDependent", "Independent");
            public static EnumMappings MapMarkerMode = Map("ABSolute", "Absolute", "DELTa", "Delta");
            /// <summary>
            /// Holds twelve pairs, one per power unit, so the array passed to Map has 24 strings,
            /// keyword first and name second.
            /// </summary>
            public static EnumMappings MapPowerUnits = Map("DBM", "dBm", "DBMV", "dBmV", "WATTs", "Watts", "VOLTs", "Volts", "AMPS", "Amps", "DBUW", "dBuW", "DBUV", "dBuV", "DBUA", "dBuA", "DBW", "dBW", "DBV", "dBV", "DBUV_M", "dBuVPerMeter", "DBUA_M", "dBuAPerMeter");

            /// <summary>
            /// Takes a flat list of keyword and name pairs, so the count must be even; an odd count
            /// makes pairs[i + 1] run past the end of the array. For example, Map("ABSolute",
            /// "Absolute", "DELTa", "Delta") adds ABSolute with Absolute when i is 0, and DELTa
            /// with Delta when i is 2. FinishedAdds is called only after the loop, once every pair
            /// has been added.
            /// </summary>
            private static EnumMappings Map(params string[] pairs)
            {
                EnumMappings map = new EnumMappings();
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    map.Add(pairs[i], pairs[i + 1]);
                }
                map.FinishedAdds();
                return map;
            }

            /// <summary>
            /// Uses the Lancer-specific parameters of the selected analysis and gives null when
            /// there are none, so callers can chain it with ?.
            /// </summary>
            private static IAnalysisTimingParameters Timing(ParseStatusSrun* status)
            {
                ILancerAnalysisParameters p = GetSelectedLancerAnalysisParameters(status);
                return p == null ? null : p.AnalysisTiming;
            }

            /// <summary>
            /// Unlike Timing, this uses the general analysis parameters, so marker commands need
            /// only an IAnalysisParameters, not the Lancer form.
            /// </summary>
            private static IMarkers Markers(ParseStatusSrun* status)
            {
                IAnalysisParameters p = GetSelectedAnalysisParameters(status);
                return p == null ? null : p.Markers;
            }

            /// <summary>
            /// Reads the double from the list only when a parameter exists, so with no selected
            /// analysis the input list is left unread.
            /// </summary>
            private static void SetNumeric(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    SetNumericParameter(p, InputDouble(list), status);
                }
            }

            private static void QueryNumeric(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    OutputNumericParameter(p, status, list);
                }
            }

            /// <summary>
            /// Passes the result of SetAuto to Check together with status, so a rejected change can
            /// be recorded in the parse status.
            /// </summary>
            private static void SetAuto(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    Check(p.SetAuto(InputBool(list)), status);
                }
            }

            private static void QueryAuto(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    OutputBool(p.Auto, status, list);
                }
            }

            /// <summary>
            /// Copies the native keyword into a managed string up to its terminating zero, then
            /// SetEnumParameter translates it through the map.
            /// </summary>
            private static void SetEnum(IEnumParameterBase p, EnumMappings map, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    SetEnumParameter(p, new string(InputEnum(list)), map, status);
                }
            }

            private static void QueryEnum(IEnumParameterBase p, EnumMappings map, DTOListSrun* list, ParseStatusSrun* status)
            {
                if (p != null)
                {
                    OutputEnumParameter(p, map, status, list);
                }
            }

            #region Analysis and spectrum time

            /// <summary>
            /// Like every handler in this form, it uses only the list and status arguments; cp,
            /// driver and header are there to match the shared signature.
            /// </summary>
            public static void SetAnalysisLength(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { IAnalysisTimingParameters t = Timing(status); SetNumeric(t?.LengthRequested, inlist, status); }

            public static void QueryAnalysisLength(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.LengthRequested, outlist, status); }

            /// <summary>
            /// The actual length has only a query. The value that can be set is LengthRequested, so
            /// the requested and actual lengths may differ.
            /// </summary>
            public static void QueryAnalysisLengthActual(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.LengthActual, outlist, status); }

            /// <summary>
            /// Auto mode belongs to the same LengthRequested parameter as the length value, so
            /// setting the length and switching auto both act on one object.
            /// </summary>
            public static void SetAutoAnalysisLength(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetAuto(Timing(status)?.LengthRequested, inlist, status); }

            public static void QueryAutoAnalysisLength(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryAuto(Timing(status)?.LengthRequested, outlist, status); }

            /// <summary>
            /// The reference keyword (ACQuisition, TRIGger or EXTernal) is translated through
            /// MapTimingReference before it is stored in StartReference.
            /// </summary>
            public static void SetAnalysisStartReference(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetEnum(Timing(status)?.StartReference, MapTimingReference, inlist, status); }

            public static void QueryAnalysisStartReference(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryEnum(Timing(status)?.StartReference, MapTimingReference, outlist, status); }

            /// <summary>
            /// The analysis start is kept in the Offset parameter, and SetAnalysisStartAuto sets
            /// auto mode on that same Offset parameter.
            /// </summary>
            public static void SetAnalysisStart(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetNumeric(Timing(status)?.Offset, inlist, status); }

            public static void QueryAnalysisStart(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.Offset, outlist, status); }

            public static void SetAnalysisStartAuto(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetAuto(Timing(status)?.Offset, inlist, status); }

            public static void QueryAnalysisStartAuto(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryAuto(Timing(status)?.Offset, outlist, status); }

            public static void SetSpectrumTimeMode(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetEnum(Timing(status)?.SpectrumMode, MapSpectrumTimeMode, inlist, status); }

            public static void QuerySpectrumTimeMode(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryEnum(Timing(status)?.SpectrumMode, MapSpectrumTimeMode, outlist, status); }

            /// <summary>
            /// The spectrum start and length are separate parameters from the analysis start and
            /// length; SpectrumMode is kept in its own enum parameter.
            /// </summary>
            public static void SetSpectrumStart(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetNumeric(Timing(status)?.SpectrumOffset, inlist, status); }

            public static void QuerySpectrumStart(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.SpectrumOffset, outlist, status); }

            public static void SetSpectrumLength(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetNumeric(Timing(status)?.SpectrumLengthRequested, inlist, status); }

            public static void QuerySpectrumLength(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.SpectrumLengthRequested, outlist, status); }

            public static void SetAutoSpectrumLength(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetAuto(Timing(status)?.SpectrumLengthRequested, inlist, status); }

            public static void QueryAutoSpectrumLength(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryAuto(Timing(status)?.SpectrumLengthRequested, outlist, status); }

            /// <summary>
            /// Like LengthActual, SpectrumLengthActual can only be queried.
            /// </summary>
            public static void QuerySpectrumLengthActual(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(Timing(status)?.SpectrumLengthActual, outlist, status); }

            #endregion

            #region Frequency and units

            /// <summary>
            /// Power units come straight from the Lancer parameters rather than from the timing
            /// object. When there are no parameters, ?. passes null and SetEnum does nothing.
            /// </summary>
            public static void SetPowerUnits(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetEnum(GetSelectedLancerAnalysisParameters(status)?.PowerUnits, MapPowerUnits, inlist, status); }

            public static void QueryPowerUnits(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryEnum(GetSelectedLancerAnalysisParameters(status)?.PowerUnits, MapPowerUnits, outlist, status); }

            public static void SetMeasurementFrequency(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { SetNumeric(GetSelectedLancerAnalysisParameters(status)?.MeasurementFrequency, inlist, status); }

            public static void QueryMeasurementFrequency(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status) { QueryNumeric(GetSelectedLancerAnalysisParameters(status)?.MeasurementFrequency, outlist, status); }

            /// <summary>
            /// Unlike the SetNumeric path, this reads the boolean before looking up the analysis,
            /// so the input is taken from the list even when no analysis is selected.
            /// </summary>
            public static void SetFreqCenterLock(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
            {
                bool locked = InputBool(inlist);
                ILancerAnalysisParameters p = GetSelectedLancerAnalysisParameters(status);
                if (p != null)
                {
                    SetBooleanParameter(p.LockCenterFrequencyToMeasurementFrequency, locked, status);
                }
            }

            /// <summary>
            /// Writes the lock state to the output list only when Lancer parameters are found;
            /// otherwise the output list is left unchanged.
            /// </summary>
            public static void QryFreqCenterLock(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
            {
                ILancerAnalysisParameters p = GetSelectedLancerAnalysisParameters(status);
                if (p != null)
                {
                    OutputBooleanParameter(p.LockCenterFrequencyToMeasurementFrequency, status, outlist);
                }
            }

            #endregion

            #region Markers

            /// <summary>
            /// The marker handlers take only the values they use, not the full command signature.
            /// With no selected analysis, ?. turns each call into a no-op.
            /// </summary>
            public static void SetAllMarkersDisabled(ParseStatusSrun* status) { Markers(status)?.DisableAllMarkers(); }

            /// <summary>
            /// Adding a marker enables the next one and deleting a marker disables the last one, so
            /// markers are added and removed in order from the end.
            /// </summary>
            public static void MarkerAdd(ParseStatusSrun* status) { Markers(status)?.EnableNextMarker(); }

            public static void MarkerDelete(ParseStatusSrun* status) { Markers(status)?.DisableLastMarker(); }

            /// <summary>
            /// Takes the mode as raw native text rather than from an input list; the text must end
            /// with a zero so it can become a string.
            /// </summary>
            public static void SetMarkerMode(sbyte* mode, ParseStatusSrun* status)
            {
                IMarkers m = Markers(status);
                if (m != null)
                {
                    SetEnumParameter(m.Mode, new string(mode), MapMarkerMode, status);
                }
            }

            public static void QueryMarkerMode(DTOListSrun* outlist, ParseStatusSrun* status) { QueryEnum(Markers(status)?.Mode, MapMarkerMode, outlist, status); }

            public static void SetPeakThreshold(DTOListSrun* inlist, ParseStatusSrun* status) { SetNumeric(Markers(status)?.PeakThreshold, inlist, status); }

            public static void QueryPeakThreshold(DTOListSrun* outlist, ParseStatusSrun* status) { QueryNumeric(Markers(status)?.PeakThreshold, outlist, status); }

            public static void SetPeakExcursion(DTOListSrun* inlist, ParseStatusSrun* status) { SetNumeric(Markers(status)?.PeakExcursion, inlist, status); }

            public static void QueryPeakExcursion(DTOListSrun* outlist, ParseStatusSrun* status) { QueryNumeric(Markers(status)?.PeakExcursion, outlist, status); }

            /// <summary>
            /// The signal-density threshold, excursion and smoothing are stored in the DPx
            /// parameters of the markers and use the same numeric wrappers as peak threshold and
            /// excursion.
            /// </summary>
            public static void SetMarkerSignalDensityThreshold(DTOListSrun* inlist, ParseStatusSrun* status) { SetNumeric(Markers(status)?.DPxThreshold, inlist, status); }

            public static void QryMarkerSignalDensityThreshold(DTOListSrun* outlist, ParseStatusSrun* status) { QueryNumeric(Markers(status)?.DPxThreshold, outlist, status); }

            public static void SetMarkerSignalDensityExcursion(DTOListSrun* inlist, ParseStatusSrun* status) { SetNumeric(Markers(status)?.DPxExcursion, inlist, status); }

            public static void QryMarkerSignalDensityExcursion(DTOListSrun* outlist, ParseStatusSrun* status) { QueryNumeric(Markers(status)?.DPxExcursion, outlist, status); }

            public static void SetMarkerSignalDensitySmoothing(DTOListSrun* inlist, ParseStatusSrun* status) { SetNumeric(Markers(status)?.DPxSmoothing, inlist, status); }

            public static void QryMarkerSignalDensitySmoothing(DTOListSrun* outlist, ParseStatusSrun* status) { QueryNumeric(Markers(status)?.DPxSmoothing, outlist, status); }

            #endregion

            /// <summary>
            /// The display update ratio of the spectrum (or DPSA) measurement. No part of the program keeps
            /// that ratio, so the query answers with an execution error.
            /// </summary>
            public static void UpdateRatio(bool dpsa, ParseStatusSrun* status, DTOListSrun* outlist)
            {
                SetError(status, ErrorCodeSrun.ExecutionError, "Update ratio not available");
            }

            #region Measurement windows

            /// <summary>
            /// Unlike the other lookups in this class, this records an ExecutionError with the text
            /// "No analysis" itself. That happens both when RsaSystem is null and when the active
            /// analysis has no chain.
            /// </summary>
            private static IAnalysisChainParameter ActiveChain(ParseStatusSrun* status)
            {
                IAnalysisChainParameter chain = RsaSystem == null ? null : RsaSystem.AnalysisChains.GetAnalysisChain(RsaSystem.AnalysisChains.ActiveAnalysis);
                if (chain == null)
                {
                    SetError(status, ErrorCodeSrun.ExecutionError, "No analysis");
                }
                return chain;
            }

            /// <summary>The measurement shown in the selected (primary) window.</summary>
            public static void SelectActiveWindowQuery(DTOListSrun* outlist, ParseStatusSrun* status)
            {
                // A null primary view is sent as an empty string, so the query still writes a
                // value.
                IAnalysisChainParameter chain = ActiveChain(status);
                if (chain != null)
                {
                    OutputString(chain.PrimaryMeasurementView ?? string.Empty, status, outlist);
                }
            }

            /// <summary>The measurements of every open window.</summary>
            public static void SelectAllWindowQuery(DTOListSrun* outlist, ParseStatusSrun* status)
            {
                // Joins the view names with commas and no spaces; two views X and Y give "X,Y",
                // and a null list gives an empty string.
                IAnalysisChainParameter chain = ActiveChain(status);
                if (chain != null)
                {
                    OutputString(string.Join(",", chain.MeasurementViews ?? new string[0]), status, outlist);
                }
            }

            /// <summary>The measurement the acquisition settings are optimized for.</summary>
            public static void OptimizeMeasWindowQuery(DTOListSrun* outlist, ParseStatusSrun* status)
            {
                IAnalysisChainParameter chain = ActiveChain(status);
                if (chain != null)
                {
                    // Prefers the requested primary view, falls back to the current primary view,
                    // and sends an empty string when both are null.
                    OutputString(chain.RequestedPrimaryMeasurementView ?? chain.PrimaryMeasurementView ?? string.Empty, status, outlist);
                }
            }

            #endregion
        }
    }
}
