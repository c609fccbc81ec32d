/*
 * Turns a completed digital demodulation pass into one error-versus-time trace plus scalar results
 * such as peak, RMS, peak location and frequency error. The constructor's information object picks
 * phase, magnitude or EVM error, and every switch below branches on it. Initialize must run first:
 * it fetches the shared demod measurement and parameters and creates the trace processor, which
 * CreateCells then wires to the result trace cell. ProcessResults acts only on partial or full
 * completion. It fills the shared sample vector, writes every result inside one ISDB transaction,
 * and feeds the vector to trace averaging, reporting partial results until averaging is complete.
 */
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using RSA = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// Base class for different types of Error vs Time measurements
  /// Phase, mag, EVM.
  /// </summary>
  internal class ErrorVsTimeMeasBase : GPDigitalDemodMeasurementBase, IErrorVsTimeMeasurement
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the ErrorVsTimeMeasBase class.
    /// </summary>
    /// <param name="system">the RSA system object.</param>
    /// <param name="measurement">the measurement class.</param>
    public ErrorVsTimeMeasBase(IRSASystem system, IErrorVsTimeMeasurementInformation measurement)
      : base(system)
    {
      m_system = system;
      // The information object fixes which error kind this instance measures for its whole life
      // and supplies its view information.
      m_measurement = measurement;

      m_waveform = new ImplicitXWaveform(0, false);

      // Phase error is shown in degrees, magnitude error and EVM in percent; any other enum value
      // leaves the waveform units unset.
      switch (m_measurement.Measurement)
      {
      case ErrorVsTimeMeasurement.PhaseError:
        m_waveform.YUnitsInternal = UnitsType.deg;
        m_waveform.SetYUnits(UnitsType.deg);
        break;

      case ErrorVsTimeMeasurement.MagnitudeError:
      case ErrorVsTimeMeasurement.EVM:
        m_waveform.YUnitsInternal = UnitsType.Percent;
        m_waveform.SetYUnits(UnitsType.Percent);
        break;
      }
    }

    #endregion

    #region Public properties

    /// <summary>
    /// The Type property contains the measurement view information for this
    /// measurement.
    /// </summary>
    override public IMeasurementViewInformation Type
    {
      get { return m_measurement.MeasViewInformation; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Setup the measurement and measurement view.
    /// </summary>
    public override void Setup()
    {
      // The base setup runs first; then the multi-trace mode follows the averaging parameter.
      base.Setup();

      // Enable trace processing.
      bool enablePersistence = m_demodAnalysisParams.EnableTraceAveraging.Value;
      // Averaging accumulates successive traces, while None shows each trace on its own.
      m_traceProcessing.MultiTraceProcessing = enablePersistence ? TraceProcessing.Average : TraceProcessing.None;
    }

    /// <summary>
    /// Reset all traces of each trace processing.
    /// </summary>
    public override void ResetTraces()
    {
      base.ResetTraces();
      // Clears the accumulated averaging as well, so the next trace starts a fresh average.
      m_traceProcessing.ResetProcessing();
    }

    /// <summary>
    /// Determines the markers capabilities supported by this measurement
    /// view.
    /// </summary>
    protected override AvailableMarkerCapabilities MarkerSearchSupport
    {
      // Supports Max and Min Search
      get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MinimumMaximum; }
    }

    #endregion
    
    #region IErrorVsTimeMeasurement Members
    /// <summary>
    /// Access to the measurement parameters.
    /// </summary>
    public new IErrorVsTimeParameters Parameters
    {
      // Reaches the cells built in CreateCells, so it is null until CreateCells has run.
      get { return m_cells.ParameterCells; }
    }

    /// <summary>
    /// Access to the measurement results.
    /// </summary>
    public new IErrorVsTimeResults Results
    {
      get { return m_cells.ResultCells; }
    }

    public override void Initialize(IAnalysis analysis)
    {
      // The as cast yields null if the implementation is another type, and ProcessResults then
      // skips all work.
      m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
      m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);

      // Both helpers are created before base.Initialize so they exist when later steps use them.
      MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
      MakeDisposable(m_traceProcessing = new WaveformProcessing());
      
      // Called last, after the fields that CreateCells reads have been set.
      base.Initialize(analysis);
    }
    #endregion
    
    #region Private functions

    /// <summary>
    /// This method is used to create cells necessary for the measurement.
    /// </summary>
    /// <param name="db">a shared db.</param>
    /// <param name="collection">the cell collection.</param>
    protected override void CreateCells(
      InstrumentStateDatabase db,
      CompositeCell collection)
    {
      // Uses the demod measurement taken in Initialize, so Initialize must come before this.
      m_cells = new ErrorVsTimeCells(m_system, Analysis, "errorVsTime", m_measurement, m_demodMeasurement);
      collection.AddChild(m_cells.ParameterCells);
      collection.AddChild(m_cells.ResultCells);

      m_traceProcessing.ProcessedTraceParameters = m_demodAnalysisParams.TraceParameters;
      // Output of the trace processor lands directly in the result trace cell.
      m_traceProcessing.Result = m_cells.ResultCells.Trace;   
    }

    /// <summary>
    /// Process the data and update results.
    /// </summary>
    /// <param name="result">the current result.</param>
    /// <returns>the new results.</returns>
    protected override ProcessDataResult ProcessResults(ProcessDataResult result)
    {
      // By default the incoming status is passed through unchanged.
      ProcessDataResult retVal = result;

      int pointsPerSymbol      = 0;
      int dataLength           = 0;
      // Values stay invalid if no completed data arrives or the modulation is FSK.
      double peak              = ScalarResult.InvalidValue;
      double rms               = ScalarResult.InvalidValue;
      double freqErr           = ScalarResult.InvalidValue;
      double symOffset         = ScalarResult.InvalidValue;
      GPModulationType modType = GPModulationType.ArbLibrary;

      // Other statuses return immediately without touching results.
      if (result == ProcessDataResult.PartialResultsComplete ||
          result == ProcessDataResult.FullResultsComplete)
      {
        if (m_demodMeasurement != null && m_demodAnalysisParams != null)
        {
          IGPDemodResults demResults = m_demodMeasurement.Results;
          GPDemodScalarResults scalarResults = m_demodMeasurement.ScalarResults;

          pointsPerSymbol = scalarResults.PointsPerSymbol;
          dataLength = scalarResults.DataLength;
          freqErr = scalarResults.FrequencyError;
          modType = demResults.GetResultsModulationType();
          // FSK has no per-sample error here, so the vector is emptied and peak and RMS stay
          // invalid.
          bool isFsk = m_demodAnalysisParams.IsFSK(modType);

          if (!isFsk)
          {
            double peakIndex = 0;

            switch (m_measurement.Measurement)
            {
            case ErrorVsTimeMeasurement.PhaseError:
              peak = scalarResults.PeakPhase;
              rms  = scalarResults.RmsPhase;
              peakIndex = scalarResults.PeakPhaseIndex;
              demResults.GetPhaseErrorAtSamples(m_vector);
              break;
          
            case ErrorVsTimeMeasurement.MagnitudeError:
              peak = scalarResults.PeakMag;
              rms  = scalarResults.RmsMag;
              peakIndex = scalarResults.PeakMagIndex;
              demResults.GetMagErrorAtSamples(m_vector);
              break;
          
            case ErrorVsTimeMeasurement.EVM:
              peak = scalarResults.PeakEVM;
              rms  = scalarResults.RmsEVM;
              peakIndex = scalarResults.PeakEVMIndex;
              demResults.GetEVMAtSamples(m_vector);
              break;
            }

            // Peak location in seconds is the primary symbol offset plus the peak index divided by
            // the symbol rate; offset 0.001 s, index 50 and 1e6 symbols/s give 0.00105 s.
            symOffset = m_demodMeasurement.SymbolOffsetPrimary + peakIndex / scalarResults.SymbolFrequency;
          }
          else
          {
            // An empty vector gives the trace no points.
            m_vector.Count = 0;
          }

          // Sets status condition 1034 according to whether the modulation is FSK.
          MeasurementStatusCondition(1034, isFsk);

          // Update the results.
          ITransaction linkTransaction = Sys.ISDB.BeginTransaction();
          // The transaction is disposed in finally even if a result update throws.
          try
          {
            // Duration is symbols times points per symbol times seconds per point; 100 symbols, 4
            // points and 1e-6 s give 400 µs.
            AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(
                                  m_demodMeasurement.TimeSpan.TimeReference,
                                  m_demodMeasurement.TimeOffset,
                                  m_demodMeasurement.ScalarResults.DataLength *
                                  m_demodMeasurement.ScalarResults.PointsPerSymbol *
                                  m_demodMeasurement.SecondsPerResultPoint,
                                  m_demodMeasurement.TimeSpan.RecordId,
                                  m_demodMeasurement.TimeSpan.RecordSetId);

            AcquisitionTimeSpan mainSpan = m_demodMeasurement.TimeSpan;

            Results.PointsPerSymbol.SetValue(pointsPerSymbol, timeSpan);
            Results.NumberSymbols.SetValue(dataLength, timeSpan);
            Results.Peak.SetValue(peak, timeSpan);
            if (!isFsk)
            {
              // FSK has no peak index, so the location is invalidated instead of set.
              Results.PeakLocation.SetValue(symOffset, timeSpan, UnitsType.s);
            }
            else
            {
              ((IResult)Results.PeakLocation).Invalidate();
            }
            Results.RMS.SetValue(rms, timeSpan);
            Results.AnalysisStart.SetValue(m_demodMeasurement.AnalysisStartReference, UnitsType.s);
            Results.FrequencyError.SetValue(freqErr, timeSpan);
            Results.FrequencyErrorType.SetValue(m_demodAnalysisParams.FrequencyErrorType.Value);
            Results.TriggerPosition.SetValue((double)m_demodMeasurement.TriggerPosition, timeSpan, UnitsType.s);
            Results.ModulationType.SetValue(modType);
            // The symbol offsets keep their own time spans from the demod cells rather than this
            // result's span.
            Results.SymbolOffset.SetValue(
                         m_demodMeasurement.ResultCells.SymbolOffset.Value,
                         m_demodMeasurement.ResultCells.SymbolOffset.TimeSpan);
            Results.SymbolOffsetPrimary.SetValue(
                         m_demodMeasurement.ResultCells.SymbolOffsetPrimary.Value,
                         m_demodMeasurement.ResultCells.SymbolOffsetPrimary.TimeSpan);

            // Update trace.
            AcquisitionTimeSpan vecSpan = new AcquisitionTimeSpan(
                                  m_demodMeasurement.TimeSpan.TimeReference,
                                  m_demodMeasurement.ArrayOffset,
                                  m_vector.Count * m_demodMeasurement.SecondsPerResultPoint,
                                  mainSpan.RecordId,
                                  mainSpan.RecordSetId);

            // Time of the last point is start plus (count − 1) steps; 400 points at 1e-6 s end 399
            // µs after start. With an empty vector this lands one step before start.
            double vecEnd = vecSpan.Start + (m_vector.Count - 1) * m_demodMeasurement.SecondsPerResultPoint;

            // A pending reset or a changed point count restarts averaging, since old traces of
            // another length can't be combined. Otherwise only the x scaling moves and the history
            // is kept.
            if (ResetTracesPending || m_vector.Count != m_traceProcessing.Count)
            {
              // Clear all track processing results when the points per symbol changed 
              // since the frequency setting or filter type might have been changed.
              m_traceProcessing.Reset(m_vector.Count, vecSpan.Start, vecEnd, UnitsType.s);
              // Cleared so later passes keep averaging instead of resetting again.
              ResetTracesPending = false;
            }
            else
            {
              m_traceProcessing.SetXScaling(vecSpan.Start, vecEnd, UnitsType.s);
            }

            // Adds the new trace starting at index 0, tagged with the result time span.
            m_traceProcessing.AddTrace(m_vector, 0, timeSpan);
        
            // Report preliminary results until the trace processing is complete.
            if (!m_traceProcessing.FullResultsComplete)
            {
              // Keeps the measurement reporting partial results until averaging has gathered
              // enough traces.
              retVal = ProcessDataResult.PartialResultsComplete;
            }
          }
          finally
          {
            if (linkTransaction != null)
            {
              linkTransaction.Dispose();
            }
          }
        }
      }

      // Returns the incoming status unless averaging downgraded it to partial.
      return retVal;
    }

    #endregion

    #region Private data

    private IRSASystem m_system;
    private ErrorVsTimeCells m_cells;    
    private GPDigitalDemodMeasurement m_demodMeasurement;
    private IErrorVsTimeMeasurementInformation m_measurement;
    // waveform for trace.
    private ImplicitXWaveform m_waveform;
    private WaveformProcessing m_traceProcessing;
    private IGPDigitalDemodParameters m_demodAnalysisParams;
    private static System.Type[] s_supportSources = { typeof(Sources.IRFInputSourceSettings) };
    private IsdbNotifyHelper m_notifyHelper;
    /// <summary>
    /// One buffer reused on every pass: the demod results' sample getters receive it, and then the
    /// trace processor gets it.
    /// </summary>
    private FloatArray m_vector = new FloatArray();

    #endregion
  }
}
