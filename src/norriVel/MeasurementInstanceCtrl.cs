using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ILStandardLIB;
using ILVSLib;
using exnLib;
using exnMsrmnts2d;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace norriVel
{
	/// <summary>
	/// Edits one instance of the measurement in Msrmnt2dFrm when an instance is added on the fly:
	/// its description, sign, the values its job type asks for (height, common length/area/volume,
	/// width, slope, base offset; Instance.EnableParam decides which are open), its parameter table
	/// (shown by the dialog's grid) and, for measurements counted with mark blocks, the mark block
	/// and its size. Data2Measurement writes the instance row back through Instance.SetInstanceValues.
	/// </summary>
	public class MeasurementInstanceCtrl : UserControl
	{
		private const int RowHeight = 24;
		private readonly Msrmnt2dFrm m_Frm;
		private readonly Msrmnt2d m_Msrmnt;
		// The instance as stored, and the copy the editors show (Instance.GetInstanceValues).
		private readonly Instance m_Stored;
		private readonly Instance m_Edit;
		private bool m_Recalc = false;
		private int m_Top = 6;

		private readonly LabelControl lblInstance = new LabelControl();
		private readonly TextEdit teDescr = new TextEdit();
		private readonly RadioGroup rgSign = new RadioGroup();
		private readonly TextEdit teHeightNum = new TextEdit { Name = "teHeightNum" };
		private readonly TextEdit teBlockValNum = new TextEdit { Name = "teBlockValNum" };
		private readonly TextEdit teWidthNum = new TextEdit { Name = "teWidthNum" };
		private readonly TextEdit teSlope = new TextEdit();
		private readonly TextEdit teBaseOffsetNum = new TextEdit { Name = "teBaseOffsetNum" };
		private readonly TextEdit teMarkBlockSizeNum = new TextEdit { Name = "teMarkBlockSizeNum" };
		/// <summary>The mark block of the measurement's count marks; Msrmnt2dFrm applies it to the marks on OK.</summary>
		public ComboBoxEdit cbImageName = new ComboBoxEdit();

		/// <summary>
		/// Loads instance instanceNo of the dialog's measurement. The caller adds the instance row
		/// first (PerformMeasurement copies the job type, data and parameters of the latest
		/// instance); a missing row is added empty.
		/// </summary>
		public MeasurementInstanceCtrl(Msrmnt2dFrm frm, int instanceNo)
		{
			m_Frm = frm;
			m_Msrmnt = frm.Msrmnt;
			CurrentInstanceId = instanceNo;

			DataRow row = m_Msrmnt.MeasurementInstanceRow(instanceNo, true);
			m_Stored = new Instance(m_Msrmnt)
			{
				Id = instanceNo,
				Descr = row["MIDescr"] as string ?? "",
				Sign = row["MISign"] is int ? (int)row["MISign"] : 1,
				Data = row["MIData"] as string ?? "",
				Params = row["MIParams"] as string ?? "",
			};
			m_Edit = new Instance(m_Msrmnt);
			m_Edit.GetInstanceValues(m_Stored);

			Dock = DockStyle.Top;
			BuildEditors();
			ShowValues();
			Height = m_Top + 4;
			// Negative numbers are refused except for the base offset.
			ilLIB.SetNumRegEx(this, "", (s, e) => e.Cancel = s != teBaseOffsetNum && e.NewValue is string && ((string)e.NewValue).Contains("-"));
			teSlope.Validating += teSlope_Validating;
			HandleCreated += (s, e) => SetInstanceFigures(CurrentInstanceId, true);
		}

		/// <summary>The instance's parameter table, edited in the dialog's grid.</summary>
		public DataTable Params { get { return m_Edit.ParamsTbl; } }

		/// <summary>After Data2Measurement: whether the instance's sign, data or parameters changed, so its value must be recalculated.</summary>
		public bool Recalc { get { return m_Recalc; } }

		/// <summary>The number of the instance edited.</summary>
		public int CurrentInstanceId { get; private set; }

		private void AddRow(string key, Control editor, int height = RowHeight)
		{
			Controls.Add(new LabelControl { Text = ilStandardLIB.RsrcMngr.GetStrRsrc(key), Location = new Point(8, m_Top + 3) });
			editor.Bounds = new Rectangle(150, m_Top, 220, height);
			Controls.Add(editor);
			m_Top += height + 4;
		}

		private void BuildEditors()
		{
			lblInstance.Location = new Point(8, m_Top);
			Controls.Add(lblInstance);
			m_Top += 22;
			rgSign.Properties.Items.AddRange(new[] { new RadioGroupItem(1, "(+)"), new RadioGroupItem(-1, "(-)") });
			AddRow("Descr", teDescr);
			AddRow("Sign", rgSign, 46);
			AddRow("Height", teHeightNum);
			// The common value is a length, area or volume, as the measurement type names it.
			AddRow(m_Msrmnt.MSRMNTType == (int)eMsrmntBase.Length ? "CommonLength" : m_Msrmnt.MSRMNTType == (int)eMsrmntBase.Volume ? "CommonVolume" : "CommonArea", teBlockValNum);
			AddRow("Width", teWidthNum);
			AddRow("Slope", teSlope);
			AddRow("BaseOffset", teBaseOffsetNum);
			cbImageName.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			AddRow("MarkBlock", cbImageName);
			AddRow("MarkBlockSize", teMarkBlockSizeNum);
		}

		private static string NumText(double v)
		{
			return ilLIB.Num2View(v.ToStr());
		}

		private static double TextNum(TextEdit te)
		{
			double d;
			return ilLIB.ToDoubleEx(te.Text, out d) ? d : 0;
		}

		/// <summary>
		/// Shows the instance's values; an editor is open only where EnableParam allows the parameter.
		/// The mark block is offered only when the measurement's layer has one.
		/// </summary>
		private void ShowValues()
		{
			int id = CurrentInstanceId;
			lblInstance.Text = string.Format("{0} {1}: {2}", ilStandardLIB.RsrcMngr.GetStrRsrc("Instance"), id, m_Stored.DescrSign);
			teDescr.Text = m_Edit.Descr;
			rgSign.EditValue = m_Edit.Sign == 1 ? 1 : -1;
			teHeightNum.Text = NumText(m_Edit.Height);
			teBlockValNum.Text = NumText(m_Edit.BlockVal);
			teWidthNum.Text = NumText(m_Edit.Width);
			teSlope.Text = m_Edit.SlopeAngle;
			teBaseOffsetNum.Text = NumText(m_Edit.BaseOffset);
			// A count instance carries no values (the dialog writes no data for counts), although
			// EnableParam applies the volume rules to it.
			bool values = m_Msrmnt.MSRMNTType != (int)eMsrmntBase.Count;
			teHeightNum.Enabled = values && m_Stored.EnableParam(id, Instance.HeightStr);
			teBlockValNum.Enabled = values && (m_Stored.EnableParam(id, "Length") || m_Stored.EnableParam(id, "Area") || m_Stored.EnableParam(id, "Volume"));
			teWidthNum.Enabled = values && m_Stored.EnableParam(id, Instance.WidthStr);
			teSlope.Enabled = values && m_Stored.EnableParam(id, "Slope");
			teBaseOffsetNum.Enabled = values && m_Stored.EnableParam(id, Instance.BaseOffsetStr);

			vdLayer layer = m_Msrmnt.MSRMNTLayer;
			string block = exnLibExt.XPropValStr(layer, "MSRMNTBlock4Count");
			m_Frm.GetImages(cbImageName);
			if (block != "" && cbImageName.Properties.Items.IndexOf(block) < 0)
				cbImageName.Properties.Items.Add(block);
			cbImageName.SelectedIndex = cbImageName.Properties.Items.IndexOf(block);
			cbImageName.Enabled = block != "";
			teMarkBlockSizeNum.Text = NumText(ilLIB.s2d(exnLibExt.XPropValStr(layer, "MSRMNTBlock4CountSize")));
			teMarkBlockSizeNum.Enabled = cbImageName.Enabled;
		}

		/// <summary>A slope that GetSlope cannot read (as a ratio, "25%" or "14°") is not accepted.</summary>
		private void teSlope_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				ilLIB.Num2Calc(teSlope.Text).GetSlope();
			}
			catch (FormatException)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Writes the edited values into the instance row (MIDescr, MISign, MIData, MIParams) and,
		/// when the mark block is open, the mark size into the dialog's input parameters. Recalc
		/// tells afterwards whether anything that decides the instance's value changed.
		/// </summary>
		public void Data2Measurement()
		{
			string slope = ilLIB.Num2Calc(teSlope.Text.Trim());
			try
			{
				slope.GetSlope();
			}
			catch (FormatException)
			{
				slope = m_Edit.SlopeAngle;
			}
			m_Edit.Descr = teDescr.Text.Trim();
			m_Edit.Sign = rgSign.EditValue is int ? (int)rgSign.EditValue : 1;
			m_Edit.Height = TextNum(teHeightNum);
			m_Edit.BlockVal = TextNum(teBlockValNum);
			m_Edit.Width = TextNum(teWidthNum);
			m_Edit.SlopeAngle = slope;
			m_Edit.BaseOffset = TextNum(teBaseOffsetNum);

			string oldParams = m_Stored.Params;
			bool dataChanged = m_Stored.SetInstanceValues(m_Edit);
			m_Recalc = dataChanged || m_Edit.Sign != m_Stored.Sign || m_Stored.Params != oldParams;
			m_Stored.Sign = m_Edit.Sign;

			DataRow row = m_Msrmnt.MeasurementInstanceRow(CurrentInstanceId, true);
			row["MIDescr"] = m_Stored.Descr;
			row["MISign"] = m_Stored.Sign;
			row["MIData"] = m_Stored.Data;
			row["MIParams"] = m_Stored.Params;

			if (teMarkBlockSizeNum.Enabled)
				m_Frm.m_Msrmnt2DInputParams.MarkBlockSize2d = TextNum(teMarkBlockSizeNum);
		}

		/// <summary>
		/// Highlights the figures of instance instanceNo (the figures on the measurement's layer whose
		/// FigMINo is that number) when show is set, and takes the highlight off all the others.
		/// SetInstanceFigures(0, false) clears it.
		/// </summary>
		public void SetInstanceFigures(int instanceNo, bool show)
		{
			vdLayer layer = m_Msrmnt.MSRMNTLayer;
			if (layer == null)
				return;
			string no = instanceNo.ToString();
			foreach (vdFigure fig in layer.GetReferenceObjects())
				if (!fig.Deleted)
					fig.HighLight = show && exnLibExt.XPropValStr(fig, "FigMINo") == no;
			if (layer.Document != null)
				layer.Document.Redraw(true);
		}
	}
}
