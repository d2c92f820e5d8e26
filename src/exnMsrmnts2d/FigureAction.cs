// Plain stand-in for the application's figure move/copy subsystem: a measurement figure, or the
// side of it nearest to the point the popup was opened at, is moved or copied by the vector from
// that point to a point the user gives; the measurement is then recalculated (one undo step).
using System;
using System.Collections.Generic;
using System.Linq;
using exnLib;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	public enum FigureActionType
	{
		/// <summary>Move the side nearest to the point (its two ends).</summary>
		MoveSide,
		Move,
		/// <summary>Copy the side nearest to the point as a line of the same instance.</summary>
		CopySide,
		Copy,
	}

	/// <summary>What to move or copy: the figure, the point it was picked at, in which sheet control.</summary>
	public class FigureActionInfo
	{
		public DocCtrl DocCtrl { get; set; }
		public vdFigure SourceFig { get; set; }
		public gPoint Pt { get; set; }
		public FigureActionType ActionType { get; set; }
	}

	public static class FigureAction
	{
		/// <summary>
		/// Asks for the point to move or copy to (from info.Pt), changes the figure, remakes its
		/// multiline aux figures, recalculates and saves its measurement and the sheet. False when
		/// there is nothing to do or the user cancels.
		/// </summary>
		public static bool DoAction(IProjectDomainExt proj, FigureActionInfo info)
		{
			vdFigure fig = info.SourceFig;
			vdDocument doc = info.DocCtrl.vdDoc;
			if (fig == null || info.Pt == null || doc == null)
				return false;
			bool side = info.ActionType == FigureActionType.MoveSide || info.ActionType == FigureActionType.CopySide;
			int sideNo = side ? NearestSide(fig, info.Pt) : -1;
			if (side && sideNo < 0)
				return false;
			gPoint to;
			if (doc.ActionUtility.getUserPoint(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("ToPoint"), info.Pt, out to) != StatusCode.Success)
				return false;
			double dx = to.x - info.Pt.x, dy = to.y - info.Pt.y;
			Msrmnt2d msrmnt = MsrmntBase.GetMeasurement(proj, fig.Layer, proj.OperationId) as Msrmnt2d;
			IAction act = msrmnt == null ? null : new Msrmnt2dEditFigureAction(new MsrmntActionParams { Info = msrmnt, ParentActionsList = info.DocCtrl.m_ActionsList });
			vdFigure changed = fig;
			switch (info.ActionType)
			{
				case FigureActionType.Move:
					fig.Transform(Translation(dx, dy));
					break;
				case FigureActionType.Copy:
					changed = (vdFigure)fig.Clone(doc);
					changed.Transform(Translation(dx, dy));
					doc.Model.Entities.AddItem(changed);
					break;
				case FigureActionType.MoveSide:
					if (!MoveSide(fig, sideNo, dx, dy))
						return false;
					break;
				case FigureActionType.CopySide:
					gPoint[] s = Sides(fig)[sideNo];
					vdLine ln = new vdLine(doc, new gPoint(s[0].x + dx, s[0].y + dy, s[0].z), new gPoint(s[1].x + dx, s[1].y + dy, s[1].z));
					ln.setDocumentDefaults();
					ln.Layer = fig.Layer;
					ln.XProperties.Add("FigMINo").Value = Msrmnt2d.FigInstance(fig);
					// A vdLine takes one height (FigData "Height=h"): the mean of the side's two node heights (a line's own), so its area is the side's.
					vdPolyline pl = fig as vdPolyline;
					string[] h = ILVSLib.ilLIB.ReadToken("Height", fig.GetXPropStr("FigData"), ";").Split('/');
					if (h.Length == (pl != null ? pl.VertexList.Count : fig is vdLine ? 1 : 0) && h[0] != "")
						ln.SetXProp("FigData", "Height=" + ILVSLib.ilLIB.d2s((ILVSLib.ilLIB.s2d(h[sideNo]) + ILVSLib.ilLIB.s2d(h[(sideNo + 1) % h.Length])) / 2));
					doc.Model.Entities.AddItem(ln);
					changed = ln;
					break;
			}
			AlcMultilineAction.DoExpand(proj, msrmnt, changed);
			if (msrmnt != null)
				msrmnt.Calculate(true, true, true, true, act);
			info.DocCtrl.SaveDoc();
			return true;
		}

		private static Matrix Translation(double dx, double dy)
		{
			Matrix m = new Matrix();
			m.TranslateMatrix(dx, dy, 0);
			return m;
		}

		/// <summary>The straight sides of a line figure, in order (a rectangle's from its lower-left corner, anticlockwise).</summary>
		internal static List<gPoint[]> Sides(vdFigure fig)
		{
			List<gPoint> pts;
			vdLine ln = fig as vdLine;
			vdPolyline pl = fig as vdPolyline;
			vdRect r = fig as vdRect;
			if (ln != null)
				pts = new List<gPoint> { ln.StartPoint, ln.EndPoint };
			else if (pl != null)
			{
				pts = pl.VertexList.Select(v => v.VertexPoint).ToList();
				if (pl.IsClosed && pts.Count > 2)
					pts.Add(pts[0]);
			}
			else if (r != null)
			{
				gPoint u = new gPoint(Math.Cos(r.Rotation), Math.Sin(r.Rotation)), v = new gPoint(-u.y, u.x), p = r.InsertionPoint;
				pts = new List<gPoint> { p, p + u * r.Width, p + u * r.Width + v * r.Height, p + v * r.Height, p };
			}
			else
				return new List<gPoint[]>();
			List<gPoint[]> sides = new List<gPoint[]>();
			for (int i = 0; i + 1 < pts.Count; i++)
				sides.Add(new[] { pts[i], pts[i + 1] });
			return sides;
		}

		private static int NearestSide(vdFigure fig, gPoint pt)
		{
			List<gPoint[]> sides = Sides(fig);
			int best = -1;
			double bestDist = double.MaxValue;
			for (int i = 0; i < sides.Count; i++)
			{
				double d = Distance(pt, sides[i][0], sides[i][1]);
				if (d < bestDist)
				{
					bestDist = d;
					best = i;
				}
			}
			return best;
		}

		private static double Distance(gPoint p, gPoint a, gPoint b)
		{
			double dx = b.x - a.x, dy = b.y - a.y, l2 = dx * dx + dy * dy;
			double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2));
			return p.Distance2D(new gPoint(a.x + t * dx, a.y + t * dy));
		}

		/// <summary>
		/// Moves a side: an open polyline's two vertices by the vector; a rectangle's side across by
		/// the part of the vector normal to it (the rectangle stays a rectangle).
		/// </summary>
		private static bool MoveSide(vdFigure fig, int sideNo, double dx, double dy)
		{
			vdPolyline pl = fig as vdPolyline;
			if (pl != null && !pl.IsClosed)
			{
				Vertexes v = new Vertexes();
				for (int i = 0; i < pl.VertexList.Count; i++)
				{
					gPoint p = pl.VertexList[i].VertexPoint;
					v.Add(i == sideNo || i == sideNo + 1 ? new gPoint(p.x + dx, p.y + dy, p.z) : p, pl.VertexList[i].Bulge);
				}
				pl.VertexList = v;
				return true;
			}
			vdRect r = fig as vdRect;
			if (r == null)
				return false;
			double c = Math.Cos(r.Rotation), s = Math.Sin(r.Rotation);
			double du = dx * c + dy * s, dv = -dx * s + dy * c;
			switch (sideNo)
			{
				case 0:
					r.InsertionPoint = new gPoint(r.InsertionPoint.x - s * dv, r.InsertionPoint.y + c * dv, r.InsertionPoint.z);
					r.Height -= dv;
					break;
				case 1:
					r.Width += du;
					break;
				case 2:
					r.Height += dv;
					break;
				default:
					r.InsertionPoint = new gPoint(r.InsertionPoint.x + c * du, r.InsertionPoint.y + s * du, r.InsertionPoint.z);
					r.Width -= du;
					break;
			}
			return true;
		}
	}
}
