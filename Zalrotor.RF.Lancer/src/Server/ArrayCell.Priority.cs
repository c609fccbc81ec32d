/*
 * Adds an ArrayCell constructor that builds the cell as the four-argument constructor does, then
 * sets its ConstraintPriority.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public abstract partial class ArrayCell<T>
    {
        protected ArrayCell(InstrumentStateDatabase db, string name, RSAArray<T> initialValue, RSAArray<T> defaultValue, NotifyPriority priority)
            : this(db, name, initialValue, defaultValue)
        {
            ConstraintPriority = priority;
        }
    }
}
