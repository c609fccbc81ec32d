/*
 * Static helper that command handlers use to reach the instrument's managed parameter model
 * through native parser data. A handler reads its arguments from the native input list, changes
 * parameters through the Set methods and answers queries by building native DTOs that it appends
 * to the output list. Every failure ends in SetError, which writes a code, message and detail into
 * the shared parse status. The system that commands act on is the one stored by SetSystem, or the
 * process-wide RSASystem.System when none was stored. ReadNew puts these parts together: it finds
 * the active analysis, starts waiting for results, sets Run and then blocks until the results are
 * complete or the wait times out.
 */
using System;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public static partial class CABase
    {
        /// <summary>
        /// The PI helper used by every command handler: reads the parameters the parser put in the input
        /// list, writes responses to the output list, sets and reads the instrument's parameters with the
        /// parse status carrying any error, and links the PI client (events, errors) to the system.
        /// </summary>
        public static unsafe partial class CA
        {
            private static IPIClient s_client;
            /// <summary>
            /// Static and shared by every caller; stays null until SetSystem is called, and
            /// RsaSystem then falls back to the process-wide system.
            /// </summary>
            private static IRSASystem s_system;

            #region Errors

            /// <summary>
            /// Any exception becomes an ExecutionError with its Message as the detail and no
            /// message part.
            /// </summary>
            public static void HandleException(ParseStatusSrun* status, Exception ex)
            {
                SetError(status, ErrorCodeSrun.ExecutionError, ex.Message);
            }

            public static void SetError(ParseStatusSrun* status, ErrorCodeSrun code, string detail)
            {
                // A null message makes the four-argument overload pass a null pointer instead of
                // allocating a native string.
                SetError(status, code, null, detail);
            }

            public static void SetError(ParseStatusSrun* status, ErrorCodeSrun code, string message, string detail)
            {
                // Both strings are copied into native buffers that are deleted right after
                // SetParseError returns, so the pointers are valid only during that call.
                sbyte* m = message == null ? null : PiNative.NewString(message);
                sbyte* d = PiNative.NewString(detail);
                PiNative.SetParseError(status, code, m, d);
                PiNative.delete(m);
                PiNative.delete(d);
            }

            /// <summary>Reports the result of setting a parameter: out of range, not licensed or disabled is an error.</summary>
            public static void Check(SetVal result, ParseStatusSrun* status)
            {
                // Any other SetVal result, success included, leaves the status as it is.
                if (result == SetVal.OutOfRange)
                {
                    SetError(status, ErrorCodeSrun.DataOutOfRange, null);
                }
                else if (result == SetVal.NotLicensed || result == SetVal.NoChangeDisabled)
                {
                    SetError(status, ErrorCodeSrun.SettingsConflict, null);
                }
            }

            /// <summary>Puts an error of the system on the event queue when the PI error system says it belongs there.</summary>
            public static void AddErrorToEventQueue(PIErrorInformation info, object context)
            {
                // Nothing is reported when info is null or EventQueue is false; context is not
                // read.
                if (info != null && info.EventQueue)
                {
                    PiNative.ReportError(info.EventQueueErrorNumber, info.Description);
                }
            }

            /// <summary>Checks the numeric suffix of the keyword at the position against its range.</summary>
            public static void VerifyHeader(int keywordPosition, uint min, uint max, HeaderSrun* header, ParseStatusSrun* status)
            {
                // Both bounds are inclusive: with min 1 and max 4, a suffix of 4 passes and a
                // suffix of 5 sets HeaderSuffixOutOfRange.
                uint value = Module1.GetKeywordValue(Module1.GetHeaderKeyword(header, keywordPosition));
                if (value < min || value > max)
                {
                    SetError(status, ErrorCodeSrun.HeaderSuffixOutOfRange, null);
                }
            }

            #endregion

            /// <summary>Trace of the overlapped command waits.</summary>
            public static void Trace(string message)
            {
                // ReadNew passes this method to ResultsCompleteWait as its trace callback.
                System.Diagnostics.Trace.WriteLine(message);
            }

            #region Input

            private static DTO* Input(DTOListSrun* list, int index)
            {
                // There is no bounds check and no type check: the caller's cast assumes the parser
                // put that DTO type at that index, and optional arguments should be tested with
                // HasInput first.
                return PiNative.GetDtoAt(list, index);
            }

            public static bool InputBool(DTOListSrun* list) { return InputBool(list, 0); }

            /// <summary>
            /// Only BoolSrun.True gives true; any other value gives false.
            /// </summary>
            public static bool InputBool(DTOListSrun* list, int index) { return Module1.GetBoolValue((BoolDTO*)Input(list, index)) == BoolSrun.True; }

            public static double InputDouble(DTOListSrun* list) { return InputDouble(list, 0); }

            public static double InputDouble(DTOListSrun* list, int index) { return PiNative.GetNrfValue((NrfDTO*)Input(list, index)); }

            public static int InputInteger(DTOListSrun* list) { return InputInteger(list, 0); }

            /// <summary>
            /// Math.Round uses banker's rounding here, so 2.5 becomes 2 and 3.5 becomes 4 before
            /// the cast to int.
            /// </summary>
            public static int InputInteger(DTOListSrun* list, int index) { return (int)Math.Round(InputDouble(list, index)); }

            public static sbyte* InputEnum(DTOListSrun* list) { return InputEnum(list, 0); }

            public static sbyte* InputEnum(DTOListSrun* list, int index) { return PiNative.GetEnumValue((EnumDTO*)Input(list, index)); }

            public static string InputString(DTOListSrun* list) { return InputString(list, 0); }

            public static string InputString(DTOListSrun* list, int index)
            {
                int size;
                // The length comes back through the pointer, and exactly size characters are read,
                // so no terminator is needed.
                sbyte* text = Module1.GetStringBufValue((StringBufDTO*)Input(list, index), &size);
                return new string(text, 0, size);
            }

            /// <summary>
            /// With a count of 2, indexes 0 and 1 give true and index 2 gives false.
            /// </summary>
            public static bool HasInput(DTOListSrun* list, int index) { return index < Module1.GetDtoListCount(list); }

            #endregion

            #region Output

            /// <summary>
            /// Responses are appended in call order, so a handler must output values in the order
            /// the response lists them.
            /// </summary>
            private static void Append(void* dto, ParseStatusSrun* status, DTOListSrun* list)
            {
                PiNative.AppendDto(list, (DTO*)dto, status);
            }

            public static void OutputDouble(double value, ParseStatusSrun* status, DTOListSrun* list)
            {
                // Each output DTO is a native block of DtoSize that is constructed in place and
                // appended to the list; this code does not free it. Doubles use the NR3 (exponent)
                // form and integers the NR1 form.
                Append(PiNative.ConstructNrfDto((NrfDTO*)PiNative.@new(PiNative.DtoSize), value, NumericOutputTypesSrun.NR3), status, list);
            }

            public static void OutputInteger(int value, ParseStatusSrun* status, DTOListSrun* list)
            {
                Append(PiNative.ConstructNrfDto((NrfDTO*)PiNative.@new(PiNative.DtoSize), value, NumericOutputTypesSrun.NR1), status, list);
            }

            public static void OutputBool(bool value, ParseStatusSrun* status, DTOListSrun* list)
            {
                Append(PiNative.ConstructBoolDto((BoolDTO*)PiNative.@new(PiNative.DtoSize), value ? BoolSrun.True : BoolSrun.False), status, list);
            }

            public static void OutputString(string value, ParseStatusSrun* status, DTOListSrun* list)
            {
                // The native copy is deleted after Append, so the delete must stay after the
                // append.
                sbyte* text = PiNative.NewString(value);
                Append(PiNative.ConstructStringBufDto((StringBufDTO*)PiNative.@new(PiNative.DtoSize), text, (int)PiNative.strlen(text), BoolSrun.True, BoolSrun.True), status, list);
                PiNative.delete(text);
            }

            public static void OutputKeyword(string keyword, EnumListSrun* list, ParseStatusSrun* status, DTOListSrun* outlist)
            {
                sbyte* text = PiNative.NewString(keyword);
                Append(PiNative.ConstructEnumDto((EnumDTO*)PiNative.@new(PiNative.DtoSize), list, text), status, outlist);
                PiNative.delete(text);
            }

            public static void OutputFloats(float[] values, ParseStatusSrun* status, DTOListSrun* list)
            {
                // The array DTO is sized to values.Length, then Marshal.Copy fills its native data
                // buffer; an empty array copies nothing.
                NrfArrayDTO* dto = PiNative.ConstructNrfArrayDto((NrfArrayDTO*)PiNative.@new(PiNative.DtoSize), values.Length, NumericOutputTypesSrun.NR3);
                System.Runtime.InteropServices.Marshal.Copy(values, 0, (IntPtr)Module1.GetNrfArrayData(dto), values.Length);
                Append(dto, status, list);
            }

            /// <summary>Binary block of the values' little-endian bytes (floats, ushorts...).</summary>
            public static void OutputBlock(Array values, ParseStatusSrun* status, DTOListSrun* list)
            {
                // Buffer.ByteLength counts raw bytes, so 3 floats give 12 bytes; BlockCopy keeps
                // the machine's byte order.
                byte[] data = new byte[Buffer.ByteLength(values)];
                Buffer.BlockCopy(values, 0, data, 0, data.Length);
                // The managed array is pinned only while the block DTO is built and appended.
                fixed (byte* d = data)
                {
                    Append(PiNative.ConstructBlockDto((BlockDTO*)PiNative.@new(PiNative.DtoSize), (sbyte*)d, data.Length, BoolSrun.True, BoolSrun.True), status, list);
                }
            }

            /// <summary>Counts (no base units) as NR1, other values as NR3, in base units.</summary>
            public static void OutputNumericParameter(INumericParameter parameter, ParseStatusSrun* status, DTOListSrun* list)
            {
                decimal value = parameter.ValueDecimal;
                // With no base units, 12.0 goes out as NR1 12. A value of 12.5, any value with
                // units such as Hz, or a magnitude of int.MaxValue or more goes out as NR3, which
                // also keeps the int cast in range.
                if (string.IsNullOrEmpty(parameter.BaseUnitsString) && value == decimal.Truncate(value) && Math.Abs(value) < int.MaxValue)
                {
                    OutputInteger((int)value, status, list);
                }
                else
                {
                    OutputDouble(parameter.Value, status, list);
                }
            }

            public static void OutputBooleanParameter(IBooleanParameter parameter, ParseStatusSrun* status, DTOListSrun* list)
            {
                OutputBool(parameter.Value, status, list);
            }

            public static void OutputStringParameter(IStringParameter parameter, ParseStatusSrun* status, DTOListSrun* list)
            {
                OutputString(parameter.Value, status, list);
            }

            /// <summary>The short form of the keyword the mapping gives the parameter's value.</summary>
            public static void OutputEnumParameter(IEnumParameterBase parameter, EnumMappings mapping, ParseStatusSrun* status, DTOListSrun* list)
            {
                // When the value has no keyword, the error detail is the value string and nothing
                // is appended to the output list.
                string keyword = mapping.Map.GetKey(parameter.ValueString, true);
                if (keyword == null)
                {
                    SetError(status, ErrorCodeSrun.ExecutionError, parameter.ValueString);
                    return;
                }
                OutputKeyword(keyword, mapping.EnumList, status, list);
            }

            #endregion

            #region Setting parameters

            public static void SetNumericParameter(INumericParameter parameter, double value, ParseStatusSrun* status)
            {
                // 7.9e28 lies just below decimal.MaxValue (about 7.92e28), so the decimal cast
                // cannot overflow; NaN and infinities are also reported as DataOutOfRange instead
                // of throwing.
                if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) > 7.9e28)
                {
                    SetError(status, ErrorCodeSrun.DataOutOfRange, null);
                    return;
                }
                Check(parameter.SetValueDecimal((decimal)value), status);
            }

            public static void SetNumericParameter(INumericParameter parameter, int value, ParseStatusSrun* status)
            {
                // Every int converts to decimal exactly, so no range guard is needed here.
                Check(parameter.SetValueDecimal(value), status);
            }

            public static void SetBooleanParameter(IBooleanParameter parameter, bool value, ParseStatusSrun* status)
            {
                Check(parameter.SetValue(value), status);
            }

            public static void SetStringParameter(IStringParameter parameter, string value, ParseStatusSrun* status)
            {
                Check(parameter.SetValue(value), status);
            }

            /// <summary>Sets the parameter to the value the mapping gives the keyword (short or long form).</summary>
            public static void SetEnumParameter(IEnumParameterBase parameter, string keyword, EnumMappings mapping, ParseStatusSrun* status)
            {
                // An unknown keyword sets IllegalParameterValue with the keyword as the detail and
                // leaves the parameter unchanged.
                string value = mapping.Map.GetItem(keyword);
                if (value == null)
                {
                    SetError(status, ErrorCodeSrun.IllegalParameterValue, keyword);
                    return;
                }
                Check(parameter.SetValueString(value), status);
            }

            #endregion

            #region System

            /// <summary>
            /// Static, so the client stored here is the one for the whole process.
            /// </summary>
            public static void SetClient(IPIClient client) { s_client = client; }

            public static void SetSystem(IRSASystem system) { s_system = system; }

            /// <summary>The system the PI works on: the one set by the client, else the process's own.</summary>
            public static IRSASystem RsaSystem
            {
                get { return s_system ?? RSASystem.System; }
            }

            public static void SubscribeToEvents(bool all) { }

            public static void UnsubscribeFromEvents(bool all) { }

            /// <summary>The parameters of the active analysis, or null.</summary>
            public static IAnalysisParameters SelectedAnalysisParameters
            {
                get
                {
                    IRSASystem system = RsaSystem;
                    // This is null when the system, its AnalysisChains or the analysis instance is
                    // missing.
                    IAnalysis analysis = system == null || system.AnalysisChains == null ? null : system.Analyses.GetAnalysisInstance(system.AnalysisChains.ActiveAnalysis);
                    return analysis == null ? null : analysis.SystemParameters;
                }
            }

            /// <summary>The parameters of the active analysis; an execution error when there is none.</summary>
            public static IAnalysisParameters GetSelectedAnalysisParameters(ParseStatusSrun* status)
            {
                // The error is set but null is still returned, so callers must check for null and
                // stop, as ReadNew does.
                IAnalysisParameters parameters = SelectedAnalysisParameters;
                if (parameters == null)
                {
                    SetError(status, ErrorCodeSrun.ExecutionError, "No analysis");
                }
                return parameters;
            }

            /// <summary>The open measurement of the active analysis; a settings conflict when it is not open.</summary>
            public static IMeasurement GetMeasurement(string measurementId, ParseStatusSrun* status)
            {
                IRSASystem system = RsaSystem;
                // As with the analysis parameters, null comes back together with the error, for
                // example "Measurement not open: X".
                IMeasurement measurement = system == null ? null : system.Analyses.GetMeasurement(system.AnalysisChains.ActiveAnalysis, measurementId);
                if (measurement == null)
                {
                    SetError(status, ErrorCodeSrun.SettingsConflict, "Measurement not open: " + measurementId);
                }
                return measurement;
            }

            public static ILancerAnalysisParameters GetSelectedLancerAnalysisParameters(ParseStatusSrun* status)
            {
                // With no analysis the error is already set; an analysis that is not a Lancer one
                // gives null with no error.
                return GetSelectedAnalysisParameters(status) as ILancerAnalysisParameters;
            }

            /// <summary>Continuous run on starts free run and the analysis; off lets the current acquisition finish.</summary>
            public static void SetInitContinuous(IAnalysisParameters parameters, IBooleanParameter freeRun, bool enabled, ParseStatusSrun* status)
            {
                SetBooleanParameter(freeRun, enabled, status);
                // Turning the mode off only clears free run and leaves Run alone. Run is set even
                // when setting free run reported an error.
                if (enabled)
                {
                    SetBooleanParameter(parameters.Run, true, status);
                }
            }

            /// <summary>
            /// READ: runs one acquisition and analysis of the active analysis and waits (up to a minute)
            /// until its results are complete.
            /// </summary>
            public static void ReadNew(ParseStatusSrun* status)
            {
                IAnalysisParameters parameters = GetSelectedAnalysisParameters(status);
                if (parameters == null)
                {
                    return;
                }
                using (global::System.Threading.ManualResetEvent done = new global::System.Threading.ManualResetEvent(false))
                using (ResultsCompleteWait wait = new ResultsCompleteWait(parameters, Trace))
                {
                    wait.WaitComplete += (sender, e) => done.Set();
                    // The wait starts before Run is set, so a completion that follows at once
                    // cannot be missed. When StartWait returns false, the method does not wait and
                    // reports nothing.
                    bool waiting = wait.StartWait();
                    SetBooleanParameter(parameters.Run, true, status);
                    // The timeout is in milliseconds: 60000 ms is one minute.
                    if (waiting && !done.WaitOne(60000))
                    {
                        SetError(status, ErrorCodeSrun.ExecutionError, "No results");
                    }
                }
            }

            public static void SystemReset(ParseStatusSrun* status)
            {
                // No error is written to the status; any exception from Preset passes on to the
                // caller.
                RsaSystem.Preset();
            }

            #endregion
        }
    }
}
