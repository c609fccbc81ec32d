using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Object specifically for a single producer and single consumer of an event used for 
	/// keeping the producer synchronized with the consumer.
	/// </summary>
	/// <remarks>This synchronization object allows synchronization of a producer and a single
	/// consumer. This allows flow control for what results are being consumed by a consumer
	/// (database) as well as being able to tell the producer (analysis) when a consumer is 
	/// still waiting to consume results.
	/// </remarks>
	public interface ISynchronize 
	{
		// Methods for the parameter to call to tell results consumers that results are valid etc.
		object RegisterConsumer(); // All results complete
		void UnregisterConsumer(object consumerId);
		/// <summary>
		/// Marks the last event consumed, which lets the producer go on.
		/// </summary>
		void ConsumerHasConsumedEvent(object consumerId);
		/// <summary>
		/// Signals a new event; EventProduced tells the consumer.
		/// </summary>
		void ProducerHasProducedEvent();

		event EventHandler EventConsumed;
		event EventHandler EventProduced;
	}
}
