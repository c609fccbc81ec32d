/*
 * Keeps per-symbol FSK deviation results (max, min and average) in three scalar result array cells
 * and exposes them as indexed deviation objects. Each deviation wraps the array elements at one
 * index. SetDeviations updates these slots in order, marks surplus ones inactive, and reuses or
 * adds slots for extra values, so it never removes a slot. A visible list holds only the active
 * slots and is rebuilt after every change; Count, the indexer, GetPosition and result saving use
 * it, while TotalCount and GetDeviation see every slot. Each rebuild raises ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class FSKSymbolDeviationsCell : CompositeCell, IFSKSymbolDeviationsInternal
    {
        /// <summary>
        /// Wraps the max, min and average elements that share one index in the three array cells.
        /// Inactive hides the slot from the visible list and marks it free for AddNewDev to reuse.
        /// </summary>
        public class FSKSymbolDeviation : RemotableObject, IFSKSymbolDeviation
        {
            IScalarResult m_max;
            IScalarResult m_min;
            IScalarResult m_avg;
            bool m_inactive = false;

            #region Constructors
            public FSKSymbolDeviation(IScalarResult max, IScalarResult min, IScalarResult avg)
            {
                m_max = max;
                m_min = min;
                m_avg = avg;
            }
            #endregion Constructors

            public IScalarResult Max { get { return m_max; } }
            public IScalarResult Min { get { return m_min; } }
            public IScalarResult Avg { get { return m_avg; } }
            public bool Inactive { get { return m_inactive; } set { m_inactive = value; } }
        }

        #region Member Variables
        ScalarResultArrayCell m_max;
        ScalarResultArrayCell m_min;
        ScalarResultArrayCell m_avg;
        /// <summary>
        /// All slots, active and inactive, in array-index order; entry i wraps element i of the
        /// three array cells.
        /// </summary>
        List<IFSKSymbolDeviation> m_deviations = new List<IFSKSymbolDeviation>();
        /// <summary>
        /// Only the active slots, in the same relative order as m_deviations;
        /// UpdateVisibleDeviations rebuilds it.
        /// </summary>
        List<IFSKSymbolDeviation> m_visibleDeviations = new List<IFSKSymbolDeviation>();
        #endregion Member Variables

        #region Constructors
        public FSKSymbolDeviationsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // The children are built inside a transaction on the state database.
            using (this.ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }
        #endregion Constructors

        #region Cell Overrides
        public override void CreateChildren()
        {
            base.CreateChildren();
            m_max = new ScalarResultArrayCell(this.ISDB, "max", UnitsType.None);
            m_max.SetDisplayAttributes(new DisplayAttributes("Max Deviation", UnitsType.None, MetricPrefix.f, RoundMode.Significant, 3));
            this.AddChild(m_max);

            m_min = new ScalarResultArrayCell(this.ISDB, "min", UnitsType.None);
            m_min.SetDisplayAttributes(new DisplayAttributes("Min Deviation", UnitsType.None, MetricPrefix.f, RoundMode.Significant, 3));
            this.AddChild(m_min);

            m_avg = new ScalarResultArrayCell(this.ISDB, "avg", UnitsType.None);
            m_avg.SetDisplayAttributes(new DisplayAttributes("Avg Deviation", UnitsType.None, MetricPrefix.f, RoundMode.Significant, 3));
            this.AddChild(m_avg);
        }

        /// <summary>
        /// When the subset includes results, the base save is followed by rows for the visible
        /// deviations, written straight to the XML writer. The archive must then be an XmlArchive,
        /// since the cast throws otherwise.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            if ((saveWhat & SaveSubset.Result) != 0)
            {
                BaseSave(archive, saveWhat);
                SaveForResults(((XmlArchive)archive).Writer);
            }
            else
            {
                base.Save(archive, saveWhat);
            }
        }
        #endregion Cell Overrides

        #region IFSKSymbolDeviations Members
        /// <summary>
        /// Counts only the active deviations; TotalCount also includes the inactive slots.
        /// </summary>
        public int Count
        {
            get
            {
                int count;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    count = m_visibleDeviations.Count;
                }
                return count;
            }
        }
        public IFSKSymbolDeviation this[int index]
        {
            get
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    // An index out of range returns null instead of throwing.
                    if ((index >= 0) && (index < m_visibleDeviations.Count))
                    {
                        return m_visibleDeviations[index];
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a signed label for the visible deviation at index, with labels two apart and
        /// centred on zero. With 4 visible entries, indexes 0 to 3 give "-3", "-1", "+1", "+3";
        /// with 3 entries they give "-2", "0", "+2". The index is not range-checked.
        /// </summary>
        public string GetPosition(int index)
        {
            if (m_visibleDeviations.Count == 0)
            {
                return string.Empty;
            }
            return (-(m_visibleDeviations.Count - 1) + (2 * index)).ToString("+0;-0;0");
        }

        /// <summary>
        /// Subscribers are notified when the cell raises Changed with ValueChanged, which
        /// UpdateVisibleDeviations does after every rebuild.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }
        #endregion IFSKSymbolDeviations Members

        #region IFSKSymbolDeviationsInternal Members
        public void Clear()
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                m_deviations.Clear();
                UpdateVisibleDeviations();
            }
        }

        /// <summary>
        /// Values are matched to the active slots in slot order, skipping inactive ones. For
        /// example, with slots [A, B, C] all active and two values, A and B take the values and C
        /// becomes inactive, so TotalCount stays 3 and Count becomes 2. A later call with four
        /// values updates A and B, reuses C for the third value and adds a fourth slot for the
        /// last.
        /// </summary>
        public void SetDeviations(FSKSymbolDeviationValue[] values, AcquisitionTimeSpan timeSpan)
        {
            using (ITransaction trans = this.ISDB.BeginImplicitTransaction())
            {

                int updatedCnt = 0;

                // Update any existing devs that are still present, or remove existing devs
                // that are no longer present.  
                for (int i = 0; i < m_deviations.Count; ++i)
                {
                    FSKSymbolDeviation existingDev = (m_deviations[i] as FSKSymbolDeviation);

                    if (existingDev == null)
                        continue;

                    if (existingDev.Inactive)
                        continue;

                    // Once every value is used, each remaining active slot is marked inactive
                    // instead of removed, so the list this loop walks by index keeps its length.
                    if (updatedCnt < values.Length)
                    {
                        UpdateExistingDev(existingDev, values[updatedCnt++], timeSpan);
                    }
                    else
                    {
                        RemoveExistingDev(i);
                    }
                }

                // Any remaining updated devs are new ones - add them.
                for (int i = updatedCnt; i < values.Length; i++)
                {
                    AddNewDev(values[i], timeSpan);
                }

                // Rebuilds the visible list so that Count and the indexer show the final set of
                // active slots.
                UpdateVisibleDeviations();
            }
        }

        public int TotalCount
        {
            get
            {
                int totalCount;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    totalCount = m_deviations.Count;
                }
                return totalCount;
            }
        }

        public IFSKSymbolDeviation GetDeviation(int index)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if ((index >= 0) && (index < m_deviations.Count))
                {
                    return m_deviations[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the visible list and raises ValueChanged without changing any values.
        /// </summary>
        public void ResultsChanged()
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                UpdateVisibleDeviations();
            }
        }
        #endregion IFSKSymbolDeviationsInternal Members

        #region Update Support
        /// <summary>
        /// Brings the wrapper list to count. Growing wraps elements m_deviations.Count through
        /// count-1 of the three array cells; shrinking drops wrappers from the end. For example,
        /// going from 2 to 5 adds wrappers for indexes 2, 3 and 4, and going from 5 to 3 removes
        /// the last two.
        /// </summary>
        private void SetDeviationsCount(int count)
        {
            if (count > m_deviations.Count)
            {
                for (int i = m_deviations.Count; i < count; ++i)
                {
                    m_deviations.Add(new FSKSymbolDeviation(m_max.GetElement(i), m_min.GetElement(i), m_avg.GetElement(i)));
                }
            }
            else if (count < m_deviations.Count)
            {
                int delta = m_deviations.Count - count;
                m_deviations.RemoveRange(m_deviations.Count - delta, delta);
            }
        }

        private void UpdateVisibleDeviations()
        {
            m_visibleDeviations.Clear();
            // The foreach casts every entry to FSKSymbolDeviation, which holds because only that
            // type is added.
            foreach (FSKSymbolDeviation dev in m_deviations)
            {
                if (!dev.Inactive)
                {
                    m_visibleDeviations.Add(dev);
                }
            }
            Changed(ChangeReason.ValueChanged);
        }

        private void UpdateExistingDev(FSKSymbolDeviation existingDev, FSKSymbolDeviationValue updatedDev, AcquisitionTimeSpan timeSpan)
        {
            existingDev.Max.SetValue(updatedDev.Max, timeSpan);
            existingDev.Min.SetValue(updatedDev.Min, timeSpan);
            existingDev.Avg.SetValue(updatedDev.Avg, timeSpan);
            existingDev.Inactive = false;
        }

        private void RemoveExistingDev(int devIndex)
        {
            FSKSymbolDeviation removeDev = (m_deviations[devIndex] as FSKSymbolDeviation);
            if (removeDev != null)
            {
                removeDev.Inactive = true;
            }
        }

        /// <summary>
        /// The first inactive slot in index order is reused, so a new value can land before active
        /// slots rather than at the end.
        /// </summary>
        private void AddNewDev(FSKSymbolDeviationValue newDev, AcquisitionTimeSpan timeSpan)
        {
            // If there is an inactive dev slot available re-use it.
            foreach (FSKSymbolDeviation dev in m_deviations)
            {
                if (dev.Inactive)
                {
                    UpdateExistingDev(dev, newDev, timeSpan);
                    return;
                }
            }
            // Grow the collection by one and fill the new last item.
            SetTotalCount(this.TotalCount + 1);
            FSKSymbolDeviation lastDev = (this.GetDeviation(this.TotalCount - 1) as FSKSymbolDeviation);
            if (lastDev != null)
            {
                UpdateExistingDev(lastDev, newDev, timeSpan);
            }
        }

        /// <summary>
        /// The array cells are resized before SetDeviationsCount builds wrappers from their
        /// elements.
        /// </summary>
        private void SetTotalCount(int count)
        {
            using (ITransaction trans = this.ISDB.BeginImplicitTransaction())
            {
                int oldCount = this.TotalCount;
                if (count != this.TotalCount)
                {
                    m_max.Count = count;
                    m_min.Count = count;
                    m_avg.Count = count;
                    SetDeviationsCount(count);
                }
                if (count != oldCount)
                {
                    UpdateVisibleDeviations();
                }
            }
        }
        #endregion Update Support

        #region Save Support
        /// <summary>
        /// Writes one header row, then one row for each visible deviation, labelled with its
        /// GetPosition string.
        /// </summary>
        private void SaveForResults(XmlWriter writer)
        {
            SaveHeader(writer);
            for (int i = 0; i < m_visibleDeviations.Count; i++)
            {
                SaveDeviation(writer, m_visibleDeviations[i], GetPosition(i));
            }
        }

        private void SaveHeader(XmlWriter writer)
        {
            writer.WriteStartElement(ResultElementName);
            string value = "";
            foreach (Cell child in Children)
            {
                // Each child name is followed by two commas, matching the value-and-units pair
                // that every deviation row writes for each result.
                value = value + child.LongName + ",,";  // Extra comma for the units column of each value.
            }
            writer.WriteElementString(ValueElementName, value);
            writer.WriteEndElement();
        }

        private void SaveDeviation(XmlWriter writer, IFSKSymbolDeviation deviation, string devPosition)
        {
            writer.WriteStartElement(ResultElementName);
            // The position label, such as "-1", goes into the long-name attribute of the row
            // element.
            writer.WriteAttributeString(Cell.LongNameAttributeName, devPosition);
            StringBuilder strval = new StringBuilder();
            AppendValue(deviation.Max, strval);
            AppendValue(deviation.Min, strval);
            AppendValue(deviation.Avg, strval);
            writer.WriteElementString(ValueElementName, strval.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Appends the value and the base units, each followed by a comma, so one row reads
        /// max,units,min,units,avg,units with a trailing comma.
        /// </summary>
        private void AppendValue(IScalarResult result, StringBuilder val)
        {
            val.Append(result.Value.ToString() + ",");
            val.Append(result.BaseUnits.ToString() + ",");
        }
        #endregion Save Support
    }
}
