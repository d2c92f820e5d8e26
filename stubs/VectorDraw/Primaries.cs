// Stand-in for the VectorDraw CAD engine: a plain replacement (no DWG/DXF, 2-D only).
// This file: the base objects (handles, extended properties, modify events), constants and collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.Constants
{
	public enum VdConstPlineFlag
	{
		VdPLINE_OPEN = 0,
		VdPLINE_CLOSED = 1,
		PlFlagOPEN = 0,
		PlFlagCLOSE = 1,
	}

	public enum VdConstFill
	{
		VdFillModeNone = 0,
		VdFillModeSolid = 1,
	}

	/// <summary>Line weights in hundredths of a millimetre.</summary>
	public enum VdConstLineWeight
	{
		LW_0 = 0,
		LW_50 = 50,
		LW_100 = 100,
	}
}

namespace VectorDraw.Professional.vdPrimaries
{
	/// <summary>Gives the flag constants under the name Constants.VdConstPlineFlag as some callers write it.</summary>
	public static class Constants
	{
		public static class VdConstPlineFlag
		{
			public static readonly Professional.Constants.VdConstPlineFlag PlFlagOPEN = Professional.Constants.VdConstPlineFlag.PlFlagOPEN;
			public static readonly Professional.Constants.VdConstPlineFlag PlFlagCLOSE = Professional.Constants.VdConstPlineFlag.PlFlagCLOSE;
		}
	}

	public class vdObject
	{
	}

