// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraEditors: editors (each hosts a plain Windows Forms control), buttons, labels, panels,
// the split container and the message box.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>An editor: EditValue, its change events and the Properties (a repository item) it is shown with.</summary>
	public abstract class BaseEdit : Control
	{
		private object m_EditValue;
		protected readonly RepositoryItem m_Properties;
		protected readonly Control m_Inner;
		protected bool m_Showing;

		protected BaseEdit(RepositoryItem properties)
		{
			m_Properties = properties;
			m_Inner = CreateInner();
			m_Inner.Dock = DockStyle.Fill;
			Controls.Add(m_Inner);
			Size = new Size(100, 20);
		}

		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public IDXMenuManager MenuManager { get; set; }

		public virtual object EditValue
		{
			get { return m_EditValue; }
			set
			{
				if (Equals(m_EditValue, value))
					return;
				ChangingEventArgs e = new ChangingEventArgs(value);
				EditValueChanging?.Invoke(this, e);
				if (!e.Cancel)
				{
					m_EditValue = value;
					EditValueChanged?.Invoke(this, EventArgs.Empty);
				}
				ShowValue();
			}
		}

		protected abstract Control CreateInner();

		/// <summary>Puts EditValue into the hosted control.</summary>
		protected virtual void ShowValue()
		{
		}

		/// <summary>A change made in the hosted control becomes the EditValue.</summary>
		protected void ValueFromUI(object value)
		{
			if (m_Showing)
				return;
			EditValue = value;
		}

		protected void Show(Action show)
		{
			m_Showing = true;
			try
			{
				show();
			}
			finally
			{
				m_Showing = false;
			}
		}
	}

	public class TextEdit : BaseEdit
	{
		public TextEdit() : this(new RepositoryItemTextEdit())
		{
		}

		protected TextEdit(RepositoryItem properties) : base(properties)
		{
			// The text, caret and selection before each key, so that a change EditValueChanging refuses (the text put back
			// after the typed one) leaves them as they were; a typed text equal to the old one stays as typed.
			TextBox box = m_Inner as TextBox;
			string before = null;
			int start = 0, length = 0;
			if (box != null)
				box.KeyDown += (s, e) => { before = box.Text; start = box.SelectionStart; length = box.SelectionLength; };
			m_Inner.TextChanged += (s, e) =>
			{
				if (box != null)
				{
					string typed = box.Text;
					ValueFromUI(typed);
					if (!m_Showing && box.Text != typed && box.Text == before)
						box.Select(start, length);
				}
				OnTextChanged(e);
			};
		}

		public RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)m_Properties;

		public override string Text
		{
			get { return m_Inner.Text; }
			set { m_Inner.Text = value; }
		}

		public void SelectAll()
		{
			(m_Inner as TextBox)?.SelectAll();
		}

		protected override Control CreateInner()
		{
			return new TextBox();
		}

		protected override void ShowValue()
		{
			string text = EditValue == null || EditValue == DBNull.Value ? "" : EditValue.ToString();
			if (m_Inner.Text != text)
			{
				Show(() => m_Inner.Text = text);
				OnTextChanged(EventArgs.Empty);
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (m_Inner is TextBox tb)
			{
				if (Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Far)
					tb.TextAlign = HorizontalAlignment.Right;
				if ((Properties as RepositoryItemButtonEdit)?.TextEditStyle > TextEditStyles.Standard)
					tb.ReadOnly = true;
			}
		}
	}

	public class MemoEdit : TextEdit
	{
		public MemoEdit() : base(new RepositoryItemMemoEdit())
		{
		}

		public string[] Lines => ((TextBox)m_Inner).Lines;

		protected override Control CreateInner()
		{
			return new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
		}
	}

	/// <summary>A text editor with buttons on the right; a click raises ButtonClick.</summary>
	public class ButtonEdit : TextEdit
	{
		public ButtonEdit() : this(new RepositoryItemButtonEdit())
		{
		}

		protected ButtonEdit(RepositoryItemButtonEdit properties) : base(properties)
		{
		}

		public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)m_Properties;
		public event ButtonPressedEventHandler ButtonClick;

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Shown again (its handle made anew), the editor has its buttons already.
			if (Controls.Count > 1)
				return;
			foreach (EditorButton b in Properties.Buttons)
			{
				if (b.Kind == ButtonPredefines.Combo && m_Inner is ComboBox)
					continue;
				Button btn = new Button { Text = b.Glyph, Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.System, TabStop = false };
				EditorButton eb = b;
				btn.Click += (s, e) => PressButton(eb);
				Controls.Add(btn);
			}
			m_Inner.BringToFront();
		}

		protected virtual void PressButton(EditorButton button)
		{
			ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
			Properties.RaiseButtonClick(this, button);
		}
	}

	public class ComboBoxEdit : ButtonEdit
	{
		public ComboBoxEdit() : this(new RepositoryItemComboBox())
		{
		}

		internal ComboBoxEdit(RepositoryItemComboBox properties) : base(properties)
		{
			properties.ItemsChanged += (s, e) => FillItems();
			ComboBox.SelectedIndexChanged += (s, e) => ValueFromUI(ComboBox.SelectedItem);
			FillItems();
		}

		public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)m_Properties;
		private ComboBox ComboBox => (ComboBox)m_Inner;

		public int SelectedIndex
		{
			get { return ComboBox.SelectedIndex; }
			set { ComboBox.SelectedIndex = value; }
		}

		/// <summary>Without a text editor the text is the value's: set, it is shown whether the list holds it or not.</summary>
		public override string Text
		{
			get { return Properties.TextEditStyle == TextEditStyles.Standard ? base.Text : Convert.ToString(EditValue); }
			set
			{
				if (Properties.TextEditStyle == TextEditStyles.Standard)
					base.Text = value;
				else
					EditValue = value;
			}
		}

		/// <summary>The list draws its box itself, so that a value it does not hold shows there too.</summary>
		protected override Control CreateInner()
		{
			ComboBox c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DrawMode = DrawMode.OwnerDrawFixed };
			c.DrawItem += (s, e) =>
			{
				e.DrawBackground();
				string text = e.Index < 0 ? Convert.ToString(EditValue) : Convert.ToString(c.Items[e.Index]);
				TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, c.Enabled ? e.ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter);
			};
			return c;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (Properties.TextEditStyle == TextEditStyles.Standard)
				ComboBox.DropDownStyle = ComboBoxStyle.DropDown;
		}

		protected override void ShowValue()
		{
			Show(() => ComboBox.SelectedIndex = Properties.Items.IndexOf(EditValue));
			if (ComboBox.SelectedIndex < 0 && ComboBox.DropDownStyle == ComboBoxStyle.DropDown)
				Show(() => ComboBox.Text = EditValue?.ToString() ?? "");
			ComboBox.Invalidate();
		}

		private void FillItems()
		{
			Show(() =>
			{
				ComboBox.Items.Clear();
				foreach (object o in Properties.Items)
					ComboBox.Items.Add(o);
				ComboBox.SelectedIndex = Properties.Items.IndexOf(EditValue);
			});
		}
	}

	/// <summary>Lists the display texts of Properties.DataSource; EditValue is the ValueMember of the chosen row.</summary>
	public class LookUpEdit : ButtonEdit
	{
		private List<Tuple<object, string>> m_Entries = new List<Tuple<object, string>>();

		public LookUpEdit() : base(new RepositoryItemLookUpEdit())
		{
			Properties.DataChanged += (s, e) => FillItems();
			ComboBox.SelectedIndexChanged += (s, e) => ValueFromUI(ComboBox.SelectedIndex < 0 ? null : m_Entries[ComboBox.SelectedIndex].Item1);
		}

		public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)m_Properties;
		private ComboBox ComboBox => (ComboBox)m_Inner;

		protected override Control CreateInner()
		{
			return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		}

		protected override void OnCreateControl()
		{
			FillItems();
			base.OnCreateControl();
		}

		protected override void ShowValue()
		{
			Show(() => ComboBox.SelectedIndex = m_Entries.FindIndex(e => RepositoryItemLookUpEdit.SameValue(e.Item1, EditValue)));
		}

		private void FillItems()
		{
			m_Entries = Properties.Entries();
			Show(() =>
			{
				ComboBox.Items.Clear();
				foreach (Tuple<object, string> e in m_Entries)
					ComboBox.Items.Add(e.Item2);
			});
			ShowValue();
		}
	}

	/// <summary>Shows a colour swatch; the button or a click opens a ColorDialog.</summary>
	public class ColorEdit : ButtonEdit
	{
		public ColorEdit() : this(new RepositoryItemColorEdit())
		{
		}

		internal ColorEdit(RepositoryItemColorEdit properties) : base(properties)
		{
			m_Inner.Paint += (s, e) =>
			{
				Rectangle r = Rectangle.Inflate(m_Inner.ClientRectangle, -3, -3);
				using (SolidBrush b = new SolidBrush(Color.IsEmpty ? SystemColors.Window : Color))
					e.Graphics.FillRectangle(b, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
			};
			m_Inner.Click += (s, e) => PressButton(null);
		}

		public new RepositoryItemColorEdit Properties => (RepositoryItemColorEdit)m_Properties;

		public Color Color
		{
			get { return RepositoryItemColorEdit.ToColor(EditValue); }
			set { EditValue = Properties.StoreColorAsInteger ? (object)value.ToArgb() : value; }
		}

		protected override Control CreateInner()
		{
			return new Panel { BackColor = SystemColors.Window, BorderStyle = BorderStyle.FixedSingle };
		}

		protected override void ShowValue()
		{
			m_Inner.Invalidate();
		}

		/// <summary>
		/// This opens a Windows Forms ColorDialog, whereas DevExpress's ColorEdit shows its own
		/// drop-down colour palette.
		/// </summary>
		protected override void PressButton(EditorButton button)
		{
			using (ColorDialog dlg = new ColorDialog { Color = Color, FullOpen = true })
				if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
					Color = dlg.Color;
			if (button != null)
				base.PressButton(button);
		}
	}

	/// <summary>The button opens Properties.PopupControl under the editor; closing it raises CloseUp and Closed.</summary>
	public class PopupContainerEdit : ButtonEdit
	{
		public PopupContainerEdit() : base(new RepositoryItemPopupContainerEdit())
		{
		}

		public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)m_Properties;
		public event CloseUpEventHandler CloseUp;
		public event ClosedEventHandler Closed;

		protected override void PressButton(EditorButton button)
		{
			base.PressButton(button);
			PopupContainerControl pc = Properties.PopupControl;
			if (pc == null)
				return;
			pc.Parent?.Controls.Remove(pc);
			pc.Visible = true;
			if (pc.AutoSize)
				pc.Size = pc.GetPreferredSize(Size.Empty);
			if (pc.Width < Width)
				pc.Width = Width;
			ToolStripControlHost host = new ToolStripControlHost(pc) { AutoSize = false, Size = pc.Size, Margin = Padding.Empty, Padding = Padding.Empty };
			ToolStripDropDown dd = new ToolStripDropDown { Padding = Padding.Empty };
			dd.Items.Add(host);
			dd.Closed += (s, e) =>
			{
				dd.Items.Remove(host);
				pc.Visible = false;
				CloseUpEventArgs ce = new CloseUpEventArgs(EditValue);
				CloseUp?.Invoke(this, ce);
				if (ce.AcceptValue)
					EditValue = ce.Value;
				Closed?.Invoke(this, new ClosedEventArgs());
				BeginInvoke((Action)dd.Dispose);
			};
			dd.Show(this, new Point(0, Height));
		}
	}

	public class PopupContainerControl : Panel
	{
		public PopupContainerControl()
		{
			Visible = false;
			BorderStyle = BorderStyle.FixedSingle;
		}
	}

	public class CheckEdit : BaseEdit
	{
		public CheckEdit() : base(new RepositoryItemCheckEdit())
		{
			Box.CheckedChanged += (s, e) => ValueFromUI(Box.Checked);
			Box.CheckStateChanged += (s, e) => CheckStateChanged?.Invoke(this, EventArgs.Empty);
			base.EditValue = false;
		}

		public RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)m_Properties;
		public event EventHandler CheckStateChanged;
		private CheckBox Box => (CheckBox)m_Inner;

		public bool Checked
		{
			get { return Box.Checked; }
			set { Box.Checked = value; }
		}

		protected override Control CreateInner()
		{
			return new CheckBox();
		}

		protected override void ShowValue()
		{
			Box.Checked = Properties.IsChecked(EditValue);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			Box.Text = Properties.Caption;
		}
	}

	/// <summary>Radio buttons for Properties.Items; EditValue is the Value of the checked item.</summary>
	public class RadioGroup : BaseEdit
	{
		public RadioGroup() : base(new RepositoryItemRadioGroup())
		{
			EditValueChanged += (s, e) => SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
		}

		public RepositoryItemRadioGroup Properties => (RepositoryItemRadioGroup)m_Properties;
		public event EventHandler SelectedIndexChanged;

		protected override Control CreateInner()
		{
			return new Panel();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			m_Inner.Controls.Clear();
			int n = Math.Max(1, Properties.Items.Count), h = Math.Max(18, (m_Inner.ClientSize.Height - 4) / n);
			for (int i = 0; i < Properties.Items.Count; i++)
			{
				RadioGroupItem item = Properties.Items[i];
				RadioButton rb = new RadioButton { Text = item.Description, Enabled = item.Enabled, AutoCheck = true, Bounds = new Rectangle(4, 2 + i * h, Math.Max(20, m_Inner.ClientSize.Width - 8), h), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
				item.Button = rb;
				rb.CheckedChanged += (s, e) =>
				{
					if (rb.Checked)
						ValueFromUI(item.Value);
				};
				m_Inner.Controls.Add(rb);
			}
			ShowValue();
		}

		protected override void ShowValue()
		{
			Show(() =>
			{
				foreach (RadioGroupItem item in Properties.Items)
					if (item.Button != null)
						item.Button.Checked = Equals(item.Value, EditValue);
			});
		}
	}

	public class PictureEdit : BaseEdit
	{
		public PictureEdit() : base(new RepositoryItemPictureEdit())
		{
		}

		public RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)m_Properties;

		public Image Image
		{
			get { return ((PictureBox)m_Inner).Image; }
			set { ((PictureBox)m_Inner).Image = value; }
		}

		protected override Control CreateInner()
		{
			return new PictureBox { SizeMode = PictureBoxSizeMode.Zoom };
		}
	}

	public class ListBoxControl : ListBox, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class SimpleButton : Button
	{
	}

	public class LabelControl : Label
	{
		public LabelControl()
		{
			AutoSize = true;
			Appearance = new AppearanceObject(this);
		}

		public AppearanceObject Appearance { get; }
	}

	public class PanelControl : Panel, ISupportInitialize
	{
		private BorderStyles m_BorderStyle;

		public PanelControl()
		{
			Appearance = new AppearanceObject(this);
			base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		}

		public AppearanceObject Appearance { get; }

		public new BorderStyles BorderStyle
		{
			get { return m_BorderStyle; }
			set
			{
				m_BorderStyle = value;
				base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>A panel with its Text painted as a caption bar on top.</summary>
	public class GroupControl : PanelControl
	{
		public GroupControl()
		{
			Padding = new Padding(2, 20, 2, 2);
			ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = new Rectangle(0, 0, ClientSize.Width, 19);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, r);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, r.Width - 8, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}
	}

	public enum SplitPanelVisibility { Both, Panel1, Panel2 }
	public enum SplitFixedPanel { Panel1, Panel2, None }

	public class SplitGroupPanel : PanelControl
	{
		public SplitGroupPanel()
		{
			BorderStyle = BorderStyles.NoBorder;
		}
	}

	/// <summary>Two panels side by side (Horizontal) or one above the other, with a draggable splitter between them.</summary>
	public class SplitContainerControl : Control, ISupportInitialize
	{
		private const int SplitterWidth = 5;
		private int m_SplitterPosition = 100;
		private bool m_Horizontal = true;
		private SplitPanelVisibility m_PanelVisibility;
		private int m_DragOffset = -1;

		public SplitContainerControl()
		{
			Controls.Add(Panel1);
			Controls.Add(Panel2);
		}

		public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
		public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();
		public SplitFixedPanel FixedPanel { get; set; }

		public bool Horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; PerformLayout(); }
		}

		public int SplitterPosition
		{
			get { return m_SplitterPosition; }
			set { m_SplitterPosition = value; PerformLayout(); }
		}

		public SplitPanelVisibility PanelVisibility
		{
			get { return m_PanelVisibility; }
			set { m_PanelVisibility = value; PerformLayout(); }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			Rectangle r = ClientRectangle;
			Panel1.Visible = m_PanelVisibility != SplitPanelVisibility.Panel2;
			Panel2.Visible = m_PanelVisibility != SplitPanelVisibility.Panel1;
			if (m_PanelVisibility != SplitPanelVisibility.Both)
			{
				(Panel1.Visible ? Panel1 : Panel2).Bounds = r;
				return;
			}
			int total = m_Horizontal ? r.Width : r.Height;
			int first = FixedPanel == SplitFixedPanel.Panel2 ? total - m_SplitterPosition - SplitterWidth : m_SplitterPosition;
			first = Math.Max(0, Math.Min(first, total - SplitterWidth));
			if (m_Horizontal)
			{
				Panel1.Bounds = new Rectangle(0, 0, first, r.Height);
				Panel2.Bounds = new Rectangle(first + SplitterWidth, 0, Math.Max(0, total - first - SplitterWidth), r.Height);
			}
			else
			{
				Panel1.Bounds = new Rectangle(0, 0, r.Width, first);
				Panel2.Bounds = new Rectangle(0, first + SplitterWidth, r.Width, Math.Max(0, total - first - SplitterWidth));
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			m_DragOffset = m_Horizontal ? e.X - Panel1.Width : e.Y - Panel1.Height;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = m_Horizontal ? Cursors.VSplit : Cursors.HSplit;
			if (m_DragOffset < 0 || e.Button != MouseButtons.Left)
				return;
			int first = (m_Horizontal ? e.X : e.Y) - m_DragOffset;
			int total = m_Horizontal ? ClientSize.Width : ClientSize.Height;
			SplitterPosition = FixedPanel == SplitFixedPanel.Panel2 ? total - first - SplitterWidth : first;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_DragOffset = -1;
		}
	}

	public static class XtraMessageBox
	{
		/// <summary>
		/// Both overloads go straight to the Windows Forms MessageBox, so the system dialog appears
		/// rather than DevExpress's skinned one. They still return the same DialogResult.
		/// </summary>
		public static DialogResult Show(string text)
		{
			return MessageBox.Show(text);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}
	}
}
