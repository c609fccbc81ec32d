
/*
 * Status values with OK as 0; BadKeystring and BadDuration implicitly become 3 and 4.
 */
namespace Zalrotor.RF.RSA.Options
{
    public enum OptionKeyStatus
    {
        BadCRC = 1,
        OK = 0,
        BadUniqueId = 2,
        BadKeystring,
        BadDuration,
    }
}
