/*
 * Declares a class whose constructor and InitializeComponent do nothing.
 */
namespace Zalrotor.RF.Lancer.AnalogDemod
{
    class AnalogDemodTraceReadoutControl
    {
        public AnalogDemodTraceReadoutControl()
        {
        }

        private void InitializeComponent()
        {
        }
    }
}
