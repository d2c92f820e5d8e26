/*
 * Shows the work breakdown tree, with 2D measurements as child rows under their work items, and
 * uses it to drive the drawing sheets. The tree is bound to a table keyed by WPGID with parent
 * ObjParentGID. Toolbar and popup clicks go through bb_ItemClick to handlers. Most measurement
 * handlers read the single selected row through GetNodeSpec, open its sheet through GoToSheet,
 * PrepareWPsNodeSheet and GoToWPDrawing, then call the current document or operation mode.
 * SetButtons recomputes which buttons are enabled after selection and sheet changes.
 * HandleNotification rebuilds the tree, refreshes lookups, moves focus or sets the Visible column
 * in response to project view messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using exnLib;
using exnLib.exnServices;
using exnLib.MainOps;
using exnMediatorLib;
using exnMediatorLib.ParameterClasses;
using exnMsrmnts2d;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using Extensions;
using HostServices;
using ILStandardLIB;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Professional.vdObjects;

namespace norriVel
{
	public class WBSTreeCtrl : Base2dTreeCtrl
	{
		#region Vars
		/// <summary>
		/// Value that GetNodeSpec stores in msrmntNodeType when the single selected row is a
		/// measurement. Other code compares against it to tell measurement rows from work item or
		/// group rows.
		/// </summary>
		private const int NodeIsMeasurement = 3;
		/// <summary>
		/// Image indexes for work item rows, filled by SetupImages with four entries in a fixed
		/// order. SetNodeImage indexes this list with the row's WIType, so the order of those Add
		/// calls decides which icon each type gets.
		/// </summary>
		private List<int> m_WPImageIDs = new List<int>();
		/// <summary>
		/// Stays -1 until SetupImages has run.
		/// </summary>
		private int m_GroupImageId = -1;
		protected int m_MeasurementImageId = -1;

		/// <summary>
		/// Makes SetupTree attach its tree and editor handlers only once. Without it, each repeated
		/// SetupTree call would add another subscription and every handler would run several times
		/// per event.
		/// </summary>
		private bool m_EventRegistered = false;
		/// <summary>
		/// 1 or 0, written by NodeValid into the Visible column of every row on sheet m_SheetGID.
		/// </summary>
		private int m_VisibleValue;
		/// <summary>
		/// Sheet id that NodeValid compares, ignoring case, with each row's SheetGID.
		/// SetMeasurementNodeVisibility overwrites it on every call, even when only a measurement
		/// id is used.
		/// </summary>
		private string m_SheetGID;
		/// <summary>
		/// Set to true only while PrepareWPsNodeSheet opens a sheet. During that time
		/// DrawingSelectedPageChanged leaves the focused row alone instead of jumping to the first
		/// row of the new sheet.
		/// </summary>
		private bool m_SkipSetFocuseNode = false;

		/// <summary>
		/// The move and create helpers are built only by the IProjectUI constructor, over the same
		/// project and tree. They stay null after the parameterless constructor, so MoveMsrmnts and
		/// CopyMsrmnts rely on the other constructor having been used.
		/// </summary>
		private WbsMoveMsrmnts m_WbsMoveMsrmnts = null;
		private WbsCreateNewMsrmnts m_WbsCreateNewMsrmnts = null;

		private System.ComponentModel.IContainer components = null;
		protected TreeListColumn tlcObjPos;
		protected TreeListColumn tlcWPCode;
		protected TreeListColumn tlcWPDescr;
		protected TreeListColumn tlcSheetGID;
		protected TreeListColumn tlcObjType;
		protected TreeListColumn tlcQnt;
		protected TreeListColumn tlcWPUnit;
		protected TreeListColumn tlcWPPrice;
		protected TreeListColumn tlcColor;
		protected TreeListColumn tlcWPExpr;
		protected TreeListColumn tlcWPComments;
		protected TreeListColumn tlcMSRMNTMCGID;
		protected TreeListColumn tlcMSRMNTGID;
		protected TreeListColumn tlcVisible;
		protected TreeListColumn tlcMSRMNTType;
		protected TreeListColumn tlcCount;
		protected TreeListColumn tlcLength;
		protected TreeListColumn tlcArea;
		private TreeListColumn tlcWPId;
		private TreeListColumn tlcWIType;
		protected TreeListColumn tlcLabel;
		#endregion

		/// <summary>
		/// Builds a new Guid from the same constant text on every read, so every instance reports
		/// the same notification client id.
		/// </summary>
		public override Guid NtfctnClientId { get { return new Guid("{A00F066F-E2B1-4823-8171-D33F048DC084}"); } }
		/// <summary>
		/// The active project module seen through the 2D measurement UI interface. It is null when
		/// that module is not a 2D one, and SetButtons and GoToSheet then return early.
		/// </summary>
		private IProjectModuleMsrmnts2dUI m_ActiveModule { get { return ProjUI.ActiveModule as IProjectModuleMsrmnts2dUI; } }
		/// <summary>
		/// The shared control-name prefix followed by the WorkItems panel name.
		/// </summary>
		protected override string CtrlAuxName { get { return ilStandardLIB.CtrlAuxNamePrefix + ProjectPanel.WorkItems.ToString(); } }
		protected override string LayoutVersion { get { return "92E4BC87-EE09-41E3-95E2-196B6EAAFE30"; } }

		#region Constructors
		/// <summary>
		/// Builds only the designer columns. Proj-dependent helpers are not created here.
		/// </summary>
		public WBSTreeCtrl()
		{
			InitializeComponent();
		}


		public WBSTreeCtrl(IProjectUI projUI)
			: base(projUI)
		{
			// Columns are created before the helpers so the tree passed to them is fully
			// configured.
			InitializeComponent();
			m_WbsMoveMsrmnts = new WbsMoveMsrmnts(Proj, tlMain);
			m_WbsCreateNewMsrmnts = new WbsCreateNewMsrmnts(Proj, tlMain);
		}
		#endregion

		#region Buttons operations

		/// <summary>
		/// Runs after base loading so that only the tree panel of the split container is shown.
		/// </summary>
		protected override void AfterLoad()
		{
			base.AfterLoad();
			sccMainTree.PanelVisibility = SplitPanelVisibility.Panel1;
		}

		/// <summary>
		/// Registers every button with a category, builds the toolbar from a list of links, then
		/// extends that same list with more links to build the popup menu. Buttons in the
		/// FocusedNodeIsMeasurement and SheetIsOpen categories are enabled or disabled by the
		/// category pass in SetButtons.
		/// </summary>
		public override void AddButtons()
		{
			BarButton[] buttons = {
									new BarButtonBririzo { Id = 1, Item = BarMngrItem.NonDrawingMeasurement,					Category = "FocusedWPNodeIsNotGroup" },
									new BarButtonBririzo { Id = 3, Item = BarMngrItem.NewMeasurement,							Category = "FocusedWPNodeIsNotGroup" },
									new BarButtonBririzo { Id = 4, Item = BarMngrItem.ExportWPsToExcel,							Category = BarMngrCateg.ProjectIsOpen.ToString(), PaintStyle = bbPaintStyle.CaptionGlyph, Type = bbType.SplitText},
									new BarButtonBririzo { Id = 5, Item = BarMngrItem.ExportWPsList,								Category = BarMngrCateg.ProjectIsOpen.ToString() },
									new BarButtonBririzo { Id = 6, Item = BarMngrItem.ExportMsrmntsTable,						Category = BarMngrCateg.ProjectIsOpen.ToString() },
									new BarButtonBririzo { Id = 7, Item = BarMngrItem.EditMeasurement,							Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 8, Item = BarMngrItem.AnalyzeMeasurements,						Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 9, Item = BarMngrItem.DuplicateMeasurement,					Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 10, Item = BarMngrItem.DeleteMeasurement,						Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 11, Item = BarMngrItem.ContinueMeasurement,					Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 12, Item = BarMngrItem.ContinueMeasurementNewPart,			Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 13, Item = BarMngrItem.SelectNodeMeasurements,					Category = BarMngrCateg.SheetIsOpen.ToString() },
									new BarButtonBririzo { Id = 14, Item = BarMngrItem.DeselectNodeMeasurements,					Category = BarMngrCateg.SheetIsOpen.ToString() },
									new BarButtonBririzo { Id = 15, Item = BarMngrItem.CopyVisible,								Category = BarMngrCateg.SheetIsOpen.ToString() },
									new BarButtonBririzo { Id = 16, Item = BarMngrItem.Paste,									Category = BarMngrCateg.SheetIsOpen.ToString() },
									new BarButtonBririzo { Id = 17, Item = BarMngrItem.Tools,									Category = BarMngrCateg.SheetIsOpen.ToString(), PaintStyle = bbPaintStyle.CaptionGlyph, Type = bbType.SplitText},
									new BarButtonBririzo { Id = 18, Item = BarMngrItem.SumMsrmntsTable,							Category = BarMngrCateg.SheetIsOpen.ToString(), Caption="Sum visible"},
									new BarButtonBririzo { Id = 19, Item = BarMngrItem.ExpandAll,								Category = BarMngrCateg.ProjectIsOpen.ToString() },
									new BarButtonBririzo { Id = 20, Item = BarMngrItem.CollapseAll,							Category = BarMngrCateg.ProjectIsOpen.ToString() },
									new BarButtonBririzo { Id = 21, Item = BarMngrItem.AssignMeasurementToItems,				Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 22, Item = BarMngrItem.GetHyperlink,							Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString(),
										Caption = "Edit hyperlink"},
									new BarButtonBririzo { Id = 23, Item = BarMngrItem.OpenHyperlink,							Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString() },
									new BarButtonBririzo { Id = 24, Item = BarMngrItem.CopyMsrmntsToWbsItems,					Category = BarMngrCateg.ProjectIsOpen.ToString()},
									new BarButtonBririzo { Id = 25, Item = BarMngrItem.MoveMsrmntsToWbsItems,					Category = BarMngrCateg.ProjectIsOpen.ToString()},
									new BarButtonBririzo { Id = 26, Item = BarMngrItem.EditMsrmnts,							Category = BarMngrCateg.ProjectIsOpen.ToString()},
									new BarButtonBririzo { Id = 27, Item = BarMngrItem.ZoomOnMeasurement,						Category = BarMngrCateg.FocusedNodeIsMeasurement.ToString()},
									new BarButtonBririzo { Id = 28, Item = BarMngrItem.PasteText,								Category = BarMngrCateg.SelectedText.ToString()}
			};


			// Every click goes to bb_ItemClick, which switches on these Id values, so an Id
			// changed here must also be changed in that switch.
			BarButton.AddToBarManager(bmMain, buttons, bb_ItemClick);

			// Organize items into bars and groups
			List<ButtonLink> barLinks = new List<ButtonLink>
			{
				new ButtonLink(1, false),
				new ButtonLink(3, false),
				new ButtonLink(4, true) {Items = new[] {new ButtonLink(5, false), new ButtonLink(6, false)}},
				// Element 4 is ExportToExcel
				new ButtonLink(7, true),
				new ButtonLink(8, false),
				new ButtonLink(9, false),
				new ButtonLink(10, false),
				new ButtonLink(11, false),
				new ButtonLink(12, false),
				new ButtonLink(13, true),
				new ButtonLink(14, false),
				new ButtonLink(15, false),
				new ButtonLink(16, false),
				new ButtonLink(17, true) {Items = new[] {new ButtonLink(18, false)}},
			};

			// The toolbar gets the fourteen top-level links in the list at this point, with 5 and
			// 6 under link 4 and 18 under link 17.
			ButtonLink.AddToBar(bmMain.Bars["Tools"], barLinks);	

			// Add items to the popup menu
			barLinks.Insert(13, new ButtonLink { ButtonId = 28 }); // add Paste text
			barLinks[0].BeginGroup = true;
			barLinks.Insert(0, new ButtonLink { ButtonId = 19 });
			barLinks.Insert(1, new ButtonLink { ButtonId = 20 });
			barLinks.Insert(11, new ButtonLink(24));
			barLinks.Insert(12, new ButtonLink(25));
			barLinks.Insert(13, new ButtonLink(26));
			barLinks.Insert(14, new ButtonLink(21));
			barLinks.Add(new ButtonLink(22, true));
			barLinks.Add(new ButtonLink(23));
			barLinks.Insert(7, new ButtonLink(27));
			ButtonLink.AddToPopup(ppMain, barLinks);
			// End of menu expanding

			MainFrmOperations.PrepareButtons(this, bmMain);
		}


		/// <summary>
		/// Ids 4 and 17 are split buttons whose actions sit in their drop-downs, so they do nothing
		/// here. Id 28 falls through to 16 and passes true, so the module can tell Paste text from
		/// Paste. No button uses Id 2. The method is virtual so derived controls can add cases.
		/// </summary>
		protected virtual void bb_ItemClick(object sender, ItemClickEventArgs e)
		{
			switch (e.Item.Id)
			{
				case 1: NonDrawingMeasurement(Guid.Empty); break;
				case 3: NewMeasurement(); break;
				case 4: break;
				case 5: ExportWPs(); break;
				case 6: ExportWPMeasurementsTable(); break;
				case 7: EditMeasurement(); break;
				case 8: AnalyzeMeasurements(); break;
				case 9: DuplicateMeasurement(CurMsrmntId()); break;
				case 10: DoDeleteMeasurement(); break;
				case 11: ContinueMeasurement(true, CurMsrmntId()); break;
				case 12: ContinueMeasurement(false, CurMsrmntId()); break;
				case 13: SetMsrmntsSelection(true); break;
				case 14: SetMsrmntsSelection(false); break;
				case 15: m_ActiveModule.CopyVisible(); break;
				case 28:
				case 16: m_ActiveModule.PasteMeasurements(e.Item.Id == 28); break;
				case 17: break; // Tools - do nothing - only popup
				case 18: m_ActiveModule.SumVisibleMeasurements(Msrmnts2dIntfc.WBSMeasurementsTree(Proj), "Qnt"); break;
				case 19: tlMain.ExpandAll(); break;
				case 20: tlMain.CollapseAll(); break;
				case 21: AssignMeasurementToItems(); break;
				case 22: GetHyperlink(); break;
				case 23: OpenUri(); break;
				case 24: CopyMsrmnts(); break;
				case 25: MoveMsrmnts(); break;
				case 26: EditMsrmnts(); break;
				case 27: ZoomOnMsrmnt(CurMsrmntId()); break;
			}
		}
		/// <summary>
		/// Hands the tree's column objects to WbsTreeAction so it can read ids, types, sheets and
		/// units from the selected rows. Copy and move pass true for both flags; edit passes false
		/// for both.
		/// </summary>
		private SelectedWBSMsrmnts GetSelectedMsrmnts(bool checkUnits, bool clearMultiple)
		{
			SelectWBSMsrmntsParams p = new SelectWBSMsrmntsParams
			{
				MsrmntIdClmn = tlcMSRMNTGID,
				MsrmntParentId = tlMain.ParentFieldName,
				MsrmntTypeClmn = tlcMSRMNTType,
				SheetIdClmn = tlcSheetGID,
				WPUnitClmn = tlcWPUnit,
				DescrClmn = tlcWPDescr,
				NodeTypeClmn = tlcObjType,
				ClearMultiple = clearMultiple,
				CheckUnits = checkUnits
			};

			WbsTreeAction wba = new WbsTreeAction(Proj, tlMain);
			return wba.SelectedWBSMsrmnts(p);
		}
		/// <summary>
		/// Opens the single-select WBS dialog. It allows only work items for Absolute projects and
		/// any node otherwise. The returned id is then looked up in Proj.WBS. Returns Guid.Empty
		/// when the dialog returns nothing, or when the id does not match exactly one row; the
		/// latter case also shows a message.
		/// </summary>
		private Guid GetWI(string unit)
		{
			string wi = Proj.MdtrExec(ProjMdtrActions.WBSSelectDialog,
				new WBSSelectionPrms { SelMode = Proj.ProjType == (int)ProjectType.Absolute ? WBSSelMode.WI : WBSSelMode.Any,
										MultiSelect = false,
										NoneVisible = false }, false) as string;
			// Both an empty result and the empty Guid's text count as no selection.
			if (string.IsNullOrEmpty(wi) || (wi == Guid.Empty.ToString()))
				return Guid.Empty;
			DataRow[] drs = Proj.WBS.Select("WPGID = '" + wi + "'");
			if (drs.Length != 1)
			{
				ilLIB.MsgBoxRsrc("WorkItemNotFound");
				return Guid.Empty;
			}
			string wiUnit = ilLIB.o2s(drs[0]["WPUnit"]);
			// Units are compared ignoring case. A mismatch is passed to MessageException with both
			// units in parentheses, the selection's unit first.
			if (string.Compare(wiUnit, unit, true) != 0)
				ilLIB.MessageException(ilStandardLIB.RsrcMngr.GetStrRsrc("WorkItemHasDifferentUnit") +
					" (" + unit + ") (" + wiUnit + ")");
			return new Guid(wi);
		}
		/// <summary>
		/// Takes the selected measurements and asks for a target work item. A target that is itself
		/// among the selected rows is refused. Otherwise m_WbsCreateNewMsrmnts creates copies under
		/// the target and focus moves to it. Warnings about measurements found in several work
		/// items are collected with the action's own errors and shown in one box. The early returns
		/// inside try leave the method, so in those cases nothing is shown.
		/// </summary>
		private void CopyMsrmnts()
		{
			SelectedWBSMsrmnts selected = GetSelectedMsrmnts(true, true);
			List<string> errorMessagesOfAction = null;
			if (selected.Selected.Count > 0)
			{
				Cursor oldCursor = Cursor.Current;
				try
				{
					// Get WI
					Guid wiGid = GetWI(selected.WIUnit);
					// An empty id means the dialog was cancelled or the work item was not found;
					// GetWI has already shown any message.
					if (wiGid == Guid.Empty)
						return;
					if (selected.WIInSelected(wiGid))
					{
						ilLIB.MsgBoxRsrc("WorkItemInSelected");
						return;
					}

					Cursor.Current = Cursors.WaitCursor;
					errorMessagesOfAction = m_WbsCreateNewMsrmnts.DoExecute(
						selected.Selected, wiGid);
					// Focus moves to the target work item row so the result is in view.
					tlMain.SetFocusedNode(tlMain.FindNodeByKeyID(wiGid));
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
			StringBuilder errMsg = new StringBuilder();
			if (selected.InMultipleWorkItems.Count > 0)
				errMsg.AppendLine(ilStandardLIB.RsrcMngr.GetStrRsrc("MsrmntMultipleInstancesFound"));
			if (errorMessagesOfAction != null)
			{
				foreach (string s in errorMessagesOfAction)
					errMsg.AppendLine(s);
			}
			if (errMsg.Length > 0)
				ilLIB.MsgBox(errMsg.ToString());
		}
		/// <summary>
		/// Works like CopyMsrmnts but moves the selected measurements. Measurements whose rows
		/// showed Visible = "1" before the move are shown again afterwards. The same warnings are
		/// collected, and the early returns skip the message box in the same way.
		/// </summary>
		private void MoveMsrmnts()
		{
			SelectedWBSMsrmnts selected = GetSelectedMsrmnts(true, true);
			List<string> errorMessagesOfAction = null;
			if (selected.Selected.Count > 0)
			{
				Cursor oldCursor = Cursor.Current;
				try
				{
					// Get WI
					Guid wiGid = GetWI(selected.WIUnit);
					if (wiGid == Guid.Empty)
						return;
					if (selected.WIInSelected(wiGid))
					{
						ilLIB.MsgBoxRsrc("WorkItemInSelected");
						return;
					}
					
					// Visibility is read before DoExecute, while the selected rows can still be
					// found by their old KeyId.
					List<Guid> visibleMsrs = new List<Guid>();
					foreach(WBSMsrmntActionInfo item in selected.Selected)
						if (tlMain.FindNodeByKeyID(item.KeyId)
								.GetValue(tlcVisible).ToString() == "1")
							visibleMsrs.Add(item.MsrmntId);
					Cursor.Current = Cursors.WaitCursor;
					errorMessagesOfAction = m_WbsMoveMsrmnts.DoExecute(
						selected.Selected, wiGid);
					// Visibility is restored by measurement id, so it reaches every row that now
					// carries that measurement.
					foreach (Guid msrmntId in visibleMsrs)
						SetMeasurementVisibility(msrmntId.ToString(), true);
					tlMain.SetFocusedNode(tlMain.FindNodeByKeyID(wiGid));
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
			StringBuilder errMsg = new StringBuilder();
			if (selected.InMultipleWorkItems.Count > 0)
				errMsg.AppendLine(ilStandardLIB.RsrcMngr.GetStrRsrc("MsrmntMultipleInstancesFound"));
			if (errorMessagesOfAction != null)
			{
				foreach (string s in errorMessagesOfAction)
					errMsg.AppendLine(s);
			}
			if (errMsg.Length > 0)
				ilLIB.MsgBox(errMsg.ToString());
		}
		/// <summary>
		/// No unit check and no clearing of measurements found in several items. The selection is
		/// converted and passed to WbsEditMsrmnts as it is.
		/// </summary>
		private void EditMsrmnts()
		{
			SelectedWBSMsrmnts selected = GetSelectedMsrmnts(false, false);
			WbsEditMsrmnts we = new WbsEditMsrmnts(Proj, tlMain);
			we.DoExecute(we.ConvertList(selected.Selected));
		}
		/// <summary>
		/// For a measurement row, opens that measurement's hyperlink; for a work item row, the work
		/// item's hyperlink. Group rows, and selections that are not a single row, return without
		/// doing anything.
		/// </summary>
		private void OpenUri()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			if (nodeSpec.msrmntGID == Guid.Empty && !nodeSpec.IsWP )
				return;
			string uri = ((nodeSpec.msrmntGID != Guid.Empty) ? Proj.MdtrExec(
				ProjMdtrActions.GetMeasurementHyperlink, nodeSpec.msrmntGID, false).ToString() :
				Proj.MdtrExec(ProjMdtrActions.GetWBSItemHyperlink, nodeSpec.wpGID, false).ToString());
			ilStandardLIB.OpenUri(uri);
		}

		/// <summary>
		/// Loads the current link into uri, which the input dialog receives by ref as its starting
		/// text. The edited text is written back only when the dialog confirms, and always to the
		/// same kind of object it was read from.
		/// </summary>
		private void GetHyperlink()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			if (nodeSpec.msrmntGID == Guid.Empty && !nodeSpec.IsWP)
				return;
			object uri = ((nodeSpec.msrmntGID != Guid.Empty) ? Proj.MdtrExec(
				ProjMdtrActions.GetMeasurementHyperlink, nodeSpec.msrmntGID, false) :
				Proj.MdtrExec(ProjMdtrActions.GetWBSItemHyperlink, nodeSpec.wpGID, false));
			if (InputValueFrm.GetValue(ilStandardLIB.RsrcMngr.GetStrRsrc("EnterHyperlink"),
				ilStandardLIB.RsrcMngr.GetStrRsrc("Hyperlink"), "H", false, 400, ref uri))
			{
				if (nodeSpec.msrmntGID != Guid.Empty)
					Proj.MdtrExec(ProjMdtrActions.SetMeasurementHyperlink,
						new HyperlinkPrms(nodeSpec.msrmntGID, uri.ToString()), false);
				else
					Proj.MdtrExec(ProjMdtrActions.SetWBSItemHyperlink,
						new HyperlinkPrms(nodeSpec.wpGID, uri.ToString()), false);
			}
		}
		/// <summary>
		/// With the hyperlink flag off, both hyperlink buttons are hidden and nothing else changes.
		/// Otherwise the edit button is enabled for measurement or work item rows. The open button
		/// appears only when a non-empty link exists, and shows that link as its caption. When the
		/// edit button is disabled, uri stays null, so the open button is hidden.
		/// </summary>
		protected override void BeforePopup()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();

			BarItem bbShowHyperlinks = GetButton(BarMngrItem.GetHyperlink);
			BarItem bbUri = GetButton(BarMngrItem.OpenHyperlink);

			if (!AppSpec.Flags.WBSHyperlinkAvailable)
			{
				bbShowHyperlinks.Visibility = bbUri.Visibility = BarItemVisibility.Never;
				return;
			}

			bbShowHyperlinks.Enabled = true;
			if (nodeSpec.msrmntGID == Guid.Empty && (!AppSpec.Flags.WBSHyperlinkAvailable || !nodeSpec.IsWP))
				bbShowHyperlinks.Enabled = false;
			string uri = !bbShowHyperlinks.Enabled ? null : ((nodeSpec.msrmntGID != Guid.Empty) ? Proj.MdtrExec(
					ProjMdtrActions.GetMeasurementHyperlink, nodeSpec.msrmntGID, false).ToString() :
					Proj.MdtrExec(ProjMdtrActions.GetWBSItemHyperlink, nodeSpec.wpGID, false).ToString());
			bbUri.Visibility = string.IsNullOrEmpty(uri) ? BarItemVisibility.Never : BarItemVisibility.Always;
			bbUri.Caption = uri;
			bbUri.Enabled = true;
		}

		/// <summary>
		/// Returns the ObjType cell as text, or "" for a null node or a null cell. This lets
		/// callers pass the result straight to IsMeasurementRow and IsWIRow.
		/// </summary>
		protected string ObjType(TreeListNode nd)
		{
			if ((nd != null) && (nd.GetValue(tlcObjType) != null))
				return nd.GetValue(tlcObjType).ToString();
			return "";
		}
		
		/// <summary>
		/// Guid.Empty creates a new 2D measurement with no drawing, no owner and no custom type, in
		/// New mode. Any other id loads that measurement in Edit mode. The measurement is saved,
		/// with a notification, for any dialog result except Cancel.
		/// </summary>
		private void NonDrawingMeasurement(Guid msrmntGID)
		{
			Msrmnt2d msr = null;
			if (msrmntGID == Guid.Empty)
			{
				msr = MsrmntBase.AddMeasurement(OperationId, Proj, Guid.Empty, Guid.Empty, MsrmntClassType.Measurement2d, "B003", null, null) as Msrmnt2d;
				msr.MsrmntDrngOperations = null;
				msr.MSRMNTCustomMeasurementGID = Guid.Empty.ToString();
				// AddMeasurement leaves MSRMNTType = -1, Non drawing 2d measurement can't be in this state
				msr.MSRMNTType = 0;
				msr.OperationMode = MeasurementOpMode.New;
			}
			else
			{
				msr = MsrmntBase.LoadMeasurement(OperationId, Proj, msrmntGID, MsrmntClassType.Measurement2d) as Msrmnt2d;
				msr.OperationMode = MeasurementOpMode.Edit;
			}

			using (Msrmnt2dFrm mfrm = new Msrmnt2dFrm(Proj, msr))
			{
				if (mfrm.ShowDialog() == DialogResult.Cancel)
					return;
				msr.Save(new MsrmntSaveParams { NotifyAfterSave = true });
			}
		}

		/// <summary>
		/// Takes the unit from the parent work item when a measurement row is focused, otherwise
		/// from the focused row. The dialog picks the sheet and the measurement type. The tree
		/// selection is stored and restored around the sheet opening, so SelectedWbsItems and later
		/// steps still see the user's rows.
		/// </summary>
		protected void NewMeasurement()
		{
			TreeListNode tln = tlMain.FocusedNode;
			if (tln == null)
				return;
			if (IsTextNode(tln))
				return;
			string unit = exnLibUtils.IsMeasurementRow(ObjType(tlMain.FocusedNode)) ? tlMain.FocusedNode.ParentNode.GetValue(tlcWPUnit).ToString() : tlMain.FocusedNode.GetValue(tlcWPUnit).ToString();
			using (NewMsrmnt2dFrm mfrm = new NewMsrmnt2dFrm(Proj, UnitsLIB.UnitType(ExnAppServices.Lib.UnitAliases, unit), DrawingOperationMode.DrawingGUI))
			{
				if (mfrm.ShowDialog() != DialogResult.OK)
					return;
				List<object> objs = ilLIB.StoreSelected(tlMain);
				OpeningSheetResult result = GoToWPDrawing(SelectedWbsItems(), mfrm.SheetGID.ToString(), true);
				ilLIB.RestoreSelected(tlMain, objs);
				
				if (CurDocCtrl == null)
					return;
				
				// On a read-only sheet the locked warning appears only when the open result was
				// not OpenedOk. The buttons are refreshed and no drawing starts.
				if (CurDocCtrl.FrmIsReadOnly)
				{
					if(result != OpeningSheetResult.OpenedOk)
						XtraMessageBox.Show(string.Format(ilStandardLIB.RsrcMngr.GetStrRsrc("DataAreLocked"), CurDocCtrl.UserEditingSheet), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					SetButtons();
					return;
				}
				// Starts drawing the chosen type in the current operation mode.
				CurOperationModeBase.AddMeasurement(mfrm.MeasurementType, mfrm.CustomMeasurementGID);
			}
		}
		/// <summary>
		/// Broadcasts DataHasChanged for this project, then shows the export dialog modally.
		/// </summary>
		private void ExportWPs()
		{
			NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ILVSLib.ProjectDomainNotificationCode.DataHasChanged, Proj.ProjGID, null));
			using (WPMeasurementsTreeFrm wfrm = new WPMeasurementsTreeFrm(Proj))
				wfrm.ShowDialog();
		}
		/// <summary>
		/// Broadcasts DataHasChanged for this project, then shows the table dialog modally.
		/// </summary>
		private void ExportWPMeasurementsTable()
		{
			NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ILVSLib.ProjectDomainNotificationCode.DataHasChanged, Proj.ProjGID, null));
			using (WPMeasurementsTableFrm wfrm = new WPMeasurementsTableFrm(Proj))
				wfrm.ShowDialog();
		}
		/// <summary>
		/// Does nothing for an empty id or for a type-0 measurement row, the kind that
		/// EditMeasurement sends to the no-drawing form. Otherwise opens the sheet without the lock
		/// check, since zooming does not edit, and asks the operation mode to zoom.
		/// </summary>
		private void ZoomOnMsrmnt(Guid msrmntId)
		{
			if (msrmntId != Guid.Empty)
			{
				WPTreeNodeSpec nodeSpec = GetNodeSpec();
				if (nodeSpec.msrmntType == 0)
				{
					if (nodeSpec.msrmntNodeType == NodeIsMeasurement)
						return;
				}

				if (!GoToSheet(false))
					return;
				if (CurOperationModeBase != null)
					CurOperationModeBase.ZoomOnMsrmnt(msrmntId);
			}
		}
		/// <summary>
		/// Type-0 measurement rows are edited in the Msrmnt2dFrm dialog. Other measurements need
		/// their sheet opened and free for edit (GoToSheet(true)) before the operation mode edits
		/// them.
		/// </summary>
		private void EditMeasurement()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			if (nodeSpec.msrmntType == 0)
				if (nodeSpec.msrmntNodeType == NodeIsMeasurement)
				{
					NonDrawingMeasurement(nodeSpec.msrmntGID);
					return;
				}
			if (!GoToSheet(true))
				return;
			if (CurOperationModeBase != null)
				CurOperationModeBase.EditMeasurement(nodeSpec.msrmntGID.ToString());
		}
		/// <summary>
		/// A measurement row passes an empty work item and its measurement id. A work item or group
		/// row passes its own id and an empty measurement id. Example: selecting work item W gives
		/// (W, empty).
		/// </summary>
		private void AnalyzeMeasurements()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			using (MeasurementAnalysisFrm mfrm = new MeasurementAnalysisFrm(Proj,
					nodeSpec.msrmntNodeType == NodeIsMeasurement ? Guid.Empty : nodeSpec.wpGID,
					nodeSpec.msrmntGID))
				mfrm.ShowDialog();
		}
		/// <summary>
		/// Duplicating needs the sheet opened and free for edit.
		/// </summary>
		private void DuplicateMeasurement(Guid msrmntId)
		{
			if (!GoToSheet(true))
				return;
			if (CurDocCtrl != null)
				CurDocCtrl.DuplicateMsrmnt(msrmntId);
		}
		/// <summary>
		/// Acts only on a focused measurement row whose SheetGID is the empty Guid's text, meaning
		/// it has no sheet. After a Yes answer it loads that measurement, deletes it and refreshes
		/// the buttons.
		/// </summary>
		private void DeleteNonDrawingMeasurement()
		{
			string objType = "";
			if (tlMain.FocusedNode != null)
				objType = ObjType(tlMain.FocusedNode);
			if (!exnLibUtils.IsMeasurementRow(objType))
				return;
			if (tlMain.FocusedNode.GetValue("SheetGID").ToString() != Guid.Empty.ToString())
				return;

			if (XtraMessageBox.Show(ilStandardLIB.RsrcMngr.GetStrRsrc("DeleteMeasurement"),
				ilStandardLIB.RsrcMngr.GetStrRsrc("ConfirmDelete"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			Msrmnt2d msr = MsrmntBase.LoadMeasurement(OperationId, Proj,
				new Guid(tlMain.FocusedNode.GetValue(tlcMSRMNTGID).ToString()), MsrmntClassType.Measurement2d) as Msrmnt2d;
			msr.Delete(true);
			SetButtons();
		}
		/// <summary>
		/// Chooses the row to focus afterwards before deleting: the previous sibling, otherwise the
		/// parent. If neither exists, nothing is deleted. After a successful delete the row is
		/// found again by its key value before focusing.
		/// </summary>
		private void DeleteMeasurement(Guid msrmntId)
		{
			if (!GoToSheet(true))
				return;
			if (CurDocCtrl == null)
				return;
			TreeListNode nextFocusedNode = tlMain.FocusedNode.PrevNode;
			if (nextFocusedNode == null)
				nextFocusedNode = tlMain.FocusedNode.ParentNode;
			if (nextFocusedNode != null)
			{
				if (CurDocCtrl.DeleteMeasurement(msrmntId, "DeleteMeasurement"))
					tlMain.SetFocusedNode(tlMain.FindNodeByKeyID(nextFocusedNode[tlMain.KeyFieldName]));
			}
		}
		/// <summary>
		/// Positive types are drawn measurements and use the sheet path; type 0 uses the no-drawing
		/// path. Any other value, such as the -1 used when MSRMNTType cannot be read, does nothing.
		/// </summary>
		private void DoDeleteMeasurement()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			if (nodeSpec.msrmntType > 0)
				DeleteMeasurement(CurMsrmntId());
			else if (nodeSpec.msrmntType == 0)
				DeleteNonDrawingMeasurement();
		}
		/// <summary>
		/// isPlus is true for button 11 and false for 12, the new-part variant. The sheet must be
		/// opened and free for edit.
		/// </summary>
		private void ContinueMeasurement(bool isPlus, Guid msrmntId)
		{
			if (!GoToSheet(true))
				return;
			if (CurDocCtrl != null)
				CurOperationModeBase.ContinueMeasurement(isPlus, msrmntId);
		}
		/// <summary>
		/// Only a single selected measurement row is passed on.
		/// </summary>
		private void AssignMeasurementToItems()
		{
			WPTreeNodeSpec nodeSpec = GetNodeSpec();
			if (nodeSpec.msrmntNodeType != NodeIsMeasurement)
				return;
			Msrmnts2dTreeCtrl.AssignMsrmntToItems(OperationId, this, nodeSpec.msrmntGID);
		}
		/// <summary>
		/// Reads the focused row, unlike GetNodeSpec, which reads the selection. Returns Guid.Empty
		/// for a missing or non-measurement row.
		/// </summary>
		private Guid CurMsrmntId()
		{
			if ((tlMain.FocusedNode != null) &&
				exnLibUtils.IsMeasurementRow(ObjType(tlMain.FocusedNode)))
				return new Guid(tlMain.FocusedNode.GetValue(tlcMSRMNTGID).ToString());
			else
				return Guid.Empty;
		}
		/// <summary>
		/// Fills the spec only when exactly one row is selected; with none or several rows it stays
		/// at its defaults. A measurement row gives its type (-1 when unreadable), its id and its
		/// parent's key as wpGID. Any other row with a key gives that key, with IsWP set for work
		/// item rows.
		/// </summary>
		private WPTreeNodeSpec GetNodeSpec()
		{
			WPTreeNodeSpec ns = new WPTreeNodeSpec();
			if (tlMain.Selection.Count == 1)
			{
				TreeListNode tln = tlMain.Selection[0];
				if (tln == null)
					return ns;
				string objType = ObjType(tln);
				if (exnLibUtils.IsMeasurementRow(objType))
				{
					ns.msrmntNodeType = NodeIsMeasurement;
					ns.msrmntType = ilLIB.ToInt(tln.GetValue(tlcMSRMNTType), -1);
					ns.msrmntGID = new Guid(tln.GetValue(tlcMSRMNTGID).ToString());
					try
					{
						ns.wpGID = new Guid(tln.ParentNode[tlMain.KeyFieldName].ToString());
					}
					catch
					{
						throw;
					}
				}
				else if (tln[tlMain.KeyFieldName] != null)
				{
					
					ns.wpGID = new Guid(tln[tlMain.KeyFieldName].ToString());
					ns.IsWP = exnLibUtils.IsWIRow(objType);
				}
			}
			return ns;
		}
		// Selected for new measurements (only WIs can be selected)
		private string SelectedWbsItems()
		{
			// One selected row gives a single work item id: the parent for a measurement row, its
			// own key for a work item row, nothing for a group. Several rows give each distinct
			// work item key, and measurement rows are ignored. The result is joined with ";", for
			// example "A;B", and is "" when nothing qualifies.
			List<string> sel = new List<string>();
			if (tlMain.Selection.Count == 1)
			{
				string objType = ObjType(tlMain.Selection[0]);
				if (exnLibUtils.IsMeasurementRow(objType))
					sel.Add(tlMain.Selection[0].GetValue(tlMain.ParentFieldName).ToString());
				else if (exnLibUtils.IsWIRow(objType))
					sel.Add(tlMain.Selection[0].GetValue(tlMain.KeyFieldName).ToString());
			}
			else
			{
				foreach (TreeListNode tln in tlMain.Selection)
				{
					if (exnLibUtils.IsWIRow(ObjType(tln)))
					{
						string tlnGID = tln.GetValue(tlMain.KeyFieldName).ToString();
						if (sel.IndexOf(tlnGID) < 0)
							sel.Add(tlnGID);
					}
				}
			}
			return string.Join(";", sel);
		}
		/// <summary>
		/// The flag stops nested calls, made while cells are being set, from running again. All
		/// tree rows that carry this measurement id are found, since one measurement can sit under
		/// several work items. Each gets Visible 1 or 0 and its parent expanded. The flag is
		/// cleared in finally, even if a lookup throws.
		/// </summary>
		protected override void SetMeasurementVisibility(string Id, bool Set2Visible)
		{
			if (m_SettingMeasurementVisibility)
				return;
			try
			{
				int visibleValue = Set2Visible ? 1 : 0;
				m_SettingMeasurementVisibility = true;
				DataRow[] rs = Msrmnts2dIntfc.WBSMeasurementsTree(Proj).Select(
					string.Format("MSRMNTGID = '{0}'", Id));
				foreach (DataRow r in rs)
				{
					TreeListNode tln = tlMain.FindNodeByKeyID(
						new GuidConverter().ConvertFrom(r["WPGID"].ToString()));
					if (tln != null)
					{
						tln.SetValue(tlcVisible, visibleValue);
						if (tln.ParentNode != null)
							tln.ParentNode.Expanded = true;
					}
				}
			}
			finally
			{
				m_SettingMeasurementVisibility = false;
			}
		}
		/// <summary>
		/// Returns false while drawing, without a 2D module, or with no focused row. Otherwise it
		/// opens the focused row's sheet, restores the focus that opening may have moved, and
		/// returns false if no document is current. The services are then asked whether the drawing
		/// object for this project, drawing and sheet is ForEdit. With checkIfLocked, a sheet that
		/// is not ForEdit refreshes the buttons and returns false.
		/// </summary>
		private bool GoToSheet(bool checkIfLocked)
		{
			if (ProjUI.IsDrawing)
				return false;
			if (m_ActiveModule == null)
				return false;
			TreeListNode tln = null;
			if ((tln = tlMain.FocusedNode) == null)
				return false;
			PrepareWPsNodeSheet(tlMain.FocusedNode, true);
			tlMain.FocusedNode = tln;
			if (CurDocCtrl == null)
				return false;
			bool freeForEdit =
				Proj.Services.GetObjectMode(DataItem.DrawingObject,
				Proj.Services.DocCode(Proj.ProjGID,
					new Guid(exnLib.vdDocumentExt.DrawingGID(m_ActiveModule.CurDoc)),
					new Guid(CurDocCtrl.SheetGID))) == ObjectUseMode.ForEdit;
			if (!freeForEdit & checkIfLocked)
			{
				SetButtons();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true without doing anything for non-measurement rows and for measurements whose
		/// SheetGID is empty. Returns false while drawing, for a null node, or when the open fails.
		/// Otherwise it opens the measurement's sheet for its parent work item.
		/// </summary>
		private bool PrepareWPsNodeSheet(TreeListNode node, bool Set2Visible)
		{
			if (ProjUI.IsDrawing)
				return false;
			if (node == null)
				return false;
			if (!exnLibUtils.IsMeasurementRow(ObjType(node)))
				return true;
			if (node.GetValue(tlcSheetGID).ToString() != Guid.Empty.ToString())
			{
				Cursor oldCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					OpeningSheetResult osr;
					try
					{
						// Kept true during the open so DrawingSelectedPageChanged does not
						// refocus. The finally block resets it even if opening throws.
						m_SkipSetFocuseNode = true;
						osr = GoToWPDrawing(node.ParentNode[tlMain.KeyFieldName].ToString(),
							node.GetValue(tlcSheetGID).ToString(), false);
					}
					finally
					{
						m_SkipSetFocuseNode = false;
					}
					if (osr == OpeningSheetResult.Failed)
						return false;
					string msrmntId = node.GetValue(tlcMSRMNTGID).ToString();
					// An OpenedOk result has already had its visibility set by GoToWPDrawing. For
					// other successful results the layer is toggled, and the tree rows are set
					// instead when SetLayerVisibility returns false.
					if (osr != OpeningSheetResult.OpenedOk)
					{
						if (!CurDocCtrl.SetLayerVisibility(msrmntId, Set2Visible))
							SetMeasurementVisibility(msrmntId, Set2Visible);
					}
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
			return true;
		}
		/// <summary>
		/// Takes WPGIDs apart as ";"-separated items and keeps the text before "=" of each as a
		/// work item id. Each StrUpToToken call shortens the ref string, and that is what ends the
		/// loop. Empty ids and the empty Guid are skipped. For the rest, the work item's take-off
		/// rows are loaded. Only measurement ids present in Msrmnts2d with the current sheet and
		/// the project owner are kept. The ids are joined with "," (e.g. "m1,m2"); the result is ""
		/// when none match.
		/// </summary>
		private string GetMsrmntsToShow(string WPGIDs)
		{
			string list2show = "";
			while (WPGIDs != "")
			{
				string item = ilStandardLIB.StrUpToToken(ref WPGIDs, ";");
				string WPGID = ilStandardLIB.StrUpToToken(ref item, "=");
				if (WPGID != Guid.Empty.ToString())
					if (WPGID != "")
					{
						DataTable dt = Proj.Services.LoadData(OperationId, null,
								new[] { DataItem.QntTakeOffByWorkItemGID },
								null, new object[] { WPGID }).Tables[0];
						foreach (DataRow r in dt.Rows)
						{
							DataRow[] drs = Msrmnts2dIntfc.Msrmnts2d(Proj).
											Select(String.Format("(MSRMNTGID = '{0}') and (MSRMNTDRNGGID = '{1}') and (MSRMNTOwnerGID = '{2}')",
											r["MSRMNTGID"].ToString(), CurDocCtrl.SheetGID, Proj.MSRMNTOwnerGID));
							foreach (DataRow d in drs)
								list2show += (list2show == "" ? "" : ",") + d["MSRMNTGID"];
						}
					}
			}
			return list2show;
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Returns Failed when the sheet does not open or no document is current. Only an OpenedOk
		/// result changes visibility. Existing measurements show just the given work items'
		/// measurements on this sheet, inside Begin/EndUpdate so the tree repaints once. New
		/// measurements apply sheet-wide visibility. Other results are returned with visibility
		/// unchanged. The cursor is restored in finally on every path.
		/// </summary>
		private OpeningSheetResult GoToWPDrawing(string aWPGID, string aDRNGGID, bool newMeasurement)
		{
			OpeningSheetResult result = OpeningSheetResult.Failed;
			Cursor oldCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				result = MsrmntsBaseUIIntfc.OpenSheet(Proj, aDRNGGID, false, DrawingOperationMode.DrawingGUI);
				if (result == OpeningSheetResult.Failed || CurDocCtrl == null)
					return OpeningSheetResult.Failed;
				
				if (result == OpeningSheetResult.OpenedOk)
				{
					if (!newMeasurement)
					{
						try
						{
							tlMain.BeginUpdate();
							CurDocCtrl.ShowMeasurements(GetMsrmntsToShow(aWPGID));
						}
						finally
						{
							tlMain.EndUpdate();
						}
					}
					else
						SetSheetMeasurementsVisibility(m_ActiveModule.CurDoc);
				}
			}
			finally
			{
				Cursor.Current = oldCursor;
			}
			return result;
		}

		/// <summary>
		/// Sets tree parameters and handlers. DataSource must be set in UpdateTree 
		/// </summary>
		protected override void SetupTree()
		{
			base.SetupTree();
			tlMain.KeyFieldName = "WPGID";
			tlMain.ParentFieldName = "ObjParentGID";
			tlMain.RootValue = Guid.Empty;
			ilUIUtils.AssignKeyParent(tlMain, tlMain.DataSource);
			if (!m_EventRegistered)
			{
				tlMain.MouseDown += TreeList_MouseDown;
				tlMain.DoubleClick += tlWPs_DoubleClick;
				tlMain.GetSelectImage += tlWPs_GetSelectImage;
				tlMain.SelectionChanged += tlWPs_SelectionChanged;
				tlMain.CustomDrawNodeCell += tlWPs_CustomDrawNodeCell;
				tlMain.CompareNodeValues += tl_CompareNodeValues;
				tlMain.FocusedNodeChanged += tlMain_FocusedNodeChanged;
				riVisible.CheckedChanged += riWPsMeasurementVisible_CheckedChanged;
				tlMain.BeforeFocusNode += tlMain_BeforeFocusNode;
				m_EventRegistered = true;
			}
			// The Visible column must be editable because its check box drives PrepareWPsNodeSheet
			// through riWPsMeasurementVisible_CheckedChanged.
			tlcVisible.OptionsColumn.ReadOnly = false;
			tlcVisible.OptionsColumn.AllowEdit = true;
			FixColmnsVisibility();

			// Multi-select enables the several-row branches in SelectedWbsItems, GetSelectedNodes
			// and the button logic.
			tlMain.OptionsSelection.MultiSelect = true;
		}
		private void tlWPs_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking opens the focused measurement's sheet and shows the measurement.
			PrepareWPsNodeSheet(tlMain.FocusedNode, true);
		}
		/// <summary>
		/// Measurement rows get the measurement icon, work item rows an icon chosen by WIType, and
		/// all other rows the group icon. A DBNull WIType uses entry 0; otherwise the value indexes
		/// m_WPImageIDs, with 10 mapped to 3. Example: WIType 2 gives m_WPImageIDs[2], and 10 gives
		/// [3]. The list has four entries, so the mapped value has to be 0–3.
		/// </summary>
		protected override void SetNodeImage(GetSelectImageEventArgs e)
		{
			if (e.Node != null)
				if (exnLibUtils.IsMeasurementRow(ObjType(e.Node)))
					e.NodeImageIndex = m_MeasurementImageId;
				else if (exnLibUtils.IsWIRow(ObjType(e.Node)))
				{
					// If node is WI, icon is determined by WIType

					// 0 - older projects (WI); 1 - class 1 package; 2 - class 2 package; 3 - class 3 package
					object packageClass = e.Node.GetValue(tlcWIType);
					if (packageClass == DBNull.Value)
						e.NodeImageIndex = m_WPImageIDs[0];
					else
					{
						int wiType = ilLIB.o2i(packageClass, 0);
						e.NodeImageIndex = m_WPImageIDs[wiType == 10 ? 3 : wiType];
					}
				}
				else
					e.NodeImageIndex = m_GroupImageId;
		}
		/// <summary>
		/// The Visible cell can take focus only on measurement rows of the sheet currently shown,
		/// which matches where CustomDrawNodeCell paints the check box.
		/// </summary>
		protected override void SetVisibilityColumnFocus(TreeListNode node)
		{
			if (node != null)
				tlcVisible.OptionsColumn.AllowFocus = exnLibUtils.IsMeasurementRow(ObjType(node)) &&
						(CurDocCtrl != null && node.GetValue(tlcSheetGID).ToString() == CurDocCtrl.SheetGID);
		}
		private void tlMain_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			SetVisibilityColumnFocus(e.Node);
		}
		private void tlWPs_GetSelectImage(object sender, GetSelectImageEventArgs e)
		{
			SetNodeImage(e);
		}
		private void tlMain_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
		{
			// While drawing, focus changes are refused so the focused row stays as it is.
			if (ProjUI.IsDrawing)
				e.CanFocus = false;
		}
		private void tlWPs_SelectionChanged(object sender, EventArgs e)
		{
			SetButtons();
		}
		/// <summary>
		/// Unselected measurement rows on the current sheet get a lighter background: each channel
		/// is multiplied by 1.3, rounded, and capped at 230. Example: (200, 180, 100) becomes (230,
		/// 230, 130). Setting Handled to true skips default painting, so those cells appear empty.
		/// </summary>
		private void tlWPs_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			bool isMeasurement = exnLibUtils.IsMeasurementRow(ObjType(e.Node));
			bool isCurrentSheet = false;
			if (isMeasurement)
			{
				string objSheetGID = e.Node.GetValue(tlcSheetGID).ToString();
				if (CurDocCtrl != null && (objSheetGID == CurDocCtrl.SheetGID))
				{
					isCurrentSheet = true;
				}
			}
			if (!e.Node.IsSelected & isCurrentSheet)
			{
				Color c = tlMain.ViewInfo.PaintAppearance.Row.BackColor;

				double c_increment = 1.3;
				c = Color.FromArgb(Math.Min(230, (int)Math.Round(c.R * c_increment)),
					Math.Min(230, (int)Math.Round(c.G * c_increment)),
					Math.Min(230, (int)Math.Round(c.B * c_increment)));
				e.Appearance.BackColor = c;
			}
			// Off the current sheet, a measurement's Visible cell is left unpainted. The
			// expression text is formatted with Num2View, and the unit is blanked because the
			// parent work item already shows it.
			if (isMeasurement)
			{
				if (e.Column == tlcWPExpr)
					e.CellText = ilLIB.Num2View(e.CellText);
				else if (e.Column == tlcWPUnit)
					e.CellText = "";
				e.Handled = isCurrentSheet ? false : (e.Column == tlcVisible);
			}
			else
			{
				// Non-measurement rows show Qnt only for work items, never show SheetGID, format
				// the price with "F=n2", and never paint Visible or Color.
				if (e.Column == tlcQnt)
				{
					e.CellText = "";
					if (exnLibUtils.IsWIRow(ObjType(e.Node)))
						e.CellText = ilLIB.Double2Str(e.Node.GetValue(tlcQnt), "");
				}
				else if (e.Column == tlcSheetGID)
					e.CellText = "";
				else if (e.Column == tlcWPPrice)
					e.CellText = ilLIB.Double2Str(e.Node.GetValue(tlcWPPrice), "F=n2");
				e.Handled = (e.Column == tlcVisible || e.Column == tlcColor);
			}
		}

		private void tl_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
		{
			// Category cells sort by their displayed text, ignoring case, rather than by the
			// stored MCGID. Other columns keep the default comparison.
			if (e.Column == tlcMSRMNTMCGID)
				e.Result = string.Compare(e.Node1.GetDisplayText(e.Column), e.Node2.GetDisplayText(e.Column), StringComparison.CurrentCultureIgnoreCase);
		}
		private void riWPsMeasurementVisible_CheckedChanged(object sender, EventArgs e)
		{
			if (tlMain.FocusedNode == null)
				return;
			// Commits the check into the row before PrepareWPsNodeSheet runs. The new checked
			// state becomes the requested visibility.
			tlMain.EndCurrentEdit();
			PrepareWPsNodeSheet(tlMain.FocusedNode, (sender as CheckEdit).Checked);
		}
		#endregion

		#region Tree filling
		/// <summary>
		/// Skipped while the project is opening or a load is already running (m_Loading above 0).
		/// Otherwise the data source is detached, nodes are cleared, and the tree is rebound to a
		/// fresh view of the WBS measurements table. The view is sorted by description for two
		/// licensed products and by position otherwise. Then all rows are expanded and the first
		/// visible row is focused. m_Loading is decremented in finally, even on failure.
		/// </summary>
		protected override void UpdateTree(bool focusToTop)
		{
			if (ProjUI.OpeningProject)
				return;
			if (m_Loading > 0)
				return;
			base.UpdateTree(focusToTop);
			try
			{
				m_Loading++;
				tlMain.BeginUpdate();
				ilUIUtils.AssignDataSource(tlMain, null);
				try
				{
					// sometimes DevExpress has a fit: record can't be removed
					tlMain.ClearNodes();
				}
				catch
				{
				}
				// Key, parent and root are set again after detaching, before the new view is
				// bound.
				tlMain.KeyFieldName = "WPGID";
				tlMain.ParentFieldName = "ObjParentGID";
				tlMain.RootValue = Guid.Empty;
				DataView dv = Msrmnts2dIntfc.WBSMeasurementsTree(Proj).AsDataView();
				ilUIUtils.AssignDataSource(tlMain, dv);
				tlMain.ForceInitialize();
				if (Licensing.LicenseController.LicCtrl.IsAMPHYMProduct || Licensing.LicenseController.LicCtrl.IsAMPKHYMProduct)
					tlcWPDescr.SortOrder = SortOrder.Ascending;
				else
					tlcObjPos.SortOrder = SortOrder.Ascending;
				// EndUpdate runs before the first row is focused so the node list is current.
				tlMain.ExpandAll();
				tlMain.EndUpdate();
				tlMain.SetFocusedNode(tlMain.GetNodeByVisibleIndex(0));

				// Internal id and type columns are kept out of the column customization form.
				tlcMSRMNTGID.OptionsColumn.ShowInCustomizationForm = false;
				tlcMSRMNTMCGID.OptionsColumn.ShowInCustomizationForm = false;
				tlcMSRMNTType.OptionsColumn.ShowInCustomizationForm = false;
				tlcSheetGID.OptionsColumn.ShowInCustomizationForm = false;
				tlcObjPos.OptionsColumn.ShowInCustomizationForm = false;
				tlcObjType.OptionsColumn.ShowInCustomizationForm = false;
				tlcWIType.OptionsColumn.ShowInCustomizationForm = false;
				SetMsrmntVisibility(null, true);
				tlMain.OptionsSelection.InvertSelection = false;
			}
			finally
			{
				m_Loading--;
			}
		}

		/// <summary>
		/// With false, creates the lookup editors once. SheetGID shows the sheet title. The five
		/// measurement text columns, which are bound to MSRMNTGID, each show one field of
		/// Msrmnts2d. The category column shows its description. With true, it only rebinds editors
		/// that already exist to fresh tables. Lookup buttons are cleared so the cells look like
		/// plain text.
		/// </summary>
		protected override void UpdateRepositoryItems(bool updateDataSource)
		{
			if (updateDataSource)
			{
				if (tlcSheetGID.ColumnEdit is RepositoryItemLookUpEdit)
					ilUIUtils.AssignDataSource(tlcSheetGID.ColumnEdit as RepositoryItemLookUpEdit, Proj.Sheets);
			}
			else
			{
				int index = tlMain.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Sheets, "SheetGID", "SheetTitle", "SheetTitle"));
				tlMain.RepositoryItems[index].NullText = "";
				(tlMain.RepositoryItems[index] as RepositoryItemLookUpEdit).Buttons.Clear();
				tlcSheetGID.ColumnEdit = tlMain.RepositoryItems[index];
			}

			string[] txtFlds = { "MSRMNTExpr", "MSRMNTComments", "MSRMNTCount", "MSRMNTLength", "MSRMNTArea" };
			TreeListColumn[] tlcs = { tlcWPExpr, tlcWPComments, tlcCount, tlcLength, tlcArea };
			for (int i = 0; i < txtFlds.Length; i++)
			{
				if (updateDataSource)
				{
					if (tlcs[i].ColumnEdit is RepositoryItemLookUpEdit)
						ilUIUtils.AssignDataSource(tlcs[i].ColumnEdit as RepositoryItemLookUpEdit, Msrmnts2dIntfc.Msrmnts2d(Proj));
					continue;
				}

				int itmIdx = tlMain.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(
					Msrmnts2dIntfc.Msrmnts2d(Proj), "MSRMNTGID", txtFlds[i], txtFlds[i]));
				tlMain.RepositoryItems[itmIdx].NullText = "";
				(tlMain.RepositoryItems[itmIdx] as RepositoryItemLookUpEdit).Buttons.Clear();
				tlcs[i].ColumnEdit = tlMain.RepositoryItems[itmIdx];
				// Indexes 2–4 are Count, Length and Area, which are right-aligned as numbers.
				if (i > 1)
					tlcs[i].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
			}

			if (updateDataSource)
			{
				if (tlcMSRMNTMCGID.ColumnEdit is RepositoryItemLookUpEdit)
					ilUIUtils.AssignDataSource(tlcMSRMNTMCGID.ColumnEdit as RepositoryItemLookUpEdit, Proj.Categories);
			}
			else
			{
				int mcgIdx = tlMain.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Categories, "MCGID", "MCDescr", "MCDescr"));
				tlMain.RepositoryItems[mcgIdx].NullText = "";
				(tlMain.RepositoryItems[mcgIdx] as RepositoryItemLookUpEdit).Buttons.Clear();
				tlcMSRMNTMCGID.ColumnEdit = tlMain.RepositoryItems[mcgIdx];
			}
		}
		#endregion

		#region Images set up
		/// <summary>
		/// Loads the named images into the bar manager's list and records their indexes by key;
		/// IndexOfKey gives -1 for a key that is missing. The four Add calls fix the WIType-to-icon
		/// order that SetNodeImage relies on.
		/// </summary>
		protected override void SetupImages()
		{
			ImageList il = (bmMain.Images as ImageList);
			ilStandardLIB.RsrcMngr.LoadImages(il, "WorkItem_16;GroupItem_16;MeasurementItem_16;SheetNode_16;DrawingNode_16;Recording_16;bzprcITEM16;bzprcPROD16;bzprcSTRUC16");
			m_WPImageIDs.Add(il.Images.IndexOfKey("WorkItem_16"));
			m_WPImageIDs.Add(il.Images.IndexOfKey("bzprcITEM16"));
			m_WPImageIDs.Add(il.Images.IndexOfKey("bzprcPROD16"));
			m_WPImageIDs.Add(il.Images.IndexOfKey("bzprcSTRUC16"));
			m_GroupImageId = il.Images.IndexOfKey("GroupItem_16");
			m_MeasurementImageId = il.Images.IndexOfKey("MeasurementItem_16");
		}

		/// <summary>
		/// Open all measurements in group (for WI nodes only)
		/// </summary>
		public void OpenNodeSheets(TreeListNode node)
		{
			if (!exnLibUtils.IsWIRow(ObjType(node)))
				return;

			// The children are copied first so the loop walks a fixed list even if opening a sheet
			// changes node.Nodes.
			List<TreeListNode> childs = new List<TreeListNode>();
			foreach (TreeListNode tln in node.Nodes)
				childs.Add(tln);
			foreach (TreeListNode tln in childs)
			{
				PrepareWPsNodeSheet(tln, true);
			}

		}
		#endregion

		/// <summary>
		/// Answers GetSelectedData, and returns null when this panel is not the active one. It
		/// follows the same rules as SelectedWbsItems, but checks duplicates with a
		/// case-insensitive substring search in the joined string. It returns "" when nothing
		/// qualifies.
		/// </summary>
		private object GetSelectedNodes()
		{
			if (ProjUI.IsOnActivePanel(this))
			{
				string strNodes = "";
				if (tlMain.Selection.Count == 1)
				{
					string objType = ObjType(tlMain.Selection[0]);
					if (exnLibUtils.IsMeasurementRow(objType))
						strNodes = tlMain.Selection[0].GetValue(tlMain.ParentFieldName).ToString();
					else if (exnLibUtils.IsWIRow(objType))
						strNodes = tlMain.Selection[0].GetValue(tlMain.KeyFieldName).ToString();
				}
				else
				{
					foreach (TreeListNode tln in tlMain.Selection)
					{
						if (exnLibUtils.IsWIRow(ObjType(tln)))
						{
							string tlnGID = tln.GetValue(tlMain.KeyFieldName).ToString();
							if (strNodes.IndexOf(tlnGID, StringComparison.InvariantCultureIgnoreCase) < 0)
								strNodes += (strNodes == "" ? "" : ";") + tlnGID;
						}
					}
				}
				return strNodes;
			}
			else
				return null;
		}

		/// <summary>
		/// The code and id columns follow their application flags.
		/// </summary>
		protected override void FixColmnsVisibility()
		{
			ilLIB.SetColumnVisibility(tlcWPCode, ilLIB.AppFlags.ShowWPCodeOnMainForm);
            ilLIB.SetColumnVisibility(tlcWPId, ilLIB.AppFlags.ShowWPId);
		}

		/// <summary>
		/// Acts only on pncFocusNodeInfo data with a non-empty id. It focuses the first row whose
		/// MSRMNTGID matches, and does nothing if no row matches.
		/// </summary>
		private void FocusNode(object id)
		{
			Guid msrmntGid = (id is pncFocusNodeInfo) ? ((pncFocusNodeInfo)id).FocusToNodeId : Guid.Empty;
			if (msrmntGid == Guid.Empty)
				return;
			TreeListNode tln = tlMain.FindNodeByFieldValue("MSRMNTGID", msrmntGid);
			if(tln != null)
				tlMain.FocusedNode = tln;
		}
		/// <summary>
		/// Called by the node iterator for each row. Rows on sheet m_SheetGID (compared ignoring
		/// case) get m_VisibleValue, and rows on other sheets are left as they are.
		/// </summary>
		private void NodeValid(TreeListNode node)
		{
			if (string.Compare(node.GetValue(tlcSheetGID).ToString(), m_SheetGID, true) == 0)
				node.SetValue(tlcVisible, m_VisibleValue);
		}
		/// <summary>
		/// Reads the MSRMNTGID, SheetGID and IsVisible tokens from the message text. Only "1" means
		/// visible. A measurement id takes precedence and changes just that measurement. Otherwise
		/// a sheet id changes every row on that sheet. When both are empty, nothing changes.
		/// </summary>
		private void SetMeasurementNodeVisibility(object data)
		{
			if (data == null)
				return;
			string msrmntGID = data.ToString().ReadToken("MSRMNTGID", ";");
			m_SheetGID = data.ToString().ReadToken("SheetGID", ";");
			bool isVisible = data.ToString().ReadToken("IsVisible", ";") == "1";
			if (msrmntGID != "")
				SetMeasurementVisibility(msrmntGID, isVisible);
			else if (m_SheetGID != "")
			{
				// m_VisibleValue and m_SheetGID pass state to NodeValid, which the iterator calls without
				// parameters.
				m_VisibleValue = isVisible ? 1 : 0;
				FilterWPNodes bfn = new FilterWPNodes(NodeValid);
				tlMain.BeginUpdate();
				tlMain.NodesIterator.DoOperation(bfn);
				tlMain.EndUpdate();
			}
		}
		/// <summary>
		/// Repaints so the current-sheet highlighting follows the new page. A sheet with no rows
		/// focuses the first visible row. Otherwise the first tree row whose SheetGID matches is
		/// focused, unless PrepareWPsNodeSheet is in the middle of opening it.
		/// </summary>
		protected override void DrawingSelectedPageChanged()
		{
			tlMain.Refresh();
			if (CurDocCtrl == null)  // No drawing selected
				return;
			DataRow[] drs = Msrmnts2dIntfc.WBSMeasurementsTree(Proj).Select(
				String.Format("{0} = '{1}'", "SheetGID", CurDocCtrl.SheetGID));
			if (drs.Length == 0)
			{
				TreeListNode node = tlMain.GetNodeByVisibleIndex(0);
				tlMain.SetFocusedNode(node);
			}
			else if (!m_SkipSetFocuseNode)
				tlMain.FocusedNode = tlMain.FindNodeByKeyID(
					new GuidConverter().ConvertFrom(drs[0]["WPGID"].ToString()));
		}
		private bool WPExistsInSelection()
		{
			foreach (TreeListNode tln in tlMain.Selection)
				if (exnLibUtils.IsWIRow(ObjType(tln)))
					return true;
			return false;
		}
		/// <summary>
		/// Always false here. Derived controls can override it to keep rows out of NewMeasurement.
		/// </summary>
		protected virtual bool IsTextNode(TreeListNode node)
		{
			return false;
		}

		/// <summary>
		/// Shows or hides buttons by licensed feature. NonDrawingMeasurement is also hidden for the
		/// two products that sort by description in UpdateTree, and Tools follows an application
		/// flag.
		/// </summary>
		protected override void SetButtonsVisibility()
		{
			if (!ButtonsInitialized)
				return;
			base.SetButtonsVisibility();
			SetBtnVisibility(BarMngrItem.NonDrawingMeasurement,
				Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.NonDrgnMeasurement) &
				!(Licensing.LicenseController.LicCtrl.IsAMPHYMProduct) & !(Licensing.LicenseController.LicCtrl.IsAMPKHYMProduct));
			SetBtnVisibility(BarMngrItem.DuplicateMeasurement, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnt));
			SetBtnVisibility(BarMngrItem.SelectNodeMeasurements, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.DrgnTools));
			SetBtnVisibility(BarMngrItem.DeselectNodeMeasurements, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.DrgnTools));
			SetBtnVisibility(BarMngrItem.CopyVisible, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.Paste, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.PasteText, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CopyMsrmnts));
			SetBtnVisibility(BarMngrItem.AnalyzeMeasurements, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.CustomMeasurements));
            SetBtnVisibility(BarMngrItem.Tools, ilLIB.AppFlags.CalcInTrees);
            SetBtnVisibility(BarMngrItem.AssignMeasurementToItems, Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.WPs));
		}
		private bool MsrmntInSelection()
		{
			foreach (TreeListNode tln in tlMain.Selection)
				if (exnLibUtils.IsMeasurementRow(ObjType(tln)))
					return true;
			return false;
		}
		/// <summary>
		/// Returns without a 2D module or before the buttons exist, and does only the base work
		/// while drawing. The category pass must run first: later checks read
		/// GetButton(...).Enabled, which that pass has just set. SheetIsOpen buttons need a current
		/// document, and FocusedNodeIsMeasurement buttons need a single selected measurement row.
		/// </summary>
		protected override void SetButtons(object prms=null)
		{
			if (m_ActiveModule == null)
				return;

			if (!ButtonsInitialized)
				return;

			base.SetButtons(prms);
			if (!ProjUI.IsDrawing)
			{
				WPTreeNodeSpec nodeSpec = GetNodeSpec();
				foreach (BarManagerCategory cat in bmMain.Categories)
					foreach (BarItem btn in bmMain.Items)
						if((btn.Visibility == BarItemVisibility.Always) && (btn.Category == cat))
							if (cat.Name == BarMngrCateg.SheetIsOpen.ToString())
								btn.Enabled = CurDocCtrl != null;
							else if (cat.Name == BarMngrCateg.FocusedNodeIsMeasurement.ToString())
								btn.Enabled = nodeSpec.msrmntNodeType == NodeIsMeasurement;

				SetBtnAbility(BarMngrItem.Paste, GetButton(BarMngrItem.Paste).Enabled	
						&& m_ActiveModule.CanPaste);
				SetBtnAbility(BarMngrItem.PasteText, GetButton(BarMngrItem.Paste).Enabled
						&& m_ActiveModule.CanPaste);
				SetBtnAbility(BarMngrItem.EditMeasurement,
					GetButton(BarMngrItem.EditMeasurement).Enabled &&
					(((nodeSpec.msrmntType > 0) && m_ActiveModule.CurDocIsEditable) ||
					((nodeSpec.msrmntType == 0) && (nodeSpec.msrmntNodeType == NodeIsMeasurement))) &&
					!ProjUI.MeasurementIsLocked(nodeSpec.msrmntGID));
				SetBtnAbility(BarMngrItem.AssignMeasurementToItems, GetButton(BarMngrItem.AssignMeasurementToItems).Enabled &&
					((nodeSpec.msrmntType > 0 && m_ActiveModule.CurDocIsEditable) ||
					((nodeSpec.msrmntType == 0) && (nodeSpec.msrmntNodeType == NodeIsMeasurement))));
				SetBtnAbility(BarMngrItem.ContinueMeasurement,
					(nodeSpec.msrmntType > 0) && m_ActiveModule.CurDocIsEditable &&
					!ProjUI.MeasurementIsLocked(nodeSpec.msrmntGID));
				// A new part needs type above 1, while Continue needs above 0. For example, a
				// type-1 measurement can only be continued.
				SetBtnAbility(BarMngrItem.ContinueMeasurementNewPart,
					(nodeSpec.msrmntType > 1) && m_ActiveModule.CurDocIsEditable &&
					!ProjUI.MeasurementIsLocked(nodeSpec.msrmntGID));
				SetBtnAbility(BarMngrItem.DuplicateMeasurement,
					GetButton(BarMngrItem.DuplicateMeasurement).Enabled &&
					(nodeSpec.msrmntType > 0) && m_ActiveModule.CurDocIsEditable);

                bool msrmntInSelection = MsrmntInSelection();
                SetBtnAbility(BarMngrItem.CopyMsrmntsToWbsItems, msrmntInSelection);
				SetBtnAbility(BarMngrItem.MoveMsrmntsToWbsItems, msrmntInSelection);

				// A drawn measurement can be deleted only on an editable document and when it is
				// not locked; a no-drawing measurement needs just a single selection.
				bool deleteEnabled = GetButton(BarMngrItem.DeleteMeasurement).Enabled;
				if (deleteEnabled)
				{
					if (nodeSpec.msrmntType > 0)
						deleteEnabled = (nodeSpec.msrmntType > 0) &&
							m_ActiveModule.CurDocIsEditable && !ProjUI.MeasurementIsLocked(nodeSpec.msrmntGID);
					else
						deleteEnabled = tlMain.Selection.Count == 1;
				}
				SetBtnAbility(BarMngrItem.DeleteMeasurement, deleteEnabled);

				// One selected row enables New for a measurement or work item row that is not a
				// text node. Several rows enable it when any work item is among them.
				// NonDrawingMeasurement copies the result, so it has to be set afterwards.
				if (tlMain.Selection.Count == 1)
				{
					string objType = "";
					if (tlMain.FocusedNode != null)
						objType = ObjType(tlMain.FocusedNode);
					SetBtnAbility(BarMngrItem.NewMeasurement, (exnLibUtils.IsMeasurementRow(objType) ||
						exnLibUtils.IsWIRow(objType)) && !IsTextNode(tlMain.FocusedNode));
				}
				else
				{
					SetBtnAbility(BarMngrItem.NewMeasurement, WPExistsInSelection());
				}
				SetBtnAbility(BarMngrItem.NonDrawingMeasurement, GetButton(BarMngrItem.NewMeasurement).Enabled);

				SetBtnAbility(BarMngrItem.AnalyzeMeasurements,
					nodeSpec.msrmntNodeType == NodeIsMeasurement	||	nodeSpec.IsWP);
			}
		}
		/// <summary>
		/// Handles only view messages for this project and always returns true. For GetSelectedData
		/// the answer is written into message.RetData for the sender.
		/// </summary>
		public override bool HandleNotification(INotificationMessage message)
		{
			base.HandleNotification(message);
			if (message is ProjectViewNotificationMessage)
			{
				ProjectViewNotificationMessage msg = (message as ProjectViewNotificationMessage);
				if (msg.ProjId == Proj.ProjGID)
				{
					switch (msg.Code)
					{
						case ProjectViewNotificationCode.RefreshViewsData:
							pncRefreshViewsInfo data = msg.Data as pncRefreshViewsInfo;
							if((data != null) && data.Is2d)
								if (tlcSheetGID.ColumnEdit != null)
									ilUIUtils.AssignDataSource(tlcSheetGID.ColumnEdit as RepositoryItemLookUpEdit, Proj.Sheets);
							break;
						case ProjectViewNotificationCode.WBSItemsIsValid:
							UpdateTree(true);
							break;
						case ProjectViewNotificationCode.LookupSourceChanged:
							UpdateRepositoryItems(true);
							break;
						case ProjectViewNotificationCode.FocusNode:
							FocusNode(msg.Data);
							break;
						case ProjectViewNotificationCode.SetMeasurementVisibility:
							SetMeasurementNodeVisibility(msg.Data);
							break;
						case ProjectViewNotificationCode.GetSelectedData:
							message.RetData = GetSelectedNodes();
							break;
						case ProjectViewNotificationCode.FocusedNodeChanged:
							SetVisibilityColumnFocus(tlMain.FocusedNode);
							break;
					}
				}
			}
			return true;
		}

		protected override bool HandleDelete()
		{
			// The Delete key goes through the same enabled check as the Delete button.
			if (GetButton(BarMngrItem.DeleteMeasurement).Enabled)
				DoDeleteMeasurement();
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container when called from Dispose, then lets the base release
			// the rest.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer setup. The expression, comments, count, length and area columns are bound to
		/// MSRMNTGID, so their text comes from the lookups built in UpdateRepositoryItems.
		/// riVisible stores 1 and 0 for checked and unchecked, the same values written to the
		/// Visible column elsewhere.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlcObjPos = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPCode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPDescr = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcSheetGID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcObjType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcQnt = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPUnit = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPPrice = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcColor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPExpr = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPComments = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcMSRMNTMCGID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcMSRMNTGID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcVisible = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcMSRMNTType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcCount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcLength = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcArea = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWPId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcWIType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tlcLabel = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			((System.ComponentModel.ISupportInitialize)(this.tlMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riVisible)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree.Panel1)).BeginInit();
			this.sccMainTree.Panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree.Panel2)).BeginInit();
			this.sccMainTree.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ppMain)).BeginInit();
			this.SuspendLayout();
			// 
			// tlMain
			// 
			this.tlMain.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
			this.tlcObjPos,
			this.tlcWPCode,
			this.tlcWPDescr,
			this.tlcSheetGID,
			this.tlcObjType,
			this.tlcQnt,
			this.tlcWPUnit,
			this.tlcWPPrice,
			this.tlcColor,
			this.tlcWPExpr,
			this.tlcWPComments,
			this.tlcMSRMNTMCGID,
			this.tlcMSRMNTGID,
			this.tlcVisible,
			this.tlcMSRMNTType,
			this.tlcCount,
			this.tlcLength,
			this.tlcArea,
			this.tlcWPId,
			this.tlcWIType,
			this.tlcLabel});
			this.tlMain.Cursor = System.Windows.Forms.Cursors.Default;
			this.tlMain.KeyFieldName = "WPGID";
			this.tlMain.ParentFieldName = "ObjParentGID";
			this.tlMain.Size = new System.Drawing.Size(487, 316);
			this.tlMain.TreeLevelWidth = 12;
			// 
			// riVisible
			// 
			this.riVisible.ValueChecked = 1;
			this.riVisible.ValueUnchecked = 0;
			// 
			// sccMainTree
			// 
			this.sccMainTree.Location = new System.Drawing.Point(0, 29);
			this.sccMainTree.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
			this.sccMainTree.Size = new System.Drawing.Size(487, 316);
			this.sccMainTree.SplitterPosition = 222;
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
			this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.ttcCommon.Appearance.Options.UseFont = true;
			// 
			// tlcObjPos
			// 
			this.tlcObjPos.Caption = "ObjPos";
			this.tlcObjPos.FieldName = "ObjPos";
			this.tlcObjPos.Name = "tlcObjPos";
			this.tlcObjPos.OptionsColumn.ShowInExpressionEditor = false;
			// 
			// tlcWPCode
			// 
			this.tlcWPCode.Caption = "WPCode";
			this.tlcWPCode.FieldName = "WPCode";
			this.tlcWPCode.Name = "tlcWPCode";
			this.tlcWPCode.Visible = true;
			this.tlcWPCode.VisibleIndex = 6;
			// 
			// tlcWPDescr
			// 
			this.tlcWPDescr.Caption = "WPDescr";
			this.tlcWPDescr.FieldName = "WPDescr";
			this.tlcWPDescr.Name = "tlcWPDescr";
			this.tlcWPDescr.Visible = true;
			this.tlcWPDescr.VisibleIndex = 0;
			this.tlcWPDescr.Width = 137;
			// 
			// tlcSheetGID
			// 
			this.tlcSheetGID.Caption = "SheetGID";
			this.tlcSheetGID.FieldName = "SheetGID";
			this.tlcSheetGID.Name = "tlcSheetGID";
			this.tlcSheetGID.Visible = true;
			this.tlcSheetGID.VisibleIndex = 1;
			// 
			// tlcObjType
			// 
			this.tlcObjType.Caption = "ObjType";
			this.tlcObjType.FieldName = "ObjType";
			this.tlcObjType.Name = "tlcObjType";
			this.tlcObjType.OptionsColumn.ShowInCustomizationForm = false;
			this.tlcObjType.OptionsColumn.ShowInExpressionEditor = false;
			// 
			// tlcQnt
			// 
			this.tlcQnt.Caption = "Qnt";
			this.tlcQnt.FieldName = "Qnt";
			this.tlcQnt.Name = "tlcQnt";
			this.tlcQnt.Visible = true;
			this.tlcQnt.VisibleIndex = 2;
			this.tlcQnt.Width = 43;
			// 
			// tlcWPUnit
			// 
			this.tlcWPUnit.Caption = "WPUnit";
			this.tlcWPUnit.FieldName = "WPUnit";
			this.tlcWPUnit.Name = "tlcWPUnit";
			this.tlcWPUnit.Visible = true;
			this.tlcWPUnit.VisibleIndex = 3;
			this.tlcWPUnit.Width = 63;
			// 
			// tlcWPPrice
			// 
			this.tlcWPPrice.Caption = "WPPrice";
			this.tlcWPPrice.FieldName = "WPPrice";
			this.tlcWPPrice.Name = "tlcWPPrice";
			// 
			// tlcColor
			// 
			this.tlcColor.Caption = "Color";
			this.tlcColor.ColumnEdit = this.riColor;
			this.tlcColor.FieldName = "MSRMNTColor";
			this.tlcColor.Name = "tlcColor";
			this.tlcColor.Visible = true;
			this.tlcColor.VisibleIndex = 4;
			this.tlcColor.Width = 52;
			// 
			// tlcWPExpr
			// 
			this.tlcWPExpr.Caption = "WP expression";
			this.tlcWPExpr.FieldName = "MSRMNTGID";
			this.tlcWPExpr.Name = "tlcWPExpr";
			// 
			// tlcWPComments
			// 
			this.tlcWPComments.Caption = "WP comments";
			this.tlcWPComments.FieldName = "MSRMNTGID";
			this.tlcWPComments.Name = "tlcWPComments";
			// 
			// tlcMSRMNTMCGID
			// 
			this.tlcMSRMNTMCGID.Caption = "MSRMNTMCGID";
			this.tlcMSRMNTMCGID.FieldName = "MSRMNTMCGID";
			this.tlcMSRMNTMCGID.Name = "tlcMSRMNTMCGID";
			// 
			// tlcMSRMNTGID
			// 
			this.tlcMSRMNTGID.Caption = "MSRMNTGID";
			this.tlcMSRMNTGID.FieldName = "MSRMNTGID";
			this.tlcMSRMNTGID.Name = "tlcMSRMNTGID";
			// 
			// tlcVisible
			// 
			this.tlcVisible.Caption = "Visible";
			this.tlcVisible.ColumnEdit = this.riVisible;
			this.tlcVisible.FieldName = "MeasurementVisible";
			this.tlcVisible.Name = "tlcVisible";
			this.tlcVisible.Visible = true;
			this.tlcVisible.VisibleIndex = 5;
			this.tlcVisible.Width = 30;
			// 
			// tlcMSRMNTType
			// 
			this.tlcMSRMNTType.Caption = "MSRMNTType";
			this.tlcMSRMNTType.FieldName = "MSRMNTType";
			this.tlcMSRMNTType.Name = "tlcMSRMNTType";
			// 
			// tlcCount
			// 
			this.tlcCount.Caption = "Count";
			this.tlcCount.FieldName = "MSRMNTGID";
			this.tlcCount.Name = "tlcCount";
			// 
			// tlcLength
			// 
			this.tlcLength.Caption = "Length";
			this.tlcLength.FieldName = "MSRMNTGID";
			this.tlcLength.Name = "tlcLength";
			// 
			// tlcArea
			// 
			this.tlcArea.Caption = "Area";
			this.tlcArea.FieldName = "MSRMNTGID";
			this.tlcArea.Name = "tlcArea";
			// 
			// tlcWPId
			// 
			this.tlcWPId.Caption = "Id";
			this.tlcWPId.FieldName = "WPId";
			this.tlcWPId.Name = "tlcWPId";
			this.tlcWPId.Visible = true;
			this.tlcWPId.VisibleIndex = 7;
			// 
			// tlcWIType
			// 
			this.tlcWIType.Caption = "WIType";
			this.tlcWIType.FieldName = "WIType";
			this.tlcWIType.Name = "tlcWIType";
			// 
			// tlcLabel
			// 
			this.tlcLabel.Caption = "Label";
			this.tlcLabel.FieldName = "MSRMNTLabel";
			this.tlcLabel.Name = "tlcLabel";
			this.tlcLabel.OptionsColumn.AllowEdit = false;
			this.tlcLabel.OptionsColumn.ReadOnly = true;
			// 
			// WBSTreeCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "WBSTreeCtrl";
			this.Size = new System.Drawing.Size(487, 345);
			((System.ComponentModel.ISupportInitialize)(this.tlMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riVisible)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree.Panel1)).EndInit();
			this.sccMainTree.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree.Panel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sccMainTree)).EndInit();
			this.sccMainTree.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ppMain)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
