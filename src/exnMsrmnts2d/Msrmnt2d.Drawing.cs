using System;
using System.Data;
using exnLib;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using ILVSLib;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>What the figures of an instance are, by measurement type and job type.</summary>
	public enum MsrmntFigKind
	{
		/// <summary>Count marks (inserts of the count-mark block, or small circles): the instance's MICount.</summary>
		Marks = 1,
		/// <summary>Lines (open polylines): the instance's MILength.</summary>
		Lines = 2,
		/// <summary>Closed figures with a hatch: the instance's MIArea.</summary>
		Areas = 3,
	}

	/// <summary>
	/// The drawing side of a 2-D measurement: its layer in the open sheet (named after its description,
	/// marked with its MSRMNTGID), the figures on it (XProps FigMINo = instance number, FigData = figure
	/// data tokens) and the instance values measured from them.
	/// </summary>
	public partial class Msrmnt2d
	{
		// Job types of area and volume by direction (row) and method or count type (column), as Msrmnt2dFrm writes them.
		private static readonly int[,] m_AreaJobTypes = { { 1, 2, 8, 11 }, { 3, 4, 9, 12 }, { 5, 6, 7, 10 } };

		/// <summary>The sheet control while the measurement is measured or edited in the drawing (null otherwise).</summary>
		public DocCtrl MsrmntDocCtrl { get; set; }

		private vdDocument SheetDoc
		{
			get { return MsrmntDocCtrl != null ? MsrmntDocCtrl.vdDoc : m_Doc as vdDocument; }
		}

		/// <summary>The measurement's layer in its sheet's document (null while it has none, or without a document).</summary>
		public vdLayer MSRMNTLayer
		{
			get
			{
				vdDocument doc = SheetDoc;
				if (doc == null)
					return null;
				foreach (vdLayer l in doc.Layers)
					if (LayerMeasurementGID(l) == MSRMNTGID)
						return l;
				return null;
			}
		}

		/// <summary>The measurement a layer belongs to (its MSRMNTGID XProperty); Guid.Empty for any other layer.</summary>
		public static Guid LayerMeasurementGID(vdLayer layer)
		{
			vdXProperty p = layer == null ? null : layer.XProperties.FindName("MSRMNTGID");
			return p == null ? Guid.Empty : ilLIB.GetGuid(Convert.ToString(p.Value));
		}

		/// <summary>The measurement's layer, made when it has none: named after the description (also when renamed), in the measurement's colour.</summary>
		public vdLayer AddMSRMNTLayer()
		{
			vdLayer l = MSRMNTLayer;
			if (l == null)
			{
				l = SheetDoc.GetLayer(MSRMNTDescr, true);
				l.XProperties.Add("MSRMNTGID").Value = MSRMNTGID.ToString("D");
			}
			l.Name = MSRMNTDescr;
			l.PenColor = new vdColor(System.Drawing.Color.FromArgb(MSRMNTColor));
			return l;
		}

		/// <summary>The measurement's layer (AddMSRMNTLayer) with the extended properties of src but its id, and copies of src's figures.</summary>
		public vdLayer AddMSRMNTLayer(vdLayer src)
		{
			vdLayer l = AddMSRMNTLayer();
			foreach (vdXProperty p in src.XProperties)
				if (!ilLIB.IsEqual(p.Name, "MSRMNTGID"))
					l.SetXProp(p.Name, p.Value);
			foreach (vdFigure f in src.GetReferenceObjects())
			{
				vdFigure c = (vdFigure)f.Clone(SheetDoc);
				c.Layer = l;
				SheetDoc.Model.Entities.AddItem(c);
			}
			return l;
		}

		/// <summary>The figure kind of a job type of a measurement type.</summary>
		public static MsrmntFigKind FigKind(int msrmntType, int jobType)
		{
			if (msrmntType == (int)eMsrmntBase.Count)
				return MsrmntFigKind.Marks;
			if (msrmntType == (int)eMsrmntBase.Length)
				return jobType >= 8 && jobType <= 11 ? MsrmntFigKind.Marks : MsrmntFigKind.Lines;
			if (IsCounting(jobType))
				return MsrmntFigKind.Marks;
			return IsPerpendicular(jobType) ? MsrmntFigKind.Lines : MsrmntFigKind.Areas;
		}

		/// <summary>
		/// How the figures of a job type are taken: for marks the count type (1 mark points, 2 select
		/// objects, 3 count blocks or texts, 4 objects search), otherwise the method (1 points, 2 select
		/// objects, 3 line enclosing a point, 4 rectangle).
		/// </summary>
		public static int FigMethod(int msrmntType, int jobType)
		{
			if (msrmntType == (int)eMsrmntBase.Count)
				return jobType;
			if (msrmntType == (int)eMsrmntBase.Length)
			{
				if (jobType >= 8 && jobType <= 11)
					return jobType - 7;
				return jobType == 2 || jobType == 6 ? 2 : jobType == 3 ? 3 : jobType == 7 ? 4 : 1;
			}
			for (int d = 0; d < 3; d++)
				for (int m = 0; m < 4; m++)
					if (m_AreaJobTypes[d, m] == jobType)
						return m + 1;
			return 1;
		}

		/// <summary>The instance a figure belongs to (its FigMINo; 0 when none).</summary>
		public static int FigInstance(vdFigure fig)
		{
			vdXProperty p = fig.XProperties.FindName("FigMINo");
			return p == null ? 0 : ilLIB.ToInt(p.Value, 0);
		}

		/// <summary>
		/// Measures each instance from the figures on the layer: MICount from the marks, MILength
		/// from the lines (and MIArea from their node heights), MIArea from the closed figures, as
		/// its job type implies. Parameter figures (XProp ParamFig) are not measured. Nothing changes without a layer.
		/// </summary>
		public void MeasureFigures()
		{
			vdLayer l = MSRMNTLayer;
			if (l == null)
				return;
			VectorDraw.Professional.vdCollections.vdEntities figs = l.GetReferenceObjects();
			foreach (DataRow r in TblMeasurementInstances.Rows)
			{
				if (r.RowState == DataRowState.Deleted)
					continue;
				int id = (int)r["InstanceId"];
				MsrmntFigKind kind = FigKind(MSRMNTType, r["MIJobType"] is int ? (int)r["MIJobType"] : 0);
				double cnt = 0, len = 0, ar = 0;
				foreach (vdFigure f in figs)
				{
					if (FigInstance(f) != id || f.XProperties.FindName("ParamFig") != null)
						continue;
					double figCnt, figLen, figAr;
					FigMeasures(f, kind, out figCnt, out figLen, out figAr);
					cnt += figCnt;
					len += figLen;
					ar += figAr;
				}
				r["MICount"] = cnt;
				r["MILength"] = Math.Round(len, DecimalsNo);
				r["MIArea"] = Math.Round(ar, DecimalsNo);
			}
		}

		/// <summary>
		/// A figure's count, length and area as its kind takes them: a mark counts 1; a line gives
		/// its length (its stored segment lengths, FigData "Length=l1/l2/...", when it has one a side;
		/// a vdLine's "Length=l" when it has one, 0 being none) and the area of its node heights; a closed figure its area.
		/// </summary>
		private static void FigMeasures(vdFigure f, MsrmntFigKind kind, out double cnt, out double len, out double ar)
		{
			cnt = len = ar = 0;
			vdCurve c = f as vdCurve;
			if (kind == MsrmntFigKind.Marks)
				cnt = 1;
			else if (c != null && kind == MsrmntFigKind.Lines)
			{
				vdPolyline pl = c as vdPolyline;
				string data = null;
				bool given = false;
				string[] lengths = pl == null ? new[] { ilLIB.ReadToken("Length", c.GetXPropStr("FigData"), ";") } : pl.GetFigureData(ref data, ref given);
				if (c is vdLine)
					given = lengths[0].s2d() != 0;
				len = given ? 0 : c.Length();
				if (given)
					foreach (string l in lengths)
						len += l.s2d();
				ar = NodeHeightsArea(c);
			}
			else if (c != null)
				ar = c.Area();
		}

		/// <summary>
		/// A line's area from the heights of its nodes (FigData "Height=h1/h2/...", written by the
		/// figure-data dialog): segment by segment, its length times the mean of its two heights; a
		/// vdLine's one "Height=h" (set in the parameter dialog or by Copy side) times its length;
		/// 0 for a line without node heights.
		/// </summary>
		private static double NodeHeightsArea(vdCurve c)
		{
			vdPolyline pl = c as vdPolyline;
			string[] h = ilLIB.ReadToken("Height", c.GetXPropStr("FigData"), ";").Split('/');
			if (c is vdLine)
				return c.Length() * h[0].s2d();
			if (pl == null || h.Length != pl.VertexList.Count)
				return 0;
			double a = 0;
			for (int i = 1; i <= h.Length; i++)
			{
				if (i == h.Length && !pl.IsClosed)
					break;
				int j = i % h.Length;
				a += pl.VertexList[i - 1].VertexPoint.Distance2D(pl.VertexList[j].VertexPoint) * (h[i - 1].s2d() + h[j].s2d()) / 2;
			}
			return a;
		}

		/// <summary>
		/// Recalculates as Calculate(..., object) does, after measuring the instances from the
		/// figures (MeasureFigures: the drawing calls it when figures or their data changed). With
		/// save it saves (notifying) and records the undo action of the change in its list.
		/// </summary>
		public void Calculate(bool instances, bool wps, bool figures, bool save, IAction action)
		{
			MeasureFigures();
			Calculate(instances, wps, figures, false, (object)action);
			if (!save)
				return;
			Save(new MsrmntSaveParams { NotifyAfterSave = true, Action = action });
			if (action != null && action.Actions != null)
				action.Actions.Add(action, MSRMNTLayer);
		}

		/// <summary>
		/// The figure data of a figure of a measurement (tokens "Name=value;..."): its FigData and,
		/// with instanceData, the data of its instance (MIData) for the names the figure lacks.
		/// "" for a figure of no measurement.
		/// </summary>
		public static string GetFigureData(Guid operationId, IProjectDomainExt proj, vdFigure fig, bool instanceData)
		{
			if (fig == null)
				return "";
			vdXProperty p = fig.XProperties.FindName("FigData");
			string data = p == null ? "" : Convert.ToString(p.Value);
			if (!instanceData)
				return data;
			Msrmnt2d m = MsrmntBase.GetMeasurement(proj, fig.Layer, operationId) as Msrmnt2d;
			if (m == null)
				return data;
			foreach (string token in m.MIData(FigInstance(fig)).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = token.Split('=')[0];
				if (!ilLIB.TokenExists(name, data, ";"))
					data = ilLIB.WriteToken(name, data, token.Substring(Math.Min(token.Length, name.Length + 1)), ";");
			}
			return data;
		}

		/// <summary>
		/// The value of a parameter of an instance as measured in the drawing: the length of the
		/// parameter's dimension (XProp ParamFig "name_instance") on the layer; 0 without one.
		/// </summary>
		public double GetInstanceParamValue(vdLayer layer, string paramName, int instanceNo)
		{
			string spec = paramName + "_" + instanceNo;
			foreach (vdFigure f in layer.GetReferenceObjects())
			{
				vdXProperty p = f.XProperties.FindName("ParamFig");
				if (f is vdDimension && p != null && string.Equals(Convert.ToString(p.Value), spec, StringComparison.OrdinalIgnoreCase))
					return Math.Round(((vdDimension)f).DimLength, DecimalsNo);
			}
			return 0;
		}

		/// <summary>Writes a parameter's value into the parameters (MIParams) of an instance.</summary>
		public void UpdateParameterValue(string paramName, double value, int instanceNo)
		{
			DataRow r = MeasurementInstanceRow(instanceNo, false);
			if (r != null)
				r["MIParams"] = ilLIB.WriteToken(paramName, r["MIParams"] as string ?? "", value.d2s(), ";");
		}
	}
}
