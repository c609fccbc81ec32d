using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Parameters for the symbol table.
    /// </summary>
    public interface ISymbolTableParameters
        {
        /// <summary>
        /// Graph configuration
        /// </summary>
        IGraphParameters Graph { get;}
        }
    }
