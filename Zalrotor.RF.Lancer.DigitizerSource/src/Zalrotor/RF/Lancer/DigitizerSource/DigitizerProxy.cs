/*
 * Wraps a digitizer's acquisition-control and time-data objects behind one object that implements
 * both IAcqControl and ITimeData. Nearly every property, method and event is forwarded to the
 * inner m_control or m_data. Three flags decide whether writes to sample rate, record length and
 * vertical settings reach the digitizer, and a write is dropped when its flag is off. Calling
 * IAcqControl.Initialize and then ITimeData.Initialize replaces the constructor's objects with
 * ones built by a factory, which is found once by plugin discovery and kept in a static field.
 * Discovery falls back to an in-process simulation factory when simulation is requested, nothing
 * usable is found, or the found factory reports itself unsupported.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using System.IO;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Options;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Explicit interface members keep apart the Initialize, Run, InitClass and Dispose members
    /// that the two interfaces both declare, so each goes to the right inner object.
    /// </summary>
    public class DigitizerProxy : IAcqControl, ITimeData
    {
        /// <summary>
        /// Gate flags for the guarded setters below. They start false, so writes to sample rate,
        /// record length, vertical scale and termination are ignored until a caller sets the
        /// matching property to true.
        /// </summary>
        private bool m_controlSF;
        private bool m_controlAcqParameters;
        private bool m_controlVertParameters;

        // @note static because must not create multiple objects in a row, but must create new factory if DB is reset
        private static IDigitizerFactory s_factory;

        /// <summary>
        /// These inner objects receive every forwarded call. The Initialize methods replace both,
        /// so anything attached to them earlier, such as event handlers, stays on the old objects.
        /// </summary>
        private IAcqControl m_control;
        private ITimeData m_data;

        /// <summary>
        /// The objects passed here are used only until the explicit Initialize methods overwrite
        /// both fields with factory-made ones.
        /// </summary>
        public DigitizerProxy(IAcqControl control, ITimeData timeData)
        {
            this.m_control = control;
            this.m_data = timeData;
        }

        /// <summary>
        /// Runs class-level setup for the discovered digitizer by building a temporary data object,
        /// calling its InitClass and disposing it. The first call also triggers factory discovery
        /// through GetFactory.
        /// </summary>
        public static void InitClass()
        {
            ITimeData dataObject = null;
            dataObject = DigitizerProxy.GetFactory().CreateDataObject();
            dataObject.InitClass();
            dataObject.Dispose();
        }

        public bool ControlSamplingFrequency
        {
            get { return this.m_controlSF; }
            set { this.m_controlSF = value; }
        }

        public bool ControlAcqParameters
        {
            get { return this.m_controlAcqParameters; }
            set { this.m_controlAcqParameters = value; }
        }

        public bool ControlVertParameters
        {
            get { return this.m_controlVertParameters; }
            set { this.m_controlVertParameters = value; }
        }

        #region IAcqControl Members
        public string DigitizerType
        {
            get { return this.m_control.DigitizerType; }
        }

        public bool IsSimulation
        {
            get { return this.m_control.IsSimulation; }
        }

        public double SamplingFrequency
        {
            get 
            {
                return this.m_control.SamplingFrequency;
            }

            set
            {
                // When ControlSamplingFrequency is false the assignment is dropped without error,
                // so a later read still returns the digitizer's own value.
                if (this.ControlSamplingFrequency)
                {
                    this.m_control.SamplingFrequency = value;
                }
            }
        }

        public double MaxSamplingFrequency
        {
            get { return this.m_control.MaxSamplingFrequency; }
        }

        public double MinSamplingFrequency
        {
            get { return this.m_control.MinSamplingFrequency; }
        }

        /// <summary>
        /// Event accessors hand handlers straight to the current m_control, so handlers added
        /// before IAcqControl.Initialize remain on the control object it replaces.
        /// </summary>
        public event EventHandler SamplingFrequencyChanged
        {
            add { this.m_control.SamplingFrequencyChanged += value; }
            remove { this.m_control.SamplingFrequencyChanged -= value; }
        }

        public event EventHandler MaxSamplingFrequencyChanged
        {
            add { this.m_control.MaxSamplingFrequencyChanged += value; }
            remove { this.m_control.MaxSamplingFrequencyChanged -= value; }
        }

        public event EventHandler MinSamplingFrequencyChanged
        {
            add { this.m_control.MinSamplingFrequencyChanged += value; }
            remove { this.m_control.MinSamplingFrequencyChanged -= value; }
        }

        public long RecordLength
        {
            get
            {
                return this.m_control.RecordLength;
            }

            set
            {
                // Record length is gated by ControlAcqParameters, not by a flag of its own.
                if (this.ControlAcqParameters)
                {
                    this.m_control.RecordLength = value;
                }
            }
        }

        public long MaxRecordLength
        {
            get { return this.m_control.MaxRecordLength; }
        }

        public long MinRecordLength
        {
            get { return this.m_control.MinRecordLength; }
        }

        public event EventHandler RecordLengthChanged
        {
            add { this.m_control.RecordLengthChanged += value; }
            remove { this.m_control.RecordLengthChanged -= value; }
        }

        public event EventHandler MaxRecordLengthChanged
        {
            add { this.m_control.MaxRecordLengthChanged += value; }
            remove { this.m_control.MaxRecordLengthChanged -= value; }
        }

        public event EventHandler MinRecordLengthChanged
        {
            add { this.m_control.MinRecordLengthChanged += value; }
            remove { this.m_control.MinRecordLengthChanged -= value; }
        }

        /// <summary>
        /// Write-only on this interface, and the value is passed on with no gate flag.
        /// </summary>
        bool IAcqControl.Run
        {
            set { this.m_control.Run = value; }
        }

        public bool Running
        {
            get { return this.m_control.Running; }
        }

        public event EventHandler RunningChanged
        {
            add { this.m_control.RunningChanged += value; }
            remove { this.m_control.RunningChanged -= value; }
        }

        public string InputDescription
        {
            get { return this.m_control.InputDescription; }
        }

        public ISourceOfData[] InputsAvailable
        {
            get { return this.m_control.InputsAvailable; }
        }

        public int InputSelected
        {
            get
            {
                return this.m_control.InputSelected;
            }

            set
            {
                // This write always reaches the inner object, passing ControlVertParameters as the
                // controlVert argument instead of dropping the call.
                this.m_control.SetInputSelected(value, ControlVertParameters);
            }
        }

        /// <summary>
        /// Does nothing on the proxy. Input changes go through the InputSelected setter, which
        /// calls the inner object's SetInputSelected.
        /// </summary>
        public void SetInputSelected(int selInput, bool controlVert)
        {
        }

        public double Bandwidth
        {
            get { return this.m_control.Bandwidth; }
        }

        public event EventHandler BandwidthChanged
        {
            add { this.m_control.BandwidthChanged += value; }
            remove { this.m_control.BandwidthChanged -= value; }
        }

        public double VerticalScale
        {
            get
            {
                return this.m_control.VerticalScale;
            }

            set
            {
                // VerticalScale and Termination share ControlVertParameters, so turning it off
                // discards both writes.
                if (this.ControlVertParameters)
                {
                    this.m_control.VerticalScale = value;
                }
            }
        }

        public string Coupling
        {
            get { return this.m_control.Coupling; }
        }

        public event EventHandler CouplingChanged
        {
            add { this.m_control.CouplingChanged += value; }
            remove { this.m_control.CouplingChanged -= value; }
        }

        public InputTermination Termination
        {
            get
            {
                return this.m_control.Termination;
            }

            set
            {
                if (this.ControlVertParameters)
                {
                    this.m_control.Termination = value;
                }
            }
        }

        public InputTermination[] SupportedTerminations
        {
            get { return this.m_control.SupportedTerminations; }
        }

        public event EventHandler TerminationChanged
        {
            add { this.m_control.TerminationChanged += value; }
            remove { this.m_control.TerminationChanged -= value; }
        }

        public event EventHandler SupportedTerminationsChanged
        {
            add { this.m_control.SupportedTerminationsChanged += value; }
            remove { this.m_control.SupportedTerminationsChanged -= value; }
        }

        public double TriggerPositionPercent
        {
            get { return this.m_control.TriggerPositionPercent; }
        }

        public event EventHandler TriggerPositionPercentChanged
        {
            add { this.m_control.TriggerPositionPercentChanged += value; }
            remove { this.m_control.TriggerPositionPercentChanged -= value; }
        }

        public event EventHandler InternalParameterChanged
        {
            add { this.m_control.InternalParameterChanged += value; }
            remove { this.m_control.InternalParameterChanged -= value; }
        }
        #endregion

        #region IAcqControlInternal Members
        public void FinishedWithSetupChanges(
            bool controlSF,
            bool controlAcq,
            bool controlVert,
            int recordLength)
        {
            // Intentionally empty - this method cannot be called when using this proxy object.
            // This method only exists to satisfy the interface requirements for the daspro
            // digitizer source.
        }

        /// <summary>
        /// Completes a setup change on the inner control by passing the proxy's three gate flags
        /// along with the record length. This is how the flags reach the four-argument overload.
        /// </summary>
        public void FinishedWithSetupChanges(int recordLength)
        {
            this.m_control.FinishedWithSetupChanges(
                this.ControlSamplingFrequency,
                this.ControlAcqParameters,
                this.ControlVertParameters,
                recordLength);
        }

        /// <summary>
        /// Throws because waiting for startup belongs to the inner control object, and
        /// IAcqControl.Initialize calls it there.
        /// </summary>
        public bool WaitForStartup()
        {
            throw new InvalidOperationException("not valid on proxy");
        }
        #endregion IAcqControlInternal Members

        #region IAcqControl Members (cont.)
        /// <summary>
        /// The order is class setup, then a fresh factory control replacing m_control, then
        /// WaitForStartup, and only then Initialize. This must run before ITimeData.Initialize,
        /// because that method hands the current m_control to the new data object.
        /// </summary>
        void IAcqControl.Initialize()
        {
            DigitizerProxy.InitClass();
            this.m_control = DigitizerProxy.GetFactory().CreateControlObject();
            this.m_control.WaitForStartup();
            this.m_control.Initialize();
        }

        public void SetToDefaultSettings()
        {
            this.m_control.SetToDefaultSettings();
        }

        public bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask)
        {
            return this.m_control.GetConfiguration(out nomenclature, out sn, out optionMask);
        }

        public double GetVerticalScaleMargin()
        {
            return this.m_control.GetVerticalScaleMargin();
        }

        #endregion IAcqControl Members (cont.)

        #region ITimeData Members
        void ITimeData.Initialize()
        {
            // Builds a new data object and links it to m_control before initializing it. If
            // IAcqControl.Initialize has not run yet, the data object gets the control passed to
            // the constructor.
            this.m_data = DigitizerProxy.GetFactory().CreateDataObject();
            this.m_data.Control = this.m_control;
            this.m_data.Initialize();
        }

        /// <summary>
        /// Class setup goes through the static InitClass instead, which uses its own temporary data
        /// object.
        /// </summary>
        void ITimeData.InitClass()
        {
            throw new InvalidOperationException("not valid on proxy");
        }

        public IAnalysis Analysis
        {
            get
            {
                return this.m_data.Analysis;
            }

            set
            {
                this.m_data.Analysis = value;
            }
        }

        public void FinishedWithData(long dataID)
        {
            this.m_data.FinishedWithData(dataID);
        }

        public ITimeDataRecord GetData(long offset, long length)
        {
            return this.m_data.GetData(offset, length);
        }

        public void Abort()
        {
            this.m_data.Abort();
        }

        public string DataSource
        {
            get
            {
                return this.m_data.DataSource;
            }

            set
            {
                this.m_data.DataSource = value;
            }
        }

        public int MaximumDataWindow
        {
            get { return this.m_data.MaximumDataWindow; }
        }

        public long Count
        {
            get { return this.m_data.Count; }
        }

        /// <summary>
        /// Unlike IAcqControl.Run, this Run is both readable and writable and goes to the data
        /// object.
        /// </summary>
        bool ITimeData.Run
        {
            get
            {
                return this.m_data.Run;
            }

            set
            {
                this.m_data.Run = value;
            }
        }

        public TimeStamp Timestamp
        {
            get { return this.m_data.Timestamp; }
        }

        public long ExpectedRecordLength
        {
            set { this.m_data.ExpectedRecordLength = value; }
        }

        public event DataAvailableDelegate DataAvailable
        {
            add { this.m_data.DataAvailable += value; }
            remove { this.m_data.DataAvailable -= value; }
        }
        #endregion ITimeData Members

        /// <summary>
        /// Relinks the current data object to another control. A later ITimeData.Initialize
        /// overwrites this link with m_control.
        /// </summary>
        public IAcqControl Control
        {
            set
            {
                this.m_data.Control = value;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Each interface's Dispose releases only its own inner object, so a full teardown needs
        /// both calls.
        /// </summary>
        void IAcqControl.Dispose()
        {
            this.m_control.Dispose();
        }

        void ITimeData.Dispose()
        {
            this.m_data.Dispose();
        }
        #endregion

        #region discovery
        /******************************************************************/
        // discovery routines used to find loaded dlls that are factories
        private static IDigitizerFactory GetFactory()
        {
            // Discovery runs only on the first call. Nothing here resets s_factory, so every proxy
            // instance shares that first result.
            if (s_factory == null)
            {
                s_factory = DigitizerProxy.DoDiscovery();
            }

            return s_factory;
        }

        /// <summary>
        /// Search for an instance of IDigitizerFactory and create said instance.
        /// </summary>
        public static IDigitizerFactory DoDiscovery()
        {
            Type[][] factoryAssemblies = null;
            
            // Sets PluginManager's global search path to a DigitizerSourceFactories folder under
            // the default plugin path before any loading. This happens even in simulation mode.
            PluginManager.PluginPath = Path.Combine(PluginManager.DefaultPluginPath, @"DigitizerSourceFactories");
            // In simulation mode no plugins are loaded, and the null array makes CreateFactory
            // return the simulation factory.
            if (!DigitizerProxy.SimulationMode)
            {
                try
                {
                    // perform discovery
                    factoryAssemblies = PluginManager.LoadPluginTypes(new Type[] { typeof(IDigitizerFactory) });
                }
                catch (Exception e)
                {
                    // report and squash the exception
                    new Error(e, (int)HardwareInterface.StatusID.Status_InterfaceErrFailed, "Unable to discover digitizer factory").Fire();
                    // A failed discovery is reported through Error.Fire and then treated as
                    // finding nothing, so the caller still receives a factory.
                    factoryAssemblies = null;
                }
            }

            return DigitizerProxy.CreateFactory(factoryAssemblies);
        }

        /// <summary>
        /// Uses the first type of the first assembly and fires an error when more than one assembly
        /// or type is found. For example, two assemblies with one type each fire "Found 2
        /// IDigitizerFactory implementor assemblies" and the type from the first assembly is used.
        /// A creation failure, a type that is not an IDigitizerFactory, or IsSupported being false
        /// all end in a new SimulationFactory, so the result is never null.
        /// </summary>
        private static IDigitizerFactory CreateFactory(Type[][] factoryAssemblies)
        {
            IDigitizerFactory factory = null;

            if ((factoryAssemblies != null) && (factoryAssemblies.Length > 1))
            {
                new Error(null, (int)HardwareInterface.StatusID.Status_InterfaceErrFailed, "Found " + factoryAssemblies.Length + " IDigitizerFactory implementor assemblies").Fire();
            }

            Type[] factoryImplementors = null;
            if ((factoryAssemblies != null) && (factoryAssemblies.Length > 0))
            {
                factoryImplementors = factoryAssemblies[0];
            }

            if ((factoryImplementors != null) && (factoryImplementors.Length > 1))
            {
                new Error(null, (int)HardwareInterface.StatusID.Status_InterfaceErrFailed, "Found " + factoryImplementors.Length + " IDigitizerFactory implementors").Fire();
            }

            if ((factoryImplementors != null) && (factoryImplementors.Length > 0))
            {
                object f = null;
                try
                {
                    f = PluginManager.CreateInstance(factoryImplementors[0]);
                }
                catch (Exception e)
                {
                    new Error(e, (int)HardwareInterface.StatusID.Status_InterfaceErrFailed).Fire();
                }

                // f stays null if CreateInstance threw, so the cast yields null and control falls
                // through to the simulation fallback.
                IDigitizerFactory factoryImpl = f as IDigitizerFactory;
                if (factoryImpl != null)
                {
                    if (factoryImpl.IsSupported)
                    {
                        factory = factoryImpl;
                    }
                    else
                    {
                        // dispose what we created
                        factoryImpl.Dispose();
                    }
                }
            }

            if (factory == null)
            {
                factory = new SimulationFactory();
            }

            return factory;
        }

        private static bool SimulationMode
        {
            get
            {
                bool simulationMode = false;
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    // ToUpper lets arguments such as sim or /Sim match as well.
                    string commandLineArg = arg.ToUpper();
                    if (commandLineArg == "SIM" || commandLineArg == "SIM_WO_STATUS" || commandLineArg == "/SIM")
                    {
                        simulationMode = true;
                        break;
                    }
                }

                if (!simulationMode)
                {
                    try
                    {
                        // If RSA is installed and the simulation key is 0 then indicate as Simulation mode
                        using (Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software"))
                        using (Microsoft.Win32.RegistryKey key = softwareKey.OpenSubKey("Zalrotor"))
                        if (key != null)
                        {
                            using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey("RSA"))
                            if (subKey != null)
                            {
                                object simType = subKey.GetValue("SimulationType");
                                // The registry value is unboxed as int and then read as uint, so
                                // only zero counts as off. A value of another type, or a missing
                                // Software key, throws, and the catch below leaves simulation off.
                                if ((simType != null) && ((uint)(int)simType != 0))
                                {
                                    simulationMode = true;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Ignore. Just live with what we have
                    }
                }

                return simulationMode;
            }
        }

        /// <summary>
        /// Fallback factory for when discovery yields no supported factory. It always reports
        /// support, creates simulated control and data objects, and has nothing to release on
        /// Dispose.
        /// </summary>
        private class SimulationFactory : IDigitizerFactory
        {
            public bool IsSupported { get { return true; } }

            public string DigitizerName { get { return "Simulation"; } }

            public ITimeData CreateDataObject()
            {
                return new SimTimeData();
            }

            public IAcqControl CreateControlObject()
            {
                return new SimAcqControl();
            }

            public void Dispose()
            {
            }
        }
        #endregion
    }
}
