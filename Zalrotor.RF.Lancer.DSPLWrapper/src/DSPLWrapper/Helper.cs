/*
 * Moves samples between managed arrays and DSPL native vectors in both directions, for complex
 * 32/64-bit, float, double, short, int and uint data. Managed-to-native copies read the window
 * [start, start+length) of the managed array, check the native length first, and write from native
 * index 0. Native-to-managed copies clamp the count to what the native vector holds, resize the
 * managed array to that count, and write from index 0. Shorter overloads fill in start 0 and the
 * full length. CombineSpectrums merges a new native spectrum into an accumulated managed one by
 * averaging in watts, or by point-wise max or min.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// This class has methods for copying managed <=> unmanged data.
    /// </summary>
    public partial class Helper
    {
        unsafe public static void CopyIQ32( IQArray  input, DSPL.VecCplx32* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            // Validates the native side against length before any write; bounds on the managed
            // side are left to input's indexer.
            DSPL.Utility.VecCplx32AssertLength(output, length);
			int count;
			int j;
            int stop = start + length;
			
			// The initial value is overwritten on the first pass, and with length 0 the loop does
			// not run, so nothing is written.
			IQ tempIQ = new IQ();
			j = start;
			count = 0;
			while (j < stop)
            {
				tempIQ = input[j];
                 
                output->I[count] = tempIQ.I;

                output->Q[count] = tempIQ.Q; 
                
				j = j + 1;
				count = count + 1;
            }
        }
        /// <summary>
        /// Forwards n and 0 as the last two arguments of the four-argument native-to-managed
        /// overload.
        /// </summary>
        unsafe public static void CopyIQ32( DSPL.VecCplx32* input, IQArray output, int n)
        {
            CopyIQ32(input, output, n, 0);    
        }        
        /// <summary>
        /// Uses the native Length as n, so the whole native vector is requested.
        /// </summary>
        unsafe public static void CopyIQ32( DSPL.VecCplx32* input, IQArray output)
        {
            CopyIQ32( input, output, input->Length, 0);    
        }        
        /// <summary>
        /// Double-precision twin of the managed-to-native IQ copy: it uses the same start/length
        /// window and writes natively from index 0.
        /// </summary>
        unsafe public static void CopyIQ64( IQDoubleArray input, DSPL.VecCplx64* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            DSPL.Utility.VecCplx64AssertLength(output, length);
			int count;
			int j;
            int stop = start + length;
			
			IQDouble tempIQ = new IQDouble();
			j = start;
			count = 0;
			while (j < stop)
            {
				tempIQ = input[j];
                
                output->I[count] = tempIQ.I;

                output->Q[count] = tempIQ.Q;
                
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Copies the whole managed array, with start 0 and length equal to its Count.
        /// </summary>
        unsafe public static void CopyIQ64( IQDoubleArray input, DSPL.VecCplx64* output)
        {
            CopyIQ64(input, output, 0, input.Count);
        }

        /// <summary>
        /// Passes the native Length as the count to the three-argument overload.
        /// </summary>
        unsafe public static void CopyIQ64( DSPL.VecCplx64* input, IQDoubleArray output)
        {
            CopyIQ64(input, output, input->Length);
        }

        /// <summary>
        /// Example: start 2 and length 3 write input[2], input[3] and input[4] to Data[0] through
        /// Data[2].
        /// </summary>
        unsafe public static void CopyFloat( FloatArray input, DSPL.VecReal32* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            // Called with length, which matches the number of writes the loop performs.
            DSPL.Utility.VecReal32AssertLength(output, length);
            int stop = start + length;
            int count;
			int j;

			j = start;
			count = 0;
			while (j < stop) 
            {
                output->Data[count] = input[j];
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Whole-array form: start 0 and length input.Count.
        /// </summary>
        unsafe public static void CopyFloat( FloatArray input, DSPL.VecReal32* output)
        {
            CopyFloat(input, output, 0, input.Count);
        }

        /// <summary>
        /// Reads input-&gt;Data from index start but writes output from index 0. The count is the
        /// smaller of length and the native Length minus start, and output.Count is resized to that value.
        /// </summary>
        unsafe public static void CopyFloat( DSPL.VecReal32* input, FloatArray output, int start, int length)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;
            // The count is clamped to Length - start, so reads stay within the native vector.
            int outputCount = Math.Min(length, input->Length - start);
            // Resizing before the loop keeps every write index below Count.
            output.Count = outputCount;
			int j;

			
			
			j = start;
			count = 0;
			// Example: start 5, length 10 and native Length 8 give outputCount 3, so Data[5]
			// through Data[7] are copied into output[0] through output[2].
			while (count < outputCount) 
            {
                output[count] = input->Data[j];
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Forwards the native Length as the count to the three-argument overload.
        /// </summary>
        unsafe public static void CopyFloat( DSPL.VecReal32* input, FloatArray output)
        {
            CopyFloat(input, output, input->Length);
        }

        /// <summary>
        /// Same window rule as the float copy, applied to 64-bit values.
        /// </summary>
        unsafe public static void CopyDouble( DoubleArray input, DSPL.VecReal64* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            DSPL.Utility.VecReal64AssertLength(output, length);
            int stop = start + length;
            int count;
			int j;

			j = start;
			count = 0;
			while (j < stop) 
            {
                output->Data[count] = input[j];
				j = j + 1;
				count = count + 1;
            }
        }
        /// <summary>
        /// Whole-array form: start 0 and length input.Count.
        /// </summary>
        unsafe public static void CopyDouble( DoubleArray input, DSPL.VecReal64* output)
        {
            CopyDouble(input, output, 0, input.Count);
        }

        /// <summary>
        /// Same clamping as the float overload: outputCount = min(length, input-&gt;Length - start).
        /// Example: length 100 with a native Length of 64 copies 64 values.
        /// </summary>
        unsafe public static void CopyDouble( DSPL.VecReal64* input, DoubleArray output, int start, int length)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;                
            int outputCount = Math.Min(length, input->Length - start); 
            output.Count = outputCount;
			int j;
			
			j = start;
			count = 0;
			// j tracks the native read index from start, while count tracks the managed write
			// index from 0.
			while (count < outputCount) 
            {
                output[count] = input->Data[j];
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Starts at native index 0, and the copy covers min(n, Length) values.
        /// </summary>
        unsafe public static void CopyDouble( DSPL.VecReal64* input, DoubleArray output, int n)
        {
            CopyDouble(input, output, 0, n);
        }

        /// <summary>
        /// Copies the entire native vector from index 0.
        /// </summary>
        unsafe public static void CopyDouble( DSPL.VecReal64* input, DoubleArray output)
        {
            CopyDouble(input, output, input->Length);
        }

        /// <summary>
        /// Managed-to-native copy of 16-bit values with the same start/length window.
        /// </summary>
        unsafe public static void CopyShort( ShortArray input, DSPL.VecInt16* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            DSPL.Utility.VecInt16AssertLength(output, length);
            int stop = start + length;
            int count;
			int j;

			j = start;
			count = 0;
			while (j < stop) 
            {
                output->Data[count] = input[j];
				j = j + 1;
				count = count + 1;
            }
        }

        unsafe public static void CopyShort( ShortArray input, DSPL.VecInt16* output)
        {
            CopyShort(input, output, 0, input.Count);
        }

        /// <summary>
        /// There is no start offset: it reads native Data from index 0 and copies min(n, Length)
        /// values, so n 10 with Length 6 copies 6.
        /// </summary>
        unsafe public static void CopyShort( DSPL.VecInt16* input, ShortArray output, int n)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;                
            int outputCount = Math.Min(n, input->Length); 
            output.Count = outputCount;
			
			count = 0;
			while (count < outputCount) 
            {
                output[count] = input->Data[count];
				count = count + 1;
            }
        }

        unsafe public static void CopyShort( DSPL.VecInt16* input, ShortArray output)
        {
            CopyShort(input, output, input->Length);
        }

        /// <summary>
        /// Managed-to-native copy of 32-bit ints, with the same window and native length check as
        /// the other forward copies.
        /// </summary>
        unsafe public static void CopyInt( IntArray input, DSPL.VecInt32* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            DSPL.Utility.VecInt32AssertLength(output, length);
            int stop = start + length;
            int count;
			int j;

			j = start;
			count = 0;
			while (j < stop) 
            {
                output->Data[count] = input[j];
				j = j + 1;
				count = count + 1;
            }
        }

        unsafe public static void CopyInt( IntArray input, DSPL.VecInt32* output)
        {
            CopyInt(input, output, 0, input.Count);
        }

        /// <summary>
        /// Clamped like CopyShort: min(n, Length) values from native index 0.
        /// </summary>
        unsafe public static void CopyInt( DSPL.VecInt32* input, IntArray output, int n)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;                
            int outputCount = Math.Min(n, input->Length); 
            output.Count = outputCount;
			
            count = 0;
			while (count < outputCount) 
            {
                output[count] = input->Data[count];
				count = count + 1;
            }
        }

        unsafe public static void CopyInt( DSPL.VecInt32* input, IntArray output)
        {
            CopyInt(input, output, input->Length);
        }

        /// <summary>
        /// Copies into a caller-supplied array, boxing each int into its ValueType slot.
        /// </summary>
        unsafe public static void CopyInt32( DSPL.VecInt32* input, ValueType[] output)
        {
            int length = input->Length;
            // Throws before any write if the native vector is longer than the array's first
            // dimension. Example: Length 3 into an array of 5 fills slots 0 through 2 and leaves
            // slots 3 and 4 as they were.
            if (length > output.GetLength(0))
            {
                throw new IndexOutOfRangeException();
            }
            int count;                
			int j;

			j = 0;
			count = 0;
			while (count < length) 
            {
                output[count] = input->Data[j];
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Allocates a fresh array of exactly the native Length, so no size check is needed, and
        /// boxes each int into it. An empty native vector gives an empty array.
        /// </summary>
        unsafe public static void CopyInt32( DSPL.VecInt32* input, out ValueType[] pOut)
        {
            int length = input->Length;
            pOut = new ValueType[length];

            int count;

            int j;

            j = 0;
            count = 0;
            while (count < length)
            {
                pOut[count] = input->Data[j];
                j = j + 1;
                count = count + 1;
            }
        }

        /// <summary>
        /// Same rule as the ValueType copy, but into a plain uint array with no boxing.
        /// </summary>
        unsafe public static void CopyUInt32( DSPL.VecUInt32* input, uint[] output)
        {
            int length = input->Length;
            if (length > output.GetLength(0))
            {
                throw new IndexOutOfRangeException();
            }
            int count;                
			int j;

			j = 0;
			count = 0;
			while (count < length) 
            {
                output[count] = input->Data[j];
				j = j + 1;
				count = count + 1;
            }
        }

        /// <summary>
        /// Managed-to-native copy of unsigned ints with the same start/length window.
        /// </summary>
        unsafe public static void CopyUInt( UIntArray input, DSPL.VecUInt32* output, int start, int length)
        {
            if (input == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            DSPL.Utility.VecUInt32AssertLength(output, length);
            int stop = start + length;
            int count;
			int j;

			j = start;
			count = 0;
			while (j < stop) 
            {
                output->Data[count] = input[j];
				j = j + 1;
				count = count + 1;
            }
        }

        unsafe public static void CopyUInt( UIntArray input, DSPL.VecUInt32* output)
        {
            CopyUInt(input, output, 0, input.Count);
        }

        /// <summary>
        /// Copies min(n, Length) values from native index 0, after resizing output to that count.
        /// </summary>
        unsafe public static void CopyUInt( DSPL.VecUInt32* input, UIntArray output, int n)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;                
            int outputCount = Math.Min(n, input->Length); 
            output.Count = outputCount;
			
			count = 0;
			while (count < outputCount) 
            {
                output[count] = input->Data[count];
				count = count + 1;
            }
        }

        unsafe public static void CopyUInt( DSPL.VecUInt32* input, UIntArray output)
        {
            CopyUInt(input, output, input->Length);
        }

        /// <summary>
        /// Reads unsigned values and stores them in a signed IntArray, clamped to min(n, Length)
        /// like the other native-to-managed copies.
        /// </summary>
        unsafe public static void CopyUIntToInt( DSPL.VecUInt32* input, IntArray output, int n)
        {
            if (output == null) 
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int count;                
            int outputCount = Math.Min(n, input->Length); 
            output.Count = outputCount;
			
			count = 0;
			while (count < outputCount) 
            {
                // Under the default unchecked context the cast keeps the bits, so 4294967295
                // becomes -1, while values up to int.MaxValue keep their value.
                output[count] = (int)input->Data[count];
				count = count + 1;
            }
        }

        unsafe public static void CopyUIntToInt( DSPL.VecUInt32* input, IntArray output)
        {
            CopyUIntToInt(input, output, input->Length);
        }

        /// <summary>
        /// Folds a fresh native spectrum into spectrumOut in place, point by point, for the first
        /// pointsIn-&gt;Length entries, so spectrumOut must already hold at least that many points.
        /// In the averaging case num counts the traces including the new one.
        /// </summary>
        unsafe public static void CombineSpectrums(int num, DSPL.VecReal32* pointsIn, FloatArray spectrumOut, DetectorType detector)
        {
			int j;
			float currentNum;
			float  outQ;
			decimal inDecimal, outDecimal, correctionFactor, spectrumCombining, decimalNum;

            switch (detector)
            {
                case DetectorType.Rosenfell:
                    {
		            #region Rosenfell


		            currentNum = num;
        		
		            for (j = 0; j < pointsIn->Length; j++) 
                    {
                        // Averaging is done in watts rather than dBm, so both the new and the
                        // stored point are converted first. A NaN or infinite value makes the
                        // float-to-decimal cast throw OverflowException.
                        inDecimal = AmplitudeConverter.convert((decimal)(pointsIn->Data[j]), UnitsType.dBm, UnitsType.W);
        			
			            outDecimal = AmplitudeConverter.convert((decimal)spectrumOut[j], UnitsType.dBm, UnitsType.W);
        			
			            decimalNum = (decimal)currentNum;
			            spectrumCombining = (decimal)(currentNum - 1) * outDecimal;
			            // Running mean: (new + (num-1)*old)/num. Example: with num 2, new 1 W (30
			            // dBm) and old 3 W, (1 + 3)/2 = 2 W, stored back as about 33 dBm. With num
			            // 1 the old value drops out and the new point is copied, while num 0 makes
			            // the decimal division throw DivideByZeroException.
			            correctionFactor = (inDecimal + spectrumCombining)/(decimalNum);
            			
			            outQ = (float)(AmplitudeConverter.convert(correctionFactor, UnitsType.W, UnitsType.dBm));
        			
			            spectrumOut[j] = outQ;
		            }
		            #endregion
                    } // end case DetectorType.Rosenfell:
                    break;

                case DetectorType.Max:
                    {
                        for (j = 0; j < pointsIn->Length; j++)
                        {
                            // Peak hold: each point keeps the larger of the new and stored values,
                            // compared directly in dBm.
                            spectrumOut[j] = Math.Max(pointsIn->Data[j], spectrumOut[j]);
                        }
                    } // end case DetectorType.Max:
                    break;

                case DetectorType.Min:
                    {
                        for (j = 0; j < pointsIn->Length; j++)
                        {
                            // Keeps the smaller value at each point, the mirror of the Max case.
                            spectrumOut[j] = Math.Min(pointsIn->Data[j], spectrumOut[j]);
                        }
                    } // end case DetectorType.Min:
                    break;
                default:
                    // Any other detector asserts in debug builds and leaves spectrumOut unchanged.
                    Debug.Assert(false);
                    break;
            }
        }
    }
}
