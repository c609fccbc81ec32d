namespace Zalrotor.RF.RSA.Shared
{
    public partial class StatusCondition
    {
        /// <summary>
        /// PI errors raised by the search system (search definitions and their nodes).
        /// </summary>
        public const int SearchMatchingResultExists = (int)LancerPIErrors.SearchDefinitionAddNode;
        public const int SearchMissingNodeToRemove = (int)LancerPIErrors.SearchDefinitionRemoveNode;
        public const int SearchNodeResultUnavailable = (int)LancerPIErrors.SearchResultNotEnabled;
        public const int SearchNodeResultDisposed = (int)LancerPIErrors.SearchResultNotValid;
    }
}
