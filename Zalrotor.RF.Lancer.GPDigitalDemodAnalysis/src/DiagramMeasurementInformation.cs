/*
 * Fixed descriptions for the eye (I/Q) and trellis diagram measurements, each implementing
 * IDiagramMeasurementInformation. Every class keeps its identifier, trace indices, result limit
 * descriptions and view information in static fields. The instance properties only return these
 * shared objects or constants: trace names, vertical offset and scale ranges, vertical units and
 * per-trace result information. A slot a diagram does not use returns null. DiagramMeasBase reads
 * MeasViewInformation through this interface to report the measurement type.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class IQDiagramInformation : IDiagramMeasurementInformation
    {
        public IQDiagramInformation() { }

        /// <summary>
        /// C# runs static field initializers in textual order, so MeasurementId and the trace
        /// indices must stay above s_resultInfos and s_info. If they were moved below, those
        /// initializers would read null and 0.
        /// </summary>
        public static string MeasurementId = "eyeDiagram";
        /// <summary>
        /// Each index is the position of its entry in s_resultInfos and is also passed to
        /// ResultLimitInformation as the trace number. The array order and these values must agree.
        /// </summary>
        private static int TraceIndex = 0;
        private static int Trace2Index = 1;
        private static int Trace3Index = 2;

        /// <summary>
        /// The entry order I, Q, FreqDev matches indices 0, 1 and 2 used by the TraceInfo
        /// properties below.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[ 3 ]
        {
            new ResultLimitInformation( MeasurementId,"I", TraceIndex, 
                new DisplayAttributes( "I", UnitsType.None, MetricPrefix.None, RoundMode.Fixed, 3 )),
            new ResultLimitInformation( MeasurementId,"Q", Trace2Index, 
                new DisplayAttributes( "Q", UnitsType.None, MetricPrefix.None, RoundMode.Fixed, 3 )),
            new ResultLimitInformation( MeasurementId,"FreqDev", Trace3Index, 
                new DisplayAttributes( "FreqDev", UnitsType.Hz, MetricPrefix.None, RoundMode.Fixed, 3 ))
        };

        // fill in the MeasurementViewInformation information
        static MeasurementViewInformation s_info =
            new MeasurementViewInformation( MeasurementId,
                0,
                "Eye Diagram",   // display name
                MeasurementBase.GetIcon( typeof( IQDiagramView ), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.Diagram.HI.eye.ico" ),
                true );

        /// <summary>
        /// Returns the shared static array itself, so any change made by a caller is seen by every
        /// instance.
        /// </summary>
        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }

        }

        /// <summary>
        /// A null trace name marks a slot this diagram does not have, matching the null Trace4Info.
        /// </summary>
        public WhichDiagramMeasurement Measurement { get { return WhichDiagramMeasurement.IQ; } }
        public string Name { get { return "Eye Diagram"; } }
        public string Trace1Name { get { return "I"; } }
        public string Trace2Name { get { return "Q"; } }
        public string Trace3Name { get { return "FreqDev"; } }
        public string Trace4Name { get { return null; } }
        public string SaveTraceFileExtension { get { return null; } }

        /// <summary>
        /// The vertical offset may range from -50 to 50, and the scale from 0.000001 to 100, in the
        /// unitless vertical units.
        /// </summary>
        public decimal MinVerticalOffset { get { return -50; } }
        public decimal MaxVerticalOffset { get { return 50; } }
        public decimal MinVerticalScale { get { return 0.000001M;} }
        public decimal MaxVerticalScale { get { return 100; } }

        public UnitsType VerticalUnits { get { return UnitsType.None; } } 

        /// <summary>
        /// Each lookup uses the index constants, so reordering s_resultInfos would change which
        /// description every trace gets.
        /// </summary>
        public ResultLimitInformation TraceInfo { get { return s_resultInfos[TraceIndex]; } }
        public ResultLimitInformation Trace2Info { get { return s_resultInfos[Trace2Index]; } }
        public ResultLimitInformation Trace3Info { get { return s_resultInfos[Trace3Index]; } }
        public ResultLimitInformation Trace4Info { get { return null; } }

        /// <summary>
        /// Returns the same static view information as Information; DiagramMeasBase.Type exposes
        /// it.
        /// </summary>
        public MeasurementViewInformation MeasViewInformation { get { return s_info; } }
    }

    /// <summary>
    /// Describes a single trace in degrees. Trace slots 2 to 4 are unused and return null.
    /// </summary>
    internal class TrellisDiagramInformation : IDiagramMeasurementInformation
    {
        public TrellisDiagramInformation() { }

        public static string MeasurementId = "trellisDiagram";
        /// <summary>
        /// Like the eye diagram class, this field must stay above s_resultInfos so the entry is
        /// built with index 0 and the identifier already set.
        /// </summary>
        private static int TraceIndex = 0;

        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[ 1 ]
        {
            new ResultLimitInformation( MeasurementId,"Trace", TraceIndex, 
                new DisplayAttributes( "Trace", UnitsType.deg, default( MetricPrefix ), RoundMode.Fixed, 3 ))
        };

        // fill in the MeasurementViewInformation information
        static MeasurementViewInformation s_info =
            new MeasurementViewInformation( MeasurementId,
                0,
                "Trellis Diagram",    // display name
                MeasurementBase.GetIcon( typeof( TrellisDiagramView ), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.Diagram.HI.trellis.ico" ),
                true );


        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }

        }

        public WhichDiagramMeasurement Measurement { get { return WhichDiagramMeasurement.IQ; } }
        public string Name { get { return "Trellis Diagram"; } }
        public string Trace1Name { get { return "Trace"; } }
        public string Trace2Name { get { return null; } }
        public string Trace3Name { get { return null; } }
        public string Trace4Name { get { return null; } }
        public string SaveTraceFileExtension { get { return null; } }

        /// <summary>
        /// The offset range is plus or minus 5e11 and the scale runs from 1 to 1e12, both in
        /// degrees.
        /// </summary>
        public decimal MinVerticalOffset { get { return -500000000000M; } }
        public decimal MaxVerticalOffset { get { return 500000000000M; } }
        public decimal MinVerticalScale { get { return 1; } }
        public decimal MaxVerticalScale { get { return 1000000000000M; } }

        public UnitsType VerticalUnits { get { return UnitsType.deg; } } 

        public ResultLimitInformation TraceInfo { get { return s_resultInfos[TraceIndex]; } }
        /// <summary>
        /// Null result information matches the null names of trace slots 2 to 4.
        /// </summary>
        public ResultLimitInformation Trace2Info { get { return null; } }
        public ResultLimitInformation Trace3Info { get { return null; } }
        public ResultLimitInformation Trace4Info { get { return null; } }

        public MeasurementViewInformation MeasViewInformation { get { return s_info; } }

    }
}
