/*
 * Results panel that lays out labelled scalar readouts for RMS magnitude error, carrier frequency
 * offset, deviation and length.
 */
using System.Windows.Forms;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    public partial class C4FMSignalQualityControl : UserControl
    {
        public C4FMSignalQualityControl()
        {
            // Creates the child controls; each readout starts with a null Result and shows "-- ".
            InitializeComponent();
        }
    }
}
