namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A units suffix (e.g. "kHz") and the factor that converts a value typed with it to base units.
    /// </summary>
    public class UnitsItem
    {
        public string suffix;
        public double multiplier;

        public UnitsItem(string suffix, double multiplier)
        {
            this.suffix = suffix;
            this.multiplier = multiplier;
        }
    }
}
