/*
 * Base of an analysis that hands running and measurement changes to a control state machine and
 * keeps its own list of measurements, primary measurement and settings. SetIndex and
 * SetSystemParameters come first, then Initialize builds the machine from a virtual factory and
 * wires the run, suspend, resume, abort, single-shot and refresh parameters into it, and
 * CreationComplete enables it. The local measurement list changes only in the completion callbacks
 * that the machine invokes. Save, Restore and Default walk the measurements, matching saved
 * settings by measurement identifier.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// An analysis: its settings (system parameters), its measurements and the control state
    /// machine that connects sources, adds and removes measurements and runs them.
    /// </summary>
    public abstract class AnalysisBase : RemotableObject, IAnalysisInternal
    {
        private const string s_measurementElement = "Measurement";

        private IRSASystem m_system;
        private AnalysisInformation m_info;
        private Identifier m_id;
        private int m_index;
        private IAnalysisParameters m_parameters;
        private AnalysisControlStateMachine m_stateMachine;
        private List<IMeasurementInternal> m_measurements = new List<IMeasurementInternal>();
        private string m_primaryMeasurement;
        private bool m_primary;

        /// <summary>
        /// The identifier, index, parameters and state machine stay unset here and are filled in
        /// later by the setters and by Initialize.
        /// </summary>
        protected AnalysisBase(IRSASystem system, string name, string analysisType)
        {
            m_system = system;
            m_info = new AnalysisInformation(analysisType, name, null);
        }

        /// <remarks>Derived classes can override this to create alternative state machines</remarks>
        protected virtual AnalysisControlStateMachine CreateStateMachine(IRSASystem system)
        {
            return new AnalysisControlStateMachine();
        }

        public Identifier ID { get { return m_id; } }
        public IAnalysisInformation Info { get { return m_info; } }
        public int Index { get { return m_index; } }
        public IAnalysisParameters SystemParameters { get { return m_parameters; } }
        public AnalysisControlStateMachine StateMachine { get { return m_stateMachine; } }
        public bool Disposing { get; set; }
        public event EventHandler PrimaryAnalysisChanged;

        /// <summary>
        /// PrimaryAnalysisChanged fires only when the value actually changes, so setting the same
        /// value twice raises it once.
        /// </summary>
        public bool PrimaryAnalysis
        {
            get { return m_primary; }
            set
            {
                if (m_primary != value)
                {
                    m_primary = value;
                    if (PrimaryAnalysisChanged != null)
                    {
                        PrimaryAnalysisChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public IMeasurementInternal[] Measurements
        {
            // Returns a copy made under the list lock, so callers can enumerate it while
            // measurements are added or removed.
            get { lock (m_measurements) return m_measurements.ToArray(); }
        }

        public string PrimaryMeasurement { get { return m_primaryMeasurement; } }

        public void SetIdentifier(Identifier id) { m_id = id; }
        public void SetIndex(int index) { m_index = index; }
        public void SetSystemParameters(IAnalysisParameters sysParameters) { m_parameters = sysParameters; }

        /// <summary>
        /// Reads m_parameters and m_index, so SetSystemParameters and SetIndex must be called
        /// first. The configuration passed on is null when the system's analyses do not implement
        /// IAnalysisPluginsInternal.
        /// </summary>
        public virtual void Initialize()
        {
            IAnalysisPluginsInternal analyses = m_system.Analyses as IAnalysisPluginsInternal;
            m_stateMachine = CreateStateMachine(m_system);
            m_stateMachine.ISDB = m_system.ISDB;
            m_stateMachine.RunStopParameter = m_parameters.Run;
            m_stateMachine.SuspendParameter = m_parameters.Suspend;
            m_stateMachine.ResumeParameter = m_parameters.Resume;
            m_stateMachine.AbortParameter = m_parameters.Abort;
            m_stateMachine.SingleShotParameter = m_parameters.FreeRun;
            m_stateMachine.RefreshHardwareSettingsParameter = m_parameters.RefreshHardwareSettings;
            m_stateMachine.Stopped += OnStateMachineStopped;
            m_stateMachine.Initialize(this, m_index, analyses == null ? null : analyses.GetConfiguration(m_info.AnalysisType));
        }

        private void OnStateMachineStopped(object sender, EventArgs e)
        {
            // Keeps the Run setting in step with the machine: once the machine stops, Run reads
            // false.
            m_parameters.Run.Value = false;
        }

        public virtual void CreationComplete()
        {
            // The machine is created by Initialize, so this must follow it.
            m_stateMachine.Enabled = true;
        }

        public void ConnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            m_stateMachine.ConnectAcquisitionSource(src);
        }

        public void DisconnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            m_stateMachine.DisconnectAcquisitionSource(src);
        }

        public void AddMeasurement(IMeasurementInternal measurement, AddRemoveMeasurement finishCreateDelegate, bool makePrimary, bool defaulting)
        {
            // The wrapper records the measurement, and the primary choice, only when the machine
            // reports the add as done. It then passes the same arguments on to the caller's
            // delegate, which may be null.
            m_stateMachine.AddMeasurement(measurement, delegate(Identifier analysisId, IMeasurementInternal m, bool d)
            {
                lock (m_measurements) m_measurements.Add(m);
                if (makePrimary)
                {
                    m_primaryMeasurement = m.Type.MeasurementIdentifier;
                }
                if (finishCreateDelegate != null)
                {
                    finishCreateDelegate(analysisId, m, d);
                }
            }, makePrimary, defaulting);
        }

        public void RemoveMeasurement(MeasurementAddRemoveRequest request, AddRemoveMeasurement finishRemoveDelegate)
        {
            m_stateMachine.RemoveMeasurement(request, delegate(Identifier analysisId, IMeasurementInternal m, bool d)
            {
                lock (m_measurements) m_measurements.Remove(m);
                // The measurement reported may be null, so it is checked before its Type is read.
                // Removing the primary measurement leaves the analysis with no primary
                // measurement.
                if (m != null && m.Type.MeasurementIdentifier == m_primaryMeasurement)
                {
                    m_primaryMeasurement = null;
                }
                if (finishRemoveDelegate != null)
                {
                    finishRemoveDelegate(analysisId, m, d);
                }
            });
        }

        public void SetPrimaryMeasurement(string measurementIdentifier)
        {
            // The primary identifier changes only when the machine accepts it; a refused
            // identifier leaves the old one in place.
            if (m_stateMachine.SetPrimaryMeasurement(measurementIdentifier))
            {
                m_primaryMeasurement = measurementIdentifier;
            }
        }

        public IMeasurementInternal GetMeasurement(string measurementIdentifier)
        {
            // Returns the first measurement with that identifier, or null when none matches;
            // Restore uses the null to skip settings for measurements that are not open.
            lock (m_measurements)
                return m_measurements.Find(m => m.Type.MeasurementIdentifier == measurementIdentifier);
        }

        /// <summary>
        /// Each measurement's settings go under its measurement identifier, so that a restore gives
        /// them to the measurement of that identifier whichever others are open.
        /// </summary>
        public virtual void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            // Iterates the snapshot from Measurements, so the list lock is not held while the
            // measurements write.
            foreach (IMeasurementInternal m in Measurements)
            {
                writer.WriteStartElement(s_measurementElement);
                writer.WriteAttributeString("id", m.Type.MeasurementIdentifier);
                m.Save(writer, saveWhat);
                writer.WriteEndElement();
            }
        }

        public virtual void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            // Reads sibling elements until the reader reaches something that is not an element,
            // such as the enclosing end tag. An empty element, or one whose identifier has no open
            // measurement, is skipped whole.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                IMeasurementInternal m = GetMeasurement(reader.GetAttribute("id"));
                if (m == null || reader.IsEmptyElement)
                {
                    reader.Skip();
                    continue;
                }
                // The measurement reads from this reader (a file's reader names the file to its
                // traces); what it leaves of its element is skipped.
                int depth = reader.Depth;
                reader.ReadStartElement(s_measurementElement);
                m.Restore(reader, restoreWhat);
                // For example, if the element sits at depth 2, its children are at depth 3. Any
                // children the measurement left unread are skipped until the reader is back at
                // depth 2, on the end tag that ReadEndElement then consumes.
                while (reader.Depth > depth)
                {
                    reader.Skip();
                }
                reader.ReadEndElement();
            }
        }

        public virtual void Default(SaveSubset defaultWhat)
        {
            // Each open measurement resets the chosen subset of its own settings.
            foreach (IMeasurementInternal m in Measurements)
            {
                m.Default(defaultWhat);
            }
        }

        public virtual void Dispose()
        {
            // Disposing is set before the machine is disposed; the machine is still null if
            // Initialize never ran.
            Disposing = true;
            if (m_stateMachine != null)
            {
                m_stateMachine.Dispose();
            }
        }
    }
}
