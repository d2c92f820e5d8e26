using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBase;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using static ILStandardLIB.ilStandardLIB;

namespace exnMsrmntsBaseUI
{
	/// <summary>
	/// The base of a sheet's operation mode: it runs the sheet's toolbar and context menu (the items
	/// a mode registers in Buttons are routed to their handlers by DocCtrl), takes the mouse and the
	/// document's modify and point events, selects figures, and does the commands on the selection
	/// (delete, move, rotate, mirror), on layers (hide, show only) and on polyline nodes.
	/// </summary>
	public abstract class OperationModeBase
	{
		public DocCtrl m_DocCtrl;
		/// <summary>The items the mode handles, with their click handlers (null: handled elsewhere).</summary>
		public Dictionary<BarItem, ItemClickEventHandler> Buttons = new Dictionary<BarItem, ItemClickEventHandler>();
		/// <summary>The figure under the mouse at the last press (null while a command waits).</summary>
		protected vdFigure m_FigureOnMouse;
		protected vdFigure m_FigureOnMouseInPopup;
		protected vdFigure m_LayerFigureInPopup;
		/// <summary>The undo action of the figure being modified (made before, consumed after the change).</summary>
		protected IAction m_ActionItem;
		/// <summary>While true, clicking a measurement's figure shows its description on the prompt line.</summary>
		protected bool m_ControlTooltipInEvent = true;
		private int m_CalcDisabled;
		private bool m_Recording;
		// Where the context menu was opened (world coordinates).
		private gPoint m_PopupPoint;

		public OperationModeBase(DocCtrl docCtrl)
		{
			m_DocCtrl = docCtrl;
			m_DocCtrl.OperationMode = this;
			m_DocCtrl.vdfcDoc.BaseControl.vdMouseDown += BaseControl_vdMouseDown;
			m_DocCtrl.vdfcDoc.BaseControl.vdDoubleClick += BaseControl_vdDoubleClick;
			vdDoc.OnBeforeModifyObject += delegate (object sender, string propertyname, object newvalue, ref bool cancel)
			{
				vdDoc_OnBeforeModifyObject(sender, propertyname, newvalue, ref cancel);
			};
			vdDoc.OnAfterModifyObject += delegate (object sender, string propertyname)
			{
				vdDoc_OnAfterModifyObject(sender, propertyname);
			};
			vdDoc.OnFilterActionPoint += delegate (object sender, object action, ref gPoint pt)
			{
				if (!Disable_vdDoc_FilterActionPoint)
					vdDoc_FilterActionPoint(sender, action, ref pt);
			};
		}

		public vdDocument vdDoc
		{
			get { return m_DocCtrl.vdDoc; }
		}

		public IProjectDomainExt Proj
		{
			get { return m_DocCtrl.Proj; }
		}

		public PopupMenu ppRightClick
		{
			get { return m_DocCtrl.ppRightClick; }
		}

		/// <summary>False while a change is being recalculated (modify events then skip recalculation).</summary>
		public bool CalcEnabled
		{
			get { return m_CalcDisabled == 0; }
		}

		public void DisableCalc()
		{
			m_CalcDisabled++;
		}

		public void EnableCalc()
		{
			if (m_CalcDisabled > 0)
				m_CalcDisabled--;
		}

		/// <summary>Set while a point filter moves the point itself, so the filter does not run on it again.</summary>
		public bool Disable_vdDoc_FilterActionPoint { get; set; }

		/// <summary>True while a job of the mode runs (a recorded command or a measuring).</summary>
		public bool Recording
		{
			get { return m_Recording || InMeasurement; }
		}

		public void StartRecording()
		{
			m_Recording = true;
			m_DocCtrl.SetButtons();
		}

		/// <summary>Ends the job; finished false terminates it (the waiting command is cancelled).</summary>
		public void StopRecording(bool finished = true)
		{
			if (!finished && vdDoc.InAction())
				vdDoc.CommandAction.Cancel();
			m_Recording = false;
			m_DocCtrl.SetButtons();
		}

		#region hooks
		public virtual void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel)
		{
			HandleSelect(e, ref cancel);
		}

		/// <summary>The tree node (measurement) that a figure brings into focus; Guid.Empty for none.</summary>
		public virtual Guid GetFigureFocusId(vdFigure fig)
		{
			return Guid.Empty;
		}

		/// <summary>Adds the figure to the selection; false when there is none.</summary>
		protected virtual bool SelectFigure(vdSelection gripEntities, vdFigure fig)
		{
			if (fig == null)
				return false;
			gripEntities.Add(fig);
			return true;
		}

		public virtual void BaseControl_vdDoubleClick(EventArgs e, ref bool cancel)
		{
		}

