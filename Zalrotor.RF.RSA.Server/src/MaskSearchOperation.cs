/*
 * Keeps a nullable mask comparison (outside or inside the limit mask) in step with the
 * LimitMaskCell it creates, and lets the comparison be switched by its enum name. ChangeOutput
 * checks the name, then goes through SetComparison(string) to SetComparison(object), which updates
 * the field, pushes the value into the mask cell and reports the change. Clone rebuilds both the
 * comparison and the mask segments on a new operation.
 */
using System;
using System.Linq;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The search operation of a trace (waveform) result: its points outside, or inside, a limit
    /// mask. Its output is the comparison's name.
    /// </summary>
    public class MaskSearchOperation : SearchOperationBase, IMaskSearchOperation
    {
        /// <summary>
        /// Starts as OutsideMask. It is nullable because SetComparison may store null, and in that
        /// case the mask cell falls back to OutsideMask.
        /// </summary>
        private ArrayLimitComparison? m_comparison = ArrayLimitComparison.OutsideMask;

        public MaskSearchOperation(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
            : base(db, name)
        {
            m_cellType = "MaskSearch";
            m_search = search;
            // The mask cell is given the initial comparison at once, so the two agree from
            // construction.
            m_limitObject = new LimitMaskCell(db, "limit", search);
            ((LimitMaskCell)m_limitObject).Comparison = m_comparison.Value;
        }

        public ArrayLimitComparison? LimitComparison { get { return m_comparison; } }

        public ILimitMask LimitValue { get { return (ILimitMask)m_limitObject; } }

        public override ISearchOperationInternal Clone()
        {
            MaskSearchOperation clone = new MaskSearchOperation(ISDB, Name, m_search);
            clone.SetComparison((object)m_comparison);
            ILimitMask mask = LimitValue;
            // Upper and lower segments are joined into one array for SetSegments, along with the
            // mask's AbsoluteX, AbsoluteY and unit settings.
            clone.LimitValue.SetSegments(mask.AbsoluteX, mask.AbsoluteY, mask.XUnits, mask.YUnits, mask.GetUpperSegments(false).Concat(mask.GetLowerSegments(false)).ToArray());
            return clone;
        }

        public override bool ChangeOutput(string newOutput)
        {
            // Null is mapped to the empty string, which is no enum name. Null or unknown names
            // therefore return false instead of reaching Enum.Parse.
            if (!Enum.IsDefined(typeof(ArrayLimitComparison), newOutput ?? string.Empty))
                return false;
            SetComparison(newOutput);
            return true;
        }

        protected override void SetComparison(string comparison)
        {
            SetComparison(Enum.Parse(typeof(ArrayLimitComparison), comparison));
        }

        protected override void SetComparison(object comparison)
        {
            ArrayLimitComparison? c = (ArrayLimitComparison?)Quantize(comparison);
            if (c != m_comparison)
            {
                m_comparison = c;
                ((LimitMaskCell)m_limitObject).Comparison = c ?? ArrayLimitComparison.OutsideMask;
                ComparisonHasChanged();
            }
        }

        protected override object GetComparison()
        {
            return m_comparison;
        }

        protected override object PickAllowableComparison(IResult result)
        {
            return ArrayLimitComparison.OutsideMask;
        }

        protected override bool ApplicableToSource(ResultLimitInformation source, object comparison)
        {
            // A null comparison fails the is test, so the operation then suits no source.
            return source != null && source.TypeOfResult == ResultType.Waveform && comparison is ArrayLimitComparison;
        }
    }
}
