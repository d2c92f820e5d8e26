using System;
using System.Collections.Generic;
using exnLib;
using VectorDraw.Professional.vdObjects;

namespace exnProject
{
	public partial class ProjectDomain
	{
		// The projects opened in this run, by ProjGID.
		private static readonly Dictionary<Guid, ProjectDomain> m_Opened = new Dictionary<Guid, ProjectDomain>();

		/// <summary>The application's UI of the project (set by the host when it shows the project).</summary>
		public IProjectUI ProjUI { get; set; }

		public ProjectDrawingsManagement ProjectDrawingsManagement
		{
			get { return new ProjectDrawingsManagement(this); }
		}

		/// <summary>The properties of a drawing of an opened project, read from the main drawing of its sheet.</summary>
		public static IDrawingProperties GetDrawingProperties(Guid projGID, string drawingGID)
		{
			vdDocument doc = new vdDocument();
			ProjectDomain proj;
			if (m_Opened.TryGetValue(projGID, out proj))
				proj.ProjectDrawingsManagement.GetMainDrawing(doc, drawingGID, false);
			return doc.DrawingPropsOfSheet(proj);
		}
	}
}
