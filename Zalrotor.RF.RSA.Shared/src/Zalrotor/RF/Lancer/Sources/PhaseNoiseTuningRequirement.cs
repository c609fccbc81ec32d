/*
 * Immutable value type bundling a start and stop value, a span, a sampling frequency and a
 * tuned-at-carrier flag. The constructor fills them once, and they are read back through get-only
 * properties.
 */
using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// default(PhaseNoiseTuningRequirement) has every number zero and TunedAtCarrier false.
    /// </summary>
    public struct PhaseNoiseTuningRequirement
    {
        #region Variables

        /// <summary>
        /// Start and stop are held as double while span and fs are float, so span and sampling
        /// frequency keep only single precision.
        /// </summary>
        private double start;
        private double stop;
        private float span;
        private float fs;
        private bool tunedAtCarrier;

        #endregion

        #region PhaseNoiseTuningRequirement

        /// <param name="start">Start.</param>
        /// <param name="stop">Stop.</param>
        /// <param name="span">Span.</param>
        /// <param name="fs">Fs.</param>
        /// <param name="tunedAtCarrier">Tuned at carrier.</param>
        public PhaseNoiseTuningRequirement(double start, double stop, float span, float fs,
            bool tunedAtCarrier)
        {
            this.start = start;
            this.stop = stop;
            this.span = span;
            this.fs = fs;

            this.tunedAtCarrier = tunedAtCarrier;
        }

        #endregion

        #region Properties

        /// <value>The start.</value>
        public double Start
        {
            get { return start; }
        }

        /// <value>The stop.</value>
        public double Stop
        {
            get { return stop; }
        }

        /// <value>The span.</value>
        public float Span
        {
            get { return span; }
        }

        /// <value>The sampling frequency.</value>
        public float SamplingFrequency
        {
            get { return fs; }
        }

        /// <value>True if [tuned at carrier].</value>
        public bool TunedAtCarrier
        {
            get { return tunedAtCarrier; }
        }

        #endregion
    }
}
