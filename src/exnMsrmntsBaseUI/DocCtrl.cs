using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBase;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using vdControls;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using static ILStandardLIB.ilStandardLIB;

namespace exnMsrmntsBaseUI
{
	/// <summary>
	/// A sheet open in the drawing mode: its drawing (the sheet's .vdml file) in a VectorDraw control,
	/// the drawing toolbar and the context menus (bmDoc). The operation mode registers the items it
	/// handles (OperationModeBase.Buttons); their clicks come to HandleOperationModeButton_ItemClick,
	/// which runs the registered handler. Changes are undone through m_ActionsList and saved back to
	/// the file by SaveDoc (never for a read-only sheet).
	/// </summary>
	public class DocCtrl : ilUserControl, INotificationClient
	{
		private readonly string m_FileName;
		private bool m_AuxAction;
		private int m_Busy;
		// the items a read-only sheet still offers (they change no data)
		private readonly List<BarItem> m_ViewItems;

		public vdFramedControl vdfcDoc;
		public BarManager bmDoc;
		public PopupMenu ppRightClick;
		public PopupMenu ppCustomMeasurements;
		/// <summary>The sheet's undo list.</summary>
		public ActionsList m_ActionsList = new ActionsList();

		public BarButtonItem bbiCount, bbiLinear, bbiArea, bbiVolume, bbiExtraMeasurement;
		public BarButtonItem bbiMeasurementRegion, bbiDefineRegion;
		public BarSubItem bbiDrawRegions, bbiTableV1__Msrmnts2dTables, bbiAnnotations, bbiRotate, bbiMsrmntFigure_CopyMove;
		public BarButtonItem bbiNote__Add, bbiLabelFigures, bbiClearLabels, bbiMeasurementsAnalysis;
		public BarButtonItem bbiDeleteX__Selected, bbiDuplicate__Selection, bbiMove__Selection;
		public BarButtonItem bbiRotate__Selection, bbiRotate_Anticlockwise90, bbiRotate_Clockwise90, bbiMirrorHorizontally, bbiMirrorVertically;
		public BarButtonItem bbiUndo, bbiTerminateJob, bbiDrawingArc, bbiRebarTables, bbiExportTableToXls;
		public BarButtonItem bbiEditMeasurement, bbiFigData, bbiAddNodeToPolyline, bbiDeleteNodeFromPolyline;
		public BarButtonItem bbiMoveFigure, bbiCopyFigure, bbiMoveFigureSide, bbiCopyFigureSide, bbiSplitMsrmntFigures;
		public BarButtonItem bbiChangeDirection__Polyline, bbiChangeOffsetSide__Polyline, bbiEditNote, bbiEditHyperlink, bbiHyperlink;
		public BarButtonItem bbiFigLayerNonVis, bbiFigLayerVisOnly, bbiShowAllLayers, bbiSplitterHor__Table, bbiRebuildTable, bbiDisableOsnaps;

		/// <summary>
		/// Opens the sheet's drawing file (fileName) for the sheet sheetGID of the project. The sheet is
		/// read-only when readOnly is set or the project does not let its drawing objects be edited.
		/// </summary>
		public DocCtrl(IProjectDomainExt proj, Guid sheetGID, string fileName, bool readOnly)
		{
			Proj = proj;
			OperationId = proj.OperationId;
			SheetGID = sheetGID.ToString();
			m_FileName = fileName;
			Guid drawingGID;
			DataRowDrawing(out drawingGID);
			FrmIsReadOnly = readOnly || proj.Services.GetObjectMode(DataItem.DrawingObject, proj.Services.DocCode(proj.ProjGID, drawingGID, sheetGID)) != ObjectUseMode.ForEdit;

			vdfcDoc = new vdFramedControl { Dock = DockStyle.Fill };
			Controls.Add(vdfcDoc);
			if (!vdDoc.Open(fileName))
				throw new ArgumentException("The sheet drawing can't be read: " + fileName);
			vdDoc.SetSheet(proj, sheetGID);
			BuildBars();
			m_ViewItems = new List<BarItem> { bbiFigLayerNonVis, bbiFigLayerVisOnly, bbiShowAllLayers, bbiHyperlink, bbiMeasurementsAnalysis, bbiDrawRegions };
			NotificationsManager.Register(this);
		}

		private void DataRowDrawing(out Guid drawingGID)
		{
			System.Data.DataRow[] s = Proj.Sheets.Select(string.Format("SheetGID = '{0}'", SheetGID));
			drawingGID = s.Length == 1 && s[0]["DRNGDrawingGID"] is Guid ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty;
		}

