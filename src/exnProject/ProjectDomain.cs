using System;
using System.Data;
using System.IO;
using exnLib;
using exnMediatorLib.ParameterClasses;

namespace exnProject
{
	/// <summary>
	/// The project: one DataSet with the project's tables, kept in memory, opened from and saved to
	/// one XML file with its schema. The application's library tables (custom measurements, units)
	/// travel in the same file. Derived tables (the trees) are computed by Msrmnts2dIntfc.
	/// </summary>
	public partial class ProjectDomain : IProjectDomainExt
	{
		public const string TblProject = "Project";
		public const string TblWBS = "WBS";
		public const string TblDrawings = "Drawings";
		public const string TblSheets = "Sheets";
		public const string TblCategories = "Categories";
		public const string TblMsrmnts2d = "Msrmnts2d";
		public const string TblMeasurementWPs = "MeasurementWPs";
		public const string TblMeasurementInstances = "MeasurementInstances";
		public const string TblMeasurementInstancesWPs = "MeasurementInstancesWPs";

		private readonly DataSet m_Data;
		private readonly ProjectServices m_Services;
		private readonly Guid m_OperationId = Guid.NewGuid();

		private ProjectDomain(DataSet data)
		{
			m_Data = data;
			m_Services = new ProjectServices(this, m_Data);
		}

		/// <summary>Opens a project file written by Save (or a file with the same tables).</summary>
		public static ProjectDomain Open(string fileName)
		{
			DataSet ds = CreateDataSet();
			// The schema is built here, so the file's own schema is not needed to read it.
			ds.ReadXml(fileName, XmlReadMode.IgnoreSchema);
			ds.AcceptChanges();
			ProjectDomain proj = new ProjectDomain(ds);
			proj.FileName = Path.GetFullPath(fileName);
			m_Opened[proj.ProjGID] = proj;
			return proj;
		}

		/// <summary>The file the project was opened from or last saved to (null for a new project).</summary>
		public string FileName { get; private set; }

		/// <summary>All tables of the project.</summary>
		public DataSet Data { get { return m_Data; } }

		/// <summary>Hands the actions that are not the project's own on to the mediator.</summary>
		public Func<ProjMdtrActions, object, bool, object> MdtrHandler { get; set; }

		/// <summary>Raised after a measurement is saved with NotifyAfterSave (or deleted); the id of the measurement.</summary>
		public event EventHandler<Guid> MeasurementsChanged;

		public void Save()
		{
			SaveAs(FileName);
		}

		public void SaveAs(string fileName)
		{
			m_Data.AcceptChanges();
			m_Data.WriteXml(fileName, XmlWriteMode.WriteSchema);
			FileName = Path.GetFullPath(fileName);
		}

		private DataRow ProjRow { get { return m_Data.Tables[TblProject].Rows[0]; } }

		public Guid ProjGID { get { return (Guid)ProjRow["ProjGID"]; } }
		public string ProjTitle { get { return ProjRow["ProjTitle"] as string ?? ""; } }
		public int ProjType { get { return ProjRow["ProjType"] is int ? (int)ProjRow["ProjType"] : 0; } }
		public Guid OperationId { get { return m_OperationId; } }
		public Guid MSRMNTOwnerGID { get { return ProjRow["MSRMNTOwnerGID"] is Guid ? (Guid)ProjRow["MSRMNTOwnerGID"] : ProjGID; } }
		public DataTable WBS { get { return m_Data.Tables[TblWBS]; } }
		public DataTable Sheets { get { return m_Data.Tables[TblSheets]; } }
		public DataTable Categories { get { return m_Data.Tables[TblCategories]; } }
		public DataTable Drawings { get { return m_Data.Tables[TblDrawings]; } }
		public ProjectServices Services { get { return m_Services; } }

		public DataTable GetDrawings()
		{
			DataTable res = new DataTable("SheetDrawings");
			res.Columns.Add("SheetGID", typeof(Guid));
			res.Columns.Add("DRNGDrawingGID", typeof(Guid));
			res.Columns.Add("DRNGTitle", typeof(string));
			res.Columns.Add("DRNGUnit", typeof(string));
			foreach (DataRow s in Sheets.Rows)
			{
				if (s.RowState == DataRowState.Deleted)
					continue;
				DataRow[] d = Drawings.Select(string.Format("DRNGGID = '{0}'", s["DRNGDrawingGID"]));
				res.Rows.Add(s["SheetGID"], s["DRNGDrawingGID"], d.Length == 1 ? d[0]["DRNGTitle"] : "", d.Length == 1 ? d[0]["DRNGUnit"] : "");
			}
			return res;
		}

