using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using exnLib;

namespace exnMediatorLib
{
	/// <summary>
	/// The work-item selection dialog behind ProjMdtrActions.WBSSelectDialog: the project's work
	/// items and groups as a tree; only the rows the selection mode allows can be chosen.
	/// </summary>
	public class WBSSelectFrm : Form
	{
		private readonly WBSSelectionPrms m_Prms;
		private readonly TreeView m_Tree = new TreeView();
		private readonly Button m_OK = new Button();
		private readonly HashSet<TreeNode> m_Selectable = new HashSet<TreeNode>();
		private string m_Result;

		/// <summary>
		/// Shows the dialog. Returns the chosen WPGID ("D" format; several joined by ";" with
		/// MultiSelect), Guid.Empty as a string for "None", and when cancelled the CurWPGID it was
		/// given (Guid.Empty as a string when none), so a caller that stores the result keeps what it had.
		/// </summary>
		public static string Select(IProjectDomainExt proj, WBSSelectionPrms prms)
		{
			using (WBSSelectFrm f = new WBSSelectFrm(proj, prms))
				return f.ShowDialog() == DialogResult.OK ? f.m_Result : (string.IsNullOrEmpty(prms.CurWPGID) ? Guid.Empty.ToString() : prms.CurWPGID);
		}

		private WBSSelectFrm(IProjectDomainExt proj, WBSSelectionPrms prms)
		{
			m_Prms = prms;
			Text = prms.SelMode == WBSSelMode.WBSLs ? "Select WBS level" : "Select work item";
			StartPosition = FormStartPosition.CenterParent;
			Size = new Size(480, 520);
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			m_Tree.Dock = DockStyle.Fill;
			m_Tree.HideSelection = false;
			m_Tree.CheckBoxes = prms.MultiSelect;
			m_Tree.AfterSelect += (s, e) => SetOK();
			m_Tree.AfterCheck += (s, e) => SetOK();
			m_Tree.NodeMouseDoubleClick += (s, e) =>
			{
				if (!prms.MultiSelect && m_OK.Enabled)
					Accept();
			};
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			m_OK.Text = "OK";
			m_OK.Click += (s, e) => Accept();
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(m_OK);
			if (prms.NoneVisible)
			{
				Button none = new Button { Text = "None" };
				none.Click += (s, e) =>
				{
					m_Result = Guid.Empty.ToString();
					DialogResult = DialogResult.OK;
				};
				buttons.Controls.Add(none);
			}
			Controls.Add(m_Tree);
			Controls.Add(buttons);
			AcceptButton = m_OK;
			CancelButton = cancel;
			Fill(proj.WBS);
			SetOK();
		}

		private void Accept()
		{
			m_Result = string.Join(";", Chosen().Select(n => ((Guid)n.Tag).ToString()));
			DialogResult = DialogResult.OK;
		}

		/// <summary>The rows of the mode: groups for WBSLs, work items for WI and WBSWIs, both for Any.</summary>
		private bool Selectable(string objType)
		{
			switch (m_Prms.SelMode)
			{
				case WBSSelMode.WBSLs: return exnLibUtils.IsGroupRow(objType);
				case WBSSelMode.Any: return exnLibUtils.IsGroupRow(objType) || exnLibUtils.IsWIRow(objType);
				default: return exnLibUtils.IsWIRow(objType);
			}
		}

		/// <summary>The tree by ObjParentGID in ObjPos order; a row whose parent is not in the table is a top row.</summary>
		private void Fill(DataTable wbs)
		{
			List<DataRow> rows = wbs.Select("", "ObjPos").Where(r => !exnLibUtils.IsMeasurementRow(r["ObjType"] as string)).ToList();
			Dictionary<Guid, TreeNode> nodes = new Dictionary<Guid, TreeNode>();
			foreach (DataRow r in rows)
			{
				string text = string.Join(" ", new[] { r["WPCode"] as string, r["WPDescr"] as string }.Where(s => !string.IsNullOrEmpty(s)));
				string unit = r["WPUnit"] as string;
				TreeNode n = new TreeNode(string.IsNullOrEmpty(unit) ? text : text + " (" + unit + ")") { Tag = r["WPGID"] };
				if (Selectable(r["ObjType"] as string))
					m_Selectable.Add(n);
				else
					n.ForeColor = SystemColors.GrayText;
				nodes[(Guid)r["WPGID"]] = n;
			}
			m_Tree.BeginUpdate();
			foreach (DataRow r in rows)
			{
				TreeNode parent;
				TreeNode n = nodes[(Guid)r["WPGID"]];
				if (r["ObjParentGID"] is Guid && nodes.TryGetValue((Guid)r["ObjParentGID"], out parent))
					parent.Nodes.Add(n);
				else
					m_Tree.Nodes.Add(n);
			}
			m_Tree.ExpandAll();
			m_Tree.EndUpdate();
			TreeNode cur;
			Guid g;
			if (Guid.TryParse(m_Prms.CurWPGID, out g) && nodes.TryGetValue(g, out cur))
			{
				m_Tree.SelectedNode = cur;
				cur.Checked = m_Prms.MultiSelect;
			}
		}

		private IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode n in nodes)
			{
				yield return n;
				foreach (TreeNode c in AllNodes(n.Nodes))
					yield return c;
			}
		}

		private IEnumerable<TreeNode> Chosen()
		{
			IEnumerable<TreeNode> chosen = m_Prms.MultiSelect ? AllNodes(m_Tree.Nodes).Where(n => n.Checked) : new[] { m_Tree.SelectedNode }.Where(n => n != null);
			return chosen.Where(m_Selectable.Contains);
		}

		private void SetOK()
		{
			m_OK.Enabled = Chosen().Any();
		}
	}
}
