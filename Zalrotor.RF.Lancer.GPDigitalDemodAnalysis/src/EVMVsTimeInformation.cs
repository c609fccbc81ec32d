/*
 * Describes the EVM variant of the error-vs-time measurement: its fixed name, percent units, a
 * vertical start range of 0 to 100 and a per-division range of 0.1 to 20. The static constructor
 * builds three result descriptions at indices 0, 1 and 2 (trace, peak, RMS) and one view
 * description. The static and instance accessors both return these same shared objects.
 */
using System.Drawing;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// This class contains the measurement information for the EVM measurement.
  /// </summary>
  internal class EVMVsTimeInformation : IErrorVsTimeMeasurementInformation
  {
    /// <summary>
    /// Field initializers run before the static constructor body, so this id is already set when
    /// every result and view description is built from it.
    /// </summary>
    public static string MeasurementId = "evmVsTime";

    public static ResultLimitInformation[] ResultsInfo
    {
      get { return s_resultInfos; }
    }

    public static MeasurementViewInformation Information
    {
      get { return s_info; }
    }

    public ErrorVsTimeMeasurement Measurement
    {
      get { return ErrorVsTimeMeasurement.EVM; }
    }

    public string Name
    {
      get { return "EVM"; }
    }

    public string SaveTraceFileExtension
    {
      get { return null; }
    }

    public decimal MinVerticalStart
    {
      get { return 0; }
    }

    public decimal MaxVerticalStart
    {
      get { return 100; }
    }

    public decimal MinVerticalPerDiv
    {
      get { return 0.1m; }
    }

    public decimal MaxVerticalPerDiv
    {
      get { return 20; }
    }

    public UnitsType VerticalUnits
    {
      get { return UnitsType.Percent; }
    }

    public ResultLimitInformation TraceInfo
    {
      get { return s_resultInfos[0]; }
    }

    public ResultLimitInformation PeakInfo
    {
      get { return s_resultInfos[1]; }
    }

    public ResultLimitInformation RMSInfo
    {
      get { return s_resultInfos[2]; }
    }

    public MeasurementViewInformation MeasViewInformation
    {
      get { return s_info; }
    }

    private static ResultLimitInformation[] s_resultInfos;
    private static MeasurementViewInformation s_info;

    /// <summary>
    /// The trace, peak and RMS result informations (in percent), then the view information.
    /// </summary>
    static EVMVsTimeInformation()
    {
      string[] names = { "EVM", "Peak EVM", "RMS EVM" };
      s_resultInfos = new ResultLimitInformation[names.Length];
      for (int i = 0; i < names.Length; i++)
      {
        // The loop index becomes the result index, which keeps array position, result index and
        // the TraceInfo, PeakInfo and RMSInfo accessors aligned; each result shows three decimals.
        s_resultInfos[i] = new ResultLimitInformation(MeasurementId, names[i], i,
          new DisplayAttributes(names[i], UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
      }
      Icon icon = MeasurementBase.GetIcon(typeof(EVMVsTimeView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.ErrorVsTime.HI.evm.ico");
      s_info = new MeasurementViewInformation(MeasurementId, 0, "EVM vs Time", icon);
    }
  }
}