		public object MdtrExec(ProjMdtrActions action, object prms, bool b = false)
		{
			switch (action)
			{
				case ProjMdtrActions.GetMsrmntWPs:
					return m_Data.Tables[TblMeasurementWPs].Copy();
				case ProjMdtrActions.GetMeasurementHyperlink:
					return GetHyperlink(m_Data.Tables[TblMsrmnts2d], "MSRMNTGID", "MSRMNTHyperlink", prms);
				case ProjMdtrActions.GetWBSItemHyperlink:
					return GetHyperlink(WBS, "WPGID", "WPHyperlink", prms);
				case ProjMdtrActions.SetMeasurementHyperlink:
					SetHyperlink(m_Data.Tables[TblMsrmnts2d], "MSRMNTGID", "MSRMNTHyperlink", (HyperlinkPrms)prms);
					return null;
				case ProjMdtrActions.SetWBSItemHyperlink:
					SetHyperlink(WBS, "WPGID", "WPHyperlink", (HyperlinkPrms)prms);
					return null;
			}
			return MdtrHandler(action, prms, b);
		}

		private static DataRow FindRow(DataTable tbl, string keyColumn, object id)
		{
			Guid g;
			if (id == null || !Guid.TryParse(id.ToString(), out g))
				return null;
			DataRow[] rows = tbl.Select(string.Format("{0} = '{1}'", keyColumn, g));
			return rows.Length == 1 ? rows[0] : null;
		}

		private static string GetHyperlink(DataTable tbl, string keyColumn, string linkColumn, object id)
		{
			DataRow r = FindRow(tbl, keyColumn, id);
			return r == null ? "" : r[linkColumn] as string ?? "";
		}

		private static void SetHyperlink(DataTable tbl, string keyColumn, string linkColumn, HyperlinkPrms prms)
		{
			DataRow r = FindRow(tbl, keyColumn, prms.Id);
			r[linkColumn] = prms.Uri ?? "";
		}

		/// <summary>Raises MeasurementsChanged.</summary>
		public void NotifyMeasurementsChanged(Guid msrmntGID)
		{
			if (MeasurementsChanged != null)
				MeasurementsChanged(this, msrmntGID);
		}

		/// <summary>The project's tables and columns.</summary>
		public static DataSet CreateDataSet()
		{
			DataSet ds = new DataSet("Project");
			AddTable(ds, TblProject, "ProjGID:g", "ProjTitle", "ProjType:i", "MSRMNTOwnerGID:g", "WBSRootGID:g");
			AddTable(ds, TblWBS, "WPGID:g", "ObjParentGID:g", "ObjType", "ObjPos", "WPCode", "WPDescr", "WPUnit", "WPPrice:d",
				"WPId", "WIType:i", "WPKeyEx", "WPUIText:b", "WPHyperlink");
			AddTable(ds, TblDrawings, "DRNGGID:g", "DRNGTitle", "DRNGUnit");
			AddTable(ds, TblSheets, "SheetGID:g", "DRNGDrawingGID:g", "SheetTitle", "SheetFile", "SheetPos:i", "SheetReadOnly:bool");
			AddTable(ds, TblCategories, "MCGID:g", "MCDescr");
			AddTable(ds, TblMsrmnts2d, "MSRMNTGID:g", "MSRMNTProjGID:g", "MSRMNTDRNGGID:g", "MSRMNTOwnerGID:g", "MSRMNTMCGID:g",
				"MSRMNTCustomMeasurementGID:g", "MSRMNTType:i", "MSRMNTPos:i", "MSRMNTDescr", "MSRMNTLabel", "MSRMNTUnit",
				"MSRMNTComments", "MSRMNTExpr", "MSRMNTParamsDef", "MSRMNTHyperlink", "MSRMNTColor:i", "MSRMNTCoef:d",
				"MSRMNTNonDrngValue:d", "MSRMNTValue:d", "MSRMNTCount:d", "MSRMNTLength:d", "MSRMNTArea:d", "MSRMNTVolume:d",
				"MSRMNTAnalysisInTriangles:i", "MSRMNTLineColorTransparency:i", "MSRMNTLineMode:i", "MSRMNTLinePosition:i",
				"MSRMNTLineWidth:d");
			AddTable(ds, TblMeasurementWPs, "ProjGID:g", "MSRMNTGID:g", "WPGID:g", "Func", "Value:d", "ConvertToWPUnit:d");
			AddTable(ds, TblMeasurementInstances, "MSRMNTGID:g", "InstanceId:i", "MIDescr", "MISign:i", "MIJobType:i", "MIData",
				"MIParams", "MICount:d", "MILength:d", "MIArea:d", "MIValue:d");
			AddTable(ds, TblMeasurementInstancesWPs, "ProjGID:g", "MSRMNTGID:g", "InstanceId:i", "WPGID:g", "Value:d", "Params", "Func");
			exnLib.exnServices.AppLibrary.AddTables(ds);
			return ds;
		}

		/// <summary>Adds a table; a column is "name" (string) or "name:type" with g Guid, i int, d double, b bytes, bool.</summary>
		public static DataTable AddTable(DataSet ds, string name, params string[] columns)
		{
			DataTable t = ds.Tables.Add(name);
			foreach (string c in columns)
			{
				string[] p = c.Split(':');
				Type type = typeof(string);
				if (p.Length > 1)
					switch (p[1])
					{
						case "g": type = typeof(Guid); break;
						case "i": type = typeof(int); break;
						case "d": type = typeof(double); break;
						case "b": type = typeof(byte[]); break;
						case "bool": type = typeof(bool); break;
					}
				t.Columns.Add(p[0], type);
			}
			return t;
		}
	}
}
