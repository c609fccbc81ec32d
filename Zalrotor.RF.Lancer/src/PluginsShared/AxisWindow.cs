/*
 * Holds the offset and scale parameters for one axis window, the offset mode, and a pivot position
 * between 0 and 1 that SetParameters derives again from the mode. The IAxisWindow members are
 * explicit, so callers reach them only through that interface. ResetWindow does not change any
 * state here; it raises the reset parameter that was passed in.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{

    public class AxisWindow : RemotableObject, IAxisWindow
    {
        private INumericParameter offset;
        private INumericParameter scale;
        private OffsetMode mode;
        private IBooleanParameter reset;
        /// <summary>
        /// Stored as a decimal while the interface exposes a double, so setting NaN or an infinity
        /// through the interface throws OverflowException on the cast.
        /// </summary>
        private decimal pivotPosition;
        private bool suspendDuringDrag;

        /// <summary>
        /// reset may be null, in which case ResetWindow does nothing.
        /// </summary>
        public AxisWindow(INumericParameter offset, INumericParameter scale, OffsetMode mode, IBooleanParameter reset)
        {
            this.reset = reset;

            SetParameters(offset, scale, mode);
        }

        #region IAxisWindow Members

        double IAxisWindow.PivotPosition
        {
            get
            {
                return (double)pivotPosition;
            }
            set
            {
                pivotPosition = (decimal)value;
            }
        }

        INumericParameter IAxisWindow.Scale
        {
            get
            {
                return scale;
            }
        }

        INumericParameter IAxisWindow.Offset
        {
            get
            {
                return offset;
            }
        }

        OffsetMode IAxisWindow.OffsetMode
        {
            get
            {
                return mode;
            }
        }

        void IAxisWindow.ResetWindow()
        {
            if (reset != null)
            {
                reset.Value = true;
            }
        }

        bool IAxisWindow.SuspendAnalysisDuringDrag
        {
            get
            {
                return suspendDuringDrag;
            }
        }

        #endregion

        public void SetParameters(INumericParameter offset, INumericParameter scale, OffsetMode mode)
        {
            this.offset = offset;
            this.scale = scale;
            this.mode = mode;
            // Each call snaps the pivot back to the mode's anchor and discards any pivot that was
            // set through the interface.
            ResetPivot();
        }

        public void SetDragSuspension(bool suspend)
        {
            suspendDuringDrag = suspend;
        }

        private void ResetPivot()
        {
            // Beginning, Mid and End map to 0, 0.5 and 1; any other mode leaves the previous pivot
            // untouched.
            switch (mode)
            {
                case OffsetMode.Beginning:
                    (this as IAxisWindow).PivotPosition = 0.0;
                    break;
                case OffsetMode.Mid:
                    (this as IAxisWindow).PivotPosition = 0.5;
                    break;
                case OffsetMode.End:
                    (this as IAxisWindow).PivotPosition = 1.0;
                    break;
            }
        }
    }
}
