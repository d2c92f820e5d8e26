using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Export;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using ILStandardLIB;

namespace ILVSLib
{
	/// <summary>The members of ilLIB that work on DevExpress controls.</summary>
	public static partial class ilLIB
	{
		#region Columns and editors
		public static void SetColumnVisibility(TreeListColumn col, bool visible)
		{
			col.Visible = visible;
			col.OptionsColumn.ShowInCustomizationForm = visible;
		}

		public static void SetColumnVisibility(GridColumn col, bool visible)
		{
			col.Visible = visible;
			col.OptionsColumn.ShowInCustomizationForm = visible;
		}

		/// <summary>Column captions are resource keys: each is replaced by its text.</summary>
		public static void SetupGridColumns(GridView view)
		{
			foreach (GridColumn col in view.Columns)
				col.Caption = ilStandardLIB.RsrcMngr.GetStrRsrc(col.Caption == "" ? col.FieldName : col.Caption);
		}

		/// <summary>A lookup editor on src that stores valueMember and shows displayMember, listing the given columns.</summary>
		public static RepositoryItem CreateLookupRepositoryItem(System.Data.DataTable src, string valueMember, string displayMember, params string[] columns)
		{
			RepositoryItemLookUpEdit ri = new RepositoryItemLookUpEdit();
			ri.ValueMember = valueMember;
			ri.DisplayMember = displayMember;
			foreach (string c in columns)
				ri.Columns.Add(new LookUpColumnInfo(c));
			ri.ShowHeader = columns.Length > 1;
			ri.DataSource = src;
			return ri;
		}

		/// <summary>
		/// Number entry in every TextEdit named "...Num" under root: the caller's handler may refuse a
		/// change, and typing that does not fit regEx (a signed decimal number when empty) is refused.
		/// </summary>
		public static void SetNumRegEx(Control root, string regEx, ChangingEventHandler changing = null)
		{
			if (string.IsNullOrEmpty(regEx))
				regEx = @"^-?\d*(" + Regex.Escape(ViewDecimal) + @"\d*)?$";
			Regex rx = new Regex(regEx);
			foreach (Control c in root.Controls)
			{
				TextEdit te = c as TextEdit;
				if (te != null && c.Name.EndsWith("Num", StringComparison.Ordinal))
				{
					te.Properties.Mask.EditMask = regEx;
					// The caller's handler sets Cancel outright, so the pattern check runs after it.
					if (changing != null)
						te.EditValueChanging += changing;
					te.EditValueChanging += (s, e) =>
					{
						if (e.NewValue is string && !rx.IsMatch((string)e.NewValue))
							e.Cancel = true;
					};
				}
				else
					SetNumRegEx(c, regEx, changing);
			}
		}

		/// <summary>
		/// The control a popup menu item was opened on: the item's Tag when it is a control of the
		/// form, else the control a context menu strip was shown for, else the form's active control.
		/// </summary>
		public static Control GetClickedControl(Form frm, object sender)
		{
			object tag = sender is BarItem ? ((BarItem)sender).Tag : sender is ToolStripItem ? ((ToolStripItem)sender).Tag : null;
			Control c = tag as Control;
			if (c != null && frm.Contains(c))
				return c;
			ToolStripItem item = sender as ToolStripItem;
			ContextMenuStrip cms = item == null ? null : item.Owner as ContextMenuStrip;
			if (cms != null && cms.SourceControl != null)
				return cms.SourceControl;
			return frm.ActiveControl;
		}
		#endregion

		#region Tree selection
		/// <summary>The key values of the selected nodes, in selection order.</summary>
		public static List<object> StoreSelected(TreeList tl)
		{
			List<object> keys = new List<object>();
			foreach (TreeListNode n in tl.Selection)
				keys.Add(n[tl.KeyFieldName]);
			return keys;
		}

		/// <summary>Selects again the nodes whose keys StoreSelected gave; keys no longer in the tree are skipped.</summary>
		public static void RestoreSelected(TreeList tl, List<object> keys)
		{
			tl.Selection.Clear();
			foreach (object k in keys)
				tl.Selection.Add(tl.FindNodeByKeyID(k));
		}
		#endregion

		#region Excel exports
		// The text a value shows in an editor: a lookup shows its display member.
		private static object LookupText(RepositoryItem edit, object value)
		{
			RepositoryItemLookUpEdit lu = edit as RepositoryItemLookUpEdit;
			if (lu == null || lu.DataSource == null || IsNull(value))
				return value;
			IList list = ListBindingHelper.GetList(lu.DataSource) as IList;
			PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(lu.DataSource);
			PropertyDescriptor vp = props.Find(lu.ValueMember ?? "", true), dp = props.Find(lu.DisplayMember ?? "", true);
			if (list != null && vp != null && dp != null)
				foreach (object row in list)
					if (string.Equals(o2s(vp.GetValue(row)), value.ToString(), StringComparison.OrdinalIgnoreCase))
						return o2s(dp.GetValue(row));
			return lu.NullText ?? "";
		}

		private static List<GridColumn> VisibleColumns(GridView view)
		{
			return view.Columns.Cast<GridColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
		}

		private static ExcelFile NewWorkbook(out int headFmt)
		{
			ExcelFile xls = new XlsFile(true);
			xls.NewFile(1);
			TFlxFormat head = xls.GetDefaultFormat;
			head.FillPattern.Pattern = TFlxPatternStyle.Solid;
			head.FillPattern.FgColor = Color.LightGray;
			head.Font.Style = TFlxFontStyles.Bold;
			headFmt = xls.AddFormat(head);
			return xls;
		}

