using System.Drawing;

using Zalrotor.RF.Lancer.PluginsShared;

using RSA = Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// This class contains the measurement information for the phase error measurement.
  /// </summary>
  internal class PhaseErrorInformation : IErrorVsTimeMeasurementInformation
  {
    #region Public Properties

    /// <summary>
    /// The id string used when saving and loading this measurement.
    /// </summary>
    public static string MeasurementId = "phaseErrorVsTime";

    /// <summary>
    /// The result limit informations associated with the measurement.
    /// </summary>
    public static ResultLimitInformation[] ResultsInfo
    {
      get { return s_resultInfos; }
    }

    /// <summary>
    /// The measurement view information accessor.
    /// </summary>
    public static MeasurementViewInformation Information
    {
      get { return s_info; }
    }

    #endregion

    #region IErrorVsTimeMeasurementInformation Members
    /// <summary>
    /// Enum for the type of idealized error results.
    /// </summary>
    public ErrorVsTimeMeasurement Measurement
    {
      get { return ErrorVsTimeMeasurement.PhaseError; }
    }

    /// <summary>
    /// Name string refers to the full name of the measurement.
    /// </summary>
    public string Name
    {
      get { return "Phase Error"; }
    }

    /// <summary>
    /// The file extension to use when saving (exporting) this measurements trace.
    /// </summary>
    public string SaveTraceFileExtension
    {
      // Null means no specific export extension is declared for this measurement.
      get { return null; }
    }

    /// <summary>
    /// The minimum vertical settings
    /// </summary>
    public decimal MinVerticalStart
    {
      // The vertical start is limited to one full turn either side of zero degrees.
      get { return -360; }
    }

    public decimal MaxVerticalStart
    {
      get { return 360; }
    }

    public decimal MinVerticalPerDiv
    {
      // The per-division limits bound the vertical scale in degrees, from 0.1 up to 36.
      get { return 0.1m; }
    }

    public decimal MaxVerticalPerDiv
    {
      get { return 36; }
    }

    public UnitsType VerticalUnits
    {
      get { return UnitsType.deg; }
    }

    public ResultLimitInformation TraceInfo
    {
      get { return s_resultInfos[TraceIndex]; }
    }

    public ResultLimitInformation PeakInfo
    {
      get { return s_resultInfos[PeakIndex]; }
    }

    public ResultLimitInformation RMSInfo
    {
      get { return s_resultInfos[RMSIndex]; }
    }

    /// <summary>
    /// The static measurement view information accessor.
    /// </summary>
    public MeasurementViewInformation MeasViewInformation
    {
      get { return s_info; }
    }

    #endregion

    #region Private Data
    private static ResultLimitInformation[] s_resultInfos;
    /// <summary>
    /// These indexes fix each entry's slot in s_resultInfos and are also passed as each entry's own
    /// index. Their field initializers run before the static constructor body.
    /// </summary>
    private static int TraceIndex = 0;
    private static int PeakIndex = 1;
    private static int RMSIndex = 2;

    private static MeasurementViewInformation s_info;
    #endregion

    #region Static Constructor
    /// <summary>
    /// Static Constructor to initialize the static measurement information.
    /// </summary>
    static PhaseErrorInformation()
    {
      // Create the trace information first since the measurement information constructor
      // requires it.
      s_resultInfos = new ResultLimitInformation[3];

      // The result infos are filled before s_info is built, because the view information
      // constructor needs them.
      s_resultInfos[TraceIndex] = new ResultLimitInformation(
        MeasurementId,
        "Phase Error",
        TraceIndex,
        new DisplayAttributes("Phase Error", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));

      s_resultInfos[PeakIndex] = new ResultLimitInformation(
        MeasurementId,
        "Peak Phase Error",
        PeakIndex,
        new DisplayAttributes("Peak Phase Error", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));

      s_resultInfos[RMSIndex] = new ResultLimitInformation(
        MeasurementId,
        "RMS Phase Error",
        RMSIndex,
        new DisplayAttributes("RMS Phase Error", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));

      // The icon is looked up by this manifest resource name in the assembly of
      // PhaseErrorVsTimeView. The name must match the embedded resource exactly.
      Icon icon = MeasurementBase.GetIcon(typeof(PhaseErrorVsTimeView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.ErrorVsTime.HI.phaseError.ico");

      // MeasurementId is shared with the result infos, which ties saved results and the view to
      // the same id.
      s_info = new MeasurementViewInformation(
        MeasurementId,
        0,
        "Phase Error vs Time",
        icon);
    }
    #endregion
  }
}
