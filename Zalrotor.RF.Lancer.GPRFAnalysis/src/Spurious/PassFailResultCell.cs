/*
 * Holds one pass or fail value as a result cell, along with a status and an acquisition time span.
 * Reading and setting run inside an implicit transaction. A change notification is raised only
 * when the value differs or the cell was invalid, and ValueChanged subscribes to those
 * notifications.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// A pass/fail result (the spurious limit test over all ranges).
    /// </summary>
    internal class PassFailResultCell : ResultCellBase, IPassFailResult
    {
        /// <summary>
        /// Starts as Pass; while the status is Invalid, ToStrings shows "---" in its place.
        /// </summary>
        PassFail m_value = PassFail.Pass;

        public PassFailResultCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
        }

        public PassFail Value
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_value;
                }
            }
        }

        public SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan)
        {
            // The two-argument overload marks the result complete.
            return SetValue(val, timeSpan, true);
        }

        public SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan, bool fullResults)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                SetVal rc = SetVal.NoChange;
                // An invalid cell always republishes, even with an equal value, so the first
                // result after invalidation is announced.
                if (m_value != val || Status == ResultStatus.Invalid)
                {
                    m_value = val;
                    NewValue();
                    Changed(ChangeReason.ValueChanged);
                    rc = SetVal.OK;
                }
                // Status and time span are updated on every call, even when NoChange is returned;
                // fullResults false marks the result partial.
                SetStatus(fullResults ? ResultStatus.ValidComplete : ResultStatus.ValidPartial);
                SetAcquisitionTimeSpan(timeSpan);
                return rc;
            }
        }

        public override string[] ToStrings()
        {
            return new string[] { Status == ResultStatus.Invalid ? "---" : m_value.ToString() };
        }

        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }
    }
}
