using System;

namespace Zalrotor.RF.RSA.Shared
{
	// NO LONGER SUPPORTED! Just here for the C++ Includes, should be reimplemented in classes that derive from ITerminal
	// Structure that contains a IQ pair ( these are just two numbers ) 
	[Serializable]
	public struct IQ
	{
		public float I;
		public float Q;
	}
}
