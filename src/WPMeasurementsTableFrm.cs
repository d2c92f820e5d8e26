/*
 * Shows a read-only grid of the project's 2D measurements, each paired with its work-package
 * links, and offers Excel export, print preview and close from the toolbar. The constructor
 * fetches the measurement-to-work-package link table once. Init runs on Load and again when a
 * popup item of the grid is clicked. It reloads Drawings, rebuilds the combined table through
 * GetMeasurements and rebinds the lookup and color editors. The Drawing column is unbound and is
 * filled row by row from Drawings. The grid layout is restored under the key "Extraxion" on Load
 * and saved under the same key when the form closes.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using exnLib.exnServices;
using exnMsrmnts2d;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.Utils.Menu;

namespace norriVel
{
    public partial class WPMeasurementsTableFrm : ILVSLib.ilForm
    {
        /// <summary>
        /// Link rows read by GetMeasurements through MSRMNTGID, WPGID, Value and Func. They are
        /// loaded only in the project constructor, so Init reloads everything except these.
        /// </summary>
        private DataTable m_MsrmntWPs;
        bool fMeasurementsExportedToCXN = false;

        #region C'tor
        /// <summary>
        /// Leaves Proj unset. Init and GetMeasurements read Proj, so only the project constructor
        /// prepares the form for Load.
        /// </summary>
        public WPMeasurementsTableFrm()
        {
            InitializeComponent();
        }

        public WPMeasurementsTableFrm(exnLib.IProjectDomainExt proj)
          : base(proj.OperationId)
        {
            InitializeComponent();
            // Proj must be set before the MdtrExec call below, which goes through it.
            Proj = proj;

            PrepareDXPopupMenuItem(xgMeasurements, "ResetLayout");

            m_MsrmntWPs = Proj.MdtrExec(exnLib.ProjMdtrActions.GetMsrmntWPs, null, false) as DataTable;
        }
        #endregion 

        #region Properies
        private exnLib.IProjectDomainExt Proj { get; set; }
        #endregion

        #region Layout
        public override void SetControlsLayoutVersion()
        {
            base.SetControlsLayoutVersion();
            FrmLayoutVersion = "6868759E-36F2-41A2-94F9-1D65261C181E";
            xgMeasurements.MainView.OptionsLayout.LayoutVersion = "9A8CE07F-BDE7-4AD7-A2E9-DBD56C4EA628";
        }
        #endregion

        #region Export
        /// <summary>
        /// Hands the whole form and its bar manager to the shared export routine, not only the
        /// grid.
        /// </summary>
        public override void ExportFormToXLS(string XLSFilename)
        {
            ILVSLib.ilLIB.ExportFormControls(XLSFilename, this, bmMeasurements);
        }
        #endregion

        #region Data combining
        /// <summary>
        /// Left outer join: each non-deleted measurement gets one row per link whose WPGID matches
        /// a non-deleted WBS row. A measurement with no such link still gets one row, with empty WP
        /// text and zero numbers. One with two links gets two rows. WPCost is price times quantity,
        /// for example 12.5 × 4 = 50.
        /// </summary>
        private DataTable GetMeasurements()
        {
            var q = from mm in Proj.Msrmnts2d().AsEnumerable().Where(mm => mm.RowState != System.Data.DataRowState.Deleted)
                    join wp in (
                    from dd in m_MsrmntWPs.AsEnumerable().Where(dd => dd.RowState != System.Data.DataRowState.Deleted)
                    join wps in Proj.WBS.AsEnumerable().Where(wps => wps.RowState != System.Data.DataRowState.Deleted) on dd.Field<Guid>("WPGID") equals wps.Field<Guid>("WPGID")
                    select new
                    {
                        // WPId and WPCode are blanked when their app flags are off, matching the
                        // column hiding in FixColmnsVisibility. Null price or value becomes 0.
                        MSRMNTGID = dd.Field<Guid>("MSRMNTGID"),
                        WPDescr = wps.Field<string>("WPDescr"),
                        WPId = ILVSLib.ilLIB.AppFlags.ShowWPId ? wps.Field<string>("WPId") : "",
                        WPCode = ILVSLib.ilLIB.AppFlags.ShowWPCode ? wps.Field<string>("WPCode") : "",
                        WPPrice = ILVSLib.ilLIB.IsNull(wps["WPPrice"]) ? 0 : wps.Field<double>("WPPrice"),
                        WPValue = ILVSLib.ilLIB.IsNull(dd["Value"]) ? 0 : dd.Field<double>("Value"),
                        WPFunc = dd.Field<string>("Func")
                    }
                    ) on mm.Field<Guid>("MSRMNTGID") equals wp.MSRMNTGID into gj1
                    from wp in gj1.DefaultIfEmpty()
                    select new
                    {
                        // A null color or value becomes 0. The stored unit is converted to its
                        // display form before it reaches the grid.
                        MSRMNTGID = mm.Field<Guid>("MSRMNTGID"),
                        MSRMNTDRNGGID = mm.Field<Guid>("MSRMNTDRNGGID"),
                        MSRMNTMCGID = mm.Field<Guid?>("MSRMNTMCGID"),
                        MSRMNTDescr = mm.Field<string>("MSRMNTDescr"),
                        MSRMNTColor = ILVSLib.ilLIB.IsNull(mm.Field<int?>("MSRMNTColor")) ? 0 : mm.Field<int>("MSRMNTColor"),
                        MSRMNTUnit = ILStandardLIB.UnitsLIB.GetDisplayUnit(
                            ExnAppServices.Lib.BaseToDisplayUnit, mm.Field<string>("MSRMNTUnit")),
                        MSRMNTComments = mm.Field<string>("MSRMNTComments"),
                        MSRMNTOwnerGID = mm.Field<Guid>("MSRMNTOwnerGID"),
                        MSRMNTValue = ILVSLib.ilLIB.IsNull(mm.Field<double?>("MSRMNTValue")) ? 0 : Convert.ToDouble(mm["MSRMNTValue"].ToString()),
                        MSRMNTExpr = mm.Field<string>("MSRMNTExpr"),
                        MSRMNTLabel = mm.Field<string>("MSRMNTLabel"),
                        WPDescr = wp == null ? "" : wp.WPDescr,
                        WPId = wp == null ? "" : wp.WPId,
                        WPCode = wp == null ? "" : wp.WPCode,
                        WPValue = wp == null ? 0 : wp.WPValue,
                        WPPrice = wp == null ? 0 : wp.WPPrice,
                        WPCost = wp == null ? 0 : wp.WPPrice * wp.WPValue,
                        WPFunc = wp == null ? "" : wp.WPFunc

                    };

            // The property names of the anonymous rows become the column names, and they must
            // match the grid columns' FieldName values to bind.
            return ILVSLib.ilLIB.ToDataTable(q, "Measurements");
        }
        #endregion

        private DataTable Drawings { get; set; }

        #region Init
        private void Init()
        {
            // Drawings is loaded before the data source is assigned because the unbound Drawing
            // column reads it as soon as the grid asks for cell values.
            Drawings = Proj.GetDrawings();
            ILVSLib.ilUIUtils.AssignDataSource(xgMeasurements, GetMeasurements());
            // Each call to Init adds new repository items, so those of the last call go first.
            xgMeasurements.RepositoryItems.Clear();
            // The lookup shows the SheetTitle whose SheetGID equals the stored MSRMNTDRNGGID.
            // Count - 1 picks the item just added.
            xgMeasurements.RepositoryItems.Add(ILVSLib.ilLIB.CreateLookupRepositoryItem(Proj.Sheets, "SheetGID", "SheetTitle", new string[] { "SheetTitle" }));
            gcSheet.ColumnEdit = xgMeasurements.RepositoryItems[xgMeasurements.RepositoryItems.Count - 1];
            xgMeasurements.RepositoryItems.Add(ILVSLib.ilLIB.CreateLookupRepositoryItem(Proj.Categories, "MCGID", "MCDescr", new string[] { "MCDescr" }));
            gcCateg.ColumnEdit = xgMeasurements.RepositoryItems[xgMeasurements.RepositoryItems.Count - 1];

            DevExpress.XtraEditors.Repository.RepositoryItemColorEdit rec = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            // Integer storage matches the int values that GetMeasurements puts in MSRMNTColor.
            rec.StoreColorAsInteger = true;
            rec.ColorText = DevExpress.XtraEditors.Controls.ColorText.Integer;
            rec.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            xgMeasurements.RepositoryItems.Add(rec);
            gcColor.ColumnEdit = rec;

            // Editing is turned off, so the lookup and color editors only change how the values
            // are displayed.
            xgvMeasurements.OptionsBehavior.Editable = false;
            xgvMeasurements.OptionsSelection.EnableAppearanceFocusedCell = false;
            FixColmnsVisibility();
        }

        protected override void FixColmnsVisibility()
        {
            ILVSLib.ilLIB.SetColumnVisibility(gcWPCode, ILVSLib.ilLIB.AppFlags.ShowWPCode);
            ILVSLib.ilLIB.SetColumnVisibility(gcWPId, ILVSLib.ilLIB.AppFlags.ShowWPId);
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// The base handling runs first. Only clicks on the grid's items then trigger a full reload
        /// through Init.
        /// </summary>
        protected override void HandleDXItemOnClick(object sender, EventArgs args)
        {
            base.HandleDXItemOnClick(sender, args);
            Control theCtrl = ILVSLib.ilLIB.GetClickedControl(this, sender);
            if (theCtrl == xgMeasurements) Init();
        }

        /// <summary>
        /// Nothing in this form reads or sets this flag other than through the property itself.
        /// </summary>
        public bool MeasurementsExportedToCXN
        {
            get { return fMeasurementsExportedToCXN; }
            set { fMeasurementsExportedToCXN = value; }
        }

        private void bbiExportToExcel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string XLSFilename = ILVSLib.ilLIB.GetFileToSave(ILStandardLIB.MsgsConsts.XLSFileFilter, string.Empty, null);
            // An empty name means the save dialog was cancelled, so nothing is exported.
            if (XLSFilename == "") return;

            // Produces "key=MSRMNTColor;key=MSRMNTExpr" pairs, which tell the exporter which
            // fields hold colors and which hold expressions.
            var options = string.Format("{0}={1};{2}={3}",
                ILVSLib.ilLIB.ColorFields, "MSRMNTColor"
                , ILVSLib.ilLIB.ExpressionFields, "MSRMNTExpr"
                );

            ILVSLib.ilLIB.ExportGridToExcelEx(xgMeasurements, XLSFilename, options, DevExpress.Export.ExportType.DataAware);
            if (DevExpress.XtraEditors.XtraMessageBox.Show(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("AskOpenXLS"),
                ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("OpenXLS"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                ILVSLib.ilLIB.OpenFile(XLSFilename);
        }

        private void bbiPrint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            pclMeasurements.ShowPreview();
        }

        private void xgvMeasurements_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only the text shown for Expr, Val and Func passes through Func2View. The underlying
            // cell values are not changed.
            if (e.Column == gcExpr || e.Column == gcVal || e.Column == gcFunc)
                e.DisplayText = ILVSLib.ilLIB.Func2View(e.DisplayText);
        }

        private void WPMeasurementsTableFrm_Load(object sender, EventArgs e)
        {
            // The layout is restored before Init binds the data, and the screen is sized last.
            ILVSLib.ilLIB.RestoreControlLayout(this, "Extraxion");
            PrepareControls(bmMeasurements, null, null, false);
            Init();
            AdjustScreenSize(0d);
        }

        /// <summary>
        /// The handler serves only the Drawing column and only get requests. ListSourceRowIndex
        /// indexes the bound DataTable, so sorting the grid does not shift rows. The title is set
        /// only when exactly one drawing row has a SheetGID equal to the measurement's
        /// MSRMNTDRNGGID. With zero or several matches the cell stays empty.
        /// </summary>
        private void xgvMeasurements_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            if (e.Column == gcDrawing)
            {
                if (e.IsGetData)
                {
                    var drMsrmnt = (xgMeasurements.DataSource as DataTable).Rows[e.ListSourceRowIndex];
                    var drs = Drawings.Select(string.Format("SheetGID = '{0}'", drMsrmnt["MSRMNTDRNGGID"].ToString()));
                    if (drs.Length == 1) e.Value = drs[0]["DRNGTitle"].ToString();
                }
            }
        }

        private void WPMeasurementsTableFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves under the same key that Load restores from.
            ILVSLib.ilLIB.SaveControlLayout(this, "Extraxion", null);
        }

        private void bbiExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
