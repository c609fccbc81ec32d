namespace Zalrotor.RF.RSA.Server
{
    public partial class CompositeCell
    {
        /// <summary>Removes every child, each as RemoveChild does.</summary>
        public void RemoveAllChildren()
        {
            foreach (Cell cell in m_children.ToArray())
            {
                RemoveChild(cell);
            }
        }
    }
}
