using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using exnLib;
using exnProject;

namespace exnMsrmnts2d
{
	/// <summary>Node types of the drawings/sheets/measurements tree, in tree order.</summary>
	public enum MsrmntNodeType
	{
		Root = 0,
		Drawing = 1,
		Sheet = 2,
		Measurement = 3,
	}

	/// <summary>One node of the drawings/sheets/measurements tree.</summary>
	public class Msrmnt2dTreeNode
	{
		public Guid Id { get; set; }
		public Guid ParentId { get; set; }
		public int NodeType { get; set; }
		public int Pos { get; set; }
		public string Descr { get; set; }
		public string Label { get; set; }
		/// <summary>0 non-drawing, 1..4 drawing measurement types; -1 for other nodes.</summary>
		public int MsrmntType { get; set; }
		public double Value { get; set; }
		/// <summary>The base unit (the drawing's unit for drawings).</summary>
		public string Unit { get; set; }
		public int Clr { get; set; }
		/// <summary>1 shown, 0 hidden.</summary>
		public int Visible { get; set; }
		public Guid CategId { get; set; }
		public double Count { get; set; }
		public double Length { get; set; }
		public double Area { get; set; }
		public double Volume { get; set; }
		public string Expression { get; set; }
		public string Comments { get; set; }
	}

	/// <summary>The drawings/sheets/measurements tree of a project.</summary>
	public class Msrmnts2dTreeData
	{
		public List<Msrmnt2dTreeNode> MsrmntsTreeNodes { get; private set; }

		public Msrmnts2dTreeData(List<Msrmnt2dTreeNode> nodes)
		{
			MsrmntsTreeNodes = nodes;
		}
	}

	/// <summary>The project's 2-D measurements and the trees computed from them.</summary>
	public static class Msrmnts2dIntfc
	{
		/// <summary>The project's measurements, one row per measurement (MSRMNTGID, MSRMNTDRNGGID = sheet, MSRMNTValue ...).</summary>
		public static DataTable Msrmnts2d(this IProjectDomainExt proj)
		{
			return ((ProjectDomain)proj).Data.Tables[ProjectDomain.TblMsrmnts2d];
		}

		/// <summary>
		/// Work items and groups with the measurements under each work item it is linked to: key
		/// WPGID (a measurement row's key is made of the work item's and the measurement's ids),
		/// parent ObjParentGID (the top rows have the WBS root), ObjType (exnLibUtils), ObjPos (sort
		/// order). Qnt of a work item is the sum of its links' values, of a measurement row its link's
		/// value; Cost is Qnt times the work item's price, summed up the groups.
		/// </summary>
		public static DataTable WBSMeasurementsTree(IProjectDomainExt proj)
		{
			DataTable wbs = proj.WBS;
			DataTable t = new DataTable("WBSMeasurementsTree");
			foreach (string c in new[] { "WPGID", "ObjParentGID", "ObjType", "ObjPos", "WPCode", "WPDescr", "WPUnit", "WPPrice", "WPId",
				"WIType", "WPKeyEx", "WPUIText" })
				t.Columns.Add(c, wbs.Columns[c].DataType);
			t.Columns.Add("SheetGID", typeof(Guid));
			t.Columns.Add("Qnt", typeof(double));
			t.Columns.Add("Cost", typeof(double));
			t.Columns.Add("MSRMNTGID", typeof(Guid));
			t.Columns.Add("MSRMNTMCGID", typeof(Guid));
			t.Columns.Add("MSRMNTColor", typeof(int));
			t.Columns.Add("MSRMNTType", typeof(int));
			t.Columns.Add("MSRMNTLabel", typeof(string));
			t.Columns.Add("MeasurementVisible", typeof(int));
			t.PrimaryKey = new[] { t.Columns["WPGID"] };

			DataTable links = ((ProjectDomain)proj).Data.Tables[ProjectDomain.TblMeasurementWPs];
			DataTable msrmnts = Msrmnts2d(proj);
			foreach (DataRow w in wbs.Select("", "ObjPos"))
			{
				DataRow r = t.NewRow();
				foreach (DataColumn c in wbs.Columns)
					if (t.Columns.Contains(c.ColumnName))
						r[c.ColumnName] = w[c];
				t.Rows.Add(r);
				if (!exnLibUtils.IsWIRow(w["ObjType"] as string))
					continue;
				double price = w["WPPrice"] is double ? (double)w["WPPrice"] : 0;
				double qnt = 0;
				foreach (DataRow l in links.Select(string.Format("WPGID = '{0}'", w["WPGID"])))
				{
					DataRow[] m = msrmnts.Select(string.Format("MSRMNTGID = '{0}'", l["MSRMNTGID"]));
					if (m.Length != 1)
						continue;
					double v = l["Value"] is double ? (double)l["Value"] : 0;
					qnt += v;
					DataRow mr = t.NewRow();
					mr["WPGID"] = RowKey((Guid)w["WPGID"], (Guid)l["MSRMNTGID"]);
					mr["ObjParentGID"] = w["WPGID"];
					mr["ObjType"] = exnLibUtils.MeasurementRow;
					mr["ObjPos"] = w["ObjPos"] + "." + (m[0]["MSRMNTPos"] is int ? (int)m[0]["MSRMNTPos"] : 0).ToString("D5");
					mr["WPDescr"] = m[0]["MSRMNTDescr"];
					mr["WPUnit"] = "";
					mr["SheetGID"] = m[0]["MSRMNTDRNGGID"];
					mr["Qnt"] = v;
					mr["Cost"] = v * price;
					mr["MSRMNTGID"] = m[0]["MSRMNTGID"];
					mr["MSRMNTMCGID"] = m[0]["MSRMNTMCGID"];
					mr["MSRMNTColor"] = m[0]["MSRMNTColor"];
					mr["MSRMNTType"] = m[0]["MSRMNTType"];
					mr["MSRMNTLabel"] = m[0]["MSRMNTLabel"];
					mr["MeasurementVisible"] = 1;
					t.Rows.Add(mr);
				}
				r["Qnt"] = qnt;
				r["Cost"] = qnt * price;
			}
			// Groups sum the cost of their work items and groups, the deepest first.
			DataRow[] groups = t.Select(string.Format("ObjType = '{0}'", exnLibUtils.GroupRow), "ObjPos DESC");
			foreach (DataRow g in groups)
			{
				double cost = 0;
				foreach (DataRow c in t.Select(string.Format("ObjParentGID = '{0}' AND ObjType <> '{1}'", g["WPGID"], exnLibUtils.MeasurementRow)))
					cost += c["Cost"] is double ? (double)c["Cost"] : 0;
				g["Cost"] = cost;
			}
			t.AcceptChanges();
			return t;
		}

