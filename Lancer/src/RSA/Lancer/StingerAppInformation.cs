/*
 * Describes the product by passing fixed values to the ApplicationInformation base constructor: an
 * icon and a splash bitmap resource, three product names and a classification. It has no other
 * members.
 */
using RSATypes = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Lancer
{
    public class StingerAppInformation : RSATypes.ApplicationInformation
    {
        public StingerAppInformation()
            : base(
            "Zalrotor.RF.RSA.Lancer.Stinger.ico",
            "Zalrotor.RF.RSA.Lancer.StingerSplash.bmp",
            "Zalrotor Vector Signal Analysis Software",
            "Zalrotor SignalVu",
            "SignalVu",
            RSATypes.ProductClassification.SignalVu)
        { }
    }
}
