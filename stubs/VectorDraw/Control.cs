// Stand-in for the VectorDraw CAD engine: a plain replacement (no DWG/DXF, 2-D only).
// This file: the commands that wait for user input (points, rectangles, moves), and the Windows
// Forms controls that show a document, take mouse clicks and typed coordinates, zoom and select.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionJobs;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.WinMessages;

namespace VectorDraw.Professional.ActionJobs
{
	/// <summary>What a waiting command shows between its reference point and the mouse.</summary>
	public enum ActionRubber
	{
		None,
		Line,
		Rectangle,
		Move,
	}
}

namespace VectorDraw.Professional.vdActionUtilities
{
	public delegate void FilterActionPointEventHandler(object sender, object action, ref gPoint pt);
}

namespace VectorDraw.Professional.ActionUtilities
{
	public enum StatusCode
	{
		/// <summary>A point was given.</summary>
		Success,
		/// <summary>Escape, or the command was cancelled.</summary>
		Cancel,
		/// <summary>Enter on an empty command line, or a right click.</summary>
		Finish,
		/// <summary>A text that is not a point was typed; see LastString.</summary>
		String,
	}

	/// <summary>
	/// Gets input for the document's commands. Input comes from clicks in the control, from the
	/// command line ("x,y" or "x,y,z" + Enter, Enter alone finishes, Escape cancels), or from code
	/// through Post: what is posted while nothing waits is queued for the next request, so a test
	/// can post points before it starts a command. With nothing queued and no visible control (or
	/// while FreezeActionsStack holds true) a request returns Cancel at once.
	/// </summary>
	public class vdActionUtility
	{
		readonly vdDocument m_Doc;
		readonly Queue<object> m_Queue = new Queue<object>();
		object m_Result;

		internal vdActionUtility(vdDocument doc)
		{
			m_Doc = doc;
		}

		public bool Waiting { get; private set; }
		public string LastString { get; private set; } = "";

		/// <summary>Gives input: a gPoint, a string (as typed) or StatusCode.Cancel / StatusCode.Finish.</summary>
		public void Post(object input)
		{
			if (Waiting && m_Result == null) m_Result = input; else m_Queue.Enqueue(input);
		}

		public StatusCode getUserPoint(string prompt, out gPoint pt)
		{
			return Get(prompt, ActionRubber.None, null, null, out pt);
		}

		/// <summary>A point, with a rubber line from reference.</summary>
		public StatusCode getUserPoint(string prompt, gPoint reference, out gPoint pt)
		{
			return Get(prompt, ActionRubber.Line, reference, null, out pt);
		}

		/// <summary>The other corner of a rectangle, with a rubber rectangle from corner.</summary>
		public StatusCode getUserRectCorner(string prompt, gPoint corner, out gPoint pt)
		{
			return Get(prompt, ActionRubber.Rectangle, corner, null, out pt);
		}

		internal StatusCode Get(string prompt, ActionRubber rubber, gPoint reference, vdSelection preview, out gPoint pt)
		{
			pt = null;
			if (Waiting || m_Doc.FreezeActionsStack.Value) return StatusCode.Cancel;
			var action = m_Doc.ActiveLayOut.OverAllActiveAction;
			action.Prompt = prompt; action.Rubber = rubber; action.ReferencePoint = reference; action.Preview = preview;
			var ctl = m_Doc.Control;
			try
			{
				m_Result = null;
				Waiting = true;
				if (m_Queue.Count > 0) m_Result = m_Queue.Dequeue();
				else if (ctl == null || ctl.IsDisposed || !ctl.Visible) m_Result = StatusCode.Cancel;
				else
				{
					ctl.SetPrompt(prompt);
					ctl.Invalidate();
					// The drawing takes the keyboard (unless its command line has it), so that Escape cancels the pick at once.
					if (!ctl.Parent.ContainsFocus) ctl.Focus();
					// Closing the window that holds the drawing cancels the pick; the window closes after it, in the
					// application's own loop (under Mono, Application.Run does not end for a main window closed in this one).
					Form form = ctl.FindForm();
					var close = new CloseFilter { Window = form.Handle };
					Application.AddMessageFilter(close);
					while (m_Result == null)
					{
						Application.DoEvents();
						if (close.Seen || ctl.IsDisposed || !ctl.Visible) m_Result = StatusCode.Cancel; else Thread.Sleep(10);
					}
					Application.RemoveMessageFilter(close);
					if (close.Seen) form.BeginInvoke(new Action(form.Close));
				}
			}
			finally
			{
				Waiting = false;
				action.Rubber = ActionRubber.None; action.Preview = null;
				if (ctl != null && !ctl.IsDisposed) { ctl.SetPrompt(m_Doc.ToolTipText); ctl.Invalidate(); }
			}
			var r = m_Result;
			m_Result = null;
			if (r is string)
			{
				var s = ((string)r).Trim();
				if (s == "") return StatusCode.Finish;
				r = gPoint.Parse(s);
				if (r == null) { LastString = s; return StatusCode.String; }
			}
			if (!(r is gPoint)) return r is StatusCode ? (StatusCode)r : StatusCode.Cancel;
			pt = new gPoint((gPoint)r);
			m_Doc.FilterPoint(action, ref pt);
			action.MouseLocation = pt;
			return StatusCode.Success;
		}
	}

