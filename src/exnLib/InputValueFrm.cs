using System;
using System.Drawing;
using System.Windows.Forms;

namespace exnLib
{
	/// <summary>A small dialog that asks for one value: a text ("S") or a hyperlink ("H", with a file browser).</summary>
	public class InputValueFrm : Form
	{
		private readonly TextBox m_Value = new TextBox();

		private InputValueFrm(string prompt, string caption, string kind, bool multiLine, int width, object value)
		{
			Text = caption;
			StartPosition = FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			TableLayoutPanel tbl = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
			tbl.Controls.Add(new Label { Text = prompt, AutoSize = true }, 0, 0);
			tbl.SetColumnSpan(tbl.GetControlFromPosition(0, 0), 2);
			m_Value.Width = width > 0 ? width : 250;
			m_Value.Multiline = multiLine;
			if (multiLine)
				m_Value.Height = 80;
			m_Value.Text = value == null ? "" : value.ToString();
			tbl.Controls.Add(m_Value, 0, 1);
			if (kind == "H")
			{
				Button browse = new Button { Text = "...", Width = 30 };
				browse.Click += Browse_Click;
				tbl.Controls.Add(browse, 1, 1);
			}
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			tbl.Controls.Add(buttons, 0, 2);
			tbl.SetColumnSpan(buttons, 2);
			Controls.Add(tbl);
			AcceptButton = multiLine ? null : ok;
			CancelButton = cancel;
		}

		private void Browse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
				if (dlg.ShowDialog(this) == DialogResult.OK)
					m_Value.Text = new Uri(dlg.FileName).AbsoluteUri;
		}

		/// <summary>
		/// Asks for a value: prompt above the box, caption as the title, kind "S" a text or "H" a
		/// hyperlink (a file may be browsed for), multiLine for a text of several lines, width of the
		/// box in pixels (-1 for the default). On OK value gets the trimmed text and true is returned.
		/// </summary>
		public static bool GetValue(string prompt, string caption, string kind, bool multiLine, int width, ref object value)
		{
			using (InputValueFrm f = new InputValueFrm(prompt, caption, kind, multiLine, width, value))
			{
				if (f.ShowDialog() != DialogResult.OK)
					return false;
				value = f.m_Value.Text.Trim();
				return true;
			}
		}
	}
}
