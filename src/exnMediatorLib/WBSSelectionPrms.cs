using System;

namespace exnMediatorLib
{
	/// <summary>Which rows of the work-item tree the selection dialog lets the user choose.</summary>
	public enum WBSSelMode
	{
		/// <summary>Work items only.</summary>
		WI,
		/// <summary>Any row: work items and groups.</summary>
		Any,
		/// <summary>The levels (groups) of the tree.</summary>
		WBSLs,
		/// <summary>Work items only (the monitoring projects' name for WI).</summary>
		WBSWIs,
	}

	/// <summary>The parameters of the work-item selection dialog (ProjMdtrActions.WBSSelectDialog).</summary>
	public class WBSSelectionPrms
	{
		public WBSSelMode SelMode { get; set; }
		/// <summary>The WPGID the dialog starts on (and returns when cancelled); "" for none.</summary>
		public string CurWPGID { get; set; }
		/// <summary>Several rows may be chosen; their GIDs are returned joined by ";".</summary>
		public bool MultiSelect { get; set; }
		/// <summary>Offers a "None" button that returns Guid.Empty.</summary>
		public bool NoneVisible { get; set; }
	}
}
