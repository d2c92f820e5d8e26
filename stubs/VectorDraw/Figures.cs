// Stand-in for the VectorDraw CAD engine: a plain replacement (no DWG/DXF, 2-D only).
// This file: the figures, with their outlines, lengths and areas computed from their geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdFigures
{
	/// <summary>A figure with a length and (when closed) an area, and an optional solid fill.</summary>
	public class vdCurve : vdFigure
	{
		vdHatchProperties m_Hatch = new vdHatchProperties();

		public vdHatchProperties HatchProperties
		{
			get { return m_Hatch; }
			set { Set(ref m_Hatch, value ?? new vdHatchProperties(), "HatchProperties"); }
		}

		public virtual double Length()
		{
			return 0;
		}

		public virtual double Area()
		{
			return 0;
		}

		protected override bool FilledForPick => m_Hatch.FillMode == VdConstFill.VdFillModeSolid;

		/// <summary>
		/// Only a solid fill is painted here; other fill modes, such as hatch patterns, leave just
		/// the outline drawn in this stub, while VectorDraw also renders those patterns.
		/// </summary>
		public override void Draw(vdRender render)
		{
			if (m_Hatch.FillMode == VdConstFill.VdFillModeSolid)
				foreach (var pts in GetOutline()) render.FillPolygon(this, pts, m_Hatch);
			base.Draw(render);
		}

		/// <summary>Points of an arc from a0 sweeping by sweep (radians, counter-clockwise when positive).</summary>
		internal static gPoint[] ArcPoints(gPoint c, double r, double a0, double sweep)
		{
			int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 32)));
			var pts = new gPoint[n + 1];
			for (int i = 0; i <= n; i++) pts[i] = new gPoint(c.x + r * Math.Cos(a0 + sweep * i / n), c.y + r * Math.Sin(a0 + sweep * i / n), c.z);
			return pts;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			var mode = (int)m_Hatch.FillMode;
			s.Int("Fill", ref mode);
			if (mode == (int)VdConstFill.VdFillModeNone) return;
			var c = m_Hatch.FillColor;
			int transparency = m_Hatch.Solid2dTransparency;
			s.Color("FillColor", ref c);
			s.Int("Transparency", ref transparency);
			m_Hatch = new vdHatchProperties((VdConstFill)mode) { FillColor = c, Solid2dTransparency = (byte)transparency };
		}
	}

	public class vdLine : vdCurve
	{
		gPoint m_Start = new gPoint(), m_End = new gPoint();

		public vdLine()
		{
		}

		public vdLine(vdDocument doc, gPoint start, gPoint end)
		{
			SetUnRegisterDocument(doc);
			m_Start = new gPoint(start); m_End = new gPoint(end);
		}

		public gPoint StartPoint
		{
			get { return m_Start; }
			set { Set(ref m_Start, value, "StartPoint"); }
		}

		public gPoint EndPoint
		{
			get { return m_End; }
			set { Set(ref m_End, value, "EndPoint"); }
		}

		protected override string GeometryProperty => "StartPoint";

		public override double Length()
		{
			return m_Start.Distance2D(m_End);
		}

		public override List<gPoint[]> GetOutline()
		{
			return new List<gPoint[]> { new[] { m_Start, m_End } };
		}

		protected override void DoTransform(Matrix m)
		{
			m_Start = m.Transform(m_Start); m_End = m.Transform(m_End);
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("StartPoint", ref m_Start);
			s.Pt("EndPoint", ref m_End);
		}
	}

	/// <summary>A polyline vertex; Bulge is tan(sweep/4) of the arc to the next vertex (0 = straight).</summary>
	public class Vertex
	{
		public Vertex(gPoint p, double bulge = 0)
		{
			VertexPoint = new gPoint(p); Bulge = bulge;
		}

		public gPoint VertexPoint { get; set; }
		public double Bulge { get; set; }
	}

	public class Vertexes : vdCollection<Vertex>
	{
		public void Add(gPoint p, double bulge = 0)
		{
			Add(new Vertex(p, bulge));
		}
	}

	public class vdPolyline : vdCurve
	{
		Vertexes m_Vertexes = new Vertexes();
		VdConstPlineFlag m_Flag = VdConstPlineFlag.VdPLINE_OPEN;

		public vdPolyline()
		{
		}

		public vdPolyline(vdDocument doc, IEnumerable<gPoint> points)
		{
			SetUnRegisterDocument(doc);
			foreach (var p in points) m_Vertexes.Add(p);
		}

		public Vertexes VertexList
		{
			get { return m_Vertexes; }
			set { Set(ref m_Vertexes, value ?? new Vertexes(), "VertexList"); }
		}

		public VdConstPlineFlag Flag
		{
			get { return m_Flag; }
			set { Set(ref m_Flag, value, "Flag"); }
		}

		public bool IsClosed => m_Flag == VdConstPlineFlag.VdPLINE_CLOSED;
		protected override string GeometryProperty => "VertexList";

		/// <summary>Segments as (start, end, bulge), the closing one included when closed.</summary>
		IEnumerable<Tuple<gPoint, gPoint, double>> Segments()
		{
			int n = m_Vertexes.Count;
			int count = IsClosed ? n : n - 1;
			for (int i = 0; i < count; i++)
				yield return Tuple.Create(m_Vertexes[i].VertexPoint, m_Vertexes[(i + 1) % n].VertexPoint, m_Vertexes[i].Bulge);
		}

		public override double Length()
		{
			double len = 0;
			foreach (var s in Segments())
			{
				double c = s.Item1.Distance2D(s.Item2);
				if (s.Item3 == 0 || c == 0) { len += c; continue; }
				double sweep = 4 * Math.Atan(Math.Abs(s.Item3));
				len += c / (2 * Math.Sin(sweep / 2)) * sweep;
			}
			return len;
		}

		/// <summary>The enclosed area (as if closed), arcs of bulged segments included.</summary>
		public override double Area()
		{
			double a = 0;
			foreach (var s in Segments().Concat(IsClosed || m_Vertexes.Count < 2 ? new Tuple<gPoint, gPoint, double>[0] : new[] { Tuple.Create(m_Vertexes[m_Vertexes.Count - 1].VertexPoint, m_Vertexes[0].VertexPoint, 0.0) }))
			{
				a += (s.Item1.x * s.Item2.y - s.Item2.x * s.Item1.y) / 2;
				double c = s.Item1.Distance2D(s.Item2);
				if (s.Item3 == 0 || c == 0) continue;
				double sweep = 4 * Math.Atan(Math.Abs(s.Item3)), r = c / (2 * Math.Sin(sweep / 2));
				a += Math.Sign(s.Item3) * r * r * (sweep - Math.Sin(sweep)) / 2;
			}
			return Math.Abs(a);
		}

		public override List<gPoint[]> GetOutline()
		{
			var pts = new List<gPoint>();
			if (m_Vertexes.Count > 0) pts.Add(m_Vertexes[0].VertexPoint);
			foreach (var s in Segments())
			{
				double b = s.Item3, c = s.Item1.Distance2D(s.Item2);
				if (b == 0 || c == 0) { pts.Add(s.Item2); continue; }
				double sweep = 4 * Math.Atan(b), off = c / 2 * (1 - b * b) / (2 * b);
				double nx = -(s.Item2.y - s.Item1.y) / c, ny = (s.Item2.x - s.Item1.x) / c;
				var ctr = new gPoint((s.Item1.x + s.Item2.x) / 2 + nx * off, (s.Item1.y + s.Item2.y) / 2 + ny * off, s.Item1.z);
				var arc = ArcPoints(ctr, ctr.Distance2D(s.Item1), Math.Atan2(s.Item1.y - ctr.y, s.Item1.x - ctr.x), sweep);
				pts.AddRange(arc.Skip(1));
			}
			return new List<gPoint[]> { pts.ToArray() };
		}

		protected override void DoTransform(Matrix m)
		{
			foreach (var v in m_Vertexes)
			{
				v.VertexPoint = m.Transform(v.VertexPoint);
				if (m.Mirrors) v.Bulge = -v.Bulge;
			}
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			bool closed = IsClosed;
			s.Bool("Closed", ref closed);
			m_Flag = closed ? VdConstPlineFlag.VdPLINE_CLOSED : VdConstPlineFlag.VdPLINE_OPEN;
			var flat = m_Vertexes.SelectMany(v => new[] { v.VertexPoint.x, v.VertexPoint.y, v.Bulge }).ToArray();
			s.Doubles("Vertices", ref flat);
			m_Vertexes = new Vertexes();
			for (int i = 0; i + 2 < flat.Length; i += 3) m_Vertexes.Add(new gPoint(flat[i], flat[i + 1]), flat[i + 2]);
		}
	}

	/// <summary>A rectangle from its lower-left corner, turned by Rotation (radians) about that corner.</summary>
	public class vdRect : vdCurve
	{
		gPoint m_Ins = new gPoint();
		double m_Width, m_Height, m_Rotation;

		public vdRect()
		{
		}

		public vdRect(vdDocument doc, gPoint insertionPoint, double width, double height, double rotation)
		{
			SetUnRegisterDocument(doc);
			m_Ins = new gPoint(insertionPoint); m_Width = width; m_Height = height; m_Rotation = rotation;
		}

		public gPoint InsertionPoint
		{
			get { return m_Ins; }
			set { Set(ref m_Ins, value, "InsertionPoint"); }
		}

		public double Width
		{
			get { return m_Width; }
			set { Set(ref m_Width, value, "Width"); }
		}

		public double Height
		{
			get { return m_Height; }
			set { Set(ref m_Height, value, "Height"); }
		}

		public double Rotation
		{
			get { return m_Rotation; }
			set { Set(ref m_Rotation, value, "Rotation"); }
		}

		public override double Length()
		{
			return 2 * (Math.Abs(m_Width) + Math.Abs(m_Height));
		}

		public override double Area()
		{
			return Math.Abs(m_Width * m_Height);
		}

		gPoint Corner(double u, double v)
		{
			double c = Math.Cos(m_Rotation), s = Math.Sin(m_Rotation);
			return new gPoint(m_Ins.x + u * c - v * s, m_Ins.y + u * s + v * c, m_Ins.z);
		}

		public override List<gPoint[]> GetOutline()
		{
			return new List<gPoint[]> { new[] { Corner(0, 0), Corner(m_Width, 0), Corner(m_Width, m_Height), Corner(0, m_Height), Corner(0, 0) } };
		}

		protected override void DoTransform(Matrix m)
		{
			var widthCorner = m.Transform(Corner(m_Width, 0)); var heightCorner = m.Transform(Corner(0, m_Height));
			m_Ins = m.Transform(m_Ins);
			m_Width = Math.Sign(m_Width) * m_Ins.Distance2D(widthCorner);
			m_Height = Math.Sign(m_Height) * m_Ins.Distance2D(heightCorner) * (m.Mirrors ? -1 : 1);
			m_Rotation = Math.Atan2(widthCorner.y - m_Ins.y, widthCorner.x - m_Ins.x) - (m_Width < 0 ? Math.PI : 0);
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("InsertionPoint", ref m_Ins);
			s.Dbl("Width", ref m_Width);
			s.Dbl("Height", ref m_Height);
			s.Dbl("Rotation", ref m_Rotation);
		}
	}

	public class vdCircle : vdCurve
	{
		protected gPoint m_Center = new gPoint();
		protected double m_Radius;

		public vdCircle()
		{
		}

		public vdCircle(vdDocument doc, gPoint center, double radius)
		{
			SetUnRegisterDocument(doc);
			m_Center = new gPoint(center); m_Radius = radius;
		}

		public gPoint Center
		{
			get { return m_Center; }
			set { Set(ref m_Center, value, "Center"); }
		}

		protected override string GeometryProperty => "Center";

		public override double Length()
		{
			return 2 * Math.PI * m_Radius;
		}

		public override double Area()
		{
			return Math.PI * m_Radius * m_Radius;
		}

		public override List<gPoint[]> GetOutline()
		{
			return new List<gPoint[]> { ArcPoints(m_Center, m_Radius, 0, 2 * Math.PI) };
		}

		protected override void DoTransform(Matrix m)
		{
			m_Center = m.Transform(m_Center); m_Radius *= m.ScaleX;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("Center", ref m_Center);
			s.Dbl("Radius", ref m_Radius);
		}
	}

	/// <summary>An arc counter-clockwise from StartAngle to EndAngle (radians).</summary>
	public class vdArc : vdCurve
	{
		gPoint m_Center = new gPoint();
		double m_Radius, m_Start, m_End;

		public gPoint Center
		{
			get { return m_Center; }
			set { Set(ref m_Center, value, "Center"); }
		}

		double Sweep
		{
			get
			{
				double s = (m_End - m_Start) % (2 * Math.PI);
				return s <= 0 ? s + 2 * Math.PI : s;
			}
		}

		protected override string GeometryProperty => "Center";

		public override double Length()
		{
			return m_Radius * Sweep;
		}

		/// <summary>The area between the arc and its chord.</summary>
		public override double Area()
		{
			return m_Radius * m_Radius * (Sweep - Math.Sin(Sweep)) / 2;
		}

		public override List<gPoint[]> GetOutline()
		{
			return new List<gPoint[]> { ArcPoints(m_Center, m_Radius, m_Start, Sweep) };
		}

		protected override void DoTransform(Matrix m)
		{
			var ps = m.Transform(ArcPoints(m_Center, m_Radius, m_Start, 0)[0]);
			var pe = m.Transform(ArcPoints(m_Center, m_Radius, m_End, 0)[0]);
			m_Center = m.Transform(m_Center); m_Radius *= m.ScaleX;
			double a = Math.Atan2(ps.y - m_Center.y, ps.x - m_Center.x), b = Math.Atan2(pe.y - m_Center.y, pe.x - m_Center.x);
			if (m.Mirrors) { m_Start = b; m_End = a; } else { m_Start = a; m_End = b; }
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("Center", ref m_Center);
			s.Dbl("Radius", ref m_Radius);
			s.Dbl("StartAngle", ref m_Start);
			s.Dbl("EndAngle", ref m_End);
		}
	}

	/// <summary>A full ellipse; MajorLength and MinorLength are the semi-axes, MajorAngle turns the major axis.</summary>
	public class vdEllipse : vdCurve
	{
		gPoint m_Center = new gPoint();
		double m_Major, m_Minor, m_Angle;

		public gPoint Center
		{
			get { return m_Center; }
			set { Set(ref m_Center, value, "Center"); }
		}

		protected override string GeometryProperty => "Center";

		/// <summary>Ramanujan's approximation of the perimeter.</summary>
		public override double Length()
		{
			double a = m_Major, b = m_Minor;
			return Math.PI * (3 * (a + b) - Math.Sqrt((3 * a + b) * (a + 3 * b)));
		}

		public override double Area()
		{
			return Math.PI * m_Major * m_Minor;
		}

		public override List<gPoint[]> GetOutline()
		{
			var m = new Matrix();
			m.ScaleMatrix(m_Major, m_Minor, 1); m.RotateZMatrix(m_Angle); m.TranslateMatrix(m_Center.x, m_Center.y, m_Center.z);
			return new List<gPoint[]> { ArcPoints(new gPoint(), 1, 0, 2 * Math.PI).Select(m.Transform).ToArray() };
		}

		protected override void DoTransform(Matrix m)
		{
			m_Center = m.Transform(m_Center); m_Major *= m.ScaleX; m_Minor *= m.ScaleY; m_Angle += m.RotationAngle;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("Center", ref m_Center);
			s.Dbl("MajorLength", ref m_Major);
			s.Dbl("MinorLength", ref m_Minor);
			s.Dbl("MajorAngle", ref m_Angle);
		}
	}

	/// <summary>A one-line text from its insertion point (lower-left of the first character).</summary>
	public class vdText : vdFigure
	{
		protected string m_Text = "";
		protected gPoint m_Ins = new gPoint();
		protected double m_Height = 1, m_Rotation;
		vdTextstyle m_Style;

		public string TextString
		{
			get { return m_Text; }
			set { Set(ref m_Text, value ?? "", "TextString"); }
		}

		public gPoint InsertionPoint
		{
			get { return m_Ins; }
			set { Set(ref m_Ins, value, "InsertionPoint"); }
		}

		public double Height
		{
			get { return m_Style != null && m_Style.Height > 0 ? m_Style.Height : m_Height; }
			set { Set(ref m_Height, value, "Height"); }
		}

		public double Rotation
		{
			get { return m_Rotation; }
			set { Set(ref m_Rotation, value, "Rotation"); }
		}

		public vdTextstyle Style
		{
			get { return m_Style; }
			set { Set(ref m_Style, value, "Style"); }
		}

		/// <summary>The text shown: for attributes the value, otherwise TextString.</summary>
		protected virtual string ShownText => m_Text;

		public override void setDocumentDefaults()
		{
			base.setDocumentDefaults();
			if (Document != null) m_Style = Document.ActiveTextStyle;
		}

		/// <summary>The outline is the text box, with a character width taken as 0.6 of the height.</summary>
		public override List<gPoint[]> GetOutline()
		{
			// VectorDraw sizes the text box from the glyph widths of the style's font, but this
			// stub gives every character the same fixed width, so boxes for narrow or wide fonts
			// and for proportional text come out different.
			double w = Math.Max(1, ShownText.Length) * Height * 0.6, h = Height;
			var m = new Matrix(); m.RotateZMatrix(m_Rotation); m.TranslateMatrix(m_Ins.x, m_Ins.y, m_Ins.z);
			return new List<gPoint[]> { new[] { new gPoint(0, 0), new gPoint(w, 0), new gPoint(w, h), new gPoint(0, h), new gPoint(0, 0) }.Select(m.Transform).ToArray() };
		}

		protected override bool FilledForPick => true;

		public override void Draw(vdRender render)
		{
			render.DrawText(this, ShownText, m_Ins, Height, m_Rotation, m_Style?.FontFile);
		}

		protected override void DoTransform(Matrix m)
		{
			m_Ins = m.Transform(m_Ins); m_Height *= m.ScaleY; m_Rotation += m.RotationAngle;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Str("Text", ref m_Text);
			s.Pt("InsertionPoint", ref m_Ins);
			s.Dbl("Height", ref m_Height);
			s.Dbl("Rotation", ref m_Rotation);
			s.Style("Style", ref m_Style);
		}
	}

	/// <summary>A paragraph text from its upper-left corner; lines break at "\P" or new lines and, with a BoxWidth, between words.</summary>
	public class vdMText : vdText
	{
		double m_BoxWidth;

		public double BoxWidth
		{
			get { return m_BoxWidth; }
			set { Set(ref m_BoxWidth, value, "BoxWidth"); }
		}

		public IEnumerable<string> GetActualStringArray()
		{
			var lines = new List<string>();
			// Only the \P paragraph code is handled here; other MText format codes stay in the
			// string as plain characters, whereas VectorDraw parses them into fonts, heights and
			// colours.
			foreach (var para in m_Text.Replace("\\P", "\n").Replace("\r", "").Split('\n'))
			{
				if (m_BoxWidth <= 0) { lines.Add(para); continue; }
				int perLine = Math.Max(1, (int)(m_BoxWidth / (Height * 0.6)));
				string line = "";
				foreach (var word in para.Split(' '))
				{
					if (line.Length > 0 && line.Length + 1 + word.Length > perLine) { lines.Add(line); line = word; }
					else line = line.Length > 0 ? line + " " + word : word;
				}
				lines.Add(line);
			}
			return lines;
		}

		public override List<gPoint[]> GetOutline()
		{
			var lines = GetActualStringArray().ToList();
			double w = Math.Max(m_BoxWidth, Math.Max(1, lines.Max(l => l.Length)) * Height * 0.6), h = lines.Count * Height * 1.5;
			var m = new Matrix(); m.RotateZMatrix(m_Rotation); m.TranslateMatrix(m_Ins.x, m_Ins.y, m_Ins.z);
			return new List<gPoint[]> { new[] { new gPoint(0, 0), new gPoint(w, 0), new gPoint(w, -h), new gPoint(0, -h), new gPoint(0, 0) }.Select(m.Transform).ToArray() };
		}

		public override void Draw(vdRender render)
		{
			int i = 0;
			foreach (var line in GetActualStringArray())
			{
				var m = new Matrix(); m.RotateZMatrix(m_Rotation); m.TranslateMatrix(m_Ins.x, m_Ins.y, m_Ins.z);
				render.DrawText(this, line, m.Transform(new gPoint(0, -Height - i++ * Height * 1.5)), Height, m_Rotation, Style?.FontFile);
			}
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Dbl("BoxWidth", ref m_BoxWidth);
		}
	}

	/// <summary>An attribute definition of a block: a text that shows its tag.</summary>
	public class vdAttribDef : vdText
	{
		string m_Tag = "";
		bool m_Invisible;

		public string TagString
		{
			get { return m_Tag; }
			set { Set(ref m_Tag, value ?? "", "TagString"); }
		}

		/// <summary>The default value (TextString).</summary>
		public string ValueString
		{
			get { return TextString; }
			set { TextString = value; }
		}

		public bool InVisibleMode
		{
			get { return m_Invisible; }
			set { Set(ref m_Invisible, value, "InVisibleMode"); }
		}

		protected override string ShownText => m_Tag;

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Str("Tag", ref m_Tag);
			s.Bool("Invisible", ref m_Invisible);
		}
	}

	/// <summary>An attribute of an insert: a tag and the value shown.</summary>
	public class vdAttrib : vdAttribDef
	{
		public override void Draw(vdRender render)
		{
			if (!InVisibleMode) render.DrawText(this, ValueString, m_Ins, Height, m_Rotation, Style?.FontFile);
		}
	}

	/// <summary>
	/// A block placed at InsertionPoint, scaled by Xscale/Yscale then turned by Rotation (radians).
	/// Its attributes are in the insert's world space.
	/// </summary>
	public class vdInsert : vdFigure
	{
		vdBlock m_Block;
		gPoint m_Ins = new gPoint();
		double m_Xscale = 1, m_Yscale = 1, m_Rotation;
		vdCollection<vdAttrib> m_Attributes = new vdCollection<vdAttrib>();

		public vdInsert()
		{
		}

		/// <summary>Places the block; its attribute definitions become attributes with their default values.</summary>
		public vdInsert(vdDocument doc, vdBlock block, gPoint insertionPoint, double rotation, double xScale, double yScale, double zScale)
		{
			SetUnRegisterDocument(doc);
			m_Block = block; m_Ins = new gPoint(insertionPoint); m_Rotation = rotation; m_Xscale = xScale; m_Yscale = yScale;
			if (block == null) return;
			foreach (vdAttribDef def in block.Entities.OfType<vdAttribDef>())
			{
				var a = new vdAttrib();
				a.SetUnRegisterDocument(doc);
				vdXmlSerializer.Copy(def, a);
				a.Transform(InsertMatrix);
				m_Attributes.Add(a);
			}
		}

		public vdBlock Block
		{
			get { return m_Block; }
			set { Set(ref m_Block, value, "Block"); }
		}

		public gPoint InsertionPoint
		{
			get { return m_Ins; }
			set { Set(ref m_Ins, value, "InsertionPoint"); }
		}

		public double Xscale
		{
			get { return m_Xscale; }
			set { Set(ref m_Xscale, value, "Xscale"); }
		}

		public double Yscale
		{
			get { return m_Yscale; }
			set { Set(ref m_Yscale, value, "Yscale"); }
		}

		public double Rotation
		{
			get { return m_Rotation; }
			set { Set(ref m_Rotation, value, "Rotation"); }
		}

		public vdCollection<vdAttrib> Attributes => m_Attributes;

		/// <summary>From the block's space to the insert's space.</summary>
		public Matrix InsertMatrix
		{
			get
			{
				var m = new Matrix();
				m.ScaleMatrix(m_Xscale, m_Yscale, 1); m.RotateZMatrix(m_Rotation); m.TranslateMatrix(m_Ins.x, m_Ins.y, m_Ins.z);
				return m;
			}
		}

		IEnumerable<vdFigure> BlockFigures => m_Block == null ? new vdFigure[0] : m_Block.Entities.Where(f => !f.Deleted && !(f is vdAttribDef));

		/// <summary>The box of the block's figures as placed (attributes not included).</summary>
		public Box GetBoundingBox()
		{
			return GetBox(null, false);
		}

		public override Box BoundingBox => GetBox(null, true);

		internal override Box GetBox(Matrix m)
		{
			return GetBox(m, true);
		}

		Box GetBox(Matrix m, bool withAttributes)
		{
			var im = InsertMatrix;
			if (m != null) im.Multiply(m);
			var box = new Box();
			foreach (var f in BlockFigures) box.AddBox(f.GetBox(im));
			if (withAttributes)
				foreach (var a in m_Attributes) if (!a.InVisibleMode) box.AddBox(a.GetBox(m));
			return box;
		}

		public override List<gPoint[]> GetOutline()
		{
			var im = InsertMatrix;
			var list = BlockFigures.SelectMany(f => f.GetOutline()).Select(pts => pts.Select(im.Transform).ToArray()).ToList();
			list.AddRange(m_Attributes.Where(a => !a.InVisibleMode).SelectMany(a => a.GetOutline()));
			return list;
		}

		public override bool HitTest(gPoint p, double tol)
		{
			var im = InsertMatrix;
			var local = im.GetInvertion().Transform(p);
			return BlockFigures.Any(f => f.HitTest(local, tol / Math.Max(1e-12, im.ScaleX))) || m_Attributes.Any(a => !a.InVisibleMode && a.HitTest(p, tol));
		}

		public override void Draw(vdRender render)
		{
			render.PushMatrix(InsertMatrix, this);
			foreach (var f in BlockFigures) render.DrawFigure(f);
			render.PopMatrix();
			foreach (var a in m_Attributes) render.DrawFigure(a);
		}

		protected override void DoTransform(Matrix m)
		{
			var unitX = m.Transform(InsertMatrix.Transform(new gPoint(1, 0)));
			var unitY = m.Transform(InsertMatrix.Transform(new gPoint(0, 1)));
			m_Ins = m.Transform(m_Ins);
			m_Rotation = Math.Atan2(unitX.y - m_Ins.y, unitX.x - m_Ins.x);
			m_Xscale = Math.Sign(m_Xscale) * m_Ins.Distance2D(unitX);
			m_Yscale = Math.Sign(m_Yscale) * m_Ins.Distance2D(unitY) * (m.Mirrors ? -1 : 1);
			foreach (var a in m_Attributes) a.Transform(m);
		}

		/// <summary>
		/// Copies of the block's figures placed as the insert places them (not added to a document);
		/// figures on layer "0" take the insert's layer. Attributes become texts of their values.
		/// </summary>
		public vdEntities Explode()
		{
			var ents = new vdEntities();
			var im = InsertMatrix;
			foreach (var f in BlockFigures)
			{
				var c = (vdFigure)f.Clone(Document);
				if (c.Layer == null || c.Layer.Name == "0") c.Layer = Layer;
				c.Transform(im);
				ents.Add(c);
			}
			foreach (var a in m_Attributes.Where(a => !a.InVisibleMode))
			{
				var t = new vdText();
				t.SetUnRegisterDocument(Document);
				t.Layer = a.Layer ?? Layer; t.PenColor = a.PenColor; t.TextString = a.ValueString; t.InsertionPoint = a.InsertionPoint; t.Height = a.Height; t.Rotation = a.Rotation;
				ents.Add(t);
			}
			return ents;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Block("Block", ref m_Block);
			s.Pt("InsertionPoint", ref m_Ins);
			s.Dbl("Xscale", ref m_Xscale);
			s.Dbl("Yscale", ref m_Yscale);
			s.Dbl("Rotation", ref m_Rotation);
			s.Children("Attributes", m_Attributes);
		}
	}

	/// <summary>An aligned dimension between two points, its line offset to pass through LinePosition.</summary>
	public class vdDimension : vdFigure
	{
		gPoint m_P1 = new gPoint(), m_P2 = new gPoint(), m_Pos = new gPoint();
		string m_Text = "";
		double m_TextHeight = 1;

		public gPoint DefPoint1
		{
			get { return m_P1; }
			set { Set(ref m_P1, value, "DefPoint1"); }
		}

		public gPoint DefPoint2
		{
			get { return m_P2; }
			set { Set(ref m_P2, value, "DefPoint2"); }
		}

		public gPoint LinePosition
		{
			get { return m_Pos; }
			set { Set(ref m_Pos, value, "LinePosition"); }
		}

		public double TextHeight
		{
			get { return m_TextHeight; }
			set { Set(ref m_TextHeight, value, "TextHeight"); }
		}

		public double DimLength => m_P1.Distance2D(m_P2);

		/// <summary>Text shown instead of the measured length ("" shows the length; "&lt;&gt;" stands for it).</summary>
		public string dimText
		{
			get { return m_Text; }
			set { Set(ref m_Text, value ?? "", "dimText"); }
		}

		protected override string GeometryProperty => "DefPoint1";

		gPoint[] DimLine()
		{
			double len = DimLength;
			if (len == 0) return new[] { m_P1, m_P2 };
			double nx = -(m_P2.y - m_P1.y) / len, ny = (m_P2.x - m_P1.x) / len;
			double off = (m_Pos.x - m_P1.x) * nx + (m_Pos.y - m_P1.y) * ny;
			return new[] { new gPoint(m_P1.x + nx * off, m_P1.y + ny * off), new gPoint(m_P2.x + nx * off, m_P2.y + ny * off) };
		}

		public override List<gPoint[]> GetOutline()
		{
			var d = DimLine();
			return new List<gPoint[]> { new[] { m_P1, d[0] }, d, new[] { m_P2, d[1] } };
		}

		public override void Draw(vdRender render)
		{
			base.Draw(render);
			var d = DimLine();
			string len = Math.Round(DimLength, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
			string txt = m_Text == "" ? len : m_Text.Replace("<>", len);
			render.DrawText(this, txt, new gPoint((d[0].x + d[1].x) / 2, (d[0].y + d[1].y) / 2 + m_TextHeight * 0.2), m_TextHeight, Math.Atan2(d[1].y - d[0].y, d[1].x - d[0].x), null);
		}

		protected override void DoTransform(Matrix m)
		{
			m_P1 = m.Transform(m_P1); m_P2 = m.Transform(m_P2); m_Pos = m.Transform(m_Pos);
		}

		public override void Serialize(vdXmlSerializer s)
		{
			base.Serialize(s);
			s.Pt("DefPoint1", ref m_P1);
			s.Pt("DefPoint2", ref m_P2);
			s.Pt("LinePosition", ref m_Pos);
			s.Str("Text", ref m_Text);
			s.Dbl("TextHeight", ref m_TextHeight);
		}
	}
}
