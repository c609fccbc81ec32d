/*
 * Answers whether a limit mode tests absolute limits, relative limits, or both; Spurious uses
 * these answers in its violation checks.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public class LimitTypeHelper
    {
    	/// <summary>
    	/// True for Absolute, AbsAndRel and AbsOrRel; Relative and Off give false.
    	/// </summary>
    	public static bool IncludesAbsolute(Zalrotor.RF.Lancer.GPRFAnalysis.LimitType limitType)
    	{
    		return (limitType == LimitType.AbsAndRel || limitType == LimitType.Absolute || limitType == LimitType.AbsOrRel);
    	}
    	
    	/// <summary>
    	/// True for Relative, AbsAndRel and AbsOrRel; Off is the only mode that both helpers
    	/// reject.
    	/// </summary>
    	public static bool IncludesRelative(Zalrotor.RF.Lancer.GPRFAnalysis.LimitType limitType)
    	{
    		return (limitType == LimitType.AbsAndRel || limitType == LimitType.Relative || limitType == LimitType.AbsOrRel);
    	}
    }
}
