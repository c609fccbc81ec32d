/*
 * A base composite cell that holds an analysis's result cells, named with the given name plus
 * "_results". The constructor stores the analysis and its Lancer parameters. Initialize then,
 * inside one implicit ISDB transaction, puts this cell and its children into the selected-results,
 * selected-trace and result save subsets and calls the overridable CreateChildren and
 * CreateDependencies. Save and restore are narrowed by subset: for the selected trace, only the
 * first active waveform child takes part, and for selected results, only the child whose result
 * information id matches the system save parameter.
 */
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Base class for the result cells required by each analysis
    /// </summary>
    public class
    ResultCellsBase
    : CompositeCell,
      IResultCollection
    {
        #region Ctor

        public ResultCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name + "_results")
        {
            // SetAnalysis runs before Initialize so derived CreateChildren can use Analysis and
            // AnalysisParameters. Both methods are virtual and run from the base constructor,
            // before any derived constructor body.
            SetAnalysis(analysis);

            Initialize();
        }

        #endregion

        #region IResultCollection
        /// <summary>
        /// Invalidates all of the results in this collection
        /// </summary>
        public virtual void Invalidate()
        {
            // A single transaction groups all the invalidations. Children that are neither results
            // nor result collections are skipped, and nested collections are handled through their
            // own Invalidate.
            using (ISDB.BeginImplicitTransaction())
            {
                IResult result;
                IResultCollection resultCollection;

                foreach (Cell theChild in this)
                {
                    result = theChild as IResult;
                    if (result != null)
                    {
                        result.Invalidate();
                    }
                    else 
                    {
                        resultCollection = theChild as IResultCollection;
                        if (resultCollection != null)
                        {
                            resultCollection.Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used to choose what to save and restore for the Cell tree and its children.
        /// </summary>
        protected override bool
        ChildShouldPersist(Cell child, SaveSubset saveWhat, bool save)
        {
            // The selected-trace flag is checked first, so when both flags are set it decides. If
            // no trace is active, SelectedTrace is null and no child persists.
            if ((saveWhat & SaveSubset.SelectedTrace) != 0)
            {
                return (child == SelectedTrace);
            }
            if ((saveWhat & SaveSubset.SelectedResults) != 0)
            {
                // get the corresponding limit id
                ResultLimitInformation limitInfo = ISDB.System.SaveParameter as ResultLimitInformation;
                // Without limit information, a fatal error is fired and no child persists.
                if (limitInfo == null)
                {
                    Error err = new Error((int)LancerPIErrors.FatalError);
                    err.Fire(null);
                    return false;
                }

                IResult childAsResult = child as IResult;
                if (childAsResult != null)
                {
                    if (childAsResult.ResultInformation != null)
                    {
                        // A result with no result information is never saved in this subset.
                        return (childAsResult.ResultInformation.Id == limitInfo.Id);
                    }
                }

                return false;
            }
            return base.ChildShouldPersist(child, saveWhat, save);
        }

        protected override Cell FindChildForRestore(string cellType, string cellName, SaveSubset restoreWhat)
        {
            if ((restoreWhat & SaveSubset.SelectedTrace) != 0)
            {
                // Returns the active trace whatever the saved type and name, so a saved trace
                // restores into the currently active one, or null if none is active.
                return this.SelectedTrace;
            }
            return base.FindChildForRestore(cellType, cellName, restoreWhat);
        }

        /// <summary>
        /// Sets a new analysis and updates the analysis paramters
        /// </summary>
        protected virtual void SetAnalysis(IAnalysis analysis)
        {
            m_analysis = analysis;

            // A null analysis leaves the earlier parameters in place. If SystemParameters is not
            // ILancerAnalysisParameters, the parameters become null.
            if (analysis != null)
            {
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
            }
        }

        #endregion IResultCollection

        #region Protected

        protected ILancerAnalysisParameters AnalysisParameters { get { return m_systemParameters; } }


        /// <summary>
        /// Initializes the children of this cell
        /// </summary>
        protected virtual void Initialize()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // make the children inherit our membership
                ChildrenInheritSaveSubsetMembership = true;
                SaveSubsetMembership = SaveSubset.SelectedResults
                    | SaveSubset.SelectedTrace
                    | SaveSubset.Result
                    ;
                CreateChildren();
                CreateDependencies();
            }
        }

        /// <summary>
        /// Returns the first active trace (only one trace can be active at a time)
        /// </summary>
        protected virtual Cell SelectedTrace
        {
            // Scans the children in order and returns the first waveform result whose Active
            // parameter is true, or null.
            get
            {
                Cell result = null;
                foreach (Cell child in Children)
                {
                    IWaveformResult waveformResult = child as IWaveformResult;
                    if (waveformResult != null && waveformResult.Parameters.Active.Value)
                    {
                        result = child;
                        break;
                    }
                }
                return result;
            }
        }

        protected IAnalysis Analysis { get { return m_analysis; } }

        #endregion Protected

        #region Private data
        private ILancerAnalysisParameters m_systemParameters;
        private IAnalysis m_analysis;
        #endregion Private data
    }
}
