// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraTreeList (.Columns, .Nodes, .Nodes.Operations): an owner-drawn tree list that builds its
// nodes from a data source through KeyFieldName / ParentFieldName / RootValue and shows the visible columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListColumn : DxColumnBase
	{
		public bool AllNodesSummary { get; set; }
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
	public abstract class TreeListOperation
	{
		public abstract void Execute(TreeListNode node);
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>A row of the tree: its data item, parent and child nodes, and expanded/visible state.</summary>
	public class TreeListNode
	{
		private bool m_Expanded;
		private bool m_Visible = true;
		internal object m_Data;
		internal readonly List<TreeListNode> m_Children = new List<TreeListNode>();

		internal TreeListNode(TreeList owner)
		{
			TreeList = owner;
			Nodes = new TreeListNodes(m_Children);
		}

		public TreeList TreeList { get; }
		public TreeListNode ParentNode { get; internal set; }
		public TreeListNodes Nodes { get; }
		public bool IsSelected => TreeList.Selection.Contains(this);

		internal int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

		public TreeListNode PrevNode
		{
			get
			{
				List<TreeListNode> siblings = ParentNode == null ? TreeList.RootNodes : ParentNode.m_Children;
				int i = siblings.IndexOf(this);
				return i > 0 ? siblings[i - 1] : null;
			}
		}

		public bool Expanded
		{
			get { return m_Expanded; }
			set { m_Expanded = value; TreeList.RowsChanged(); }
		}

		public bool Visible
		{
			get { return m_Visible; }
			set { m_Visible = value; TreeList.RowsChanged(); }
		}

		public object this[object columnID]
		{
			get { return GetValue(columnID); }
			set { SetValue(columnID, value); }
		}

		/// <summary>The value of a column, given as the column, its field name or its index; null when there is no such field.</summary>
		public object GetValue(object columnID)
		{
			return TreeList.GetNodeValue(this, TreeList.FieldOf(columnID));
		}

		public void SetValue(object columnID, object value)
		{
			TreeList.SetNodeValue(this, TreeList.FieldOf(columnID), value);
		}

		/// <summary>The text a cell shows: the column editor's lookup or format of the value.</summary>
		public string GetDisplayText(object columnID)
		{
			return TreeList.GetDisplayText(this, columnID as TreeListColumn ?? TreeList.Columns[TreeList.FieldOf(columnID) ?? ""], GetValue(columnID));
		}

		internal void SetExpandedSilently(bool value)
		{
			m_Expanded = value;
		}
	}

	public class TreeListNodes : IEnumerable<TreeListNode>
	{
		private List<TreeListNode> m_List;

		internal TreeListNodes(List<TreeListNode> list)
		{
			m_List = list;
		}

		public int Count => m_List.Count;
		public TreeListNode this[int index] => m_List[index];

		public IEnumerator<TreeListNode> GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class TreeListNodesIterator
	{
		private TreeList m_Owner;

		internal TreeListNodesIterator(TreeList owner)
		{
			m_Owner = owner;
		}

		/// <summary>Calls the operation's Execute for every node, parents before their children.</summary>
		public void DoOperation(TreeListOperation operation)
		{
			foreach (TreeListNode node in m_Owner.AllNodes())
				operation.Execute(node);
		}
	}
}

namespace DevExpress.XtraTreeList
{
	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node)
		{
			Node = node;
		}

		public TreeListNode Node { get; }
	}

	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class GetSelectImageEventArgs : NodeEventArgs
	{
		public GetSelectImageEventArgs(TreeListNode node) : base(node)
		{
		}

		public int NodeImageIndex { get; set; } = -1;
	}

	public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

	public class FocusedNodeChangedEventArgs : NodeEventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode node) : base(node)
		{
		}
	}

	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class BeforeFocusNodeEventArgs : FocusedNodeChangedEventArgs
	{
		public BeforeFocusNodeEventArgs(TreeListNode node) : base(node)
		{
		}

		public bool CanFocus { get; set; } = true;
	}

	public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

	public class CustomDrawNodeCellEventArgs : NodeEventArgs
	{
		public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, object value, string text, AppearanceObject appearance, GraphicsCache cache, Rectangle bounds) : base(node)
		{
			Column = column;
			CellValue = value;
			CellText = text;
			Appearance = appearance;
			Cache = cache;
			Bounds = bounds;
		}

		public TreeListColumn Column { get; }
		public object CellValue { get; }
		public string CellText { get; set; }
		public AppearanceObject Appearance { get; }
		public GraphicsCache Cache { get; }
		public Rectangle Bounds { get; }
		public bool Handled { get; set; }
	}

	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class CompareNodeValuesEventArgs : EventArgs
	{
		public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, TreeListColumn column, int result)
		{
			Node1 = node1;
			Node2 = node2;
			Column = column;
			Result = result;
		}

		public TreeListNode Node1 { get; }
		public TreeListNode Node2 { get; }
		public TreeListColumn Column { get; }
		/// <summary>Starts as the plain comparison of the two values; a handler may replace it.</summary>
		public int Result { get; set; }
	}

	public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

	public class TreeListHitInfo
	{
		public TreeListNode Node { get; internal set; }
		public TreeListColumn Column { get; internal set; }
	}

	public class TreeListMultiSelection : IEnumerable<TreeListNode>
	{
		private TreeList m_Owner;
		internal readonly List<TreeListNode> m_List = new List<TreeListNode>();

		internal TreeListMultiSelection(TreeList owner)
		{
			m_Owner = owner;
		}

		public int Count => m_List.Count;
		/// <summary>Null when the index is outside the selection.</summary>
		public TreeListNode this[int index] => index >= 0 && index < m_List.Count ? m_List[index] : null;

		public void Add(TreeListNode node)
		{
			if (node != null && !m_List.Contains(node))
			{
				m_List.Add(node);
				m_Owner.SelectionUpdated();
			}
		}

		public void Clear()
		{
			if (m_List.Count == 0)
				return;
			m_List.Clear();
			m_Owner.SelectionUpdated();
		}

		internal bool Contains(TreeListNode node)
		{
			return m_List.Contains(node);
		}

		public IEnumerator<TreeListNode> GetEnumerator()
		{
			return new List<TreeListNode>(m_List).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class TreeListPaintAppearance
	{
		public AppearanceObject Row { get; } = new AppearanceObject { BackColor = SystemColors.Window, ForeColor = SystemColors.WindowText };
	}

	public class TreeListViewInfo
	{
		public TreeListPaintAppearance PaintAppearance { get; } = new TreeListPaintAppearance();
	}

	/// <summary>
	/// A tree of rows drawn with System.Drawing: a header with the visible columns' captions, then one row per
	/// shown node (indent, expand box, select image, the cells' display texts, check boxes and colour swatches).
	/// Nodes are built from DataSource (DataTable, DataView or a list of objects) and rebuilt when the list changes.
	/// </summary>
	public class TreeList : Control, ISupportInitialize
	{
		private readonly List<TreeListNode> m_Roots = new List<TreeListNode>();
		private Dictionary<string, TreeListNode> m_ByKey = new Dictionary<string, TreeListNode>(StringComparer.OrdinalIgnoreCase);
		private List<TreeListNode> m_Rows = new List<TreeListNode>();
		private readonly VScrollBar m_VScroll = new VScrollBar { Dock = DockStyle.Right };
		private object m_DataSource;
		private IList m_List;
		private PropertyDescriptorCollection m_Props;
		/// <summary>
		/// This stub's default key field name is "KeyFieldName" and the parent field name below is
		/// "ParentFieldName", unlike DevExpress, whose defaults are "ID" and "ParentID". A data
		/// source with ID/ParentID columns therefore builds only a flat list of roots here unless
		/// both names are set.
		/// </summary>
		private string m_KeyFieldName = "KeyFieldName";
		private string m_ParentFieldName = "ParentFieldName";
		private object m_RootValue = 0;
		private TreeListNode m_Focused;
		private int m_Lock;
		private bool m_RowsDirty;
		private Tuple<TreeListNode, string, object> m_PendingEdit;

		public TreeList()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			Selection = new TreeListMultiSelection(this);
			Columns = new DxColumnCollection<TreeListColumn>((c, added) =>
			{
				if (c != null)
					c.Changed = added ? (Action)ColumnsChanged : null;
				ColumnsChanged();
			});
			NodesIterator = new TreeListNodesIterator(this);
			Nodes = new TreeListNodes(m_Roots);
			m_VScroll.ValueChanged += (s, e) => Invalidate();
			Controls.Add(m_VScroll);
		}

		public event GetSelectImageEventHandler GetSelectImage;
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event BeforeFocusNodeEventHandler BeforeFocusNode;
		public event NodeEventHandler AfterFocusNode;
		public event EventHandler SelectionChanged;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event CompareNodeValuesEventHandler CompareNodeValues;

		public DxColumnCollection<TreeListColumn> Columns { get; }
		public DxCollection<RepositoryItem> RepositoryItems { get; } = new DxCollection<RepositoryItem>();
		public TreeListNodes Nodes { get; }
		public TreeListMultiSelection Selection { get; }
		public TreeListNodesIterator NodesIterator { get; }
		public TreeListViewInfo ViewInfo { get; } = new TreeListViewInfo();
		public DxOptions OptionsBehavior { get; } = new DxOptions();
		public DxOptions OptionsSelection { get; } = new DxOptions();
		public DxOptions OptionsView { get; } = new DxOptions();
		public DxOptions OptionsMenu { get; } = new DxOptions();
		public DxOptions OptionsLayout { get; } = new DxOptions();
		public int TreeLevelWidth { get; set; } = 18;
		/// <summary>An ImageList or ImageCollection; GetSelectImage picks the image of each node from it.</summary>
		public object SelectImageList { get; set; }
		public List<TreeListColumn> VisibleColumns => Columns.VisibleList();

		internal List<TreeListNode> RootNodes => m_Roots;
		private int RowHeight => Font.Height + 5;
		private int VisibleRowCount => Math.Max(1, (ClientSize.Height - RowHeight) / RowHeight);

		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				if (m_List is IBindingList old)
					old.ListChanged -= List_ListChanged;
				m_DataSource = value;
				m_List = value == null ? null : ListBindingHelper.GetList(value) as IList;
				m_Props = value == null ? null : ListBindingHelper.GetListItemProperties(value);
				if (m_List is IBindingList bl)
					bl.ListChanged += List_ListChanged;
				BuildNodes();
			}
		}

		public string KeyFieldName
		{
			get { return m_KeyFieldName; }
			set { m_KeyFieldName = value; BuildNodes(); }
		}

		public string ParentFieldName
		{
			get { return m_ParentFieldName; }
			set { m_ParentFieldName = value; BuildNodes(); }
		}

		public object RootValue
		{
			get { return m_RootValue; }
			set { m_RootValue = value; BuildNodes(); }
		}

		public TreeListNode FocusedNode
		{
			get { return m_Focused; }
			set { SetFocusedNode(value); }
		}

		/// <summary>
		/// BeginInit and EndInit do nothing in this stub, so setting DataSource, KeyFieldName,
		/// ParentFieldName or RootValue between them rebuilds the nodes at once. DevExpress instead
		/// defers that work until EndInit.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void BeginUpdate()
		{
			m_Lock++;
		}

		public void EndUpdate()
		{
			if (m_Lock > 0)
				m_Lock--;
			if (m_Lock == 0)
				RowsChanged();
		}

		public void ForceInitialize()
		{
			UpdateRows();
		}

		public void ClearNodes()
		{
			m_Roots.Clear();
			m_ByKey.Clear();
			Selection.m_List.Clear();
			m_Focused = null;
			RowsChanged();
		}

		public void ExpandAll()
		{
			SetExpanded(true);
		}

		public void CollapseAll()
		{
			SetExpanded(false);
		}

		public TreeListNode FindNodeByKeyID(object keyID)
		{
			TreeListNode node;
			return m_ByKey.TryGetValue(KeyText(keyID), out node) ? node : null;
		}

		public TreeListNode FindNodeByFieldValue(string fieldName, object cellValue)
		{
			foreach (TreeListNode node in AllNodes())
			{
				object v = GetNodeValue(node, fieldName);
				if (Equals(v, cellValue) || (v != null && cellValue != null && v.ToString() == cellValue.ToString()))
					return node;
			}
			return null;
		}

		/// <summary>The node shown in the given row (0 is the top row of the whole list), or null.</summary>
		public TreeListNode GetNodeByVisibleIndex(int visibleIndex)
		{
			UpdateRows();
			return visibleIndex >= 0 && visibleIndex < m_Rows.Count ? m_Rows[visibleIndex] : null;
		}

		/// <summary>Raises BeforeFocusNode; unless refused, focuses and selects the node, shows it and raises FocusedNodeChanged and AfterFocusNode.</summary>
		public void SetFocusedNode(TreeListNode node)
		{
			FocusNode(node, false, false);
		}

		/// <summary>Writes the value of a pending check box edit to its node.</summary>
		public void EndCurrentEdit()
		{
			Tuple<TreeListNode, string, object> edit = m_PendingEdit;
			m_PendingEdit = null;
			if (edit != null)
				SetNodeValue(edit.Item1, edit.Item2, edit.Item3);
		}

		public void ShowPrintPreview()
		{
			XtraPrinting.PrintableComponentLink.Preview(this);
		}

		public TreeListHitInfo CalcHitInfo(Point pt)
		{
			TreeListHitInfo hi = new TreeListHitInfo();
			int row = RowAt(pt.Y);
			hi.Node = row >= 0 ? m_Rows[row] : null;
			foreach (Tuple<TreeListColumn, Rectangle> c in ColumnBounds())
				if (pt.X >= c.Item2.Left && pt.X < c.Item2.Right)
					hi.Column = c.Item1;
			return hi;
		}

		internal IEnumerable<TreeListNode> AllNodes()
		{
			Stack<TreeListNode> stack = new Stack<TreeListNode>();
			for (int i = m_Roots.Count - 1; i >= 0; i--)
				stack.Push(m_Roots[i]);
			while (stack.Count > 0)
			{
				TreeListNode n = stack.Pop();
				yield return n;
				for (int i = n.m_Children.Count - 1; i >= 0; i--)
					stack.Push(n.m_Children[i]);
			}
		}

		internal string FieldOf(object columnID)
		{
			if (columnID is TreeListColumn c)
				return c.FieldName;
			if (columnID is int i)
				return i >= 0 && i < Columns.Count ? Columns[i].FieldName : null;
			return columnID as string;
		}

		internal object GetNodeValue(TreeListNode node, string field)
		{
			// a node kept from before the data source was replaced reads its own row
			if (node.m_Data is System.Data.DataRowView old && field != null && old.DataView != m_List)
				return old.Row.Table.Columns.Contains(field) ? old[field] : null;
			PropertyDescriptor pd = field == null || m_Props == null ? null : m_Props.Find(field, true);
			return pd == null || node.m_Data == null ? null : pd.GetValue(node.m_Data);
		}

		internal void SetNodeValue(TreeListNode node, string field, object value)
		{
			if (node.m_Data is System.Data.DataRowView drv)
				drv.Row[field] = value ?? DBNull.Value;
			else
				m_Props?.Find(field ?? "", true)?.SetValue(node.m_Data, value);
			Invalidate();
		}

		internal string GetDisplayText(TreeListNode node, TreeListColumn column, object value)
		{
			if (column?.ColumnEdit != null)
				return column.ColumnEdit.GetDisplayText(value);
			return value == null || value == DBNull.Value ? "" : value.ToString();
		}

		internal void RowsChanged()
		{
			m_RowsDirty = true;
			if (m_Lock == 0)
				Invalidate();
		}

		internal void SelectionUpdated()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
			Invalidate();
		}

		private static string KeyText(object key)
		{
			return key == null || key == DBNull.Value ? "" : key.ToString();
		}

		private void List_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
				Invalidate();
			else if (e.ListChangedType != ListChangedType.PropertyDescriptorAdded && e.ListChangedType != ListChangedType.PropertyDescriptorChanged)
				BuildNodes();
		}

		/// <summary>
		/// Makes a node for each item of the list (keeping the node objects, and so the expanded state, of keys seen
		/// before), hangs each under the node whose key equals its parent value (root when the parent value is
		/// RootValue or no key), sorts by the first sorted column and keeps the focus on the same key.
		/// </summary>
		private void BuildNodes()
		{
			Dictionary<string, TreeListNode> old = m_ByKey;
			m_ByKey = new Dictionary<string, TreeListNode>(StringComparer.OrdinalIgnoreCase);
			m_Roots.Clear();
			List<TreeListNode> order = new List<TreeListNode>();
			HashSet<TreeListNode> present = new HashSet<TreeListNode>();
			PropertyDescriptor kp = m_Props?.Find(m_KeyFieldName ?? "", true), pp = m_Props?.Find(m_ParentFieldName ?? "", true);
			if (m_List != null)
				foreach (object item in m_List)
				{
					string key = kp == null ? "" : KeyText(kp.GetValue(item));
					TreeListNode node;
					if (!old.TryGetValue(key, out node) || present.Contains(node))
						node = new TreeListNode(this);
					node.m_Data = item;
					node.m_Children.Clear();
					node.ParentNode = null;
					if (kp != null && !m_ByKey.ContainsKey(key))
						m_ByKey[key] = node;
					order.Add(node);
					present.Add(node);
				}
			string root = KeyText(m_RootValue);
			foreach (TreeListNode node in order)
			{
				string parentKey = pp == null ? "" : KeyText(pp.GetValue(node.m_Data));
				TreeListNode parent;
				if (parentKey != root && m_ByKey.TryGetValue(parentKey, out parent) && parent != node)
				{
					node.ParentNode = parent;
					parent.m_Children.Add(node);
				}
				else
					m_Roots.Add(node);
			}
			SortNodes(m_Roots);
			Selection.m_List.RemoveAll(n => !present.Contains(n));
			if (m_Focused != null && !present.Contains(m_Focused))
				m_Focused = null;
			RowsChanged();
			if (m_Focused == null && m_Roots.Count > 0)
				SetFocusedNode(m_Roots[0]);
		}

		private void SortNodes(List<TreeListNode> nodes)
		{
			TreeListColumn sortColumn = null;
			foreach (TreeListColumn c in Columns)
				if (c.SortOrder != SortOrder.None && sortColumn == null)
					sortColumn = c;
			if (sortColumn == null)
				return;
			int sign = sortColumn.SortOrder == SortOrder.Descending ? -1 : 1;
			Comparison<TreeListNode> cmp = (a, b) =>
			{
				CompareNodeValuesEventArgs e = new CompareNodeValuesEventArgs(a, b, sortColumn, CompareValues(a.GetValue(sortColumn), b.GetValue(sortColumn)));
				CompareNodeValues?.Invoke(this, e);
				return sign * e.Result;
			};
			Stack<List<TreeListNode>> lists = new Stack<List<TreeListNode>>();
			lists.Push(nodes);
			while (lists.Count > 0)
			{
				List<TreeListNode> list = lists.Pop();
				InsertionSort(list, cmp);
				foreach (TreeListNode n in list)
					lists.Push(n.m_Children);
			}
		}

		private static void InsertionSort(List<TreeListNode> list, Comparison<TreeListNode> cmp)
		{
			// a stable sort, so equal values keep the order of the data
			for (int i = 1; i < list.Count; i++)
			{
				TreeListNode n = list[i];
				int j = i - 1;
				while (j >= 0 && cmp(list[j], n) > 0)
				{
					list[j + 1] = list[j];
					j--;
				}
				list[j + 1] = n;
			}
		}

		private static int CompareValues(object a, object b)
		{
			bool an = a == null || a == DBNull.Value, bn = b == null || b == DBNull.Value;
			if (an || bn)
				return an == bn ? 0 : an ? -1 : 1;
			if (a.GetType() == b.GetType() && a is IComparable ca)
				return ca.CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
		}

		private void SetExpanded(bool expanded)
		{
			foreach (TreeListNode n in AllNodes())
				n.SetExpandedSilently(expanded);
			RowsChanged();
		}

		private void ColumnsChanged()
		{
			if (m_List != null && Columns.Count > 0)
			{
				SortNodes(m_Roots);
				m_RowsDirty = true;
			}
			Invalidate();
		}

		private void UpdateRows()
		{
			if (!m_RowsDirty)
				return;
			m_RowsDirty = false;
			m_Rows = new List<TreeListNode>();
			Action<List<TreeListNode>> add = null;
			add = list =>
			{
				foreach (TreeListNode n in list)
					if (n.Visible)
					{
						m_Rows.Add(n);
						if (n.Expanded)
							add(n.m_Children);
					}
			};
			add(m_Roots);
			m_VScroll.Maximum = Math.Max(0, m_Rows.Count - 1);
			m_VScroll.LargeChange = VisibleRowCount;
			m_VScroll.Visible = m_Rows.Count > VisibleRowCount;
			if (!m_VScroll.Visible)
				m_VScroll.Value = 0;
		}

		/// <summary>Focuses the node; a plain focus selects it alone, unless keep (a right-click on a selected row) leaves the selection as it is.</summary>
		private void FocusNode(TreeListNode node, bool toggle, bool range, bool keep = false)
		{
			TreeListNode old = m_Focused;
			if (node != old)
			{
				BeforeFocusNodeEventArgs be = new BeforeFocusNodeEventArgs(node);
				BeforeFocusNode?.Invoke(this, be);
				if (!be.CanFocus)
					return;
			}
			List<TreeListNode> before = new List<TreeListNode>(Selection.m_List);
			List<TreeListNode> sel = Selection.m_List;
			if (OptionsSelection.MultiSelect && toggle && node != null)
			{
				if (!sel.Remove(node))
					sel.Add(node);
			}
			else if (OptionsSelection.MultiSelect && range && node != null && old != null)
			{
				UpdateRows();
				int a = m_Rows.IndexOf(old), b = m_Rows.IndexOf(node);
				sel.Clear();
				for (int i = Math.Min(a, b); i <= Math.Max(a, b) && i >= 0; i++)
					sel.Add(m_Rows[i]);
			}
			else if (!keep)
			{
				sel.Clear();
				if (node != null)
					sel.Add(node);
			}
			m_Focused = node;
			for (TreeListNode p = node?.ParentNode; p != null; p = p.ParentNode)
				if (!p.Expanded)
					p.Expanded = true;
			MakeVisible(node);
			Invalidate();
			if (node != old)
			{
				FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(node));
				AfterFocusNode?.Invoke(this, new NodeEventArgs(node));
			}
			if (before.Count != sel.Count || before.Exists(n => !sel.Contains(n)))
				SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void MakeVisible(TreeListNode node)
		{
			UpdateRows();
			int row = m_Rows.IndexOf(node);
			if (row < 0)
				return;
			if (row < m_VScroll.Value)
				m_VScroll.Value = row;
			else if (row >= m_VScroll.Value + VisibleRowCount)
				m_VScroll.Value = Math.Min(m_VScroll.Maximum, row - VisibleRowCount + 1);
		}

		private int RowAt(int y)
		{
			UpdateRows();
			if (y < RowHeight)
				return -1;
			int row = m_VScroll.Value + (y - RowHeight) / RowHeight;
			return row < m_Rows.Count ? row : -1;
		}

		private List<Tuple<TreeListColumn, Rectangle>> ColumnBounds()
		{
			List<Tuple<TreeListColumn, Rectangle>> res = new List<Tuple<TreeListColumn, Rectangle>>();
			List<TreeListColumn> cols = VisibleColumns;
			int x = 0, width = ClientSize.Width - (m_VScroll.Visible ? m_VScroll.Width : 0);
			for (int i = 0; i < cols.Count; i++)
			{
				int w = i == cols.Count - 1 ? Math.Max(cols[i].Width, width - x) : cols[i].Width;
				res.Add(Tuple.Create(cols[i], new Rectangle(x, 0, w, RowHeight)));
				x += w;
			}
			return res;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			UpdateRows();
			Graphics g = pe.Graphics;
			GraphicsCache cache = new GraphicsCache(g);
			List<Tuple<TreeListColumn, Rectangle>> cols = ColumnBounds();
			int rh = RowHeight;
			foreach (Tuple<TreeListColumn, Rectangle> c in cols)
			{
				g.FillRectangle(SystemBrushes.Control, c.Item2);
				g.DrawRectangle(SystemPens.ControlDark, c.Item2.X, c.Item2.Y, c.Item2.Width - 1, c.Item2.Height - 1);
				TextRenderer.DrawText(g, c.Item1.Caption, Font, Rectangle.Inflate(c.Item2, -3, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
			for (int row = m_VScroll.Value, y = rh; row < m_Rows.Count && y < ClientSize.Height; row++, y += rh)
			{
				TreeListNode node = m_Rows[row];
				bool selected = node.IsSelected;
				Color back = selected ? (Focused ? SystemColors.Highlight : SystemColors.ControlLight) : ViewInfo.PaintAppearance.Row.BackColor;
				Color fore = selected && Focused ? SystemColors.HighlightText : ViewInfo.PaintAppearance.Row.ForeColor;
				for (int ci = 0; ci < cols.Count; ci++)
				{
					TreeListColumn col = cols[ci].Item1;
					Rectangle cell = new Rectangle(cols[ci].Item2.X, y, cols[ci].Item2.Width, rh);
					using (SolidBrush b = new SolidBrush(back))
						g.FillRectangle(b, cell);
					if (ci == 0)
						cell = PaintTreePart(g, node, cell);
					object value = node.GetValue(col);
					AppearanceObject app = new AppearanceObject { BackColor = back, ForeColor = fore, Font = Font };
					app.TextOptions.HAlignment = col.AppearanceCell.TextOptions.HAlignment;
					CustomDrawNodeCellEventArgs e = new CustomDrawNodeCellEventArgs(node, col, value, GetDisplayText(node, col, value), app, cache, cell);
					CustomDrawNodeCell?.Invoke(this, e);
					if (!e.Handled)
						PaintCell(g, e);
				}
				if (node == m_Focused && Focused)
					ControlPaint.DrawFocusRectangle(g, new Rectangle(0, y, cols.Count > 0 ? cols[cols.Count - 1].Item2.Right : ClientSize.Width, rh));
			}
		}

		private Rectangle PaintTreePart(Graphics g, TreeListNode node, Rectangle cell)
		{
			int x = cell.X + node.Level * TreeLevelWidth;
			int mid = cell.Y + cell.Height / 2;
			if (node.m_Children.Count > 0)
			{
				Rectangle box = new Rectangle(x + 2, mid - 4, 8, 8);
				g.FillRectangle(SystemBrushes.Window, box);
				g.DrawRectangle(SystemPens.ControlDark, box);
				g.DrawLine(SystemPens.ControlText, box.X + 2, mid, box.Right - 2, mid);
				if (!node.Expanded)
					g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
			}
			x += 14;
			if (SelectImageList != null)
			{
				GetSelectImageEventArgs e = new GetSelectImageEventArgs(node);
				GetSelectImage?.Invoke(this, e);
				Image img = ImageCollection.GetImage(SelectImageList, e.NodeImageIndex);
				if (img != null)
					g.DrawImage(img, new Rectangle(x, mid - 8, 16, 16));
				x += 18;
			}
			return new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x), cell.Height);
		}

		private void PaintCell(Graphics g, CustomDrawNodeCellEventArgs e)
		{
			Rectangle r = e.Bounds;
			using (SolidBrush b = new SolidBrush(e.Appearance.BackColor))
				g.FillRectangle(b, r);
			RepositoryItem edit = e.Column.ColumnEdit;
			if (edit is RepositoryItemCheckEdit ce)
			{
				int s = Math.Min(13, r.Height - 2);
				ControlPaint.DrawCheckBox(g, new Rectangle(r.X + (r.Width - s) / 2, r.Y + (r.Height - s) / 2, s, s), ce.IsChecked(e.CellValue) ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
			}
			else if (edit is RepositoryItemColorEdit)
			{
				Color c = RepositoryItemColorEdit.ToColor(e.CellValue);
				if (!c.IsEmpty)
				{
					Rectangle sw = Rectangle.Inflate(r, -3, -3);
					using (SolidBrush b = new SolidBrush(Color.FromArgb(255, c)))
						g.FillRectangle(b, sw);
					g.DrawRectangle(SystemPens.ControlDark, sw);
				}
			}
			if (!string.IsNullOrEmpty(e.CellText))
				using (StringFormat sf = e.Appearance.TextOptions.ToStringFormat())
				using (SolidBrush b = new SolidBrush(e.Appearance.ForeColor))
					g.DrawString(e.CellText, e.Appearance.Font ?? Font, b, Rectangle.Inflate(r, -2, 0), sf);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			int row = RowAt(e.Y);
			if (row >= 0)
			{
				TreeListNode node = m_Rows[row];
				int x = node.Level * TreeLevelWidth;
				if (node.m_Children.Count > 0 && e.Button == MouseButtons.Left && e.X >= x && e.X < x + 14)
					node.Expanded = !node.Expanded;
				else if (e.Button == MouseButtons.Left || !node.IsSelected)
				{
					FocusNode(node, (ModifierKeys & Keys.Control) != 0, (ModifierKeys & Keys.Shift) != 0);
					if (e.Button == MouseButtons.Left && m_Focused == node)
						ToggleCheckCell(node, CalcHitInfo(e.Location).Column);
				}
				else
					FocusNode(node, false, false, true);
			}
			base.OnMouseDown(e);
		}

		/// <summary>A click on an editable check box cell raises the item's CheckedChanged with a CheckEdit holding the new state, then posts the value.</summary>
		private void ToggleCheckCell(TreeListNode node, TreeListColumn col)
		{
			RepositoryItemCheckEdit ce = col?.ColumnEdit as RepositoryItemCheckEdit;
			if (ce == null || !OptionsBehavior.Editable || !col.OptionsColumn.AllowEdit || col.OptionsColumn.ReadOnly || !col.OptionsColumn.AllowFocus)
				return;
			bool isChecked = !ce.IsChecked(node.GetValue(col));
			m_PendingEdit = Tuple.Create(node, col.FieldName, isChecked ? ce.ValueChecked : ce.ValueUnchecked);
			using (XtraEditors.CheckEdit sender = new XtraEditors.CheckEdit())
			{
				sender.Checked = isChecked;
				ce.RaiseCheckedChanged(sender);
			}
			EndCurrentEdit();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (m_VScroll.Visible)
				m_VScroll.Value = Math.Max(0, Math.Min(m_VScroll.Maximum - VisibleRowCount + 1, m_VScroll.Value - Math.Sign(e.Delta) * 3));
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData & Keys.KeyCode) >= Keys.Left && (keyData & Keys.KeyCode) <= Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			UpdateRows();
			int row = m_Rows.IndexOf(m_Focused);
			if (e.KeyCode == Keys.Down && row + 1 < m_Rows.Count)
				FocusNode(m_Rows[row + 1], false, e.Shift);
			else if (e.KeyCode == Keys.Up && row > 0)
				FocusNode(m_Rows[row - 1], false, e.Shift);
			else if (m_Focused != null && (e.KeyCode == Keys.Right || e.KeyCode == Keys.Left))
				m_Focused.Expanded = e.KeyCode == Keys.Right;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			m_RowsDirty = true;
		}
	}
}
