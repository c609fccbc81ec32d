using System;
using System.ComponentModel;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>PIErrorAttribute class inherits from the basic Attribute class. 
	/// It is used to add additional information to error codes
	/// that do not otherwise exist in the standard error codes.</summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Field)]
	public class PIErrorAttribute : Attribute
	{
		#region Variables
		/// <summary>
		/// Each field holds a value from the constructor, and fields an overload omits keep their
		/// defaults.
		/// </summary>
		private string description;
		private int priority;
		private PIStatusRegister register;
		private int registerBit;
		private int group;
		/// <summary>
		/// Defaults to true, so every constructor without an eventQueue argument leaves errors
		/// reported to the event queue.
		/// </summary>
		private bool eventQueue = true;
		private int eventQueueErrorNumber;
		/// <summary>
		/// Only the overload with both eventQueue and sensitive sets this. All other overloads
		/// leave it false.
		/// </summary>
		private bool sensitive;

		#endregion

		#region Constructors

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, int eventQueueErrNum)
		{
			// Register, registerBit and group keep their default values in this overload.
			this.description = description;
			this.priority = priority;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="sensitive">Sensitive.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, bool eventQueue, bool sensitive, int eventQueueErrNum)
			: this(description, priority, eventQueue, eventQueueErrNum)
		{
			// Runs after the chained overload has already set description, priority, eventQueue
			// and the error number.
			this.sensitive = sensitive;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="group">Group.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, int group, int eventQueueErrNum)
		{
			// This signature differs from (description, priority, eventQueue, eventQueueErrNum)
			// only by an int or a bool in the third slot. The argument type therefore decides
			// whether group or eventQueue is set.
			this.description = description;
			this.priority = priority;
			this.group = group;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="group">Group.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, int group, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.group = group;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="severity">Severity.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, Severity severity, int eventQueueErrNum)
		{
			// A Severity argument selects this overload and the other Severity overloads, and it
			// is stored in priority as its int value. An int argument selects the priority
			// overloads instead.
			this.description = description;
			this.priority = (int)severity;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="severity">Severity.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, Severity severity, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = (int)severity;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="severity">Severity.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, Severity severity, PIStatusRegister register, int registerBit, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = (int)severity;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, PIStatusRegister register, int registerBit, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="group">Group.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, int group, PIStatusRegister register, int registerBit, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.group = group;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, PIStatusRegister register, int registerBit, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="priority">Priority.</param>
		/// <param name="group">Group.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, int priority, int group, PIStatusRegister register, int registerBit, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = priority;
			this.group = group;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		/// <param name="description">Description.</param>
		/// <param name="severity">Severity.</param>
		/// <param name="register">Register.</param>
		/// <param name="registerBit">Register bit.</param>
		/// <param name="eventQueue">Event queue.</param>
		/// <param name="eventQueueErrNum">Event queue error number.</param>
		public PIErrorAttribute(string description, Severity severity, PIStatusRegister register, int registerBit, bool eventQueue, int eventQueueErrNum)
		{
			this.description = description;
			this.priority = (int)severity;
			this.register = register;
			this.registerBit = registerBit;
			this.eventQueue = eventQueue;
			this.eventQueueErrorNumber = eventQueueErrNum;
		}

		#endregion Constructors

		#region Properties

		/// <value>Text description of the PIError value.</value>
		public string Description
		{
			get { return description; }
		}

		/// <value>Integer indication of the alert priority.</value>
		public int Priority
		{
			// Holds either the int priority or the Severity cast to int, depending on the
			// constructor used.
			get	{ return priority;}
		}

		/// <value>Status Register that the error is posted to.</value>
		public PIStatusRegister StatusRegister
		{
			get	{return register;}
		}

		/// <value>Bit location in the target Status Register that the error should be posted to.</value>
		public int StatusRegisterBit
		{
			get 
			{
				// The stored bit is reported only when a register is named. With
				// PIStatusRegister.None this returns 0.
				if (register != PIStatusRegister.None)
					return this.registerBit;
				
				return 0;
			}
		}

		/// <value>Integer indication of which group this error value belongs to.</value>
		public int Group
		{
			get { return group; }
		}

		/// <value>True is the PIError should always be reported in the event queue, false if it should not.</value>
		public bool EventQueue
		{
			get { return eventQueue; }
		}

		/// <value>Indicates if changing the setting should require an acquisition abort.</value>
		public bool Sensitive
		{
			get	{ return sensitive; }
		}

		/// <value>PIError code to be included in the event queue.</value>
		public int EventQueueErrorNumber
		{
			get { return eventQueueErrorNumber; }
		}

		#endregion Properties
	}
}