		public IProjectDomainExt Proj { get; private set; }

		/// <summary>The sheet's GID ("D" format).</summary>
		public string SheetGID { get; private set; }

		public vdDocument vdDoc
		{
			get { return vdfcDoc.BaseControl.ActiveDocument; }
		}

		/// <summary>The document's active layer (the layer new figures go on).</summary>
		public vdLayer DocAL
		{
			get { return vdDoc.ActiveLayer; }
		}

		/// <summary>The operation mode that runs the toolbar (set by the mode when it is made).</summary>
		public OperationModeBase OperationMode { get; set; }

		/// <summary>The user who has the sheet open.</summary>
		public object UserEditingSheet
		{
			get { return Environment.UserName; }
		}

		#region bars
		private BarButtonItem Item(string name, string caption, BarButtonStyle style = BarButtonStyle.Default)
		{
			return new BarButtonItem(bmDoc, caption) { Name = name, ButtonStyle = style };
		}

		private BarSubItem Sub(string name, string caption, params BarItem[] items)
		{
			BarSubItem bi = new BarSubItem { Name = name, Caption = caption };
			bmDoc.Items.Add(bi);
			foreach (BarItem i in items)
				bi.ItemLinks.Add(i);
			return bi;
		}

		private void BuildBars()
		{
			bmDoc = new BarManager();
			bmDoc.BeginInit();
			bmDoc.Categories.Add(new BarManagerCategory("Assigned", Guid.NewGuid()));
			bmDoc.Categories.Add(new BarManagerCategory("DrawingPolyline", Guid.NewGuid()));
			bbiCount = Item("bbiCount", "Count");
			bbiLinear = Item("bbiLinear", "Length");
			bbiArea = Item("bbiArea", "Area");
			bbiVolume = Item("bbiVolume", "Volume");
			bbiExtraMeasurement = Item("bbiExtraMeasurement", "Custom measurement");
			bbiMeasurementRegion = Item("bbiMeasurementRegion", "Measured region");
			bbiDefineRegion = Item("bbiDefineRegion", "Define region");
			bbiDrawRegions = Sub("bbiDrawRegions", "Area breakdown");
			bbiNote__Add = Item("bbiNote__Add", "Add note");
			bbiLabelFigures = Item("bbiLabelFigures", "Label figures");
			bbiClearLabels = Item("bbiClearLabels", "Clear labels");
			bbiAnnotations = Sub("bbiAnnotations", "Annotations", bbiNote__Add, bbiLabelFigures, bbiClearLabels);
			bbiTableV1__Msrmnts2dTables = Sub("bbiTableV1__Msrmnts2dTables", "2D table");
			bbiMeasurementsAnalysis = Item("bbiMeasurementsAnalysis", "Analysis");
			bbiDeleteX__Selected = Item("bbiDeleteX__Selected", "Delete");
			bbiDuplicate__Selection = Item("bbiDuplicate__Selection", "Duplicate");
			bbiMove__Selection = Item("bbiMove__Selection", "Move");
			bbiRotate__Selection = Item("bbiRotate__Selection", "Rotate");
			bbiRotate_Anticlockwise90 = Item("bbiRotate_Anticlockwise90", "Rotate 90° anticlockwise");
			bbiRotate_Clockwise90 = Item("bbiRotate_Clockwise90", "Rotate 90° clockwise");
			bbiRotate = Sub("bbiRotate", "Rotate", bbiRotate__Selection, bbiRotate_Anticlockwise90, bbiRotate_Clockwise90);
			bbiMirrorHorizontally = Item("bbiMirrorHorizontally", "Mirror horizontally");
			bbiMirrorVertically = Item("bbiMirrorVertically", "Mirror vertically");
			bbiUndo = Item("bbiUndo", "Undo");
			bbiTerminateJob = Item("bbiTerminateJob", "Terminate");
			bbiDrawingArc = Item("bbiDrawingArc", "Arc", BarButtonStyle.Check);
			bbiRebarTables = Item("bbiRebarTables", "Rebar tables");
			bbiExportTableToXls = Item("bbiExportTableToXls", "Export table");

			bbiEditMeasurement = Item("bbiEditMeasurement", "Edit measurement");
			bbiFigData = Item("bbiFigData", "Figure data");
			bbiAddNodeToPolyline = Item("bbiAddNodeToPolyline", "Add node");
			bbiDeleteNodeFromPolyline = Item("bbiDeleteNodeFromPolyline", "Delete node");
			bbiMoveFigure = Item("bbiMoveFigure", "Move figure");
			bbiCopyFigure = Item("bbiCopyFigure", "Copy figure");
			bbiMoveFigureSide = Item("bbiMoveFigureSide", "Move side");
			bbiCopyFigureSide = Item("bbiCopyFigureSide", "Copy side");
			bbiMsrmntFigure_CopyMove = Sub("bbiMsrmntFigure_CopyMove", "Move / copy", bbiMoveFigure, bbiCopyFigure, bbiMoveFigureSide, bbiCopyFigureSide);
			bbiSplitMsrmntFigures = Item("bbiSplitMsrmntFigures", "Split figures");
			bbiChangeDirection__Polyline = Item("bbiChangeDirection__Polyline", "Change direction");
			bbiChangeOffsetSide__Polyline = Item("bbiChangeOffsetSide__Polyline", "Change offset side");
			bbiEditNote = Item("bbiEditNote", "Edit note");
			bbiEditHyperlink = Item("bbiEditHyperlink", "Edit hyperlink");
			bbiHyperlink = Item("bbiHyperlink", "");
			bbiFigLayerNonVis = Item("bbiFigLayerNonVis", "Hide layer");
			bbiFigLayerVisOnly = Item("bbiFigLayerVisOnly", "Show this layer only");
			bbiShowAllLayers = Item("bbiShowAllLayers", "Show all layers");
			bbiSplitterHor__Table = Item("bbiSplitterHor__Table", "Split table");
			bbiRebuildTable = Item("bbiRebuildTable", "Rebuild table");
			bbiDisableOsnaps = Item("bbiDisableOsnaps", "Disable object snaps", BarButtonStyle.Check);

			Bar bar = new Bar { BarName = "Tools", Text = "Tools", DockStyle = BarDockStyle.Top };
			BarItem[] tools = { bbiCount, bbiLinear, bbiArea, bbiVolume, bbiExtraMeasurement, bbiMeasurementRegion, bbiDefineRegion, bbiDrawRegions,
				bbiAnnotations, bbiTableV1__Msrmnts2dTables, bbiMeasurementsAnalysis, bbiDeleteX__Selected, bbiDuplicate__Selection, bbiMove__Selection,
				bbiRotate, bbiMirrorHorizontally, bbiMirrorVertically, bbiUndo, bbiTerminateJob, bbiDrawingArc, bbiRebarTables, bbiExportTableToXls };
			BarItem[] groupStarts = { bbiMeasurementRegion, bbiAnnotations, bbiDeleteX__Selected, bbiUndo };
			foreach (BarItem bi in tools)
				bar.ItemLinks.Add(bi, groupStarts.Contains(bi));
			bmDoc.Bars.Add(bar);

			ppRightClick = new PopupMenu { Manager = bmDoc };
			BarItem[] menu = { bbiEditMeasurement, bbiFigData, bbiAddNodeToPolyline, bbiDeleteNodeFromPolyline, bbiMsrmntFigure_CopyMove, bbiSplitMsrmntFigures,
				bbiChangeDirection__Polyline, bbiChangeOffsetSide__Polyline, bbiEditNote, bbiEditHyperlink, bbiHyperlink, bbiFigLayerNonVis, bbiFigLayerVisOnly,
				bbiShowAllLayers, bbiSplitterHor__Table, bbiRebuildTable, bbiDrawingArc, bbiUndo, bbiTerminateJob, bbiDisableOsnaps };
			BarItem[] menuGroups = { bbiFigLayerNonVis, bbiSplitterHor__Table, bbiDrawingArc };
			foreach (BarItem bi in menu)
				ppRightClick.ItemLinks.Add(bi, menuGroups.Contains(bi));
			ppCustomMeasurements = new PopupMenu { Manager = bmDoc };
			bbiExtraMeasurement.ItemClick += (s, e) => ppCustomMeasurements.ShowPopup(Control.MousePosition);
			bmDoc.Form = this;
			bmDoc.EndInit();
		}
		#endregion bars

