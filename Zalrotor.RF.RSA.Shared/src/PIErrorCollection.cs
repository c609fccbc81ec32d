using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>Contains an array of all errors that are valid for a particular device.</summary>
	public class PIErrorCollection : RemotableObject, IPIErrorCollection
	{
		#region Variables
		private System.Array m_enumValues;
		private int m_fatalErrorNumber;
		#endregion Variables

		#region Constructors

		/// <param name="errorEnumType">Error enum type.</param>
		/// <param name="fatalErrorNumber">Fatal error number.</param>
		public PIErrorCollection(System.Type errorEnumType, int fatalErrorNumber)
		{
			// Holds every member of the given enum. Enum.GetValues throws if the type is not an
			// enum.
			m_enumValues = System.Enum.GetValues(errorEnumType);
			m_fatalErrorNumber = fatalErrorNumber;
		}

		#endregion

		#region Methods

		/// <param name="errorNumber">Error number.</param>
		public PIErrorAttribute GetError(int errorNumber)
		{
			PIErrorAttribute error = null;

			if (m_enumValues != null)
			{
				// Lets find the error that matches the number
				foreach (object o in m_enumValues)
				{
					// Linear search that returns the first match or null. The unboxing cast only
					// works when the enum's underlying type is int.
					if ((int)o == errorNumber)
					{
						error = AttributedPIError.ErrorInformation(o);
						break;
					}
				}
			}

			return error;
		}

		#endregion

		#region Properties

		/// <value>The fatal error number.</value>
		public int FatalErrorNumber
		{
			get { return m_fatalErrorNumber; }
		}

		#endregion
	}
}
