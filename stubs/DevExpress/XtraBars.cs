// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraBars: a bar manager whose bars become ToolStrips on its Form (inside the bar dock controls
// when there are any) and whose popup menus become ContextMenuStrips; each link of an item gets its own
// ToolStripItem, kept in step with the item's Caption, Hint, Enabled, Visibility, Down and image.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	public enum BarItemVisibility { Always, Never }
	public enum BarDockStyle { None, Left, Top, Right, Bottom }
	[Flags]
	public enum BarCanDockStyle { Bottom = 16, All = 63 }
	public enum BarItemPaintStyle { Standard, Caption, CaptionGlyph }
	public enum BarButtonStyle { Default, Check, CheckDropDown }

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; }
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class BarManagerCategory
	{
		public BarManagerCategory(string name, Guid guid)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			Item = item;
			BeginGroup = beginGroup;
		}

		public BarItem Item { get; }
		public bool BeginGroup { get; }
	}

	public class BarItemLink
	{
		internal BarItemLink(BarItem item, bool beginGroup)
		{
			Item = item;
			BeginGroup = beginGroup;
		}

		public BarItem Item { get; }
		public bool BeginGroup { get; }
	}

	public class BarItemLinkCollection : DxCollection<BarItemLink>
	{
		internal BarItemLinkCollection(Action changed) : base(l => l.Item.Name, (l, added) => changed())
		{
		}

		public BarItemLink Add(BarItem item)
		{
			return Add(item, false);
		}

		public BarItemLink Add(BarItem item, bool beginGroup)
		{
			BarItemLink link = new BarItemLink(item, beginGroup);
			Add(link);
			return link;
		}
	}

	/// <summary>What bars, popup menus and sub items share: their links and the ToolStripItems made for them.</summary>
	public class BarLinks
	{
		private readonly List<ToolStripItem> m_Made = new List<ToolStripItem>();
		private readonly Action m_Changed;

		internal BarLinks(Action changed)
		{
			m_Changed = changed;
			ItemLinks = new BarItemLinkCollection(changed);
			LinksPersistInfo = new DxCollection<LinkPersistInfo>(null, (p, added) =>
			{
				if (added && p != null)
					ItemLinks.Add(p.Item, p.BeginGroup);
			});
		}

		internal BarItemLinkCollection ItemLinks { get; }
		internal DxCollection<LinkPersistInfo> LinksPersistInfo { get; }

		/// <summary>Replaces the given ToolStripItems with fresh ones for the current links.</summary>
		internal void Fill(ToolStripItemCollection target, bool inMenu)
		{
			foreach (ToolStripItem t in m_Made)
			{
				((BarItem)t.Tag).m_UI.Remove(t);
				t.Dispose();
			}
			m_Made.Clear();
			target.Clear();
			foreach (BarItemLink link in ItemLinks)
			{
				if (link.BeginGroup && target.Count > 0)
					target.Add(new ToolStripSeparator());
				ToolStripItem t = link.Item.MakeToolItem(link, inMenu);
				m_Made.Add(t);
				target.Add(t);
			}
		}
	}

	public class BarItemImageOptions
	{
		private readonly BarItem m_Owner;
		private int m_ImageIndex = -1;
		private Image m_Image;

		internal BarItemImageOptions(BarItem owner)
		{
			m_Owner = owner;
		}

		public int ImageIndex
		{
			get { return m_ImageIndex; }
			set { m_ImageIndex = value; m_Owner.UpdateUI(); }
		}

		public Image Image
		{
			get { return m_Image; }
			set { m_Image = value; m_Owner.UpdateUI(); }
		}
	}

	public abstract class BarItem : Component
	{
		private string m_Caption = "";
		private string m_Hint = "";
		private bool m_Enabled = true;
		private BarItemVisibility m_Visibility;
		private BarItemPaintStyle m_PaintStyle;
		internal readonly List<ToolStripItem> m_UI = new List<ToolStripItem>();

		protected BarItem()
		{
			ImageOptions = new BarItemImageOptions(this);
		}

		public event ItemClickEventHandler ItemClick;
		public BarManager Manager { get; set; }
		public int Id { get; set; } = -1;
		public string Name { get; set; } = "";
		public object Tag { get; set; }
		public BarManagerCategory Category { get; set; }
		public BarItemImageOptions ImageOptions { get; }

		public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value ?? ""; UpdateUI(); }
		}

		public string Hint
		{
			get { return m_Hint; }
			set { m_Hint = value ?? ""; UpdateUI(); }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; UpdateUI(); }
		}

		public BarItemVisibility Visibility
		{
			get { return m_Visibility; }
			set { m_Visibility = value; UpdateUI(); }
		}

		public BarItemPaintStyle PaintStyle
		{
			get { return m_PaintStyle; }
			set { m_PaintStyle = value; UpdateUI(); }
		}

		internal ToolStripItem MakeToolItem(BarItemLink link, bool inMenu)
		{
			ToolStripItem t = CreateToolItem(link, inMenu);
			t.Tag = this;
			m_UI.Add(t);
			Apply(t, inMenu);
			return t;
		}

		protected virtual ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
		{
			ToolStripItem t = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			t.Click += (s, e) =>
			{
				// A Windows Forms bar, or its overflow, raises Click while it still holds the mouse
				// capture: it lets go first, so that a handler waiting for a click in the drawing gets
				// the first one (a menu's drop-down keeps it to close when the mouse is pressed outside).
				ToolStrip parent = t.GetCurrentParent();
				if (!inMenu && parent != null)
					parent.Capture = false;
				OnClick(link);
				// The overflow closes after any of its items, also one that the handler disables.
				(parent as ToolStripOverflow)?.Close();
			};
			return t;
		}

		protected virtual void OnClick(BarItemLink link)
		{
			ItemClick?.Invoke(Manager ?? (object)this, new ItemClickEventArgs(this));
		}

		internal void UpdateUI()
		{
			foreach (ToolStripItem t in m_UI)
				Apply(t, t.Owner is ToolStripDropDown);
		}

		protected virtual void Apply(ToolStripItem t, bool inMenu)
		{
			t.Text = m_Caption;
			t.ToolTipText = m_Hint;
			t.Enabled = m_Enabled;
			t.Available = m_Visibility != BarItemVisibility.Never;
			t.Image = ImageOptions.Image ?? ImageCollection.GetImage(Manager?.Images, ImageOptions.ImageIndex);
			bool showText = inMenu || t.Image == null || m_PaintStyle == BarItemPaintStyle.Caption || m_PaintStyle == BarItemPaintStyle.CaptionGlyph;
			t.DisplayStyle = t.Image == null ? ToolStripItemDisplayStyle.Text : showText ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
		}
	}

	public class BarButtonItem : BarItem
	{
		private bool m_Down;

		public BarButtonItem()
		{
		}

		public BarButtonItem(BarManager manager, string caption)
		{
			Caption = caption;
			manager.Items.Add(this);
		}

		public BarButtonStyle ButtonStyle { get; set; }

		public bool Down
		{
			get { return m_Down; }
			set { m_Down = value; UpdateUI(); }
		}

		/// <summary>A check button changes Down before ItemClick is raised.</summary>
		protected override void OnClick(BarItemLink link)
		{
			if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown)
				Down = !Down;
			base.OnClick(link);
		}

		protected override void Apply(ToolStripItem t, bool inMenu)
		{
			base.Apply(t, inMenu);
			if (t is ToolStripButton b)
				b.Checked = m_Down;
			else if (t is ToolStripMenuItem m)
				m.Checked = m_Down;
		}
	}

	public class BarStaticItem : BarItem
	{
		protected override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
		{
			return new ToolStripLabel();
		}
	}

	/// <summary>A drop-down of its own links; GetItemData is raised before it opens so a handler can fill it.</summary>
	public class BarSubItem : BarItem
	{
		private readonly BarLinks m_Links;

		public BarSubItem()
		{
			m_Links = new BarLinks(() => { });
		}

		public event EventHandler GetItemData;
		public BarItemLinkCollection ItemLinks => m_Links.ItemLinks;
		public DxCollection<LinkPersistInfo> LinksPersistInfo => m_Links.LinksPersistInfo;

		protected override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
		{
			ToolStripDropDownItem t = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			// a placeholder, so that the drop-down opens (and GetItemData runs) before any link exists
			t.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
			t.DropDownOpening += (s, e) =>
			{
				GetItemData?.Invoke(this, EventArgs.Empty);
				m_Links.Fill(t.DropDownItems, true);
				if (t.DropDownItems.Count == 0)
					t.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
			};
			return t;
		}
	}

	/// <summary>Shows its repository item's editor (with the caption before it) and keeps EditValue in step with it.</summary>
	public class BarEditItem : BarItem
	{
		private object m_EditValue;
		private RepositoryItem m_Edit;
		private readonly List<BaseEdit> m_Editors = new List<BaseEdit>();

		public event EventHandler EditValueChanged;

		/// <summary>Set after the links are made (as the Designer does), it gives them its editor.</summary>
		public RepositoryItem Edit
		{
			get { return m_Edit; }
			set { m_Edit = value; UpdateUI(); }
		}
		public int EditWidth { get; set; } = 100;

		public object EditValue
		{
			get { return m_EditValue; }
			set
			{
				if (Equals(m_EditValue, value))
					return;
				m_EditValue = value;
				foreach (BaseEdit ed in m_Editors)
					ed.EditValue = value;
				EditValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
		{
			Label label = new Label { AutoSize = true, Location = new Point(0, 4) };
			Panel panel = new Panel { Margin = new Padding(2, 1, 2, 1) };
			panel.Controls.Add(label);
			ToolStripControlHost host = new ToolStripControlHost(panel);
			host.Disposed += (s, e) => m_Editors.RemoveAll(ed => ed.IsDisposed);
			return host;
		}

		/// <summary>
		/// The editor of Edit (made anew when Edit changes) follows the caption's label; the host is
		/// as wide as both.
		/// </summary>
		protected override void Apply(ToolStripItem t, bool inMenu)
		{
			Control panel = ((ToolStripControlHost)t).Control;
			Label label = (Label)panel.Controls[0];
			if (panel.Controls.Count == 1 || panel.Tag != m_Edit)
			{
				if (panel.Controls.Count > 1)
					panel.Controls[1].Dispose();
				m_Editors.RemoveAll(ed => ed.IsDisposed);
				BaseEdit editor = (m_Edit ?? new RepositoryItemTextEdit()).CreateEditor();
				editor.EditValue = m_EditValue;
				editor.EditValueChanged += (s, e) => EditValue = editor.EditValue;
				m_Editors.Add(editor);
				panel.Controls.Add(editor);
				panel.Tag = m_Edit;
			}
			label.Text = Caption;
			label.Visible = Caption != "" && PaintStyle != BarItemPaintStyle.Standard;
			t.Enabled = Enabled;
			t.Available = Visibility != BarItemVisibility.Never;
			int x = label.Visible ? label.PreferredWidth + 4 : 0;
			panel.Controls[1].Bounds = new Rectangle(x, 0, EditWidth, 22);
			panel.Size = new Size(x + EditWidth, 22);
		}
	}

	public class BarDockControl : Control
	{
		public BarManager Manager { get; set; }

		/// <summary>Stacks the bars placed in it and takes their height (or width when docked left or right).</summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			int size = 0;
			foreach (Control c in Controls)
				if (c.Visible)
					size += Dock == DockStyle.Left || Dock == DockStyle.Right ? c.Width : c.Height;
			if (Dock == DockStyle.Left || Dock == DockStyle.Right)
				Width = size;
			else
				Height = size;
		}
	}

	/// <summary>
	/// A bar's ToolStrip. Mono's layout gives an item that comes back from the overflow (the strip
	/// made wider, as a new sheet's is when its page is shown) its place on the strip only in the
	/// next pass, and leaves it where the overflow had it until then: each layout runs twice.
	/// </summary>
	internal class BarStrip : ToolStrip
	{
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			base.OnLayout(e);
		}
	}

	/// <summary>A bar: a ToolStrip with a ToolStripItem for each link, placed on the manager's Form where DockStyle says.</summary>
	public class Bar : Component
	{
		private readonly BarLinks m_Links;
		private bool m_Visible = true;

		public Bar()
		{
			Strip = new BarStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = System.Windows.Forms.DockStyle.Top, CanOverflow = true };
			m_Links = new BarLinks(() => m_Links.Fill(Strip.Items, false));
		}

		public BarManager Manager { get; set; }
		public string BarName { get; set; } = "";
		public string Text { get; set; } = "";
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
		public DxOptions OptionsBar { get; } = new DxOptions();
		public BarItemLinkCollection ItemLinks => m_Links.ItemLinks;
		public DxCollection<LinkPersistInfo> LinksPersistInfo => m_Links.LinksPersistInfo;
		internal ToolStrip Strip { get; }

		public bool Visible
		{
			get { return m_Visible; }
			set { m_Visible = value; Strip.Visible = value; }
		}

		/// <summary>Puts the ToolStrip into the manager's dock control of the same side, or straight onto the Form.</summary>
		internal void Place()
		{
			Control form = Manager?.Form;
			if (form == null || Strip.Parent != null)
				return;
			System.Windows.Forms.DockStyle side = DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : DockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : DockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
			Strip.Dock = side;
			if (side == System.Windows.Forms.DockStyle.Left || side == System.Windows.Forms.DockStyle.Right)
				Strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
			Control host = form;
			foreach (BarDockControl dc in Manager.DockControls)
				if (dc.Dock == side)
					host = dc;
			host.Controls.Add(Strip);
			if (host != form)
				Strip.BringToFront();
			host.PerformLayout();
		}
	}

	/// <summary>A context menu of its links; ShowPopup raises BeforePopup and then shows a ContextMenuStrip.</summary>
	public class PopupMenu : Component, ISupportInitialize
	{
		private readonly BarLinks m_Links = new BarLinks(() => { });
		private ContextMenuStrip m_Menu;

		public event CancelEventHandler BeforePopup;
		public BarManager Manager { get; set; }
		public BarItemLinkCollection ItemLinks => m_Links.ItemLinks;

		public BarItemLink AddItem(BarItem item)
		{
			return ItemLinks.Add(item);
		}

		/// <summary>Shows the menu at a screen point unless a BeforePopup handler cancels.</summary>
		public void ShowPopup(Point screenPoint)
		{
			CancelEventArgs e = new CancelEventArgs();
			BeforePopup?.Invoke(this, e);
			if (e.Cancel)
				return;
			if (m_Menu == null)
				m_Menu = new ContextMenuStrip();
			m_Links.Fill(m_Menu.Items, true);
			m_Menu.Show(screenPoint);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class BarManager : Component, ISupportInitialize, IDXMenuManager
	{
		private Control m_Form;
		private bool m_Initializing;

		public BarManager()
		{
			Bars = new DxCollection<Bar>(b => b.BarName, (b, added) =>
			{
				if (b != null && added)
				{
					b.Manager = this;
					if (!m_Initializing)
						b.Place();
				}
			});
			Items = new DxCollection<BarItem>(i => i.Name, (i, added) =>
			{
				if (i != null && added)
				{
					i.Manager = this;
					if (i.Id < 0)
						i.Id = MaxItemId++;
					i.UpdateUI();
				}
			});
		}

		public BarManager(IContainer container) : this()
		{
			container?.Add(this);
		}

		public DxCollection<Bar> Bars { get; }
		public DxCollection<BarItem> Items { get; }
		public DxCollection<BarManagerCategory> Categories { get; } = new DxCollection<BarManagerCategory>(c => c.Name, null);
		public DxCollection<BarDockControl> DockControls { get; } = new DxCollection<BarDockControl>();
		public DxCollection<RepositoryItem> RepositoryItems { get; } = new DxCollection<RepositoryItem>();
		/// <summary>An ImageList or ImageCollection the items' ImageOptions.ImageIndex refers to.</summary>
		public object Images { get; set; }
		public Bar MainMenu { get; set; }
		public Bar StatusBar { get; set; }
		public int MaxItemId { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public bool AllowCustomization { get; set; } = true;
		public bool AllowMoveBarOnToolbar { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;
		public bool AllowShowToolbarsPopup { get; set; } = true;

		/// <summary>The form or control the bars are shown on.</summary>
		public Control Form
		{
			get { return m_Form; }
			set
			{
				m_Form = value;
				if (!m_Initializing)
					foreach (Bar b in Bars)
						b.Place();
			}
		}

		public void BeginInit()
		{
			m_Initializing = true;
		}

		public void EndInit()
		{
			m_Initializing = false;
			foreach (Bar b in Bars)
				b.Place();
		}
	}
}
