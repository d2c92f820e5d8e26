using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using exnLib;
using exnMediatorLib;
using exnMsrmnts2d;
using exnProject;
using HostServices;
using VectorDraw.Professional.vdObjects;

namespace exnMsrmntsBaseUI
{
	/// <summary>
	/// The application's UI of an open project: the main window's panels (a tab control) and its
	/// sheet area (a tab control with one page per open sheet), the active measurement module and
	/// the state the panels ask for.
	/// </summary>
	public class ProjectUI : IProjectUI
	{
		private readonly ProjectDomain m_Proj;
		private readonly MediatorBase m_Mediator;
		private readonly TabControl m_Panels;
		private readonly TabControl m_Sheets;

		public ProjectUI(ProjectDomain proj, MediatorBase mediator, TabControl panels, TabControl sheets)
		{
			m_Proj = proj;
			m_Mediator = mediator;
			m_Panels = panels;
			m_Sheets = sheets;
			ActiveModule = new Msrmnts2dModule(proj);
			m_Sheets.SelectedIndexChanged += Sheets_SelectedIndexChanged;
		}

		public IProjectDomainExt Proj
		{
			get { return m_Proj; }
		}

		/// <summary>The module of the sheet area: the 2-D measurements.</summary>
		public object ActiveModule { get; private set; }

		/// <summary>True while the host builds the project's panels.</summary>
		public bool OpeningProject { get; set; }

		/// <summary>True while a measuring or drawing job runs in one of the open sheets.</summary>
		public bool IsDrawing
		{
			get
			{
				foreach (TabPage p in m_Sheets.TabPages)
					if (((OpenSheetInfo)p.Tag).OperationMode.InMeasurement)
						return true;
				return false;
			}
		}

		/// <summary>Whether the control lies on the main window's selected panel.</summary>
		public bool IsOnActivePanel(Control ctrl)
		{
			for (Control c = ctrl; c != null; c = c.Parent)
				if (c == m_Panels.SelectedTab)
					return true;
			return false;
		}

		/// <summary>
		/// A drawn measurement is locked when its sheet's drawing objects may not be edited (a
		/// read-only sheet); a measurement without a sheet never is.
		/// </summary>
		public bool MeasurementIsLocked(Guid msrmntId)
		{
			DataRow[] m = m_Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", msrmntId));
			Guid sheetGID = m.Length == 1 && m[0]["MSRMNTDRNGGID"] is Guid ? (Guid)m[0]["MSRMNTDRNGGID"] : Guid.Empty;
			if (sheetGID == Guid.Empty)
				return false;
			DataRow[] s = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID));
			if (s.Length != 1)
				return true;
			Guid drawingGID = s[0]["DRNGDrawingGID"] is Guid ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty;
			return m_Proj.Services.GetObjectMode(DataItem.DrawingObject,
				m_Proj.Services.DocCode(m_Proj.ProjGID, drawingGID, sheetGID)) != ObjectUseMode.ForEdit;
		}

		/// <summary>
		/// The documents of the open sheets: for a reading operation all of them, otherwise those not
		/// opened read-only; the shown sheet only when includeCurrent is set.
		/// </summary>
		public List<vdDocument> GetOpenSheets(DrawingOperationMode mode, bool includeCurrent)
		{
			List<vdDocument> docs = new List<vdDocument>();
			foreach (TabPage p in m_Sheets.TabPages)
			{
				DocCtrl dc = ((OpenSheetInfo)p.Tag).DocCtrl;
				if (!includeCurrent && p == m_Sheets.SelectedTab)
					continue;
				if (mode == DrawingOperationMode.ExecuteOperationInDocumentRead || !dc.FrmIsReadOnly)
					docs.Add(dc.vdDoc);
			}
			return docs;
		}

		/// <summary>
		/// Shows a sheet: an open one is brought to the front (AlreadyOpen); otherwise its drawing
		/// file (Sheets.SheetFile, relative to the project file) is opened in a new DocCtrl page,
		/// whose operation mode the module gives for EXTRACTMTRLS0 (OpenedOk). Failed for an
		/// unknown sheet or a drawing that can't be read.
		/// </summary>
		public OpeningSheetResult OpenSheet(string sheetGID, bool readOnly, DrawingOperationMode mode)
		{
			Guid gid;
			if (!Guid.TryParse(sheetGID, out gid))
				return OpeningSheetResult.Failed;
			foreach (TabPage p in m_Sheets.TabPages)
				if (((OpenSheetInfo)p.Tag).SheetGID == gid)
				{
					m_Sheets.SelectedTab = p;
					ShowCurrent();
					return OpeningSheetResult.AlreadyOpen;
				}
			DataRow[] s = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", gid));
			if (s.Length != 1)
				return OpeningSheetResult.Failed;
			string folder = m_Proj.FileName == null ? Environment.CurrentDirectory : Path.GetDirectoryName(m_Proj.FileName);
			string file = Path.Combine(folder, s[0]["SheetFile"] as string ?? "");
			DocCtrl docCtrl;
			try
			{
				// A sheet opened for reading only is not edited.
				docCtrl = new DocCtrl(m_Proj, gid, file, readOnly || mode == DrawingOperationMode.ExecuteOperationInDocumentRead);
			}
			catch (ArgumentException ex)
			{
				ILVSLib.ilLIB.MsgBox(ex.Message);
				return OpeningSheetResult.Failed;
			}
			docCtrl.Dock = DockStyle.Fill;
			TabPage page = new TabPage(s[0]["SheetTitle"] as string ?? "");
			page.Controls.Add(docCtrl);
			OperationModeBase om = (OperationModeBase)m_Mediator.Exec(ProjMdtrActions.EXTRACTMTRLS0, docCtrl);
			docCtrl.SetButtons();
			page.Tag = new OpenSheetInfo { SheetGID = gid, DocCtrl = docCtrl, OperationMode = om };
			m_Sheets.TabPages.Add(page);
			m_Sheets.SelectedTab = page;
			// The control has the page's size now: the whole drawing is shown.
			docCtrl.DocDraw(true);
			ShowCurrent();
			return OpeningSheetResult.OpenedOk;
		}

		private void Sheets_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowCurrent();
		}

		private void ShowCurrent()
		{
			OpenSheetInfo info = m_Sheets.SelectedTab == null ? null : m_Sheets.SelectedTab.Tag as OpenSheetInfo;
			if (info == null)
				MsrmntsBaseUIIntfc.SetCurDoc(null, null);
			else
				MsrmntsBaseUIIntfc.SetCurDoc(info.DocCtrl, info.OperationMode);
		}

		private class OpenSheetInfo
		{
			public Guid SheetGID;
			public DocCtrl DocCtrl;
			public OperationModeBase OperationMode;
		}
	}
}
