using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
   /// <summary>
   /// This cell provides a mechanism to link two booleanCells together (the listing and listened-to cell).  The polaritity is set when created and is as follows: <pre>
   /// BooleanLinkCell target = new BooleanLinkCell(ISDB, "BooleanlinkTest", calculatedValue, dependsValue);</pre>
   /// here we have:<br/>
   /// target - the calculated value -- booleanLinkCell sets this cell from the watched value<br/>
   /// dependentValue - the value that is watched. (what booleanLinkCell makes work)
   /// </summary>
   public class BooleanLinkCell : Cell
   {
      private BooleanCell m_target;
      private BooleanCell m_dependeeCell;
      private IBooleanSetting m_dependee;
      private IsdbNotifyHelper m_notifies;

      public
      BooleanLinkCell(InstrumentStateDatabase db, string name, IBooleanParameter target, IBooleanSetting dependee)
      : base(db, name)
      {
         Initialize(target as BooleanCell, dependee);
      }

      #region Overrides
      public override void Update()
      {
         if (ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.ValueChanged))
         {
            m_target.SetValue(m_dependee.Value);
         }
      }

      public override void Dispose()
      {
         if (m_notifies != null)
         {
            m_notifies.Dispose();
         }

         base.Dispose();
      }
      #endregion

      #region Utilities

      private void Initialize(BooleanCell target, IBooleanSetting dependee)
      {
         // check for argument errors
         if (target == null || dependee == null)
         {
            return;
         }

         m_target = target;
         m_dependee = dependee;
         m_dependeeCell = dependee as BooleanCell;

         Savable = false;     // If it's our cell that we are linking to, just forget us [WSE-206]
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
      private void SetupDependency(BooleanCell target, BooleanCell dependee)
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
            dependee.Changed(ChangeReason.ValueChanged);
         }
      }

      private void SetupDependency(BooleanCell target, IBooleanSetting dependee)
      {
         m_notifies = new IsdbNotifyHelper();
         m_notifies.Add((object)dependee, dependee_ValueChanged, true);

         m_notifies.Initialize();
      }

      private void dependee_ValueChanged(object sender, EventArgs e)
      {
         IBooleanSetting dependee = sender as IBooleanSetting;

         if (sender != null)
         {
            m_target.SetValue(dependee.Value);
         }
      }

      #endregion
   }
}
