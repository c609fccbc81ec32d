using System;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class is used to hold FSK symbol statistical data.
    /// e.g., maximum deviation value, mininal deviation value,
    ///		  average deviation value.
    /// </summary>
    [Serializable]
    public class FSKSymbolDeviationValue
    {
        /// <summary>
        /// All three statistics start at zero until filled in.
        /// </summary>
        public double Max = 0;
        public double Min = 0;
        public double Avg = 0;
    }
}
