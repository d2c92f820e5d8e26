using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmnts2d;
using exnMsrmnts2dBase.Propert;
using exnMsrmntsBase.BasePropert;
using ILStandardLIB;
using ILVSLib;
using mum;
using System;
using System.Windows.Forms;

namespace norriVel
{
    public partial class MuMTextFrm : ilForm
    {
        private MuMWBSTreeCtrl m_MuMWBSTreeCtrl = null;
        private BrowserCtrl m_BrowserCtrl = null;
        public bool FocusTreeCtrl {get;set;}

        public MuMTextFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tree control is required here; the click, close and activate handlers call into it
        /// without a null check.
        /// </summary>
        public MuMTextFrm(MuMWBSTreeCtrl wbsTree)
            : this()
        {
            m_MuMWBSTreeCtrl = wbsTree;
            FocusTreeCtrl = false;
            // Set before the window exists: changed in Load they make Mono build the window again,
            // and closing it with its title-bar button then fails.
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
        }

        public BrowserCtrl BrowserCtrl
        {
            get 
            {
                // The browser is created on first access and docked to fill the form, so a form
                // that never shows text never builds one.
                if (m_BrowserCtrl == null)
                {
                    m_BrowserCtrl = new BrowserCtrl(m_MuMWBSTreeCtrl);
                    m_BrowserCtrl.Dock = DockStyle.Fill;
                    this.Controls.Add(m_BrowserCtrl);
                }
                return m_BrowserCtrl; 
            }
        }
       
        private void bbiDockUndock_ItemClick(object sender, ItemClickEventArgs e)
        {
            m_MuMWBSTreeCtrl.SetTextView();
        }

        private void MuMTextFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The order matters: a form closed while on screen is docked by SetTextView, which
            // shows the split panel again (a hidden one is out of view already), then the
            // reference is dropped so the next access builds a new form.
            if (Visible)
                m_MuMWBSTreeCtrl.SetTextView();
            m_MuMWBSTreeCtrl.ClearTextFrm();
        }

        private void MuMTextFrm_Load(object sender, EventArgs e)
        {
            ilLIB.RestoreControlLayout(this, "Extraxion");
            PrepareControls(null, null, null, false);
            MinimumSize = new System.Drawing.Size(300, 300);
        }

        private void MuMTextFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ilLIB.SaveControlLayout(this, "Extraxion", null);
        }

        private void MuMTextFrm_Activated(object sender, EventArgs e)
        {
            // The flag is cleared after one use, so only the activation that follows a show or a
            // text update sends focus back to the tree.
            if (FocusTreeCtrl)
            {
                m_MuMWBSTreeCtrl.Focus();
                FocusTreeCtrl = false;
            }
        }

    }
}
