/*
 * Exposes a summary of captured acquisitions as a composite cell whose children hold the latest
 * and oldest acquisition and fast-frame numbers, the acquisition and fast-frame counts, a
 * fast-frame flag and an acquisition settings array. The record-set collection and a settings
 * callback arrive through write-only properties. RefreshInformation copies from them into the
 * children inside one implicit transaction, or writes empty values when the enabled cell is false.
 * A refresh runs when RecordSets is assigned, on Clear and Refresh, after the system raises
 * DataRestoreComplete, and when reanalysis leaves the Disabled state. The lookup methods pass
 * through to the collection and return fixed fallbacks while it is unset.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using System.Collections.Generic;

    using System.Xml;

    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;

    public class AcquisitionHistoryCell : CompositeCell, IProvideAcquisitionHistory
    {
        /// <summary>
        /// Gates RefreshInformation: while false the children get empty values rather than data
        /// from the record sets. It starts false and this class only reads it.
        /// </summary>
        private BooleanCell m_enabled;
        private NumericCell m_latestAcqId;
        private NumericCell m_oldestAcqId;
        private NumericCell m_latestFrameId;
        private NumericCell m_oldestFrameId;
        private NumericCell m_numberAcqs;
        private NumericCell m_numFastFrames;
        private BooleanCell m_fastFrameEnabled;

        private AcqInfoArray m_acqInfo;

        /// <summary>
        /// Null until RecordSets is assigned; every member except Clear checks it and falls back to
        /// default values when it is null.
        /// </summary>
        private IRecordSetCollection m_recordSets;
        private ISourceSettings m_settings;
        /// <summary>
        /// Last reanalysis state seen by Update, kept so Update can tell when the setting moves out
        /// of Disabled.
        /// </summary>
        private ReanalysisState m_reanalysisState;
        /// <summary>
        /// Optional callback that supplies the settings array copied into acqInfo on each enabled
        /// refresh.
        /// </summary>
        private GetSettingsDelegate m_getSettings;

        /// <summary>
        /// m_settings is stored before the children are built because CreateDependencies and Update
        /// read it later.
        /// </summary>
        public AcquisitionHistoryCell(InstrumentStateDatabase db, string name, ISourceSettings settings)
            : base(db, name)
        {
            m_settings = settings;

            // Must, must, must call this!!!
            using (ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        public IBooleanParameter Enabled
        {
            get
            {
                return m_enabled;
            }
        }

        public INumericParameter LatestAcquisitionID
        {
            get
            {
                return m_latestAcqId;
            }
        }

        public INumericParameter OldestAcquisitionID
        {
            get
            {
                return m_oldestAcqId;
            }
        }

        public INumericParameter LatestFrameID
        {
            get
            {
                return m_latestFrameId;
            }
        }

        public INumericParameter OldestFrameId
        {
            get
            {
                return m_oldestFrameId;
            }
        }

        public INumericParameter NumberAcquisitions
        {
            get
            {
                return m_numberAcqs;
            }
        }

        public INumericParameter NumberFastFramesPerAcquisition
        {
            get
            {
                return m_numFastFrames;
            }
        }

        public IBooleanParameter FastFrameEnabled
        {
            get
            {
                return m_fastFrameEnabled;
            }

            set
            {
                // The as cast stores null for any parameter that is not a BooleanCell, and the new
                // cell is not added as a child here.
                m_fastFrameEnabled = value as BooleanCell;
            }
        }

        public IArrayParameter<Setting> AcqSettingsInfo
        {
            get
            {
                return m_acqInfo;
            }
        }

        /// <summary>
        /// Outputs start as -1 for counts and ids and 0 for record-set bounds, and callers get
        /// these unchanged when no collection is assigned. The collection takes its out arguments
        /// in a different order from this method: acquisition id comes second and the fast-frame
        /// record id third.
        /// </summary>
        public void GetAcquisitionInformation(int recordSetId, out int numberFastFrames, out int firstRecordSetId, out int lastRecordSetId, out int fastFrameRecordId, out int acquisitionId)
        {
            numberFastFrames = -1;
            firstRecordSetId = 0;
            lastRecordSetId = 0;
            fastFrameRecordId = -1;
            acquisitionId = -1;

            if (m_recordSets != null)
            {
                m_recordSets.GetRecordSetInformation(recordSetId, out numberFastFrames, out acquisitionId, out fastFrameRecordId, out firstRecordSetId, out lastRecordSetId);
            }
        }

        /// <summary>
        /// Returns -1 when no collection is assigned; otherwise it returns the collection's answer
        /// for the requested WhichRecordSetId mode.
        /// </summary>
        public int GetRecordSetId(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which)
        {
            int id = -1;
            if (m_recordSets != null)
            {
                id = m_recordSets.GetRecordSetId(acquisitionId, fastFrameRecordId, which);
            }

            return id;
        }

        /// <summary>
        /// Resolves the record set by Exact match, then reads the timestamp of its latest record.
        /// TimeStamp.Invalid comes back when there is no collection, no record set or no record.
        /// </summary>
        public TimeStamp GetTimestamp(int acquisitionId, int fastFrameRecordId)
        {
            TimeStamp stamp = TimeStamp.Invalid;
            if (m_recordSets != null)
            {
                int id = GetRecordSetId(acquisitionId, fastFrameRecordId, WhichRecordSetId.Exact);
                IRecord record = GetRecord(m_recordSets.GetRecordSet(id));
                if (record != null)
                {
                    stamp = record.Timestamp;
                }
            }

            return stamp;
        }

        /// <summary>
        /// Expects RecordSets to have been assigned, since m_recordSets is used here without a null
        /// check; the refresh then republishes values from the emptied collection.
        /// </summary>
        public void Clear()
        {
            m_recordSets.Clear();
            RefreshInformation();
        }

        public void Refresh()
        {
            RefreshInformation();
        }

        /// <summary>
        /// Assigning refreshes at once so the children match the new collection. Assigning null
        /// leaves the children with their previous values, because RefreshInformation does nothing
        /// without a collection.
        /// </summary>
        public IRecordSetCollection RecordSets
        {
            set
            {
                m_recordSets = value;
                RefreshInformation();
            }
        }

        public GetSettingsDelegate GetSettings
        {
            set
            {
                m_getSettings = value;
            }
        }

        /// <summary>
        /// Every child created here is neither saved nor defaulted. The constructed defaults differ
        /// from the disabled-state values RefreshInformation writes: frame ids start at 0 but are
        /// reset to -1, and numFF starts at -1 but is reset to 0.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_enabled = new BooleanCell(ISDB, "enabled", false, false);
            m_enabled.Savable = false;
            m_enabled.Defaultable = false;
            AddChild(m_enabled);

            m_latestAcqId = new NumericCell(ISDB, "latest", 0, 0);
            m_latestAcqId.Savable = false;
            m_latestAcqId.Defaultable = false;
            m_latestAcqId.IntegerMode = true;
            AddChild(m_latestAcqId);

            m_oldestAcqId = new NumericCell(ISDB, "oldest", 0, 0);
            m_oldestAcqId.Savable = false;
            m_oldestAcqId.Defaultable = false;
            m_oldestAcqId.IntegerMode = true;
            AddChild(m_oldestAcqId);

            m_latestFrameId = new NumericCell(ISDB, "latestF", 0, 0);
            m_latestFrameId.Savable = false;
            m_latestFrameId.Defaultable = false;
            m_latestFrameId.IntegerMode = true;
            AddChild(m_latestFrameId);

            m_oldestFrameId = new NumericCell(ISDB, "oldestF", 0, 0);
            m_oldestFrameId.Savable = false;
            m_oldestFrameId.Defaultable = false;
            m_oldestFrameId.IntegerMode = true;
            AddChild(m_oldestFrameId);

            // Don't save number of acquisitions because we are always restoring with no acquisitions captured.
            m_numberAcqs = new NumericCell(ISDB, "numAcqs", 0, 0);
            m_numberAcqs.Savable = false;
            m_numberAcqs.Defaultable = false;
            m_numberAcqs.IntegerMode = true;
            m_numberAcqs.AlwaysChanged = true;
            AddChild(m_numberAcqs);

            // Don't save number of fast frame acquisitions because we are always restoring with no acquisitions captured.
            m_numFastFrames = new NumericCell(ISDB, "numFF", -1, -1);
            m_numFastFrames.Savable = false;
            m_numFastFrames.Defaultable = false;
            m_numFastFrames.IntegerMode = true;
            m_numFastFrames.AlwaysChanged = true;
            AddChild(m_numFastFrames);

            m_fastFrameEnabled = new BooleanCell(ISDB, "ffEnable", false, false);
            m_fastFrameEnabled.Savable = false;
            m_fastFrameEnabled.Defaultable = false;
            // Read-only to clients, and RefreshInformation never writes it either.
            m_fastFrameEnabled.ReadOnly = true;
            AddChild(m_fastFrameEnabled);

            // The same empty array serves as both the initial and the default value of acqInfo.
            RSAArray<Setting> defaultSettings = new RSAArray<Setting>();
            m_acqInfo = new AcqInfoArray(ISDB, "acqInfo", defaultSettings);
            m_acqInfo.Savable = false;
            m_acqInfo.Defaultable = false;
            AddChild(m_acqInfo);
        }

        /// <summary>
        /// The reanalysis dependency is only made when settings were supplied. The
        /// DataRestoreComplete subscription is on the system-wide object and is removed again in
        /// Dispose.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            if (m_settings != null)
            {
                MakeDependentOn(m_settings.Reanalysis);
            }

            RSASystem.System.DataRestoreComplete += new DataRestoreCompleteDelegate(OnDataRestoreComplete);
        }

        public override void Update()
        {
            base.Update();
            // Refreshes only on the transition from Disabled to any other state. For example,
            // Disabled to another value refreshes, while a change back to Disabled just records
            // the new state.
            if (ISDB.ParameterChangeReasonIncludes(m_settings.Reanalysis, ChangeReason.ValueChanged))
            {
                if (m_reanalysisState == ReanalysisState.Disabled && m_settings.Reanalysis.Value != ReanalysisState.Disabled)
                {
                    RefreshInformation();
                }

                m_reanalysisState = m_settings.Reanalysis.Value;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // A fresh delegate for the same method on the same instance compares equal to the one
            // added in CreateDependencies, so this unsubscribes it.
            RSASystem.System.DataRestoreComplete -= new DataRestoreCompleteDelegate(OnDataRestoreComplete);
        }

        private void OnDataRestoreComplete(Identifier[] sourcesRestored)
        {
            RefreshInformation();
        }

        /// <summary>
        /// Does nothing while no collection is assigned. When enabled, it reads the latest and
        /// oldest record sets and the counts first, then writes all children inside one implicit
        /// transaction.
        /// </summary>
        private void RefreshInformation()
        {
            if (m_recordSets != null)
            {
                if (m_enabled.Value == true)
                {
                    IRecordSet latestRecordSet = m_recordSets.GetLatestRecordSet();
                    // FirstRecordSet is used as the id of the oldest record set the collection
                    // holds.
                    IRecordSet oldestRecordSet = m_recordSets.GetRecordSet(m_recordSets.FirstRecordSet);

                    int numAcqs;
                    int numFastFrames;
                    GetInfo(out numAcqs, out numFastFrames);

                    using (ISDB.BeginImplicitTransaction())
                    {
                        // Constraint resolution stays suspended while the batch of values is
                        // written and is switched back on before the transaction closes.
                        ISDB.SuspendConstraintResolution = true;
                        m_latestAcqId.Value = GetFirstFrame(latestRecordSet);
                        m_oldestAcqId.Value = GetFirstFrame(oldestRecordSet);
                        m_latestFrameId.Value = GetFastFrameRecordId(latestRecordSet);
                        m_oldestFrameId.Value = GetFastFrameRecordId(oldestRecordSet);
                        m_numberAcqs.Value = numAcqs;
                        m_numFastFrames.Value = numFastFrames;
                        if (m_getSettings != null)
                        {
                            // The callback's list is copied into an array; acqInfo is left
                            // unchanged when no callback is set.
                            m_acqInfo.SetValue(m_getSettings().ToArray());
                        }

                        ISDB.SuspendConstraintResolution = false;
                    }
                }
                else
                {
                    // Disabled: acquisition ids go to 0, frame ids to -1, counts to 0 and the
                    // settings array to null, whatever the collection holds.
                    using (ISDB.BeginImplicitTransaction())
                    {
                        ISDB.SuspendConstraintResolution = true;
                        m_latestAcqId.Value = 0;
                        m_oldestAcqId.Value = 0;
                        m_latestFrameId.Value = -1;
                        m_oldestFrameId.Value = -1;
                        m_numberAcqs.Value = 0;
                        m_numFastFrames.Value = 0;
                        m_acqInfo.SetValue((Setting[])null);
                        ISDB.SuspendConstraintResolution = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the fifth out value of GetRecordSetInformation, the one
        /// GetAcquisitionInformation reports as firstRecordSetId; this is what the latest and
        /// oldest acquisition cells show. Returns -1 when there is no collection or record set.
        /// </summary>
        private int GetFirstFrame(IRecordSet rs)
        {
            int frame = -1;
            if ((m_recordSets != null) && (rs != null))
            {
                int total;
                int acqId;
                int firstRecordId;
                int lastRecordSet;
                m_recordSets.GetRecordSetInformation(rs.ID, out total, out acqId, out firstRecordId, out frame, out lastRecordSet);
            }

            return frame;
        }

        /// <summary>
        /// Adds one to the latest record's fast-frame record id, so an id of 0 is shown as 1. A
        /// result of -1 means no record set or no record.
        /// </summary>
        private int GetFastFrameRecordId(IRecordSet rs)
        {
            int ffRecordId = -1;
            if (rs != null)
            {
                IRecord record = rs.GetLatestRecord();
                if (record != null)
                {
                    ffRecordId = record.FastFrameRecordID + 1;
                }
            }

            return ffRecordId;
        }

        /// <summary>
        /// Both counts are 0 when no collection is assigned.
        /// </summary>
        private void GetInfo(out int numAcqs, out int numFastFrames)
        {
            numAcqs = 0;
            numFastFrames = 0;
            if (m_recordSets != null)
            {
                numAcqs = m_recordSets.NumberAcquisitions;
                numFastFrames = m_recordSets.NumberFastFrames;
            }
        }

        private IRecord GetRecord(IRecordSet rs)
        {
            IRecord record = null;
            if (rs != null)
            {
                record = rs.GetLatestRecord();
            }

            return record;
        }

        /// <summary>
        /// Callback type for GetSettings; the returned list must be non-null, since
        /// RefreshInformation calls ToArray on it directly.
        /// </summary>
        public delegate List<Setting> GetSettingsDelegate();

        // Need to create a setting array cell since this cell may not
        // be part of the acquisition system, in which case the SettingArrayCell
        // in that class cannot be used.
        private class AcqInfoArray : ArrayCell<Setting>
        {
            /// <summary>
            /// initDefault is passed as both the initial value and the default.
            /// </summary>
            public AcqInfoArray(InstrumentStateDatabase isdb, string name, RSAArray<Setting> initDefault)
                : base(isdb, name, initDefault, initDefault)
            {
            }

            /// <summary>
            /// Writes nothing for each element, so element contents are never written out.
            /// </summary>
            protected override void SaveElement(XmlWriter writer, string name, Setting element)
            {
            }

            /// <summary>
            /// Every restored element is null, matching SaveElement writing nothing.
            /// </summary>
            protected override void RestoreElement(XmlReader reader, string name, out Setting element)
            {
                element = null;
            }

            /// <summary>
            /// Type name reported for this array cell.
            /// </summary>
            protected override string ArrayCellTypeName
            {
                get
                {
                    return "SettingArray";
                }
            }
        }
    }
}
