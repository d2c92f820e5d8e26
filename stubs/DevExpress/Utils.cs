// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.Utils (appearance, tool tips, image collections), .Utils.Menu, .Utils.Drawing, .Data, .Export.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { Default, True, False }
	public enum HorzAlignment { Default, Center, Far }
	public enum FormatType { None, Numeric }
	public enum ToolTipAnchor { Default }

	/// <summary>The collections of the stand-in: AddRange, Add returning the index, lookup by name, and a change callback for the owner.</summary>
	public class DxCollection<T> : Collection<T> where T : class
	{
		private Func<T, string> m_KeyOf;
		private Action<T, bool> m_Changed;

		public DxCollection()
		{
		}

		internal DxCollection(Func<T, string> keyOf, Action<T, bool> changed)
		{
			m_KeyOf = keyOf;
			m_Changed = changed;
		}

		public T this[string key]
		{
			get
			{
				foreach (T item in this)
					if (m_KeyOf != null && m_KeyOf(item) == key)
						return item;
				return null;
			}
		}

		public new int Add(T item)
		{
			base.Add(item);
			return Count - 1;
		}

		public void AddRange(T[] items)
		{
			foreach (T item in items)
				Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			m_Changed?.Invoke(item, true);
		}

		protected override void SetItem(int index, T item)
		{
			T old = this[index];
			base.SetItem(index, item);
			m_Changed?.Invoke(old, false);
			m_Changed?.Invoke(item, true);
		}

		protected override void RemoveItem(int index)
		{
			T old = this[index];
			base.RemoveItem(index);
			m_Changed?.Invoke(old, false);
		}

		protected override void ClearItems()
		{
			List<T> old = new List<T>(this);
			base.ClearItems();
			foreach (T item in old)
				m_Changed?.Invoke(item, false);
			if (old.Count == 0)
				m_Changed?.Invoke(null, false);
		}
	}

	/// <summary>The one options class behind every Options* property (columns, views, tree, bars) with the settings the forms use.</summary>
	public class DxOptions
	{
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool ShowInExpressionEditor { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool Editable { get; set; } = true;
		public bool MultiSelect { get; set; }
		public bool InvertSelection { get; set; }
		public bool UseIndicatorForSelection { get; set; }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowSummaryFooter { get; set; }
		public bool ShowExpandCollapseItems { get; set; } = true;
		public bool AllowQuickHideColumns { get; set; } = true;
		public DefaultBoolean AllowAddRows { get; set; }
		public DefaultBoolean AllowDeleteRows { get; set; }
		public string LayoutVersion { get; set; } = "";
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DisableCustomization { get; set; }
		public bool DrawBorder { get; set; } = true;
		public bool DrawDragBorder { get; set; } = true;
		public bool RotateWhenVertical { get; set; } = true;
		public bool UseWholeRow { get; set; }
		public bool MultiLine { get; set; }
	}

	/// <summary>What tree and grid columns share: the field shown, caption, place, width, cell editor and options.</summary>
	public abstract class DxColumnBase
	{
		private bool m_Visible;
		private int m_VisibleIndex = -1;
		private int m_Width = 75;
		private XtraEditors.Repository.RepositoryItem m_ColumnEdit;
		private SortOrder m_SortOrder;

		public string Name { get; set; } = "";
		public string Caption { get; set; } = "";
		public string FieldName { get; set; } = "";
		public int MinWidth { get; set; } = 20;
		public DxOptions OptionsColumn { get; } = new DxOptions();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		/// <summary>Called when the place, width, editor or sort order changes, so the owner can show it.</summary>
		internal Action Changed;

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				m_Visible = value;
				if (!value)
					m_VisibleIndex = -1;
				Changed?.Invoke();
			}
		}

		public int VisibleIndex
		{
			get { return m_VisibleIndex; }
			set
			{
				m_VisibleIndex = value;
				m_Visible = value >= 0;
				Changed?.Invoke();
			}
		}

		public int Width
		{
			get { return m_Width; }
			set { m_Width = Math.Max(MinWidth, value); Changed?.Invoke(); }
		}

		public XtraEditors.Repository.RepositoryItem ColumnEdit
		{
			get { return m_ColumnEdit; }
			set { m_ColumnEdit = value; Changed?.Invoke(); }
		}

		public SortOrder SortOrder
		{
			get { return m_SortOrder; }
			set { m_SortOrder = value; Changed?.Invoke(); }
		}
	}

	public class DxColumnCollection<T> : DxCollection<T> where T : DxColumnBase
	{
		internal DxColumnCollection(Action<T, bool> changed) : base(c => c.FieldName, changed)
		{
		}

		public T ColumnByName(string name)
		{
			foreach (T c in this)
				if (c.Name == name)
					return c;
			return null;
		}

		/// <summary>The visible columns in VisibleIndex order (a column made visible without an index comes last).</summary>
		internal List<T> VisibleList()
		{
			List<T> res = new List<T>();
			foreach (T c in this)
				if (c.Visible)
					res.Add(c);
			res.Sort((a, b) => (a.VisibleIndex < 0 ? int.MaxValue : a.VisibleIndex).CompareTo(b.VisibleIndex < 0 ? int.MaxValue : b.VisibleIndex) * 1000 + IndexOf(a).CompareTo(IndexOf(b)));
			return res;
		}
	}

	/// <summary>
	/// This SuperToolTip holds no title or items, unlike the DevExpress class, which carries the
	/// tooltip's contents.
	/// </summary>
	public class SuperToolTip
	{
	}

	public class KeyShortcut
	{
		/// <summary>
		/// This constructor ignores the key, whereas DevExpress's KeyShortcut keeps it and exposes
		/// it through its Key property.
		/// </summary>
		public KeyShortcut(Keys key)
		{
		}
	}

	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
	}

	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }

		internal StringFormat ToStringFormat()
		{
			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			sf.Alignment = HAlignment == HorzAlignment.Far ? StringAlignment.Far : HAlignment == HorzAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
			return sf;
		}
	}

	public class AppearanceOptions
	{
		public bool UseFont { get; set; }
		public bool UseBackColor { get; set; }
		public bool UseTextOptions { get; set; }
	}

	/// <summary>Colours, font and alignment; when it belongs to a control, setting them applies them to it.</summary>
	public class AppearanceObject
	{
		private Control m_Owner;
		private Color m_BackColor = Color.Empty;
		private Font m_Font;

		public AppearanceObject()
		{
		}

		internal AppearanceObject(Control owner)
		{
			m_Owner = owner;
		}

		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();
		public Color ForeColor { get; set; } = Color.Empty;

		public Color BackColor
		{
			get { return m_BackColor; }
			set
			{
				m_BackColor = value;
				if (m_Owner != null && !value.IsEmpty)
					m_Owner.BackColor = value;
			}
		}

		public Font Font
		{
			get { return m_Font; }
			set
			{
				m_Font = value;
				if (m_Owner != null && value != null)
					m_Owner.Font = value;
			}
		}

		public void FillRectangle(Drawing.GraphicsCache cache, Rectangle bounds)
		{
			using (SolidBrush b = new SolidBrush(BackColor.IsEmpty ? SystemColors.Window : BackColor))
				cache.Graphics.FillRectangle(b, bounds);
		}
	}

	public class SerializableAppearanceObject : AppearanceObject
	{
	}

	/// <summary>Holds the tool tip appearance a bar manager shows its hints with.</summary>
	public class ToolTipController : Component
	{
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	public class ImageCollectionStreamer
	{
	}

	/// <summary>The images of an ImageCollection with their keys.</summary>
	public class ImageCollectionImages
	{
		private List<Image> m_Images = new List<Image>();

		public List<string> Keys { get; } = new List<string>();
		public int Count => m_Images.Count;
		public Image this[int index] => index >= 0 && index < m_Images.Count ? m_Images[index] : null;

		internal void Add(Image image, string key)
		{
			m_Images.Add(image);
			Keys.Add(key ?? "");
		}
	}

	public class ImageCollection : Component, ISupportInitialize
	{
		public ImageCollection()
		{
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public ImageCollection(IContainer container)
		{
			container?.Add(this);
		}

		public ImageCollectionImages Images { get; } = new ImageCollectionImages();
		public Size ImageSize { get; set; } = new Size(16, 16);
		/// <summary>Serialized images of the Designer; the stand-in keeps no serialized images.</summary>
		public ImageCollectionStreamer ImageStream { get; set; }

		public void AddImage(Image image, string key)
		{
			Images.Add(image, key);
		}

		internal static Image GetImage(object images, int index)
		{
			if (index < 0)
				return null;
			if (images is ImageList il)
				return index < il.Images.Count ? il.Images[index] : null;
			return (images as ImageCollection)?.Images[index];
		}
	}
}

namespace DevExpress.Utils.Menu
{
	/// <summary>What editors and grids take as their MenuManager (the BarManager).</summary>
	public interface IDXMenuManager
	{
	}
}

namespace DevExpress.Utils.Drawing
{
	public class GraphicsCache
	{
		public GraphicsCache(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; }
	}
}

namespace DevExpress.Data
{
	public enum UnboundColumnType { Bound, String }
	public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.Export
{
	public enum ExportType { Default, DataAware }
}
