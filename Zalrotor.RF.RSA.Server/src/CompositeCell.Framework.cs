using System.Collections;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public partial class CompositeCell : IEnumerable<Cell>
    {
        private bool m_childrenInherit;

        /// <summary>
        /// Children take the save subsets of this cell (now and when it changes), except those
        /// given their own with SaveSubsetMembershipDontInherit.
        /// </summary>
        public bool ChildrenInheritSaveSubsetMembership
        {
            get { return m_childrenInherit; }
            set
            {
                m_childrenInherit = value;
                foreach (Cell c in m_children)
                {
                    InheritSaveSubsetMembership(c);
                }
            }
        }

        public override SaveSubset SaveSubsetMembership
        {
            get { return base.SaveSubsetMembership; }
            set
            {
                base.SaveSubsetMembership = value;
                if (m_children != null)
                {
                    foreach (Cell c in m_children)
                    {
                        InheritSaveSubsetMembership(c);
                    }
                }
            }
        }

        private void InheritSaveSubsetMembership(Cell child)
        {
            if (m_childrenInherit && !child.HasOwnSaveSubsetMembership)
            {
                child.SaveSubsetMembership = SaveSubsetMembership;
            }
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            foreach (Cell c in m_children.ToArray())
            {
                c.CreateDependencies();
            }
        }

        /// <summary>Writes this cell's own start element; Save then writes the children.</summary>
        protected virtual void BaseSave(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
        }

        /// <summary>The child a saved cell of that type and name is restored into (by name).</summary>
        protected virtual Cell FindChildForRestore(string cellType, string cellName, SaveSubset restoreWhat)
        {
            return FindChild(cellName);
        }

        /// <summary>Whether the child is saved (save true) or restored with this cell.</summary>
        protected virtual bool ChildShouldPersist(Cell child, SaveSubset saveWhat, bool save)
        {
            return true;
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return m_children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_children.GetEnumerator();
        }
    }
}
