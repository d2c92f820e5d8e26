// Stand-in for the VectorDraw CAD engine: a plain replacement (no DWG/DXF, 2-D only).
// This file: rendering with System.Drawing into the view's bitmap, and the plain XML drawing file (.vdml).
using System;
using System.Collections.Generic;
using System.Drawing;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using System.Globalization;
using System.Linq;
using System.Xml;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Render
{
	public class vdRenderGlobalProperties
	{
		[Flags]
		public enum SelectionPreviewFlags
		{
			None = 0,
			SelectionSets = 1,
		}

		public string CustomRenderTypeName { get; set; } = "";
		/// <summary>Pick tolerance in pixels.</summary>
		public int PickSize { get; set; } = 5;
		/// <summary>Grip square half-size in pixels.</summary>
		public int GripSize { get; set; } = 4;
		public SelectionPreviewFlags SelectionPreview { get; set; }
		public Color BackgroundColor { get; set; } = Color.White;
	}

	/// <summary>
	/// Draws a document's active layout into a bitmap the size of the view. Figures are drawn in
	/// order; frozen layers and figures outside the view are skipped; OnDrawFigure is raised for
	/// each drawn figure when draw events are not frozen. CurrentMatrix maps the figure being drawn
	/// to the world (identity at top level, the insert placement inside blocks).
	/// </summary>
	public class vdRender
	{
		readonly vdDocument m_Doc;
		readonly Stack<Tuple<Matrix, vdInsert>> m_Stack = new Stack<Tuple<Matrix, vdInsert>>();
		Bitmap m_Bitmap;
		Graphics m_Graphics;
		Matrix m_W2P;

		internal vdRender(vdDocument doc)
		{
			m_Doc = doc;
		}

		internal bool Dirty { get; set; } = true;
		internal Bitmap Bitmap => m_Bitmap;

		public vdRenderGlobalProperties GlobalProperties => m_Doc.GlobalRenderProperties;
		public double PixelSize => m_Doc.ActiveLayOut.PixelSize;
		public Matrix CurrentMatrix => m_Stack.Count > 0 ? m_Stack.Peek().Item1.Clone() : new Matrix();
		/// <summary>
		/// This is always the identity in this stub; in VectorDraw it carries the view's direction
		/// and twist, so the two agree only for an unturned plan view.
		/// </summary>
		public Matrix View2Worldmatrix => new Matrix();
		public Matrix World2Pixelmatrix => m_Doc.ActiveLayOut.World2PixelMatrix;

		/// <summary>Renders the whole view into the bitmap.</summary>
		internal void RenderDocument()
		{
			var size = m_Doc.DisplaySize;
			if (m_Bitmap == null || m_Bitmap.Size != size)
			{
				m_Graphics?.Dispose(); m_Bitmap?.Dispose();
				m_Bitmap = new Bitmap(size.Width, size.Height);
				m_Graphics = Graphics.FromImage(m_Bitmap);
			}
			m_Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			m_Graphics.Clear(GlobalProperties.BackgroundColor);
			m_W2P = World2Pixelmatrix;
			m_Stack.Clear();
			var view = m_Doc.ActiveLayOut.ViewBox;
			var grips = m_Doc.GetGripsCollection(false);
			foreach (var f in m_Doc.ActiveLayOut.Entities)
			{
				if (f.Deleted || f.Layer != null && f.Layer.Frozen || !f.BoundingBox.Intersects(view)) continue;
				DrawFigure(f);
				if (grips.FindItem(f) && f.ShowGrips) DrawGrips(f);
			}
			Dirty = false;
		}

		internal void DrawOver(vdFigure fig)
		{
			if (Dirty || m_Bitmap == null) { RenderDocument(); return; }
			m_W2P = World2Pixelmatrix;
			DrawFigure(fig);
		}

		/// <summary>Raises OnDrawFigure for the figure and, unless cancelled, draws it.</summary>
		public void DrawFigure(vdFigure f)
		{
			if (f.Deleted || f.Layer != null && f.Layer.Frozen) return;
			if (m_Doc.RaiseDrawFigure(f, this) && m_Graphics != null) f.Draw(this);
		}

		internal void PushMatrix(Matrix blockToWorldOfParent, vdInsert ins)
		{
			var m = blockToWorldOfParent.Clone();
			m.Multiply(CurrentMatrix);
			m_Stack.Push(Tuple.Create(m, ins));
		}

		internal void PopMatrix()
		{
			m_Stack.Pop();
		}

		PointF ToPixel(gPoint p)
		{
			var w = CurrentMatrix.Transform(p);
			var px = m_W2P.Transform(w);
			return new PointF((float)px.x, (float)px.y);
		}

		Pen MakePen(vdFigure f)
		{
			var ins = m_Stack.Count > 0 ? m_Stack.Peek().Item2 : null;
			var color = f.EffectiveColor(ins?.Layer);
			var layer = f.Layer != null && f.Layer.Name == "0" && ins != null ? ins.Layer : f.Layer;
			float width = layer == null || layer.LineWeight <= 0 ? 1 : Math.Max(1, (int)layer.LineWeight / 100f * 96 / 25.4f);
			if (f.HighLight) width += 2;
			var pen = new Pen(color, width);
			var segs = layer?.LineType?.Segments;
			if (segs != null && segs.Length > 1)
			{
				float unit = (float)(1 / PixelSize) / width;
				var pattern = segs.Select(v => Math.Max(1f, (float)Math.Abs(v) * unit)).ToArray();
				if (pattern.Length % 2 == 0 && pattern.All(v => v < 1000)) pen.DashPattern = pattern;
			}
			if (m_Doc.GetGripsCollection(false).FindItem(f)) pen.DashStyle = DashStyle.Dash;
			return pen;
		}

		internal void DrawPolyline(vdFigure f, gPoint[] pts)
		{
			if (pts.Length < 2) return;
			using (var pen = MakePen(f)) m_Graphics.DrawLines(pen, pts.Select(ToPixel).ToArray());
		}

		internal void FillPolygon(vdFigure f, gPoint[] pts, vdHatchProperties hatch)
		{
			if (pts.Length < 3) return;
			var c = hatch.FillColor.ByLayer ? f.EffectiveColor() : hatch.FillColor.SystemColor;
			using (var b = new SolidBrush(Color.FromArgb(255 - hatch.Solid2dTransparency, c))) m_Graphics.FillPolygon(b, pts.Select(ToPixel).ToArray());
		}

		internal void DrawText(vdFigure f, string text, gPoint ins, double height, double rotation, string font)
		{
			float px = (float)(height * CurrentMatrix.ScaleY / PixelSize);
			if (string.IsNullOrEmpty(text) || px < 1 || px > 2000) return;
			var p = ToPixel(ins);
			var state = m_Graphics.Save();
			m_Graphics.TranslateTransform(p.X, p.Y);
			m_Graphics.RotateTransform(-(float)((rotation + CurrentMatrix.RotationAngle) * 180 / Math.PI));
			using (var fnt = new Font(string.IsNullOrEmpty(font) ? "Arial" : font, px, GraphicsUnit.Pixel))
			using (var b = new SolidBrush(f.EffectiveColor(m_Stack.Count > 0 ? m_Stack.Peek().Item2.Layer : null)))
				m_Graphics.DrawString(text, fnt, b, 0, -px * 1.2f);
			m_Graphics.Restore(state);
		}

		/// <summary>Draws a line (world points) in the colour of the figure being drawn, as actions and draw events do.</summary>
		public void DrawLine(object sender, gPoint p1, gPoint p2)
		{
			if (m_Graphics == null) return;
			var f = sender as vdFigure;
			using (var pen = new Pen(f != null ? f.EffectiveColor() : Color.Black, 1))
			{
				var a = m_W2P.Transform(p1); var b = m_W2P.Transform(p2);
				m_Graphics.DrawLine(pen, (float)a.x, (float)a.y, (float)b.x, (float)b.y);
			}
		}

		void DrawGrips(vdFigure f)
		{
			int g = GlobalProperties.GripSize;
			var pts = f is vdInsert ? new[] { ((vdInsert)f).InsertionPoint } : f.GetOutline().SelectMany(p => p.Length > 8 ? new[] { p[0], p[p.Length / 2] } : p).ToArray();
			foreach (var p in pts)
			{
				var px = ToPixel(p);
				m_Graphics.FillRectangle(Brushes.Blue, px.X - g, px.Y - g, 2 * g, 2 * g);
			}
		}
	}
}

