using Zalrotor.RF.RSA.PiNativeWrapperdll;

namespace DigitalDemodAnalysis
{
    /// <summary>The digital demodulation PI's application object: it keeps the application it was opened in.</summary>
    public class PIApplication : IPlugInApplication
    {
        private IApplication m_application;

        public void Open(IApplication app)
        {
            m_application = app;
        }
    }
}
