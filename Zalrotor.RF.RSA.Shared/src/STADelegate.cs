namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
    /// Simple class that serves up Single Thread Apartment Delegates.
    /// </summary>
    public class STADelegate
    {
		private STADelegator m_delegator;
		private System.Delegate m_delegate;

        /// <summary>
        /// Initializes a new instance of the STADelegate class.
        /// </summary>
        public STADelegate()
        {
			// This constructor creates its own STADelegator. The other constructor uses the one
			// passed in.
			m_delegator = new STADelegator();
        }

        /// <summary>
        /// Initializes a new instance of the STADelegate class.
        /// </summary>
        public STADelegate(STADelegator delegator)
        {
			m_delegator = delegator;
        }

		/// <summary>
		/// Invokes each delegate of the target through the delegator without waiting for a result.
		/// </summary>
		/// <param name="args">Arguments passed to each delegate.</param>
		public void BlindInvoke(object[] args)
		{
			// Target must be set first. Each delegate in the invocation list is passed to the
			// delegator on its own.
			System.Delegate[] delegates = m_delegate.GetInvocationList();
			foreach (System.Delegate d in delegates)
			{
				m_delegator.BlindInvoke(d, args);
			}
		}

		/// <summary>
		/// Invokes each delegate of the target through the delegator.
		/// </summary>
		/// <param name="args">Arguments passed to each delegate.</param>
		/// <returns>Result of the last delegate invoked.</returns>
		public object Invoke(object[] args)
		{
			// Only the last delegate's return value is kept. Results from earlier delegates are
			// discarded.
			object o = null;
			System.Delegate[] delegates = m_delegate.GetInvocationList();
			foreach (System.Delegate d in delegates)
			{
				o = m_delegator.Invoke(d, args);
			}
			return o;
		}

        /// <summary>
        /// Gets and sets the target.
        /// </summary>
        /// <value>The target.</value>
        public System.Delegate Target
        {
			get
			{
				return m_delegate;
			}
			set 
			{
				m_delegate = value;
			}
        }
    }
}
