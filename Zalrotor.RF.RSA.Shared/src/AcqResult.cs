/*
 * Shared sentinel values; both return codes are -1.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public class ReturnCode
    {
        public const  int InvalidSettingsVersion  = -1 ; 
        public const  int InvalidRecordSet = -1 ; 
};

    public class ScalarResult
    {
		/// <summary>
		/// Widened from float, so it need not equal the double literal 9.91e37.
		/// </summary>
		public static double InvalidValue = Constants.InvalidValue;
	}

	public class Constants
	{
		public static float InvalidValue = 9.91e37f;
	}
}
