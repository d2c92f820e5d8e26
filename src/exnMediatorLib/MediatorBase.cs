using System;
using System.Collections.Generic;
using exnLib;
using exnMsrmntsBaseUI;
using exnProject;
using ILVSLib;
using ILVSLib.Notifications;

namespace exnMediatorLib
{
	/// <summary>
	/// The application's mediator for one project: the project answers its own data actions and
	/// hands the others on to it (ProjectDomain.MdtrHandler); here they go to the application's
	/// dialogs or to the module interfaces that registered (the first answer that is not null).
	/// It also tells the views when the project's measurements change.
	/// </summary>
	public class MediatorBase
	{
		private readonly ProjectDomain m_Proj;
		private readonly List<MsrmntsBaseUIIntfc> m_Modules = new List<MsrmntsBaseUIIntfc>();

		public MediatorBase(ProjectDomain proj)
		{
			m_Proj = proj;
			m_Proj.MdtrHandler = HandOn;
			m_Proj.MeasurementsChanged += Proj_MeasurementsChanged;
		}

		/// <summary>Called by each module interface when it is created.</summary>
		public void Register(MsrmntsBaseUIIntfc module)
		{
			if (!m_Modules.Contains(module))
				m_Modules.Add(module);
		}

		/// <summary>Runs an action: the project answers it or hands it on.</summary>
		public object Exec(ProjMdtrActions action, object prms, bool b = false)
		{
			return m_Proj.MdtrExec(action, prms, b);
		}

		private object HandOn(ProjMdtrActions action, object prms, bool b)
		{
			if (action == ProjMdtrActions.WBSSelectDialog)
				return WBSSelectFrm.Select(m_Proj, (WBSSelectionPrms)prms);
			foreach (MsrmntsBaseUIIntfc module in m_Modules.ToArray())
			{
				object res = module.IntfcExec(action, prms);
				if (res != null)
					return res;
			}
			return null;
		}

		/// <summary>A measurement was saved or deleted: the project's views (the 2-D trees and the work items) rebuild.</summary>
		private void Proj_MeasurementsChanged(object sender, Guid msrmntGID)
		{
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.RefreshViews,
				m_Proj.ProjGID, new pncRefreshViewsInfo(true)));
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.WBSItemsIsValid,
				m_Proj.ProjGID, null));
		}
	}
}
