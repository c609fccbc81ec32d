/*
 * The constructor turns off the graticule control after designer setup. Assigning Parameters keeps
 * the spectrogram parameters and passes their graph settings to the base control.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramDisplayControl : DisplayUserControl
    {
        // ------------------------------ Members -----------------------------
        private System.ComponentModel.Container components = null;

        // ---------------------------- Parameters  ---------------------------
        private ISpectrogramParameters parameters;

        #region Constructor

        /// -------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public SpectrogramDisplayControl()
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Additional Initialize after the Windows Form Design call
            ShowGraticuleControl = false;
        }
        #endregion // Constructor

        #region Destructor

        /// -------------------------------------------------------------------
        /// <summary>
        /// Called by Windows Forms Designer to dispose the form
        /// </summary>
        /// <param name="disposing">Whether or not to dispose</param>
        /// <returns>void</returns>
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call releases the designer container; the base class disposes the
            // rest either way.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion  // Destructor

        #region Properties

        /// <summary>
        /// Setting null throws at the Graph access, because the value is dereferenced right after
        /// it is stored.
        /// </summary>
        public ISpectrogramParameters Parameters
        {
            set
            {
                parameters = value;
                // Forwards the graph part of the spectrogram parameters to the base display.
                GraphParameters = parameters.Graph;
            }
        }

        #endregion // Properties
        #region InitializeComponents

        // -------------------------------------------------------------------
        private void InitializeComponent()
        {
            // this
            Name = "SpectrogramDisplayControl";
        }
        #endregion // InitializeComponents
    }
}
