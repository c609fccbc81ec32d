/*
 * Holds a generic set of ranges reachable by index or by name, exports their properties as a
 * string-keyed map of value arrays, loads or saves them as CSV files, and raises an event when a
 * frequency range changes.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public interface IMeasurementRangesParameters<T> : IParameter, IDisposed2, IDefaultable
    {
        int Count { get; }
        T this[int index] { get; }

        T GetRange(string rangeName);
        
        Dictionary<string, PropertyValue[]> GetRangesProperties();
        void LoadCSV(string filename);
        void SaveCSV(string filename);

        event EventHandler FrequencyRangeChanged;
    }
}
