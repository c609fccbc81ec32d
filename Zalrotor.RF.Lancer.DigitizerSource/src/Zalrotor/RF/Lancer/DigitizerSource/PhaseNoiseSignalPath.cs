/*
 * Phase-noise signal path that reports type "PhaseNoise", takes an offset and a dynamic-range flag
 * as write-only values, and returns null for TuningRequirements. Carrier search covers half the
 * parent's acquisition bandwidth.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class PhaseNoiseSignalPath : RFSignalPath, Sources.IPhaseNoiseSignalPath
	{
		public PhaseNoiseSignalPath(IAcqSource parent) : base(parent)
		{ }

		public override string Type
		{
			get { return "PhaseNoise"; }
		}

		public double Offset
		{
			set { offset = value; }
		}

		public bool OptimizeDynamicRange
		{
			set { optimizeDynamicRange = value; }
		}

		public Sources.PhaseNoiseTuningRequirement[] TuningRequirements
		{
			get { return null; }
		}

		public double CarrierSearchBandwidth
		{
			get { return ParentSource.AcqControl.Bandwidth / 2.0; }
		}

		double offset;
		bool optimizeDynamicRange;
	}
}
