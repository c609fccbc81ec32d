using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    #region Enumerations

    /// <summary>
    /// Adjacent filter types
    /// </summary>
    public enum ACPRFilterType
    {
        /// <summary>
        /// Calculate with no filter
        /// </summary>
        None = 0,

        /// <summary>
        /// Use a root-raised-cosine filter
        /// </summary>
        [ValueDescription("Root-raised Cosine")]
        RootRaisedCosine = 1
    }

    #endregion Enumeration Definitions
}
