using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using exnLib;
using exnLib.exnServices;
using HostServices;
using ILStandardLIB;

namespace exnMsrmnts2d
{
	/// <summary>
	/// The choice before a new drawn measurement: its type (count, length, area, volume; only the
	/// type of the work item's unit when that is known), the sheet to measure on and, optionally, a
	/// custom measurement of the application library of that type.
	/// </summary>
	public class NewMsrmnt2dFrm : Form
	{
		private readonly ComboBox m_Type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
		private readonly ComboBox m_Sheet = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
		private readonly ComboBox m_Custom = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
		private readonly Button m_OK = new Button { Text = "OK", DialogResult = DialogResult.OK };

		private class Item
		{
			public string Text;
			public object Value;
			public override string ToString() { return Text; }
		}

		public NewMsrmnt2dFrm(IProjectDomainExt proj, eUnitType unitType, DrawingOperationMode mode)
		{
			Text = "New measurement";
			StartPosition = FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			foreach (eMsrmntBase t in new[] { eMsrmntBase.Count, eMsrmntBase.Length, eMsrmntBase.Area, eMsrmntBase.Volume })
				if (unitType == eUnitType.None || (int)unitType == (int)t)
					m_Type.Items.Add(new Item { Text = t.ToString(), Value = (int)t });
			DataTable drawings = proj.GetDrawings();
			foreach (DataRow s in proj.Sheets.Select("", "SheetPos"))
			{
				DataRow d = drawings.Select(string.Format("SheetGID = '{0}'", s["SheetGID"])).FirstOrDefault();
				m_Sheet.Items.Add(new Item { Text = (d == null ? "" : d["DRNGTitle"] + " - ") + s["SheetTitle"], Value = s["SheetGID"] });
			}
			m_Type.SelectedIndexChanged += (s, e) => FillCustom();
			m_Sheet.SelectedIndexChanged += (s, e) => m_OK.Enabled = m_Sheet.SelectedItem != null;
			TableLayoutPanel tbl = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
			AddRow(tbl, "Measurement type", m_Type);
			AddRow(tbl, "Sheet", m_Sheet);
			AddRow(tbl, "Custom measurement", m_Custom);
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(m_OK);
			tbl.Controls.Add(buttons, 0, 3);
			tbl.SetColumnSpan(buttons, 2);
			Controls.Add(tbl);
			AcceptButton = m_OK;
			CancelButton = cancel;
			m_OK.Enabled = false;
			if (m_Type.Items.Count > 0)
				m_Type.SelectedIndex = 0;
			if (m_Sheet.Items.Count == 1)
				m_Sheet.SelectedIndex = 0;
		}

		private static void AddRow(TableLayoutPanel tbl, string caption, Control ctrl)
		{
			tbl.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
			tbl.Controls.Add(ctrl);
		}

		/// <summary>The library's custom measurements of the chosen type (MSRMNTType is 0-based: 0 count ... 3 volume).</summary>
		private void FillCustom()
		{
			m_Custom.Items.Clear();
			m_Custom.Items.Add(new Item { Text = "(none)", Value = Guid.Empty });
			if (m_Type.SelectedItem != null)
				foreach (DataRow r in ExnAppServices.Lib.Measurements.Select("", "MSRMNTDescr"))
					if (ILVSLib.ilLIB.ToInt(r["MSRMNTType"], -1) + 1 == (int)((Item)m_Type.SelectedItem).Value)
						m_Custom.Items.Add(new Item { Text = r["MSRMNTDescr"].ToString(), Value = r["MSRMNTGID"] });
			m_Custom.SelectedIndex = 0;
		}

		/// <summary>The sheet to measure on (Guid.Empty when none is chosen).</summary>
		public Guid SheetGID { get { return m_Sheet.SelectedItem == null ? Guid.Empty : (Guid)((Item)m_Sheet.SelectedItem).Value; } }

		/// <summary>The measurement type as the drawing mode numbers it: 1 count, 2 length, 3 area, 4 volume.</summary>
		public int MeasurementType { get { return m_Type.SelectedItem == null ? 0 : (int)((Item)m_Type.SelectedItem).Value; } }

		/// <summary>The custom measurement chosen (Guid.Empty for none).</summary>
		public Guid CustomMeasurementGID
		{
			get
			{
				Guid g;
				return m_Custom.SelectedItem != null && Guid.TryParse(((Item)m_Custom.SelectedItem).Value.ToString(), out g) ? g : Guid.Empty;
			}
		}
	}
}
