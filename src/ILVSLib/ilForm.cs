using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ILStandardLIB;

namespace ILVSLib
{
	/// <summary>The application's form: operation id, tool tips, layout version, placing and Excel export.</summary>
	public class ilForm : Form
	{
		protected ToolTipController ttcCommon = new ToolTipController();

		public ilForm() : this(Guid.Empty)
		{
		}

		public ilForm(Guid operationId)
		{
			OperationId = operationId;
			StartPosition = FormStartPosition.CenterParent;
		}

		public Guid OperationId { get; private set; }

		public string FrmLayoutVersion { get; set; }

		/// <summary>Sets the versions of the saved layouts; a form overrides it for its own controls.</summary>
		public virtual void SetControlsLayoutVersion()
		{
			FrmLayoutVersion = "";
		}

		/// <summary>Writes the form's controls to an Excel workbook; a form with a bar manager overrides it.</summary>
		public virtual void ExportFormToXLS(string XLSFilename)
		{
			ilLIB.ExportFormControls(XLSFilename, this, null);
		}

		/// <summary>
		/// Makes the form ready after its Designer code: layout versions set, and the bar manager given
		/// an image list for the ImageIndex of its items.
		/// </summary>
		public void PrepareControls(BarManager bm = null, object rsrcContainer = null, string rsrcFrmName = null, bool isReadOnly = false)
		{
			SetControlsLayoutVersion();
			if (bm != null && bm.Images == null)
				bm.Images = new ImageList();
		}

		/// <summary>Adds an item named by a resource key to the control's context menu; a click reaches HandleDXItemOnClick.</summary>
		public void PrepareDXPopupMenuItem(Control ctrl, string itemKey)
		{
			if (ctrl.ContextMenuStrip == null)
				ctrl.ContextMenuStrip = new ContextMenuStrip();
			ToolStripItem item = ctrl.ContextMenuStrip.Items.Add(ilStandardLIB.RsrcMngr.GetStrRsrc(itemKey));
			item.Name = itemKey;
			item.Tag = ctrl;
			item.Click += HandleDXItemOnClick;
		}

		/// <summary>
		/// A context menu item added by PrepareDXPopupMenuItem was clicked: "ResetLayout" gives the
		/// columns back the visibility the application's flags set; forms add their own work.
		/// </summary>
		protected virtual void HandleDXItemOnClick(object sender, EventArgs args)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item != null && item.Name == "ResetLayout")
				FixColmnsVisibility();
		}

		protected virtual void FixColmnsVisibility()
		{
		}

		/// <summary>Keeps the form inside the working area of its screen; a factor above 0 sizes it to that share of the area.</summary>
		public void AdjustScreenSize(double factor = 0)
		{
			Rectangle area = Screen.FromControl(this).WorkingArea;
			if (factor > 0)
				Size = new Size((int)(area.Width * factor), (int)(area.Height * factor));
			Size = new Size(Math.Min(Width, area.Width), Math.Min(Height, area.Height));
		}

		/// <summary>Puts OK and Cancel at the right of the bottom panel, Cancel last.</summary>
		public void AdjustStandardButtonsPositions(SimpleButton ok, SimpleButton cancel, int panelHeight, bool okVisible, bool cancelVisible)
		{
			Control panel = ok.Parent ?? this;
			int top = Math.Max(0, (panelHeight - ok.Height) / 2);
			cancel.Visible = cancelVisible;
			ok.Visible = okVisible;
			int right = panel.ClientSize.Width - 8;
			if (cancelVisible)
			{
				cancel.Location = new Point(right - cancel.Width, top);
				right = cancel.Left - 6;
			}
			ok.Location = new Point(right - ok.Width, top);
			ok.Anchor = cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		}

		/// <summary>Places the form where it was last closed.</summary>
		public void SetLocation()
		{
			ilLIB.RestoreControlLayout(this, "Location");
		}

		public void StoreLocation()
		{
			ilLIB.SaveControlLayout(this, "Location");
		}
	}

	/// <summary>A dialog with the OK/Cancel panel at its bottom; OK and Cancel close it with their results.</summary>
	public class ilFormDialog : ilForm
	{
		protected PanelControl pcDialog = new PanelControl();
		protected SimpleButton btnOk = new SimpleButton();
		protected SimpleButton btnCancel = new SimpleButton();

		public ilFormDialog(Guid operationId) : base(operationId)
		{
			btnOk.Text = ilStandardLIB.RsrcMngr.GetStrRsrc("OK");
			btnOk.DialogResult = DialogResult.OK;
			btnCancel.Text = ilStandardLIB.RsrcMngr.GetStrRsrc("Cancel");
			btnCancel.DialogResult = DialogResult.Cancel;
			pcDialog.Dock = DockStyle.Bottom;
			pcDialog.Controls.Add(btnOk);
			pcDialog.Controls.Add(btnCancel);
			Controls.Add(pcDialog);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
		}

		/// <summary>Puts the buttons in the middle of the panel, or at its right.</summary>
		public void AdjustStandardButtonsPositions(bool centred, bool right)
		{
			int width = btnOk.Width + 6 + btnCancel.Width;
			int left = centred ? (pcDialog.Width - width) / 2 : right ? pcDialog.Width - width - 8 : btnOk.Left;
			int top = Math.Max(0, (pcDialog.Height - btnOk.Height) / 2);
			btnOk.Location = new Point(left, top);
			btnCancel.Location = new Point(left + btnOk.Width + 6, top);
		}
	}

	/// <summary>The application's panel: operation id, tool tips and the form data it is bound to.</summary>
	public class ilUserControl : UserControl
	{
		protected ToolTipController ttcCommon = new ToolTipController();

		public Guid OperationId { get; protected set; }
		public Form AssociatedForm { get; set; }
		public string FrmCode { get; set; }
		public DataSet FrmDataSet { get; set; }
		public bool FrmIsReadOnly { get; set; }
		public string RsrcAuxContainers { get; set; }

		/// <summary>Makes the panel ready after its Designer code: the bar manager gets an image list for its items.</summary>
		public void PrepareControls(BarManager bm = null, object rsrcContainer = null, string rsrcFrmName = null, bool isReadOnly = false)
		{
			FrmIsReadOnly = FrmIsReadOnly || isReadOnly;
			if (bm != null && bm.Images == null)
				bm.Images = new ImageList();
		}
	}

	/// <summary>Keys of a form: Escape cancels and Enter accepts, unless a multi-line editor has the focus.</summary>
	public class HandleKeyEvents
	{
		private readonly Form m_Owner;

		public HandleKeyEvents(Form owner)
		{
			m_Owner = owner;
			m_Owner.KeyPreview = true;
			m_Owner.KeyDown += Owner_KeyDown;
		}

		private void Owner_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && m_Owner.Modal)
			{
				m_Owner.DialogResult = DialogResult.Cancel;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Enter && !(m_Owner.ActiveControl is MemoEdit) && m_Owner.AcceptButton != null)
			{
				m_Owner.AcceptButton.PerformClick();
				e.Handled = true;
			}
		}
	}
}
