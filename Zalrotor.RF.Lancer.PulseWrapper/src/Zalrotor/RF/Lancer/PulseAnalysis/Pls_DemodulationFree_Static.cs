/*
 * Enumerations for pulse analysis: trial outcome, carrier type, filter type, reference mode and
 * top drawing mode; several fix explicit values.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	public enum LSTrialResult
	{
		FOUND,
		CLOSE,
		FAILED
	}
	public enum PulseCarrierType
	{
		CW,
		CW_UNKNOWN_PHASE,
		CW_F_HOP,
		LINEAR_FM,
		/// <summary>
		/// Fixed at 5, so the value 4 is skipped.
		/// </summary>
		OTHER = 5
	}
	public enum PulseFilterType
	{
		PULSE_FILTER_NONE,
		PULSE_GAUSSIAN
	}
	public enum PulseReferenceMode
	{
		INDIVIDUAL,
		AVERAGE
	}
	public enum PulseTopDrawMode
	{
		TRIDENT_DRAWING = 1,
		AUTO_SELECTION,
		FLAT_TOP = 4,
		LINEAR_TOP = 3,
		EXP_TOP = 5
	}
}
