using System.Data;

namespace norriVel
{
	/// <summary>
	/// DataTable.AsDataView for the module's files: a new view on the table. (Mono's
	/// System.Data.DataSetExtensions throws PlatformNotSupportedException for it; being in the
	/// module's namespace, this one is found first.)
	/// </summary>
	public static class DataTableExt
	{
		public static DataView AsDataView(this DataTable table)
		{
			return new DataView(table);
		}
	}
}
