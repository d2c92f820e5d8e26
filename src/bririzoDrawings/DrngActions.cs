using System;
using exnLib;
using exnMsrmntsBaseUI;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace bririzoDrawings
{
	/// <summary>The params of an undoable change of a drawing figure that belongs to no measurement.</summary>
	public class DrngActionParams
	{
		public IActionsList ParentActionsList { get; set; }
		public IProjectDomainExt Proj { get; set; }
		public vdFigure Fig { get; set; }
		/// <summary>The sheet whose document holds the figure.</summary>
		public Guid DocId { get; set; }
	}

	/// <summary>A figure deleted from a sheet: undo puts it back in the document's model.</summary>
	public class DrngDeleteFigureAction : IAction
	{
		private readonly vdFigure m_Fig;
		private readonly vdDocument m_Doc;

		public DrngDeleteFigureAction(DrngActionParams prms)
		{
			Actions = prms.ParentActionsList;
			m_Fig = prms.Fig;
			m_Doc = prms.Fig.Document;
		}

		public IActionsList Actions { get; private set; }

		public void Undo()
		{
			m_Fig.Deleted = false;
			if (m_Doc.Model.Entities.IndexOf(m_Fig) < 0)
				m_Doc.Model.Entities.AddItem(m_Fig);
			m_Doc.Redraw(true);
		}
	}

	/// <summary>A copy of a figure placed on a sheet: undo deletes it.</summary>
	public class DrngDuplicateFigureAction : IAction
	{
		private readonly vdFigure m_Fig;

		public DrngDuplicateFigureAction(DrngActionParams prms)
		{
			Actions = prms.ParentActionsList;
			m_Fig = prms.Fig;
		}

		public IActionsList Actions { get; private set; }

		public void Undo()
		{
			vdDocument doc = m_Fig.Document;
			m_Fig.Deleted = true;
			doc.ClearEraseItems();
			doc.Redraw(true);
		}
	}
}

// Imported by MsrmntFigData.cs, which uses no type from it.
namespace bririzoDrawings.UI
{
}