		private static void SaveWorkbook(ExcelFile xls, int cols, string file)
		{
			for (int i = 1; i <= cols; i++)
				xls.AutofitCol(i, false, 1.1f);
			xls.Save(file);
		}

		/// <summary>
		/// Writes the grid's visible columns and rows to an xlsx file. fieldMap tells which fields
		/// hold colours (ARGB integers, written as cell fills) and which hold expressions (written
		/// in view form): "ColorFields=f1,f2;ExpressionFields=f3". DataAware writes values (lookups
		/// as their text); other export types write the shown texts.
		/// </summary>
		public static void ExportGridToExcelEx(GridControl grid, string file, string fieldMap, ExportType exportType)
		{
			GridView view = (GridView)grid.MainView;
			string[] colorFlds = ReadToken(ColorFields, fieldMap, ";").Split(',');
			string[] exprFlds = ReadToken(ExpressionFields, fieldMap, ";").Split(',');
			List<GridColumn> cols = VisibleColumns(view);
			int headFmt;
			ExcelFile xls = NewWorkbook(out headFmt);
			for (int c = 0; c < cols.Count; c++)
			{
				xls.SetCellValue(1, c + 1, cols[c].Caption);
				xls.SetCellFormat(1, c + 1, headFmt);
			}
			for (int r = 0; r < view.RowCount; r++)
				for (int c = 0; c < cols.Count; c++)
				{
					object v = view.GetRowCellValue(r, cols[c]);
					if (colorFlds.Contains(cols[c].FieldName, StringComparer.OrdinalIgnoreCase))
					{
						if (!IsNull(v))
						{
							TFlxFormat fill = xls.GetDefaultFormat;
							fill.FillPattern.Pattern = TFlxPatternStyle.Solid;
							fill.FillPattern.FgColor = Color.FromArgb(ToInt(v, 0));
							xls.SetCellFormat(r + 2, c + 1, xls.AddFormat(fill));
						}
						continue;
					}
					if (exprFlds.Contains(cols[c].FieldName, StringComparer.OrdinalIgnoreCase))
						v = Func2View(o2s(v));
					else
					{
						v = LookupText(cols[c].ColumnEdit, v);
						if (exportType != ExportType.DataAware && !IsNull(v))
							v = v.ToString();
					}
					xls.SetCellValue(r + 2, c + 1, v);
				}
			SaveWorkbook(xls, cols.Count, file);
		}

		/// <summary>
		/// Writes what the form shows to an xlsx file: the captions and values of the bar manager's
		/// editors, then each grid and tree of the form (visible columns, then rows or visible
		/// nodes), one block under the other.
		/// </summary>
		public static void ExportFormControls(string file, Form frm, BarManager bm)
		{
			int headFmt;
			ExcelFile xls = NewWorkbook(out headFmt);
			int row = 1, width = 2;
			if (bm != null)
			{
				foreach (BarItem item in bm.Items)
				{
					BarEditItem be = item as BarEditItem;
					if (be != null && !IsNull(be.EditValue))
					{
						xls.SetCellValue(row, 1, be.Caption);
						xls.SetCellFormat(row, 1, headFmt);
						object v = LookupText(be.Edit, be.EditValue);
						xls.SetCellValue(row++, 2, v is Color ? ((Color)v).Name : v);
					}
				}
				row++;
			}
			foreach (Control c in AllControls(frm))
			{
				List<string> captions = null;
				List<object[]> rows = new List<object[]>();
				GridControl gc = c as GridControl;
				GridView view = gc == null ? null : gc.MainView as GridView;
				TreeList tl = c as TreeList;
				if (view != null)
				{
					List<GridColumn> cols = VisibleColumns(view);
					captions = cols.Select(x => x.Caption).ToList();
					for (int r = 0; r < view.RowCount; r++)
						rows.Add(cols.Select(x => LookupText(x.ColumnEdit, view.GetRowCellValue(r, x))).ToArray());
				}
				else if (tl != null)
				{
					List<TreeListColumn> cols = tl.VisibleColumns;
					captions = cols.Select(x => x.Caption).ToList();
					tl.NodesIterator.DoOperation(new NodeRows(n =>
					{
						if (n.Visible)
							rows.Add(cols.Select(x => x.ColumnEdit is RepositoryItemLookUpEdit ? n.GetDisplayText(x) : n.GetValue(x)).ToArray());
					}));
				}
				if (captions == null)
					continue;
				for (int i = 0; i < captions.Count; i++)
				{
					xls.SetCellValue(row, i + 1, captions[i]);
					xls.SetCellFormat(row, i + 1, headFmt);
				}
				row++;
				foreach (object[] vals in rows)
				{
					for (int i = 0; i < vals.Length; i++)
						xls.SetCellValue(row, i + 1, vals[i]);
					row++;
				}
				row++;
				width = Math.Max(width, captions.Count);
			}
			SaveWorkbook(xls, width, file);
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in AllControls(c))
					yield return child;
			}
		}

		private class NodeRows : DevExpress.XtraTreeList.Nodes.Operations.TreeListOperation
		{
			private readonly Action<TreeListNode> m_Action;

			public NodeRows(Action<TreeListNode> action)
			{
				m_Action = action;
			}

			public override void Execute(TreeListNode node)
			{
				m_Action(node);
			}
		}
		#endregion
	}
}
