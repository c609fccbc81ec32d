using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Holds an I/Q value pair of a user-defined filter and saves or restores it as XML.
    /// </summary>
    [Serializable]
    public struct UserFilterIQ
    {
        #region Public Data

        /// <summary>
        /// Both components are written and read as invariant-culture text through XmlConvert, so a
        /// saved file restores the same doubles on any machine locale.
        /// </summary>
        public double I;
        public double Q;

        #endregion Public Data

        #region Constructors

        public UserFilterIQ(double I, double Q)
        {
            this.I = I;
            this.Q = Q;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Writes the I/Q pair as a complex element.
        /// </summary>
        public static void Save(XmlWriter writer, string elementName, UserFilterIQ d)
        {
            writer.WriteStartElement(elementName);
            writer.WriteElementString(s_I, XmlConvert.ToString(d.I));
            writer.WriteElementString(s_Q, XmlConvert.ToString(d.Q));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the I/Q pair from a complex element.
        /// </summary>
        public static void Restore(XmlReader reader, string elementName, out UserFilterIQ d)
        {
            d = new UserFilterIQ();
            // Steps past the start tag of the complex element, so the first child lookup starts
            // inside it.
            reader.Read();

            XmlHelpers.SkipToNextChildInComplexElement(reader, elementName, s_I);
            d.I = XmlConvert.ToDouble(reader.ReadElementString(s_I));

            XmlHelpers.SkipToNextChildInComplexElement(reader, elementName, s_Q);
            d.Q = XmlConvert.ToDouble(reader.ReadElementString(s_Q));

            // Consumes the closing tag, leaving the reader on whatever follows this element.
            reader.ReadEndElement();
        }

        #endregion Methods

        #region Privates

        private static string s_I = "I";
        private static string s_Q = "Q";

        #endregion Privates
    }
}
