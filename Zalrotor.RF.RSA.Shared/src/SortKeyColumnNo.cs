namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specify which column as the sort key.
    /// AnyColumn will used no matter which column it is. 
    /// </summary>
    public enum SortKeyColumnNo
    {
        /// <summary>
        /// Zero-based column indexes; AnyColumn (3) is a wildcard, not a fourth column.
        /// </summary>
        FirstColumn = 0,

        SecondColumn = 1,

        ThirdColumn = 2,

        AnyColumn = 3
    }
}