namespace VectorDraw.Serialize
{
	using VectorDraw.Render;

	/// <summary>
	/// The stand-in's own drawing file: plain XML (.vdml) with line types, text styles, layers,
	/// blocks (with their figures, or an Xref path) and the model figures. Each object writes its
	/// handle and its extended properties (XProp children); each figure its own properties
	/// through Serialize, which both reads and writes.
	/// </summary>
	public class vdXmlSerializer
	{
		readonly XmlElement m_El;
		readonly bool m_Reading;
		readonly vdDocument m_Doc;
		readonly vdDocument m_Source;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		vdXmlSerializer(XmlElement el, bool reading, vdDocument doc, vdDocument source)
		{
			m_El = el; m_Reading = reading; m_Doc = doc; m_Source = source;
		}

		public void Str(string name, ref string v)
		{
			if (!m_Reading) { if (!string.IsNullOrEmpty(v)) m_El.SetAttribute(name, v); }
			else if (m_El.HasAttribute(name)) v = m_El.GetAttribute(name);
		}

		public void Dbl(string name, ref double v)
		{
			string s = v.ToString("R", Inv);
			Str(name, ref s);
			v = double.Parse(s, Inv);
		}

		public void Int(string name, ref int v)
		{
			string s = v.ToString(Inv);
			Str(name, ref s);
			v = int.Parse(s, Inv);
		}

