// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraGrid (.Columns, .Views.Base, .Views.Grid): a grid control hosting a DataGridView in virtual
// mode; the GridView reads and writes the data source's rows through its columns' field names.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
	public class GridColumn : DxColumnBase
	{
		public Data.UnboundColumnType UnboundType { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public class BaseView : Component, ISupportInitialize
	{
		public string Name { get; set; } = "";
		public GridControl GridControl { get; set; }
		public DxOptions OptionsLayout { get; } = new DxOptions();

		/// <summary>
		/// BeginInit and EndInit are empty here, so properties set between them take effect at
		/// once; in DevExpress they hold back the view's updates until EndInit.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>Called by the grid control when its data source changes.</summary>
		internal virtual void DataSourceChanged()
		{
		}
	}

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int focusedRowHandle)
		{
			FocusedRowHandle = focusedRowHandle;
		}
		public int FocusedRowHandle { get; }
	}

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle)
		{
			RowHandle = rowHandle;
		}

		public int RowHandle { get; }
	}

	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class RowCellCustomDrawEventArgs : EventArgs
	{
		public RowCellCustomDrawEventArgs(GridColumn column, string displayText)
		{
			Column = column;
			DisplayText = displayText;
		}

		public GridColumn Column { get; }
		public string DisplayText { get; set; }
	}

	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

	public class CustomColumnDataEventArgs : EventArgs
	{
		public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, bool isGetData, object value)
		{
			Column = column;
			ListSourceRowIndex = listSourceRowIndex;
			IsGetData = isGetData;
			Value = value;
		}

		public GridColumn Column { get; }
		public int ListSourceRowIndex { get; }
		public bool IsGetData { get; }
		public object Value { get; set; }
	}

	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>Rows are the items of the data source in their order (row handle = list index); no grouping.</summary>
	public class GridView : BaseView
	{
		private IList m_List;
		private PropertyDescriptorCollection m_Props;
		private int m_FocusedRow = GridControl.InvalidRowHandle;

		public GridView()
		{
			Columns = new DxColumnCollection<GridColumn>((c, added) =>
			{
				if (c != null)
					c.Changed = added ? (Action)ColumnsChanged : null;
				ColumnsChanged();
			});
		}

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event CustomColumnDataEventHandler CustomUnboundColumnData;

		public DxColumnCollection<GridColumn> Columns { get; }
		public DxOptions OptionsView { get; } = new DxOptions();
		public DxOptions OptionsBehavior { get; } = new DxOptions();
		public DxOptions OptionsSelection { get; } = new DxOptions();
		public DxOptions OptionsCustomization { get; } = new DxOptions();
		public int RowCount => m_List?.Count ?? 0;

		public int FocusedRowHandle
		{
			get { return m_FocusedRow; }
			set { SetFocusedRow(value, true); }
		}

		/// <summary>The view shows no groups, so every row is already a data row.</summary>
		public void ExpandAllGroups()
		{
		}

		public object GetRowCellValue(int rowHandle, GridColumn column)
		{
			if (column == null || rowHandle < 0 || rowHandle >= RowCount)
				return null;
			if (column.UnboundType != Data.UnboundColumnType.Bound)
			{
				CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, rowHandle, true, null);
				CustomUnboundColumnData?.Invoke(this, e);
				return e.Value;
			}
			return GetRowCellValue(rowHandle, column.FieldName);
		}

		public object GetRowCellValue(int rowHandle, string fieldName)
		{
			GridColumn c = Columns[fieldName];
			if (c != null && c.UnboundType != Data.UnboundColumnType.Bound)
				return GetRowCellValue(rowHandle, c);
			PropertyDescriptor pd = m_Props?.Find(fieldName ?? "", true);
			return pd == null || rowHandle < 0 || rowHandle >= RowCount ? null : pd.GetValue(m_List[rowHandle]);
		}

		public void SetRowCellValue(int rowHandle, GridColumn column, object value)
		{
			if (column == null || rowHandle < 0 || rowHandle >= RowCount)
				return;
			object row = m_List[rowHandle];
			if (column.UnboundType != Data.UnboundColumnType.Bound)
				CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, rowHandle, false, value));
			else if (row is System.Data.DataRowView drv)
				drv.Row[column.FieldName] = value ?? DBNull.Value;
			else
				m_Props?.Find(column.FieldName, true)?.SetValue(row, value);
			GridControl?.Grid.InvalidateRow(rowHandle);
			CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle));
		}

		internal override void DataSourceChanged()
		{
			if (m_List is IBindingList old)
				old.ListChanged -= List_ListChanged;
			object ds = GridControl?.DataSource;
			m_List = ds == null ? null : ListBindingHelper.GetList(ds) as IList;
			m_Props = ds == null ? null : ListBindingHelper.GetListItemProperties(ds);
			if (m_List is IBindingList bl)
				bl.ListChanged += List_ListChanged;
			ColumnsChanged();
			SetFocusedRow(RowCount > 0 ? 0 : GridControl.InvalidRowHandle, true);
		}

		internal void SetFocusedRow(int row, bool moveCurrentCell)
		{
			int prev = m_FocusedRow;
			m_FocusedRow = row >= 0 && row < RowCount ? row : GridControl.InvalidRowHandle;
			DataGridView grid = GridControl?.Grid;
			if (moveCurrentCell && grid != null && m_FocusedRow >= 0 && m_FocusedRow < grid.RowCount && grid.ColumnCount > 0 && grid.CurrentCell?.RowIndex != m_FocusedRow)
				grid.CurrentCell = grid[grid.CurrentCell?.ColumnIndex ?? 0, m_FocusedRow];
			if (prev != m_FocusedRow)
				FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(m_FocusedRow));
		}

		/// <summary>The text a cell shows: the editor's lookup or the value, as CustomDrawCell leaves it.</summary>
		internal string DisplayText(int row, GridColumn column)
		{
			object value = GetRowCellValue(row, column);
			string text = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : value == null || value == DBNull.Value ? "" : value.ToString();
			RowCellCustomDrawEventArgs e = new RowCellCustomDrawEventArgs(column, text);
			CustomDrawCell?.Invoke(this, e);
			return e.DisplayText;
		}

		/// <summary>Writes a value typed into a cell, converted to the field's type.</summary>
		internal void PushText(int row, GridColumn column, object text)
		{
			Type t = m_Props?.Find(column.FieldName, true)?.PropertyType ?? typeof(string);
			t = Nullable.GetUnderlyingType(t) ?? t;
			object value = text;
			if (text == null || text.ToString() == "")
				value = t == typeof(string) ? "" : (object)DBNull.Value;
			else if (t != typeof(object))
				value = Convert.ChangeType(text, t, System.Globalization.CultureInfo.CurrentCulture);
			SetRowCellValue(row, column, value);
		}

		private void List_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
				GridControl?.Grid.Invalidate();
			else
				ColumnsChanged();
		}

		private void ColumnsChanged()
		{
			GridControl?.BuildColumns(this);
		}
	}
}

