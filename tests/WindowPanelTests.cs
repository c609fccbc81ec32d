using System;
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
}
