/*
 * Carries an acquisition source's identifier, its type string, an optional initialization
 * parameter and an internal-only flag. All constructors funnel through initialize. Afterwards only
 * InitializationParameter can be changed publicly, and InternalOnly can be altered only by derived
 * classes through the protected field.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class AcquisitionSourceInformation
    {

        public AcquisitionSourceInformation(Identifier identifier, string type)
        {
            initialize(identifier, type, null, false);
        }

        /// <summary>
        /// The copy takes the identifier, type and parameter but resets InternalOnly to false; the
        /// two-argument overload sets it explicitly.
        /// </summary>
        public AcquisitionSourceInformation(AcquisitionSourceInformation info)
        {
            initialize(info.Identifier, info.AcquisitionSourceType, info.InitializationParameter, false);
        }
        
        public AcquisitionSourceInformation(AcquisitionSourceInformation info, bool internalOnly)
        {
            initialize(info.Identifier, info.AcquisitionSourceType, info.InitializationParameter, internalOnly);
        }

        #region Properties

        public Identifier Identifier { get { return m_id; } }
        public string AcquisitionSourceType { get { return m_type; } }

        public string InitializationParameter
        {
            get { return m_initParam; }
            set { m_initParam = value; }
        }

        public bool InternalOnly
        {
            get { return m_internalOnly; }
        }

        #endregion

        private void initialize(Identifier identifier, string type, string initializationParameter, bool internalOnly)
        {
            m_id = identifier;
            m_type = type;
            m_initParam = initializationParameter;
            m_internalOnly = internalOnly;
        }
        private Identifier m_id;
        private string m_type;
        private string m_initParam;
        protected bool m_internalOnly;
    }
}
