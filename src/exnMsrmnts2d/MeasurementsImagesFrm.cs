// Plain stand-in for the application's measurement images screen: it shows the rows an analysis
// to Excel (MeasurementsToXLS) wrote and the workbook they were written to, which it can open.
using System;
using System.Windows.Forms;
using exnLib;
using ILVSLib;

namespace exnMsrmnts2d
{
	public class MeasurementsImagesFrm : Form
	{
		public MeasurementsImagesFrm(IProjectDomainExt proj, MeasurementsToXLS analysis)
		{
			MeasurementAnalysisFrm.SetUpGrid(this, "Measurements analysis", analysis.Result);
			FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
			Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
			Button open = new Button { Text = "Open workbook", AutoSize = true, Enabled = !string.IsNullOrEmpty(analysis.ResultFile) };
			open.Click += (s, e) => ilLIB.OpenFile(analysis.ResultFile);
			bottom.Controls.Add(close);
			bottom.Controls.Add(open);
			bottom.Controls.Add(new Label { Text = analysis.ResultFile ?? "", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
			Controls.Add(bottom);
			CancelButton = close;
		}
	}
}
