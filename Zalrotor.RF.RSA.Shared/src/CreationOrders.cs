namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Smaller values go first. The gaps of 10 leave room for new stages between the existing ones.
    /// </summary>
    public class CreationOrders
    {
        public const int ErrorSystem = 0; // Indicate system error (i.e. XP CAS)
        public const int ISDB = 10;     // Indicate this Instrument XML files go first
        public const int Plugins = 20;  // Indicate the plugin XML files go second
        public const int RTL = 30;      // Indicate the RTL XML files go third
        public const int Client = 40;   // Indicate this Client app XML files go fourth
        /// <summary>
        /// The value 1000 places this after every other order listed here.
        /// </summary>
        public const int AfterRestore = 1000;  // Indicate this Client app XML files go last
    }
}
