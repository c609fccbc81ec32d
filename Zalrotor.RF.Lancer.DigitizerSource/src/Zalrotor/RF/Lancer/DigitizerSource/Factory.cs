/*
 * Creates the single AcqSource for the digitizer source type and sends save and recall requests to
 * that source's DataSource. CreateSource stores the source in m_source, which SaveData,
 * RestoreData, the hardware inventory, CanSaveData and Dispose all read. SaveData and RestoreData
 * cast m_source.DataSrc to DataSource, so CreateSource must run before either. Saving picks a
 * writer from the file extension, and recall reads .wfm files through WfmReader and every other
 * file through RSA6100DataFile.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using System.IO;
    using System.Xml;
    using Beltara.Scope.WaveformIO;
    using Zalrotor.Data;
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Acquisition-source factory of the digitizer source: creates its AcqSource, and saves and
    /// recalls its data (.tiq through the data file, .wfm scope waveforms through the
    /// downconversion path of a live acquisition).
    /// </summary>
    public class Factory : RemotableObject, IAcquisitionSourceFactory, IProvideStatusBar
    {
        /// <summary>
        /// Holds the latest source from CreateSource; Dispose releases it and sets it back to null.
        /// </summary>
        private AcqSource m_source;

        public IAcquisitionSourceInformation[] SupportedSources
        {
            // A new one-element array is built on each read, and CreateSource accepts only this
            // entry's SourceType.
            get { return new IAcquisitionSourceInformation[] { AcqSource.infotype }; }
        }

        /// <summary>
        /// Gets the source this factory created, or null before CreateSource.
        /// </summary>
        public IAcqSource AcquisitionSource
        {
            get { return m_source; }
        }

        public void Initialize(IRSASystem system)
        {
        }

        public void RegisterAnalysis(Identifier analysisId)
        {
        }

        public void UnregisterAnalysis(Identifier analysisId)
        {
        }

        public IAcquisitionSourceInternal CreateSource(string type, Identifier identifier, string initializationParameter)
        {
            // Any other type gets null, and m_source keeps whatever source it already held.
            if (type != AcqSource.infotype.SourceType)
            {
                return null;
            }

            // The initialization parameter goes to the AcqSource constructor unchanged, and the
            // identifier set next is the one CanSaveData compares against.
            m_source = new AcqSource(initializationParameter);
            m_source.SetIdentifier(identifier);
            return m_source;
        }

        public void SetDiagnosticsState(DiagnosticsState state)
        {
        }

        public void Save(string type, XmlWriter writer, SaveSubset saveWhat)
        {
        }

        public void Restore(string type, XmlReader reader, SaveSubset restoreWhat)
        {
        }

        public void Default(string type)
        {
        }

        /// <summary>
        /// Saves the .tiq layout; an export (or a format left to the extension) is written as its
        /// extension says: .csv through the data file's CSV writer, .mat through the VSA file writer.
        /// </summary>
        public void SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            // With the internal format the extension is ignored, so neither .mat nor .csv can
            // match. Example: "run.csv" saved as DataFormat.Internal is still written with
            // SaveFormat.Internal.
            string extension = format == DataFormat.Internal ? null : Path.GetExtension(fileName);
            // The comparison ignores case, so ".MAT" also takes the VSA writer path.
            if (string.Equals(extension, ".mat", StringComparison.OrdinalIgnoreCase))
            {
                // The using block disposes the VSA writer after Save, which is passed
                // SaveFormat.CSV on this path.
                using (VSAFileWriterWrapper vsa = new VSAFileWriterWrapper(fileName))
                {
                    ((DataSource)m_source.DataSrc).Save(vsa, DataFile.SaveFormat.CSV, sources);
                }

                return;
            }

            // Any extension other than .csv, including none, falls back to the internal layout.
            DataFile.SaveFormat saveFormat = string.Equals(extension, ".csv", StringComparison.OrdinalIgnoreCase) ? DataFile.SaveFormat.CSV : DataFile.SaveFormat.Internal;
            RSA6100DataFile df = new RSA6100DataFile();
            df.SetupFile = setupFileName;
            // A failed open throws before Save runs, so no data file is left open.
            if (!df.OpenWrite(fileName, saveFormat))
            {
                throw new ApplicationException("Could not create " + fileName);
            }

            try
            {
                ((DataSource)m_source.DataSrc).Save(df, saveFormat, sources);
            }
            finally
            {
                // Close runs even when Save throws.
                df.Close();
            }
        }

        public void RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            DataSource dataSource = (DataSource)m_source.DataSrc;
            // Only a .wfm extension, in any case, takes the waveform path; every other file is
            // read as a data file.
            if (string.Equals(Path.GetExtension(fileName), ".wfm", StringComparison.OrdinalIgnoreCase))
            {
                using (NormalizedVector vector = WfmReader.Read(fileName))
                {
                    // The record's timestamp is the file's last write time, and the vector is
                    // disposed once Restore returns.
                    dataSource.Restore(vector, new TimeStamp(File.GetLastWriteTime(fileName), 0), sources);
                }

                return;
            }

            RSA6100DataFile df = new RSA6100DataFile();
            if (!df.OpenRead(fileName))
            {
                throw new ApplicationException("Recall of data could not open " + fileName);
            }

            try
            {
                // Recall always reads the internal layout, whatever the file's extension.
                dataSource.Restore(df, DataFile.SaveFormat.Internal, sources);
            }
            finally
            {
                df.Close();
            }
        }

        public object[] GetHWInventoryVersion()
        {
            // Returns the same strings as GetHWInventoryVersionStrings, typed as objects.
            return GetHWInventoryVersionStrings();
        }

        /// <summary>
        /// The digitizer's model and serial number, when a source is connected.
        /// </summary>
        public string[] GetHWInventoryVersionStrings()
        {
            string nomenclature, sn;
            Zalrotor.RF.RSA.Options.OptionMaskWrapper options;
            // The null checks run before GetConfiguration, and any failure yields an empty array
            // rather than null.
            if (m_source == null || m_source.AcqControl == null || !m_source.AcqControl.GetConfiguration(out nomenclature, out sn, out options))
            {
                return new string[0];
            }

            // A single entry joins the digitizer type, nomenclature and serial number with spaces.
            return new string[] { m_source.AcqControl.DigitizerType + " " + nomenclature + " " + sn };
        }

        /// <summary>
        /// The window's status bar: run state, hardware messages, digitizer bandwidth and rate.
        /// </summary>
        public System.Windows.Forms.StatusBar CreateStatusBar(Identifier id)
        {
            return new SourceStatusBar(this, id);
        }

        public bool CanSaveData(Identifier idSource)
        {
            // False until CreateSource has run; after that only the created source's identifier
            // matches.
            return m_source != null && m_source.ID == idSource;
        }

        public override void Dispose()
        {
            // The base is disposed first, then the source.
            base.Dispose();
            if (m_source != null)
            {
                m_source.Dispose();
                m_source = null;
            }
        }
    }
}
