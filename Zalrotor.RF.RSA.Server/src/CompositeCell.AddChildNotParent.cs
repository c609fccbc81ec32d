namespace Zalrotor.RF.RSA.Server
{
    public partial class CompositeCell
    {
        /// <summary>Adds a cell owned elsewhere (shared by several collections) without becoming its parent.</summary>
        public void AddChildNotParent(Cell cell)
        {
            m_children.Add(cell);
            InheritSaveSubsetMembership(cell);
            Changed(ChangeReason.Change1);
        }
    }
}
