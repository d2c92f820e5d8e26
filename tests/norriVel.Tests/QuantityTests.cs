/*
 * Checks that quantities recomputed from figure data on Sheet 1 reach the measurement rows. The
 * constructor opens that sheet in DrawingGUI mode before every test and keeps its DocCtrl. Value
 * reads MSRMNTValue rounded to three places, so expected sums of decimal products compare exactly.
 * EditFigData answers the figure-data dialog from a timer: it waits for the form, applies the
 * test's change and presses OK while the operation mode's private EditFigData shows the form
 * modally. The other tests call the split command, the parameter form and ContinueMeasurement
 * directly and check values or work-item links.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using exnLib;
using exnMsrmnts2d;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using HostServices;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>Quantities on Sheet 1 from figure data, and the instances' links to work items.</summary>
	public class QuantityTests : IDisposable
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		readonly TestApp m_App = new TestApp();
		readonly DocCtrl m_Ctrl;
		/// <summary>
		/// EditFigData and the link test each add a tick handler and stop the timer once their form
		/// appears; Dispose frees the timer.
		/// </summary>
		readonly Timer m_Timer = new Timer { Interval = 30 };

		public QuantityTests()
		{
			MsrmntsBaseUIIntfc.OpenSheet(m_App.Proj, ModelTests.Id(5, 1).ToString(), false, DrawingOperationMode.DrawingGUI);
			m_Ctrl = MsrmntsBaseUIIntfc.CurDocCtrl;
		}

		public void Dispose()
		{
			m_Timer.Dispose();
			m_App.Dispose();
		}

		double Value(int msrmnt)
		{
			DataRow r = m_App.Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", ModelTests.Id(7, msrmnt))).Single();
			// Rounding to three places lets a stored value match an expected sum such as 80 * 0.25
			// + 20 * 0.3 * 0.5 = 23 despite floating error.
			return Math.Round((double)r["MSRMNTValue"], 3);
		}

		vdFigure Fig(int handle)
		{
			// Figures are picked by drawing handle, and Single throws if the handle is missing or
			// repeated.
			return m_Ctrl.vdDoc.Model.Entities.Cast<vdFigure>().Single(f => f.HandleId == (ulong)handle);
		}

		/// <summary>The figure-data item of the figure's context menu, answering its dialog with act and OK.</summary>
		void EditFigData(vdFigure fig, Action<Form> act)
		{
			m_Timer.Tick += (s, e) =>
			{
				// Matching by type name prefix catches whichever MsrmntFigData form the figure
				// opens.
				Form f = Application.OpenForms.OfType<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name.StartsWith("MsrmntFigData"));
				if (f == null)
					return;
				m_Timer.Stop();
				// act changes the form's fields, and then the private btnOk is clicked so the form
				// applies them as a user's OK would.
				act(f);
				((Button)f.GetType().GetField("btnOk", All).GetValue(f)).PerformClick();
			};
			m_Timer.Start();
			// The operation mode's private EditFigData shows the dialog modally and returns only
			// after the tick handler has pressed OK.
			MsrmntsBaseUIIntfc.CurOperationModeBase.GetType().GetMethod("EditFigData", All).Invoke(MsrmntsBaseUIIntfc.CurOperationModeBase, new object[] { fig });
		}

		static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, All).GetValue(o);
		}

		[Fact]
		public void NodeHeightsOfASlabGiveItsVolume()
		{
			// Every node height of figure 62 becomes 0.25, so the expected value is 80 x 0.25 = 20
			// plus 20 x 0.3 x 0.5 = 3, which gives 23.
			EditFigData(Fig(62), f =>
			{
				foreach (PolylineNode n in Get<PolylineNodes>(f, "m_Nodes").Nodes)
					n.NodeVal = 0.25;
			});
			Assert.Equal(80 * 0.25 + 20 * 0.3 * 0.5, Value(5));
			// A panel's save, without the drawing, keeps it.
			((Msrmnt2d)MsrmntBase.LoadMeasurement(m_App.Proj.OperationId, m_App.Proj, ModelTests.Id(7, 5), MsrmntClassType.Measurement2d)).Save(new MsrmntSaveParams());
			Assert.Equal(80 * 0.25 + 20 * 0.3 * 0.5, Value(5));
		}

		[Fact]
		public void AFiguresOwnHeightCountsForItself()
		{
			// A circle of radius 1 at (5, 4) goes onto the layer of measurement 5 as instance 1,
			// carrying its own Height token of 0.4.
			vdCircle c = new vdCircle(m_Ctrl.vdDoc, new gPoint(5, 4), 1);
			c.Layer = exnLib.vdDocumentExt.GetMeasurementLayer(m_Ctrl.vdDoc, ModelTests.Id(7, 5).ToString());
			c.XProperties.Add("FigMINo").Value = 1;
			c.XProperties.Add("FigData").Value = "Height=0.4";
			m_Ctrl.vdDoc.Model.Entities.AddItem(c);
			EditFigData(c, f => ((MsrmntFigDataParamFrm)f).m_Value = 1);
			Assert.Equal(Math.Round(80 * 0.2 + Math.PI * 1 + 3, 3), Value(5));
		}

		[Fact]
		public void StoredSegmentLengthsAreShownAndMeasured()
		{
			vdFigure kitchen = Fig(55);
			// FigData holds segment lengths separated by '/', here 5 and 4; the dialog must show
			// them before the second one becomes 4.5.
			kitchen.XProperties.Add("FigData").Value = "Length=5/4";
			double[] shown = null;
			EditFigData(kitchen, f =>
			{
				var segs = Get<FigureSegments>(f, "m_FigureSegments").Segments;
				shown = segs.Select(s => s.SegmentVal).ToArray();
				segs[1].SegmentVal = 4.5;
			});
			Assert.Equal(new[] { 5.0, 4.0 }, shown);
			Assert.Equal(24.6 + 5 + 4.5 + 0.8, Value(2));
		}

		[Fact]
		public void SplitWallsKeepTheirOwnNodeHeights()
		{
			Msrmnt2d walls = (Msrmnt2d)MsrmntBase.LoadMeasurement(m_App.Proj.OperationId, m_App.Proj, ModelTests.Id(7, 3), MsrmntClassType.Measurement2d, m_Ctrl.vdDoc);
			// Clearing Height from the instance data leaves the heights to the figure's own
			// '/'-separated values, five of them here.
			walls.MeasurementInstanceRow(1, false)["MIData"] = "BaseOffset=";
			Fig(56).XProperties.Add("FigData").Value = "Height=3/3/2.5/2.5/2";
			walls.Calculate(true, true, true, true, (IAction)null);
			// The split command runs after Calculate; its pieces must keep their own node heights,
			// as the worked sum below shows.
			new SplitMsrmntFigures(m_App.Proj, m_Ctrl, ModelTests.Id(7, 3)).Execute();
			// 12 x 3 + 8 x 2.75 + 12 x 2.5 + 0.4 x 2.25, less 4 openings of 1.89
			Assert.Equal(88.9 - 4 * 1.89, Value(3));
		}

		[Fact]
		public void ParameterFromTheInstanceIsEditedUnderItsName()
		{
			Msrmnt2d walls = (Msrmnt2d)MsrmntBase.LoadMeasurement(m_App.Proj.OperationId, m_App.Proj, ModelTests.Id(7, 3), MsrmntClassType.Measurement2d, m_Ctrl.vdDoc);
			vdFigure mark = Fig(57);
			// The parameter form is built directly: m_Value starts from the instance's 1.89, and
			// OK must write the new value to the mark figure under the name Area.
			using (MsrmntFigDataParamFrm f = new MsrmntFigDataParamFrm(Guid.Empty, walls, m_Ctrl, mark))
			{
				Assert.Equal(1.89, f.m_Value);
				f.m_Value = 2.5;
				f.GetType().GetMethod("btnOk_Click", All).Invoke(f, new object[] { null, EventArgs.Empty });
			}
			Assert.Equal("Area=2.5", mark.GetXPropStr("FigData"));
		}

		[Fact]
		public void ANewInstanceIsLinkedToTheWorkItem()
		{
			// Two points in text form are queued before ContinueMeasurement, which consumes them
			// while it runs.
			m_Ctrl.vdDoc.ActionUtility.Post("1,1");
			m_Ctrl.vdDoc.ActionUtility.Post("2,2");
			m_Timer.Tick += (s, e) =>
			{
				Msrmnt2dFrm f = Application.OpenForms.OfType<Msrmnt2dFrm>().FirstOrDefault(x => x.Visible);
				if (f == null)
					return;
				m_Timer.Stop();
				// The private sbOK_Click confirms the measurement form as soon as it is visible.
				f.GetType().GetMethod("sbOK_Click", All).Invoke(f, new object[] { null, EventArgs.Empty });
			};
			m_Timer.Start();
			MsrmntsBaseUIIntfc.CurOperationModeBase.ContinueMeasurement(true, ModelTests.Id(7, 1));
			// The continued measurement must gain instance 3, linked to work item Id(2, 4) with
			// the value 2.0.
			DataRow link = m_App.Proj.Data.Tables["MeasurementInstancesWPs"].Select(string.Format("MSRMNTGID = '{0}' AND InstanceId = 3", ModelTests.Id(7, 1))).Single();
			Assert.Equal(ModelTests.Id(2, 4), link["WPGID"]);
			Assert.Equal(2.0, (double)link["Value"]);
		}
	}
}
