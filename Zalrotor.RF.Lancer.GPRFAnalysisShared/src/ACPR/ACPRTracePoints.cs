/*
 * Offers the selectable ACPR trace lengths; each member's label gives its point count, while the
 * member's own integer value runs from zero upward.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    [Serializable]
    public enum ACPRTracePoints
    {
        [ValueDescription("801")]
        Points801,
        
        [ValueDescription("2401")]
        Points2401,
        
        [ValueDescription("4001")]
        Points4001,
        
        [ValueDescription("8001")]
        Points8001,
        
        [ValueDescription("10401")]
        Points10401
    }
}
