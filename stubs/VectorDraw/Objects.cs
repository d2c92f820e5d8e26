// Stand-in for the VectorDraw CAD engine: a plain replacement (no DWG/DXF, 2-D only).
// This file: the document, its layout and view, layers, blocks, line and text styles, colours.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Actions;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Professional.Actions;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdActionUtilities;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;
using VectorDraw.WinMessages;

namespace VectorDraw.Professional.vdObjects
{
	public class vdHandle
	{
		public vdHandle(ulong value)
		{
			Value = value;
		}

		public ulong Value { get; }

		public override bool Equals(object obj)
		{
			return obj is vdHandle h && h.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>A colour, or "by layer" (then the layer's colour is used).</summary>
	public class vdColor
	{
		public vdColor()
		{
			ByLayer = true;
		}

		public vdColor(Color c)
		{
			SystemColor = c;
		}

		public Color SystemColor { get; set; } = Color.Black;
		public bool ByLayer { get; set; }

		public Color AsSystemColor()
		{
			return SystemColor;
		}

		public void CopyFrom(vdColor c)
		{
			SystemColor = c.SystemColor; ByLayer = c.ByLayer;
		}
	}

	public class vdHatchProperties
	{
		public vdHatchProperties()
		{
		}

		public vdHatchProperties(VdConstFill mode)
		{
			FillMode = mode;
		}

		public VdConstFill FillMode { get; set; }
		public vdColor FillColor { get; set; } = new vdColor();
		/// <summary>0 opaque ... 255 fully transparent.</summary>
		public byte Solid2dTransparency { get; set; }
	}

	/// <summary>A stack of boolean states (freeze flags): Push/Pop keep their count; Value is the top or the default.</summary>
	public class vdFreezeStack
	{
		readonly Stack<bool> m_Stack = new Stack<bool>();
		readonly bool m_Default;

		internal vdFreezeStack(bool defaultValue)
		{
			m_Default = defaultValue;
		}

		public bool Value => m_Stack.Count > 0 ? m_Stack.Peek() : m_Default;

		public void Push(bool value)
		{
			m_Stack.Push(value);
		}

		public bool Pop()
		{
			return m_Stack.Count > 0 ? m_Stack.Pop() : m_Default;
		}
	}

	/// <summary>Undo recording switch: no undo is kept by the stand-in; only the enable stack is.</summary>
	public class vdUndoHistory
	{
		readonly vdFreezeStack m_Enable = new vdFreezeStack(true);

		public void PushEnable(bool enable)
		{
			m_Enable.Push(enable);
		}

		public void PopEnable()
		{
			m_Enable.Pop();
		}
	}

	public class vdLayer : vdPrimary, INamed
	{
		string m_Name;
		vdColor m_PenColor = new vdColor(Color.Black);
		bool m_Frozen, m_Lock;
		VdConstLineWeight m_LineWeight = VdConstLineWeight.LW_0;
		vdLineType m_LineType;

		public vdLayer()
		{
		}

		public vdLayer(vdDocument doc, string name)
		{
			SetUnRegisterDocument(doc);
			m_Name = name;
		}

		public string Name
		{
			get { return m_Name; }
			set { Set(ref m_Name, value, "Name"); }
		}

		public vdColor PenColor
		{
			get { return m_PenColor; }
			set { Set(ref m_PenColor, value ?? new vdColor(Color.Black), "PenColor"); }
		}

		public VdConstLineWeight LineWeight
		{
			get { return m_LineWeight; }
			set { Set(ref m_LineWeight, value, "LineWeight"); }
		}

		public vdLineType LineType
		{
			get { return m_LineType; }
			set { Set(ref m_LineType, value, "LineType"); }
		}

		public bool Lock
		{
			get { return m_Lock; }
			set { Set(ref m_Lock, value, "Lock"); }
		}

		public bool Frozen
		{
			get { return m_Frozen; }
			set { Set(ref m_Frozen, value, "Frozen"); }
		}

		public bool IsFrozen()
		{
			return Frozen;
		}

		/// <summary>Freezes or thaws; redraw or regen true repaint the document at once.</summary>
		public void SetFrozen(bool frozen, bool redraw, bool regen)
		{
			Frozen = frozen;
			if (redraw || regen) Document?.Redraw(true); else Document?.Invalidate(null, 0);
		}

		/// <summary>The live (not deleted) entities of the model that are on this layer.</summary>
		public vdEntities GetReferenceObjects()
		{
			var ents = new vdEntities();
			if (Document != null)
				foreach (var f in Document.Model.Entities)
					if (f.Layer == this && !f.Deleted) ents.Add(f);
			return ents;
		}

		public override void Serialize(vdXmlSerializer s)
		{
			s.Str("Name", ref m_Name);
			s.Color("Color", ref m_PenColor);
			s.Bool("Frozen", ref m_Frozen);
			s.Bool("Lock", ref m_Lock);
			int lw = (int)m_LineWeight;
			s.Int("LineWeight", ref lw);
			m_LineWeight = (VdConstLineWeight)lw;
			s.LineType("LineType", ref m_LineType);
		}
	}

	/// <summary>A dash pattern: lengths in drawing units, dashes positive, gaps negative.</summary>
	public class vdLineType : vdPrimary, INamed
	{
		string m_Name;
		double[] m_Segments = new double[0];

		public vdLineType()
		{
		}

		public vdLineType(string name, params double[] segments)
		{
			m_Name = name; m_Segments = segments;
		}

		public string Name => m_Name;
		public double[] Segments => m_Segments;

		public override void Serialize(vdXmlSerializer s)
		{
			s.Str("Name", ref m_Name);
			s.Doubles("Segments", ref m_Segments);
		}
	}

	public class vdTextstyle : vdPrimary, INamed
	{
		string m_Name, m_FontFile = "Arial";
		double m_Height;

		public vdTextstyle()
		{
		}

		public vdTextstyle(string name)
		{
			m_Name = name;
		}

		public string Name => m_Name;

		/// <summary>The font family name.</summary>
		public string FontFile
		{
			get { return m_FontFile; }
			set { m_FontFile = value; }
		}

		/// <summary>Fixed text height; 0 lets each text keep its own.</summary>
		public double Height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public override void Serialize(vdXmlSerializer s)
		{
			s.Str("Name", ref m_Name);
			s.Str("Font", ref m_FontFile);
			s.Dbl("Height", ref m_Height);
		}
	}

	/// <summary>
	/// A block definition. With an ExternalReferencePath it is an external reference: its content is
	/// the model of that drawing file (relative paths are taken from the owning drawing's folder).
	/// </summary>
	public class vdBlock : vdPrimary, INamed
	{
		string m_Name, m_XrefPath = "";
		vdEntities m_Entities;
		vdDocument m_XrefDoc;

		public vdBlock()
		{
		}

		public vdBlock(vdDocument doc, string name)
		{
			SetUnRegisterDocument(doc);
			m_Name = name;
		}

		public string Name
		{
			get { return m_Name; }
			set { Set(ref m_Name, value, "Name"); }
		}

		public string ExternalReferencePath
		{
			get { return m_XrefPath; }
			set { m_XrefPath = value ?? ""; m_XrefDoc = null; }
		}

		public bool IsXref => m_XrefPath != "";

		/// <summary>The block's figures; for an external reference, the referenced drawing's model figures.</summary>
		public vdEntities Entities
		{
			get
			{
				if (IsXref) return XrefDocument?.Model.Entities ?? new vdEntities();
				return m_Entities ?? (m_Entities = new vdEntities(Document));
			}
		}

		internal vdDocument XrefDocument
		{
			get
			{
				if (!IsXref || m_XrefDoc != null) return m_XrefDoc;
				string path = m_XrefPath;
				if (!Path.IsPathRooted(path) && Document?.FileName != null) path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Document.FileName)), path);
				var doc = new vdDocument();
				if (File.Exists(path) && doc.Open(path)) m_XrefDoc = doc;
				return m_XrefDoc;
			}
		}

