using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using exnProject;
using ILStandardLIB;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.WinMessages;

namespace exnLib
{
	/// <summary>The layers the drawing mode draws its own figures on; each layer is named after its member.</summary>
	public enum SpecialLayers
	{
		Tables,
		MeasurementRegions,
		MeasuredRegions,
		MeasurementAnnotation,
	}

	/// <summary>The extended properties of label inserts (the XProp is named after the member).</summary>
	public enum MsrmntXPropsEnum
	{
		KeyMark,
		MarkName,
		MainLrFigId,
	}

	/// <summary>The application's settings that the drawing mode reads.</summary>
	public class ilAppSettings
	{
		public static ilAppSettings AppSettings { get; } = new ilAppSettings();

		/// <summary>2-D tables are built in every open sheet, not only in the shown one.</summary>
		public bool Build2dTableInOpenDocs { get; set; }

		/// <summary>Default line width of a measurement, in metres.</summary>
		public double LineWidth { get; set; } = 0.1;
	}

	/// <summary>What the module reads of a drawing's properties.</summary>
	public interface IDrawingProperties
	{
		double RotationAngle { get; }
	}

	/// <summary>What a sheet's document knows of its drawing.</summary>
	public class SheetDrawingProps : IDrawingProperties
	{
		/// <summary>Rotation of the sheet's main drawing, in radians.</summary>
		public double RotationAngle { get; set; }
	}

	/// <summary>In-house extensions of the VectorDraw document: sheet info, special and measurement layers, zoom, marks.</summary>
	public static class vdDocumentExt
	{
		private class SheetInfo
		{
			public IProjectDomainExt Proj;
			public Guid SheetGID;
			public Guid DrawingGID;
		}

		private static readonly ConditionalWeakTable<vdDocument, SheetInfo> m_Sheets = new ConditionalWeakTable<vdDocument, SheetInfo>();

