namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Provide an additional interface for duplicating reference thresholds in pass/fail differential maskings
	/// </summary>
	public interface IProvideMaskReferenceWaveforms
	{
		/// <summary>
		/// These waveforms are the reference thresholds duplicated for differential pass/fail
		/// masks.
		/// </summary>
		IWaveformResult[] Waveforms
		{
			get;
		}
	}
}