		/// <summary>
		/// A document holding the block: for an external reference the referenced drawing itself,
		/// otherwise a new document with copies of the block's figures in its model.
		/// </summary>
		public vdDocument ToDocument()
		{
			if (IsXref) return XrefDocument;
			var doc = new vdDocument();
			foreach (var f in Entities) doc.Model.Entities.Add((vdFigure)f.Clone(doc));
			return doc;
		}

		/// <summary>Makes an external reference a plain block holding copies of the referenced model (bind).</summary>
		internal void Bind()
		{
			var src = XrefDocument;
			m_XrefPath = "";
			m_XrefDoc = null;
			m_Entities = new vdEntities(Document);
			if (src != null)
				foreach (var f in src.Model.Entities) m_Entities.Add((vdFigure)f.Clone(Document));
		}

		public override void Serialize(vdXmlSerializer s)
		{
			s.Str("Name", ref m_Name);
			s.Str("Xref", ref m_XrefPath);
			if (!IsXref) s.Entities(Entities);
		}
	}

	/// <summary>The model space: its entities and the view (centre, height in drawing units, display size).</summary>
	public class vdLayout : vdPrimary
	{
		readonly vdEntities m_Entities;
		readonly Stack<Tuple<gPoint, double>> m_Previous = new Stack<Tuple<gPoint, double>>();

