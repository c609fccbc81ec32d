/*
 * Disposable view of status conditions narrowed by measurement, source Identifier and a group
 * number range. It exposes the current condition list and a single current condition, each with
 * its own change event.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IFilteredStatusConditions : IDisposable
    {
        IStatusCondition[] CurrentConditions { get; }
        IStatusCondition CurrentCondition { get; }

        void SetMeasurementFilter(string measurementId);
        void SetSourceFilter(Identifier sourceId);
        void SetGroupFilter(int minGroupNumber, int maxGroupNumber);

        event EventHandler CurrentConditionsChanged;
        event EventHandler CurrentConditionChanged;
    }

}
