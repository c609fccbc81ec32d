/*
 * Places a marker on a spectrogram. Its x comes from the marker's frequency through the coordinate
 * transform, and its y comes from the spectrogram line number in the marker's extended result,
 * mapped to a display row.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramMarkerRenderer : MarkerRenderer
    {       
        private IMapSpectrogramLine mapping;

        public SpectrogramMarkerRenderer(IMeasurementMarkerParameter marker, IMapSpectrogramLine mapping) : base(marker, MarkerX.Frequency, MarkerX.Time)
        {
           this.mapping = mapping;
        }

        protected override Point MapPoint(IMeasurementMarkerParameter marker, Zalrotor.RF.RSA.HI.CoordinateTransform ct)
        {
            int xPos, yPos;
            xPos = ct.MapWorldXToClientX(marker.X[MarkerX.Frequency].XValue);
            yPos = 0;
            bool recordValid;
            double spectrogramLineNum;
            IExtendedMarkerResult extResult = marker.Extension.GetExtendedResult(string.Empty);
            // The line number arrives as a double, and the int cast truncates it toward zero
            // before mapping.
            extResult.GetValue(out recordValid, out spectrogramLineNum);

            yPos = mapping.MapSpectrogramLineToDisplayLine((int) spectrogramLineNum);
            return new Point(xPos, yPos);
        }
    }
}
