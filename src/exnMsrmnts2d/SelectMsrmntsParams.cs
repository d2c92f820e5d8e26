using System;
using DevExpress.XtraTreeList.Columns;

namespace exnMsrmnts2d
{
	/// <summary>The tree columns (and the parent field) from which selected measurement nodes are read.</summary>
	public class SelectMsrmntsParams
	{
		public TreeListColumn MsrmntIdClmn { get; set; }
		/// <summary>Field name of the node's parent id (the work item or the sheet).</summary>
		public string MsrmntParentId { get; set; }
		public TreeListColumn MsrmntTypeClmn { get; set; }
		public TreeListColumn SheetIdClmn { get; set; }
		public TreeListColumn DescrClmn { get; set; }
		public TreeListColumn LabelClmn { get; set; }
		public TreeListColumn NodeTypeClmn { get; set; }
	}

	/// <summary>A measurement an action works on.</summary>
	public class MsrmntActionInfo
	{
		public Guid SheetId { get; set; }
		public Guid MsrmntId { get; set; }
		public string MsrmntDescr { get; set; }
		public int MsrmntType { get; set; }
	}
}
