/*
 * Pairs a text value with units that may be null; both are public fields set by the constructor.
 */
using System;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    [Serializable]
    public class PropertyValue
    {
        public string Value;
        public UnitsType? Units;
        public PropertyValue(string val, UnitsType? units)
        {
            this.Value = val;
            this.Units = units;
        }
    }
}
