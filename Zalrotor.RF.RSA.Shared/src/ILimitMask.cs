/*
 * Limit mask made of upper and lower segment arrays with X and Y units, absolute flags and axis
 * domain information. Segments are replaced together through SetSegments, while units, references
 * and axis information are set separately. The mask loads from and stores to a file by name and
 * has a ValueChanged event.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using Zalrotor.RF.Lancer;

    public interface ILimitMask
    {
        LimitMaskSegment[] UpperSegments { get; }
        LimitMaskSegment[] LowerSegments { get; }
        int UpperSegmentsCount { get; }
        int LowerSegmentsCount { get; }
        UnitsType XUnits { get; }
        UnitsType YUnits { get; }
        bool AbsoluteX { get; }
        bool AbsoluteY { get; }
        ArrayResultDomain XDomainInformation { get; }
        ArrayResultDomain YDomainInformation { get; }
        /// <summary>
        /// The bool chooses absolute or non-absolute segments, a choice the UpperSegments and
        /// LowerSegments properties do not offer.
        /// </summary>
        LimitMaskSegment[] GetUpperSegments(bool absoluteSegments);
        LimitMaskSegment[] GetLowerSegments(bool absoluteSegments);

        void SetSegments(bool absoluteX, bool absoluteY, UnitsType xUnits,
            UnitsType yUnits, LimitMaskSegment[] segments);

        void SetAxisInformation(ArrayResultDomain xAxis, ArrayResultDomain yAxis);

        void SetXUnits(UnitsType units);

        void SetYUnits(UnitsType units);

        void SetYReference(float y);

        void SetXReference(double x);

        void Load(string fileName);
        void Store(string fileName);

        ISegment ConvertSegment(ISegment segment, UnitsType xUnits, UnitsType yUnits);

        event EventHandler ValueChanged;
    }
}
