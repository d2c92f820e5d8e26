using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmnts2d;
using ILVSLib;

namespace norriVel
{
	/// <summary>A measurement selected in the drawings/sheets/measurements tree.</summary>
	public class Msrmnt2dActionInfo : MsrmntActionInfo
	{
		public string MsrmntLabel { get; set; }
	}

	/// <summary>Tree action of the drawings/sheets/measurements tree: gathers the selected measurements.</summary>
	public class Msrmnts2dTreeAction : TreeAction
	{
		public Msrmnts2dTreeAction(IProjectDomainExt proj, TreeList treeList) : base(proj, treeList)
		{
		}

		/// <summary>
		/// The measurements of the selection: a selected measurement node, and every measurement under a
		/// selected drawing, sheet or root node, each once, grouped by sheet (sheets in the order first met).
		/// </summary>
		public List<Msrmnt2dActionInfo> Select2dMsrmnts(SelectMsrmntsParams prms)
		{
			List<Msrmnt2dActionInfo> res = new List<Msrmnt2dActionInfo>();
			HashSet<Guid> seen = new HashSet<Guid>();
			foreach (TreeListNode node in m_TreeList.Selection)
				Collect(node, prms, res, seen);
			List<Guid> sheets = new List<Guid>();
			foreach (Msrmnt2dActionInfo m in res)
				if (!sheets.Contains(m.SheetId))
					sheets.Add(m.SheetId);
			List<Msrmnt2dActionInfo> sorted = new List<Msrmnt2dActionInfo>(res);
			sorted.Sort((a, b) => sheets.IndexOf(a.SheetId) != sheets.IndexOf(b.SheetId) ? sheets.IndexOf(a.SheetId).CompareTo(sheets.IndexOf(b.SheetId)) : res.IndexOf(a).CompareTo(res.IndexOf(b)));
			return sorted;
		}

		private void Collect(TreeListNode node, SelectMsrmntsParams prms, List<Msrmnt2dActionInfo> res, HashSet<Guid> seen)
		{
			if (ilLIB.ToInt(node.GetValue(prms.NodeTypeClmn), -1) != (int)MsrmntNodeType.Measurement)
			{
				foreach (TreeListNode child in node.Nodes)
					Collect(child, prms, res, seen);
				return;
			}
			Guid msrmntId = new Guid(node.GetValue(prms.MsrmntIdClmn).ToString());
			if (!seen.Add(msrmntId))
				return;
			res.Add(new Msrmnt2dActionInfo
			{
				MsrmntId = msrmntId,
				SheetId = new Guid(node.GetValue(prms.SheetIdClmn).ToString()),
				MsrmntDescr = ilLIB.o2s(node.GetValue(prms.DescrClmn)),
				MsrmntLabel = prms.LabelClmn == null ? "" : ilLIB.o2s(node.GetValue(prms.LabelClmn)),
				MsrmntType = ilLIB.ToInt(node.GetValue(prms.MsrmntTypeClmn), -1)
			});
		}

		/// <summary>The label is dropped; sheet, id, description and type are kept.</summary>
		public List<MsrmntActionInfo> ConvertList(List<Msrmnt2dActionInfo> msrmnts2d)
		{
			List<MsrmntActionInfo> res = new List<MsrmntActionInfo>();
			foreach (Msrmnt2dActionInfo item in msrmnts2d)
				res.Add(new MsrmntActionInfo { SheetId = item.SheetId, MsrmntDescr = item.MsrmntDescr, MsrmntId = item.MsrmntId, MsrmntType = item.MsrmntType });
			return res;
		}
	}

	/// <summary>Edits the selected measurements of the drawings/sheets/measurements tree at once (TreeAction.DoExecute).</summary>
	public class Msrmnts2dEditAction : Msrmnts2dTreeAction
	{
		public Msrmnts2dEditAction(IProjectDomainExt proj, TreeList treeList) : base(proj, treeList)
		{
		}
	}
}
