using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBaseUI;
using exnProject;
using HostServices;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>
	/// Auto count (AutoCountVectorExFrm with acBase) on the sample sheet, whose plan (data/Plan1.vdml)
	/// is its main drawing: five inserts of block Door, two of Sink (with a SINK attribute), texts.
	/// </summary>
	public class AutoCountTests
	{
		/// <summary>The sample's sheet opened as the start opens it, and the count layer (with its mark block) made the active one.</summary>
		private static DocCtrl OpenSheet(TestApp app)
		{
			Assert.NotEqual(OpeningSheetResult.Failed, MsrmntsBaseUIIntfc.OpenSheet(app.Proj, ModelTests.Id(5, 1).ToString(), false, DrawingOperationMode.Measurements));
			DocCtrl doc = MsrmntsBaseUIIntfc.CurDocCtrl;
			doc.vdDoc.ActiveLayer = doc.vdDoc.GetMeasurementLayer(ModelTests.Id(7, 1).ToString());
			return doc;
		}

		/// <summary>The form as the count action creates it, shown (its Load loads the drawing).</summary>
		private static AutoCountVectorExFrm ShowForm(TestApp app)
		{
			DocCtrl doc = OpenSheet(app);
			PerformMeasurement pm = ((OperationMode2d)MsrmntsBaseUIIntfc.CurOperationModeBase).m_PerformMeasurement;
			AutoCountVectorExFrm frm = new AutoCountVectorExFrm(app.Proj, pm, doc.vdDoc, Color.Red);
			frm.Show();
			return frm;
		}

		private static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		private static void Choose(AutoCountVectorExFrm frm, string block)
		{
			frm.lbBlocks.SelectedIndex = frm.lbBlocks.FindString(block);
		}

		private static string Caption(AutoCountVectorExFrm frm)
		{
			return Field<DevExpress.XtraBars.BarStaticItem>(frm, "bsiCount").Caption;
		}

		private static ulong[] Located(AutoCountVectorExFrm frm)
		{
			return frm.ObjectsLocated.Cast<vdFigure>().Select(f => Convert.ToUInt64(f.XProperties.FindName("OriginalHandleId").Value)).OrderBy(h => h).ToArray();
		}

		/// <summary>Plan1.vdml with a block Bath, holding an insert of block at 1,1, inserted at the point.</summary>
		private static void AddBath(TestApp app, string block, string at)
		{
			string plan = System.IO.Path.Combine(app.Folder, "Plan1.vdml");
			System.IO.File.WriteAllText(plan, System.IO.File.ReadAllText(plan)
				.Replace("  </Blocks>", "<vdBlock Handle=\"90\" Name=\"Bath\"><vdInsert Handle=\"91\" Layer=\"0\" Block=\"" + block + "\" InsertionPoint=\"1 1 0\" Xscale=\"1\" Yscale=\"1\" Rotation=\"0\" /></vdBlock></Blocks>")
				.Replace("  </Model>", "<vdInsert Handle=\"92\" Layer=\"Furniture\" Block=\"Bath\" InsertionPoint=\"" + at + "\" Xscale=\"1\" Yscale=\"1\" Rotation=\"0\" /></Model>"));
		}

		[Fact]
		public void BlockSearchMarksEveryInsertAndStepsThroughThem()
		{
			using (TestApp app = new TestApp())
			using (AutoCountVectorExFrm frm = ShowForm(app))
			{
				Assert.Equal(new[] { "Door", "Sink" }, Enumerable.Range(1, frm.lbBlocks.Items.Count - 1).Select(i => frm.lbBlocks.GetItemText(frm.lbBlocks.Items[i])));
				Choose(frm, "Door");
				// The five doors of the plan (handles 28-32 in Plan1.vdml), each marked at its middle in world coordinates.
				Assert.Equal(new ulong[] { 28, 29, 30, 31, 32 }, Located(frm));
				Assert.All(frm.ObjectsLocated.Cast<vdInsert>(), m => Assert.True(m.InsertionPoint.x > 0 && m.InsertionPoint.x < 12 && m.InsertionPoint.y > 0 && m.InsertionPoint.y < 8));
				Assert.Equal("Objects : 1/5", Caption(frm));
				Call(frm, "bbiPrevious_ItemClick", null, null);
				Assert.Equal("Objects : 5/5", Caption(frm));
				Call(frm, "bbiNext_ItemClick", null, null);
				Assert.Equal("Objects : 1/5", Caption(frm));
				Choose(frm, "Sink");
				Assert.Equal(new ulong[] { 33, 34 }, Located(frm));
			}
		}

		[Theory]
		[InlineData("wc", false, false, new ulong[] { 35, 36 })]
		[InlineData("wc", true, false, new ulong[0])]
		[InlineData("room", false, false, new ulong[] { 38, 39 })]
		[InlineData("room", false, true, new ulong[] { 38 })]
		[InlineData("floor", false, true, new ulong[] { 41 })]
		// An attribute definition inside a block is not a match; the inserts' attribute values are.
		[InlineData("SINK", true, false, new ulong[0])]
		[InlineData("sink", false, false, new ulong[] { 33, 34 })]
		public void TextSearchHonoursMatchCaseAndWholeWord(string text, bool matchCase, bool wholeWord, ulong[] handles)
		{
			using (TestApp app = new TestApp())
			using (AutoCountVectorExFrm frm = ShowForm(app))
			{
				Field<DevExpress.XtraEditors.TextEdit>(frm, "teSearchText").Text = text;
				Field<DevExpress.XtraEditors.CheckEdit>(frm, "cbMatchCase").Checked = matchCase;
				Field<DevExpress.XtraEditors.CheckEdit>(frm, "cbAllText").Checked = wholeWord;
				Call(frm, "bbiFindObjects_ItemClick", null, null);
				Assert.Equal(handles, Located(frm));
			}
		}

		[Fact]
		public void RegionLimitsTheSearchUntilCleared()
		{
			using (TestApp app = new TestApp())
			{
				AddBath(app, "Door", "5 0 0");   // its door is in view but right of the region, though the block's 1,1 lies in it
				using (AutoCountVectorExFrm frm = ShowForm(app))
				{
					Choose(frm, "Door");
					vdDocument doc = Field<vdControls.vdFramedControl>(frm, "vfcAutoCountVector").BaseControl.ActiveDocument;
					doc.ActionUtility.Post(new gPoint(0, 0));
					doc.ActionUtility.Post(new gPoint(6, 8));
					Call(frm, "bbiDefineRegion_ItemClick", null, null);
					Assert.Equal(new ulong[] { 28, 29, 30, 31 }, Located(frm));
					Call(frm, "bbiClear__SearchRegion_ItemClick", null, null);
					Assert.Equal(6, frm.ObjectsLocated.Count);
				}
			}
		}

		[Fact]
		public void DeletingSelectedMarkersLowersTheCount()
		{
			using (TestApp app = new TestApp())
			using (AutoCountVectorExFrm frm = ShowForm(app))
			{
				Choose(frm, "Door");
				vdDocument doc = Field<vdControls.vdFramedControl>(frm, "vfcAutoCountVector").BaseControl.ActiveDocument;
				vdFigure[] markers = frm.ObjectsLocated.Cast<vdFigure>().ToArray();
				doc.GetGripsCollection(false).Add(markers[0]);
				doc.GetGripsCollection(false).Add(markers[3]);
				Call(frm, "bbiDeleteX__Selected_ItemClick", null, null);
				Assert.Equal(3, frm.ObjectsLocated.Count);
				Assert.Equal("Objects : 1/3", Caption(frm));
			}
		}

		[Fact]
		public void NestedMatchIsFocusedWhereItStands()
		{
			using (TestApp app = new TestApp())
			{
				// A Bath block holding a Sink, inserted near the block's own origin.
				AddBath(app, "Sink", "0.3 0.2 0");
				using (AutoCountVectorExFrm frm = ShowForm(app))
				{
					Choose(frm, "Sink");
					Assert.Equal(3, frm.ObjectsLocated.Count);
					Call(frm, "bbiNext_ItemClick", null, null);   // the second nearest to the origin: the nested one
					vdDocument doc = Field<vdControls.vdFramedControl>(frm, "vfcAutoCountVector").BaseControl.ActiveDocument;
					vdRect mark = doc.Layers.FindName("CurrentObject").GetReferenceObjects().OfType<vdRect>().Single();
					Assert.True(mark.BoundingBox.PointInBox(new gPoint(1.7, 1.5)), mark.BoundingBox.MidPoint.ToString());   // on its marker, not at 1,1 in the block
				}
			}
		}

		[Fact]
		public void ClearingTheSearchTextTurnsAutoSearchBackOn()
		{
			using (TestApp app = new TestApp())
			using (AutoCountVectorExFrm frm = ShowForm(app))
			{
				DevExpress.XtraEditors.TextEdit te = Field<DevExpress.XtraEditors.TextEdit>(frm, "teSearchText");
				DevExpress.XtraBars.BarButtonItem auto = Field<DevExpress.XtraBars.BarButtonItem>(frm, "bbiAutoSearch");
				DevExpress.XtraBars.BarButtonItem find = Field<DevExpress.XtraBars.BarButtonItem>(frm, "bbiBinocularsX__Objects");
				te.Text = "wc";
				Assert.False(auto.Down);
				Assert.True(find.Enabled);
				te.Text = "";
				Assert.True(auto.Down);
				Assert.False(find.Enabled);
			}
		}

		[Fact]
		public void FigureColorEditorGivesTheMarkerColour()
		{
			using (TestApp app = new TestApp())
			using (AutoCountVectorExFrm frm = ShowForm(app))
			{
				Choose(frm, "Door");
				Func<Control, IEnumerable<Control>> all = null;
				all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
				DevExpress.XtraEditors.ColorEdit ce = all(frm).OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripControlHost>()).Select(h => TestApp.Find<DevExpress.XtraEditors.ColorEdit>(h.Control)).Single(c => c != null);
				ce.Color = Color.Green;
				Assert.Equal(Color.Green, frm.Color4Mark);
				vdDocument doc = Field<vdControls.vdFramedControl>(frm, "vfcAutoCountVector").BaseControl.ActiveDocument;
				Assert.Equal(Color.Green.ToArgb(), doc.Layers.FindName("Objects").PenColor.AsSystemColor().ToArgb());
			}
		}

		/// <summary>
		/// The count action (a new instance of the count measurement, auto count) opens the form with
		/// the sheet; "Update and close" gives one mark per located object to the measurement.
		/// </summary>
		[Fact]
		public void UpdateAndCloseGivesTheCountItsMarks()
		{
			using (TestApp app = new TestApp())
			{
				DocCtrl doc = OpenSheet(app);
				DataTable insts = app.Proj.Data.Tables[ProjectDomain.TblMeasurementInstances];
				string of = string.Format("MSRMNTGID = '{0}' AND InstanceId = ", ModelTests.Id(7, 1));
				// The new instance takes the job type of the last one: count by auto count.
				insts.Select(of + "2").Single()["MIJobType"] = 3;
				int before = doc.vdDoc.ActiveLayer.GetReferenceObjects().Count;
				bool formSeen = false;
				EventHandler idle = (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						if (f is Msrmnt2dFrm && f.Visible)
							Call(f, "sbOK_Click", null, EventArgs.Empty);
						else if (f is AutoCountVectorExFrm && f.Visible && !formSeen)
						{
							formSeen = true;
							Choose((AutoCountVectorExFrm)f, "Door");
							Call(f, "bbiUpdate_ItemClick", null, null);
						}
				};
				Application.Idle += idle;
				try
				{
					MsrmntsBaseUIIntfc.CurOperationModeBase.ContinueMeasurement(true, ModelTests.Id(7, 1));
				}
				finally
				{
					Application.Idle -= idle;
				}
				Assert.True(formSeen);
				Assert.Equal(before + 5, doc.vdDoc.ActiveLayer.GetReferenceObjects().Count);
				Assert.Equal(5m, Convert.ToDecimal(insts.Select(of + "3").Single()["MICount"]));
			}
		}
	}
}
