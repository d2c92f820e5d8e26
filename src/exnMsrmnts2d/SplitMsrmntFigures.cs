// Plain stand-in for the application's figure-splitting subsystem: every open polyline of a
// measurement that has more than one side is replaced by one figure per side (same layer,
// instance and figure data, the values of its own nodes or side), so each side can be edited,
// moved or deleted on its own. The measured length stays the same; the measurement is
// recalculated as one undo step.
using System;
using System.Collections.Generic;
using System.Linq;
using exnLib;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	public class SplitMsrmntFigures
	{
		private readonly IProjectDomainExt m_Proj;
		private readonly DocCtrl m_DocCtrl;
		private readonly Guid m_MsrmntId;

		public SplitMsrmntFigures(IProjectDomainExt proj, DocCtrl docCtrl, Guid msrmntId)
		{
			m_Proj = proj;
			m_DocCtrl = docCtrl;
			m_MsrmntId = msrmntId;
		}

		public void Execute()
		{
			vdDocument doc = m_DocCtrl.vdDoc;
			vdLayer layer = doc.Layers.FirstOrDefault(l => Msrmnt2d.LayerMeasurementGID(l) == m_MsrmntId);
			Msrmnt2d msrmnt = layer == null ? null : MsrmntBase.GetMeasurement(m_Proj, layer, m_Proj.OperationId) as Msrmnt2d;
			if (msrmnt == null)
				return;
			List<vdPolyline> plines = layer.GetReferenceObjects().OfType<vdPolyline>()
				.Where(p => !p.IsClosed && p.VertexList.Count > 2 && Msrmnt2d.FigInstance(p) > 0 && !AlcMultiline.FigIsAux(p)).ToList();
			if (plines.Count == 0)
				return;
			IAction act = new Msrmnt2dEditFigureAction(new MsrmntActionParams { Info = msrmnt, ParentActionsList = m_DocCtrl.m_ActionsList });
			foreach (vdPolyline pl in plines)
			{
				// Values a node (Height=h1/h2/...) or a side (Length=l1/l2/...): each part keeps its own.
				string data = pl.GetXPropStr("FigData");
				string name = data.Split('=')[0];
				string[] values = ILVSLib.ilLIB.ReadToken(name, data, ";").Split('/');
				for (int i = 0; i + 1 < pl.VertexList.Count; i++)
				{
					vdPolyline part = (vdPolyline)pl.Clone(doc);
					Vertexes v = new Vertexes();
					v.Add(pl.VertexList[i].VertexPoint, pl.VertexList[i].Bulge);
					v.Add(pl.VertexList[i + 1].VertexPoint, 0);
					part.VertexList = v;
					if (values.Length == pl.VertexList.Count)
						part.SetXProp("FigData", name + "=" + values[i] + "/" + values[i + 1]);
					else if (values.Length == pl.VertexList.Count - 1)
						part.SetXProp("FigData", name + "=" + values[i]);
					doc.Model.Entities.AddItem(part);
					AlcMultilineAction.DoExpand(m_Proj, msrmnt, part);
				}
				AlcMultiline.DeleteFig(pl);
			}
			doc.ClearEraseItems();
			msrmnt.Calculate(true, true, true, true, act);
			m_DocCtrl.SaveDoc();
			doc.Redraw(true);
		}
	}
}
