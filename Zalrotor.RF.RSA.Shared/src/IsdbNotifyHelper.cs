using System;
using System.Reflection;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This class serves as a helper for event sinks of ISourced disposed2 objects.  It
	/// allows the clean disconnect from the event some before the disposal has completed.  Ths class
	/// can be extended for marshalling issues.
    /// </summary>
	public partial class IsdbNotifyHelper : RemotableObject, IDisposable
	{
		/// <summary>
		/// Creates a new IsdbNotifyHelper object.
		/// </summary>
		public IsdbNotifyHelper()
		{
			m_notifies = new List<NotifyHandler>();
		}

		/// <summary>
		/// Add a new event to unsubscribe if the source target is disposed.
		/// This will initialize the client with the current event state.
		/// </summary>
		/// <param name="parameter">Event source to listen to.</param>
		/// <param name="localHandler">Local handler - to be called when event fires or the code decides to initialize the handler.</param>
		/// <returns>object that needs to be disposed when the client is unsubscribing.</returns>
		/// <example>
		/// <code>
		/// -- C# --
		/// IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// 
		/// helper.Add(source, new EventHandler(OnValueChanged));
		/// 
		/// private void OnValueChanged(object sender, EventArgs e)
		/// {
		///    ... use value ...
		/// }
		/// </code>
		/// </example>
		public IDisposable Add(object parameter, EventHandler localHandler)
		{
			return Add(parameter, localHandler, true);
		}

		/// <summary>
		/// Add a new event to unsubscribe if the source target is disposed.
		/// </summary>
		/// <param name="parameter">Event source to listen to.</param>
		/// <param name="localHandler">Local handler - to be called when event fires or the code decides to initialize the handler.</param>
		/// <param name="initialize">True to call the local handler on subscription to the event.  This allows clients to only subscribe once.</param>
		/// <returns>object that needs to be disposed when the client is unsubscribing.</returns>
		/// <example>
		/// <code>
		/// -- C# --
		/// IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// 
		/// helper.Add(source, new EventHandler(OnValueChanged), true);
		/// 
		/// private void OnValueChanged(object sender, EventArgs e)
		/// {
		///    ... use value ...
		/// }
		/// </code>
		/// </example>
		public IDisposable Add(object parameter, EventHandler localHandler, bool initialize)
		{
			return Add(parameter, "ValueChanged", localHandler, initialize);
		}

        /// <summary>
        /// Add a new target event to the subscription list and handle it locally.  Also the <paramref name="initialize"/> parameter
        /// is used to indicate if the event should be called within this method.
        /// </summary>
        /// <param name="parameter">The target with the event to override.</param>
        /// <param name="eventName">The name of the event, default (if null) is "ValueChanged".</param>
        /// <param name="localHandler">The local handler to call when the event is called.</param>
        /// <param name="initialize">True to call the local handler.</param>
        /// <returns>An object to dispose for unsubscribe from the specific event.</returns>
        public IDisposable Add(object parameter, string eventName, EventHandler localHandler, bool initialize)
        {
            return AddDelayed(parameter, eventName, localHandler, initialize, false);
        }

        /// <summary>
        /// Add a new target event to the subscription list and handle it locally.  Also the <paramref name="initialize"/> parameter
        /// is used to indicate if the event should be called within this method.
        /// </summary>
        /// <param name="parameter">The target with the event to override.</param>
        /// <param name="eventName">The name of the event, default (if null) is "ValueChanged".</param>
        /// <param name="localHandler">The local handler to call when the event is called.</param>
        /// <param name="initialize">True to call the local handler.</param>
        /// <returns>An object to dispose for unsubscribe from the specific event.</returns>
        public IDelayedSubscription AddDelayed(object parameter, string eventName, EventHandler localHandler, bool initialize)
        {
            return AddDelayed(parameter, eventName, localHandler, initialize, true);
        }

		/// <summary>
		/// Add a new event to unsubscribe if the source target is disposed.
		/// This will initialize the client with the current event state.
		/// </summary>
		/// <param name="item">Event source to listen to.</param>
		/// <param name="localHandler">Local handler - to be called when event fires or the code decides to initialize the handler.</param>
		/// <returns>object that needs to be disposed when the client is unsubscribing.</returns>
		/// <example>
		/// <code>
		/// -- C# --
		/// IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// 
		/// helper.Add(source, new EventHandler(OnValueChanged));
		/// 
		/// private void OnValueChanged(object sender, EventArgs e)
		/// {
		///    ... use value ...
		/// }
		/// </code>
		/// </example>
		public IDisposable Add(IDisposed2 item, EventHandler localHandler)
		{
			return Add(item, localHandler, true);
		}

		/// <summary>
		/// Add a new event to unsubscribe if the source target is disposed.
		/// </summary>
		/// <param name="item">Event source to listen to.</param>
		/// <param name="localHandler">Local handler - to be called when event fires or the code decides to initialize the handler.</param>
		/// <param name="initialize">True to call the local handler on subscription to the event.  This allows clients to only subscribe once.</param>
		/// <returns>object that needs to be disposed when the client is unsubscribing.</returns>
		/// <example>
		/// <code>
		/// -- C# --
		/// IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// 
		/// helper.Add(source, new EventHandler(OnValueChanged), true);
		/// 
		/// private void OnValueChanged(object sender, EventArgs e)
		/// {
		///    ... use value ...
		/// }
		/// </code>
		/// </example>
		public IDisposable Add(IDisposed2 item, EventHandler localHandler, bool initialize)
		{
			return Add(item, "ValueChanged", localHandler, initialize);
		}

        /// <summary>
        /// Add a new target event to the subscription list and handle it locally.  Also the <paramref name="initialize"/> parameter
        /// is used to indicate if the event should be called within this method.
        /// </summary>
        /// <param name="item">The target with the event to override.</param>
        /// <param name="eventName">The name of the event, default (if null) is "ValueChanged".</param>
        /// <param name="localHandler">The local handler to call when the event is called.</param>
        /// <param name="initialize">True to call the local handler.</param>
        /// <returns>An object to dispose for unsubscribe from the specific event.</returns>
        public IDisposable Add(IDisposed2 item, string eventName, EventHandler localHandler, bool initialize)
        {
            return AddDelayed(item, eventName, localHandler, initialize, false);
        }

        /// <summary>
        /// Add a new target event to the subscription list and handle it locally.  Also the <paramref name="initialize"/> parameter
        /// is used to indicate if the event should be called within this method.
        /// </summary>
        /// <param name="item">The target with the event to override.</param>
        /// <param name="eventName">The name of the event, default (if null) is "ValueChanged".</param>
        /// <param name="localHandler">The local handler to call when the event is called.</param>
        /// <param name="initialize">True to call the local handler.</param>
        /// <returns>An object to dispose for unsubscribe from the specific event.</returns>
        public IDelayedSubscription AddDelayed(IDisposed2 item, string eventName, EventHandler localHandler, bool initialize)
        {
            return AddDelayed(item, eventName, localHandler, initialize, true);
        }

		/// <summary>
		/// Releases all event handlers currently subscribed
		/// </summary>
		public void RemoveAll()
		{
			Disconnect();
		}

		/// <summary>
		/// Momentarily invokes all local handlers so the client can update its event data.
		/// </summary>
		public void Initialize()
		{
			// Only handlers added with initialize set to true are called; the others are skipped
			// inside NotifyHandler.Initialize.
			foreach (NotifyHandler handler in m_notifies)
			{
				if (handler != null)
					handler.Initialize();
			}
		}

		/// <summary>
		/// dispose event handlers
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// The flag makes a second Dispose a no-op and stops the subscribe and unsubscribe
			// loops from running once disposal has begun.
			if (!Disposing)
			{
				Disposing = true;
				Disconnect();
			}
		}

        /// <summary>
        /// For inherited classes, unsubscribe from the registered events
        /// </summary>
		protected void InternalUnsubscribeAll()
		{
            // Skipped once disposal has started so handlers are not touched while Disconnect is
            // tearing them down.
            if (Disposing)
                return;

            try
            {
                foreach (NotifyHandler handler in m_notifies)
			    {
                    // Checked on each pass because another thread can start disposal while the
                    // loop is running.
                    if (Disposing)
                        break;

				    if (handler != null)
				    {
					    try { handler.Unsubscribe(); }
					    catch { }
				    }
			    }
            }
            catch { }	// threads are ending
		}

		/// <summary>
        /// For inherited classes, subscribe to the registered events
        /// </summary>
		protected void InternalSubscribeAll()
		{
            // Re-attaching is skipped after disposal has started, so a disposed helper never
            // subscribes again.
            if (Disposing)
                return;

			try
			{
				foreach (NotifyHandler handler in m_notifies)
				{
                    if (Disposing)
                        break;

					if (handler != null)
						handler.Subscribe();
				}
			}
			catch { }
		}

        /// <summary>
        /// A null target is not an error here: the caller gets null back and nothing is recorded,
        /// so callers must null-check the returned subscription.
        /// </summary>
        private IDelayedSubscription AddDelayed(IDisposed2 target, string eventName, EventHandler localHandler, bool initialize, bool delayed)
        {
			if (target == null)
				return null;

			if (localHandler == null)
				throw new ArgumentException("localHandler can't be null");

			// The handler is created before subscribing so that an unknown event name throws from
			// its constructor and nothing is added to the list.
			NotifyHandler nh = new NotifyHandler(this, target, eventName, localHandler, initialize);

            // Delayed subscriptions are recorded but not attached; the caller attaches them later
            // through the returned IDelayedSubscription.
            if (!delayed)
			    nh.Subscribe();

			m_notifies.Add(nh);

            return nh;
        }

        /// <summary>
        /// Same rules as the IDisposed2 overload; the handler also watches Disposed2 when the
        /// object happens to implement IDisposed2.
        /// </summary>
        private IDelayedSubscription AddDelayed(object target, string eventName, EventHandler localHandler, bool initialize, bool delayed)
		{
			if (target == null)
				return null;

			if (localHandler == null)
				throw new ArgumentException("localHandler can't be null");

			if (localHandler != null)
			{
				NotifyHandler nh = new NotifyHandler(this, target, eventName, localHandler, initialize);

                if (!delayed)
				    nh.Subscribe();

				m_notifies.Add(nh);

                return nh;
			}
			else
				return null;
		}

		private void RemoveHandler(NotifyHandler handler)
		{
			if (m_notifies.Contains(handler))
				m_notifies.Remove(handler);
		}

		/// <summary>
		/// Up to five passes over the list, because handlers can remove themselves from it while it
		/// is being walked, which makes the enumerator throw; a pass that finishes cleanly ends the
		/// loop.
		/// </summary>
		private void Disconnect()
		{
			for (int i = 0; i < 5; ++i)
			{
				try
				{
					// Dispose(false) keeps each handler from removing itself from the list
					// mid-enumeration; the list is cleared in one step afterwards.
					foreach (NotifyHandler handler in m_notifies)
					{
						try { handler.Dispose(false); }
						catch (Exception) { }
					}
				}
				catch (Exception e)
				{
					string eList = e.Message;
					continue;
				}
				break;
			}

			// The list is emptied even if all five passes failed, so handlers that were never
			// disposed are still dropped.
			m_notifies.RemoveRange(0, m_notifies.Count);
		}

		private bool Disposing
		{
			get { return m_disposing; }
			set { m_disposing = value; }
		}

		/// <summary>
		/// Called from a handler when its source raises Disposed2; the handler is detached and
		/// forgotten, so a disposed source is never held or called again.
		/// </summary>
		private void MyTargetIsDisposed(NotifyHandler handler)
		{
			handler.Dispose();
			m_notifies.Remove(handler);
		}

		private volatile bool m_disposing;
		private List<NotifyHandler> m_notifies;

		/// <summary>
		/// One subscription to a named public instance event, plus an optional Disposed2 watch that
		/// removes it from the parent when the source is disposed.
		/// </summary>
		private class NotifyHandler : RemotableObject, IDelayedSubscription, IDisposable
		{
			public NotifyHandler(IsdbNotifyHelper parent, object parameter, string eventName, EventHandler localHandler, bool init)
			{
				m_parameter = parameter;
				m_IDisposed = parameter as IDisposed2;

				initialize(parent, eventName, localHandler, init);
			}

			public NotifyHandler(IsdbNotifyHelper parent, IDisposed2 item, string eventName, EventHandler localHandler, bool init)
			{
				m_parameter = m_IDisposed = item;

				initialize(parent, eventName, localHandler, init);
			}

			public void Initialize()
			{
				if (m_initialize)
				{
					// Each delegate in the chain is called separately, with the source as sender
					// and EventArgs.Empty.
					Delegate[] calls = m_localHandler.GetInvocationList();

					foreach (Delegate d in calls)
						d.DynamicInvoke(new object[2] { m_parameter, EventArgs.Empty });
				}
			}

			/// <summary>
			/// Attaching twice is prevented by m_subscribed, so repeated calls never add the
			/// handler twice; initialize still runs the handler every time it is true.
			/// </summary>
			public void Subscribe(bool initialize)
			{
				if (!m_subscribed)
				{
					if (m_IDisposed != null)
					{
						m_disposedHandler = new EventHandler(item_Disposed);
						m_IDisposed.Disposed2 += m_disposedHandler;
					}

					// Disposed2 is watched first, so a source disposed during attach is still
					// seen.
					m_evInfo.AddEventHandler(m_parameter, m_localHandler);
					m_subscribed = true;
				}

				if (initialize)
					Initialize();
			}

			public void Subscribe()
			{
				Subscribe(false);
			}

			public void Unsubscribe()
			{
				if (m_subscribed)
				{
					m_evInfo.RemoveEventHandler(m_parameter, m_localHandler);

					if (m_IDisposed != null)
						m_IDisposed.Disposed2 -= m_disposedHandler;

					m_subscribed = false;
				}
			}

			public bool Subscribed
			{
				get { return m_subscribed; }
			}

			/// <summary>
			/// Passing false leaves the parent list untouched, which Disconnect needs while it
			/// enumerates that list.
			/// </summary>
			public void Dispose(bool remove)
			{
				base.Dispose();
				Unsubscribe();

				if (remove)
					m_parent.RemoveHandler(this);
			}

			#region Properties

			public object Parameter
			{
				get { return m_parameter; }
			}

			public IDisposed2 Disposed
			{
				get { return m_IDisposed; }
			}

			public EventHandler LocalHandler
			{
				get { return m_localHandler; }
			}

			#endregion

			#region Privates

			public override void Dispose()
			{
				Dispose(true);
			}
			
			private void initialize(IsdbNotifyHelper parent, string eventName, EventHandler localHandler, bool init)
			{
				// Only public instance events are found; a missing name throws ArgumentException
				// from the constructor.
				if (eventName == null)
					eventName = "ValueChanged";
				m_evInfo = m_parameter.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);

				if (m_evInfo == null)
					throw new ArgumentException("m_parameter doesn't have a public instance event named: " + eventName);

				m_parent = parent;
				m_localHandler = localHandler;
				m_initialize = init;

				m_subscribed = false;
			}

			private void item_Disposed(object sender, EventArgs e)
			{
                // Only handlers whose source implements IDisposed2 ever reach here.
                if(m_IDisposed != null)
				    m_parent.MyTargetIsDisposed(this);
			}

			private bool m_subscribed;
			private bool m_initialize;

			private IsdbNotifyHelper m_parent;
			private object m_parameter;
			private IDisposed2 m_IDisposed;
			private EventInfo m_evInfo;
			private EventHandler m_localHandler;
			private EventHandler m_disposedHandler;

			#endregion
		}
	}

    /// <summary>
    /// This class allows clients to unsubscribe and subscribe to events on demand.
    /// </summary>
    public class UnsubscribableIsdbNotifyHelper : IsdbNotifyHelper
    {
        #region Public Interface

        /// <summary>
        /// Creates a new UnsubscribableIsdbNotifyHelper object
        /// </summary>
        public UnsubscribableIsdbNotifyHelper() : base()
        { }

        /// <summary>
        /// Subscribes to all the added events once again
        /// </summary>
        public void SubscribeAll()
        {
            // Re-attaches handlers kept in the list; handlers whose source was disposed were
            // removed and are not re-attached.
            InternalSubscribeAll();
        }

        /// <summary>
        /// Unsubscribes from all the events but saves the notifiers
        /// </summary>
        public void UnsubscribeAll()
        {
            // Handlers stay in the list, so SubscribeAll can attach them again later.
            InternalUnsubscribeAll();
        }

        #endregion
    }
}
