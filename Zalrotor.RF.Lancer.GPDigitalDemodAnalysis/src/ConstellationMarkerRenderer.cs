/*
 * Places a measurement marker on the constellation plot by mapping its waveform value to client
 * coordinates, with marker readouts turned off. MapPoint reads fields that only the Results setter
 * fills, so Results must be set before any marker is mapped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class ConstellationMarkerRenderer : MarkerRenderer
	{
		public ConstellationMarkerRenderer(IMeasurementMarkerParameter marker) : 
			base(marker, MarkerX.Time, null)
		{
			// Nothing to do
		}
        protected override Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            WaveformValue wv;
            marker.GetValue(out wv);

            // The marker's yMaximum gives the horizontal position and its yMinimum gives the
            // vertical one.
            double x = wv.yMaximum;
            double y = wv.yMinimum;

            // With a valid FSK unit deviation, x is converted from the trace's Y units to Hz and y
            // is pinned to zero, which places the marker on the horizontal axis.
            if (this.fskUnitDev.Value != ScalarResult.InvalidValue)
            {
                x = (double)this.fskConverter.Convert(RSAMath.SafeConvert(x), this.trace.YUnits, UnitsType.Hz);
                y = 0.0;
            }

            return ct.MapWorldToClientCoordinates(x, y);
        }

        private IWaveformResult trace;
        private IScalarResult fskUnitDev;
        private FSKResultConverter fskConverter;

        protected override bool ReadoutEnabled
        {
            get
            {
                return false;
            }
        }

        public IConstellationResults Results
        {
            set
            {
                this.trace = value.Constellation;

                this.fskUnitDev = value.FSKUnitDeviation;
                this.fskConverter = new FSKResultConverter(this.fskUnitDev);
            }
        }
    }
}
