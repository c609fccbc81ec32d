using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    /// <summary>
    /// Class Identifier
    /// </summary>
    public class Identifier
    {
        private Guid m_id;
        /// <summary>
        /// Set once in the static constructor, so every caller of Empty shares this instance.
        /// Equality still compares GUID values.
        /// </summary>
        private static Identifier s_empty; 

        /// <summary>
        /// Initializes a new instance of the <see cref="Identifier"/> class.
        /// </summary>
        protected Identifier() 
        { 
            // Each call makes a new random GUID; outside derived classes, use NewIdentifier.
            m_id = Guid.NewGuid();
        }

        // These methods support inter-object persistence in the Instrument Settings DB
        /// <summary>
        /// Initializes a new instance of the <see cref="Identifier"/> class.
        /// </summary>
        /// <param name="b">The b.</param>
        public Identifier(byte[] b)
        {
            // The array must hold 16 bytes or Guid throws ArgumentException. It round-trips with
            // ToByteArray.
            m_id = new Guid(b);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Identifier"/> class.
        /// </summary>
        /// <param name="s">The s.</param>
        public Identifier(string s)
        {
            // The string must parse as a GUID or Guid throws FormatException. It round-trips with
            // ToString.
            m_id = new Guid(s);
        }

        /// <summary>
        /// Converts to bytearray.
        /// </summary>
        /// <returns>Returned value.</returns>
        public byte[] ToByteArray()
        {
            return m_id.ToByteArray();
        }
        
        /// <summary>
        /// News the identifier.
        /// </summary>
        /// <returns>Returned value.</returns>
        public static Identifier NewIdentifier()
        {
            return new Identifier();
        }

        static Identifier()
        {
            Guid guid = Guid.Empty;
            s_empty = new Identifier(guid.ToString());
        }

        /// <summary>
        /// Gets the empty.
        /// </summary>
        /// <value>The empty.</value>
        public static Identifier Empty
        {
            get
            {
                return s_empty; 
            }
        }

        /// <summary>
        /// Implements the ==.
        /// </summary>
        /// <param name="a">Identifier</param>
        /// <param name="b">Identifier</param>
        /// <returns>Returned value.</returns>
        public static bool operator ==(Identifier a, Identifier b)
        {
            // Two nulls are equal and a null against a non-null is not; otherwise the GUID values
            // are compared, not the references.
            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }
            return a.m_id == b.m_id;
        }

        /// <summary>
        /// Implements the !=.
        /// </summary>
        /// <param name="a">Identifier</param>
        /// <param name="b">Identifier</param>
        /// <returns>Returned value.</returns>
        public static bool operator !=(Identifier a, Identifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Determines whether the specified Object is equal to this instance. 
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns><c>true</c> if the specified Object is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            bool equal = false;
            try
            {
                // An object that is not an Identifier makes the cast fail, and object.Equals then
                // compares references.
                Identifier b = (Identifier)obj;
                equal = !Object.ReferenceEquals(b, null) && m_id.Equals(b.m_id);
            }
            catch (InvalidCastException)
            {
                equal = base.Equals(obj);
            }
            return equal;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>Returned value.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the GUID, which matches value equality, so Identifiers can be
            // used as dictionary keys.
            return m_id.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>Returned value.</returns>
        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
