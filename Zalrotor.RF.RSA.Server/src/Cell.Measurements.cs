namespace Zalrotor.RF.RSA.Server
{
    public abstract partial class Cell
    {
        /// <summary>
        /// Gets or sets whether the parent's save subsets are handed to this cell; false keeps its own.
        /// </summary>
        public bool InheritSaveSubsetMembership
        {
            get { return !m_ownSaveSubsetMembership; }
            set { m_ownSaveSubsetMembership = !value; }
        }

        /// <summary>
        /// Removes every dependency of this cell on other cells.
        /// </summary>
        public void RemoveAllDependees()
        {
            foreach (Cell c in m_dependees.ToArray())
            {
                RemoveDependencyOn(c);
            }
        }
    }
}
