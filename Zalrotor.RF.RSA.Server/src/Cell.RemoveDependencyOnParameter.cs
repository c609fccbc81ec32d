using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public abstract partial class Cell
    {
        /// <summary>
        /// Counterpart of MakeDependentOn(IParameter): parameters that are cells are removed.
        /// </summary>
        public void RemoveDependencyOn(IParameter dependee)
        {
            RemoveDependencyOn(dependee as Cell);
        }
    }
}
