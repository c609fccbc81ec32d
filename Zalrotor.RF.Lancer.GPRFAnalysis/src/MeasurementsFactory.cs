using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    /// <summary>
    /// Factory for creating the GP RF analysis measurements (channel power and ACPR, MCPR, CCDF and
    /// spurious) in RSA.
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        /// <summary>
        /// Gets the plugin name, which must match the plugin directory name where this plugin is
        /// installed.
        /// </summary>
        public override string Name
        {
            get { return "GPRFAnalysis"; }
        }

        /// <summary>
        /// Registers every measurement of this plugin and its views.
        /// </summary>
        public override void Initialize(IRSASystem system)
        {
            AddMeasInfo(typeof(ACPRMeasurement), ACPRMeasurement.Information);
            AddMeasInfo(typeof(MCPRMeasurement), MCPRMeasurement.Information);
            foreach (IMeasurementViewInformation vi in ACPRView.Information)
            {
                AddViewInfo(typeof(ACPRView), vi);
            }

            AddMeasInfo(typeof(CCDFMeasurement), CCDFMeasurement.Information);
            foreach (IMeasurementViewInformation vi in CCDFView.Information)
            {
                AddViewInfo(typeof(CCDFView), vi);
            }

            AddMeasInfo(typeof(SpuriousMeasurement), SpuriousMeasurement.Info);
            foreach (IMeasurementViewInformation vi in SpuriousView.Information)
            {
                AddViewInfo(typeof(SpuriousView), vi);
            }

            // The base call comes last so that every registration above is present when it runs.
            base.Initialize(system);
        }
    }
}
