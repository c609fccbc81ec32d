namespace Zalrotor.RF.RSA.Server
{
    public partial class EnumCell<T>
    {
        /// <summary>A cell starting (and defaulting) at the enum's zero value: a result cell whose value is set later.</summary>
        public EnumCell(InstrumentStateDatabase db, string name)
            : this(db, name, default(T), default(T))
        {
        }
    }
}
