using System;
using exnLib;
using exnMediatorLib;
using HostServices;

namespace exnMsrmntsBaseUI
{
	/// <summary>
	/// The base of a measurement module's interface to the mediator: it registers with the mediator,
	/// which hands it the actions the project does not answer, and it opens sheets through the
	/// project's UI. The open sheet's controls are kept here for the panels.
	/// </summary>
	public class MsrmntsBaseUIIntfc
	{
		protected MediatorBase m_Mediator;
		protected IProjectDomainExt m_Proj;

		public MsrmntsBaseUIIntfc(MediatorBase mediatorBase, IProjectDomainExt proj)
		{
			m_Mediator = mediatorBase;
			m_Proj = proj;
			m_Mediator.Register(this);
		}

		/// <summary>The module's answer to a mediator action, or null when it does not handle it.</summary>
		public virtual object IntfcExec(ProjMdtrActions actionId, object prms)
		{
			return null;
		}

		/// <summary>The sheet shown in the sheet area (null when none is open).</summary>
		public static DocCtrl CurDocCtrl { get; private set; }

		/// <summary>The operation mode that runs the shown sheet's toolbar (null when none is open).</summary>
		public static OperationModeBase CurOperationModeBase { get; private set; }

		/// <summary>Raised when another sheet is shown, or the last one is closed.</summary>
		public static event EventHandler CurDocChanged;

		/// <summary>Sets the shown sheet (the project UI calls it when the sheet area changes page).</summary>
		public static void SetCurDoc(DocCtrl docCtrl, OperationModeBase operationMode)
		{
			if (docCtrl == CurDocCtrl && operationMode == CurOperationModeBase)
				return;
			CurDocCtrl = docCtrl;
			CurOperationModeBase = operationMode;
			if (CurDocChanged != null)
				CurDocChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the sheet in the project's sheet area: the page of an open sheet is brought to the
		/// front, otherwise its drawing is opened (read-only when readOnly is set).
		/// </summary>
		public static OpeningSheetResult OpenSheet(IProjectDomainExt proj, string sheetGID, bool readOnly, DrawingOperationMode mode)
		{
			ProjectUI ui = proj.ProjUI as ProjectUI;
			if (ui == null)
				return OpeningSheetResult.Failed;
			return ui.OpenSheet(sheetGID, readOnly, mode);
		}
	}
}
