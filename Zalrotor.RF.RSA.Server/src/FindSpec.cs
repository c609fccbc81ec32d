namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A path of cell names (root first) that picks a cell out of a saved cell tree.
    /// </summary>
    public class FindSpec
    {
        public const string PathSeparator = "/";

        private string[] m_names;

        public FindSpec(string separator, string path)
        {
            m_names = path.Split(new string[] { separator }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public string[] Names
        {
            get { return m_names; }
        }
    }
}
