using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Settings used by measurements presets.  These are general settings - the
	/// specific presets override specific parameters with tuned settings for that
	/// measurement.
	/// </summary>
	public class GPDemodPresetSettings
	{
		/// <summary>
		/// Each field is tagged with the name it is described by; renaming a field leaves that name
		/// unchanged.
		/// </summary>
		[FieldDescription("ModulationType")]
		public GPModulationType ModType;
		[FieldDescription("SymbolRate")]
		public double SymbolRate;
		[FieldDescription("MeasurementFilter")]
		public GPFilterType MeasurementFilter;
		[FieldDescription("ReferenceFilter")]
		public GPFilterType ReferenceFilter;
		[FieldDescription("FilterParameter")]
		public float FilterParameter;
		[FieldDescription("DataDifferential")]
		public bool DataDifferential;
		[FieldDescription("BurstMode")]
		public GPBurstMode BurstMode;
		[FieldDescription("BurstDetectionThreshold")]
		public float BurstDetectThreshold;
		[FieldDescription("AnalysisLengthSymbols")]
		public int AnalysisLengthSymbols;
		[FieldDescription("PointsPerSymbol")]
		public GPPointsPerSymbol PointsPerSymbol;
		[FieldDescription("SymbolPositionLocation")]
		public GPSymbolPositionType SymbolPositionLocation;
		[FieldDescription("RemoveQOffset")]
		public bool RemoveQOffset;

	}
}
