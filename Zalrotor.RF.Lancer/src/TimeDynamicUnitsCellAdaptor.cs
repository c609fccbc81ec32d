using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// A class to handle dynamic unit adaptation for TimeGateAnalysis from symbols to seconds
	/// Use either an AnalysisTimeUnits UI control, or hard code the units to seconds or symbols
	/// Pass in any acq or result cell that has time dependent units (in either seconds or symbols)
	/// </summary>
	public class TimeDynamicUnitsCellAdaptor : Cell, IUnitsConverter 
	{

		#region constants

		/// <summary>
		/// Symbol values that are not rounded keep 1/1024 symbol resolution. For example, 2.3456
		/// symbols becomes Round(2401.89)/1024 = 2402/1024, about 2.3457.
		/// </summary>
		private const int m_maxPointsPerSymbol = 1024;

		#endregion


		//private data members
		private EnumCell<AnalysisTimeUnits> m_unitsCell;
		private NumericCell m_symbolRateCell;
		private ScalarResultCell m_timeOffsetCell;
		private bool m_roundSymbols;
		/// <summary>
		/// Offset in seconds that is subtracted before converting seconds to symbols and added back
		/// after converting symbols to seconds. It is applied only while m_timeOffsetValid is true.
		/// </summary>
		private double m_timeOffset;
		private bool m_timeOffsetValid;
		private NumericCell[] m_cells;
		private WaveformCell[] m_wfmCells;
		private ScalarResultCell[] m_resultCells;

		/// <summary>
		/// -1 until Initialize reads the rate cell. Any rate that is not positive turns both
		/// conversions into pass-through.
		/// </summary>
		private double symbolRate = -1;
		
		/// <summary>
		/// Constructor for TimeDynamicUnitsCellAdaptor
		/// </summary>
		/// <param name="db">Instrument State Database</param>
		/// <param name="unitsCell">Seconds or Symbols units cell</param>
		/// <param name="symbolRateCell">Symbol rate in 1/sec</param>
		/// <param name="timeOffsetCell">A time offset (in seconds) to use for all conversions</param>
		/// <param name="roundSymbols">Should symbols be rounded to integers</param>
		public TimeDynamicUnitsCellAdaptor(InstrumentStateDatabase db, EnumCell<AnalysisTimeUnits> unitsCell, 
			NumericCell symbolRateCell, ScalarResultCell timeOffsetCell, bool roundSymbols)
			: base(db, "TimeDynamicUnitsCellAdaptor-" + Guid.NewGuid().ToString())
		{
			Initialize(unitsCell, symbolRateCell, timeOffsetCell, roundSymbols);
		}

		/// <summary>
		/// Constructor for TimeDynamicUnitsCellAdaptor
		/// </summary>
		/// <param name="db">Instrument State Database</param>
		/// <param name="unitsCell">Seconds or Symbols units cell</param>
		/// <param name="symbolRateCell">Symbol rate in 1/sec</param>
		/// <param name="roundSymbols">Should symbols be rounded to integers</param>
		public TimeDynamicUnitsCellAdaptor(InstrumentStateDatabase db, EnumCell<AnalysisTimeUnits> unitsCell, 
			NumericCell symbolRateCell, bool roundSymbols)
			: base(db, "TimeDynamicUnitsCellAdaptor-" + Guid.NewGuid().ToString())
		{
			Initialize(unitsCell, symbolRateCell, null, roundSymbols);
		}

		/// <summary>
		/// Add methods set up the cells for dynamic unit conversion and set their initial units
		/// By default, numeric cells are adapted from seconds to symbols or vice versa
		/// </summary>
		/// <param name="cells">List of cells</param>
		public void Add(params NumericCell[] cells)
		{
			// Each Add overload replaces the earlier set of the same kind instead of appending to
			// it.
			m_cells = cells;
			foreach (NumericCell numCell in cells)
			{               
				SetupCell(numCell);
			}
			// Applies the current units choice right away so the new cells match the units cell.
			SetAllCellUnitsFromUnitsCell();
		}
		
		/// <summary>
		/// Add methods set up the cells for dynamic unit conversion and set their initial units
		/// By default, numeric cells are adapted from seconds to symbols or vice versa
		/// </summary>
		/// <param name="cells">List of cells</param>
		public void Add(params WaveformCell[] cells)
		{
			m_wfmCells = cells;
			foreach (WaveformCell wfmCell in cells)
			{
				SetupCell(wfmCell);
			}
			SetAllCellUnitsFromUnitsCell();
		}
		
		/// <summary>
		/// Add methods set up the cells for dynamic unit conversion and set their initial units
		/// By default, numeric cells are adapted from seconds to symbols or vice versa
		/// </summary>
		/// <param name="cells">List of cells</param>
		public void Add(params ScalarResultCell[] cells)
		{
			m_resultCells = cells;
			foreach (ScalarResultCell resultCell in cells)
			{
				SetupCell(resultCell);
			}
			SetAllCellUnitsFromUnitsCell();
		}

		/// <summary>
		/// Call base class Dispose and set local ref's to null
		/// </summary>
		public override void Dispose()
		{
			//clean up local data
			m_cells = null;
			m_wfmCells = null;
			m_resultCells = null;
			m_unitsCell = null;
			m_symbolRateCell = null;
			m_timeOffsetCell = null;

			//clean up base class data
			base.Dispose();
		}

		/// <summary>
		/// Update cell state based on UnitsCell change, and SymbolRateCell change
		///     Used by Cell::DetermineChanged in state database to do updating for these synthetic cells
		/// </summary>
		public override void Update()
		{
			base.Update();

			// The offset is taken in first, before the units or symbol rate are handled in the
			// same update.
			if ((m_timeOffsetCell != null) && ISDB.CellChangeReasonIncludes(m_timeOffsetCell, ChangeReason.ValueChanged))
			{
				SetTimeOffsetFromTimeOffsetCell();
			}

			if (ISDB.CellChangeReasonIncludes(m_unitsCell, ChangeReason.ValueChanged))
			{
				SetAllCellUnitsFromUnitsCell();
			}

			if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.ValueChanged))
			{				
				SetSymbolRateFromSymbolRateCell();
			}

		}

		/// <summary>
		/// IUnitsConverter custom implementation for this class
		/// </summary>
		/// <param name="x">x value to be converted</param>
		/// <param name="originalUnits">Current units of x</param>
		/// <param name="targetUnits">Desired output units for x</param>
		/// <returns>Converted value</returns>
		public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{			
			// Converting via double lets decimal precision be lost, and the result goes back
			// through SafeConvert.
			double value = (double) x;
			double retVal = value;

			// No conversion needed
			if (targetUnits == originalUnits)
			{
				return x;
			}            

			if (originalUnits == UnitsType.s && targetUnits == UnitsType.Sym)
			{
				// Sec to Symb
				if (symbolRate > 0)
				{
					double offsetVal = retVal;
					// For example, at a rate of 1e6 with an offset of 1e-6 s, 5e-6 s gives (5e-6 -
					// 1e-6) * 1e6 = 4 symbols.
					if (m_timeOffsetValid) offsetVal -= m_timeOffset;

					if (m_roundSymbols)
					{
						retVal = RSAMath.Round(offsetVal * symbolRate);
					}
					else
					{
						// Rounds to the nearest 1/1024 symbol instead of to a whole symbol.
						retVal = RSAMath.Round(offsetVal * symbolRate * m_maxPointsPerSymbol) / m_maxPointsPerSymbol;
					}
				}
			}
			else if (originalUnits == UnitsType.Sym && targetUnits == UnitsType.s)
			{
				// Symb to Sec
				if (symbolRate > 0)
				{
					double symbolVal = retVal;
					if (m_roundSymbols)
					{
						// Rounding symbols before dividing keeps whole-symbol inputs consistent
						// with the seconds-to-symbols direction.
						symbolVal = RSAMath.Round(symbolVal);
					}

					retVal = symbolVal / symbolRate;
					// This is the exact inverse of the seconds-to-symbols path: divide by the
					// rate, then add the offset.
					if (m_timeOffsetValid) retVal += m_timeOffset;
				}
			}

			return RSAMath.SafeConvert(retVal);
		}

		/// <summary>
		/// Implementation of initialization method
		/// Constructor overloads call this to do work
		/// </summary>
		/// <param name="unitsCell">Seconds or Symbols units cell</param>
		/// <param name="symbolRateCell">Symbol rate in 1/sec</param>
		/// <param name="timeOffsetCell">A time offset (in seconds) to use for all conversions</param>
		/// <param name="roundSymbols">Should symbols be rounded to integers</param>
		private void Initialize(EnumCell<AnalysisTimeUnits> unitsCell, NumericCell symbolRateCell, ScalarResultCell timeOffsetCell, bool roundSymbols) 
		{
			// This is a derived helper cell, so it is kept out of saved state.
			this.Savable = false;
			m_unitsCell = unitsCell;
			m_symbolRateCell = symbolRateCell;
			m_timeOffsetCell = timeOffsetCell;
			m_roundSymbols = roundSymbols;
			symbolRate = symbolRateCell.Value;
			// These dependencies make the state database call Update when the units, the rate or
			// the offset change.
			MakeDependentOn(m_unitsCell);
			MakeDependentOn(m_symbolRateCell);

			if (m_timeOffsetCell != null)
			{
				m_timeOffset = m_timeOffsetCell.Value;
				// The offset is used only when the result status is Valid or OutOfTolerance; for
				// any other status the conversions ignore it.
				m_timeOffsetValid = ((m_timeOffsetCell.Status == ResultStatus.ValidComplete) || (m_timeOffsetCell.Status == ResultStatus.ValidComplete));
				MakeDependentOn(m_timeOffsetCell);
			}
		}

		/// <summary>
		/// Changes all cells' units based on the state of the UnitsCell
		/// </summary>
		private void SetAllCellUnitsFromUnitsCell()
		{
			// Any units value other than Seconds or Symbols leaves the cells unchanged.
			switch (m_unitsCell.Value)
			{
				case AnalysisTimeUnits.Seconds:
					if (m_cells != null)
					{
						foreach(NumericCell cell in m_cells) SetUnitsSeconds(cell);
					}
					if (m_wfmCells != null)
					{
						foreach(WaveformCell cell in m_wfmCells) SetUnitsSeconds(cell);
					}
					if (m_resultCells != null)
					{
						foreach(ScalarResultCell cell in m_resultCells) SetUnitsSeconds(cell);
					}
					break;

				case AnalysisTimeUnits.Symbols:
					if (m_cells != null)
					{
						foreach(NumericCell cell in m_cells) SetUnitsSymbols(cell);
					}
					if (m_wfmCells != null)
					{
						foreach(WaveformCell cell in m_wfmCells) SetUnitsSymbols(cell);
					}
					if (m_resultCells != null)
					{
						foreach(ScalarResultCell cell in m_resultCells) SetUnitsSymbols(cell);
					}
					break;
			}
		}

		/// <summary>
		/// Updates the SymbolRate and updates all dependent cells
		/// </summary>
		private void SetSymbolRateFromSymbolRateCell()
		{
			double newSymbolRate = m_symbolRateCell.Value;
			if (newSymbolRate != symbolRate)
			{
				if (m_cells != null)
				{
					// Symbol values are read before the rate changes and written back after it, so
					// a cell that shows symbols keeps its symbol count and its stored seconds move
					// with the new rate.
					decimal[] values = new decimal[m_cells.Length];

					int index = 0;
					foreach(NumericCell cell in m_cells)
					{
						// The loop stops at the first cell that is not in symbols, so only the
						// leading run of symbol cells is preserved.
						if (cell.BaseUnits != UnitsType.Sym) break;
						values[index++] = cell.ValueDecimal;
					}

					// Must be assigned between the read and the write so that the write converts
					// with the new rate.
					symbolRate = newSymbolRate;

					index = 0;
					foreach(NumericCell cell in m_cells)
					{
						if (cell.BaseUnits != UnitsType.Sym) break;
						cell.InternalSetValueDecimal(values[index++], cell.BaseUnits, false);
					}
				}
				if (m_wfmCells != null)
				{
					symbolRate = newSymbolRate;
					// Waveform and result cells are not re-set; raising Changed makes them convert
					// again with the new rate.
					foreach(Cell cell in m_wfmCells) cell.Changed(ChangeReason.ValueChanged);
				}
				if (m_resultCells != null)
				{
					symbolRate = newSymbolRate;
					foreach(Cell cell in m_resultCells) cell.Changed(ChangeReason.ValueChanged);
				}
			}

		}

		/// <summary>
		/// Sets dependent cells on the new value of the TimeOffsetCell
		/// </summary>
		private void SetTimeOffsetFromTimeOffsetCell()
		{
			double newTimeOffset = m_timeOffsetCell.Value;
			bool newTimeOffsetValid = ((m_timeOffsetCell.Status == ResultStatus.ValidComplete) || (m_timeOffsetCell.Status == ResultStatus.ValidComplete));
			// A change of the status alone, with the value unchanged, is taken in as well.
			if (newTimeOffset != m_timeOffset || newTimeOffsetValid != m_timeOffsetValid)
			{
				m_timeOffset = newTimeOffset;
				m_timeOffsetValid = newTimeOffsetValid;
				
				if (m_cells != null)
				{
					foreach (Cell cell in m_cells) cell.Changed(ChangeReason.ValueChanged);
				}
				if (m_wfmCells != null)
				{
					foreach (Cell cell in m_wfmCells) cell.Changed(ChangeReason.ValueChanged);
				}
				if (m_resultCells != null)
				{
					foreach (Cell cell in m_resultCells) cell.Changed(ChangeReason.ValueChanged);
				}
			}
		}

		/// <summary>
		/// Sets up dynamic units for the cell
		/// </summary>
		private void SetupCell(NumericCell cell) 
		{
			// Initialize the cell to convert from Seconds to Symbols
			cell.InitializeDynamicUnits(this, UnitsType.s);
		}
		
		/// <summary>
		/// Sets up dynamic units for the cell
		/// </summary>
		private void SetupCell(WaveformCell cell) 
		{
			// Initialize the cell to convert from Seconds to Symbols
			cell.InitializeDynamicXUnits(this, UnitsType.s);
		}
		
		/// <summary>
		/// Sets up dynamic units for the cell
		/// </summary>
		private void SetupCell(ScalarResultCell cell) 
		{
			// Result cells take no base units argument, unlike the other SetupCell overloads.
			cell.InitializeDynamicUnits(this);
		}
		
		/// <summary>
		/// Sets units to Seconds
		/// </summary>
		private void SetUnitsSeconds(NumericCell cell) 
		{
			cell.SetUnits(UnitsType.s);
			cell.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3);
		}

		/// <summary>
		/// Sets units to Seconds
		/// </summary>
		private void SetUnitsSeconds(ScalarResultCell cell) 
		{
			// Set seconds mode
			cell.SetUnits(UnitsType.s);
			cell.SetDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));
		}

		/// <summary>
		/// Sets units to Seconds
		/// </summary>
		private void SetUnitsSeconds(WaveformCell cell) 
		{
			// Set seconds mode
			cell.SetXUnits(UnitsType.s);
			cell.SetXDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));
		}
		
		/// <summary>
		/// Sets units to Symbols
		/// </summary>
		private void SetUnitsSymbols(NumericCell cell) 
		{
			cell.SetUnits(UnitsType.Sym);
			// Writes the current value back tagged as symbols after the switch. This shows seconds
			// as three decimals and symbols as two.
			cell.InternalSetValueDecimal(cell.ValueDecimal, UnitsType.Sym, false);
			cell.SetNumericDisplayAttributes(UnitsType.Sym, MetricPrefix.None, RoundMode.Decimal, 2);
		}
		
		/// <summary>
		/// Sets units to Symbols
		/// </summary>
		private void SetUnitsSymbols(ScalarResultCell cell) 
		{
			// Set symbols mode
			cell.SetUnits(UnitsType.Sym);
			cell.SetDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.Sym, MetricPrefix.None, RoundMode.Decimal, 2));
		}

		/// <summary>
		/// Sets units to Symbols
		/// </summary>
		private void SetUnitsSymbols(WaveformCell cell) 
		{
			// Set symbols mode
			cell.SetXUnits(UnitsType.Sym);
			cell.SetXDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.Sym, MetricPrefix.None, RoundMode.Decimal, 2));
		}
	}
}
