using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementImplementation
    {
        /// <summary>Fired when the last facade using this implementation has been removed.</summary>
        public event EventHandler LastFacadeRemoved;

        /// <summary>Result when the data for the facades could not be had.</summary>
        protected ProcessDataResult ProcessDataFramesLost
        {
            get { return ProcessDataResult.NoResults; }
        }

        /// <summary>Result when the data is ready and the facades are to process it.</summary>
        protected ProcessDataResult ProcessDataOkWait
        {
            get { return ProcessDataResult.PartialResultsComplete; }
        }

        protected void RemovePendingAddFacades(MeasurementFacade facade)
        {
            lock (m_facades)
            {
                m_pendingFacades.Remove(facade);
            }
        }

        private void OnFacadeRemoved()
        {
            if (Facades.Length == 0 && LastFacadeRemoved != null)
            {
                LastFacadeRemoved(this, EventArgs.Empty);
            }
        }
    }
}
