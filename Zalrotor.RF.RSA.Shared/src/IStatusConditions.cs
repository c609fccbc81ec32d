using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The interface to the StatusConditions container. This collection forwards
	/// onto the associated IStatusConditionsManager, prefering to allow the manager
	/// to do the heavy lifting.
	/// </summary>
	public interface IStatusConditions : IDisposable
	{
		/// <summary>
		/// The overloads that take an error number look the error up in the system error
		/// collection.
		/// </summary>
		void AddStatusCondition(IStatusCondition statusCondition);

		void AddStatusCondition(StatusConditionInformation statusConditionInfo);
		/// <summary>
		/// additionalMessage is added to the standard message.
		/// </summary>
		void AddStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage);
		void AddStatusCondition(int piErrorNumber);
		void AddStatusCondition(int piErrorNumber, string  additionalMessage);

		/// <summary>
		/// Removes one condition by its status identifier.
		/// </summary>
		void RemoveStatusCondition(int statusIdentifier);

		/// <summary>
		/// Replaces every current condition with the ones given; passing none removes them all.
		/// </summary>
		void ReplaceStatusConditions(params IStatusCondition[] statusConditions);

		// Create a status condition without adding it, this is useful if you want
		// to obtain the error message/id without adding it
		IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo);
		/// <summary>
		/// Builds a condition without adding it.
		/// </summary>
		IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage);

		void RemoveAllStatusConditions();
	}
}