	/// <summary>Holds back the close message (WM_CLOSE) of a window, and notes it.</summary>
	class CloseFilter : IMessageFilter
	{
		public IntPtr Window;
		public bool Seen;

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg != 0x10 || m.HWnd != Window) return false;
			return Seen = true;
		}
	}
}

namespace VectorDraw.Professional.Actions
{
	/// <summary>The document's commands; those that need points ask the user (or take posted input).</summary>
	public class vdCommandAction
	{
		readonly vdDocument m_Doc;

		internal vdCommandAction(vdDocument doc)
		{
			m_Doc = doc;
		}

		/// <summary>
		/// Draws a rectangle from two corners (gPoint, or null to ask the user) on the active layer
		/// and adds it as the last figure of the active layout; false when cancelled.
		/// </summary>
		public bool CmdRect(object corner1, object corner2)
		{
			var p1 = corner1 as gPoint;
			var p2 = corner2 as gPoint;
			if (p1 == null && m_Doc.ActionUtility.getUserPoint("First corner", out p1) != StatusCode.Success) return false;
			if (p2 == null && m_Doc.ActionUtility.getUserRectCorner("Other corner", p1, out p2) != StatusCode.Success) return false;
			var box = new Box(p1, p2);
			var rect = new vdRect(m_Doc, box.Min, box.Width, box.Height, 0);
			rect.setDocumentDefaults();
			m_Doc.ActiveLayOut.Entities.AddItem(rect);
			m_Doc.Redraw(true);
			return true;
		}

		/// <summary>
		/// Moves the figures by the vector from the base point to the destination (gPoint, or null to
		/// ask the user while the figures follow the mouse); false when cancelled.
		/// </summary>
		public bool CmdMove(vdSelection selection, object from, object to)
		{
			var p1 = from as gPoint;
			var p2 = to as gPoint;
			if (selection == null || selection.Count == 0) return false;
			if (p1 == null && m_Doc.ActionUtility.getUserPoint("Base point", out p1) != StatusCode.Success) return false;
			if (p2 == null && m_Doc.ActionUtility.Get("Destination point", ActionRubber.Move, p1, selection, out p2) != StatusCode.Success) return false;
			var m = new Matrix();
			m.TranslateMatrix(p2.x - p1.x, p2.y - p1.y, 0);
			foreach (var f in selection) f.Transform(m);
			m_Doc.Redraw(true);
			return true;
		}

		/// <summary>
		/// External-reference commands; "B" (bind) makes the external-reference block of that path a
		/// plain block holding a copy of the referenced drawing, so its inserts can be exploded here.
		/// </summary>
		public bool CmdXref(string mode, string path, gPoint insertionPoint, double[] scales, double rotation, double elevation)
		{
			if (!string.Equals(mode, "B", StringComparison.OrdinalIgnoreCase)) return false;
			var blocks = m_Doc.Blocks.Where(b => b.IsXref && string.Equals(b.ExternalReferencePath, path, StringComparison.OrdinalIgnoreCase)).ToList();
			blocks.ForEach(b => b.Bind());
			return blocks.Count > 0;
		}

		public void RegenAll()
		{
			m_Doc.Invalidate(null, 0);
		}

		/// <summary>Cancels the command that waits for input.</summary>
		public void Cancel()
		{
			if (m_Doc.ActionUtility.Waiting) m_Doc.ActionUtility.Post(StatusCode.Cancel);
		}

		static void Zoom(vdDocument doc, double factor)
		{
			doc.ActiveLayOut.SetView(doc.ActiveLayOut.ViewCenter, doc.ActiveLayOut.ViewSize * factor);
			doc.Redraw(true);
		}

		public static void ZoomIn_Ex(vdDocument doc)
		{
			Zoom(doc, 1 / 1.5);
		}

