/*
 * Three parameterless controls, each specializing the generic EnumControl base for one enum:
 * TraceSelection, TraceDetection and TraceProcessing.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.HI;

    public class TraceSelectionControl : EnumControl<TraceSelection>
    {
        public TraceSelectionControl()
        {
        } 
    }

    public class TraceDetectionControl : EnumControl<TraceDetection>
    {
        public TraceDetectionControl()
        {
        }
    }

    public class TraceProcessingControl : EnumControl<TraceProcessing>
    {
        public TraceProcessingControl()
        {
        }
    }
}
