namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Called when changed results are consumed.
    /// </summary>
    public delegate void ResultsConsumedDelegate(IResultsCollectionParameter parameter, object resultsChangedReturn, IDelayedAction action, bool completeResults);
}
