using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public partial class AnalysisTimeControl
	{
		/// <summary>
		/// Binds the entries to the analysis timing, with the lengths shown through the given
		/// parameters (for example the lengths in the measurement's time units).
		/// </summary>
		public void SetParameters(ILancerAnalysisParameters parameters, IEnumParameter<AnalysisTimeUnits> timeUnits,
			INumericParameter lengthRequested, INumericParameter lengthActual)
		{
			tecOffset.Parameter = parameters.AnalysisTiming.Offset;
			tecLength.Parameter = lengthRequested;
			labelActual.Parameter = lengthActual;
		}
	}
}
