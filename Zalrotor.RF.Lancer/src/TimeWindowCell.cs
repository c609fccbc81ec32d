namespace Zalrotor.RF.Lancer
{
    using Zalrotor.RF.RSA.Server;

    /// <summary>
    /// Time Window Result Cell.
    /// </summary>
    public class TimeWindowCell : Cell, ITimeWindowResult
    {
        /// <summary>
        /// The value of the cell.
        /// </summary>
        private TimeWindow m_value;

        /// <summary>
        /// Constructor of TimeWindowResult Cell.
        /// </summary>
        /// <param name="db">Instrument state database.</param>
        /// <param name="name">Cell name.</param>
        public TimeWindowCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
        }

        #region TimeWindowResult interface

        /// <summary>
        /// Gets or sets TimeWindow value
        /// </summary>
        public TimeWindow Value
        {
            // Reads are made inside an implicit transaction so they stay consistent with writers.
            get
            {
                TimeWindow value;
                using (ISDB.BeginImplicitTransaction())
                {
                    value = this.m_value;
                }
                return value;
            }

            set
            {
                this.SetValue(value);
            }
        }

        #endregion

        #region ICell methods

        /// <summary>
        /// Value changed event for the Time Window cell.
        /// </summary>
        public event System.EventHandler ValueChanged
        {
            add
            {
                addEvent(value, ChangeReason.ValueChanged);
            }

            remove
            {
                removeEvent(value, ChangeReason.ValueChanged);
            }
        }

        #endregion

        /// <summary>
        /// Sets the value of the cell.
        /// </summary>
        /// <param name="window">The TimeWindow value.</param>
        private void SetValue(TimeWindow window)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Change notification fires only when the value actually differs, so repeated sets
                // of the same window raise no event.
                if (this.m_value != window)
                {
                    this.m_value = window;
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }
    }
}
