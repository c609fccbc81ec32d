/*
 * Keeps the list of detected spurious emissions for a spurious measurement and exposes the subset
 * the user has chosen to see. SetSpurs merges each new acquisition into reusable Spurious objects,
 * which are backed by six result-array cells. It then fills in values relative to the reference
 * power, interpolates limit lines and rebuilds the visible list. That list is filtered by range
 * and pass/fail, and is what Count, the indexer, AllPass and the results save read. Parameter
 * changes seen in Update rebuild the visible list. InitMaximum must be called before spurs are
 * added, because it sets the cap that bounds the total.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public class SpuriiCell : CompositeCell, ISpuriiInternal
    {
        #region Construction

        /// <summary>
        /// The children are created inside an implicit transaction, so the six result-array cells
        /// exist before any spur can be added or read.
        /// </summary>
        public SpuriiCell(InstrumentStateDatabase db, string name, ILancerAnalysisParameters analysisParameters, ISpuriousParameters paramCells)
            : base(db, name)
            {
            m_analysisParameters = analysisParameters;
            m_paramCells = paramCells;

            using (ISDB.BeginImplicitTransaction())
                {
                CreateChildren();
                }
            }

        #endregion

        #region Cell overrides

        public override void CreateChildren()
            {
            base.CreateChildren();

            m_frequency = new ScalarResultArrayCell(ISDB, "freq", UnitsType.Hz);
            m_frequency.SetDisplayAttributes(new DisplayAttributes("Freq Abs", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 6));
            AddChild(m_frequency);

            m_relFrequency = new ScalarResultArrayCell(ISDB, "relFreq", UnitsType.Hz);
            m_relFrequency.SetDisplayAttributes(DisplayAttributes.GetDefault("Freq Rel", UnitsType.Hz));
            AddChild(m_relFrequency);

            m_absAmpl = new PowerScalarResultArrayCell(ISDB, "absAmpl", UnitsType.dBm, m_analysisParameters.PowerUnits);
            m_absAmpl.SetDisplayAttributes("Ampl Abs");
            AddChild(m_absAmpl);

            m_relAmpl = new ScalarResultArrayCell(ISDB, "relAmpl", UnitsType.dB);
            m_relAmpl.SetDisplayAttributes(DisplayAttributes.GetDefault("Ampl Rel", UnitsType.dB, 2));
            AddChild(m_relAmpl);

            m_limitAbs = new PowerScalarResultArrayCell(ISDB, "absLim", UnitsType.dBm, m_analysisParameters.PowerUnits);
            m_limitAbs.SetDisplayAttributes("Limit Abs");
            AddChild(m_limitAbs);

            m_limitRel = new ScalarResultArrayCell(ISDB, "relLim", UnitsType.dB);
            m_limitRel.SetDisplayAttributes(DisplayAttributes.GetDefault("Limit Rel", UnitsType.dB, 2));
            AddChild(m_limitRel);
            }

        public override void CreateDependencies()
            {
            base.CreateDependencies();

            // parameters

            MakeDependentOn(m_analysisParameters.PowerUnits);
            // These three parameters drive the filter in UpdateVisibleSpurs, and PowerUnits
            // affects how the power cells display, so a change to any of them must reach Update.
            MakeDependentOn(m_paramCells.WhichRanges);
            MakeDependentOn(m_paramCells.SelectedSingleRange);
            MakeDependentOn(m_paramCells.IncludeSpurs);
            }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
            {
            // A results save writes the base cell data and then one header element plus one
            // element per visible spur. A result save casts the archive to XmlArchive, so any
            // other archive type throws InvalidCastException.
            if ((saveWhat & SaveSubset.Result) != 0)
                {
                BaseSave(archive, saveWhat);

                XmlArchive xa = (XmlArchive)archive;
                SaveForResults(xa.Writer);
                }
            else
                {
                base.Save(archive, saveWhat);
                }
            }

        public override void Update()
            {
            base.Update();

            // A unit change alters only the display, so the values themselves are not recomputed,
            // and the cell just signals a change.
            if (ISDB.ParameterChangeReasonIncludes(m_analysisParameters.PowerUnits, ChangeReason.ValueChanged))
                Changed(ChangeReason.ValueChanged);

            // Changing the range selection or the all/violating filter changes which spurs are
            // visible without touching their values.
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.WhichRanges, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_paramCells.SelectedSingleRange, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_paramCells.IncludeSpurs, ChangeReason.ValueChanged))
                UpdateVisibleSpurs();
            }

        #endregion

        #region ISpuriiInternal

        /// <summary>
        /// Called before values are set, so that we don't
        /// allocate too small an array if the # of spurs
        /// in the acquisition is greater than Max Spurs.
        /// </summary>
        public void InitMaximum(int max)
            {
            // m_maxCount starts at 0. Until this is called, SetTotalCount clamps every total to 0,
            // so AddNewSpur can only reuse inactive spurs and never grows the list.
            m_maxCount = max;
            }

        /// <summary>
        /// This method examines all the spurs, updates relative-to-reference
        /// values, and calculates limit lines.
        /// </summary>
        /// <param name="timespan">The acquisition time span of the values.</param>
        /// <param name="referencePower">This is the absolute reference power.</param>
        /// <param name="whichReference">Which reference is selected.</param>
        public void CheckAgainstLimits(AcquisitionTimeSpan timespan, IScalarResult referencePower, PowerReferenceSelection whichReference)
            {
            // This iterates m_spurii, so inactive spurs are recomputed as well. Relative amplitude
            // is the absolute peak minus the reference, in dBm: a -50 dBm spur against a -10 dBm
            // reference gives -40 dB.
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                // loop through all spurs
                foreach (Spurious s in m_spurii)
                    {
                    // make sure the reference power is valid
                    if (referencePower.Status == ResultStatus.Invalid
                        || referencePower.Status == ResultStatus.Invalid)
                        {
                        s.PeakRelativeAmplitude.Invalidate();
                        s.RelativeFrequency.Invalidate();
                        }
                    else
                        {
                        // With no reference selected, the relative values have no meaning, so both
                        // are invalidated. The limit check below still runs.
                        if (whichReference == PowerReferenceSelection.None)
                            {
                            s.PeakRelativeAmplitude.Invalidate();
                            s.RelativeFrequency.Invalidate();
                            }
                        else
                            {
                            s.PeakRelativeAmplitude.SetValue(s.PeakAbsoluteAmplitude.GetValue(UnitsType.dBm) - referencePower.GetValue(UnitsType.dBm), timespan);
                            // Relative frequency is only defined against the carrier. For any
                            // other reference, only the relative amplitude is kept.
                            if (whichReference == PowerReferenceSelection.Carrier)
                                s.RelativeFrequency.SetValue(s.Frequency.Value - m_paramCells.CarrierFrequency.Value, timespan);
                            else
                                s.RelativeFrequency.Invalidate();
                            }
                        }

                    LimitCheck(s, true, true, timespan);
                    }

                // Limits may have changed pass/fail status, and the visible list can depend on it
                // when only violating spurs are shown, so the list is rebuilt.
                UpdateVisibleSpurs();
                }
            }

        #endregion // ISpuriiInternal

        #region ISpurii

        public int Count
            {
            get
                {
                using (ISDB.BeginImplicitTransaction())
                    {
                    // Count reads the visible list, not the full list. It can be smaller than
                    // TotalCount because of the range filter, the violation filter and inactive
                    // spurs.
                    return m_visibleSpurii.Count;
                    }
                }
            }

        public ISpurious this[int index]
            {
            get
                {
                using (ISDB.BeginImplicitTransaction())
                    {
                    // The index is one-based: with 3 visible spurs, indices 1 to 3 return a spur,
                    // and 0 or 4 return null instead of throwing.
                    if (index > 0 && index <= m_visibleSpurii.Count)
                        return m_visibleSpurii[index - 1];
                    else
                        return null;
                    }
                }
            }

        public event EventHandler ValueChanged
            {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
            }

        public void Clear()
            {
            using (ISDB.BeginImplicitTransaction())
                {
                // Removing every Spurious leaves the result-array cells and m_infos at their old
                // sizes, so later growth through SetTotalCount starts from a mismatched count.
                m_spurii.Clear();
                UpdateVisibleSpurs();
                }
            }

        /// <summary>
        /// Incoming spurs are matched to existing active spurs of the same range purely by
        /// position. With 4 active spurs in range "A" and 2 incoming, the first two are overwritten
        /// and the other two are marked inactive. With 6 incoming, all 4 are overwritten and the
        /// remaining 2 go through AddNewSpur.
        /// </summary>
        public void SetSpurs(string range, Spur[] spurs, double referencePowerDbm, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan)
            {
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                // Set all old spurs to inactive if they don't appear
                // in the spurs list, and set them to active if they do.
                int spurIndex = 0;
                for (int spurii = 0; spurii < m_spurii.Count; spurii++)
                    {
                    Spurious existingSpur = m_spurii[spurii];

                    // Spurs of other ranges and spurs already inactive are left alone, so each
                    // range's acquisition only affects its own slots.
                    if (existingSpur == null || existingSpur.Range != range || existingSpur.Inactive)
                        continue;

                    if (spurIndex < spurs.Length)
                        UpdateExistingSpur(existingSpur, spurs[spurIndex++], referencePowerDbm, referencePowerStatus, timeSpan);
                    else
                        RemoveExistingSpur(spurii);
                    }

                // Add new spurs.
                for (int newSpur = spurIndex; newSpur < spurs.Length; newSpur++)
                    AddNewSpur(range, spurs[newSpur], referencePowerDbm, referencePowerStatus, timeSpan);

                // The visible list is rebuilt once, after all updates and additions, rather than
                // per spur.
                UpdateVisibleSpurs();
                }
            }

        public int TotalCount
            {
            get
                {
                using (ISDB.BeginImplicitTransaction())
                    {
                    // TotalCount includes inactive spurs, which are kept as reusable slots rather
                    // than removed.
                    return m_spurii.Count;
                    }
                }
            }

        public ISpurious GetSpur(int index)
            {
            using (ISDB.BeginImplicitTransaction())
                {
                // GetSpur uses the same one-based convention as the indexer, but over every spur,
                // inactive ones included.
                if (index > 0 && index <= m_spurii.Count)
                    return m_spurii[index - 1];
                else
                    return null;
                }
            }

        /// <summary>
        /// For callers that have changed spur results directly, so that the filtered and sorted
        /// view is refreshed.
        /// </summary>
        public void ResultsChanged()
            {
            using (ISDB.BeginImplicitTransaction())
                {
                UpdateVisibleSpurs();
                }
            }

        public bool AllPass
            {
            get
                {
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                    {
                    // This is true when the visible list is empty. When only violating spurs are
                    // shown, it is false exactly when at least one spur is visible.
                    bool allPass = true;
                    foreach (Spurious s in m_visibleSpurii)
                        {
                        if (s.ViolatesLimits)
                            {
                            allPass = false;
                            break;
                            }
                        }
                    return allPass;
                    }
                }
            }

        #endregion // ISpurii

        #region Private methods

        /// <summary>
        /// Makes sure that the # of infos in the info array = count.
        /// </summary>
        private void SetInfosCount(int count)
            {
            // Growing appends fresh SpuriousInfo objects, and shrinking drops from the end. With 5
            // infos and a count of 3, extra is 2 and RemoveRange(3, 2) removes the last two.
            if (count > m_infos.Count)
                {
                for (int i = m_infos.Count; i < count; i++)
                    m_infos.Add(new SpuriousInfo());
                }
            else if (count < m_infos.Count)
                {
                int extra = m_infos.Count - count;
                m_infos.RemoveRange(m_infos.Count - extra, extra);
                }
            }

        /// <summary>
        /// Makes sure that # of spurii in the array = count.
        /// </summary>
        private void SetSpuriiCount(int count)
            {
            if (count > m_spurii.Count)
                {
                // Each new Spurious at index i is built from m_infos[i] and element i of every
                // result array. SetTotalCount must therefore resize m_infos and the array cells
                // before calling this.
                for (int i = m_spurii.Count; i < count; i++)
                    m_spurii.Add(new Spurious(m_infos[i], m_frequency.GetElement(i), m_relFrequency.GetElement(i), m_absAmpl.GetElement(i), m_limitAbs.GetElement(i),
                                              m_relAmpl.GetElement(i), m_limitRel.GetElement(i)));
                }
            else if (count < m_spurii.Count)
                {
                int extra = m_spurii.Count - count;
                m_spurii.RemoveRange(m_spurii.Count - extra, extra);
                }
            }

        /// <summary>
        /// Make sure Spur Number parameter's range jibes with # of spurs.
        /// </summary>
        private void SetSpurNumber(int count)
            {
            // With a count of 0, the previous range is left in place rather than being set to an
            // empty range.
            if (m_paramCells != null && count > 0)
                m_paramCells.SpurNumber.SetRange(0.0, count);
            }

        /// <summary>
        /// Move all spurs that should appear in indexers into
        /// the visible spurs array and sort it.
        /// </summary>
        private void UpdateVisibleSpurs()
            {
            // only one range?
            string range = null;
            // A null range means "all ranges". It is only replaced by the selected range name in
            // single-range mode.
            if (m_paramCells.WhichRanges.Value == FrequencyRangeSelection.SingleRange)
                range = m_paramCells.SelectedSingleRange.Value;

            // include all spurs?
            bool includeAllSpurs = (m_paramCells.IncludeSpurs.Value == SpursSelection.All);

            // The list is rebuilt from scratch each time. A spur is kept only if it is in the
            // selected range, is active, and either all spurs are requested or it violates its
            // limits.
            m_visibleSpurii.Clear();
            foreach (Spurious s in m_spurii)
                {
                if (range == null || s.Range == range)
                    {
                    if (!s.Inactive)
                        {
                        if (includeAllSpurs || s.ViolatesLimits)
                            m_visibleSpurii.Add(s);
                        }
                    }
                }

            // sort the visible spurs
            m_visibleSpurii.Sort();

            // ValueChanged is raised on every rebuild, even when the visible set is unchanged.
            Changed(ChangeReason.ValueChanged);
            }

        /// <summary>
        /// Set values from the spur array into the existing spur.
        /// </summary>
        private void UpdateExistingSpur(Spurious existingSpur, Spur updatedSpur, double referencePowerDbm, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan)
            {
            existingSpur.Frequency.SetValue(updatedSpur.Frequency, timeSpan);
            existingSpur.PeakAbsoluteAmplitude.SetValue(updatedSpur.AbsoluteAmplitudeDbm, timeSpan, UnitsType.dBm);
            // Marking the spur active here is what brings a reused inactive slot back into the
            // visible list and into later SetSpurs matching.
            existingSpur.Inactive = false;

            // The relative values come from the reference status passed in. The limits are always
            // recomputed, because the frequency may have moved along a sloped limit line.
            SetRelative(existingSpur, updatedSpur, referencePowerDbm, referencePowerStatus, timeSpan);
            LimitCheck(existingSpur, true, true, timeSpan);
            }

        /// <summary>
        /// Set values from the spur array into the new spur.
        /// </summary>
        private void AddNewSpur(string range, Spur newSpur, double referencePower, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan)
            {
            // The first inactive spur in any range is reused and its range is rewritten, so slots
            // move between ranges instead of the list growing.
            foreach (Spurious s in m_spurii)
                {
                if (s.Inactive)
                    {
                    s.Range = range;
                    UpdateExistingSpur(s, newSpur, referencePower, referencePowerStatus, timeSpan);
                    return;
                    }
                }

            // not enough spurs - add a new one to both lists
            int oldTotal = TotalCount;
            // SetTotalCount may clamp the total to m_maxCount. In that case the total does not
            // change and this spur is dropped without being recorded.
            SetTotalCount(TotalCount + 1);
            // GetSpur is one-based, so GetSpur(TotalCount) is the spur just appended; when the
            // limit from InitMaximum keeps the total from growing, no spur is fetched.
            Spurious spur = TotalCount > oldTotal ? this.GetSpur(TotalCount) as Spurious : null;
            if (spur != null)
                {
                spur.Range = range;
                UpdateExistingSpur(spur, newSpur, referencePower, referencePowerStatus, timeSpan);
                }
            }

        private void RemoveExistingSpur(int spurIndex)
            {
            // Removal only flags the spur as inactive. Its slot, its index and its array elements
            // stay in place for AddNewSpur to reuse.
            Spurious spur = m_spurii[spurIndex];
            if (spur != null)
                spur.Inactive = true;
            }

        private void LimitCheck(Spurious spur, bool absolute, bool relative, AcquisitionTimeSpan timeSpan)
            {
            // get limits
            ISpuriousMeasurementRange range = m_paramCells.Ranges.GetRange(spur.Range) as ISpuriousMeasurementRange;
            // When no range of the spur's name is found, the limit type and limit values keep
            // whatever they held before.
            if (range != null)
                {
                LimitType limitType = range.LimitTypeSelection.Value;

                // determine where on the limit itself we are
                spur.LimitTypeSelection = limitType;
                double? limVal;
                if (absolute)
                    {
                    limVal = LimitAt(spur.Frequency.Value, range, true);
                    if (limVal.HasValue)
                        spur.LimitAtPeakAbsolute.SetValue((double)limVal, timeSpan);
                    }
                if (relative)
                    {
                    limVal = LimitAt(spur.Frequency.Value, range, false);
                    if (limVal.HasValue)
                        spur.LimitAtPeakRelative.SetValue((double)limVal, timeSpan);
                    }
                }
            }

        double? LimitAt(double frequency, ISpuriousMeasurementRange range, bool absolute)
            {
            double? retval = null;

            double rangeStart = range.StartFrequency.Value;
            double rangeStop = range.StopFrequency.Value;
            // frac is the spur's position within the range, from 0 at the start to 1 at the stop.
            // Only positions from 0 to 1 inclusive produce a limit. Otherwise null is returned and
            // LimitCheck leaves the stored limit unchanged.
            double frac = (frequency - rangeStart) / (rangeStop - rangeStart);

            // is it actually in the range?
            if (frac >= 0.0 && frac <= 1.0)
                {
                double limStart, limStop;
                if (absolute)
                    {
                    limStart = range.AbsoluteLimitStart.Value;
                    limStop = range.AbsoluteLimitStop.Value;
                    }
                else
                    {
                    limStart = range.RelativeLimitStart.Value;
                    limStop = range.RelativeLimitStop.Value;
                    }
                // The limit is interpolated linearly between the start and stop limits. For a
                // range of 1 GHz to 2 GHz with limits of -30 to -40, a spur at 1.5 GHz gives frac
                // 0.5 and a limit of -35.
                retval = limStart + (limStop - limStart) * frac;
                }

            return retval;
            }

        /// <summary>
        /// Sets the total count of spurs.
        /// </summary>
        private void SetTotalCount(int count)
            {
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                int oldTotal = TotalCount;
                // The requested count is capped at the maximum from InitMaximum.
                if (count > m_maxCount)
                    count = m_maxCount;

                if (count != TotalCount)
                    {
                    // The six array cells are resized before SetInfosCount and SetSpuriiCount,
                    // because new Spurious objects take element i from each of them.
                    m_frequency.Count = count;
                    m_relFrequency.Count = count;
                    m_absAmpl.Count = count;
                    m_limitAbs.Count = count;
                    m_relAmpl.Count = count;
                    m_limitRel.Count = count;

                    SetInfosCount(count);
                    SetSpuriiCount(count);
                    SetSpurNumber(count);
                    }

                // update the visible spurs
                if (count != oldTotal)
                    UpdateVisibleSpurs();
                }
            }

        private void SetRelative(ISpurious spur, Spur updatedSpur, double referencePowerDbm, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan)
            {
            switch (referencePowerStatus)
                {
                // Only a good reference produces relative values. As in CheckAgainstLimits,
                // relative frequency is set only when the reference is the carrier.
                case ReferencePowerStatus.Good:
                    spur.PeakRelativeAmplitude.SetValue(updatedSpur.AbsoluteAmplitudeDbm - referencePowerDbm, timeSpan);
                    if (m_paramCells.PowerReference.Value == PowerReferenceSelection.Carrier)
                        spur.RelativeFrequency.SetValue(updatedSpur.Frequency - m_paramCells.CarrierFrequency.Value, timeSpan);
                    else
                        spur.RelativeFrequency.Invalidate();
                    break;

                // An unknown reference clears the relative values, so stale numbers from an
                // earlier acquisition are not shown.
                case ReferencePowerStatus.Unknown:
                    // Reset the values
                    spur.PeakRelativeAmplitude.Invalidate();
                    spur.RelativeFrequency.Invalidate();
                    break;

                // A bad reference leaves the relative values exactly as they were.
                case ReferencePowerStatus.Bad:
                    break;
                }
            }

        private void SaveForResults(XmlWriter writer)
            {
            SaveHeader(writer);

            // Rows are numbered from 1 in visible-list order, which is the sorted order produced
            // by UpdateVisibleSpurs.
            int count = 1;

            foreach (Spurious s in m_visibleSpurii)
                SaveSpur(writer, s, count++);
            }

        /// <summary>
        /// Saves the cell in XML.  The current writer element should be
        /// at the START of this cell's element.
        /// </summary>
        private void SaveHeader(XmlWriter writer)
            {
            writer.WriteStartElement(ResultElementName);

            // The header is one comma-separated row: a Range column, then each child's name
            // followed by an empty column, because each value is written as a value and units
            // pair.
            string sb = "Range,";
            foreach (Cell child in Children)
                {
                sb += child.LongName + ",,";
                }

            writer.WriteElementString(ValueElementName, sb);

            writer.WriteEndElement(); // this cell.
            }

        private void SaveSpur(XmlWriter writer, Spurious spur, int spurNumber)
            {
            writer.WriteStartElement(ResultElementName);
            // The spur's row number is stored in the long-name attribute, so each row element is
            // labelled by its position.
            writer.WriteAttributeString(Cell.LongNameAttributeName, spurNumber.ToString());

            StringBuilder sb = new StringBuilder();
            // The range name comes first, matching the header's leading Range column, and the six
            // results follow as value and units pairs.
            sb.Append(spur.Range + ",");
            AppendValue(spur.Frequency, sb);
            AppendValue(spur.RelativeFrequency, sb);
            AppendValue(spur.PeakAbsoluteAmplitude, sb);
            AppendValue(spur.PeakRelativeAmplitude, sb);
            AppendValue(spur.LimitAtPeakAbsolute, sb);
            AppendValue(spur.LimitAtPeakRelative, sb);

            writer.WriteElementString(ValueElementName, sb.ToString());
            writer.WriteEndElement();
            }

        private void AppendValue(IScalarResult result, StringBuilder val)
            {
            // Each value and its base units end with a comma, so every row finishes with a
            // trailing comma.
            val.Append(result.Value.ToString() + ",");
            val.Append(result.BaseUnits.ToString() + ",");
            }

        #endregion // Private methods

        #region Private data

        private ILancerAnalysisParameters m_analysisParameters;
        private ISpuriousParameters m_paramCells;

        private int m_maxCount;

        private ScalarResultArrayCell m_frequency;
        private ScalarResultArrayCell m_relFrequency;
        private PowerScalarResultArrayCell m_absAmpl;
        private PowerScalarResultArrayCell m_limitAbs;
        private ScalarResultArrayCell m_relAmpl;
        private ScalarResultArrayCell m_limitRel;

        /// <summary>
        /// m_infos and m_spurii are parallel by index, and both follow the count of the six array
        /// cells. m_visibleSpurii is a filtered, sorted subset of m_spurii.
        /// </summary>
        private List<SpuriousInfo> m_infos = new List<SpuriousInfo>();
        private List<Spurious> m_spurii = new List<Spurious>();
        private List<Spurious> m_visibleSpurii = new List<Spurious>();

        #endregion
        }
    }