		public void Bool(string name, ref bool v)
		{
			string s = v ? "1" : "";
			Str(name, ref s);
			v = s == "1" || s == "true";
		}

		public void Doubles(string name, ref double[] v)
		{
			string s = string.Join(" ", v.Select(d => d.ToString("R", Inv)));
			Str(name, ref s);
			v = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(d => double.Parse(d, Inv)).ToArray();
		}

		public void Pt(string name, ref gPoint p)
		{
			var d = new[] { p.x, p.y, p.z };
			Doubles(name, ref d);
			p = new gPoint(d.Length > 0 ? d[0] : 0, d.Length > 1 ? d[1] : 0, d.Length > 2 ? d[2] : 0);
		}

		/// <summary>"ByLayer" or #AARRGGBB.</summary>
		public void Color(string name, ref vdColor c)
		{
			string s = c == null ? null : c.ByLayer ? "ByLayer" : "#" + c.SystemColor.ToArgb().ToString("X8");
			Str(name, ref s);
			if (!m_Reading) return;
			c = s == null || s == "ByLayer" ? new vdColor() : new vdColor(System.Drawing.Color.FromArgb(int.Parse(s.TrimStart('#'), NumberStyles.HexNumber)));
		}

		T Named<T>(string name, T v, Func<vdDocument, vdNamedCollection<T>> table, Func<T, T> make) where T : vdPrimary, INamed
		{
			string s = v?.Name;
			Str(name, ref s);
			if (!m_Reading || m_Doc == null) return v;
			if (s == null) return null;
			var found = table(m_Doc).FindName(s);
			if (found != null) return found;
			var src = m_Source == null ? null : table(m_Source).FindName(s);
			found = make(src);
			if (found != null) table(m_Doc).Add(found);
			return found;
		}

		public void Layer(string name, ref vdLayer l)
		{
			if (m_Doc == null && m_Reading) return;
			l = Named(name, l, d => d.Layers, src => src != null ? (vdLayer)src.Clone(m_Doc) : null) ?? (m_Reading && m_El.HasAttribute(name) ? m_Doc.GetLayer(m_El.GetAttribute(name), true) : l);
		}

		public void LineType(string name, ref vdLineType lt)
		{
			if (m_Doc == null && m_Reading) return;
			lt = Named(name, lt, d => d.LineTypes, src => src != null ? (vdLineType)src.Clone(m_Doc) : null);
		}

		public void Style(string name, ref vdTextstyle st)
		{
			if (m_Doc == null && m_Reading) return;
			st = Named(name, st, d => d.TextStyles, src => src != null ? (vdTextstyle)src.Clone(m_Doc) : null);
		}

		public void Block(string name, ref vdBlock b)
		{
			if (m_Doc == null && m_Reading) return;
			b = Named(name, b, d => d.Blocks, src => src == null ? null : CopyBlock(src, m_Doc));
		}

		static vdBlock CopyBlock(vdBlock src, vdDocument doc)
		{
			var b = new vdBlock(doc, src.Name) { ExternalReferencePath = src.ExternalReferencePath };
			CopyXProps(src, b);
			doc.Blocks.Add(b);
			if (!b.IsXref)
				foreach (var f in src.Entities) b.Entities.Add((vdFigure)f.Clone(doc));
			doc.Blocks.Remove(b);
			return b;
		}

