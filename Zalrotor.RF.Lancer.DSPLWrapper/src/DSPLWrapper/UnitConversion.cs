/*
 * Converts power and voltage values between watts, dBm, dBV, volts and peak volts by handing each
 * value to the DSPL routine of the same name; no formula lives here. Every conversion comes in
 * four overloads: a double scalar, a float scalar, and array forms over DoubleArray and
 * FloatArray. Each array form first sets the destination's Count to the source's Count, then walks
 * the source and stores the scalar result at the same index, so the two arrays line up one to one.
 * Array parameters put the destination first and the source second, the reverse of the order in
 * the method name.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;
    /// <summary>
    /// Has no fields and holds no state between calls; every member is static and ends in a DSPL
    /// call.
    /// </summary>
    public class UnitConversion
    {
        /// <summary>
        /// The first argument receives dBm values and the second supplies watts. An empty source
        /// leaves the destination with Count zero and the loop never runs.
        /// </summary>
        public static void Watt2dBm(DoubleArray powerIndBm, DoubleArray powerInWatt)
        {
            // The loop writes indexes 0 to source Count minus 1, so the destination is sized
            // before the first write rather than after.
            powerIndBm.Count = powerInWatt.Count;
            // Element i of the destination depends only on element i of the source. For example, a
            // three-element source gives exactly three scalar calls, writing indexes 0, 1 and 2.
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerIndBm[i] = Watt2dBm(powerInWatt[i]);
            }
        }

        /// <summary>
        /// The DoubleArray overload calls this once per element. Its result, including what comes
        /// back for zero or negative watts, is whatever DSPL.Watt2dBm returns.
        /// </summary>
        public static double Watt2dBm(double powerInWatt)
        {
            return DSPL.Watt2dBm(powerInWatt);
        }

        /// <summary>
        /// Same steps as the DoubleArray form, but each element goes through the float scalar
        /// overload.
        /// </summary>
        public static void Watt2dBm(FloatArray powerIndBm, FloatArray powerInWatt)
        {
            powerIndBm.Count = powerInWatt.Count;
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerIndBm[i] = Watt2dBm(powerInWatt[i]);
            }
        }

        /// <summary>
        /// Returns float with no cast, so this reaches a float overload of DSPL.Watt2dBm rather
        /// than widening to double.
        /// </summary>
        public static float Watt2dBm(float powerInWatt)
        {
            return DSPL.Watt2dBm(powerInWatt);
        }

        /// <summary>
        /// Fills the first array with watts computed from the dBm values in the second, one index
        /// at a time.
        /// </summary>
        public static void dBm2Watt(DoubleArray powerInWatt, DoubleArray powerIndBm)
        {
            powerInWatt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                powerInWatt[i] = dBm2Watt(powerIndBm[i]);
            }
        }

        /// <summary>
        /// Scalar dBm to watt step used by the DoubleArray overload above.
        /// </summary>
        public static double dBm2Watt(double powerIndBm)
        {
            return DSPL.dBm2Watt(powerIndBm);
        }

        /// <summary>
        /// Float counterpart of the array form; the destination is resized to the source Count
        /// before any element is written.
        /// </summary>
        public static void dBm2Watt(FloatArray powerInWatt, FloatArray powerIndBm)
        {
            powerInWatt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                powerInWatt[i] = dBm2Watt(powerIndBm[i]);
            }
        }

        public static float dBm2Watt(float powerIndBm)
        {
            return DSPL.dBm2Watt(powerIndBm);
        }

        /// <summary>
        /// The destination takes dBm and the source holds volts. The volt-to-dBm relation,
        /// including any reference impedance, is the one DSPL.Volt2dBm applies.
        /// </summary>
        public static void Volt2dBm(DoubleArray powerIndBm, DoubleArray voltageInVolt)
        {
            powerIndBm.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBm[i] = Volt2dBm(voltageInVolt[i]);
            }
        }

        /// <summary>
        /// Scalar volt to dBm step, called once per element by both array forms.
        /// </summary>
        public static double Volt2dBm(double voltageInVolt)
        {
            return DSPL.Volt2dBm(voltageInVolt);
        }

        public static void Volt2dBm(FloatArray powerIndBm, FloatArray voltageInVolt)
        {
            powerIndBm.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBm[i] = Volt2dBm(voltageInVolt[i]);
            }
        }

        public static float Volt2dBm(float voltageInVolt)
        {
            return DSPL.Volt2dBm(voltageInVolt);
        }

        /// <summary>
        /// Fills the first array with volts from the dBm values in the second; it maps in the
        /// opposite direction to Volt2dBm.
        /// </summary>
        public static void dBm2Volt(DoubleArray voltageInVolt, DoubleArray powerIndBm)
        {
            voltageInVolt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                voltageInVolt[i] = dBm2Volt(powerIndBm[i]);
            }
        }

        /// <summary>
        /// The dBm to volt result for one value is whatever DSPL.dBm2Volt returns.
        /// </summary>
        public static double dBm2Volt(double powerIndBm)
        {
            return DSPL.dBm2Volt(powerIndBm);
        }

        public static void dBm2Volt(FloatArray voltageInVolt, FloatArray powerIndBm)
        {
            voltageInVolt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                voltageInVolt[i] = dBm2Volt(powerIndBm[i]);
            }
        }

        public static float dBm2Volt(float powerIndBm)
        {
            return DSPL.dBm2Volt(powerIndBm);
        }

        /// <summary>
        /// Kept apart from Volt2dBm and backed by its own DSPL routine, so a peak voltage and a
        /// plain voltage go through different functions; passing one kind of input to the other
        /// method gives a different result.
        /// </summary>
        public static void PeakVolt2dBm(DoubleArray powerIndBm, DoubleArray voltageInVolt)
        {
            powerIndBm.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBm[i] = PeakVolt2dBm(voltageInVolt[i]);
            }
        }

        /// <summary>
        /// Scalar peak volt to dBm step used by both array forms.
        /// </summary>
        public static double PeakVolt2dBm(double voltageInVolt)
        {
            return DSPL.PeakVolt2dBm(voltageInVolt);
        }

        public static void PeakVolt2dBm(FloatArray powerIndBm, FloatArray voltageInVolt)
        {
            powerIndBm.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBm[i] = PeakVolt2dBm(voltageInVolt[i]);
            }
        }

        public static float PeakVolt2dBm(float voltageInVolt)
        {
            return DSPL.PeakVolt2dBm(voltageInVolt);
        }

        /// <summary>
        /// Fills the first array with peak volts from the dBm values in the second; the blank line
        /// before the closing brace has no effect.
        /// </summary>
        public static void dBm2PeakVolt(DoubleArray voltageInVolt, DoubleArray powerIndBm)
        {
            voltageInVolt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                voltageInVolt[i] = dBm2PeakVolt(powerIndBm[i]);
            }

        }

        /// <summary>
        /// The dBm to peak volt result for one value comes from DSPL.dBm2PeakVolt.
        /// </summary>
        public static double dBm2PeakVolt(double powerIndBm)
        {
            return DSPL.dBm2PeakVolt(powerIndBm);
        }

        public static void dBm2PeakVolt(FloatArray voltageInVolt, FloatArray powerIndBm)
        {
            voltageInVolt.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                voltageInVolt[i] = dBm2PeakVolt(powerIndBm[i]);
            }
        }

        public static float dBm2PeakVolt(float powerIndBm)
        {
            return DSPL.dBm2PeakVolt(powerIndBm);
        }

        /// <summary>
        /// The destination parameter is named voltageInWatt but receives the result of Volt2Watt
        /// for each source voltage.
        /// </summary>
        public static void Volt2Watt(DoubleArray voltageInWatt, DoubleArray voltageInVolt)
        {
            voltageInWatt.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                voltageInWatt[i] = Volt2Watt(voltageInVolt[i]);
            }
        }

        /// <summary>
        /// Scalar volt to watt step; both array forms call it once per element.
        /// </summary>
        public static double Volt2Watt(double voltageInVolt)
        {
            return DSPL.Volt2Watt(voltageInVolt);
        }

        public static void Volt2Watt(FloatArray voltageInWatt, FloatArray voltageInVolt)
        {
            voltageInWatt.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                voltageInWatt[i] = Volt2Watt(voltageInVolt[i]);
            }
        }

        public static float Volt2Watt(float voltageInVolt)
        {
            return DSPL.Volt2Watt(voltageInVolt);
        }

        /// <summary>
        /// Scalar Watt2Volt is declared before its array forms; the order of the overloads has no
        /// effect on which one a call picks.
        /// </summary>
        public static double Watt2Volt(double powerInWatt)
        {
            return DSPL.Watt2Volt(powerInWatt);
        }

        /// <summary>
        /// powerInVolt is the destination and receives Watt2Volt of each watt value in powerInWatt.
        /// </summary>
        public static void Watt2Volt(DoubleArray powerInVolt, DoubleArray powerInWatt)
        {
            powerInVolt.Count = powerInWatt.Count;
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerInVolt[i] = Watt2Volt(powerInWatt[i]);
            }
        }

        public static float Watt2Volt(float powerInWatt)
        {
            return DSPL.Watt2Volt(powerInWatt);
        }

        public static void Watt2Volt(FloatArray powerInVolt, FloatArray powerInWatt)
        {
            powerInVolt.Count = powerInWatt.Count;
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerInVolt[i] = Watt2Volt(powerInWatt[i]);
            }
        }

        /// <summary>
        /// Fills the first array with dBV values computed from the dBm values in the second.
        /// </summary>
        public static void dBm2dBV(DoubleArray powerIndBV, DoubleArray powerIndBm)
        {
            powerIndBV.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                powerIndBV[i] = dBm2dBV(powerIndBm[i]);
            }
        }

        /// <summary>
        /// A dB to dB conversion: for one value the result is whatever DSPL.dBm2dBV returns.
        /// </summary>
        public static double dBm2dBV(double powerIndBm)
        {
            return DSPL.dBm2dBV(powerIndBm);
        }

        public static void dBm2dBV(FloatArray powerIndBV, FloatArray powerIndBm)
        {
            powerIndBV.Count = powerIndBm.Count;
            for (int i = 0; i < powerIndBm.Count; i++)
            {
                powerIndBV[i] = dBm2dBV(powerIndBm[i]);
            }
        }

        public static float dBm2dBV(float powerIndBm)
        {
            return DSPL.dBm2dBV(powerIndBm);
        }


        /// <summary>
        /// Fills the first array with dBm values from the dBV values in the second; it maps in the
        /// opposite direction to dBm2dBV.
        /// </summary>
        public static void dBV2dBm(DoubleArray powerIndBm, DoubleArray powerIndBV)
        {
            powerIndBm.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                powerIndBm[i] = dBV2dBm(powerIndBV[i]);
            }
        }

        /// <summary>
        /// Scalar dBV to dBm step, called once per element by both array forms.
        /// </summary>
        public static double dBV2dBm(double powerIndBV)
        {
            return DSPL.dBV2dBm(powerIndBV);
        }

        public static void dBV2dBm(FloatArray powerIndBm, FloatArray powerIndBV)
        {
            powerIndBm.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                powerIndBm[i] = dBV2dBm(powerIndBV[i]);
            }
        }

        public static float dBV2dBm(float powerIndBV)
        {
            return DSPL.dBV2dBm(powerIndBV);
        }
        /// <summary>
        /// Fills the first array with volts from the dBV values in the second.
        /// </summary>
        public static void dBV2Volt(DoubleArray voltageInVolt, DoubleArray powerIndBV)
        {
            voltageInVolt.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                voltageInVolt[i] = dBV2Volt(powerIndBV[i]);
            }
        }

        /// <summary>
        /// The dBV to volt result for one value comes from DSPL.dBV2Volt.
        /// </summary>
        public static double dBV2Volt(double powerIndBV)
        {
            return DSPL.dBV2Volt(powerIndBV);
        }

        public static void dBV2Volt(FloatArray voltageInVolt, FloatArray powerIndBV)
        {
            voltageInVolt.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                voltageInVolt[i] = dBV2Volt(powerIndBV[i]);
            }
        }

        public static float dBV2Volt(float powerIndBV)
        {
            return DSPL.dBV2Volt(powerIndBV);
        }

        /// <summary>
        /// Fills the first array with dBV values from the volts in the second; an empty source
        /// gives an empty destination.
        /// </summary>
        public static void Volt2dBV(DoubleArray powerIndBV, DoubleArray voltageInVolt)
        {
            powerIndBV.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBV[i] = Volt2dBV(voltageInVolt[i]);
            }
        }

        /// <summary>
        /// Scalar volt to dBV step used by both array forms.
        /// </summary>
        public static double Volt2dBV(double voltageInVolt)
        {
            return DSPL.Volt2dBV(voltageInVolt);
        }

        public static void Volt2dBV(FloatArray powerIndBV, FloatArray voltageInVolt)
        {
            powerIndBV.Count = voltageInVolt.Count;
            for (int i = 0; i < voltageInVolt.Count; i++)
            {
                powerIndBV[i] = Volt2dBV(voltageInVolt[i]);
            }
        }

        public static float Volt2dBV(float voltageInVolt)
        {
            return DSPL.Volt2dBV(voltageInVolt);
        }

        /// <summary>
        /// Fills the first array with watts from the dBV values in the second.
        /// </summary>
        public static void dBV2Watt(DoubleArray powerInWatt, DoubleArray powerIndBV)
        {
            powerInWatt.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                powerInWatt[i] = dBV2Watt(powerIndBV[i]);
            }
        }

        /// <summary>
        /// The dBV to watt result for one value comes from DSPL.dBV2Watt.
        /// </summary>
        public static double dBV2Watt(double powerIndBV)
        {
            return DSPL.dBV2Watt(powerIndBV);
        }

        public static void dBV2Watt(FloatArray powerInWatt, FloatArray powerIndBV)
        {
            powerInWatt.Count = powerIndBV.Count;
            for (int i = 0; i < powerIndBV.Count; i++)
            {
                powerInWatt[i] = dBV2Watt(powerIndBV[i]);
            }
        }

        public static float dBV2Watt(float powerIndBV)
        {
            return DSPL.dBV2Watt(powerIndBV);
        }

        /// <summary>
        /// Fills the first array with dBV values from the watts in the second.
        /// </summary>
        public static void Watt2dBV(DoubleArray powerIndBV, DoubleArray powerInWatt)
        {
            powerIndBV.Count = powerInWatt.Count;
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerIndBV[i] = Watt2dBV(powerInWatt[i]);
            }
        }

        /// <summary>
        /// Scalar watt to dBV step; the float form below reaches the float overload of
        /// DSPL.Watt2dBV instead.
        /// </summary>
        public static double Watt2dBV(double powerInWatt)
        {
            return DSPL.Watt2dBV(powerInWatt);
        }

        public static void Watt2dBV(FloatArray powerIndBV, FloatArray powerInWatt)
        {
            powerIndBV.Count = powerInWatt.Count;
            for (int i = 0; i < powerInWatt.Count; i++)
            {
                powerIndBV[i] = Watt2dBV(powerInWatt[i]);
            }
        }

        public static float Watt2dBV(float powerInWatt)
        {
            return DSPL.Watt2dBV(powerInWatt);
        }
    }
}
