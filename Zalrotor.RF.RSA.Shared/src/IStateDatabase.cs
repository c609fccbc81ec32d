using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The state database object that keeps track of 
	/// our registered parameters and allows for notification copnfigurations
	/// </summary>	
	/// <remarks>This class provides a repository of parameters that are supports "notifications" i.e. When they 
	/// are invalidated, all parties to that notification are called. This class should be inherited by the top level 'System" 
	/// class. 
	/// 
	/// Notifications are based upon the start and end of calls to BeginNotifies() and EndNotifies(). The IStateDatabase 
	/// hides this method so that it is only accessable to the implementer of AachetteSystem. This is so that 
	/// BeginNotifies cannot ever be called recursively. EndNotifies can only be called after BeginNotifies and 
	/// is not accessable from IStateDatabase which is why it's defined here and not there.
	/// </remarks>
	public interface IStateDatabase
	{
		// Operations

		// Each method of this interface that modifies the actual value 
		// or the ranges must return a SetVal value. 

		#region File I/O
		ITransaction BeginTransaction();
        /// <summary>
        /// Writes only the subset given.
        /// </summary>
        void Save(XmlWriter writer, SaveSubset saveWhat);
        void Restore(XmlReader reader, SaveSubset restoreWhat);
		void Default(SaveSubset defaultWhat);

		#endregion

		#region Notifications
		
		// Marks all parameters within this system as "Dirty" i.e. there new values. This method causes the Notification event
		// to fire indicateing any communicating entities hosted here of the change in parameters. The notification event is caused
		// The end of the while of nested BeginNotifies are closed ( providing that the BeginNotifies has not been called 
		// just the first time.
		void RegisterForNotifies();
		
		// This method is used by remote apps so that the server knows who to call at the EndNotifies().
		void RegisterForNotifies(ClientContext context);

		// Indicate to the system that this notifications clients are no longer interested in any
		// invalidated states.
		void UnregisterForNotifies();

		// This method is used by remote apps so that the server knows that a client has terminated it's connection.
		void UnregisterForNotifies(ClientContext context);

		/// <summary>
		/// BeginNotifies and EndNotifies are raised only for the outermost level of nesting.
		/// </summary>
		event EventHandler BeginNotifies; // The preceding call of EndNotifies was only one deep, notify the world some changes are
		// about to happen
		event EventHandler EndNotifies; // The preceding call of EndNotifies was only one deep, notify the world the states are
		// change.



		#endregion
	};
}
