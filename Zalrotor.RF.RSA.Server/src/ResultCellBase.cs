/*
 * Holds the status, acquisition time span and new-value count that result cells share, and reads
 * each of them inside an implicit database transaction. Subclasses change the status and time span
 * through SetStatus and SetAcquisitionTimeSpan, which raise a change only when the value differs.
 * The StatusChanged and TimeSpanChanged events are registered under those same change reasons.
 * Invalidate marks the result Invalid within its own transaction.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Base of the measurement result cells: result status, acquisition time span and a count of new values.
    /// Results are produced by the measurement, so they are neither saved with the setup nor defaulted.
    /// </summary>
    public abstract class ResultCellBase : Cell, IResult
    {
        /// <summary>
        /// These reasons link each setter to its event: Changed(s_statusChanged) reaches handlers
        /// added through StatusChanged, and s_timeSpanChanged does the same for TimeSpanChanged.
        /// </summary>
        private const ChangeReason s_statusChanged = ChangeReason.Change16;
        private const ChangeReason s_timeSpanChanged = ChangeReason.Change17;

        private ResultLimitInformation m_resultInformation;
        private AcquisitionTimeSpan m_timeSpan;
        private ResultStatus m_status = ResultStatus.Invalid;
        private ulong m_newValueCount;

        protected ResultCellBase(InstrumentStateDatabase db, string name)
            : this(db, name, null)
        {
        }

        protected ResultCellBase(InstrumentStateDatabase db, string name, ResultLimitInformation info)
            : base(db, name)
        {
            m_resultInformation = info;
            Defaultable = false;
            SaveSubsetMembership = SaveSubset.Result;
        }

        public ResultLimitInformation ResultInformation
        {
            get { return m_resultInformation; }
        }

        public AcquisitionTimeSpan TimeSpan
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_timeSpan;
            }
        }

        public ResultStatus Status
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_status;
            }
        }

        public ulong NewValueCount
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_newValueCount;
            }
        }

        protected void SetStatus(ResultStatus status)
        {
            if (status != m_status)
            {
                m_status = status;
                Changed(s_statusChanged);
            }
        }

        protected void SetAcquisitionTimeSpan(AcquisitionTimeSpan timeSpan)
        {
            // object.Equals is used so that a null time span on either side compares without
            // throwing.
            if (!object.Equals(timeSpan, m_timeSpan))
            {
                m_timeSpan = timeSpan;
                Changed(s_timeSpanChanged);
            }
        }

        /// <summary>
        /// Counts a new value, so consumers can tell it from a value only revalidated.
        /// </summary>
        protected void NewValue()
        {
            // Only the counter moves and no change reason is raised here, so the count is observed
            // only by reading NewValueCount.
            m_newValueCount++;
        }

        /// <summary>
        /// ScalarResultArrayCell overrides this to also overwrite its values. Setting a status that
        /// is already Invalid raises nothing.
        /// </summary>
        public virtual void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                SetStatus(ResultStatus.Invalid);
            }
        }

        public event EventHandler TimeSpanChanged
        {
            add { addEvent(value, s_timeSpanChanged); }
            remove { removeEvent(value, s_timeSpanChanged); }
        }

        public event EventHandler StatusChanged
        {
            add { addEvent(value, s_statusChanged); }
            remove { removeEvent(value, s_statusChanged); }
        }
    }
}
