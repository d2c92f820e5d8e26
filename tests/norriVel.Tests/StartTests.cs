/*
 * Joins the module the way the start does and checks the three tree panels together with the sheet
 * window. The first test finds the Masonry walls work item in the WBS tree and its single
 * measurement child, then double-clicks that child. The double click must open the child's sheet
 * in a 2d operation mode on a single tab. The second test copies the first sheet row into a second
 * sheet and opens both in a shown, sized main form. It then checks that the visible toolbar items
 * of the current sheet do not overlap.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmntsBaseUI;
using HostServices;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>The module joined as the start joins it: Msrmnts2dUIIntf gives the panels and the sheet's drawing mode.</summary>
	public class StartTests
	{
		[Fact]
		public void PanelsHoldTheSampleAndDoubleClickOpensTheSheet()
		{
			using (TestApp app = new TestApp())
			{
				WBSTreeCtrl wbs = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
				MuMWBSTreeCtrl mum = app.Panel<MuMWBSTreeCtrl>(ProjMdtrActions.FILLMUMWBSTREE);
				Msrmnts2dTreeCtrl msr = app.Panel<Msrmnts2dTreeCtrl>(ProjMdtrActions.FILLMEASURETREE);

				TreeList tl = TestApp.Find<TreeList>(wbs);
				TreeListNode walls = TestApp.NodeByKey(tl, ModelTests.Id(2, 2));
				Assert.Equal("Masonry walls", walls.GetValue("WPDescr"));
				TreeListNode m = walls.Nodes.Single();
				Assert.Equal(ModelTests.Id(7, 3), m.GetValue("MSRMNTGID"));
				// The keys are looked up in the MuM WBS and measurements trees, and the results
				// are not kept.
				TestApp.NodeByKey(TestApp.Find<TreeList>(mum), ModelTests.Id(2, 2));
				TestApp.NodeByKey(TestApp.Find<TreeList>(msr), ModelTests.Id(7, 5));

				// No sheet is open before the double click.
				Assert.Null(MsrmntsBaseUIIntfc.CurDocCtrl);
				tl.FocusedNode = m;
				TestApp.Raise(tl, "OnDoubleClick", EventArgs.Empty);
				Assert.Equal(ModelTests.Id(5, 1).ToString(), MsrmntsBaseUIIntfc.CurDocCtrl.SheetGID);
				Assert.IsType<OperationMode2d>(MsrmntsBaseUIIntfc.CurOperationModeBase);
				Assert.Equal(1, app.Sheets.TabCount);
			}
		}

		[Fact]
		public void SecondSheetsToolbarShowsItsButtonsSideBySide()
		{
			using (TestApp app = new TestApp())
			{
				DataRow second = app.Proj.Sheets.NewRow();
				// Copying the ItemArray gives the new sheet every column of the first; only its id
				// and its file are changed.
				second.ItemArray = app.Proj.Sheets.Rows[0].ItemArray;
				second["SheetGID"] = ModelTests.Id(5, 2);
				second["SheetFile"] = "Plan1.vdml";
				app.Proj.Sheets.Rows.Add(second);
				app.MainForm.Size = new Size(1200, 800);
				app.MainForm.Show();
				foreach (DataRow sheet in app.Proj.Sheets.Rows)
					MsrmntsBaseUIIntfc.OpenSheet(app.Proj, sheet["SheetGID"].ToString(), false, DrawingOperationMode.DrawingGUI);
				// DoEvents lets pending layout run, so the toolbar items have real bounds before
				// their left and right edges are compared.
				Application.DoEvents();
				ToolStripItem[] shown = TestApp.Find<ToolStrip>(MsrmntsBaseUIIntfc.CurDocCtrl).Items.Cast<ToolStripItem>().Where(i => i.Visible).ToArray();
				for (int i = 1; i < shown.Length; i++)
					Assert.True(shown[i].Bounds.Left >= shown[i - 1].Bounds.Right, shown[i].Text);
			}
		}
	}
}
