/*
 * ApplicationException subtype whose only constructor takes the message.
 */
using System;

namespace Zalrotor.RF.RSA.Shared 
{
	public class FatalErrorException : System.ApplicationException
	{
		public FatalErrorException(string message) : base(message)
		{
		}
	}
}