		/// <summary>Writes or reads child figures (a block's or the model's entities).</summary>
		public void Entities(vdEntities ents)
		{
			if (!m_Reading)
			{
				foreach (var f in ents) if (!f.Deleted) m_El.AppendChild(Write(f, m_El.OwnerDocument, m_Doc));
				return;
			}
			foreach (XmlElement c in m_El.ChildNodes.OfType<XmlElement>().Where(e => e.Name != "XProp"))
			{
				var f = Read(c, m_Doc, m_Source) as vdFigure;
				if (f != null) ents.Add(f);
			}
		}

		/// <summary>Writes or reads a nested list (an insert's attributes) in a named child element.</summary>
		public void Children<T>(string name, vdCollection<T> items) where T : vdPrimary
		{
			if (!m_Reading)
			{
				if (items.Count == 0) return;
				var el = m_El.OwnerDocument.CreateElement(name);
				foreach (var i in items) el.AppendChild(Write(i, m_El.OwnerDocument, m_Doc, false));
				m_El.AppendChild(el);
				return;
			}
			items.Clear();
			var list = m_El[name];
			if (list != null)
				foreach (XmlElement c in list.ChildNodes.OfType<XmlElement>())
				{
					var i = Read(c, m_Doc, m_Source, false) as T;
					if (i != null) items.Add(i);
				}
		}

		static string TypeName(Type t)
		{
			return t.Assembly == typeof(vdPrimary).Assembly ? t.Name : t.AssemblyQualifiedName;
		}

		static Type FindType(string name)
		{
			return typeof(vdPrimary).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(vdPrimary).IsAssignableFrom(t)) ?? Type.GetType(name, false);
		}

		static XmlElement Write(vdPrimary obj, XmlDocument xml, vdDocument doc, bool withHandle = true)
		{
			var t = obj.GetType();
			var el = xml.CreateElement(t.Assembly == typeof(vdPrimary).Assembly ? t.Name : "Object");
			if (el.Name == "Object") el.SetAttribute("Type", TypeName(t));
			if (withHandle && obj.Handle != null) el.SetAttribute("Handle", obj.Handle.Value.ToString(Inv));
			obj.Serialize(new vdXmlSerializer(el, false, doc, null));
			foreach (var p in obj.XProperties)
			{
				var xprop = xml.CreateElement("XProp");
				xprop.SetAttribute("Name", p.Name);
				if (p.Value != null)
				{
					xprop.SetAttribute("Type", p.Value.GetType().FullName);
					xprop.SetAttribute("Value", Convert.ToString(p.Value, Inv));
				}
				el.AppendChild(xprop);
			}
			return el;
		}

