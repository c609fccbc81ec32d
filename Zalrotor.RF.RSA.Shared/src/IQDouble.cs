using System;

namespace Zalrotor.RF.RSA.Shared
{
	// NO LONGER SUPPORTED! Just here for the C++ Includes, should be reimplemented in classes that derive from ITerminal
	// Structure that contains a IQDouble pair ( these are just two floating point numbers, double precision ) 
	[Serializable]
	public struct IQDouble
	{
		/// <summary>
		/// Double-precision version of IQ, kept for use from C++.
		/// </summary>
		public double I;
		public double Q;
	}
}
