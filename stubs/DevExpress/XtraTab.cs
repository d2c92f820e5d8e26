// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraTab: a tab control painting its own header row (which can be hidden) over its pages.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
	public class XtraTabPage : Panel
	{
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Parent?.Invalidate();
		}
	}

	/// <summary>Shows the selected page below a header row with one tab per page; ShowTabHeader = False hides the row.</summary>
	public class XtraTabControl : Control, System.ComponentModel.ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private const int HeaderHeight = 22;
		private DefaultBoolean m_ShowTabHeader = DefaultBoolean.Default;
		private XtraTabPage m_Selected;

		public XtraTabControl()
		{
			TabPages = new DxCollection<XtraTabPage>(p => p.Name, PageChanged);
			ResizeRedraw = true;
		}

		public DxCollection<XtraTabPage> TabPages { get; }

		public DefaultBoolean ShowTabHeader
		{
			get { return m_ShowTabHeader; }
			set { m_ShowTabHeader = value; PerformLayout(); Invalidate(); }
		}

		public XtraTabPage SelectedTabPage
		{
			get { return m_Selected; }
			set
			{
				// Changing the selection raises no event here, while DevExpress raises
				// SelectedPageChanging and SelectedPageChanged.
				m_Selected = value;
				foreach (XtraTabPage p in TabPages)
					p.Visible = p == value;
				PerformLayout();
				Invalidate();
			}
		}

		public int SelectedTabPageIndex
		{
			get { return TabPages.IndexOf(m_Selected); }
			set { SelectedTabPage = value >= 0 && value < TabPages.Count ? TabPages[value] : null; }
		}

		private bool HeaderShown => m_ShowTabHeader != DefaultBoolean.False;

		private void PageChanged(XtraTabPage page, bool added)
		{
			if (page == null)
				return;
			if (added)
			{
				Controls.Add(page);
				if (m_Selected == null)
					SelectedTabPage = page;
				else
					page.Visible = page == m_Selected;
			}
			else
			{
				Controls.Remove(page);
				if (m_Selected == page)
					SelectedTabPage = TabPages.Count > 0 ? TabPages[0] : null;
			}
		}

		/// <summary>
		/// Tabs sit in one row from the left, with no scrolling or wrapping when they are wider
		/// than the control, unlike DevExpress tab headers.
		/// </summary>
		private Rectangle TabBounds(int index)
		{
			int x = 0;
			for (int i = 0; i < index; i++)
				x += TextRenderer.MeasureText(TabPages[i].Text, Font).Width + 16;
			return new Rectangle(x, 0, TextRenderer.MeasureText(TabPages[index].Text, Font).Width + 16, HeaderHeight);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int top = HeaderShown ? HeaderHeight : 0;
			foreach (XtraTabPage p in TabPages)
				p.Bounds = new Rectangle(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - top));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!HeaderShown)
				return;
			for (int i = 0; i < TabPages.Count; i++)
			{
				Rectangle r = TabBounds(i);
				e.Graphics.FillRectangle(TabPages[i] == m_Selected ? SystemBrushes.Window : SystemBrushes.ControlLight, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
				TextRenderer.DrawText(e.Graphics, TabPages[i].Text, Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (HeaderShown)
				for (int i = 0; i < TabPages.Count; i++)
					if (TabBounds(i).Contains(e.Location))
						SelectedTabPage = TabPages[i];
		}
	}
}
