using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Summary description for ClientNotifyArgs.
	/// </summary>
	[System.Serializable]
	public class ClientNotifyArgs : System.EventArgs
	{
		/// <summary>
		/// Serializable, so remote clients receive a copy. Every field is set once in the
		/// constructor and only read after that.
		/// </summary>
		private object m_clientID;
		private SetVal m_setVal;
		private object m_userData;
		private int m_transactionId;
		private bool m_restore;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientNotifyArgs"/> class.
        /// </summary>
        /// <param name="originatingClientID">The originating client ID.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="setVal">The set val.</param>
        /// <param name="transationId">The transation id.</param>
        /// <param name="restore">if set to <c>true</c> [restore].</param>
		public ClientNotifyArgs(object originatingClientID, object userData, SetVal setVal, int transationId, bool restore)
		{
			// The parameters come in the order userData then setVal, while the fields are declared
			// setVal then userData. userData comes back as Argument.
			m_clientID = originatingClientID;
			m_setVal = setVal;
			m_userData = userData;
			m_transactionId = transationId;
			// True when this notice reports a value being put back after a cancelled set, not a
			// new value.
			m_restore = restore;
		}
		
        /// <summary>
        /// Gets the originating client ID.
        /// </summary>
        /// <value>The originating client ID.</value>
		public object OriginatingClientID
		{
			get
			{
				return(m_clientID);
			}
		}

        /// <summary>
        /// Gets the result of set.
        /// </summary>
        /// <value>The result of set.</value>
		public SetVal ResultOfSet
		{
			get
			{
				return(m_setVal);
			}
		}

        /// <summary>
        /// Gets the argument.
        /// </summary>
        /// <value>The argument.</value>
		public object Argument
		{
			get
			{
				return(m_userData);
			}
		}

		/// <summary>
		/// If non-zero, identifies a transaction.
		/// </summary>
        /// <value>The transaction ID.</value>
		public int TransactionID
		{
			get
			{
				return m_transactionId;
			}
		}

		/// <summary>
		/// If true, the value is being restored to the prior value because a set operation was cancelled
		/// </summary>
        /// <value><c>true</c> if restoring; otherwise, <c>false</c>.</value>
		public bool Restoring
		{
			get
			{
				return m_restore;
			}
		}
	}
}
