/*
 * Writes a small .tiq file through RSA6100DataFile and reads it back. WriteTiq fills header 0 with
 * the sampling frequency, the sample count, IQ Int32 samples, the scaling, one data set and the
 * product-specific elements, then writes the interleaved I/Q integers. The round-trip test checks
 * that the header values and every sample come back unchanged. The other test renames one header
 * element in the written bytes and expects reading the header to throw, while opening the file
 * still succeeds.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using Xunit;
using Zalrotor.Data;

namespace Lancer.Tests
{
    public class DataFileTests
    {
        /// <summary>
        /// Product-specific elements that WriteTiq adds next to Frequency and ReferenceLevel, each
        /// with the value "0" and no units.
        /// </summary>
        private static readonly string[] s_required =
        {
            "Source", "SerialNumber", "FirmwareVersion", "OptionKey", "AcquisitionBandwidth", "MaxBoardSpan",
            "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength",
            "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status"
        };

        internal static string WriteTiq(string path, double centerFrequency, double samplingFrequency, double referenceLevel, int[] iq)
        {
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                Assert.True(file.OpenWrite(path, DataFile.SaveFormat.Internal));
                // Header 0 is filled in before any samples are written.
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = samplingFrequency;
                header.NumberSamples = iq.Length / 2;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                header.Scaling = 1e-6;
                header.ProductSpecificIdentifer = "Test";
                header.AddDataSet(new DataSetHeader(0M, 0M, -1, -1, 0));
                header.AddProductSpecificElement("Frequency", centerFrequency, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", referenceLevel, Units.dBm);
                foreach (string name in s_required)
                {
                    header.AddProductSpecificElement(name, "0", Units.None);
                }
                // The count returned by WriteSamples is in ints, not in I/Q pairs.
                Assert.Equal(iq.Length, file.WriteSamples(iq, 0, iq.Length));
            }
            return path;
        }

        [Fact]
        public void TiqFileRoundTripsHeaderAndSamples()
        {
            int[] iq = new int[200];
            for (int i = 0; i < iq.Length; i++)
            {
                // The signs alternate and the values grow with the index (0, -1000, 2000, -3000 …
                // -199000), so a swapped I/Q order or a lost sign fails the compare below.
                iq[i] = (i % 2 == 0 ? 1 : -1) * i * 1000;
            }
            string path = WriteTiq(Path.Combine(Path.GetTempPath(), "roundtrip.tiq"), 1.5e9, 25e6, -20, iq);

            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                Assert.True(file.OpenRead(path));
                DataSetsHeader header = file.GetDataSetsHeader(0);
                double frequency, referenceLevel;
                Units units;
                Assert.True(header.GetProductSpecificElement("Frequency", out frequency, out units));
                Assert.True(header.GetProductSpecificElement("ReferenceLevel", out referenceLevel, out units));
                Assert.Equal(1.5e9, frequency);
                Assert.Equal(-20, referenceLevel);
                Assert.Equal(25e6, header.SamplingFrequency);
                // 200 ints are 100 I/Q samples.
                Assert.Equal(100, header.NumberSamples);
                Assert.Equal(DataSamplesType.IQ, header.SampleType);
                int[] read = new int[iq.Length];
                Assert.Equal(iq.Length, file.ReadSamples(read, 0, read.Length));
                Assert.Equal(iq, read);
            }
        }

        [Fact]
        public void HeaderThatDoesNotValidateIsRefused()
        {
            string path = WriteTiq(Path.Combine(Path.GetTempPath(), "broken.tiq"), 1e9, 1e6, 0, new int[20]);
            // Rename an element of the header without changing its length, so the offsets stay right.
            byte[] bytes = File.ReadAllBytes(path);
            // "Scaling>" occurs in both the opening and the closing tag, so the XML stays well
            // formed but carries an element name the header reader must refuse.
            string text = Encoding.ASCII.GetString(bytes).Replace("Scaling>", "Scalinx>");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(text));

            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                // Opening must still succeed; the failure is expected only when the header is
                // parsed.
                Assert.True(file.OpenRead(path));
                Assert.ThrowsAny<Exception>(() => file.GetDataSetsHeader(0));
            }
        }
    }
}