		/// <summary>False when the change is not the mode's to handle (an object of no document).</summary>
		public virtual bool vdDoc_OnAfterModifyObject(object sender, string propertyname)
		{
			return sender is vdPrimary && ((vdPrimary)sender).Document == vdDoc;
		}

		public virtual bool vdDoc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
		{
			return sender is vdPrimary && ((vdPrimary)sender).Document == vdDoc;
		}

		public virtual void vdDoc_FilterActionPoint(object sender, object action, ref gPoint pt)
		{
		}

		/// <summary>After a node of a measurement's polyline was added (isAdd) or deleted; nodeNo is 1-based.</summary>
		protected virtual void UpdateFigureOnNodeChange(vdPolyline pl, int nodeNo, bool isAdd)
		{
		}

		public virtual void DeleteFigure(vdFigure fig, IActionsList actionsList)
		{
			fig.Deleted = true;
		}

		public virtual void DeleteMsrmntFigures(KeyValuePair<vdLayer, List<vdFigure>> msrmntFigs, IActionsList actionsList)
		{
			foreach (vdFigure fig in msrmntFigs.Value)
				fig.Deleted = true;
		}

		public virtual bool GetLength(ref double length)
		{
			return false;
		}

		public abstract void LabelSearch();
		public abstract void ZoomOnLabel(vdInsert label);
		public abstract void ZoomOnMsrmnt(Guid msrmntId);
		/// <summary>Edits a measurement: msrmntId is its GID, or "MeasurementGid=..;InstanceNo=.." for one of its instances.</summary>
		public abstract bool EditMeasurement(string msrmntId, IActionsList actionsList = null);
		public abstract void ContinueMeasurement(bool IsPlus, Guid msrmntId);
		public abstract IMsrmntBase AddMeasurement(int msrmntType, Guid msrmntSpecId, Guid msrmntParentId, string msrmntDescr = "");
		public abstract void EnableButtons(DrawingOperationMode dom, bool enable);
		public abstract bool InMeasurement { get; }
		public abstract bool FigIsModified(vdFigure fig, string propertyName);

		/// <summary>A new measurement of a type (and custom definition) with no parent.</summary>
		public IMsrmntBase AddMeasurement(int msrmntType, Guid msrmntSpecId)
		{
			return AddMeasurement(msrmntType, msrmntSpecId, Guid.Empty);
		}
		#endregion hooks

