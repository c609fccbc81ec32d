/*
 * Adds one enumerated cell, maxTracePoints, to the children the base parameter cells create, and
 * exposes it through a read-only property.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Summary description for AnalogDemodVsTimeSharedParameterCells
    /// </summary>
    public class AnalogDemodVsTimeSharedParameterCells : ParameterCellsBase
    {
        /// <summary>
        /// Stays null until CreateChildren runs, so MaxTracePointsCell returns null before then.
        /// </summary>
        private EnumCell<MaxTracePoints> m_maxTracePoints;

        public AnalogDemodVsTimeSharedParameterCells(InstrumentStateDatabase db,
                string name, IAnalysis analysis) : base(db, name, analysis)
        {
        }

        public EnumCell<MaxTracePoints> MaxTracePointsCell
        {
            get
            {
                return m_maxTracePoints;
            }
        }
        public override void CreateChildren()
        {
            // The base children are created first, and this cell is added after them.
            base.CreateChildren();

            // Create the cell
            m_maxTracePoints = new EnumCell<MaxTracePoints>(ISDB, "maxTracePoints", MaxTracePoints.TenK, MaxTracePoints.TenK);
            m_maxTracePoints.Range = new MaxTracePoints[] { MaxTracePoints.NoLimit,
                MaxTracePoints.OneK, MaxTracePoints.TenK, MaxTracePoints.OneHundredK };
            m_maxTracePoints.SetDisplayAttributes("Max trace points");
            AddChild(m_maxTracePoints);

        }   // End CreateChildren


    } // End AnalogDemodVsTimeSharedParameterCells
}
