/*
 * Results panel with scalar readouts for FSK, magnitude, frequency and symbol-rate errors, above a
 * symbol deviation table.
 */
using System.Windows.Forms;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI
{
    public partial class FSKSignalQualityControl : UserControl
    {
        public FSKSignalQualityControl()
        {
            // Creates the child controls; the deviation table stretches with the panel's width.
            InitializeComponent();
        }
    }
}
