namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Called when results change; the returned object is handed on to the results consumer.
    /// </summary>
    public delegate object ResultsChangedDelegate(IResultsCollectionParameter parameter, bool completeResults);
}