		internal vdLayout(vdDocument doc)
		{
			SetUnRegisterDocument(doc);
			m_Entities = new vdEntities(doc);
		}

		public vdEntities Entities => m_Entities;
		public BaseAction OverAllActiveAction { get; } = new BaseAction { MouseLocation = new gPoint() };
		public gPoint ViewCenter { get; set; } = new gPoint();
		/// <summary>Height of the view in drawing units.</summary>
		public double ViewSize { get; set; } = 100;
		public int DisplayHeight => Document.DisplaySize.Height;
		public int DisplayWidth => Document.DisplaySize.Width;
		public double PixelSize => ViewSize / Math.Max(1, DisplayHeight);
		public object ActiveActionRender => Document.ActiveRender;

		public Box ViewBox
		{
			get
			{
				double hw = DisplayWidth * PixelSize / 2, hh = ViewSize / 2;
				return new Box(new gPoint(ViewCenter.x - hw, ViewCenter.y - hh), new gPoint(ViewCenter.x + hw, ViewCenter.y + hh));
			}
		}

		/// <summary>World to pixel: y grows downwards on screen.</summary>
		public Matrix World2PixelMatrix
		{
			get
			{
				var m = new Matrix();
				m.TranslateMatrix(-ViewCenter.x, -ViewCenter.y, 0);
				m.ScaleMatrix(1 / PixelSize, -1 / PixelSize, 1);
				m.TranslateMatrix(DisplayWidth / 2.0, DisplayHeight / 2.0, 0);
				return m;
			}
		}

		internal void SetView(gPoint center, double size)
		{
			m_Previous.Push(Tuple.Create(ViewCenter, ViewSize));
			ViewCenter = new gPoint(center); ViewSize = Math.Max(size, 1e-9);
		}

		internal void PreviousView()
		{
			if (m_Previous.Count == 0) return;
			var v = m_Previous.Pop();
			ViewCenter = v.Item1; ViewSize = v.Item2;
		}

		/// <summary>
		/// The figures under a pixel, front-most first and, inside inserts, the innermost figure first;
		/// mats holds for each the matrix from its space to the world.
		/// </summary>
		public void GetInnerEntitiesListFromPoint(vdEntities ents, Point pixel, int pickSize, out vdArray<vdFigure> list, out vdArray<Matrix> mats, bool skipLocked)
		{
			list = new vdArray<vdFigure>(); mats = new vdArray<Matrix>();
			var w = World2PixelMatrix.GetInvertion().Transform(new gPoint(pixel.X, pixel.Y));
			double tol = pickSize * PixelSize;
			foreach (var f in ents.Reverse())
			{
				if (f.Deleted || f.Layer != null && (f.Layer.Frozen || skipLocked && f.Layer.Lock) || !f.HitTest(w, tol)) continue;
				var m = new Matrix();
				var chain = new List<vdFigure> { f };
				var mchain = new List<Matrix> { m };
				var ins = f as vdInsert;
				while (ins != null)
				{
					var im = ins.InsertMatrix; im.Multiply(mchain[0]);
					var local = im.GetInvertion().Transform(w);
					var inner = ins.Block.Entities.Reverse().FirstOrDefault(e => !e.Deleted && !(e is vdAttribDef) && e.HitTest(local, tol / im.ScaleX));
					if (inner == null) break;
					chain.Insert(0, inner); mchain.Insert(0, im);
					ins = inner as vdInsert;
				}
				list.AddRange(chain); mats.AddRange(mchain);
				break;
			}
		}
	}

	public delegate void BeforeModifyObjectEventHandler(object sender, string propertyname, object newvalue, ref bool cancel);
	public delegate void AfterModifyObjectEventHandler(object sender, string propertyname);
	public delegate void ActionJobLoopExEventHandler(object sender, object action, MessageManager.MSG msg, ref bool cancel);

