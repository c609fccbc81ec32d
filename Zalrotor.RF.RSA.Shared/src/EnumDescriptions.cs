using System;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
	#region enum descriptions

	/// <summary>
	/// Pairs an enumeration with a description string
	/// </summary>
	public class AttributedEnum
	{
		/// <summary>
		/// Retrieves the description associated with the associated ValueDescriptionAttribute attribute for the enum that it converts
		/// </summary>
		/// <param name="enumValue">the enumeration that needs converted</param>
		/// <returns>The string value associated with the enumValue</returns>
		public static string ToString(object enumValue)
		{
			string ret = string.Empty;

			if (enumValue == null)
			{
				return ret;
			}
			Type type = enumValue.GetType();

			ret = Enum.GetName(type, enumValue);

			FieldInfo fieldInfo = ret == null ? null : type.GetField(ret);

			ret = GetValueDescription(fieldInfo);

			return ret;
		}

        /// <summary>
		/// Retrieves the description associated with the associated ValueAbbreviationAttribute attribute for the enum that it converts
		/// </summary>
		/// <param name="enumValue">the enumeration that needs converted</param>
		/// <returns>The string value associated with the enumValue</returns>
		public static string ToStringAbbreviated(object enumValue)
		{
			string ret = string.Empty;

			if (enumValue == null)
			{
				return ret;
			}
			Type type = enumValue.GetType();

			ret = Enum.GetName(type, enumValue);

			FieldInfo fieldInfo = ret == null ? null : type.GetField(ret);

			ret = GetAbbreviationDescription(fieldInfo);

			return ret;
		}

		/// <summary>
		/// Converts a ValueDescription attribute value to the corresponding enum value
		/// </summary>
		/// <param name="enumType">the type of the enumeration</param>
		/// <param name="val">the ValueDescription string</param>
		/// <param name="ignoreCase">if true, ignore case when converting</param>
		public static object Parse(Type enumType, string val, bool ignoreCase)
		{
			object ret = null;
			if (enumType != null)
			{
				FieldInfo[] fields = enumType.GetFields();
				foreach (FieldInfo fieldInfo in fields)
				{
					string description = GetValueDescription(fieldInfo);
					if (string.Compare(description, val, ignoreCase) == 0)
					{
						ret = Enum.ToObject(enumType, fieldInfo.GetValue(null));
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the description from an enums ValueDescriptionAttribute
		/// </summary>
		/// <param name="fieldInfo">the enumerations fieldInfo</param>
		/// <returns>the value of the description, or the Name if there's no ValueDescriptinAttribute</returns>
		private static string GetValueDescription(FieldInfo fieldInfo)
		{
			string ret = null;
			if (fieldInfo != null)
			{
				ret = fieldInfo.Name;
				object[] attributes = fieldInfo.GetCustomAttributes(typeof (ValueDescriptionAttribute), false);
				foreach (object attr in attributes)
				{
					ValueDescriptionAttribute valAtt = attr as ValueDescriptionAttribute;
					if (null != valAtt)
					{
						ret = valAtt.Description;
						break;
					}
				}
			}
			return ret;
		}

        /// <summary>
		/// Returns the description from an enums ValueAbbreviationAttribute
		/// </summary>
		/// <param name="fieldInfo">the enumerations fieldInfo</param>
		/// <returns>the abbreviation, or the value description if there's no ValueAbbreviationAttribute</returns>
		private static string GetAbbreviationDescription(FieldInfo fieldInfo)
		{
			string ret = null;
			if (fieldInfo != null)
			{
				ret = fieldInfo.Name;

				bool abbreviationFound = false;

				object[] attributes = fieldInfo.GetCustomAttributes(typeof(ValueAbbreviationAttribute), false);
				foreach (object attr in attributes)
				{
					ValueAbbreviationAttribute valAtt = attr as ValueAbbreviationAttribute;
					if (null != valAtt)
					{
						ret = valAtt.Description;
						abbreviationFound = true;
						break;
					}
				}

				// if there was no abbreviation attribute, then just use value description
				if (!abbreviationFound)
				{
					ret = GetValueDescription(fieldInfo);
				}
			}
			return ret;
		}
	}
	/// <summary>
	/// Use this attribute to set the human readable portion of an enums value
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ValueDescriptionAttribute : System.Attribute
	{
		private string	description;

		/// <summary>
		/// Set the description for the value. Note, the constructor of an attribute *must* include a string
		/// </summary>
		/// <param name="description">the value associated with this attribute</param>
		public ValueDescriptionAttribute(string description)
		{
			this.description = description;
		}

		public string Description
		{
			get {return description;}
		}
    }

    /// <summary>
    /// Use this attribute to set the the abbreviation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValueAbbreviationAttribute : System.Attribute
    {
        private string description;

        /// <summary>
        /// Set the description for the value. Note, the constructor of an attribute *must* include a string
        /// </summary>
        /// <param name="description">the value associated with this attribute</param>
        public ValueAbbreviationAttribute(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }

    class OptionDescriptions
    {
        public const string PreampName = "Internal Preamp (Opt 01)";
        public const string PreampNameShort = "01";
        public const string ExtMemName = "Frequency Mask Trigger / 1 GB Acquisition Memory (Opt 02)";
        public const string ExtMemNameShort = "02";
        public const string DigIQName = "Signal Output Package (Opt 05)";
        public const string DigIQNameShort = "05";
        public const string PulseName = "Advanced Signal Analysis (Opt 20)";
        public const string PulseNameShort = "20";
        public const string GPDDName = "General Purpose Modulation Analysis (Opt 21)";
        public const string GPDDNameShort = "21";
        public const string WBName = "110 MHz Capture BW (Opt 110)";
        public const string WBNameShort = "110";
        public const string MCPRName = "MCPR measurement";
        public const string DPXName = "DPX measurement";
        public const string ExtendedFrequency14Name = "14GHz frequency range";
        public const string ExtendedFrequency20Name = "20GHz frequency range";
        public const string PhaseNoiseName = "Phase Noise and Jitter Measurement (Opt 11)";

        public const string EnhancedDPX = "Enhanced DPX and Triggers (Opt 200)";
        public const string EnhancedDPXShort = "200";

        public const string MILDemodStandards = "Enhanced Modulation Analysis (Opt 151)";
        public const string MILDemodStandardsShort = "151";

        public const string SignalVuEssentialsName = "Essentials (Opt SVE)";
        public const string SignalVuEssentialsNameShort = "SVE";

        public const string SignalVuPulseName = "Pulse Measurements (Opt SVP)";
        public const string SignalVuPulseNameShort = "SVP";

        public const string SignalVuGPDDName = "General Purpose Modulation Analysis (Opt SVM)";
        public const string SignalVuGPDDNameShort = "SVM";

        public const string SignalVuMILDemodStandards = "Enhanced Modulation Analysis (Opt SVME)";
        public const string SignalVuMILDemodStandardsShort = "SVME";
    }

	class HardwareDescriptions
	{
		public const string PreampName = "Preamp";
		public const string ExtMemName = "FMT and 256 MSample Memory";
		public const string DigIQName = "Signal Output";
		public const string WBName = "Wideband";
		public const string CTName = "CTBoard";
		public const string ExtendedFrequency14Name = "14GHz front end";
		public const string ExtendedFrequency20Name = "20GHz front end";
        public const string V4CTHardware = "V4 FPGA";
	}

	#endregion
}
