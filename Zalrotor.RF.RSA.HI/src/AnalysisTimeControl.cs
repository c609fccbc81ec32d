using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Entries for the analysis offset and requested length, with the actual length beside them.
	/// </summary>
	public partial class AnalysisTimeControl : UserControl
	{
		private UnstackedTEC tecOffset = new UnstackedTEC();
		private UnstackedTEC tecLength = new UnstackedTEC();
		private ParameterLabel labelActual = new ParameterLabel();

		public AnalysisTimeControl()
		{
			tecOffset.LabelText = "Analysis Offset";
			tecOffset.SetBounds(8, 8, 260, 24);
			tecLength.LabelText = "Analysis Length";
			tecLength.SetBounds(8, 40, 260, 24);
			Label actual = new Label();
			actual.Text = "Actual";
			actual.SetBounds(280, 44, 50, 20);
			labelActual.SetBounds(330, 44, 120, 20);
			this.Controls.AddRange(new Control[] { tecOffset, tecLength, actual, labelActual });
			this.Size = new Size(460, 80);
		}

		/// <summary>
		/// Binds the entries to the analysis timing. The main window passes no time units.
		/// </summary>
		public void SetParameters(ILancerAnalysisParameters parameters, IEnumParameter<AnalysisTimeUnits> timeUnits)
		{
			tecOffset.Parameter = parameters.AnalysisTiming.Offset;
			tecLength.Parameter = parameters.AnalysisTiming.LengthRequested;
			labelActual.Parameter = parameters.AnalysisTiming.LengthActual;
		}
	}
}
