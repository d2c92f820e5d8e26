/*
 * Defines the messages that travel through the notification system. Every message carries a
 * project id, a Data payload and a RetData slot. A receiver can fill RetData when the message asks
 * for something back. Each concrete class adds a code from its own enum, which names the event.
 * The classes differ mainly in which enum they carry and in how their Code can be set.
 */
using System;

namespace ILVSLib
{
	public interface INotificationMessage
	{
		/// <summary>What a client answers to a message that asks for data.</summary>
		object RetData { get; set; }
	}

	public enum ProjectViewNotificationCode
	{
		RefreshViews, RefreshViewsData, RefreshPage, UpdateRepositoryItems, LookupSourceChanged, WBSItemsIsValid,
		SheetsAdded, FocusNode, FocusedNodeChanged, SetMeasurementVisibility, GetSelectedData,
		MeasurementSelectionExpand, EditMeasurement, aboutToBeRpldByDsgnbleCtrl, DsgnbleCtrlWasRemoved,
		SkipFocusTree_Start_FocusTextTreeCtrl, SkipFocusTree_End_FocusTextTreeCtrl
	}

	public enum ProjectDomainNotificationCode
	{
		DataHasChanged, ProjectUpdated, Measurements2dDisableCommands, ReanalyzeMeasurements
	}

	public enum DrawingNotificationCode
	{
		SheetsParamsNeedUpdate, FigureHighLight
	}

	public enum ApplicationNotificationCode
	{
		ExportedMeasurements
	}

	/// <summary>
	/// Holds what all four message kinds share. Data goes out to receivers, and RetData is the one
	/// slot a receiver can write an answer into.
	/// </summary>
	public abstract class NotificationMessage : INotificationMessage
	{
		public Guid ProjId { get; set; }
		public object Data { get; set; }
		public object RetData { get; set; }
	}

	/// <summary>To the project's views (trees, panels, open sheets).</summary>
	public class ProjectViewNotificationMessage : NotificationMessage
	{
		public ProjectViewNotificationMessage(ProjectViewNotificationCode code, Guid projGID, object data)
		{
			Code = code;
			ProjId = projGID;
			Data = data;
		}

		/// <summary>
		/// This property is read-only, so the constructor fixes the code and a view message cannot
		/// be given another code once it is built.
		/// </summary>
		public ProjectViewNotificationCode Code { get; }
	}

	/// <summary>About the project's data.</summary>
	public class ProjectDomainNotificationMessage : NotificationMessage
	{
		public ProjectDomainNotificationMessage(ProjectDomainNotificationCode code, Guid projGID, object data)
		{
			Code = code;
			ProjId = projGID;
			Data = data;
		}

		public ProjectDomainNotificationCode Code { get; }
	}

	/// <summary>About a sheet's drawing.</summary>
	public class SheetNotificationMessage : NotificationMessage
	{
		/// <summary>
		/// This is the only message with a parameterless constructor. With it, Code, ProjId and
		/// Data are set through their setters afterwards, so Code is the one setter here that is
		/// not get-only.
		/// </summary>
		public SheetNotificationMessage()
		{
		}

		public SheetNotificationMessage(DrawingNotificationCode code, Guid projGID, object data)
		{
			Code = code;
			ProjId = projGID;
			Data = data;
		}

		public DrawingNotificationCode Code { get; set; }
		/// <summary>
		/// SheetSpec exists only on sheet messages, and no constructor sets it, so it stays null
		/// unless a sender assigns it.
		/// </summary>
		public object SheetSpec { get; set; }
	}

	/// <summary>To the application itself.</summary>
	public class ApplicationNotificationMessage : NotificationMessage
	{
		/// <summary>
		/// The constructor takes no project id, so ProjId keeps its default of Guid.Empty on every
		/// application message.
		/// </summary>
		public ApplicationNotificationMessage(ApplicationNotificationCode code, object data)
		{
			Code = code;
			Data = data;
		}

		public ApplicationNotificationCode Code { get; }
	}
}
