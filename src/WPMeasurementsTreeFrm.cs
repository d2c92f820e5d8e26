/*
 * Builds a read-only tree of a project's work items and the rows beneath them, adds formula,
 * instance-parameter, value and comment columns, and exports chosen column sets to an Excel file
 * through FlexCel. The project constructor loads the node icons and the m_MsrmntWPs table. The
 * Load handler restores the saved layout and calls Init, which attaches lookup and color editors,
 * binds the table built by PrepareTable, sorts and expands the tree. Cell drawing and icon events
 * then shape what each node shows, based on its ObjType. The bar buttons wired in
 * InitializeComponent either print or call TreeListToXLS with a mode from 1 to 4, which picks the
 * columns, writes a header row, lets ExportNodes walk every node, saves, and offers to open the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraPrinting;
using DevExpress.Utils;
using exnLib;
using ILVSLib;
using ILStandardLIB;

namespace norriVel
{
    public partial class WPMeasurementsTreeFrm : ilForm
    {
        /// <summary>
        /// Filled once in the project constructor from Proj.MdtrExec. PrepareTable selects from it
        /// by WPGID and MSRMNTGID and takes the Func column as the formula for that pair.
        /// </summary>
        private DataTable m_MsrmntWPs;
        /// <summary>
        /// Image-list indexes in a fixed order: 0 WorkItem_16, 1 bzprcITEM16, 2 bzprcPROD16, 3
        /// bzprcSTRUC16. tlWPs_GetSelectImage indexes this list by WIType, so the order of the Add
        /// calls matters.
        /// </summary>
        List<int> m_WPImageIDs = new List<int>();
        /// <summary>
        /// Stays -1 until the project constructor looks up the key; ImageList.IndexOfKey also
        /// returns -1 when the key is absent, which leaves the node without an icon.
        /// </summary>
        int fGroupImageId = -1;
        int fMeasurementImageId = -1;

        /// <summary>
        /// Only builds the controls; Proj, the icon indexes and m_MsrmntWPs stay unset on this
        /// path.
        /// </summary>
        public WPMeasurementsTreeFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the whole form and its bar manager to ilLIB.ExportFormControls; the per-tree
        /// exports go through TreeListToXLS instead.
        /// </summary>
        public override void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, bmWPMeasurements);
        }


        /// <summary>
        /// The operation id goes to the base form, and PrepareTable later reads it back as
        /// base.OperationId when loading measurement instances.
        /// </summary>
        public WPMeasurementsTreeFrm(IProjectDomainExt proj)
            : base(proj.OperationId)
        {
            InitializeComponent();

            Proj = proj;

            PrepareControls(bmWPMeasurements);

            // Icons are loaded into the bar manager's image list, which is then shared with the
            // tree.
            ImageList SmallIcons = bmWPMeasurements.Images as ImageList;

            ILStandardLIB.ilStandardLIB.RsrcMngr.LoadImages(SmallIcons,
                "WorkItem_16;GroupItem_16;MeasurementItem_16;bzprcITEM16;bzprcPROD16;bzprcSTRUC16");

            // The order of these four calls fixes the positions that tlWPs_GetSelectImage reaches
            // through WIType.
            m_WPImageIDs.Add(SmallIcons.Images.IndexOfKey("WorkItem_16"));
            m_WPImageIDs.Add(SmallIcons.Images.IndexOfKey("bzprcITEM16"));
            m_WPImageIDs.Add(SmallIcons.Images.IndexOfKey("bzprcPROD16"));
            m_WPImageIDs.Add(SmallIcons.Images.IndexOfKey("bzprcSTRUC16"));
            fGroupImageId = (bmWPMeasurements.Images as ImageList).Images.IndexOfKey("GroupItem_16");
            fMeasurementImageId = (bmWPMeasurements.Images as ImageList).Images.IndexOfKey("MeasurementItem_16");
            // Because the tree uses the same list, the indexes saved above are valid as
            // NodeImageIndex values.
            tlWPs.SelectImageList = bmWPMeasurements.Images;

            PrepareDXPopupMenuItem(tlWPs, "ResetLayout");

            // Must be loaded before Init runs, since PrepareTable reads m_MsrmntWPs for every
            // child row.
            m_MsrmntWPs = Proj.MdtrExec(ProjMdtrActions.GetMsrmntWPs, null) as DataTable;
        }

        /// <summary>
        /// DevExpress compares the tree's LayoutVersion with the version stored alongside a saved
        /// layout when that layout is restored.
        /// </summary>
        public override void SetControlsLayoutVersion()
        {
            base.SetControlsLayoutVersion();

            FrmLayoutVersion = "3A8371E2-9387-4EFB-ABB8-329C21A9A1B9";

            tlWPs.OptionsLayout.LayoutVersion = "267BA053-B9D7-4BDB-86EC-39F76A34F8C6";
        }

        private IProjectDomainExt Proj { get; set; }

        private DataTable Drawings { get; set; }

        /// <summary>
        /// Run once from the Load handler. Editors are attached before the data source is bound,
        /// and sorting and expanding happen only after ForceInitialize.
        /// </summary>
        private void Init()
        {
            // The previous cursor is kept so the finally block can restore it even if loading
            // throws.
            Cursor Crsr = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                Drawings = Proj.GetDrawings();

                #region Prepare TreeList

                // RootValue makes nodes whose ObjParentGID equals the WBS root GID appear at the
                // top level.
                tlWPs.KeyFieldName = "WPGID";
                tlWPs.ParentFieldName = "ObjParentGID";
                tlWPs.RootValue = Proj.Services.ProjectsHostServices.WBSRootGID;

                // Lookup editor that maps SheetGID to the drawing title for tlcDrawing. An empty
                // NullText shows unmatched or null cells as blank, and the dropdown buttons are
                // removed because the tree is not editable.
                int RepositoryItemId = tlWPs.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Drawings, "SheetGID",
                                                                                                  "DRNGTitle",
                                                                                                  new string[]
                                                                                                      { "DRNGTitle" }));
                tlWPs.RepositoryItems[RepositoryItemId].NullText = "";
                (tlWPs.RepositoryItems[RepositoryItemId] as RepositoryItemLookUpEdit).Buttons.Clear();
                tlcDrawing.ColumnEdit = tlWPs.RepositoryItems[RepositoryItemId];

                // tlcSheet is bound to the same SheetGID field but looks it up in Proj.Sheets, so
                // the two columns show different titles for one value.
                RepositoryItemId = tlWPs.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Sheets, "SheetGID",
                                                                                                  "SheetTitle",
                                                                                                  new string[]
                                                                                                      { "SheetGID" }));
                tlWPs.RepositoryItems[RepositoryItemId].NullText = "";
                (tlWPs.RepositoryItems[RepositoryItemId] as RepositoryItemLookUpEdit).Buttons.Clear();
                tlcSheet.ColumnEdit = tlWPs.RepositoryItems[RepositoryItemId];

                // Maps MSRMNTGID to MSRMNTExpr; tlWPs_CustomDrawNodeCell then passes that
                // displayed text through Func2View.
                RepositoryItemId = tlWPs.RepositoryItems.Add(
                    ilLIB.CreateLookupRepositoryItem(exnMsrmnts2d.Msrmnts2dIntfc.Msrmnts2d(Proj), "MSRMNTGID",
                                                                                                   "MSRMNTExpr",
                                                                                                   new string[]
                                                                                                       { "MSRMNTExpr" }));
                tlWPs.RepositoryItems[RepositoryItemId].NullText = "";
                (tlWPs.RepositoryItems[RepositoryItemId] as RepositoryItemLookUpEdit).Buttons.Clear();
                tlcExpr.ColumnEdit = tlWPs.RepositoryItems[RepositoryItemId];

                // Maps the MSRMNTMCGID field to the category description MCDescr.
                RepositoryItemId = tlWPs.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Categories, "MCGID",
                                                                                                  "MCDescr",
                                                                                                  new string[]
                                                                                                      { "MCDescr" }));
                tlWPs.RepositoryItems[RepositoryItemId].NullText = "";
                (tlWPs.RepositoryItems[RepositoryItemId] as RepositoryItemLookUpEdit).Buttons.Clear();
                tlcCateg.ColumnEdit = tlWPs.RepositoryItems[RepositoryItemId];

                // Color editor that stores and shows colors as integers, centered. Null color
                // cells are painted separately in tlWPs_CustomDrawNodeCell.
                RepositoryItemColorEdit RepositoryItemColorEditMsrmnt = new RepositoryItemColorEdit();

                RepositoryItemColorEditMsrmnt.Buttons.Clear();
                RepositoryItemColorEditMsrmnt.StoreColorAsInteger = true;
                RepositoryItemColorEditMsrmnt.ColorText = ColorText.Integer;
                RepositoryItemColorEditMsrmnt.ColorAlignment = HorzAlignment.Center;
                tlWPs.RepositoryItems.Add(RepositoryItemColorEditMsrmnt);

                tlcColor.ColumnEdit = RepositoryItemColorEditMsrmnt;

                #endregion
                FixColmnsVisibility();

                tlWPs.CustomDrawNodeCell += tlWPs_CustomDrawNodeCell;

                // PrepareTable returns a new table, so the bound view holds the extra columns
                // without touching the source tree table.
                ilUIUtils.AssignDataSource(tlWPs, PrepareTable().AsDataView());

                // Forces the tree to build its columns and nodes now, so the sort order and
                // ExpandAll apply to loaded data.
                tlWPs.ForceInitialize();

                // The licensed product decides the sort: by description for AMP products,
                // otherwise by ObjPos.
                if (Licensing.LicenseController.LicCtrl.IsAMPProduct)
                    tlcWPDescr.SortOrder = SortOrder.Ascending;
                else
                    tlcObjPos.SortOrder = SortOrder.Ascending;
                tlWPs.ExpandAll();
            }
            finally
            {
                Cursor.Current = Crsr;
            }
        }

        /// <summary>
        /// Returns "" for a null node or a null value, so IsWIRow and IsMeasurementRow always get a
        /// string; a DBNull value also becomes "" through ToString.
        /// </summary>
        private string ObjType(TreeListNode nd)
        {
            if (nd != null && nd.GetValue(tlcObjType) != null)
                return nd.GetValue(tlcObjType).ToString();

            return "";
        }

        /// <summary>
        /// Only the WPCode and WPId columns depend on the application flags.
        /// </summary>
        protected override void FixColmnsVisibility()
        {
            ilLIB.SetColumnVisibility(tlcWPCode, ilLIB.AppFlags.ShowWPCode);
            ilLIB.SetColumnVisibility(tlcWPId, ilLIB.AppFlags.ShowWPId);
        }

        /// <summary>
        /// DataTable.Copy gives an independent table, so adding five columns here does not change
        /// the table returned by WBSMeasurementsTree.
        /// </summary>
        private DataTable PrepareTable()
        {
            DataTable treeViewWPsTable = exnMsrmnts2d.Msrmnts2dIntfc.WBSMeasurementsTree(Proj).Copy();

            // These MaxLength limits match the truncation below: 3997 characters plus "..." gives
            // exactly 4000, and 497 plus "..." gives 500.
            treeViewWPsTable.Columns.Add("FormulaNoSymbols", typeof(string)).MaxLength = 4000;
            treeViewWPsTable.Columns.Add("InstanceParams", typeof(string)).MaxLength = 4000;
            treeViewWPsTable.Columns.Add("Formula", typeof(string)).MaxLength = 500;
            treeViewWPsTable.Columns.Add("MSRMNTValue", typeof(double));
            treeViewWPsTable.Columns.Add("Comments", typeof(string)).MaxLength = 4000;

            // Instances for this operation; the same filter string is used on this table and on
            // m_MsrmntWPs.
            DataTable measurementInstances = Proj.Services.ProjectsHostServices.LoadMeasurementInstancesWPs(base.OperationId, null, null);
            DataTable MSRMNTTable = exnMsrmnts2d.Msrmnts2dIntfc.Msrmnts2d(Proj);

            // Only work-item rows drive the loop. The extra columns are written to their direct
            // child rows, found through ObjParentGID equal to the work item's WPGID.
            foreach (DataRow row in treeViewWPsTable.Rows)
                if (exnLibUtils.IsWIRow(row["ObjType"].ToString()))
                {
                    DataRow[] MSRMNTWPCurRows = treeViewWPsTable.Select(string.Format("(ObjParentGID = '{0}')", row["WPGID"].ToString()));

                    foreach (DataRow MSRMNTWPCurRow in MSRMNTWPCurRows)
                    {
                        string sSQL = string.Format("(WPGID = '{0}') and (MSRMNTGID = '{1}')",
                                                    row["WPGID"].ToString(),
                                                    MSRMNTWPCurRow["MSRMNTGID"].ToString());
                        DataRow[] WPMSRowsFunc = m_MsrmntWPs.Select(sSQL);

                        // Needs exactly one stored formula for the pair. With zero or several,
                        // Formula, FormulaNoSymbols, InstanceParams, MSRMNTValue and Comments all
                        // stay null for that child.
                        if (WPMSRowsFunc.Length == 1)
                        {
                            string csFormula = ilLIB.Func2View(WPMSRowsFunc[0]["Func"].ToString());
                            // For example, a 620-character view formula is cut to its first 497
                            // characters plus "...", which is 500 in total.
                            if (csFormula.Length > 500) csFormula = csFormula.Substring(0, 497) + "...";
                            MSRMNTWPCurRow["Formula"] = csFormula;

                            DataRow[] WPMSRows = measurementInstances.Select(sSQL);
                            string csFormula4Output = "";
                            string csParams2Output = "";
                            // With one instance its Func and Params are copied as they are. With
                            // two instances whose Funcs are a*b and c, the loop gives "(a*b)" and
                            // then "+(c)", so "(a*b)+(c)"; their Params "2" and "4" give "(2)(4)".
                            bool SingleFormula = WPMSRows.Length == 1;
                            for (int i = 0; i < WPMSRows.Length; i++)
                            {
                                DataRow WPMSRow = WPMSRows[i];
                                if (!string.IsNullOrEmpty(WPMSRow["Func"].ToString()))
                                    csFormula4Output += string.Format(SingleFormula ? "{0}" : "{1}({0})",
                                        WPMSRow["Func"].ToString(),
                                        i > 0 ? "+" : "");

                                if (!string.IsNullOrEmpty(WPMSRow["Params"].ToString()))
                                    csParams2Output += string.Format(SingleFormula ? "{0}" : "({0})",
                                        WPMSRow["Params"].ToString());
                            }
                            // Both joined strings are truncated to 4000 characters before they are
                            // converted with Func2View and Num2View.
                            if (csFormula4Output.Length > 4000)
                                csFormula4Output = csFormula4Output.Substring(0, 3997) + "...";
                            MSRMNTWPCurRow["FormulaNoSymbols"] = ilLIB.Func2View(csFormula4Output);

                            if (csParams2Output.Length > 4000)
                                csParams2Output = csParams2Output.Substring(0, 3997) + "...";
                            MSRMNTWPCurRow["InstanceParams"] = ilLIB.Num2View(csParams2Output);

                            // The value and comments come from the measurements table, and only
                            // when exactly one row has this MSRMNTGID.
                            DataRow[] MSRMNTRows = MSRMNTTable.Select(string.Format("MSRMNTGID = '{0}'",
                                MSRMNTWPCurRow["MSRMNTGID"].ToString()));
                            if (MSRMNTRows.Length == 1)
                            {
                                MSRMNTWPCurRow["MSRMNTValue"] = MSRMNTRows[0]["MSRMNTValue"];
                                string csComments = MSRMNTRows[0]["MSRMNTComments"].ToString();
                                if (csComments.Length > 4000) csComments = csComments.Substring(0, 3997) + "...";
                                MSRMNTWPCurRow["Comments"] = csComments;
                            }
                        }
                    }
                }
            return treeViewWPsTable;
        }

        /// <summary>
        /// The first matching case wins. A null color cell is filled with its background and marked
        /// handled, so no text is drawn. ObjPos is blanked on measurement rows. Expr text goes
        /// through Func2View. A measurement row's Unit shows its parent node's displayed unit.
        /// </summary>
        private void tlWPs_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (String.Compare(e.Column.FieldName, "MSRMNTColor", true) == 0 && e.CellValue == DBNull.Value)
            {
                e.Appearance.FillRectangle(e.Cache, e.Bounds);
                e.Handled = true;
            }
            else
                if (String.Compare(e.Column.FieldName, "ObjPos", true) == 0 && exnLibUtils.IsMeasurementRow(ObjType(e.Node)))
                e.CellText = "";
            else
                    if (e.Column == tlcExpr)
                    e.CellText = ilLIB.Func2View(e.CellText);
                else
                        if (e.Column == tlcUnit)
                    if (exnLibUtils.IsMeasurementRow(ObjType(e.Node)))
                        e.CellText = e.Node.ParentNode.GetDisplayText(tlcUnit);
        }

        private void bbiExportToExcel_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        /// <summary>
        /// Opens the DevExpress print preview for the tree as it is currently shown.
        /// </summary>
        private void bbiPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            tlWPs.ShowPrintPreview();
        }

        /// <summary>
        /// Mode 1 uses the spec file's columns when that file exists, or a fixed work-item set
        /// otherwise.
        /// </summary>
        private void bbiExportWPs_ItemClick(object sender, ItemClickEventArgs e)
        {
            TreeListToXLS(1);
        }

        /// <summary>
        /// Mode 2 exports the detailed column set, including formulas and instance parameters.
        /// </summary>
        private void bbiExportWPMeasurements_ItemClick(object sender, ItemClickEventArgs e)
        {
            TreeListToXLS(2);
        }

        /// <summary>
        /// Measurement rows get the measurement icon, and rows that are neither work items nor
        /// measurements get the group icon. A work item with a DBNull WIType gets no icon when its
        /// unit is empty, and the task icon otherwise. Any other WIType is used directly as the
        /// index into m_WPImageIDs; for example, WIType 2 selects bzprcPROD16.
        /// </summary>
        private void tlWPs_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            if (e.Node != null)
                if (exnLibUtils.IsMeasurementRow(ObjType(e.Node)))
                    e.NodeImageIndex = fMeasurementImageId;
                else
                    if (exnLibUtils.IsWIRow(ObjType(e.Node)))
                    {
                        object valWIType = e.Node.GetValue(tlcWIType);
                        if (valWIType == DBNull.Value)
                        {
                            object valUnit = e.Node.GetValue(tlcUnit);
                            // A null unit and an empty unit are treated the same.
                            if (valUnit == null || string.IsNullOrEmpty(valUnit.ToString()))
                                e.NodeImageIndex = -1;
                            else
                                e.NodeImageIndex = m_WPImageIDs[0];  //default to task
                        }
                        else
                        {
                            int WIType = ilLIB.o2i(valWIType);
                            e.NodeImageIndex = m_WPImageIDs[WIType == 10 ? 3 : WIType];  //Note: When WIType Structure->3
                        }
                    }
                    else
                        e.NodeImageIndex = fGroupImageId;
        }

        /// <summary>
        /// Export modes: 1 the spec file or the work-item set, 2 the detailed measurement set, 3
        /// the currently visible columns, 4 the short set. Any other value picks no columns and
        /// writes nothing.
        /// </summary>
        private void TreeListToXLS(int What2Export)
        {
            // An empty WBS returns before the user is asked for a filename.
            if (Proj.WBS.Rows.Count == 0)
                return;

            string csXLSFilename = ilLIB.GetFileToSave(MsgsConsts.XLSFileFilter);

            // An empty name from GetFileToSave ends the export without writing anything.
            if (csXLSFilename == "")
                return;

            Cursor Crsr = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                TreeListColumn[] TLCols = null;
                switch (What2Export)
                {
                    case 1:
                        // Optional spec file in the Settings folder. Each row's FieldName is
                        // prefixed with "tlc" to find a column by its Name; for example, WPDescr
                        // resolves to tlcWPDescr.
                        string csXLSSpecFilename = ILStandardLIB.ilStandardLIB.ExecutingAssemblyFolder + @"\Settings\WBSXlsSpec.xml";
                        if (System.IO.File.Exists(csXLSSpecFilename))
                        {
                            DataTable XLSCols = new DataTable();
                            // DTD processing is prohibited and no resolver is set, so the spec
                            // file's external references are not followed.
                            XmlReaderSettings XmlSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                            using (XmlReader XmlRdr = XmlReader.Create(csXLSSpecFilename, XmlSettings))
                                XLSCols.ReadXml(XmlRdr);

                            // Names that match no column leave null entries, and the header loop
                            // skips those.
                            TLCols = new TreeListColumn[XLSCols.Rows.Count];
                            for (int i = 0; i < TLCols.Length; i++)
                                TLCols[i] =
                                    tlWPs.Columns.ColumnByName("tlc" +
                                                                XLSCols.Rows[i]["FieldName"].ToString());
                        }
                        else
                        {
                            TLCols = new TreeListColumn[] {tlcObjPos,
                            tlcWPDescr,
                            tlcUnit,
                            tlcPrice,
                            tlcQnt
                            ,tlcCost
                                                          };
                        }
                        break;
                    case 2:
                        TLCols = new TreeListColumn[] {tlcObjPos,
                            tlcWPDescr,
                            tlcSheet,
                            tlcUnit,
                            tlcQnt,
                            tlcExpr,
                            tlcComments,
                            tlcFormula,
                            tlcInstanceParams,
                            tlcFormulaNoSymbols
                                                      };
                        break;
                    case 3:
                        // Mode 3 copies the visible columns in their current on-screen order, so
                        // the output follows the user's layout.
                        TLCols = new TreeListColumn[tlWPs.VisibleColumns.Count];

                        for (int i = 0; i < tlWPs.VisibleColumns.Count; i++)
                            TLCols[i] = tlWPs.VisibleColumns[i];
                        break;
                    case 4:
                        TLCols = new TreeListColumn[] {
                            tlcObjPos,
                            tlcWPDescr,
                            tlcUnit,
                            tlcQnt
                                                 };
                        break;
                }
                // Reached when the mode is not 1 to 4; the method returns after the file dialog
                // but before any file is created.
                if (TLCols == null)
                    return;

                FlexCel.Core.ExcelFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                // The workbook starts with a single sheet.
                xls.NewFile(1);

                // Header cells use the default format with a solid light-gray fill, registered
                // once and reused for each column.
                FlexCel.Core.TFlxFormat FormatHeadLines = xls.GetDefaultFormat;

                FormatHeadLines.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
                FormatHeadLines.FillPattern.FgColor = System.Drawing.Color.LightGray;

                int FormatHeadLinesId = xls.AddFormat(FormatHeadLines);

                // FlexCel rows and columns are 1-based, so column i holds TLCols[i - 1] and the
                // headers go in row 1.
                for (int i = 1; i <= TLCols.Length; i++)
                    if (TLCols[i - 1] != null)
                    {
                        xls.SetCellValue(1, i, TLCols[i - 1].Caption);
                        xls.SetCellFormat(1, i, FormatHeadLinesId);
                    }

                // ExportNodes receives the workbook, the columns and the mode, and the tree's
                // iterator passes every node to it.
                ExportNodes E2XLS = new ExportNodes(this, xls, TLCols, What2Export);
                tlWPs.NodesIterator.DoOperation(E2XLS);

                // Each exported column is autofitted using the 1.1 factor.
                for (int i = 1; i <= TLCols.Length; i++)
                    xls.AutofitCol(i, false, 1.1f);

                xls.Save(csXLSFilename);
            }
            finally
            {
                Cursor.Current = Crsr;
            }

            // Reached only after a save that did not throw, since an exception leaves through the
            // finally block; the user is then asked whether to open the file.
            if (XtraMessageBox.Show(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("AskOpenXLS"),
                    ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("OpenXLS"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                ilLIB.OpenFile(csXLSFilename);
        }

        private void bbiExportFrm_ItemClick(object sender, ItemClickEventArgs e)
        {
            TreeListToXLS(3);
        }

        private void bmExportWPMeasurements2_ItemClick(object sender, ItemClickEventArgs e)
        {
            TreeListToXLS(4);
        }

        /// <summary>
        /// Restores the saved layout, prepares the controls and hides the expand/collapse menu
        /// items before Init loads the data, then adjusts the screen size.
        /// </summary>
        private void WPMeasurementsTreeFrm_Load(object sender, EventArgs e)
        {
            ilLIB.RestoreControlLayout(this, "Obletix");

            PrepareControls(bmWPMeasurements);
            tlWPs.OptionsMenu.ShowExpandCollapseItems = false;

            Init();
            base.AdjustScreenSize();
        }

        private void WPMeasurementsTreeFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves under the same key that the Load handler restores from, so the layout carries
            // over to the next opening.
            ilLIB.SaveControlLayout(this, "Obletix");
        }

        private void bbiExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }
    }
}
