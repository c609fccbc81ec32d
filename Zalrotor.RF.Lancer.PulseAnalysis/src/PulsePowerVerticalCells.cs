/*
 * Exposes the inherited power vertical-scale cells through the IVerticalCells interface and adds
 * SetScale, which writes a new vertical range into the instrument state database. Each explicit
 * interface member returns the inherited member of the same name, so callers using IVerticalCells
 * read and write the same cells the base class owns. In log mode the range is anchored at its top
 * edge, and otherwise at its bottom edge.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulsePowerVerticalCells : PowerVerticalCells, IVerticalCells
    {
        public PulsePowerVerticalCells(InstrumentStateDatabase db, String name, Identifier analysisId )
        :base(db, name, analysisId)
        {
        }

        /// <summary>
        /// Both writes share one implicit transaction so they are applied together. For example,
        /// offset -100 and length 50 in log mode set the top to -50 and the scale to 50, while in
        /// linear mode they set the bottom to -100 and the scale to 50.
        /// </summary>
        public void SetScale(decimal offset, decimal length)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.LogMode)
                {
                    this.TopOfGraphCell.SetValueDecimal(offset + length);  
                    this.ScaleCell.SetValueDecimal(length);
                }
                else
                {
                    this.BottomOfGraphCell.SetValueDecimal(offset);
                    this.ScaleCell.SetValueDecimal(length);
                }
            }
        }

        NumericCell IVerticalCells.dBperDivCell
        {
            get { return this.dBperDivCell; }
        }

        NumericCell IVerticalCells.ScaleCell
        {
            get { return this.ScaleCell; }
        }

        NumericCell IVerticalCells.TopOfGraphCell
        {
            get { return this.TopOfGraphCell; }
        }

        NumericCell IVerticalCells.BottomOfGraphCell
        {
            get { return this.BottomOfGraphCell; }
        }

        NumericCell IVerticalCells.OffsetCell
        {
            get { return this.OffsetCell; }
        }

        BooleanCell IVerticalCells.AutoScaleCell
        {
            get { return this.AutoScaleCell; }
        }


        IAxisWindow IVerticalCells.VerticalAxisWindow
        {
            get { return this.VerticalAxisWindow; }
        }

        BooleanCell IVerticalCells.ResetScaleCell
        {
            get { return this.ResetScaleCell; }
        }

        bool IVerticalCells.LogMode
        {
            get { return this.LogMode; }
        }
    }
}
