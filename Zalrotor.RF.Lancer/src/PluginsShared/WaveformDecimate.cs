/*
 * Reduces a float trace by splitting it into consecutive groups of a decimation factor and turning
 * each group into one value (max, min or average), a max/min pair, or the group's first point. All
 * public Decimate overloads end in the one taking totalInputPoints, which computes the factor from
 * the full waveform size and dispatches on the method. GetDecimationInfo runs the same helpers in
 * inquiry mode with null arrays, so callers can learn the factor and count before any data exists.
 * Each helper bases its returned count on totalInputPoints but sizes the output from input.Count,
 * so a partly filled input writes fewer points than it reports. Invalid points are left out of
 * max, min and average but not out of Sample.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class WaveformDecimate
    {
        /// <summary>
        /// Decimates a waveform.
        /// </summary>
        /// <param name="input">Input trace</param>
        /// <param name="output">Output trace</param>
        /// <param name="maxOutputSize">Max size of output trace</param>
        /// <param name="method">Decimation method to use</param>
        /// <param name="units">Units of the input waveform</param>
        /// <param name="validator">Delegate to allow plugin to tell which values in the input are valid (may be null)</param>
        /// <returns>Decimation factor</returns>
        public static Int32 Decimate(FloatArray input, FloatArray output, Int32 maxOutputSize, WaveformDecimate.DecimationMethod method, UnitsType units, ValueValidationDelegate validator)
        {
            // The count is computed but dropped here; only the decimation factor reaches the
            // caller.
            int outputCount; // don't care
            return Decimate(input, output, maxOutputSize, method, units, validator, out outputCount, false);
        }

        /// <summary>
        /// Decimates a waveform.
        /// </summary>
        /// <param name="input">Input trace</param>
        /// <param name="output">Output trace</param>
        /// <param name="maxOutputSize">Max size of output trace</param>
        /// <param name="method">Decimation method to use</param>
        /// <param name="units">Units of the input waveform</param>
        /// <param name="validator">Delegate to allow plugin to tell which values in the input are valid (may be null)</param>
        /// <param name="outputCount">Count in the output after decimation (useful if inquiryOnly is true)</param>
        /// <param name="inquiryOnly">Make no changes to output waveform, just figure valus for outputCount</param>
        /// <returns>Decimation factor</returns>
        public static Int32 Decimate(FloatArray input, FloatArray output, Int32 maxOutputSize, WaveformDecimate.DecimationMethod method,
                UnitsType units, ValueValidationDelegate validator, out int outputCount, bool inquiryOnly)
        {
            // Treats the whole waveform as present, so the reported count and the written output
            // size agree.
            return Decimate(input.Count, input, output, maxOutputSize, method, units, validator, out outputCount, inquiryOnly);
        }

        /// <summary>
        /// Decimates a waveform.
        /// </summary>
        /// <param name="totalInputPoints">Input waveform size</param>
        /// <param name="input">Input trace (size may be smaller than totalInputPoints)</param>
        /// <param name="output">Output trace</param>
        /// <param name="maxOutputSize">Max size of output trace</param>
        /// <param name="method">Decimation method to use</param>
        /// <param name="units">Units of the input waveform</param>
        /// <param name="validator">Delegate to allow plugin to tell which values in the input are valid (may be null)</param>
        /// <param name="outputCount">Count in the output after decimation (useful if inquiryOnly is true)</param>
        /// <param name="inquiryOnly">Make no changes to output waveform, just figure valus for outputCount</param>
        /// <returns>Decimation factor</returns>
        public static Int32 Decimate(Int32 totalInputPoints, FloatArray input, FloatArray output, Int32 maxOutputSize, WaveformDecimate.DecimationMethod method,
                UnitsType units, ValueValidationDelegate validator, out int outputCount, bool inquiryOnly)
        {
            // The factor depends only on the total size, so a partial input and its later full
            // version decimate with the same grouping.
            Int32 decimationFactor = GetDecimationFactor(totalInputPoints, maxOutputSize);

            switch (method)
            {
                case DecimationMethod.Max:
                    outputCount = DecimateMax(totalInputPoints, input, output, decimationFactor, validator, inquiryOnly);
                    break;

                case DecimationMethod.Min:
                    outputCount = DecimateMin(totalInputPoints, input, output, decimationFactor, validator, inquiryOnly);
                    break;

                case DecimationMethod.Average:
                    outputCount = DecimateAvg(totalInputPoints, input, output, decimationFactor, units, validator, inquiryOnly);
                    break;

                case DecimationMethod.MinMax:
                    outputCount = DecimateMinMax(totalInputPoints, input, output, decimationFactor, validator, inquiryOnly);
                    break;
                case DecimationMethod.Sample:
                    outputCount = DecimateSample(totalInputPoints, input, output, decimationFactor, validator, inquiryOnly);
                    break;

                default:
                    // An unrecognized method leaves an empty output rather than stale data, except
                    // in inquiry mode, where output is not touched.
                    if (!inquiryOnly)
                    {
                        output.Count = 0;
                    }
                    outputCount = 0;
                    break;
            }

            return decimationFactor;
        }


        /// <summary>
        /// Gets the decimation info for a given number of points.
        /// </summary>
        public static void GetDecimationInfo(Int32 totalInputPoints, Int32 maxOutputSize, WaveformDecimate.DecimationMethod method, out Int32 decimationFactor, out Int32 outputCount)
        {
            // Gives the same factor and count as Decimate on a full input, without needing any
            // arrays.
            decimationFactor = GetDecimationFactor(totalInputPoints, maxOutputSize);
            outputCount = 0;

            switch (method)
            {
                case DecimationMethod.Max:
                    // Null input, output and validator are only safe because inquiryOnly is true,
                    // so each helper returns before touching them.
                    outputCount = DecimateMax(totalInputPoints, null, null, decimationFactor, null, true);
                    break;

                case DecimationMethod.Min:
                    outputCount = DecimateMin(totalInputPoints, null, null, decimationFactor, null, true);
                    break;

                case DecimationMethod.Average:
                    // Units only affect the averaging arithmetic, which inquiry mode skips, so any
                    // unit gives the same count.
                    outputCount = DecimateAvg(totalInputPoints, null, null, decimationFactor, UnitsType.V, null, true);
                    break;

                case DecimationMethod.MinMax:
                    outputCount = DecimateMinMax(totalInputPoints, null, null, decimationFactor, null, true);
                    break;

                case DecimationMethod.Sample:
                    outputCount = DecimateSample(totalInputPoints, null, null, decimationFactor, null, true);
                    break;

                default:
                    outputCount = 0;
                    break;
            }
        }

        #region Support Functions

        /// <summary>
        /// Rounds up so the output never exceeds maxOutputSize. For example, 1000 points with a
        /// maximum of 300 gives ceil(3.33) = 4, and so 250 output points. The floor of 1 keeps
        /// inputs smaller than the maximum from being expanded.
        /// </summary>
        private static Int32 GetDecimationFactor(Int32 inCount, Int32 maxOutputSize)
        {
            return Math.Max(1, (Int32)Math.Ceiling((double)inCount / (double)maxOutputSize));
        }

        private static Int32 DecimateMax(Int32 inputPoints, FloatArray input, FloatArray output, Int32 decimationFactor, ValueValidationDelegate validator, bool inquiryOnly)
        {
            // Integer division drops a trailing partial group. With 10 points and a factor of 4
            // this gives 2, and points 8 and 9 never reach the output.
            Int32 outputCount = inputPoints / decimationFactor;

            if (!inquiryOnly)
            {
                output.Count = input.Count / decimationFactor;

                // Index i closes a group when i % factor equals this value. With a factor of 4
                // that happens at 3, 7, 11 and so on.
                Int32 finalCounter = decimationFactor - 1;

                // Starts each group at negative infinity, so a group whose points are all invalid
                // outputs negative infinity.
                float maxVal = float.NegativeInfinity;
                int outputCounter = 0;
                float nextVal;
                for (int i = 0; i < input.Count; i++)
                {
                    nextVal = input[i];
                    if (IsValueValid(nextVal, validator))
                    {
                        maxVal = Math.Max(maxVal, nextVal);
                    }

                    // Writing only at the last index of a full group keeps outputCounter below
                    // output.Count, which was set by the same integer division.
                    if (i % decimationFactor == finalCounter)
                    {
                        output[outputCounter++] = maxVal;
                        maxVal = float.NegativeInfinity;                        
                    }
                }
            }

            return outputCount;
        }

        private static Int32 DecimateMin(Int32 inputPoints, FloatArray input, FloatArray output, Int32 decimationFactor, ValueValidationDelegate validator, bool inquiryOnly)
        {
            Int32 outputCount = inputPoints / decimationFactor;

            if (!inquiryOnly)
            {
                output.Count = input.Count / decimationFactor;

                Int32 finalCounter = decimationFactor - 1;

                // Mirrors DecimateMax: a group with no valid point outputs positive infinity.
                float minVal = float.PositiveInfinity;
                int outputCounter = 0;

                float nextVal;
                for (int i = 0; i < input.Count; i++)
                {
                    nextVal = input[i];
                    if (IsValueValid(nextVal, validator))
                    {
                        minVal = Math.Min(minVal, nextVal);
                    }

                    if (i % decimationFactor == finalCounter)
                    {
                        output[outputCounter++] = minVal;
                        minVal = float.PositiveInfinity;                        
                    }
                }
            }
                        
            return outputCount;
        }

        private static Int32 DecimateAvg(Int32 inputPoints, FloatArray input, FloatArray output, Int32 decimationFactor, UnitsType units, ValueValidationDelegate validator, bool inquiryOnly)
        {
            Int32 outputCount = inputPoints / decimationFactor;

            if (!inquiryOnly)
            {
                output.Count = input.Count / decimationFactor;

                Int32 finalCounter = decimationFactor - 1;

                double decimationFactorAsDouble = decimationFactor;
                double sum = 0.0;
                int validCount = 0;
                int outputCounter = 0;
                float nextVal;
                double nextValAsDouble;
                // Log-unit values such as dB cannot be averaged directly. Each valid point is
                // converted to volts, summed linearly, and the mean is converted back to the
                // original units.
                bool isLogarimicUnits = IsLogUnits(units);
                for (int i = 0; i < input.Count; i++)
                {
                    nextValAsDouble = nextVal = input[i];
                    if (IsValueValid(nextVal, validator))
                    {
                        if (isLogarimicUnits)
                        {
                            nextValAsDouble = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(nextValAsDouble),
                                units, UnitsType.V);
                        }

                        sum += nextValAsDouble;
                        validCount++;
                    }

                    if (i % decimationFactor == finalCounter)
                    {
                        // The sum is divided by the number of valid points in the group.
                        double avg = sum / Math.Max(1, validCount);
                        // A group with no valid points has sum 0, and so an average of 0. In log
                        // units that becomes NaN, since converting zero volts to a log unit is
                        // skipped. In linear units the output is simply 0.
                        if (isLogarimicUnits)
                        {
                            avg = (avg > 0) 
                                ? (double)AmplitudeConverter.convert(RSAMath.SafeConvert(avg), UnitsType.V, units)
                                : double.NaN;                            
                        }

                        output[outputCounter++] = (float)avg;
                        // Resetting both accumulators at each boundary keeps each output point
                        // independent of earlier groups.
                        sum = 0.0;
                        validCount = 0;
                    }
                }
            }

            return outputCount;
        }


        private static Int32 DecimateMinMax(Int32 inputPoints, FloatArray input, FloatArray output, Int32 decimationFactor, ValueValidationDelegate validator, bool inquiryOnly)
        {
            Int32 outputCount = inputPoints / decimationFactor;

            if (!inquiryOnly)
            {
                // Each group writes two values, its max and then its min, so the output holds
                // twice as many entries as there are groups. The returned count is still the
                // number of groups.
                output.Count = 2 * (input.Count / decimationFactor);

                Int32 finalCounter = decimationFactor - 1;

                float maxVal = float.NegativeInfinity;
                float minVal = float.PositiveInfinity;
                int outputCounter = 0;
                float nextVal;
                for (int i = 0; i < input.Count; i++)
                {
                    nextVal = input[i];
                    if (IsValueValid(nextVal, validator))
                    {
                        maxVal = Math.Max(maxVal, nextVal);
                        minVal = Math.Min(minVal, nextVal);
                    }

                    if (i % decimationFactor == finalCounter)
                    {
                        // The order is max first, then min. Readers of the output rely on even
                        // indices holding maxima and odd indices holding minima.
                        output[outputCounter++] = maxVal;
                        output[outputCounter++] = minVal;
                        maxVal = float.NegativeInfinity;
                        minVal = float.PositiveInfinity;                        
                    }
                }
            }

            return outputCount;
        }

        private static Int32 DecimateSample(Int32 inputPoints, FloatArray input, FloatArray output, Int32 decimationFactor, ValueValidationDelegate validator, bool inquiryOnly)
        {
            Int32 outputCount = inputPoints / decimationFactor;

            if (!inquiryOnly)
            {
                // Picks the first point of each group (indices 0, 4, 8 for a factor of 4). The
                // validator is never consulted, so invalid values pass through as they are.
                output.Count = input.Count / decimationFactor;
                int inputCounter = 0;
                for (int outputCounter = 0; outputCounter < output.Count; outputCounter++)
                {
                    output[outputCounter] = input[inputCounter];
                    inputCounter += decimationFactor;
                }
            }

            return outputCount;
        }

        private static bool IsLogUnits(UnitsType units)
        {
            return UnitsTypeHelper.IsLogaramithic(units);
        }

        /// <summary>
        /// Rejects the WaveformPoint sentinel and NaN before calling the validator, so a plugin's
        /// validator only ever sees other values. A null validator accepts everything else.
        /// </summary>
        private static bool IsValueValid(float val, ValueValidationDelegate validator)
        {
            // takes into account val is not one of WaveformPoint's invalid values, is not NaN, and meets the validator

            return (val != WaveformPoint.InvalidValue)
                && (!float.IsNaN(val))
                && (validator == null || validator(val));
        }


        #endregion

        /// <summary>
        /// Decimation Method settings
        /// </summary>
        public enum DecimationMethod
        {
            /// <summary>
            /// The ValueDescription strings are the labels shown for each method; Sample has none.
            /// </summary>
            [ValueDescription("-Peak")]
            Min,
            [ValueDescription("+Peak")]
            Max,
            [ValueDescription("Average")]
            Average,
            [ValueDescription("+/-Peak")]
            MinMax,
            Sample
        }
    }
}
