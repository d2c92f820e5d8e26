/*
 * A modal dialog for the text, height and colour of a drawing note. It is prefilled from the
 * vdMText being edited or, for a new note, from the height and colour last accepted in any
 * instance. The caller shows it and, on OK, reads Note, TextHeight and TextColor. Note turns the
 * box's line breaks back into "\P" paragraph breaks, which reverses what the constructor does on
 * load. Because "\r\n" is replaced before "\n", a Windows line break becomes a single "\P" rather
 * than a stray "\r" followed by "\P". Only OK updates the remembered defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Professional.vdFigures;

namespace exnMsrmntsBaseUI
{
	/// <summary>The dialog of a drawing note: its text, text height and colour (from the note when one is edited).</summary>
	public class EditDrawingNoteFrm : Form
	{
		// A new note starts with the height and colour of the last note made.
		private static double m_LastHeight = 1;
		/// <summary>
		/// These fields are static, so the defaults are shared by every dialog in the process and
		/// last until it ends.
		/// </summary>
		private static Color m_LastColor = Color.Black;

		private readonly TextBox m_Note = new TextBox();
		private readonly NumericUpDown m_Height = new NumericUpDown();
		private readonly Button m_Color = new Button();

		public EditDrawingNoteFrm(Guid operationId, vdMText note)
		{
			Text = note == null ? "Add note" : "Edit note";
			StartPosition = FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			TableLayoutPanel tbl = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
			m_Note.Multiline = true;
			m_Note.ScrollBars = ScrollBars.Vertical;
			m_Note.Size = new Size(320, 100);
			// Each "\P" becomes a real line break so that the multiline box shows separate lines.
			m_Note.Text = note == null ? "" : note.TextString.Replace("\\P", Environment.NewLine);
			tbl.Controls.Add(m_Note, 0, 0);
			tbl.SetColumnSpan(m_Note, 2);
			m_Height.DecimalPlaces = 3;
			m_Height.Minimum = 0.001m;
			m_Height.Maximum = 100000;
			// Math.Max keeps a note height of zero or less from falling below Minimum, which would
			// make the Value assignment throw. For example, a note of height 0 opens at 0.001.
			m_Height.Value = (decimal)Math.Max(0.001, note == null ? m_LastHeight : note.Height);
			tbl.Controls.Add(new Label { Text = "Text height", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			tbl.Controls.Add(m_Height, 1, 1);
			// The colour lives only in the button's BackColor: TextColor reads it back from there,
			// and Color_Click replaces it.
			m_Color.BackColor = note == null ? m_LastColor : note.EffectiveColor();
			m_Color.Click += Color_Click;
			tbl.Controls.Add(new Label { Text = "Text colour", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
			tbl.Controls.Add(m_Color, 1, 2);
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			// OK has no DialogResult of its own. Ok_Click first stores the defaults and then sets
			// the form's DialogResult, which is what closes the modal dialog. Cancel, by contrast,
			// closes without touching the defaults.
			Button ok = new Button { Text = "OK" };
			ok.Click += Ok_Click;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			tbl.Controls.Add(buttons, 0, 3);
			tbl.SetColumnSpan(buttons, 2);
			Controls.Add(tbl);
			CancelButton = cancel;
		}

		/// <summary>The note's text; lines are kept as "\P" breaks, as the drawing's paragraph texts hold them.</summary>
		public string Note { get { return m_Note.Text.Replace("\r\n", "\\P").Replace("\n", "\\P"); } }

		public double TextHeight { get { return (double)m_Height.Value; } }

		public Color TextColor { get { return m_Color.BackColor; } }

		private void Color_Click(object sender, EventArgs e)
		{
			// The picker opens at the current colour, and the swatch changes only if the picker
			// returns OK.
			using (ColorDialog dlg = new ColorDialog { Color = m_Color.BackColor })
				if (dlg.ShowDialog(this) == DialogResult.OK)
					m_Color.BackColor = dlg.Color;
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			m_LastHeight = TextHeight;
			m_LastColor = TextColor;
			DialogResult = DialogResult.OK;
		}
	}
}
