/*
 * Holds the settings of the constellation trace on top of the standard savable trace cells. It
 * adds a drawing-mode cell whose update function makes the trace's Enable follow the selected
 * mode. The class is saved as part of the selected-trace subset.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    [SaveSubset(SaveSubset.SelectedTrace)]
    public class ConstellationTraceParameterCells : SavableTraceCells, IConstellationTraceParameters
    {
        private EnumCell<ConstellationTraceDrawing> m_drawing;

        public ConstellationTraceParameterCells(
            InstrumentStateDatabase db,
            string name,
            string description,
            TraceSelection trace,
            bool defaultActive,
            bool defaultEnabled)
            : base( db, name, description, trace,null,null, defaultActive, defaultEnabled)
        { }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Defaults to Vectors.
            m_drawing = new EnumCell<ConstellationTraceDrawing>(this.ISDB, "drawing",
                ConstellationTraceDrawing.Vectors,ConstellationTraceDrawing.Vectors);
            // The update function switches Enable on only while the drawing is Vectors.
            m_drawing.UpdateFunction = UpdateConstellationDrawing;
            AddChild(m_drawing);
        }
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Makes the drawing cell depend on itself, so its update function is tied to changes
            // of its own value.
            m_drawing.MakeDependentOn(m_drawing);
        }
        #region IConstellationTraceDrawingParameters Members

        public IEnumParameter<ConstellationTraceDrawing> ConstellationDrawing
        {
            get { return m_drawing; }
        }
        #endregion
        #region drawing update function
        private void UpdateConstellationDrawing(Cell thisCell)
        {
            // Reacts only when the reason includes a value change, so other reasons leave Enable
            // as it is.
            if (ISDB.CellChangeReasonIncludes(m_drawing,ChangeReason.ValueChanged))
            {
                Enable.Value = m_drawing.Value == ConstellationTraceDrawing.Vectors;
            }
        }
        #endregion drawing update function
    }
}
