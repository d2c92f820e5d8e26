using System;
using System.Collections.Generic;
using System.Data;
using exnLib;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using HostServices;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>
	/// The 2-D measurement module of a project: the sheet shown in the sheet area
	/// (MsrmntsBaseUIIntfc.CurDocCtrl) and the module's own clipboard of measurements.
	/// </summary>
	public class Msrmnts2dModule : IProjectModuleMsrmnts2dUI
	{
		private const string MsrmntGIDProp = "MSRMNTGID";

		private readonly IProjectDomainExt m_Proj;
		private readonly List<Guid> m_Copied = new List<Guid>();
		private vdDocument m_CopiedFrom;

		public Msrmnts2dModule(IProjectDomainExt proj)
		{
			m_Proj = proj;
		}

		public vdDocument CurDoc
		{
			get
			{
				DocCtrl docCtrl = MsrmntsBaseUIIntfc.CurDocCtrl;
				return docCtrl == null ? null : docCtrl.vdDoc;
			}
		}

		/// <summary>A sheet is shown, it was not opened read-only and its drawing objects may be edited.</summary>
		public bool CurDocIsEditable
		{
			get
			{
				DocCtrl docCtrl = MsrmntsBaseUIIntfc.CurDocCtrl;
				if (docCtrl == null || docCtrl.FrmIsReadOnly)
					return false;
				Guid sheetGID = new Guid(docCtrl.SheetGID);
				DataRow[] s = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID));
				Guid drawingGID = s.Length == 1 && s[0]["DRNGDrawingGID"] is Guid ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty;
				return m_Proj.Services.GetObjectMode(DataItem.DrawingObject,
					m_Proj.Services.DocCode(m_Proj.ProjGID, drawingGID, sheetGID)) == ObjectUseMode.ForEdit;
			}
		}

		public bool CanPaste
		{
			get { return m_Copied.Count > 0 && CurDocIsEditable; }
		}

		/// <summary>Remembers the measurements whose layers are shown (not frozen) in the shown sheet.</summary>
		public void CopyVisible()
		{
			m_Copied.Clear();
			m_CopiedFrom = CurDoc;
			m_Copied.AddRange(VisibleMeasurements(CurDoc));
		}

		/// <summary>
		/// Without asText each copied measurement is duplicated into the shown sheet: a new
		/// measurement with the same links and instances on a layer of its own, with copies of its
		/// figures. With asText the copied measurements' values are written as texts, one line
		/// each, from a point the user gives.
		/// </summary>
		public void PasteMeasurements(bool asText)
		{
			if (!CanPaste)
				return;
			vdDocument doc = CurDoc;
			if (asText)
				PasteValues(doc);
			else
			{
				Guid sheetGID = new Guid(MsrmntsBaseUIIntfc.CurDocCtrl.SheetGID);
				foreach (Guid id in m_Copied)
				{
					vdLayer src = MeasurementLayer(m_CopiedFrom, id);
					Msrmnt2d msrmnt = MsrmntBase.LoadMeasurement(m_Proj.OperationId, m_Proj, id, MsrmntClassType.Measurement2d, doc) as Msrmnt2d;
					if (msrmnt == null || src == null)
						continue;
					Msrmnt2d copy = msrmnt.Duplicate(new MsrmntDuplicateInfo { ParentId = sheetGID, AddLayer = true }) as Msrmnt2d;
					copy.AddMSRMNTLayer(src);
					copy.Save(new MsrmntSaveParams { NotifyAfterSave = true, SaveMeasurementDoc = true });
				}
			}
			doc.Redraw(true);
		}

		private void PasteValues(vdDocument doc)
		{
			gPoint pt;
			if (doc.ActionUtility.getUserPoint("Insertion point of the values", out pt) != StatusCode.Success)
				return;
			double height = doc.ViewSize / 50;
			DataTable msrmnts = Msrmnts2dIntfc.Msrmnts2d(m_Proj);
			foreach (Guid id in m_Copied)
			{
				DataRow[] m = msrmnts.Select(string.Format("MSRMNTGID = '{0}'", id));
				if (m.Length != 1)
					continue;
				vdText text = new vdText();
				text.SetUnRegisterDocument(doc);
				text.setDocumentDefaults();
				text.TextString = string.Format("{0} = {1} {2}", m[0]["MSRMNTDescr"], ilLIB.Double2Str(m[0]["MSRMNTValue"], ""), m[0]["MSRMNTUnit"]).TrimEnd();
				text.Height = height;
				text.InsertionPoint = new gPoint(pt.x, pt.y);
				doc.Model.Entities.AddItem(text);
				pt = new gPoint(pt.x, pt.y - 1.5 * height);
			}
		}

		/// <summary>
		/// Sums the column over the rows whose MSRMNTGID is a measurement shown in the shown sheet
		/// and tells the sum.
		/// </summary>
		public void SumVisibleMeasurements(DataTable tbl, string column)
		{
			HashSet<Guid> visible = new HashSet<Guid>(VisibleMeasurements(CurDoc));
			double sum = 0;
			int count = 0;
			foreach (DataRow r in tbl.Rows)
				if (r["MSRMNTGID"] is Guid && visible.Contains((Guid)r["MSRMNTGID"]) && r[column] is double)
				{
					sum += (double)r[column];
					count++;
				}
			ilLIB.MsgBox(string.Format("{0} visible measurements, sum {1}", count, ilLIB.Double2Str(sum, "")));
		}

		private static IEnumerable<Guid> VisibleMeasurements(vdDocument doc)
		{
			if (doc == null)
				yield break;
			foreach (vdLayer l in doc.Layers)
			{
				Guid id;
				vdXProperty p = l.XProperties.FindName(MsrmntGIDProp);
				if (p != null && !l.Frozen && Guid.TryParse(p.Value as string, out id))
					yield return id;
			}
		}

		private static vdLayer MeasurementLayer(vdDocument doc, Guid id)
		{
			Guid g;
			foreach (vdLayer l in doc.Layers)
			{
				vdXProperty p = l.XProperties.FindName(MsrmntGIDProp);
				if (p != null && Guid.TryParse(p.Value as string, out g) && g == id)
					return l;
			}
			return null;
		}
	}
}
