using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Main class for the Channel Power and ACPR.
    /// This class aggregates all of the data, models, and views necessary for the 
    /// Channel Power and ACPR measurement onto one object with unified meta data.
    /// </summary>
    internal class ACPRMeasurement : ACPRMeasurementBase
    {
        /// <summary>
        /// Read by the static constructor; field initializers run before its body, so the ID is
        /// already set when s_info is built.
        /// </summary>
        private static string s_measurementId = "acpr";
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Runs once per type, before first use of any static member, so Information and
        /// SupportedSourcesSettings are never seen unset.
        /// </summary>
        static ACPRMeasurement()
        {
            // Get the Measurement Icon.
            System.Drawing.Icon measurementIcon =
                MeasurementBase.GetIcon(typeof(ACPRView),
                                        "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.ACPR.HI.acpr.ico");
            // Create a list of supported sources for this setting
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

            // The information.
            s_info = new MeasurementViewInformation(s_measurementId,
                                                    0,
                                                    "Chan Power and ACPR",
                                                    measurementIcon,
                                                    false);
        }
        /// <summary>
        /// Shared by all instances; Type returns this same object.
        /// </summary>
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
        /// Has no initializer, so it stays null until the static constructor assigns it.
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
        public ACPRMeasurement(IRSASystem system)
            : base(system)
        {
        }
    }
}
