using Microsoft.Win32;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Reads values under HKLM\Software\Zalrotor\RSA; returns null when the key or value is absent.
	/// </summary>
	public static class RSARegistry
	{
		public static object GetValueFromRSAKey(string name)
		{
			object ret = null;
			RegistryKey rsaKey = Registry.LocalMachine.OpenSubKey("Software\\Zalrotor\\RSA");
			if (rsaKey != null)
			{
				ret = rsaKey.GetValue(name);
				rsaKey.Close();
			}
			return ret;
		}
	}
}
