/*
 * Drives the measurements panel of a fresh TestApp. The constructor takes the Msrmnts2dTreeCtrl
 * panel for FILLMEASURETREE and its TreeList, and Dispose tears the app down. Tests act as a user
 * would: they focus a node by its Guid key, invoke a bar button's OnClick through reflection, or
 * raise protected TreeList events. They then check the project's Msrmnts2d rows, the tree nodes
 * and the current sheet's vdDocument. Modal dialogs are answered by Dialogs, which polls the open
 * forms on a timer while the action runs and hands each new form to the next scripted action. The
 * last four tests work through the measurements list form that the ExportToCSV button opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBaseUI;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>The measurements panel (IntfcExec FILLMEASURETREE) and the measurements list it opens, on the sample.</summary>
	public class MeasurementsTreeTests : IDisposable
	{
		/// <summary>
		/// Reflection flags for Call and Field, so that private and protected instance members such
		/// as a button's OnClick handler can be reached.
		/// </summary>
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Sample keys built by ModelTests.Id: the first argument groups them and the second
		/// numbers them within the group, so Walls is Id(7, 3) and Cleaning is Id(7, 6).
		/// </summary>
		private static readonly Guid Drawing = ModelTests.Id(4, 1), Sheet = ModelTests.Id(5, 1), Doors = ModelTests.Id(7, 1),
			Skirting = ModelTests.Id(7, 2), Walls = ModelTests.Id(7, 3), Roof = ModelTests.Id(7, 4), Cleaning = ModelTests.Id(7, 6);

		/// <summary>
		/// xUnit creates one instance of the class per test, so every test gets its own app and
		/// sample, and changes to rows or sheet files do not carry over.
		/// </summary>
		private readonly TestApp App = new TestApp();
		private readonly Msrmnts2dTreeCtrl Ctrl;
		private readonly TreeList Tl;

		public MeasurementsTreeTests()
		{
			// Every test reads and drives this TreeList of the panel obtained through the
			// FILLMEASURETREE action.
			Ctrl = App.Panel<Msrmnts2dTreeCtrl>(ProjMdtrActions.FILLMEASURETREE);
			Tl = TestApp.Find<TreeList>(Ctrl);
		}

		public void Dispose()
		{
			App.Dispose();
		}

		/// <summary>
		/// Evaluated on every access, so it returns the document of whichever sheet is current at
		/// that moment; tests that need one document across several clicks copy it into a local
		/// first.
		/// </summary>
		private vdDocument Doc => MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc;

		/// <summary>
		/// The focused node is the target the panel's commands act on; with open set, GoToSheet
		/// also loads that node's sheet so that commands working on the drawing have a document.
		/// </summary>
		private TreeListNode Focus(Guid id, bool open = false)
		{
			TreeListNode n = Tl.FocusedNode = TestApp.NodeByKey(Tl, id);
			if (open)
				Click(BarMngrItem.GoToSheet);
			return n;
		}

		/// <summary>Clicks the panel's button (a hidden one too: the handler the button would call).</summary>
		private void Click(BarMngrItem item)
		{
			// Invoking OnClick by reflection runs the item's click handler even when the button is
			// hidden, for example when its Visibility is Never.
			Call(Ctrl.GetButton(item), "OnClick", (object)null);
		}

		private DataRow Row(Guid id)
		{
			// SingleOrDefault gives null once the measurement is deleted, which the delete test
			// checks; a duplicated GUID would throw instead.
			return App.Proj.Msrmnts2d().Select("MSRMNTGID = '" + id + "'").SingleOrDefault();
		}

		private static object Call(object o, string method, params object[] args)
		{
			// A name that is not found gives null and the Invoke then throws, so a renamed handler
			// fails the test rather than being skipped.
			return o.GetType().GetMethod(method, Any).Invoke(o, args);
		}

		/// <summary>Runs body; each modal form opened meanwhile goes to the next action, then is cancelled if still open. Returns "Type:Text:string fields" of each.</summary>
		private static List<string> Dialogs(Action body, params Action<Form>[] acts)
		{
			List<string> seen = new List<string>();
			// Forms already open before body runs are marked as done, so only the dialogs that
			// body opens are recorded and answered.
			HashSet<Form> done = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			Exception error = null;
			// A WinForms Timer ticks on the UI thread inside the modal dialog's own message loop,
			// which is how the handler reaches a dialog while body is blocked in ShowDialog.
			using (Timer t = new Timer { Interval = 50 })
			{
				t.Tick += (s, e) =>
				{
					// The last matching form is taken, so a dialog opened from inside another
					// dialog is handled before its owner.
					Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !done.Contains(x));
					if (f == null)
						return;
					done.Add(f);
					// The record is the type name, the caption and the values of all string fields
					// joined by '|'; tests match its start with StartsWith or search it with
					// Contains.
					seen.Add(f.GetType().Name + ":" + f.Text + ":" + string.Join("|", f.GetType().GetFields(Any).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
					// No tick fires while the action runs, so a form that the action itself opens
					// is not answered by this timer; a nested Dialogs call has to handle it.
					t.Stop();
					try
					{
						// Forms beyond the number of scripted actions get no action; they are
						// still recorded and then cancelled below.
						if (seen.Count <= acts.Length)
							acts[seen.Count - 1](f);
					}
					catch (Exception ex)
					{
						// Only the first failure is kept, and it is rethrown after body returns so
						// the test fails with it instead of the exception being lost in the
						// message loop.
						error = error ?? ex;
					}
					t.Start();
					// A form that the action neither closed nor answered still has DialogResult
					// None; setting Cancel ends its modal loop so that body can return.
					if (f.Visible && f.DialogResult == DialogResult.None)
						f.DialogResult = DialogResult.Cancel;
				};
				t.Start();
				body();
			}
			if (error != null)
				throw new Exception("In a dialog", error);
			return seen;
		}

		/// <summary>
		/// Depth-first search: each child is tested before its own descendants, so the first match
		/// in control order wins; the result is null when nothing matches.
		/// </summary>
		private static T Find<T>(Control c, Func<T, bool> which) where T : Control
		{
			foreach (Control x in c.Controls)
			{
				T found = x is T t && which(t) ? t : Find(x, which);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Builds a dialog action for input dialogs with one field: it fills the first TextBox
		/// found and confirms the form.
		/// </summary>
		private static Action<Form> Type(string text)
		{
			return f =>
			{
				Find<TextBox>(f, t => true).Text = text;
				Ok(f);
			};
		}

		/// <summary>
		/// Pressing the AcceptButton runs the form's own OK handler; a form without one is only
		/// given DialogResult OK, and no handler runs.
		/// </summary>
		private static void Ok(Form f)
		{
			if (f.AcceptButton != null)
				f.AcceptButton.PerformClick();
			else
				f.DialogResult = DialogResult.OK;
		}

		[Fact]
		public void TreeShowsDrawingsSheetsAndMeasurementsWithValueAndUnit()
		{
			// Walls hangs under its sheet, which hangs under the drawing, so the tree nests
			// drawing, then sheet, then measurement.
			Assert.Equal(Drawing, TestApp.NodeByKey(Tl, Walls).ParentNode.ParentNode.GetValue("Id"));
			// Without a unit the value is shown alone.
			Row(Cleaning)["MSRMNTUnit"] = DBNull.Value;
			// The refresh notification rebuilds the tree from the changed row before the painting
			// below.
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.RefreshViews, App.Proj.ProjGID, new pncRefreshViewsInfo(true)));
			Dictionary<string, string> text = new Dictionary<string, string>();
			// Cell texts are captured as they are painted, keyed by description and column,
			// because the value shown with its unit is formatted separately from the stored
			// number.
			Tl.CustomDrawNodeCell += (s, e) => text[e.Node.GetValue("Descr") + "/" + e.Column.FieldName] = e.CellText;
			// Painting into an off-screen bitmap makes the TreeList raise CustomDrawNodeCell for
			// every cell it draws without showing a window; only nodes inside 400 x 300 get drawn.
			using (Bitmap bmp = new Bitmap(400, 300))
			using (Graphics g = Graphics.FromImage(bmp))
				TestApp.Raise(Tl, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 400, 300)));
			Assert.Equal("83.16 m²", text["Walls ground floor/Value"]);
			Assert.Equal("m²", text["Walls ground floor/Unit"]);
			Assert.Equal("16", text["Cleaning after works/Value"]);
		}

		[Fact]
		public void DoubleClickOpensTheSheetAndTheVisibleBoxHidesTheMeasurement()
		{
			TreeListNode walls = Focus(Walls);
			TestApp.Raise(Tl, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(Sheet.ToString(), MsrmntsBaseUIIntfc.CurDocCtrl.SheetGID);
			Assert.Equal(1, walls.GetValue("Visible"));
			// The Visible cell is located by hit testing a grid of points, every 4 px across and
			// every 2 px down over 400 x 400; First throws if no point lands on it.
			Point pt = Enumerable.Range(0, 200).SelectMany(y => Enumerable.Range(0, 100).Select(x => new Point(x * 4, y * 2)))
				.First(q => Tl.CalcHitInfo(q).Node == walls && Tl.CalcHitInfo(q).Column?.FieldName == "Visible");
			// A left mouse down on the check cell toggles it, and the measurement's layer in the
			// open drawing is expected to become frozen.
			TestApp.Raise(Tl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
			Assert.Equal(0, walls.GetValue("Visible"));
			Assert.True(MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.GetMeasurementLayer(Walls.ToString()).Frozen);
		}

		[Fact]
		public void ASheetOpenedByDoubleClickShowsItsFrozenLayersUnchecked()
		{
			string file = Path.Combine(App.Folder, "Sheet1.vdml");
			// The sheet file on disk is edited before the sheet is opened, so the Roof layer is
			// stored frozen and the tree must take visibility from the file's layers.
			File.WriteAllText(file, File.ReadAllText(file).Replace("Name=\"Roof\"", "Name=\"Roof\" Frozen=\"1\""));
			Focus(Skirting);
			TestApp.Raise(Tl, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(0, TestApp.NodeByKey(Tl, Roof).GetValue("Visible"));
			Assert.Equal(1, TestApp.NodeByKey(Tl, Walls).GetValue("Visible"));
			Assert.Equal(1, TestApp.NodeByKey(Tl, Skirting).GetValue("Visible"));
		}

		[Fact]
		public void GoToSheetOpensTheSheetAndEnablesItsCommands()
		{
			Focus(Doors);
			// Edit is disabled while the measurement's sheet is not open.
			Assert.False(Ctrl.GetButton(BarMngrItem.EditMsrmnt).Enabled);
			Click(BarMngrItem.GoToSheet);
			Assert.Equal(Sheet.ToString(), MsrmntsBaseUIIntfc.CurDocCtrl.SheetGID);
			Assert.True(Ctrl.GetButton(BarMngrItem.EditMsrmnt).Enabled && Ctrl.GetButton(BarMngrItem.DeleteMeasurement).Enabled);
		}

		[Fact]
		public void DrawingPropertiesRenameTheSheet()
		{
			Focus(Walls);
			MsrmntsBaseUIIntfc.OpenSheet(App.Proj, Sheet.ToString(), false, HostServices.DrawingOperationMode.Measurements);
			// The sheet title box is found by its current text; the new title is then expected in
			// the Sheets table, in the tree node and on the sheet tab.
			Dialogs(() => Click(BarMngrItem.DrawingProperties), f =>
			{
				Find<TextBox>(f, t => t.Text == "Sheet 1").Text = "Ground floor";
				Ok(f);
			});
			Assert.Equal("Ground floor", App.Proj.Sheets.Select("SheetGID = '" + Sheet + "'")[0]["SheetTitle"]);
			Assert.Equal("Ground floor", TestApp.NodeByKey(Tl, Sheet).GetValue("Descr"));
			Assert.Equal("Ground floor", App.Sheets.SelectedTab.Text);
		}

		[Fact]
		public void EditOpensTheMeasurementDialog()
		{
			Focus(Walls);
			Guid shown = Guid.Empty;
			// The measurement the dialog edits is read from the form while it is open; Dialogs
			// then cancels the form.
			Dialogs(() => Click(BarMngrItem.EditMsrmnt), f => shown = ((Msrmnt2dFrm)f).Msrmnt.MSRMNTGID);
			Assert.Equal(Walls, shown);
		}

		[Fact]
		public void AnalyseShowsTheInstancesAndTheTotal()
		{
			Focus(Walls);
			// Analyse is hidden on the toolbar, but Click still runs its handler.
			Assert.Equal(BarItemVisibility.Never, Ctrl.GetButton(BarMngrItem.AnalyzeMeasurement).Visibility);
			DataTable t = null;
			Dialogs(() => Click(BarMngrItem.AnalyzeMeasurement), f => t = (DataTable)TestApp.Find<DataGridView>(f).DataSource);
			// The last row of the analysis table holds the total, which must equal the 83.16 shown
			// for Walls to three decimals.
			Assert.Equal(83.16, (double)t.Rows[t.Rows.Count - 1]["Value"], 3);
		}

		[Fact]
		public void DuplicateAddsACopyOnTheSheet()
		{
			Focus(Doors);
			int n = App.Proj.Msrmnts2d().Rows.Count;
			Click(BarMngrItem.DuplicateMeasurement);
			Assert.Equal(n + 1, App.Proj.Msrmnts2d().Rows.Count);
			// The copy's description gets a " (2)" suffix; Single fails if that name is missing or
			// appears twice.
			Guid copy = (Guid)App.Proj.Msrmnts2d().Select("MSRMNTDescr = 'Doors D1 (2)'").Single()["MSRMNTGID"];
			Assert.Equal(Sheet, TestApp.NodeByKey(Tl, copy).ParentNode.GetValue("Id"));
			// The copy gets its own layer, holding as many figures as the original's layer.
			Assert.Equal(Doc.GetMeasurementLayer(Doors.ToString()).GetReferenceObjects().Count, Doc.GetMeasurementLayer(copy.ToString()).GetReferenceObjects().Count);
		}

		[Fact]
		public void DeleteKeyDeletesTheMeasurementAfterConfirmation()
		{
			Focus(Skirting, true);
			int figures = Doc.GetMeasurementLayer(Skirting.ToString()).GetReferenceObjects().Count;
			// The confirmation is answered Yes; the checks below expect the row, the node, the
			// layer and the saved project entry to be gone.
			Dialogs(() => TestApp.Raise(Tl, "OnKeyDown", new KeyEventArgs(Keys.Delete)), f => f.DialogResult = DialogResult.Yes);
			Assert.Null(Row(Skirting));
			Assert.Null(Tl.FindNodeByKeyID(Skirting));
			// the project file is written as the sheet is, so nothing is left for the close question
			Assert.False(App.Proj.Data.HasChanges());
			Assert.Empty(exnProject.ProjectDomain.Open(App.Proj.FileName).Msrmnts2d().Select("MSRMNTGID = '" + Skirting + "'"));
			// its layer goes too, from the sheet file as well, so its name is free; undo brings it back with its figures
			vdDocument saved = new vdDocument();
			saved.Open(Doc.FileName);
			Assert.Null(saved.GetMeasurementLayer(Skirting.ToString()));
			Assert.Null(Doc.GetMeasurementLayer(Skirting.ToString()));
			// The undo button of the sheet control is clicked by reflection; undo must restore
			// both the row and every figure of the layer.
			Call(MsrmntsBaseUIIntfc.CurDocCtrl.bbiUndo, "OnClick", (object)null);
			Assert.NotNull(Row(Skirting));
			Assert.Equal(figures, Doc.GetMeasurementLayer(Skirting.ToString()).GetReferenceObjects().Count);
		}

		[Theory]
		[InlineData(BarMngrItem.ContinueTakeOff, 1)]
		[InlineData(BarMngrItem.SubtractTakeOff, -1)]
		public void ContinueAddsOrSubtractsALine(BarMngrItem item, int sign)
		{
			Focus(Skirting, true);
			double before = (double)Row(Skirting)["MSRMNTValue"];
			// Inputs are queued before the click and consumed in order by the take-off: two points
			// 2 units apart, Finish to end the line, Cancel to end the command.
			foreach (object input in new object[] { new gPoint(0, 0), new gPoint(2, 0), StatusCode.Finish, StatusCode.Cancel })
				Doc.ActionUtility.Post(input);
			// Exactly one dialog, the measurement form, must appear, and it is confirmed with Ok.
			Assert.StartsWith("Msrmnt2dFrm", Assert.Single(Dialogs(() => Click(item), Ok)));
			// Only the direction of the change is checked: +1 for continue, -1 for subtract.
			Assert.Equal(sign, Math.Sign((double)Row(Skirting)["MSRMNTValue"] - before));
		}

		[Fact]
		public void SelectAndDeselectTheSheetsMeasurementsInTheDrawing()
		{
			Focus(Sheet, true);
			vdDocument doc = Doc;
			Assert.Equal(BarItemVisibility.Never, Ctrl.GetButton(BarMngrItem.SetMsrmntsSelectionOn).Visibility);
			Click(BarMngrItem.SetMsrmntsSelectionOn);
			// Every figure on a layer that maps to a measurement should be selected, so the grip
			// count must equal the figure total over those layers.
			int all = doc.Layers.Cast<vdLayer>().Where(l => Msrmnt2d.LayerMeasurementGID(l) != Guid.Empty).Sum(l => l.GetReferenceObjects().Count);
			Assert.Equal(all, doc.GetGripsCollection(true).Count);
			Click(BarMngrItem.SetMsrmntsSelectionOff);
			Assert.Equal(0, doc.GetGripsCollection(true).Count);
		}

		[Fact]
		public void CopyVisibleThenPasteDuplicatesAndPasteValueWritesTexts()
		{
			Focus(Sheet, true);
			vdDocument doc = Doc;
			int n = App.Proj.Msrmnts2d().Rows.Count;
			Click(BarMngrItem.Copy2Drw);
			Click(BarMngrItem.PasteMeasurements);
			// Copy and paste must add five rows, one for each visible measurement of the sheet.
			Assert.Equal(n + 5, App.Proj.Msrmnts2d().Rows.Count);
			// The queued point is taken by PasteMeasurementValue as the place for a text reading
			// description = value.
			doc.ActionUtility.Post(new gPoint(50, 50));
			Click(BarMngrItem.PasteMeasurementValue);
			Assert.Contains(doc.Model.Entities.OfType<VectorDraw.Professional.vdFigures.vdText>(), t => t.TextString == "Walls ground floor = 83.16 m2");
		}

		[Fact]
		public void SumVisibleTellsTheSumOfTheShownMeasurements()
		{
			Focus(Sheet, true);
			// The message box's text is read from the record that Dialogs returns.
			Assert.Contains("5 visible measurements, sum 189.762", Assert.Single(Dialogs(() => Click(BarMngrItem.Export2CXNSumVisibleMsrmnts))));
		}

		[Fact]
		public void CollapseAndExpandAll()
		{
			TreeListNode sheet = TestApp.NodeByKey(Tl, Sheet);
			Click(BarMngrItem.CollapseAll);
			// CollapseAll collapses the drawing level as well, and ExpandAll must open both levels
			// again.
			Assert.False(sheet.ParentNode.Expanded);
			Click(BarMngrItem.ExpandAll);
			Assert.True(sheet.Expanded && sheet.ParentNode.Expanded);
		}

		[Fact]
		public void AssignToWorkItemsRemovesALinkOnOk()
		{
			Focus(Walls);
			DataTable links = App.Proj.Data.Tables["MeasurementWPs"];
			Assert.Single(links.Select("MSRMNTGID = '" + Walls + "'"));
			List<string> seen = Dialogs(() => Click(BarMngrItem.AssignMeasurementToItems), f =>
			{
				// The Remove button is found by its caption and its OnClick is called directly;
				// after OK the Walls link must be gone from MeasurementWPs.
				Call(Find<Control>(f, b => b.Text == "Remove"), "OnClick", EventArgs.Empty);
				Ok(f);
			});
			Assert.StartsWith("MeasurementWPsFrm", Assert.Single(seen));
			Assert.Empty(links.Select("MSRMNTGID = '" + Walls + "'"));
		}

		[Fact]
		public void HyperlinkIsEditedAndShownInThePopup()
		{
			Focus(Roof);
			Dialogs(() => Click(BarMngrItem.EditHyperlink), Type("http://example.org/roof"));
			Assert.Equal("http://example.org/roof", Row(Roof)["MSRMNTHyperlink"]);
			// BeforePopup is called directly to rebuild the popup menu; the stored link must then
			// be the caption of a visible GoToHyperlink item.
			Call(Ctrl, "BeforePopup");
			BarItem open = Ctrl.GetButton(BarMngrItem.GoToHyperlink);
			Assert.True(open.Visibility == BarItemVisibility.Always && open.Caption == "http://example.org/roof");
		}

		[Fact]
		public void BulkEditGivesTheCommentsToTheSelectedMeasurements()
		{
			Focus(Sheet);
			Dialogs(() => Click(BarMngrItem.EditMeasurements), Type("checked"));
			// With the sheet focused, the bulk edit reaches five measurements, and Cleaning is
			// expected to keep its comments.
			Assert.Equal(5, App.Proj.Msrmnts2d().Select("MSRMNTComments = 'checked'").Length);
			Assert.NotEqual("checked", Row(Cleaning)["MSRMNTComments"]);
		}

		[Fact]
		public void ZoomShowsTheMeasurement()
		{
			Focus(Doors, true);
			vdDocument doc = Doc;
			// View size before zooming; zooming on one measurement must shrink it and put the view
			// centre inside that measurement's bounding box.
			double all = doc.ViewSize;
			Click(BarMngrItem.ZoomOnMsmnt);
			Box b = doc.GetMeasurementLayer(Doors.ToString()).GetReferenceObjects().GetBoundingBox(true, true);
			gPoint c = doc.ActiveLayOut.ViewCenter;
			Assert.True(c.x >= b.Min.x && c.x <= b.Max.x && c.y >= b.Min.y && c.y <= b.Max.y);
			Assert.True(doc.ViewSize < all);
		}

		[Fact]
		public void NotificationsFocusAndSetVisibilityAndRefresh()
		{
			Guid proj = App.Proj.ProjGID;
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.FocusNode, proj, new pncFocusNodeInfo(Roof)));
			Assert.Equal(Roof, Tl.FocusedNode.GetValue("Id"));
			// Visibility arrives as a text of SheetGID and IsVisible pairs and must uncheck every
			// child of the sheet node.
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.SetMeasurementVisibility, proj, "SheetGID=" + Sheet + ";IsVisible=0"));
			Assert.All(TestApp.NodeByKey(Tl, Sheet).Nodes, n => Assert.Equal(0, n.GetValue("Visible")));
			Row(Roof)["MSRMNTDescr"] = "Roof tiles";
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.RefreshViews, proj, new pncRefreshViewsInfo(true)));
			Assert.Equal("Roof tiles", TestApp.NodeByKey(Tl, Roof).GetValue("Descr"));
		}

		private static object Field(object o, string name)
		{
			// Reads a field, including a private one such as a bar item of the list form.
			return o.GetType().GetField(name, Any).GetValue(o);
		}

		private static void ClickItem(Form f, string item)
		{
			Call(Field(f, item), "OnClick", (object)null);
		}

		private void WithList(Action<MeasurementsFrm, GridView> act)
		{
			// The list is the modal MeasurementsFrm opened by ExportToCSV; act runs while it is
			// open and gets the main view of its grid.
			Dialogs(() => Click(BarMngrItem.ExportToCSV), f => act((MeasurementsFrm)f, (GridView)TestApp.Find<GridControl>(f).MainView));
		}

		private static string Text(GridView v, int row, string field)
		{
			// DisplayText is called by reflection with a row handle and a column, and gives the
			// text as the grid shows it, including looked-up names.
			return (string)Call(v, "DisplayText", row, v.Columns.Cast<GridColumn>().Single(c => c.FieldName == field));
		}

		[Fact]
		public void ExportButtonListsTheOwnersMeasurementsAndHandsThemToTheHost()
		{
			// Cleaning is given another owner, so the list and the export hold only the remaining
			// five measurements.
			Row(Cleaning)["MSRMNTOwnerGID"] = Guid.NewGuid();
			WithList((f, v) =>
			{
				Assert.Equal(5, v.RowCount);
				int walls = Enumerable.Range(0, 5).Single(i => Text(v, i, "MSRMNTDescr") == "Walls ground floor");
				// Guid columns are shown as titles, such as the drawing and sheet names, not as
				// ids.
				Assert.Equal(new[] { "Ground floor plan", "Sheet 1", "Architectural", "m²" }, new[] { "gcDrawing", "MSRMNTDRNGGID", "MSRMNTMCGID", "MSRMNTUnit" }.Select(c => Text(v, walls, c)));
				ClickItem(f, "bbiExport");
				Assert.True(f.MeasurementsExportedToCXN);
			});
			DataSet export = new DataSet();
			// The export the host receives is read back from the file written in the app folder.
			export.ReadXml(Path.Combine(App.Folder, "Measurements.Export.xml"));
			Assert.Equal(5, export.Tables["Msrmnts2d"].Rows.Count);
		}

		[Fact]
		public void ExcelExportWritesTheListToAWorkbook()
		{
			string file = Path.Combine(App.Folder, "list.xlsx");
			// Inside the list, bbiXLS opens a save dialog; its editable file-name combo gets the
			// path and its Save button is clicked, and the next form that opens is answered No.
			WithList((f, v) => Dialogs(() => ClickItem(f, "bbiXLS"), d =>
			{
				Find<ComboBox>(d, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				Find<Button>(d, b => b.Text.Replace("&", "") == "Save").PerformClick();
			}, d => d.DialogResult = DialogResult.No));
			using (XLWorkbook wb = new XLWorkbook(file))
			{
				IXLWorksheet ws = wb.Worksheet(1);
				Assert.Equal(7, ws.LastRowUsed().RowNumber());
				Assert.Contains(ws.CellsUsed(), c => c.GetString() == "Roof");
			}
		}

		[Fact]
		public void ImagesFromATemplateWriteTheListedMeasurements()
		{
			DataTable rows = null;
			WithList((f, v) =>
			{
				// GetItemData is raised by hand to fill the template submenu, which must hold
				// exactly one item, Measurements.
				Call(f, "bbiMeasurementsExport_GetItemData", null, EventArgs.Empty);
				BarItem tmpl = ((BarSubItem)Field(f, "bbiDrawRegions__Measuremets")).ItemLinks.Cast<BarItemLink>().Single().Item;
				Assert.Equal("Measurements", tmpl.Caption);
				Dialogs(() => Call(tmpl, "OnClick", (object)null), d => rows = (DataTable)TestApp.Find<DataGridView>(d).DataSource);
			});
			// The template's dialog lists six rows, and exactly one workbook named
			// Measurements.*.xlsx must be written to the app folder.
			Assert.Equal(6, rows.Rows.Count);
			Assert.Single(Directory.GetFiles(App.Folder, "Measurements.*.xlsx"));
		}

		[Fact]
		public void ListLayoutIsSavedAndRestored()
		{
			Rectangle saved = Rectangle.Empty;
			WithList((f, v) =>
			{
				// Bounds are set before closing with bbiExit; opening the list again must restore
				// the same rectangle.
				f.Bounds = new Rectangle(40, 30, 700, 420);
				saved = f.Bounds;
				ClickItem(f, "bbiExit");
			});
			WithList((f, v) => Assert.Equal(saved, f.Bounds));
		}
	}
}
