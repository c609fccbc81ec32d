using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The base class for implementing an extension to IMeasurementMarkerParameter.
    /// </summary>
	public class MeasurementMarkerExtensionBase : RemotableObject, IMeasurementMarkerParameterExtension, IDisposable
    {
        /// <summary>
        /// Base that holds the marker, its extended results and the selected one; producers update
        /// them through SetExtendedResults.
        /// </summary>
        IMeasurementMarkerParameter m_measurementMarker;
        IExtendedMarkerResult[] m_extendedResults;
        IExtendedMarkerResult m_selectedExtendedResults;
        bool m_ignoreBuiltinResults;

        /// <summary>
        /// Constructor that allows the programmer to specify that built in marker results
        /// should be ignored.
        /// </summary>
        public MeasurementMarkerExtensionBase(bool ignoreBuiltinResults)
        {
            m_ignoreBuiltinResults = ignoreBuiltinResults;
        }

        #region IMeasurementMarkerParameterExtension Members
        /// <summary>
        /// The measurement marker to which this extension is attached.
        /// </summary>
        public IMeasurementMarkerParameter MeasurementMarker
        {
            get { return m_measurementMarker; }
            set { m_measurementMarker = value; }
        }

        /// <summary>
        /// The extended results object attached to the marker.  The results will
        /// contain one member for each x,y value pair at the marker.
        /// </summary>
        public IExtendedMarkerResult[] ExtendedResults
        {
            get { return m_extendedResults; }
        }

        /// <summary>
        /// Returns one IExtendedMarkerResult when a call to the Selected function is made.  The
        /// value returned is the same as that found in "ExtendedResults".
        /// </summary>
        public IExtendedMarkerResult SelectedExtendedResults
        {
            get { return m_selectedExtendedResults; }
        }

        /// <summary>
        /// Allows the called to access a specific IExtendedMarkerResult directly by its
        /// name, as specified when the result was created.
        /// 
        /// If the named result is not found, null is returned.
        /// </summary>
        public IExtendedMarkerResult GetExtendedResult(string name)
        {
            // Returns null when no results are set yet. With duplicate names the first match wins,
            // compared by exact ordinal string equality.
            IExtendedMarkerResult result = null;
            if (m_extendedResults == null)
            {
                return result;
            }
            foreach (IExtendedMarkerResult curResult in m_extendedResults)
            {
                if (curResult.Name == name)
                {
                    result = curResult;
                    break;
                }
            }
            return result;
        }

        public virtual bool IgnoreBuiltinResults
        {
            get { return m_ignoreBuiltinResults; }
        }

        #endregion

        #region IDisposable Members
        public override void Dispose()
        {
            base.Dispose(); // sets a flag

            if (m_extendedResults != null)
            {
                foreach (IExtendedMarkerResult extendedResult in m_extendedResults)
                {
                    // Disposes every result currently held; results replaced by SetExtendedResults
                    // earlier are not disposed here.
                    extendedResult.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// This function is called from the producer of the marker extensions.
        /// Whenever a new set of marker results are available, this function
        /// must be called in order for the consumer to see them.
        /// </summary>
        protected void SetExtendedResults(IExtendedMarkerResult[] results, 
            IExtendedMarkerResult selectedResult)
        {
            // Replaces the whole set; the selected result is not checked to belong to the array.
            m_extendedResults = results;
            m_selectedExtendedResults = selectedResult;
        }
    }
}
