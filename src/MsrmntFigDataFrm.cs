/*
 * Shows a dialog grid of figures with one numeric value each, for a single named parameter kept in
 * each figure's "FigData" extended property as semicolon-separated name=value tokens. The OK click
 * writes the edited values back into that property. Focusing a grid row sends a highlight
 * notification for its figure and clears the one sent for the previously focused figure. Closing
 * clears the last highlight and stores the window location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ILVSLib;
using exnMsrmnts2d;
using DevExpress.XtraGrid.Columns;
using ILVSLib.Notifications;
using VectorDraw.Professional.vdPrimaries;
using exnLib;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Serialize;

namespace norriVel
{
	public class MsrmntFigDataFrm : ilFormDialog
	{
		private Msrmnt2d m_Msrmnt = null;
		private string m_ParamName = null;
		private List<FigData> m_Figdata = null;
		/// <summary>
		/// Id of the figure currently highlighted; -1 means none, and HighLightFigure ignores
		/// negative ids, so the first clear call does nothing.
		/// </summary>
		int m_FigHighlightedId = -1;

		/// <summary>
		/// Returns false only when the dialog ends with Cancel; any other result gives true. The
		/// values were already written by the OK click handler.
		/// </summary>
		public static bool EditFigureData(Msrmnt2d msrmnt, List<vdFigure> figs, string paramName)
		{
			using (MsrmntFigDataFrm frm = new MsrmntFigDataFrm(Guid.Empty, msrmnt, figs, paramName))
			{
				if (frm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
					return false;
			}
			return true;
		}

		public MsrmntFigDataFrm(Guid operationId, Msrmnt2d msrmnt, List<vdFigure> figs, string paramName):base(operationId)
		{
			InitializeComponent();
			this.AdjustStandardButtonsPositions(false, true);
			this.PrepareControls(null, null, null, false);//#DIA#

			m_Msrmnt = msrmnt;
			m_ParamName = paramName;
			Init(figs);
			this.AdjustStandardButtonsPositions(true, false);
		}

		void Init(List<vdFigure> figs)
		{
			// Every figure starts with the value its FigData holds for the parameter (0 without one).
			m_Figdata = new List<FigData>();
			foreach (vdFigure fig in figs)
				m_Figdata.Add(new FigData(fig, ilLIB.s2d(ilLIB.ReadToken(m_ParamName, fig.GetXPropStr("FigData"), ";"))));

			gvFigures.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gvFigures_FocusedRowChanged);
			// The grid binds to the FigData objects themselves, so edits in the Value column
			// change FigValue directly, and SaveValues reads it from there. The hidden Figure
			// column holds each row's figure for the focus handler.
			gcFigures.AssignDataSource(m_Figdata);
		}

		public void HighLightFigure(int figId, bool highlight)
		{
			if (figId < 0) return;

			// For figure 12 being highlighted, Data becomes "FigId=12;Highlight=True".
			SheetNotificationMessage msg = new SheetNotificationMessage()
			{
				Code = DrawingNotificationCode.FigureHighLight,
				ProjId = m_Msrmnt.Proj.ProjGID,
				SheetSpec = null,
				Data = string.Format("FigId={0};Highlight={1}", figId, highlight.ToString())
			};

			NotificationsManager.SendNotification(msg);
		}

		void gvFigures_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			// The grid's invalid row handle has no figure to highlight.
			if (e.FocusedRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
				return;//#DIA#

			vdFigure fig = (vdFigure)gvFigures.GetRowCellValue(e.FocusedRowHandle, gcFig);
			if (fig == null) return;

			// Clearing the previous figure first leaves at most one figure highlighted at a time.
			HighLightFigure(m_FigHighlightedId, false);

			HighLightFigure(fig.Id, true);
			m_FigHighlightedId = fig.Id;
		}

		void SaveValues()
		{
			foreach (FigData fd in m_Figdata)
			{
				// Every row is written; the parameter's name=value pair replaces its own in FigData
				// and the figure's other values stay.
				string s = ilLIB.WriteToken(m_ParamName, fd.Fig.GetXPropStr("FigData"), fd.FigValue.d2s(), ";");
				fd.Fig.SetXProp("FigData", s);
			}
		}

		void btnOk_Click(object sender, EventArgs e)
		{
			SaveValues();
		}

		void MsrmntFigDataFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs on every close, OK or Cancel, so no figure stays highlighted after the dialog.
			HighLightFigure(m_FigHighlightedId, false);
			this.StoreLocation();
		}

		void MsrmntFigDataFrm_Load(object sender, EventArgs e)
		{
			this.SetLocation();
		}

		private DevExpress.XtraGrid.GridControl gcFigures;
		private DevExpress.XtraGrid.Views.Grid.GridView gvFigures;
		private DevExpress.XtraGrid.Columns.GridColumn gcFigValue;
		private DevExpress.XtraGrid.Columns.GridColumn gcFig;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.gcFigures = new DevExpress.XtraGrid.GridControl();
			this.gvFigures = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gcFigValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcFig = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(this.pcDialog)).BeginInit();
			this.pcDialog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcFigures)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvFigures)).BeginInit();
			this.SuspendLayout();
			// 
			// pcDialog
			// 
			this.pcDialog.Location = new System.Drawing.Point(0, 262);
			this.pcDialog.Size = new System.Drawing.Size(128, 43);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(15, 6);
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(41, 8);
			// 
			// ttcCommon
			// 
			this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.ttcCommon.Appearance.Options.UseFont = true;
			// 
			// gcFigures
			// 
			this.gcFigures.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gcFigures.Location = new System.Drawing.Point(0, 0);
			this.gcFigures.MainView = this.gvFigures;
			this.gcFigures.Name = "gcFigures";
			this.gcFigures.Size = new System.Drawing.Size(128, 262);
			this.gcFigures.TabIndex = 11;
			this.gcFigures.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gvFigures});
			// 
			// gvFigures
			// 
			this.gvFigures.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.gcFigValue,
			this.gcFig});
			this.gvFigures.GridControl = this.gcFigures;
			this.gvFigures.Name = "gvFigures";
			this.gvFigures.OptionsView.ShowGroupPanel = false;
			// 
			// gcFigValue
			// 
			this.gcFigValue.Caption = "Value";
			this.gcFigValue.FieldName = "FigValue";
			this.gcFigValue.Name = "gcFigValue";
			this.gcFigValue.Visible = true;
			this.gcFigValue.VisibleIndex = 0;
			this.gcFigValue.Width = 149;
			// 
			// gcFig
			// 
			this.gcFig.Caption = "Figure";
			this.gcFig.FieldName = "Fig";
			this.gcFig.Name = "gcFig";
			// 
			// MsrmntFigDataFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(128, 305);
			this.Controls.Add(this.gcFigures);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MsrmntFigDataFrm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MsrmntFigDataFrm_FormClosing);
			this.Load += new System.EventHandler(this.MsrmntFigDataFrm_Load);
			this.Controls.SetChildIndex(this.pcDialog, 0);
			this.Controls.SetChildIndex(this.gcFigures, 0);
			((System.ComponentModel.ISupportInitialize)(this.pcDialog)).EndInit();
			this.pcDialog.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gcFigures)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvFigures)).EndInit();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Grid row for one figure: the figure and the parameter value being edited for it.
	/// </summary>
	public class FigData
	{
		public FigData(vdFigure fig, double val)
		{
			this.Fig = fig;
			this.FigValue = val;
		}

		public vdFigure Fig { get; set; }
		public double FigValue { get; set; }
	}
}
