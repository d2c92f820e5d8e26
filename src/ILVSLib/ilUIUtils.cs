using System.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;

namespace ILVSLib
{
	/// <summary>Binds DevExpress controls to their data; each keeps the very object it is given.</summary>
	public static class ilUIUtils
	{
		public static void AssignDataSource(TreeList tl, object dataSource)
		{
			tl.DataSource = dataSource;
		}

		public static void AssignDataSource(RepositoryItemLookUpEdit ri, DataTable table)
		{
			ri.DataSource = table;
		}

		public static void AssignDataSource(this GridControl grid, object dataSource)
		{
			grid.DataSource = dataSource;
		}

		/// <summary>Binds the tree again so that its hierarchy follows the key and parent fields just set.</summary>
		public static void AssignKeyParent(TreeList tl, object dataSource)
		{
			if (dataSource == null)
				return;
			tl.DataSource = null;
			tl.DataSource = dataSource;
		}
	}
}
