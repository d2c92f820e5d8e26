using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ILStandardLIB;
using ILVSLib;
using exnMsrmnts2d;

namespace exnLib
{
	/// <summary>
	/// Chooses how a measurement's figures are drawn: a predefined line weight, or a user-defined
	/// width in drawing units placed centred on, left or right of the measured line (LinePosition 1,
	/// 2, 3), and the transparency of the line colour (0-100 %). It shows the values of the input
	/// parameters whenever it becomes visible; UpdateValues writes the choices back.
	/// </summary>
	public class LineTypeCtrl : UserControl
	{
		private readonly Msrmnt2dInputParams m_Params;
		private readonly RadioGroup rgLineMode = new RadioGroup();
		private readonly ComboBoxEdit cbLineWeight = new ComboBoxEdit();
		private readonly TextEdit teLineWidthNum = new TextEdit { Name = "teLineWidthNum" };
		private readonly RadioGroup rgLinePosition = new RadioGroup();
		private readonly TextEdit teTransparencyNum = new TextEdit { Name = "teTransparencyNum" };

		/// <summary>
		/// newMeasurement tells whether the measurement is being created; the same choices are
		/// offered either way, and Msrmnt2dFrm decides from the changed width and position whether an
		/// existing measurement is recalculated.
		/// </summary>
		public LineTypeCtrl(Msrmnt2dInputParams prms, bool newMeasurement)
		{
			m_Params = prms;
			Size = new Size(260, 236);

			rgLineMode.Properties.Items.AddRange(new[]
			{
				new RadioGroupItem(LineMode.PredefinedFixed, ilStandardLIB.RsrcMngr.GetStrRsrc("PredefinedLineWeight")),
				new RadioGroupItem(LineMode.UserDefinedVariable, ilStandardLIB.RsrcMngr.GetStrRsrc("UserDefinedLineWidth")),
			});
			rgLineMode.Bounds = new Rectangle(4, 4, 250, 50);
			rgLineMode.SelectedIndexChanged += (s, e) => EnableEditors();

			foreach (int w in MsrmntLines.LineWeights)
				cbLineWeight.Properties.Items.Add(MsrmntLines.WeightText(w));
			cbLineWeight.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

			rgLinePosition.Properties.Items.AddRange(new[]
			{
				new RadioGroupItem(1, ilStandardLIB.RsrcMngr.GetStrRsrc("Centre")),
				new RadioGroupItem(2, ilStandardLIB.RsrcMngr.GetStrRsrc("Left")),
				new RadioGroupItem(3, ilStandardLIB.RsrcMngr.GetStrRsrc("Right")),
			});

			int y = 60;
			AddRow("LineWeight", cbLineWeight, ref y, 24);
			AddRow("LineWidth", teLineWidthNum, ref y, 24);
			AddRow("LinePosition", rgLinePosition, ref y, 66);
			AddRow("Transparency", teTransparencyNum, ref y, 24);
			Controls.Add(rgLineMode);
			// Widths and transparencies are never negative.
			ilLIB.SetNumRegEx(this, "", (s, e) => e.Cancel = e.NewValue is string && ((string)e.NewValue).Contains("-"));

			VisibleChanged += (s, e) =>
			{
				if (Visible)
					ShowValues();
			};
			ShowValues();
		}

		private void AddRow(string key, Control editor, ref int y, int height)
		{
			Controls.Add(new LabelControl { Text = ilStandardLIB.RsrcMngr.GetStrRsrc(key), Location = new Point(6, y + 3) });
			editor.Bounds = new Rectangle(100, y, 150, height);
			Controls.Add(editor);
			y += height + 4;
		}

		private LineMode SelectedMode
		{
			get { return rgLineMode.EditValue is LineMode ? (LineMode)rgLineMode.EditValue : LineMode.PredefinedFixed; }
		}

		private void EnableEditors()
		{
			bool userDefined = SelectedMode == LineMode.UserDefinedVariable;
			cbLineWeight.Enabled = !userDefined;
			teLineWidthNum.Enabled = userDefined;
			rgLinePosition.Enabled = userDefined;
		}

		/// <summary>Shows the values of the input parameters; an unknown weight shows as the thickest one.</summary>
		private void ShowValues()
		{
			rgLineMode.EditValue = m_Params.LineMode;
			int i = Array.IndexOf(MsrmntLines.LineWeights, m_Params.LineWeight);
			cbLineWeight.SelectedIndex = i >= 0 ? i : MsrmntLines.LineWeights.Length - 1;
			teLineWidthNum.Text = ilLIB.Num2View(m_Params.LineWidth.ToStr());
			rgLinePosition.EditValue = m_Params.LinePosition >= 1 && m_Params.LinePosition <= 3 ? m_Params.LinePosition : 1;
			teTransparencyNum.Text = m_Params.LineColorTransparency.ToString();
			EnableEditors();
		}

		/// <summary>
		/// Writes the choices into the input parameters. The weight is kept only in predefined mode,
		/// the width (not negative) only in user-defined mode; the transparency is held to 0-100.
		/// </summary>
		public void UpdateValues()
		{
			m_Params.LineMode = SelectedMode;
			if (SelectedMode == LineMode.PredefinedFixed)
			{
				if (cbLineWeight.SelectedIndex >= 0)
					m_Params.LineWeight = MsrmntLines.LineWeights[cbLineWeight.SelectedIndex];
			}
			else
			{
				double width;
				if (ilLIB.ToDoubleEx(teLineWidthNum.Text, out width) && width >= 0)
					m_Params.LineWidth = width;
				m_Params.LinePosition = (int)rgLinePosition.EditValue;
			}
			double transparency;
			if (ilLIB.ToDoubleEx(teTransparencyNum.Text, out transparency))
				m_Params.LineColorTransparency = (int)Math.Round(Math.Max(0, Math.Min(100, transparency)));
		}
	}
}
