using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Argument of a measurement's SetupChanged notification: whether the running measurements
    /// must be aborted for the change.
    /// </summary>
    [Serializable]
    public class SetupChangedArgs
    {
        public SetupChangedArgs(bool abortMeasurements)
        {
            AbortMeasurements = abortMeasurements;
        }

        public bool AbortMeasurements { get; private set; }
    }
}
