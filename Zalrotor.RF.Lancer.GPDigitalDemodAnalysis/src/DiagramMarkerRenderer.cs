using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Marker renderer specialized for the eye diagram.
    /// </summary>
    public class DiagramMarkerRenderer : MarkerRenderer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="marker">The horizontal marker used to render a vertical position indicator.</param>
        public DiagramMarkerRenderer(IMeasurementMarkerParameter marker) :
            base(marker, MarkerX.Time, null)
        {
        }

        /// <summary>
        /// Uses the amplitude of the argument horizontal marker to map a vertical 
        /// position in world coordinates.
        /// </summary>
        /// <param name="marker">The horizontal marker. </param>
        /// <param name="ct">A pointer to the coordinate transform.</param>
        /// <returns>A Point, in client coordinates, for the argument marker.</returns>
        protected override Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            WaveformValue val;
            // Both coordinates passed to the transform come from the marker's value, one from
            // yMinimum and one from yMaximum.
            marker.GetValue(out val);

            double y = val.yMinimum;
            double y1 = val.yMaximum;

            return ct.MapWorldToClientCoordinates(y, y1);
        }

        /// <summary>
        /// Gets the cells that hold the measurement results.
        /// </summary>
        public virtual IDiagramResults Results
        {
            // The base class ignores results. Subclasses that need them override this setter.
            set
            {
                return;
            }
        }

    }

    /// <summary>
    /// Marker renderer specialized for the IQ Diagram.
    /// </summary>
    public class IQDiagramMarkerRenderer : DiagramMarkerRenderer
    {
        /// <summary>
        /// These fields are set only by the Results setter and stay unset until it is called.
        /// </summary>
        IIQDiagramResults results;
        private IWaveformResult trace = null;
        private IScalarResult fskUnitDev;
        private FSKResultConverter fskConverter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="marker">The horizontal marker used to render a vertical position indicator.</param>
        public IQDiagramMarkerRenderer(IMeasurementMarkerParameter marker)
            : base(marker)
        {
        }

        /// <summary>
        /// Uses the amplitude of the argument horizontal marker to map a vertical 
        /// position in world coordinates.
        /// </summary>
        /// <param name="marker">The horizontal marker. </param>
        /// <param name="ct">A pointer to the coordinate transform.</param>
        /// <returns>A Point, in client coordinates, for the argument marker.</returns>
        protected override Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            WaveformValue val;
            marker.GetValue(out val);

            double y = val.yMinimum;
            double y1 = val.yMaximum;

            return ct.MapWorldToClientCoordinates(y, y1);
        }

        /// <summary>
        /// Gets the cells that hold the measurement results.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "results")]  
        public override IDiagramResults Results
        {
            set
            {
                // The value must implement IIQDiagramResults. Any other type, or null, leaves
                // results null, and the next line throws.
                results = value as IIQDiagramResults;
                trace = results.FreqDevTrace;
                fskUnitDev = results.FSKUnitDeviation;
                // The converter is rebuilt from the unit-deviation result every time new results
                // are assigned.
                fskConverter = new FSKResultConverter(fskUnitDev);
            }
        }
    }
}
