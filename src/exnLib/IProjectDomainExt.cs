using System;
using System.Data;

namespace exnLib
{
	/// <summary>
	/// The project as the module sees it: its ids, its tables and the mediator call.
	/// </summary>
	public interface IProjectDomain
	{
		/// <summary>A value of ProjectType (or enProjectType, the same numbers).</summary>
		int ProjType { get; }
	}

	public interface IProjectDomainExt : IProjectDomain
	{
		Guid ProjGID { get; }
		/// <summary>Id of the running operation (one per opened project).</summary>
		Guid OperationId { get; }
		/// <summary>Owner of the measurements made in this project (the project itself).</summary>
		Guid MSRMNTOwnerGID { get; }
		/// <summary>Work items and groups: WPGID, ObjParentGID, ObjType, ObjPos, WPCode, WPDescr, WPUnit, WPPrice ...</summary>
		DataTable WBS { get; }
		/// <summary>Sheets: SheetGID, SheetTitle, DRNGDrawingGID, SheetFile ...</summary>
		DataTable Sheets { get; }
		/// <summary>Measurement categories: MCGID, MCDescr.</summary>
		DataTable Categories { get; }
		ProjectServices Services { get; }
		/// <summary>The application's UI of the project: its panels, open sheets and active module.</summary>
		IProjectUI ProjUI { get; }
		ProjectDrawingsManagement ProjectDrawingsManagement { get; }
		/// <summary>One row per sheet with its drawing: SheetGID, DRNGDrawingGID, DRNGTitle.</summary>
		DataTable GetDrawings();
		/// <summary>
		/// Runs a mediator action. The project's own data actions (measurement links, hyperlinks)
		/// are answered by the project; the others are handed on to the mediator.
		/// </summary>
		object MdtrExec(ProjMdtrActions action, object prms, bool b = false);
	}

	public enum ProjMdtrActions
	{
		EXTRACTMTRLS0,
		FILLMEASURETREE,
		FILLWBSTREE,
		FILLMUMWBSTREE,
		/// <summary>Work-item selection dialog; prms WBSSelectionPrms, returns the chosen WPGID as a string.</summary>
		WBSSelectDialog,
		/// <summary>prms measurement Guid; returns the hyperlink string ("" when none).</summary>
		GetMeasurementHyperlink,
		/// <summary>prms HyperlinkPrms(measurement Guid, uri).</summary>
		SetMeasurementHyperlink,
		/// <summary>prms work item Guid; returns the hyperlink string ("" when none).</summary>
		GetWBSItemHyperlink,
		/// <summary>prms HyperlinkPrms(work item Guid, uri).</summary>
		SetWBSItemHyperlink,
		/// <summary>Returns the measurement-to-work-item links: WPGID, MSRMNTGID, Value, Func, ...</summary>
		GetMsrmntWPs,
	}

	/// <summary>Project types (IProjectDomain.ProjType).</summary>
	public enum ProjectType
	{
		Relative = 0,
		Absolute = 1,
	}

	/// <summary>Project types as bytes, the numbers of ProjectType and the monitoring project.</summary>
	public enum enProjectType : byte
	{
		Relative = 0,
		Absolute = 1,
		BuildingEleMonitoring = 2,
	}

	public enum MeasurementOpMode
	{
		New,
		Edit,
		FlyMeasureCreate,
		FlyMeasureInstanceCreate,
	}

	/// <summary>The line settings of a measurement that decide whether it has to be recalculated.</summary>
	public interface IMsrmnt2dInputParams
	{
		int LinePosition { get; }
		double LineWidth { get; }
	}
}
