/*
 * Drives the measurement dialog (Msrmnt2dFrm) end to end inside a TestApp, through the same entry
 * points its callers use: the work-items panel's bar items, the drawing mode's AddMeasurement,
 * ContinueMeasurement and EditMeasurement, and direct construction. These calls block in
 * ShowDialog, so each test first schedules its dialog handler with OnDialog and its drawing input
 * with Draw, and only then starts the call through Run. The handlers reach private editors and
 * handlers by reflection (Get, Call). Failures inside a handler are stored in the shared m_Failure
 * and rethrown by Run after the dialog closes. Each test then asserts on the saved project data,
 * the tree or the drawing layers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using HostServices;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>The measurement dialog (Msrmnt2dFrm) as its callers open it: the work-items panel and the drawing mode.</summary>
	public class MeasurementDialogTests
	{
		/// <summary>
		/// Binding flags for every reflection lookup here, so that private fields, properties and
		/// methods of the forms and controls are found as well as public ones.
		/// </summary>
		private static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>
		/// The first exception raised inside a dialog handler. It is static and shared by all
		/// tests, so Run clears it before each call.
		/// </summary>
		private static Exception m_Failure;

		/// <summary>
		/// Reads a member by name, trying a field first and then a property. A name that matches
		/// neither makes GetProperty return null, and the call then fails with a
		/// NullReferenceException.
		/// </summary>
		private static T Get<T>(object o, string name)
		{
			FieldInfo f = o.GetType().GetField(name, All);
			return (T)(f != null ? f.GetValue(o) : o.GetType().GetProperty(name, All).GetValue(o));
		}

		/// <summary>
		/// Invokes a method by name. An exception thrown by the target reaches the caller wrapped
		/// in a TargetInvocationException. A name that matches no method fails with a
		/// NullReferenceException.
		/// </summary>
		private static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, All).Invoke(o, args);
		}

		/// <summary>Runs act on the next visible modal form of type T, from a timer (the code under test waits in ShowDialog).</summary>
		private static void OnDialog<T>(Action<T> act, Func<T, bool> when = null) where T : Form
		{
			// A Windows Forms timer ticks on the UI thread, so it keeps firing while the modal
			// loop of the code under test pumps messages.
			Timer t = new Timer { Interval = 30 };
			t.Tick += (s, e) =>
			{
				// The form shown last wins. The optional filter lets a handler wait for a
				// particular showing of the form, for example the second showing in
				// MeasureInDrawing.
				T f = Application.OpenForms.OfType<T>().LastOrDefault(x => x.Visible && x.Modal && (when == null || when(x)));
				if (f == null)
					return;
				// Disposing on the first match makes each OnDialog act on exactly one dialog.
				t.Dispose();
				// BeginInvoke runs the handler after the tick has returned, so nested modal
				// dialogs opened by the handler do not run inside the timer callback.
				f.BeginInvoke(new Action(() =>
				{
					try
					{
						act(f);
					}
					catch (Exception ex)
					{
						// Only the first failure is kept. Cancelling closes the dialog, so the
						// blocked call returns and Run can report the failure instead of the test
						// hanging.
						m_Failure = m_Failure ?? ex;
						f.DialogResult = DialogResult.Cancel;
					}
				}));
			};
			t.Start();
		}

		/// <summary>Runs the caller's action that opens the dialog(s); reports a failed step of a dialog handler.</summary>
		private static void Run(Action call)
		{
			// Handlers must already be scheduled with OnDialog or Draw, because the call does not
			// return until every dialog it opens has closed.
			m_Failure = null;
			call();
			if (m_Failure != null)
				throw new Exception("In a dialog: " + m_Failure.Message, m_Failure);
		}

		/// <summary>Types into the dialog's editor as the user does: it takes the focus, then gets the text.</summary>
		private static void Type(object owner, string editor, string text)
		{
			// Focusing first makes this editor the one that gets validated when the focus later
			// moves away, for example to the OK button.
			TextEdit te = Get<TextEdit>(owner, editor);
			te.Focus();
			te.Text = text;
		}

		/// <summary>OK as the user presses it: the button takes the focus (the edited value is validated into its binding), then clicks.</summary>
		private static void Ok(Form f)
		{
			((Control)f.AcceptButton).Focus();
			// Processes the messages from the focus change, so the editor being left is validated
			// before the click reads the bound values.
			Application.DoEvents();
			f.AcceptButton.PerformClick();
		}

		/// <summary>Gives the points (or "" for Enter) to the drawing action when the open sheet waits for them.</summary>
		private static void Draw(params object[] input)
		{
			// Polls until the current sheet's drawing action waits for input, then posts all the
			// given inputs at once. Scheduling this before Run lets the inputs arrive after the
			// dialog closes and the drawing starts.
			Timer t = new Timer { Interval = 30 };
			t.Tick += (s, e) =>
			{
				// A null document control means no sheet is open yet, so the poll keeps going
				// until one is open and waiting.
				if (MsrmntsBaseUIIntfc.CurDocCtrl == null || !MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Waiting)
					return;
				t.Dispose();
				foreach (object i in input)
					MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Post(i);
			};
			t.Start();
		}

		/// <summary>The sheet opened by a double-click on a measurement in the work-items panel; its drawing mode.</summary>
		private static OperationModeBase OpenSheet(TestApp app)
		{
			WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
			TreeList tl = TestApp.Find<TreeList>(w);
			// Focuses the node whose MSRMNTGID matches, then raises the protected OnDoubleClick so
			// that the panel's own double-click handling opens the sheet.
			tl.FocusedNode = tl.FindNodeByFieldValue("MSRMNTGID", ModelTests.Id(7, 1));
			TestApp.Raise(tl, "OnDoubleClick", EventArgs.Empty);
			return MsrmntsBaseUIIntfc.CurOperationModeBase;
		}

		/// <summary>
		/// Loads the stored measurement again and returns the row for the given instance number, so
		/// that the assertions read what was saved.
		/// </summary>
		private static DataRow Instance(TestApp app, int msrmnt, int instance)
		{
			Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(app.Proj.OperationId, app.Proj, ModelTests.Id(7, msrmnt), MsrmntClassType.Measurement2d);
			return m.MeasurementInstanceRow(instance, false);
		}

		/// <summary>Measure in drawing on the focused parameter row: the dialog closes, a 3 long dimension is drawn and the dialog comes back with its length to act.</summary>
		private static void MeasureInDrawing(Msrmnt2dFrm f, Action<Msrmnt2dFrm> back)
		{
			// Both points are posted before the click that starts the drawing. They lie 3 apart
			// ((0,0) to (0,3)), which is the length the tests expect.
			MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Post(new VectorDraw.Geometry.gPoint(0, 0));
			MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.ActionUtility.Post(new VectorDraw.Geometry.gPoint(0, 3));
			// The filter skips the showing that is being closed: only the showing that comes back
			// carries the measured, nonzero ParamValue.
			OnDialog(back, x => x.ParamValue != 0);
			Call(f, "riMeasureInDrawing_ButtonClick", null, null);
		}

		private static void WbsClick(WBSTreeCtrl w, int id)
		{
			// Single throws if no bar item has the id, or if more than one does. The item's click
			// handler is then called directly with an ItemClickEventArgs, as a real click would
			// call it.
			BarItem item = Get<BarManager>(w, "bmMain").Items.Cast<BarItem>().Single(i => i.Id == id);
			Call(w, "bb_ItemClick", w, new ItemClickEventArgs(item));
		}

		[Fact]
		public void NonDrawingEditSavesTheTypedValues()
		{
			using (TestApp app = new TestApp())
			{
				WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
				TreeList tl = TestApp.Find<TreeList>(w);
				tl.FocusedNode = tl.FindNodeByFieldValue("MSRMNTGID", ModelTests.Id(7, 6));
				string shown = null, notes = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					// Captured before anything is typed, so it records the values the dialog
					// loaded.
					shown = Get<TextEdit>(f, "teDescr").Text + "|" + Get<TextEdit>(f, "teCoefNum").Text;
					Type(f, "teDescr", "Cleaning, final");
					Type(f, "teCoefNum", "20");
					Type(f, "meComments", "two people\nfrom 8 to 12");
					// Calling the popup's Closed handler refreshes its text from the comments just
					// typed. Only the first line, "two people", is expected to show.
					Call(f, "ppceNotes_Closed", null, null);
					notes = Get<PopupContainerEdit>(f, "ppceNotes").Text;
					Ok(f);
				});
				Run(() => WbsClick(w, 7));
				Assert.Equal("Cleaning after works|16", shown);
				Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(app.Proj.OperationId, app.Proj, ModelTests.Id(7, 6), MsrmntClassType.Measurement2d);
				Assert.Equal("Cleaning, final", m.MSRMNTDescr);
				Assert.Equal(20, m.MSRMNTNonDrngValue);
				Assert.Equal("two people", notes);
				Assert.Equal("two people\nfrom 8 to 12", m.MSRMNTComments);
				// The work-items tree is checked too, so the edit must also refresh the node's
				// description.
				Assert.Equal("Cleaning, final", tl.FindNodeByFieldValue("MSRMNTGID", ModelTests.Id(7, 6)).GetValue("WPDescr"));
			}
		}

		[Fact]
		public void NonDrawingCreateSavesTheMeasurementOnTheFocusedWorkItem()
		{
			using (TestApp app = new TestApp())
			{
				WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
				TreeList tl = TestApp.Find<TreeList>(w);
				tl.FocusedNode = TestApp.NodeByKey(tl, ModelTests.Id(2, 7));
				string wp = null, firstCheck = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					wp = Get<ButtonEdit>(f, "beWP").Text;
					// Run before any typing, to record which check fails on a blank new
					// measurement.
					firstCheck = (string)Call(f, "DoChecks");
					Type(f, "teDescr", "Window cleaning");
					Type(f, "teUnit", "h");
					Type(f, "teCoefNum", "4");
					Get<ColorEdit>(f, "ceColor").Color = Color.Teal;
					Type(f, "meComments", "outside too");
					Ok(f);
				});
				Run(() => WbsClick(w, 1));
				Assert.Equal("Final cleaning", wp);
				Assert.Equal("EmptyDescription", firstCheck);
				DataRow r = Msrmnts2dIntfc.Msrmnts2d(app.Proj).Select("MSRMNTDescr = 'Window cleaning'").Single();
				// Compares the saved columns in order: type 0, the category id, Teal as ARGB, the
				// unit, the typed 4 stored as a double, and the comments.
				Assert.Equal(new object[] { 0, ModelTests.Id(3, 1), Color.Teal.ToArgb(), "h", 4.0, "outside too" },
					new[] { "MSRMNTType", "MSRMNTMCGID", "MSRMNTColor", "MSRMNTUnit", "MSRMNTNonDrngValue", "MSRMNTComments" }.Select(c => r[c]));
				Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(app.Proj.OperationId, app.Proj, (Guid)r["MSRMNTGID"], MsrmntClassType.Measurement2d);
				// The new measurement is linked to exactly one work item, the one focused in the
				// tree, and its new node is placed under that item.
				Assert.Equal(ModelTests.Id(2, 7), m.TblMeasurementWPs.Rows.Cast<DataRow>().Single()["WPGID"]);
				Assert.Equal(ModelTests.Id(2, 7), tl.FindNodeByFieldValue("WPDescr", "Window cleaning").ParentNode.GetValue("WPGID"));
			}
		}

		[Fact]
		public void DrawingCountCreateUsesTheChosenCountBlock()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				List<string> blocks = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					ComboBoxEdit cb = Get<ComboBoxEdit>(f, "cbImageName");
					blocks = cb.Properties.Items.Cast<object>().Select(o => o.ToString()).ToList();
					cb.SelectedIndex = blocks.IndexOf("Square");
					Type(f, "teDescr", "Sockets");
					Ok(f);
				});
				// Two clicks place two count blocks, and "" (Enter) ends the action. That gives
				// the MSRMNTValue of 2 asserted below.
				Draw(new VectorDraw.Geometry.gPoint(1, 1), new VectorDraw.Geometry.gPoint(2, 1), "");
				Run(() => om.AddMeasurement((int)eMsrmntBase.Count, Guid.Empty, Guid.Empty));
				Assert.Equal(new[] { "Circle", "Cross", "Square", "Triangle" }, blocks);
				DataRow r = Msrmnts2dIntfc.Msrmnts2d(app.Proj).Select("MSRMNTDescr = 'Sockets'").Single();
				Assert.Equal(2.0, Convert.ToDouble(r["MSRMNTValue"]));
				VectorDraw.Professional.vdObjects.vdLayer l = MsrmntsBaseUIIntfc.CurDocCtrl.vdDoc.GetMeasurementLayer(r["MSRMNTGID"].ToString());
				// The chosen block is stored as a layer property, and both inserted references use
				// it.
				Assert.Equal("Square", l.XProperties.FindName("MSRMNTBlock4Count").Value);
				Assert.Equal(new[] { "Square", "Square" }, l.GetReferenceObjects().Cast<VectorDraw.Professional.vdFigures.vdInsert>().Select(x => x.Block.Name));
			}
		}

		/// <summary>Keys typed over the selected value: a refused minus leaves the number as it was; a key giving the selected text again is kept.</summary>
		[Theory]
		[InlineData("teMarkBlockSizeNum", "-0.4", "0.4")]
		[InlineData("teCoefNum", "1.5", "1.5")]
		public void RefusedMinusLeavesTheNumberAsItWas(string field, string typed, string expected)
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				string text = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					TextBox box = TestApp.Find<TextBox>(Get<TextEdit>(f, field));
					box.Focus();
					box.SelectAll();
					foreach (char c in typed)
					{
						// Each character gets a key-down first, then replaces the current
						// selection, as typing over selected text does. For "-0.4" the minus is
						// refused, and then "0", "." and "4" give "0.4". For "1.5" every key is
						// kept.
						TestApp.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.None));
						box.SelectedText = c.ToString();
					}
					text = box.Text;
					// Cancelled so that nothing is saved: only the text box is checked.
					f.DialogResult = DialogResult.Cancel;
				});
				Run(() => om.AddMeasurement((int)eMsrmntBase.Count, Guid.Empty, Guid.Empty));
				Assert.Equal(expected, text);
			}
		}

		/// <summary>The results PerformMeasurement reads (MIJobType, MIData) for the choices of a new drawing measurement, and the first failed check.</summary>
		[Theory]
		[InlineData(2, "rgLinear=1;cbExtraLength=1", "", 4, "ExtraLen=?")]
		[InlineData(2, "rgLinear=5;rgCount=3;teBlockValNum=2.5", "", 10, "Length=2.5")]
		[InlineData(3, "rgAreaDirection=2;teHeightNum=3", "", 3, "Height=3;BaseOffset=")]
		[InlineData(4, "rgVolumeDirection=2;teWidthNum=0.3;teHeightNum=0.5", "", 3, "Width=0.3;Height=0.5;BaseOffset=")]
		[InlineData(1, "teDescr=", "EmptyDescription", 0, null)]
		[InlineData(1, "teDescr=Roof", "MeasurementExists", 0, null)]
		[InlineData(3, "teSlope=abc", "ErrorInSlope", 0, null)]
		[InlineData(3, "rgAreaDirection=3;rgCount=3", "NoCommonAreaDefined", 0, null)]
		[InlineData(4, "rgVolumeDirection=2;teHeightNum=0.5", "NoWidthDefined", 0, null)]
		[InlineData(4, "rgVolumeDirection=1", "NoHeightDefined", 0, null)]
		public void DrawingCreateResultsAndChecks(int type, string choices, string check, int jobType, string data)
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				DocCtrl doc = MsrmntsBaseUIIntfc.CurDocCtrl;
				// As PerformMeasurement.DoMeasurement sets up a new measurement.
				Msrmnt2d m = (Msrmnt2d)MsrmntBase.AddMeasurement(app.Proj.OperationId, app.Proj, (Guid)app.Proj.Sheets.Rows[0]["DRNGDrawingGID"], ModelTests.Id(5, 1), MsrmntClassType.Measurement2d, "", doc.vdDoc, null);
				m.MSRMNTType = type;
				m.MSRMNTCustomMeasurementGID = Guid.Empty.ToString();
				m.MSRMNTDescr = "New";
				m.OperationMode = MeasurementOpMode.FlyMeasureCreate;
				m.CurInstanceNo = 1;
				m.MsrmntDocCtrl = doc;
				m.MsrmntDrngOperations = om;
				// Shown modelessly rather than through OnDialog, because Show does not block. The
				// using block disposes the form after the checks.
				using (Msrmnt2dFrm f = new Msrmnt2dFrm(app.Proj, m))
				{
					f.Show();
					// Each choice is "editor=value". A RadioGroup gets the integer, a CheckEdit is
					// checked for "1", and any other editor gets the text typed in. For "teDescr="
					// the value is the empty string.
					foreach (string c in choices.Split(';'))
					{
						string[] nv = c.Split('=');
						object editor = f.GetType().GetField(nv[0], All).GetValue(f);
						if (editor is RadioGroup rg)
							rg.EditValue = int.Parse(nv[1]);
						else if (editor is CheckEdit ce)
							ce.Checked = nv[1] == "1";
						else
							Type(f, nv[0], nv[1]);
					}
					((Control)f.AcceptButton).Focus();
					// As in Ok, moving the focus and pumping messages validates the last typed
					// editor before DoChecks reads it.
					Application.DoEvents();
					Assert.Equal(check, Call(f, "DoChecks"));
					// "" means every check passed. Only then are the job type and data compared.
					// For example, "rgLinear=5;rgCount=3;teBlockValNum=2.5" expects job type 10
					// and "Length=2.5".
					if (check == "")
					{
						Assert.Equal(jobType, f.MIJobType);
						Assert.Equal(data, f.MIData);
					}
				}
			}
		}

		[Fact]
		public void NewInstanceIsEditedInTheInstanceControl()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				bool recalc = false;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					MeasurementInstanceCtrl ic = Get<MeasurementInstanceCtrl>(f, "ctrlMsrmntInstance");
					// The measurement continued here already has two instances, so the dialog
					// opens on instance 3.
					Assert.Equal(3, f.MeasurementCurrentInstanceNo);
					Type(ic, "teDescr", "Beam 2");
					Type(ic, "teWidthNum", "0.4");
					LineTypeCtrl lt = Get<LineTypeCtrl>(f, "m_LineTypeCtrl");
					Get<RadioGroup>(lt, "rgLineMode").EditValue = LineMode.UserDefinedVariable;
					Type(lt, "teLineWidthNum", "0.1");
					// Closing the line-type popup applies the line mode and width chosen in the
					// LineTypeCtrl to the dialog.
					Call(f, "ppceLineType_CloseUp", null, null);
					Ok(f);
					// Read after OK, so it reflects the state when the dialog was confirmed.
					recalc = f.Recalc;
				});
				// A 4 long line from (0,0) to (4,0), followed by two Enters.
				Draw(new VectorDraw.Geometry.gPoint(0, 0), new VectorDraw.Geometry.gPoint(4, 0), "", "");
				Run(() => om.ContinueMeasurement(true, ModelTests.Id(7, 5)));   // Slab and beams: the beam's job (volume, linear item)
				DataRow r = Instance(app, 5, 3);
				Assert.Equal(new object[] { "Beam 2", 1, 3, "Width=0.4;Height=0.5;BaseOffset=" }, new[] { "MIDescr", "MISign", "MIJobType", "MIData" }.Select(c => r[c]));
				// The value is length × width × height: 4 × 0.4 × 0.5 = 0.8, compared to 6 decimal
				// places.
				Assert.Equal(0.8, Convert.ToDouble(r["MIValue"]), 6);
				Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(app.Proj.OperationId, app.Proj, ModelTests.Id(7, 5), MsrmntClassType.Measurement2d);
				Assert.Equal(LineMode.UserDefinedVariable, m.MSRMNTLineMode);
				Assert.Equal(0.1, m.MSRMNTLineWidth);
				Assert.True(recalc);
			}
		}

		[Fact]
		public void EditKeepsTheChosenLineWeight()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				OnDialog<Msrmnt2dFrm>(f =>
				{
					// Selects the entry whose weight is 100 in MsrmntLines.LineWeights, and the
					// popup is closed so the choice is applied.
					Get<ComboBoxEdit>(Get<LineTypeCtrl>(f, "m_LineTypeCtrl"), "cbLineWeight").SelectedIndex = Array.IndexOf(MsrmntLines.LineWeights, 100);
					Call(f, "ppceLineType_CloseUp", null, null);
					Ok(f);
				});
				Run(() => om.EditMeasurement(ModelTests.Id(7, 1).ToString()));
				Assert.Equal(VectorDraw.Professional.Constants.VdConstLineWeight.LW_100, exnLib.vdDocumentExt.GetMeasurementLayer(om.vdDoc, ModelTests.Id(7, 1).ToString()).LineWeight);

				// A layer whose lines are not drawn keeps that weight.
				VectorDraw.Professional.vdObjects.vdLayer l = exnLib.vdDocumentExt.GetMeasurementLayer(om.vdDoc, ModelTests.Id(7, 1).ToString());
				// The non-visible id is written straight onto the layer. A second edit confirmed
				// with OK alone must leave it unchanged.
				l.LineWeight = (VectorDraw.Professional.Constants.VdConstLineWeight)vdLayerExt.NonVisibleLineTypeId;
				OnDialog<Msrmnt2dFrm>(Ok);
				Run(() => om.EditMeasurement(ModelTests.Id(7, 1).ToString()));
				Assert.Equal(vdLayerExt.NonVisibleLineTypeId, (int)l.LineWeight);
			}
		}

		[Fact]
		public void EditKeepsTheManualLengthOfSelectedObjects()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				// Skirting living room: its last instance becomes one of selected objects with a manual length (job type 6).
				DataRow inst = app.Proj.Data.Tables[exnProject.ProjectDomain.TblMeasurementInstances].Select(string.Format("MSRMNTGID = '{0}' AND InstanceId = 2", ModelTests.Id(7, 2))).Single();
				// The stored instance is changed before the dialog opens, so the dialog has to
				// read the job type from the data.
				inst["MIJobType"] = 6;
				inst["MIData"] = "";
				int jobType = 0;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					jobType = f.MIJobType;
					// Cancelled: only what the dialog loaded is checked.
					f.DialogResult = DialogResult.Cancel;
				});
				Run(() => om.EditMeasurement(ModelTests.Id(7, 2).ToString()));
				Assert.Equal(6, jobType);
			}
		}

		[Fact]
		public void EditOfACountShowsItsImageName()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				string shown = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					shown = Get<ComboBoxEdit>(f, "cbImageName").Text;
					f.DialogResult = DialogResult.Cancel;
				});
				Run(() => om.EditMeasurement(ModelTests.Id(7, 1).ToString()));   // Doors D1, marked with circles
				Assert.Equal("Circle", shown);
			}
		}

		[Fact]
		public void ParameterGridValueIsTypedOrMeasuredInTheDrawing()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				object editorOnH = null, editorOnT = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					var gv = Get<DevExpress.XtraGrid.Views.Grid.GridView>(f, "xgvMeasurementParams");
					var value = Get<DevExpress.XtraGrid.Columns.GridColumn>(f, "gcValue");
					// Row 1 is T, which is only typed and so has no column editor. Row 0 is H,
					// which gets the editor that measures in the drawing. The editor is read while
					// each row is focused.
					gv.FocusedRowHandle = 1;
					editorOnT = value.ColumnEdit;
					// T is typed as 0.3 before H is focused and measured, so both values end up in
					// the instance's MIParams.
					gv.SetRowCellValue(1, value, 0.3);
					gv.FocusedRowHandle = 0;
					editorOnH = value.ColumnEdit;
					MeasureInDrawing(f, x =>
					{
						// Shown again with the measured length: activated (as the window manager does), it takes the value.
						typeof(Form).GetMethod("OnActivated", All).Invoke(x, new object[] { EventArgs.Empty });
						Ok(x);
					});
				});
				Run(() => om.EditMeasurement(ModelTests.Id(7, 3).ToString()));   // Walls: parameters H (measurable in the drawing) and T
				Assert.Null(editorOnT);
				Assert.NotNull(editorOnH);
				Assert.Equal("H=3;T=0.3", Instance(app, 3, 2)["MIParams"]);
			}
		}

		[Fact]
		public void NewMeasurementWithoutCategoriesMeasuresAParameterInTheDrawing()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				// With the categories removed, the dialog must still offer the parameter grid and
				// the measure-in-drawing button.
				app.Proj.Categories.Rows.Clear();
				double measured = 0;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					Get<DevExpress.XtraGrid.Views.Grid.GridView>(f, "xgvMeasurementParams").FocusedRowHandle = 0;
					MeasureInDrawing(f, x => { measured = x.ParamValue; x.DialogResult = DialogResult.Cancel; });
				});
				Run(() => om.AddMeasurement((int)eMsrmntBase.Area, ModelTests.Id(6, 1), Guid.Empty));   // Wall with openings: H is measured in the drawing
				Assert.Equal(3.0, measured);
			}
		}

		[Fact]
		public void EditShowsTheCountTypeAndCommonAreaOfTheLastInstance()
		{
			using (TestApp app = new TestApp())
			{
				OperationModeBase om = OpenSheet(app);
				// Walls ground floor: its last instance counts the openings' blocks or texts (job type 7: counting objects, count type 3), 1.89 each.
				string shown = null;
				OnDialog<Msrmnt2dFrm>(f =>
				{
					// CountType and the per-object value are read as loaded from the last
					// instance: 3 and 1.89.
					shown = Get<int>(f, "CountType") + "|" + Get<TextEdit>(f, "teBlockValNum").Text;
					f.DialogResult = DialogResult.Cancel;
				});
				Run(() => om.EditMeasurement(ModelTests.Id(7, 3).ToString()));
				Assert.Equal("3|1.89", shown);
			}
		}

		[Fact]
		public void WorkPackagesAreChosenForTheMeasurement()
		{
			using (TestApp app = new TestApp())
			{
				WBSTreeCtrl w = app.Panel<WBSTreeCtrl>(ProjMdtrActions.FILLWBSTREE);
				TreeList tl = TestApp.Find<TreeList>(w);
				tl.FocusedNode = tl.FindNodeByFieldValue("MSRMNTGID", ModelTests.Id(7, 6));
				string shown = null;
				Action<exnMediatorLib.WBSSelectFrm, int> choose = (s, wp) =>
				{
					TreeView tv = Get<TreeView>(s, "m_Tree");
					// Searches the root nodes and their direct children only, and selects the one
					// whose Tag is the wanted work item's id. Single throws if none or several
					// match.
					tv.SelectedNode = tv.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Single(n => n.Tag.Equals(ModelTests.Id(2, wp)));
					s.AcceptButton.PerformClick();
				};
				OnDialog<Msrmnt2dFrm>(f =>
				{
					// The button is licence-gated: its handler is called. Without the multiple-WPs licence the choice replaces the work item.
					OnDialog<exnMediatorLib.WBSSelectFrm>(s => choose(s, 6));
					Call(f, "beWP_ButtonClick", null, null);
					shown = Get<ButtonEdit>(f, "beWP").Text;
					Ok(f);
				});
				Run(() => WbsClick(w, 7));
				Assert.Equal("Roof tiles", shown);
				Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(app.Proj.OperationId, app.Proj, ModelTests.Id(7, 6), MsrmntClassType.Measurement2d);
				// The edit leaves exactly one link, to the work item that was chosen.
				Assert.Equal(new object[] { ModelTests.Id(2, 6) }, m.TblMeasurementWPs.Rows.Cast<DataRow>().Select(r => r["WPGID"]));

				// With the licence, MeasurementWPsFrm adds links; closed without OK it puts them back.
				using (MeasurementWPsFrm f = new MeasurementWPsFrm(app.Proj.OperationId, app.Proj, m))
				{
					// Shown modelessly. The add handler still opens the selection dialog modally,
					// so it is run through Run with its handler scheduled first.
					f.Show();
					OnDialog<exnMediatorLib.WBSSelectFrm>(s => choose(s, 7));
					Run(() => Call(f, "sbAdd_Click", null, null));
					Assert.Equal(2, m.TblMeasurementWPs.Rows.Count);
					// Closing without OK must undo the link added above, leaving the single
					// original work item.
					f.Close();
				}
				Assert.Equal(new object[] { ModelTests.Id(2, 6) }, m.TblMeasurementWPs.Rows.Cast<DataRow>().Select(r => r["WPGID"]));
			}
		}
	}
}
