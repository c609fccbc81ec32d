using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IParameter that can have a set of results 
	/// </summary>
	public interface IResultsCollectionParameter:IParameter
	{
		#region Results Status

		// True if the source has stopped produceing results (this is different than "Started"...
		bool ProducerStopped{get;}

		// Defines if a producer is not time-deterministic (i.e. it is unable to change the status of 
		// existing results and so the consumer can simply remove irrelevant results 
		// IE: SearchView would use this to determine that results are Porvisional, etc
		bool ResultsAreComplete{get;}

		#endregion Results Status
	
		#region Producer Communication

		// Methods for the parameter to call to tell results consumers that results are valid etc.
		object RegisterConsumer(); // All results complete
		/// <summary>
		/// Passing false registers a consumer that is also told about partial results.
		/// </summary>
		object RegisterConsumer(bool completeResultsOnly); // maybe not all data complete
		/// <summary>
		/// The token must come from RegisterConsumer.
		/// </summary>
		void UnregisterConsumer(object consumerId);
		/// <summary>
		/// Tells the producer this consumer has finished with the current results, which gives flow
		/// control.
		/// </summary>
		void ConsumerHasConsumedResults(object consumerId);
		void ProducerHasChangedResults();
		/// <summary>
		/// resultsComplete marks whether this change completes the results.
		/// </summary>
		void ProducerHasChangedResults(bool resultsComplete);
		bool ProducerAvailable
		{ get; set;}
		/// <summary>
		/// Updates ProducerStopped and raises ProducerStoppedChanged.
		/// </summary>
		void ProducerHasStopped(bool stopped);

		/// <summary>
		/// Installs callbacks used in addition to the events below.
		/// </summary>
		void SetResultChangedDelegate(ResultsChangedDelegate del);

		void SetResultConsumedDelegate(ResultsConsumedDelegate del);

		#endregion Producer Communication
	
		// Events
		event EventHandler ProducerStoppedChanged;

		// two different types of consumers, "listen" to know when there are new, changed or invalid/valid 
		// results
		// or synchronize on complete results only
		event EventHandler ResultsChanged; 
		/// <summary>
		/// ResultsConsumed is for every consumer; CompleteResultsConsumed is only for those that
		/// want complete results.
		/// </summary>
		event EventHandler ResultsConsumed;
		event EventHandler CompleteResultsConsumed;
		event EventHandler ResultsComplete;

	};
}
