/*
 * Extends the base tree control with a text view. When the focused tree row changes, the row's
 * stored text is converted to HTML and shown either in the browser docked below the tree or in a
 * floating form that this control creates on first use. SetTextView switches between the two views
 * and hides the lower split panel while the form is visible. Project-view notifications hide the
 * form while a designable control replaces this panel and show it again afterwards. Each text
 * update sets flags that make the tree take focus back the next time it loses focus, unless a
 * notification has suspended that, and when the form is activated.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnMsrmnts2d;
using exnMsrmnts2dBase.Propert;
using exnMsrmntsBase;
using exnMsrmntsBase.BasePropert;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ILStandardLIB;
using ILVSLib;
using mum;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid.Columns;

namespace norriVel
{
    public partial class MuMWBSTreeCtrl : WBSTreeCtrl
    {
        #region Fields
        /// <summary>
        /// Checked in SetupTree before the FocusedNodeChanged subscription.
        /// </summary>
        private bool m_EventRegistered = false;

        //Form
        private MuMTextFrm m_MuMTextFrm = null;
        /// <summary>
        /// Records whether the floating form should reappear after a designable control is removed.
        /// ShowTextFrm sets it to true, and HideTextFrm writes the caller's value only when
        /// storeState is true.
        /// </summary>
        private bool m_MuMTextFrm_WasOpen = false;
        /// <summary>
        /// Set on each text update. The next time the tree loses focus, it takes focus back once
        /// and this flag is cleared.
        /// </summary>
        private bool m_FocusTree = false;
        /// <summary>
        /// While true, the lost-focus handler does nothing and leaves m_FocusTree as it is. It is
        /// set and cleared only by notifications.
        /// </summary>
        private bool m_SkipFocusTree = false;
        #endregion Fields


        #region Properties
        /// <summary>
        /// Any read of this property, including a Visible check, creates the form if there is none.
        /// The wait cursor is restored in finally even if construction throws. ClearTextFrm drops
        /// the reference so that the next read builds a new form.
        /// </summary>
        private MuMTextFrm MuMTextFrm
        {
            get
            {
                if (m_MuMTextFrm == null)
                {
                    Cursor cursor = Cursor.Current;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        m_MuMTextFrm = new MuMTextFrm(this);
                    }
                    finally
                    {
                        Cursor.Current = cursor;
                    }
                }
                return m_MuMTextFrm;
            }
        }
        
        protected override string CtrlAuxName
        {
            get
            {
                return ilStandardLIB.CtrlAuxNamePrefix + ProjectPanel.MuM.ToString();
            }
        }

        protected override string LayoutVersion
        {
            get
            {
                return "7B10DB53-DEA3-4F5C-933E-3143DCBA0CE6";
            }
        }
        #endregion Properties


        #region Construction/destruction
        public MuMWBSTreeCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PrepareControls runs after InitializeComponent so that bmMain exists. The designer-built
        /// browser is given this control as its owner because the parameterless BrowserCtrl
        /// constructor leaves that field null.
        /// </summary>
        public MuMWBSTreeCtrl(IProjectUI projUI) : base(projUI)
        {
            InitializeComponent();

            PrepareControls(bmMain, null, exnLibExt.RsrcMainFrmName,false);
            BrowserCtrl.m_MuMWBSTreeCtrl = this;
            tlMain.LostFocus += TlMain_LostFocus;
        }

        /// <summary>
        /// Returns focus to the tree once after a text update. The flag is cleared before Focus so
        /// that the return happens only once.
        /// </summary>
        private void TlMain_LostFocus(object sender, EventArgs e)
        {
            if (m_SkipFocusTree) return;
            if (m_FocusTree)
            {
                m_FocusTree = false;
                tlMain.Focus();
            }
        }

        #endregion Construction/destruction


        #region Methods

        protected override void AfterLoad()
        {
            BrowserCtrl.Navigate("about:blank");
            base.AfterLoad();
            
            sccMainTree.PanelVisibility = SplitPanelVisibility.Both;
            // By default the top panel gets three fifths of the height. For example, a 520-pixel
            // split gives 520 × 1.8 / 3 = 312.
            int dist = Convert.ToInt32((double)sccMainTree.Height * 1.8 / 3.0);
            // A layout restored from the registry keeps its splitter position unless that position
            // is zero. Otherwise the proportional default applies and neither panel is fixed.
            if (!ilLIB.MainFrmIntfc.LayoutRestoredFromRegistry)
            {
                sccMainTree.FixedPanel = SplitFixedPanel.None;
                sccMainTree.SplitterPosition = dist;
            }
            else if (sccMainTree.SplitterPosition == 0) sccMainTree.SplitterPosition = dist;
            
            // The first visible row is focused and its text loaded again: the navigation above
            // cleared the text the row got when the tree was filled, and a row already focused
            // raises no FocusedNodeChanged.
            tlMain.SetFocusedNode(tlMain.GetNodeByVisibleIndex(0));
            DoFocusedNode(tlMain.FocusedNode);
        }


        /// <summary>
        /// Registers a text-view toggle and a test button in the Proj category, links both to the
        /// Tools bar, and routes their clicks to bb_ItemClick. The test button is shown only in
        /// development mode.
        /// </summary>
        public override void AddButtons()
        {
            base.AddButtons();

            BarButton[] _bb = new BarButton[] 
            {
                new BarButton() {Id=(int)exnMsrmnts2dIdx.bbiMuMTextView, Name="bbiDockUndock", Category=BarMngrCateg.Proj.ToString()}
                ,new BarButton() {Id=(int)exnMsrmnts2dIdx.bbiTest, Name="bbiTest", Category=BarMngrCateg.Proj.ToString()}
            };
            BarButton.AddToBarManager(bmMain, _bb, bb_ItemClick);
            List<ButtonLink> _lb = new List<ButtonLink>();

            _lb.Add(new ButtonLink((int)exnMsrmnts2dIdx.bbiMuMTextView, true));
            _lb.Add(new ButtonLink((int)exnMsrmnts2dIdx.bbiTest, true));
            ButtonLink.AddToBar(bmMain.Bars["Tools"], _lb, null);
            bmMain.Items["bbiTest"].Visibility = ilLIB.DevMode ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
        }

  

        #endregion Methods


        #region Events

        // Activate, disactivate... buttoniz
        protected override void SetButtons(object prms = null)
        {
            // Nothing changes until the buttons have been initialized.
            if (!ButtonsInitialized) return;
            base.SetButtons(prms);
            if (!ProjUI.IsDrawing)
            {
                // Only the first selected row is checked. New measurement stays enabled only if
                // the base left it enabled and that row is not a text row.
                TreeListNode node = tlMain.Selection[0];
                if (node != null)   // I have one selection or no selection
                    SetBtnAbility(BarMngrItem.NewMeasurement, GetButton(BarMngrItem.NewMeasurement).Enabled && !IsTextNode(node));
            }
        }

        protected override void bb_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The text-view id toggles the view, the test id does nothing, and every other id goes
            // to the base handler.
            switch (e.Item.Id)
            {
                case (int)exnMsrmnts2dIdx.bbiMuMTextView:
                    SetTextView();
                    break;

                case (int)exnMsrmnts2dIdx.bbiTest:
                    break;

                default:
                    base.bb_ItemClick(sender, e);
                    break;
            }
        }

        #endregion Events


        #region MuMTextFrm
        public void SetTextView()
        {
            // This toggles between the two views. While the floating form is visible the tree
            // fills the control, and when it is hidden the docked browser panel is shown again
            // with the focused item's text.
            if (MuMTextFrm.Visible)
            {
                HideTextFrm(true, false);
                sccMainTree.PanelVisibility = SplitPanelVisibility.Both;
                DoFocusedNode(tlMain.FocusedNode);
            }
            else
            {
                ShowTextFrm(true);
                sccMainTree.PanelVisibility = SplitPanelVisibility.Panel1;
            }
        }
        
        /// <summary>
        /// When storeState is true, isVisible becomes the remembered open state. SetTextView passes
        /// false, so a manual hide is not undone later. The notification path passes storeState
        /// false and keeps the earlier value.
        /// </summary>
        public void HideTextFrm(bool storeState, bool isVisible=true)
        {
            if (storeState) m_MuMTextFrm_WasOpen = isVisible;
            if (MuMTextFrm.Visible)
                MuMTextFrm.Hide();
        }

        /// <summary>
        /// Marks the form as open. Only if the form was hidden does it ask the form to return focus
        /// to the tree on activation, show the form owned by the main form and, when updateText is
        /// true, load the focused row's text. This happens after Show because UpdateBrowser targets
        /// the form's browser only while the form is visible.
        /// </summary>
        private void ShowTextFrm(bool updateText)
        {
            m_MuMTextFrm_WasOpen = true;
            if (!MuMTextFrm.Visible)
            {
                MuMTextFrm.FocusTreeCtrl = true;
                MuMTextFrm.Show(ilLIB.MainForm);
                if (updateText) DoFocusedNode(tlMain.FocusedNode);
            }
        }

        private void UpdateBrowser(string htmlSource)
        {
            // Null or empty text is replaced by the HTML converted from an empty byte array at
            // position 0. The browser therefore shows empty content instead of the previous row's
            // text.
            if (string.IsNullOrEmpty(htmlSource))
                htmlSource = mumUtils.Convert_TextLongXML2HTML(ilStandardLIB.ByteArrToStr(new byte[0]), "0"); 
            MuMTextFrm.FocusTreeCtrl = true;
            // The floating form's browser is used while the form is visible, and the docked
            // browser otherwise. Reading MuMTextFrm creates the form if none exists.
            var ctrl =  MuMTextFrm.Visible ? MuMTextFrm.BrowserCtrl : BrowserCtrl;
            m_FocusTree = true;
            ctrl.UpdateBrowser(htmlSource);
        }

        private void DoFocusedNode(TreeListNode node)
        {
            // Null nodes and measurement rows show empty text.
            if (node == null || exnLibUtils.IsMeasurementRow(ObjType(node)))
            {
                UpdateBrowser(null);
            }
            else
            {
                object wpgid = node.GetValue("WPGID");
                // Single quotes in the key are doubled for the Select filter, so a'b becomes a''b.
                // Only the first matching row is used.
                DataRow[] row = Msrmnts2dIntfc.WBSMeasurementsTree(Proj).Select(string.Format("WPGID = '{0}'", Convert.ToString(wpgid).Replace("'", "''")));
                // A missing row or a null WPUIText shows empty text. Otherwise the text bytes are
                // converted to HTML together with the row's ObjPos.
                if (row.Length > 0 && row[0]["WPUIText"] != DBNull.Value)
                    UpdateBrowser(mumUtils.Convert_TextLongXML2HTML(ilStandardLIB.ByteArrToStr((byte[])row[0]["WPUIText"]), row[0]["ObjPos"].ToString()));
                else UpdateBrowser(null);
            }
        }

        protected override bool IsTextNode(TreeListNode node)
        {
            // A text row is a WI row whose unit cell is null or empty. Any other row, and a null
            // node, is not a text row.
            if (node != null && exnLibUtils.IsWIRow(ObjType(node)))
            {
                object wpUnit = node.GetValue(tlcWPUnit);
                return wpUnit == null || String.IsNullOrEmpty(wpUnit.ToString());
            }
            else return false;
        }

        protected override void SetNodeImage(GetSelectImageEventArgs e)
        {
            // Text rows get no image, shown by index -1. All other rows use the base image.
            if (IsTextNode(e.Node))
                e.NodeImageIndex = -1;
            else
                base.SetNodeImage(e);
        }

        protected override void SetupTree()
        {
            base.SetupTree();
            if (!m_EventRegistered)
            {
                // With this handler, every move of the focused row refreshes whichever browser is
                // currently showing text.
                tlMain.FocusedNodeChanged += tlMain_FocusedNodeChanged;
            }
        }

        private void tlMain_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            DoFocusedNode(e.Node);
        }
        #endregion MuMTextFrm

        protected override void ProjectClosing()
        {
            base.ProjectClosing();
            // Reading MuMTextFrm here creates a form first if there is none. ClearTextFrm then
            // drops the reference so that the next project gets a new form.
            MuMTextFrm.Close();
            ClearTextFrm();
        }

        /// <summary>
        /// Called from the form's FormClosed handler and from ProjectClosing.
        /// </summary>
        public void ClearTextFrm()
        {
            m_MuMTextFrm = null;
        }

        public override Boolean HandleNotification(INotificationMessage message)
        {
            // The base handler always runs first. After that, only project-view messages for this
            // control's project are acted on, and true is returned in every case.
            base.HandleNotification(message);
            if (message is ProjectViewNotificationMessage)
            {
                ProjectViewNotificationMessage msg = message as ProjectViewNotificationMessage;
                if (msg.ProjId == Proj.ProjGID)
                {
                    switch (msg.Code)
                    {
                        case ProjectViewNotificationCode.aboutToBeRpldByDsgnbleCtrl:
                            // Before a designable control replaces the MuM panel, the form is
                            // hidden without changing the remembered open state.
                            if ((msg.Data == null ? "" : msg.Data.ToString()) == ProjectPanel.MuM.ToString())
                                HideTextFrm(false);
                            break;

                        case ProjectViewNotificationCode.DsgnbleCtrlWasRemoved:
                            // Once that control is removed, the form is shown again only if it was
                            // open. The text is not reloaded at that point.
                            if ((msg.Data == null ? "" : msg.Data.ToString()) == ProjectPanel.MuM.ToString())
                                if (m_MuMTextFrm_WasOpen) ShowTextFrm(false);
                            break;

                        case ProjectViewNotificationCode.SkipFocusTree_Start_FocusTextTreeCtrl:
                            // These two codes bracket a period during which the tree does not pull
                            // focus back.
                            m_SkipFocusTree = true;
                            break;

                        case ProjectViewNotificationCode.SkipFocusTree_End_FocusTextTreeCtrl:
                            m_SkipFocusTree = false;
                            break;
                    }
                }
            }
            return true;
        }

    
    }
}
