/*
 * Tests the work-items panel WBSTreeCtrl on the sample project by calling its private handlers
 * through reflection. Click passes a bar item id to bb_ItemClick just as a press would. Any modal
 * dialog the click opens is answered by a timer armed beforehand with When or OnDialog, and
 * OnDialog records the forms it handled so the test can assert that they appeared. A guard timer
 * cancels modal forms that nothing answers and records them, and Dispose then fails the test.
 * Panel returns the control and its tree and can open a measurement's sheet, after which
 * MsrmntsBaseUIIntfc.CurDocCtrl holds the drawing that several tests inspect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMediatorLib;
using exnMsrmnts2d;
using exnMsrmntsBaseUI;
using ILStandardLIB;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Geometry;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>The work-items panel (WBSTreeCtrl) on the sample; buttons through bb_ItemClick, dialogs answered from a timer.</summary>
	public class WbsTreeTests : IDisposable
	{
		private const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Every 15 s the guard cancels whatever visible modal forms are open at that tick.
		/// </summary>
		private readonly Timer m_Guard = new Timer { Interval = 15000 };
		/// <summary>
		/// Each entry is a form's type name and its msgbox_text field, or an empty text when the
		/// form has no such field.
		/// </summary>
		private readonly List<string> m_Stuck = new List<string>();

		// A dialog no test step answers is cancelled (and fails the test) instead of hanging it.
		public WbsTreeTests()
		{
			m_Guard.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Visible && x.Modal).ToList())
				{
					m_Stuck.Add(f.GetType().Name + ":" + Field(f, "msgbox_text"));
					// Setting DialogResult on a modal form ends its ShowDialog call, so the
					// blocked click returns.
					f.DialogResult = DialogResult.Cancel;
				}
			};
			m_Guard.Start();
		}

		public void Dispose()
		{
			m_Guard.Dispose();
			// xUnit disposes the test class after each test, so a non-empty list fails the test
			// that left a dialog unanswered.
			Assert.Empty(m_Stuck);
		}

		private static object Field(object o, string name)
		{
			// Walks up the base types because reflection on a derived type does not return private
			// fields declared on a base class; null when no level has the field.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				if (t.GetField(name, All) != null)
					return t.GetField(name, All).GetValue(o);
			return null;
		}

		private static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				// DeclaringType == t keeps each level to its own methods so the most derived one
				// wins; overloads are told apart by parameter count only, not by parameter types.
				MethodInfo m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.DeclaringType == t && x.GetParameters().Length == args.Length);
				if (m != null)
					return m.Invoke(o, args);
			}
			throw new MissingMethodException(name);
		}

		/// <summary>
		/// Single throws unless exactly one bar item has this Id.
		/// </summary>
		private static BarItem Item(WBSTreeCtrl w, int id) => ((BarManager)Field(w, "bmMain")).Items.Cast<BarItem>().Single(i => i.Id == id);

		// The button's handler, as a press calls it (licence-gated buttons included).
		private static void Click(WBSTreeCtrl w, int id) => Call(w, "bb_ItemClick", w, new ItemClickEventArgs(Item(w, id)));

		/// <summary>
		/// This helper has no deadline: a condition that never holds keeps the timer running, and
		/// dialogs that are never answered are left to the guard.
		/// </summary>
		private static void When(Func<bool> cond, Action act)
		{
			Timer t = new Timer { Interval = 30 };
			t.Tick += (s, e) =>
			{
				if (!cond())
					return;
				t.Dispose();
				act();
			};
			t.Start();
		}

		// Acts on the next modal dialog that matches; the list gets its type name.
		private static List<string> OnDialog(Func<Form, bool> match, Action<Form> act)
		{
			// The list is returned empty and filled later by the timer, so callers check it only
			// after the click that opens the dialog has returned.
			List<string> seen = new List<string>();
			// The last match is taken because a dialog opened from another dialog comes later in
			// OpenForms.
			Func<Form> find = () => Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal && match(x));
			When(() => find() != null, () =>
			{
				Form f = find();
				seen.Add(f.GetType().Name);
				act(f);
			});
			return seen;
		}

		private static List<string> OnDialog<T>(Action<T> act) where T : Form
		{
			return OnDialog(f => f is T, f => act((T)f));
		}

		/// <summary>
		/// Matched by type name, since the code here never refers to the MessageBoxForm type.
		/// </summary>
		private static List<string> AnswerMessage(DialogResult answer) => OnDialog(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = answer);

		/// <summary>
		/// Presses the form's default button; a form without one throws here.
		/// </summary>
		private static void Ok(Form f) => f.AcceptButton.PerformClick();

		private static void Choose(Form f, Guid wi)
		{
			TreeView tv = TestApp.Find<TreeView>(f);
			Func<TreeNodeCollection, TreeNode> find = null;
			// Depth-first search for the node whose Tag equals the work-item key. find is declared
			// before it is assigned so the lambda can call itself, and it yields null when no node
			// matches.
			find = ns => ns.Cast<TreeNode>().Select(n => wi.Equals(n.Tag) ? n : find(n.Nodes)).FirstOrDefault(n => n != null);
			tv.SelectedNode = find(tv.Nodes);
			Ok(f);
		}

		private static Guid Id(int kind, int n) => ModelTests.Id(kind, n);

		/// <summary>
		/// Reads the stored project row, not the tree, so it shows what a handler saved.
		/// </summary>
		private static object Value(TestApp app, int n, string c) => app.Proj.Msrmnts2d().Select("MSRMNTGID = '" + Id(7, n) + "'")[0][c];

		private static TreeListNode Msrmnt(TreeList tl, int n) => tl.FindNodeByFieldValue("MSRMNTGID", Id(7, n));

		private static TreeListNode WI(TreeList tl, int n) => TestApp.NodeByKey(tl, Id(2, n));

		/// <summary>
		/// Sent for the current project, and the message is returned so the caller can read RetData
		/// set by the receivers.
		/// </summary>
		private static INotificationMessage Notify(TestApp app, ProjectViewNotificationCode code, object data)
		{
			ProjectViewNotificationMessage msg = new ProjectViewNotificationMessage(code, app.Proj.ProjGID, data);
			NotificationsManager.SendNotification(msg);
			return msg;
		}

		private static WBSTreeCtrl Panel(TestApp app, out TreeList tl, int openSheetOf = 0)
		{
			WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
			tl = TestApp.Find<TreeList>(w);
			if (openSheetOf > 0)
			{
				// Double-clicking a measurement opens its drawing sheet, and the assertion stops
				// the test at once if no sheet was opened.
				tl.FocusedNode = Msrmnt(tl, openSheetOf);
				TestApp.Raise(tl, "OnDoubleClick", EventArgs.Empty);
				Assert.NotNull(MsrmntsBaseUIIntfc.CurDocCtrl);
			}
			return w;
		}

		[Fact]
		public void TreeShowsIconsPaintedCellsLookupsSortAndColumns()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				ImageList il = (ImageList)((BarManager)Field(w, "bmMain")).Images;
				// Runs the panel's own SetNodeImage on a fresh event args and turns the chosen
				// index into its key in the bar manager's image list.
				Func<TreeListNode, string> image = n =>
				{
					GetSelectImageEventArgs e = new GetSelectImageEventArgs(n);
					Call(w, "SetNodeImage", e);
					return il.Images.Keys[e.NodeImageIndex];
				};
				Assert.Equal(new[] { "GroupItem_16", "bzprcPROD16", "WorkItem_16", "MeasurementItem_16" },
					new[] { image(WI(tl, 1)), image(WI(tl, 4)), image(WI(tl, 7)), image(Msrmnt(tl, 1)) });

				Func<string, TreeListColumn> col = name => (TreeListColumn)Field(w, name);
				Func<TreeListNode, string, CustomDrawNodeCellEventArgs> paint = (n, c) =>
				{
					// The paint handler is called directly with a new appearance and empty bounds,
					// so only the CellText and Handled it sets are read.
					CustomDrawNodeCellEventArgs e = new CustomDrawNodeCellEventArgs(n, col(c), n.GetValue(col(c)), n.GetDisplayText(col(c)),
						new DevExpress.Utils.AppearanceObject(), null, System.Drawing.Rectangle.Empty);
					Call(w, "tlWPs_CustomDrawNodeCell", tl, e);
					return e;
				};
				TreeListNode doors = Msrmnt(tl, 1);
				// The measurement's expression cell shows the view form of its stored text.
				Assert.Equal(ilLIB.Num2View("4+1"), paint(doors, "tlcWPExpr").CellText);
				Assert.True(paint(doors, "tlcVisible").Handled);       // no sheet open: no Visible box
				Assert.Equal("35.50", paint(WI(tl, 2), "tlcWPPrice").CellText);
				Assert.Equal("83.16", paint(WI(tl, 2), "tlcQnt").CellText);

				Assert.Equal("Sheet 1", doors.GetDisplayText(col("tlcSheetGID")));
				Assert.Equal("Architectural", doors.GetDisplayText(col("tlcMSRMNTMCGID")));
				CompareNodeValuesEventArgs cmp = new CompareNodeValuesEventArgs(Msrmnt(tl, 5), doors, col("tlcMSRMNTMCGID"), 0);
				Call(w, "tl_CompareNodeValues", tl, cmp);
				// A positive result puts the first node after the second when sorting by category.
				Assert.True(cmp.Result > 0);                            // Structural after Architectural
				string[] pos = WI(tl, 1).Nodes.Select(n => (string)n.GetValue("ObjPos")).ToArray();
				// Child positions must already be in ordinal order.
				Assert.Equal(pos.OrderBy(p => p, StringComparer.Ordinal), pos);

				// AppFlags is shared state, so the flag is put back before the assertion and a
				// failure cannot leak into other tests.
				ilLIB.AppFlags.ShowWPCodeOnMainForm = false;
				Call(w, "FixColmnsVisibility");
				ilLIB.AppFlags.ShowWPCodeOnMainForm = true;
				Assert.False(col("tlcWPCode").Visible);
			}
		}

		[Fact]
		public void NewMeasurementChoosesThenOpensTheSheetAndDraws()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = WI(tl, 4);                             // interior doors, pcs: a count
				Assert.True(Item(w, 3).Enabled);
				int before = app.Proj.Msrmnts2d().Rows.Count;
				// Three timers are armed in the order the click meets them: the new-measurement
				// choice, the measurement form, and then the drawing input.
				List<string> seen = OnDialog<NewMsrmnt2dFrm>(f =>
				{
					Assert.Equal(1, f.MeasurementType);
					Ok(f);
				});
				OnDialog<Msrmnt2dFrm>(Ok);
				When(() => MsrmntsBaseUIIntfc.CurDocCtrl != null && MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Waiting, () =>
				{
					// Posts two points and then an empty string to the waiting drawing action.
					foreach (object p in new object[] { new gPoint(1, 1), new gPoint(2, 1), "" })
						MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Post(p);
				});
				// Returns only after all three stages have been answered.
				Click(w, 3);
				Assert.Single(seen);
				Assert.Equal(Id(5, 1).ToString(), MsrmntsBaseUIIntfc.CurDocCtrl.SheetGID);
				Assert.Equal(before + 1, app.Proj.Msrmnts2d().Rows.Count);
				// the sheet's Undo is offered at once, and takes the new measurement back
				Assert.True(MsrmntsBaseUIIntfc.CurDocCtrl.bbiUndo.Enabled);
				// Calls the Undo button's protected OnClick by reflection with a null argument.
				Call(MsrmntsBaseUIIntfc.CurDocCtrl.bbiUndo, "OnClick", (object)null);
				Assert.Equal(before, app.Proj.Msrmnts2d().Rows.Count);
			}
		}

		[Fact]
		public void NonDrawingMeasurementIsAddedAndEditedInTheDialog()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = WI(tl, 7);
				List<string> seen = OnDialog<Msrmnt2dFrm>(f =>
				{
					// Links the new measurement to the focused work item before confirming.
					f.Msrmnt.AddWP(Id(2, 7).ToString());
					((Control)Field(f, "teDescr")).Text = "Windows cleaning";
					((DevExpress.XtraEditors.LookUpEdit)Field(f, "luMeasurementCateg")).EditValue = Id(3, 1);
					f.m_Msrmnt2DInputParams.CoefNum2d = 3;
					Ok(f);
				});
				Click(w, 1);                                            // licence-gated: the handler
				Assert.Single(seen);
				// The measurement added through this dialog is stored with MSRMNTType 0.
				Assert.Equal(0, app.Proj.Msrmnts2d().Select("MSRMNTDescr = 'Windows cleaning'").Single()["MSRMNTType"]);

				tl.FocusedNode = Msrmnt(tl, 6);
				Assert.True(Item(w, 7).Enabled);
				OnDialog<Msrmnt2dFrm>(f =>
				{
					((Control)Field(f, "teDescr")).Text = "Cleaning, final";
					Ok(f);
				});
				Click(w, 7);
				Assert.Equal("Cleaning, final", Value(app, 6, "MSRMNTDescr"));
				Assert.Null(MsrmntsBaseUIIntfc.CurDocCtrl);             // no sheet for a non-drawing one
			}
		}

		[Fact]
		public void DrawnMeasurementZoomEditDuplicateContinueAndDelete()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				// Opens the sheet of measurement 3, since the later items act on the drawing.
				WBSTreeCtrl w = Panel(app, out tl, 3);
				var doc = MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc;
				double size = doc.ActiveLayOut.ViewSize;
				// Item 27 must change the layout's view size.
				Click(w, 27);
				Assert.NotEqual(size, doc.ActiveLayOut.ViewSize);
				// Only shows that item 7 opens the edit form; Cancel leaves the data alone.
				List<string> d0 = OnDialog<Msrmnt2dFrm>(f => f.DialogResult = DialogResult.Cancel);
				Click(w, 7);
				Assert.Single(d0);

				int before = app.Proj.Msrmnts2d().Rows.Count;
				tl.FocusedNode = Msrmnt(tl, 3);
				// Item 9 adds one measurement row.
				Click(w, 9);                                            // licence-gated: the handler
				Assert.Equal(before + 1, app.Proj.Msrmnts2d().Rows.Count);

				// Items 11 and 12 each open the measurement form and then wait for drawing input;
				// the input is cancelled and the test records that the wait happened.
				foreach (int id in new[] { 11, 12 })
				{
					bool waited = false;
					OnDialog<Msrmnt2dFrm>(Ok);
					When(() => doc.ActionUtility.Waiting, () =>
					{
						waited = true;
						doc.ActionUtility.Post(VectorDraw.Professional.ActionUtilities.StatusCode.Cancel);
					});
					tl.FocusedNode = Msrmnt(tl, 4);
					Click(w, id);
					Assert.True(waited);
				}

				tl.FocusedNode = Msrmnt(tl, 3);
				Assert.True(Item(w, 10).Enabled);
				// Deleting asks for confirmation, which is answered Yes.
				List<string> d1 = AnswerMessage(DialogResult.Yes);
				Click(w, 10);
				Assert.Single(d1);
				Assert.Null(Msrmnt(tl, 3));
				tl.FocusedNode = Msrmnt(tl, 4);
				List<string> d2 = AnswerMessage(DialogResult.Yes);
				// The Delete key must lead to the same confirmed deletion as item 10.
				TestApp.Raise(tl, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Assert.Single(d2);
				Assert.Null(Msrmnt(tl, 4));
				// before − 1: the duplicate added one row and two rows were deleted.
				Assert.Equal(before - 1, app.Proj.Msrmnts2d().Rows.Count);
			}
		}

		[Fact]
		public void RightClickOnTheSelectedRowFocusesItForDelete()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl, 3);
				tl.FocusedNode = Msrmnt(tl, 1);
				tl.FocusedNode = Msrmnt(tl, 3);                         // as ctrl-clicked on and off: focused, not selected
				tl.Selection.Clear();
				tl.Selection.Add(Msrmnt(tl, 1));
				// Scans y from 0 to 399 at x = 40 for the pixel row that hits measurement 1; First
				// throws if the node is not drawn in that range.
				int y = Enumerable.Range(0, 400).First(v => tl.CalcHitInfo(new System.Drawing.Point(40, v)).Node == Msrmnt(tl, 1));
				// The right-click lands on the selected but unfocused row, so item 10 must delete
				// measurement 1 and not the focused measurement 3.
				TestApp.Raise(tl, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 40, y, 0));
				List<string> d = AnswerMessage(DialogResult.Yes);
				Click(w, 10);
				Assert.Single(d);
				Assert.Null(Msrmnt(tl, 1));
				Assert.NotNull(Msrmnt(tl, 3));
			}
		}

		[Theory]
		[InlineData(8, typeof(MeasurementAnalysisFrm))]
		public void AnalyzeAndExportsOpenWithRows(int id, Type form)
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = WI(tl, 2);
				int rows = 0;
				// The expected form type comes from the theory data, and its grid rows are counted
				// before the form is closed.
				List<string> seen = OnDialog(f => f.GetType() == form, f =>
				{
					rows = TestApp.Find<DataGridView>(f).Rows.Count;
					f.Close();
				});
				Click(w, id);
				Assert.Single(seen);
				Assert.True(rows > 0);
			}
		}

		[Fact]
		public void SheetToolsSelectCopyPasteAndSumVisible()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl, 3);
				var doc = MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc;
				tl.FocusedNode = WI(tl, 2);
				Click(w, 13);
				// Item 13 must leave grips selected on the drawing and item 14 must clear them.
				Assert.True(doc.GetGripsCollection(true).Count > 0);
				Click(w, 14);
				Assert.Equal(0, doc.GetGripsCollection(true).Count);

				int before = app.Proj.Msrmnts2d().Rows.Count;
				Click(w, 15);
				Click(w, 16);
				// Copy (15) and then paste (16) adds one measurement row.
				Assert.Equal(before + 1, app.Proj.Msrmnts2d().Rows.Count);   // only the shown one
				// Item 28 waits for a point, is given the origin, and must add a text figure as
				// the last entity.
				When(() => doc.ActionUtility.Waiting, () => doc.ActionUtility.Post(new gPoint(0, 0)));
				Click(w, 28);
				Assert.IsType<VectorDraw.Professional.vdFigures.vdText>(doc.Model.Entities.Last());
				// Item 18 reports through a message box, which is answered OK.
				List<string> d3 = AnswerMessage(DialogResult.OK);
				Click(w, 18);
				Assert.Single(d3);
			}
		}

		[Fact]
		public void ExpandCollapseAssignAndHyperlinks()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				// Item 20 must collapse the work item and item 19 expand it again.
				Click(w, 20);
				Assert.False(WI(tl, 2).Expanded);
				Click(w, 19);
				Assert.True(WI(tl, 2).Expanded);

				tl.FocusedNode = Msrmnt(tl, 6);
				List<string> d4 = OnDialog<MeasurementWPsFrm>(Ok);
				Click(w, 21);                                           // licence-gated: the handler
				Assert.Single(d4);

				tl.FocusedNode = WI(tl, 2);
				// The dialog must show the stored hyperlink, which is then replaced.
				OnDialog<InputValueFrm>(f =>
				{
					Assert.Equal("https://example.org/specs/masonry", TestApp.Find<TextBox>(f).Text);
					TestApp.Find<TextBox>(f).Text = "https://example.org/walls";
					Ok(f);
				});
				Click(w, 22);
				// Reads the new value back through the project mediator, not the panel.
				Assert.Equal("https://example.org/walls", app.Proj.MdtrExec(ProjMdtrActions.GetWBSItemHyperlink, Id(2, 2), false));
				// BeforePopup must show item 23 with the hyperlink as its caption.
				Call(w, "BeforePopup");
				Assert.Equal(BarItemVisibility.Always, Item(w, 23).Visibility);
				Assert.Equal("https://example.org/walls", Item(w, 23).Caption);
			}
		}

		[Fact]
		public void CopyAndMoveMeasurementsToAnotherWorkItem()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = Msrmnt(tl, 3);                         // walls (m2) to roof tiles (m2)
				int before = app.Proj.Msrmnts2d().Rows.Count;
				List<string> d5 = OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 6)));
				Click(w, 24);
				Assert.Single(d5);
				Assert.Equal(before + 1, app.Proj.Msrmnts2d().Rows.Count);
				// After the copy, work item 2 keeps its one measurement and work item 6 has two.
				Assert.Equal(new[] { 1, 2 }, new[] { WI(tl, 2).Nodes.Count(), WI(tl, 6).Nodes.Count() });
				Assert.Equal(Id(2, 6), tl.FocusedNode.GetValue("WPGID"));
				VectorDraw.Professional.vdObjects.vdDocument saved = new VectorDraw.Professional.vdObjects.vdDocument();
				// The saved sheet is reopened so the copy's drawing layer can be compared with the
				// original's.
				saved.Open(System.IO.Path.Combine(app.Folder, "Sheet1.vdml"));       // the copy's own layer and figures
				Assert.Equal(saved.GetMeasurementLayer(Id(7, 3).ToString()).GetReferenceObjects().Count,
					saved.GetMeasurementLayer(app.Proj.Msrmnts2d().Rows[before]["MSRMNTGID"].ToString()).GetReferenceObjects().Count);

				tl.FocusedNode = Msrmnt(tl, 3);
				List<string> d6 = OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 6)));
				Click(w, 25);
				Assert.Single(d6);
				// The move leaves work item 2 empty and gives work item 6 all three measurements.
				Assert.Equal(new[] { 0, 3 }, new[] { WI(tl, 2).Nodes.Count(), WI(tl, 6).Nodes.Count() });
			}
		}

		[Fact]
		public void CopyAndMoveKeepTheInstanceLinksOwnParams()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				DataTable links = app.Proj.Data.Tables[exnProject.ProjectDomain.TblMeasurementInstancesWPs];
				// Returns a measurement's link params ordered by InstanceId.
				Func<Guid, string[]> prms = m => links.Select("MSRMNTGID = '" + m + "'", "InstanceId").Select(r => (string)r["Params"]).ToArray();
				links.Select("MSRMNTGID = '" + Id(7, 3) + "' AND InstanceId = 1")[0]["Params"] = "H=3";   // walls: the link's own rule,
				links.Rows.Remove(links.Select("MSRMNTGID = '" + Id(7, 3) + "' AND InstanceId = 2")[0]); // and no link for the opening
				tl.FocusedNode = Msrmnt(tl, 3);
				OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 6)));
				Click(w, 24);
				Guid copy = (Guid)app.Proj.Msrmnts2d().AsEnumerable().Last()["MSRMNTGID"];
				tl.FocusedNode = Msrmnt(tl, 3);
				OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 6)));
				Click(w, 25);
				// Both the copy and the moved original keep H=3 on instance 1 and an empty params
				// value on instance 2.
				Assert.Equal(new[] { "H=3", "" }, prms(copy));
				Assert.Equal(new[] { "H=3", "" }, prms(Id(7, 3)));
			}
		}

		[Fact]
		public void CopyAndMoveCheckUnitsClearMultipleAndListErrors()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = Msrmnt(tl, 2);                         // skirting (m) to roof tiles (m2)
				OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 6)));
				// Reflection wraps the handler's exception in TargetInvocationException; the inner
				// message starts with the unit-mismatch text.
				Exception e = Assert.Throws<TargetInvocationException>(() => Click(w, 24)).InnerException;
				Assert.StartsWith(ilStandardLIB.RsrcMngr.GetStrRsrc("WorkItemHasDifferentUnit"), e.Message);

				tl.Selection.Add(Msrmnt(tl, 3));
				// With both flags true the call refuses a selection whose units differ; with both
				// false it returns the two selected measurements.
				e = Assert.Throws<TargetInvocationException>(() => Call(w, "GetSelectedMsrmnts", true, true)).InnerException;
				Assert.Equal(ilStandardLIB.RsrcMngr.GetStrRsrc("WorkItemsUnitsDiffer"), e.Message);
				Assert.Equal(2, ((SelectedWBSMsrmnts)Call(w, "GetSelectedMsrmnts", false, false)).Selected.Count);

				// the roof also under masonry walls: picked under both, it is left out
				app.Proj.Data.Tables[exnProject.ProjectDomain.TblMeasurementWPs].Rows.Add(app.Proj.ProjGID, Id(7, 4), Id(2, 2), null, 10.0, 1);
				// The notification makes the panel rebuild the tree, so the roof now shows under
				// both work items.
				Notify(app, ProjectViewNotificationCode.WBSItemsIsValid, null);
				TreeListNode[] roofs = WI(tl, 2).Nodes.Concat(WI(tl, 6).Nodes).Where(n => Id(7, 4).Equals(n.GetValue("MSRMNTGID"))).ToArray();
				tl.FocusedNode = Msrmnt(tl, 3);
				tl.Selection.Add(roofs[0]);
				tl.Selection.Add(roofs[1]);
				SelectedWBSMsrmnts sel = (SelectedWBSMsrmnts)Call(w, "GetSelectedMsrmnts", true, true);
				Assert.Equal(new[] { Id(7, 3) }, sel.Selected.Select(x => x.MsrmntId));
				// A measurement picked under two work items is left out of Selected and listed in
				// InMultipleWorkItems.
				Assert.Equal(new[] { Id(7, 4) }, sel.InMultipleWorkItems);

				// the roof from masonry walls to roof tiles, where it already is: one error line
				tl.FocusedNode = roofs[0];
				sel = (SelectedWBSMsrmnts)Call(w, "GetSelectedMsrmnts", true, true);
				// DoExecute returns error lines instead of throwing; the roof already sits under
				// the target work item.
				Assert.Equal(new[] { ilStandardLIB.RsrcMngr.GetStrRsrc("MsrmntAlreadyInWotkItem") + " (Roof)" },
					((WbsMoveMsrmnts)Field(w, "m_WbsMoveMsrmnts")).DoExecute(sel.Selected, Id(2, 6)));

				// a target among the sources is refused with a message
				List<string> msg = AnswerMessage(DialogResult.OK);
				// The chosen target, work item 2, is also the work item of the selected
				// measurements.
				OnDialog<WBSSelectFrm>(f => Choose(f, Id(2, 2)));
				Click(w, 25);
				Assert.Single(msg);
				// The refused move leaves work item 2's two children where they were.
				Assert.Equal(2, WI(tl, 2).Nodes.Count());
			}
		}

		[Fact]
		public void EditMeasurementsGivesTheValuesToTheSelected()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl);
				tl.FocusedNode = Msrmnt(tl, 3);
				tl.Selection.Add(Msrmnt(tl, 1));
				List<string> d7 = OnDialog<MsrmntsEditFrm>(f =>
				{
					((TextBox)Field(f, "m_txtComments")).Text = "checked";
					Ok(f);
				});
				Click(w, 26);
				Assert.Single(d7);
				// The comment typed once is stored on every selected measurement.
				Assert.All(new[] { 1, 3 }, n => Assert.Equal("checked", Value(app, n, "MSRMNTComments")));
			}
		}

		[Fact]
		public void DoubleClickVisibleBoxNotificationsAndSheetChange()
		{
			using (TestApp app = new TestApp())
			{
				TreeList tl;
				WBSTreeCtrl w = Panel(app, out tl, 3);
				var doc = MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc;
				// The tree's MeasurementVisible value is 0 or 1, matching whether the
				// measurement's layer is frozen.
				Func<int, object> visible = n => Msrmnt(tl, n).GetValue("MeasurementVisible");
				Func<int, bool> frozen = n => doc.GetMeasurementLayer(Id(7, n).ToString()).Frozen;
				Assert.False(frozen(3));
				Assert.True(frozen(1));                                 // only the work item's measurements
				Assert.Equal(0, visible(1));                            // and their boxes say so

				tl.FocusedNode = Msrmnt(tl, 1);
				// The handler reads the sender's Checked state, so a CheckEdit with Checked set is
				// passed as the sender.
				Call(w, "riWPsMeasurementVisible_CheckedChanged", new DevExpress.XtraEditors.CheckEdit { Checked = true }, EventArgs.Empty);
				Assert.False(frozen(1));
				Assert.Equal(1, visible(1));

				Notify(app, ProjectViewNotificationCode.FocusNode, new pncFocusNodeInfo(Id(7, 5)));
				Assert.Equal(Id(7, 5), tl.FocusedNode.GetValue("MSRMNTGID"));
				// The data is a string of key=value pairs separated by semicolons; a measurement
				// key changes one measurement.
				Notify(app, ProjectViewNotificationCode.SetMeasurementVisibility, "MSRMNTGID=" + Id(7, 1) + ";IsVisible=0");
				Assert.Equal(0, visible(1));
				// A sheet key turns on every measurement on that sheet.
				Notify(app, ProjectViewNotificationCode.SetMeasurementVisibility, "SheetGID=" + Id(5, 1) + ";IsVisible=1");
				Assert.True(new[] { 1, 2, 3, 4, 5 }.All(n => 1.Equals(visible(n))));
				// With measurement 5 focused, the reply carries its work item's key, Id(2, 5), as
				// a string.
				Assert.Equal(Id(2, 5).ToString(), Notify(app, ProjectViewNotificationCode.GetSelectedData, null).RetData);

				tl.FocusedNode = Msrmnt(tl, 6);
				// With measurement 6 focused, a page change must move the focus to a node on sheet
				// Id(5, 1).
				Call(w, "DrawingSelectedPageChanged");
				Assert.Equal(Id(5, 1), tl.FocusedNode.GetValue("SheetGID"));
			}
		}
	}
}