		#region toolbar
		/// <summary>Runs the handler the operation mode registered for the clicked item; the other items wait meanwhile.</summary>
		public void HandleOperationModeButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			ItemClickEventHandler handler;
			if (OperationMode == null || !OperationMode.Buttons.TryGetValue(e.Item, out handler) || handler == null)
				return;
			m_Busy++;
			try
			{
				SetButtons();
				handler(sender, e);
			}
			finally
			{
				m_Busy--;
				if (!IsDisposed)
					SetButtons();
			}
		}

		public void bbiRotate__Selection_ItemClick(object sender, ItemClickEventArgs e)
		{
			OperationMode.RotateSelection();
		}

		public void bbiRotate_90_ItemClick(object sender, ItemClickEventArgs e)
		{
			OperationMode.Rotate90(e.Item == bbiRotate_Clockwise90);
		}

		public void bbiMirror_ItemClick(object sender, ItemClickEventArgs e)
		{
			OperationMode.Mirror(e.Item == bbiMirrorHorizontally);
		}

		/// <summary>
		/// Enables the mode's items: none while a job runs (but Terminate, and Arc while points are
		/// taken), only the viewing ones on a read-only sheet; then the mode adds its own conditions.
		/// </summary>
		public void SetButtons()
		{
			if (OperationMode == null)
				return;
			bool busy = m_Busy > 0 || m_AuxAction || vdDoc.InAction() || OperationMode.Recording;
			BarManagerCategory assigned = bmDoc.Categories["Assigned"];
			foreach (BarItem bi in bmDoc.Items)
				if (bi.Category == assigned)
					bi.Enabled = !busy && (!FrmIsReadOnly || m_ViewItems.Contains(bi));
			bbiTerminateJob.Enabled = busy;
			bbiDrawingArc.Enabled = vdDoc.InAction();
			bbiUndo.Enabled = !busy && !FrmIsReadOnly && m_ActionsList.HasItems;
			OperationMode.EnableButtons(DrawingOperationMode.DrawingGUI, !FrmIsReadOnly);
		}

