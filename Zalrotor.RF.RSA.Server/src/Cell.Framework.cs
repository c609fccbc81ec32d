using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public abstract partial class Cell
    {
        /// <summary>Recomputes a cell from the cells it depends on.</summary>
        public delegate void CellUpdateFunction(Cell thisCell);

        private bool m_ownSaveSubsetMembership;

        /// <summary>Runs in Update, at the end of a transaction in which a dependee changed.</summary>
        public CellUpdateFunction UpdateFunction { get; set; }

        /// <summary>A change of this cell also counts as a change of its parent.</summary>
        public bool NotifyParent { get; set; }

        /// <summary>
        /// The save subsets of this cell, kept when the parent hands its membership to its children.
        /// </summary>
        public SaveSubset SaveSubsetMembershipDontInherit
        {
            get { return SaveSubsetMembership; }
            set
            {
                m_ownSaveSubsetMembership = true;
                SaveSubsetMembership = value;
            }
        }

        internal bool HasOwnSaveSubsetMembership
        {
            get { return m_ownSaveSubsetMembership; }
        }

        /// <summary>Makes this cell dependent on the cells it is computed from (see MakeDependentOn).</summary>
        public virtual void CreateDependencies() { }

        public void SetDisplayAttributes(string longName)
        {
            SetDisplayAttributes(longName, longName);
        }

        /// <summary>The top composite cell of the tree this cell is in.</summary>
        public CompositeCell FindRootAncestor()
        {
            CompositeCell root = this as CompositeCell ?? Parent;
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }
            return root;
        }
    }
}
