// Plain stand-in for the application's label-properties dialog: the text height of new labels and
// whether their value and unit are shown, kept by MlLabelSheet for the labels it makes.
using System;
using System.Windows.Forms;

namespace exnMsrmnts2d
{
	/// <summary>The label settings asked for before figures are labelled (MlLabelSheet): text height and whether the value is shown.</summary>
	public class MlPropertiesFrm : Form
	{
		private readonly NumericUpDown m_Height = new NumericUpDown { DecimalPlaces = 3, Minimum = 0.001m, Maximum = 100000 };
		private readonly CheckBox m_ShowValue = new CheckBox { Text = "Show the value and unit", AutoSize = true };

		public MlPropertiesFrm(Guid operationId)
		{
			Text = "Labels";
			StartPosition = FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			m_Height.Value = (decimal)Math.Max(0.001, MlLabelSheet.LabelHeight);
			m_ShowValue.Checked = MlLabelSheet.ShowValue;
			TableLayoutPanel tbl = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
			tbl.Controls.Add(new Label { Text = "Text height", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			tbl.Controls.Add(m_Height, 1, 0);
			tbl.Controls.Add(m_ShowValue, 0, 1);
			tbl.SetColumnSpan(m_ShowValue, 2);
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK" };
			ok.Click += (s, e) =>
			{
				MlLabelSheet.LabelHeight = (double)m_Height.Value;
				MlLabelSheet.ShowValue = m_ShowValue.Checked;
				DialogResult = DialogResult.OK;
			};
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			tbl.Controls.Add(buttons, 0, 2);
			tbl.SetColumnSpan(buttons, 2);
			Controls.Add(tbl);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
