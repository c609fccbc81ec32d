namespace Zalrotor.RF.RSA.Server
{
    public abstract partial class Cell
    {
        /// <summary>Name of the XML attribute that holds a saved item's long name.</summary>
        public const string LongNameAttributeName = "longName";

        /// <summary>Name of the XML element a cell writes one saved result in.</summary>
        protected string ResultElementName
        {
            get { return "Result"; }
        }

        /// <summary>Tells dependents the cell changed (its value, shown again, for example in new units).</summary>
        public void Changed()
        {
            Changed(ChangeReason.ValueChanged);
        }
    }
}
