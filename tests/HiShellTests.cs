/*
 * Exercises the Windows Forms shell of the analyzer. The first tests open every form and control
 * panel over a RealProxy object that answers any interface call with a default or a real parameter
 * cell. Other tests drive error dialogs, the upgrade wizard and the table editor directly, closing
 * or answering modal dialogs from WinForms timers that poll Application.OpenForms. The remaining
 * tests start one of the WindowJob subclasses through ProgramRunner or AcquisitionTests.WithScope
 * and compare the returned log, in which the job's Log entries appear separated by semicolons.
 * WindowJob runs menu handlers on the main window's thread with BeginInvoke, waits for the dialog
 * they open, and answers it there with Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.HI.Controls;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class HiShellTests
    {
        /// <summary>
        /// An object of any interface that answers every call with a default: another such
        /// object for an interface, zero, or null. It stands in for a system with nothing in it.
        /// </summary>
        class Empty : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// Results are cached by method name, so a property read twice returns the same cell or
            /// nested proxy and a change made through one reference shows through the next.
            /// Overloads sharing a name share one entry.
            /// </summary>
            Dictionary<string, object> members = new Dictionary<string, object>();

            Empty(Type type) : base(type) { }

            public static T Of<T>() { return (T)new Empty(typeof(T)).GetTransparentProxy(); }

            public string TypeName { get; set; }

            /// <summary>
            /// Any cast of the proxy to an interface succeeds, which lets code cast a returned
            /// object to another interface it expects.
            /// </summary>
            public bool CanCastTo(Type type, object o) { return type.IsInterface; }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object value;
                // On the first call of a member, a parameter cell is tried first. Otherwise an
                // interface return type gets another Empty proxy, a value type its default
                // instance, and void or any other reference type null.
                if (!members.TryGetValue(call.MethodName, out value))
                {
                    value = Cell(type, call.MethodName)
                        ?? (type.IsInterface ? new Empty(type).GetTransparentProxy()
                        : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                    members[call.MethodName] = value;
                }
                // The result goes back with no out arguments.
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// All cells made by Cell share this one database, created with a null argument.
        /// </summary>
        static InstrumentStateDatabase db = new InstrumentStateDatabase(null);

        /// <summary>
        /// A real cell for a parameter the window binds to.
        /// </summary>
        static object Cell(Type type, string name)
        {
            // IsAssignableFrom asks whether the cell type can be returned as the declared type, so
            // a member declared as a base type or interface of a cell also gets one. The first
            // check that matches wins.
            if (type.IsAssignableFrom(typeof(BooleanCell)))
                return new BooleanCell(db, name, false, false);
            if (type.IsAssignableFrom(typeof(NumericCell)))
                return new NumericCell(db, name, 0m, 0m);
            if (type.IsAssignableFrom(typeof(StringCell)))
                return new StringCell(db, name, "", "");
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumParameter<>))
            {
                // An enum parameter gets an EnumCell of that enum, holding its first declared
                // value as both the value and the default.
                Type t = type.GetGenericArguments()[0];
                object first = Enum.GetValues(t).GetValue(0);
                return Activator.CreateInstance(typeof(EnumCell<>).MakeGenericType(t), db, name, first, first);
            }
            return null;
        }

        static void Open(Form form)
        {
            using (form)
            {
                form.Show();
                // DoEvents processes the messages queued by Show, such as load and paint, so an
                // exception in those handlers surfaces inside the test before the form is closed
                // and disposed.
                Application.DoEvents();
                form.Close();
            }
        }

        static void Open(Control control)
        {
            // The control is hosted filling a new form, which Open(Form) then shows and disposes
            // together with its child controls.
            Form host = new Form();
            control.Dock = DockStyle.Fill;
            host.Controls.Add(control);
            Open(host);
        }

        [Fact]
        public void EveryFormAndPanelOpens()
        {
            ILancerSystem system = Empty.Of<ILancerSystem>();
            Open(new AnalysisWindow());
            Open(new AboutRSA(system));
            Open(new AppPresets());
            Open(new SelectDisplaysForm(system, null));
            Open(new RecallAcquisitionDataForm(true));
            Open(new AcquisitionDataPropertiesForm("Sampling rate: 1 MHz"));
            Open(new DebugWindow(Empty.Of<IAnalysis>()));
            Open(new TableEditor());
            SplashScreen.Start();
            SplashScreen.SetDemoMessage("Demo Unit");
            SplashScreen.Stop();
            // SearchControlPanel is looked up by its full name in the shell's assembly and created
            // with a non-public constructor allowed.
            foreach (Control panel in new Control[] {
                new AcquisitionControlPanel(system), new AmplitudeControlPanel(system), new AnalysisControlPanel(),
                (Control)Activator.CreateInstance(typeof(AnalysisWindow).Assembly.GetType("Zalrotor.RF.RSA.HI.SearchControlPanel"), true), new MarkerSetupControlPanel(), new MarkerTableControlPanel(),
                new OptionsControlPanel(system, null), new HWSetupControlPanel(system), new AcqHistoryControlPanel(),
                new BlankControlPanel(), new MarkerBar(), new ReplayBar(), new ExternalCorrectionControl(), new FrequencyMaskPlot() })
            {
                Open(panel);
            }
        }

        /// <summary>
        /// A timer that closes each error dialog (message box) once it is shown, keeping its caption,
        /// and runs whileShown while the first one is up.
        /// </summary>
        static Timer CloseDialogs(List<string> shown, Action whileShown)
        {
            // Each dialog is recorded only once, even if it is still open at the next tick.
            HashSet<Form> seen = new HashSet<Form>();
            Timer timer = new Timer { Interval = 50 };
            // A WinForms timer ticks on the UI thread whenever a message loop runs, including a
            // modal dialog's own loop. It can therefore see and close a dialog that the test
            // thread is blocked on.
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox") && seen.Add(f)).ToArray())
                {
                    shown.Add(f.Text);
                    // whileShown is cleared before it runs, so a tick during its call, or a later
                    // dialog, never runs it again.
                    if (whileShown != null) { Action a = whileShown; whileShown = null; a(); }
                    // Setting DialogResult on a modal form closes it, returning control to the
                    // call that showed it.
                    f.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void ANormalErrorIsShownOnceAndAFatalOneDoesNotInterruptAFatalOne()
        {
            // Walks up from the test output directory until one containing a Lancer directory is
            // found; the Lancer.exe path is built from it.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "Lancer"))) dir = dir.Parent;
            Type main = Assembly.Load(File.ReadAllBytes(Path.Combine(dir.FullName, "Lancer", "bin", "Debug", "Lancer.exe"))).GetType("Zalrotor.RF.Lancer.StingerMain");
            // The main class is created with a non-public constructor allowed, and its base type's
            // private HandleError is bound to that instance.
            object app = Activator.CreateInstance(main, true);
            // The program registers its HandleError with the error system once the system is restored.
            ErrorSystem errors = new ErrorSystem();
            errors.Register((ErrorSystemDelegate)Delegate.CreateDelegate(typeof(ErrorSystemDelegate), app, main.BaseType.GetMethod("HandleError", BindingFlags.NonPublic | BindingFlags.Instance)), null);
            List<string> shown = new List<string>();
            // Trace: first shows a dialog captioned Error; on the timer's first tick, while it is
            // up, second is raised and must add none. Third, a warning, adds Warning; fatal, with
            // both private flags set, adds none. Captions, not messages, are compared.
            using (CloseDialogs(shown, () => errors.ProcessError(new Error("second", Severity.High), true, null)))
            {
                errors.ProcessError(new Error("first", Severity.High), true, null);
                errors.ProcessError(new Error("third", Severity.Warning), true, null);
                // A fatal error ends the process after its dialog, so only its refusal while another
                // fatal error is being handled can run here.
                foreach (string flag in new[] { "s_handlingError", "s_handlingFatalError" })
                    main.BaseType.GetField(flag, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, true);
                errors.ProcessError(new Error("fatal", Severity.Fatal), true, null);
            }
            Assert.Equal(new[] { "Error", "Warning" }, shown);
        }

        [Fact]
        public void AboutListsTheEnabledOptionsAndInstallUpgradesRefusesAnyKey()
        {
            LancerSystem system = new LancerSystem();
            try
            {
                string[] enabled = system.Options.EnabledOptions.EnabledOptionsStrings;
                using (AboutRSA about = new AboutRSA(system))
                {
                    // The About box's single text box must contain every enabled option string.
                    Assert.All(enabled, o => Assert.Contains(o, about.Controls.OfType<TextBox>().Single().Text));
                }
                List<string> shown = new List<string>();
                // Each tick types the key into any open Install Upgrades form and presses its
                // accept button, answering the wizard's modal form while the test thread waits
                // inside Start.
                Timer install = new Timer { Interval = 50 };
                install.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Install Upgrades").ToArray())
                    {
                        f.Controls.OfType<TextBox>().Single().Text = "1A2B-3C4D-5E6F-7A8B-9C0D";
                        ((Button)f.AcceptButton).PerformClick();
                    }
                };
                install.Start();
                using (install)
                using (CloseDialogs(shown, null))
                {
                    // CloseDialogs records and closes the message box raised for the refused key,
                    // which is expected to be the only one and captioned Warning.
                    new InstallUpdgradeWizard(system, null).Start();
                }
                Assert.Equal(new[] { "Warning" }, shown);
                // The options must match those read before the attempt, and GPDemod in particular
                // must stay disabled.
                Assert.Equal(enabled, system.Options.EnabledOptions.EnabledOptionsStrings);
                Assert.False(system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod));
            }
            finally
            {
                // Clears the static system so later tests start without this one.
                RSASystem.System = null;
            }
        }

        static ISegment Segment(params double[] frequencies)
        {
            TableEditor.Segment segment = new TableEditor.Segment("gain/loss");
            // Each point holds a frequency, a loss in dB equal to that frequency in GHz (3e9 gives
            // 3), and zero in the unused third column.
            segment.Points = frequencies.Select(f => new Triplet(f, f / 1e9, 0)).ToArray();
            return segment;
        }

        static TableEditor.TableInformation GainTable()
        {
            TableEditor.TableInformation info = new TableEditor.TableInformation("gain/loss");
            // The table holds 2 to 10 points in a single segment, with frequency from 0 to 6 GHz
            // and loss from -50 to 80 dB; the third column is unused.
            info.NumberColumns = 2;
            info.MaxNumberPoints = 10;
            info.MinNumberPoints = 2;
            info.MaxNumberSegments = 1;
            info.Val1Information = new ValueInformation("Frequency", true, UnitsType.Hz, 0, 6e9, MetricPrefix.Auto, RoundMode.Significant, 7, false);
            info.Val2Information = new ValueInformation("Loss", false, UnitsType.dB, -50, 80, MetricPrefix.None, RoundMode.Significant, 7, true);
            info.Val3Information = new ValueInformation("-", false, UnitsType.None, 0, 0, MetricPrefix.None, RoundMode.Significant, 7, true);
            return info;
        }

        static double[] Frequencies(TableEditor editor)
        {
            return editor.Table.Segments[0].Points.Select(p => p.Val1).ToArray();
        }

        [Fact]
        public void TableEditorSortsDeletesAndRefusesDuplicateFrequency()
        {
            List<string> messages = new List<string>();
            Timer answer = new Timer { Interval = 50 };
            answer.Tick += delegate
            {
                // Records the text of every control on each OK/Cancel dialog of the editor, joined
                // by spaces, then accepts the dialog.
                foreach (Form f in Application.OpenForms.OfType<TableEditorOKCancelDialog>().ToArray())
                {
                    messages.Add(string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                    f.DialogResult = DialogResult.OK;
                }
            };
            answer.Start();
            Table defaults = new Table(new ISegment[] { Segment(1e9, 5e9) }, true);
            using (TableEditor editor = new TableEditor())
            {
                // Points given as 3, 1 and 2 GHz must come back sorted ascending.
                editor.Initialize("Gain Table", "test", GainTable(), new Table(new ISegment[] { Segment(3e9, 1e9, 2e9) }, true), defaults, null, null, t => { });
                editor.Show();
                Assert.Equal(new[] { 1e9, 2e9, 3e9 }, Frequencies(editor));

                // The delete and add buttons and the gain grid are private fields read by
                // reflection. Selecting index 1 picks the 2 GHz point.
                Button delete = (Button)typeof(TableEditor).GetField("buttonDeletePoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
                IInternalTableEditor cell = (IInternalTableEditor)typeof(TableEditor).GetField("extGain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
                cell.SelectedIndex = 1;
                delete.PerformClick();
                Assert.Equal(new[] { 1e9, 3e9 }, Frequencies(editor));
                // Deleting a point is expected to raise no dialog.
                Assert.Empty(messages);

                Button add = (Button)typeof(TableEditor).GetField("buttonAdd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
                add.PerformClick();
                // Add is expected to insert one point, bringing the count back to three, within
                // the 10-point limit.
                Assert.Equal(3, cell.PointsCount);
            }
            using (TableEditor editor = new TableEditor())
            {
                // A table with 2 GHz twice must raise the duplicate dialog during Initialize,
                // before any Show, and keep only distinct frequencies.
                editor.Initialize("Gain Table", "test", GainTable(), new Table(new ISegment[] { Segment(1e9, 2e9, 2e9) }, true), defaults, null, null, t => { });
                Assert.Contains(messages, m => m.Contains("multiple points at the same X"));
                Assert.Equal(Frequencies(editor).Length, Frequencies(editor).Distinct().Count());
            }
            answer.Dispose();
        }

        [Fact]
        public void ADisplayClosedByItsCloseButtonLeavesTheChainAndReopensFromSetupDisplays()
        {
            string log = ProgramRunner.Start<DisplayCloseJob>();
            // The expected log is: closed with no views and no windows, then reopened with the
            // view specan|0 and one window. The log doubles as the failure message.
            Assert.True(log == "closed 0 0;reopened specan|0 1", log);
        }

        [Fact]
        public void AReopenedDisplayDrawsItsTraceAtOnce()
        {
            string log = AcquisitionTests.WithScope<ReopenDrawJob>();
            Assert.True(log == "drawn True;reopened drawn True", log);
        }

        [Fact]
        public void AClosedSpectrogramsTraceLeavesTheSpectrum()
        {
            string log = AcquisitionTests.WithScope<ClosedSpectrogramJob>();
            Assert.True(log == "t5 True;closed t5 gone", log);
        }

        [Fact]
        public void PeakOnAReopenedSpectrumFindsTheToneItDraws()
        {
            string log = AcquisitionTests.WithScope<ReopenPeakJob>(null, AcquisitionTests.ScopeRate, 21e6, 21e6, 23.5e6);
            // The expected log has the first Peak inside 23 to 24 MHz. After reopening, both the
            // marker and the drawn peak should sit at 21 MHz.
            Assert.True(log == "peak in band;reopened peak 21 drawn 21", log);
        }

        [Fact]
        public void MeasurementDataInfoListsTheRecordsSettings()
        {
            string log = ProgramRunner.Start<DataInfoJob>();
            Assert.True(!log.Contains("timeout") && log.Contains("Center frequency: 21.0 MHz") && log.Contains("Sampling frequency: 6.25 MHz"), log);
        }

        [Fact]
        public void AnApplicationPresetRecallsItsDisplays()
        {
            string log = ProgramRunner.Start<AppPresetJob>();
            Assert.True(log == "Spectrogram,Spectrum,Time Overview;specan|0", log);
        }

        [Fact]
        public void AnApplicationPresetGivesAnOpenSpectrumItsSettings()
        {
            string log = ProgramRunner.Start<AppPresetOverSpectrumJob>();
            Assert.True(log == "changed Avg (VRMS) Normal|-110 dBm|1.000 MHz;recalled 0 of 10|-100 dBm|400.000 kHz", log);
        }

        [Fact]
        public void ExitWhileTheSourceStopsEndsTheDataMachine()
        {
            string log = AcquisitionTests.WithScope<ExitWhileSourceStopsJob>();
            Assert.True(log == "data machine ended", log);
        }

        [Fact]
        public void PrintWritesAPdfOfTheWindowOnTheDefaultPrinter()
        {
            string log = ProgramRunner.Start<PrintJob>();
            Assert.True(log == "pdf with picture", log);
        }

        [Fact]
        public void PrintPreviewAfterAPrintShowsTheWindowAndPrintsNothing()
        {
            string log = ProgramRunner.Start<PrintPreviewJob>();
            Assert.True(log == "pdf;preview with picture;no second pdf", log);
        }
    }

    /// <summary>Drives the window as its menu items and dialogs do.</summary>
    public abstract class WindowJob : ProgramRunner
    {
        /// <summary>Runs the window's handler as its menu item does; a dialog it opens stays up.</summary>
        protected static IAsyncResult Click(string handler)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            MethodInfo method = typeof(AnalysisWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            // BeginInvoke returns at once, so a modal dialog opened by the handler does not block
            // the caller. The handler gets the window as sender and EventArgs.Empty, as from its
            // menu item. Pass the result to EndInvoke after the dialog is answered to wait for the
            // handler to return.
            return window.BeginInvoke((MethodInvoker)(() => method.Invoke(window, new object[] { window, EventArgs.Empty })));
        }

        protected static T OnWindow<T>(Func<T> read)
        {
            // Runs read on the window's thread, where forms may be touched, and casts the object
            // that Invoke returns.
            return (T)HISubsystem.MainWindow.Invoke(read);
        }

        /// <summary>Waits for the dialog the handler opened and answers it on the window's thread.</summary>
        protected void Answer(Func<Form, bool> which, Action<Form> answer)
        {
            Form dialog = null;
            // Polls with Wait until a form matching which is open, reading OpenForms on the
            // window's thread. If Wait gives up, answer is not run.
            if (Wait(() => (dialog = OnWindow(() => Application.OpenForms.Cast<Form>().FirstOrDefault(which))) != null))
            {
                HISubsystem.MainWindow.Invoke(answer, dialog);
            }
        }

        protected static void Press(Form dialog, string button)
        {
            // Single throws unless exactly one button carries that text.
            dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        /// <summary>File > Application Presets..., the preset named chosen and OK.</summary>
        protected void AppPreset(string name)
        {
            IAsyncResult recalled = Click("menuFileAppPresets_Click");
            Answer(f => f is AppPresets, f =>
            {
                f.Controls.OfType<ListBox>().Single().SelectedItem = name;
                Press(f, "OK");
            });
            // Waits until the menu handler has returned, which happens only after its dialog
            // closed.
            HISubsystem.MainWindow.EndInvoke(recalled);
        }

        protected string[] Views(IAnalysis analysis)
        {
            // Returns the measurement view identifiers of the analysis chain, such as specan|0.
            return m_system.AnalysisChains.GetAnalysisChain(analysis.ID).MeasurementViews;
        }
    }

    /// <summary>
    /// A Spectrum display closed as Mono's caption close button closes it (Form.Close), then ticked
    /// again in Setup > Displays.
    /// </summary>
    public class DisplayCloseJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                // The view is added through the analysis chain inside an ISDB transaction rather
                // than through a menu.
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
            }
            Func<int> shown = () => OnWindow(() => HISubsystem.MainWindow.MdiChildren.Length);
            Wait(() => shown() == 1);
            // Closes the single MDI child on the window's thread, the same Form.Close the caption
            // button calls.
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => HISubsystem.MainWindow.MdiChildren[0].Close()));
            // Both the chain's views and the window's MDI children must drop to zero for the log
            // to read closed 0 0.
            Wait(() => Views(analysis).Length == 0 && shown() == 0);
            Log("closed " + Views(analysis).Length + " " + shown());
            // The handler's result is never ended; Answer waits for its dialog instead.
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf("Spectrum"), true);
                Press(f, "OK");
            });
            Wait(() => shown() == 1);
            Log("reopened " + string.Join(",", Views(analysis)) + " " + shown());
        }
    }

    /// <summary>
    /// A running Spectrum display at the scope's tone closed by its close button and ticked again in
    /// Setup > Displays: the new display draws the tone without an Autoscale.
    /// </summary>
    public class ReopenDrawJob : WindowJob
    {
        /// <summary>
        /// Ticks the named display in Setup &gt; Displays and waits until the window has shown MDI
        /// children.
        /// </summary>
        protected void Open(string display = "Spectrum", int shown = 1)
        {
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf(display), true);
                Press(f, "OK");
            });
            Wait(() => OnWindow(() => HISubsystem.MainWindow.MdiChildren.Length) == shown);
        }

        /// <summary>The Spectrum's CF and Span, set together (one setup).</summary>
        protected void Tune(IAnalysis analysis, double cf, double span)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = cf;
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumSpan.Value = span;
            }
        }

        /// <summary>Closes the display as its title bar's close button does, and waits until its measurement has left.</summary>
        protected void Close(IAnalysis analysis, string measurementId)
        {
            // The view is looked up again on each call, so the wait below can see it gone.
            Func<RSAView> view = () => OnWindow(() => HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().SingleOrDefault(v => v.MeasurementInformation.MeasurementIdentifier == measurementId));
            HISubsystem.MainWindow.Invoke((MethodInvoker)view().Close);
            // Waits until the analysis no longer has the measurement and no window shows it.
            Wait(() => ((IAnalysisInternal)analysis).GetMeasurement(measurementId) == null && view() == null);
        }

        private bool DrawsTheTone()
        {
            // True once a drawn Trace1 point lies within 200 kHz of the scope tone and above -20;
            // false if Wait gives up.
            return Wait(() => Drawn("specan", TraceInk(p => p.Trace1)).Any(p => Math.Abs(p.X - AcquisitionTests.Tone) < 200e3 && p.Y > -20));
        }

        protected override void Job(IAnalysis analysis)
        {
            // The centre is set after the display opens, and the same check runs again after close
            // and reopen, with no Autoscale in between.
            Open();
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = AcquisitionTests.Center;
            }
            Log("drawn " + DrawsTheTone());
            Close(analysis, "specan");
            Open();
            Log("reopened drawn " + DrawsTheTone());
        }
    }

    /// <summary>
    /// The Spectrum and the Spectrogram running on the scope at 20 MHz: the Spectrum draws the
    /// Spectrogram's selected line as its trace 5 until the Spectrogram is closed by its close button.
    /// </summary>
    public class ClosedSpectrogramJob : ReopenDrawJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Open();
            // Sets a 20 MHz centre with a 40 MHz span, after which the Spectrogram opens as the
            // second MDI child.
            Tune(analysis, 20e6, 40e6);
            Open("Spectrogram", 2);
            // t5 is true while the Spectrum draws any Trace5 point.
            Func<bool> t5 = () => Drawn("specan", TraceInk(p => p.Trace5)).Count > 0;
            Log("t5 " + Wait(t5));
            Close(analysis, "spectrogram");
            // Logs gone once Wait sees no Trace5 points, and drawn if Wait gives up.
            Log("closed t5 " + (Wait(() => !t5()) ? "gone" : "drawn"));
        }
    }

    /// <summary>
    /// Tones at 21 MHz and, 6 dB lower, 23.5 MHz: the marker bar's Peak on the Spectrum at 23.5 MHz,
    /// 1 MHz (the marker in that band); the Spectrum closed by its close button, the band moved to
    /// 22 MHz, 5 MHz, and the Spectrum ticked again in Setup > Displays: where Peak puts the marker
    /// and where the plot draws the highest tone (MHz).
    /// </summary>
    public class ReopenPeakJob : ReopenDrawJob
    {
        /// <summary>Once the Spectrum's trace is ready, the marker bar's Peak on the Spectrum selected; the marker's frequency (MHz).</summary>
        private double Peak(IAnalysis analysis, Func<IWaveformResult, bool> ready)
        {
            // The trace object is read once; Whole and ready are then polled on it until it holds
            // a complete trace matching the band.
            IWaveformResult trace = ((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Results.Trace1;
            Wait(() => Whole(trace) && ready(trace));
            MarkerBar bar = OnWindow(() => (MarkerBar)DataJobsTests.Find(HISubsystem.MainWindow, typeof(MarkerBar)));
            // The first MDI child is activated so that Peak acts on the Spectrum.
            HISubsystem.MainWindow.Invoke((MethodInvoker)HISubsystem.MainWindow.MdiChildren[0].Activate);
            MarkersJob.Bar(bar.PeakSearch);
            IMeasurementMarkerParameter marker = ((ILancerAnalysisParameters)analysis.SystemParameters).Markers.ReferenceMarker.GetMeasurementMarker("specan");
            // Rounds to 0.1 MHz: 21.03e6 / 1e5 = 210.3, rounded to 210, then / 10 = 21.0.
            return Math.Round(marker.X[MarkerX.Frequency].XValue / 1e5) / 10;
        }

        protected override void Job(IAnalysis analysis)
        {
            Open();
            Tune(analysis, 23.5e6, 1e6);
            // The 23.5 MHz, 1 MHz band runs from 23 to 24 MHz. ready demands a trace whose first
            // and last points sit at those edges within 1 kHz, so a trace from an earlier setup is
            // not searched.
            double peak = Peak(analysis, t => Math.Abs(t[0].x - 23e6) < 1e3 && Math.Abs(t[t.Count - 1].x - 24e6) < 1e3);
            Log("peak " + (peak >= 23 && peak <= 24 ? "in band" : peak.ToString()));
            Close(analysis, "specan");
            Tune(analysis, 22e6, 5e6);
            Open();
            // The 22 MHz, 5 MHz band, 19.5 to 24.5 MHz, holds both tones. The trace counts as
            // ready once its highest point is within 100 kHz of the stronger 21 MHz tone.
            peak = Peak(analysis, t => Math.Abs(Enumerable.Range(0, t.Count).Select(i => t[i]).OrderBy(p => p.yMaximum).Last().x - 21e6) < 100e3);
            // The drawn Trace1 point with the largest Y gives the plotted peak, which is rounded
            // like the marker.
            PointF top = Drawn("specan", TraceInk(p => p.Trace1)).OrderBy(p => p.Y).Last();
            Log("reopened peak " + peak + " drawn " + Math.Round(top.X / 1e5) / 10);
        }
    }

    /// <summary>A recalled record at 21 MHz, 6.25 MS/s: File > Measurement data info of its Spectrum display.</summary>
    public class DataInfoJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            string tiq = Path.Combine(Path.GetTempPath(), "lancer-datainfo.tiq");
            WriteTiq(tiq, 21e6, 6.25e6, new double[10000], new double[10000]);
            IMeasurement spectrum = AddAndRecall<IMeasurement>(analysis, "specan", tiq, 21e6, 5e6);
            // The menu item reports the record's properties, so it is clicked only once they are
            // set.
            Wait(() => spectrum.AcquisitionDataProperties != null);
            IAsyncResult shown = Click("menuFileMeasurementDataInfo_Click");
            Answer(f => f is AcquisitionDataPropertiesForm, f =>
            {
                // The single text box's whole text is logged, and the test looks for the centre
                // and sampling lines in it.
                Log(f.Controls.OfType<TextBox>().Single().Text);
                Press(f, "OK");
            });
            HISubsystem.MainWindow.EndInvoke(shown);
        }
    }

    /// <summary>File > Application Presets... lists the presets shipped in RSA/Presets; Spectrum recalls its display.</summary>
    public class AppPresetJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            IAsyncResult recalled = Click("menuFileAppPresets_Click");
            Answer(f => f is AppPresets, f =>
            {
                ListBox list = f.Controls.OfType<ListBox>().Single();
                // Names are sorted so the log does not depend on list order.
                Log(string.Join(",", list.Items.Cast<string>().OrderBy(n => n)));
                list.SelectedItem = "Spectrum";
                Press(f, "OK");
            });
            HISubsystem.MainWindow.EndInvoke(recalled);
            // After the handler returns, the analysis must hold only the view recalled by the
            // Spectrum preset.
            Log(string.Join(",", Views(analysis).OrderBy(v => v)));
        }
    }

    /// <summary>
    /// File > Application Presets > Spectrum over the Spectrum it opened, whose Trace 1 was set to
    /// Avg (VRMS) Normal, its graph's top to -10 dBm and its RBW to 1 MHz: the Spectrum shows the
    /// preset's Trace 1 (+/-Peak Min Hold, no acquisition counted), graph and RBW again. Logs its
    /// trace readout, bottom and RBW.
    /// </summary>
    public class AppPresetOverSpectrumJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            // Reads the Spectrum window's trace readout, bottom-of-graph label and RBW entry text
            // on the window's thread, joined by a vertical bar.
            Func<string> shown = () => OnWindow(() =>
            {
                Form view = HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().Single(v => v.MeasurementInformation.MeasurementIdentifier == "specan");
                return view.Controls.Find("labelTraceReadout", true)[0].Text + "|" + view.Controls.Find("labelLogBOG", true)[0].Text
                    + "|" + view.Controls.Find("tecRBW", true)[0].Controls.OfType<NumericEntryControl>().Single().Text;
            });
            // The preset is recalled twice. The first pass changes the settings after recalling;
            // the second checks that recalling again restores the preset's readout.
            foreach (string step in new[] { "changed", "recalled" })
            {
                AppPreset("Spectrum");
                // Each recall must leave exactly one view and the preset's readout before anything
                // is logged.
                Wait(() => Views(analysis).Length == 1 && shown() == "0 of 10|-100 dBm|400.000 kHz");
                if (step == "changed")
                {
                    ISpectrumAnalyzerParameters spectrum = ((ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Parameters;
                    using (m_system.ISDB.BeginTransaction())
                    {
                        spectrum.Traces.Trace1.Detection.Value = TraceDetection.Average;
                        spectrum.Traces.Trace1.MultiTraceProcessing.Value = TraceProcessing.None;
                        spectrum.TopOfGraph.Value = -10;
                        spectrum.ResolutionBandwidthMode.Value = false;
                        spectrum.ResolutionBandwidth.Value = 1e6;
                    }
                    // With the top at -10 dBm, the expected bottom is -110 dBm, and the RBW entry
                    // should show 1.000 MHz.
                    Wait(() => shown() == "Avg (VRMS) Normal|-110 dBm|1.000 MHz");
                }
                Log(step + " " + shown());
            }
        }
    }

    /// <summary>
    /// File > Exit while the Spectrum runs on the scope and a record is held 3 s, as on a loaded
    /// machine: the exit stops the analysis and removes it before its source has stopped. Logs,
    /// once the Exit handler returns, whether the analysis's data machine thread has ended.
    /// </summary>
    public class ExitWhileSourceStopsJob : SpectrumEntryJob
    {
        protected override void Job(IAnalysis analysis)
        {
            Start(analysis, "20 MHz", "10 MHz");
            Wait(() => Whole(m_trace));
            // Single requires exactly one managed thread whose name starts with Data. It is
            // captured before the exit so its liveness can be read afterward.
            System.Threading.Thread data = ManagedThreads.Threads.ToArray().OfType<System.Threading.Thread>().Single(t => t.Name.StartsWith("Data"));
            // HoldNextRecord delays the next record, so the exit happens while the source is still
            // stopping.
            AcquisitionTests.HoldNextRecord(Source(), analysis.ID);
            AnalysisWindow window = HISubsystem.MainWindow;
            // The exit handler runs synchronously on the window's thread, and the thread is
            // checked in the same delegate as soon as the handler returns.
            window.Invoke((MethodInvoker)delegate
            {
                typeof(AnalysisWindow).GetMethod("menuFileExit_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { window, EventArgs.Empty });
                Log(data.IsAlive ? "data machine runs on" : "data machine ended");
            });
        }
    }

    /// <summary>
    /// File > Print... on the default printer, the PDF printer (CUPS with cups-pdf, which writes to
    /// ~/PDF of the printing user): the new PDF holds the window's picture.
    /// </summary>
    public class PrintJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            // The home directory is the sixth colon-separated field of the current user's
            // /etc/passwd line.
            string home = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
            DirectoryInfo pdfs = new DirectoryInfo(Path.Combine(home, "PDF"));
            // Lists the PDFs in ~/PDF, or none while that directory does not exist.
            Func<string[]> printed = () => pdfs.Exists ? pdfs.GetFiles("*.pdf").Select(f => f.FullName).ToArray() : new string[0];
            string[] before = printed();
            Click("menuFilePrint_Click");
            Answer(f => f.Text == "Print", f => Press(f, "OK"));
            string pdf = null;
            // Refresh makes DirectoryInfo re-read the directory, since it caches whether it
            // exists. Any file not in before is taken as the new PDF.
            Wait(() => { pdfs.Refresh(); return (pdf = printed().Except(before).FirstOrDefault()) != null; });
            // Gives the printer time to finish writing before the file is read.
            System.Threading.Thread.Sleep(1000);
            // /Subtype/Image marks an image object in PDF syntax, so finding it means the page
            // holds a picture.
            Log(pdf == null ? "no pdf" : File.ReadAllText(pdf).Contains("/Subtype/Image") ? "pdf with picture" : "pdf without picture");
        }
    }

    /// <summary>
    /// File > Print... to the PDF printer, then File > Print Preview: the preview's page holds the
    /// window's picture, and the printer gets no second PDF.
    /// </summary>
    public class PrintPreviewJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            string home = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
            DirectoryInfo pdfs = new DirectoryInfo(Path.Combine(home, "PDF"));
            // Counts PDFs, refreshing first so a newly created directory is seen.
            Func<int> printed = () => { pdfs.Refresh(); return pdfs.Exists ? pdfs.GetFiles("*.pdf").Length : 0; };
            int before = printed();
            Click("menuFilePrint_Click");
            Answer(f => f.Text == "Print", f => Press(f, "OK"));
            Log(Wait(() => printed() > before) ? "pdf" : "no pdf");
            // Waits for the first PDF to settle, then takes a new baseline for the preview step.
            System.Threading.Thread.Sleep(1000);
            before = printed();
            IAsyncResult previewed = Click("menuFilePrintPreview_Click");
            Answer(f => f is PrintPreviewDialog, f =>
            {
                // The preview as it paints: a page with the window's picture holds many colours, an empty one a few.
                PrintPreviewControl preview = ((PrintPreviewDialog)f).PrintPreviewControl;
                // Every second pixel in each direction is sampled, and more than 20 distinct ARGB
                // values counts as a picture.
                using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(preview.Width, preview.Height))
                {
                    preview.DrawToBitmap(picture, preview.ClientRectangle);
                    HashSet<int> colors = new HashSet<int>();
                    for (int x = 0; x < picture.Width; x += 2)
                    {
                        for (int y = 0; y < picture.Height; y += 2)
                        {
                            colors.Add(picture.GetPixel(x, y).ToArgb());
                        }
                    }
                    Log(colors.Count > 20 ? "preview with picture" : "preview of " + colors.Count + " colours");
                }
                f.Close();
            });
            // Waits for the preview handler to return, then 3 s for any late print job before the
            // count is compared.
            HISubsystem.MainWindow.EndInvoke(previewed);
            System.Threading.Thread.Sleep(3000);
            Log(printed() == before ? "no second pdf" : "second pdf");
        }
    }
}
