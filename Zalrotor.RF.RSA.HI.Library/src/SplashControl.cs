namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// State shared between the thread that starts the application and the splash form; the
    /// form closes itself once Dismissed is set.
    /// </summary>
    public class SplashControl
    {
        private volatile bool dismissed;

        public bool Dismissed
        {
            get { return dismissed; }
            set { dismissed = value; }
        }
    }
}
