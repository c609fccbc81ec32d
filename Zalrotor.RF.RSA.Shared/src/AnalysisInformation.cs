using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This is the serializable class that implements the IAnalysisInformation interface.
	/// </summary>
	/// <seealso cref="IAnalysisInformation"/>	
	[Serializable]
	public class AnalysisInformation : IAnalysisInformation
	{
		private Icon	_icon;

		private bool _diags;

		private bool _def;

		private string _type = string.Empty;

		private string _name = string.Empty;

		private string[] _sources = new string[0]; 

		private string[] _defSrc = new string[0]; 
		
		public AnalysisInformation()
		{
		}

		public AnalysisInformation(string type, string name, Icon icon)
		{
			SetInfo(type, name, icon);
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public AnalysisInformation(IAnalysisInformation info)
		{
			SetInfo(info);
		}
		
		public void SetInfo(string type, string name, Icon icon)
		{
			_type = type;
			_name = name;
			_icon = icon;
		}

        public void SetInfo(IAnalysisInformation info)
		{
			_type = info.AnalysisType;
			_name = info.DisplayName;
			_icon = info.DisplayIcon;
			_sources = info.CompatibleSourceTypes;
			_diags = info.Diagnostics;
			_def = info.Default;
			_defSrc = info.DefaultSourceTypes;
		}
		
		/// <summary>
		/// Set the Compatible SourceTypes string array that this Analysis will display with.
		/// </summary>
		public void SetCompatibleSources(string[] srces)
		{
			_sources = srces;
		}
		
		public void SetDiagnostics()
		{
			_diags = true;
		}
		
		/// <summary>
		/// Set all properies and flags for the default spectrum analysis
		/// </summary>
		public void SetDefault(string[] defaultSourceTypes)
		{
			_def = true;
			_defSrc = defaultSourceTypes;
		}	

		public string AnalysisType
		{
			get { return _type; }
		}

		public string DisplayName
		{
			get { return _name; }
		}

		public Icon DisplayIcon
		{
			get { return _icon; }
		}

		public string[] CompatibleSourceTypes
		{
			get { return _sources; }
			set { SetCompatibleSources(value); }
		}
		
		public bool Diagnostics
		{
			get { return _diags; }
		}
		
		public bool Default
		{
			get { return _def; }
			set { _def = value; }
		}
		
		public string[] DefaultSourceTypes
		{
			get { return _defSrc; }
			set { _defSrc = value; }
		}
	}
}
