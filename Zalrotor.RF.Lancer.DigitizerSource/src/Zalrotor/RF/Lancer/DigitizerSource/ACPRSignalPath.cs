/*
 * ACPR signal path that reports type "ACPR" and otherwise keeps the RF path behaviour; its four
 * noise and range options are write-only flags stored in private fields.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class ACPRSignalPath : RFSignalPath, Sources.IACPRSignalPath
	{
		public ACPRSignalPath(IAcqSource parent) : base(parent)
		{ }

		public override string Type
		{
			get { return "ACPR"; }
		}

		public bool UseNoiseCorrection
		{
			set { useNoiseCorrection = value; }
		}

		public bool ConfigureToAcquireNoise
		{
			set { acquireNoise = value; }
		}

		public bool OptimizeDynamicRange
		{
			set { optimizeDynamicRange = value; }
		}

		public bool NeedsWidebandAcq
		{
			set { needsWidebandAcq = value; }
		}

		bool useNoiseCorrection;
		bool acquireNoise;
		bool optimizeDynamicRange;
		bool needsWidebandAcq;
	}
}
