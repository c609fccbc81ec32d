/*
 * Plug-in entry point: Open builds a new PIApplication, opens it against the given application,
 * then returns it to the caller.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

namespace DigitalDemodAnalysis
{
    public class PI : Zalrotor.RF.RSA.PiNativeWrapperdll.IPI
    {
        #region IPI Members

        public IPlugInApplication Open(IApplication app)
        {
            IPlugInApplication pluginApp = new PIApplication();
            pluginApp.Open(app);
            return pluginApp;
        }

        #endregion

    }
}
