using System;
using System.Collections.Generic;
using System.Windows.Forms;
using HostServices;
using VectorDraw.Professional.vdObjects;

namespace exnLib
{
	/// <summary>The application's UI of an open project, as the module's panels ask it.</summary>
	public interface IProjectUI
	{
		/// <summary>The project shown.</summary>
		IProjectDomainExt Proj { get; }
		/// <summary>The measurement module of the sheet area (an IProjectModuleMsrmnts2dUI for 2-D sheets).</summary>
		object ActiveModule { get; }
		/// <summary>True while a measuring or drawing job runs in an open sheet.</summary>
		bool IsDrawing { get; }
		/// <summary>True while the project and its panels are being opened.</summary>
		bool OpeningProject { get; }
		/// <summary>Whether the control lies on the panel the user works in.</summary>
		bool IsOnActivePanel(Control ctrl);
		/// <summary>Whether the measurement may not be changed now (its sheet is locked or read-only).</summary>
		bool MeasurementIsLocked(Guid msrmntId);
		/// <summary>The documents of the open sheets usable for the mode, the shown one only with includeCurrent.</summary>
		List<vdDocument> GetOpenSheets(DrawingOperationMode mode, bool includeCurrent);
	}

	/// <summary>What opening a sheet in the sheet area came to.</summary>
	public enum OpeningSheetResult
	{
		/// <summary>The sheet's drawing was opened in a new page.</summary>
		OpenedOk,
		/// <summary>The sheet was open already; its page was brought to the front.</summary>
		AlreadyOpen,
		/// <summary>The shown sheet was saved and the sheet reopened from its file.</summary>
		Saved,
		Failed,
	}

	/// <summary>The project panels of the main window (the names under which they keep their layouts).</summary>
	public enum ProjectPanel
	{
		WorkItems,
		MuM,
		Measurements2dTree,
	}

	/// <summary>Data of ProjectViewNotificationCode.RefreshViews(Data): which views are to refresh.</summary>
	public class pncRefreshViewsInfo
	{
		public pncRefreshViewsInfo(bool is2d)
		{
			Is2d = is2d;
		}

		/// <summary>The 2-D measurement views.</summary>
		public bool Is2d { get; private set; }
	}

	/// <summary>Data of ProjectViewNotificationCode.FocusNode: the node (measurement) to focus.</summary>
	public class pncFocusNodeInfo
	{
		public pncFocusNodeInfo(Guid focusToNodeId)
		{
			FocusToNodeId = focusToNodeId;
		}

		public Guid FocusToNodeId { get; private set; }
	}

	/// <summary>What the application's edition offers.</summary>
	public class AppSpecFlags
	{
		/// <summary>Work items and measurements carry hyperlinks (kept by the project).</summary>
		public bool WBSHyperlinkAvailable { get; set; } = true;
		/// <summary>The factor of drawn measurements is not shown in the measurement dialog.</summary>
		public bool HideMeasurementFactor { get; set; }
	}

	public static class AppSpec
	{
		private static readonly AppSpecFlags m_Flags = new AppSpecFlags();

		public static AppSpecFlags Flags { get { return m_Flags; } }
	}
}
