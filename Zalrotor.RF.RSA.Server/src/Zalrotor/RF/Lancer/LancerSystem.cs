using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;

using Zalrotor.Data;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Options;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// Summary description for LancerSystem.
	/// </summary>
	public class LancerSystem : RemotableObject, ILancerSystem, IRSASystem, IRSASystemInternal
	{
		#region Public Interface

		public LancerSystem()
		{
			// Registers this instance globally before anything else, so code reached from here can
			// find the system through RSASystem.System.
			RSASystem.System = this;
			m_subsystemObjects = new ListDictionary();

			m_piErrors = new PIErrorCollection(typeof(LancerPIErrors), s_piErrorNumberBase);
			StatusConditionsManager.SetPIErrors(m_piErrors);
			string path = RSASystem.AppInfoDirectory;
			m_persistFile = Path.Combine(path, s_persistFile);
			m_subsystemObjects.Add("persistFile", m_persistFile);

			// The same object is passed to RSAOptions as both software and hardware options.
			m_enabledOptions = new EnabledOptionsEx(typeof(LancerSoftwareOptions), typeof(LancerHardwareOptions));
			// Always have application bit on
			m_enabledOptions.ApplicationEnabled = true;

			m_options = new RSAOptions(m_enabledOptions, m_enabledOptions);
		}

		/// <summary>
		/// Does application-specific error log registration and other first-time app-specific chores. This is
		/// static so that it can be called from the server .exe before instantiating the server.
		/// </summary>
		public static void RegisterApp()
		{
			// Make sure error log paths and contents exist/have adequate rights.
			ErrorLogConfiguration.SetupErrorLog();

			// Create and allow Users to write/execute under AppInformation folder and subfolders
			CreateDirectoryAllAccess(RSASystem.AppInfoDirectory);
			CreateDirectoryAllAccess(ApplicationInformation.Info.AppFilesDirectory);
		}

		/// <summary>
		/// Similar to RegisterApp, but only checks.
		/// </summary>
		/// <returns></returns>
		public static bool CheckRegistration()
		{
			bool registered = true;

			registered = ErrorLogConfiguration.CheckErrorLog() && CheckDirectoryAccess(RSASystem.AppInfoDirectory)
				&& CheckDirectoryAccess(ApplicationInformation.Info.AppFilesDirectory);

			return registered;
		}

		#region interface IRSASystem

		/// <summary>
		/// Lets components indicate their ISDB is there.
		/// </summary>
		/// <param name="db"></param>
		public void SetISDB(IStateDatabase db)
		{
			ISDB = db;
		}

		/// <summary>
		/// Lets components indicate their error system is there.
		/// </summary>
		/// <param name="sys">The error system object to use.</param>
		public void SetErrorSystem(IErrorSystem sys)
		{
			Error = sys;
		}

		/// <summary>
		/// Lets components indicate their plug-ins are there.
		/// </summary>
		public void SetAnalyses(IAnalysisPlugins pi)
		{
			Analyses = pi;
		}

		/// <summary>
		/// Lets components indicate their plug-ins are there.
		/// </summary>
		public void SetSources(IAcquisitionSourcePlugins pi)
		{
			Sources = pi;
		}

		/// <summary>
		/// Lets components indicate their plug-ins are there.
		/// </summary>
		public void SetAnalysisChains(IAnalysisChainsParameter chains)
		{
			AnalysisChains = chains;
		}

		/// <summary>
		/// Lets components indicate their plug-ins are there.
		/// </summary>
		public void SetShutdown(ISystemShutdown shutdown)
		{
			Shutdown = shutdown;
		}

		/// <summary>
		/// Client calls after finishing analysis, or before sending open response, save or restore
		/// file response. Server does something at certain times to indicate that the synchronization
		/// is complete. The Restore Synchronizer calls back here for that.
		/// </summary>
		/// <param name="o">The synchronization object implementation interface.</param>
		public void SetRestoreSynchronizationObject(ISynchronize o)
		{
			m_restoreSynchronizer = o;
		}

		/// <summary>
		/// Lets components register the handler for screen dumps on behalf of this analysis
		/// </summary>
		/// <param name="analysisId">The analysis for which to call the handler.</param>
		/// <param name="handler">Delegate for the handler.</param>
		public void SetScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler)
		{
			// Only one screen-dump handler per analysis is allowed; a second registration throws.
			if (m_screenDumpHandlers.ContainsKey(analysisId))
			{
				throw new ArgumentException("this analysis' handler is already registered");
			}
			m_screenDumpHandlers.Add(analysisId, handler);
		}

		/// <summary>
		/// Removes registration of handler for screen dumps on behalf of this analysis
		/// </summary>
		/// <param name="analysisId">The analysis for which to call the handler.</param>
		/// <param name="handler">Delegate for the handler.</param>
		public void RemoveScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler)
		{
			if (m_screenDumpHandlers.ContainsKey(analysisId) == false)
			{
				throw new ArgumentException("this analysis' handler is not registered");
			}
			// Removal goes by analysis id only; the handler passed in is not compared.
			m_screenDumpHandlers.Remove(analysisId);
		}

		#endregion

		#region interface ILancerSystem

		/// <summary>
		/// Serial number and nomenclature are available, read the config information.
		/// </summary>
		public void InitializeConfiguration()
		{
			// Track success of options reading
			bool readOptionsOk = RestoreConfiguration(out m_optionKeyString, out m_optionMask);
			// If the hardware configuration cannot be read, options are left as they were at
			// construction.
			if (!readOptionsOk)
			{
				return;
			}

			// Get reads option key (not as mask) and converts to mask.
			// If there is an error we will enable base options.
			bool enabledOptionsReadOk = true;

			// A null mask means the first interface supplied only a key string, so the mask is
			// decoded from serial number, nomenclature and key.
			if (m_optionMask == null)
			{
				enabledOptionsReadOk = false;

				// If m_optionMask is null, we need to generate it from the option key string
				m_optionMask = new OptionMaskWrapper();   // all option bits cleared by default
				if (m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature))
				{
					if (m_optionKeyString != null)
					{
						if (m_optionKey.SetKey(m_optionKeyString))
						{
							OptionKeyStatus status = m_optionKey.GetOptionMask(m_optionMask);
							if (status != OptionKeyStatus.OK)
							{
								new Error("Error in decoding installed options: " + status.ToString(), Severity.Fatal).Fire();
							}
							else
							{
								enabledOptionsReadOk = true;
							}
						}
						else
						{
							new Error("Invalid option key read from hardware", Severity.Fatal).Fire();
						}
					}
				}
				else
				{
					new Error("Invalid serial number or product nomenclature", Severity.Fatal).Fire();
				}
			}

			// If we got the full option set from option key,
			// Send it through to the FPGA
			if (enabledOptionsReadOk)
			{
				m_enabledOptions.SetSWOptionMask(m_optionMask);
				m_enabledOptions.UniqueId = m_optionKey.UniqueId;
				m_enabledOptions.OptionKeyString = m_optionKeyString;

				// Check for option conflicts on startup
				ValidateOptions(true);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="serialNumber"></param>
		public bool SetSerialNumber(string serialNumber)
		{
			m_serialNumber = serialNumber;
			m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature);
			return SaveSerialNumber();
		}

		public string BaseProductNomenclature
		{
			get
			{
				return m_baseProductNomenclature;
			}
		}

		public bool SetBaseProductNomenclature(string baseNomenclature)
		{
			m_baseProductNomenclature = baseNomenclature;
			GenerateProductNomenclature();
			m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature);
			return SaveBaseProductNomenclature();
		}

		public ulong UniqueId
		{
			get { return m_optionKey.UniqueId; }
		}

		public string OptionKey
		{
			get
			{
				return m_optionKeyString;
			}
		}

		public void SetSpecificProductNomenclatureInsert(string insert)
		{
			m_productNomenclatureInsert = insert;
			GenerateProductNomenclature();
		}

		/// <summary>
		/// Returns true if we are in a mode where the option key will be written to the front panel
		/// </summary>
		public bool SetOptionKeyEnabled
		{
			get
			{
				return GetConfig() != null;   // Means SetOptionKey will save to front panel
			}
		}

		/// <summary>
		/// Set the serial number, base nomenclature and option key into enabled ops and save it.
		/// Returns false if the key is wrong.
		/// </summary>
		/// <param name="key"></param>
		public bool SetOptionKey(string key)
		{
			bool success = false;

			OptionMaskWrapper tempOptionMask = new OptionMaskWrapper();

			// A key that fails to parse changes nothing and returns false.
			if (m_optionKey.SetKey(key))
			{
				OptionKeyStatus status = m_optionKey.GetOptionMask(tempOptionMask);
				if (status == OptionKeyStatus.OK)
				{
					m_enabledOptions.SetSWOptionMask(tempOptionMask);

					// Can we validate options, i.e. that they are usable on this hardware setup?
					success = ValidateOptions(false);
					if (success)
					{
						m_optionKeyString = key;
						m_enabledOptions.OptionKeyString = m_optionKeyString;
						success = SaveOptionKey();
						// The new mask is kept even if writing the key to hardware failed; false
						// is still returned in that case.
						m_optionMask = tempOptionMask;
					}
				}
				// On rejection the previous key and mask are reinstated in both the decoder and
				// the enabled options.
				if (!success)
				{
					m_optionKey.SetKey(m_optionKeyString);
					m_enabledOptions.SetSWOptionMask(m_optionMask);
					m_enabledOptions.OptionKeyString = m_optionKeyString;
				}
			}

			return success;
		}

		/// <summary>
		/// Enables an option according to the rules of server option decoding and forcing.
		/// This is used when turning on external hardware options.
		/// </summary>
		public void EnableHardwareOption(int optionNumber)
		{
			m_enabledOptions.ChangeHW(true, optionNumber);
		}

		/// <summary>
		/// Current code has various activities ready to do a full run after a server restart,
		/// but we don't want this to happen until the startup is done.
		/// </summary>
		public void SystemStartupCompleted()
		{
			m_systemStartingUp = false;
			foreach (Identifier analysisId in Analyses.InstantiatedAnalyses)
			{
				IAnalysis analysis = Analyses.GetAnalysisInstance(analysisId);
				if (analysis != null)
				{
					analysis.SystemParameters.Run.Value = true;
				}
			}
		}

		/// <summary>
		/// Place system in preparation-for-shutdown mode. Used to break deadlocks.
		/// </summary>
		public void PrepareForShutdown()
		{
			m_systemShuttingDown = true;
			foreach (Identifier analysisId in Analyses.InstantiatedAnalyses)
			{
				IAnalysis analysis = Analyses.GetAnalysisInstance(analysisId);
				if (analysis != null)
				{
					analysis.SystemParameters.Abort.Value = true;
				}
			}
			// Releases one blocked client-wait thread so shutdown can proceed; the event is
			// auto-reset, so each Set frees only one waiter.
			m_abortClientWaitEvent.Set();
		}

		public bool SystemStartupInProgress
		{
			get
			{
				return m_systemStartingUp;
			}
		}

		public bool SystemShutdownInProgress
		{
			get
			{
				return m_systemShuttingDown;
			}
		}

		public IGlobalHIParameters GlobalHIParameters
		{
			get
			{
				return m_ghi;
			}
			set
			{
				m_ghi = value;
			}
		}

		public IGlobalPIParameters GlobalPIParameters
		{
			get
			{
				return m_gpi;
			}
			set
			{
				m_gpi = value;
			}
		}

		#endregion

		#region interface IRSASystem
		
		/// <summary>
		/// 
		/// </summary>
		public IStateDatabase ISDB
		{
			get
			{
				return m_isdb;
			}
			set
			{
				if (value == null)
				{
					m_isdb = null;
				}
				else
				{
					// Only InstrumentStateDatabase is accepted, because the field has that
					// concrete type; null clears it.
					InstrumentStateDatabase isdb = value as InstrumentStateDatabase;
					if (isdb != null)
					{
						m_isdb = isdb;
					}
					else
					{
						throw new ApplicationException("Unexpected ISDB argument type");
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IErrorSystem Error
		{
			get
			{
				return m_err;
			}
			set
			{
				m_err = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IErrorSystemClient ErrorClient
		{
			get
			{
				return m_err as IErrorSystemClient;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IPIErrorCollection ErrorCollection
		{
			get
			{
				return m_piErrors;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IAnalysisPlugins Analyses
		{
			get
			{
				return m_api;
			}
			set
			{
				m_api = value;
			}
		}

		/// <summary>
		/// Plugin management interface
		/// </summary>
		public IAcquisitionSourcePlugins Sources
		{
			get
			{
				return m_spi;
			}
			set
			{
				m_spi = value;
			}
		}

		/// <summary>
		/// Analysis chain management interface
		/// </summary>
		public IAnalysisChainsParameter AnalysisChains
		{
			get
			{
				return m_chains;
			}
			set
			{
				m_chains = value;
			}
		}

		/// <summary>
		/// How modules communicate their intent to get the server to shut down
		/// </summary>
		public ISystemShutdown Shutdown
		{
			get
			{
				return m_shut;
			}
			set
			{
				m_shut = value;
			}
		}

		/// <summary>
		/// Things are stored in this dictionary so that they can be fetched from the server
		/// by other module objects.
		/// </summary>
		public IDictionary SubsystemObjects
		{
			get
			{
				return m_subsystemObjects;
			}
		}

		public IRSAOptions Options
		{
			get
			{
				return m_options;
			}
		}

		/// <summary>
		/// Used to unambiguously check for an option key string, which should be like a serial number.
		/// The key string being tested might not be the one in effect.
		/// </summary>
		/// <param name="softwareOptionBit">The SW bit on the description page</param>
		/// <param name="serialNumber">Serial number being tested</param>
		/// <param name="productNomenclature">Nomenclature being tested</param>
		/// <param name="optionKeyString">The option key in string form we want to test</param>
		/// <returns>True if option enabled</returns>
		public bool SoftwareOptionEnabled(int softwareOptionBit, string serialNumber, string productNomenclature, string optionKeyString)
		{
			bool setting = false;
			OptionKey optKey = new OptionKey();
			OptionMaskWrapper optionMask = new OptionMaskWrapper();

			if (optKey.SetProductInformation(serialNumber, productNomenclature))
			{
				if (optKey.SetKey(optionKeyString))
				{
					OptionKeyStatus status = optKey.GetOptionMask(optionMask);
					if (status != OptionKeyStatus.OK)
					{
						throw new InvalidOperationException("Error in decoding installed options: " + status);
					}
					// Bit 0 acts as a master bit: when it is set, every software option reports as
					// enabled.
					setting = optionMask.Get(0) || optionMask.Get(softwareOptionBit);
				}
				else
				{
					throw new InvalidOperationException("Invalid option key read from hardware");
				}
			}
			else
			{
				throw new InvalidOperationException("Invalid serial number or product nomenclature");
			}

			return setting;
		}

		public string SerialNumber
		{
			get
			{
				return m_serialNumber;
			}
		}

		public string ProductNomenclature
		{
			get
			{
				return m_productNomenclature;
			}
		}

		/// <summary>
		/// Saves analysis related settings.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="saveWhat"></param>
		public void Save(string fileName, SaveSubset saveWhat, Identifier analysisId)
		{
			Save(fileName, saveWhat, analysisId, null);
		}

		/// <summary>
		/// Save operation.
		/// Assumes accurate values of fileName and saveWhat from client.
		/// </summary>
		/// <param name="fileName">The target filename</param>
		/// <param name="saveWhat">Which items to save</param>
		/// <param name="saveParameter">Available via in-process object. May be used by the RSA
		/// object framework for pre-save/post-restore tasks.</param>
		public void Save(string fileName, SaveSubset saveWhat, Identifier analysisId, object saveParameter)
		{
			int oldSaveInProcess = 1;
			try
			{
				// Interlocked.Exchange both claims the flag and reads its old value in one step,
				// so two concurrent Saves cannot both see 0; the loser throws and is reported
				// through the catch below.
				oldSaveInProcess = Interlocked.Exchange(ref m_saveInProcess, 1);
				if (oldSaveInProcess == 1)
				{
					throw new InvalidOperationException("Another Save is in progress");
				}

				// saveParameter is exposed through SaveParameter for the duration of this save and
				// cleared in finally.
				m_saveObject = saveParameter;
				if (m_initialRestoreCompleted == false)
				{
					return;
				}

				// Acquisition data goes through SaveData, which writes the data file via the
				// source plug-ins.
				if ((saveWhat & SaveSubset.AcquisitionData) != 0 ||
					(saveWhat & SaveSubset.AcquisitionDataAndSetup) != 0)
				{
					throw new ArgumentException("Use IRSASystem.SaveData to save acq data");
				}

				if (CreateDirectory(fileName) == false)
				{
					return;
				}
				if ((saveWhat & SaveSubset.Screen) != 0)
				{
					SaveScreen(fileName, analysisId);
				}
				else
				{
					SaveOther(fileName, saveWhat);
				}
				// The filename is recorded even after a screen save that found no handler;
				// exceptions skip this step.
				FileNames.SaveFilename(analysisId, fileName, saveWhat, false, true);
			}
			catch (Exception e)
			{
				string message = GetInnermostMessage(e);
				new Error(e, SAVE_ERROR, message).Fire();
			}
			finally
			{
				if (oldSaveInProcess == 0)
				{
					m_saveObject = null;
					Interlocked.Exchange(ref m_saveInProcess, 0);
				}
			}
		}

		public object SaveParameter
		{
			get
			{
				return m_saveObject;
			}
			set
			{
				m_saveObject = value;
			}
		}

		public void Restore(string fileName, SaveSubset restoreWhat, Identifier analysisId)
		{
			// Before the initial restore completes, only the persist file may be restored; other
			// requests are silently ignored.
			if (fileName != GetPersistFilename() && m_initialRestoreCompleted == false)
			{
				return;
			}

			// Acquisition data has its own path through RestoreData, so data subsets are refused
			// here.
			if ((restoreWhat & SaveSubset.AcquisitionData) != 0 ||
				(restoreWhat & SaveSubset.AcquisitionDataAndSetup) != 0)
			{
				throw new ArgumentException("Use IRSASystem.RestoreData to restore acq data");
			}

			// Something must cause the system to get restarted after recall of a set of settings
			m_restoreInProgress = RestoreTypeInProgress.Setup;
			try
			{
				RestoreOther(fileName, restoreWhat, true, true);
			}
			finally
			{
				m_restoreInProgress = RestoreTypeInProgress.None;
			}
		}

		public ISynchronize RestoreSynchronization
		{
			get
			{
				return m_restoreSynchronizer;
			}
		}

		public void Persist()
		{
			SaveOther(GetPersistFilename(), SaveSubset.ApplicationSetup | SaveSubset.SavedSetup);
		}

		public void Unpersist()
		{
			m_restoreInProgress = RestoreTypeInProgress.Setup;
			try
			{
				RestoreOther(GetPersistFilename(), SaveSubset.ApplicationSetup | SaveSubset.SavedSetup, true, true);
			}
			finally
			{
				m_restoreInProgress = RestoreTypeInProgress.None;
			}
			// Startup is reported complete even if the persist restore failed, because
			// RestoreOther falls back to defaults in that case.
			StartupSynchronizer.StartupCompleted("server");
		}

		public void SaveData(string fileName, bool includeSetup, DataFormat format, Identifier analysisId, params SourceRecordsetRange[] sources)
		{
			if (m_initialRestoreCompleted == false)
			{
				return;
			}
			if (CreateDirectory(fileName) == false)
			{
				return;
			}

			// The setup is written to the shared temp file and passed to the source plug-ins to
			// embed in the data file; if that setup save fails, no data is written.
			string tempSetupFile = null;
			bool setupSaveOk = true;
			if (includeSetup)
			{
				tempSetupFile = TempSaveFile;
				if (SaveOther(tempSetupFile, SaveSubset.SavedSetup) == false)
				{
					tempSetupFile = null;
					setupSaveOk = false;
				}
			}
			if (setupSaveOk)
			{
				try
				{
					// With no ranges given, the ranges are derived from the global save-records
					// selection; if none can be derived, the empty or null array is passed on
					// unchanged.
					if (sources == null || sources.Length == 0)
					{
						SourceRecordsetRange[] srcs2 = GetSourcesToSave();
						if (srcs2 != null && srcs2.Length > 0)
							sources = srcs2;
					}
					Sources.SaveData(fileName, tempSetupFile, format, sources);
				}
				catch (Exception e)
				{
					// Delete partially created file
					try
					{
						if (File.Exists(fileName))
						{
							File.Delete(fileName);
						}
					}
					catch
					{
					}

					string message = GetInnermostMessage(e);
					new Error(e, SAVE_ERROR, message).Fire();
				}
			}
			// The filename is recorded even if the data save failed or the setup save was skipped.
			FileNames.SaveFilename(analysisId, fileName, SaveSubset.AcquisitionDataAndSetup, format == DataFormat.Export, true);
		}

		/// <summary>
		/// Returns whether the setup can be restored from the given data file.
		/// </summary>
		/// <param name="format"></param>
		/// <param name="fileName"></param>
		private bool SetupRestoreSupported(DataFormat format, string fileName)
		{
			// Setup can be restored only from native-format files with the data file extension.
			if (format != DataFormat.Internal)
			{
				return false;
			}
			if (string.Compare(Path.GetExtension(fileName), "." + RSA6100DataFile.FileExtension, true) != 0)
			{
				return false;
			}
			return true;
		}

		public void RestoreData(string fileName, bool restoreSetup, bool reAnalysis, DataFormat format, Identifier analysisId, params SourceRecordsetRange[] sources)
		{
			if (m_initialRestoreCompleted == false)
			{
				return;
			}

			if (format == DataFormat.Export)
			{
				throw new ArgumentException("Export format files cannot be restored");
			}
			
			if (restoreSetup && SetupRestoreSupported(format, fileName) == false)
			{
				throw new ArgumentException("Only TIQ files support restore of setup");
			}

			RSA6100DataFile df = null;
			m_restoreInProgress = RestoreTypeInProgress.Data;
			try
			{
				// Acquisition is stopped before the setup and data are replaced. A display still being
				// added is waited for first: until the analysis has set it up, the stop sees no
				// results producer, and the setup then runs the source during the restore.
				WaitForPendingChanges(60000);
				AbortAndWaitForStop();

				bool setupRestoreOk = true;
				if (restoreSetup)
				{
					// Extract the setup from the file
					df = new RSA6100DataFile();
					if (df.OpenRead(fileName) == false)
					{
						throw new ApplicationException("Recall of data could not open " + fileName);
					}
					df.ExtractSetupToFile(TempSaveFile);
					df.Close();
					df = null;

					// Set it up, for real, right away
					setupRestoreOk = RestoreOther(TempSaveFile, SaveSubset.SavedSetup | SaveSubset.AcquisitionData, false, false);
				}

				if (setupRestoreOk == false)
				{
					return;
				}

				SourceRecordsetRange[] sourcesRestored = Sources.RestoreData(fileName, null, format, sources);
				SuspendAnalyses(false);
				IAnalysis analysis = Analyses.GetAnalysisInstance(AnalysisChains.ActiveAnalysis);
				FinishRestoreData(analysis.ID, reAnalysis, sourcesRestored);
			}
			catch (Exception e)
			{
				string message = GetInnermostMessage(e);
				new Error(e, RESTORE_ERROR, message).Fire();
			}
			finally
			{
				if (df != null)
				{
					df.Dispose();
				}
				// Analyses are resumed on every path, including a failed setup restore or an
				// exception.
				SuspendAnalyses(false);
				m_restoreInProgress = RestoreTypeInProgress.None;
			}
		}

		/// <summary>
		/// Restore system settings, application settings, and per-analysis settings 
		/// for all instantiated analyses.
		/// </summary>
		public void Preset()
		{
			if (m_initialRestoreCompleted == false)
			{
				return;
			}
			Default(SaveSubset.ApplicationSetup | SaveSubset.SavedSetup);

			// Fire "PresetReceived" event
			if (m_presetReceived != null)
			{
				m_presetReceived(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="defaultWhat">Which settings to preset.</param>
		public void Default(SaveSubset defaultWhat)
		{
			if (m_initialRestoreCompleted == false)
			{
				return;
			}
			m_restoreInProgress = RestoreTypeInProgress.Setup;
			try
			{
				// Defaults are applied with the active analysis stopped, then the method waits up
				// to 60 s for chain changes to settle. The displays the defaults remove have left
				// before the sources and analyses take theirs: the analysis, run again by the
				// defaults, sets up a leaving display until its removal reaches it (a stopped
				// Spectrogram puts back the held record's centre frequency).
				AbortAndWaitForStop();
				ISDB.Default(defaultWhat);
				WaitForPendingChanges(60000);
				Sources.DefaultGlobal();
				Analyses.Default(defaultWhat);

				// Now wait for idle
				WaitForPendingChanges(60000);

				// The persist file is deleted so the next startup does not restore the settings
				// that were just reset; an error here is wrapped in SaveRestoreException.
				if (GetPersistFilename() != null)
				{
					File.Delete(GetPersistFilename());
				}
			}
			catch (Exception e)
			{
				throw new SaveRestoreException("Factory Defaults", "Unhandled exception", e);
			}
			finally
			{
				m_restoreInProgress = RestoreTypeInProgress.None;
			}
		}

		/// <summary>
		/// Export analysis related configuration 
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="exportWhat"></param>
		public void Export(string fileName, SaveSubset exportWhat, ExportFormat format,
			Identifier analysisId)
		{
			if (m_initialRestoreCompleted == false)
			{
				return;
			}
			if (CreateDirectory(fileName) == false)
			{
				return;
			}
			try
			{
				FileInfo info = new FileInfo(fileName);
				// A read-only target is refused before any exporter runs, so the export fails with
				// a clear message instead of a write error.
				if (info.Exists == true && (info.Attributes & FileAttributes.ReadOnly) != 0)
				{
					throw new InvalidOperationException("File is read-only");
				}
				if ((exportWhat & SaveSubset.Screen) != 0)
				{
					if (m_screenDumpHandlers.ContainsKey(analysisId)) 
					{	
						m_screenDumpHandlers[analysisId](fileName);
					}
				}
				else
				{
					Analyses.Export(fileName, exportWhat, format);
				}
			}
			catch (Exception e)
			{
				string message = GetInnermostMessage(e);
				new Error(e, EXPORT_ERROR, message).Fire();
			}
			// The filename is recorded even if the export failed.
			FileNames.SaveFilename(analysisId, fileName, exportWhat, true, true);
		}

		public event DataRestoreCompleteDelegate DataRestoreComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_dataRestoreComplete += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_dataRestoreComplete -= value;
			}
		}

		public event EventHandler PresetReceived
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_presetReceived += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_presetReceived -= value;
			}
		}

		public void ClientConnected(string clientSyncName)
		{
			StartClientWaitThread(clientSyncName);
		}

		public void GPIBTrace(string msg)
		{
		}

		#endregion

		#region interface IRSASystemInternal

		public RestoreTypeInProgress RestoreInProgress
		{
			get
			{
				return m_restoreInProgress;
			}
		}

		#endregion

		#endregion

		#region Private Stuff

		// Tempfile, not persist file, for acquisition data restore
		private string TempSaveFile
		{
			get 
			{
				return Path.Combine(RSASystem.AppInfoDirectory, s_tempSavefile);
			}
		}

		// Case 6119 - restored notification
		private void FinishRestoreData(Identifier analysisId, bool reAnalysis, params SourceRecordsetRange[] sourcesRestored)
		{
			if (m_dataRestoreComplete != null)
			{
				// Only source identifiers are passed to listeners; sourcesRestored must be
				// non-null when any listener is attached.
				Identifier[] sourceIds = new Identifier[sourcesRestored.Length];
				for (int i = 0; i < sourceIds.Length; i++)
				{
					sourceIds[i] = sourcesRestored[i].SourceId;
				}
				m_dataRestoreComplete(sourceIds);
			}

			// restored notification
			if (reAnalysis)
			{
				IAnalysis analysis = Analyses.GetAnalysisInstance(analysisId);
				if (analysis != null)
				{
					analysis.SystemParameters.ReAnalyze(ReanalysisSelection.LatestRecord);
				}
			}
		}

		private string GetInnermostMessage(Exception e)
		{
			string result = e.Message;
			// Walks to the deepest InnerException so the reported text is the root cause, e.g. a
			// wrapped IO failure reports the IO message rather than the wrapper's.
			while (e.InnerException != null)
			{
				e = e.InnerException;
				result = e.Message;
			}
			return result;
		}

		private IGlobalHIParameters GetGlobalHIParameters()
		{
			ILancerSystem sys = RSASystem.System as ILancerSystem;
			return sys.GlobalHIParameters;
		}

		private string GetPersistFilename()
		{
			return m_persistFile;
		}

		bool CreateDirectory(string fileName)
		{
			bool result = true;
			try
			{
				FileInfo info = new FileInfo(fileName);
				if (info.Directory.Exists == false)
				{
					info.Directory.Create();
				}
			}
			catch (Exception e)
			{
				string message = GetInnermostMessage(e);
				new Error(e, SAVE_ERROR, message).Fire();
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		bool AbortAndWaitForStop()
		{
			// With no active analysis there is nothing to stop; true is returned, so a later
			// restart step sets Run to true.
			IAnalysis analysis = Analyses.GetAnalysisInstance(AnalysisChains.ActiveAnalysis);
			if (analysis == null)
			{
				return true;
			}
			bool wasRunning;
			StopWaiter sw = new StopWaiter();
			// Waits up to 60 s; wasRunning tells the caller whether to restart the analysis
			// afterwards.
			sw.AbortAndWaitForStop(analysis.SystemParameters, 60000, false, out wasRunning);
			return wasRunning;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="suspend"></param>
		void SuspendAnalyses(bool suspend)
		{
			Identifier[] analysesIds = Analyses.InstantiatedAnalyses;
			for (int i = 0; i < analysesIds.Length; i++)
			{
				IAnalysis analysis = Analyses.GetAnalysisInstance(analysesIds[i]);
				if (analysis != null)
				{
					analysis.SystemParameters.Suspend.Value = suspend;
				}
			}
		}

		/// <summary>
		/// Pump the messages until the system is intact or the timeout (in ms) expires.
		/// </summary>
		/// <returns>True if changes all finished</returns>
		bool WaitForPendingChanges(int timeout)
		{
			// Pumps Windows messages while waiting so UI-thread work that clears PendingChanges
			// can proceed; returns false if changes remain when the timeout passes.
			DateTime start = DateTime.Now;
			while (AnalysisChains.PendingChanges && !m_shut.ShuttingDown)
			{
				if (DoEventsTimeout(start, timeout))
				{
					break;
				}
			}
			// An Exit run by the pumping here ends the wait; its quit message was taken by the
			// pumping, so it is posted again for the application's own message loop.
			if (m_shut.ShuttingDown)
			{
				Application.ExitThread();
			}
			return !AnalysisChains.PendingChanges;
		}

		bool DoEventsTimeout(DateTime then, int timeOut)
		{
			bool timedOut = false;
			Application.DoEvents();
			// Each iteration sleeps WAIT_LOOP_MS (15 ms), so a 60000 ms timeout allows roughly
			// 4000 pump passes.
			Thread.Sleep(WAIT_LOOP_MS);
			if (DateTime.Now.Subtract(then).TotalMilliseconds > timeOut)
			{
				timedOut = true;
			}
			return timedOut;
		}
		
		void StartClientWaitThread(string clientSyncName)
		{
			// One thread per client blocks until that client goes away or PrepareForShutdown sets
			// the abort event.
			Thread thread = new Thread(new ParameterizedThreadStart(this.ClientWaitThreadProc));
			thread.Start(clientSyncName);
		}

		void ClientWaitThreadProc(object clientSyncNameObject)
		{
			string clientSyncName = clientSyncNameObject as string;
			if (clientSyncName != null)
			{
				Thread.CurrentThread.Name = "ClientWait:" + clientSyncName;
				// The counter is changed with ++ and -- rather than Interlocked, although several
				// client threads update it.
				++m_numConnectedClients;
				ShutdownSequencer.Wait(m_abortClientWaitEvent, clientSyncName);
				--m_numConnectedClients;
				// When the last waiting client leaves, the whole server shuts down.
				if (m_numConnectedClients <= 0)
				{
					if (m_shut != null)
					{
						m_shut.ShutdownTheSystem();
					}
				}
			}
		}

		// Create the directory and give Users full control
		private static void CreateDirectoryAllAccess(string path)
		{
			//Create the directory if it doesn't already exist
			if (Directory.Exists(path) == false)
				Directory.CreateDirectory(path);
			// ACL failures are ignored so registration still continues when the user lacks rights
			// to change permissions.
			try
			{
				//Get old rights
				DirectorySecurity oldDs = Directory.GetAccessControl(path);

				//Add new access rules for Full Control of the current Directory and any subdirectories
				oldDs.AddAccessRule(new FileSystemAccessRule(
					"Users",
					FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.InheritOnly, AccessControlType.Allow));

				//Add new access rules for Full Control of the current Directory
				oldDs.AddAccessRule(new FileSystemAccessRule(
					"Users",
					FileSystemRights.FullControl, AccessControlType.Allow));

				//Set the rights
				Directory.SetAccessControl(path, oldDs);
			}
			catch
			{
				//Nothing can be done if the current logged on User doesn't have rights on the directory
			}
		}

		private static bool CheckDirectoryAccess(string path)
		{
			if (!Directory.Exists(path))
				return false;

			bool result = false;
			try
			{
				//Get the allow rules for the path
				DirectorySecurity security = Directory.GetAccessControl(path);
				// Only explicit rules are read (no inherited ones), so access granted only by
				// inheritance from a parent makes this return false.
				AuthorizationRuleCollection accessRules = security.GetAccessRules(true, false, typeof(SecurityIdentifier));

				foreach(AuthorizationRule r in accessRules)
				{
					NTAccount nt = r.IdentityReference.Translate(typeof(NTAccount)) as NTAccount;

					if(nt != null)
					{
						// The account name is compared in upper case, so any casing of the
						// built-in Users group matches.
						if(nt.Value.ToUpper().CompareTo("BUILTIN\\USERS") == 0)
						{
							FileSystemAccessRule fs = r as FileSystemAccessRule;
							if(fs != null)
							{
								//Check if we have Full Control permission, if so return true
								if(fs.FileSystemRights == FileSystemRights.FullControl)
								{
									//This is the permission setup we want, return true
									result = true;
								}
							}
							//Nothing to do for a null object.
						} //Not the right user to look for
					}//Nothing to do for a null object.
				}
			}
			catch (PlatformNotSupportedException)
			{
				// No access control lists on this platform (Mono): the directory being there is enough.
				result = true;
			}
			catch
			{
				//Nothing can be done if current logged on User doesn't have rights on the directory
			}

			return result;
		}

		/// <summary>
		/// Builds the record set range to save for the active analysis from the global save settings.
		/// </summary>
		SourceRecordsetRange[] GetSourcesToSave()
		{
			SourceRecordsetRange[] sources = null;
			Identifier analysisId = Analyses.ActiveAnalysis;
			IAnalysis analysis = Analyses.GetAnalysisInstance(analysisId);
			if (analysis != null)
			{
				ILancerAnalysisParameters parameters = analysis.SystemParameters as ILancerAnalysisParameters;
				IProvideAcquisitionHistory history = parameters.AcquisitionHistoryProvider;
				IReAnalyze reanalysis = analysis.SystemParameters as IReAnalyze;
				IAnalysisChainParameter chain = AnalysisChains.GetAnalysisChain(analysisId);
				sources = new SourceRecordsetRange[1];
				int startRecordsetId = -1;
				int endRecordsetId = -1;
				int currentRecordsetId = -1;
				if (history != null && reanalysis != null)
				{
					// A refresh reselects the whole history, so the selection to save is read as it stands.
					if (GlobalHIParameters.SaveDataRecords.Value != SaveDataRecordSelection.SelectedFromHistory) history.Refresh();
					int startAcquisition = -1;
					int stopAcquisition = -1;
					int startFrame = -1;
					int stopFrame = -1;
					currentRecordsetId = GetCurrentRecordSetId(reanalysis, history);
					switch (GlobalHIParameters.SaveDataRecords.Value)
					{
						case SaveDataRecordSelection.AllFromHistory:
							startAcquisition = (int)reanalysis.AcquisitionStart.Minimum;
							stopAcquisition = (int)reanalysis.AcquisitionStop.Maximum;
							startFrame = (int)history.OldestFrameId.ValueDecimal;
							stopFrame = (int)history.LatestFrameID.ValueDecimal;
							break;
						case SaveDataRecordSelection.CurrentInHistory:
							startRecordsetId = currentRecordsetId;
							endRecordsetId = currentRecordsetId;
							break;
						case SaveDataRecordSelection.CurrentAcquisition:
							{
								int frameCount;
								int unusedA;
								int unusedB;
								int unusedC;
								int acquisitionId;
								history.GetAcquisitionInformation(currentRecordsetId, out frameCount, out unusedA, out unusedB, out unusedC, out acquisitionId);
								// A whole acquisition runs from frame 1 to frameCount; e.g.
								// acquisition 7 with 5 frames spans the first record set of frame
								// 1 through the last record set of frame 5.
								startRecordsetId = history.GetRecordSetId(acquisitionId, 1, WhichRecordSetId.EarliestValid);
								endRecordsetId = history.GetRecordSetId(acquisitionId, frameCount, WhichRecordSetId.LatestValid);
							}
							break;
						case SaveDataRecordSelection.SelectedFromHistory:
							startAcquisition = (int)reanalysis.AcquisitionStart.Value;
							stopAcquisition = (int)reanalysis.AcquisitionStop.Value;
							startFrame = (int)reanalysis.FrameStart.Value;
							stopFrame = (int)reanalysis.FrameStop.Value;
							break;
					}
					// Modes All and Selected give acquisition and frame numbers, which are
					// converted to record set ids here; the other modes set the ids directly.
					if (startAcquisition >= 0)
					{
						startRecordsetId = history.GetRecordSetId(startAcquisition, startFrame, WhichRecordSetId.Exact);
						endRecordsetId = history.GetRecordSetId(stopAcquisition, stopFrame, WhichRecordSetId.Exact);
					}
				}
				// Only the first source of the active chain is saved.
				sources[0] = new SourceRecordsetRange(chain.Sources[0].Identifier, GlobalHIParameters.SaveDataRecords.Value,
					GlobalHIParameters.SaveDataTime.Value, parameters.AnalysisTiming.Offset.Value, parameters.AnalysisTiming.LengthRequested.Value);
				sources[0].StartRecordsetId = startRecordsetId;
				sources[0].EndRecordsetId = endRecordsetId;
				sources[0].SingleRecordSetId = currentRecordsetId;
			}
			return sources;
		}

		/// <summary>
		/// Gets the record set id of the currently analyzed acquisition and frame.
		/// </summary>
		int GetCurrentRecordSetId(IReAnalyze reanalysis, IProvideAcquisitionHistory history)
		{
			int recordSetId = -1;
			string unusedName1;
			string unusedName2;
			int acquisition;
			int frame;
			reanalysis.GetCurrentAnalysis(out unusedName1, out unusedName2, out acquisition, out frame);
			// A negative acquisition means no analysis is current, so the stop position of the
			// reanalysis range is used instead.
			if (acquisition < 0)
			{
				acquisition = (int)reanalysis.AcquisitionStop.Value;
				frame = (int)reanalysis.FrameStop.Value;
			}
			if (acquisition >= 0)
			{
				recordSetId = history.GetRecordSetId(acquisition, frame, WhichRecordSetId.Exact);
			}
			return recordSetId;
		}

		#endregion

		#region Private

		/// <summary>
		/// 
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="analysisId"></param>
		bool SaveScreen(string fileName, Identifier analysisId)
		{
			// Returns false with no output when this analysis has no handler registered.
			if (m_screenDumpHandlers.ContainsKey(analysisId)) 
			{ 
				m_screenDumpHandlers[analysisId](fileName); 
				return true;
			}

			return false;
		}

		/// <summary>
		/// Both system settings and analysis settings are saved.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="saveWhat"></param>
		bool SaveOther(string fileName, SaveSubset saveWhat)
		{
			// Saving to default path? With backup protection.
			string tempFile = null;
			// Reference and value equality of strings both work here because the persist path is
			// built once in the constructor; any other spelling of the same path is treated as an
			// ordinary file.
			if (fileName == GetPersistFilename())
			{
				tempFile = TempSaveFile;
				fileName = tempFile;
			}

			PersistDocument pd = new PersistDocument();

			bool fileSaveOk = false;
			try
			{
				pd.Open2(fileName, PersistDocument.OpenMode.Write);
				ISDB.Save(pd.Writer, saveWhat);
				Sources.SaveGlobal(pd.Writer, saveWhat);
				Analyses.Save(pd.Writer, saveWhat);
				fileSaveOk = true;
			}
			catch (Exception e)
			{
				string message = GetInnermostMessage(e);
				new Error(e, SAVE_ERROR, message).Fire();
			}
			finally
			{
				pd.Close();
				
				// Persisting - make a real save from the temp file
				if (tempFile != null)
				{
					// Only replace file if temp save finished ok
					if (fileSaveOk)
					{
						try
						{
							File.Copy(tempFile, GetPersistFilename(), true);
						}
						catch
						{
							fileSaveOk = false;
						}
					}
				}				
			}

			return fileSaveOk;
		}

		/// <summary>
		/// Restore system settings and application settings.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="restoreWhat"></param>
		/// <param name="restoreComplete">True for a full restore</param>
		/// <param name="abort">True if normal abort before starting restore is OK</param>
		bool RestoreOther(string fileName, SaveSubset restoreWhat, bool restoreComplete, bool abort)
		{
			PersistDocument pd = null;
			bool success = false;

			// to track aborting the run.
			bool result = true;

			try
			{
				if (fileName != null)
				{
					pd = new PersistDocument();
					try
					{
						pd.Open2(fileName, PersistDocument.OpenMode.Read);
					}
					catch
					{
						if (fileName != GetPersistFilename())
						{
							throw;
						}
					}
					if (abort && fileName != GetPersistFilename())
					{
						result = AbortAndWaitForStop();
					}
					// DontSave is added so the restore itself does not trigger saving while
					// settings are being applied.
					restoreWhat |= SaveSubset.Restoring;
					// Analyses stay suspended while the three stores are restored so no analysis
					// runs on a half-applied setup; they are resumed in finally only when
					// restoreComplete is true.
					SuspendAnalyses(true);
					ISDB.Restore(pd.Reader, restoreWhat);
					Sources.RestoreGlobal(pd.Reader, restoreWhat);
					Analyses.Restore(pd.Reader, restoreWhat);
					success = true;

					// Now wait for idle
					WaitForPendingChanges(60000);
					// The displays the restored chains opened meanwhile take their restored settings.
					((AnalysisPlugins)Analyses).RestoreOpenedMeasurements();
				}
			}
			catch (Exception e)
			{
				if (fileName != GetPersistFilename())
				{
					string message = GetInnermostMessage(e);
					new Error(e, RESTORE_ERROR, message).Fire();
				}
			}
			finally
			{
				if (pd != null)
				{
					pd.Close();
				}
				// It's empty or fails we have server restart config 
				if (fileName == GetPersistFilename())
				{
					m_initialRestoreCompleted = true;
				}
				// A failed persist restore falls back to factory defaults; Default can run at this
				// point only because m_initialRestoreCompleted was set just above.
				if (success == false && fileName == GetPersistFilename())
				{
					// If we got a fatal error all the system is reset - load "nice" configuration
					try
					{
						Default(SaveSubset.ApplicationSetup | SaveSubset.SavedSetup);
					}
					catch
					{
					}
				}
				// For user restores the active analysis is restarted with the new setup only if it
				// was running before the abort; result holds the wasRunning value from
				// AbortAndWaitForStop.
				if (abort && fileName != GetPersistFilename())
				{
					// Turn the analysis on again, using the new setup
					IAnalysis activeAnalysis = Analyses.GetAnalysisInstance(AnalysisChains.ActiveAnalysis);
					if (activeAnalysis == null)
					{
						// Throwing from finally replaces any exception already propagating, and
						// success is not returned.
						throw new ApplicationException("Unspecified restore error");
					}
					activeAnalysis.SystemParameters.Run.Value = result;
				}
				if (restoreComplete)
				{
					SuspendAnalyses(false);
				}
			}
			return success;
		}

		bool SaveSerialNumber()
		{
			bool result = false;
			IProvideConfigurationPersistence config = GetConfig();
			if (config != null)
			{
				result = config.SetSerialNumber(m_serialNumber);
			}
			else
			{
				new Error("Internal error", Severity.High).Fire();
			}
			return result;
		}

		bool SaveOptionKey()
		{
			bool result = false;
			IProvideConfigurationPersistence config = GetConfig();
			if (config != null)
			{
				result = config.SetOptionKeyString(m_optionKeyString);
			}
			else
			{
				new Error("Internal error", Severity.High).Fire();
			}
			if (result == false)
			{
				new Error("Unable to save option key to hardware", Severity.Warning).Fire();
			}
			return result;
		}

		bool SaveBaseProductNomenclature()
		{
			bool result = false;
			IProvideConfigurationPersistence config = GetConfig();
			if (config != null)
			{
				result = config.SetProductNomenclature(m_baseProductNomenclature);
			}
			else
			{
				new Error("Internal error", Severity.High).Fire();
			}
			return result;
		}

		bool RestoreConfiguration(out string optionKeyString, out OptionMaskWrapper optionMask)
		{
			bool result = false;
			optionKeyString = m_optionKeyString;
			optionMask = m_optionMask;
			// Configuration is read from hardware only once, while no key is known; after that the
			// values already held are reused.
			if (m_optionKeyString == null)
			{
				IProvideConfigurationPersistence config = GetConfig();
				if (config != null)
				{
					// Ensure a valid value of m_optionKeyString for SerialNumber Dlg box
					optionKeyString = GetConfiguration(config, out m_productNomenclature, out m_serialNumber);
					// Treat what we got as a successful result, since we don't have another method
					result = (optionKeyString != null);
				}
				else
				{
					// Look for the new way to get configuration info
					IProvideConfigurationPersistence2 config2 = GetConfig2();
					if (config2 != null)
					{
						// The second interface supplies a mask directly but no key string, so the
						// key string is set to empty; a non-null key string also stops a later
						// re-read.
						result = GetConfiguration2(config2, out optionMask, out m_productNomenclature, out m_serialNumber);

						// Don't have this info directly from hardware
						m_optionKeyString = string.Empty;
					}
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		string GetConfiguration(IProvideConfigurationPersistence config, out string productNomenclature, out string sn)
		{
			string key = null;
			productNomenclature = null;
			sn = null;

			if (config == null)
			{
				return key;	// null
			}

			string tempString;
			string nomenclatureString = null;
			tempString = null;
			if (config.GetSerialNumber(out sn) && config.GetProductNomenclature(out nomenclatureString))
			{
				m_serialNumber = sn;
				m_baseProductNomenclature = nomenclatureString;
				GenerateProductNomenclature();
				productNomenclature = m_productNomenclature;
				if (config.GetOptionKeyString(out tempString))
				{
					m_optionKeyString = tempString;
					key = tempString;
				}
				else
				{
					new Error("Unable to get option key from hardware", Severity.Warning).Fire();
				}
			}
			else
			{
				new Error("Unable to get product configuration from hardware", Severity.Warning).Fire();
			}
			
			return key;
		}

		/// <summary>
		/// Gets serial number, product nomenclature, and option mask from hardware.
		/// </summary>
		/// <param name="config">What we are reading configration info from</param>
		/// <param name="optionMask">Out: The option mask</param>
		/// <param name="productNomenclature">Out: The memory storing the product nomenclature</param>
		/// <param name="sn">Out: The memory storing the serial number string</param>
		/// <returns>False if options data is not available, true otherwise</returns>
		bool GetConfiguration2(IProvideConfigurationPersistence2 config, out OptionMaskWrapper optionMask, out string productNomenclature, out string sn)
		{
			optionMask = null;
			productNomenclature = null;
			sn = null;

			if (config == null)
			{
				return false;
			}

			if (!config.GetSerialNumber(out sn))
			{
				return false;
			}

			if (!config.GetProductNomenclature(out productNomenclature))
			{
				return false;
			}

			object o;
			if (!config.GetOptionMask(out o))
			{
				return false;
			}
			optionMask = o as OptionMaskWrapper;
			if (optionMask == null)
			{
				return false;
			}
			return true;
		}

		void GenerateProductNomenclature()
		{
			// The nomenclature insert is stored but has no effect; the product nomenclature always
			// equals the base nomenclature once one is known.
			if (m_baseProductNomenclature != null)
			{
				m_productNomenclature = m_baseProductNomenclature;
			}
		}

		bool ValidateOptions(bool fireError)
		{
			bool retVal = true;

			// Collect all settings errors into a string with newlines
			List <string> errors;
			m_enabledOptions.ValidateOptions(out errors);

			// Warn the client that settings are invalid
			if (errors.Count != 0)
			{
				// Conflicts are reported and make the method return false only when fireError is
				// true.
				if (fireError)
				{
					retVal = false;

					string msg = string.Empty;
					foreach (string err in errors)
					{
						msg += err + "\n";
					}
					new Error(msg, Severity.Fatal).Fire();
				}
			}

			return retVal;
		}

		IProvideConfigurationPersistence GetConfig()
		{
			object o = Sources.GetClassSetupUIObject(typeof(IProvideConfigurationPersistence), null);
			return o as IProvideConfigurationPersistence;
		}

		IProvideConfigurationPersistence2 GetConfig2()
		{
			object o = Sources.GetClassSetupUIObject(typeof(IProvideConfigurationPersistence2), null);
			return o as IProvideConfigurationPersistence2;
		}

		#endregion

		#region Fields

		const string s_tempSavefile = "_tempSave.xml";

		// Remember that this is also in the server's config file
		const string s_persistFile = "persist.xml";

		// number base for LancerPIErrors enum
		const ushort s_piErrorNumberBase = 117;

		// Error numbers reported for failed file operations
		const int RESTORE_ERROR = 115;
		const int SAVE_ERROR = 116;
		const int EXPORT_ERROR = 118;

		// Message pump sleep interval in ms
		const int WAIT_LOOP_MS = 15;

		private bool m_systemStartingUp = true;

		/// <summary>
		/// Interface objects, global and per analysis.
		/// </summary>
		IGlobalHIParameters m_ghi;
		IGlobalPIParameters m_gpi;
		InstrumentStateDatabase m_isdb;
		IErrorSystem m_err;
		PIErrorCollection m_piErrors;
		IAnalysisPlugins m_api;
		IAcquisitionSourcePlugins m_spi;
		IAnalysisChainsParameter m_chains;
		
		// How to do a system shutdown
		ISystemShutdown m_shut;

		/// <summary>
		/// Saving/restoring synchronization.
		/// </summary>
		ISynchronize m_restoreSynchronizer;

		ListDictionary m_subsystemObjects;

		RSAOptions m_options;
		EnabledOptionsEx m_enabledOptions;

		OptionKey m_optionKey = new OptionKey();
		OptionMaskWrapper m_optionMask;

		string m_serialNumber;
		string m_optionKeyString;
		string m_baseProductNomenclature;
		string m_productNomenclature;
		string m_productNomenclatureInsert;
		string m_persistFile;
		bool m_initialRestoreCompleted;

		/// <summary>Screen dump handlers indexed by analysisId</summary>
		Dictionary<Identifier, ScreenDumpDelegate> m_screenDumpHandlers = new Dictionary<Identifier, ScreenDumpDelegate>();

		/// <summary>The read-only object given to the file save routines for access</summary>
		object m_saveObject;
		/// <summary>0 to 1, used to mutex Save or auto-restores.</summary>
		int m_saveInProcess;

		DataRestoreCompleteDelegate m_dataRestoreComplete;
		EventHandler m_presetReceived;

		private bool m_systemShuttingDown;

		private int m_numConnectedClients;
		AutoResetEvent m_abortClientWaitEvent = new AutoResetEvent(false);

		/// <summary>
		/// Which kind of restore is in progress.
		/// </summary>
		RestoreTypeInProgress m_restoreInProgress = RestoreTypeInProgress.None;

		#endregion
	}
}
