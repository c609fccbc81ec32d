/*
 * Groups the parameter cells and result cells for one symbol table under a single disposable
 * owner. Both sets are built from the system's ISDB cast to InstrumentStateDatabase, together with
 * the table name and analysis, and the result cells also take the measurement.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using System;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
public class SymbolTableCells : IDisposable {

	private SymbolTableParameterCells m_paramCells;
	private SymbolTableResultCells m_resultCells;
	private IRSASystem m_system;

	private Zalrotor.RF.RSA.Server.CellArchive m_cellArchive = new Zalrotor.RF.RSA.Server.CellArchive();

	public SymbolTableCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis,
		                    string name, GPDigitalDemodMeasurement measurement) {
		m_system = sys;

		m_paramCells  = new SymbolTableParameterCells(sys.ISDB as InstrumentStateDatabase, name,
			analysis);
		m_resultCells = new SymbolTableResultCells(sys.ISDB as InstrumentStateDatabase, name,
			analysis, measurement);
	}

	public SymbolTableParameterCells ParameterCells { get { return m_paramCells; } }
	public SymbolTableResultCells    ResultCells    { get { return m_resultCells; } }

	/// <summary>
	/// Disposes both cell sets; the null checks skip any set that was not built.
	/// </summary>
	public void Dispose() {
		if( m_paramCells != null ) m_paramCells.Dispose();
		if( m_resultCells != null) m_resultCells.Dispose();
	}
}
}
