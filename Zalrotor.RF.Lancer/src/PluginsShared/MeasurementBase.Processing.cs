using System;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Record processing helpers of the measurements: status conditions, the IQ record being
    /// analysed, the analysis window inside it, and the source the measurement is set up on.
    /// </summary>
    public abstract partial class MeasurementBase
    {
        /// <summary>Set by Setup and ResetTraces; the measurement restarts its trace processing when it sees it.</summary>
        protected bool ResetTracesPending { get; set; }

        /// <summary>Adds (or removes) a LancerPIErrors condition of this measurement, with text after its message.</summary>
        protected void MeasurementStatusCondition(int id, bool add, string additionalMessage)
        {
            IStatusConditions conditions = m_analysis == null || Type == null ? null
                : m_analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(Type.MeasurementIdentifier);
            if (conditions == null || id == 0)
            {
                return;
            }
            if (add)
            {
                conditions.AddStatusCondition(id, additionalMessage);
            }
            else
            {
                conditions.RemoveStatusCondition(id);
            }
        }

        protected void MeasurementStatusCondition(int id, bool add)
        {
            MeasurementStatusCondition(id, add, null);
        }

        /// <summary>The record (or, for a record set, its latest record) the record information names, as IQ data.</summary>
        protected IIQData GetIQDataFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double span)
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
                return set == null ? null : set.GetLatestRecord() as IIQData;
            }
            if (!recordInfo.GetRecordInformation(out recordSetId, out recordId, out multiAcq, out cantGet, out first, out last) || cantGet)
            {
                return null;
            }
            IRecordSet records = recordSets.GetRecordSet(recordSetId);
            return records == null ? null : records.GetRecord(recordId) as IIQData;
        }

        /// <summary>The source whose settings are of the given type (the measurement's source proxy), or null.</summary>
        protected SourceInterfaces GetSource(Type settingsType)
        {
            SourceProxy proxy = SourceProxy;
            return proxy != null && settingsType.IsInstanceOfType(proxy) ? new SourceInterfaces(proxy) : null;
        }

        /// <summary>
        /// The analysis window (offset and length of the analysis timing, from the acquisition
        /// start or the trigger) in a record of recordLength samples: dataStart/dataLength are the
        /// samples to read (with precharge samples before the window), analysisStart/analysisLength
        /// the window inside them, resultStart/resultLength the window in the record. The length
        /// is cut to maxLength and to the record (restricted); false when fewer than minLength
        /// samples remain. startTime is the window start in seconds from the reference.
        /// </summary>
        protected bool GetAnalysisWindow(IRecord record, double samplePeriod, int recordLength, int precharge, int minLength, int maxLength,
            out int dataStart, out int dataLength, out int analysisStart, out int analysisLength, out int resultStart, out int resultLength,
            out bool restricted, out double startTime, double extraOffset, int lengthMultiple = 0)
        {
            ILancerAnalysisParameters p = m_analysis == null ? null : m_analysis.SystemParameters as ILancerAnalysisParameters;
            double reference = p != null && p.AnalysisTiming.StartReference.Value == TimingReference.TriggerPoint ? (double)record.TriggerPosition : 0;
            double offset = (p == null ? 0 : p.AnalysisTiming.Offset.Value) + extraOffset;
            double length = p == null ? recordLength * samplePeriod : p.AnalysisTiming.LengthActual.Value;
            resultStart = Math.Max(0, (int)Math.Round((reference + offset) / samplePeriod));
            int wanted = (int)Math.Round(length / samplePeriod);
            resultLength = Math.Min(maxLength < 0 ? wanted : Math.Min(wanted, maxLength), recordLength - resultStart);
            if (lengthMultiple > 1)
            {
                resultLength -= resultLength % lengthMultiple;
            }
            restricted = resultLength < wanted;
            dataStart = Math.Max(0, resultStart - precharge);
            analysisStart = resultStart - dataStart;
            analysisLength = Math.Max(resultLength, 0);
            dataLength = analysisStart + analysisLength;
            startTime = resultStart * samplePeriod - reference;
            return resultLength >= minLength;
        }

        /// <summary>The analysis length (and minimum offset) this measurement needs, in seconds.</summary>
        protected internal void SetAnalysisLength(double length, double minimumOffset)
        {
            m_neededLength = length;
            m_neededOffset = minimumOffset;
            EventHandler changed = AnalysisLengthChanged, offsetChanged = MinimumAnalysisOffsetChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
            if (offsetChanged != null)
            {
                offsetChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>count samples (after minOffset samples) at the sample rate the source gives for span at cf.</summary>
        protected void SetAnalysisLength(int count, int minOffset, double span, double cf, IRFInputSourceSettings settings)
        {
            double fs, acqSpan, minSpan;
            settings.GetSampleFreqAndSpanLimit(span, cf, out fs, out acqSpan, out minSpan);
            SetAnalysisLength(count / fs, minOffset / fs);
        }

        protected void SetAnalysisLength(int count, double span, double cf, IRFInputSourceSettings settings)
        {
            SetAnalysisLength(count, 0, span, cf, settings);
        }

        private double m_neededLength, m_neededOffset;
    }

    /// <summary>A source a measurement uses: its settings.</summary>
    public class SourceInterfaces
    {
        public SourceInterfaces(ISourceSettings settings)
        {
            Settings = settings;
        }

        public ISourceSettings Settings { get; private set; }
    }
}
