/*
 * Connects native command callbacks to the managed digital demodulation analysis objects. Each
 * entry point receives raw pointers from the native parser: the cp block, input and output lists,
 * driver, parsed header and parse status. Each numbered Func_ entry fixes a measurement kind, and
 * sometimes a result or trace selector, then forwards every pointer to a shared helper. The shared
 * helpers shown here look up parameters or results through the ConstellationGlobals,
 * DiagramGlobals, ErrorVsTimeGlobals and SignalVsTimeGlobals lookups, which all take the status
 * pointer. Each shown helper checks its lookup for null, then either writes a flag or passes a
 * trace to an output helper. The only raw memory access is the keyword reading at the top, and
 * this code keeps no state between calls.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.Shared;

/// <summary>
/// Class contains the hooks from native (PI) to managed (DLL) code.
/// Also some static members from c++ of global scope here.
/// </summary>
internal partial class Module1
{
#region Keyword access

    /// <summary>
    /// Number stored in a parsed keyword.
    /// </summary>
    static internal unsafe uint GetKeywordFlags(KeywordSrun* keyword)
    {
        // Reads a 32-bit signed value 24 bytes into the keyword record and reinterprets it as
        // unsigned, so a negative stored value comes back as a large uint. Callers cast it back to
        // int, which restores the original signed value.
        return (uint)(*(int*)((byte*)keyword + 24));
    }

    /// <summary>
    /// Keyword at the given position in the parsed header.
    /// </summary>
    static internal unsafe KeywordSrun* GetKeywordAt(HeaderSrun* header, int index)
    {
        // Keyword records are treated as packed 36 bytes apart, starting 16 bytes into the header.
        // For example, index 2 gives offset 16 + 2 * 36 = 88. No bounds check is made, so the
        // index must be below the number of keywords the parser filled in.
        return (KeywordSrun*)((byte*)header + 16 + index * 36);
    }

#endregion Keyword access

#region PI stubs

    /// <summary>
    /// Marker amplitude query. It passes the magnitude extended-result name to qryMarkerYHelper. C#
    /// chooses the overload with four arguments (a name, an int selector, the status and the output
    /// list) rather than the diagram overload, because of the argument list. The cp, input list and
    /// driver pointers are accepted to fit the native callback shape, but this method does not read
    /// them.
    /// </summary>
    static internal unsafe void qryMarkerAmpl(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The value read from keyword 2 is passed on as the marker selector. It relies on the
        // command header having at least three parsed keywords; with fewer, the read lands past
        // the filled entries.
        qryMarkerYHelper(ConstellationMeasurementMarkerExtension.MagnitudeExtendedResult.name, (int)Module1.GetKeywordFlags(Module1.GetKeywordAt(header, 2)), status, outputlist);
    }

    /// <summary>
    /// Phase query with the same shape as the amplitude query. It differs only in the
    /// extended-result name, so both address the marker in the same way.
    /// </summary>
    static internal unsafe void qryMarkerPhase(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The header, status and output list reach the helper unchanged. Only the name chooses
        // which marker quantity is returned.
        qryMarkerYHelper(ConstellationMeasurementMarkerExtension.PhaseExtendedResult.name, (int)Module1.GetKeywordFlags(Module1.GetKeywordAt(header, 2)), status, outputlist);
    }

    /// <summary>
    /// Frequency-deviation query, the third member of the marker Y family that reads its selector
    /// from keyword 2.
    /// </summary>
    static internal unsafe void qryMarkerFreqDev(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Worked cast: if keyword 2 stores -1, GetKeywordFlags returns 4294967295 as a uint, and
        // the int cast here turns it back into -1 before the helper sees it.
        qryMarkerYHelper(ConstellationMeasurementMarkerExtension.FrequencyExtendedResult.name, (int)Module1.GetKeywordFlags(Module1.GetKeywordAt(header, 2)), status, outputlist);
    }

    /// <summary>
    /// One native entry point serves two queries, and the flag chooses which marker result name is
    /// looked up. It is marshalled as a one-byte bool, so the native caller must pass a single
    /// byte, not a four-byte BOOL.
    /// </summary>
    static internal unsafe void qryMarkerSymbolandValue(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, [MarshalAs(UnmanagedType.U1)] Boolean symbol)
    {
        // True asks for the symbol number at the marker; false asks for the symbol value. Both
        // read the same marker selector from keyword 2.
        if (symbol)
        {
            // The symbol-number name goes to the same four-argument helper. Only the name differs
            // from the value branch below.
            qryMarkerYHelper(ConstellationMeasurementMarkerExtension.SymbolNumberExtendedResult.name, (int)Module1.GetKeywordFlags(Module1.GetKeywordAt(header, 2)), status, outputlist);
        }
        else
        {
            // The symbol-value name is used whenever the one-byte flag is zero. Any non-zero byte
            // takes the other branch.
            qryMarkerYHelper(ConstellationMeasurementMarkerExtension.SymbolExtendedResult.name, (int)Module1.GetKeywordFlags(Module1.GetKeywordAt(header, 2)), status, outputlist);
        }
    }

    /// <summary>
    /// Outputs the constellation I/Q data. Nothing is written to the output list when no
    /// measurement is available.
    /// </summary>
    static internal unsafe void fetchConsteTrace(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The local starts as null and the lookup replaces it at once, so the null test below only
        // ever sees the lookup's result.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IConstellationMeasurement meas = null;

        // The lookup is given only the status pointer. It does not depend on any header keyword or
        // on the input list.
        meas = ConstellationGlobals.GetMeasurement(
            status);

        // A null measurement means the lookup failed. Any error reporting through the status is
        // left to GetMeasurement, so this method simply returns.
        if (null != meas)
        {
            // The measurement, status and output list are passed together. What the output list
            // receives is decided by OutputIQHelper, not by this method.
            ConstellationGlobals.OutputIQHelper(
                meas, status, outputlist);
        }
    }

    /// <summary>
    /// This is a set command, so it takes no output list. The input list is not read because
    /// setting the flag carries no argument.
    /// </summary>
    static internal unsafe void resetDiagramHorizScale(CPSrun* cp,
        DTOListSrun* inputlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        // Typed as the parameters interface, so only the members that interface exposes, such as
        // the reset flag, are reachable from here.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IGPDigitalDemodParameters parms = null;

        // Called without a class prefix, unlike the Globals lookups used elsewhere. It takes only
        // the status pointer, and its result alone decides whether the reset is written.
        parms = GetGPDDAnalysis(status);

        // A null result skips the write, so the command then changes nothing and returns normally.
        if (null != parms)
        {
            // Writing true acts as a trigger rather than a stored state. Each command issues a
            // reset, whatever the current value is.
            parms.ResetDiagramHorizontalScale.Value = true;
        }
    }

#endregion PI stubs

#region Diagram commands

    /// <summary>
    /// Shared by the eye and trellis diagram commands. The DiagramEnum overload is chosen at
    /// compile time by the enum type passed in, separate from the error-vs-time and signal-vs-time
    /// overloads.
    /// </summary>
    static internal unsafe void Autoscale(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas)
    {
        // Declared as the diagram parameters interface, which provides the VerticalAutoScale
        // member set below.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IDiagramParameters parms = null;

        // The diagram enum is forwarded unchanged. Entries 4 and 11 run this same code and differ
        // only in the EyeDiagram or TrellisDiagram value.
        parms = DiagramGlobals.GetParameters(status, meas);

        // Null means no parameters came back for that diagram. The method then returns without
        // touching anything.
        if (null != parms)
        {
            // Only automatic vertical scaling is requested here. Scale and offset values sent
            // through other commands are not touched by this method.
            parms.VerticalAutoScale.Value = true;
        }
    }

    /// <summary>
    /// Writes the single result trace of a diagram as X/Y data. Nothing is output when no results
    /// exist for the chosen diagram.
    /// </summary>
    static internal unsafe void fetchTrace(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas)
    {
        // Typed as the plain diagram results interface, which offers the single ResultTrace used
        // below.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IDiagramResults results = null;
        // The trace stays null unless results is found. When results is null, the trace is never
        // used.
        Zalrotor.RF.RSA.Shared.IWaveformResult trace = null;

        // The status and the diagram enum are the only inputs to the lookup. The input list plays
        // no part in choosing the results.
        results = DiagramGlobals.GetResults(status, meas);

        // Any null trace inside a non-null result is passed straight to OutputXYHelper. The output
        // helper has to deal with a result that has no trace yet.
        if (null != results)
        {
            // ResultTrace is read once into the local, so the output helper is handed that one
            // reference.
            trace = results.ResultTrace;
            // The status and output list go with the trace, so whatever X/Y data the helper writes
            // ends up in the caller's output list.
            DiagramGlobals.OutputXYHelper(trace, status, outputlist);
        }
    }

    /// <summary>
    /// Chooses the I, Q or frequency-deviation trace from results that expose I/Q traces.
    /// </summary>
    static internal unsafe void fetchIQTrace(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas, TraceType traceType)
    {
        // Typed as the I/Q results interface, which adds the ITrace, QTrace and FreqDevTrace
        // members read below.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IIQDiagramResults results = null;
        // Each branch below assigns this local, so it is never null because of a missed case. It
        // can only be null if the property itself returns null.
        Zalrotor.RF.RSA.Shared.IWaveformResult trace = null;

        // The cast with "as" yields null when the results for this diagram do not implement the
        // I/Q interface. The command then outputs nothing instead of throwing.
        results = DiagramGlobals.GetResults(status, meas) as Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IIQDiagramResults;

        // This test keeps the property reads below from running on a null result. Diagrams whose
        // results are not I/Q results therefore end the command here.
        if (null != results)
        {
            if (traceType == TraceType.I)
            {
                trace = results.ITrace;
            }
            else if (traceType == TraceType.Q)
            {
                // The Q trace is chosen for TraceType.Q, as used by entries 15 and 41.
                trace = results.QTrace;
            }
            else
            {
                // The frequency-deviation trace is the default branch. Entries 16 and 42 reach it
                // by passing FreqDev.
                trace = results.FreqDevTrace;
            }
            // Output happens once after the branch, so all three trace kinds share the same X/Y
            // output path and status handling.
            DiagramGlobals.OutputXYHelper(trace, status, outputlist);
        }
    }

    /// <summary>
    /// The numbered Func_ entry points are bound by index to the native command table. Each one
    /// only fixes which diagram the shared helper works on, so renumbering or reordering them
    /// changes which instrument command runs which action.
    /// </summary>
    static internal unsafe void Func_gpibDiagramCmds_0(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 0 opens the eye group of seven: scale set, scale query, offset set, offset query,
        // autoscale, graticule set and graticule query.
        setVertScale(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    /// <summary>
    /// Query entry points take both input and output lists; set entry points take a single list.
    /// That signature difference must match what the native dispatcher expects for each command.
    /// </summary>
    static internal unsafe void Func_gpibDiagramCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 1 is the query that pairs with entry 0. The input and output lists keep their
        // order when handed to qryVertScale.
        qryVertScale(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_2(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 2 is the offset setter for the eye diagram. Its single list is forwarded as the
        // helper's only list.
        setVertOffset(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 3 queries the eye offset, pairing with the set at entry 2.
        qryVertOffset(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_4(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 4 resolves to the DiagramEnum Autoscale overload above. The set-style list is
        // passed in the inputlist position, which that overload does not read.
        Autoscale(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_5(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 5 sets the eye graticule state through setGraticuleState, the helper shared with
        // the signal-vs-time entries. Error vs time uses its own helper.
        setGraticuleState(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_6(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 6 closes the eye group with the graticule query.
        qryGraticuleState(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_7(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 7 is entry 0 plus seven: the same scale set, applied to the trellis diagram.
        setVertScale(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_8(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 8 (1 + 7) is the trellis scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_9(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 9 (2 + 7) is the trellis offset set.
        setVertOffset(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 10 (3 + 7) is the trellis offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_11(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 11 (4 + 7) runs the same Autoscale code as entry 4, with TrellisDiagram as the
        // only difference.
        Autoscale(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_12(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 12 (5 + 7) is the trellis graticule set.
        setGraticuleState(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_13(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 13 (6 + 7) ends the trellis group with the graticule query.
        qryGraticuleState(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    /// <summary>
    /// Eye diagram trace fetches, in the order I, Q, then frequency deviation. The trellis diagram
    /// has a single trace, so it uses fetchTrace instead.
    /// </summary>
    static internal unsafe void Func_gpibDiagramCmds_14(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        fetchIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.I);
    }

    static internal unsafe void Func_gpibDiagramCmds_15(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 15 fetches the Q trace. Its read counterpart is entry 41 (15 + 26).
        fetchIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.Q);
    }

    static internal unsafe void Func_gpibDiagramCmds_16(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 16 passes FreqDev, which reaches the default branch of fetchIQTrace.
        fetchIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.FreqDev);
    }

    /// <summary>
    /// The final flag is false for the fetch variants and true for the read variants below (for
    /// example, entry 43). The meaning of the flag is up to readHelper.
    /// </summary>
    static internal unsafe void Func_gpibDiagramCmds_17(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 17 asks readHelper for the eye Value result with the flag false. Entry 43 (17 +
        // 26) makes the same request with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, DiagramResultEnum.Value, false);
    }

    static internal unsafe void Func_gpibDiagramCmds_18(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 18 uses the DiagramEnum fetchTrace overload above, which reads the single
        // ResultTrace of the trellis results.
        fetchTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_19(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 19 is the trellis Value request with the flag false. Entry 45 pairs with it.
        readHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram, DiagramResultEnum.Value, false);
    }

    static internal unsafe void Func_gpibDiagramCmds_20(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 20 opens the eye marker group of ten: maximum, peak higher, peak lower, peak
        // right, peak left, set X, query X, query Y, delta X and delta Y.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_21(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 21 is the second marker action for the eye diagram, the peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_22(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 22 is the peak-lower search on the eye diagram.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_23(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 23 is the peak-right move on the eye diagram.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_24(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 24 is the peak-left move, the last of the five marker search actions.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_25(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 25 sets the eye marker X position. Its list is forwarded as the helper's only
        // list.
        setMarkerXHelper(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 26 queries the eye marker X. This qryMarkerYHelper-family call uses the
        // seven-argument diagram form, not the name-and-selector form used by the marker queries
        // near the top.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_27(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 27 uses the qryMarkerYHelper overload that takes a DiagramEnum. The four-argument
        // version used by the marker amplitude and phase queries is a different overload.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 28 is the eye delta-marker X query.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_29(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 29 ends the eye marker group with the delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_30(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 30 (20 + 10) starts the trellis marker group, in the same order as the eye group.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_31(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 31 (21 + 10) is the trellis peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_32(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 32 (22 + 10) is the trellis peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_33(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 33 (23 + 10) is the trellis peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_34(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 34 (24 + 10) is the trellis peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_35(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 35 (25 + 10) sets the trellis marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_36(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 36 (26 + 10) queries the trellis marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_37(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 37 (27 + 10) queries the trellis marker Y.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_38(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 38 (28 + 10) queries the trellis delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_39(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 39 (29 + 10) ends the trellis marker group with the delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_40(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        readIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.I);
    }

    static internal unsafe void Func_gpibDiagramCmds_41(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 41 is the read-style Q trace for the eye diagram, mirroring entry 15.
        readIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.Q);
    }

    static internal unsafe void Func_gpibDiagramCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 42 passes FreqDev to readIQTrace, mirroring entry 16.
        readIQTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.FreqDev);
    }

    static internal unsafe void Func_gpibDiagramCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 43 repeats entry 17 with the last argument set to true.
        readHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, DiagramResultEnum.Value, true);
    }

    static internal unsafe void Func_gpibDiagramCmds_44(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 44 pairs with entry 18. The trellis diagram uses readTrace for its single trace,
        // just as entry 18 uses fetchTrace.
        readTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_45(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 45 repeats entry 19 with the flag true, which closes the read-style block for the
        // diagrams.
        readHelper(cp, inlist, outlist, driver, header, status, DiagramEnum.TrellisDiagram, DiagramResultEnum.Value, true);
    }

    /// <summary>
    /// Eye diagram I/Q trace enable and select commands. The trellis diagram has no equivalents
    /// here.
    /// </summary>
    static internal unsafe void Func_gpibDiagramCmds_48(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        enableI(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_49(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 49 is the query that pairs with entry 48.
        qryEnableI(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_50(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 50 is the Q counterpart of entry 48.
        enableQ(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_51(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 51 queries the Q enable state, pairing with entry 50.
        qryEnableQ(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram);
    }

    static internal unsafe void Func_gpibDiagramCmds_52(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 52 calls setSelectTrace with TraceType.I. The trace is fixed here by the entry,
        // not taken from the command arguments.
        setSelectTrace(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.I);
    }

    static internal unsafe void Func_gpibDiagramCmds_53(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        querySelectTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.I);
    }

    static internal unsafe void Func_gpibDiagramCmds_54(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 54 is the same select setter as entry 52, fixed to TraceType.Q.
        setSelectTrace(cp, dtolist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.Q);
    }

    static internal unsafe void Func_gpibDiagramCmds_55(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 55 queries the Q selection and ends the eye enable and select block.
        querySelectTrace(cp, inlist, outlist, driver, header, status, DiagramEnum.EyeDiagram, TraceType.Q);
    }

#endregion Diagram commands

#region Error vs time commands

    /// <summary>
    /// The error-vs-time overload reaches the parameters through the measurement object, unlike the
    /// diagram and signal-vs-time overloads, which fetch the parameters directly.
    /// </summary>
    static internal unsafe void Autoscale(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas)
    {
        // This overload needs two locals: the measurement from the lookup, and the parameters
        // taken from that measurement.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IErrorVsTimeMeasurement measurement = null;
        // Typed as the error-vs-time parameters interface, which provides the VerticalAutoScale
        // member written below.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IErrorVsTimeParameters parms = null;

        // The kind (EVM, magnitude error or phase error) is forwarded unchanged, so entries 4, 11
        // and 18 share this code.
        measurement = ErrorVsTimeGlobals.GetMeasurement(status, meas);

        // When the measurement lookup yields null, the method returns without reading Parameters.
        if (null != measurement)
        {
            // Parameters is dereferenced without a null check. This assumes a non-null measurement
            // always has parameters.
            parms = measurement.Parameters;
            // This is the same vertical autoscale request as the diagram and signal-vs-time
            // overloads make, here written on the parameters reached through the measurement.
            parms.VerticalAutoScale.Value = true;
        }
    }

    /// <summary>
    /// Error-vs-time entries come in groups of seven, one group each for EVM, magnitude error and
    /// phase error: scale set and query, offset set and query, autoscale, and graticule set and
    /// query.
    /// </summary>
    static internal unsafe void Func_gpibErrorVsTimeCmds_0(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 0 opens the EVM group. The EvsTimeEnum argument makes C# pick the error-vs-time
        // form of setVertScale.
        setVertScale(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 1 is the EVM scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_2(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 2 is the EVM offset set.
        setVertOffset(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 3 is the EVM offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_4(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 4 resolves to the EvsTimeEnum Autoscale overload, the one that reaches the
        // parameters through the measurement.
        Autoscale(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_5(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 5 uses setEVTGraticuleState. Error-vs-time graticule commands go to this
        // separately named helper rather than setGraticuleState.
        setEVTGraticuleState(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_6(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 6 closes the EVM group with qryEVTGraticuleState.
        qryEVTGraticuleState(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_7(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 7 (0 + 7) starts the magnitude-error group.
        setVertScale(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_8(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 8 (1 + 7) is the magnitude-error scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_9(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 9 (2 + 7) is the magnitude-error offset set.
        setVertOffset(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 10 (3 + 7) is the magnitude-error offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_11(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 11 (4 + 7) is the magnitude-error autoscale.
        Autoscale(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_12(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 12 (5 + 7) is the magnitude-error graticule set.
        setEVTGraticuleState(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_13(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 13 (6 + 7) is the magnitude-error graticule query.
        qryEVTGraticuleState(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_14(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 14 (0 + 14) starts the phase-error group.
        setVertScale(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_15(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 15 is the phase-error scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_16(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 16 is the phase-error offset set.
        setVertOffset(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_17(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 17 is the phase-error offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_18(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 18 is the phase-error autoscale, the third caller of the error-vs-time Autoscale
        // overload.
        Autoscale(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_19(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 19 is the phase-error graticule set.
        setEVTGraticuleState(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_20(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 20 ends the settings block with the phase-error graticule query.
        qryEVTGraticuleState(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_21(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 21 fetches the EVM trace. The EvsTimeEnum argument selects a fetchTrace overload
        // other than the DiagramEnum one above. Its read counterpart is entry 66 (21 + 45).
        fetchTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    /// <summary>
    /// Each of the three measurements has a trace fetch followed by RMS, peak, peak-symbol and
    /// average results, in that order. Entries 66 to 80 repeat this layout with the final flag set
    /// to true.
    /// </summary>
    static internal unsafe void Func_gpibErrorVsTimeCmds_22(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 22 requests the EVM Rms result with the flag false.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Rms, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_23(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 23 requests the EVM Peak result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Peak, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_24(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 24 requests the EVM PeakSymbol result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.PeakSymbol, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_25(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 25 requests the EVM Average result and closes the EVM fetch block of five.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Average, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 26 (21 + 5) fetches the magnitude-error trace.
        fetchTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_27(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 27 requests the magnitude-error Rms result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Rms, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 28 requests the magnitude-error Peak result. Its read counterpart is entry 73 (28
        // + 45).
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Peak, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_29(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 29 requests the magnitude-error PeakSymbol result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.PeakSymbol, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_30(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 30 requests the magnitude-error Average result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Average, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_31(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 31 (21 + 10) fetches the phase-error trace.
        fetchTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_32(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 32 requests the phase-error Rms result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Rms, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_33(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 33 requests the phase-error Peak result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Peak, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_34(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 34 requests the phase-error PeakSymbol result.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.PeakSymbol, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_35(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 35 requests the phase-error Average result and ends the fetch block.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Average, false);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_36(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 36 starts the EVM marker group of ten, in the same order as the diagram marker
        // groups: maximum, peak higher, lower, right, left, set X, query X, query Y, delta X and
        // delta Y.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_37(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 37 is the EVM peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_38(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 38 is the EVM peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_39(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 39 is the EVM peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_40(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 40 is the EVM peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_41(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 41 sets the EVM marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 42 queries the EVM marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 43 queries the EVM marker Y through the EvsTimeEnum overload, which is distinct
        // from the name-and-selector form used by the marker amplitude and phase queries.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_44(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 44 queries the EVM delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_45(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 45 ends the EVM marker group with the delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_46(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 46 (36 + 10) starts the magnitude-error marker group.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_47(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 47 is the magnitude-error peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_48(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 48 is the magnitude-error peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_49(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 49 is the magnitude-error peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_50(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 50 is the magnitude-error peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_51(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 51 sets the magnitude-error marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_52(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 52 queries the magnitude-error marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_53(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 53 queries the magnitude-error marker Y.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_54(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 54 queries the magnitude-error delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_55(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 55 queries the magnitude-error delta-marker Y.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_56(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 56 (36 + 20) starts the phase-error marker group.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_57(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 57 is the phase-error peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_58(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 58 is the phase-error peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_59(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 59 is the phase-error peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_60(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 60 is the phase-error peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_61(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 61 sets the phase-error marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_62(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 62 queries the phase-error marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_63(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 63 queries the phase-error marker Y.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_64(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 64 queries the phase-error delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_65(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 65 ends the marker groups with the phase-error delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_66(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 66 (21 + 45) is the read-style EVM trace and uses readTrace where entry 21 used
        // fetchTrace.
        readTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_67(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 67 repeats entry 22 (EVM Rms) with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Rms, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_68(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 68 repeats entry 23 (EVM Peak) with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Peak, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_69(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 69 repeats entry 24 (EVM PeakSymbol) with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.PeakSymbol, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_70(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 70 repeats entry 25 (EVM Average) with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.EVM, EvsTimeResultEnum.Average, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_71(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 71 (26 + 45) is the read-style magnitude-error trace.
        readTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_72(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 72 repeats entry 27 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Rms, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_73(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 73 repeats entry 28, magnitude-error Peak, with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Peak, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_74(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 74 repeats entry 29 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.PeakSymbol, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_75(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 75 repeats entry 30 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.MagnitudeError, EvsTimeResultEnum.Average, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_76(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 76 (31 + 45) is the read-style phase-error trace.
        readTrace(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_77(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 77 repeats entry 32 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Rms, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_78(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 78 repeats entry 33 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Peak, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_79(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 79 repeats entry 34 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.PeakSymbol, true);
    }

    static internal unsafe void Func_gpibErrorVsTimeCmds_80(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 80 repeats entry 35 and is the last error-vs-time entry.
        readHelper(cp, inlist, outlist, driver, header, status, EvsTimeEnum.PhaseError, EvsTimeResultEnum.Average, true);
    }

#endregion Error vs time commands

#region Signal quality commands

    /// <summary>
    /// Signal-quality entries 0 to 31 use false for the first flag, and entries 32 to 63 use true
    /// and follow the same result order.
    /// </summary>
    static internal unsafe void Func_gpibSignalQualityCmds_0(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 0 requests EvmRms. Its flag-true twin is entry 32 (0 + 32).
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.EvmRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 1 requests EvmPeak. The twin is entry 33.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.EvmPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_2(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // The frequency-deviation table is handled by a dedicated reader rather than readHelperQA,
        // because it is a table and not a single value.
        readFrequencyDeviationTableQA(cp, inlist, outlist, driver, header, status, false);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 3 requests MagnitudeErrorRms. The twin is entry 35.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.MagnitudeErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_4(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 4 requests MagnitudeErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.MagnitudeErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_5(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 5 requests PhaseErrorRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.PhaseErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_6(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 6 requests PhaseErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.PhaseErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_7(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 7 requests OriginOffset.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.OriginOffset);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_8(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 8 requests FrequencyError. Entry 40 (8 + 32) requests the same result with the
        // flag true.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.FrequencyError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_9(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 9 requests QuadratureError.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.QuadratureError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 10 requests GainImbalance.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.GainImbalance);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_11(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 11 requests Rho.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.Rho);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_12(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 12 requests FskErrorRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.FskErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_13(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 13 requests FskErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.FskErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_14(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 14 requests SymbolRateError.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.SymbolRateError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_15(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 15 requests SymbolRate.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.SymbolRate);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_16(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 16 requests the single FrequencyDeviation value. This is separate from the
        // frequency-deviation table read at entry 2.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.FrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_17(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 17 requests FrequencyDeviationError.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.FrequencyDeviationError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_18(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 18 requests PositiveFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.PositiveFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_19(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 19 requests MaxFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.MaxFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_20(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 20 requests NegativeFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.NegativeFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_21(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 21 requests MinFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.MinFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_22(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 22 requests DeviationSymmetry.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.DeviationSymmetry);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_23(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 23 requests TimingError.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.TimingError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_24(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 24 requests ModulationIndex.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.ModulationIndex);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_25(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 25 requests ModulationIndexError.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.ModulationIndexError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 26 requests CarrierFrequencyOffset.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.CarrierFrequencyOffset);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_27(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 27 requests PhaseImbalance.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.PhaseImbalance);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 28 requests SignalToNoiseRatio.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.SignalToNoiseRatio);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_29(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Symbol count goes through the integer reader so that it is not reported as a
        // floating-point value.
        readIntegerHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.SymbolCount);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_30(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 30 requests BurstPower.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.BurstPower);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_31(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 31 requests AveragePower and is the last entry with the flag false.
        readHelperQA(cp, inlist, outlist, driver, header, status, false, MeasResults.AveragePower);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_32(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 32 (0 + 32) starts the flag-true half with EvmRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.EvmRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_33(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 33 requests EvmPeak with the flag true.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.EvmPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_34(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 34 (2 + 32) goes to the table reader again, so the table keeps the same position
        // in both halves.
        readFrequencyDeviationTableQA(cp, inlist, outlist, driver, header, status, true);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_35(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 35 requests MagnitudeErrorRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.MagnitudeErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_36(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 36 requests MagnitudeErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.MagnitudeErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_37(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 37 requests PhaseErrorRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.PhaseErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_38(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 38 requests PhaseErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.PhaseErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_39(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 39 requests OriginOffset.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.OriginOffset);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_40(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 40 requests FrequencyError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.FrequencyError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_41(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 41 requests QuadratureError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.QuadratureError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 42 requests GainImbalance.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.GainImbalance);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 43 requests Rho.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.Rho);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_44(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 44 requests FskErrorRms.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.FskErrorRms);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_45(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 45 requests FskErrorPeak.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.FskErrorPeak);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_46(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 46 requests SymbolRateError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.SymbolRateError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_47(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 47 requests SymbolRate.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.SymbolRate);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_48(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 48 requests FrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.FrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_49(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 49 requests FrequencyDeviationError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.FrequencyDeviationError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_50(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 50 requests PositiveFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.PositiveFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_51(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 51 requests MaxFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.MaxFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_52(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 52 requests NegativeFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.NegativeFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_53(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 53 requests MinFrequencyDeviation.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.MinFrequencyDeviation);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_54(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 54 requests DeviationSymmetry.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.DeviationSymmetry);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_55(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 55 requests TimingError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.TimingError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_56(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 56 requests ModulationIndex.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.ModulationIndex);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_57(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 57 requests ModulationIndexError.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.ModulationIndexError);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_58(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 58 requests CarrierFrequencyOffset.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.CarrierFrequencyOffset);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_59(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 59 requests PhaseImbalance.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.PhaseImbalance);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_60(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 60 requests SignalToNoiseRatio.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.SignalToNoiseRatio);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_61(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 61 (29 + 32) keeps SymbolCount on the integer reader in the flag-true half as
        // well.
        readIntegerHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.SymbolCount);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_62(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 62 requests BurstPower.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.BurstPower);
    }

    static internal unsafe void Func_gpibSignalQualityCmds_63(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 63 requests AveragePower and is the last signal-quality entry.
        readHelperQA(cp, inlist, outlist, driver, header, status, true, MeasResults.AveragePower);
    }

#endregion Signal quality commands

#region Signal vs time commands

    /// <summary>
    /// The signal-vs-time overload sets vertical autoscale on the parameters for I/Q-vs-time or
    /// frequency-vs-time. It does nothing when no parameters are found.
    /// </summary>
    static internal unsafe void Autoscale(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas)
    {
        // Declared as the signal-vs-time parameters interface, which offers the VerticalAutoScale
        // member used below.
        Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ISignalVsTimeParameters parms = null;

        // The kind is forwarded unchanged, so entries 4 and 11 reach this code and differ only in
        // IQVsTime or FrequencyVsTime.
        parms = SignalVsTimeGlobals.GetParameters(status, meas);

        if (null != parms)
        {
            // This is the same autoscale request as the other two overloads make, written directly
            // on the parameters without going through a measurement.
            parms.VerticalAutoScale.Value = true;
        }
    }

    /// <summary>
    /// Signal-vs-time entries follow the same seven-command group layout as the diagram entries,
    /// with I/Q-vs-time first and frequency-vs-time second.
    /// </summary>
    static internal unsafe void Func_gpibSignalVsTimeCmds_0(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 0 starts the I/Q-vs-time group. The SignalVsTimeEnum argument selects the
        // signal-vs-time form of setVertScale.
        setVertScale(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 1 is the I/Q-vs-time scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_2(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 2 is the I/Q-vs-time offset set.
        setVertOffset(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 3 is the I/Q-vs-time offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_4(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 4 resolves to the SignalVsTimeEnum Autoscale overload just above.
        Autoscale(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_5(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 5 uses setGraticuleState, the same helper name the diagram entries use, with the
        // signal-vs-time enum.
        setGraticuleState(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_6(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 6 closes the I/Q-vs-time group with the graticule query.
        qryGraticuleState(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_7(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 7 (0 + 7) starts the frequency-vs-time group.
        setVertScale(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_8(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 8 is the frequency-vs-time scale query.
        qryVertScale(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_9(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 9 is the frequency-vs-time offset set.
        setVertOffset(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 10 is the frequency-vs-time offset query.
        qryVertOffset(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_11(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 11 is the frequency-vs-time autoscale.
        Autoscale(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_12(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 12 is the frequency-vs-time graticule set.
        setGraticuleState(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_13(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 13 ends the settings block with the frequency-vs-time graticule query.
        qryGraticuleState(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_14(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        fetchIQTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.I);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_15(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 15 fetches the Q trace. I/Q-vs-time has no frequency-deviation trace entry, unlike
        // eye entry 16.
        fetchIQTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.Q);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_16(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 16 requests the I/Q-vs-time Value result with the flag false. Entry 41 (16 + 25)
        // repeats it with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, SignalVsTimeResultEnum.Value, false);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_17(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 17 fetches the single frequency-vs-time trace through the signal-vs-time
        // fetchTrace overload.
        fetchTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_18(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 18 requests the frequency-vs-time Value result with the flag false.
        readHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime, SignalVsTimeResultEnum.Value, false);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_19(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 19 starts the I/Q-vs-time marker group of ten, in the same order as the diagram
        // and error-vs-time marker groups.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_20(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 20 is the I/Q-vs-time peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_21(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 21 is the I/Q-vs-time peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_22(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 22 is the I/Q-vs-time peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_23(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 23 is the I/Q-vs-time peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_24(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 24 sets the I/Q-vs-time marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_25(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 25 queries the I/Q-vs-time marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 26 queries the I/Q-vs-time marker Y through the SignalVsTimeEnum overload.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_27(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 27 queries the I/Q-vs-time delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 28 ends the I/Q-vs-time marker group with the delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_29(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 29 (19 + 10) starts the frequency-vs-time marker group.
        setMarkerMaximumHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_30(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 30 is the frequency-vs-time peak-higher search.
        setMarkerPeakHigherHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_31(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 31 is the frequency-vs-time peak-lower search.
        setMarkerPeakLowerHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_32(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 32 is the frequency-vs-time peak-right move.
        setMarkerPeakRightHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_33(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 33 is the frequency-vs-time peak-left move.
        setMarkerPeakLeftHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_34(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 34 sets the frequency-vs-time marker X.
        setMarkerXHelper(cp, dtolist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_35(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 35 queries the frequency-vs-time marker X.
        qryMarkerXHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_36(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 36 queries the frequency-vs-time marker Y.
        qryMarkerYHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_37(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 37 queries the frequency-vs-time delta-marker X.
        qryDeltaMarkerXHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_38(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 38 ends the marker groups with the frequency-vs-time delta-marker Y query.
        qryDeltaMarkerYHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_39(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        readIQTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.I);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_40(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 40 (15 + 25) is the read-style Q trace.
        readIQTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.Q);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_41(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 41 repeats entry 16 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, SignalVsTimeResultEnum.Value, true);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 42 (17 + 25) is the read-style frequency-vs-time trace through readTrace.
        readTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 43 repeats entry 18 with the flag true.
        readHelper(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.FrequencyVsTime, SignalVsTimeResultEnum.Value, true);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_46(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        enableI(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_47(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        qryEnableI(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_48(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 48 is the Q counterpart of entry 46.
        enableQ(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_49(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 49 queries the Q enable state.
        qryEnableQ(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_50(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 50 fixes TraceType.I for setSelectTrace, as eye entry 52 does.
        setSelectTrace(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.I);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_51(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        querySelectTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.I);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_52(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 52 fixes TraceType.Q for the same select setter.
        setSelectTrace(cp, dtolist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.Q);
    }

    static internal unsafe void Func_gpibSignalVsTimeCmds_53(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        // Entry 53 queries the Q selection and is the last signal-vs-time entry.
        querySelectTrace(cp, inlist, outlist, driver, header, status, SignalVsTimeEnum.IQVsTime, TraceType.Q);
    }

#endregion Signal vs time commands
}
