using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Starts the system in-process from the program's output folder (028's bin: the executable, the
    /// core assemblies and RSA/Subsystems, RSA/Plugins), in an application domain rooted there, the
    /// way Program.Main does; then saves and recalls a setup and shuts the system down.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SystemStartsRecallsASetupAndShutsDownAndItsSettingsPersist()
        {
            string log = ProgramRunner.Start<StartJob>("fresh");
            Assert.True(log == "saved;changed;recalled;exported;preset;shutdown;persist.xml", log);
            log = ProgramRunner.Start<StartJob>();
            Assert.True(log == "persisted;shutdown;persist.xml", log);
        }
    }

    /// <summary>
    /// Fresh: starts without persist.xml, saves a setup, changes the reference level and recalls
    /// the setup, exports it as text, presets and sets the reference level (the system persists it
    /// at shutdown). Else: checks the setting the last run left (persist.xml) came back.
    /// </summary>
    public class StartJob : ProgramRunner
    {
        protected override bool Fresh
        {
            get { return Argument == "fresh"; }
        }

        protected override void Job(IAnalysis analysis)
        {
            INumericParameter refLevel = ((ILancerAnalysisParameters)analysis.SystemParameters).RFReferenceLevel;
            if (!Fresh)
            {
                // The persisted settings may reach the analysis a little after its chain is up.
                if (Wait(() => refLevel.Value == -7))
                {
                    Log("persisted");
                }
                return;
            }
            string setupFile = Path.Combine(Path.GetTempPath(), "lancer-start-test.Setup");
            refLevel.Value = -12;
            double saved = refLevel.Value;
            m_system.Save(setupFile, SaveSubset.SavedSetup, analysis.ID);
            if (File.Exists(setupFile))
            {
                Log("saved");
            }
            refLevel.Value = -30;
            if (refLevel.Value != saved)
            {
                Log("changed");
            }
            m_system.Restore(setupFile, SaveSubset.SavedSetup, analysis.ID);
            if (refLevel.Value == saved)
            {
                Log("recalled");
            }
            string export = Path.ChangeExtension(setupFile, ".txt");
            m_system.Export(export, SaveSubset.SelectedSetup, ExportFormat.TXT, analysis.ID);
            if (File.ReadAllText(export).Contains("refLvl"))
            {
                Log("exported");
            }
            m_system.Preset();
            if (refLevel.Value == refLevel.DefaultValue)
            {
                Log("preset");
            }
            refLevel.Value = -7;
        }

        protected override void ShutDown()
        {
            Log("shutdown");
            if (File.Exists(Path.Combine(RSASystem.AppInfoDirectory, "persist.xml")))
            {
                Log("persist.xml");
            }
        }
    }
}