	/// <summary>
	/// A drawing: layers, line types, text styles, blocks and the model with its view. It keeps the
	/// handle table, raises the modify and draw events, holds the grip selection and the command
	/// state, and reads and writes its own plain XML format (.vdml).
	/// </summary>
	public class vdDocument
	{
		static int m_NextDocId;
		readonly Dictionary<ulong, vdPrimary> m_Handles = new Dictionary<ulong, vdPrimary>();
		ulong m_NextHandle = 1;
		vdLayout m_Model;
		vdSelection m_Grips = new vdSelection();

		public delegate void FigureDrawEventHandler(object sender, vdRender render, ref bool cancel);

		public enum LockLayerMethodEnum
		{
			lmNone = 0,
			lmSearchLeaf = 1,
			lmDisableGetObjectGrips = 2,
		}

		public vdDocument()
		{
			Id = ++m_NextDocId;
			CommandAction = new vdCommandAction(this);
			ActionUtility = new vdActionUtility(this);
			ActiveRender = new vdRender(this);
			ClearAll();
		}

		public int Id { get; }
		public string FileName { get; private set; }
		public vdLayers Layers { get; private set; }
		public vdLineTypes LineTypes { get; private set; }
		public vdTextstyles TextStyles { get; private set; }
		public vdBlocks Blocks { get; private set; }
		public vdLayout Model => m_Model;
		public vdLayout ActiveLayOut { get; set; }
		public vdLayer ActiveLayer { get; set; }
		public vdTextstyle ActiveTextStyle { get; set; }
		public vdRenderGlobalProperties GlobalRenderProperties { get; } = new vdRenderGlobalProperties();
		public vdRender ActiveRender { get; }
		public vdCommandAction CommandAction { get; }
		public vdActionUtility ActionUtility { get; }
		public vdUndoHistory UndoHistory { get; } = new vdUndoHistory();
		/// <summary>Draw events (OnDrawFigure) are frozen unless false is pushed.</summary>
		public vdFreezeStack FreezeEntityDrawEvents { get; } = new vdFreezeStack(true);
		public vdFreezeStack FreezeModifyEvents { get; } = new vdFreezeStack(false);
		/// <summary>While true is on top, commands that wait for input return cancelled at once.</summary>
		public vdFreezeStack FreezeActionsStack { get; } = new vdFreezeStack(false);
		public Stack<LockLayerMethodEnum> LockLayerMethodStack { get; } = new Stack<LockLayerMethodEnum>();
		public LockLayerMethodEnum LockLayerMethod => LockLayerMethodStack.Count > 0 ? LockLayerMethodStack.Peek() : LockLayerMethodEnum.lmNone;
		public bool ShowUCSAxis { get; set; } = true;

		public string ToolTipText
		{
			get { return m_ToolTipText; }
			set { m_ToolTipText = value ?? ""; Control?.SetPrompt(m_ToolTipText); }
		}
		string m_ToolTipText = "";

		public event BeforeModifyObjectEventHandler OnBeforeModifyObject;
		public event AfterModifyObjectEventHandler OnAfterModifyObject;
		public event FigureDrawEventHandler OnDrawFigure;
		public event ActionJobLoopExEventHandler OnActionJobLoopEx;
		/// <summary>Raised for every point a command receives; the handler may change it.</summary>
		public event FilterActionPointEventHandler OnFilterActionPoint;

		/// <summary>The control that shows the document, if any.</summary>
		internal VectorDraw.Professional.Control.VectorDrawBaseControl Control { get; set; }

		internal Size DisplaySize => Control != null && Control.ClientSize.Width > 0 && Control.ClientSize.Height > 0 ? Control.ClientSize : new Size(800, 600);

		/// <summary>The external-reference documents of the document's blocks.</summary>
		public IEnumerable<vdDocument> ExternalReferences => Blocks.Where(b => b.IsXref && b.XrefDocument != null).Select(b => b.XrefDocument).ToList();

		public Matrix World2PixelMatrix => ActiveLayOut.World2PixelMatrix;
		/// <summary>View coordinates are world coordinates in this 2-D stand-in (no view rotation, no UCS).</summary>
		public Matrix View2WorldMatrix => new Matrix();
		public Matrix User2WorldMatrix => new Matrix();

