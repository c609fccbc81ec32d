/*
 * Adds two marker readouts to a symbol table measurement: the number of the symbol under the
 * measurement marker, and that symbol's value shown in binary or hex. The symbol-number result
 * maps the marker's time to a result point and asks the results for that point's symbol number.
 * The symbol result reuses that number to fetch the symbol, then formats it according to the
 * symbol readout parameter. Both nested results read the results and parameters held by the parent
 * extension.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using System.ComponentModel;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Summary description for SymbolTableMeasurementMarkerExtension.
	/// </summary>
	public class SymbolTableMeasurementMarkerExtension : MeasurementMarkerExtensionBase
	{
		/// <summary>
		/// Null when the results passed in are not a SymbolTableResultCells, because the cast uses
		/// as.
		/// </summary>
		private SymbolTableResultCells m_results;
		private IGPDigitalDemodParameters m_parameters;

		public SymbolTableMeasurementMarkerExtension(ISymbolTableResults results, IGPDigitalDemodParameters parameters) : 
			base(true)
		{
			Initialize(results, parameters);
		}

		private void Initialize(ISymbolTableResults results, IGPDigitalDemodParameters parameters)
		{
			m_results = results as SymbolTableResultCells;
			m_parameters = parameters;

			// The number result is built first because the symbol result reads its value instead
			// of locating the marker itself.
			SymbolNumberExtendedResult symbolNumberResult = new SymbolNumberExtendedResult(this);
			SymbolExtendedResult symbolResult = new SymbolExtendedResult(this, symbolNumberResult);

			SetExtendedResults(new IExtendedMarkerResult[] { symbolNumberResult, symbolResult }, symbolNumberResult);
		}

		public class SymbolNumberExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
		{
			private SymbolTableMeasurementMarkerExtension m_parent;

			public static string name = "Sym Num";

			public SymbolNumberExtendedResult(SymbolTableMeasurementMarkerExtension parent) :
				base(0, RoundMode.Significant, MetricPrefix.Auto,
					UnitsType.None, false, false, name)
			{
				m_parent = parent;
			}
			/// <summary>
			/// Starts as an invalid zero and stays that way if there is no measurement marker, if
			/// the marker is not at a valid result location, or if the results have no symbol
			/// number for the point.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				val = 0;
				valid = false;
				if (m_parent.MeasurementMarker == null)
					return;

				double xTime = m_parent.MeasurementMarker.MarkerParent.Xs[MarkerX.Time].XValue;
				double markerXValue;
				bool validTime;
				// Gives the marker position snapped to a result point, in seconds. Below, the
				// marker's time axis converts it to symbols, and the rounded value becomes the
				// point index passed to GetSymbolNumber.
				m_parent.m_results.GetMarkerLocationQuantizedToResultPoints(m_parent.MeasurementMarker, 
					out markerXValue, out validTime);

				if (validTime)
				{
					// The marker is at a valid location, so find the symbol that spans this time and
					// record it in the return argument
					int pointIndex = 
						RSAMath.RoundInt(m_parent.MeasurementMarker.X[MarkerX.Time].Convert(markerXValue,
						UnitsType.s, UnitsType.Sym));
					int symbolNumber;

					valid = m_parent.m_results.GetSymbolNumber(pointIndex, out symbolNumber);
					if (valid)
					{
						val = symbolNumber;
					}
				}
			}

			#region IExtendedMarkerResult members

			/// <summary>
			/// The explicit interface members forward to the base class. The interface order puts
			/// valid before the value, the reverse of the protected override.
			/// </summary>
			void IExtendedMarkerResult.GetValue(out bool valid, out double val)
			{
				base.GetValue(out valid, out val);
			}

			void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double deltaVal)
			{
				base.GetDeltaValue(out valid, out deltaVal);
			}

			#endregion
			#region IExtendedMarkerResult properties

			string Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.Name
			{
				get
				{
					return base.Name;
				}
			}

			double Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.Value
			{
				get
				{
					return base.Value;
				}
			}

			double Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.DeltaValue
			{
				get
				{
					return base.DeltaValue;
				}
			}


			bool Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.SupportsDelta
			{
				get
				{
					return base.SupportsDelta;
				}
			}
			#endregion
		}


		public class SymbolExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
		{
			private SymbolTableMeasurementMarkerExtension m_parent;
			private SymbolNumberExtendedResult m_symbolNumberResult;

			public static string name = SymbolTableMeasurement.Information.DisplayName;

			public SymbolExtendedResult(SymbolTableMeasurementMarkerExtension parent, SymbolNumberExtendedResult symbolNumberResult) :
				base(0, RoundMode.Significant, MetricPrefix.Auto, 
					UnitsType.None, false, true, name)
			{
				m_parent = parent;
				m_symbolNumberResult = symbolNumberResult;
			}
			protected override void GetValue(out double val, out bool valid)
			{
				short symbol = 0;
				double symbolNumber;

				// Validity comes only from the symbol-number result; when it is invalid, symbol
				// stays 0, so the value is 0.
				m_symbolNumberResult.GetValue(out valid, out symbolNumber);
				if (valid)
				{
					m_parent.m_results.GetSymbol((int)symbolNumber, out symbol);
				}
				val = symbol;
			}

			public override string[] ToString(ExtendedMarkerResultAttribute attribute)
			{
				double val = 0;
				bool valid = false;
				GetValue(out val, out valid);

				// The base s_invalid array is returned whenever no symbol number can be found.
				string[] retVal = s_invalid;

				if (valid)
				{
					// Only create the array of strings to return if the symbol is valid
					retVal = new string[2];
					// val came from a short in GetValue, so rounding and casting back gives the
					// same symbol.
					short symbol = (short) Math.Round(val);
					int digits = m_parent.m_parameters.DigitsPerSymbol;
					int bits = m_parent.m_parameters.BitsPerSymbol;
					// Binary readout formats with the digit count alone; any other readout falls
					// through to hex, which also takes the bits per symbol.
					GPSymbolReadout order = m_parent.m_parameters.SymbolReadout.Value;

					// don't display any radix in the measurement or the sandpile
					if (order == GPSymbolReadout.Binary)
					{
						retVal[0] = SymbolFormatter.ConvertToBinary(symbol, digits);
					}
					else
					{
						retVal[0] = SymbolFormatter.ConvertToHex(symbol, digits, bits);
					}
				}

				return retVal;
			}

			#region IExtendedMarkerResult members

			/// <summary>
			/// Same forwarding to the base as in SymbolNumberExtendedResult.
			/// </summary>
			void IExtendedMarkerResult.GetValue(out bool valid, out double val)
			{
				base.GetValue(out valid, out val);
			}

			void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double deltaVal)
			{
				base.GetDeltaValue(out valid, out deltaVal);
			}

			#endregion
			#region IExtendedMarkerResult properties

			string Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.Name
			{
				get
				{
					return base.Name;
				}
			}

			double Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.Value
			{
				get
				{
					return base.Value;
				}
			}

			double Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.DeltaValue
			{
				get
				{
					return base.DeltaValue;
				}
			}


			bool Zalrotor.RF.RSA.Shared.IExtendedMarkerResult.SupportsDelta
			{
				get
				{
					return base.SupportsDelta;
				}
			}
			#endregion
		}
	}
}
