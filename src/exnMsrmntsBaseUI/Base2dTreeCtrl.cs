using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmnts2d;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmntsBaseUI
{
	/// <summary>
	/// The base of the project's tree panels: a "Tools" bar over a split container with the tree in
	/// its first panel, and the tree's popup menu. The panel builds itself when it is first shown
	/// (Load): images, buttons (AddButtons turns BarButton lists into the bar and the popup), tree
	/// setup, lookups, data (UpdateTree), button states, then AfterLoad; from then on it takes the
	/// application's notifications. The open sheet is the one shown in the sheet area
	/// (MsrmntsBaseUIIntfc.CurDocCtrl); when it changes DrawingSelectedPageChanged runs.
	/// </summary>
	public class Base2dTreeCtrl : ilUserControl, INotificationClient
	{
		protected TreeList tlMain;
		protected SplitContainerControl sccMainTree;
		protected BarManager bmMain;
		protected PopupMenu ppMain;
		protected RepositoryItemCheckEdit riVisible;
		protected RepositoryItemColorEdit riColor;
		protected Bar bar1;
		private BarDockControl m_BarDockTop;

		/// <summary>Set while a Visible cell is written, so that the cell's own change is not taken for the user's.</summary>
		protected bool m_SettingMeasurementVisibility;
		/// <summary>Above 0 while the tree is being filled.</summary>
		protected int m_Loading;
		/// <summary>Key of the node to focus again after a rebuild of the tree (null for none).</summary>
		protected object m_CurFocusedNodeKey;
		private bool m_Loaded;

		public Base2dTreeCtrl()
		{
			CreateControls();
		}

		public Base2dTreeCtrl(IProjectUI projUI) : this()
		{
			ProjUI = projUI;
			Proj = projUI.Proj;
			OperationId = Proj.OperationId;
		}

		public IProjectUI ProjUI { get; private set; }

		public IProjectDomainExt Proj { get; private set; }

		/// <summary>The sheet shown in the sheet area; null when none is open.</summary>
		public DocCtrl CurDocCtrl
		{
			get { return MsrmntsBaseUIIntfc.CurDocCtrl; }
		}

		/// <summary>The operation mode of the shown sheet; null when none is open.</summary>
		public OperationModeBase CurOperationModeBase
		{
			get { return MsrmntsBaseUIIntfc.CurOperationModeBase; }
		}

		public virtual Guid NtfctnClientId
		{
			get { return Guid.Empty; }
		}

		protected virtual string CtrlAuxName
		{
			get { return ""; }
		}

		protected virtual string LayoutVersion
		{
			get { return ""; }
		}

		/// <summary>True once AddButtons has made the panel's bar items.</summary>
		public bool ButtonsInitialized { get; private set; }

		/// <summary>True after the user sorted the tree by a column of his own choice.</summary>
		protected bool TreeListSorted { get; set; }

		private void CreateControls()
		{
			tlMain = new TreeList();
			sccMainTree = new SplitContainerControl();
			bmMain = new BarManager();
			ppMain = new PopupMenu();
			riVisible = new RepositoryItemCheckEdit();
			riColor = new RepositoryItemColorEdit();
			bar1 = new Bar();
			m_BarDockTop = new BarDockControl();
			SuspendLayout();
			tlMain.Dock = DockStyle.Fill;
			tlMain.Name = "tlMain";
			tlMain.RepositoryItems.Add(riVisible);
			tlMain.RepositoryItems.Add(riColor);
			sccMainTree.Dock = DockStyle.Fill;
			sccMainTree.Horizontal = false;
			sccMainTree.Name = "sccMainTree";
			sccMainTree.Panel1.Controls.Add(tlMain);
			m_BarDockTop.Dock = DockStyle.Top;
			m_BarDockTop.Manager = bmMain;
			bar1.BarName = "Tools";
			bar1.Text = "Tools";
			bar1.DockStyle = BarDockStyle.Top;
			bmMain.Images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
			bmMain.ToolTipController = ttcCommon;
			bmMain.DockControls.Add(m_BarDockTop);
			bmMain.Bars.Add(bar1);
			ppMain.Manager = bmMain;
			ppMain.BeforePopup += (s, e) => BeforePopup();
			Controls.Add(sccMainTree);
			Controls.Add(m_BarDockTop);
			bmMain.Form = this;
			tlMain.FocusedNodeChanged += (s, e) => SetButtons();
			tlMain.KeyDown += TlMain_KeyDown;
			ResumeLayout(false);
		}

		private void TlMain_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && HandleDelete())
				e.Handled = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (ProjUI == null || m_Loaded)
				return;
			m_Loaded = true;
			tlMain.OptionsLayout.LayoutVersion = LayoutVersion;
			SetupImages();
			tlMain.SelectImageList = bmMain.Images;
			AddButtons();
			ButtonsInitialized = true;
			SetupTree();
			UpdateRepositoryItems(false);
			UpdateTree(true);
			SetButtonsVisibility();
			SetButtons();
			AfterLoad();
			MsrmntsBaseUIIntfc.CurDocChanged += CurDocChanged;
			NotificationsManager.Register(this);
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			SetButtonsVisibility();
			SetButtons();
		}

		private void CurDocChanged(object sender, EventArgs e)
		{
			DrawingSelectedPageChanged();
			// The Visible cells follow the layers of the sheet now shown (a frozen one is hidden).
			SetMsrmntVisibility(null, true);
			SetVisibilityColumnFocus(tlMain.FocusedNode);
			SetButtons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_Loaded)
			{
				m_Loaded = false;
				NotificationsManager.Unregister(this);
				MsrmntsBaseUIIntfc.CurDocChanged -= CurDocChanged;
				ProjectClosing();
			}
			base.Dispose(disposing);
		}

		#region What the panels override
		protected virtual void AfterLoad()
		{
		}

		/// <summary>Makes the panel's bar items and links them to the "Tools" bar and the popup menu.</summary>
		public virtual void AddButtons()
		{
		}

		/// <summary>Called before the popup menu opens, to set its items.</summary>
		protected virtual void BeforePopup()
		{
		}

		protected virtual void SetupTree()
		{
			tlMain.OptionsBehavior.Editable = true;
		}

		protected virtual void SetupImages()
		{
		}

		protected virtual void SetNodeImage(GetSelectImageEventArgs e)
		{
		}

		protected virtual void SetVisibilityColumnFocus(TreeListNode node)
		{
		}

		protected virtual void UpdateTree(bool focusToTop)
		{
		}

		protected virtual void UpdateRepositoryItems(bool updateDataSource)
		{
		}

		protected virtual void FixColmnsVisibility()
		{
		}

		/// <summary>Another sheet was brought to the front in the sheet area (or none is left).</summary>
		protected virtual void DrawingSelectedPageChanged()
		{
			tlMain.Refresh();
		}

		/// <summary>Shows or hides buttons by the licence and the application's settings.</summary>
		protected virtual void SetButtonsVisibility()
		{
		}

		/// <summary>
		/// Enables the buttons for the focused node and the open sheet: while a drawing job runs none is;
		/// otherwise the project's buttons are and the panels set the rest.
		/// </summary>
		protected virtual void SetButtons(object prms = null)
		{
			if (!ButtonsInitialized)
				return;
			bool drawing = ProjUI.IsDrawing;
			foreach (BarItem item in bmMain.Items)
				item.Enabled = !drawing;
		}

		public virtual bool HandleNotification(INotificationMessage message)
		{
			return false;
		}

		/// <summary>The Delete key was pressed in the tree; true when it was used.</summary>
		protected virtual bool HandleDelete()
		{
			return false;
		}

		/// <summary>Sets the Visible cell of the measurement's node(s) in the tree only.</summary>
		protected virtual void SetMeasurementVisibility(string id, bool set2Visible)
		{
		}

		/// <summary>The project is closing (the panel goes away).</summary>
		protected virtual void ProjectClosing()
		{
			ilUIUtils.AssignDataSource(tlMain, null);
		}
		#endregion

		#region Buttons
		public BarItem GetButton(string name)
		{
			return bmMain.Items[name];
		}

		public BarItem GetButton(BarMngrItem item)
		{
			return GetButton(BarButtonBririzo.NameOf(item));
		}

		public void SetBtnVisibility(BarMngrItem item, bool visible)
		{
			BarItem btn = GetButton(item);
			if (btn != null)
				btn.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
		}

		public void SetBtnAbility(BarMngrItem item, bool enabled)
		{
			SetBtnAbility(BarButtonBririzo.NameOf(item), enabled);
		}

		public void SetBtnAbility(string itemName, bool enabled)
		{
			BarItem btn = GetButton(itemName);
			if (btn != null)
				btn.Enabled = enabled;
		}
		#endregion

		#region Measurements on the open sheet
		/// <summary>
		/// Shows or hides a measurement in the open sheet (when it is drawn there) and sets its Visible
		/// cells. Without an id the Visible cells of all measurements of the open sheet are read from it.
		/// </summary>
		public void SetMsrmntVisibility(string msrmntId, bool visible)
		{
			if (msrmntId == null)
			{
				if (CurDocCtrl != null)
					SetSheetMeasurementsVisibility(CurDocCtrl.vdDoc);
				return;
			}
			if (CurDocCtrl != null)
				CurDocCtrl.SetLayerVisibility(msrmntId, visible);
			SetMeasurementVisibility(msrmntId, visible);
		}

		/// <summary>Sets the Visible cells of the measurements drawn in the document by their layers (a frozen layer is hidden).</summary>
		public void SetSheetMeasurementsVisibility(vdDocument doc)
		{
			if (doc == null)
				return;
			tlMain.BeginUpdate();
			try
			{
				foreach (vdLayer layer in doc.Layers)
				{
					Guid gid = Msrmnt2d.LayerMeasurementGID(layer);
					if (gid != Guid.Empty)
						SetMeasurementVisibility(gid.ToString(), !layer.Frozen);
				}
			}
			finally
			{
				tlMain.EndUpdate();
			}
		}

		/// <summary>Selects (or deselects) in the open sheet the figures of the measurements under the selected nodes.</summary>
		public void SetMsrmntsSelection(bool select)
		{
			if (CurDocCtrl == null)
				return;
			HashSet<string> ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (TreeListNode node in tlMain.Selection)
				CollectIds(node, ids);
			vdDocument doc = CurDocCtrl.vdDoc;
			vdSelection grips = doc.GetGripsCollection(true);
			foreach (vdFigure fig in doc.Model.Entities)
			{
				if (fig.Layer == null || !ids.Contains(Msrmnt2d.LayerMeasurementGID(fig.Layer).ToString()))
					continue;
				if (select && !grips.FindItem(fig))
					grips.AddItem(fig);
				else if (!select && grips.FindItem(fig))
					grips.RemoveItem(fig);
				fig.HighLight = select;
			}
			doc.Redraw(true);
		}

		// The measurement id of the node (its MSRMNTGID, else its key) and those of the nodes under it.
		private void CollectIds(TreeListNode node, HashSet<string> ids)
		{
			object id = node["MSRMNTGID"];
			if (id == null || id == DBNull.Value)
				id = node[tlMain.KeyFieldName];
			if (id != null && id != DBNull.Value)
				ids.Add(id.ToString());
			foreach (TreeListNode child in node.Nodes)
				CollectIds(child, ids);
		}

		/// <summary>Sheets were added to the project: the tree is built again and the first added sheet focused.</summary>
		public void SheetsAdded(object data, DrawingOperationMode mode)
		{
			UpdateTree(false);
			string sheets = data == null ? "" : data.ToString();
			string first = ILStandardLIB.ilStandardLIB.StrUpToToken(ref sheets, DataItem.DefDelimeter);
			Guid gid;
			TreeListNode node = Guid.TryParse(first, out gid) ? tlMain.FindNodeByKeyID(gid) : null;
			if (node != null)
				tlMain.SetFocusedNode(node);
		}

		/// <summary>Focuses the first row of the tree.</summary>
		public void GoToFirstNode()
		{
			tlMain.SetFocusedNode(tlMain.GetNodeByVisibleIndex(0));
		}
		#endregion

		/// <summary>A right click opens the popup menu for the node under the mouse (the tree focuses it first).</summary>
		protected void TreeList_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || !ButtonsInitialized)
				return;
			SetButtons();
			ppMain.ShowPopup(tlMain.PointToScreen(new Point(e.X, e.Y)));
		}
	}
}