		/// <summary>Marks an auxiliary job (a region, a note's point, a move) as running or done.</summary>
		public void SetAuxAction(bool on)
		{
			m_AuxAction = on;
			SetButtons();
		}

		/// <summary>Shows a prompt for the running job.</summary>
		public void SetToolTip(string text)
		{
			vdDoc.ToolTipText = text;
		}

		public void ResetToolTip()
		{
			vdDoc.ToolTipText = "";
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			SetButtons();
		}
		#endregion toolbar

		#region document
		/// <summary>Repaints the drawing; zoomExtents shows all of it first.</summary>
		public void DocDraw(bool zoomExtents)
		{
			if (zoomExtents)
				vdDoc.ZoomExtents();
			vdDoc.Redraw(true);
		}

		/// <summary>Writes the drawing back to the sheet's file (not for a read-only sheet).</summary>
		public void SaveDoc()
		{
			if (!FrmIsReadOnly)
				vdDoc.SaveAs(m_FileName);
		}

		/// <summary>New figures go on the layer (layer "0" for null); a hidden layer is shown.</summary>
		public void SetActiveLayer(vdLayer layer)
		{
			if (layer == null)
				layer = vdDoc.Layer0();
			if (layer.Frozen)
				layer.SetFrozen(false, true, false);
			vdDoc.ActiveLayer = layer;
		}

		/// <summary>Shows the layers of the listed measurements (GIDs separated by ',' or ';') and hides the other measurements' layers; the trees are told.</summary>
		public void ShowMeasurements(string msrmntIds)
		{
			HashSet<Guid> show = new HashSet<Guid>((msrmntIds ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => ilLIB.GetGuid(s.Trim())));
			foreach (vdLayer l in vdDoc.Layers)
				if (l.IsMeasurementLayer())
				{
					bool hide = !show.Contains(ilLIB.GetGuid(l.MeasurementGID()));
					if (hide && vdDoc.ActiveLayer == l)
						vdDoc.ActiveLayer = vdDoc.Layer0();
					l.Frozen = hide;
					if (OperationMode != null)
						OperationMode.SendVisibility(l.MeasurementGID(), !hide);
				}
			vdDoc.Redraw(true);
		}

		/// <summary>Shows or hides a measurement's layer (the trees are told); false when the sheet has no layer of it.</summary>
		public bool SetLayerVisibility(string msrmntId, bool visible)
		{
			vdLayer l = vdDoc.GetMeasurementLayer(msrmntId);
			if (l == null)
				return false;
			if (!visible && vdDoc.ActiveLayer == l)
				vdDoc.ActiveLayer = vdDoc.Layer0();
			l.SetFrozen(!visible, true, false);
			if (OperationMode != null)
				OperationMode.SendVisibility(msrmntId, visible);
			return true;
		}

