namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Indicates whether the acquisition span is used.
    /// </summary>
    public interface IUseAcquisitionSpan
    {
        /// <summary>
        /// This is read-only, and implementers decide its value.
        /// </summary>
        bool Enabled { get; }
    }
}
