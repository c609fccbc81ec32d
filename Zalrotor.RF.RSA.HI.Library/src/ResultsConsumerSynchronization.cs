using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Registers a display as a consumer of a results collection, partial results included (a display
    /// takes every change), and tells the producer when the display has consumed the current results
    /// (flow control between analysis and display).
    /// </summary>
    public class ResultsConsumerSynchronization : IDisposable
    {
        private IResultsCollectionParameter results;
        private object consumerId;

        /// <summary>
        /// The results to consume; the previous collection, if any, is unregistered.
        /// </summary>
        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                if (results != null)
                {
                    results.UnregisterConsumer(consumerId);
                }
                results = value;
                consumerId = (results != null) ? results.RegisterConsumer(false) : null;
            }
        }

        /// <summary>
        /// Reports that the current results have been consumed.
        /// </summary>
        public void ReportResulstConsumed()
        {
            if (results != null)
            {
                results.ConsumerHasConsumedResults(consumerId);
            }
        }

        public void Dispose()
        {
            ResultsToSynchronize = null;
        }
    }
}
