using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using exnLib;
using exnLib.exnServices;
using exnMsrmntsBase;
using exnProject;
using ILVSLib;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>MSRMNTType: the kind of a 2-D measurement.</summary>
	public enum eMsrmntBase
	{
		/// <summary>Non-drawing measurement: its quantity is typed in.</summary>
		Project = 0,
		Count = 1,
		Length = 2,
		Area = 3,
		Volume = 4,
	}

	/// <summary>
	/// Job types of area and volume instances (MIJobType): perpendicular to the drawing (the length
	/// times a height, or a width and a height) and by counting (the count times a common area or
	/// volume). The others (1, 2, 8, 11) lie on the drawing level.
	/// </summary>
	public enum eJobType
	{
		AreaVertical = 3,
		AreaIncline = 4,
		Excavation = 5,
		FillBorders = 6,
		FillDistance = 7,
		AreaTopo = 9,
		LandVolume = 10,
		AreaSub = 12,
	}

	/// <summary>
	/// A 2-D measurement: its fields (one row of Msrmnts2d), its links to work items, its instances
	/// and the instances' links, copied from the project on load and written back by Save. Its
	/// value comes from the instances: each instance's MIValue from its figures' count, length or
	/// area and its data by job type; the measurement's value is the coefficient times the signed
	/// sum of the instances (a non-drawing measurement has its value typed in).
	/// </summary>
	public partial class Msrmnt2d : MsrmntBase
	{
		private readonly DataRow m_Row;
		// The sheet document the measurement was loaded with (null when none).
		private readonly object m_Doc;
		// The source's layer of a copy that is to get its own layer (Duplicate with AddLayer), until saved.
		private vdLayer m_DupFrom;

		private Msrmnt2d(Guid operationId, IProjectDomainExt proj, DataRow row, object doc) : base(operationId, proj)
		{
			m_Row = row;
			m_Doc = doc;
			DataSet ds = ((ProjectDomain)proj).Data;
			TblMeasurementWPs = ds.Tables[ProjectDomain.TblMeasurementWPs].Clone();
			TblMeasurementInstances = ds.Tables[ProjectDomain.TblMeasurementInstances].Clone();
			TblMeasurementInstancesWPs = ds.Tables[ProjectDomain.TblMeasurementInstancesWPs].Clone();
			DecimalsNo = 3;
		}

		internal static Msrmnt2d CreateNew(Guid operationId, IProjectDomainExt proj, Guid sheetGID, object doc)
		{
			DataTable msrmnts = ((ProjectDomain)proj).Data.Tables[ProjectDomain.TblMsrmnts2d];
			DataTable one = msrmnts.Clone();
			DataRow r = one.NewRow();
			r["MSRMNTGID"] = Guid.NewGuid();
			r["MSRMNTProjGID"] = proj.ProjGID;
			r["MSRMNTDRNGGID"] = sheetGID;
			r["MSRMNTOwnerGID"] = proj.MSRMNTOwnerGID;
			r["MSRMNTMCGID"] = Guid.Empty;
			r["MSRMNTCustomMeasurementGID"] = Guid.Empty;
			r["MSRMNTType"] = -1;
			r["MSRMNTPos"] = NextPos(msrmnts);
			r["MSRMNTCoef"] = 1.0;
			r["MSRMNTNonDrngValue"] = 0.0;
			r["MSRMNTValue"] = 0.0;
			r["MSRMNTColor"] = System.Drawing.Color.Blue.ToArgb();
			foreach (string c in new[] { "MSRMNTAnalysisInTriangles", "MSRMNTLineColorTransparency", "MSRMNTLineMode", "MSRMNTLinePosition" })
				r[c] = 0;
			r["MSRMNTLineWidth"] = 0.0;
			one.Rows.Add(r);
			Msrmnt2d m = new Msrmnt2d(operationId, proj, r, doc);
			m.OperationMode = MeasurementOpMode.New;
			return m;
		}

		internal static Msrmnt2d Load(Guid operationId, IProjectDomainExt proj, Guid msrmntId, object doc)
		{
			DataSet ds = ((ProjectDomain)proj).Data;
			string filter = string.Format("MSRMNTGID = '{0}'", msrmntId);
			DataRow[] rows = ds.Tables[ProjectDomain.TblMsrmnts2d].Select(filter);
			if (rows.Length != 1)
				throw new ArgumentException("No measurement " + msrmntId + " in the project");
			DataTable one = rows[0].Table.Clone();
			one.ImportRow(rows[0]);
			Msrmnt2d m = new Msrmnt2d(operationId, proj, one.Rows[0], doc);
			Copy(ds.Tables[ProjectDomain.TblMeasurementWPs], m.TblMeasurementWPs, filter);
			Copy(ds.Tables[ProjectDomain.TblMeasurementInstances], m.TblMeasurementInstances, filter);
			Copy(ds.Tables[ProjectDomain.TblMeasurementInstancesWPs], m.TblMeasurementInstancesWPs, filter);
			m.OperationMode = MeasurementOpMode.Edit;
			m.CurInstanceNo = m.MsrmntMaxInstncNo;
			one.AcceptChanges();
			return m;
		}

		private static void Copy(DataTable src, DataTable dst, string filter)
		{
			foreach (DataRow r in src.Select(filter))
				dst.ImportRow(r);
			dst.AcceptChanges();
		}

		private static int NextPos(DataTable msrmnts)
		{
			object max = msrmnts.Compute("MAX(MSRMNTPos)", "");
			return max is int ? (int)max + 1 : 1;
		}

		#region fields
		private T Get<T>(string column, T dflt)
		{
			object v = m_Row[column];
			return v is T ? (T)v : dflt;
		}

		public Guid MSRMNTGID { get { return (Guid)m_Row["MSRMNTGID"]; } }
		public Guid MSRMNTProjGID { get { return (Guid)m_Row["MSRMNTProjGID"]; } }
		public Guid MSRMNTMCGID { get { return Get("MSRMNTMCGID", Guid.Empty); } set { m_Row["MSRMNTMCGID"] = value; } }
		/// <summary>The custom measurement definition (ExnAppServices.Lib.Measurements) as text; Guid.Empty when none.</summary>
		public string MSRMNTCustomMeasurementGID
		{
			get { return Get("MSRMNTCustomMeasurementGID", Guid.Empty).ToString(); }
			set { m_Row["MSRMNTCustomMeasurementGID"] = string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value); }
		}
		/// <summary>0 non-drawing, 1 count, 2 length, 3 area, 4 volume (eMsrmntBase); -1 not set yet.</summary>
		public int MSRMNTType { get { return Get("MSRMNTType", -1); } set { m_Row["MSRMNTType"] = value; } }
		public string MSRMNTDescr { get { return Get("MSRMNTDescr", ""); } set { m_Row["MSRMNTDescr"] = value; } }
		public string MSRMNTLabel { get { return Get("MSRMNTLabel", ""); } set { m_Row["MSRMNTLabel"] = value; } }
		public string MSRMNTUnit { get { return Get("MSRMNTUnit", ""); } set { m_Row["MSRMNTUnit"] = value; } }
		public string MSRMNTComments { get { return Get("MSRMNTComments", ""); } set { m_Row["MSRMNTComments"] = value; } }
		/// <summary>The parameter table of the custom measurement (DataTable XML without schema), stored when it is created.</summary>
		public string MSRMNTParamsDef { get { return Get("MSRMNTParamsDef", ""); } set { m_Row["MSRMNTParamsDef"] = value; } }
		public int MSRMNTColor { get { return Get("MSRMNTColor", 0); } set { m_Row["MSRMNTColor"] = value; } }
		public double MSRMNTCoef { get { return Get("MSRMNTCoef", 1.0); } set { m_Row["MSRMNTCoef"] = value; } }
		public double MSRMNTNonDrngValue { get { return Get("MSRMNTNonDrngValue", 0.0); } set { m_Row["MSRMNTNonDrngValue"] = value; } }
		public int MSRMNTAnalysisInTriangles { get { return Get("MSRMNTAnalysisInTriangles", 0); } set { m_Row["MSRMNTAnalysisInTriangles"] = value; } }
		public int MSRMNTLineColorTransparency { get { return Get("MSRMNTLineColorTransparency", 0); } set { m_Row["MSRMNTLineColorTransparency"] = value; } }
		public LineMode MSRMNTLineMode { get { return (LineMode)Get("MSRMNTLineMode", 0); } set { m_Row["MSRMNTLineMode"] = (int)value; } }
		public int MSRMNTLinePosition { get { return Get("MSRMNTLinePosition", 0); } set { m_Row["MSRMNTLinePosition"] = value; } }
		public double MSRMNTLineWidth { get { return Get("MSRMNTLineWidth", 0.0); } set { m_Row["MSRMNTLineWidth"] = value; } }
		/// <summary>The value as last calculated.</summary>
		public double MSRMNTValue { get { return Get("MSRMNTValue", 0.0); } }
		#endregion

		/// <summary>Links to work items: ProjGID, MSRMNTGID, WPGID, Func, Value, ConvertToWPUnit.</summary>
		public DataTable TblMeasurementWPs { get; private set; }
		/// <summary>Instances: MSRMNTGID, InstanceId, MIDescr, MISign, MIJobType, MIData, MIParams, MICount, MILength, MIArea, MIValue.</summary>
		public DataTable TblMeasurementInstances { get; private set; }
		/// <summary>Links of the instances to work items: ProjGID, MSRMNTGID, InstanceId, WPGID, Value, Params, Func.</summary>
		public DataTable TblMeasurementInstancesWPs { get; private set; }

		/// <summary>The drawing mode that runs the measuring (null outside the drawing).</summary>
		public object MsrmntDrngOperations { get; set; }
		/// <summary>Decimals of the measured values.</summary>
		public int DecimalsNo { get; set; }
		/// <summary>The instance being measured or edited.</summary>
		public int CurInstanceNo { get; set; }

		/// <summary>The highest instance number (0 without instances).</summary>
		public int MsrmntMaxInstncNo
		{
			get
			{
				int max = 0;
				foreach (DataRow r in TblMeasurementInstances.Rows)
					if (r.RowState != DataRowState.Deleted)
						max = Math.Max(max, (int)r["InstanceId"]);
				return max;
			}
		}

		/// <summary>The row of instance instanceNo; a new instance row when it is missing and create is set, else null.</summary>
		public DataRow MeasurementInstanceRow(int instanceNo, bool create)
		{
			foreach (DataRow r in TblMeasurementInstances.Rows)
				if (r.RowState != DataRowState.Deleted && (int)r["InstanceId"] == instanceNo)
					return r;
			if (!create)
				return null;
			DataRow n = TblMeasurementInstances.NewRow();
			n["MSRMNTGID"] = MSRMNTGID;
			n["InstanceId"] = instanceNo;
			n["MIDescr"] = "";
			n["MISign"] = 1;
			n["MIJobType"] = 0;
			n["MIData"] = "";
			n["MIParams"] = "";
			n["MICount"] = 0.0;
			n["MILength"] = 0.0;
			n["MIArea"] = 0.0;
			n["MIValue"] = 0.0;
			TblMeasurementInstances.Rows.Add(n);
			return n;
		}

		/// <summary>The job type of an instance (0 when it has none).</summary>
		public int MIJobType(int instanceNo)
		{
			DataRow r = MeasurementInstanceRow(instanceNo, false);
			return r != null && r["MIJobType"] is int ? (int)r["MIJobType"] : 0;
		}

		/// <summary>The data of an instance: ';'-separated Name=value tokens ("" when it has none).</summary>
		public string MIData(int instanceNo)
		{
			DataRow r = MeasurementInstanceRow(instanceNo, false);
			return r == null ? "" : r["MIData"] as string ?? "";
		}

		#region parameters
		/// <summary>
		/// The parameter table (Descr, Code, Value, GetValueInDrawing) of the measurement's custom
		/// definition (MSRMNTParamsDef, else the library's), with the values of prms when given,
		/// else those stored with instance instanceNo, else the definition's.
		/// </summary>
		public DataTable LoadMeasurementParams(int instanceNo, string prms)
		{
			DataTable t = null;
			if (!string.IsNullOrEmpty(MSRMNTParamsDef))
			{
				DataSet ds = new DataSet();
				ds.ReadXml(new StringReader(MSRMNTParamsDef), XmlReadMode.InferSchema);
				if (ds.Tables.Count > 0)
				{
					t = AppLibrary.NewParamsTable(ds.Tables[0].TableName);
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						DataRow n = t.NewRow();
						foreach (DataColumn c in t.Columns)
							if (ds.Tables[0].Columns.Contains(c.ColumnName))
								n[c.ColumnName] = r[c.ColumnName];
						t.Rows.Add(n);
					}
				}
			}
			if (t == null)
				t = ExnAppServices.Lib.CustomMeasurementTable(MSRMNTCustomMeasurementGID, "MSRMNTParams", "");
			if (prms == null)
			{
				DataRow inst = MeasurementInstanceRow(instanceNo, false);
				prms = inst == null ? "" : inst["MIParams"] as string ?? "";
			}
			foreach (DataRow r in t.Rows)
			{
				string v = ILVSLib.ilLIB.ReadToken(r["Code"].ToString(), prms, ";");
				if (v != "?")
					r["Value"] = v;
			}
			t.AcceptChanges();
			return t;
		}

		/// <summary>The values of a parameter table as ';'-separated Code=Value tokens.</summary>
		public string PrepareMeasurementParams(DataTable prms)
		{
			if (prms == null)
				return "";
			List<string> tokens = new List<string>();
			foreach (DataRow r in prms.Rows)
				if (r.RowState != DataRowState.Deleted && !string.IsNullOrEmpty(r["Code"] as string))
					tokens.Add(r["Code"] + "=" + Convert.ToString(r["Value"], CultureInfo.InvariantCulture));
			return string.Join(";", tokens);
		}
		#endregion

		/// <summary>
		/// Links the measurement to a work item (its WPGID as text) unless it is linked already.
		/// Empty, all-zero and malformed ids are ignored; with onlyWorkItem, so is an id that is not
		/// a work item of the project.
		/// </summary>
		public void AddWP(string wpGID, bool onlyWorkItem = false)
		{
			Guid g;
			if (!Guid.TryParse(wpGID ?? "", out g) || g == Guid.Empty)
				return;
			if (onlyWorkItem)
			{
				DataRow[] wi = Proj.WBS.Select(string.Format("WPGID = '{0}'", g));
				if (wi.Length != 1 || !exnLibUtils.IsWIRow(wi[0]["ObjType"] as string))
					return;
			}
			if (TblMeasurementWPs.Select(string.Format("WPGID = '{0}'", g)).Length > 0)
				return;
			DataRow r = TblMeasurementWPs.NewRow();
			r["ProjGID"] = MSRMNTProjGID;
			r["MSRMNTGID"] = MSRMNTGID;
			r["WPGID"] = g;
			r["Func"] = "";
			r["Value"] = 0.0;
			r["ConvertToWPUnit"] = 1.0;
			TblMeasurementWPs.Rows.Add(r);
		}

		#region value
		private static bool IsPerpendicular(int job)
		{
			return job == (int)eJobType.AreaVertical || job == (int)eJobType.AreaIncline || job == (int)eJobType.AreaTopo || job == (int)eJobType.AreaSub;
		}

		private static bool IsCounting(int job)
		{
			return job == (int)eJobType.Excavation || job == (int)eJobType.FillBorders || job == (int)eJobType.FillDistance || job == (int)eJobType.LandVolume;
		}

		private static double Token(string data, string name)
		{
			return ILVSLib.ilLIB.s2d(ILVSLib.ilLIB.ReadToken(name, data, ";"));
		}

		/// <summary>
		/// An instance's data with a figure's own values (its FigData) over it, as GetFigureData
		/// gives them: node heights ("Height=h1/h2/...") give one height, for a line its node-heights
		/// area over its length, for another figure their mean; other value lists (segment lengths)
		/// are in the figure's length already.
		/// </summary>
		private static string FigValueData(vdFigure f, MsrmntFigKind kind, string data, double length, double area)
		{
			foreach (string token in f.GetXPropStr("FigData").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nv = token.Split(new[] { '=' }, 2);
				if (nv.Length != 2 || (nv[1].Contains("/") && nv[0] != "Height"))
					continue;
				string[] h = nv[1].Split('/');
				double sum = 0;
				foreach (string v in h)
					sum += v.s2d();
				if (h.Length > 1)
					nv[1] = (kind == MsrmntFigKind.Lines ? (length > 0 ? area / length : 0) : sum / h.Length).d2s();
				data = ILVSLib.ilLIB.WriteToken(nv[0], data, nv[1], ";");
			}
			return data;
		}

		/// <summary>
		/// The quantity of one instance: in the drawing (the measurement's layer at hand), the sum of
		/// its figures' quantities, each from the figure's count, length and area and the instance's
		/// data with the figure's own over it (an extra length counts once an instance); without it,
		/// the value last measured.
		/// </summary>
		private double InstanceValue(DataRow inst)
		{
			int job = inst["MIJobType"] is int ? (int)inst["MIJobType"] : 0;
			string data = inst["MIData"] as string ?? "";
			vdLayer layer = MSRMNTLayer;
			if (layer == null)
				return inst["MIValue"] is double ? (double)inst["MIValue"] : 0;
			MsrmntFigKind kind = FigKind(MSRMNTType, job);
			string figsData = ILStandardLIB.ilStandardLIB.RemoveToken("ExtraLen", data, ";");
			double sum = Token(data, "ExtraLen");
			foreach (vdFigure f in layer.GetReferenceObjects())
				if (FigInstance(f) == (int)inst["InstanceId"] && f.XProperties.FindName("ParamFig") == null)
				{
					double count, length, area;
					FigMeasures(f, kind, out count, out length, out area);
					sum += Value(job, FigValueData(f, kind, figsData, length, area), count, length, area);
				}
			return sum;
		}

		/// <summary>A quantity from a count, length and area by measurement type and job type (the values asked for in data).</summary>
		private double Value(int job, string data, double count, double length, double area)
		{
			switch ((eMsrmntBase)MSRMNTType)
			{
				case eMsrmntBase.Count:
					return count;
				case eMsrmntBase.Length:
					if (job >= 8 && job <= 11)
						return count * Token(data, "Length");
					return length + Token(data, "ExtraLen");
				case eMsrmntBase.Area:
					// Heights given node by node (figure data) leave no Height in the instance's data.
					if (IsPerpendicular(job))
						return area > 0 && !ILVSLib.ilLIB.TokenExists("Height", data, ";") ? area : length * Token(data, "Height");
					if (IsCounting(job))
						return count * Token(data, "Area");
					string slopeText = ILVSLib.ilLIB.ReadToken("Slope", data, ";");
					double slope = slopeText != "?" ? slopeText.GetSlope() : 0;
					return area * Math.Sqrt(1 + slope * slope);
				case eMsrmntBase.Volume:
					if (IsPerpendicular(job))
						return length * Token(data, "Width") * Token(data, "Height");
					if (IsCounting(job))
						return count * Token(data, "Volume");
					return area * Token(data, "Height");
			}
			return 0;
		}

		private static string Num(double v)
		{
			return Math.Round(v, 6).ToString("0.######", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Recalculates the measurement: with instances, each instance's MIValue and the
		/// measurement's value, expression and totals; with wps, the values of its links (the
		/// measurement's value times ConvertToWPUnit, an instance link the instance's signed value);
		/// with save, saves it (notifying). Figures are measured by the drawing (figures is its
		/// part); action is the undo action of the caller.
		/// </summary>
		public void Calculate(bool instances, bool wps, bool figures, bool save, object action)
		{
			if (instances)
			{
				double sum = 0, cnt = 0, len = 0, ar = 0;
				StringBuilder expr = new StringBuilder();
				foreach (DataRow r in TblMeasurementInstances.Select("", "InstanceId"))
				{
					double v = Math.Round(InstanceValue(r), DecimalsNo);
					r["MIValue"] = v;
					int sign = r["MISign"] is int && (int)r["MISign"] != 1 ? -1 : 1;
					sum += sign * v;
					cnt += sign * (r["MICount"] is double ? (double)r["MICount"] : 0);
					len += sign * (r["MILength"] is double ? (double)r["MILength"] : 0);
					ar += sign * (r["MIArea"] is double ? (double)r["MIArea"] : 0);
					expr.Append(sign < 0 ? "-" : (expr.Length > 0 ? "+" : "")).Append(Num(v));
				}
				double value;
				string e;
				if (MSRMNTType == (int)eMsrmntBase.Project)
				{
					value = MSRMNTNonDrngValue;
					e = Num(value);
				}
				else
				{
					value = MSRMNTCoef * sum;
					e = numericExt.IsEqual(MSRMNTCoef, 1) ? expr.ToString() : "(" + expr + ")*" + Num(MSRMNTCoef);
				}
				m_Row["MSRMNTValue"] = Math.Round(value, DecimalsNo);
				m_Row["MSRMNTExpr"] = e;
				m_Row["MSRMNTCount"] = cnt;
				m_Row["MSRMNTLength"] = len;
				m_Row["MSRMNTArea"] = ar;
				m_Row["MSRMNTVolume"] = MSRMNTType == (int)eMsrmntBase.Volume ? MSRMNTValue : 0.0;
			}
			if (wps)
			{
				foreach (DataRow l in TblMeasurementWPs.Select())
					l["Value"] = Math.Round(MSRMNTValue * (l["ConvertToWPUnit"] is double ? (double)l["ConvertToWPUnit"] : 1.0), DecimalsNo);
				foreach (DataRow l in TblMeasurementInstancesWPs.Select())
				{
					DataRow inst = MeasurementInstanceRow((int)l["InstanceId"], false);
					if (inst != null)
						l["Value"] = (inst["MISign"] is int && (int)inst["MISign"] != 1 ? -1 : 1) * (double)inst["MIValue"];
				}
			}
			if (save)
				Save(new MsrmntSaveParams { NotifyAfterSave = true });
		}
		#endregion

		#region store
		private IEnumerable<DataTable> ProjTables(out DataTable[] own)
		{
			DataSet ds = ((ProjectDomain)Proj).Data;
			own = new[] { m_Row.Table, TblMeasurementWPs, TblMeasurementInstances, TblMeasurementInstancesWPs };
			return new[] { ds.Tables[ProjectDomain.TblMsrmnts2d], ds.Tables[ProjectDomain.TblMeasurementWPs],
				ds.Tables[ProjectDomain.TblMeasurementInstances], ds.Tables[ProjectDomain.TblMeasurementInstancesWPs] };
		}

		private void RemoveFromProject()
		{
			DataTable[] own;
			foreach (DataTable t in ProjTables(out own))
				foreach (DataRow r in t.Select(string.Format("MSRMNTGID = '{0}'", MSRMNTGID)))
					t.Rows.Remove(r);
		}

		/// <summary>
		/// Calculates the measurement and writes it, its links and its instances to the project, and
		/// the project to its file. With SaveMeasurementDoc the sheet document is written too, and a
		/// copy (Duplicate with AddLayer) that has no layer yet first gets its own with copies of the
		/// source's figures.
		/// </summary>
		public void Save(MsrmntSaveParams prms)
		{
			if (prms != null && prms.SaveMeasurementDoc && m_DupFrom != null && MSRMNTLayer == null)
				AddMSRMNTLayer(m_DupFrom);
			Calculate(true, true, false, false, null);
			RemoveFromProject();
			DataTable[] own;
			int i = 0;
			foreach (DataTable t in ProjTables(out own))
			{
				foreach (DataRow r in own[i].Rows)
					if (r.RowState != DataRowState.Deleted)
					{
						if (i > 0)
							r["MSRMNTGID"] = MSRMNTGID;
						t.ImportRow(r);
					}
				own[i++].AcceptChanges();
			}
			if (prms != null && prms.SaveMeasurementDoc && SheetDoc != null)
				SheetDoc.SaveAs(SheetDoc.FileName);
			((ProjectDomain)Proj).Save();
			OperationMode = MeasurementOpMode.Edit;
			if (prms != null && prms.NotifyAfterSave)
				((ProjectDomain)Proj).NotifyMeasurementsChanged(MSRMNTGID);
		}

		/// <summary>Removes the measurement, its links and its instances from the project, and writes the project to its file.</summary>
		public void Delete(bool notify)
		{
			RemoveFromProject();
			((ProjectDomain)Proj).Save();
			if (notify)
				((ProjectDomain)Proj).NotifyMeasurementsChanged(MSRMNTGID);
		}

		/// <summary>
		/// A copy with a new id on the given sheet, with the same links and instances, not saved yet.
		/// When it gets its own layer its description is made unique on the sheet ("descr (2)"), and
		/// Save with SaveMeasurementDoc makes the layer from the source's unless one was made before.
		/// </summary>
		public MsrmntBase Duplicate(MsrmntDuplicateInfo info)
		{
			DataTable msrmnts = ((ProjectDomain)Proj).Data.Tables[ProjectDomain.TblMsrmnts2d];
			DataTable one = m_Row.Table.Clone();
			one.ImportRow(m_Row);
			DataRow r = one.Rows[0];
			r["MSRMNTGID"] = Guid.NewGuid();
			r["MSRMNTDRNGGID"] = info.ParentId;
			r["MSRMNTPos"] = NextPos(msrmnts);
			Msrmnt2d d = new Msrmnt2d(OperationId, Proj, r, m_Doc);
			if (info.AddLayer)
			{
				string descr = MSRMNTDescr;
				for (int n = 2; msrmnts.Select(string.Format("MSRMNTDRNGGID = '{0}' AND MSRMNTDescr = '{1}'", info.ParentId, descr.Replace("'", "''"))).Length > 0; n++)
					descr = MSRMNTDescr + " (" + n + ")";
				d.MSRMNTDescr = descr;
				d.m_DupFrom = MSRMNTLayer;
			}
			DataTable[] src = { TblMeasurementWPs, TblMeasurementInstances, TblMeasurementInstancesWPs };
			DataTable[] dst = { d.TblMeasurementWPs, d.TblMeasurementInstances, d.TblMeasurementInstancesWPs };
			for (int i = 0; i < src.Length; i++)
				foreach (DataRow s in src[i].Rows)
					if (s.RowState != DataRowState.Deleted)
					{
						DataRow c = dst[i].NewRow();
						c.ItemArray = s.ItemArray;
						c["MSRMNTGID"] = d.MSRMNTGID;
						dst[i].Rows.Add(c);
					}
			d.OperationMode = MeasurementOpMode.New;
			d.CurInstanceNo = d.MsrmntMaxInstncNo;
			return d;
		}
		#endregion
	}
}
