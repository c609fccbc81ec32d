using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class WindowThreadTests
    {
        /// <summary>
        /// A numeric field of the window scrolls back and forth while the state machines and the RTL
        /// client run on their threads. Each scroll waits on the X connection for its copy's NoExpose
        /// event, which a Windows Forms loop on one of those threads could take (the window hung).
        /// </summary>
        [Fact]
        public void ANumericFieldOfTheWindowScrollsWhileTheWorkerThreadsRun()
        {
            string log = ProgramRunner.Start<ScrollJob>();
            Assert.True(log.Split(';').Contains("scrolled"), log);
        }

        /// <summary>
        /// The splash, on a thread of its own, is closed once Stop returns: the main window made next
        /// makes and measures fonts, while the splash's thread could still paint its text (libgdiplus
        /// breaks when two threads draw text at once).
        /// </summary>
        [Fact]
        public void TheSplashIsClosedBeforeTheMainWindowIsMade()
        {
            SplashScreen.Start();
            SplashScreen.SetDemoMessage("Demo Unit");
            SplashScreen.Stop();
            Assert.Empty(Application.OpenForms.OfType<SplashForm>());
        }
    }

    /// <summary>
    /// Opens the Acq panel as its button does, puts a long number into its first numeric field,
    /// moves the caret from end to start and back 200 times (each move scrolls the field), puts
    /// the text back, and logs "scrolled" once the window's thread has done so, within a minute.
    /// </summary>
    public class ScrollJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            IAsyncResult scrolled = window.BeginInvoke((MethodInvoker)delegate
            {
                ((CheckBox)typeof(AnalysisWindow).GetField("checkBoxAcquire", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Checked = true;
                TextBox field = Fields(window).First(f => f.Visible);
                string text = field.Text;
                field.Focus();
                field.Text = new string('9', 300);
                for (int i = 0; i < 400; i++)
                {
                    field.Select(i % 2 == 0 ? field.TextLength : 0, 0);
                    field.ScrollToCaret();
                }
                field.Text = text;
            });
            if (scrolled.AsyncWaitHandle.WaitOne(60000))
            {
                Log("scrolled");
            }
        }

        private static IEnumerable<TextBox> Fields(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is NumericEntryControl)
                {
                    yield return (TextBox)c;
                }
                foreach (TextBox f in Fields(c))
                {
                    yield return f;
                }
            }
        }
    }
}