	/// <summary>One named extended property.</summary>
	public class vdXProperty
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}

	public class vdXProperties : vdCollection<vdXProperty>
	{
		public vdXProperty FindName(string name)
		{
			return this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Returns the property of that name, adding it (with a null value) when absent.</summary>
		public vdXProperty Add(string name)
		{
			var p = FindName(name);
			if (p == null) base.Add(p = new vdXProperty { Name = name });
			return p;
		}
	}

	/// <summary>
	/// An object of a document: handle, extended properties, deleted flag, and the before/after modify
	/// events that registered objects raise through their document when a property changes.
	/// </summary>
	public class vdPrimary : vdObject
	{
		vdDocument m_Doc;
		vdHandle m_Handle;
		bool m_Deleted;
		vdXProperties m_XProperties = new vdXProperties();

		public vdDocument Document => m_Doc;
		public vdHandle Handle => m_Handle;
		public ulong HandleId => m_Handle == null ? 0 : m_Handle.Value;
		public int Id => (int)HandleId;
		public bool IsDocumentRegister => m_Handle != null && m_Doc != null;
		public vdXProperties XProperties => m_XProperties;

		public bool Deleted
		{
			get { return m_Deleted; }
			set { Set(ref m_Deleted, value, "Deleted"); }
		}

		/// <summary>Binds the object to a document without registering it (no handle yet).</summary>
		public void SetUnRegisterDocument(vdDocument doc)
		{
			m_Doc = doc;
		}

		/// <summary>Binds to the document and gives the object a handle there (kept if it has one).</summary>
		internal void Register(vdDocument doc, ulong handle = 0)
		{
			m_Doc = doc;
			if (m_Handle == null || handle != 0) m_Handle = doc.RegisterHandle(this, handle);
		}

		public virtual void setDocumentDefaults()
		{
		}

		/// <summary>A copy bound (not registered) to doc, with the same properties and extended properties.</summary>
		public virtual object Clone(vdDocument doc)
		{
			var copy = (vdPrimary)Activator.CreateInstance(GetType(), true);
			copy.SetUnRegisterDocument(doc ?? m_Doc);
			vdXmlSerializer.Copy(this, copy);
			return copy;
		}

		public void Update()
		{
		}

		public void UpdateEx()
		{
		}

		public void Invalidate()
		{
			m_Doc?.Invalidate(null, 0);
		}

		/// <summary>Sets a field, raising OnBeforeModifyObject (which may cancel) and OnAfterModifyObject when registered.</summary>
		protected void Set<T>(ref T field, T value, string propertyName)
		{
			if (!BeforeModify(propertyName, value)) return;
			field = value;
			AfterModify(propertyName);
		}

		protected bool BeforeModify(string propertyName, object newValue)
		{
			return !IsDocumentRegister || m_Doc.RaiseBeforeModify(this, propertyName, newValue);
		}

		protected void AfterModify(string propertyName)
		{
			if (IsDocumentRegister) m_Doc.RaiseAfterModify(this, propertyName);
		}

		/// <summary>Reads or writes the properties kept in the drawing file.</summary>
		public virtual void Serialize(vdXmlSerializer s)
		{
		}
	}

	/// <summary>A drawable entity: layer, colour, bounding box, outline, transform and painting.</summary>
	public class vdFigure : vdPrimary
	{
		vdLayer m_Layer;
		vdColor m_PenColor = new vdColor();

		public vdLayer Layer
		{
			get { return m_Layer; }
			set { Set(ref m_Layer, value, "Layer"); }
		}

		public vdColor PenColor
		{
			get { return m_PenColor; }
			set { Set(ref m_PenColor, value ?? new vdColor(), "PenColor"); }
		}

		public bool HighLight { get; set; }
		public bool ShowGrips { get; set; } = true;

		/// <summary>Takes the active layer of the document.</summary>
		public override void setDocumentDefaults()
		{
			if (Document != null) m_Layer = Document.ActiveLayer;
		}

		/// <summary>The outline as point lists in the figure's own space (arcs as short chords).</summary>
		public virtual List<gPoint[]> GetOutline()
		{
			return new List<gPoint[]>();
		}

		/// <summary>True when the outline is a closed area that a pick inside counts as a hit.</summary>
		protected virtual bool FilledForPick => false;

		public virtual Box BoundingBox => GetBox(null);

		internal virtual Box GetBox(Matrix m)
		{
			var box = new Box();
			foreach (var pts in GetOutline())
				foreach (var p in pts) box.AddPoint(m == null ? p : m.Transform(p));
			return box;
		}

		/// <summary>The property named in the modify events of Transform.</summary>
		protected virtual string GeometryProperty => "InsertionPoint";

		/// <summary>Moves, rotates, scales or mirrors the figure; raises the modify events of its geometry property.</summary>
		public void Transform(Matrix m)
		{
			if (!BeforeModify(GeometryProperty, m)) return;
			DoTransform(m);
			AfterModify(GeometryProperty);
		}

		protected virtual void DoTransform(Matrix m)
		{
		}

		/// <summary>The colour the figure is painted with (its own, or its layer's when ByLayer).</summary>
		public System.Drawing.Color EffectiveColor(vdLayer byBlockLayer = null)
		{
			if (!m_PenColor.ByLayer) return m_PenColor.SystemColor;
			var l = m_Layer != null && m_Layer.Name == "0" && byBlockLayer != null ? byBlockLayer : m_Layer;
			return l == null ? System.Drawing.Color.Black : l.PenColor.SystemColor;
		}

		public virtual void Draw(vdRender render)
		{
			foreach (var pts in GetOutline()) render.DrawPolyline(this, pts);
		}

		/// <summary>True when p (in the figure's space) lies within tol of the outline, or inside a filled outline.</summary>
		public virtual bool HitTest(gPoint p, double tol)
		{
			foreach (var pts in GetOutline())
			{
				for (int i = 0; i + 1 < pts.Length; i++)
					if (SegmentDistance(p, pts[i], pts[i + 1]) <= tol) return true;
				if (pts.Length == 1 && pts[0].Distance2D(p) <= tol) return true;
				if (FilledForPick && Inside(p, pts)) return true;
			}
			return false;
		}

		static double SegmentDistance(gPoint p, gPoint a, gPoint b)
		{
			double dx = b.x - a.x, dy = b.y - a.y, l2 = dx * dx + dy * dy;
			double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2));
			return p.Distance2D(new gPoint(a.x + t * dx, a.y + t * dy));
		}

		static bool Inside(gPoint p, gPoint[] pts)
		{
			bool inside = false;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
				if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x) inside = !inside;
			return inside;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			s.Layer("Layer", ref m_Layer);
			s.Color("Color", ref m_PenColor);
		}
	}
}

