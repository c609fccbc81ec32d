/*
 * Renders an IQ diagram from diagram results and requests a redraw when the symbol offset or the Q
 * trace changes.
 */
using System;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class IQDiagramRenderer: DiagramRenderer
	{
		#region Members
		
		IIQDiagramResults results;
		
		IWaveformResult trace;
		IScalarResult fskUnitDev;
		FSKResultConverter fskConverter;
		#endregion

        #region Overrides
		
		/// <summary>
		/// The point's yMinimum becomes the horizontal coordinate and its yMaximum the vertical
		/// one.
		/// </summary>
		protected  override  void GetPoint (WaveformPoint wfm, out double x, out double y)
		{
			x = wfm.yMinimum;
			y = wfm.yMaximum;
		}
		#endregion
		
		public override IDiagramResults Results {
			
			set {
				// The value is cast to IIQDiagramResults and then dereferenced, so it must be of
				// that type. The FSK converter is built from the unit-deviation result, and
				// Initialize follows the two subscriptions.
				results = value as IIQDiagramResults;
				trace = results.FreqDevTrace;
                fskUnitDev = results.FSKUnitDeviation;
                fskConverter = new FSKResultConverter( fskUnitDev );
				NotifyHelper.Add(results.SymbolOffset, new EventHandler(SymbolOffsetChanged));
				NotifyHelper.Add( results.QTrace, new EventHandler(TraceChanged) ); 
				NotifyHelper.Initialize();
			}
		}
		
		#region Event Handlers
		void SymbolOffsetChanged (object sender, EventArgs e)
		{
			this.RequestRedraw();
		}

		void TraceChanged (object sender, EventArgs e)
		{
			this.RequestRedraw();
		}
		#endregion
	}

}
