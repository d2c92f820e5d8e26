using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using HostServices;

namespace exnLib
{
	/// <summary>
	/// The project's data services: loads of data items, the use mode of a sheet and the host's
	/// services. Works on the project's DataSet.
	/// </summary>
	public class ProjectServices
	{
		private readonly IProjectDomainExt m_Proj;
		private readonly DataSet m_Data;

		public ProjectServices(IProjectDomainExt proj, DataSet data)
		{
			m_Proj = proj;
			m_Data = data;
			ProjectsHostServices = new ProjectsHostServices(proj, data);
		}

		public ProjectsHostServices ProjectsHostServices { get; private set; }

		/// <summary>
		/// Loads the given data items into ds (a new DataSet when null), one table per item, in
		/// order. The keys are the item's keys: for QntTakeOffByWorkItemGID and
		/// ProjMeasurementsLight the work item's WPGID.
		/// </summary>
		public DataSet LoadData(Guid operationId, DataSet ds, DataItem[] items, object loadPrms, object[] keys,
			ObjectUseMode mode = ObjectUseMode.ReadOnlyReport, object lockInfo = null)
		{
			if (ds == null)
				ds = new DataSet();
			foreach (DataItem item in items)
			{
				DataTable t;
				if (item == DataItem.QntTakeOffByWorkItemGID)
				{
					// The work item's take-off: its links to measurements, with value and formula.
					t = Select(m_Data.Tables["MeasurementWPs"], string.Format("WPGID = '{0}'", new Guid(keys[0].ToString())));
				}
				else
				{
					// ProjMeasurementsLight: the project's measurements linked to the work item, without their instances.
					DataTable links = m_Data.Tables["MeasurementWPs"];
					DataTable msrmnts = m_Data.Tables["Msrmnts2d"];
					t = msrmnts.Clone();
					foreach (DataRow l in links.Select(string.Format("WPGID = '{0}'", new Guid(keys[0].ToString()))))
						foreach (DataRow m in msrmnts.Select(string.Format("MSRMNTGID = '{0}'", l["MSRMNTGID"])))
							t.ImportRow(m);
				}
				t.TableName = item.ToString();
				ds.Tables.Add(t);
			}
			return ds;
		}

		private static DataTable Select(DataTable src, string filter)
		{
			DataTable t = src.Clone();
			foreach (DataRow r in src.Select(filter))
				t.ImportRow(r);
			return t;
		}

		/// <summary>The code of a sheet document: "projGID;drawingGID;sheetGID".</summary>
		public string DocCode(Guid projGID, Guid drawingGID, Guid sheetGID)
		{
			return string.Join(DataItem.DefDelimeter, projGID, drawingGID, sheetGID);
		}

		/// <summary>
		/// How the object of a document may be used: a read-only sheet (or one of another project)
		/// only for reports; otherwise a sheet is open for use and its drawing objects for edit.
		/// </summary>
		public ObjectUseMode GetObjectMode(DataItem item, string docCode)
		{
			string[] parts = (docCode ?? "").Split(new[] { DataItem.DefDelimeter }, StringSplitOptions.None);
			Guid projGID, sheetGID;
			if (parts.Length != 3 || !Guid.TryParse(parts[0], out projGID) || !Guid.TryParse(parts[2], out sheetGID) ||
				projGID != m_Proj.ProjGID)
				return ObjectUseMode.ReadOnlyReport;
			DataRow[] sheet = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID));
			if (sheet.Length != 1 || (sheet[0]["SheetReadOnly"] is bool && (bool)sheet[0]["SheetReadOnly"]))
				return ObjectUseMode.ReadOnlyReport;
			return item == DataItem.DrawingObject ? ObjectUseMode.ForEdit : ObjectUseMode.OpenForUse;
		}
	}

	/// <summary>The host application's services for the project.</summary>
	public class ProjectsHostServices
	{
		private readonly IProjectDomainExt m_Proj;
		private readonly DataSet m_Data;

		public ProjectsHostServices(IProjectDomainExt proj, DataSet data)
		{
			m_Proj = proj;
			m_Data = data;
		}

		/// <summary>The parent value of the top work items.</summary>
		public Guid WBSRootGID
		{
			get { return m_Data.Tables["Project"].Rows[0]["WBSRootGID"] is Guid ? (Guid)m_Data.Tables["Project"].Rows[0]["WBSRootGID"] : Guid.Empty; }
		}

		/// <summary>
		/// The sheet's row with its drawing, with the given comma-separated columns (of Sheets and
		/// Drawings, e.g. "DRNGDrawingGID"); no row when the sheet is unknown.
		/// </summary>
		public DataTable LoadDrawing(Guid sheetGID, string columns)
		{
			DataTable drawings = m_Proj.GetDrawings();
			DataTable res = new DataTable("Drawing");
			List<string> names = new List<string>();
			foreach (string c in columns.Split(','))
			{
				string name = c.Trim();
				DataColumn src = m_Proj.Sheets.Columns.Contains(name) ? m_Proj.Sheets.Columns[name] : drawings.Columns[name];
				res.Columns.Add(name, src.DataType);
				names.Add(name);
			}
			foreach (DataRow s in m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID)))
			{
				DataRow d = drawings.Select(string.Format("SheetGID = '{0}'", sheetGID))[0];
				DataRow r = res.NewRow();
				foreach (string n in names)
					r[n] = s.Table.Columns.Contains(n) ? s[n] : d[n];
				res.Rows.Add(r);
			}
			return res;
		}

		/// <summary>The links of the measurement instances to work items (WPGID, MSRMNTGID, InstanceId, Value, Params, Func).</summary>
		public DataTable LoadMeasurementInstancesWPs(Guid operationId, object loadPrms, object lockInfo)
		{
			return m_Data.Tables["MeasurementInstancesWPs"].Copy();
		}

		/// <summary>
		/// Hands the listed measurements (column MSRMNTGID) to the host: their rows, links and
		/// instances are written to "Measurements.Export.xml" in the folder of the project file
		/// (the temporary folder for a project not saved yet).
		/// </summary>
		public void ExportMeasurements(DataTable msrmnts)
		{
			DataSet export = new DataSet("MeasurementsExport");
			foreach (string name in new[] { "Msrmnts2d", "MeasurementWPs", "MeasurementInstances" })
			{
				DataTable src = m_Data.Tables[name];
				DataTable t = src.Clone();
				foreach (DataRow m in msrmnts.Rows)
					foreach (DataRow r in src.Select(string.Format("MSRMNTGID = '{0}'", m["MSRMNTGID"])))
						t.ImportRow(r);
				export.Tables.Add(t);
			}
			exnProject.ProjectDomain proj = m_Proj as exnProject.ProjectDomain;
			string projFile = proj == null ? null : proj.FileName;
			string folder = projFile == null ? Path.GetTempPath() : Path.GetDirectoryName(projFile);
			export.WriteXml(Path.Combine(folder, "Measurements.Export.xml"), XmlWriteMode.WriteSchema);
		}
	}
}
