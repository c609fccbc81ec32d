/*
 * Builds and keeps the cell tree of a trace's bitmap display settings: color limits, gamma, dot
 * persistence, decay time and intensity. CreateChildren makes the cells, and CreateDependencies
 * makes this object depend on the supportsDensity flag. When that flag's value changes, Update
 * links two proxy cells, variablePersistence and colorGamma, to hardware-specific cells chosen by
 * the flag, dropping the links from the previous change. The color min and max cells share
 * UpdateColorRange, which keeps max at least 1.25 times min. The interface members return the
 * proxies, not the hardware-specific cells.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;



namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Server-side only class, DPSABitmapParameters
	/// </summary>
	public class DPSABitmapParametersCells : ProcessedTraceCells, IDPSABitmapParameters
	{
		/// <summary>
		/// Lower bound for colorMax's range, so max stays above zero even when min is 0.
		/// </summary>
		const double minColorDelta = 1e-12;

		BooleanCell m_dotPersistenceEnable;
		EnumCell<DotPersistenceType> m_dotPersistence;
		/// <summary>
		/// Proxy cell that is not saved, touched or defaulted; its value and range come from
		/// decayTime or dotVar, whichever Update links it to.
		/// </summary>
		NumericCell m_variablePersistence;
		NumericCell m_variableDotPersistence;
		NumericCell m_variableDecayTime;

		/// <summary>
		/// Not saved, touched or defaulted; a change in its value is what makes Update rebuild the
		/// proxy links and the intensity range.
		/// </summary>
		BooleanCell m_supportsDensity;
		
		// Color Cells
		NumericCell m_colorMin;
		NumericCell m_colorMax;
		BooleanCell m_colorAutoscale;
		/// <summary>
		/// Proxy gamma that Update links to colorGammaDensity (default 3) or colorGammaLegacy
		/// (default 1); its own default of 2 is replaced when the first link is made.
		/// </summary>
		NumericCell m_colorGamma;
		
		NumericCell m_colorGammaDensity;
		NumericCell m_colorGammaLegacy;
        NumericCell m_intensity;

		// The links Update made for the last density report, replaced at the next one.
		LinkCell[] m_hwLinks = new LinkCell[0];
		
        /// <summary>
        /// Passes the fixed name "bitmapParams" and the bitmap file extension, given twice, to the
        /// base constructor.
        /// </summary>
        public DPSABitmapParametersCells(InstrumentStateDatabase db, string description, TraceSelection trace,
            bool defaultActive, bool defaultEnabled)
            : base(db, "bitmapParams", description, trace, DPSAResultCells.BitmapFileExtension, DPSAResultCells.BitmapFileExtension, defaultActive, defaultEnabled)
		{
		}


        public override void CreateChildren()
        {
            base.CreateChildren();

            // Min may be 0, but max's range starts at minColorDelta, so the two color cells differ
            // only in default and lower bound.
            m_colorMin = CreateColorCell(ISDB, "colorMin", "ColorMin", 0, true);

            m_colorMax = CreateColorCell(ISDB, "colorMax", "ColorMax", 100, false);

			// Autoscale is runtime-only: not saved, defaulted or touched, and flagged
			// AlwaysChanged.
			m_colorAutoscale = new BooleanCell(ISDB, "colorAutoscale", false, false);
			m_colorAutoscale.Savable = false;
			m_colorAutoscale.AlwaysChanged = true;
			m_colorAutoscale.Defaultable = false;
			m_colorAutoscale.Touchable = false;
			AddChild(m_colorAutoscale);

			// The three gamma cells share the range 0.1 to 10 and the same proportional
			// increments; only the proxy is kept out of saving and defaults.
			m_colorGammaDensity = new NumericCell(ISDB, "colorGammaDensity", 3, 3);
			m_colorGammaDensity.InitRange(0.1m, 10);
			m_colorGammaDensity.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			m_colorGammaDensity.InitIncrementProportion(IncrementPolicySet.Fine, 0.1m);
			m_colorGammaDensity.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			m_colorGammaDensity.InitIncrementProportion(IncrementPolicySet.Coarse, 0.02m);
			AddChild(m_colorGammaDensity);

			m_colorGammaLegacy = new NumericCell(ISDB, "colorGammaLegacy", 1, 1);
			m_colorGammaLegacy.InitRange(0.1m, 10);
			m_colorGammaLegacy.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			m_colorGammaLegacy.InitIncrementProportion(IncrementPolicySet.Fine, 0.1m);
			m_colorGammaLegacy.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			m_colorGammaLegacy.InitIncrementProportion(IncrementPolicySet.Coarse, 0.02m);
			AddChild(m_colorGammaLegacy);

			m_colorGamma = new NumericCell(ISDB, "colorGamma", 2, 2);
			m_colorGamma.InitRange(0.1m, 10);
			m_colorGamma.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			m_colorGamma.InitIncrementProportion(IncrementPolicySet.Fine, 0.1m);
			m_colorGamma.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			m_colorGamma.InitIncrementProportion(IncrementPolicySet.Coarse, 0.02m);
			m_colorGamma.Savable = false;
			m_colorGamma.Touchable = false;
			m_colorGamma.Defaultable = false;
			AddChild(m_colorGamma);
			
            m_dotPersistenceEnable = new BooleanCell(ISDB, "dotEnable", true, true);
            m_dotPersistenceEnable.SetDisplayAttributes("Dot Persistence");
            AddChild(m_dotPersistenceEnable);

            m_dotPersistence = new EnumCell<DotPersistenceType>(ISDB, "dotType", DotPersistenceType.Variable, DotPersistenceType.Variable);
            m_dotPersistence.SetDisplayAttributes("Dot Persistence Type");
            AddChild(m_dotPersistence);

            // Whole numbers from 1 to 1000, defaulting to 10; coarse steps are proportional at
            // 0.1, with 10 given as MinimumValueForProportionalIncrement.
            m_variableDotPersistence = new NumericCell(ISDB, "dotVar", 10, 10);
            m_variableDotPersistence.IntegerMode = true;
            m_variableDotPersistence.InitRange(1, 1000);
            m_variableDotPersistence.SetDisplayAttributes(new DisplayAttributes("DotPersistVar", "Variable Dot Persistence", UnitsType.None, MetricPrefix.None));
            m_variableDotPersistence.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_variableDotPersistence.InitIncrementProportion(IncrementPolicySet.Fine, 1);
            m_variableDotPersistence.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_variableDotPersistence.InitIncrementProportion(IncrementPolicySet.Coarse, 0.1m);
            m_variableDotPersistence.MinimumValueForProportionalIncrement = 10;
            AddChild(m_variableDotPersistence);

            // Decay time ranges from 0.1 to 60 and is the persistence cell used when density is
            // supported.
            m_variableDecayTime = new NumericCell(ISDB, "decayTime", 1, 1);
            m_variableDecayTime.InitRange(.1m, 60);
            m_variableDecayTime.SetDisplayAttributes(new DisplayAttributes("decayTime", "Decay Time", UnitsType.s, MetricPrefix.m, RoundMode.Decimal, 1));
            m_variableDecayTime.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_variableDecayTime.InitIncrementProportion(IncrementPolicySet.Fine, 1);
            m_variableDecayTime.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_variableDecayTime.InitIncrementProportion(IncrementPolicySet.Coarse, 0.1m);
            AddChild(m_variableDecayTime);

			// Starts at 0 and gets its real value in Update, just before the links are made.
			m_variablePersistence = new NumericCell(ISDB, "variablePersistence", 0, 0);
			m_variablePersistence.Touchable = false;
			m_variablePersistence.Defaultable = false;
			m_variablePersistence.Savable = false;
			AddChild(m_variablePersistence);

			m_supportsDensity = new BooleanCell(ISDB, "supportsDensity", false, false);
			m_supportsDensity.Savable = false;
			m_supportsDensity.Touchable = false;
			m_supportsDensity.Defaultable = false;
			m_supportsDensity.AlwaysChanged = true;
			AddChild(m_supportsDensity);

            // Default 25; no range is set here, because Update sets one each time supportsDensity
            // changes.
            m_intensity = new NumericCell(ISDB, "intensity", 25, 25);
            m_intensity.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_intensity.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_intensity.SetIncrementSize(IncrementPolicySet.Coarse, 1);
            m_intensity.SetIncrementSize(IncrementPolicySet.Fine, 10);
            m_intensity.SetDisplayAttributes(new DisplayAttributes("Intensity", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, -1));
            AddChild(m_intensity);
            
		}

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Without this dependency Update would not run when supportsDensity changes, and no
            // proxy links would be made.
            MakeDependentOn(m_supportsDensity);
        }

		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			base.Restore(archive, restoreWhat);
			// A restored intensity is checked against the range set by the current
			// supportsDensity, for example a saved 25 when density has narrowed the range to 1.
			m_intensity.ValidateValue();
		}

		// Update() is where normal update work is done.
		// Each cell that was on the "ChangedCells" list when this object's Update() function was called will have already been updated by its Update() method.
		// _And_, each extant cell has been marked as either changed or not changed, with a change reason assigned.
		public override void Update()
		{
			base.Update();
			// The links and the intensity range are rebuilt only when supportsDensity changed
			// value; other updates leave them as they are.
			if (ISDB.CellChangeReasonIncludes(m_supportsDensity, ChangeReason.ValueChanged))
			{
				// set the min/max values for intensity and creates links to/from fake persistence
				bool supportsDensity = m_supportsDensity.Value;
				// With density the range is 1 to 1, pinning intensity at 1; without it the range
				// is 1 to 100.
				m_intensity.InitRange(1, supportsDensity ? 1 : 100);
				NumericCell fakePersistence = supportsDensity ? m_variableDecayTime : m_variableDotPersistence;

				// The links of an earlier report go first, so the proxy and gamma are tied only to
				// the cells this report chooses.
				foreach (LinkCell old in m_hwLinks)
				{
					// Each old link is removed from the children and disposed, so only one set of
					// four links is ever attached.
					RemoveChild(old);
					old.Dispose();
				}

				// The hardware value is copied first, so the proxy starts equal to the cell it is
				// about to follow.
				m_variablePersistence.SetValue(fakePersistence.Value);
				// The proxy follows the hardware cell's value and range; c2 below sends the
				// proxy's value back, so the two stay equal in either direction without copying
				// the range back.
				LinkCell c = new LinkCell(ISDB, "linkToVariablePersistence", m_variablePersistence, fakePersistence, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Range);
				AddChild(c);

				LinkCell c2 = new LinkCell(ISDB, "linkToHwSpecificPersistence", fakePersistence, m_variablePersistence, LinkCell.TrackWhat.Value);
				AddChild(c2);

				// select the correct gamma to link based on device pattern display capability
				NumericCell hwGamma = supportsDensity ? m_colorGammaDensity : m_colorGammaLegacy;

				// The same two-way pairing as for persistence: the proxy gamma takes the chosen
				// gamma's value and range, and c4 returns only the value.
				LinkCell c3 = new LinkCell(ISDB, "linkToGamma", m_colorGamma, hwGamma, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Range);
				AddChild(c3);

				LinkCell c4 = new LinkCell(ISDB, "linkToHwSpecificGamma", hwGamma, m_colorGamma, LinkCell.TrackWhat.Value);
				AddChild(c4);

				// Kept so the next change of supportsDensity can remove exactly these links.
				m_hwLinks = new LinkCell[] { c, c2, c3, c4 };
			}
		}


		protected override string GetDerivedSettingsDescription()
		{
			string prefix = base.GetDerivedSettingsDescription();

			// Any trace source other than Off replaces the base text with "On".
			if (TraceContent.Value != TraceDataSource.Off)
				prefix = "On";

			return prefix;
		}


		#region IDPSABitmapParameters Members

		INumericParameter IDPSABitmapParameters.ColorMin { get { return m_colorMin; } }
		INumericParameter IDPSABitmapParameters.ColorMax { get { return m_colorMax; } }
		IBooleanParameter IDPSABitmapParameters.ColorAutoscale { get { return m_colorAutoscale; } }
		INumericParameter IDPSABitmapParameters.ColorGamma { get { return m_colorGamma; } }

		IBooleanParameter IDPSABitmapParameters.DotPersistenceEnable { get { return m_dotPersistenceEnable; } }
		IEnumParameter<DotPersistenceType> IDPSABitmapParameters.DotPersistence { get { return m_dotPersistence; } }
		/// <summary>
		/// Exposes the proxy, so callers see decay time or dot persistence depending on
		/// supportsDensity.
		/// </summary>
		INumericParameter IDPSABitmapParameters.VariableDotPersistence { get { return m_variablePersistence; } }

		IBooleanParameter IDPSABitmapParameters.SupportsDensity { get { return m_supportsDensity; } }

        INumericParameter IDPSABitmapParameters.Intensity { get { return m_intensity; } }

		#endregion

		private NumericCell CreateColorCell(InstrumentStateDatabase db, string internalName, string displayName, decimal defaultValue, bool allowZero)
		{
            NumericCell cell = new NumericCell(ISDB, internalName, defaultValue, defaultValue);
			cell.SetDisplayAttributes(new DisplayAttributes(displayName, UnitsType.Percent, MetricPrefix.m, RoundMode.Decimal, 3));
            cell.SaveSubsetMembershipDontInherit = SaveSubset.Screen;

            cell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Decade);
            cell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);

			// Example: min gets 0 to 100 and max gets 1e-12 to 100, before UpdateColorRange
			// narrows either one.
			cell.SetRange(allowZero ? 0 : minColorDelta, 100);
			cell.MinimumValueForProportionalIncrement = 0.000000000001m;
			cell.MinimumLogarithmicIncrementValue = 0.000000000001m;
			cell.SetIncrementProportion(IncrementPolicySet.Coarse, 0.1);
			// The cell depends on itself so that its update function, UpdateColorRange, runs when
			// its own value changes.
			cell.MakeDependentOn(cell);
			cell.UpdateFunction = new Cell.CellUpdateFunction(UpdateColorRange);
			AddChild(cell);
			return cell;
		}

		private void UpdateColorRange(Cell _cell)
		{
            // Min is checked first, so if min and max both changed in one pass, only max's range
            // is adjusted.
            if (ISDB.CellChangeReasonIncludes(m_colorMin, ChangeReason.ValueChanged))
            {
                double min, max;
                m_colorMax.GetRange(out min, out max);
                // Max's lower bound becomes 1.25 times min, never below minColorDelta; min 40
                // gives 50, and min 0 gives 1e-12. The upper bound is kept.
                m_colorMax.SetRange(Math.Max(m_colorMin.Value * 1.25, minColorDelta), max);
            }
            else if (ISDB.CellChangeReasonIncludes(m_colorMax, ChangeReason.ValueChanged))
            {
                double autoMin, autoMax;
                m_colorMin.GetRange(out autoMin, out autoMax);
                // Min's upper bound becomes max divided by 1.25, so max 100 lets min go up to 80,
                // while min's lower bound is kept.
                m_colorMin.SetRange(autoMin, m_colorMax.Value / 1.25);
            }
		}
	}
}
