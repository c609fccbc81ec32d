namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// (old) Interface for saving and restoring system serial #, key and product nomenclature
	/// </summary>
    public interface IProvideConfigurationPersistence
    {
        /// <summary>
        /// Each getter returns false if the value could not be read; in that case the out string
        /// should not be used.
        /// </summary>
        bool GetOptionKeyString(out string key);
        bool GetSerialNumber(out string serial);
        bool GetProductNomenclature(out string nomenclature);
        /// <summary>
        /// Each setter returns false if the value was not stored.
        /// </summary>
        bool SetOptionKeyString(string key);
        bool SetSerialNumber(string serial);
        bool SetProductNomenclature(string nomenclature);
    }
}
