namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Interface that represents the time or frequency units of a trace's Y data.
    /// </summary>
    public interface IMarkerTraceXUnits
    {
        /// <summary>
        /// Gets display times/frequencies information.
        /// </summary>
        /// <example>Displayed in microseconds, or MHz.</example>
        IXDomainDescription Info { get; }

        /// <summary>
        /// Gets the actual time/frequency units used internally in the traces.
        /// </summary>
        /// <example>milliseconds</example>
        /// <example>Hertz</example>
        UnitsType Units { get; }
    }
}
