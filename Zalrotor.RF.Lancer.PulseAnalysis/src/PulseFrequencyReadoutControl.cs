/*
 * A label showing "Freq: " followed by a scalar result's text, refreshed each time that result
 * signals a change through an IsdbNotifyHelper. Setting PulseFrequency registers the handler and
 * initializes the helper, and disposing the control disposes the helper.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
  public class PulseFrequencyReadoutControl : Label
  {

    private IScalarResult m_pulseFrequency;
    private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

    public PulseFrequencyReadoutControl()
    {
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (!disposing)
        return;
      this.m_notifyHelper.Dispose();
    }

    public IScalarResult PulseFrequency
    {
      set
      {
        this.m_pulseFrequency = value;
        IDisposed2 dispObject = this.m_pulseFrequency;
        EventHandler method = new EventHandler(this.PulseFrequencyChanged);
        this.m_notifyHelper.Add(dispObject, method, true);
        this.m_notifyHelper.Initialize();
      }
    }

    protected void PulseFrequencyChanged(object sender, EventArgs e)
    {
      this.UpdatePulseFrequencyReadout();
    }

    protected void UpdatePulseFrequencyReadout()
    {
      // Until PulseFrequency has been set, change notifications leave the label text as it was.
      if (this.m_pulseFrequency == null)
        return;
      this.Text = "Freq: " + m_pulseFrequency.ToString();
    }
  }
}
