// Plain stand-in for the application's 2-D tables subsystem: a table of the measurements drawn on
// a sheet, written as texts (one per cell, with grid lines) into a block placed on the sheet's
// "Tables" layer. The table lists the measurements by work item (one row per link, with the link's
// value in the work item's unit), as the specification "WI" does. A table can be split in two and
// rebuilt with the current values.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using exnLib;
using exnLib.exnServices;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>
	/// A 2-D table of measurements: an insert of its own block of cells. XProps: M2dTbl = "1",
	/// M2dTblSpec = the specification's DSId, M2dTblMsrmnts = the listed measurements' GIDs (";").
	/// </summary>
	public class vdAlcTable : vdInsert
	{
		public vdAlcTable()
		{
		}

		public vdAlcTable(vdDocument doc, vdBlock block, gPoint insertionPoint) : base(doc, block, insertionPoint, 0, 1, 1, 1)
		{
		}
	}

	/// <summary>A cell of a 2-D table; XProps M2dTblLabelMsrmntId (its measurement) and M2dTblLabelId (that measurement's label, if any).</summary>
	public class vdAlcCell : vdText
	{
	}

	public static class Msrmnts2dTables
	{
		private const string TablesLayer = "Tables";

		/// <summary>One row of a table: its texts and the measurement it shows (Guid.Empty for the header).</summary>
		private class Row
		{
			public string[] Cells;
			public Guid MsrmntId;
		}

		/// <summary>
		/// Builds the table of a specification (tag = its DSId) in each document from the measurements
		/// drawn on it, replacing the document's tables of that specification (the new one takes the
		/// place of the first of them, or goes to the right of the drawing); each sheet is written.
		/// </summary>
		public static void BuildTables(IProjectDomainExt proj, List<vdDocument> docs, string tag, object prms)
		{
			foreach (vdDocument doc in docs)
			{
				List<Guid> ids = doc.Layers.Select(Msrmnt2d.LayerMeasurementGID).Where(g => g != Guid.Empty).ToList();
				List<vdAlcTable> old = Tables(doc).Where(t => Prop(t, "M2dTblSpec") == tag).ToList();
				Box ext = doc.Model.Entities.GetBoundingBox(true, true);
				gPoint at = old.Count > 0 ? old[0].InsertionPoint : ext.IsEmpty ? new gPoint() : new gPoint(ext.Right + ext.Width / 20, ext.Top);
				double h = old.Count > 0 ? old[0].Xscale : ext.IsEmpty ? 1 : Math.Max(ext.Width, ext.Height) / 100;
				foreach (vdAlcTable t in old)
				{
					t.Deleted = true;
					doc.Blocks.Remove(t.Block);
				}
				doc.ClearEraseItems();
				AddTable(proj, doc, tag, ids, at, h);
				doc.Redraw(true);
				doc.SaveAs(doc.FileName);
			}
		}

		/// <summary>Splits a table in two: the second half of its rows goes to a new table to its right; the sheet is written.</summary>
		public static void SplitTable(IProjectDomainExt proj, vdDocument doc, vdAlcTable table)
		{
			if (table == null)
				return;
			List<Guid> ids = Ids(table);
			if (ids.Count < 2)
				return;
			int half = (ids.Count + 1) / 2;
			Fill(proj, table, ids.Take(half).ToList());
			Box b = table.BoundingBox;
			AddTable(proj, doc, Prop(table, "M2dTblSpec"), ids.Skip(half).ToList(), new gPoint(b.Right + table.Xscale * 2, table.InsertionPoint.y), table.Xscale);
			doc.Redraw(true);
			doc.SaveAs(doc.FileName);
		}

		/// <summary>Fills a table again with the current values of its measurements (those deleted since are dropped); the sheet is written.</summary>
		public static void RebuildTable(IProjectDomainExt proj, vdDocument doc, vdAlcTable table)
		{
			if (table == null)
				return;
			Fill(proj, table, Ids(table));
			doc.Redraw(true);
			doc.SaveAs(doc.FileName);
		}

		private static IEnumerable<vdAlcTable> Tables(vdDocument doc)
		{
			return doc.Model.Entities.OfType<vdAlcTable>().Where(t => !t.Deleted).ToList();
		}

		private static string Prop(vdFigure f, string name)
		{
			vdXProperty p = f.XProperties.FindName(name);
			return p == null ? "" : Convert.ToString(p.Value);
		}

		private static List<Guid> Ids(vdAlcTable table)
		{
			return Prop(table, "M2dTblMsrmnts").Split(';').Select(ilLIB.GetGuid).Where(g => g != Guid.Empty).ToList();
		}

		/// <summary>A new table (text height h, top-left corner at) of the given measurements, on the Tables layer.</summary>
		private static void AddTable(IProjectDomainExt proj, vdDocument doc, string tag, List<Guid> ids, gPoint at, double h)
		{
			vdBlock block = new vdBlock(doc, "M2dTbl_" + Guid.NewGuid().ToString("N"));
			doc.Blocks.Add(block);
			vdAlcTable table = new vdAlcTable(doc, block, at);
			table.Xscale = table.Yscale = h;
			table.Layer = doc.GetLayer(TablesLayer, true);
			table.XProperties.Add("M2dTbl").Value = "1";
			table.XProperties.Add("M2dTblSpec").Value = tag;
			Fill(proj, table, ids);
			doc.Model.Entities.AddItem(table);
		}

		/// <summary>
		/// Writes the table's block: the title (the specification's description), the header and
		/// one row per measurement (or per work-item link), in units of the text height (the insert's scale).
		/// </summary>
		private static void Fill(IProjectDomainExt proj, vdAlcTable table, List<Guid> ids)
		{
			vdDocument doc = table.Document;
			string tag = Prop(table, "M2dTblSpec");
			DataRow spec = ExnAppServices.Lib.Msrmnt2dTablesSpecs.Select().FirstOrDefault(r => Convert.ToString(r["DSId"]) == tag);
			List<Row> rows = new List<Row> { new Row { Cells = new[] { "Work item", "Measurement", "Value", "Unit" } } };
			DataTable msrmnts = proj.Msrmnts2d();
			DataTable links = (DataTable)proj.MdtrExec(ProjMdtrActions.GetMsrmntWPs, null);
			List<Guid> listed = new List<Guid>();
			foreach (Guid id in ids)
			{
				DataRow m = msrmnts.Select(string.Format("MSRMNTGID = '{0}'", id)).FirstOrDefault();
				if (m == null)
					continue;
				listed.Add(id);
				string descr = ilLIB.o2s(m["MSRMNTDescr"]);
				foreach (DataRow l in links.Select(string.Format("MSRMNTGID = '{0}'", id)))
				{
					DataRow wi = proj.WBS.Select(string.Format("WPGID = '{0}'", l["WPGID"])).FirstOrDefault();
					if (wi != null)
						rows.Add(new Row { Cells = new[] { (ilLIB.o2s(wi["WPCode"]) + " " + ilLIB.o2s(wi["WPDescr"])).Trim(), descr, Value(l["Value"]), ilLIB.o2s(wi["WPUnit"]) }, MsrmntId = id });
				}
			}
			table.XProperties.Add("M2dTblMsrmnts").Value = string.Join(";", listed);
			vdBlock block = table.Block;
			foreach (vdFigure f in block.Entities)
				f.Deleted = true;
			doc.ClearEraseItems();
			// Column widths from the longest text (a character is 0.6 of the text height), rows 1.6 high.
			const double pad = 0.3, rowH = 1.6;
			double[] widths = new double[4];
			for (int c = 0; c < 4; c++)
				widths[c] = rows.Max(r => r.Cells[c].Length) * 0.6 + 2 * pad;
			double width = widths.Sum();
			// The grid goes in first, so that the cells lie over it (a click finds a cell first).
			for (int i = 0; i <= rows.Count; i++)
				AddLine(block, doc, new gPoint(0, -i * rowH), new gPoint(width, -i * rowH));
			double xl = 0;
			foreach (double w in new[] { 0.0 }.Concat(widths))
			{
				xl += w;
				AddLine(block, doc, new gPoint(xl, 0), new gPoint(xl, -rows.Count * rowH));
			}
			AddText(block, spec == null ? tag : ilLIB.o2s(spec["DSDescription"]), new gPoint(0, pad), Guid.Empty, doc);
			for (int i = 0; i < rows.Count; i++)
			{
				double x = 0, y = -(i + 1) * rowH;
				string label = rows[i].MsrmntId == Guid.Empty ? "" : LabelId(doc, rows[i].MsrmntId);
				for (int c = 0; c < 4; c++)
				{
					vdAlcCell cell = AddText(block, rows[i].Cells[c], new gPoint(x + pad, y + pad), rows[i].MsrmntId, doc);
					cell.XProperties.Add("M2dTblLabelId").Value = label;
					x += widths[c];
				}
			}
		}

		private static string Value(object v)
		{
			return (v is double ? (double)v : 0).ToStr();
		}

		/// <summary>The LrFigId (handle) of the first label of a measurement in the document ("" when it has none).</summary>
		private static string LabelId(vdDocument doc, Guid msrmntId)
		{
			vdFigure lbl = doc.Model.Entities.FirstOrDefault(f => f is vdInsert && !f.Deleted && f.XProperties.FindName("MainLrFigId") != null
				&& Msrmnt2d.LayerMeasurementGID(f.Layer) == msrmntId);
			return lbl == null ? "" : lbl.HandleId.ToString();
		}

		private static vdAlcCell AddText(vdBlock block, string text, gPoint pt, Guid msrmntId, vdDocument doc)
		{
			vdAlcCell cell = new vdAlcCell();
			cell.SetUnRegisterDocument(doc);
			cell.setDocumentDefaults();
			cell.Layer = doc.GetLayer("0", true);
			cell.TextString = text;
			cell.Height = 1;
			cell.InsertionPoint = pt;
			if (msrmntId != Guid.Empty)
				cell.XProperties.Add("M2dTblLabelMsrmntId").Value = msrmntId.ToString();
			block.Entities.AddItem(cell);
			return cell;
		}

		private static void AddLine(vdBlock block, vdDocument doc, gPoint a, gPoint b)
		{
			vdLine ln = new vdLine(doc, a, b);
			ln.Layer = doc.GetLayer("0", true);
			block.Entities.AddItem(ln);
		}
	}
}
