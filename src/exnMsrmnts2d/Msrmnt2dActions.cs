using System;
using System.Collections.Generic;
using System.Data;
using exnLib;
using exnMsrmntsBaseUI;
using exnProject;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>The params of a measurement action: the measurement (Msrmnt2d or MsrmntActionState) and the list it goes in.</summary>
	public class MsrmntActionParams
	{
		public object Info { get; set; }
		public IActionsList ParentActionsList { get; set; }
	}

	/// <summary>A measurement named by its id, in a sheet document, for an action taken before it is loaded.</summary>
	public class MsrmntActionState
	{
		public MsrmntActionState(IProjectDomainExt proj, Guid msrmntId, vdDocument doc, Type msrmntType)
		{
			Proj = proj;
			MsrmntId = msrmntId;
			Doc = doc;
			MsrmntType = msrmntType;
		}

		public IProjectDomainExt Proj { get; private set; }
		public Guid MsrmntId { get; private set; }
		public vdDocument Doc { get; private set; }
		public Type MsrmntType { get; private set; }
	}

	/// <summary>
	/// An undoable change of one measurement: it keeps, when created, the measurement's stored
	/// rows (measurement, work-item links, instances and their links) and copies of the figures on
	/// its layer, and the layer. Undo puts them back (the layer too, where it was removed) and writes
	/// the project; a measurement that was not stored yet is deleted with its figures and layer.
	/// </summary>
	public abstract class Msrmnt2dAction : IAction
	{
		private static readonly string[] m_Tables = { ProjectDomain.TblMsrmnts2d, ProjectDomain.TblMeasurementWPs,
			ProjectDomain.TblMeasurementInstances, ProjectDomain.TblMeasurementInstancesWPs };
		private readonly ProjectDomain m_Proj;
		private readonly Guid m_MsrmntId;
		private readonly vdDocument m_Doc;
		private readonly List<DataRow[]> m_Rows = new List<DataRow[]>();
		private readonly List<vdFigure> m_Figures = new List<vdFigure>();
		private readonly vdLayer m_Layer;

		protected Msrmnt2dAction(MsrmntActionParams prms)
		{
			Actions = prms.ParentActionsList;
			Msrmnt2d m = prms.Info as Msrmnt2d;
			MsrmntActionState s = prms.Info as MsrmntActionState;
			if (m != null)
			{
				m_Proj = (ProjectDomain)m.Proj;
				m_MsrmntId = m.MSRMNTGID;
				m_Doc = m.MsrmntDocCtrl != null ? m.MsrmntDocCtrl.vdDoc : m.MSRMNTLayer == null ? null : m.MSRMNTLayer.Document;
			}
			else
			{
				m_Proj = (ProjectDomain)s.Proj;
				m_MsrmntId = s.MsrmntId;
				m_Doc = s.Doc;
			}
			foreach (string t in m_Tables)
			{
				DataTable copy = m_Proj.Data.Tables[t].Clone();
				foreach (DataRow r in m_Proj.Data.Tables[t].Select(Filter))
					copy.ImportRow(r);
				m_Rows.Add(copy.Select());
			}
			vdLayer l = m_Layer = Layer;
			if (l != null)
				foreach (vdFigure f in l.GetReferenceObjects())
					m_Figures.Add((vdFigure)f.Clone(m_Doc));
		}

		public IActionsList Actions { get; private set; }

		private string Filter
		{
			get { return string.Format("MSRMNTGID = '{0}'", m_MsrmntId); }
		}

		private vdLayer Layer
		{
			get
			{
				if (m_Doc != null)
					foreach (vdLayer l in m_Doc.Layers)
						if (Msrmnt2d.LayerMeasurementGID(l) == m_MsrmntId)
							return l;
				return null;
			}
		}

		public void Undo()
		{
			for (int i = 0; i < m_Tables.Length; i++)
			{
				DataTable t = m_Proj.Data.Tables[m_Tables[i]];
				foreach (DataRow r in t.Select(Filter))
					t.Rows.Remove(r);
				foreach (DataRow r in m_Rows[i])
					t.ImportRow(r);
			}
			vdLayer l = Layer;
			if (l == null && m_Layer != null)
				m_Doc.Layers.Add(l = m_Layer);
			if (l != null)
			{
				m_Doc.FreezeModifyEvents.Push(true);
				try
				{
					foreach (vdFigure f in l.GetReferenceObjects())
						f.Deleted = true;
					m_Doc.ClearEraseItems();
					foreach (vdFigure f in m_Figures)
						m_Doc.Model.Entities.AddItem((vdFigure)f.Clone(m_Doc));
					if (m_Layer == null)
					{
						if (m_Doc.ActiveLayer == l)
							m_Doc.ActiveLayer = m_Doc.Layer0();
						m_Doc.Layers.Remove(l);
					}
				}
				finally
				{
					m_Doc.FreezeModifyEvents.Pop();
				}
				m_Doc.Redraw(true);
			}
			m_Proj.Save();
			m_Proj.NotifyMeasurementsChanged(m_MsrmntId);
		}
	}

	/// <summary>A new measurement measured in the drawing (undo removes it).</summary>
	public class Msrmnt2dNewAction : Msrmnt2dAction
	{
		public Msrmnt2dNewAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>A new instance (+/-) of a measurement measured in the drawing.</summary>
	public class Msrmnt2dContinueAction : Msrmnt2dAction
	{
		public Msrmnt2dContinueAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>The measurement's data edited in its dialog.</summary>
	public class Msrmnt2dEditAction : Msrmnt2dAction
	{
		public Msrmnt2dEditAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>A figure of the measurement changed in the drawing (moved, a node added ...).</summary>
	public class Msrmnt2dEditFigureAction : Msrmnt2dAction
	{
		public Msrmnt2dEditFigureAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>Figures of the measurement deleted.</summary>
	public class MsrmntDeleteFiguresAction : Msrmnt2dAction
	{
		public MsrmntDeleteFiguresAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>Figures of the measurement duplicated.</summary>
	public class Msrmnt2dDuplicateFiguresAction : Msrmnt2dAction
	{
		public Msrmnt2dDuplicateFiguresAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>The figure data (nodes, parameters, line segments) of a figure edited.</summary>
	public class Msrmnt2dEditFigureDataAction : Msrmnt2dAction
	{
		public Msrmnt2dEditFigureDataAction(MsrmntActionParams prms) : base(prms)
		{
		}
	}

	/// <summary>
	/// The work items of the measurement assigned anew. It is made once the assignment is
	/// confirmed and is saved by Save(MsrmntSaveParams), so it records itself in its list at once.
	/// </summary>
	public class Msrmnt2dEditWBSAction : Msrmnt2dAction
	{
		public Msrmnt2dEditWBSAction(MsrmntActionParams prms) : base(prms)
		{
			if (Actions != null)
				Actions.Add(this, null);
		}
	}
}
