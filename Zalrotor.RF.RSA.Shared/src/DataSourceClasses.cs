using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Holds data source type and instance
	/// </summary>
	[Serializable]
	public class DataSourceInstance
	{
		/// <summary>
		/// .NET type name of the data source
		/// </summary>
		public string DataSourceType;
		/// <summary>
		/// Instance of the data source - the instances are assigned in order
		/// </summary>
		public int Instance;

		/// <param name="dataSourceType">.NET type name of the data source.</param>
		/// <param name="instance">Instance of the data source.</param>
		public DataSourceInstance(string dataSourceType, int instance)
		{
			// Both values are stored as given, and there are no checks.
			DataSourceType = dataSourceType;
			Instance = instance;
		}
	}


    /// <summary>Simple class that encapsulates the description of 
    /// a setting and its value.  Only used in the RestoreCSV stuff.</summary>
    public class Setting
    {
        /// <summary>The description of the setting</summary>
        public String Description;
		/// <summary>The actual value of the setting described by Description</summary>
        public String Value;

        /// <param name="descr">The description of the actual value.</param>
        /// <param name="val">The actual value.</param>
        public Setting(String descr, String val)
        {
            // Both strings are stored as given, and null is allowed.
            this.Description = descr;
            this.Value = val;
        }

    }
}