namespace DevExpress.XtraGrid
{
	/// <summary>Shows its MainView (a GridView) in a DataGridView: one column per visible GridColumn, one row per data item.</summary>
	public class GridControl : Control, ISupportInitialize
	{
		public const int InvalidRowHandle = int.MinValue;
		private BaseView m_MainView;
		private object m_DataSource;
		private bool m_Building;

		public GridControl()
		{
			Grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				VirtualMode = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AllowUserToResizeRows = false,
				RowHeadersWidth = 24,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				BackgroundColor = SystemColors.Window,
				BorderStyle = BorderStyle.None,
			};
			Grid.CellValueNeeded += (s, e) => e.Value = View == null || e.RowIndex >= View.RowCount ? null : View.DisplayText(e.RowIndex, (GridColumn)Grid.Columns[e.ColumnIndex].Tag);
			Grid.CellValuePushed += (s, e) => View?.PushText(e.RowIndex, (GridColumn)Grid.Columns[e.ColumnIndex].Tag, e.Value);
			Grid.CurrentCellChanged += (s, e) =>
			{
				if (!m_Building && Grid.CurrentCell != null)
					View?.SetFocusedRow(Grid.CurrentCell.RowIndex, false);
			};
			Grid.CellPainting += Grid_CellPainting;
			Grid.CellMouseClick += Grid_CellMouseClick;
			Controls.Add(Grid);
		}

