using System;
using System.Data;
using ILStandardLIB;

namespace exnLib.exnServices
{
	/// <summary>The application's services; the host sets Lib when it opens a project.</summary>
	public static class ExnAppServices
	{
		private static AppLibrary m_Lib;

		/// <summary>The application library (an empty one until the host sets it).</summary>
		public static AppLibrary Lib
		{
			get { return m_Lib ?? (m_Lib = new AppLibrary(exnProject.ProjectDomain.CreateDataSet())); }
			set { m_Lib = value; }
		}
	}

	/// <summary>
	/// The application library: the custom measurement definitions with their parameters, the 2-D
	/// table specifications and the units. Its tables live in a DataSet (the project file carries
	/// them: new AppLibrary(proj.Data)).
	/// </summary>
	public class AppLibrary
	{
		public const string TblMeasurements = "LibMeasurements";
		public const string TblMeasurementParams = "LibMeasurementParams";
		public const string TblMsrmnt2dTablesSpecs = "Msrmnt2dTablesSpecs";

		private readonly DataSet m_Data;

		public AppLibrary(DataSet data)
		{
			m_Data = data;
			UnitAliases = new UnitAliases();
			BaseToDisplayUnit = new BaseToDisplayUnit();
		}

		/// <summary>Adds the library's tables to a DataSet.</summary>
		public static void AddTables(DataSet ds)
		{
			// MSRMNTType is 0-based: 0 count, 1 length, 2 area, 3 volume.
			exnProject.ProjectDomain.AddTable(ds, TblMeasurements, "MSRMNTGID:g", "MSRMNTDescr", "MSRMNTType:i", "MSRMNTUnit");
			exnProject.ProjectDomain.AddTable(ds, TblMeasurementParams, "MSRMNTGID:g", "ParamPos:i", "Code", "Descr", "Value",
				LibData.GetValueInDrawing);
			exnProject.ProjectDomain.AddTable(ds, TblMsrmnt2dTablesSpecs, "DSId", "DSDescription");
		}

		/// <summary>Custom measurement definitions: MSRMNTGID, MSRMNTDescr, MSRMNTType (0-based), MSRMNTUnit.</summary>
		public DataTable Measurements { get { return m_Data.Tables[TblMeasurements]; } }

		/// <summary>The 2-D table specifications: DSId, DSDescription.</summary>
		public DataTable Msrmnt2dTablesSpecs { get { return m_Data.Tables[TblMsrmnt2dTablesSpecs]; } }

		public UnitAliases UnitAliases { get; private set; }

		public BaseToDisplayUnit BaseToDisplayUnit { get; private set; }

		/// <summary>
		/// The parameter table of a custom measurement, named tableName: Descr, Code, Value and the
		/// GetValueInDrawing flag, one row per parameter in order, optionally narrowed by filter
		/// (a DataTable filter on those columns). Empty for an unknown measurement.
		/// </summary>
		public DataTable CustomMeasurementTable(string msrmntGID, string tableName, string filter)
		{
			DataTable t = NewParamsTable(tableName);
			Guid g;
			if (!Guid.TryParse(msrmntGID, out g))
				return t;
			foreach (DataRow r in m_Data.Tables[TblMeasurementParams].Select(string.Format("MSRMNTGID = '{0}'", g), "ParamPos"))
				t.Rows.Add(r["Descr"], r["Code"], r["Value"], r[LibData.GetValueInDrawing]);
			if (!string.IsNullOrEmpty(filter))
				foreach (DataRow r in t.Select("NOT (" + filter + ")"))
					t.Rows.Remove(r);
			t.AcceptChanges();
			return t;
		}

		/// <summary>An empty parameter table (all columns text).</summary>
		public static DataTable NewParamsTable(string tableName)
		{
			DataTable t = new DataTable(tableName);
			t.Columns.Add("Descr", typeof(string));
			t.Columns.Add("Code", typeof(string));
			t.Columns.Add("Value", typeof(string));
			t.Columns.Add(LibData.GetValueInDrawing, typeof(string));
			return t;
		}
	}
}