		private Msrmnt2d LoadMsrmnt(Guid msrmntId)
		{
			if (Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", msrmntId)).Length != 1)
				return null;
			Msrmnt2d m = MsrmntBase.LoadMeasurement(OperationId, Proj, msrmntId, MsrmntClassType.Measurement2d, vdDoc) as Msrmnt2d;
			if (m != null)
				m.MsrmntDocCtrl = this;
			return m;
		}

		/// <summary>
		/// Deletes a measurement of the sheet with its figures, after the user confirms the question of
		/// rsrcKey, and its layer; it can be undone (the action keeps the layer). True when deleted.
		/// </summary>
		public bool DeleteMeasurement(Guid msrmntId, string rsrcKey)
		{
			if (FrmIsReadOnly || vdDoc.InAction())
				return false;
			Msrmnt2d m = LoadMsrmnt(msrmntId);
			if (m == null)
				return false;
			if (XtraMessageBox.Show(RsrcMngr.GetStrRsrc(rsrcKey), RsrcMngr.GetStrRsrc("ConfirmDelete"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return false;
			IAction act = ActionsList.CreateAction(typeof(MsrmntDeleteFiguresAction), new MsrmntActionParams { Info = m, ParentActionsList = m_ActionsList });
			vdLayer l = m.MSRMNTLayer;
			if (l != null)
			{
				if (OperationMode != null)
					OperationMode.DisableCalc();
				try
				{
					foreach (vdFigure f in l.GetReferenceObjects())
						f.Deleted = true;
				}
				finally
				{
					if (OperationMode != null)
						OperationMode.EnableCalc();
				}
				vdDoc.ClearEraseItems();
				if (vdDoc.ActiveLayer == l)
					vdDoc.ActiveLayer = vdDoc.Layer0();
				vdDoc.Layers.Remove(l);
			}
			m.Delete(true);
			m_ActionsList.Add(act, l);
			SaveDoc();
			DocDraw(false);
			SetButtons();
			return true;
		}

		/// <summary>
		/// Duplicates a measurement of the sheet: a new measurement with the same data and work items,
		/// on a layer of its own with copies of the figures, measured from them and saved (undoable).
		/// </summary>
		public void DuplicateMsrmnt(Guid msrmntId)
		{
			if (FrmIsReadOnly || vdDoc.InAction())
				return;
			Msrmnt2d src = LoadMsrmnt(msrmntId);
			if (src == null)
				return;
			vdLayer srcLayer = src.MSRMNTLayer;
			Msrmnt2d d = src.Duplicate(new MsrmntDuplicateInfo { ParentId = new Guid(SheetGID), AddLayer = true }) as Msrmnt2d;
			d.MsrmntDocCtrl = this;
			IAction act = ActionsList.CreateAction(typeof(Msrmnt2dDuplicateFiguresAction), new MsrmntActionParams { Info = d, ParentActionsList = m_ActionsList });
			if (srcLayer != null)
				d.AddMSRMNTLayer(srcLayer);
			else
				d.AddMSRMNTLayer();
			d.Calculate(true, true, true, true, act);
			SaveDoc();
			DocDraw(false);
			SetButtons();
		}
		#endregion document

		/// <summary>
		/// Highlights a figure of the sheet on FigureHighLight ("FigId=id;Highlight=True|False"); the
		/// shown sheet edits a measurement on EditMeasurement ("MeasurementGid=..;InstanceNo=..").
		/// </summary>
		public bool HandleNotification(INotificationMessage message)
		{
			ProjectViewNotificationMessage v = message as ProjectViewNotificationMessage;
			if (v != null && v.Code == ProjectViewNotificationCode.EditMeasurement && v.ProjId == Proj.ProjGID && this == MsrmntsBaseUIIntfc.CurDocCtrl)
				return OperationMode.EditMeasurement(v.Data.ToString());
			// The page the sheet is shown on keeps the sheet's title (Drawing properties may rename it).
			if (v != null && v.Code == ProjectViewNotificationCode.RefreshViews && v.ProjId == Proj.ProjGID && Parent != null)
			{
				System.Data.DataRow[] s = Proj.Sheets.Select(string.Format("SheetGID = '{0}'", SheetGID));
				if (s.Length == 1)
					Parent.Text = ilLIB.o2s(s[0]["SheetTitle"]);
			}
			SheetNotificationMessage m = message as SheetNotificationMessage;
			if (m == null || m.Code != DrawingNotificationCode.FigureHighLight || m.ProjId != Proj.ProjGID || m.Data == null)
				return false;
			int id = ilLIB.ToInt(ilLIB.ReadToken("FigId", m.Data.ToString(), ";"), 0);
			vdFigure fig = vdDoc.Model.Entities.FirstOrDefault(f => f.Id == id && !f.Deleted);
			if (fig == null)
				return false;
			fig.SetHighlight(ilLIB.IsEqual(ilLIB.ReadToken("Highlight", m.Data.ToString(), ";"), "True"));
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				NotificationsManager.Unregister(this);
				bmDoc.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
