using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using exnLib;
using exnLib.exnServices;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using HostServices;
using ILStandardLIB;
using ILVSLib;
using norriVel;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using static ILStandardLIB.ilStandardLIB;

namespace exnMsrmnts2d
{
	/// <summary>
	/// The measuring of the drawing mode on a sheet: a new measurement or a new instance (+/-) of
	/// one is set up in Msrmnt2dFrm, its figures are taken from points picked or typed in the
	/// drawing control (or found by auto count) and drawn on the measurement's layer, the values
	/// the data still asks for ("?") are asked with GetDataAtPointFrm, and the measurement is saved
	/// with its instances measured from the figures, as one undoable action.
	/// </summary>
	public class PerformMeasurement
	{
		private readonly OperationModeBase m_OpMode;
		// The fill of the polylines that GetPolyline makes (null: none).
		private vdColor m_AreaHatch;
		// The points of the polyline being picked (null when none is).
		private List<gPoint> m_Points;
		// The bulges of its segments so far (arcs after "A").
		private List<double> m_Bulges;
		// Parameter dimensions measured while the dialog of a measurement without a layer was open.
		private readonly List<vdDimension> m_ParamDims = new List<vdDimension>();

		public PerformMeasurement(OperationModeBase opMode)
		{
			m_OpMode = opMode;
		}

		private DocCtrl Ctrl
		{
			get { return m_OpMode.m_DocCtrl; }
		}

		private vdDocument Doc
		{
			get { return Ctrl.vdDoc; }
		}

		private IProjectDomainExt Proj
		{
			get { return Ctrl.Proj; }
		}

		private Guid OperationId
		{
			get { return Ctrl.OperationId; }
		}

		/// <summary>The measurement whose figures are being taken (null when none is).</summary>
		public Msrmnt2d ActiveMeasurement { get; private set; }

		public bool InMeasurement
		{
			get { return ActiveMeasurement != null; }
		}

		/// <summary>The document's active layer (the measurement's layer while measuring).</summary>
		public vdLayer DocAL
		{
			get { return Doc.ActiveLayer; }
		}