		/// <summary>The key of a measurement's row under a work item: a hash of the two ids, the same on every refresh.</summary>
		private static Guid RowKey(Guid wpGID, Guid msrmntGID)
		{
			byte[] ids = new byte[32];
			wpGID.ToByteArray().CopyTo(ids, 0);
			msrmntGID.ToByteArray().CopyTo(ids, 16);
			using (MD5 md5 = MD5.Create())
				return new Guid(md5.ComputeHash(ids));
		}

		/// <summary>
		/// The tree of the project (root), its drawings, their sheets and the measurements drawn on
		/// each sheet; a non-drawing measurement is a top node (its sheet is Guid.Empty).
		/// </summary>
		public static Msrmnts2dTreeData Msrmnts2dTree(IProjectDomainExt proj)
		{
			ProjectDomain p = (ProjectDomain)proj;
			List<Msrmnt2dTreeNode> nodes = new List<Msrmnt2dTreeNode>();
			nodes.Add(new Msrmnt2dTreeNode { Id = p.ProjGID, ParentId = Guid.Empty, NodeType = (int)MsrmntNodeType.Root,
				Descr = p.ProjTitle, MsrmntType = -1, Visible = 1 });
			int pos = 0;
			foreach (DataRow d in p.Drawings.Select("", "DRNGTitle"))
				nodes.Add(new Msrmnt2dTreeNode { Id = (Guid)d["DRNGGID"], ParentId = p.ProjGID, NodeType = (int)MsrmntNodeType.Drawing,
					Pos = ++pos, Descr = d["DRNGTitle"] as string, Unit = d["DRNGUnit"] as string, MsrmntType = -1, Visible = 1 });
			foreach (DataRow s in p.Sheets.Select("", "SheetPos"))
				nodes.Add(new Msrmnt2dTreeNode { Id = (Guid)s["SheetGID"], ParentId = (Guid)s["DRNGDrawingGID"], NodeType = (int)MsrmntNodeType.Sheet,
					Pos = s["SheetPos"] is int ? (int)s["SheetPos"] : 0, Descr = s["SheetTitle"] as string, MsrmntType = -1, Visible = 1 });
			foreach (DataRow m in Msrmnts2d(proj).Select("", "MSRMNTPos"))
				nodes.Add(new Msrmnt2dTreeNode
				{
					Id = (Guid)m["MSRMNTGID"],
					ParentId = m["MSRMNTDRNGGID"] is Guid ? (Guid)m["MSRMNTDRNGGID"] : Guid.Empty,
					NodeType = (int)MsrmntNodeType.Measurement,
					Pos = m["MSRMNTPos"] is int ? (int)m["MSRMNTPos"] : 0,
					Descr = m["MSRMNTDescr"] as string,
					Label = m["MSRMNTLabel"] as string,
					MsrmntType = m["MSRMNTType"] is int ? (int)m["MSRMNTType"] : -1,
					Value = m["MSRMNTValue"] is double ? (double)m["MSRMNTValue"] : 0,
					Unit = m["MSRMNTUnit"] as string,
					Clr = m["MSRMNTColor"] is int ? (int)m["MSRMNTColor"] : 0,
					Visible = 1,
					CategId = m["MSRMNTMCGID"] is Guid ? (Guid)m["MSRMNTMCGID"] : Guid.Empty,
					Count = m["MSRMNTCount"] is double ? (double)m["MSRMNTCount"] : 0,
					Length = m["MSRMNTLength"] is double ? (double)m["MSRMNTLength"] : 0,
					Area = m["MSRMNTArea"] is double ? (double)m["MSRMNTArea"] : 0,
					Volume = m["MSRMNTVolume"] is double ? (double)m["MSRMNTVolume"] : 0,
					Expression = m["MSRMNTExpr"] as string,
					Comments = m["MSRMNTComments"] as string,
				});
			return new Msrmnts2dTreeData(nodes);
		}
	}
}
