using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Main class for the MCPR measurement.
    /// This class aggregates all of the data, models, and views necessary for the 
    /// MCPR measurement onto one object with unified meta data.
    /// </summary>
    internal class MCPRMeasurement : ACPRMeasurementBase
    {
        /// <summary>
        /// Read by the static constructor; field initializers run first, so s_info is built with
        /// "mcpr".
        /// </summary>
        private static string s_measurementId = "mcpr";
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Same layout as ACPRMeasurement. It uses a different ID, display name and icon resource,
        /// but its icon is still loaded through the ACPRView type's assembly.
        /// </summary>
        static MCPRMeasurement()
        {
            // Get the Measurement Icon.
            System.Drawing.Icon measurementIcon =
                MeasurementBase.GetIcon(typeof(ACPRView),
                                        "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.ACPR.HI.mcpr.ico");
            // Create a list of supported sources for this setting
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

            s_info = new MeasurementViewInformation(s_measurementId,
                                                    0,
                                                    "MCPR",
                                                    measurementIcon,
                                                    false);
        }
        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        /// <summary>
        /// Gets the measurement ID
        /// </summary>
        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        /// <summary>
        /// For this case the "Type" is equivalent to the "Information".
        /// </summary>
        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        /// <summary>
        /// Has no initializer; it is set only in the static constructor and shared by all
        /// instances.
        /// </summary>
        private static Type[] s_supportSources;

        /// <summary>
        /// Gets the list of supported sources for this measurement.
        /// </summary>
        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">RSA system interface.</param>
        public MCPRMeasurement(IRSASystem system)
            : base(system)
        {
        }
    }
}