		public static void ZoomOut_Ex(vdDocument doc)
		{
			Zoom(doc, 1.5);
		}

		public static void ZoomE_Ex(vdDocument doc)
		{
			doc.ZoomExtents();
			doc.Redraw(true);
		}
	}
}

namespace VectorDraw.Professional.Control
{
	public delegate void InitializeDocumentEventHandler(vdDocument document);
	public delegate void UnInitializeDocumentEventHandler(vdDocument document);
	public delegate void MouseDownEventHandler(MouseEventArgs e, ref bool cancel);
	public delegate void DoubleClickEventHandler(EventArgs e, ref bool cancel);

	/// <summary>
	/// Shows one document. Left click: gives the point to a waiting command, otherwise selects the
	/// figure under the mouse (grips; Shift removes; empty space clears). Right click or Enter finishes
	/// a waiting command, Escape cancels it. The wheel zooms about the mouse, the middle button pans.
	/// vdMouseDown (cancellable) is raised before a press is handled, vdDoubleClick on a double click.
	/// InitializeDocument is raised when the control's window is created, UnInitializeDocument when disposed.
	/// </summary>
	public class VectorDrawBaseControl : System.Windows.Forms.Control
	{
		Point? m_PanFrom;
		string m_Prompt = "";

		public VectorDrawBaseControl()
		{
			DoubleBuffered = true;
			ActiveDocument = new vdDocument();
			ActiveDocument.Control = this;
		}

		public vdDocument ActiveDocument { get; }

		public event InitializeDocumentEventHandler InitializeDocument;
		public event UnInitializeDocumentEventHandler UnInitializeDocument;
		public event MouseDownEventHandler vdMouseDown;
		public event DoubleClickEventHandler vdDoubleClick;

		internal void SetPrompt(string prompt)
		{
			m_Prompt = prompt ?? "";
			(Parent as vdControls.vdFramedControl)?.ShowPrompt(m_Prompt);
			Invalidate();
		}

		gPoint ToWorld(Point p)
		{
			return ActiveDocument.World2PixelMatrix.GetInvertion().Transform(new gPoint(p.X, p.Y));
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			InitializeDocument?.Invoke(ActiveDocument);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnInitializeDocument?.Invoke(ActiveDocument);
				ActiveDocument.CommandAction.Cancel();
			}
			base.Dispose(disposing);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ActiveDocument.Invalidate(null, 0);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var render = ActiveDocument.ActiveRender;
			if (render.Dirty || render.Bitmap == null || render.Bitmap.Size != ClientSize) render.RenderDocument();
			e.Graphics.DrawImageUnscaled(render.Bitmap, 0, 0);
			var action = ActiveDocument.ActiveLayOut.OverAllActiveAction;
			if (ActiveDocument.InAction() && action.ReferencePoint != null && action.MouseLocation != null)
			{
				var w2p = ActiveDocument.World2PixelMatrix;
				Func<gPoint, PointF> px = p => { var q = w2p.Transform(p); return new PointF((float)q.x, (float)q.y); };
				PointF a = px(action.ReferencePoint), b = px(action.MouseLocation);
				using (var pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
				{
					if (action.Rubber == ActionRubber.Line || action.Rubber == ActionRubber.Move) e.Graphics.DrawLine(pen, a, b);
					if (action.Rubber == ActionRubber.Rectangle) e.Graphics.DrawRectangle(pen, Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
					if (action.Rubber == ActionRubber.Move && action.Preview != null)
						foreach (var pts in action.Preview.SelectMany(f => f.GetOutline()))
							if (pts.Length > 1) e.Graphics.DrawLines(pen, pts.Select(p => new PointF(px(p).X + b.X - a.X, px(p).Y + b.Y - a.Y)).ToArray());
				}
			}
			if (m_Prompt != "" && !(Parent is vdControls.vdFramedControl)) e.Graphics.DrawString(m_Prompt, Font, Brushes.DimGray, 4, 4);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			var doc = ActiveDocument;
			var w = ToWorld(e.Location);
			doc.ActiveLayOut.OverAllActiveAction.MouseLocation = w;
			bool cancel = false;
			vdMouseDown?.Invoke(e, ref cancel);
			if (cancel) return;
			if (e.Button == MouseButtons.Middle) { m_PanFrom = e.Location; return; }
			if (doc.InAction())
			{
				if (!doc.RaiseActionJobLoop(doc.ActiveLayOut.OverAllActiveAction, e.Button == MouseButtons.Left ? MessageManager.WM_LBUTTONDOWN : MessageManager.WM_RBUTTONDOWN, 0)) return;
				if (e.Button == MouseButtons.Left) doc.ActionUtility.Post(w);
				else if (e.Button == MouseButtons.Right) doc.ActionUtility.Post(StatusCode.Finish);
				return;
			}
			if (e.Button != MouseButtons.Left) return;
			var grips = doc.GetGripsCollection(false);
			var fig = doc.GetFigureAtPoint(w);
			if (fig == null) grips.RemoveAllElements();
			else if ((ModifierKeys & Keys.Shift) != 0) grips.Remove(fig);
			else grips.Add(fig);
			doc.Redraw(true);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var doc = ActiveDocument;
			if (m_PanFrom != null)
			{
				var d = ToWorld(m_PanFrom.Value) - ToWorld(e.Location);
				doc.ActiveLayOut.ViewCenter = doc.ActiveLayOut.ViewCenter + d;
				m_PanFrom = e.Location;
				doc.Invalidate(null, 0);
			}
			doc.ActiveLayOut.OverAllActiveAction.MouseLocation = ToWorld(e.Location);
			if (doc.InAction()) Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_PanFrom = null;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			var layout = ActiveDocument.ActiveLayOut;
			var w = ToWorld(e.Location);
			double f = e.Delta > 0 ? 1 / 1.25 : 1.25;
			layout.SetView(w + (layout.ViewCenter - w) * f, layout.ViewSize * f);
			ActiveDocument.Redraw(true);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			bool cancel = false;
			vdDoubleClick?.Invoke(e, ref cancel);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Escape || keyData == Keys.Enter || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			var doc = ActiveDocument;
			if (!doc.InAction() || !doc.RaiseActionJobLoop(doc.ActiveLayOut.OverAllActiveAction, MessageManager.WM_KEYDOWN, (int)e.KeyCode)) return;
			if (e.KeyCode == Keys.Escape) doc.ActionUtility.Post(StatusCode.Cancel);
			else if (e.KeyCode == Keys.Enter) doc.ActionUtility.Post(StatusCode.Finish);
		}
	}
}

namespace vdControls
{
	using VectorDraw.Professional.Control;

