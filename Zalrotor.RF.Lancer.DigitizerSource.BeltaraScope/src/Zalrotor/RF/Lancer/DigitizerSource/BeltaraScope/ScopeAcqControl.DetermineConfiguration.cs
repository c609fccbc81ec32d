using Zalrotor.RF.RSA.Options;

namespace Zalrotor.RF.Lancer.DigitizerSource.BeltaraScope {
    public partial class ScopeAcqControl {
        /// <summary>
        /// Model and serial number come from the scope's identification reply
        /// (maker,model,serial,firmware); the enabled options from GetEnabledOptions.
        /// </summary>
        private void DetermineConfiguration() {
            string[] idn = GetGPIBDevice().getReplyForQuery("*IDN?").Split(',');
            m_nomenclature = idn.Length > 1 ? idn[1].Trim() : string.Empty;
            m_sn = idn.Length > 2 ? idn[2].Trim() : string.Empty;
            m_optionMask = new OptionMaskWrapper();
            GetEnabledOptions(m_optionMask);
        }
    }
}
