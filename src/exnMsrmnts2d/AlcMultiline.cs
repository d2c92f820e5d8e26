// Plain stand-in for the application's multiline subsystem: a length measurement drawn with a
// real width (MSRMNTLineMode UserDefinedVariable, MSRMNTLineWidth > 0) gets, for each of its
// lines (the main figure), aux polylines along its edge(s): at the width on its left or right, or
// at half the width on both sides when centred (MSRMNTLinePosition 1 centred, 2 left, 3 right;
// a figure's own side, changed by ChangeOffsetSide, is its XProp "AlcOffsetSide"). An aux figure
// carries XProp "AlcMainFig" = the main figure's handle and no instance number, so it is not measured.
using System;
using System.Collections.Generic;
using System.Linq;
using exnLib;
using exnMsrmntsBase;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>The aux figures of multilines: which figure is main, which aux, and their upkeep when the main figure changes.</summary>
	public static class AlcMultiline
	{
		internal const string MainFigProp = "AlcMainFig";
		internal const string OffsetSideProp = "AlcOffsetSide";

		/// <summary>The main figure of an aux figure; any other figure is its own main figure (null stays null).</summary>
		public static vdFigure GetMainFig(vdFigure fig)
		{
			if (!FigIsAux(fig) || fig.Document == null)
				return fig;
			vdFigure main = fig.Document.FindFromHandle(new vdHandle(Convert.ToUInt64(fig.XProperties.FindName(MainFigProp).Value)), typeof(vdFigure)) as vdFigure;
			return main == null || main.Deleted ? fig : main;
		}

		public static bool FigIsAux(vdFigure fig)
		{
			return fig != null && fig.XProperties.FindName(MainFigProp) != null;
		}

		public static bool FigHasAux(vdFigure fig)
		{
			return AuxFigs(fig).Any();
		}

		internal static List<vdFigure> AuxFigs(vdFigure fig)
		{
			if (fig == null || fig.Document == null || fig.HandleId == 0)
				return new List<vdFigure>();
			return fig.Document.Model.Entities.Where(f => !f.Deleted && FigIsAux(f) && Convert.ToUInt64(f.XProperties.FindName(MainFigProp).Value) == fig.HandleId).ToList();
		}

		/// <summary>Deletes the aux figures of a figure.</summary>
		public static void ClearFig(vdFigure fig)
		{
			foreach (vdFigure aux in AuxFigs(fig))
				aux.Deleted = true;
		}

		/// <summary>Deletes a figure with its aux figures.</summary>
		public static void DeleteFig(vdFigure fig)
		{
			ClearFig(fig);
			fig.Deleted = true;
		}

		/// <summary>Remakes the aux figures of the main figures of a selection (after it was moved, turned or mirrored).</summary>
		public static void DoSelection(IProjectDomainExt proj, vdSelection sel)
		{
			foreach (vdFigure main in sel.Select(GetMainFig).Distinct().ToList())
				AlcMultilineAction.DoExpand(proj, null, main);
		}

		/// <summary>Puts the aux figures on the other side: centred, left, right in turn; the sheet is written.</summary>
		public static void ChangeOffsetSide(IProjectDomainExt proj, vdFigure fig)
		{
			vdFigure main = GetMainFig(fig);
			if (main == null)
				return;
			int side = AlcMultilineAction.OffsetSide(proj, main) % 3 + 1;
			main.XProperties.Add(OffsetSideProp).Value = side;
			AlcMultilineAction.DoExpand(proj, null, main);
			main.Document.Redraw(true);
			main.Document.SaveAs(main.Document.FileName);
		}

		/// <summary>Reverses the main figure (its vertices' order), which swaps its left and right sides; the sheet is written.</summary>
		public static void ChangeDirection(IProjectDomainExt proj, vdFigure fig)
		{
			vdFigure main = GetMainFig(fig);
			vdPolyline pl = main as vdPolyline;
			vdLine ln = main as vdLine;
			if (pl != null)
			{
				// The bulge of a segment is kept by its start vertex: reversed, segment j is the old
				// segment n-2-j run backwards (bulge negated).
				Vertexes v = new Vertexes();
				int n = pl.VertexList.Count;
				for (int j = 0; j < n; j++)
					v.Add(pl.VertexList[n - 1 - j].VertexPoint, j < n - 1 ? -pl.VertexList[n - 2 - j].Bulge : 0);
				pl.VertexList = v;
			}
			else if (ln != null)
			{
				gPoint s = ln.StartPoint;
				ln.StartPoint = ln.EndPoint;
				ln.EndPoint = s;
			}
			else
				return;
			AlcMultilineAction.DoExpand(proj, null, main);
			main.Document.Redraw(true);
			main.Document.SaveAs(main.Document.FileName);
		}
	}

	/// <summary>Makes the aux figures of a multiline's main figure.</summary>
	public static class AlcMultilineAction
	{
		/// <summary>
		/// Remakes the aux figures of the main figure of fig from its measurement (msrmnt, or the
		/// measurement of its layer when null); a figure of no multiline measurement loses any it had.
		/// </summary>
		public static void DoExpand(IProjectDomainExt proj, Msrmnt2d msrmnt, vdFigure fig)
		{
			vdFigure main = AlcMultiline.GetMainFig(fig);
			if (main == null || main.Deleted || main.Document == null)
				return;
			AlcMultiline.ClearFig(main);
			List<gPoint> pts = Points(main);
			if (pts == null || Msrmnt2d.FigInstance(main) == 0)
				return;
			if (msrmnt == null)
				msrmnt = MsrmntBase.GetMeasurement(proj, main.Layer, proj.OperationId) as Msrmnt2d;
			if (msrmnt == null || msrmnt.MSRMNTLineMode != LineMode.UserDefinedVariable || msrmnt.MSRMNTLineWidth <= 0)
				return;
			double w = msrmnt.MSRMNTLineWidth;
			int side = OffsetSide(msrmnt, main);
			IEnumerable<double> offsets = side == 1 ? new[] { w / 2, -w / 2 } : new[] { side == 2 ? w : -w };
			foreach (double d in offsets)
			{
				vdPolyline aux = new vdPolyline(main.Document, Offset(pts, d));
				aux.setDocumentDefaults();
				aux.Layer = main.Layer;
				aux.XProperties.Add(AlcMultiline.MainFigProp).Value = main.HandleId;
				main.Document.Model.Entities.AddItem(aux);
			}
		}

		internal static int OffsetSide(IProjectDomainExt proj, vdFigure main)
		{
			return OffsetSide(MsrmntBase.GetMeasurement(proj, main.Layer, proj.OperationId) as Msrmnt2d, main);
		}

		private static int OffsetSide(Msrmnt2d msrmnt, vdFigure main)
		{
			vdXProperty p = main.XProperties.FindName(AlcMultiline.OffsetSideProp);
			int side = p != null ? ILVSLib.ilLIB.ToInt(p.Value, 0) : msrmnt == null ? 0 : msrmnt.MSRMNTLinePosition;
			return side >= 1 && side <= 3 ? side : 1;
		}

		/// <summary>The points of an open line figure (null for other figures).</summary>
		private static List<gPoint> Points(vdFigure fig)
		{
			vdLine ln = fig as vdLine;
			vdPolyline pl = fig as vdPolyline;
			if (ln != null)
				return new List<gPoint> { ln.StartPoint, ln.EndPoint };
			if (pl != null && !pl.IsClosed && pl.VertexList.Count > 1)
				return pl.VertexList.Select(v => v.VertexPoint).ToList();
			return null;
		}

		/// <summary>The polyline at distance d to the left (d > 0) or right (d < 0), corners mitred.</summary>
		private static List<gPoint> Offset(List<gPoint> pts, double d)
		{
			List<gPoint> res = new List<gPoint>();
			for (int i = 0; i < pts.Count; i++)
			{
				gPoint n1 = i > 0 ? LeftNormal(pts[i - 1], pts[i]) : null;
				gPoint n2 = i < pts.Count - 1 ? LeftNormal(pts[i], pts[i + 1]) : null;
				gPoint n = n1 == null ? n2 : n2 == null ? n1 : new gPoint(n1.x + n2.x, n1.y + n2.y);
				double len = Math.Sqrt(n.x * n.x + n.y * n.y);
				double cos = len < 1e-9 ? 1 : (n.x * (n1 ?? n2).x + n.y * (n1 ?? n2).y) / len;
				double k = len < 1e-9 ? 0 : d / len / Math.Max(cos, 0.1);
				res.Add(new gPoint(pts[i].x + n.x * k, pts[i].y + n.y * k, pts[i].z));
			}
			return res;
		}

		private static gPoint LeftNormal(gPoint a, gPoint b)
		{
			double dx = b.x - a.x, dy = b.y - a.y, l = Math.Sqrt(dx * dx + dy * dy);
			return l < 1e-12 ? new gPoint() : new gPoint(-dy / l, dx / l);
		}
	}
}