	/// <summary>
	/// The drawing control with its command line below: the prompt of a waiting command, and a box
	/// where "x,y" (or "x,y,z") + Enter gives a point, Enter alone finishes and Escape cancels; other
	/// text goes to the waiting command as a string. The tool bar and property grid of the original
	/// have no counterpart here: their layout settings are kept only.
	/// </summary>
	public class vdFramedControl : UserControl
	{
		public enum LayoutStyle
		{
			ToolBar,
			PropertyGrid,
			CommandLine,
		}

		readonly Panel m_CommandPanel = new Panel { Dock = DockStyle.Bottom, Height = 24 };
		readonly Label m_Prompt = new Label { Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(2, 4, 2, 0) };
		readonly TextBox m_CommandLine = new TextBox { Dock = DockStyle.Fill };

		public vdFramedControl()
		{
			BaseControl = new VectorDrawBaseControl { Dock = DockStyle.Fill, BackColor = Color.White };
			m_CommandPanel.Controls.Add(m_CommandLine);
			m_CommandPanel.Controls.Add(m_Prompt);
			Controls.Add(BaseControl);
			Controls.Add(m_CommandPanel);
			m_CommandLine.KeyDown += CommandLine_KeyDown;
		}

		public VectorDrawBaseControl BaseControl { get; }
		public bool DisplayPolarCoord { get; set; }
		public uint HistoryLines { get; set; }
		public uint PropertyGridWidth { get; set; }

		internal void ShowPrompt(string prompt)
		{
			m_Prompt.Text = string.IsNullOrEmpty(prompt) ? "" : prompt + ":";
		}

		void CommandLine_KeyDown(object sender, KeyEventArgs e)
		{
			var util = BaseControl.ActiveDocument.ActionUtility;
			if (e.KeyCode == Keys.Escape)
			{
				if (util.Waiting) util.Post(StatusCode.Cancel);
			}
			else if (e.KeyCode == Keys.Enter)
			{
				if (util.Waiting) util.Post(m_CommandLine.Text);
				m_CommandLine.Clear();
			}
			else return;
			e.SuppressKeyPress = true;
		}

		/// <summary>Hides (true) or shows the command line strip.</summary>
		public void HideStyles(bool hide)
		{
			m_CommandPanel.Visible = !hide;
		}

		public void SetLayoutStyle(LayoutStyle style, bool visible)
		{
			if (style == LayoutStyle.CommandLine) m_CommandPanel.Visible = visible;
		}
	}
}