		static vdPrimary Read(XmlElement el, vdDocument doc, vdDocument source, bool register = true, vdPrimary into = null)
		{
			var t = el.Name == "Object" ? Type.GetType(el.GetAttribute("Type"), false) : FindType(el.Name);
			if (into == null && t == null) return null;
			var obj = into ?? (vdPrimary)Activator.CreateInstance(t, true);
			if (obj.Document == null) obj.SetUnRegisterDocument(doc);
			if (register && el.HasAttribute("Handle")) obj.Register(doc, ulong.Parse(el.GetAttribute("Handle"), Inv));
			obj.Serialize(new vdXmlSerializer(el, true, doc, source));
			foreach (XmlElement xprop in el.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "XProp"))
			{
				object v = xprop.HasAttribute("Value") ? xprop.GetAttribute("Value") : null;
				var vt = xprop.HasAttribute("Type") ? Type.GetType(xprop.GetAttribute("Type"), false) : null;
				if (v != null && vt != null && vt != typeof(string) && typeof(IConvertible).IsAssignableFrom(vt)) v = Convert.ChangeType(v, vt, Inv);
				obj.XProperties.Add(xprop.GetAttribute("Name")).Value = v;
			}
			return obj;
		}

		static void CopyXProps(vdPrimary src, vdPrimary dst)
		{
			foreach (var p in src.XProperties) dst.XProperties.Add(p.Name).Value = p.Value;
		}

		/// <summary>Copies the properties and extended properties of src into dst (dst keeps its handle).</summary>
		public static void Copy(vdPrimary src, vdPrimary dst)
		{
			var xml = new XmlDocument();
			var doc = dst.Document ?? src.Document;
			Read(Write(src, xml, src.Document, false), doc, src.Document, false, dst);
		}

		/// <summary>Adds the tables and model figures of src to target (existing names are kept).</summary>
		internal static void Merge(vdDocument src, vdDocument target)
		{
			foreach (var lt in src.LineTypes) if (target.LineTypes.FindName(lt.Name) == null) target.LineTypes.Add((vdLineType)lt.Clone(target));
			foreach (var st in src.TextStyles) if (target.TextStyles.FindName(st.Name) == null) target.TextStyles.Add((vdTextstyle)st.Clone(target));
			foreach (var l in src.Layers) if (target.Layers.FindName(l.Name) == null) target.Layers.Add((vdLayer)l.Clone(target));
			foreach (var b in src.Blocks) if (target.Blocks.FindName(b.Name) == null) target.Blocks.Add(CopyBlock(b, target));
			foreach (var f in src.Model.Entities) if (!f.Deleted) target.Model.Entities.Add((vdFigure)f.Clone(target));
		}

		internal static void Save(vdDocument doc, string fileName)
		{
			var xml = new XmlDocument();
			var root = xml.CreateElement("vdml");
			root.SetAttribute("version", "1");
			xml.AppendChild(root);
			var s = new vdXmlSerializer(root, false, doc, null);
			s.Table("LineTypes", doc.LineTypes);
			s.Table("TextStyles", doc.TextStyles);
			s.Table("Layers", doc.Layers);
			s.Table("Blocks", doc.Blocks);
			var model = xml.CreateElement("Model");
			root.AppendChild(model);
			new vdXmlSerializer(model, false, doc, null).Entities(doc.Model.Entities);
			string active = doc.ActiveLayer?.Name;
			s.Str("ActiveLayer", ref active);
			xml.Save(fileName);
		}

		void Table<T>(string name, vdNamedCollection<T> table) where T : vdPrimary, INamed
		{
			var el = m_El.OwnerDocument.CreateElement(name);
			foreach (var i in table) el.AppendChild(Write(i, m_El.OwnerDocument, m_Doc));
			m_El.AppendChild(el);
		}

		internal static bool Load(vdDocument doc, string fileName)
		{
			var xml = new XmlDocument();
			try
			{
				xml.Load(fileName);
			}
			catch (Exception)
			{
				return false;
			}
			var root = xml.DocumentElement;
			if (root == null || root.Name != "vdml") return false;
			// Named tables first (by name, replacing the defaults), block shells before their
			// figures so that inserts may refer to any block.
			ReadTable(root["LineTypes"], doc, doc.LineTypes);
			ReadTable(root["TextStyles"], doc, doc.TextStyles);
			ReadTable(root["Layers"], doc, doc.Layers);
			var blocks = root["Blocks"]?.ChildNodes.OfType<XmlElement>().ToList() ?? new List<XmlElement>();
			foreach (var b in blocks)
			{
				var blk = doc.Blocks.FindName(b.GetAttribute("Name"));
				if (blk == null) doc.Blocks.Add(new vdBlock(doc, b.GetAttribute("Name")));
			}
			foreach (var b in blocks) Read(b, doc, null, true, doc.Blocks.FindName(b.GetAttribute("Name")));
			if (root["Model"] != null) new vdXmlSerializer(root["Model"], true, doc, null).Entities(doc.Model.Entities);
			doc.ActiveLayer = doc.Layers.FindName(root.GetAttribute("ActiveLayer")) ?? doc.Layers.FindName("0");
			doc.EnsureDefaults();
			return true;
		}

		static void ReadTable<T>(XmlElement el, vdDocument doc, vdNamedCollection<T> table) where T : vdPrimary, INamed
		{
			if (el == null) return;
			foreach (XmlElement c in el.ChildNodes.OfType<XmlElement>())
			{
				var existing = table.FindName(c.GetAttribute("Name"));
				if (existing != null) table.Remove(existing);
				var item = Read(c, doc, null, false) as T;
				if (item == null) continue;
				item.Register(doc, c.HasAttribute("Handle") ? ulong.Parse(c.GetAttribute("Handle"), Inv) : 0);
				table.Add(item);
			}
		}
	}
}
