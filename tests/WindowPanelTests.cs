using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The main window's control panels, its frequency entries and its debug window.
    /// </summary>
    public class WindowPanelTests
    {
        [Fact]
        public void EachPanelButtonOrMenuItemShowsItsOwnPanelAndItsCloseButtonHidesIt()
        {
            string log = ProgramRunner.Start<PanelJob>();
            Assert.True(log == "Ana AnalysisControlPanel;Ampl AmplitudeControlPanel;Settings BlankControlPanel;Options OptionsControlPanel;"
                + "Search SearchControlPanel;Define MarkerSetupControlPanel;Table MarkerTableControlPanel;Select AcqHistoryControlPanel;"
                + "Acq AcquisitionControlPanel;closed False", log);
        }

        [Fact]
        public void SettingsOfTheSpuriousDisplayShowItsRanges()
        {
            string log = ProgramRunner.Start<SpuriousSettingsJob>();
            Assert.True(log == "Settings SpuriousControlPanel;A 15.000 MHz", log);
        }

        [Fact]
        public void FrequencyTypedWithAUnitPrefixTakesThatValueAndReadsBackWithIt()
        {
            string log = ProgramRunner.Start<EntryJob>();
            Assert.True(log == "10000000 10 MHz", log);
        }

        [Fact]
        public void DebugWindowOpensFromHelpWhenTheSettingIsOn()
        {
            // The program's configuration with the setting on, as a user sets it in Lancer.exe.config.
            string config = Path.Combine(Path.GetTempPath(), "Lancer.debug.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(ProgramRunner.ProgramFolder, "Lancer.exe.config"))
                .Replace("key=\"DebuggingEnabled\" value=\"false\"", "key=\"DebuggingEnabled\" value=\"true\""));
            string log;
            try
            {
                log = ProgramRunner.Start<DebugWindowJob>(null, config);
            }
            finally
            {
                File.Delete(config);
            }
            Assert.True(log == "item True;window True", log);
        }

        [Fact]
        public void FrequencyCellsReadWithThePrefixTheirValueTakes()
        {
            FrequencyControlCells cells = new FrequencyControlCells(new InstrumentStateDatabase(null), 1e9m, false, "t");
            cells.CenterCell.Value = 1.5e9;
            Assert.Equal("1.5 GHz", cells.CenterCell.ToString());
            cells.CenterCell.Value = 21.123456e6;
            cells.RangeCell.Value = 40e6;
            Assert.Equal("21.123456 MHz|40 MHz|1.000 MHz", string.Join("|", cells.CenterCell, cells.RangeCell, cells.StepSize));
        }

        [Fact]
        public void SettingsAndTheMarkerBarActOnTheDisplayLastClicked()
        {
            string log = AcquisitionTests.WithScope<DisplayClickJob>();
            Assert.True(log == "Spectrum cf 22 MHz|5 MHz;Spectrum span 22 MHz|8 MHz;marker 21.0000 MHz;CF 21 MHz", log);
        }

        [Fact]
        public void ACascadeStaysWhileEachDisplayIsSelected()
        {
            string log = AcquisitionTests.WithScope<CascadeJob>();
            Assert.True(log == "Spectrum plot: Spectrum;AM title: AM;FM list: FM", log);
        }

        /// <summary>
        /// Run pressed while a replay is paused ends the pause: History's Replay stays off while it runs.
        /// </summary>
        [Fact]
        public void RunOnAPausedReplayLeavesReplayOffWhileItRuns()
        {
            string log = AcquisitionTests.WithScope<PausedReplayRunJob>("run");
            Assert.True(log == "paused True;running True False;replay False", log);
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>A mouse click on the control, as the control handles it.</summary>
        internal static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        internal static void Handler(string name)
        {
            typeof(AnalysisWindow).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(HISubsystem.MainWindow, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The chain's selected display, as read after the window has handled each change of it.</summary>
        internal static Func<string> Taken(IAnalysisChainParameter chain)
        {
            string taken = null;
            // Registered on the window's thread, as the window's handler: notified there after it, in turn.
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => chain.PrimaryMeasurementViewChanged += (s, e) => taken = chain.PrimaryMeasurementView));
            return () => taken;
        }
    }

    /// <summary>
    /// Each toolbar button and menu item that opens a control panel, then the shown panel's close
    /// button: the panels visible in the window's panel area after each.
    /// </summary>
    public class PanelJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                Form window = HISubsystem.MainWindow;
                Panel area = WindowPanelTests.Field<Panel>(window, "panelControlPanelArea");
                foreach (string button in new[] { "Ana", "Ampl", "Settings", "Options", "Search", "Define", "Table", "Select", "Acq" })
                {
                    switch (button)
                    {
                        case "Options": WindowPanelTests.Handler("menuToolsOptions_Click"); break;
                        case "Search": WindowPanelTests.Handler("menuToolsSearch_Click"); break;
                        case "Define": WindowPanelTests.Handler("menuMarkersDefine_Click"); break;
                        case "Table": WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(WindowPanelTests.Field<MarkerBar>(window, "markerBar"), "checkBoxTable")); break;
                        case "Select":
                            // Replay > Select records checks itself on click.
                            WindowPanelTests.Field<ToolStripMenuItem>(window, "menuReplaySelect").Checked = true;
                            WindowPanelTests.Handler("menuReplaySelect_Click");
                            break;
                        default:
                            string name = button == "Ana" ? "Analyze" : button == "Ampl" ? "Amplitude" : button == "Acq" ? "Acquire" : button;
                            WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(window, "checkBox" + name));
                            break;
                    }
                    Log(button + " " + string.Join(",", area.Controls.OfType<ControlPanel>().Where(p => p.Visible).Select(p => p.GetType().Name)));
                }
                ControlPanel acquire = area.Controls.OfType<ControlPanel>().First(p => p.Visible);
                WindowPanelTests.Click(WindowPanelTests.Field<Button>(acquire, "buttonClose"));
                Log("closed " + area.Visible);
            });
        }
    }

    /// <summary>The Spurious display added, its first range started at 15 MHz, then Settings.</summary>
    public class SpuriousSettingsJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.ISpuriousMeasurement spurious = Add<Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.ISpuriousMeasurement>(analysis, "spurious");
            using (m_system.ISDB.BeginTransaction())
            {
                spurious.Parameters.Ranges[0].StartFrequency.Value = 15e6;
            }
            Control ranges = null;
            // Settings shows the panel of the active display, once its window is up.
            Wait(() => (bool)HISubsystem.MainWindow.Invoke((Func<bool>)(() => HISubsystem.MainWindow.ActiveMdiChild is RSAView)));
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxSettings"));
                ControlPanel shown = WindowPanelTests.Field<Panel>(HISubsystem.MainWindow, "panelControlPanelArea").Controls.OfType<ControlPanel>().First(p => p.Visible);
                Log("Settings " + shown.GetType().Name);
                ranges = DataJobsTests.Find(shown, typeof(Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.RangesControlBase));
            });
            string range = null;
            Wait(() => (range = (string)HISubsystem.MainWindow.Invoke((Func<string>)(() => WindowPanelTests.Field<ComboBox>(ranges, "comboBoxRangeRange").Text
                + " " + WindowPanelTests.Field<Control>(ranges, "parameterLabelStart").Text))) == "A 15.000 MHz");
            Log(range);
        }
    }

    /// <summary>"10 MHz" typed in the analysis panel's spectrum centre frequency and entered.</summary>
    public class EntryJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                WindowPanelTests.Click(WindowPanelTests.Field<CheckBox>(HISubsystem.MainWindow, "checkBoxAnalyze"));
                NumericEntryControl entry = WindowPanelTests.Field<NumericEntryControl>(DataJobsTests.Find(HISubsystem.MainWindow, typeof(AnalysisControlPanel)), "necCenterFrequency");
                entry.Text = "10 MHz";
                typeof(NumericEntryControl).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
                Log(((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value + " " + entry.Text);
            });
        }
    }

    /// <summary>Help > Debug Window, when the program's configuration turns debugging on.</summary>
    public class DebugWindowJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            HISubsystem.MainWindow.Invoke((MethodInvoker)delegate
            {
                ToolStripMenuItem help = WindowPanelTests.Field<ToolStripMenuItem>(HISubsystem.MainWindow, "menuHelp");
                ToolStripItem item = help.DropDownItems.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == "Debug Window");
                Log("item " + (item != null));
                item.PerformClick();
                DebugWindow debug = Application.OpenForms.OfType<DebugWindow>().FirstOrDefault();
                Log("window " + (debug != null && debug.Visible));
                debug.Close();
            });
        }
    }

    /// <summary>
    /// FM, PM, AM and the Spectrum added in Setup > Displays on the scope's tone; the Settings button, the
    /// displays' plots, title bars, the Spectrum's CF and Span fields and Autoscale buttons clicked in turn as the
    /// window gets a click (each parent told of it, then the control pressed and released; a title bar gets the
    /// non-client press and release): logs a click after which the highlighted display is not the one clicked
    /// or Settings shows another display's panel, and after a click in a field, a value typed in the field
    /// that has the focus and Enter: the Spectrum's CF and Span. The Spectrum clicked last, Markers > Peak and
    /// Marker to Center: the marker readout and the Spectrum's CF.
    /// </summary>
    public class DisplayClickJob : WindowJob
    {
        internal static void Mouse(Control control, bool caption)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            if (caption)
            {
                // The title bar: the view gets the non-client press and release, over its caption.
                System.Drawing.Point p = control.PointToScreen(new System.Drawing.Point(control.Width / 2, -10));
                foreach (int msg in new[] { RSAMessage.WM_NCLBUTTONDOWN, RSAMessage.WM_NCLBUTTONUP })
                {
                    wndProc.Invoke(control, new object[] { Message.Create(control.Handle, msg, (IntPtr)RSAMessage.HTCAPTION, (IntPtr)((p.Y << 16) | p.X)) });
                }
                return;
            }
            IntPtr at = (IntPtr)((control.Height / 2 << 16) | control.Width / 2);
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                wndProc.Invoke(parent, new object[] { Message.Create(parent.Handle, RSAMessage.WM_PARENTNOTIFY, (IntPtr)RSAMessage.WM_LBUTTONDOWN, at) });
            }
            wndProc.Invoke(control, new object[] { Message.Create(control.Handle, RSAMessage.WM_LBUTTONDOWN, (IntPtr)1, at) });
            wndProc.Invoke(control, new object[] { Message.Create(control.Handle, 0x202, IntPtr.Zero, at) });
        }

        protected override void Job(IAnalysis analysis)
        {
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            AnalysisWindow window = HISubsystem.MainWindow;
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                foreach (string display in new[] { "FM", "PM", "AM", "Spectrum" })
                {
                    list.SetItemChecked(list.Items.IndexOf(display), true);
                }
                Press(f, "OK");
            });
            Wait(() => OnWindow(() => window.MdiChildren.Length) == 4 && !m_system.AnalysisChains.PendingChanges);
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.SpectrumCenterFrequency.Value = AcquisitionTests.Center;
                parameters.SpectrumSpan.Value = AcquisitionTests.Span;
            }
            Func<Control, IEnumerable<Control>> all = null;
            all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
            // The title each display's settings panel shows.
            Dictionary<string, string> titles = new Dictionary<string, string> { { "FM", "FM Settings" }, { "PM", "Phase vs Time Settings" }, { "AM", "AM Settings" }, { "Spectrum", "Spectrum Settings" } };
            Func<string, RSAView> view = name => window.MdiChildren.OfType<RSAView>().Single(v => v.Text == name);
            Func<string, Control> field = name => OnWindow(() => DataJobsTests.Find(WindowPanelTests.Field<Control>(DataJobsTests.Find(view("Spectrum"), typeof(Zalrotor.RF.Lancer.Measurements.SpectrumFrequencyAxisControl)), name), typeof(TextBox)));
            Control cf = field("tecCenter"), span = field("tecSpan");
            Func<string> taken = WindowPanelTests.Taken(m_system.AnalysisChains.GetAnalysisChain(analysis.ID));
            foreach (string click in new[] { "Settings", "AM plot", "Spectrum cf", "PM title", "FM auto", "PM plot", "Spectrum title", "AM auto", "Spectrum plot", "FM title",
                "PM auto", "FM plot", "AM title", "Spectrum auto", "AM plot", "FM plot", "PM plot", "FM auto", "Spectrum span", "Settings", "Settings", "AM plot", "Spectrum plot" })
            {
                if (click == "Settings")
                {
                    OnWindow(() => { Mouse(WindowPanelTests.Field<CheckBox>(window, "checkBoxSettings"), false); return 0; });
                    continue;
                }
                string[] what = click.Split(' ');
                OnWindow(() =>
                {
                    RSAView clicked = view(what[0]);
                    Mouse(what[1] == "title" ? clicked : what[1] == "cf" ? cf : what[1] == "span" ? span : what[1] == "plot" ? PlotOf(clicked.MeasurementInformation.MeasurementIdentifier)
                        : all(clicked).OfType<Button>().First(b => b.Text == "Autoscale"), what[1] == "title");
                    return 0;
                });
                // The selected display becomes the chain's primary view, which the window activates in turn.
                Wait(() => OnWindow(() => ((RSAView)window.ActiveMdiChild).MeasurementView) == m_system.AnalysisChains.GetAnalysisChain(analysis.ID).PrimaryMeasurementView, 5);
                string highlighted = OnWindow(() => window.ActiveMdiChild.Text);
                string settings = OnWindow(() => WindowPanelTests.Field<Label>(WindowPanelTests.Field<Panel>(window, "panelControlPanelArea").Controls.OfType<ControlPanel>().First(p => p.Visible), "labelControlPanelName").Text);
                if (highlighted != what[0] || settings != titles[highlighted])
                {
                    Log(click + ": " + highlighted + " highlighted, " + settings);
                }
                if (what[1] == "cf" || what[1] == "span")
                {
                    // Typed once the window has taken the selected display.
                    Wait(() => taken() == OnWindow(() => view(what[0]).MeasurementView), 5);
                    Log(click + " " + OnWindow(() =>
                    {
                        Control typed = all(window).OfType<NumericEntryControl>().Single(e => e.Focused);
                        typed.Text = what[1] == "cf" ? "22 MHz" : "8 MHz";
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(typed, new object[] { new KeyEventArgs(Keys.Enter) });
                        return cf.Text + "|" + span.Text;
                    }));
                }
            }
            IWaveformResult trace = ((Zalrotor.RF.Lancer.Measurements.ISpectrumAnalyzerMeasurement)((IAnalysisInternal)analysis).GetMeasurement("specan")).Results.Trace1;
            // The trace of the CF and Span typed (22 MHz, 8 MHz).
            Wait(() => Whole(trace) && Math.Abs(trace[0].x - 18e6) < 1e3);
            Click("menuMarkersPeak_Click");
            IMeasurementMarkerParameter marker = parameters.Markers.ReferenceMarker.GetMeasurementMarker("specan");
            Wait(() => Math.Abs(marker.X[MarkerX.Frequency].XValue - AcquisitionTests.Tone) < 50e3, 10);
            string[] frequency = marker.X[MarkerX.Frequency].ToStrings(MarkerAttribute.MarkerX);
            Log("marker " + frequency[0] + " " + frequency[1]);
            Click("menuMarkersToCenter_Click");
            Wait(() => Math.Abs(parameters.SpectrumCenterFrequency.Value - AcquisitionTests.Tone) < 50e3, 10);
            Log("CF " + OnWindow(() => cf.Text));
        }
    }

    /// <summary>
    /// FM, AM and the Spectrum added in Setup > Displays, Window > Lock Windows off and Window > Cascade, then
    /// a click on the Spectrum's plot, AM's title bar and FM in the Window list: after each, once the window
    /// has taken the selection, the highlighted display, and whether it is behind another or the views moved.
    /// </summary>
    public class CascadeJob : WindowJob
    {
        protected override void Job(IAnalysis analysis)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            Click("menuSetupDisplays_Click");
            Answer(f => f is SelectDisplaysForm, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
                foreach (string display in new[] { "FM", "AM", "Spectrum" })
                {
                    list.SetItemChecked(list.Items.IndexOf(display), true);
                }
                Press(f, "OK");
            });
            Wait(() => OnWindow(() => window.MdiChildren.Length) == 3 && !m_system.AnalysisChains.PendingChanges);
            Click("menuWindowLockWindows_Click");
            Click("menuWindowCascade_Click");
            Func<string> taken = WindowPanelTests.Taken(m_system.AnalysisChains.GetAnalysisChain(analysis.ID));
            Func<string> bounds = () => string.Join(" ", window.MdiChildren.OrderBy(v => v.Text).Select(v => v.Bounds));
            string cascade = OnWindow(bounds);
            foreach (string click in new[] { "Spectrum plot", "AM title", "FM list" })
            {
                string[] what = click.Split(' ');
                RSAView clicked = OnWindow(() => window.MdiChildren.OfType<RSAView>().Single(v => v.Text == what[0]));
                OnWindow(() =>
                {
                    if (what[1] == "list")
                    {
                        WindowPanelTests.Field<ToolStripMenuItem>(window, "menuWindow").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text.EndsWith(what[0])).PerformClick();
                    }
                    else
                    {
                        DisplayClickJob.Mouse(what[1] == "title" ? clicked : PlotOf(clicked.MeasurementInformation.MeasurementIdentifier), what[1] == "title");
                    }
                    return 0;
                });
                Wait(() => taken() == clicked.MeasurementView, 5);
                Log(click + ": " + OnWindow(() => window.ActiveMdiChild.Text + (clicked.Parent.Controls.GetChildIndex(clicked) == 0 ? "" : " behind")
                    + (bounds() == cascade ? "" : " moved")));
            }
        }
    }

    /// <summary>
    /// <see cref="RunReplayJob"/>'s set-up, then a second of acquisitions replayed (Replay > All),
    /// Replay > Pause and Run: logs whether History's Replay button is enabled while it runs.
    /// </summary>
    public class PausedReplayRunJob : RunReplayJob
    {
        protected override void Job(IAnalysis analysis)
        {
            base.Job(analysis);
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            IReAnalyze replay = (IReAnalyze)parameters;
            IAcquisitionSourceInternal source = (IAcquisitionSourceInternal)Source();
            AnalysisWindow window = HISubsystem.MainWindow;
            Click("menuRunRun_Click");
            System.Threading.Thread.Sleep(1000);
            Click("menuRunRun_Click");
            Wait(() => !source.Running);
            replay.ReplaySpeed.Value = (int)Zalrotor.RF.RSA.RTL.ReAnalysisReplaySpeed.Slow100ms;
            WindowPanelTests.Field<ToolStripMenuItem>(window, "menuReplayAll").PerformClick();
            System.Threading.Thread.Sleep(300);
            WindowPanelTests.Field<ToolStripMenuItem>(window, "menuReplayPause").PerformClick();
            Wait(() => replay.Paused.Value);
            Log("paused " + replay.Paused.Value);
            Click("menuRunRun_Click");
            Wait(() => source.Running);
            System.Threading.Thread.Sleep(500);
            Log("running " + parameters.Run.Value + " " + replay.Paused.Value);
            bool enabled = false;
            window.Invoke((MethodInvoker)(() => enabled = WindowPanelTests.Field<CheckBox>(WindowPanelTests.Field<AcqHistoryControlPanel>(window, "acquisitionHistoryControlPanel"), "buttonReplay").Enabled));
            Log("replay " + enabled);
        }
    }
}
