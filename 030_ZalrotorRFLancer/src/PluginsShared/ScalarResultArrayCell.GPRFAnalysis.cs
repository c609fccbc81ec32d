using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ScalarResultArrayCell
    {
        /// <summary>Makes the array hold count elements: new ones are invalid, extra ones are dropped from the end.</summary>
        public void SetCount(int count)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (count < m_values.Count)
                {
                    m_values.RemoveRange(count, m_values.Count - count);
                }
                while (m_values.Count < count)
                {
                    m_values.Add(ScalarResult.InvalidValue);
                }
                Changed(ChangeReason.ValueChanged);
            }
        }
    }
}
