/*
 * Disposable measurement whose parameters add a carrier amplitude mode and whose results add four
 * traces.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
  public interface IAmMeasurement : IMeasurement, IDisposable
  {
    IAmParameters Parameters { get; }

    IAmResults Results { get; }
  }
}
