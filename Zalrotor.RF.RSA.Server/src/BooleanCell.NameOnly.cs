namespace Zalrotor.RF.RSA.Server
{
    public partial class BooleanCell
    {
        /// <summary>A cell starting (and defaulting) at false: a result cell whose value is set later.</summary>
        public BooleanCell(InstrumentStateDatabase db, string name)
            : this(db, name, false, false)
        {
        }
    }
}
