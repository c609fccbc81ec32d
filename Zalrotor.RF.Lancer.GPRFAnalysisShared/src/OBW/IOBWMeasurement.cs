/*
 * Ties an OBW measurement to its parameters and results, and makes it disposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
	public interface IOBWMeasurement: IMeasurement, IDisposable
	{
		IOBWParameters Parameters {get;}
		IOBWResults Results { get; }
	}
}