		#region measuring
		/// <summary>
		/// Measures: with no layer a new measurement of msrmntType (custom definition specGid,
		/// description descr or the type's / definition's name), with the layer of a measurement a
		/// new instance of it with the sign (+1/-1). actionType is the undo action recorded.
		/// </summary>
		public void DoMeasurement(Type actionType, int msrmntType, string descr, vdLayer layer, string specGid, int sign)
		{
			if (InMeasurement || Doc.InAction())
				return;
			Msrmnt2d m;
			if (layer == null)
			{
				Guid sheet = ilLIB.GetGuid(Ctrl.SheetGID);
				DataRow[] s = Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheet));
				m = MsrmntBase.AddMeasurement(OperationId, Proj, s.Length == 1 ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty, sheet,
					MsrmntClassType.Measurement2d, "", Doc, null) as Msrmnt2d;
				m.MSRMNTType = msrmntType;
				m.MSRMNTCustomMeasurementGID = ilLIB.GetGuid(specGid).ToString();
				m.MSRMNTDescr = string.IsNullOrEmpty(descr) ? DefaultDescr(msrmntType, m.MSRMNTCustomMeasurementGID) : descr;
				m.OperationMode = MeasurementOpMode.FlyMeasureCreate;
				m.CurInstanceNo = 1;
			}
			else
			{
				m = MsrmntBase.GetMeasurement(Proj, layer, OperationId) as Msrmnt2d;
				if (m == null)
				{
					ilLIB.MsgBoxRsrc("MeasurementNotFound");
					return;
				}
				m.OperationMode = MeasurementOpMode.FlyMeasureInstanceCreate;
				DataRow prev = m.MeasurementInstanceRow(m.MsrmntMaxInstncNo, false);
				m.CurInstanceNo = m.MsrmntMaxInstncNo + 1;
				DataRow r = m.MeasurementInstanceRow(m.CurInstanceNo, true);
				r["MISign"] = sign < 0 ? -1 : 1;
				if (prev != null)
					foreach (string c in new[] { "MIJobType", "MIData", "MIParams" })
						r[c] = prev[c];
			}
			m.MsrmntDocCtrl = Ctrl;
			m.MsrmntDrngOperations = m_OpMode;
			IAction act = ActionsList.CreateAction(actionType, new MsrmntActionParams { Info = m, ParentActionsList = Ctrl.m_ActionsList });
			int jobType;
			string data, prms;
			if (!RunDialog(m, out jobType, out data, out prms))
				return;
			DataRow inst = m.MeasurementInstanceRow(m.CurInstanceNo, true);
			if (layer == null)
			{
				inst["MISign"] = sign < 0 ? -1 : 1;
				inst["MIJobType"] = jobType;
				inst["MIData"] = data;
			}
			inst["MIParams"] = prms;
			Measure(m, inst, act);
		}

		private static string DefaultDescr(int msrmntType, string specGid)
		{
			DataRow[] spec = ExnAppServices.Lib.Measurements.Select(string.Format("MSRMNTGID = '{0}'", specGid));
			if (spec.Length == 1)
				return spec[0]["MSRMNTDescr"].ToString();
			string[] keys = { "Count", "Linear", "Area", "Volume" };
			return RsrcMngr.GetStrRsrc(keys[Math.Max(1, Math.Min(4, msrmntType)) - 1]);
		}

		/// <summary>
		/// Opens Msrmnt2dFrm on the measurement; a parameter to be measured in the drawing is
		/// measured as a dimension and the dialog shown again. False when cancelled; otherwise the
		/// job type, data and parameters of the instance the dialog gives.
		/// </summary>
		private bool RunDialog(Msrmnt2d m, out int jobType, out string data, out string prms)
		{
			jobType = 0;
			data = prms = "";
			m_ParamDims.Clear();
			using (Msrmnt2dFrm frm = new Msrmnt2dFrm(Proj, m))
			{
				frm.GettingParamValueInDrawing = "";
				while (true)
				{
					if (frm.ShowDialog() != DialogResult.OK)
						return false;
					string code = frm.GettingParamValueInDrawing;
					if (string.IsNullOrEmpty(code))
						break;
					vdDimension dim = GetDimension();
					if (dim == null)
					{
						frm.GettingParamValueInDrawing = "";
						continue;
					}
					string spec = ParamFigSpec(code, frm.MeasurementCurrentInstanceNo);
					dim.XProperties.Add("ParamFig").Value = spec;
					dim.XProperties.Add("FigMINo").Value = frm.MeasurementCurrentInstanceNo;
					vdLayer l = m.MSRMNTLayer;
					if (l == null)
					{
						m_ParamDims.RemoveAll(d => Convert.ToString(d.XProperties.FindName("ParamFig").Value) == spec);
						m_ParamDims.Add(dim);
					}
					else
					{
						DeleteParamFigs(l, spec, false);
						AddFigure(dim, l);
					}
					frm.ParamValue = Math.Round(dim.DimLength, m.DecimalsNo);
				}
				if (m.MSRMNTType > 0)
				{
					jobType = frm.MIJobType;
					data = frm.MIData;
				}
				prms = frm.MeasurementParams;
				if (m.OperationMode == MeasurementOpMode.FlyMeasureCreate)
				{
					vdLayer l = m.AddMSRMNTLayer();
					l.XProperties.Add("MSRMNTBlock4Count").Value = frm.MeasurmentBlock4Count(null);
					l.XProperties.Add("MSRMNTBlock4CountSize").Value = frm.m_Msrmnt2DInputParams.MarkBlockSize2d.d2s();
					l.LineWeight = (VdConstLineWeight)frm.LineWeight;
					foreach (vdDimension d in m_ParamDims)
						AddFigure(d, l);
				}
				else if (m.MSRMNTLayer != null)
					m.MSRMNTLayer.LineWeight = (VdConstLineWeight)frm.LineWeight;
			}
			return true;
		}

		/// <summary>
		/// Takes the figures of the current instance on the measurement's layer as its job type
		/// implies, asks the "?" values of its data, and saves the measurement measured from its
		/// figures, recording the action. Without a figure nothing is saved (a new layer is removed).
		/// </summary>
		private void Measure(Msrmnt2d m, DataRow inst, IAction act)
		{
			vdLayer layer = m.AddMSRMNTLayer();
			Doc.ActiveLayer = layer;
			int job = inst["MIJobType"] is int ? (int)inst["MIJobType"] : 0;
			List<vdFigure> added = new List<vdFigure>();
			ActiveMeasurement = m;
			Ctrl.SetButtons();
			try
			{
				TakeFigures(m, layer, Msrmnt2d.FigKind(m.MSRMNTType, job), Msrmnt2d.FigMethod(m.MSRMNTType, job), added);
			}
			finally
			{
				ActiveMeasurement = null;
				Doc.ToolTipText = "";
				Ctrl.SetButtons();
			}
			if (added.Count == 0)
			{
				if (m.OperationMode == MeasurementOpMode.FlyMeasureCreate)
				{
					foreach (vdFigure f in layer.GetReferenceObjects())
						f.Deleted = true;
					Doc.ActiveLayer = Doc.Layer0();
					Doc.Layers.Remove(layer);
				}
				Ctrl.DocDraw(false);
				return;
			}
			string data = inst["MIData"] as string ?? "";
			double prev = 0;
			while (data.Split(';').Any(t => t.EndsWith("=?")))
			{
				using (GetDataAtPointFrm f = new GetDataAtPointFrm())
				{
					string r = f.GetData(added[added.Count - 1], m_OpMode, data, ref prev);
					string name = r.Split('=')[0];
					if (name == "" || !ilLIB.TokenExists(name, data, ";"))
						break;
					data = ilLIB.WriteToken(name, data, r.Substring(name.Length + 1), ";");
				}
			}
			inst["MIData"] = data;
			// The new instance is linked to each work item of the measurement, as the stored instances
			// are; a link takes the instance's parameters here only, and keeps its own after that.
			foreach (DataRow wp in m.TblMeasurementWPs.Select())
			{
				DataRow link = m.TblMeasurementInstancesWPs.NewRow();
				link["ProjGID"] = m.MSRMNTProjGID;
				link["MSRMNTGID"] = m.MSRMNTGID;
				link["InstanceId"] = inst["InstanceId"];
				link["WPGID"] = wp["WPGID"];
				link["Value"] = 0.0;
				link["Params"] = inst["MIParams"];
				link["Func"] = "";
				m.TblMeasurementInstancesWPs.Rows.Add(link);
			}
			foreach (vdFigure f in added)
				AlcMultilineAction.DoExpand(Proj, m, f);
			m.Calculate(true, true, true, true, act);
			Ctrl.SaveDoc();
			Ctrl.DocDraw(false);
			Ctrl.SetButtons();
		}

		private void TakeFigures(Msrmnt2d m, vdLayer layer, MsrmntFigKind kind, int method, List<vdFigure> added)
		{
			gPoint p, p2;
			int inst = m.CurInstanceNo;
			if (kind == MsrmntFigKind.Marks)
			{
				if (method >= 3)
				{
					AutoCount(layer, inst, added);
					return;
				}
				List<vdFigure> picked = new List<vdFigure>();
				while (GetPoint(method == 1 ? "MarkPoint" : "SelectObject", out p))
				{
					if (method == 2)
					{
						vdFigure f = FigureAt(p);
						if (f == null || picked.Contains(f))
							continue;
						picked.Add(f);
						p = f.BoundingBox.MidPoint;
					}
					added.Add(AddFigure(NewMark(layer, p), layer, inst));
				}
				return;
			}
			bool areas = kind == MsrmntFigKind.Areas;
			int transparency = Math.Max(0, Math.Min(100, m.MSRMNTLineColorTransparency)) * 255 / 100;
			while (true)
			{
				vdCurve c = null;
				if (method == 1)
				{
					c = GetPolyline(areas);
					if (c == null)
						return;
				}
				else if (method == 4)
				{
					if (!GetPoint("FirstCorner", out p) || Doc.ActionUtility.getUserRectCorner(RsrcMngr.GetStrRsrc("OtherCorner"), p, out p2) != StatusCode.Success)
						return;
					c = new vdPolyline(Doc, new[] { p, new gPoint(p2.x, p.y), p2, new gPoint(p.x, p2.y) }) { Flag = VdConstPlineFlag.VdPLINE_CLOSED };
				}
				else
				{
					if (!GetPoint(method == 2 ? "SelectObject" : "PointInArea", out p))
						return;
					vdCurve src = method == 2 ? FigureAt(p) as vdCurve : EnclosingFigure(p);
					if (src == null)
						continue;
					c = (vdCurve)src.Clone(Doc);
					foreach (vdXProperty x in c.XProperties.ToList())
						c.XProperties.Remove(x);
					if (areas && c is vdPolyline)
						((vdPolyline)c).Flag = VdConstPlineFlag.VdPLINE_CLOSED;
				}
				c.HatchProperties = areas ? new vdHatchProperties(VdConstFill.VdFillModeSolid) { Solid2dTransparency = (byte)transparency } : new vdHatchProperties();
				added.Add(AddFigure(c, layer, inst));
			}
		}

		/// <summary>Counts by auto count: a mark on the layer where AutoCountVectorExFrm located each object.</summary>
		private void AutoCount(vdLayer layer, int inst, List<vdFigure> added)
		{
			using (AutoCountVectorExFrm frm = new AutoCountVectorExFrm(Proj, this, Doc, layer.PenColor.SystemColor))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return;
				foreach (vdFigure o in frm.ObjectsLocated)
					added.Add(AddFigure(NewMark(layer, o is vdInsert ? ((vdInsert)o).InsertionPoint : o.BoundingBox.MidPoint), layer, inst));
			}
		}

		/// <summary>
		/// A count mark at a point: an insert of the layer's count-mark block (MSRMNTBlock4Count, at
		/// the size MSRMNTBlock4CountSize), or a small circle of that diameter when there is none.
		/// </summary>
		private vdFigure NewMark(vdLayer layer, gPoint pt)
		{
			vdXProperty name = layer.XProperties.FindName("MSRMNTBlock4Count");
			vdXProperty sz = layer.XProperties.FindName("MSRMNTBlock4CountSize");
			double size = sz == null ? 0 : ilLIB.s2d(Convert.ToString(sz.Value));
			if (size <= 0)
				size = 0.3;
			string block = name == null ? "" : Convert.ToString(name.Value);
			if (block != "")
			{
				double sx = 1, sy = 1;
				vdBlock b = Doc.GetBlock4Mark(Proj, block, size, ref sx, ref sy);
				if (b != null)
					return new vdInsert(Doc, b, pt, 0, sx, sy, 1);
			}
			return new vdCircle(Doc, pt, size / 2);
		}

		/// <summary>The front-most visible figure (not a measurement's) within the pick size of a point; null when none.</summary>
		private vdFigure FigureAt(gPoint pt)
		{
			double tol = Doc.GlobalRenderProperties.PickSize * Doc.ActiveLayOut.PixelSize;
			return PickableFigures().Reverse().FirstOrDefault(f => !f.Deleted && f.Layer != null && !f.Layer.Frozen
				&& Msrmnt2d.LayerMeasurementGID(f.Layer) == Guid.Empty && f.HitTest(pt, tol));
		}

		/// <summary>The sheet's own figures, after the figures of its main drawing (an external reference) placed as the sheet shows them.</summary>
		private IEnumerable<vdFigure> PickableFigures()
		{
			vdInsert main = Doc.MainDrawing();
			IEnumerable<vdFigure> own = Doc.Model.Entities.Where(f => f != main);
			return main == null ? own : main.Explode().Concat(own);
		}

		/// <summary>The smallest closed figure (not a measurement's) whose outline holds the point.</summary>
		private vdCurve EnclosingFigure(gPoint pt)
		{
			vdCurve best = null;
			foreach (vdFigure f in PickableFigures())
			{
				vdCurve c = f as vdCurve;
				if (c == null || c.Deleted || c.Layer == null || c.Layer.Frozen || Msrmnt2d.LayerMeasurementGID(c.Layer) != Guid.Empty)
					continue;
				if (c.Area() > 0 && (best == null || c.Area() < best.Area()) && Inside(pt, c.GetOutline()[0]))
					best = c;
			}
			return best;
		}

		private static bool Inside(gPoint p, gPoint[] pts)
		{
			bool inside = false;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
				if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
					inside = !inside;
			return inside;
		}

		/// <summary>Puts a figure on the measurement's layer (coloured by layer), of instance inst, into the model.</summary>
		private vdFigure AddFigure(vdFigure fig, vdLayer layer, int inst = 0)
		{
			fig.Layer = layer;
			fig.PenColor = new vdColor();
			if (inst > 0)
				fig.XProperties.Add("FigMINo").Value = inst;
			Doc.Model.Entities.AddItem(fig);
			Doc.Redraw(true);
			return fig;
		}

		private bool GetPoint(string promptKey, out gPoint pt)
		{
			return Doc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc(promptKey), out pt) == StatusCode.Success;
		}
		#endregion

		#region polylines and lengths
		/// <summary>
		/// A polyline from points picked or typed one after the other (not in the document yet):
		/// Enter or a right click ends it, "C" ends it closed, Escape drops it. With closed it is
		/// closed. After "A" each point ends an arc tangent to the segment before it (the first
		/// segment stays straight), after "L" a line again: the Arc button, enabled meanwhile.
		/// It has the fill set by SetAreaHatch. Null when it has too few points.
		/// </summary>
		public vdPolyline GetPolyline(bool closed)
		{
			m_Points = new List<gPoint>();
			m_Bulges = new List<double>();
			bool arc = false;
			double tangent = double.NaN;
			Ctrl.bbiDrawingArc.Enabled = true;
			try
			{
				while (true)
				{
					gPoint p;
					StatusCode sc = m_Points.Count == 0
						? Doc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc("FirstPoint"), out p)
						: Doc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc("NextPoint"), m_Points[m_Points.Count - 1], out p);
					if (sc == StatusCode.Success)
					{
						if (m_Points.Count > 0)
						{
							gPoint last = m_Points[m_Points.Count - 1];
							double chord = Math.Atan2(p.y - last.y, p.x - last.x), turn = 0;
							if (arc && !double.IsNaN(tangent))
								turn = Math.IEEERemainder(chord - tangent, 2 * Math.PI);
							// a tangent arc sweeps twice the angle from the tangent to the chord: bulge tan(sweep / 4)
							m_Bulges.Add(Math.Tan(turn / 2));
							tangent = chord + turn;
						}
						m_Points.Add(p);
					}
					else if (sc == StatusCode.Cancel)
						return null;
					else if (sc == StatusCode.Finish)
						break;
					else if (string.Equals(Doc.ActionUtility.LastString, "C", StringComparison.OrdinalIgnoreCase))
					{
						closed = true;
						break;
					}
					else if (string.Equals(Doc.ActionUtility.LastString, "A", StringComparison.OrdinalIgnoreCase))
						arc = true;
					else if (string.Equals(Doc.ActionUtility.LastString, "L", StringComparison.OrdinalIgnoreCase))
						arc = false;
				}
				if (m_Points.Count < (closed ? 3 : 2))
					return null;
				vdPolyline pl = PickedPolyline();
				pl.setDocumentDefaults();
				if (closed)
					pl.Flag = VdConstPlineFlag.VdPLINE_CLOSED;
				if (m_AreaHatch != null)
					pl.HatchProperties = new vdHatchProperties(VdConstFill.VdFillModeSolid) { FillColor = m_AreaHatch };
				return pl;
			}
			finally
			{
				m_Points = null;
				Ctrl.bbiDrawingArc.Enabled = Ctrl.bbiDrawingArc.Down = false;
			}
		}

		private vdPolyline PickedPolyline()
		{
			vdPolyline pl = new vdPolyline(Doc, m_Points);
			for (int i = 0; i < m_Bulges.Count; i++)
				pl.VertexList[i].Bulge = m_Bulges[i];
			return pl;
		}

		/// <summary>The polylines GetPolyline makes are filled with the colour.</summary>
		public void SetAreaHatch(vdColor color)
		{
			m_AreaHatch = color;
		}

		public void ResetAreaHatch()
		{
			m_AreaHatch = null;
		}

		/// <summary>
		/// Shows the length picked so far, up to the point just given, while a polyline is picked
		/// (called with the action of each vertex).
		/// </summary>
		public void GetVertexData(object action)
		{
			VectorDraw.Actions.BaseAction a = action as VectorDraw.Actions.BaseAction;
			if (a == null || a.MouseLocation == null || m_Points == null || m_Points.Count == 0)
				return;
			double len = a.MouseLocation.Distance2D(m_Points[m_Points.Count - 1]) + PickedPolyline().Length();
			Doc.ToolTipText = string.Format("{0}: {1}", RsrcMngr.GetStrRsrc("Length"), Math.Round(len, 3).d2s());
		}

		/// <summary>A length picked in the drawing as a polyline (not kept); false when cancelled.</summary>
		public bool GetLength(ref double length)
		{
			vdPolyline pl = GetPolyline(false);
			if (pl == null)
				return false;
			length = pl.Length();
			return true;
		}

		/// <summary>A dimension between two picked points (not in the document yet); null when cancelled.</summary>
		private vdDimension GetDimension()
		{
			gPoint p1, p2;
			if (!GetPoint("FirstPoint", out p1) || Doc.ActionUtility.getUserPoint(RsrcMngr.GetStrRsrc("NextPoint"), p1, out p2) != StatusCode.Success)
				return null;
			vdDimension d = new vdDimension { DefPoint1 = p1, DefPoint2 = p2, LinePosition = new gPoint((p1.x + p2.x) / 2, (p1.y + p2.y) / 2), TextHeight = Math.Max(p1.Distance2D(p2) / 20, 0.1) };
			d.SetUnRegisterDocument(Doc);
			return d;
		}
		#endregion

		#region parameter figures
		/// <summary>The ParamFig value of the figures of a parameter of an instance: "code_instance".</summary>
		public string ParamFigSpec(string code, int instanceNo)
		{
			return code + "_" + instanceNo;
		}

		/// <summary>Deletes the parameter figures of the layer with that ParamFig value (with all, every parameter figure).</summary>
		public void DeleteParamFigs(vdLayer layer, string spec, bool all)
		{
			foreach (vdFigure f in layer.GetReferenceObjects())
			{
				vdXProperty p = f.XProperties.FindName("ParamFig");
				if (p != null && (all || string.Equals(Convert.ToString(p.Value), spec, StringComparison.OrdinalIgnoreCase)))
					f.Deleted = true;
			}
		}
		#endregion

		#region edit
		/// <summary>
		/// Edits a measurement of the sheet in Msrmnt2dFrm; msrmntId is its id, or
		/// "MeasurementGid=..;InstanceNo=..". The values of the last instance's data are taken from
		/// the dialog, the layer gets the measurement's colour and line weight, and the measurement
		/// is measured from its figures and saved as one action of actionsList (the sheet's list
		/// when null); the sheet is written.
		/// False when the measurement is not found or the dialog is cancelled.
		/// </summary>
		public bool EditMsrmnt(string msrmntId, IActionsList actionsList)
		{
			string id = ilLIB.ReadToken("MeasurementGid", msrmntId ?? "", ";");
			Guid gid = ilLIB.GetGuid(id == "" ? msrmntId : id);
			if (gid == Guid.Empty || InMeasurement || Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", gid)).Length != 1)
				return false;
			Msrmnt2d m = MsrmntBase.LoadMeasurement(OperationId, Proj, gid, MsrmntClassType.Measurement2d, Doc, null) as Msrmnt2d;
			m.OperationMode = MeasurementOpMode.Edit;
			if (m.MSRMNTType > 0)
				m.MsrmntDocCtrl = Ctrl;
			m.MsrmntDrngOperations = m_OpMode;
			int inst = ilLIB.ToInt(ilLIB.ReadToken("InstanceNo", msrmntId ?? "", ";"), 0);
			if (inst > 0)
				m.CurInstanceNo = inst;
			IAction act = ActionsList.CreateAction(typeof(Msrmnt2dEditAction), new MsrmntActionParams { Info = m, ParentActionsList = actionsList ?? Ctrl.m_ActionsList });
			int jobType;
			string data, prms;
			if (!RunDialog(m, out jobType, out data, out prms))
				return false;
			DataRow last = m.MeasurementInstanceRow(m.MsrmntMaxInstncNo, false);
			if (last != null)
			{
				string d = last["MIData"] as string ?? "";
				foreach (string t in data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] nv = t.Split(new[] { '=' }, 2);
					if (nv.Length == 2 && nv[1] != "?" && ilLIB.TokenExists(nv[0], d, ";"))
						d = ilLIB.WriteToken(nv[0], d, nv[1], ";");
				}
				last["MIData"] = d;
				last["MIParams"] = prms;
			}
			if (m.MSRMNTLayer != null)
				m.AddMSRMNTLayer();
			m.Calculate(true, true, true, true, act);
			if (m.MsrmntDocCtrl != null)
			{
				Ctrl.SaveDoc();
				Ctrl.DocDraw(false);
				Ctrl.SetButtons();
			}
			return true;
		}
		#endregion
	}
}
