using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using bririzoDrawings;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using exnMsrmnts2d;
using exnMsrmntsBase;
using HostServices;
using ILStandardLIB;
using ILVSLib;

namespace exnLib
{
	/// <summary>
	/// A job on the measurements selected in a tree panel. The base job (DoExecute) edits them all at
	/// once: the category, colour and comments the user sets in a dialog are given to each of them.
	/// </summary>
	public class TreeAction
	{
		protected IProjectDomainExt m_Proj;
		protected TreeList m_TreeList;

		public TreeAction(IProjectDomainExt proj, TreeList treeList)
		{
			m_Proj = proj;
			m_TreeList = treeList;
		}

		/// <summary>The node's type as text ("" when it has none).</summary>
		public string ObjType(TreeListNode node, TreeListColumn nodeTypeClmn)
		{
			return node == null ? "" : ilLIB.o2s(node.GetValue(nodeTypeClmn));
		}

		/// <summary>Takes the sheets of the measurements for the job; UnlockSheets gives them back.</summary>
		protected SheetsOperations LoadSheets(List<MsrmntActionInfo> msrmnts)
		{
			return new SheetsOperations(m_Proj, msrmnts);
		}

		/// <summary>
		/// Asks for the values to give the measurements and gives them to each (saving it, and colouring
		/// its layer in its sheet). Returns the messages of those that could not be changed, which are
		/// also shown.
		/// </summary>
		public List<string> DoExecute(List<MsrmntActionInfo> msrmnts)
		{
			List<string> errors = new List<string>();
			if (msrmnts.Count == 0)
				return errors;
			using (MsrmntsEditFrm frm = new MsrmntsEditFrm(m_Proj, msrmnts.Count))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return errors;
				errors = Execute(msrmnts, frm.CategId, frm.NewColor, frm.Comments);
			}
			if (errors.Count > 0)
				ilLIB.MsgBox(string.Join(Environment.NewLine, errors));
			return errors;
		}

		/// <summary>Gives each measurement the values that are not null; returns the errors.</summary>
		internal List<string> Execute(List<MsrmntActionInfo> msrmnts, Guid? categId, Color? color, string comments)
		{
			List<string> errors = new List<string>();
			SheetsOperations so = null;
			try
			{
				so = LoadSheets(msrmnts);
				foreach (MsrmntActionInfo item in msrmnts)
				{
					SheetOperationRes sheet = so.GetEditableSheet(item.SheetId);
					if (sheet.SheetOpRes != SheetOpRes.NoError)
					{
						errors.Add(sheet.GetSheetOpResMsg() + " (" + item.MsrmntDescr + ")");
						continue;
					}
					Msrmnt2d m = MsrmntBase.LoadMeasurement(m_Proj.OperationId, m_Proj, item.MsrmntId, MsrmntClassType.Measurement2d, sheet.Document) as Msrmnt2d;
					if (categId.HasValue)
						m.MSRMNTMCGID = categId.Value;
					if (comments != null)
						m.MSRMNTComments = comments;
					if (color.HasValue)
					{
						m.MSRMNTColor = color.Value.ToArgb();
						if (m.MSRMNTLayer != null)
							m.AddMSRMNTLayer();
					}
					m.Save(new MsrmntSaveParams { NotifyAfterSave = true, SaveMeasurementDoc = color.HasValue });
				}
			}
			finally
			{
				if (so != null)
					so.UnlockSheets();
			}
			return errors;
		}
	}

	/// <summary>The values to give several measurements at once; a value whose box is not ticked stays as it is.</summary>
	public class MsrmntsEditFrm : ILVSLib.ilFormDialog
	{
		private readonly CheckBox m_chkCateg = new CheckBox { Text = "Category", Left = 12, Top = 14, Width = 100 };
		private readonly ComboBox m_cbCateg = new ComboBox { Left = 120, Top = 12, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly CheckBox m_chkColor = new CheckBox { Text = "Colour", Left = 12, Top = 44, Width = 100 };
		private readonly Button m_btnColor = new Button { Left = 120, Top = 40, Width = 60, BackColor = Color.Red };
		private readonly CheckBox m_chkComments = new CheckBox { Text = "Comments", Left = 12, Top = 74, Width = 100 };
		private readonly TextBox m_txtComments = new TextBox { Left = 120, Top = 72, Width = 220 };

		public MsrmntsEditFrm(IProjectDomainExt proj, int count) : base(proj.OperationId)
		{
			Text = ilStandardLIB.RsrcMngr.GetStrRsrc("EditMeasurements") + " (" + count + ")";
			ClientSize = new Size(360, 150);
			pcDialog.Height = 40;
			m_cbCateg.DisplayMember = "MCDescr";
			m_cbCateg.ValueMember = "MCGID";
			m_cbCateg.DataSource = proj.Categories;
			m_cbCateg.SelectedIndexChanged += (s, e) => m_chkCateg.Checked = true;
			m_txtComments.TextChanged += (s, e) => m_chkComments.Checked = true;
			m_btnColor.Click += (s, e) =>
			{
				using (ColorDialog cd = new ColorDialog { Color = m_btnColor.BackColor })
					if (cd.ShowDialog(this) == DialogResult.OK)
					{
						m_btnColor.BackColor = cd.Color;
						m_chkColor.Checked = true;
					}
			};
			Controls.AddRange(new Control[] { m_chkCateg, m_cbCateg, m_chkColor, m_btnColor, m_chkComments, m_txtComments });
			Load += (s, e) =>
			{
				m_chkCateg.Checked = m_chkComments.Checked = false;
				AdjustStandardButtonsPositions(false, true);
			};
		}

		public Guid? CategId
		{
			get { return m_chkCateg.Checked && m_cbCateg.SelectedValue is Guid ? (Guid)m_cbCateg.SelectedValue : (Guid?)null; }
		}

		public Color? NewColor
		{
			get { return m_chkColor.Checked ? m_btnColor.BackColor : (Color?)null; }
		}

		public string Comments
		{
			get { return m_chkComments.Checked ? m_txtComments.Text : null; }
		}
	}
}