		#region selection
		/// <summary>
		/// A press in the drawing while no command waits: the right button opens the context menu, the
		/// left one selects the figure under the mouse (Shift takes it out; empty space clears).
		/// </summary>
		public void HandleSelect(MouseEventArgs e, ref bool cancel)
		{
			m_PopupPoint = vdDoc.ActiveLayOut.OverAllActiveAction.MouseLocation;
			m_FigureOnMouse = vdDoc.InAction() || m_PopupPoint == null ? null : vdDoc.GetFigureAtPoint(m_PopupPoint);
			if (vdDoc.InAction())
				return;
			if (e.Button == MouseButtons.Right)
			{
				cancel = true;
				ppRightClick.ShowPopup(Control.MousePosition);
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;
			cancel = true;
			vdSelection grips = vdDoc.GetGripsCollection(false);
			if (m_FigureOnMouse == null)
				vdDoc.ClearAllGrips(grips);
			else if ((Control.ModifierKeys & Keys.Shift) != 0)
				grips.Remove(m_FigureOnMouse);
			else if (SelectFigure(grips, m_FigureOnMouse))
			{
				Guid id = GetFigureFocusId(m_FigureOnMouse);
				if (id != Guid.Empty)
				{
					NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.FocusNode, Proj.ProjGID, new pncFocusNodeInfo(id)));
					if (m_ControlTooltipInEvent)
					{
						DataRow m = Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", id)).FirstOrDefault();
						m_DocCtrl.SetToolTip(m == null ? "" : m["MSRMNTDescr"].ToString());
					}
				}
			}
			vdDoc.Redraw(true);
			m_DocCtrl.SetButtons();
		}

		/// <summary>The figure under the mouse when the context menu opened (also while a job runs).</summary>
		public vdFigure GetPopupFigure()
		{
			return m_PopupPoint == null ? null : vdDoc.GetFigureAtPoint(m_PopupPoint);
		}

		/// <summary>The selected figures that may be changed (not deleted, not on locked layers).</summary>
		private vdSelection EditableSelection()
		{
			vdSelection sel = new vdSelection();
			foreach (vdFigure f in vdDoc.GetGripsCollection(false))
				if (!f.Deleted && (f.Layer == null || !f.Layer.Lock))
					sel.Add(f);
			return sel;
		}

		/// <summary>A point picked or typed in the drawing (prompt: the document's tool tip); null when cancelled.</summary>
		public gPoint GetTempPoint()
		{
			return vdPointExt.GetTempPoint(vdDoc, vdDoc.ToolTipText);
		}
		#endregion selection

		#region commands on the selection
		/// <summary>
		/// Deletes the selection as one undo step: figures of measurements per measurement
		/// (DeleteMsrmntFigures), the others one by one (DeleteFigure). Locked layers are skipped.
		/// </summary>
		public void DeleteSelection()
		{
			vdSelection sel = EditableSelection();
			if (sel.Count == 0 || vdDoc.InAction())
				return;
			ActionsList actions = new ActionsList(m_DocCtrl.m_ActionsList);
			Dictionary<vdLayer, List<vdFigure>> msrmntFigs = new Dictionary<vdLayer, List<vdFigure>>();
			try
			{
				DisableCalc();
				foreach (vdFigure fig in sel)
				{
					if (fig.Layer.IsMeasurementLayer())
					{
						if (!msrmntFigs.ContainsKey(fig.Layer))
							msrmntFigs.Add(fig.Layer, new List<vdFigure>());
						msrmntFigs[fig.Layer].Add(fig);
					}
					else
						DeleteFigure(fig, actions);
				}
				foreach (KeyValuePair<vdLayer, List<vdFigure>> kvp in msrmntFigs)
					DeleteMsrmntFigures(kvp, actions);
			}
			finally
			{
				EnableCalc();
			}
			vdDoc.ClearAllGrips(vdDoc.GetGripsCollection(false));
			vdDoc.ClearEraseItems();
			if (actions.HasItems)
				m_DocCtrl.m_ActionsList.Add(actions, null);
			m_DocCtrl.SaveDoc();
			m_DocCtrl.DocDraw(false);
			m_DocCtrl.SetButtons();
		}

		private vdSelection Transform(vdSelection sel, Matrix m)
		{
			foreach (vdFigure f in sel)
				f.Transform(m);
			vdDoc.Redraw(true);
			return sel;
		}

		/// <summary>Moves the selection from a base point to a destination; null when nothing was moved.</summary>
		protected virtual vdSelection MoveSelection()
		{
			vdSelection sel = EditableSelection();
			if (sel.Count == 0 || vdDoc.InAction())
				return null;
			try
			{
				m_DocCtrl.SetAuxAction(true);
				return vdDoc.CommandAction.CmdMove(sel, null, null) ? sel : null;
			}
			finally
			{
				m_DocCtrl.SetAuxAction(false);
			}
		}

		/// <summary>Rotates the selection about a base point by the angle of a second point; null when cancelled.</summary>
		public virtual vdSelection RotateSelection()
		{
			vdSelection sel = EditableSelection();
			if (sel.Count == 0 || vdDoc.InAction())
				return null;
			try
			{
				m_DocCtrl.SetAuxAction(true);
				gPoint b, p;
				if (vdDoc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc("BasePoint"), out b) != StatusCode.Success
					|| vdDoc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc("RotationAngle"), b, out p) != StatusCode.Success)
					return null;
				return Transform(sel, RotationAbout(b, Math.Atan2(p.y - b.y, p.x - b.x)));
			}
			finally
			{
				m_DocCtrl.SetAuxAction(false);
			}
		}

		private static Matrix RotationAbout(gPoint c, double angle)
		{
			Matrix m = new Matrix();
			m.TranslateMatrix(-c.x, -c.y, 0);
			m.RotateZMatrix(angle);
			m.TranslateMatrix(c.x, c.y, 0);
			return m;
		}

		private static gPoint Centre(vdSelection sel)
		{
			Box box = new Box();
			foreach (vdFigure f in sel)
				box.AddBox(f.BoundingBox);
			return box.MidPoint;
		}

		/// <summary>Rotates the selection by a right angle about its centre.</summary>
		public virtual vdSelection Rotate90(bool clockwise)
		{
			vdSelection sel = EditableSelection();
			if (sel.Count == 0 || vdDoc.InAction())
				return null;
			return Transform(sel, RotationAbout(Centre(sel), clockwise ? -Math.PI / 2 : Math.PI / 2));
		}

		/// <summary>Mirrors the selection about its centre: horizontally (left and right swap) or vertically.</summary>
		public virtual vdSelection Mirror(bool horizontally)
		{
			vdSelection sel = EditableSelection();
			if (sel.Count == 0 || vdDoc.InAction())
				return null;
			gPoint c = Centre(sel);
			Matrix m = new Matrix();
			m.TranslateMatrix(-c.x, -c.y, 0);
			m.ScaleMatrix(horizontally ? -1 : 1, horizontally ? 1 : -1, 1);
			m.TranslateMatrix(c.x, c.y, 0);
			return Transform(sel, m);
		}

		public void bbiUndo_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (vdDoc.InAction() || !m_DocCtrl.m_ActionsList.HasItems)
				return;
			try
			{
				DisableCalc();
				m_DocCtrl.m_ActionsList.UndoLast();
			}
			finally
			{
				EnableCalc();
			}
			m_DocCtrl.SaveDoc();
			m_DocCtrl.DocDraw(false);
			m_DocCtrl.SetButtons();
		}
		#endregion commands on the selection

		#region layers
		internal void SendVisibility(string msrmntId, bool visible)
		{
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.SetMeasurementVisibility, Proj.ProjGID,
				string.Format("{0}SheetGID={1};IsVisible={2}", msrmntId == "" ? "" : "MSRMNTGID=" + msrmntId + ";", m_DocCtrl.SheetGID, visible ? 1 : 0)));
		}

		/// <summary>Hides the figure's layer (the trees are told when it is a measurement's).</summary>
		public void HideLayer(vdFigure fig)
		{
			if (fig == null || fig.Layer == null)
				return;
			if (vdDoc.ActiveLayer == fig.Layer)
				vdDoc.ActiveLayer = vdDoc.Layer0();
			fig.Layer.SetFrozen(true, true, false);
			if (fig.Layer.IsMeasurementLayer())
				SendVisibility(fig.Layer.MeasurementGID(), false);
		}

		/// <summary>Shows only the figure's layer, or (showAll) every layer.</summary>
		public void ShowThisLayerOnly(vdFigure fig, bool showAll)
		{
			vdLayer keep = fig == null ? null : fig.Layer;
			if (!showAll && keep == null)
				return;
			foreach (vdLayer l in vdDoc.Layers)
				l.Frozen = !showAll && l != keep;
			vdDoc.ActiveLayer = showAll ? vdDoc.ActiveLayer : keep;
			vdDoc.Redraw(true);
			SendVisibility("", showAll);
			if (!showAll && keep.IsMeasurementLayer())
				SendVisibility(keep.MeasurementGID(), true);
		}
		#endregion layers

		#region polyline nodes
		private void SetVertices(vdPolyline pl, Vertexes vertices, int nodeNo, bool isAdd)
		{
			// the change is recalculated, as one undoable edit, by the modify events
			pl.VertexList = vertices;
			if (pl.Layer.IsMeasurementLayer())
				UpdateFigureOnNodeChange(pl, nodeNo, isAdd);
			m_DocCtrl.SaveDoc();
			m_DocCtrl.DocDraw(false);
		}

		/// <summary>Adds a node where the context menu was opened, on the polyline's nearest side.</summary>
		public void AddNodeToPolyline(vdPolyline pl)
		{
			if (pl == null || m_PopupPoint == null || pl.SidesNo() == 0)
				return;
			int n = pl.VertexList.Count, best = 0;
			double bestDist = double.MaxValue;
			for (int i = 0; i < pl.SidesNo(); i++)
			{
				gPoint a = pl.VertexList[i].VertexPoint, b = pl.VertexList[(i + 1) % n].VertexPoint;
				double dx = b.x - a.x, dy = b.y - a.y, l2 = dx * dx + dy * dy;
				double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((m_PopupPoint.x - a.x) * dx + (m_PopupPoint.y - a.y) * dy) / l2));
				double d = m_PopupPoint.Distance2D(new gPoint(a.x + t * dx, a.y + t * dy));
				if (d < bestDist)
				{
					bestDist = d;
					best = i;
				}
			}
			Vertexes v = new Vertexes();
			for (int i = 0; i < n; i++)
			{
				v.Add(new gPoint(pl.VertexList[i].VertexPoint), i == best ? 0 : pl.VertexList[i].Bulge);
				if (i == best)
					v.Add(new gPoint(m_PopupPoint.x, m_PopupPoint.y, 0));
			}
			// the new node is the (best + 2)th: it follows the start of the side it splits
			SetVertices(pl, v, best + 2, true);
		}

		/// <summary>Deletes the polyline's node nearest to where the context menu was opened (two nodes stay at least).</summary>
		public void DeleteNodeFromPolyline(vdPolyline pl)
		{
			if (pl == null || m_PopupPoint == null || pl.VertexList.Count <= 2)
				return;
			int best = 0;
			for (int i = 1; i < pl.VertexList.Count; i++)
				if (pl.VertexList[i].VertexPoint.Distance2D(m_PopupPoint) < pl.VertexList[best].VertexPoint.Distance2D(m_PopupPoint))
					best = i;
			Vertexes v = new Vertexes();
			for (int i = 0; i < pl.VertexList.Count; i++)
				if (i != best)
					v.Add(new gPoint(pl.VertexList[i].VertexPoint), pl.VertexList[i].Bulge);
			SetVertices(pl, v, best + 1, false);
		}
		#endregion polyline nodes
	}
}
