/*
 * Editable mask extending the read-only mask. Points are added, deleted and undone, or built from
 * x and y arrays or from a span and reference level. They are read back into caller arrays and
 * imported or exported by file name.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using Zalrotor.RF.Lancer;

    public interface IMask : IReadOnlyMask
    {
        IMaskPoint this[int index] { get; }
        void AddPoint(double x, double y);
        void DeletePoint(IMaskPoint point);
        void BeginPointEdit();
        void EndPointEdit();
        void Undo();
        void CreateFromPoints(double[] x, double[] y);
        void CreateDefault(double span, double refLevel);

        /// <summary>
        /// The arrays are passed by ref, so the callee can replace them, and the second overload
        /// also takes y units.
        /// </summary>
        void GetPoints(
            ref double[] x,
            ref double[] y);
        void GetPoints(
            ref double[] x,
            ref double[] y,
            UnitsType yUnits);
        
        void Import(string filename);
        void Export(string filename);

        IMaskPoint SelectedPoint { get; }
        IBooleanParameter UndoAvailable { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { set; }
        double AcquisitionSpan { get; set; }

        event EventHandler SelectedIndexChanged;
    }
}
