using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Ties the search system of an analysis to the analysis: its reference frequency is the
    /// measurement frequency, and its sources are the results of the analysis' measurements.
    /// </summary>
    public class SearchDependenciesCell : CompositeCell
    {
        private IAnalysisInternal m_analysis;
        private AnalysisCells m_cells;

        public SearchDependenciesCell(InstrumentStateDatabase db, string name, IAnalysisInternal analysis, AnalysisCells cells)
            : base(db, name)
        {
            m_analysis = analysis;
            m_cells = cells;
            Savable = false;
            ((SearchSystemCell)cells.SearchSystem).ReferenceFrequency = cells.MeasurementFrequency;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            MakeDependentOn(m_cells.MeasurementFrequency);
        }

        public override void Update()
        {
            base.Update();
            UpdateSources();
        }

        /// <summary>Hands the results of every measurement trace that can be limit tested to the search system.</summary>
        public void UpdateSources()
        {
            List<IResult> results = new List<IResult>();
            foreach (IMeasurementInternal m in m_analysis.Measurements)
            {
                foreach (IMarkerTrace t in m.Traces)
                {
                    IResult r = t as IResult;
                    if (r != null)
                    {
                        results.Add(r);
                    }
                }
            }
            ((SearchSystemCell)m_cells.SearchSystem).SetSources(results.ToArray());
        }
    }
}
