/*
 * Holds an analysis chain's type, its init parameter, its measurement views and its acquisition
 * sources as public fields, all set by the constructor.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public class DefaultAnalysisChainState
    {
        public string AnalysisType;
        public AcquisitionSourceInformation[] Sources;
        public MeasurementViewInformation[] Measurements;
        public string InitParam;

        /// <summary>
        /// The arrays are stored by reference, not copied, so later changes the caller makes to
        /// them show through here.
        /// </summary>
        public DefaultAnalysisChainState(string analysisType, string initParam, MeasurementViewInformation[] measurements, AcquisitionSourceInformation[] sources)
        {
            this.AnalysisType = analysisType;
            this.Sources = sources;
            this.Measurements = measurements;
            this.InitParam = initParam;
        }
    }
}