		/// <summary>Binds a document to the project's sheet it shows (done by DocCtrl when it opens a sheet).</summary>
		public static void SetSheet(this vdDocument doc, IProjectDomainExt proj, Guid sheetGID)
		{
			DataRow[] s = proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID));
			m_Sheets.Remove(doc);
			m_Sheets.Add(doc, new SheetInfo { Proj = proj, SheetGID = sheetGID, DrawingGID = s.Length == 1 && s[0]["DRNGDrawingGID"] is Guid ? (Guid)s[0]["DRNGDrawingGID"] : Guid.Empty });
		}

		private static SheetInfo Sheet(vdDocument doc)
		{
			SheetInfo info;
			return doc != null && m_Sheets.TryGetValue(doc, out info) ? info : null;
		}

		/// <summary>The GID ("D") of the drawing of the sheet the document shows; "" for another document.</summary>
		public static string DrawingGID(this vdDocument doc)
		{
			SheetInfo info = Sheet(doc);
			return info == null ? "" : info.DrawingGID.ToString();
		}

		private static DataRow DrawingRow(vdDocument doc, IProjectDomainExt proj)
		{
			SheetInfo info = Sheet(doc);
			ProjectDomain pd = proj as ProjectDomain;
			if (info == null || pd == null)
				return null;
			return pd.Drawings.Select(string.Format("DRNGGID = '{0}'", info.DrawingGID)).FirstOrDefault();
		}

		/// <summary>The unit of the sheet's drawing (Drawings.DRNGUnit; "m" when it names none).</summary>
		public static string DrngUnit(vdDocument doc, IProjectDomainExt proj)
		{
			DataRow d = DrawingRow(doc, proj);
			string unit = d == null ? "" : d["DRNGUnit"] as string ?? "";
			return unit == "" ? "m" : unit;
		}

		/// <summary>The kind of the drawing's unit (length, area ...).</summary>
		public static eUnitType UnitType(vdDocument doc, IProjectDomainExt proj)
		{
			return UnitsLIB.UnitType(exnServices.ExnAppServices.Lib.UnitAliases, DrngUnit(doc, proj));
		}

		/// <summary>A sheet drawing is vector data unless it is only a picture; the stand-in has vector drawings only.</summary>
		public static bool DrngOfSheetIsVector(vdDocument doc)
		{
			return doc != null;
		}

		/// <summary>name, or name with " (n)" when the document has a layer of that name.</summary>
		public static string GetLayerName(vdDocument doc, string name)
		{
			string res = name;
			for (int n = 2; doc.Layers.FindName(res) != null; n++)
				res = string.Format("{0} ({1})", name, n);
			return res;
		}

		/// <summary>The layer of a measurement (XProp MSRMNTGID equal to gid); null when the document has none.</summary>
		public static vdLayer GetMeasurementLayer(this vdDocument doc, string gid)
		{
			Guid g = ilLIB.GetGuid(gid);
			return g == Guid.Empty ? null : doc.GetLayerOnXProp("MSRMNTGID", g.ToString());
		}

		/// <summary>The first layer whose XProp xprop has the value (compared ignoring case); null when none.</summary>
		public static vdLayer GetLayerOnXProp(this vdDocument doc, string xprop, string value)
		{
			return doc.Layers.FirstOrDefault(l => ilLIB.IsEqual(l.GetXPropStr(xprop), value));
		}

		/// <summary>The special layer, made when missing (annotations in blue, regions in grey).</summary>
		public static vdLayer GetLayer(this vdDocument doc, SpecialLayers layer)
		{
			vdLayer l = doc.Layers.FindName(layer.ToString());
			if (l == null)
			{
				l = doc.GetLayer(layer.ToString(), true);
				l.PenColor = new vdColor(layer == SpecialLayers.MeasurementAnnotation ? System.Drawing.Color.Blue : System.Drawing.Color.DimGray);
			}
			return l;
		}

		public static vdLayer Layer0(this vdDocument doc)
		{
			return doc.GetLayer("0", true);
		}

		/// <summary>The document's layers by name.</summary>
		public static Dictionary<string, vdLayer> GetLayers(this vdDocument doc)
		{
			Dictionary<string, vdLayer> res = new Dictionary<string, vdLayer>(StringComparer.OrdinalIgnoreCase);
			foreach (vdLayer l in doc.Layers)
				res[l.Name] = l;
			return res;
		}

		/// <summary>The layers that are shown (imgList gets the GIDs of the shown measurements, ";" separated).</summary>
		public static List<vdLayer> GetVisibleLayers(this vdDocument doc, ref string imgList)
		{
			List<vdLayer> res = doc.Layers.Where(l => !l.IsFrozen()).ToList();
			imgList = string.Join(";", res.Where(l => l.IsMeasurementLayer()).Select(l => l.MeasurementGID()));
			return res;
		}

		/// <summary>The insert of the sheet's main drawing (an insert of a block marked XRefIsMain = "1"); null when none.</summary>
		public static vdInsert MainDrawing(this vdDocument doc)
		{
			return doc.ActiveLayOut.Entities.OfType<vdInsert>().FirstOrDefault(i => !i.Deleted && i.Block != null && i.Block.GetXPropStr("XRefIsMain") == "1");
		}

		public static SheetDrawingProps DrawingPropsOfSheet(this vdDocument doc, IProjectDomainExt proj)
		{
			vdInsert main = doc.MainDrawing();
			return new SheetDrawingProps { RotationAngle = main == null ? 0 : main.Rotation };
		}

		/// <summary>The text style of measured-region captions: STANDARD's font, a height of 2% of the drawing's extents.</summary>
		public static vdTextstyle alcMeasuredAreaTextStyle(this vdDocument doc)
		{
			vdTextstyle st = doc.TextStyles.FindName("MeasuredArea");
			if (st == null)
			{
				st = new vdTextstyle("MeasuredArea");
				Box ext = doc.Model.Entities.GetBoundingBox(true, true);
				st.Height = ext.IsEmpty ? 0.3 : Math.Max(ext.Width, ext.Height) * 0.02;
				doc.TextStyles.Add(st);
			}
			return st;
		}

		/// <summary>Decimals of the values measured in a drawing (as the measurements keep them).</summary>
		public const int MeasuredDecimals = 3;

		/// <summary>A length measured in the drawing, rounded as the project's measurements keep their values.</summary>
		public static decimal AdjustMeasurement(this vdDocument doc, decimal value, IProjectDomainExt proj)
		{
			return Math.Round(value, MeasuredDecimals);
		}

		/// <summary>Zooms to a box widened on each side by margin times its size.</summary>
		public static void ZoomOnBox(this vdDocument doc, Box box, double margin)
		{
			if (box == null || box.IsEmpty)
				return;
			double d = Math.Max(Math.Max(box.Width, box.Height), 1e-3) * margin;
			doc.ZoomWindow(new gPoint(box.Left - d, box.Bottom - d), new gPoint(box.Right + d, box.Top + d));
			doc.Redraw(true);
		}

		public static void ClearSelection(this vdDocument doc)
		{
			doc.ClearAllGrips(doc.GetGripsCollection(false));
		}

		/// <summary>Makes fig the only selected figure (null: none).</summary>
		public static void SelectFigure(this vdDocument doc, vdFigure fig)
		{
			doc.ClearSelection();
			if (fig != null)
				fig.AddToSelection();
			doc.Redraw(true);
		}

		/// <summary>Escape pressed while a command waits cancels the command.</summary>
		public static void HandleDocOnActionJobLoopExEvent(object sender, object action, MessageManager.MSG msg, ref bool cancel, string prompt)
		{
			vdDocument doc = sender as vdDocument;
			if (doc == null || msg.message != MessageManager.WM_KEYDOWN || (int)msg.wParam != (int)Keys.Escape)
				return;
			doc.CommandAction.Cancel();
			cancel = true;
		}

		/// <summary>
		/// The block of the count marks named blockName: the document's block of that name, or else one
		/// made from the count-mark file (exnLibExt.CountBlocksPath/blockName.vdml) and marked Block4Mark.
		/// scaleX and scaleY make an insert of it size wide. Null when the name is "" or no file has it.
		/// </summary>
		public static vdBlock GetBlock4Mark(this vdDocument doc, IProjectDomainExt proj, string blockName, double size, ref double scaleX, ref double scaleY)
		{
			if (string.IsNullOrEmpty(blockName))
				return null;
			vdBlock b = doc.Blocks.FindName(blockName);
			if (b == null)
			{
				string file = Path.Combine(exnLibExt.CountBlocksPath, blockName + ".vdml");
				vdDocument src = new vdDocument();
				if (!File.Exists(file) || !src.Open(file))
					return null;
				b = new vdBlock(doc, blockName);
				doc.Blocks.Add(b);
				foreach (vdFigure f in src.Model.Entities)
				{
					vdFigure c = (vdFigure)f.Clone(doc);
					c.Layer = doc.Layer0();
					b.Entities.Add(c);
				}
				b.SetXProp("Block4Mark", blockName);
			}
			Box box = b.Entities.GetBoundingBox(false, true);
			double natural = box.IsEmpty ? 0 : Math.Max(box.Width, box.Height);
			scaleX = scaleY = size > 0 && natural > 0 ? size / natural : 1;
			return b;
		}

		/// <summary>The count-mark block of a measurement layer (XProps MSRMNTBlock4Count or defBlockName, MSRMNTBlock4CountSize).</summary>
		public static vdBlock GetBlock4Mark(this vdLayer layer, IProjectDomainExt proj, ref double scaleX, ref double scaleY, string defBlockName)
		{
			string name = layer.XPropValStr("MSRMNTBlock4Count");
			return layer.Document.GetBlock4Mark(proj, name == "" ? defBlockName : name, ilLIB.s2d(layer.XPropValStr("MSRMNTBlock4CountSize")), ref scaleX, ref scaleY);
		}
	}

	/// <summary>In-house extensions of VectorDraw objects: extended properties, measurement layers, figure shape and selection.</summary>
	public static class vdPrimaryExt
	{
		/// <summary>The extended property as text; "" when it is missing.</summary>
		public static string GetXPropStr(this vdPrimary obj, string name)
		{
			return exnLibExt.XPropValStr(obj, name);
		}

		public static string XPropValStr(this vdPrimary obj, string name)
		{
			return exnLibExt.XPropValStr(obj, name);
		}

		/// <summary>Sets an extended property (added when missing).</summary>
		public static void SetXProp(this vdPrimary obj, string name, object value)
		{
			obj.XProperties.Add(name).Value = value;
		}

		public static void UpdateXProp(vdPrimary obj, string name, string value)
		{
			obj.SetXProp(name, value);
		}

		/// <summary>The MSRMNTGID of a measurement's layer; "" for any other layer (or none).</summary>
		public static string MeasurementGID(this vdLayer layer)
		{
			return layer.GetXPropStr("MSRMNTGID");
		}

		public static bool IsMeasurementLayer(this vdLayer layer)
		{
			return layer != null && ilLIB.GetGuid(layer.MeasurementGID()) != Guid.Empty;
		}

		public static bool LayerIs(this vdLayer layer, SpecialLayers special)
		{
			return layer != null && ilLIB.IsEqual(layer.Name, special.ToString());
		}

		/// <summary>The live figure of the layer with that handle (LrFigId); null when none.</summary>
		public static vdFigure GetFigByLrFigId(this vdLayer layer, ulong id)
		{
			return layer.GetReferenceObjects().FirstOrDefault(f => f.HandleId == id);
		}

		/// <summary>Deletes the layer's figures; true when it had any.</summary>
		public static bool Clear(this vdLayer layer)
		{
			vdEntities figs = layer.GetReferenceObjects();
			foreach (vdFigure f in figs)
				f.Deleted = true;
			return figs.Count > 0;
		}

		/// <summary>Puts the figure's points (vertices, ends, centres, insertion points) on the plane z = 0.</summary>
		public static void ZCoordToZero(this vdFigure fig)
		{
			vdPolyline pl = fig as vdPolyline;
			if (pl != null)
				foreach (Vertex v in pl.VertexList)
					v.VertexPoint.z = 0;
			foreach (System.Reflection.PropertyInfo p in fig.GetType().GetProperties())
				if (p.PropertyType == typeof(gPoint) && p.CanRead && p.GetIndexParameters().Length == 0)
				{
					gPoint pt = p.GetValue(fig) as gPoint;
					if (pt != null)
						pt.z = 0;
				}
		}

		/// <summary>Lines, polylines and rectangles: the figures that have straight sides.</summary>
		public static bool IsLine(this vdFigure fig)
		{
			return fig is vdLine || fig is vdPolyline || fig is vdRect;
		}

		/// <summary>The number of sides of a line figure (0 for others).</summary>
		public static int SidesNo(this vdFigure fig)
		{
			if (fig is vdLine)
				return 1;
			if (fig is vdRect)
				return 4;
			vdPolyline pl = fig as vdPolyline;
			if (pl == null || pl.VertexList.Count < 2)
				return 0;
			return pl.VertexList.Count - (pl.Flag == VdConstPlineFlag.VdPLINE_CLOSED ? 0 : 1);
		}

		public static bool HasSides(this vdFigure fig)
		{
			return fig.SidesNo() > 0;
		}

		/// <summary>
		/// The segment lengths of a polyline ("Length" values of its figure data when it has them for
		/// each segment); figData null stands for the polyline's own FigData, given back.
		/// </summary>
		public static string[] GetFigureData(this vdPolyline pl, ref string figData, ref bool useLength)
		{
			int n = pl.SidesNo();
			string[] res = new string[n];
			if (figData == null)
				figData = pl.GetXPropStr("FigData");
			string[] given = ilLIB.ReadToken("Length", figData, ";").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			useLength = given.Length == n && n > 0;
			for (int i = 0; i < n; i++)
			{
				gPoint a = pl.VertexList[i].VertexPoint, b = pl.VertexList[(i + 1) % pl.VertexList.Count].VertexPoint;
				res[i] = useLength ? given[i] : a.Distance2D(b).d2s();
			}
			return res;
		}

		/// <summary>Highlights (or not) the figure and, with redraw, repaints it.</summary>
		public static void SetHighlight(this vdFigure fig, bool on = true, bool redraw = true)
		{
			fig.HighLight = on;
			if (redraw && fig.Document != null)
				fig.Document.Redraw(true);
		}

		public static void AddToSelection(this vdFigure fig)
		{
			fig.Document.GetGripsCollection(false).Add(fig);
		}

		/// <summary>True when the figure lies wholly in the current view.</summary>
		public static bool InVisibleArea(this vdFigure fig)
		{
			return fig.Document != null && fig.BoundingBox.BoxInBox(fig.Document.ActiveLayOut.ViewBox);
		}

		/// <summary>Adds the figure to the document's model (on the active layer when it has none), once.</summary>
		public static void AddToDoc(this vdFigure fig, vdDocument doc)
		{
			if (fig.IsDocumentRegister && doc.Model.Entities.IndexOf(fig) >= 0)
				return;
			fig.SetUnRegisterDocument(doc);
			if (fig.Layer == null)
				fig.setDocumentDefaults();
			doc.Model.Entities.AddItem(fig);
		}

		/// <summary>Sets the scales and rotation of an insert.</summary>
		public static void Setup(this vdInsert ins, double xscale, double yscale, double rotation)
		{
			ins.Xscale = xscale;
			ins.Yscale = yscale;
			ins.Rotation = rotation;
		}
	}

	public static class vdLayerExt
	{
		/// <summary>The line weight id of a measurement whose lines are not drawn (no line image has it).</summary>
		public const int NonVisibleLineTypeId = -2;

		/// <summary>The layer's line weight (hundredths of a millimetre; 0 for no layer).</summary>
		public static int GetLineWeight(vdLayer layer)
		{
			return layer == null ? 0 : (int)layer.LineWeight;
		}
	}

	public static class vdPointExt
	{
		/// <summary>A point picked or typed in the document (nothing is drawn); null when cancelled.</summary>
		public static gPoint GetTempPoint(vdDocument doc, string prompt)
		{
			gPoint pt;
			return doc.ActionUtility.getUserPoint(prompt, out pt) == StatusCode.Success ? pt : null;
		}
	}

	/// <summary>The label XProps (MsrmntXPropsEnum) of figures.</summary>
	public static class MsrmntXProps
	{
		public static int GetMsrmntXPropInt(vdFigure fig, MsrmntXPropsEnum prop, object defValue)
		{
			return ilLIB.ToInt(fig.GetXPropStr(prop.ToString()), defValue == null ? 0 : Convert.ToInt32(defValue));
		}

		public static string GetMsrmntXPropStr(vdFigure fig, MsrmntXPropsEnum prop)
		{
			return fig.GetXPropStr(prop.ToString());
		}

		public static ulong GetMsrmntXPropLong(vdFigure fig, MsrmntXPropsEnum prop)
		{
			return ilLIB.ToULong(fig.GetXPropStr(prop.ToString()), 0);
		}
	}

	public static class Msrmnt2dUtils
	{
		/// <summary>A figure on a measurement's layer.</summary>
		public static bool IsMeasurementFigure(vdFigure fig)
		{
			return fig != null && fig.Layer.IsMeasurementLayer();
		}

		/// <summary>The value of a parameter in the figure's figure data (XProp FigData); "" when absent.</summary>
		public static string FigDataParam(vdFigure fig, string param)
		{
			return ilLIB.ReadToken(param, fig.GetXPropStr("FigData"), ";");
		}
	}

	/// <summary>The settings of new measurements, and the preparing of a document for measuring.</summary>
	public class MeasurementSettings
	{
		public static MeasurementSettings MsrmntSettings { get; } = new MeasurementSettings();

		/// <summary>Line weight of new measurements' figures (hundredths of a millimetre, one of MsrmntLines.LineWeights).</summary>
		public int LineWeight { get; set; } = 25;

		/// <summary>Makes a document ready for measuring on it: its defaults and the special layers exist, and the grips show the selection.</summary>
		public static void PrepareDoc(vdDocument doc)
		{
			doc.EnsureDefaults();
			foreach (SpecialLayers l in Enum.GetValues(typeof(SpecialLayers)))
				doc.GetLayer(l);
			doc.GlobalRenderProperties.SelectionPreview = VectorDraw.Render.vdRenderGlobalProperties.SelectionPreviewFlags.SelectionSets;
		}
	}

	/// <summary>The drawings of the project's sheets.</summary>
	public class ProjectDrawingsManagement
	{
		private readonly IProjectDomainExt m_Proj;

		public ProjectDrawingsManagement(IProjectDomainExt proj)
		{
			m_Proj = proj;
		}

		/// <summary>
		/// Puts the main drawing of a drawing into the target document: an insert of an external
		/// reference block (XRefIsMain = "1"). Its file is the main drawing of the drawing's sheet file,
		/// or that sheet file itself when the sheet holds its drawing in its own model. With bind the
		/// block takes a copy of the drawing instead of referencing it. False when the drawing has no sheet file.
		/// </summary>
		public bool GetMainDrawing(vdDocument target, string drawingGID, bool bind)
		{
			ProjectDomain pd = m_Proj as ProjectDomain;
			DataRow s = m_Proj.Sheets.Select(string.Format("DRNGDrawingGID = '{0}'", ilLIB.GetGuid(drawingGID))).FirstOrDefault();
			if (s == null || pd == null)
				return false;
			string folder = pd.FileName == null ? Environment.CurrentDirectory : Path.GetDirectoryName(pd.FileName);
			string file = Path.GetFullPath(Path.Combine(folder, s["SheetFile"] as string ?? ""));
			vdDocument sheet = new vdDocument();
			if (!File.Exists(file) || !sheet.Open(file))
				return false;
			vdInsert main = sheet.MainDrawing();
			if (main != null && !Path.IsPathRooted(main.Block.ExternalReferencePath))
				file = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), main.Block.ExternalReferencePath));
			vdBlock b = new vdBlock(target, "MainDrawing_" + ilLIB.GetGuid(drawingGID).ToString("N"));
			target.Blocks.Add(b);
			b.ExternalReferencePath = main != null && Path.IsPathRooted(main.Block.ExternalReferencePath) ? main.Block.ExternalReferencePath : file;
			b.SetXProp("XRefIsMain", "1");
			vdInsert ins = new vdInsert(target, b, main == null ? new gPoint() : new gPoint(main.InsertionPoint), main == null ? 0 : main.Rotation,
				main == null ? 1 : main.Xscale, main == null ? 1 : main.Yscale, 1);
			ins.Layer = target.Layer0();
			target.Model.Entities.AddItem(ins);
			if (bind)
				target.CommandAction.CmdXref("B", b.ExternalReferencePath, ins.InsertionPoint, new double[] { 1, 1 }, 0, 0);
			return true;
		}
	}
}
