using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ILStandardLIB;
using ILVSLib;
using exnLib;
using exnMediatorLib;

namespace exnMsrmnts2d
{
	/// <summary>
	/// Assigns a measurement to work items: its links (TblMeasurementWPs) with the work item and its
	/// unit, the formula (Func), the factor that converts the measurement's value to the work item's
	/// unit, and the value as last calculated. Add picks a work item in the selection dialog,
	/// Remove drops the focused link; formula and factor are typed in the grid. The links are edited
	/// in place and put back as they were unless the dialog closes with OK.
	/// </summary>
	public class MeasurementWPsFrm : ilForm
	{
		private readonly IProjectDomainExt m_Proj;
		private readonly Msrmnt2d m_Msrmnt;
		private readonly DataTable m_Original;
		private readonly GridControl gcWPs = new GridControl();
		private readonly GridView gvWPs = new GridView();
		private readonly PanelControl pcButtons = new PanelControl();
		private readonly SimpleButton sbAdd = new SimpleButton();
		private readonly SimpleButton sbRemove = new SimpleButton();
		private readonly SimpleButton sbOK = new SimpleButton();
		private readonly SimpleButton sbCancel = new SimpleButton();

		public MeasurementWPsFrm(Guid operationId, IProjectDomainExt proj, Msrmnt2d msrmnt) : base(operationId)
		{
			m_Proj = proj;
			m_Msrmnt = msrmnt;
			m_Original = msrmnt.TblMeasurementWPs.Copy();

			Text = string.Format("{0}: {1}", ilStandardLIB.RsrcMngr.GetStrRsrc("WorkItems"), msrmnt.MSRMNTDescr);
			Size = new Size(640, 360);
			MinimizeBox = MaximizeBox = false;

			gvWPs.Columns.AddRange(new[]
			{
				Column("WPGID", "WorkItem", 220, false, WorkItemLookup("WPDescr")),
				Column("WPGID", "WPUnit", 60, false, WorkItemLookup("WPUnit")),
				Column("Func", "Func", 140, true, null),
				Column("ConvertToWPUnit", "ConvertToWPUnit", 90, true, null),
				Column("Value", "Value", 80, false, null),
			});
			gvWPs.OptionsView.ShowGroupPanel = false;
			gcWPs.MainView = gvWPs;
			gcWPs.Dock = DockStyle.Fill;
			ilUIUtils.AssignDataSource(gcWPs, msrmnt.TblMeasurementWPs);

			pcButtons.Dock = DockStyle.Bottom;
			pcButtons.Height = 40;
			Button(sbAdd, "Add", 8).Click += sbAdd_Click;
			Button(sbRemove, "Remove", 96).Click += sbRemove_Click;
			Button(sbOK, "OK", 0).DialogResult = DialogResult.OK;
			Button(sbCancel, "Cancel", 0).DialogResult = DialogResult.Cancel;
			AcceptButton = sbOK;
			CancelButton = sbCancel;
			Controls.Add(gcWPs);
			Controls.Add(pcButtons);
			AdjustStandardButtonsPositions(sbOK, sbCancel, pcButtons.Height, true, true);
			PrepareControls(null, null, null, false);
			FormClosed += MeasurementWPsFrm_FormClosed;
		}

		private GridColumn Column(string field, string caption, int width, bool edit, RepositoryItem editor)
		{
			GridColumn c = new GridColumn { FieldName = field, Caption = ilStandardLIB.RsrcMngr.GetStrRsrc(caption), Width = width, ColumnEdit = editor, Visible = true };
			c.OptionsColumn.AllowEdit = edit;
			return c;
		}

		/// <summary>Shows, for a work item id, the given column of its row in the project's WBS.</summary>
		private RepositoryItem WorkItemLookup(string displayMember)
		{
			RepositoryItem ri = ilLIB.CreateLookupRepositoryItem(m_Proj.WBS, "WPGID", displayMember, displayMember);
			gcWPs.RepositoryItems.Add(ri);
			return ri;
		}

		private SimpleButton Button(SimpleButton b, string key, int left)
		{
			b.Text = ilStandardLIB.RsrcMngr.GetStrRsrc(key);
			b.Size = new Size(80, 26);
			b.Location = new Point(left, 7);
			pcButtons.Controls.Add(b);
			return b;
		}

		/// <summary>The focused link's row, or null.</summary>
		private DataRow FocusedLink
		{
			get
			{
				// The grid shows the table's default view: a row handle is an index in it.
				DataView view = m_Msrmnt.TblMeasurementWPs.DefaultView;
				int h = gvWPs.FocusedRowHandle;
				return h >= 0 && h < view.Count ? view[h].Row : null;
			}
		}

		/// <summary>Links the measurement to the work item chosen in the selection dialog (a work item only, once).</summary>
		private void sbAdd_Click(object sender, EventArgs e)
		{
			DataRow cur = FocusedLink;
			WBSSelectionPrms prms = new WBSSelectionPrms
			{
				SelMode = m_Proj.ProjType == (byte)enProjectType.BuildingEleMonitoring ? WBSSelMode.WBSLs : WBSSelMode.WBSWIs,
				CurWPGID = cur == null ? Guid.Empty.ToString() : cur["WPGID"].ToString(),
				MultiSelect = false,
				NoneVisible = false,
			};
			string wpGID = m_Proj.MdtrExec(ProjMdtrActions.WBSSelectDialog, prms, false) as string;
			m_Msrmnt.AddWP(wpGID, true);
		}

		private void sbRemove_Click(object sender, EventArgs e)
		{
			DataRow cur = FocusedLink;
			if (cur != null)
				cur.Delete();
		}

		/// <summary>Without OK the links are put back as they were when the dialog opened.</summary>
		private void MeasurementWPsFrm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
				return;
			DataTable links = m_Msrmnt.TblMeasurementWPs;
			links.Clear();
			foreach (DataRow r in m_Original.Rows)
				links.ImportRow(r);
		}
	}
}
