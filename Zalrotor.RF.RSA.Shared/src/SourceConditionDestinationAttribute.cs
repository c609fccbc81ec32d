using System;
using System.Data;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface for dynamic panel item attributes
	/// </summary>
	[Serializable, AttributeUsage(AttributeTargets.Field)]
	public class SourceConditionDestinationAttribute : Attribute
	{
		/// <summary>
		/// Dynamic panel item destination constructor
		/// </summary>
		/// <param name="srcDestination">Source condition destination</param>
		public SourceConditionDestinationAttribute(SourceDestination srcDestination)
		{
			// Holds the destination as given; nothing here checks it.
			m_destination = srcDestination;
		}
		
		/// <summary>
		/// Destination (STS.Preset, Client, or Config Info folder)
		/// </summary>
		public SourceDestination Destination
		{
			get { return m_destination; }
		}

		SourceDestination m_destination;
	}
} 