		public double ViewSize
		{
			get { return ActiveLayOut.ViewSize; }
			set { ActiveLayOut.SetView(ActiveLayOut.ViewCenter, value); Invalidate(null, 0); }
		}

		internal vdHandle RegisterHandle(vdPrimary obj, ulong value)
		{
			if (value == 0) value = m_NextHandle;
			m_NextHandle = Math.Max(m_NextHandle, value + 1);
			m_Handles[value] = obj;
			return new vdHandle(value);
		}

		public object FindFromHandle(vdHandle handle, Type type)
		{
			vdPrimary obj;
			if (handle == null || !m_Handles.TryGetValue(handle.Value, out obj)) return null;
			return type == null || type.IsInstanceOfType(obj) ? obj : null;
		}

		public vdLayer GetLayer(string name, bool create)
		{
			var l = Layers.FindName(name);
			if (l == null && create) Layers.Add(l = new vdLayer(this, name));
			return l;
		}

		internal bool RaiseBeforeModify(vdPrimary obj, string prop, object value)
		{
			if (FreezeModifyEvents.Value || OnBeforeModifyObject == null) return true;
			bool cancel = false;
			OnBeforeModifyObject(obj, prop, value, ref cancel);
			return !cancel;
		}

		internal void RaiseAfterModify(vdPrimary obj, string prop)
		{
			if (!FreezeModifyEvents.Value) OnAfterModifyObject?.Invoke(obj, prop);
			Invalidate(null, 0);
		}

		internal bool RaiseDrawFigure(vdFigure fig, vdRender render)
		{
			if (FreezeEntityDrawEvents.Value || OnDrawFigure == null) return true;
			bool cancel = false;
			OnDrawFigure(fig, render, ref cancel);
			return !cancel;
		}

		internal bool RaiseActionJobLoop(object action, int message, int wParam)
		{
			bool cancel = false;
			OnActionJobLoopEx?.Invoke(this, action, new MessageManager.MSG { message = message, wParam = (IntPtr)wParam }, ref cancel);
			return !cancel;
		}

		internal void FilterPoint(object action, ref gPoint pt)
		{
			OnFilterActionPoint?.Invoke(this, action, ref pt);
		}

		/// <summary>Removes the deleted figures from the model and the blocks.</summary>
		public void ClearEraseItems()
		{
			Model.Entities.Purge();
			foreach (var b in Blocks) if (!b.IsXref) b.Entities.Purge();
			m_Grips.Where(f => f.Deleted).ToList().ForEach(f => m_Grips.Remove(f));
			foreach (var k in m_Handles.Where(kv => kv.Value.Deleted).Select(kv => kv.Key).ToList()) m_Handles.Remove(k);
		}

		/// <summary>Renders the view now (raising OnDrawFigure for each drawn figure) and shows it.</summary>
		public void Redraw(bool all)
		{
			ActiveRender.RenderDocument();
			Control?.Invalidate();
		}

		/// <summary>Marks the view for repainting (the given box widened by margin, or all when null).</summary>
		public void Invalidate(Box box, double margin)
		{
			ActiveRender.Dirty = true;
			Control?.Invalidate();
		}

		/// <summary>Draws one figure over the current view at once (raising OnDrawFigure for it).</summary>
		public void ActionDrawFigure(vdFigure fig, bool highlight)
		{
			ActiveRender.DrawOver(fig);
			Control?.Invalidate();
		}

		public vdSelection GetGripsCollection(bool create)
		{
			return m_Grips;
		}

		public void ClearAllGrips(vdSelection sel)
		{
			foreach (var f in sel) f.HighLight = false;
			sel.RemoveAllElements();
			Invalidate(null, 0);
		}

		/// <summary>The front-most visible figure of the active layout within the pick size of a world point.</summary>
		public vdFigure GetFigureAtPoint(gPoint pt)
		{
			vdArray<vdFigure> list; vdArray<Matrix> mats;
			var p = World2PixelMatrix.Transform(pt);
			ActiveLayOut.GetInnerEntitiesListFromPoint(ActiveLayOut.Entities, new Point((int)Math.Round(p.x), (int)Math.Round(p.y)), GlobalRenderProperties.PickSize, out list, out mats, false);
			return list.Count > 0 ? list[list.Count - 1] : null;
		}

