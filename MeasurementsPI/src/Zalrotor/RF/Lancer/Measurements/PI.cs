/*
 * Declares PI, an IPI implementation whose constructor does nothing.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Measurements;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class PI: IPI
    {
       
        public PI()
        {
           
        }
    }
}
