/*
 * Groups the five settings of a pulse measurement time window into one composite cell in the
 * instrument state database. The five settings are a time method, a reference level in percent, a
 * start offset in seconds, an absolute length in seconds and a relative length in percent. The
 * constructor stores the caller's defaults, then CreateChildren builds each child cell from its
 * default with a fixed range, fine and coarse increment policies and a display name prefixed by
 * this cell's long name. Callers reach the children either through the parameter interfaces or as
 * the concrete cell types.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	public class PulseMeasTimeCells : CompositeCell, IPulseMeasTime, IDefaultable
	{
		#region Fields
		
		// Defaults
		private PulseMeasurementTimeMethodType m_defaultTimeMethod;
		private decimal m_defaultRefLevel;
		private decimal m_defaultStartOffset;
		private decimal m_defaultAbsoluteLength;
		private decimal m_defaultRelativeLength;

		private EnumCell<PulseMeasurementTimeMethodType> m_timeMethodCell;
		private NumericCell
			m_refLevelCell,
			m_startOffsetCell,
			m_absoluteLengthCell,
			m_relativeLengthCell;
		#endregion

		#region constructors
		public PulseMeasTimeCells(InstrumentStateDatabase db, string name, string displayName,
			PulseMeasurementTimeMethodType defaultTimeMethod, decimal defaultRefLevel, decimal defaultStartOffset, decimal defaultAbsoluteLength, decimal defaultRelativeLength) : base(db, name)
		{
			// These defaults must be stored before the CreateChildren call at the end of the
			// constructor, because each child cell is built from them.
			m_defaultTimeMethod = defaultTimeMethod;
			m_defaultRefLevel = defaultRefLevel;
			m_defaultStartOffset = defaultStartOffset;
			m_defaultAbsoluteLength = defaultAbsoluteLength;
			m_defaultRelativeLength = defaultRelativeLength;
			SetDisplayAttributes(displayName);
			// Set before CreateChildren runs, so the setting is already in place when each child
			// is added.
			ChildrenInheritSaveSubsetMembership = true;

			CreateChildren();
		}
		#endregion

		#region Public Properties
		public IEnumParameter<PulseMeasurementTimeMethodType> TimeMethod { get { return m_timeMethodCell; } }
		public INumericParameter RefLevel { get { return m_refLevelCell; } }
		public INumericParameter StartOffset { get { return m_startOffsetCell; } }
		public INumericParameter AbsoluteLength { get { return m_absoluteLengthCell; } }
		public INumericParameter RelativeLength { get { return m_relativeLengthCell; } }

		public EnumCell<PulseMeasurementTimeMethodType> TimeMethodCell { get { return m_timeMethodCell; } }
		public NumericCell RefLevelCell { get { return m_refLevelCell; } }
		public NumericCell StartOffsetCell { get { return m_startOffsetCell; } }
		public NumericCell AbsoluteLengthCell { get { return m_absoluteLengthCell; } }
		public NumericCell RelativeLengthCell { get { return m_relativeLengthCell; } }
		#endregion		// Public Properties

		#region Creation
		public override void CreateChildren()
		{
			base.CreateChildren();

			// Prefix for the child display names; with a LongName of "Pulse" the reference level
			// reads "Pulse. Ref level percent".
			string parent = this.LongName + ". ";

			m_timeMethodCell = new EnumCell<PulseMeasurementTimeMethodType>(ISDB, "timeMethod", m_defaultTimeMethod, m_defaultTimeMethod);
			m_timeMethodCell.SetDisplayAttributes(parent + "Time method");
			AddChild(m_timeMethodCell);

			m_refLevelCell = new NumericCell(ISDB, "refLevel", m_defaultRefLevel, m_defaultRefLevel);
			// The reference level is a percentage limited to 50–100. Unlike the other numeric
			// children, it steps by the 1-2-5 policy for fine as well as coarse increments.
			m_refLevelCell.InitRange(50M, 100M);
			m_refLevelCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
			m_refLevelCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
			// Coarse steps here use a proportion of 0.1, where the two length cells use 0.01.
			m_refLevelCell.SetIncrementProportion(IncrementPolicySet.Coarse, 0.1);
			m_refLevelCell.SetDisplayAttributes(new DisplayAttributes("Ref level", parent + "Ref level percent", UnitsType.Percent));
			AddChild(m_refLevelCell);

			m_startOffsetCell = new NumericCell(ISDB, "startOffset", m_defaultStartOffset, m_defaultStartOffset);
			// The start offset is in seconds and may be negative, spanning -100 ms to +100 ms. Its
			// coarse step is a fixed size of 1 ns rather than a proportion.
			m_startOffsetCell.InitRange(-0.1M, 0.1M);
			m_startOffsetCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
			m_startOffsetCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
			m_startOffsetCell.SetIncrementSize(IncrementPolicySet.Coarse, 1e-9);
			m_startOffsetCell.SetDisplayAttributes(new DisplayAttributes("Start offset", parent + "Start offset", UnitsType.s));
			AddChild(m_startOffsetCell);

			m_absoluteLengthCell = new NumericCell(ISDB, "absoluteLength", m_defaultAbsoluteLength, m_defaultAbsoluteLength);
			// The lower bound of 1 ns keeps the absolute length above zero.
			m_absoluteLengthCell.InitRange(1e-9M, 100M);
			m_absoluteLengthCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
			m_absoluteLengthCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
			m_absoluteLengthCell.SetIncrementProportion(IncrementPolicySet.Coarse, 0.01);
			m_absoluteLengthCell.SetDisplayAttributes(new DisplayAttributes("Absolute length", parent + "Absolute length", UnitsType.s));
			AddChild(m_absoluteLengthCell);

			m_relativeLengthCell = new NumericCell(ISDB, "relativeLength", m_defaultRelativeLength, m_defaultRelativeLength);
			// The relative length is a percentage limited to 10–100.
			m_relativeLengthCell.InitRange(10M, 100M);
			m_relativeLengthCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
			m_relativeLengthCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
			m_relativeLengthCell.SetIncrementProportion(IncrementPolicySet.Coarse, 0.01);
			m_relativeLengthCell.SetDisplayAttributes(new DisplayAttributes("Relative length", parent + "Relative length", UnitsType.Percent));
			AddChild(m_relativeLengthCell);
		}

		public override void CreateDependencies()
		{
			base.CreateDependencies();
			// No dependencies at this time.
		}
		#endregion		// Creation
	}
}
