using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell holding an array of shorts (a GP demodulation sync word); each element is saved as its number.
    /// </summary>
    public class ShortArrayCell : ArrayCell<short>
    {
        public ShortArrayCell(InstrumentStateDatabase db, string name, RSAArray<short> initialValue, RSAArray<short> defaultValue)
            : base(db, name, initialValue, defaultValue)
        {
        }

        protected override string ArrayCellTypeName
        {
            get { return "ShortArray"; }
        }

        protected override void SaveElement(XmlWriter writer, string name, short element)
        {
            writer.WriteElementString(name, XmlConvert.ToString(element));
        }

        protected override void RestoreElement(XmlReader reader, string name, out short element)
        {
            element = XmlConvert.ToInt16(reader.ReadElementString(name));
        }
    }
}
