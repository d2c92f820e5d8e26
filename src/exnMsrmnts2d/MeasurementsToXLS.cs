// Plain stand-in for the application's analysis-to-Excel subsystem: the measurements (or, with
// regions, the measurements' figures inside each region of a sheet) are written as rows to a copy
// of an Excel template. The template's first worksheet names in its first row the columns to fill
// (any of Region, Sheet, Label, Measurement, Unit, Count, Length, Area, Value). Rows start below
// the captions.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using exnLib;
using exnProject;
using ILStandardLIB;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	public class MeasurementsToXLS
	{
		private const string TemplatesFolder = "Templates";
		// The layer the analysis regions are drawn on (SpecialLayers.MeasurementRegions).
		private const string RegionsLayer = "MeasurementRegions";

		private readonly IProjectDomainExt m_Proj;
		private readonly string m_Template;

		/// <summary>byRegions: the rows are per region (AnalyzeRegions).</summary>
		public MeasurementsToXLS(IProjectDomainExt proj, string templateFile, bool byRegions)
		{
			m_Proj = proj;
			m_Template = templateFile;
			Result = NewResult();
		}

		/// <summary>The rows of the last analysis.</summary>
		public DataTable Result { get; private set; }

		/// <summary>The workbook the last analysis was written to.</summary>
		public string ResultFile { get; private set; }

		/// <summary>
		/// The templates (*.xlsx of the first "data/Templates" or "Templates" folder from the program's
		/// folder upwards) as drop-down items "Tag=path;Caption=name".
		/// </summary>
		public static List<string> GetTemplates()
		{
			for (DirectoryInfo d = new DirectoryInfo(ilStandardLIB.ExecutingAssemblyFolder); d != null; d = d.Parent)
				foreach (string f in new[] { Path.Combine(d.FullName, "data", TemplatesFolder), Path.Combine(d.FullName, TemplatesFolder) })
					if (Directory.Exists(f))
						return Directory.GetFiles(f, "*.xlsx").OrderBy(p => p)
							.Select(p => string.Format("Tag={0};Caption={1}", p, Path.GetFileNameWithoutExtension(p))).ToList();
			return new List<string>();
		}

		private static DataTable NewResult()
		{
			DataTable t = new DataTable("Analysis");
			foreach (string c in new[] { "Region", "Sheet", "Label", "Measurement", "Unit" })
				t.Columns.Add(c, typeof(string));
			foreach (string c in new[] { "Count", "Length", "Area", "Value" })
				t.Columns.Add(c, typeof(double));
			return t;
		}

		/// <summary>One row per measurement of the list (its stored totals and value); false when none is in the project.</summary>
		public bool AnalyzeMeasurements(List<string> msrmntGIDs)
		{
			Result = NewResult();
			foreach (string gid in msrmntGIDs)
			{
				DataRow m = Measurement(ilLIB.GetGuid(gid));
				if (m != null)
					Result.Rows.Add("", SheetTitle(m["MSRMNTDRNGGID"]), m["MSRMNTLabel"], m["MSRMNTDescr"], m["MSRMNTUnit"],
						Num(m["MSRMNTCount"]), Num(m["MSRMNTLength"]), Num(m["MSRMNTArea"]), Num(m["MSRMNTValue"]));
			}
			return Write();
		}

		/// <summary>
		/// For each region of the sheet (the closed figures on its MeasurementRegions layer; the
		/// whole sheet when it has none) and each visible measurement layer, the count, length and
		/// area of the measurement's figures whose middle lies in the region (by the figure kind of
		/// their instance, signed), and the value they give: of each instance's value the share its
		/// figures in the region measure, times the coefficient. False when nothing was found or written.
		/// </summary>
		public bool AnalyzeRegions(string sheetGid, List<vdLayer> visibleLayers)
		{
			Result = NewResult();
			List<vdLayer> layers = visibleLayers.Where(l => Msrmnt2d.LayerMeasurementGID(l) != Guid.Empty).ToList();
			if (layers.Count == 0)
				return false;
			vdDocument doc = layers[0].Document;
			DataRow sheet = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", ilLIB.GetGuid(sheetGid))).FirstOrDefault();
			List<gPoint[]> regions = doc.Model.Entities.Where(f => !f.Deleted && f.Layer != null && string.Equals(f.Layer.Name, RegionsLayer, StringComparison.OrdinalIgnoreCase)
				&& (f is vdRect || f is vdCircle || f is vdEllipse || (f is vdPolyline && ((vdPolyline)f).IsClosed))).Select(f => f.GetOutline().FirstOrDefault()).Where(o => o != null).ToList();
			DataTable instances = ((ProjectDomain)m_Proj).Data.Tables[ProjectDomain.TblMeasurementInstances];
			for (int r = 0; r < Math.Max(1, regions.Count); r++)
				foreach (vdLayer l in layers)
				{
					DataRow m = Measurement(Msrmnt2d.LayerMeasurementGID(l));
					if (m == null)
						continue;
					int type = m["MSRMNTType"] is int ? (int)m["MSRMNTType"] : 0;
					double cnt = 0, len = 0, ar = 0;
					// Per instance: the quantity of all its figures and of those in the region.
					Dictionary<int, double[]> share = new Dictionary<int, double[]>();
					bool found = false;
					foreach (vdFigure f in l.GetReferenceObjects())
					{
						int inst = Msrmnt2d.FigInstance(f);
						if (inst == 0 || f.XProperties.FindName("ParamFig") != null)
							continue;
						DataRow i = instances.Select(string.Format("MSRMNTGID = '{0}' AND InstanceId = {1}", m["MSRMNTGID"], inst)).FirstOrDefault();
						MsrmntFigKind kind = Msrmnt2d.FigKind(type, i != null && i["MIJobType"] is int ? (int)i["MIJobType"] : 0);
						vdCurve c = f as vdCurve;
						double q = kind == MsrmntFigKind.Marks ? 1 : c == null ? 0 : kind == MsrmntFigKind.Lines ? c.Length() : c.Area();
						if (!share.ContainsKey(inst))
							share[inst] = new double[2];
						share[inst][0] += q;
						if (regions.Count > 0 && !Inside(f.BoundingBox.MidPoint, regions[r]))
							continue;
						found = true;
						share[inst][1] += q;
						int sign = i != null && i["MISign"] is int && (int)i["MISign"] != 1 ? -1 : 1;
						if (kind == MsrmntFigKind.Marks)
							cnt += sign;
						else if (kind == MsrmntFigKind.Lines)
							len += sign * q;
						else
							ar += sign * q;
					}
					// The region's value: of each instance's value the part its figures in the region measure.
					double val = 0;
					foreach (KeyValuePair<int, double[]> kv in share)
					{
						DataRow i = instances.Select(string.Format("MSRMNTGID = '{0}' AND InstanceId = {1}", m["MSRMNTGID"], kv.Key)).FirstOrDefault();
						if (i != null && kv.Value[0] > 0)
							val += (i["MISign"] is int && (int)i["MISign"] != 1 ? -1 : 1) * Num(i["MIValue"]) * kv.Value[1] / kv.Value[0];
					}
					if (found)
						Result.Rows.Add(regions.Count == 0 ? "Sheet" : "Region " + (r + 1), sheet == null ? "" : sheet["SheetTitle"], m["MSRMNTLabel"], m["MSRMNTDescr"], m["MSRMNTUnit"],
							cnt, Math.Round(len, 3), Math.Round(ar, 3), Math.Round(val * (m["MSRMNTCoef"] is double ? (double)m["MSRMNTCoef"] : 1), 3));
				}
			return Write();
		}

		private DataRow Measurement(Guid id)
		{
			return m_Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", id)).FirstOrDefault();
		}

		private string SheetTitle(object sheetGID)
		{
			DataRow s = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", ilLIB.GetGuid(Convert.ToString(sheetGID)))).FirstOrDefault();
			return s == null ? "" : ilLIB.o2s(s["SheetTitle"]);
		}

		private static double Num(object v)
		{
			return v is double ? (double)v : 0;
		}

		private static bool Inside(gPoint p, gPoint[] pts)
		{
			bool inside = false;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
				if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
					inside = !inside;
			return inside;
		}

		/// <summary>Writes the rows into a copy of the template beside the project file (the temporary folder for an unsaved project).</summary>
		private bool Write()
		{
			if (Result.Rows.Count == 0 || !File.Exists(m_Template))
				return false;
			ProjectDomain proj = m_Proj as ProjectDomain;
			string projFile = proj == null ? null : proj.FileName;
			string folder = projFile == null ? Path.GetTempPath() : Path.GetDirectoryName(projFile);
			ResultFile = Path.Combine(folder, Path.GetFileNameWithoutExtension(m_Template) + "." + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".xlsx");
			using (XLWorkbook wb = new XLWorkbook(m_Template))
			{
				IXLWorksheet ws = wb.Worksheets.Count > 0 ? wb.Worksheet(1) : wb.Worksheets.Add("Analysis");
				Dictionary<int, DataColumn> cols = new Dictionary<int, DataColumn>();
				foreach (IXLCell cell in ws.Row(1).CellsUsed())
					if (Result.Columns.Contains(cell.GetString().Trim()))
						cols[cell.Address.ColumnNumber] = Result.Columns[cell.GetString().Trim()];
				int row = 2;
				foreach (DataRow r in Result.Rows)
				{
					foreach (KeyValuePair<int, DataColumn> c in cols)
						if (r[c.Value] is double)
							ws.Cell(row, c.Key).Value = (double)r[c.Value];
						else
							ws.Cell(row, c.Key).Value = Convert.ToString(r[c.Value]);
					row++;
				}
				wb.SaveAs(ResultFile);
			}
			return true;
		}
	}
}
