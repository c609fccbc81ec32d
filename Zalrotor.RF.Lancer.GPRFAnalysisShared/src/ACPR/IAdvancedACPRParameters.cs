/*
 * Extends the ACPR settings with a configurable set of main channels and a list of adjacent pairs
 * that can be added, deleted, and found by name.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IAdvancedACPRParameters : IACPRParameters
    {
        INumericParameter MainCount { get; }
        INumericParameter MainBandwidth { get; }
        INumericParameter MainSpacing { get; }
        IArrayParameter<short> InactiveMains { get; }
        /// <summary>
        /// Reports a main channel's name and offset as text through out parameters, chosen by
        /// index.
        /// </summary>
        void GetMainChannelDescription(int index, out string name, out string offset);

        IACPRChannelParametersCollection AdjacentPairs { get; }
        string AddAdjacentPair(double offset, double bw);
        void DeleteAdjacentPair(string name);
        IACPRChannelParameters FindAdjacentPair(string name);
    }
}
