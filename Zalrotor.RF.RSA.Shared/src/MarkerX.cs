/*
 * MarkerXValue pairs a double with the X-axis domain it belongs to and a validity flag, which
 * assigning XValue sets. MarkerX holds three shared domain descriptions (time, frequency,
 * amplitude), built once in its static constructor. Each one is an XDomain that formats values
 * through its own FormattedDoubleNumber and identifies itself by a number derived from its
 * description text. Equality and hashing both use that number, so two XDomain objects with the
 * same description compare equal.
 */
using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	[Serializable]
	public class MarkerXValue : IMarkerXValue
	{
		private IXDomainDescription m_domain;
		private double m_value;
		private bool m_valid;

		// NOTE: This restores the instance from disk
		public MarkerXValue(IXDomainDescription domain)
		{
			// Valid stays false until XValue is assigned or Valid is set.
			m_domain = domain;
			// NOTE: No default
			m_valid = false;
		}

		/// <summary>
		/// Goes through the XValue setter, so the copied value is marked valid.
		/// </summary>
		public MarkerXValue(IMarkerXDomain domain)
		{
			m_domain = domain.Info;
			XValue = domain.XValue;
		}

		public MarkerXValue(IXDomainDescription domain, double val)
		{
			m_domain = domain;
			XValue = val;
		}

		#region Implementation of IMarkerXValue

		public IXDomainDescription Info { get { return m_domain; } set { m_domain = value; } }
		public bool Valid { get { return m_valid; } set { m_valid = value; } }
		/// <summary>
		/// Assigning a value always marks it valid; only the Valid setter can clear the flag again.
		/// </summary>
		public double XValue
		{
			get { return m_value; }
			set
			{
				m_value = value;
				m_valid = true;
			}
		}

		#endregion
	}


	public class MarkerX
	{
		public static IXDomainDescription Time;
		public static IXDomainDescription Frequency;
		public static IXDomainDescription Amplitude;

        private MarkerX()
        { }

        static MarkerX()
		{
			// Time keeps 4 significant digits and frequency 6, both with an automatic metric
			// prefix; amplitude keeps 2 decimal places and no prefix.
			Time = new XDomain(UnitsType.s, "Time", MetricPrefix.Auto, RoundMode.Significant, 4);
			Frequency = new XDomain(UnitsType.Hz, "Frequency", MetricPrefix.Auto, RoundMode.Significant, 6);
			Amplitude = new XDomain(UnitsType.dBm, "Amplitude", MetricPrefix.None, RoundMode.Decimal, 2);
		}

		public class XDomain : RemotableObject, IXDomainDescription
		{
			private UnitsType units;
			private string descr;
			private int id;
			private FormattedDoubleNumber formatter;

			#region Implementation of IMarkerXDomainDescription

			public UnitsType Units { get { return units; } }
			public string Description { get { return descr; } }
			public int DomainID { get { return id; } }
			public double DefaultValue { get { return 0; } }
			/// <summary>
			/// The unit text is appended to the second string the formatter returns.
			/// </summary>
			public string[] ToStrings(double val)
			{
				string[] ret = formatter.GetNumberString(val);
				ret[1] += AttributedEnum.ToString(units);
				return ret;
			}

			public override string ToString()
			{
				return Description;
			}

			/// <summary>
			/// Any IXDomainDescription with the same DomainID is equal, whatever its concrete type.
			/// </summary>
			public override bool Equals(object obj)
			{
				IXDomainDescription other = obj as IXDomainDescription;
				return (other != null && other.DomainID == DomainID);
			}

			public override int GetHashCode()
			{
				return DomainID.GetHashCode();
			}

			#endregion

			public XDomain(UnitsType units, string descr, MetricPrefix prefix, RoundMode roundMode, int numDigits)
			{
				this.units = units;
				this.descr = descr;
				// DomainID is the hash of the description string, so equality rests on the
				// description text. String hashes are not guaranteed to match across runtimes or
				// processes.
				this.id = descr.GetHashCode();
				this.formatter = new FormattedDoubleNumber();
				formatter.UnitsPrefix = prefix;
				formatter.RoundingMode = roundMode;
				formatter.NumberDigits = numDigits;
			}
		}
	}
}
