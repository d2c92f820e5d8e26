// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraEditors.Controls and .Repository: editor buttons, item collections, event arguments and
// the repository items that editors, tree cells, grid cells and bar edit items share.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines { Glyph, Ellipsis, Combo }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum BorderStyles { Default, NoBorder }
	public enum CameraMenuItemVisibility { Auto }
	public enum ColorText { Native, Integer }

	public class EditorButtonImageOptions
	{
	}

	public class EditorButton
	{
		public EditorButton() : this(ButtonPredefines.Ellipsis)
		{
		}

		public EditorButton(ButtonPredefines kind)
		{
			Kind = kind;
		}

		/// <summary>
		/// Only the kind and the caption are kept here. The width, enabled and visible state,
		/// images, shortcut, appearances, tooltips and tag are dropped, whereas a DevExpress
		/// EditorButton stores each of them.
		/// </summary>
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, EditorButtonImageOptions imageOptions,
			KeyShortcut shortcut, SerializableAppearanceObject appearance, SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed,
			SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor) : this(kind)
		{
			Caption = caption;
		}

		internal ButtonPredefines Kind { get; }
		internal string Caption { get; }

		internal string Glyph => Kind == ButtonPredefines.Combo ? "\u25BC" : string.IsNullOrEmpty(Caption) ? "..." : Caption;
	}

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button)
		{
			Button = button;
		}

		public EditorButton Button { get; }
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class ChangingEventArgs : CancelEventArgs
	{
		public ChangingEventArgs(object newValue)
		{
			NewValue = newValue;
		}

		public object NewValue { get; }
	}

	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class CloseUpEventArgs : EventArgs
	{
		public CloseUpEventArgs(object value)
		{
			Value = value;
		}

		public object Value { get; set; }
		public bool AcceptValue { get; set; } = true;
	}

	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

	public class ClosedEventArgs : EventArgs
	{
	}

	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

	public class RadioGroupItem
	{
		private bool m_Enabled = true;

		public RadioGroupItem(object value, string description)
		{
			Value = value;
			Description = description;
		}

		public object Value { get; }
		internal string Description { get; }
		internal RadioButton Button { get; set; }

		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				if (Button != null)
					Button.Enabled = value;
			}
		}
	}

	public class LookUpColumnInfo
	{
		public LookUpColumnInfo(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; }
		public Data.ColumnSortOrder SortOrder { get; set; }
	}

	public class MaskProperties
	{
		public string EditMask { get; set; } = "";
		public bool ShowPlaceHolders { get; set; } = true;
	}
}

namespace DevExpress.XtraEditors.Repository
{
	using DevExpress.XtraEditors.Controls;

	/// <summary>Editor settings kept apart from a control; tree and grid cells use them to show values.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public string Name { get; set; }
		public string NullText { get; set; } = "";
		public bool AutoHeight { get; set; } = true;
		public AppearanceObject Appearance { get; } = new AppearanceObject();

		/// <summary>
		/// BeginInit and EndInit do nothing in this stub, so every property takes effect as soon as
		/// it is set; in DevExpress they hold back change notifications until initialization ends.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal virtual string GetDisplayText(object value)
		{
			return value == null || value == DBNull.Value ? NullText ?? "" : value.ToString();
		}

		/// <summary>The editor a bar edit item shows for this item.</summary>
		internal virtual BaseEdit CreateEditor()
		{
			return new TextEdit();
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		public MaskProperties Mask { get; } = new MaskProperties();
		public FormatInfo EditFormat { get; } = new FormatInfo();
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public DxCollection<EditorButton> Buttons { get; } = new DxCollection<EditorButton>();
		public TextEditStyles TextEditStyle { get; set; }
		public event ButtonPressedEventHandler ButtonClick;

		internal void RaiseButtonClick(object sender, EditorButton button)
		{
			ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
		}
	}

	public class RepositoryItemComboBox : RepositoryItemButtonEdit
	{
		private bool m_Sorted;

		public RepositoryItemComboBox()
		{
			Items = new DxCollection<object>(null, (item, added) => ItemsChanged?.Invoke(this, EventArgs.Empty));
		}

		public DxCollection<object> Items { get; }
		internal event EventHandler ItemsChanged;

		/// <summary>Sorts the items by their text, so Items[SelectedIndex] stays the shown item.</summary>
		public bool Sorted
		{
			get { return m_Sorted; }
			set
			{
				m_Sorted = value;
				if (!value)
					return;
				ArrayList list = new ArrayList(Items);
				list.Sort(new TextComparer());
				Items.Clear();
				foreach (object o in list)
					Items.Add(o);
			}
		}

		internal override BaseEdit CreateEditor()
		{
			return new ComboBoxEdit(this);
		}

