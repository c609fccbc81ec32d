namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class SinglePulseResultsArrayCell
    {
        /// <summary>Element name of one saved result list, beside the cell's Value element.</summary>
        protected string ResultElementName
        {
            get { return "Result"; }
        }
    }
}
