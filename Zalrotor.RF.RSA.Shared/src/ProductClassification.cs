/*
 * Tells RSA6K, SignalVu and RSA5K apart as 0 to 2, with Ignore at 3.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public enum ProductClassification
    {
        RSA6K = 0,
        SignalVu = 1,
        RSA5K = 2,
        Ignore = 3
    }
}
