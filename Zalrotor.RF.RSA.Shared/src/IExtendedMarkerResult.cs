namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using Zalrotor.RF.Lancer;

    /// <summary>
    /// Interface used to enable a measurement to display extended marker results
    /// through the control panel.
    /// </summary>
    /// IMPORTANT NOTE: The interface to be implemented by a measurement 
    /// to enable extended results for markers.
    public interface IExtendedMarkerResult : IDisposable
    {
        string Name { get; }
        double Value { get; }
        /// <summary>
        /// Gives the value together with a validity flag, so that an invalid value is not read as a
        /// number.
        /// </summary>
        void GetValue(out bool valid, out double val);
        double DeltaValue { get; }
        void GetDeltaValue(out bool valid, out double val);
        /// <summary>
        /// When false, the delta members have no meaning.
        /// </summary>
        bool SupportsDelta { get; }
        bool ShowInTable { get; }
        string[] ToString(ExtendedMarkerResultAttribute attribute);
    }
}
