/*
 * Ties a phase noise measurement to its parameters and results, and makes it disposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
	public interface IPhaseNoiseMeasurement : IMeasurement, IDisposable
	{
		IPhaseNoiseParameters Parameters {get;}
		IPhaseNoiseResults Results {get;}
	}
}
