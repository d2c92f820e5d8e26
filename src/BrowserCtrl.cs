/*
 * Hosts a WebBrowser that fills the control and shows either an HTML string or a navigated
 * address. The tree control that owns it is either passed to the constructor or assigned to the
 * public field afterwards.
 */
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
using System.Windows.Forms;

namespace norriVel
{
    public partial class BrowserCtrl : ILVSLib.ilUserControl
    {
        public MuMWBSTreeCtrl m_MuMWBSTreeCtrl = null;
        
        public BrowserCtrl()
        {
            InitializeComponent();
        }

        public BrowserCtrl (MuMWBSTreeCtrl muMWBSTreeCtrl)
            : this()
        {
            m_MuMWBSTreeCtrl = muMWBSTreeCtrl;
        }

        public void UpdateBrowser(string htmlSource)
        {
            // Before any page has loaded there is no document to write into, so the first text
            // goes through DocumentText. Later text reopens the current document and is written
            // into it.
            if (webBrowser.Document == null)
                webBrowser.DocumentText = htmlSource;
            else
            {
                webBrowser.Document.OpenNew(true);
                webBrowser.Document.Write(htmlSource);
            }
        }

        public void Navigate(string path)
        {
            webBrowser.Navigate(path);
        }
    }
}
