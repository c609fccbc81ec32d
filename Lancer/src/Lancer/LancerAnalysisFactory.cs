/*
 * Describes the one analysis this factory offers and builds it on request; Initialize must run
 * before CreateAnalysis, which hands the stored system to each new LancerAnalysis.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Offers the program's analysis to the analysis plug-ins: the default analysis, fed by every
    /// acquisition source there is.
    /// </summary>
    public class LancerAnalysisFactory : RemotableObject, IAnalysisFactory
    {
        private IRSASystem m_system;
        private AnalysisInformation m_info = new AnalysisInformation(LancerAnalysis.AnalysisType, "Analysis", null);

        public IAnalysisInformation[] SupportedAnalyses
        {
            // Each call returns a new array around the same shared description.
            get { return new IAnalysisInformation[] { m_info }; }
        }

        public void Initialize(IRSASystem system, IAcquisitionSourceInformation[] availableSources)
        {
            m_system = system;
            // Every available source type is set as both compatible and default for the
            // description.
            string[] sourceTypes = Array.ConvertAll(availableSources, s => s.SourceType);
            m_info.SetCompatibleSources(sourceTypes);
            m_info.SetDefault(sourceTypes);
        }

        public IAnalysisInternal CreateAnalysis(string type, string initParam)
        {
            // Any other type string, null included, returns null.
            return type == LancerAnalysis.AnalysisType ? new LancerAnalysis(m_system) : null;
        }
    }
}
