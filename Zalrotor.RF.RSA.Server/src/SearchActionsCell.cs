/*
 * Holds the settings for what happens when a search finds matches, as child cells of one composite
 * tied to one analysis: beep, stop by clearing the Run parameter, save data, save traces and save
 * a screen picture. PerformActions does anything only when at least one search result has matches.
 * It reads all five flags in one transaction and then runs the enabled actions in a fixed order.
 * Each of the three save actions first checks that Run is still true, and stop comes last, so
 * saves for the same search happen before Run is cleared.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class SearchActionsCell : CompositeCell, ISearchActions
    {
        #region Constructors
        public SearchActionsCell(InstrumentStateDatabase db, string name, Identifier analysisId)
            : base(db, name)
        {
            // Used to look up the system parameters, the file filters and the targets of each
            // save.
            m_analysisId = analysisId;
            CreateChildren();
        }
        #endregion

        #region Methods and Properties

        public override void CreateChildren()
        {
            base.CreateChildren();
            // All five action flags start false, so a new cell performs no action.
            m_beep = new BooleanCell(this.ISDB, "beep", false, false);
            AddChild(m_beep);

            m_stop = new BooleanCell(this.ISDB, "stop", false, false);
            AddChild(m_stop);

            m_saveData = new BooleanCell(this.ISDB, "saveData", false, false);
            AddChild(m_saveData);

            m_saveTrace = new BooleanCell(this.ISDB, "saveTrace", false, false);
            AddChild(m_saveTrace);

            m_savePicture = new BooleanCell(this.ISDB, "savePic", false, false);
            AddChild(m_savePicture);

            // Derived from file filters rather than set by the user, so it is neither saved nor
            // reset to defaults; AvailableSaveDataFormats fills it on first read.
            m_availSaveDataFormats = new StringArrayCell(ISDB, "availDataF", null, null);
            m_availSaveDataFormats.Savable = false;
            m_availSaveDataFormats.Defaultable = false;
            AddChild(m_availSaveDataFormats);

            // An index into AvailableSaveDataFormats, starting at the first format.
            m_selSaveDataFormat = new NumericCell(ISDB, "selDataF", 0m, 0m);
            AddChild(m_selSaveDataFormat);

            m_selSavePictureFormat = new EnumCell<ImageFileFormat>(ISDB, "selPixF", ImageFileFormat.Bmp, ImageFileFormat.Bmp);
            AddChild(m_selSavePictureFormat);
        }

        #region ISearchActions Members

        /// <summary>
        /// Takes the primary source filter in file-dialog form, where descriptions and patterns
        /// alternate between '|' separators, and keeps each pattern without its leading '*' and '.'
        /// characters. Example: "|Text|*.txt|Comma|*.csv" becomes "TEXT|*.TXT|COMMA|*.CSV", and the
        /// odd entries give "TXT" and "CSV".
        /// </summary>
        private string[] GetAvailableDataFormats()
        {
            List<string> list = new List<string>();
            string sourceFilter = FileExtensions.GetPrimarySourceFilter(RSASystem.System, m_analysisId, false);
            sourceFilter = sourceFilter.TrimStart('|').ToUpper();
            string[] splitString = sourceFilter.Split('|');
            for (int i = 1; i < splitString.Length; i += 2)
            {
                list.Add(splitString[i].TrimStart('*', '.'));
            }
            return list.ToArray();
        }

        /// <summary>
        /// A null array, or results with no matches, leave every action unperformed.
        /// </summary>
        public void PerformActions(ISearchResult[] matches)
        {
            bool suppressedFound = false;
            if (matches != null)
            {
                foreach (ISearchResult i in matches)
                {
                    if (i.Matches != null && i.Matches.Length > 0)
                    {
                        suppressedFound = true;
                        break;
                    }
                }
            }
            if (suppressedFound)
            {
                bool saveData;
                bool saveTrace;
                bool savePicture;
                bool beep;
                bool stop;
                // All five flags are read in one transaction, so the actions use one consistent
                // set of settings.
                using (ISDB.BeginImplicitTransaction())
                {
                    saveData = m_saveData.Value;
                    saveTrace = m_saveTrace.Value;
                    savePicture = m_savePicture.Value;
                    beep = m_beep.Value;
                    stop = m_stop.Value;
                }

                if (saveData)
                {
                    SaveDataAction(matches);
                }
                if (saveTrace)
                {
                    SaveTraceAction(matches);
                }
                if (savePicture)
                {
                    SavePictureAction(matches);
                }
                if (beep)
                {
                    BeepAction(matches);
                }
                // Stop runs last: each save action requires Run to be true, so stopping earlier
                // would make them skip their work.
                if (stop)
                {
                    StopAction(matches);
                }
            }
        }

        public IBooleanParameter Beep
        {
            get { return m_beep; }
        }

        public IBooleanParameter Stop
        {
            get { return m_stop; }
        }

        public IBooleanParameter SaveData
        {
            get { return m_saveData; }
        }

        public IArrayParameter<string> AvailableSaveDataFormats
        {
            get 
            {
                // Filled on first access and kept afterwards; an empty filter list leaves the cell
                // empty, so the lookup is repeated on each access.
                if (m_availSaveDataFormats.Count == 0)
                {
                    m_availSaveDataFormats.SetValue(GetAvailableDataFormats());
                } 
                return m_availSaveDataFormats; 
            }
        }

        public INumericParameter SelectedSaveDataFormat
        {
            get { return m_selSaveDataFormat; }
        }

        public IBooleanParameter SaveTrace
        {
            get { return m_saveTrace; }
        }

        public IBooleanParameter SavePicture
        {
            get { return m_savePicture; }
        }

        public IEnumParameter<ImageFileFormat> SavePictureFormat
        {
            get { return m_selSavePictureFormat; }
        }

        #endregion Methods

        #region Action Methods

        private void BeepAction(ISearchResult[] matches)
        {
            Console.Beep();
        }

        private void StopAction(ISearchResult[] matches)
        {
            SystemParameters.Run.Value = false;
        }

        private void SaveDataAction(ISearchResult[] matches)
        {
            if (SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.SaveAcquisitionData;
                // AvailableSaveDataFormats doesn't include the period in the extension
                int filterIndex = (int)m_selSaveDataFormat.ValueDecimal;
                // An index at or past the end of the format list skips the save.
                if (filterIndex < AvailableSaveDataFormats.Count)
                {
                    string file = FileNames.GenerateSaveFilename(m_analysisId, null, null, 
                        AvailableSaveDataFormats[filterIndex], true);
                    // Always save all columns
                    RSASystem.System.SaveData(file, true, 
                        Shared.DataFormat.Export, m_analysisId, 
                        new SourceRecordsetRange[0]);
                }
            }
        }

        private void SaveTraceAction(ISearchResult[] matches)
        {
            if (SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.SaveTrace;
                if (matches != null)
                {
                    foreach (ISearchResult i in matches)
                    {
                        // Only waveform sources with at least one match are saved, each to its own
                        // file named from its measurement.
                        if (i.Source.TypeOfResult == ResultType.Waveform && i.Matches != null && i.Matches.Length > 0)
                        {
                            string file = FileNames.GenerateSaveFilename(m_analysisId, i.Source.MeasurementId);
                            // Save just that triggered trace
                            RSASystem.System.Save(file, SaveSubset.SelectedTrace, 
                                m_analysisId, i.Source);
                        }
                    }
                }
            }
        }
        
        private void SavePictureAction(ISearchResult[] matches)
        {
            if (SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.ExportScreenDump;
                // The name of the selected picture format is passed as the file extension.
                string file = FileNames.GenerateSaveFilename(m_analysisId, null, null, m_selSavePictureFormat.Value.ToString(), true);
                RSASystem.System.Save(file, SaveSubset.Screen, m_analysisId);
            }
        }
        #endregion

        /// <summary>
        /// Looked up once from the analysis instance and cached in m_systemParameters.
        /// </summary>
        private IAnalysisParameters SystemParameters
        {
            get
            {
                if (m_systemParameters == null)
                {
                    IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_analysisId);
                    m_systemParameters = analysis.SystemParameters;
                }
                return m_systemParameters;
            }
        }
        #endregion

        #region Members
        Identifier m_analysisId;
        IAnalysisParameters m_systemParameters;
        BooleanCell m_beep;
        BooleanCell m_stop;
        BooleanCell m_saveData;
        StringArrayCell m_availSaveDataFormats;
        NumericCell m_selSaveDataFormat;
        BooleanCell m_saveTrace;
        BooleanCell m_savePicture;
        EnumCell<ImageFileFormat> m_selSavePictureFormat;
        #endregion
    }
}
