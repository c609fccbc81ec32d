using System;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Holds the search contexts that matched the search criteria of a limit result.
    /// </summary>
    [Serializable]
    public class SearchResult : ISearchResult, IComparable<ISearchResult>
    {
        /// <summary>
        /// Constructs a SearchResult.
        /// </summary>
        /// <param name="source">The limit results that generated this search results</param>
        public SearchResult(ResultLimitInformation source)
        {
            m_source = source;
            m_contexts = new List<ISearchContext>();
            // The identifier comes from a static counter that is not synchronized, so results
            // built on several threads at once can share an identifier.
            m_id = s_nextId++;
        }

        /// <summary>
        /// Adds a context to this search result
        /// </summary>
        /// <param name="context">ISearchContext to add</param>
        public void AddContext(ISearchContext context)
        {
            m_contexts.Add(context);
        }

        /// <summary>
        /// Gets a collection of ISearchContext which satisfy
        /// the search criteria.
        /// </summary>
        public ISearchContext[] Matches
        {
            // A copy is returned, so callers cannot change the stored list through it.
            get { return m_contexts.ToArray(); }
        }

        /// <summary>
        /// Gets the source for this search result.
        /// </summary>
        public ResultLimitInformation Source
        { get { return m_source; } }

        /// <summary>
        /// Gets the identifier of this search result.
        /// </summary>
        public int Identifier
        { get { return m_id; } }

        #region IComparable Members

        /// <summary>
        /// Compares the current SearchResult with another SearchResult.  Sorts based on the source's
        /// MeasurementName, then on the source's Name.
        /// </summary>
        /// <param name="other">SearchResult to compare with.</param>
        /// <returns>-1 if this is less than other, 0 if this is equal to other, 1 if this is greater than other.</returns>
        public int CompareTo(ISearchResult other)
        {
            // Source names are compared with the culture-sensitive String.Compare; a null name
            // sorts before any non-null name.
            int cmpVal = 0;

            // Both this and other must have a non-null Source, or this throws
            // NullReferenceException.
            int ret = String.Compare(Source.MeasurementName, other.Source.MeasurementName);
           // If the measurement names differ, sort by them, otherwise sort by name
            if (ret != 0)
            {
                cmpVal = ret;
            }
            else
            {
                cmpVal = String.Compare(Source.Name, other.Source.Name);
            } 

            return cmpVal;
        }

        #endregion

        static SearchResult()
        {
            s_nextId = 0;
        }

        private ResultLimitInformation m_source;
        private List<ISearchContext> m_contexts;
        private int m_id;
        private static int s_nextId;
    }

    /// <summary>
    /// A Search context has a start and end such that the end time
    /// satisfies EndTimestamp >= BeginTimestamp.
    /// </summary>
    [Serializable]
    public class SearchContext : ISearchContext, IComparable<ISearchContext>
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="name">The name of this search context</param>
        /// <param name="begin">The beginning of the search context in seconds from the beginning of the DPX Database record</param>
        /// <param name="end">The end of the search context in seconds from the beginning of the DPX Database record</param>
        /// <param name="beginTimestamp">The full beginning timestamp of the search context</param>
        /// <param name="endTimestamp">The full ending timestamp of the search context</param>
        /// <param name="annotation">An annotation for this search context</param>
        public SearchContext(string name,
                             double begin, double end,
                             TimeStamp beginTimestamp, TimeStamp endTimestamp,
                             string annotation)
        {
            // Begin, End and the timestamps are stored as given; End being at or after Begin is
            // not checked here.
            Initialize(name, begin, end, beginTimestamp, endTimestamp, annotation);
        }

        /// <summary>
        /// Creates a new SearchContext with no annotation.
        /// </summary>
        /// <param name="name">The name of this search context</param>
        /// <param name="begin">The beginning of the search context in seconds from the beginning of the DPX Database record</param>
        /// <param name="end">The end of the search context in seconds from the beginning of the DPX Database record</param>
        /// <param name="beginTimestamp">The full beginning timestamp of the search context</param>
        /// <param name="endTimestamp">The full ending timestamp of the search context</param>
        public SearchContext(string name,
                             double begin, double end,
                             TimeStamp beginTimestamp, TimeStamp endTimestamp)
        {
            // The annotation is set to an empty string instead of null, keeping Annotation
            // non-null.
            Initialize(name, begin, end, beginTimestamp, endTimestamp, string.Empty);
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// Gets the name of this search context
        /// </summary>
        public string Name { get { return m_name; } }

        /// <summary>
        /// Gets the starting location in seconds from the beginning of the DPX Database
        /// record of this search context.
        /// </summary>
        public double Begin { get { return m_begin; } }

        /// <summary>
        /// Gets the ending location in seconds from the beginning of the DPX Database
        /// record of this search context.
        /// </summary>
        public double End { get { return m_end; } }

        /// <summary>
        /// Gets the starting timestamp of this search context.
        /// </summary>
        public TimeStamp BeginTimestamp { get { return m_beginTs; } }

        /// <summary>
        /// Gets the ending timestamp of this search context.
        /// </summary>
        public TimeStamp EndTimestamp { get { return m_endTs; } }

        /// <summary>
        /// Gets the annotation (if any) for this search context.
        /// </summary>
        public string Annotation { get { return m_annotation; } }

        public override string ToString()
        {
            return base.ToString();
        }

        #endregion

        #region IComparable<ISearchContext> Members

        /// <summary>
        /// Compares this search context to another search context.  Sorting
        /// is based on BeginTimestamp.
        /// </summary>
        /// <param name="other">The other search context to compare with</param>
        /// <returns>-1 if this begins earlier than other, 1 if it begins later, otherwise 0</returns>
        public int CompareTo(ISearchContext other)
        {
            // Only BeginTimestamp is compared, so contexts that start together compare equal even
            // when their ends differ.
            if (BeginTimestamp < other.BeginTimestamp)
                return -1;
            else if (BeginTimestamp > other.BeginTimestamp)
                return 1;
            else
                return 0;
        }

        #endregion

        /// <summary>
        /// Internally used to initialize private members
        /// </summary>
        private void Initialize(string name,
                                double begin, double end,
                                TimeStamp beginTimestamp, TimeStamp endTimestamp,
                                string annotation)
        {
            m_name = name;
            m_begin = begin;
            m_end = end;
            m_beginTs = beginTimestamp;
            m_endTs = endTimestamp;
            m_annotation = annotation;
        }
        private string m_name;
        private double m_begin;
        private double m_end;
        private TimeStamp m_beginTs;
        private TimeStamp m_endTs;
        /// <summary>
        /// The initializer runs before the constructor body, but Initialize overwrites the value,
        /// so the public constructor with an annotation can still store null.
        /// </summary>
        private string m_annotation = String.Empty; // Not NULL.
    }
}
