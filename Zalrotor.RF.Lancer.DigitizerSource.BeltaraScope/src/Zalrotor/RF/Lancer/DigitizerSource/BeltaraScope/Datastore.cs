using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;
using Beltara.Scope;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource.BeltaraScope
{
	// mscope.dll must be added to our reference list in order for this to compile!!!
	public class Datastore : ITimeData
	{
		/// <summary>
		/// Memory site that InitClass sets up and that DeleteViews clears after every sequence.
		/// </summary>
		private const int s_viewSiteId = 0;
		private const int s_viewSiteSize = 25000000;
		/// <summary>
		/// Largest view opened on the data source; also reported as MaximumDataWindow, so listeners
		/// never ask for more than one view holds.
		/// </summary>
		private const int s_viewSize = 20000000;

		/// <summary>
		/// Auto-reset, so each Set releases exactly one wait, either the data thread after
		/// listeners finish or the shutdown path.
		/// </summary>
		private AutoResetEvent m_finishedWithSequence = new AutoResetEvent(false);

		private DataAvailableDelegate m_dataAvailable;

		// event for people to register a sink to
		public event DataAvailableDelegate DataAvailable
		{
			// Synchronized accessors lock this instance so concurrent subscribe and unsubscribe
			// calls do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_dataAvailable += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_dataAvailable -= value;
			}
		}

		// thread that will run the dataStore.WaitForSequence
		private Thread m_dataThread;

		private bool m_exit;
		private long m_dataId;
		private long m_prevTOC = -1;
		private bool m_dataValid;
		private IDataWrapper m_currentData;
		private DataStore m_ds;
		private string m_dataSource;
		private TimeStamp m_timestamp;
		private long m_expectedSamples = -1;
		private bool m_systemStopping;
		private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();
		private bool m_run;
		private long m_expectedSamplesMismatchCount = 0;
		private IAnalysis m_analysis;
		private IAcqControl m_control;

		private bool m_dataStoreDisposed = false;

		public Datastore()
		{
		}

        /// <summary>
        /// Must run once before Initialize, because the data thread opens views in the memory site
        /// created here.
        /// </summary>
        public void InitClass()
        {
            // =========== one time initialization =================
            // initialize the DDI.   GlobalConfiguration will be created by this.  
            DataStore.InitializeDDI();
            DataStore.InitializeMemorySite(s_viewSiteId, s_viewSiteSize);
        }
		public void Initialize()
		{
			// ========= running data thread =========
			// create a separate thread and have it call data.WaitForSequence()
			m_dataThread = new Thread(new ThreadStart(this.DataThreadProc));
			m_dataThread.Start();
		}

		public IAnalysis Analysis
		{
			set
			{
				m_analysis = value;
				// Subscribes to the system Run parameter so a stop is seen and the last record is
				// still delivered.
				m_helper.Add(m_analysis.SystemParameters.Run, OnSystemRunChanged, false);
				m_helper.Initialize();
			}
			get
			{
				return m_analysis;
			}
		}

		/// <summary>
		/// Returns null outside a sequence; offset and length are not checked here, so indexing
		/// past the view is the caller's concern.
		/// </summary>
		public ITimeDataRecord GetData(Int64 offset, Int64 length)
		{
			if(m_dataValid)
				return new DataRecord(m_currentData, offset, length);

			return null;
		}

		/// <summary>
		/// The id must match the one passed to DataAvailable, otherwise the data thread keeps
		/// waiting and the datastore stays locked.
		/// </summary>
		public void FinishedWithData(Int64 dataID)
		{
			// if the x2 end gets the wrong id, it will lock up.
			if(m_dataValid && m_dataId == dataID)
			{
				m_finishedWithSequence.Set();
			}
		}

		public int MaximumDataWindow
		{
			get
			{
				return s_viewSize;
			}
		}

		public Int64 Count
		{
			get
			{
				Int64 count = 0;

				if(m_dataValid)
				{
					INormalizedVector v = m_currentData as INormalizedVector;
					if(v != null)
						count = v.Count;
				}

				return count;
			}
		}

		public TimeStamp Timestamp
		{
			get
			{
				return m_timestamp;
			}
		}

		public Int64 ExpectedRecordLength
		{
			set
			{
				// if there is a change in length, reset the count
				if(m_expectedSamples != value)
				{
					m_expectedSamples = value;
					m_expectedSamplesMismatchCount = 0;
				}
			}
		}

		/// <summary>
		/// Safe to call before Initialize, since nothing runs until the data thread exists.
		/// </summary>
		public void Dispose()
		{
			if(m_dataThread == null)
			{
				m_helper.Dispose();
				return;
			}

			m_exit = true;

			// need to unregister from the data
            m_helper.Dispose();

			m_analysis = null;

			DataStoreExit();

			// If the thread does not stop within two seconds, the process is killed once system
			// shutdown completes.
			if(!m_dataThread.Join(2000))
			{
				SetupToKillSystem();
			}
		}

		public void Abort()
		{
			// hasn't been started yet, start the queue so it won't produce a triple
			if(!m_dataValid)
				DataStore.StartSequence();
		}

		public string DataSource
		{
			set
			{
				m_dataSource = value;
			}
			get
			{
				return m_dataSource;
			}
		}

		public bool Run
		{
			get
			{
				return m_run;
			}

			set
			{
				// A restart clears the stopping flag so only new records are delivered again.
				if(!m_run)
				{
					if(value)
					{
						m_systemStopping = false;
					}
				}

				m_run = value;
			}
		}

		public IAcqControl Control
		{
			set
			{
				m_control = value;
			}
		}

		private void OnSystemRunChanged(object sender, EventArgs e)
		{
			if (m_analysis != null && !m_analysis.SystemParameters.Run.Value)
			{
				m_systemStopping = true;
			}
		}

		private void DataStoreExit()
		{
			// Find out if DataStore.UnRegister() (non-static) exists.  This is required for OHP 2.4.
			// The static method (DataStore.UnRegister()) no longer works  on Windows XP.

			MethodInfo mi = m_ds == null ? null : m_ds.GetType().GetMethod( "UnRegister", new Type[]{} );

			if( mi != null)
			{
				mi.Invoke(m_ds, null);
			}
			else
			{
				DataStore.StartSequence();
			}

			// Releases the data thread if it is blocked waiting for a listener.
			m_finishedWithSequence.Set();
		}

		private void DataThreadProc()
		{
			Thread.CurrentThread.Name = "Datastore";

			// Register to the main datastore and get an IDataStore returned.
			m_ds = DataStore.Register("Stinger", ClientRole.ReaderController);

			m_prevTOC = 0;

			// wait until Dispose for next sequence
			while(!m_exit)
			{
				try
				{
					// A false return means the datastore is gone, so the loop ends.
					if(! m_ds.WaitForSequence())
					{
						m_exit = true;
						break;
					}

					if(!m_exit)
					{
						m_dataValid = true;

	
						// create a view wrapper on the data
						IDataWrapper df = null;
						INormalizedVector v = null;
						IDataStatus s = null;
						if (m_dataSource != null)
						{
							df = m_ds.Open(m_dataSource, s_viewSize);

							// get the INormalizedVector interface off of our view wrapper.
							// this will give us access to values as floats (Data property)
							v = df as INormalizedVector;

							s = df as IDataStatus;
						}

						if(m_run && v != null && v.Count > 0 && s != null)
						{
							// only new data is handled, unless the system is stopping:
							// we need this so that any graphing will update with a changed analysis,
							// because the event [My.Global.P141.AnalysisChanged] called before Run goes false.
							if(s.TOC != m_prevTOC || m_systemStopping)
							{
								// don't do anything if data is not valid yet
								// this is done because when we start, we start getting some buffers with 0 data.
								// this is the beginning of the waveform or before the trigger sensed.
								if(m_control.TriggerPositionPercent < 1.0 || v.Horizontal.ZeroIndex != 0)
								{
									// we always want to make sure the number of samples is what we request or later 4/29/10
									if(SamplesReceivedOK(v))
									{
										// raise an event to tell listening members that data has arrived.

										m_currentData = df;

										// if people need to access the data outside of this call, they can use the m_ds pointer.
	
										// this is when the data is available.
										m_timestamp = TimeStamp.Now;

										// With no listeners nothing blocks, and the record is
										// released right away in finally.
										DataAvailableDelegate handler = m_dataAvailable;
										if(handler != null)
										{
											handler(m_dataId, v.Count);

											
											// apps need to finish reading their data ASAP since we're locking the datastore
											// until we get the signal
											m_finishedWithSequence.WaitOne();
										}
									}									
								}
							}
						}

						// saves the last TOC
						if(s != null)
						    m_prevTOC = s.TOC;
					}
				}
				catch(Exception e)
				{
					Thread.Sleep(500);

					// An access violation after the scope process has exited ends the loop
					// quietly; any other failure is reported and the loop retries.
					Process[] list = Process.GetProcessesByName("scope");

					bool processExists = list != null && list.Length > 0;

					// access violations were seen right after scope exited .17 or later 
					if(e is AccessViolationException && !processExists)
					{
						m_exit = true;
						break;
					}

					new Error(e, (int)LancerPIErrors.FatalError, "scope.exe running: " + processExists).Fire(null);
				}
				finally
				{
					// the spectrum analyzer does not check for new data, 
					// so processing cannot be assumed after finished sequence is released with this call
					// currently the only thing that will happen is fen pause/resume and Abort 
					// so as long as the system retireves the data some other way, we can exit out of the spectrum
					// analyzer for this iteration.
					m_dataValid = false;

					// A new id per sequence keeps late FinishedWithData calls from releasing a
					// later record.
					m_dataId++;
					m_currentData = null;

					// release the sequence lock so another sequence can happen
					m_ds.FinishedWithSequence(false);
					m_ds.DeleteViews(s_viewSiteId);

					if(m_exit)
					{
						m_ds.Dispose();

						m_dataStoreDisposed = true;
					}
				}
			}


			if (!m_dataStoreDisposed)
				m_ds.Dispose();
		}

		/// <summary>
		/// Records shorter than expected are rejected twice in a row and accepted on the third. For
		/// example, expecting 1000 and getting 900 three times drops two and passes the third.
		/// </summary>
		private bool SamplesReceivedOK(INormalizedVector v)
		{
			bool ok =true;
			// verify we are familiar with the data
			
			if(m_expectedSamples >= 0 && v.Count < m_expectedSamples)
			{
				m_expectedSamplesMismatchCount++;

				if(m_expectedSamplesMismatchCount < 3)
				{
					ok= false;
				}
			}
			else
			{
				m_expectedSamplesMismatchCount = 0;
			}

			return ok;
		}

		private void SetupToKillSystem()
		{
			if(! RSASystem.System.Shutdown.ShutdownComplete)
			{
				RSASystem.System.Shutdown.ShutdownCompleteChanged += OnShutdownCompleted;
			}
			else
			{
				OnShutdownCompleted(this, EventArgs.Empty);
			}
		}

		private void OnShutdownCompleted(object sender, EventArgs e)
		{
			DebugFile.dfile.Close();

			// we are shutting down, this soon will be dying, but we need this.
			Process.GetCurrentProcess().Kill();
		}


		/// <summary>
		/// A windowed view on the current record; it is valid only until FinishedWithData releases
		/// the sequence.
		/// </summary>
		private class DataRecord : ITimeDataRecord
		{
			private IDataWrapper m_data;
			private INormalizedVector m_vector;
			private Int64 m_offset;
			private Int64 m_length;

			public DataRecord(IDataWrapper data, Int64 offset, Int64 length)
			{
				m_data = data;
				m_vector = m_data as INormalizedVector;
				m_offset = offset;
				m_length = length;
			}


			#region ITimeDataRecord Members

			public double this[Int64 index]
			{
				get	{ return m_vector.get_Data(index + m_offset); }
			}

			public double SamplingInterval
			{
				get	{ return m_vector.Horizontal.Spacing; }
			}

			public double TriggerPosition
			{
				// Trigger time relative to the first sample. For example, a zero index of 500 at
				// 1e-9 spacing gives 5e-7.
				get	{ return m_vector.Horizontal.ZeroIndex * m_vector.Horizontal.Spacing; }
			}

			public Int64 Count
			{
				get { return m_length; }
			}


			#endregion
		}
	}
}
