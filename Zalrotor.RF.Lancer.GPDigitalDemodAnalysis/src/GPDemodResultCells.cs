/*
 * Holds the result cells for the symbol offset, and picks which of two stored offsets the offset
 * cell takes. CreateChildren must run first so the cells exist. The ParameterCells setter then
 * ties the offset cell to the symbol position parameter. SetSymbolOffsetInfo supplies the
 * modulation type and the two candidate values. When the position parameter changes, the cell's
 * update function (UpdateSymbolOffset) writes either the primary or the secondary value.
 */
using System.Diagnostics.CodeAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class GPDemodResultCells : ResultCellsBase
    {
        #region Private Fields

        private GPDigitalDemodParameterCells m_parameterCells = null;
        private ScalarResultCell m_symbolOffset;
        private ScalarResultCell m_symbolOffsetPrimary;

        /// <summary>
        /// All three stay null until SetSymbolOffsetInfo runs, and UpdateSymbolOffset does nothing
        /// while any of them is null.
        /// </summary>
        private GPModulationType? m_modType = null;
        private double? m_primary = null;
        private double? m_secondary = null;

        #endregion

        #region Construction

        internal GPDemodResultCells(InstrumentStateDatabase db, string name, 
            IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the symbol offset result cell, in units of symbols (N).
        /// </summary>
        public ScalarResultCell SymbolOffset
        {
            get { return m_symbolOffset; }
        }

        public ScalarResultCell SymbolOffsetPrimary
        {
            get { return m_symbolOffsetPrimary; }
        }

        public GPDigitalDemodParameterCells ParameterCells
        {
            set
            {
                m_parameterCells = value;
                // Uses m_symbolOffset, so CreateChildren must already have run; a null value fails
                // on the property access.
                using (ISDB.BeginTransaction())
                {
                    m_symbolOffset.MakeDependentOn(m_parameterCells.SymbolPositionLocation);
                }
            }
        }

        #endregion

        #region Internal Methods

        public void SetSymbolOffsetInfo(GPModulationType modType, double primary, double secondary)
        { 	
            using (ISDB.BeginImplicitTransaction()) 
            {
                m_modType = modType;
                m_primary = primary;
                m_secondary = secondary;
            }
        }

        #endregion

        #region Public Methods

        [SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "ISDB")] 
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
            m_symbolOffset.UpdateFunction = UpdateSymbolOffset;
            // Neither offset cell is saved with the state, so both are filled again from the
            // stored offsets after each change.
            m_symbolOffset.Savable = false;
            AddChild(m_symbolOffset);

            m_symbolOffsetPrimary = new ScalarResultCell(ISDB, "symOffsetPrimary");
            m_symbolOffsetPrimary.Savable = false;
            AddChild(m_symbolOffsetPrimary);
        }

        #endregion

        #region Private Methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void UpdateSymbolOffset(Cell thisCell)
        {
            // Runs only when all four hold: the parameter cells are set, the position parameter's
            // change reason includes ValueChanged, and all three stored values are present.
            if (m_parameterCells != null && ISDB.CellChangeReasonIncludes(m_parameterCells.SymbolPositionLocation, ChangeReason.ValueChanged) && m_modType.HasValue && m_primary.HasValue && m_secondary.HasValue)
            {
                // Example: Gfsk with PulseEnd takes the secondary value. Gfsk with any other
                // position, or any other modulation type, takes the primary value.
                if (m_modType == GPModulationType.Gfsk && 
                    m_parameterCells.SymbolPositionLocation.Value ==
                    GPSymbolPositionType.PulseEnd)
                {
                    m_symbolOffset.SetValue(m_secondary.Value, m_symbolOffset.TimeSpan);
                }
                else
                {
                    m_symbolOffset.SetValue(m_primary.Value, m_symbolOffset.TimeSpan);
                }
            }
        }

        #endregion
    }
}
