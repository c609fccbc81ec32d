using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// The source side of save on trigger: each acquisition is handed to the save on trigger cell,
    /// and the next one is taken once its saves are done.
    /// </summary>
    public partial class DataSource : ISaveOnTriggerClient
    {
        private MethodInvoker m_performSaveOnTrigger;
        private AutoResetEvent m_saveOnTriggerComplete = new AutoResetEvent(false);

        public MethodInvoker PerformActionDelegate
        {
            set { m_performSaveOnTrigger = value; }
        }

        public bool ShouldSaveData(string fileExtension)
        {
            return true;
        }

        public bool ShouldSavePicture(ImageFileFormat format)
        {
            return true;
        }

        public void ActionComplete()
        {
            m_saveOnTriggerComplete.Set();
        }

        private void SaveOnTrigger()
        {
            if (m_performSaveOnTrigger != null)
            {
                m_performSaveOnTrigger();
                m_saveOnTriggerComplete.WaitOne();
            }
        }
    }
}
