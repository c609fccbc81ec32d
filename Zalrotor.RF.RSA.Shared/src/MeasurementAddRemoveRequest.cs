/*
 * Carries, as a serializable value, a measurement view name and a defaulting flag, both set once
 * in the constructor and exposed read-only.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Request to add or remove a measurement view.  
	/// </summary>
	[Serializable]
	public class MeasurementAddRemoveRequest
	{
		public MeasurementAddRemoveRequest(string measurementView, bool defaulting)
		{
			this.measurementView = measurementView;
			this.defaulting = defaulting;
		}

		public string MeasurementView 
		{
			get { return measurementView; }
		}

		public bool Defaulting 
		{
			get { return defaulting; }
		}

		private string measurementView;
		private bool defaulting;
	}
}
