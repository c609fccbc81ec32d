using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	// !!!!! ***** DO NOT USE THIS INTERFACE IN CODE YOU WRITE !!! SEE APPLICATION GROUP FOR DETAILS! ***** !!!!
	/// <summary>
	/// This interface bypasses and contains all methods used to set up the system object. It is not intended 
	/// for public access to these methods. Instead the shell application should be accessed from the free-standing 
	/// entry that provides the IRSASystem interface and hides all of these methods.
	/// </summary>
	public interface IRSASystemInternal
	{
		/// <summary>
		/// Each Set method supplies one of the objects that IRSASystem later returns.
		/// </summary>
		void SetISDB(IStateDatabase db);

		void SetErrorSystem(IErrorSystem sys);

		void SetAnalyses(IAnalysisPlugins pi);

		void SetSources(IAcquisitionSourcePlugins pi);

		void SetAnalysisChains(IAnalysisChainsParameter chains);

		void SetShutdown(ISystemShutdown shutdown);

		/// <summary>
		/// Installs a screen dump handler for one analysis; RemoveScreenDumpHandler needs the same
		/// analysis and handler pair.
		/// </summary>
		void SetScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler);
		void RemoveScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler);

		/// <summary>
		/// load the configuration file - to do after all SetXX methods complete
		/// </summary>
		void InitializeConfiguration();

		/// <summary>
		/// Set the serial number and load config data specific to this serial num
		/// </summary>
		/// <remarks>The serial number and product nomenclature will become a tuple used to identify the what
		/// is loaded from the hardware configuration file</remarks>
		bool SetSerialNumber(string serialNumber);

		// read only - set baseNomenclature with SetBaseProductNomenclature()
		string BaseProductNomenclature{get;} 
			
		/// <summary>
		/// Set the product nomenclature and load config data specific to this nomenclature
		/// </summary>
		/// <remarks>The serial number and product nomenclature will become a tuple used to identify the what
		/// is loaded from the hardware configuration file</remarks>
		bool SetBaseProductNomenclature(string baseNomenclature);

		/// <summary>
		/// A 64-bit id for this system.
		/// </summary>
		ulong UniqueId{get;} 

		string OptionKey{get;}

		/// <summary>
		/// Sets the product nomenclature sufix as specified by <param>boardId</param>.
		/// The string should be in hex.  So 037 with board ID 7 would yield "03F"
		/// </summary>
		/// <remarks>Sets a specific product nomenclature insert. The default for a middle-board is "00" without
		/// this method. With the boardId of the config file set to 1, only specifying "15" for SetBaseProductNomenclature
		/// the full product nomenclature will be "15E" on a middle board ( i.e. 1536 ). With this method it is possible to 
		/// also set the last portion to something.
		/// </remarks>
		void SetSpecificProductNomenclatureInsert(string insertString); 

		// Are we able to enable options
		bool SetOptionKeyEnabled{get;} 

		// Set the option key to be enabled
		bool SetOptionKey(string key); 

		// Enable the hardware option flag that tells the config file load method to load/ignore portions 
		// of the config file 
		void EnableHardwareOption(int optionNumber);

		/// <summary>
		/// Call when startup ends; SystemStartupInProgress then reports the state.
		/// </summary>
		void SystemStartupCompleted();

		bool SystemStartupInProgress {get;}

		/// <summary>
		/// Call before shutdown; SystemShutdownInProgress then reports the state.
		/// </summary>
		void PrepareForShutdown();

		bool SystemShutdownInProgress{get;}
	};

}