namespace VectorDraw.Professional.vdCollections
{
	using VectorDraw.Professional.vdPrimaries;

	/// <summary>A list that enumerates a snapshot, so items may be added or removed while enumerating.</summary>
	public class vdCollection<T> : IEnumerable<T>
	{
		protected readonly List<T> m_Items = new List<T>();

		public int Count => m_Items.Count;
		public T this[int index] => m_Items[index];

		public virtual void Add(T item)
		{
			m_Items.Add(item);
		}

		public bool Remove(T item)
		{
			return m_Items.Remove(item);
		}

		public int IndexOf(T item)
		{
			return m_Items.IndexOf(item);
		}

		internal void Clear()
		{
			m_Items.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_Items.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>Named table objects (layers, blocks, line types, text styles): find by name ignoring case.</summary>
	public class vdNamedCollection<T> : vdCollection<T> where T : vdPrimary, INamed
	{
		internal vdDocument m_Doc;

		public T FindName(string name)
		{
			return m_Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Adds and registers the item in the owning document.</summary>
		public override void Add(T item)
		{
			if (m_Doc != null) item.Register(m_Doc);
			base.Add(item);
		}
	}

	public interface INamed
	{
		string Name { get; }
	}

	public class vdLayers : vdNamedCollection<vdLayer>
	{
	}

	public class vdBlocks : vdNamedCollection<vdBlock>
	{
	}

	public class vdLineTypes : vdNamedCollection<vdLineType>
	{
	}

	public class vdTextstyles : vdNamedCollection<vdTextstyle>
	{
	}

	/// <summary>
	/// The entities of a layout or block, in drawing order. Adding registers the figure in the
	/// owner's document (it gets a handle); ChangeOrder moves a figure to the back or the front.
	/// </summary>
	public class vdEntities : vdCollection<vdFigure>
	{
		vdDocument m_Doc;

		public vdEntities()
		{
		}

		internal vdEntities(vdDocument doc)
		{
			m_Doc = doc;
		}

		/// <summary>An unregistered list: Add keeps the figures as they are (no handles given).</summary>
		public void SetUnRegisterDocument(vdDocument doc)
		{
			m_Doc = null;
		}

		public override void Add(vdFigure fig)
		{
			if (fig == null) return;
			if (m_Doc != null)
			{
				fig.Register(m_Doc);
				if (fig.Layer == null) fig.setDocumentDefaults();
			}
			base.Add(fig);
			m_Doc?.Invalidate(null, 0);
		}

		public void AddItem(vdFigure fig)
		{
			Add(fig);
		}

		/// <summary>toBack true draws the figure first (behind the others), false last (in front).</summary>
		public void ChangeOrder(vdFigure fig, bool toBack)
		{
			if (fig == null || !m_Items.Remove(fig)) return;
			if (toBack) m_Items.Insert(0, fig); else m_Items.Add(fig);
		}

		public Box GetBoundingBox(bool visibleOnly, bool skipDeleted)
		{
			var box = new Box();
			foreach (var f in m_Items)
			{
				if (skipDeleted && f.Deleted) continue;
				if (visibleOnly && f.Layer != null && f.Layer.Frozen) continue;
				box.AddBox(f.BoundingBox);
			}
			return box;
		}

		internal void Purge()
		{
			m_Items.RemoveAll(f => f.Deleted);
		}
	}

	/// <summary>A selection set of figures.</summary>
	public class vdSelection : vdCollection<vdFigure>
	{
		public override void Add(vdFigure fig)
		{
			if (fig != null && !m_Items.Contains(fig)) base.Add(fig);
		}

		public void AddItem(vdFigure fig)
		{
			Add(fig);
		}

		public void AddRange(IEnumerable<vdFigure> figs)
		{
			foreach (var f in figs) Add(f);
		}

		public bool FindItem(vdFigure fig)
		{
			return m_Items.Contains(fig);
		}

		public void RemoveItem(vdFigure fig)
		{
			Remove(fig);
		}

		public void RemoveAllElements()
		{
			Clear();
		}
	}
}