		public DxCollection<BaseView> ViewCollection { get; } = new DxCollection<BaseView>();
		public DxCollection<RepositoryItem> RepositoryItems { get; } = new DxCollection<RepositoryItem>();
		public Utils.Menu.IDXMenuManager MenuManager { get; set; }
		internal DataGridView Grid { get; }
		private GridView View => m_MainView as GridView;

		public BaseView MainView
		{
			get { return m_MainView; }
			set
			{
				m_MainView = value;
				if (value != null)
				{
					value.GridControl = this;
					value.DataSourceChanged();
				}
			}
		}

		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				m_MainView?.DataSourceChanged();
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal void BuildColumns(GridView view)
		{
			if (view != m_MainView)
				return;
			m_Building = true;
			try
			{
				Grid.Rows.Clear();
				Grid.Columns.Clear();
				foreach (GridColumn c in view.Columns.VisibleList())
				{
					// Lookup and colour columns are always read-only here, so no value can be
					// typed or picked in them, whereas DevExpress grids edit such cells through
					// their dropdown editors.
					bool readOnly = !view.OptionsBehavior.Editable || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly || c.ColumnEdit is RepositoryItemLookUpEdit || c.ColumnEdit is RepositoryItemColorEdit;
					// NotSortable means a header click never sorts this grid, unlike a DevExpress
					// GridView, which sorts by a column when its header is clicked.
					Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = c.Caption, Width = c.Width, Tag = c, ReadOnly = readOnly, SortMode = DataGridViewColumnSortMode.NotSortable });
				}
				if (Grid.ColumnCount > 0)
					Grid.RowCount = view.RowCount;
			}
			finally
			{
				m_Building = false;
			}
			Grid.Invalidate();
		}

		/// <summary>Colour columns are painted as swatches; button edit columns get their button drawn at the right.</summary>
		private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || View == null)
				return;
			GridColumn col = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
			if (col.ColumnEdit is RepositoryItemColorEdit)
			{
				e.PaintBackground(e.CellBounds, true);
				Color c = RepositoryItemColorEdit.ToColor(View.GetRowCellValue(e.RowIndex, col));
				if (!c.IsEmpty)
					using (SolidBrush b = new SolidBrush(Color.FromArgb(255, c)))
						e.Graphics.FillRectangle(b, Rectangle.Inflate(e.CellBounds, -3, -3));
				e.Handled = true;
			}
			else if (IsButtonColumn(col))
			{
				e.Paint(e.CellBounds, DataGridViewPaintParts.All);
				// The button always shows the text "..." whatever the first EditorButton's kind or
				// caption, whereas DevExpress renders each EditorButton by its own kind and
				// caption.
				ButtonRenderer.DrawButton(e.Graphics, ButtonBounds(e.CellBounds), "...", Font, false, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
				e.Handled = true;
			}
		}

		private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0)
				return;
			GridColumn col = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
			Rectangle cell = Grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
			if (IsButtonColumn(col) && ButtonBounds(cell).Contains(cell.X + e.X, cell.Y + e.Y))
			{
				RepositoryItemButtonEdit be = (RepositoryItemButtonEdit)col.ColumnEdit;
				// Only the first button of the editor is ever reported, whichever one the click
				// hit; DevExpress reports the button that was actually clicked.
				be.RaiseButtonClick(this, be.Buttons.Count > 0 ? be.Buttons[0] : null);
			}
		}

		private static bool IsButtonColumn(GridColumn col)
		{
			return col.ColumnEdit is RepositoryItemButtonEdit be && be.GetType() == typeof(RepositoryItemButtonEdit) && be.Buttons.Count > 0;
		}

		private static Rectangle ButtonBounds(Rectangle cell)
		{
			return new Rectangle(cell.Right - 22, cell.Y + 1, 21, cell.Height - 3);
		}
	}
}
