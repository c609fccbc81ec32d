/*
 * Owns the paired parameter and result cells for a spectrum analyzer measurement. The parameter
 * cells are created first, the result cells are built with a reference to them, and then the
 * parameters are given the results. That order is needed because each set refers to the other.
 * Dispose releases both sets, skipping any that are null.
 */
#region

using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SpectrumAnalyzerCells : IDisposable
	{  
		#region Fields

		private SpectrumAnalyzerParameterCells m_paramCells;
		private SpectrumAnalyzerResultCells m_resultCells;
		private readonly CellArchive m_cellArchive = new CellArchive();
		private IRSASystem m_system;

		#endregion
		#region Constructor and Dispose

		public SpectrumAnalyzerCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, MeasurementsSharedCells sharedCells)
		{
			m_system = sys;
			// Both cell sets take the database from sys.ISDB through an as cast.
			m_paramCells = new SpectrumAnalyzerParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, sharedCells);
			m_resultCells = new SpectrumAnalyzerResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells, sharedCells);
			
			m_paramCells.ResultCells = m_resultCells;
		}

		#endregion
		#region properties
		public SpectrumAnalyzerParameterCells ParameterCells
		{
			get { return m_paramCells; }
		}

		public SpectrumAnalyzerResultCells ResultCells
		{
			get { return m_resultCells; }
		}

		#endregion
		#region Methods
		public void Dispose()
		{
			if (m_paramCells != null)
			{
				m_paramCells.Dispose();
			}
			if (m_resultCells != null)
			{
				m_resultCells.Dispose();
			}
		}
		#endregion
	}
}
