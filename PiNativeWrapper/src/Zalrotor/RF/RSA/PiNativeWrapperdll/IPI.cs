using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>
    /// The PI plug-in entry of a *PI.dll: adding its grammar registers the command grammars the
    /// assembly carries. Measurement plug-ins name the measurement and bundle they serve.
    /// </summary>
    public abstract class IPI : IPiGrammar
    {
        protected Guid measurementGuid;
        protected Guid bundleGuid;

        public virtual void AddPIGrammar()
        {
            PiGrammar.Load(GetType().Assembly);
        }
    }
}
