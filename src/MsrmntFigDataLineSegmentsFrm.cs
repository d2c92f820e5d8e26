/*
 * Edits per-segment "Length" values of a line or polyline figure in a grid. FigureSegments reads
 * the values from the figure's "FigData" property into SegmentData rows and, on OK, joins them
 * back into that property. While the dialog is open, a document draw handler draws a small cross
 * at each end of the focused segment. Focusing another row invalidates and redraws the figure so
 * the crosses move. EditFigureData attaches the handler before showing the dialog and detaches it
 * in a finally block, then redraws once more so the crosses disappear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using VectorDraw.Professional;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Render;
using VectorDraw.Geometry;
using exnMsrmnts2d;
using exnLib;
using ILVSLib;
using exnMsrmntsBaseUI;
using DevExpress.XtraGrid.Columns;
using System.Drawing;

namespace norriVel
{
	public class MsrmntFigDataLineSegmentsFrm : ilFormDialog
	{
		vdFigure m_Fig = null;
		gPoint[] m_Points = null;
		/// <summary>
		/// One-based number of the focused segment; 0 means none, and the draw handler then draws
		/// nothing.
		/// </summary>
		int m_CurrentSegment = 0;
		DocCtrl m_DocCtrl = null;
		FigureSegments m_FigureSegments = null;
		Msrmnt2d m_Msrmnt = null;

		public bool UpdateData { get; set; }

		public static bool EditFigureData(Msrmnt2d msrmnt, DocCtrl docCtrl, vdFigure fig)
		{
			using (MsrmntFigDataLineSegmentsFrm frm = new MsrmntFigDataLineSegmentsFrm(Guid.Empty, msrmnt, docCtrl, fig))
			{
				try
				{
					// Pushing false keeps entity draw events unfrozen while the dialog is open, so
					// OnDrawFigure reaches the handler; Pop restores the earlier state.
					fig.Document.FreezeEntityDrawEvents.Push(false);
					fig.Document.OnDrawFigure += new vdDocument.FigureDrawEventHandler(frm.mDocument_OnDrawFigure);
					// Also returns false when OK left the FigData text unchanged, because
					// UpdateData holds SetSegmentsData's result.
					if (frm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel || !frm.UpdateData)
						return false;
				}
				finally
				{
					fig.Document.FreezeEntityDrawEvents.Pop();
					// A new delegate for the same target and method compares equal, so this
					// removes the handler added above.
					fig.Document.OnDrawFigure -= new vdDocument.FigureDrawEventHandler(frm.mDocument_OnDrawFigure);
					// Redraws with the handler already detached, which wipes the crosses from the
					// view.
					frm.UpdatePolycross();
				}
			}
			return true;
		}

		public MsrmntFigDataLineSegmentsFrm(Guid operationId, Msrmnt2d msrmnt, DocCtrl docCtrl, vdFigure fig):base(operationId)
		{
			InitializeComponent();

			this.AdjustStandardButtonsPositions(false, true);
			// Without a DocCtrl the figure, points and segments stay unset; the draw handler and
			// UpdatePolycross then return early.
			if (docCtrl == null) return;

			this.PrepareControls(null, null, null, false);//#DIA#

			this.m_DocCtrl = docCtrl;
			m_Msrmnt = msrmnt;

			this.StartPosition = FormStartPosition.Manual;
			// Places the dialog at a screen point taken from the drawing control's position.
			Point p = docCtrl.vdfcDoc.PointToScreen(new Point(docCtrl.vdfcDoc.Left, docCtrl.vdfcDoc.Top));
			this.Location = new Point(p.X, p.Y);

			this.m_Fig = fig;
			Init();
		}

		void Init()
		{
			gvLineSegments.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gvLineSegments_FocusedRowChanged);

			m_FigureSegments = new FigureSegments(m_Fig, m_DocCtrl.OperationId, m_DocCtrl.Proj);
			gcLineSegments.AssignDataSource(m_FigureSegments.Segments);

			m_CurrentSegment = 1;

			// Any figure that is not a vdLine is handled as a vdPolyline. Segment k runs from
			// m_Points[k-1] to m_Points[k], so a line has a single segment.
			if (m_Fig is vdLine)
			{
				vdLine l = m_Fig as vdLine;
				m_Points = new gPoint[2];
				m_Points[0] = l.StartPoint;
				m_Points[1] = l.EndPoint;
			}
			else
			{
				vdPolyline p = m_Fig as vdPolyline;
				m_Points = new gPoint[p.VertexList.Count];
				for (int i = 0; i < p.VertexList.Count; i++)
					m_Points[i] = new gPoint(p.VertexList[i].VertexPoint);
			}
		}

		void gvLineSegments_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			if (e.FocusedRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
				return;//#DIA#

			m_CurrentSegment = (int)gvLineSegments.GetRowCellValue(e.FocusedRowHandle, gcSegmentNo);
			UpdatePolycross();
		}

		void DrawCross(object sender, vdRender render, gPoint point)
		{
			// Half-length of each arm is the grip size in pixels times the size of one pixel in
			// drawing units. The centre goes to view space, is offset along the screen axes and is
			// brought back to world space. This keeps the cross upright on screen at a fixed pixel
			// size at any zoom.
			double rsize = render.GlobalProperties.GripSize * render.PixelSize;
			gPoint p = render.CurrentMatrix.Transform(point);
			gPoint p1 = new gPoint(p.x, p.y + rsize, p.z);
			gPoint p2 = new gPoint(p.x, p.y - rsize, p.z);
			gPoint p3 = new gPoint(p.x + rsize, p.y, p.z);
			gPoint p4 = new gPoint(p.x - rsize, p.y, p.z);

			p1 = render.View2Worldmatrix.Transform(p1);
			p3 = render.View2Worldmatrix.Transform(p3);
			p2 = render.View2Worldmatrix.Transform(p2);
			p4 = render.View2Worldmatrix.Transform(p4);

			render.DrawLine(sender, p1, p2);
			render.DrawLine(sender, p3, p4);
		}

		/// <summary>
		/// Returns the index of the end point of the current segment. For a closed polyline with 4
		/// vertices, segment 4 ends at index 0, back at the first vertex; otherwise segment k ends
		/// at index k.
		/// </summary>
		int GetNextPoint()
		{
			vdPolyline p = m_Fig as vdPolyline;
			if (p != null && p.Flag == Constants.VdConstPlineFlag.PlFlagCLOSE && m_CurrentSegment == p.VertexList.Count)
				return 0;
			else
				return m_CurrentSegment;
		}

		public void mDocument_OnDrawFigure(object sender, vdRender render, ref bool cancel)
		{
			if (m_Points == null) return;
			// The crosses are drawn only while the edited figure is drawn.
			if (sender != m_Fig) return;
			if (m_CurrentSegment == 0) return;

			DrawCross(sender, render, m_Points[m_CurrentSegment - 1]);
			DrawCross(sender, render, m_Points[GetNextPoint()]);
		}

		public void UpdatePolycross()
		{
			if (m_Fig == null) return;
			// The bounding box is widened by twice the cross arm length, so arms that reach past
			// the figure are repainted as well.
			m_Fig.Document.Invalidate(m_Fig.BoundingBox, m_Fig.Document.GlobalRenderProperties.GripSize * m_Fig.Document.ActiveRender.PixelSize * 2);
			m_Fig.Document.ActionDrawFigure(m_Fig, false);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			UpdateData = m_FigureSegments.SetSegmentsData();
		}

		private DevExpress.XtraGrid.GridControl gcLineSegments;
		private DevExpress.XtraGrid.Views.Grid.GridView gvLineSegments;
		private DevExpress.XtraGrid.Columns.GridColumn gcSegmentNo;
		private DevExpress.XtraGrid.Columns.GridColumn gcSegmentVal;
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
			this.gcLineSegments = new DevExpress.XtraGrid.GridControl();
			this.gvLineSegments = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gcSegmentNo = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcSegmentVal = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(this.pcDialog)).BeginInit();
			this.pcDialog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcLineSegments)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvLineSegments)).BeginInit();
			this.SuspendLayout();
			// 
			// pcDialog
			// 
			this.pcDialog.Location = new System.Drawing.Point(0, 219);
			this.pcDialog.Size = new System.Drawing.Size(184, 43);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(-261, 8);
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(-180, 8);
			// 
			// gcLineSegments
			// 
			this.gcLineSegments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gcLineSegments.Location = new System.Drawing.Point(0, 0);
			this.gcLineSegments.MainView = this.gvLineSegments;
			this.gcLineSegments.Name = "gcLineSegments";
			this.gcLineSegments.Size = new System.Drawing.Size(184, 219);
			this.gcLineSegments.TabIndex = 10;
			this.gcLineSegments.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gvLineSegments});
			// 
			// gvLineSegments
			// 
			this.gvLineSegments.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.gcSegmentNo,
			this.gcSegmentVal});
			this.gvLineSegments.GridControl = this.gcLineSegments;
			this.gvLineSegments.Name = "gvLineSegments";
			this.gvLineSegments.OptionsView.ShowGroupPanel = false;
			// 
			// gcSegmentNo
			// 
			this.gcSegmentNo.Caption = "No";
			this.gcSegmentNo.FieldName = "SegmentNo";
			this.gcSegmentNo.Name = "gcSegmentNo";
			this.gcSegmentNo.OptionsColumn.AllowEdit = false;
			this.gcSegmentNo.OptionsColumn.AllowFocus = false;
			this.gcSegmentNo.Visible = true;
			this.gcSegmentNo.VisibleIndex = 0;
			this.gcSegmentNo.Width = 44;
			// 
			// gcSegmentVal
			// 
			this.gcSegmentVal.Caption = "Value";
			this.gcSegmentVal.FieldName = "SegmentVal";
			this.gcSegmentVal.Name = "gcSegmentVal";
			this.gcSegmentVal.Visible = true;
			this.gcSegmentVal.VisibleIndex = 1;
			this.gcSegmentVal.Width = 149;
			// 
			// MsrmntFigDataLineSegmentsFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(184, 262);
			this.Controls.Add(this.gcLineSegments);
			this.Name = "MsrmntFigDataLineSegmentsFrm";
			this.Text = "Length";
			this.Controls.SetChildIndex(this.pcDialog, 0);
			this.Controls.SetChildIndex(this.gcLineSegments, 0);
			((System.ComponentModel.ISupportInitialize)(this.pcDialog)).EndInit();
			this.pcDialog.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gcLineSegments)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvLineSegments)).EndInit();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Converts between the figure's "FigData" Length token and the list of segment rows bound to
	/// the grid.
	/// </summary>
	public class FigureSegments
	{
		vdFigure m_Fig = null;
		IProjectDomainExt m_Proj = null;
		Guid m_OperationId = Guid.Empty;

		public FigureSegments(vdFigure fig, Guid operationId, IProjectDomainExt proj)
		{
			this.m_OperationId = operationId;
			this.m_Fig = fig;
			this.m_Proj = proj;

			GetSegmentsData();
		}

		public List<SegmentData> Segments { get; set; }

		/// <summary>
		/// A line gets one row holding the whole Length value. A polyline gets one row per string
		/// returned by GetFigureData, numbered from 1.
		/// </summary>
		void GetSegmentsData()
		{
			Segments = new List<SegmentData>();

			string data = m_Fig.XPropValStr("FigData");
			data = ilLIB.ReadToken("Length", data, ";");
			if (m_Fig is vdLine)
				Segments.Add(new SegmentData(1, data.s2d()));
			else
			{
				vdPolyline p = m_Fig as vdPolyline;
				string figData = null;
				bool useLength = true;
				string[] dataArr = p.GetFigureData(ref figData, ref useLength);
				for (int i = 0; i < dataArr.Length; i++)
					Segments.Add(new SegmentData(i + 1, dataArr[i].s2d()));
			}
		}

		/// <summary>
		/// Values 2.5 and 3 give "Length=2.5/3", subject to how ToStr formats numbers. The whole
		/// FigData text is replaced by this single token. The return value is true only when the
		/// new text differs from the old, ignoring case.
		/// </summary>
		public bool SetSegmentsData()
		{
			string s = "";
			foreach (SegmentData seg in Segments)
				s += s == "" ? seg.SegmentVal.ToStr() : "/" + seg.SegmentVal.ToStr();

			s = string.Format("{0}={1}", "Length", s);
			bool sChanged = string.Compare(s, m_Fig.GetXPropStr("FigData"), true) != 0;

			m_Fig.SetXProp("FigData", s);
			return sChanged;
		}
	}

	/// <summary>
	/// Grid row for one segment: its one-based number and the value being edited.
	/// </summary>
	public class SegmentData
	{
		public SegmentData(int no, double val)
		{
			this.SegmentNo = no;
			this.SegmentVal = val;
		}

		public int SegmentNo { get; set; }
		public double SegmentVal { get; set; }
	}
}
