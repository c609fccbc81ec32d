using System;
using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// All data and objects relevant to this instrument being access via the IRSA and future interfaces
	/// must provide this interface. The four main objects, ParameterInputs, Analysis, System and AnalysisChains
	/// are not publicly derivable and are set via the Set*** public methods. This is a static object and must be created
	/// before ANY user interface is instantiated as they are free to call some of the methods here.
	/// </summary>
	public interface IRSASystem
	{
		// Get access to state database 
		IStateDatabase ISDB{get;}

		// Get access to Error collection to add/remove errors 
		IErrorSystem Error{get;}

		// Get access to Error collection 
		IErrorSystemClient ErrorClient{get;}

		// Get access to Error collection to get error information 
		IPIErrorCollection ErrorCollection{get;}

		// Get the analysis collection
		IAnalysisPlugins Analyses{get;}

		// Get the source collection
		IAcquisitionSourcePlugins Sources{get;}

		// Get the analysis chains collection
		IAnalysisChainsParameter AnalysisChains{get;}

		/// <summary>
		/// Plugins listen for shutdown through this object.
		/// </summary>
		ISystemShutdown Shutdown{get;}

		#region Subssytem Methods

		/// <summary>
		/// This function returns a registry to subordinate subsystems collection. Subsystem implementers 
		/// can use this registry to find other subsystems that they need to link to. 
		/// Note that no weak reference are to be returned.
		/// </summary>
		IDictionary SubsystemObjects
		{
			get;
		}
		#endregion

		/// <summary>
		/// Option flags from the options object.
		/// </summary>
		IRSAOptions Options{get;}

		
		/// <summary>
		/// Convienence method to determine if a software option is enabled or not.
		/// </summary>
		/// <param name="softwareOptionBit">The bit of the software option to test</param>
		/// <param name="serialNumber">The current serial number</param>
		/// <param name="productNomenclature">The current product nomenclature</param>
		/// <param name="optionKey">The current option key</param>
		/// <returns>True if the option bit is specified in the key for the right product in the correct state</returns>
		bool SoftwareOptionEnabled(int softwareOptionBit, string serialNumber, string productNomenclature, string optionKey);

		// Retrieve a persisted parameter 
		string SerialNumber{get;}
		
		// Retrieve a persisted parameter 
		string ProductNomenclature{get;}
		#region Saving : A composite of every savable object in this collection

		// Saving and Restoring. From System's perspective, this is a local file copy. The actual
		// file may be sitting on the hardware and being accessed via an IRSA method. 
		void Save(string fileName, SaveSubset saveWhat, Identifier analysisId);

		/// <summary>
		/// saveParameter is an extra value for this save; SaveParameter gives access to it while
		/// the save runs.
		/// </summary>
		void Save(string fileName, SaveSubset saveWhat, Identifier analysisId, object saveParameter);

		object SaveParameter{get;}

		/// <summary>
		/// Restore copies a local file into the current settings; the subset chosen limits which
		/// settings are changed.
		/// </summary>
		void Restore(string fileName, SaveSubset restoreWhat, Identifier analysisId);

		/// <summary>
		/// Tells whether a restore is running and of what kind, so handlers can tell restored
		/// values from user changes.
		/// </summary>
		RestoreTypeInProgress RestoreInProgress{get;}

		/// <summary>
		/// Persist stores the current state; Unpersist reverses that.
		/// </summary>
		void Persist();

		void Unpersist();

		#endregion

		#region Saving Data
		// this is record set id ( not recordid)...
		void SaveData(string fileName, bool includeSetup, DataFormat format, Identifier analysisId, params 
			SourceRecordsetRange[] sources);

		// This is record set id ( not recordid)...
		void RestoreData(string fileName, bool restoreSetup, bool reAnalysis, DataFormat format, Identifier analysisId, 
			params SourceRecordsetRange[] sources);
		#endregion


		// Export a session file in the "export" format, as timestamped images, series of traces (csv),
		// and ascii digits and leds.

		// SEE FileFormatDefinitionExport.doc
		void Export(string fileName, SaveSubset exportWhat, ExportFormat format, Identifier analysisId);

		// Preset all settings to their default values
		void Preset();

		#region Events
		// Event that the data restore process uses to inform that it's complete 
		event DataRestoreCompleteDelegate DataRestoreComplete;

		// Event used by remote interfaces to identify preset commands
		event EventHandler PresetReceived;
		#endregion
	
		#region Remote Server Access

		/// <summary>
		/// Call when a remote client connects
		/// </summary>
		/// <param name="clientSyncName">the mutex name of a newly created client synchronization object</param>
		void ClientConnected(string clientSyncName);

		/// <summary>
		/// Send a message to be logged in the trace file, if "-logGPIB" is present on the command line
		/// </summary>
		/// <param name="msg">the message to write to the trace file</param>
		void GPIBTrace(string msg);
		#endregion

	};
}
