using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using exnLib;
using exnMsrmnts2d;
using exnProject;
using HostServices;
using ILStandardLIB;
using VectorDraw.Professional.vdObjects;

namespace bririzoDrawings
{
	/// <summary>Why a sheet could not be given for edit.</summary>
	public enum SheetOpRes
	{
		NoError,
		SheetNotFound,
		SheetIsLocked,
		DrawingNotFound,
	}

	/// <summary>A sheet given for edit: its document (null for measurements without a sheet) or why it is not.</summary>
	public class SheetOperationRes
	{
		public SheetOpRes SheetOpRes { get; set; }
		public vdDocument Document { get; set; }

		public string GetSheetOpResMsg()
		{
			return ilStandardLIB.RsrcMngr.GetStrRsrc(SheetOpRes.ToString());
		}
	}

	/// <summary>
	/// The sheets of a list of measurements, taken once for a job on all of them: a sheet open in the
	/// sheet area gives its document, any other is read from its drawing file and written back when
	/// the job ends (UnlockSheets). A sheet whose drawing objects may not be edited is refused.
	/// </summary>
	public class SheetsOperations
	{
		private readonly IProjectDomainExt m_Proj;
		private readonly Dictionary<Guid, SheetOperationRes> m_Sheets = new Dictionary<Guid, SheetOperationRes>();
		private readonly List<vdDocument> m_Opened = new List<vdDocument>();

		public SheetsOperations(IProjectDomainExt proj, List<MsrmntActionInfo> msrmnts)
		{
			m_Proj = proj;
			foreach (MsrmntActionInfo m in msrmnts)
				if (!m_Sheets.ContainsKey(m.SheetId))
					m_Sheets[m.SheetId] = LoadSheet(m.SheetId);
		}

		public SheetOperationRes GetEditableSheet(Guid sheetId)
		{
			SheetOperationRes res;
			if (!m_Sheets.TryGetValue(sheetId, out res))
				m_Sheets[sheetId] = res = LoadSheet(sheetId);
			return res;
		}

		/// <summary>Writes back the drawings read from file for the job and lets them go.</summary>
		public void UnlockSheets()
		{
			foreach (vdDocument doc in m_Opened)
				doc.SaveAs(doc.FileName);
			m_Opened.Clear();
			m_Sheets.Clear();
		}

		private SheetOperationRes LoadSheet(Guid sheetId)
		{
			SheetOperationRes res = new SheetOperationRes();
			if (sheetId == Guid.Empty)
				return res;
			DataRow[] s = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetId));
			if (s.Length != 1)
			{
				res.SheetOpRes = SheetOpRes.SheetNotFound;
				return res;
			}
			Guid drawingGID = s[0]["DRNGDrawingGID"] is Guid ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty;
			if (m_Proj.Services.GetObjectMode(DataItem.DrawingObject, m_Proj.Services.DocCode(m_Proj.ProjGID, drawingGID, sheetId)) != ObjectUseMode.ForEdit)
			{
				res.SheetOpRes = SheetOpRes.SheetIsLocked;
				return res;
			}
			ProjectDomain pd = m_Proj as ProjectDomain;
			string folder = pd == null || pd.FileName == null ? Environment.CurrentDirectory : Path.GetDirectoryName(pd.FileName);
			string file = Path.GetFullPath(Path.Combine(folder, s[0]["SheetFile"] as string ?? ""));
			if (m_Proj.ProjUI != null)
				foreach (vdDocument open in m_Proj.ProjUI.GetOpenSheets(DrawingOperationMode.Measurements, true))
					if (open.FileName != null && string.Equals(Path.GetFullPath(open.FileName), file, StringComparison.OrdinalIgnoreCase))
						res.Document = open;
			if (res.Document == null)
			{
				vdDocument doc = new vdDocument();
				if (!File.Exists(file) || !doc.Open(file))
				{
					res.SheetOpRes = SheetOpRes.DrawingNotFound;
					return res;
				}
				m_Opened.Add(doc);
				res.Document = doc;
			}
			return res;
		}
	}
}
