using System.Collections.Generic;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementBase
    {
        /// <summary>The DPX data source of a real-time source.</summary>
        protected static readonly DataSourceInstance DPXDataSourceInstance = new DataSourceInstance("DPX", 0);

        private List<DataSourceInstance> m_dataSourcesUsed = new List<DataSourceInstance>();
        private IWaveformResult[] m_maskReferenceWaveforms;

        /// <summary>
        /// Gets what the markers may do on this measurement's traces (all by default).
        /// </summary>
        protected virtual AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.All; }
        }

        /// <summary>Gets or sets whether trace resets wait for the next acquisition.</summary>
        protected bool DeferResetTraces { get; set; }

        protected void RemoveAllDataSourcesUsed()
        {
            m_dataSourcesUsed.Clear();
            OnDataSourcesUsedChanged();
        }

        protected void AddDataSourceUsed(DataSourceInstance instance)
        {
            m_dataSourcesUsed.Add(instance);
            OnDataSourcesUsedChanged();
        }

        /// <summary>Keeps the traces mask searches on this measurement compare against.</summary>
        protected void AddMaskReferenceWaveforms(IWaveformResult[] waveforms)
        {
            m_maskReferenceWaveforms = waveforms;
        }

        /// <summary>
        /// Aborting follows the stopped state, so there is no separate abort to clear.
        /// </summary>
        protected void ResetAborting()
        {
        }

        /// <summary>The record (or, for a record set, its latest record) the record information names.</summary>
        protected IRecord GetRecordFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double span)
        {
            int recordSetId, recordId;
            bool multiAcq, cantGet, first, last;
            if (recordSets == null || recordInfo == null)
            {
                return null;
            }
            if (recordSet)
            {
                if (!recordInfo.GetRecordSetInformation(out recordSetId, out multiAcq, out cantGet) || cantGet)
                {
                    return null;
                }
                IRecordSet set = recordSets.GetRecordSet(recordSetId);
                return set == null ? null : set.GetLatestRecord();
            }
            if (!recordInfo.GetRecordInformation(out recordSetId, out recordId, out multiAcq, out cantGet, out first, out last) || cantGet)
            {
                return null;
            }
            IRecordSet records = recordSets.GetRecordSet(recordSetId);
            return records == null ? null : records.GetRecord(recordId);
        }

        /// <summary>
        /// Gets the part of the record's trigger position below one sample period (seconds).
        /// </summary>
        protected decimal GetTriggerPositionSubsampleRemainder(IRecord record)
        {
            IRFInputDataSettings settings = record == null ? null : record.GetDataSettingsObject() as IRFInputDataSettings;
            if (settings == null || settings.SamplingFrequency <= 0)
            {
                return 0;
            }
            decimal period = 1m / (decimal)settings.SamplingFrequency;
            return record.TriggerPosition - decimal.Floor(record.TriggerPosition / period) * period;
        }
    }
}
