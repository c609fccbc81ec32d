using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The serializable implementation for IAnalysisMeasurementsInformation
    /// </summary>
    [Serializable]
    public class AnalysisMeasurementsInformation : AnalysisInformation, IAnalysisMeasurementsInformation
    {
        /// <summary>
        /// Cache of the IMeasurementInformation.
        /// </summary>
        private IMeasurementViewInformation[] _measurements;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public AnalysisMeasurementsInformation()
        {
        }

        /// <summary>
        /// Full ctor.
        /// </summary>
        /// <param name="type">The analysis type unique identifier.</param>
        /// <param name="name">The analysis display name.</param>
        /// <param name="icon">The analysis icon.</param>
        /// <param name="measurements">The optional associated IMeasurementInformation.</param>
        public AnalysisMeasurementsInformation(string type, string name, Icon icon, IMeasurementViewInformation[] measurements)
            : base(type, name, icon)
        {
            _measurements = measurements;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info">An existing IAnalysisMeasurementsInformation implementation for init.</param>
        public AnalysisMeasurementsInformation(IAnalysisMeasurementsInformation info)
            : base(info)
        {
            _measurements = info.MeasurementViews;
        }

        /// <summary>
        /// Copy constructor from IAnalysisInformation.
        /// </summary>
        public AnalysisMeasurementsInformation(IAnalysisInformation info)
        {
            SetInfo(info);
        }

        /// <summary>
        /// Set all information for an analysis type.
        /// </summary>
        /// <param name="infos">The array of MeasurementInformation.</param>
        /// <remarks>Typically used by instance analysis IMeasurement infos, which can only be
        /// set when the instance has been fully constructed.</remarks>
        public void SetMeasurementViews(IMeasurementViewInformation[] infos)
        {
            _measurements = infos;
        }

        /// <summary>
        /// The IMeasurementInformation associated with the analysis type.
        /// </summary>
        public IMeasurementViewInformation[] MeasurementViews
        {
            get { return _measurements; }
        }
    }
}
