/*
 * Loads a sheet's main drawing into a VectorDraw control, runs a search for the block picked in a
 * list, and drops a marker block insert at each match so the user can step through the matches,
 * delete them or accept them. The constructor stores the project, the measurement and the sheet
 * document. Load then calls Init, which loads the drawing, lists its blocks, resolves the marker
 * block and creates the search mode. DoSearch clears the old markers, calls PerformSearch on the
 * mode, sorts the matches and adds the markers, and FocusItem zooms to one match and highlights
 * it. The m_acvMode's m_Inserts list and the 1-based m_CurrentIns index are shared by every
 * navigation, delete and search method, and each helper layer is named after a SearchLayers value.
 */
using DevExpress.XtraBars;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList.Columns;
using exnLib;
using exnMsrmnts2d;
using ILStandardLIB;
using ILVSLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.Actions;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.Control;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;
using VectorDraw.WinMessages;
using vdControls;

namespace norriVel
{
    /// <summary>
    /// Dialog built on ilForm with the project's operation id; the acvBlocks mode receives this
    /// form and reads its public search properties and members.
    /// </summary>
    public class AutoCountVectorExFrm : ilForm
    {
        /// <summary>
        /// Project used to load the main drawing and to resolve the marker block.
        /// </summary>
        IProjectDomainExt m_Proj = null;
        /// <summary>
        /// Blocks bound to lbBlocks as its DataSource, so a list box index is also an index into
        /// this list.
        /// </summary>
        List<acvBlockInfo> m_Blocks = null;
        /// <summary>
        /// Supplies DocAL, whose XProps name the marker block and its size.
        /// </summary>
        PerformMeasurement m_prfmMeasurement = null;
        #region IL Constructors
        #region Constructors
        /// <summary>
        /// Even when proj is null, the controls are created before the early return; only the
        /// fields, handlers and zoom list are left unset.
        /// </summary>
        public AutoCountVectorExFrm(IProjectDomainExt proj, PerformMeasurement prfmMeasurement, vdDocument sheetDoc, Color color4Mark)
            : base(proj.OperationId)
        {
            this.InitializeComponent();
            if (proj == null) return;
            m_prfmMeasurement = prfmMeasurement;
            m_Proj = proj;
            this.SheetDoc = sheetDoc;
            this.beiFigureColor.EditValue = color4Mark;
            SetButtons();

            // These handlers attach the document's modify event and forward mouse clicks to the
            // current search mode.
            vfcAutoCountVector.BaseControl.InitializeDocument += new InitializeDocumentEventHandler(BaseControl_InitializeDocument);
            vfcAutoCountVector.BaseControl.UnInitializeDocument += new UnInitializeDocumentEventHandler(BaseControl_UnInitializeDocument);
            vfcAutoCountVector.BaseControl.vdMouseDown += new MouseDownEventHandler(BaseControl_vdMouseDownSelectingObjects);

            // The first item is the localized NoZoom text. ResizeFigure cannot parse it as an int,
            // so it leaves the zoom alone. The remaining items are figure heights in pixels.
            var rpItems = beiFigureZoomSize.Edit as DevExpress.XtraEditors.Repository.RepositoryItemComboBox;
            rpItems.Items.Add(ilStandardLIB.RsrcMngr.rsrcGetMessage("NoZoom"));
            rpItems.Items.AddRange("10,20,30,40,50,100".Split(','));
            // The dialog starts with NoZoom selected.
            beiFigureZoomSize.EditValue = rpItems.Items[0];
        }
        #endregion
        public override void SetControlsLayoutVersion()
        {
            base.SetControlsLayoutVersion();
            this.FrmLayoutVersion = "4ABD0150-1748-4B00-ABBD-3B038FD66B8D";
        }
        /// <summary>
        /// Exports the form's controls together with the bar manager's items to the given
        /// spreadsheet file.
        /// </summary>
        public override void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, bmAutoCountVector);
        }
        #endregion

        /// <summary>
        /// Attaches the modify hook so the search mode can veto edits through the cancel flag, and
        /// shows selection previews for selection sets.
        /// </summary>
        private void BaseControl_InitializeDocument(vdDocument document)
        {
            if (Doc != null)
            {
                Doc.OnBeforeModifyObject += Doc_OnBeforeModifyObject;
                Doc.GlobalRenderProperties.SelectionPreview = vdRenderGlobalProperties.SelectionPreviewFlags.SelectionSets;
            }
        }

        /// <summary>
        /// Detaches the handler that InitializeDocument attached, so a reinitialised document does
        /// not receive it twice.
        /// </summary>
        private void BaseControl_UnInitializeDocument(vdDocument document)
        {
            if (Doc != null)
            {
                Doc.OnBeforeModifyObject -= Doc_OnBeforeModifyObject;
            }

        }

        /// <summary>
        /// The edit is forwarded only when a mode exists and has not asked to skip these events;
        /// the mode may set cancel to block the property change.
        /// </summary>
        private void Doc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
        {
            if (m_acvMode !=null && !m_acvMode.SkipModifyingObjectEvent)
                m_acvMode.OnBeforeModifyObject(sender, propertyname, newvalue, ref cancel);
        }

        /// <summary>
        /// Mouse downs in the drawing are passed on so the mode can handle object picking.
        /// </summary>
        private void BaseControl_vdMouseDownSelectingObjects(MouseEventArgs e, ref bool cancel)
        {
            if (m_acvMode!=null)
                m_acvMode.SelectingObjects(e);
        }

        /// <summary>
        /// Saves under the same "Extraxion" key that Load restores from, then cancels any command
        /// still running, such as a pending rectangle pick.
        /// </summary>
        private void AutoCountVectorFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ilLIB.SaveControlLayout(this, "Extraxion", null);

            Doc.CommandAction.Cancel();
        }

        /// <summary>
        /// True while DefineRegion waits for the user's rectangle; SetButtons disables the search
        /// and region buttons meanwhile.
        /// </summary>
        bool m_SpecifyingRect = false;
        /// <summary>
        /// Block inserted as the marker at each match; it is set by GetBlock4Mark in Init, and
        /// DoSearch does nothing while it is null.
        /// </summary>
        public vdBlock m_Block4Mark =null;
        /// <summary>
        /// The marker scales are filled through ref by GetBlock4Mark and copied onto every marker
        /// insert.
        /// </summary>
        double m_BlockScaleX = 0;
        double m_BlockScaleY = 0;

        /// <summary>
        /// EditValue must hold a Color, since the cast has no fallback; the constructor seeds it
        /// with color4Mark.
        /// </summary>
        public Color Color4Mark
        {
            get { return (Color)(this.beiFigureColor.EditValue); }
        }
        /// <summary>
        /// 1-based position of the focused match in m_acvMode.m_Inserts; 0 means no match is
        /// focused.
        /// </summary>
        int m_CurrentIns = 0;
        /// <summary>
        /// Current search strategy, replaced by InitSearch; most handlers do nothing while it is
        /// null.
        /// </summary>
        acvBase m_acvMode = null;

        /// <summary>
        /// Indices wrap around. With 5 matches, Next from 5 asks for 6, which falls to the last
        /// branch and gives 1. Prev from 1 asks for 0, which gives 5. Any negative index also gives
        /// 1.
        /// </summary>
        private void FocusItem(int newInsIdx, bool resetZoom)
        {
            if (m_acvMode == null) return;
            bool refreshRequired = false;

            try
            {
                // The old highlight is cleared first, and its result decides whether the finally
                // block redraws even if no new figure gets marked.
                refreshRequired = m_acvMode.ClearFigureMark();
                this.bbiPrevious.Enabled = m_acvMode.m_TotalIns > 1;
                this.bbiNext.Enabled = m_acvMode.m_TotalIns > 1;

                if (m_acvMode.m_TotalIns == 0)
                {
                    m_CurrentIns = 0;
                    bsiCount.Caption = string.Format("{0} : {1}"
                        , ilStandardLIB.RsrcMngr.rsrcGetMessage("Objects")
                        , m_acvMode.m_TotalIns);
                    return;
                }

                if (newInsIdx > 0 && newInsIdx <= m_acvMode.m_TotalIns)
                    m_CurrentIns = newInsIdx;
                else if (newInsIdx == 0)
                    m_CurrentIns = m_acvMode.m_TotalIns; //find last
                else m_CurrentIns = 1; // find first

                bsiCount.Caption = string.Format("{0} : {1}/{2}"
                    , ilStandardLIB.RsrcMngr.rsrcGetMessage("Objects")
                    , m_CurrentIns
                    , m_acvMode.m_TotalIns);

                if (m_CurrentIns <= 0 || m_CurrentIns > m_acvMode.m_TotalIns) return;

                // m_CurrentIns is 1-based, so the list index is one less.
                acvInsertInfo info = m_acvMode.m_Inserts[m_CurrentIns - 1];
                vdFigure fig = info.ObjectCounted;

                if (fig != null)
                {
                    // If the counted figure's box lies inside the marker box, the marker is zoomed
                    // to and highlighted instead, so the whole marker stays in view. The marker is
                    // taken too for a figure inside a block (not among the layout's entities): its
                    // box is in the block's coordinates.
                    if (fig.BoundingBox.BoxInBox(info.Object4Mark.BoundingBox) || Doc.ActiveLayOut.Entities.IndexOf(fig) < 0)
                        fig = info.Object4Mark;

                    // The zoom is applied before the visibility test, so the test uses the new
                    // view size.
                    ResizeFigure(fig, resetZoom);

                    // The view is recentred only when the figure is outside the visible area,
                    // which keeps the view steady during small steps.
                    if (!fig.InVisibleArea())
                        this.Doc.ActiveLayOut.ViewCenter = new VectorDraw.Geometry.gPoint(fig.BoundingBox.MidPoint);

                    MarkFigure(fig);
                    refreshRequired = true;
                }
            }
            finally
            {
                if (refreshRequired)
                    Doc.Redraw(true);
            }
        }
        /// <summary>
        /// Zooms so the figure appears about figZoomSize pixels tall. It returns false and leaves
        /// the zoom alone when the combo holds the non-numeric "NoZoom" entry. It also leaves it
        /// alone when resetZoom is false and the figure already appears at least figZoomSize pixels tall.
        /// </summary>
        bool ResizeFigure(vdFigure fig, bool resetZoom)
        {
            int figZoomSize;
            if (!int.TryParse(this.beiFigureZoomSize.EditValue.ToString(), out figZoomSize)) return false;

            if (!resetZoom && (fig.BoundingBox.Height / Doc.ActiveLayOut.PixelSize) >= figZoomSize) return false; // Do not adjust zoom

            // Example: DisplayHeight 600 and figZoomSize 50 give figHeightsInView 12, so ViewSize
            // becomes 12 figure heights. When the display is shorter than figZoomSize, the integer
            // division gives 0, and that is raised to 1.
            int figHeightsInView = Doc.ActiveLayOut.DisplayHeight / figZoomSize;
            figHeightsInView = figHeightsInView == 0 ? 1 : figHeightsInView;
            Doc.ViewSize = figHeightsInView * fig.BoundingBox.Height;

            return true;
        }
        /// <summary>
        /// Draws the highlight on the CurrentObject layer over the figure's box: a semi-transparent
        /// solid rectangle plus two diagonals forming an X.
        /// </summary>
        void MarkFigure(vdFigure fig)
        {
            if (m_acvMode != null)
                m_acvMode.ClearFigureMark();

            vdLayer layer = Layer(SearchLayers.CurrentObject);

            // For an insert, the box comes from GetBoundingBox rather than the BoundingBox
            // property.
            VectorDraw.Geometry.Box box = (fig is vdInsert) ? (fig as vdInsert).GetBoundingBox() : fig.BoundingBox;

            vdRect rect = new vdRect(Doc, new VectorDraw.Geometry.gPoint(box.Left, box.Bottom), box.Width, box.Height, 0);
            rect.setDocumentDefaults();
            rect.Layer = layer;
            rect.HatchProperties = new vdHatchProperties(VdConstFill.VdFillModeSolid);
            rect.HatchProperties.Solid2dTransparency = 120;
            Doc.Model.Entities.Add(rect);
            Doc.Model.Entities.ChangeOrder(rect, true);

            vdLine line = new vdLine(Doc, new VectorDraw.Geometry.gPoint(box.Left, box.Bottom)
                , new VectorDraw.Geometry.gPoint(box.Right, box.Top));
            line.setDocumentDefaults();
            line.Layer = layer;
            // The diagonals are white when the layer pen is black and black otherwise, so they
            // contrast with the fill.
            line.PenColor = new vdColor(layer.PenColor.AsSystemColor() == Color.Black ? Color.White : Color.Black);
            Doc.Model.Entities.Add(line);

            line = new vdLine(Doc, new VectorDraw.Geometry.gPoint(box.Left, box.Top)
                , new VectorDraw.Geometry.gPoint(box.Right, box.Bottom));
            line.setDocumentDefaults();
            line.Layer = layer;
            line.PenColor = new vdColor(layer.PenColor.AsSystemColor() == Color.Black ? Color.White : Color.Black);
            Doc.Model.Entities.Add(line);
        }
        /// <summary>
        /// Returns the layer named after the enum value and creates it on first use. Pen colour,
        /// line weight and line type are set only at creation; afterwards only
        /// beiFigureColor_EditValueChanged recolours the layers.
        /// </summary>
        vdLayer Layer(SearchLayers lrCode)
        {
            vdLayer layer = Doc.Layers.FindName(lrCode.ToString());

            if (layer == null)
            {
                layer = Doc.GetLayer(lrCode.ToString(), true);

                Color[] colors = new Color[] { Color4Mark, Color.Blue, Color.Red, Color.DeepSkyBlue, Color4Mark};
                // The colour index is the enum value minus one, so values 1 and 5 get Color4Mark,
                // 2 blue, 3 red and 4 deep sky blue; a value outside 1..5 throws.
                layer.PenColor = new vdColor(colors[(int)lrCode-1]);

                switch (lrCode)
                {
                    case SearchLayers.SearchArea:
                        layer.LineWeight = VdConstLineWeight.LW_100;
                        layer.LineType = Doc.LineTypes.FindName("DASHED0");
                        break;
                    case SearchLayers.CurrentObject:
                        layer.LineWeight = VdConstLineWeight.LW_50;
                        break;
                }
            }

            return layer;
        }
        /// <summary>
        /// Layer 0 is thawed and made active. Every other layer that exists by name in the sheet
        /// document copies its frozen state, and layers found only here keep theirs.
        /// </summary>
        void SetLayersVisibility()
        {
            Doc.Layer0().SetFrozen(false, false, false);
            Doc.ActiveLayer = Doc.Layer0();

            //copy the layer visibility of the sheet document
            Dictionary<string, vdLayer> plSrc = SheetDoc.GetLayers();
            Dictionary<string, vdLayer> plDes = Doc.GetLayers();
            foreach (var kv in plDes)
            {
                // Layer "0" is skipped so it stays thawed, as set above.
                if (kv.Key == "0") continue;

                if (plSrc.ContainsKey(kv.Key))
                {
                    vdLayer lrSrc = plSrc[kv.Key];
                    kv.Value.SetFrozen(lrSrc.IsFrozen(), false, false);
                }
            }
        }
        /// <summary>
        /// Returns when the layout already has entities, so the drawing is loaded only once per
        /// document.
        /// </summary>
        void LoadDrawing()
        {
            if (Doc == null || Doc.ActiveLayOut.Entities.Count > 0) return;
            // The cursor is saved around GetMainDrawing and restored afterwards.
            Cursor currCursor = Cursor;
            m_Proj.ProjectDrawingsManagement.GetMainDrawing(Doc, SheetDoc.DrawingGID(), false);
            Doc.ShowUCSAxis = false;
            Doc.OnActionJobLoopEx += Doc_OnActionJobLoopEx;
            Cursor = currCursor;
            vdInsert insert = Doc.MainDrawing();
            // The insert takes the sheet's main drawing scales and the sheet's rotation, so
            // exploded figures line up with the sheet.
            insert.Setup(SheetDoc.MainDrawing().Xscale, SheetDoc.MainDrawing().Yscale, SheetDoc.DrawingPropsOfSheet(m_Proj).RotationAngle);
            // Each block entity records its own handle as OriginalHandleId; DoSearch later copies
            // this value onto the marker inserts.
            foreach (vdPrimary fig in insert.Block.Entities)
                fig.SetXProp("OriginalHandleId", fig.HandleId);
            this.Doc.CommandAction.CmdXref("B", insert.Block.ExternalReferencePath, insert.InsertionPoint, new double[] { 1, 1 }, 0, 0);
            vdEntities figures = insert.Explode();
            foreach (vdFigure fig in figures)
            {
                // The layer is saved and restored around setDocumentDefaults, so each exploded
                // figure keeps its source layer.
                vdLayer layer = fig.Layer;
                fig.setDocumentDefaults();
                fig.Layer = layer;
                this.Doc.ActiveLayOut.Entities.AddItem(fig);
            }
            // After exploding, the insert is deleted and erased, leaving only its loose figures in
            // the layout.
            insert.Deleted = true;
            Doc.ClearEraseItems();

            SetLayersVisibility();
            Doc.CommandAction.RegenAll();
            Doc.ZoomExtents();
            Doc.Redraw(true);

            // Runs after the regen and zoom, once the layout holds the final figures.
            MeasurementSettings.PrepareDoc(Doc);
        }
        /// <summary>
        /// Passes every action loop message to the shared document handler, with an empty string as
        /// its last argument.
        /// </summary>
        private void Doc_OnActionJobLoopEx(object sender, object action, MessageManager.MSG msg, ref bool cancel)
        {
            vdDocumentExt.HandleDocOnActionJobLoopExEvent(sender, action, msg, ref cancel, "");
        }
        /// <summary>
        /// XProp key that stores a marker's index in the sorted match list.
        /// </summary>
        static string ListId = "ListId";
        /// <summary>
        /// An auto search (autoSearch true) runs only while the Auto search button is down; an
        /// explicit search always runs. ClearObjects runs first in both cases, so an early return
        /// still leaves no markers behind.
        /// </summary>
        public void DoSearch(bool autoSearch)
        {
            Cursor currCursor = this.Cursor;
            int idxFocuse = -1;

            try
            {
                ClearObjects();

                if (autoSearch)
                {
                    if (!bbiAutoSearch.Down) return;
                }
                if (m_Block4Mark == null) return;

                this.Cursor = Cursors.WaitCursor;
                m_acvMode.PerformSearch();

                // Sorting by DistanceFromOrigin gives Prev/Next a fixed order; the sorted copy
                // replaces the mode's list.
                List<acvInsertInfo> insertsSorted = m_acvMode.m_Inserts.OrderBy(o => o.DistanceFromOrigin).ToList();
                m_acvMode.m_Inserts.Clear();
                m_acvMode.m_Inserts = insertsSorted;
                for (int i = 0; i < m_acvMode.m_Inserts.Count; i++)
                {

                    acvInsertInfo insert = m_acvMode.m_Inserts[i];
                    // If the mode's selected figure is among the matches, focus goes to its
                    // 1-based position.
                    if (m_acvMode.m_SelectedFigure == insert.ObjectCounted)
                        idxFocuse = i + 1;

                    // Match points are in world coordinates (both search paths store them so).
                    vdInsert ni = new vdInsert(Doc, m_Block4Mark, insert.pt, 0, 1, 1, 1);
                    ni.Layer = Layer(SearchLayers.Objects);
                    ni.Xscale = m_BlockScaleX;
                    ni.Yscale = m_BlockScaleY;
                    ni.PenColor.ByLayer = true;
                    Doc.Model.Entities.AddItem(ni);
                    ni.SetXProp(ListId, i); // Keep ListIndex (Index in extents list)
                    // OriginalHandleId is parsed as a ulong, with 0 when missing.
                    ni.SetXProp("OriginalHandleId", ilLIB.ToULong(insert.ObjectCounted.GetXPropStr("OriginalHandleId"), 0));
                    ni.Invalidate();
                    // This back link lets DeleteSelection find the match entry for a selected
                    // marker.
                    insert.Object4Mark = ni;
                }

                // Without a selected figure, focus goes to the first match, or to 0 when there are
                // none.
                if (idxFocuse == -1)
                    idxFocuse = m_acvMode.m_TotalIns > 0 ? 1 : 0;
            }
            finally
            {
                // Runs in finally, so the count caption is refreshed even after an early return.
                // There idxFocuse is -1 and the match list has just been emptied.
                FocusItem(idxFocuse, false);

                this.Cursor = currCursor;
            }
        }
        #region Buttons
        /// <summary>
        /// While a rectangle is being picked, the search, define-region and clear-region buttons
        /// are all disabled. The search button is also disabled while auto search is down.
        /// </summary>
        void SetButtons()
        {
            bool allow = !m_SpecifyingRect;
            this.bbiBinocularsX__Objects.Enabled = allow && !this.bbiAutoSearch.Down;
            this.bbiDefineRegion.Enabled =  allow;
            this.bbiErase__SearchRegion.Enabled = allow;
        }
        #endregion
        #region Search rectangle
        /// <summary>
        /// The modify hook is detached during the pick so the mode does not react to the new
        /// rectangle, and reattached in finally. The first reference object on the active layer is
        /// taken as the old rectangle and is deleted only if the user completes the new one.
        /// </summary>
        vdRect GetRect()
        {
            try
            {
                Doc.OnBeforeModifyObject -= Doc_OnBeforeModifyObject;
                vdFigure rect = null;
                if (Doc.ActiveLayer.GetReferenceObjects().Count > 0)
                    rect = Doc.ActiveLayer.GetReferenceObjects()[0];
                // A cancelled pick returns null and keeps the old rectangle.
                if (!Doc.CommandAction.CmdRect(null, null)) return null;

                if (rect != null)
                {
                    rect.Deleted = true;
                    Doc.ClearEraseItems();
                    Doc.Redraw(true);
                }
            }
            finally
            {
                Doc.OnBeforeModifyObject += Doc_OnBeforeModifyObject;
            }

            // The last entity in the layout is taken as the rectangle CmdRect just added.
            return (vdRect)Doc.ActiveLayOut.Entities[Doc.ActiveLayOut.Entities.Count - 1];
        }
        private VectorDraw.Professional.vdFigures.vdRect SearchRegion { get; set; }
        #endregion
        #region Clear Objects
        /// <summary>
        /// Clears the highlight, empties the Objects layer and then thaws it and makes it active.
        /// It also resets the caption and the match list (creating it when null), the index and the
        /// grip selection.
        /// </summary>
        void ClearObjects()
        {
            if (m_acvMode == null) return;

            m_acvMode.ClearFigureMark();
            vdLayer layer = Layer(SearchLayers.Objects);
            // The redraw happens only when the layer actually had entities to clear.
            if (layer.Clear())
                Doc.Redraw(true);
            layer.SetFrozen(false, false, false);
            Doc.ActiveLayer = layer;
            bsiCount.Caption = string.Format("{0} : {1}"
                , ilStandardLIB.RsrcMngr.rsrcGetMessage("Objects"), 0);
            if (m_acvMode.m_Inserts == null)
                m_acvMode.m_Inserts = new List<acvInsertInfo>();
            else
                m_acvMode.m_Inserts.Clear();
            m_CurrentIns = 0;
            Doc.GetGripsCollection(false).RemoveAllElements();
        }
        #endregion
        #region Search class
        /// <summary>
        /// True only when the list box has a selection, the block list is non-empty and the
        /// selected entry has a block.
        /// </summary>
        private bool BlockSelected
        {
            get
            {
                if (this.lbBlocks.SelectedIndex < 0 || m_Blocks == null || m_Blocks.Count == 0) return false;
                if (m_Blocks[this.lbBlocks.SelectedIndex].Block == null) return false;
                return true;
            }
        }
        public string SearchText
        {
            // Returns the trimmed search text, or an empty string when the box is empty.
            get { return  string.IsNullOrEmpty(teSearchText.Text) ? "" : this.teSearchText.Text.Trim(); }
        }
        public bool MatchWholeWord
        {
            get { return this.cbAllText.Checked; }
        }
        public bool MatchCase
        {
            get { return this.cbMatchCase.Checked; }
        }
        /// <summary>
        /// Returns null when BlockSelected is false.
        /// </summary>
        public acvBlockInfo BlockInfo
        {
            get
            {
                if (!BlockSelected) return null;
                return m_Blocks[this.lbBlocks.SelectedIndex];
            }
        }
        /// <summary>
        /// Sheet document whose main drawing scale, rotation and layer frozen states are copied
        /// here.
        /// </summary>
        vdDocument SheetDoc { get; set; }
        #endregion
        #region Document
        /// <summary>
        /// Active document of the main drawing control; it can be null, so event handlers check it
        /// before use.
        /// </summary>
        vdDocument Doc { get { return vfcAutoCountVector.BaseControl.ActiveDocument; } }
        /// <summary>
        /// Marker inserts currently on the Objects layer.
        /// </summary>
        public vdEntities ObjectsLocated { get { return Layer(SearchLayers.Objects).GetReferenceObjects(); } }
        /// <summary>
        /// The order of these steps matters. Blocks are listed from the drawing that LoadDrawing
        /// loads, the mode must exist before its m_TotalIns is read, and Auto search is pressed
        /// before SetImage, whose DoSearch(true) then runs the first search.
        /// </summary>
        void Init()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                vdfcBlock.HideStyles(true);
                vdfcBlock.SetLayoutStyle(vdFramedControl.LayoutStyle.ToolBar, false);
                vdfcBlock.SetLayoutStyle(vdFramedControl.LayoutStyle.PropertyGrid, false);

                vfcAutoCountVector.HideStyles(false);

                // Pending window messages, including the style changes above, are processed before
                // the drawing load blocks the UI thread.
                Application.DoEvents();

                LoadDrawing();


                m_Blocks = acvBlockInfo.InitBlocks(Doc);
                this.lbBlocks.DataSource = m_Blocks;
                this.lbBlocks.DisplayMember = "Name";

                vdLayer layer = m_prfmMeasurement.DocAL;
                // The marker block's name and size come from the DocAL layer's XProps, and the
                // size string is converted to a number.
                m_Block4Mark = Doc.GetBlock4Mark(
                    m_Proj
                    , layer.XPropValStr("MSRMNTBlock4Count") 
                    ,ilLIB.s2d(layer.XPropValStr("MSRMNTBlock4CountSize"))
                    , ref m_BlockScaleX, ref m_BlockScaleY);

                InitSearch();
                this.bsiCount.Caption = string.Format("{0} : {1}"
                    , ilStandardLIB.RsrcMngr.rsrcGetMessage("Objects"), 0);

                bbiPrevious.Enabled = m_acvMode.m_TotalIns > 1;
                this.bbiNext.Enabled = this.bbiPrevious.Enabled;

                this.bbiAutoSearch.Down = true;

                SetButtons();
                SetImage();

                cbAllText.Checked = false;
                cbMatchCase.Checked = false;
            }
            finally
            {
                // The cursor is reset to the default in finally, even if loading throws.
                this.Cursor = Cursors.Default;
            }
        }
        #endregion

        private void teSearchText_EditValueChanged(object sender, EventArgs e)
        {
            // While auto search is up and the text is non-empty, further typing does nothing here.
            if (this.bbiAutoSearch.Down || string.IsNullOrEmpty(this.teSearchText.Text))
            {
                // Typing search text turns auto search off, and clearing the text turns it back
                // on. The search button follows, as SetButtons sets it: enabled only while auto
                // search is up.
                bbiAutoSearch.Down = string.IsNullOrEmpty(this.teSearchText.Text);
                SetButtons();
                ClearObjects();
            }
        }
        #region Form
        /// <summary>
        /// The layout is restored under the key that FormClosing saves. Init runs last, after the
        /// controls are prepared and the form is sized.
        /// </summary>
        private void AutoCountVectorFrm_Load(object sender, EventArgs e)
        {
            ilLIB.RestoreControlLayout(this, "Extraxion");
            this.xtcParams.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;
            PrepareControls(this.bmAutoCountVector);
            AdjustScreenSize(0);
            Init();
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Refocuses the current match with resetZoom true, so the new size applies even when the
        /// figure already appears large enough.
        /// </summary>
        private void beiFigureZoomSize_EditValueChanged(object sender, EventArgs e)
        {
            if (Doc == null) return;
            FocusItem(m_CurrentIns, true);
        }

        /// <summary>
        /// Recolours both marker layers, creating them if missing, and redraws.
        /// </summary>
        private void beiFigureColor_EditValueChanged(object sender, EventArgs e)
        {
            if (Doc == null) return;
            Layer(SearchLayers.CurrentObject).PenColor = new vdColor(Color4Mark);
            Layer(SearchLayers.Objects).PenColor = new vdColor(Color4Mark);
            Doc.Redraw(true);
        }
        #region Parameters tab
        private void lbBlocks_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetImage();
        }
        #endregion
        #region Buttons
        /// <summary>
        /// Cancels any running command before closing with OK.
        /// </summary>
        private void bbiUpdate_ItemClick(object sender, ItemClickEventArgs e)
        {
            Doc.CommandAction.Cancel();
            this.DialogResult = DialogResult.OK;
        }
        private void bbiFindObjects_ItemClick(object sender, ItemClickEventArgs e)
        {
            DoSearch(false);
        }
        private void bbiDefineRegion_ItemClick(object sender, ItemClickEventArgs e)
        {
            DefineRegion();
        }
        private void bbiZoomIn_ItemClick(object sender, ItemClickEventArgs e)
        {
            vdCommandAction.ZoomIn_Ex(Doc);
        }
        private void bbiZoomOut_ItemClick(object sender, ItemClickEventArgs e)
        {
            vdCommandAction.ZoomOut_Ex(Doc);
        }
        private void bbiZoomExtents_ItemClick(object sender, ItemClickEventArgs e)
        {
            vdCommandAction.ZoomE_Ex(Doc);
        }
        private void bbiZoomWindow_ItemClick(object sender, ItemClickEventArgs e)
        {
            Doc.ZoomW();
        }
        private void bbiClear__SearchRegion_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (m_acvMode != null)
                m_acvMode.DeleteSearchRegion();
        }
        #endregion

        /// <summary>
        /// The search text is cleared first so the search uses the selected block; DoSearch(true)
        /// runs only if the button is now down.
        /// </summary>
        private void bbiAutoSearch_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.teSearchText.Text = String.Empty;
            DoSearch(true);
            SetButtons();
        }

        private void bbiDeleteX__Selected_ItemClick(object sender, ItemClickEventArgs e)
        {
            DeleteSelection();
        }

        /// <summary>
        /// Deletes only the selected figures on the Objects layer, which are the markers, and
        /// removes their match entries so the count drops. Other selected figures are just
        /// deselected. A marker with no matching entry leaves the list unchanged.
        /// </summary>
        void DeleteSelection()
        {
            vdSelection selSet = Doc.GetGripsCollection(false);
            if (selSet.Count > 0)
            {
                foreach (vdFigure fig in selSet)
                {
                    if (fig.Deleted) continue;

                    if (fig.Layer == Layer(SearchLayers.Objects))
                    {
                        fig.ShowGrips = false;

                        fig.Deleted = true;

                        acvInsertInfo info = m_acvMode.m_Inserts.Find(o => o.Object4Mark == fig);
                        m_acvMode.m_Inserts.Remove(info);

                    }
                }

                selSet.RemoveAllElements();
                Doc.ClearEraseItems();

                Doc.Redraw(true);
                // After a delete, focus returns to the first remaining match, or to 0 when none
                // remain.
                FocusItem(m_acvMode.m_TotalIns > 0 ? 1 : 0, false);
            }
        }

        /// <summary>
        /// FocusItem wraps from the first match to the last.
        /// </summary>
        private void bbiPrevious_ItemClick(object sender, ItemClickEventArgs e)
        {
            FocusItem(m_CurrentIns - 1, false);
        }

        /// <summary>
        /// FocusItem wraps from the last match to the first.
        /// </summary>
        private void bbiNext_ItemClick(object sender, ItemClickEventArgs e)
        {
            FocusItem(m_CurrentIns + 1, false);
        }
        #endregion

        /// <summary>
        /// The old mode is cleared before a new acvBlocks, bound to this form and the drawing,
        /// replaces it.
        /// </summary>
        private void InitSearch()
        {
            ClearObjects();
            SetImage();
            if (m_acvMode != null)
                m_acvMode.Clear();

            m_acvMode = new acvBlocks(this, Doc);
            SetButtons();
        }

        #region Image on blockcmd
        /// <summary>
        /// Rebuilds the block preview with undo disabled and the action stack frozen, and restores
        /// both in reverse order. It ends with DoSearch(true), so picking another block reruns the
        /// search while auto search is down.
        /// </summary>
        public void SetImage()
        {
            vdDocument bdcDocument = this.vdfcBlock.BaseControl.ActiveDocument;
            if (bdcDocument != null)
            {
                bdcDocument.UndoHistory.PushEnable(false);
                bdcDocument.ClearAll();
                bdcDocument.FreezeActionsStack.Push(true);
                if (BlockSelected)
                {
                    acvBlockInfo blcInfo = m_Blocks[this.lbBlocks.SelectedIndex];
                    vdBlock block = blcInfo.Block;

                    // Attribute tag strings are blanked on the block's own entities, before the
                    // block is copied into the preview.
                    foreach (vdPrimary prim in block.Entities)
                        if (prim is vdAttribDef)
                            (prim as vdAttribDef).TagString = "";

                    bdcDocument.CopyDocument(block.ToDocument(), false);
                }
                bdcDocument.EnsureDefaults();
                bdcDocument.FreezeActionsStack.Pop();
                bdcDocument.UndoHistory.PopEnable();
                bdcDocument.ShowUCSAxis = false;
                bdcDocument.ZoomExtents();
                bdcDocument.Redraw(true);
                if (bdcDocument.ActiveLayOut != bdcDocument.Model)
                    bdcDocument.ActiveLayOut = bdcDocument.Model;
                DoSearch(true);
            }
        }
        #endregion

        /// <summary>
        /// The rectangle pick and the search run with m_SpecifyingRect set and the tooltip shown,
        /// and the finally block resets both even if the pick throws.
        /// </summary>
        private void DefineRegion()
        {
            if (m_acvMode != null)
                m_acvMode.ClearFigureMark();
            try
            {
                m_SpecifyingRect = true;
                Doc.ToolTipText = ilStandardLIB.RsrcMngr.GetStrRsrc("DefineRegion");
                SetButtons();
                // GetRect looks for the old rectangle on the active layer, so the SearchArea layer
                // must be active first.
                Doc.ActiveLayer = Layer(SearchLayers.SearchArea);
                GetRect();
                DoSearch(false);
            }
            finally
            {
                m_SpecifyingRect = false;
                Doc.ToolTipText = "";
                SetButtons();
            }
        }

        /// <summary>
        /// Designer container; Dispose disposes it when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the bars: Tools visible, while the main menu and the status bar are hidden. It
        /// also builds the split layout, with the block preview above the block list and the text
        /// options, and the drawing on the right, and wires the handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bmAutoCountVector = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bbiSave__AndClose = new DevExpress.XtraBars.BarButtonItem();
            this.bbiBinocularsX__Objects = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAutoSearch = new DevExpress.XtraBars.BarButtonItem();
            this.bsiCount = new DevExpress.XtraBars.BarStaticItem();
            this.bbiPrevious = new DevExpress.XtraBars.BarButtonItem();
            this.bbiNext = new DevExpress.XtraBars.BarButtonItem();
            this.bbiDeleteX__Selected = new DevExpress.XtraBars.BarButtonItem();
            this.bbiDefineRegion = new DevExpress.XtraBars.BarButtonItem();
            this.bbiErase__SearchRegion = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomIn = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomOut = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomExtents = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomWindow = new DevExpress.XtraBars.BarButtonItem();
            this.beiFigureZoomSize = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox3 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.beiFigureColor = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemColorEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemColorPickEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemColorPickEdit();
            this.sccAutoCountVector = new DevExpress.XtraEditors.SplitContainerControl();
            this.xtcParams = new DevExpress.XtraTab.XtraTabControl();
            this.xtpBlocks = new DevExpress.XtraTab.XtraTabPage();
            this.sccParams = new DevExpress.XtraEditors.SplitContainerControl();
            this.vdfcBlock = new vdControls.vdFramedControl();
            this.lbBlocks = new DevExpress.XtraEditors.ListBoxControl();
            this.gcTextInfo = new DevExpress.XtraEditors.GroupControl();
            this.cbAllText = new DevExpress.XtraEditors.CheckEdit();
            this.cbMatchCase = new DevExpress.XtraEditors.CheckEdit();
            this.teSearchText = new DevExpress.XtraEditors.TextEdit();
            this.lblSearchText = new DevExpress.XtraEditors.LabelControl();
            this.vfcAutoCountVector = new vdControls.vdFramedControl();
            ((System.ComponentModel.ISupportInitialize)(this.bmAutoCountVector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorPickEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sccAutoCountVector)).BeginInit();
            this.sccAutoCountVector.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtcParams)).BeginInit();
            this.xtcParams.SuspendLayout();
            this.xtpBlocks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sccParams)).BeginInit();
            this.sccParams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbBlocks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcTextInfo)).BeginInit();
            this.gcTextInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbAllText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatchCase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teSearchText.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ttcCommon
            // 
            this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ttcCommon.Appearance.Options.UseFont = true;
            // 
            // bmAutoCountVector
            // 
            this.bmAutoCountVector.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.bmAutoCountVector.DockControls.Add(this.barDockControlTop);
            this.bmAutoCountVector.DockControls.Add(this.barDockControlBottom);
            this.bmAutoCountVector.DockControls.Add(this.barDockControlLeft);
            this.bmAutoCountVector.DockControls.Add(this.barDockControlRight);
            this.bmAutoCountVector.Form = this;
            this.bmAutoCountVector.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.bbiSave__AndClose,
            this.bbiBinocularsX__Objects,
            this.bbiDefineRegion,
            this.bbiZoomIn,
            this.bbiZoomOut,
            this.bbiZoomExtents,
            this.bbiZoomWindow,
            this.bbiErase__SearchRegion,
            this.bbiAutoSearch,
            this.bsiCount,
            this.bbiDeleteX__Selected,
            this.bbiPrevious,
            this.bbiNext,
            this.beiFigureZoomSize,
            this.beiFigureColor});
            this.bmAutoCountVector.MainMenu = this.bar2;
            this.bmAutoCountVector.MaxItemId = 33;
            this.bmAutoCountVector.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1,
            this.repositoryItemComboBox2,
            this.repositoryItemSpinEdit1,
            this.repositoryItemComboBox3,
            this.repositoryItemColorPickEdit1,
            this.repositoryItemColorEdit1});
            this.bmAutoCountVector.StatusBar = this.bar3;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 1;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiSave__AndClose),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiBinocularsX__Objects),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiAutoSearch),
            new DevExpress.XtraBars.LinkPersistInfo(this.bsiCount, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiPrevious),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiNext),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiDeleteX__Selected, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiDefineRegion, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiErase__SearchRegion),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomIn, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomOut),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomExtents),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomWindow),
            new DevExpress.XtraBars.LinkPersistInfo(this.beiFigureZoomSize, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.beiFigureColor)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawBorder = false;
            this.bar1.Text = "Tools";
            // 
            // bbiSave__AndClose
            // 
            this.bbiSave__AndClose.Caption = "Update and close";
            this.bbiSave__AndClose.Hint = "Update and close";
            this.bbiSave__AndClose.Id = 4;
            this.bbiSave__AndClose.Name = "bbiSave__AndClose";
            this.bbiSave__AndClose.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.bbiSave__AndClose.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiUpdate_ItemClick);
            // 
            // bbiBinocularsX__Objects
            // 
            this.bbiBinocularsX__Objects.Caption = "Search objects";
            this.bbiBinocularsX__Objects.Hint = "Search objects";
            this.bbiBinocularsX__Objects.Id = 5;
            this.bbiBinocularsX__Objects.Name = "bbiBinocularsX__Objects";
            this.bbiBinocularsX__Objects.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiFindObjects_ItemClick);
            // 
            // bbiAutoSearch
            // 
            this.bbiAutoSearch.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.bbiAutoSearch.Caption = "Auto search";
            this.bbiAutoSearch.Id = 18;
            this.bbiAutoSearch.Name = "bbiAutoSearch";
            this.bbiAutoSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAutoSearch_ItemClick);
            // 
            // bsiCount
            // 
            this.bsiCount.Caption = "Objects";
            this.bsiCount.Id = 19;
            this.bsiCount.Name = "bsiCount";
            // 
            // bbiPrevious
            // 
            this.bbiPrevious.Caption = "Prev";
            this.bbiPrevious.Id = 23;
            this.bbiPrevious.Name = "bbiPrevious";
            this.bbiPrevious.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiPrevious_ItemClick);
            // 
            // bbiNext
            // 
            this.bbiNext.Caption = "Next";
            this.bbiNext.Id = 24;
            this.bbiNext.Name = "bbiNext";
            this.bbiNext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiNext_ItemClick);
            // 
            // bbiDeleteX__Selected
            // 
            this.bbiDeleteX__Selected.Caption = "Delete selected";
            this.bbiDeleteX__Selected.Id = 21;
            this.bbiDeleteX__Selected.Name = "bbiDeleteX__Selected";
            this.bbiDeleteX__Selected.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteX__Selected_ItemClick);
            // 
            // bbiDefineRegion
            // 
            this.bbiDefineRegion.Caption = "Define search region";
            this.bbiDefineRegion.Hint = "Define search region";
            this.bbiDefineRegion.Id = 6;
            this.bbiDefineRegion.Name = "bbiDefineRegion";
            this.bbiDefineRegion.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDefineRegion_ItemClick);
            // 
            // bbiErase__SearchRegion
            // 
            this.bbiErase__SearchRegion.Caption = "Clear search region";
            this.bbiErase__SearchRegion.Hint = "Clear search region";
            this.bbiErase__SearchRegion.Id = 11;
            this.bbiErase__SearchRegion.Name = "bbiErase__SearchRegion";
            this.bbiErase__SearchRegion.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiClear__SearchRegion_ItemClick);
            // 
            // bbiZoomIn
            // 
            this.bbiZoomIn.Caption = "Zoom in";
            this.bbiZoomIn.Hint = "Zoom in";
            this.bbiZoomIn.Id = 7;
            this.bbiZoomIn.Name = "bbiZoomIn";
            this.bbiZoomIn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomIn_ItemClick);
            // 
            // bbiZoomOut
            // 
            this.bbiZoomOut.Caption = "Zoom Out";
            this.bbiZoomOut.Hint = "Zoom Out";
            this.bbiZoomOut.Id = 8;
            this.bbiZoomOut.Name = "bbiZoomOut";
            this.bbiZoomOut.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomOut_ItemClick);
            // 
            // bbiZoomExtents
            // 
            this.bbiZoomExtents.Caption = "Zoom Extents";
            this.bbiZoomExtents.Hint = "Zoom Extents";
            this.bbiZoomExtents.Id = 9;
            this.bbiZoomExtents.Name = "bbiZoomExtents";
            this.bbiZoomExtents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomExtents_ItemClick);
            // 
            // bbiZoomWindow
            // 
            this.bbiZoomWindow.Caption = "Zoom Window";
            this.bbiZoomWindow.Hint = "Zoom Window";
            this.bbiZoomWindow.Id = 10;
            this.bbiZoomWindow.Name = "bbiZoomWindow";
            this.bbiZoomWindow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomWindow_ItemClick);
            // 
            // beiFigureZoomSize
            // 
            this.beiFigureZoomSize.Caption = "Figure zoom size";
            this.beiFigureZoomSize.Edit = this.repositoryItemComboBox3;
            this.beiFigureZoomSize.EditWidth = 88;
            this.beiFigureZoomSize.Id = 25;
            this.beiFigureZoomSize.Name = "beiFigureZoomSize";
            this.beiFigureZoomSize.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.beiFigureZoomSize.EditValueChanged += new System.EventHandler(this.beiFigureZoomSize_EditValueChanged);
            // 
            // repositoryItemComboBox3
            // 
            this.repositoryItemComboBox3.AutoHeight = false;
            this.repositoryItemComboBox3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox3.Name = "repositoryItemComboBox3";
            this.repositoryItemComboBox3.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // beiFigureColor
            // 
            this.beiFigureColor.Caption = "Figure color";
            this.beiFigureColor.Edit = this.repositoryItemColorEdit1;
            this.beiFigureColor.Id = 27;
            this.beiFigureColor.Name = "beiFigureColor";
            this.beiFigureColor.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.beiFigureColor.EditValueChanged += new System.EventHandler(this.beiFigureColor_EditValueChanged);
            // 
            // repositoryItemColorEdit1
            // 
            this.repositoryItemColorEdit1.AutoHeight = false;
            this.repositoryItemColorEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemColorEdit1.Name = "repositoryItemColorEdit1";
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            this.bar2.Visible = false;
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            this.bar3.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.bmAutoCountVector;
            this.barDockControlTop.Size = new System.Drawing.Size(1304, 49);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 583);
            this.barDockControlBottom.Manager = this.bmAutoCountVector;
            this.barDockControlBottom.Size = new System.Drawing.Size(1304, 23);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 49);
            this.barDockControlLeft.Manager = this.bmAutoCountVector;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 534);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1304, 49);
            this.barDockControlRight.Manager = this.bmAutoCountVector;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 534);
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // repositoryItemComboBox2
            // 
            this.repositoryItemComboBox2.AutoHeight = false;
            this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit1.IsFloatValue = false;
            this.repositoryItemSpinEdit1.Mask.EditMask = "N00";
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            this.repositoryItemSpinEdit1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // repositoryItemColorPickEdit1
            // 
            this.repositoryItemColorPickEdit1.AutoHeight = false;
            this.repositoryItemColorPickEdit1.AutomaticColor = System.Drawing.Color.Black;
            this.repositoryItemColorPickEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemColorPickEdit1.Name = "repositoryItemColorPickEdit1";
            // 
            // sccAutoCountVector
            // 
            this.sccAutoCountVector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sccAutoCountVector.Location = new System.Drawing.Point(0, 49);
            this.sccAutoCountVector.Name = "sccAutoCountVector";
            this.sccAutoCountVector.Panel1.Controls.Add(this.xtcParams);
            this.sccAutoCountVector.Panel1.Text = "Panel1";
            this.sccAutoCountVector.Panel2.Controls.Add(this.vfcAutoCountVector);
            this.sccAutoCountVector.Panel2.Text = "Panel2";
            this.sccAutoCountVector.Size = new System.Drawing.Size(1304, 534);
            this.sccAutoCountVector.SplitterPosition = 221;
            this.sccAutoCountVector.TabIndex = 5;
            this.sccAutoCountVector.Text = "splitContainerControl1";
            // 
            // xtcParams
            // 
            this.xtcParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtcParams.Location = new System.Drawing.Point(0, 0);
            this.xtcParams.Name = "xtcParams";
            this.xtcParams.SelectedTabPage = this.xtpBlocks;
            this.xtcParams.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
            this.xtcParams.Size = new System.Drawing.Size(221, 534);
            this.xtcParams.TabIndex = 0;
            this.xtcParams.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtpBlocks});
            // 
            // xtpBlocks
            // 
            this.xtpBlocks.Controls.Add(this.sccParams);
            this.xtpBlocks.Name = "xtpBlocks";
            this.xtpBlocks.Size = new System.Drawing.Size(215, 506);
            this.xtpBlocks.Text = "Blocks";
            // 
            // sccParams
            // 
            this.sccParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sccParams.Horizontal = false;
            this.sccParams.Location = new System.Drawing.Point(0, 0);
            this.sccParams.Name = "sccParams";
            this.sccParams.Panel1.Controls.Add(this.vdfcBlock);
            this.sccParams.Panel1.Text = "Panel1";
            this.sccParams.Panel2.Controls.Add(this.lbBlocks);
            this.sccParams.Panel2.Controls.Add(this.gcTextInfo);
            this.sccParams.Panel2.Text = "Panel2";
            this.sccParams.Size = new System.Drawing.Size(215, 506);
            this.sccParams.SplitterPosition = 208;
            this.sccParams.TabIndex = 1;
            this.sccParams.Text = "splitContainerControl1";
            // 
            // vdfcBlock
            // 
            this.vdfcBlock.AccessibleRole = System.Windows.Forms.AccessibleRole.Pane;
            this.vdfcBlock.DisplayPolarCoord = false;
            this.vdfcBlock.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vdfcBlock.HistoryLines = ((uint)(3u));
            this.vdfcBlock.Location = new System.Drawing.Point(0, 0);
            this.vdfcBlock.Name = "vdfcBlock";
            this.vdfcBlock.PropertyGridWidth = ((uint)(300u));
            this.vdfcBlock.Size = new System.Drawing.Size(215, 208);
            this.vdfcBlock.TabIndex = 1;
            // 
            // lbBlocks
            // 
            this.lbBlocks.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbBlocks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbBlocks.Location = new System.Drawing.Point(0, 0);
            this.lbBlocks.Name = "lbBlocks";
            this.lbBlocks.Size = new System.Drawing.Size(215, 171);
            this.lbBlocks.TabIndex = 0;
            this.lbBlocks.SelectedIndexChanged += new System.EventHandler(this.lbBlocks_SelectedIndexChanged);
            // 
            // gcTextInfo
            // 
            this.gcTextInfo.Controls.Add(this.cbAllText);
            this.gcTextInfo.Controls.Add(this.cbMatchCase);
            this.gcTextInfo.Controls.Add(this.teSearchText);
            this.gcTextInfo.Controls.Add(this.lblSearchText);
            this.gcTextInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gcTextInfo.Location = new System.Drawing.Point(0, 171);
            this.gcTextInfo.Name = "gcTextInfo";
            this.gcTextInfo.Size = new System.Drawing.Size(215, 122);
            this.gcTextInfo.TabIndex = 1;
            this.gcTextInfo.Text = "Text";
            // 
            // cbAllText
            // 
            this.cbAllText.Location = new System.Drawing.Point(11, 93);
            this.cbAllText.MenuManager = this.bmAutoCountVector;
            this.cbAllText.Name = "cbAllText";
            this.cbAllText.Properties.AutoWidth = true;
            this.cbAllText.Properties.Caption = "Find whole words only";
            this.cbAllText.Size = new System.Drawing.Size(128, 19);
            this.cbAllText.TabIndex = 6;
            // 
            // cbMatchCase
            // 
            this.cbMatchCase.Location = new System.Drawing.Point(11, 68);
            this.cbMatchCase.MenuManager = this.bmAutoCountVector;
            this.cbMatchCase.Name = "cbMatchCase";
            this.cbMatchCase.Properties.AutoWidth = true;
            this.cbMatchCase.Properties.Caption = "Match case";
            this.cbMatchCase.Size = new System.Drawing.Size(76, 19);
            this.cbMatchCase.TabIndex = 5;
            // 
            // teSearchText
            // 
            this.teSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.teSearchText.Location = new System.Drawing.Point(11, 42);
            this.teSearchText.MenuManager = this.bmAutoCountVector;
            this.teSearchText.Name = "teSearchText";
            this.teSearchText.Size = new System.Drawing.Size(181, 20);
            this.teSearchText.TabIndex = 4;
            this.teSearchText.EditValueChanged += new System.EventHandler(this.teSearchText_EditValueChanged);
            // 
            // lblSearchText
            // 
            this.lblSearchText.Location = new System.Drawing.Point(11, 23);
            this.lblSearchText.Name = "lblSearchText";
            this.lblSearchText.Size = new System.Drawing.Size(56, 13);
            this.lblSearchText.TabIndex = 1;
            this.lblSearchText.Text = "Search text";
            // 
            // vfcAutoCountVector
            // 
            this.vfcAutoCountVector.AccessibleRole = System.Windows.Forms.AccessibleRole.Pane;
            this.vfcAutoCountVector.DisplayPolarCoord = false;
            this.vfcAutoCountVector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vfcAutoCountVector.HistoryLines = ((uint)(3u));
            this.vfcAutoCountVector.Location = new System.Drawing.Point(0, 0);
            this.vfcAutoCountVector.Name = "vfcAutoCountVector";
            this.vfcAutoCountVector.PropertyGridWidth = ((uint)(300u));
            this.vfcAutoCountVector.Size = new System.Drawing.Size(1078, 534);
            this.vfcAutoCountVector.TabIndex = 0;
            // 
            // AutoCountVectorExFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(1304, 606);
            this.Controls.Add(this.sccAutoCountVector);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "AutoCountVectorExFrm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutoCountVectorFrm_FormClosing);
            this.Load += new System.EventHandler(this.AutoCountVectorFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bmAutoCountVector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorPickEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sccAutoCountVector)).EndInit();
            this.sccAutoCountVector.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtcParams)).EndInit();
            this.xtcParams.ResumeLayout(false);
            this.xtpBlocks.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sccParams)).EndInit();
            this.sccParams.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbBlocks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcTextInfo)).EndInit();
            this.gcTextInfo.ResumeLayout(false);
            this.gcTextInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbAllText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatchCase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teSearchText.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraBars.BarManager bmAutoCountVector;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.SplitContainerControl sccAutoCountVector;
        private vdControls.vdFramedControl vfcAutoCountVector;
        private DevExpress.XtraBars.BarButtonItem bbiSave__AndClose;
        private DevExpress.XtraBars.BarButtonItem bbiBinocularsX__Objects;
        private DevExpress.XtraBars.BarButtonItem bbiDefineRegion;
        private DevExpress.XtraBars.BarButtonItem bbiZoomIn;
        private DevExpress.XtraBars.BarButtonItem bbiZoomOut;
        private DevExpress.XtraBars.BarButtonItem bbiZoomExtents;
        private DevExpress.XtraBars.BarButtonItem bbiZoomWindow;
        private DevExpress.XtraBars.BarButtonItem bbiErase__SearchRegion;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
        private DevExpress.XtraBars.BarButtonItem bbiAutoSearch;
        /// <summary>
        /// Shows "Objects : current/total", or only the count when there are no matches.
        /// </summary>
        private DevExpress.XtraBars.BarStaticItem bsiCount;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteX__Selected;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraBars.BarButtonItem bbiPrevious;
        private DevExpress.XtraBars.BarButtonItem bbiNext;
        /// <summary>
        /// Combo holding the NoZoom entry and pixel heights that ResizeFigure reads.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem beiFigureZoomSize;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox3;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorPickEdit repositoryItemColorPickEdit1;
        /// <summary>
        /// Holds the Color read by Color4Mark.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem beiFigureColor;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit1;
        private DevExpress.XtraTab.XtraTabControl xtcParams;
        private DevExpress.XtraTab.XtraTabPage xtpBlocks;
        private DevExpress.XtraEditors.SplitContainerControl sccParams;
        private vdControls.vdFramedControl vdfcBlock;
        /// <summary>
        /// Bound to m_Blocks, so SelectedIndex indexes that list directly.
        /// </summary>
        public DevExpress.XtraEditors.ListBoxControl lbBlocks;
        private DevExpress.XtraEditors.GroupControl gcTextInfo;
        private DevExpress.XtraEditors.CheckEdit cbAllText;
        private DevExpress.XtraEditors.CheckEdit cbMatchCase;
        private DevExpress.XtraEditors.TextEdit teSearchText;
        private DevExpress.XtraEditors.LabelControl lblSearchText;
    }
}
