using System;

namespace Zalrotor.RF.RSA.Options
{
    public partial class OptionKey
    {
        private string m_serialNumber;
        private string m_nomenclature;

        /// <summary>
        /// Keeps the serial number and nomenclature a key is checked against.
        /// </summary>
        public bool SetProductInformation(string serialNumber, string nomenclature)
        {
            m_serialNumber = serialNumber;
            m_nomenclature = nomenclature;
            return !String.IsNullOrEmpty(serialNumber) && !String.IsNullOrEmpty(nomenclature);
        }

        /// <summary>
        /// The key decoding algorithm is not available, so every key is refused.
        /// </summary>
        public bool SetKey(string key)
        {
            return false;
        }

        /// <summary>
        /// No key has been accepted, so no option is enabled: the mask is left as it is.
        /// </summary>
        public OptionKeyStatus GetOptionMask(OptionMaskWrapper mask)
        {
            return OptionKeyStatus.BadKeystring;
        }
    }
}
