using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Wraps data passed when a measurement changes (or one is added or removed).
	/// </summary>
	[Serializable]
	public class MeasurementsNotifyArgs
	{
		#region construction
		/// <summary>
		/// Constructor sets measurement view identifier and Identifier object passed to
		/// delegate when firing event.
		/// </summary>
		/// <param name="measViewId">Measurement view identifier</param>
		/// <param name="id">Identifier</param>
		public MeasurementsNotifyArgs(string measViewId, Identifier id)
		{
			// Values are stored as given; either may be null.
			m_measViewId = measViewId;
			m_id = id;
		}
		#endregion

		#region properties
		/// <summary>
		/// Measurement view identifier for the measurement on which the event has occured.
		/// </summary>
		public string MeasurementViewIdentifier
		{
			get { return m_measViewId; }
		}

		/// <summary>
		/// Identifier object of the measurement on which the event has occured.
		/// </summary>
		public Identifier MeasurementID
		{
			// Marked Serializable, so Identifier must also be serializable for these arguments to
			// cross a remoting or serialization boundary.
			get { return m_id; }
		}
		#endregion

		#region data
		/// <summary>
		/// Measurement view identifier for the measurement on which the event has occured.
		/// </summary>
		private string m_measViewId = null;

        /// <summary>
        /// Identifier object of the measurement on which the event has occured.
        /// </summary>
		private Identifier m_id;
        #endregion
    }
}
