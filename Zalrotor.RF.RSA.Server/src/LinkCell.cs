using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
   /// <summary>
   /// This cell provides a mechanism to link two NumericCells together (the listing and listened-to cell).  The polaritity is set when created and is as follows: <pre>
   /// LinkCell target = new LinkCell(ISDB, "LinkTest", calculatedValue, dependsValue);</pre>
   /// here we have:<br/>
   /// target - the calculated value -- linkCell sets this cell from the watched value<br/>
   /// dependentValue - the value that is watched. (what linkCell makes work)
   /// </summary>
   public class LinkCell : Cell
   {
      //********************************************************
      // The class members
      //********************************************************
      [Flags]
      public enum TrackWhat 
      { 
         Maximum           = 0x00001,
         Minimum           = 0x00002,
         Range             = 0x00004,
         Value             = 0x00008,
         IncrementSize     = 0x00010,
         DisplayAttributes = 0x00020,
         Auto              = 0x00040 
      }

      private static TrackWhat s_allRange = TrackWhat.Maximum | TrackWhat.Minimum | TrackWhat.Range;
      private TrackWhat m_trackWhat;
      private NumericCell m_target;
      private NumericCell m_dependeeCell;
      private INumericSetting m_dependee;
      private IsdbNotifyHelper m_notifies;
      
      //********************************************************
      // The class member functions
      //********************************************************

      public
      LinkCell(InstrumentStateDatabase db, string name, INumericParameter target, INumericSetting dependee)
      : base(db, name)
      {
         Initialize(target as NumericCell, dependee, TrackWhat.Range);
      }

      /// <summary>
      /// the constructor includes the specification of what to track (min, max or range) otherwise the behavior is the
      /// same as the four argument version of the LinkCell constructor.
      /// </summary>
      /// <param name="db">State Database</param>
      /// <param name="name">name of the object -- see Cell for details</param>
      /// <param name="target">The calculated value -- linkCell sets this cell from the dependee.</param>
      /// <param name="dependee">The value that will be watched.</param>
      /// <param name="track">track min, max or range</param>
      public
      LinkCell(InstrumentStateDatabase db, string name, INumericParameter target, INumericSetting dependee, TrackWhat track)
      : base(db, name)
      {
         Initialize(target as NumericCell, dependee, track);
      }

      #region public member functions
      
      /// <summary>
      /// Adds to the list of parameters that are tracked.
      /// </summary>
      /// <param name="add">What parameter to start watching.</param>
      public void
      AddTracking(TrackWhat add)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            m_trackWhat = m_trackWhat | add;
            if (m_dependeeCell != null)
            {
               m_dependeeCell.Changed(GetChangeReason(add));
            }
         }
      }
      /// <summary>
      /// Remove an object from the tracking list -- if object not on list, no action is taken.
      /// </summary>
      /// <param name="remove">What parameter to stop watching.</param>
      public void 
      RemoveTracking(TrackWhat remove)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            m_trackWhat = m_trackWhat & ~remove;
         }
      }

      /// <summary>
      /// Return a copy of the “track” object -- this is all that is stored here and you can then check on
      /// tracking return.Maximum etc.
      /// </summary>
      public TrackWhat
      Tracking
      {
         get
         {
            TrackWhat ret;
            using (ISDB.BeginImplicitTransaction())
            {
               ret = m_trackWhat;
            }

            return ret;
         }
      }
      #endregion

      //********************************************************
      // Virtual members from cell.
      //********************************************************
      public override void
      Update()
      {
         if ((m_trackWhat & s_allRange) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.Change4))
         {
            double min, max;
            m_dependee.GetRange(out min, out max);
            AdjustTargetRange(min, max, m_dependeeCell.BaseUnits);
         }

         if ((m_trackWhat & TrackWhat.Value) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell,ChangeReason.ValueChanged))
         {
            m_target.SetValue(m_dependee.Value, m_dependeeCell.BaseUnits); 
         }

         if ((m_trackWhat & TrackWhat.IncrementSize) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell,ChangeReason.Change3))
         {
            IncrementPolicySet set = 0;
            m_target.SetIncrementSizeDecimal(set, m_dependeeCell.GetIncrementSizeDecimal(set));
            set = IncrementPolicySet.Fine;
            m_target.SetIncrementSizeDecimal(set, m_dependeeCell.GetIncrementSizeDecimal(set));
         }

         if((m_trackWhat & TrackWhat.DisplayAttributes) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell,ChangeReason.ValueChanged))
         {
            DisplayAttributes attrs = m_dependeeCell.GetDisplayAttributes();
            m_target.SetNumericDisplayAttributes(attrs.BaseUnits, attrs.UnitsPrefix, attrs.RoundingMode, attrs.NumberRoundingDigits);
         }

         if ((m_trackWhat & TrackWhat.Auto) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell,ChangeReason.Change6))
         {
            m_target.SetAuto(m_dependeeCell.Auto);
         }
      }

      public override void 
      Dispose()
      {
         if (m_notifies != null)
         {
            m_notifies.Dispose();
         }
         base.Dispose();
      }

      #region Utilities

      //*************************************************************
      // Utility functions
      //*************************************************************
      private void
      Initialize(NumericCell target, INumericSetting dependee, TrackWhat track)
      {
         // check for argument errors
         if (target == null || dependee == null)
         {
            return;
         }

         m_trackWhat = track;
         m_target = target;
         m_dependee = dependee;
         m_dependeeCell = dependee as NumericCell;

         Savable = false;      // If it's our cell that we are linking to, just forget us [WSE-220]
                               // if it's not our cell, don't let the target not save us [WSE-644]
         if (m_dependeeCell != null && m_dependeeCell.ISDB == ISDB)
         {
            SetupDependency(target, m_dependeeCell);
         }
         else
         {
            SetupDependency(target, dependee);
         }
      }
      
      //
      // if the dependee object is a cell, then we do things a little differently
      // as we want to keep the track of the dependency so that we can remove it if 
      // we toss this object away.
      private void 
      SetupDependency(NumericCell target, NumericCell dependee)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            MakeDependentOn(dependee);

            //
            // In the dependee -- we create.  When the dependee changes, then
            // we create a dependency event that the server will handle.  At that point
            // we will then turn around and change our value -- this change will have been parsed
            // already and will not need to be updated until the new dependant parameter changes.  This
            // works provided that the dependency list contains a complete listing of all objects in there.
            //
            dependee.Changed(GetChangeReason(m_trackWhat));
         }
      }

      private void 
      SetupDependency(NumericCell target, INumericSetting dependee)
      {
         m_notifies = new IsdbNotifyHelper();
         if ((m_trackWhat & s_allRange) != 0)
         {
            m_notifies.Add((IDisposed2)m_dependee, "RangeChanged", dependee_RangeChanged, true);
         }

         if ((m_trackWhat & TrackWhat.Value) != 0)
         {
            m_notifies.Add((IDisposed2)dependee, dependee_ValueChanged, true);
         }

         m_notifies.Initialize();      
      }

      private void
      dependee_RangeChanged(object sender, EventArgs e)
      {
         INumericSetting dependee = sender as INumericSetting;
         if (sender != null)
         {
            double min, max;
            UnitsType units;
            dependee.GetRange(out min, out max);
            units = dependee.BaseUnits;
            AdjustTargetRange(min, max, units);
         }
      }

      private void
      dependee_ValueChanged(object sender, EventArgs e)
      {
         INumericSetting dependee = sender as INumericSetting;

         if (sender != null && (m_trackWhat & TrackWhat.Value) != 0)
         {
            UnitsType units = dependee.BaseUnits;
            m_target.SetValue(dependee.Value, units);
         }
      }

      private void
      AdjustTargetRange(double min, double max, UnitsType units)
      {
         if ((m_trackWhat & TrackWhat.Range) != 0 ||
             (m_trackWhat & (TrackWhat.Minimum | TrackWhat.Maximum)) == (TrackWhat.Minimum | TrackWhat.Maximum))
         {
            m_target.SetRange(min, max, units);
         }
         else if ((m_trackWhat & TrackWhat.Maximum) != 0)
         {
            m_target.SetMaximum(max, units);
         }
         else if ((m_trackWhat & TrackWhat.Minimum) != 0)
         {
            m_target.SetMinimum(min, units);
         }
      }

      private ChangeReason
      GetChangeReason(TrackWhat track)
      {
         ChangeReason reason = 0;
         if((track & s_allRange) != 0)
         {
            reason |= ChangeReason.Change4;
         }
         if((track & TrackWhat.Value) != 0)
         {
            reason |= ChangeReason.ValueChanged;
         }
         if((track & TrackWhat.IncrementSize) != 0)
         {
            reason |= ChangeReason.Change3;
         }
         if((track & TrackWhat.Auto) != 0)
         {
            reason |= ChangeReason.Change6;
         }

         return reason;
      }
      #endregion      
   }
}
