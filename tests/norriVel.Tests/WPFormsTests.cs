/*
 * Drives the two work-package forms from the work-items panel and checks their grids, trees and
 * Excel exports. A test first edits the sample data in a TestApp. WithForm then arms a timer
 * through When and calls the panel's private bb_ItemClick, so the checks run inside the open modal
 * form. Export arms a similar chain of timers to fill the save dialog and answer the follow-up
 * question, then reads the written workbook back with ClosedXML. An exception thrown inside a
 * timer callback is kept and rethrown once the modal call returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using exnLib;
using exnMsrmnts2d;
using ILStandardLIB;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>
	/// The work-package forms opened from the work-items panel (WPMeasurementsTableFrm, WPMeasurementsTreeFrm)
	/// and their Excel exports (ExportNodes), read back with ClosedXML.
	/// </summary>
	public class WPFormsTests
	{
		/// <summary>
		/// Reaches private handlers and fields such as bb_ItemClick, bmMain and the forms' bar-item
		/// handlers.
		/// </summary>
		private static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Key of the extra top-level structuring row that the export theory adds to the WBS table.
		/// </summary>
		private static readonly Guid Structure = new Guid("22222222-0000-4000-8000-0000000000f1");

		private static Form Top()
		{
			// Modal dialogs stack, so the last visible modal form with a handle is taken as the
			// one on top; null when none is open.
			return Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal && x.IsHandleCreated);
		}

		/// <summary>Runs act once cond holds, from a timer; after 20 s the modal forms are closed so that nothing hangs.</summary>
		private static void When(Func<bool> cond, Action act)
		{
			// Ticks are handled on the UI thread even while a ShowDialog call blocks in its own
			// message loop, which is how a test reaches a dialog that its own click opened.
			Timer t = new Timer { Interval = 30 };
			DateTime end = DateTime.Now.AddSeconds(20);
			t.Tick += (s, e) =>
			{
				// Past the 20 s deadline every modal form is closed, so the blocked ShowDialog
				// calls return and the test fails on its assertions instead of hanging.
				if (DateTime.Now > end)
				{
					t.Dispose();
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
						f.Close();
				}
				else if (cond())
				{
					// The timer is disposed before act runs, so act runs once even if it opens a
					// new modal loop that keeps pumping messages.
					t.Dispose();
					act();
				}
			};
			t.Start();
		}

		/// <summary>Opens the form with the work-items panel's button (5 Export list, 6 Export measurements table), runs act in it and closes it.</summary>
		private static void WithForm<T>(TestApp app, int id, Action<T> act) where T : Form
		{
			// An exception thrown in the timer callback would go to the message loop, not to the
			// test, so it is kept here.
			Exception err = null;
			// Armed before the click, because the click only returns after the form is closed.
			When(() => Top() is T, () =>
			{
				T f = (T)Top();
				try { act(f); }
				catch (Exception e) { err = e; }
				// The form is closed even when act fails, so the modal call returns and err can be
				// rethrown.
				f.Close();
			});
			WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
			app.MainForm.Activate();
			// bmMain is declared on the base class, and reflection on the derived type does not
			// return a base class's private fields.
			BarManager bm = (BarManager)typeof(WBSTreeCtrl).BaseType.GetField("bmMain", All).GetValue(w);
			// Single throws unless exactly one bar item has the given Id.
			typeof(WBSTreeCtrl).GetMethod("bb_ItemClick", All).Invoke(w, new object[] { w, new ItemClickEventArgs(bm.Items.Cast<BarItem>().Single(i => i.Id == id)) });
			// ExceptionDispatchInfo keeps the failing assertion's original stack trace.
			if (err != null)
				ExceptionDispatchInfo.Capture(err).Throw();
		}

		/// <summary>Clicks a bar item of the form (its handler); the file dialog gets the file name, the "open it?" question a No.</summary>
		private static XLWorkbook Export(TestApp app, Form frm, string handler)
		{
			// The handler name is the file name, so each export in the theory writes its own file.
			string file = Path.Combine(app.Folder, handler + ".xlsx");
			// The first modal form that is not the export's own form is taken as the save dialog.
			When(() => Top() is Form d && d != frm, () =>
			{
				Form dlg = Top();
				// The exact-type test skips derived combo boxes and the DropDownList test skips
				// the fixed file-type list, which leaves only the editable file-name box.
				dlg.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
				// Armed before Save is pressed, because the question about opening the file
				// appears during that press.
				When(() => Top() is Form m && m != dlg && m != frm, () => Top().DialogResult = DialogResult.No);
				dlg.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
			});
			// The handler gets a null sender and null event args.
			frm.GetType().GetMethod(handler, All).Invoke(frm, new object[] { null, null });
			// The caller disposes the workbook.
			return new XLWorkbook(file);
		}

		private static DataTable Links(TestApp app)
		{
			// Rows keyed by MSRMNTGID link a measurement to a work package; deleting one leaves
			// that measurement with no package.
			return app.Proj.Data.Tables["MeasurementWPs"];
		}

		[Fact]
		public void TableFormJoinsMeasurementsToTheirWorkPackages()
		{
			using (TestApp app = new TestApp())
			{
				// Doors D1 without a category, Cleaning after works without a work package.
				app.Proj.Msrmnts2d().Select("MSRMNTGID = '" + ModelTests.Id(7, 1) + "'")[0]["MSRMNTMCGID"] = DBNull.Value;
				// Leaves "Cleaning after works" with no link row.
				Links(app).Select("MSRMNTGID = '" + ModelTests.Id(7, 6) + "'")[0].Delete();
				WithForm<WPMeasurementsTableFrm>(app, 6, frm =>
				{
					GridControl grid = TestApp.Find<GridControl>(frm);
					DataTable rows = (DataTable)grid.DataSource;
					// Six rows, so the measurement without a link still appears in the joined
					// table.
					Assert.Equal(6, rows.Rows.Count);
					DataRow doors = rows.Select("MSRMNTDescr = 'Doors D1'").Single();
					Assert.Equal(DBNull.Value, doors["MSRMNTMCGID"]);
					// 5 × 180 = 900, so WPCost is WPValue times WPPrice for this row.
					Assert.Equal(new object[] { "Interior doors", 5.0, 180.0, 900.0 }, new[] { doors["WPDescr"], doors["WPValue"], doors["WPPrice"], doors["WPCost"] });
					DataRow cleaning = rows.Select("MSRMNTDescr = 'Cleaning after works'").Single();
					// The measurement without a link shows an empty description and a zero cost,
					// not DBNull.
					Assert.Equal(new object[] { "", 0.0 }, new[] { cleaning["WPDescr"], cleaning["WPCost"] });

					// Reset layout (the grid's popup item) builds the table again.
					grid.ContextMenuStrip.Items["ResetLayout"].PerformClick();
					// NotSame shows that the grid was bound to a newly built table and not
					// refilled in place.
					Assert.NotSame(rows, grid.DataSource);
					Assert.Equal(6, ((DataTable)grid.DataSource).Rows.Count);

					// Print opens a preview dialog, and this timer closes it so the handler call
					// returns.
					When(() => Top() is PrintPreviewDialog, () => Top().Close());
					frm.GetType().GetMethod("bbiPrint_ItemClick", All).Invoke(frm, new object[] { null, null });

					using (XLWorkbook wb = Export(app, frm, "bbiExportToExcel_ItemClick"))
					{
						IXLWorksheet ws = wb.Worksheet(1);
						// Maps each header text to its column, so the checks do not depend on
						// column order.
						Dictionary<string, int> col = ws.Row(1).CellsUsed().ToDictionary(c => c.GetString(), c => c.Address.ColumnNumber);
						IXLRow r = ws.RowsUsed().Single(x => x.Cell(col["Description"]).GetString() == "Doors D1");
						Assert.Equal(900, r.Cell(col["Cost"]).GetDouble());
						Assert.Equal(System.Drawing.Color.Blue.ToArgb(), r.Cell(col["Color"]).Style.Fill.BackgroundColor.Color.ToArgb());
					}
					// Exports straight to the given path, with no file dialog.
					frm.ExportFormToXLS(Path.Combine(app.Folder, "form.xlsx"));
					Assert.True(File.Exists(Path.Combine(app.Folder, "form.xlsx")));
				});
			}
		}

		[Fact]
		public void TreeFormShowsEachMeasurementsFormulaParamsValueAndComments()
		{
			using (TestApp app = new TestApp())
			{
				// A formula longer than the column's 500 characters is cut, not refused.
				string func = string.Join("+", Enumerable.Repeat("2.8*0.25", 70));
				Links(app).Select("MSRMNTGID = '" + ModelTests.Id(7, 3) + "'")[0]["Func"] = func;
				app.Proj.Msrmnts2d().Select("MSRMNTGID = '" + ModelTests.Id(7, 3) + "'")[0]["MSRMNTComments"] = "North side";
				WithForm<WPMeasurementsTreeFrm>(app, 5, frm =>
				{
					TreeList tl = TestApp.Find<TreeList>(frm);
					// The walls work item has exactly one child measurement; Single throws
					// otherwise.
					DevExpress.XtraTreeList.Nodes.TreeListNode walls = TestApp.NodeByKey(tl, ModelTests.Id(2, 2)).Nodes.Single();
					// 497 characters plus "..." give exactly the 500-character limit.
					Assert.Equal(func.Substring(0, 497) + "...", walls.GetValue("Formula"));
					Assert.Equal("(H=2.8;T=0.25)(H=2.8;T=0.25)", walls.GetValue("InstanceParams"));
					Assert.Equal(83.16, walls.GetValue("MSRMNTValue"));
					Assert.Equal("North side", walls.GetValue("Comments"));
					Assert.Equal("Ground floor plan", walls.GetDisplayText(tl.Columns.ColumnByName("tlcDrawing")));
					// Reset layout shows again a column that the flags show.
					tl.Columns.ColumnByName("tlcWPCode").Visible = false;
					tl.ContextMenuStrip.Items["ResetLayout"].PerformClick();
					Assert.True(tl.Columns.ColumnByName("tlcWPCode").Visible);

					When(() => Top() is PrintPreviewDialog, () => Top().Close());
					frm.GetType().GetMethod("bbiPrint_ItemClick", All).Invoke(frm, new object[] { null, null });
					frm.ExportFormToXLS(Path.Combine(app.Folder, "form.xlsx"));
					Assert.True(File.Exists(Path.Combine(app.Folder, "form.xlsx")));
				});
			}
		}

		/// <summary>
		/// Each export of the tree form writes one row per shown node (ExportNodes): the "...MM"
		/// structuring rows only in kinds 2 and 3, measurement rows in blue without position and with
		/// their work item's unit, the expression in view form, the colour as a fill, groups in bold.
		/// </summary>
		[Theory]
		[InlineData("bbiExportWPs_ItemClick", null, "ObjPos;WPDescr;Unit;Price;Qnt;Cost")]
		[InlineData("bbiExportWPs_ItemClick", "ObjPos;WPDescr;Unit;Price", "ObjPos;WPDescr;Unit;Price")]
		[InlineData("bbiExportWPMeasurements_ItemClick", null, "ObjPos;WPDescr;SheetGID;Unit;Qnt;Expr;Comments;Formula;InstanceParams;FormulaNoSymbols")]
		[InlineData("bbiExportFrm_ItemClick", null, null)]
		[InlineData("bmExportWPMeasurements2_ItemClick", null, "ObjPos;WPDescr;Unit;Qnt")]
		public void ExportsWriteTheRowsByExportNodesRules(string handler, string spec, string headers)
		{
			// The spec file is looked for beside the program, so it is written there and the
			// folder is removed in the finally block.
			string settings = Path.Combine(ilStandardLIB.ExecutingAssemblyFolder, "Settings");
			using (TestApp app = new TestApp())
				try
				{
					// With a null spec no file is written and the export keeps its default
					// columns.
					if (spec != null)
					{
						// The column spec beside the program: suffixes of column names.
						DataTable t = new DataTable("Columns");
						t.Columns.Add("FieldName");
						foreach (string f in spec.Split(';'))
							t.Rows.Add(f);
						Directory.CreateDirectory(settings);
						// WriteSchema stores the column definitions together with the rows.
						t.WriteXml(Path.Combine(settings, "WBSXlsSpec.xml"), XmlWriteMode.WriteSchema);
					}
					// A top-level STRMM row at position 03; only the two kinds that write
					// structuring rows should export it.
					DataRow s = app.Proj.WBS.NewRow();
					s["WPGID"] = Structure;
					s["ObjParentGID"] = Guid.Empty;
					s["ObjType"] = "STRMM";
					s["ObjPos"] = "03";
					s["WPDescr"] = "Structure";
					app.Proj.WBS.Rows.Add(s);
					WithForm<WPMeasurementsTreeFrm>(app, 5, frm =>
					{
						using (XLWorkbook wb = Export(app, frm, handler))
						{
							IXLWorksheet ws = wb.Worksheet(1);
							// Reads every header cell up to the last used column, so a blank
							// header shows up as an empty string instead of being skipped.
							List<string> head = ws.Row(1).Cells(1, ws.LastColumnUsed().ColumnNumber()).Select(c => c.GetString()).ToList();
							// A null headers value (the whole-form export) expects the captions of
							// the tree's visible columns, in order.
							Assert.Equal(headers ?? string.Join(";", TestApp.Find<TreeList>(frm).VisibleColumns.Select(c => c.Caption)), string.Join(";", head));
							// Finds a row by its WPDescr text; SingleOrDefault gives null when the
							// row is absent and throws on duplicates.
							Func<string, IXLRow> row = d => ws.RowsUsed().SingleOrDefault(r => r.Cell(head.IndexOf("WPDescr") + 1).GetString() == d);
							// head is indexed from 0 and ClosedXML cells from 1, hence the + 1.
							Func<IXLRow, string, IXLCell> cell = (r, h) => r.Cell(head.IndexOf(h) + 1);

							// The two exports that write structuring rows.
							bool mm = handler == "bbiExportWPMeasurements_ItemClick" || handler == "bbiExportFrm_ItemClick";
							Assert.Equal(mm, row("Structure") != null);
							// The Structure row adds one row: 15 used rows against 14, header
							// included.
							Assert.Equal(mm ? 15 : 14, ws.LastRowUsed().RowNumber());
							IXLRow walls = row("Walls ground floor");
							Assert.Equal(XLColor.Blue, cell(walls, "WPDescr").Style.Font.FontColor);
							Assert.Equal("m2", cell(walls, "Unit").GetString());
							Assert.True(cell(row("Building works"), "WPDescr").Style.Font.Bold);
							if (head.Contains("ObjPos"))
								Assert.Equal(new[] { "01.001", "" }, new[] { cell(row("Masonry walls"), "ObjPos").GetString(), cell(walls, "ObjPos").GetString() });
							if (head.Contains("Expr"))
								Assert.Equal(new[] { "90.72-7.56", "" }, new[] { cell(walls, "Expr").GetString(), cell(row("Masonry walls"), "Expr").GetString() });
							if (head.Contains("Color"))
								Assert.Equal(-16744448, cell(walls, "Color").Style.Fill.BackgroundColor.Color.ToArgb());
						}
					});
				}
				finally
				{
					// Removes the folder created above, so later tests read the default columns.
					if (spec != null)
						Directory.Delete(settings, true);
				}
		}
	}
}
