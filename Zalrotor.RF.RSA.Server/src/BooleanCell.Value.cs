namespace Zalrotor.RF.RSA.Server
{
    public partial class BooleanCell
    {
        /// <summary>A boolean cell whose default is its initial value.</summary>
        public BooleanCell(InstrumentStateDatabase db, string name, bool value)
            : this(db, name, value, value)
        {
        }
    }
}
