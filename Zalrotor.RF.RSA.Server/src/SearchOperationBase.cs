using System;
using System.Xml;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Base class to any Search Operation.
    /// </summary>
    public abstract class SearchOperationBase : Cell
    {
        #region Member Data
        protected LimitObjectCell m_limitObject;
        public enum changeReason
        {
            /// <summary>
            /// Value 32 as a distinct change-reason flag for comparison changes.
            /// </summary>
            ComparisonChanged = 32
        }
        protected IResult m_source;
        protected ISearchSystemInternal m_search;

        /// <summary>
        /// Result count seen at the last operation.
        /// </summary>
        private ulong? m_previousResultCount = null;

        /// <summary>
        /// Caches results for EXPORT and ALL search operators.
        /// </summary>
        private ISearchResult[] m_cachedResults;

        /// <summary>
        /// Element holding the comparison text; Save and Restore must use the same name.
        /// </summary>
        private static string s_operationElementName = "Operation";
        #endregion Member Data

        #region Construction
        public SearchOperationBase(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
        }
        public override void Dispose()
        {
            base.Dispose();
            if (m_limitObject != null)
                m_limitObject.Dispose();
        }
        #endregion Construction
        #region Save and Restore
        public override void  Save(CellArchive archive, SaveSubset saveWhat)
        {
 	        base.Save(archive, saveWhat);

            // The comparison is written before the limit cell; Restore reads them in that order.
            archive.Writer.WriteElementString(s_operationElementName, GetComparison().ToString());
            m_limitObject.Save(archive, saveWhat);
            m_limitObject.EndSave(archive);
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Extract operation
            string search = archive.Reader.ReadElementString(s_operationElementName);
            SetComparison(search);

            string cellTypeName, cellName;

            // Only a following cell named "limit" is restored; otherwise the limit keeps its
            // state.
            if (archive.ReadStartCell(out cellTypeName, out cellName) && cellName == "limit")
            {
                if (m_limitObject.CellTypeName != cellTypeName)
                    archive.ThrowRestoreError("Cell being restored does not match found in archive\nArchive: " + cellTypeName + " Cell: " + m_limitObject.CellTypeName);
                if (!archive.SkipToElementContent())
                    return; // no state in archive for this cell
                m_limitObject.Restore(archive, restoreWhat);
                archive.SkipToEndElement(cellTypeName);
                archive.Reader.ReadEndElement();
            }
        }
        #endregion

        /// <summary>
        /// The display text of the current comparison.
        /// </summary>
        public override string ToString()
        {
            return AttributedEnum.ToString(GetComparison());
        }

        /// <summary>
        /// The search system that owns this operation.
        /// </summary>
        public ISearchSystemInternal SearchSystem
        {
            set { m_search = value; }
        }

        #region ISearchOperation Members

        /// <summary>
        /// The subordinate limit object.
        /// </summary>
        public ILimitObject LimitObject
        {
            get 
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_limitObject; 
            }
        }

        /// <summary>
        /// To report if this <c>SearchOperation</c> is applicable to a <c>SearchResultLimitSource</c>.
        /// </summary>
        /// <param name="source">The <c>SearchResultLimitSource</c> type of interest.</param>
        /// <returns>True if this <c>SearchOperation</c> can be applied to the source.</returns>
        public bool ApplicableToSource(ResultLimitInformation source)
        {
            bool applicable;
            using (ISDB.BeginImplicitTransaction())
                applicable = ApplicableToSource(source, GetComparison());
            return applicable;
        }

        /// <summary>
        /// The search operation itself.
        /// </summary>
        /// <param name="source">The result on which to operate.</param>
        /// <returns>The results of the operation</returns>
        public ISearchResult[] Operation(IResult source)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                ISearchResult[] res = null;
    
                // A fresh operation runs only on a new valid result; otherwise the cached array is
                // returned, which may be null.
                if (NewResult(source))
                {
                    // With no limit object or comparison the result is null and the cache is left
                    // as it was.
                    if (m_limitObject != null && GetComparison() != null)
                    {    
                        res = m_limitObject.Operation(source);
                        m_cachedResults = res;
                    }
                }
                else
                {
                    res = m_cachedResults;
                }
                return res;
            }
        }

        /// <summary>
        /// Saves this SearchOperation to XML.
        /// </summary>
        /// <param name="writer">The XML writer to which to save this</param>
        public void Save(XmlWriter writer)
        {
            CellArchive archive = new CellArchive(writer);
            Save(archive, SaveSubset.Search);
            EndSave(archive);
        }

        /// <summary>
        /// To recall this SearchOperation from XML.
        /// </summary>
        /// <param name="reader">The XML reader from which to save this</param>
        public void Restore(XmlReader reader)
        {
            CellArchive archive = new CellArchive(reader);
            using (ISDB.BeginImplicitTransaction())
                Restore(archive, SaveSubset.Search);
        }

        /// <summary>
        /// Output of search operation on the result.
        /// </summary>
        public string Output 
        {
            get 
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    object comparison = GetComparison();
                    if (comparison != null)
                        return comparison.ToString();
                    return String.Empty;
                }
            }
        }
        /// <summary>
        /// The display name of the search operation.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string name;
                using (ISDB.BeginImplicitTransaction())
                    name = ToString();
                return name;

            }
        }

        /// <summary>
        /// Interface to get or set important details like the search result source
        /// </summary>
        public IResult Result
        {
            get 
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_source;
            }

            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (m_source != value)
                    {
                        // A new source clears the count and cache so the next Operation
                        // recomputes.
                        m_previousResultCount = null;
                        m_cachedResults = null;

                        // The comparison is checked against the new source before m_source
                        // changes, since the check reads the current state.
                        object comparison = GetValidComparison(value);
                        m_source = value;                        

                        // The limit object is detached while the comparison changes and reattached
                        // after, so it never sees the new comparison with the old source.
                        if (m_limitObject != null)
                            m_limitObject.Result = null;
                        SetComparison(comparison);
                        if (m_limitObject != null)
                            m_limitObject.Result = value;
                    }
                }
            }
        }
        public abstract ISearchOperationInternal Clone();
        public abstract bool ChangeOutput(string newOutput);
        public event EventHandler OutputChanged
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }
        #endregion ISearchOperation Members

        #region Member methods
        protected abstract void SetComparison(string comparison);
        protected abstract void SetComparison(object comparsion);
        protected abstract object GetComparison();
        protected abstract object PickAllowableComparison(IResult result);
        protected abstract bool ApplicableToSource(ResultLimitInformation source, object comparison);
        /// <summary>
        /// Lets the derivative class know that the comparison (or whatever its called) 
        /// has changed.
        /// </summary>
        protected void ComparisonHasChanged()
        {
            // Dropping the cache forces the next Operation to recompute with the new comparison.
            this.m_cachedResults = null;
            this.m_previousResultCount = null;
            // let clients know that our comparison has changed.
            Changed(ChangeReason.Change1);
        }

        /// <summary>
        /// Create the limit object.
        /// </summary>
        protected void CreateLimitObject()
        {
            if (m_limitObject == null)
            {
                // Created once; it takes the current result at creation.
                m_limitObject = new LimitObjectCell(ISDB, "limit", m_search);
                m_limitObject.Result = this.Result;
            }
        }
        /// <summary>
        /// Get a valid comarison for a source.
        /// </summary>
        /// <param name="newSource">The new source for the search.</param>
        /// <returns>A Valid comparison.</returns>
        private object GetValidComparison(IResult newSource)
        {
            object comparison = GetComparison();   
            if (newSource != null && !ApplicableToSource(newSource.ResultInformation))     
            {
                // An unsuitable comparison is replaced by one the derived class allows for the new
                // source.
                comparison = PickAllowableComparison(newSource);
            }
            return comparison;
        }

        /// <summary>
        /// To cause a comparison to be "correct".
        /// </summary>
        /// <param name="comparison">The Comparison.</param>
        /// <returns>The Comparison or the available default.</returns>
        protected object Quantize(
            object comparison)
        {
            // Null passes through unchanged.
            if(comparison == null)
                return comparison;
            if (m_source != null && !ApplicableToSource(m_source.ResultInformation, comparison))     
            {
                // A comparison the source cannot take is rejected by keeping the current one.
                return GetComparison();
            }
            return comparison;
        }

        /// <summary>
        /// Use Results to make sure that the result source has 
        /// new information.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool NewResult(IResult result)
        {
            // Not done?
            if (result.Status != ResultStatus.ValidComplete)
                return false;

            // Live or stored data?
            AcquisitionTimeSpan ts = result.TimeSpan;
            // Without a valid acquisition span every call counts as new, so stored data is always
            // recomputed.
            if (!ts.Valid)
                return true;

            // Has the counter changed?
            if (result.NewValueCount != m_previousResultCount || !m_previousResultCount.HasValue)
            {
                // Recording the count makes repeated calls with the same count return the cache;
                // e.g. counts 5 then 5 compute once, 5 then 6 twice.
                this.m_previousResultCount = result.NewValueCount;
                return true;
            }
            return false;

        }
        #endregion
    }
}
