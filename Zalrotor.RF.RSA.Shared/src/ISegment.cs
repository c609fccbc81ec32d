namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Segment of a mask 
	/// </summary>
	public interface ISegment
	{
		int Number{get;}
		/// <summary>
		/// Tells which limit, upper or lower, this segment is.
		/// </summary>
		WhichLimit LimitType{get;} 
		/// <summary>
		/// Each point holds three values.
		/// </summary>
		Triplet[] Points{get;}
	}
}
