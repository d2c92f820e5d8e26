/*
 * Shows the project's 2D measurements as a tree of root, drawing, sheet and measurement rows. The
 * tree is bound to the node list from Msrmnts2dIntfc.Msrmnts2dTree and rebuilt by UpdateTree.
 * Buttons built in AddButtons all go through bb_ItemClick. Most measurement commands first call
 * GoToSheet, which uses HandleTreeClick to open the focused row's sheet so that CurDocCtrl and
 * CurOperationModeBase refer to it. SetButtons enables buttons by the focused row's node type and
 * each button's bar category, after SetButtonsVisibility has applied license checks. Visibility
 * changes from the checkbox column and from project notifications both end in HandleTreeClick or
 * SetMeasurementVisibility, and custom drawing highlights rows of the open sheet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ILVSLib;
using Notifications = ILVSLib.Notifications;
using exnLib;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using HostServices;
using ILStandardLIB;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using exnMsrmnts2d;
using exnMsrmntsBase;
using Licensing;
using Extensions;
using DevExpress.Utils.Drawing;
using exnMsrmntsBaseUI;
using DevExpress.Utils;
using VectorDraw.Professional.vdObjects;

namespace norriVel
{
	/// <summary>
	/// Tree panel for 2D measurements, built on Base2dTreeCtrl, which supplies tlMain, bmMain,
	/// ppMain, the repository items and the current document accessors used throughout.
	/// </summary>
	public class Msrmnts2dTreeCtrl : Base2dTreeCtrl
	{
		protected TreeListColumn tlcDescr;
		protected TreeListColumn tlcValue;
		protected TreeListColumn tlcClr;
		protected TreeListColumn tlcVisible;
		protected TreeListColumn tlcNodeType;
		protected TreeListColumn tlcParentId;
		protected TreeListColumn tlcMsrmntType;
		protected TreeListColumn tlcUnit;
		protected TreeListColumn tlcCategId;
		protected TreeListColumn tlcCount;
		protected TreeListColumn tlcLength;
		protected TreeListColumn tlcArea;
		protected TreeListColumn tlcVolume;
		protected TreeListColumn tlcExpression;
		protected TreeListColumn tlcComments;
		protected TreeListColumn tlcId;
		/// <summary>
		/// Hidden column that UpdateTree sorts on ascending, so sibling order follows the Pos field
		/// rather than display text.
		/// </summary>
		TreeListColumn tlcPos;
		protected TreeListColumn tlcLabel;
		/// <summary>
		/// Image list indices for the node icons; they stay -1 until SetupImages fills them, and an
		/// image that fails to load also leaves -1.
		/// </summary>
		private int m_FolderImageId = -1;
		private int m_DrawingImageId = -1;
		private int m_MeasurementImageId = -1;
		private int m_MeasurementsSheetImageId = -1;
		/// <summary>
		/// Set once the tree events are wired in SetupTree, so a repeated SetupTree call does not
		/// subscribe the handlers twice and fire them twice per event.
		/// </summary>
		private bool m_EventRegistered = false;
		private IContainer components = null;

		/// <summary>
		/// Loads the measurement as Msrmnt2d, makes it visible, and shows the work package dialog.
		/// Only when the dialog returns OK is the measurement saved, with a notification after the
		/// save.
		/// </summary>
		public static void AssignMsrmntToItems(Guid operationId, Base2dTreeCtrl base2dTreeCtrl, Guid msrmntId)
		{
			var measurement = MsrmntBase.LoadMeasurement(operationId, base2dTreeCtrl.Proj, msrmntId, MsrmntClassType.Measurement2d) as Msrmnt2d;
			base2dTreeCtrl.SetMsrmntVisibility(measurement.MSRMNTGID.ToString(), true);
			using (var frmWPs = new MeasurementWPsFrm(operationId, base2dTreeCtrl.Proj, measurement))
			{
				if (frmWPs.ShowDialog() == DialogResult.OK)
				{
					var curDocCtrl = base2dTreeCtrl.CurDocCtrl;
					IAction acnEditWBS = null;
					// An edit action is built only when a sheet document control exists; otherwise
					// the save runs with a null action.
					if (curDocCtrl != null)
						acnEditWBS = ActionsList.CreateAction(typeof(Msrmnt2dEditWBSAction), new MsrmntActionParams { Info = measurement, ParentActionsList = curDocCtrl.m_ActionsList });
					measurement.Save(new MsrmntSaveParams { NotifyAfterSave = true, Action = acnEditWBS });
					// Visibility is set again after the save, so the measurement stays shown once
					// the save notifications have been handled.
					base2dTreeCtrl.SetMsrmntVisibility(measurement.MSRMNTGID.ToString(), true);
				}
			}
		}

		public override Guid NtfctnClientId => Guid.Empty;

		/// <summary>
		/// Null whenever the active project module is not the 2D measurements UI; GoToSheet,
		/// HandleTreeClick and SetButtons return early or skip their module-dependent parts in that
		/// case.
		/// </summary>
		IProjectModuleMsrmnts2dUI m_ActiveModule
		{
			get
			{
				return ProjUI.ActiveModule as IProjectModuleMsrmnts2dUI;
			}
		}
		protected override string CtrlAuxName
		{
			get
			{
				return ilStandardLIB.CtrlAuxNamePrefix + ProjectPanel.Measurements2dTree;
			}
		}

		protected override string LayoutVersion
		{
			get
			{
				return "104DC6C9-B29A-4483-9F7A-55ACA91DDE69";
			}
		}

		public Msrmnts2dTreeCtrl() : base()
		{
			InitializeComponent();
		}

		public Msrmnts2dTreeCtrl(IProjectUI projUI) : base(projUI)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Collapses the split container to its first panel, so only the tree shows once loading is
		/// done.
		/// </summary>
		protected override void AfterLoad()
		{
			base.AfterLoad();
			sccMainTree.PanelVisibility = SplitPanelVisibility.Panel1;
		}

		/// <summary>
		/// Ids given here must match the cases in bb_ItemClick, and each Category string is what
		/// SetButtons compares against to enable an item.
		/// </summary>
		public override void AddButtons()
		{
			var buttons = new BarButton[]
			{
				new BarButtonBririzo{Id = 2, Item = BarMngrItem.DrawingProperties, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 4, Item = BarMngrItem.GoToSheet, Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString()},
				new BarButtonBririzo{Id = 6, Item = BarMngrItem.ExportToCSV, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 7, Item = BarMngrItem.EditMsrmnt, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 8, Item = BarMngrItem.AnalyzeMeasurement, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 9, Item = BarMngrItem.DuplicateMeasurement, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 10, Item = BarMngrItem.DeleteMeasurement, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 11, Item = BarMngrItem.ContinueTakeOff, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 12, Item = BarMngrItem.SubtractTakeOff, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 13, Item = BarMngrItem.SetMsrmntsSelectionOn, Category = BarMngrCateg.FocusedNodeIsSheet.ToString()},
				new BarButtonBririzo{Id = 14, Item = BarMngrItem.SetMsrmntsSelectionOff, Category = BarMngrCateg.FocusedNodeIsSheet.ToString()},
				new BarButtonBririzo{Id = 15, Item = BarMngrItem.Copy2Drw, Category = BarMngrCateg.FocusedNodeIsSheet.ToString()},
				new BarButtonBririzo{Id = 16, Item = BarMngrItem.PasteMeasurements, Category = BarMngrCateg.FocusedNodeIsSheet.ToString()},
				new BarButtonBririzo{Id = 17, Item = BarMngrItem.Export2CXN, Category = BarMngrCateg.FocusedNodeIsSheet.ToString(), PaintStyle = bbPaintStyle.CaptionGlyph, Type = bbType.SplitDropDown},
				new BarButtonBririzo{Id = 18, Item = BarMngrItem.Export2CXNSumVisibleMsrmnts, Category = BarMngrCateg.FocusedNodeIsSheet.ToString(), Caption = "Sum visible"},
				new BarButtonBririzo{Id = 19, Item = BarMngrItem.ExpandAll, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 20, Item = BarMngrItem.CollapseAll, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 21, Item = BarMngrItem.AssignMeasurementToItems, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 22, Item = BarMngrItem.EditHyperlink, Category = BarMngrCateg.SheetIsOpen.ToString(), Caption = "Edit hyperlink"},
				new BarButtonBririzo{Id = 23, Item = BarMngrItem.GoToHyperlink, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 24, Item = BarMngrItem.EditMeasurements, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 25, Item = BarMngrItem.Test, Category = BarMngrCateg.FocusedNodeIsDrawing.ToString()},
				new BarButtonBririzo{Id = 26, Item = BarMngrItem.ZoomOnMsmnt, Category = BarMngrCateg.SheetIsOpen.ToString()},
				new BarButtonBririzo{Id = 27, Item = BarMngrItem.PasteMeasurementValue, Category = BarMngrCateg.FocusedNodeIsSheet.ToString()}
			};
			// Every button shares the bb_ItemClick handler, which tells them apart only by Id.
			BarButton.AddToBarManager(bmMain, buttons, new ItemClickEventHandler(bb_ItemClick));
			// The list is first used for the Tools bar; the insertions after AddToBar change only
			// the popup menu, so buttons 19, 20, 21, 24, 26, 27, 22 and 23 appear in the popup but
			// not on the bar.
			var links = new List<ButtonLink>();
			links.Add(new ButtonLink(2, false));
			links.Add(new ButtonLink(4, false));
			links.Add(new ButtonLink(6, true));
			links.Add(new ButtonLink(7, true));
			links.Add(new ButtonLink(8, false));
			links.Add(new ButtonLink(9, false));
			links.Add(new ButtonLink(10, false));
			links.Add(new ButtonLink(11, false));
			links.Add(new ButtonLink(12, false));
			links.Add(new ButtonLink(13, true));
			links.Add(new ButtonLink(14, false));
			links.Add(new ButtonLink(15, false));
			links.Add(new ButtonLink(16, false));
			// Button 18 is nested under the split drop-down 17, so it is reached only from that
			// drop-down.
			links.Add(new ButtonLink(17, true) { Items = new ButtonLink[] { new ButtonLink(18, false) } });
			if (ilLIB.DevMode) links.Add(new ButtonLink(25, false));
			ButtonLink.AddToBar(bmMain.Bars["Tools"], links);
			// Without DevMode the list has 14 entries, so index 14 appends 27 at the end; with
			// DevMode it lands just before 25.
			links.Insert(14, new ButtonLink { ButtonId = 27 });
			links.Insert(12, new ButtonLink { ButtonId = 21 });
			links.Insert(13, new ButtonLink { ButtonId = 24 });
			links[0].BeginGroup = true;
			// Traced without DevMode, the final popup order is 19, 20, 2, 4, 6, 7, 8, 9, 26, 10,
			// 11, 12, 13, 14, 15, 21, 24, 16, 17, 27, 22, 23. Adding or removing an earlier entry
			// shifts every later Insert index.
			links.Insert(0, new ButtonLink { ButtonId = 19 });
			links.Insert(1, new ButtonLink { ButtonId = 20 });
			links.Add(new ButtonLink(22, true));
			links.Add(new ButtonLink(23, false));
			links.Insert(8, new ButtonLink { ButtonId = 26 });
			ButtonLink.AddToPopup(ppMain, links);
		}

		/// <summary>
		/// Routes each click to its handler by the Id assigned in AddButtons. Ids with no case, and
		/// the split parent 17, do nothing.
		/// </summary>
		void bb_ItemClick(object sender, ItemClickEventArgs e)
		{
			switch (e.Item.Id)
			{
				case 2:
					EditDrawingProperties();
					break;
				case 4:
					GoToSheet(false);
					break;
				case 6:
					Export();
					break;
				case 7:
					EditMeasurement(CurMsrmntId());
					break;
				case 8:
					AnalyzeMeasurement();
					break;
				case 9:
					DuplicateMeasurement(CurMsrmntId());
					break;
				case 10:
					DeleteMeasurement(CurMsrmntId());
					break;
				case 11:
					ContinueMeasurement(true, CurMsrmntId());
					break;
				case 12:
					ContinueMeasurement(false, CurMsrmntId());
					break;
				case 13:
					SetMsrmntsSelection(true);
					break;
				case 14:
					SetMsrmntsSelection(false);
					break;
				case 15:
					m_ActiveModule.CopyVisible();
					break;
				case 16:
				// Both paste buttons share one call; the flag is true only for 27, the paste
				// measurement value button.
				case 27:
					m_ActiveModule.PasteMeasurements(e.Item.Id == 27);
					break;
				case 17:
					break;
				case 18:
					m_ActiveModule.SumVisibleMeasurements(Msrmnts2dIntfc.Msrmnts2d(Proj), "MSRMNTValue");
					break;
				case 19:
					tlMain.ExpandAll();
					break;
				case 20:
					tlMain.CollapseAll();
					break;
				case 21:
					AssignMeasurementToItems();
					break;
				case 22:
					GetHyperlink();
					break;
				case 23:
					// The hyperlink is fetched from the project mediator for the focused
					// measurement and opened directly, with no confirmation step.
					ilStandardLIB.OpenUri(Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, CurMsrmntId()) as string);
					break;
				case 24:
					EditMsrmnts();
					break;
				case 25:
					Test();
					break;
				case 26:
					ZoomOnMsrmnt(CurMsrmntId());
					break;
			}
		}

		/// <summary>
		/// An empty id, meaning no measurement row is focused, does nothing. GoToSheet(false) is
		/// used, so a sheet that is not open for editing still allows zooming.
		/// </summary>
		private void ZoomOnMsrmnt(Guid msrmntId)
		{
			if (msrmntId != Guid.Empty)
			{
				if (!GoToSheet(false)) return;
				if (CurOperationModeBase != null)
					CurOperationModeBase.ZoomOnMsrmnt(msrmntId);
			}
		}

		private void Test()
		{
			var descr = tlMain.FocusedNode.GetValue(tlcDescr).ToString();
			var nodes = Msrmnts2dIntfc.Msrmnts2dTree(Proj).MsrmntsTreeNodes.Where(s => s.Id == new Guid(tlMain.FocusedNode.GetValue(tlcId).ToString()));
			nodes.First().Descr = descr + "12345";
		}

		/// <summary>
		/// Passes the column objects and the parent field name so that Msrmnts2dTreeAction can read
		/// ids, types, sheet ids and labels from the selected rows of tlMain; the tree has
		/// MultiSelect turned on in SetupTree.
		/// </summary>
		List<Msrmnt2dActionInfo> GetSelectedMsrmnts()
		{
			var selectParams = new SelectMsrmntsParams()
			{
				MsrmntIdClmn = tlcId,
				MsrmntParentId = tlMain.ParentFieldName,
				MsrmntTypeClmn = tlcMsrmntType,
				SheetIdClmn = tlcParentId,
				DescrClmn = tlcDescr,
				LabelClmn = tlcLabel,
				NodeTypeClmn = tlcNodeType,
			};
			var treeAction = new Msrmnts2dTreeAction(Proj, tlMain);
			return treeAction.Select2dMsrmnts(selectParams);
		}

		void EditMsrmnts()
		{
			var selectedMsrmnts = GetSelectedMsrmnts();
			var action = new Msrmnts2dEditAction(Proj, tlMain);
			action.DoExecute(action.ConvertList(selectedMsrmnts));
		}

		/// <summary>
		/// Returns at once when no measurement row is focused. The current link is passed by ref as
		/// the dialog's starting value and is written back only if the dialog confirms.
		/// </summary>
		void GetHyperlink()
		{
			if (CurMsrmntId() == Guid.Empty) return;
			var hyperlink = Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, CurMsrmntId());
			if (InputValueFrm.GetValue(ilStandardLIB.RsrcMngr.GetStrRsrc("EnterHyperlink"), ilStandardLIB.RsrcMngr.GetStrRsrc("Hyperlink"), "H", false, 400, ref hyperlink))
				Proj.MdtrExec(ProjMdtrActions.SetMeasurementHyperlink, new exnMediatorLib.ParameterClasses.HyperlinkPrms(CurMsrmntId(), hyperlink.ToString()));
		}

		/// <summary>
		/// Hides the hyperlink popup item when the focused measurement has no link, and otherwise
		/// shows the link itself as the caption.
		/// </summary>
		protected override void BeforePopup()
		{
			var link = Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, CurMsrmntId()) as string;
			var barItem = GetButton("bbiHyperlink");
			barItem.Visibility = string.IsNullOrEmpty(link) ? BarItemVisibility.Never : BarItemVisibility.Always;
			barItem.Caption = link;
			barItem.Enabled = true;
		}

		/// <summary>
		/// Builds a "DrawingGID=...;SheetGID=..." parameter string. For a drawing row CurSheetId
		/// returns "", so only the drawing id is filled.
		/// </summary>
		void EditDrawingProperties()
		{
			if (ProjUI.IsDrawing) return;
			if (tlMain.FocusedNode == null) return;
			var prms = string.Format("DrawingGID={0};SheetGID={1}", CurDrawingId(tlMain.FocusedNode), CurSheetId(tlMain.FocusedNode));
			bririzoDrawings.DrawingProperties.Edit(OperationId, Proj, prms);
		}

		/// <summary>
		/// Refuses to run while a measurement command is active. Measurement commands are disabled
		/// by notification before the modal dialog opens. The exported notification is sent only if
		/// the form reports an export to CXN.
		/// </summary>
		void Export()
		{
			if (ProjUI.IsDrawing)
			{
				ilLIB.MsgBoxRsrc("TerminateMeasurementCommandBeforeExecutingCommand", false);
				return;
			}
			Notifications.NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.Measurements2dDisableCommands, Proj.ProjGID, null));
			using (var frm = new MeasurementsFrm(Proj))
			{
				frm.ShowDialog();
				if (frm.MeasurementsExportedToCXN)
					Notifications.NotificationsManager.SendNotification(new ApplicationNotificationMessage(ApplicationNotificationCode.ExportedMeasurements, null));
			}
		}

		/// <summary>
		/// GoToSheet(true) cancels the edit when the opened sheet is not open for use, for example
		/// when it is locked.
		/// </summary>
		void EditMeasurement(Guid msrmntGID)
		{
			if (msrmntGID != Guid.Empty)
			{
				if (!GoToSheet(true)) return;
				if (CurOperationModeBase != null)
					CurOperationModeBase.EditMeasurement(msrmntGID.ToString(), null);
			}
		}

		/// <summary>
		/// For a row that is not a measurement, GetNodeSpec returns Guid.Empty, and the analysis
		/// form is opened with that value.
		/// </summary>
		public void AnalyzeMeasurement()
		{
			var msrmntNodeType = 0;
			var msrmntType = -1;
			var msrmtGID = GetNodeSpec(ref msrmntNodeType, ref msrmntType);
			using (var frm = new MeasurementAnalysisFrm(Proj, Guid.Empty, msrmtGID))
				frm.ShowDialog();
		}

		void DuplicateMeasurement(Guid msrmntId)
		{
			if (!GoToSheet(true)) return;
			if (CurDocCtrl != null)
				CurDocCtrl.DuplicateMsrmnt(msrmntId);
		}

		/// <summary>
		/// Like duplicate, continue and edit, deletion first opens the sheet and stops if the sheet
		/// is not open for use or no document control results.
		/// </summary>
		void DeleteMeasurement(Guid msrmntGID)
		{
			if (!GoToSheet(true)) return;
			if (CurDocCtrl == null) return;
			CurDocCtrl.DeleteMeasurement(msrmntGID, "DeleteMeasurement");
		}

		void ContinueMeasurement(bool isPlus, Guid msrmntId)
		{
			if (!GoToSheet(true)) return;
			if (CurDocCtrl != null)
				CurOperationModeBase.ContinueMeasurement(isPlus, msrmntId);
		}

		/// <summary>
		/// Acts only when the focused row is a measurement; sheet, drawing and root rows are
		/// ignored.
		/// </summary>
		void AssignMeasurementToItems()
		{
			var msrmntNodeType = 0;
			var msrmntType = -1;
			var msrmtGID = GetNodeSpec(ref msrmntNodeType, ref msrmntType);
			if (msrmntNodeType != (int)MsrmntNodeType.Measurement) return;
			AssignMsrmntToItems(OperationId, this, msrmtGID);
		}

		/// <summary>
		/// Returns the focused measurement's id and reports its node and measurement types through
		/// the ref parameters. With no focused row, node type is 0 and the id is empty. For a sheet
		/// row the id is empty and msrmntType stays -1. Only a measurement row also yields its
		/// measurement type and its Id parsed as a Guid.
		/// </summary>
		Guid GetNodeSpec(ref int msrmntNodeType, ref int msrmntType)
		{
			msrmntType = -1;
			var node = tlMain.FocusedNode;
			msrmntNodeType = node == null ? 0 : ilLIB.ToInt(node.GetValue(tlcNodeType), -1);
			if (msrmntNodeType == (int)MsrmntNodeType.Measurement)
			{
				msrmntType = ilLIB.ToInt(node.GetValue(tlcMsrmntType), -1);
				return new Guid(node.GetValue(tlcId).ToString());
			}
			else
				return Guid.Empty;
		}

		/// <summary>
		/// A missing focused row makes the null-conditional produce null, which ilLIB.ToInt turns
		/// into -1, so the result is Guid.Empty rather than an exception.
		/// </summary>
		Guid CurMsrmntId()
		{
			return ilLIB.ToInt(tlMain.FocusedNode?.GetValue(tlcNodeType), -1) == (int)MsrmntNodeType.Measurement ? new Guid(tlMain.FocusedNode.GetValue(tlcId).ToString()) : Guid.Empty;
		}

		/// <summary>
		/// Rows of another tree list give "". Null means the focused row. Types below Sheet give
		/// "". A sheet row gives its own Id, and any other row gives its ParentId, which for a
		/// measurement is its sheet.
		/// </summary>
		string CurSheetId(TreeListNode aNode)
		{
			if (aNode != null && aNode.TreeList != tlMain) return "";
			var node = aNode == null ? tlMain.FocusedNode : aNode;
			var nodeType = node == null ? -1 : ilLIB.ToInt(node.GetValue(tlcNodeType), -1);
			return nodeType < (int)MsrmntNodeType.Sheet ? "" : nodeType == (int)MsrmntNodeType.Sheet ? node.GetValue(tlcId).ToString() : node.GetValue(tlcParentId).ToString();
		}

		/// <summary>
		/// Works out the drawing id for a row. A drawing row uses its own Id, and a sheet row uses
		/// its ParentId. A measurement row goes through its sheet id, and the drawing is then read
		/// from the data store.
		/// </summary>
		string CurDrawingId(TreeListNode aNode)
		{
			var curNodeDrwId = "";
			var curNodeSheetId = "";
			if (aNode != null && aNode.TreeList != tlMain) return "";
			var node = aNode == null ? tlMain.FocusedNode : aNode;
			var nodeType = node == null ? -1 : ilLIB.ToInt(node.GetValue(tlcNodeType), -1);
			if (node == null || nodeType <= (int)MsrmntNodeType.Root) return "";
			if (nodeType == (int)MsrmntNodeType.Drawing)
				curNodeDrwId = node.GetValue(tlcId).ToString();
			else if (nodeType == (int)MsrmntNodeType.Sheet)
				curNodeDrwId = node.GetValue(tlcParentId).ToString();
			else
				curNodeSheetId = CurSheetId(aNode);
			// The drawing id is taken only when the lookup by sheet id returns exactly one row;
			// zero or several rows leave the result "".
			if (curNodeDrwId == "" && curNodeSheetId != "")
			{
				var drwnDt = Proj.Services.ProjectsHostServices.LoadDrawing(new Guid(curNodeSheetId), "DRNGDrawingGID");
				if (drwnDt.Rows.Count == 1)
					curNodeDrwId = drwnDt.Rows[0]["DRNGDrawingGID"].ToString();
			}
			return curNodeDrwId;
		}

		/// <summary>
		/// Opens the focused row's sheet through HandleTreeClick and reports whether commands may
		/// go on. It fails while drawing, with no focus, without the 2D module, or when no document
		/// control results.
		/// </summary>
		bool GoToSheet(bool checkIfLocked)
		{
			if (ProjUI.IsDrawing) return false;
			if (tlMain.FocusedNode == null) return false;
			if (m_ActiveModule == null) return false;
			HandleTreeClick(true);
			if (CurDocCtrl == null) return false;
			// The sheet counts as editable only when the services report its document code, built
			// from project, drawing and sheet GIDs, as OpenForUse.
			var sheetEditable = Proj.Services.GetObjectMode(DataItem.Sheet, Proj.Services.DocCode(Proj.ProjGID, new Guid(m_ActiveModule.CurDoc.DrawingGID()), new Guid(CurDocCtrl.SheetGID))) == ObjectUseMode.OpenForUse;
			if (!sheetEditable)
			{
				// A sheet that is not editable blocks only callers that ask for the lock check;
				// the buttons are refreshed first so they reflect the locked state.
				if (checkIfLocked)
				{
					SetButtons();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the Visible cell (1 or 0) of the row whose key matches Id. The shared flag stops
		/// nested calls while the cell is being set, and finally clears it even if the Guid
		/// conversion or SetValue throws. No matching row is a no-op.
		/// </summary>
		protected override void SetMeasurementVisibility(string Id, bool Set2Visible)
		{
			if (m_SettingMeasurementVisibility) return;
			try
			{
				var vis = Set2Visible ? 1 : 0;
				m_SettingMeasurementVisibility = true;
				var node = tlMain.FindNodeByKeyID(TypeDescriptor.GetConverter(Guid.Empty).ConvertFrom(Id));
				if (node != null) node.SetValue(tlcVisible, vis);
			}
			finally
			{
				m_SettingMeasurementVisibility = false;
			}
		}

		/// <summary>
		/// Opens the sheet for a sheet or measurement row and syncs visibility; root and drawing
		/// rows return true without doing anything. False is returned only by the early exits.
		/// </summary>
		bool HandleTreeClick(bool Set2Visible)
		{
			if (ProjUI.IsDrawing) return false;
			if (m_ActiveModule == null) return false;
			var node = tlMain.FocusedNode;
			if (node == null) return false;
			var nodeType = ilLIB.ToInt(node.GetValue(tlcNodeType), -1);
			if (nodeType > (int)MsrmntNodeType.Drawing)
			{
				var curCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					// The focused key is stored for the length of the sheet open, so that an
					// UpdateTree run meanwhile can refocus the same row; finally clears it again.
					m_CurFocusedNodeKey = node[tlMain.KeyFieldName];
					var sheetId = nodeType == (int)MsrmntNodeType.Sheet ? node.GetValue(tlcId).ToString() : node.GetValue(tlcParentId).ToString();
					var openResult = MsrmntsBaseUIIntfc.OpenSheet(Proj, sheetId, false, DrawingOperationMode.Measurements);
					// A failed open still returns true, and the finally block restores the cursor
					// and clears the saved key.
					if (openResult == exnLib.OpeningSheetResult.Failed) return true;
					if (nodeType == (int)MsrmntNodeType.Measurement)
					{
						var msrmntId = node.GetValue(tlcId).ToString();
						// After a Saved result every measurement row of the sheet is re-synced.
						// Otherwise only this measurement's layer is toggled, and the tree cell is
						// set directly when SetLayerVisibility reports false.
						if (openResult == exnLib.OpeningSheetResult.Saved)
						{
							CurDocCtrl.ShowMeasurements(msrmntId);
							SetSheetMeasurementsVisibility(m_ActiveModule.CurDoc);
						}
						else
						{
							if (!CurDocCtrl.SetLayerVisibility(msrmntId, Set2Visible))
								SetMeasurementVisibility(msrmntId, Set2Visible);
						}
					}
					else
						SetSheetMeasurementsVisibility(m_ActiveModule.CurDoc);
				}
				finally
				{
					m_CurFocusedNodeKey = null;
					Cursor.Current = curCursor;
				}
			}
			return true;
		}

		protected override void DrawingSelectedPageChanged()
		{
			base.DrawingSelectedPageChanged();
		}

		/// <summary>
		/// Key and parent fields make tlMain build the hierarchy from the flat node list, with
		/// Guid.Empty marking top-level rows.
		/// </summary>
		protected override void SetupTree()
		{
			base.SetupTree();
			tlMain.KeyFieldName = "Id";
			tlMain.ParentFieldName = "ParentId";
			tlMain.RootValue = Guid.Empty;
			if (!m_EventRegistered)
			{
				tlMain.MouseDown += TreeList_MouseDown;
				tlMain.DoubleClick += tlMain_DoubleClick;
				tlMain.GetSelectImage += tlMain_GetSelectImage;
				tlMain.BeforeFocusNode += new BeforeFocusNodeEventHandler(tlMain_BeforeFocusNode);
				tlMain.CustomDrawNodeCell += tlMain_CustomDrawNodeCell;
				tlMain.AfterFocusNode += new NodeEventHandler(tlMain_AfterFocusNode);
				tlMain.FocusedNodeChanged += new FocusedNodeChangedEventHandler(tlMain_FocusedNodeChanged);
				tlMain.CompareNodeValues += new CompareNodeValuesEventHandler(tl_CompareNodeValues);
				riVisible.CheckedChanged += riVisible_CheckedChanged;
				m_EventRegistered = true;
			}
			tlcVisible.OptionsColumn.ReadOnly = false;
			tlcVisible.OptionsColumn.AllowEdit = true;

			tlMain.OptionsSelection.MultiSelect = true;
		}

		void tlMain_DoubleClick(object sender, EventArgs e)
		{
			HandleTreeClick(true);
		}

		/// <summary>
		/// Chooses the icon by node type. Measurement rows get the measurement icon only for
		/// measurement types 1 to 4; other types keep the default index.
		/// </summary>
		protected override void SetNodeImage(GetSelectImageEventArgs e)
		{
			if (e.Node != null)
			{
				switch (ilLIB.ToInt(e.Node.GetValue(tlcNodeType), -1))
				{
					case (int)MsrmntNodeType.Root:
						e.NodeImageIndex = m_FolderImageId;
						break;
					case (int)MsrmntNodeType.Drawing:
						e.NodeImageIndex = m_DrawingImageId;
						break;
					case (int)MsrmntNodeType.Sheet:
						e.NodeImageIndex = m_MeasurementsSheetImageId;
						break;
					case (int)MsrmntNodeType.Measurement:
						var msrmntType = ilLIB.ToInt(e.Node.GetValue(tlcMsrmntType), 0);
						if (msrmntType >= 1 && msrmntType <= 4)
							e.NodeImageIndex = m_MeasurementImageId;
						break;
				}
			}
		}

		void tlMain_GetSelectImage(object sender, GetSelectImageEventArgs e)
		{
			SetNodeImage(e);
		}

		/// <summary>
		/// Keeps focus where it is while a measurement command is drawing, so the focused row
		/// cannot change mid-command.
		/// </summary>
		void tlMain_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
		{
			if (ProjUI.IsDrawing) e.CanFocus = false;
		}

		/// <summary>
		/// The Visible checkbox can take focus only on measurement rows whose ParentId equals the
		/// open sheet's GID; rows of other sheets are display-only in that column.
		/// </summary>
		protected override void SetVisibilityColumnFocus(TreeListNode node)
		{
			if (node != null)
				tlcVisible.OptionsColumn.AllowFocus = ilLIB.ToInt(node.GetValue(tlcNodeType), -1) == (int)MsrmntNodeType.Measurement && CurDocCtrl != null && node.GetValue(tlcParentId).ToString() == CurDocCtrl.SheetGID;
		}

		void tlMain_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			SetVisibilityColumnFocus(e.Node);
		}

		void tlMain_AfterFocusNode(object sender, NodeEventArgs e)
		{
			SetButtons();
		}

		/// <summary>
		/// True only for sheet or measurement rows whose sheet id, which is the row's own Id for a
		/// sheet or its ParentId for a measurement, matches the open document's SheetGID.
		/// </summary>
		bool NodeCorrespondsToCurDoc(CustomDrawNodeCellEventArgs e)
		{
			var nodeType = ilLIB.ToInt(e.Node.GetValue(tlcNodeType), -1);
			if (nodeType == (int)MsrmntNodeType.Measurement || nodeType == (int)MsrmntNodeType.Sheet)
			{
				var curNodeSheetId = nodeType == (int)MsrmntNodeType.Sheet ? e.Node.GetValue(tlcId).ToString() : e.Node.GetValue(tlcParentId).ToString();
				if (CurDocCtrl != null && curNodeSheetId == CurDocCtrl.SheetGID) return true;
			}
			return false;
		}

		/// <summary>
		/// For measurement rows, the unit column shows the display unit, and the value column shows
		/// the formatted value followed by a space and that unit. A null unit gives the value
		/// alone, and a null value gives "". Setting Handled suppresses default painting: for
		/// measurement rows off the open sheet the Visible cell is left blank, and other rows paint
		/// only their description.
		/// </summary>
		void HandleCelltext(CustomDrawNodeCellEventArgs e, bool isCurDocNode)
		{
			if (ilLIB.ToInt(e.Node.GetValue(tlcNodeType), -1) == (int)MsrmntNodeType.Measurement)
			{
				if (e.Column == tlcValue || e.Column == tlcUnit)
				{
					var unit = e.Node.GetValue(tlcUnit);
					e.CellText = unit == null ? "" : UnitsLIB.GetDisplayUnit(exnLib.exnServices.ExnAppServices.Lib.BaseToDisplayUnit, unit.ToString());
					if (e.Column == tlcValue)
					{
						var value = e.Node.GetValue(tlcValue);
						e.CellText = value == null ? "" : ilLIB.Num2View(value.ToString()) + (e.CellText == "" ? "" : " " + e.CellText);
					}
				}
				else if (e.Column == tlcExpression)
					e.CellText = ilLIB.Num2View(e.CellText);
				e.Handled = isCurDocNode ? false : e.Column == tlcVisible;
			}
			else
				e.Handled = e.Column != tlcDescr;
		}

		/// <summary>
		/// Lightens the background of unselected measurement rows on the open sheet by a factor of
		/// 1.3, capped at 230 per channel. Example: a channel of 100 becomes 130, while 200 would
		/// give 260 and is clamped to 230.
		/// </summary>
		void DrawRibbon(CustomDrawNodeCellEventArgs e)
		{
			var isCurDocNode = ilLIB.ToInt(e.Node.GetValue(tlcNodeType), -1) == (int)MsrmntNodeType.Measurement && NodeCorrespondsToCurDoc(e);
			if (!e.Node.IsSelected && isCurDocNode)
			{
				var clr = tlMain.ViewInfo.PaintAppearance.Row.BackColor;
				const double lightness = 1.3;
				clr = Color.FromArgb(Math.Min(230, (int)Math.Round(clr.R * lightness)), Math.Min(230, (int)Math.Round(clr.G * lightness)), Math.Min(230, (int)Math.Round(clr.B * lightness)));
				e.Appearance.BackColor = clr;
			}
			HandleCelltext(e, isCurDocNode);
		}

		void tlMain_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			DrawRibbon(e);
		}

		/// <summary>
		/// Sorts the category column by its displayed lookup text, ignoring case, instead of by the
		/// stored category id.
		/// </summary>
		void tl_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
		{
			if (e.Column == tlcCategId)
				e.Result = string.Compare(e.Node1.GetDisplayText(e.Column), e.Node2.GetDisplayText(e.Column), StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// EndCurrentEdit commits the checkbox value to the row before HandleTreeClick opens the
		/// sheet and applies the new checked state.
		/// </summary>
		void riVisible_CheckedChanged(object sender, EventArgs e)
		{
			if (tlMain.FocusedNode == null) return;
			tlMain.EndCurrentEdit();
			HandleTreeClick((sender as CheckEdit).Checked);
		}

		/// <summary>
		/// Rebuilds the tree from the project's node list. The call is skipped while the project is
		/// opening, and m_Loading blocks reentrant rebuilds during the work; the counter is
		/// decremented in finally.
		/// </summary>
		protected override void UpdateTree(bool focusToTop)
		{
			if (ProjUI.OpeningProject) return;
			if (m_Loading > 0) return;
			base.UpdateTree(focusToTop);
			try
			{
				m_Loading += 1;
				tlMain.BeginUpdate();
				// The data source is detached and nodes cleared before rebinding, so stale rows
				// from the previous list are not kept.
				ilUIUtils.AssignDataSource(tlMain, null);
				tlMain.ClearNodes();
				tlMain.KeyFieldName = "Id";
				tlMain.ParentFieldName = "ParentId";
				tlMain.RootValue = Guid.Empty;
				ilUIUtils.AssignDataSource(tlMain, Msrmnts2dIntfc.Msrmnts2dTree(Proj).MsrmntsTreeNodes);
				tlcPos.SortOrder = SortOrder.Ascending;
				tlMain.ForceInitialize();
				tlMain.ExpandAll();
				tlMain.EndUpdate();
				TreeListSorted = false;
				GoToFirstNode();
				tlcId.OptionsColumn.ShowInCustomizationForm = false;
				tlcPos.OptionsColumn.ShowInCustomizationForm = false;
				tlcNodeType.OptionsColumn.ShowInCustomizationForm = false;
				tlcParentId.OptionsColumn.ShowInCustomizationForm = false;
				tlcMsrmntType.OptionsColumn.ShowInCustomizationForm = false;
				SetMsrmntVisibility(null, true);
				tlMain.OptionsSelection.InvertSelection = false;
				// Restores focus to the row HandleTreeClick saved when a sheet open triggered this
				// rebuild.
				if (m_CurFocusedNodeKey != null)
					tlMain.SetFocusedNode(tlMain.FindNodeByKeyID(m_CurFocusedNodeKey));
			}
			finally
			{
				m_Loading -= 1;
			}
		}

		/// <summary>
		/// With true, the existing category lookup is simply rebound to Proj.Categories. With
		/// false, a new lookup keyed by MCGID and showing MCDescr is created, given empty null text
		/// and no buttons, and assigned to the category column.
		/// </summary>
		protected override void UpdateRepositoryItems(bool updateDataSource)
		{
			if (updateDataSource)
			{
				if (tlcCategId.ColumnEdit is RepositoryItemLookUpEdit)
					ilUIUtils.AssignDataSource(tlcCategId.ColumnEdit as RepositoryItemLookUpEdit, Proj.Categories);
			}
			else
			{
				var rpstItems = tlMain.RepositoryItems;
				var rpstCategIdx = rpstItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Categories, "MCGID", "MCDescr", new string[] { "MCDescr" }));
				rpstItems[rpstCategIdx].NullText = "";
				(rpstItems[rpstCategIdx] as RepositoryItemLookUpEdit).Buttons.Clear();
				tlcCategId.ColumnEdit = rpstItems[rpstCategIdx];
			}
		}

		/// <summary>
		/// Loads the four node icons by key into the bar manager's image list and caches their
		/// indices; IndexOfKey returns -1 for a key that was not loaded.
		/// </summary>
		protected override void SetupImages()
		{
			var imgList = bmMain.Images as ImageList;
			ilStandardLIB.RsrcMngr.LoadImages(imgList, "FolderDrawing_16;MeasurementItem_16;SheetNode_16;DrawingNode_16");
			m_FolderImageId = imgList.Images.IndexOfKey("FolderDrawing_16");
			m_DrawingImageId = imgList.Images.IndexOfKey("DrawingNode_16");
			m_MeasurementsSheetImageId = imgList.Images.IndexOfKey("SheetNode_16");
			m_MeasurementImageId = imgList.Images.IndexOfKey("MeasurementItem_16");
		}
		/// <summary>
		/// Acts only on pncFocusNodeInfo data with a non-empty target id; ids not present in the
		/// tree are ignored.
		/// </summary>
		void FocusNode(object id)
		{
			var nodeId = id is pncFocusNodeInfo ? (id as pncFocusNodeInfo).FocusToNodeId : Guid.Empty;
			if (nodeId == Guid.Empty) return;
			var node = tlMain.FindNodeByKeyID(nodeId);
			if (node != null)
				tlMain.FocusedNode = node;
		}

		/// <summary>
		/// Reads MSRMNTGID, SheetGID and IsVisible tokens from the ';'-separated data. A
		/// measurement id takes precedence; otherwise every direct child of the sheet row gets
		/// Visible set. Example: SheetGID set, MSRMNTGID empty and IsVisible=0 clears Visible on
		/// all rows under that sheet.
		/// </summary>
		void SetMeasurementNodeVisibility(object data)
		{
			if (data == null) return;
			var msrmntId = Extensions.StringExtensions.ReadToken(data.ToString(), "MSRMNTGID", ";");
			var sheetId = Extensions.StringExtensions.ReadToken(data.ToString(), "SheetGID", ";");
			var set2Vis = Extensions.StringExtensions.ReadToken(data.ToString(), "IsVisible", ";") == "1";
			if (msrmntId != "")
				SetMeasurementVisibility(msrmntId, set2Vis);
			else if (sheetId != "")
			{
				var vis = set2Vis ? 1 : 0;
				var sheet = tlMain.FindNodeByKeyID(TypeDescriptor.GetConverter(Guid.Empty).ConvertFrom(sheetId));
				if (sheet != null)
				{
					tlMain.BeginUpdate();
					for (int i = 0; i < sheet.Nodes.Count; i++)
						sheet.Nodes[i].SetValue(tlcVisible, vis);
					tlMain.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Hides buttons whose license features are not supported. Export to CXN follows the
		/// CalcInTrees application flag instead of a license.
		/// </summary>
		protected override void SetButtonsVisibility()
		{
			if (!ButtonsInitialized) return;
			base.SetButtonsVisibility();
			SetBtnVisibility(BarMngrItem.DuplicateMeasurement, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnt));
			SetBtnVisibility(BarMngrItem.SetMsrmntsSelectionOn, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.DrgnTools));
			SetBtnVisibility(BarMngrItem.SetMsrmntsSelectionOff, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.DrgnTools));
			SetBtnVisibility(BarMngrItem.Copy2Drw, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.PasteMeasurements, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.PasteMeasurementValue, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.AnalyzeMeasurement, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CustomMeasurements));
			SetBtnVisibility(BarMngrItem.Export2CXN, ilLIB.AppFlags.CalcInTrees);
			SetBtnVisibility(BarMngrItem.AssignMeasurementToItems, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.WPs));
		}

		/// <summary>
		/// Enables buttons from the focused row. First, visible items are enabled by category:
		/// SheetIsOpen needs a document control, and the FocusedNodeIs categories need a matching
		/// row type. Button-specific rules are then combined with those results.
		/// </summary>
		protected override void SetButtons(object prms = null)
		{
			if (!ButtonsInitialized) return;
			base.SetButtons(prms);
			if (!ProjUI.IsDrawing)
			{
				int msrmntNodeType = 0, msrmntType = -1;
				var msrmtGID = GetNodeSpec(ref msrmntNodeType, ref msrmntType);
				foreach (BarManagerCategory cat in bmMain.Categories)
				{
					foreach (BarItem item in bmMain.Items)
						if (item.Visibility == BarItemVisibility.Always && item.Category == cat)
							if (cat.Name == BarMngrCateg.SheetIsOpen.ToString())
								item.Enabled = CurDocCtrl != null;
							else if (cat.Name == BarMngrCateg.FocusedNodeIsMeasurement.ToString())
								item.Enabled = msrmntNodeType == (int)MsrmntNodeType.Measurement;
							else if (cat.Name == BarMngrCateg.FocusedNodeIsSheet.ToString())
								item.Enabled = msrmntNodeType == (int)MsrmntNodeType.Sheet;
				}
				SetBtnAbility("bbiEdit__DrawingProperties", tlMain.FocusedNode != null && msrmntNodeType != (int)MsrmntNodeType.Root);
				SetBtnAbility("bbiOpenDocument__Sheet", msrmntNodeType == (int)MsrmntNodeType.Measurement || msrmntNodeType == (int)MsrmntNodeType.Sheet);
				if (m_ActiveModule != null)
				{
					SetBtnAbility("bbiPaste__Measurements", GetButton("bbiPaste__Measurements").Enabled && m_ActiveModule.CanPaste);
					SetBtnAbility(BarMngrItem.PasteMeasurementValue.ToString(), GetButton(BarMngrItem.PasteMeasurements).Enabled && m_ActiveModule.CanPaste);
					// Editing needs a positive measurement type on an editable document, or type 0
					// on a measurement row regardless of editability, and in both cases the
					// measurement must not be locked.
					SetBtnAbility("bbiEdit2__Measurement", GetButton("bbiEdit2__Measurement").Enabled && (msrmntType > 0 && m_ActiveModule.CurDocIsEditable || msrmntType == 0 && msrmntNodeType == (int)MsrmntNodeType.Measurement) && !ProjUI.MeasurementIsLocked(msrmtGID));
					SetBtnAbility("bbiAssignMeasurementToItems", GetButton("bbiAssignMeasurementToItems").Enabled && (msrmntType > 0 && m_ActiveModule.CurDocIsEditable || (msrmntType == 0 && msrmntNodeType == (int)MsrmntNodeType.Measurement)));
					SetBtnAbility("bbiDeleteX__Measurement", GetButton("bbiDeleteX__Measurement").Enabled && msrmntType > 0 && m_ActiveModule.CurDocIsEditable && !ProjUI.MeasurementIsLocked(msrmtGID));
					SetBtnAbility("bbiAdd__ContinuePositive", msrmntType > 0 && m_ActiveModule.CurDocIsEditable && !ProjUI.MeasurementIsLocked(msrmtGID));
					// Continue negative needs a measurement type above 1, while continue positive
					// accepts any type above 0; both need an editable document and an unlocked
					// measurement.
					SetBtnAbility("bbiSubtract__ContinueNegative", msrmntType > 1 && m_ActiveModule.CurDocIsEditable && !ProjUI.MeasurementIsLocked(msrmtGID));
					SetBtnAbility("bbiDuplicateMeasurement", GetButton("bbiDuplicateMeasurement").Enabled && msrmntType > 0 && m_ActiveModule.CurDocIsEditable);
					SetBtnAbility("bbiSubMeasurements", msrmntNodeType == (int)MsrmntNodeType.Measurement);
				}
			}
		}

		/// <summary>
		/// Handles only view notifications for this project; other messages go to the base class
		/// alone. RefreshViews rebuilds the tree only when the info says the refresh concerns 2D.
		/// The method returns true in every case.
		/// </summary>
		public override bool HandleNotification(INotificationMessage message)
		{
			base.HandleNotification(message);
			if (message is ProjectViewNotificationMessage)
			{
				var m = message as ProjectViewNotificationMessage;
				if (m.ProjId == Proj.ProjGID)
				{
					switch (m.Code)
					{
						case ProjectViewNotificationCode.RefreshViews:
							var info = m.Data as pncRefreshViewsInfo;
							if (info != null && info.Is2d)
								UpdateTree(true);
							break;
						case ProjectViewNotificationCode.UpdateRepositoryItems:
							UpdateRepositoryItems(true);
							break;
						case ProjectViewNotificationCode.SheetsAdded:
							SheetsAdded(m.Data, DrawingOperationMode.Measurements);
							break;
						case ProjectViewNotificationCode.FocusNode:
							FocusNode(m.Data);
							break;
						case ProjectViewNotificationCode.SetMeasurementVisibility:
							SetMeasurementNodeVisibility(m.Data);
							break;
						case ProjectViewNotificationCode.RefreshPage:
							SetVisibilityColumnFocus(tlMain.FocusedNode);
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The Delete key deletes only when the delete button is currently enabled, so it follows
		/// the same rules SetButtons applies.
		/// </summary>
		protected override bool HandleDelete()
		{
			if (GetButton(BarMngrItem.DeleteMeasurement).Enabled)
				DeleteMeasurement(CurMsrmntId());
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Visible editor stores 1 and 0, matching the integer values written by
		/// SetMeasurementVisibility and SetMeasurementNodeVisibility. Color values are stored as
		/// integers.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlcDescr = new TreeListColumn();
			this.tlcValue = new TreeListColumn();
			this.tlcClr = new TreeListColumn();
			this.tlcVisible = new TreeListColumn();
			this.tlcNodeType = new TreeListColumn();
			this.tlcParentId = new TreeListColumn();
			this.tlcMsrmntType = new TreeListColumn();
			this.tlcUnit = new TreeListColumn();
			this.tlcCategId = new TreeListColumn();
			this.tlcCount = new TreeListColumn();
			this.tlcLength = new TreeListColumn();
			this.tlcArea = new TreeListColumn();
			this.tlcVolume = new TreeListColumn();
			this.tlcExpression = new TreeListColumn();
			this.tlcComments = new TreeListColumn();
			this.tlcId = new TreeListColumn();
			this.tlcPos = new TreeListColumn();
			this.tlcLabel = new TreeListColumn();
			((ISupportInitialize)(this.tlMain)).BeginInit();
			((ISupportInitialize)(this.riColor)).BeginInit();
			((ISupportInitialize)(this.riVisible)).BeginInit();
			((ISupportInitialize)(this.sccMainTree)).BeginInit();
			this.sccMainTree.SuspendLayout();
			((ISupportInitialize)(this.bmMain)).BeginInit();
			((ISupportInitialize)(this.ppMain)).BeginInit();
			this.SuspendLayout();
			// 
			// tlMain
			// 
			this.tlMain.Columns.AddRange(new TreeListColumn[] {
				this.tlcDescr,
				this.tlcValue,
				this.tlcClr,
				this.tlcVisible,
				this.tlcNodeType,
				this.tlcId,
				this.tlcParentId,
				this.tlcMsrmntType,
				this.tlcUnit,
				this.tlcCategId,
				this.tlcCount,
				this.tlcLength,
				this.tlcArea,
				this.tlcVolume,
				this.tlcExpression,
				this.tlcComments,
				this.tlcPos,
				this.tlcLabel});
			this.tlMain.Cursor = Cursors.Default;
			this.tlMain.Size = new Size(431, 299);
			this.tlMain.TreeLevelWidth = 12;
			// 
			// riColor
			// 
			this.riColor.StoreColorAsInteger = true;
			// 
			// riVisible
			// 
			this.riVisible.ValueChecked = 1;
			this.riVisible.ValueUnchecked = 0;
			// 
			// sccMainTree
			// 
			this.sccMainTree.Location = new Point(0, 29);
			this.sccMainTree.PanelVisibility = SplitPanelVisibility.Panel1;
			this.sccMainTree.Size = new Size(431, 299);
			this.sccMainTree.SplitterPosition = 189;
			// 
			// bar1
			// 
			this.bar1.OptionsBar.AllowQuickCustomization = false;
			this.bar1.OptionsBar.DrawBorder = false;
			this.bar1.OptionsBar.DrawDragBorder = false;
			this.bar1.OptionsBar.RotateWhenVertical = false;
			this.bar1.OptionsBar.UseWholeRow = true;
			// 
			// ttcCommon
			// 
			this.ttcCommon.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
			this.ttcCommon.Appearance.Options.UseFont = true;
			// 
			// tlcDescr
			// 
			this.tlcDescr.Caption = "Descr";
			this.tlcDescr.FieldName = "Descr";
			this.tlcDescr.Name = "tlcDescr";
			this.tlcDescr.OptionsColumn.AllowEdit = false;
			this.tlcDescr.OptionsColumn.ReadOnly = true;
			this.tlcDescr.Visible = true;
			this.tlcDescr.VisibleIndex = 0;
			this.tlcDescr.Width = 166;
			// 
			// tlcValue
			// 
			this.tlcValue.Caption = "Value";
			this.tlcValue.FieldName = "Value";
			this.tlcValue.Name = "tlcValue";
			this.tlcValue.OptionsColumn.AllowEdit = false;
			this.tlcValue.OptionsColumn.ReadOnly = true;
			this.tlcValue.Visible = true;
			this.tlcValue.VisibleIndex = 1;
			this.tlcValue.Width = 62;
			// 
			// tlcClr
			// 
			this.tlcClr.Caption = "Color";
			this.tlcClr.ColumnEdit = this.riColor;
			this.tlcClr.FieldName = "Clr";
			this.tlcClr.Name = "tlcClr";
			this.tlcClr.OptionsColumn.AllowEdit = false;
			this.tlcClr.OptionsColumn.AllowFocus = false;
			this.tlcClr.OptionsColumn.ReadOnly = true;
			this.tlcClr.Visible = true;
			this.tlcClr.VisibleIndex = 2;
			this.tlcClr.Width = 47;
			// 
			// tlcVisible
			// 
			this.tlcVisible.Caption = "Visible";
			this.tlcVisible.ColumnEdit = this.riVisible;
			this.tlcVisible.FieldName = "Visible";
			this.tlcVisible.Name = "tlcVisible";
			this.tlcVisible.Visible = true;
			this.tlcVisible.VisibleIndex = 3;
			this.tlcVisible.Width = 69;
			// 
			// tlcNodeType
			// 
			this.tlcNodeType.Caption = "NodeType";
			this.tlcNodeType.FieldName = "NodeType";
			this.tlcNodeType.Name = "tlcNodeType";
			this.tlcNodeType.OptionsColumn.AllowEdit = false;
			this.tlcNodeType.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcNodeType.OptionsColumn.ReadOnly = true;
			this.tlcNodeType.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// tlcParentId
			// 
			this.tlcParentId.Caption = "ParentId";
			this.tlcParentId.FieldName = "ParentId";
			this.tlcParentId.Name = "tlcParentId";
			this.tlcParentId.OptionsColumn.AllowEdit = false;
			this.tlcParentId.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcParentId.OptionsColumn.ReadOnly = true;
			this.tlcParentId.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// tlcMsrmntType
			// 
			this.tlcMsrmntType.Caption = "MsrmntType";
			this.tlcMsrmntType.FieldName = "MsrmntType";
			this.tlcMsrmntType.Name = "tlcMsrmntType";
			this.tlcMsrmntType.OptionsColumn.AllowEdit = false;
			this.tlcMsrmntType.OptionsColumn.ReadOnly = true;
			this.tlcMsrmntType.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// tlcUnit
			// 
			this.tlcUnit.Caption = "Unit";
			this.tlcUnit.FieldName = "Unit";
			this.tlcUnit.Name = "tlcUnit";
			this.tlcUnit.OptionsColumn.AllowEdit = false;
			this.tlcUnit.OptionsColumn.ReadOnly = true;
			this.tlcUnit.Visible = true;
			this.tlcUnit.VisibleIndex = 4;
			this.tlcUnit.Width = 69;
			// 
			// tlcCategId
			// 
			this.tlcCategId.Caption = "CategId";
			this.tlcCategId.FieldName = "CategId";
			this.tlcCategId.Name = "tlcCategId";
			this.tlcCategId.OptionsColumn.AllowEdit = false;
			this.tlcCategId.OptionsColumn.ReadOnly = true;
			// 
			// tlcCount
			// 
			this.tlcCount.Caption = "Count";
			this.tlcCount.FieldName = "Count";
			this.tlcCount.Name = "tlcCount";
			this.tlcCount.OptionsColumn.AllowEdit = false;
			this.tlcCount.OptionsColumn.ReadOnly = true;
			// 
			// tlcLength
			// 
			this.tlcLength.Caption = "Length";
			this.tlcLength.FieldName = "Length";
			this.tlcLength.Name = "tlcLength";
			this.tlcLength.OptionsColumn.AllowEdit = false;
			this.tlcLength.OptionsColumn.ReadOnly = true;
			// 
			// tlcArea
			// 
			this.tlcArea.Caption = "Area";
			this.tlcArea.FieldName = "Area";
			this.tlcArea.Name = "tlcArea";
			this.tlcArea.OptionsColumn.AllowEdit = false;
			this.tlcArea.OptionsColumn.ReadOnly = true;
			// 
			// tlcVolume
			// 
			this.tlcVolume.Caption = "Volume";
			this.tlcVolume.FieldName = "Volume";
			this.tlcVolume.Name = "tlcVolume";
			this.tlcVolume.OptionsColumn.AllowEdit = false;
			this.tlcVolume.OptionsColumn.ReadOnly = true;
			// 
			// tlcExpression
			// 
			this.tlcExpression.Caption = "Expression";
			this.tlcExpression.FieldName = "Expression";
			this.tlcExpression.Name = "tlcExpression";
			this.tlcExpression.OptionsColumn.AllowEdit = false;
			this.tlcExpression.OptionsColumn.ReadOnly = true;
			// 
			// tlcComments
			// 
			this.tlcComments.Caption = "Comments";
			this.tlcComments.FieldName = "Comments";
			this.tlcComments.Name = "tlcComments";
			this.tlcComments.OptionsColumn.AllowEdit = false;
			this.tlcComments.OptionsColumn.ReadOnly = true;
			// 
			// tlcId
			// 
			this.tlcId.Caption = "Id";
			this.tlcId.FieldName = "Id";
			this.tlcId.Name = "tlcId";
			// 
			// tlcPos
			// 
			this.tlcPos.Caption = "Pos";
			this.tlcPos.FieldName = "Pos";
			this.tlcPos.Name = "tlcPos";
			// 
			// tlcLabel
			// 
			this.tlcLabel.Caption = "Label";
			this.tlcLabel.FieldName = "Label";
			this.tlcLabel.Name = "tlcLabel";
			this.tlcLabel.OptionsColumn.AllowEdit = false;
			this.tlcLabel.OptionsColumn.ReadOnly = true;
			// 
			// Msrmnts2dTreeCtrl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "Msrmnts2dTreeCtrl";
			this.Size = new Size(431, 328);
			((ISupportInitialize)(this.tlMain)).EndInit();
			((ISupportInitialize)(this.riColor)).EndInit();
			((ISupportInitialize)(this.riVisible)).EndInit();
			((ISupportInitialize)(this.sccMainTree)).EndInit();
			this.sccMainTree.ResumeLayout(false);
			((ISupportInitialize)(this.bmMain)).EndInit();
			((ISupportInitialize)(this.ppMain)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