		/// <summary>Takes the mouse position as the current location; true for a left press while no command waits.</summary>
		public bool HandleMouseDown(MouseEventArgs e)
		{
			ActiveLayOut.OverAllActiveAction.MouseLocation = World2PixelMatrix.GetInvertion().Transform(new gPoint(e.X, e.Y));
			return e.Button == MouseButtons.Left && !InAction();
		}

		public bool InAction()
		{
			return ActionUtility.Waiting;
		}

		/// <summary>Passes a string to the waiting command as if typed on the command line.</summary>
		public void SendCommandActionString(string text)
		{
			ActionUtility.Post(text);
		}

		public void ZoomExtents()
		{
			var box = ActiveLayOut.Entities.GetBoundingBox(true, true);
			if (box.IsEmpty) return;
			double aspect = (double)ActiveLayOut.DisplayWidth / Math.Max(1, ActiveLayOut.DisplayHeight);
			ActiveLayOut.SetView(box.MidPoint, Math.Max(Math.Max(box.Height, box.Width / aspect) * 1.05, 1e-6));
			Invalidate(null, 0);
		}

		public void ZoomWindow(gPoint p1, gPoint p2)
		{
			var box = new Box(p1, p2);
			double aspect = (double)ActiveLayOut.DisplayWidth / Math.Max(1, ActiveLayOut.DisplayHeight);
			ActiveLayOut.SetView(box.MidPoint, Math.Max(box.Height, box.Width / aspect));
			Invalidate(null, 0);
		}

		public void ZoomPrevious()
		{
			ActiveLayOut.PreviousView();
			Invalidate(null, 0);
		}

		/// <summary>Asks the user for a window (two corners) and zooms to it.</summary>
		public void ZoomW()
		{
			gPoint p1, p2;
			if (ActionUtility.getUserPoint("First corner", out p1) != StatusCode.Success) return;
			if (ActionUtility.getUserRectCorner("Other corner", p1, out p2) != StatusCode.Success) return;
			ZoomWindow(p1, p2);
			Redraw(true);
		}

		/// <summary>Empties the document and gives it the defaults.</summary>
		public void ClearAll()
		{
			ClearTables();
			EnsureDefaults();
		}

		void ClearTables()
		{
			m_Handles.Clear(); m_NextHandle = 1;
			Layers = new vdLayers { m_Doc = this };
			LineTypes = new vdLineTypes { m_Doc = this };
			TextStyles = new vdTextstyles { m_Doc = this };
			Blocks = new vdBlocks { m_Doc = this };
			m_Model = new vdLayout(this);
			ActiveLayOut = m_Model;
			m_Grips = new vdSelection();
			ActiveLayer = null; ActiveTextStyle = null;
			FileName = null;
		}

		/// <summary>Layer "0", the STANDARD text style and the CONTINUOUS and DASHED0 line types exist; an active layer is set.</summary>
		public void EnsureDefaults()
		{
			var l0 = GetLayer("0", true);
			if (ActiveLayer == null) ActiveLayer = l0;
			if (LineTypes.FindName("CONTINUOUS") == null) LineTypes.Add(new vdLineType("CONTINUOUS"));
			if (LineTypes.FindName("DASHED0") == null) LineTypes.Add(new vdLineType("DASHED0", 0.5, -0.25));
			if (TextStyles.FindName("STANDARD") == null) TextStyles.Add(new vdTextstyle("STANDARD"));
			if (ActiveTextStyle == null) ActiveTextStyle = TextStyles.FindName("STANDARD");
		}

		/// <summary>Copies the layers, line types, styles, blocks and model figures of src into this document.</summary>
		public void CopyDocument(vdDocument src, bool copyView)
		{
			if (src == null) return;
			vdXmlSerializer.Merge(src, this);
			if (copyView) ActiveLayOut.SetView(src.ActiveLayOut.ViewCenter, src.ActiveLayOut.ViewSize);
		}

		/// <summary>Reads a drawing written by SaveAs; false (and the document left empty) when it can't.</summary>
		public bool Open(string fileName)
		{
			ClearTables();
			bool ok = vdXmlSerializer.Load(this, fileName);
			EnsureDefaults();
			if (!ok) return false;
			FileName = fileName;
			ZoomExtents();
			return true;
		}

		public bool SaveAs(string fileName)
		{
			ClearEraseItems();
			vdXmlSerializer.Save(this, fileName);
			FileName = fileName;
			return true;
		}
	}
}
