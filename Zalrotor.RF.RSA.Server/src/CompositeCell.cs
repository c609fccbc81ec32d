/*
 * Fans defaulting, capturing of defaults, touching, saving, restoring, dumping and disposal out
 * from this cell to its ordered list of child cells. Adding a child raises Change1 on this cell
 * and removing one raises Change2, and a child is either parented by this cell or only listed.
 * Saving writes this cell through BaseSave and then each child that is savable, shares a flag with
 * the requested subsets and passes ChildShouldPersist. Restoring walks the archive's elements and
 * matches each one to a child through FindChildForRestore, using RestoreCells, which the database
 * also uses for its top-level cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell that owns child cells and saves, restores, defaults and dumps them with itself.
    /// </summary>
    public partial class CompositeCell : Cell
    {
        /// <summary>
        /// Insertion order is the order of saving and dumping, and List.Add does not check for
        /// repeats, so a cell added twice is saved twice.
        /// </summary>
        private List<Cell> m_children = new List<Cell>();
        /// <summary>
        /// Only AllNotify makes NotifiesOnChildChange true; the default AddDeleteNotify does not.
        /// </summary>
        private CollectionNotifyPolicy m_policy = CollectionNotifyPolicy.AddDeleteNotify;
        /// <summary>
        /// When false, AddChild lists the child without setting its Parent, so Dispose later leaves
        /// it alone.
        /// </summary>
        private bool m_makeParent = true;

        public CompositeCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            m_cellType = "CompositeCell";
        }

        /// <param name="notifyParent">Changes of the children are passed on to this cell (AllNotify).</param>
        /// <param name="makeParent">The children added become children of this cell in the tree.</param>
        public CompositeCell(InstrumentStateDatabase db, string name, bool notifyParent, NotifyPriority priority,
            CollectionNotifyPolicy policy, bool makeParent)
            : this(db, name)
        {
            ConstraintPriority = priority;
            // notifyParent true always yields AllNotify whatever policy is passed; false keeps the
            // given policy.
            m_policy = notifyParent ? CollectionNotifyPolicy.AllNotify : policy;
            m_makeParent = makeParent;
        }

        /// <summary>
        /// Returns the live list itself, so edits made through it bypass the Parent, subset
        /// inheritance and Changed handling of AddChild and RemoveChild.
        /// </summary>
        public List<Cell> Children
        {
            get { return m_children; }
        }

        internal bool NotifiesOnChildChange
        {
            get { return m_policy == CollectionNotifyPolicy.AllNotify; }
        }

        public virtual void CreateChildren() { }

        public void AddChild(Cell cell)
        {
            m_children.Add(cell);
            // This copies this cell's save subsets only when ChildrenInheritSaveSubsetMembership
            // is on and the child has none of its own.
            InheritSaveSubsetMembership(cell);
            if (m_makeParent)
            {
                cell.Parent = this;
            }
            Changed(ChangeReason.Change1);
        }

        public void RemoveChild(Cell cell)
        {
            // Remove returns false for a cell not in the list, so no Parent is touched and no
            // Change2 is raised; of repeated entries only the first goes.
            if (m_children.Remove(cell))
            {
                // A child that was listed without being parented keeps whatever Parent it has.
                if (cell.Parent == this)
                {
                    cell.Parent = null;
                }
                Changed(ChangeReason.Change2);
            }
        }

        public Cell FindChild(string name)
        {
            // Returns the first child with that name, or null when there is none.
            return m_children.Find(c => c.Name == name);
        }

        public override void MakeDefaultCurrent()
        {
            // Iterates over a snapshot, so a change to the list during the loop does not break it;
            // non-defaultable children keep their values.
            foreach (Cell c in m_children.ToArray())
            {
                if (c.Defaultable)
                {
                    c.MakeDefaultCurrent();
                }
            }
        }

        public override void MakeCurrentDefault()
        {
            foreach (Cell c in m_children.ToArray())
            {
                c.MakeCurrentDefault();
            }
        }

        public override void Touch()
        {
            foreach (Cell c in m_children.ToArray())
            {
                c.Touch();
            }
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            BaseSave(archive, saveWhat);
            foreach (Cell c in m_children)
            {
                // Membership A|B against a request of B passes, against C fails; each written
                // child's Save is paired with its EndSave.
                if (c.Savable && (c.SaveSubsetMembership & saveWhat) != 0 && ChildShouldPersist(c, saveWhat, true))
                {
                    c.Save(archive, saveWhat);
                    c.EndSave(archive);
                }
            }
        }

        /// <summary>
        /// Restores the children found in the archive by name; unknown cells are skipped.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            RestoreCells(archive, restoreWhat, (type, name) => FindChildForRestore(type, name, restoreWhat));
        }

        internal static void RestoreCells(CellArchive archive, SaveSubset restoreWhat, Func<string, string, Cell> find)
        {
            string cellType, cellName;
            // The loop ends when ReadStartCell finds no start element, which is at this cell's end
            // element or the end of the document.
            while (archive.ReadStartCell(out cellType, out cellName))
            {
                Cell c = find(cellType, cellName);
                // Unknown, unsavable or unrequested elements are skipped whole, their children
                // included, so the reader lands on the next sibling.
                if (c == null || !c.Savable || (c.SaveSubsetMembership & restoreWhat) == 0)
                {
                    archive.Reader.Skip();
                    continue;
                }
                // A name that matches a cell of a different type is an error, not a skip.
                if (c.CellTypeName != cellType)
                {
                    archive.ThrowRestoreError("Cell being restored does not match found in archive\nArchive: " + cellType + " Cell: " + c.CellTypeName);
                }
                // When SkipToElementContent reports no content, the cell is not restored and keeps
                // its value.
                if (archive.SkipToElementContent())
                {
                    c.Restore(archive, restoreWhat);
                    // The child's Restore may stop early, so skipping to this type's end element
                    // and reading it leaves the reader past the element for the next
                    // ReadStartCell.
                    archive.SkipToEndElement(cellType);
                    archive.Reader.ReadEndElement();
                }
            }
        }

        public override void Dump(StreamWriter o, DumpReason reason, int level)
        {
            base.Dump(o, reason, level);
            foreach (Cell c in m_children)
            {
                // Children are dumped one level deeper than this cell.
                c.Dump(o, reason, level + 1);
            }
        }

        public override void Dispose()
        {
            // Only the cells it parents: a cell owned elsewhere (AddChildNotParent) stays.
            foreach (Cell c in m_children.ToArray())
            {
                if (c.Parent == this)
                {
                    c.Dispose();
                }
            }
            // Clearing drops the unparented cells from the list without disposing them.
            m_children.Clear();
            base.Dispose();
        }
    }
}
