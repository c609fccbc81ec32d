using System;
namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface that allows a parameter storing class to provide a collection of the parameters 
	/// it's storing
	/// </summary>
	public interface IParameterCollection
	{
		// Operations

		// Gets an IParameter by the specified ID property 
		IParameter GetItem(Identifier id);
	
		// Gets an IParameter by the specified string property 
		IParameter GetItem(string id);

		// Returns the number of parameters stored in the array
		int Count
		{
			// CountChanged is raised whenever this value changes.
			get;
		}

		// Events 
		event EventHandler CountChanged;
		
	}
}
