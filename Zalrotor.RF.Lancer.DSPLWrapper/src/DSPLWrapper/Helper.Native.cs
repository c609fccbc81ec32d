using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Copies between DSPL vectors and managed arrays that the wrapper files call besides those in Helper.cs.
    /// </summary>
    public partial class Helper
    {
        /// <summary>Address of element i of a native float vector.</summary>
        unsafe public static float* p(DSPL.VecReal32* input, int i)
        {
            return input->Data + i;
        }

        /// <summary>Copies min(n, native Length) samples from input[start] on into output[0..], resizing output.</summary>
        unsafe public static void CopyIQ32(DSPL.VecCplx32* input, IQArray output, int n, int start)
        {
            if (output == null)
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int outputCount = Math.Min(n, input->Length);
            output.Count = outputCount;
            IQ iq;
            for (int count = 0; count < outputCount; count++)
            {
                iq.I = input->I[start + count];
                iq.Q = input->Q[start + count];
                output[count] = iq;
            }
        }

        unsafe public static void CopyIQ64(DSPL.VecCplx64* input, IQDoubleArray output, int n)
        {
            if (output == null)
            {
                Debug.Assert(false);
                throw new ArgumentNullException();
            }
            int outputCount = Math.Min(n, input->Length);
            output.Count = outputCount;
            IQDouble iq = new IQDouble();
            for (int count = 0; count < outputCount; count++)
            {
                iq.I = input->I[count];
                iq.Q = input->Q[count];
                output[count] = iq;
            }
        }

        unsafe public static void CopyFloat(DSPL.VecReal32* input, FloatArray output, int n)
        {
            CopyFloat(input, output, 0, n);
        }
    }
}