		private class TextComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.Compare(x?.ToString(), y?.ToString(), StringComparison.CurrentCultureIgnoreCase);
			}
		}
	}

	/// <summary>Shows for a value the DisplayMember of the DataSource row whose ValueMember equals it.</summary>
	public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
	{
		private object m_DataSource;
		private string m_DisplayMember = "";
		private string m_ValueMember = "";

		public DxCollection<LookUpColumnInfo> Columns { get; } = new DxCollection<LookUpColumnInfo>();
		public DefaultBoolean AllowNullInput { get; set; }
		public int SortColumnIndex { get; set; } = -1;
		public bool ShowHeader { get; set; } = true;
		internal event EventHandler DataChanged;

		public object DataSource
		{
			get { return m_DataSource; }
			set { m_DataSource = value; DataChanged?.Invoke(this, EventArgs.Empty); }
		}

		public string DisplayMember
		{
			get { return m_DisplayMember; }
			set { m_DisplayMember = value; DataChanged?.Invoke(this, EventArgs.Empty); }
		}

		public string ValueMember
		{
			get { return m_ValueMember; }
			set { m_ValueMember = value; DataChanged?.Invoke(this, EventArgs.Empty); }
		}

		/// <summary>The rows of the data source as (value, display text) pairs, sorted as the sort column asks.</summary>
		internal System.Collections.Generic.List<Tuple<object, string>> Entries()
		{
			System.Collections.Generic.List<Tuple<object, string>> res = new System.Collections.Generic.List<Tuple<object, string>>();
			if (m_DataSource == null)
				return res;
			IList list = ListBindingHelper.GetList(m_DataSource) as IList;
			PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(m_DataSource);
			PropertyDescriptor vp = props.Find(m_ValueMember ?? "", true), dp = props.Find(m_DisplayMember ?? "", true);
			if (list == null)
				return res;
			foreach (object row in list)
			{
				object v = vp == null ? row : vp.GetValue(row);
				object d = dp == null ? v : dp.GetValue(row);
				res.Add(Tuple.Create(v, d == null || d == DBNull.Value ? "" : d.ToString()));
			}
			if (SortColumnIndex >= 0 && SortColumnIndex < Columns.Count && Columns[SortColumnIndex].SortOrder != Data.ColumnSortOrder.None)
			{
				int sign = Columns[SortColumnIndex].SortOrder == Data.ColumnSortOrder.Descending ? -1 : 1;
				res.Sort((a, b) => sign * string.Compare(a.Item2, b.Item2, StringComparison.CurrentCultureIgnoreCase));
			}
			return res;
		}

		internal static bool SameValue(object a, object b)
		{
			if (a == null || a == DBNull.Value || b == null || b == DBNull.Value)
				return false;
			return Equals(a, b) || string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		internal override string GetDisplayText(object value)
		{
			foreach (Tuple<object, string> e in Entries())
				if (SameValue(e.Item1, value))
					return e.Item2;
			return NullText ?? "";
		}
	}

	/// <summary>Colour cells: the value (a Color or an ARGB integer) is painted as a swatch, no text.</summary>
	public class RepositoryItemColorEdit : RepositoryItemButtonEdit
	{
		public bool StoreColorAsInteger { get; set; }
		public ColorText ColorText { get; set; }
		public HorzAlignment ColorAlignment { get; set; }

		internal static Color ToColor(object value)
		{
			if (value is Color c)
				return c;
			if (value == null || value == DBNull.Value)
				return Color.Empty;
			int argb;
			return int.TryParse(value.ToString(), out argb) ? Color.FromArgb(argb) : Color.Empty;
		}

		internal override string GetDisplayText(object value)
		{
			return "";
		}

		internal override BaseEdit CreateEditor()
		{
			return new ColorEdit(this);
		}
	}

	public class RepositoryItemColorPickEdit : RepositoryItemColorEdit
	{
		public Color AutomaticColor { get; set; } = Color.Black;
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		public bool IsFloatValue { get; set; } = true;
	}

	public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
	{
		public PopupContainerControl PopupControl { get; set; }
		public bool PopupSizeable { get; set; } = true;
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		public object ValueChecked { get; set; } = true;
		public object ValueUnchecked { get; set; } = false;
		public string Caption { get; set; } = "";
		public bool AutoWidth { get; set; }
		public event EventHandler CheckedChanged;

		internal override string GetDisplayText(object value)
		{
			return "";
		}

		internal bool IsChecked(object value)
		{
			if (value == null || value == DBNull.Value)
				return false;
			if (value is bool b)
				return b;
			return Equals(value, ValueChecked) || value.ToString() == ValueChecked?.ToString();
		}

		/// <summary>Raised by a tree cell toggle with a CheckEdit holding the new state as the sender.</summary>
		internal void RaiseCheckedChanged(object sender)
		{
			CheckedChanged?.Invoke(sender, EventArgs.Empty);
		}
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
		public bool ShowMenu { get; set; } = true;
	}

	public class RepositoryItemRadioGroup : RepositoryItem
	{
		public DxCollection<RadioGroupItem> Items { get; } = new DxCollection<RadioGroupItem>();
	}
}
