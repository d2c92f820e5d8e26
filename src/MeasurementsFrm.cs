/*
 * Shows the current project's measurements in a read-only grid, keeping only rows whose
 * MSRMNTOwnerGID matches the project's. Init binds the grid, attaches sheet and category lookups
 * and a colour editor, and caches the project's drawings so the unbound Drawing column can show a
 * title for each row. Toolbar handlers export the grid to Excel, open a print preview, send the
 * visible measurement GIDs to the host, or run image analysis with a template picked from a
 * dropdown that is rebuilt each time it opens. The grid layout is restored on Load and saved on
 * FormClosing under the same key.
 */
using exnMediatorLib;
using ILVSLib;
using Notifications = ILVSLib.Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Professional.vdCollections;

namespace norriVel
{
    public partial class MeasurementsFrm: ILVSLib.ilForm
    {
        public MeasurementsFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init runs from the Load handler and reads Proj, so this constructor, which sets Proj, is
        /// the one that leads to a working form.
        /// </summary>
        public MeasurementsFrm(exnLib.IProjectDomainExt proj) : base(proj.OperationId)
        {
            InitializeComponent();
            Proj = proj;

            PrepareDXPopupMenuItem(xgMeasurements, "ResetLayout");
        }

        /// <summary>
        /// The two version strings are assigned after the base call, so these are the values left
        /// in place.
        /// </summary>
        public override void SetControlsLayoutVersion()
        {
            base.SetControlsLayoutVersion();
            FrmLayoutVersion = "05BB6CE8-9308-4F86-AE4A-9A8A62293A1B";
            xgMeasurements.MainView.OptionsLayout.LayoutVersion = "5125A23A-AA37-49BD-BCE9-D57374668EB5";
        }

        private exnLib.IProjectDomainExt Proj { get; set; }
        public override void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, bmMeasurements);
        }

        private DataTable Drawings { get; set; }
        /// <summary>
        /// The lookup and colour repository items are added here rather than in the designer
        /// because they need the project's Sheets and Categories tables.
        /// </summary>
        private void Init ()
        {
            Drawings = Proj.GetDrawings();
            DataView dvMeasurements = new DataView(exnMsrmnts2d.Msrmnts2dIntfc.Msrmnts2d(Proj));
            // The owner GID is placed inside single quotes in the filter expression, so the column
            // is compared as text.
            dvMeasurements.RowFilter = string.Format("MSRMNTOwnerGID = '{0}'", Proj.MSRMNTOwnerGID);
            ilUIUtils.AssignDataSource(xgMeasurements, dvMeasurements);

            xgMeasurements.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Sheets, "SheetGID", "SheetTitle", new string[] { "SheetTitle" }));
            // The item just added is the last one in the collection; this assignment must stay
            // right after its Add, or the column gets the wrong editor.
            gcSheet.ColumnEdit = xgMeasurements.RepositoryItems[xgMeasurements.RepositoryItems.Count - 1];
            xgMeasurements.RepositoryItems.Add(ilLIB.CreateLookupRepositoryItem(Proj.Categories, "MCGID", "MCDescr", new string[] { "MCDescr" }));
            gcCateg.ColumnEdit = xgMeasurements.RepositoryItems[xgMeasurements.RepositoryItems.Count - 1];

            DevExpress.XtraEditors.Repository.RepositoryItemColorEdit icolor = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            // The colour is kept as an integer in the row and is also shown as an integer.
            icolor.StoreColorAsInteger = true;
            icolor.ColorText = DevExpress.XtraEditors.Controls.ColorText.Integer;
            icolor.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            xgMeasurements.RepositoryItems.Add(icolor);
            gcColor.ColumnEdit = icolor;

            xgvMeasurements.OptionsBehavior.Editable = false;
            xgvMeasurements.OptionsSelection.EnableAppearanceFocusedCell = false;

            // The host-export button is shown only when the EnableWPs flag is off.
            if (!ilLIB.AppFlags.EnableWPs)
                bbiExport.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            else
                bbiExport.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        }

        /// <summary>
        /// Set to true by the host export, so code holding the form can tell whether an export ran.
        /// </summary>
        public bool MeasurementsExportedToCXN
        {
            get { return fMeasurementsExportedToCXN; }
            set { fMeasurementsExportedToCXN = value; }
        }

        private void bbiExportToExcel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string fname = ilLIB.GetFileToSave(ILStandardLIB.MsgsConsts.XLSFileFilter, string.Empty, null);
            // An empty name means no file was chosen, and nothing is exported.
            if (fname == "")                return;

            // Tells the exporter which columns hold colours and which hold expressions, e.g.
            // "<ColorFields>=MSRMNTColor;<ExpressionFields>=MSRMNTExpr".
            string sFldMap = string.Format("{0}={1};{2}={3}", ilLIB.ColorFields, "MSRMNTColor", ilLIB.ExpressionFields, "MSRMNTExpr");
            ilLIB.ExportGridToExcelEx(xgMeasurements, fname, sFldMap, DevExpress.Export.ExportType.DataAware);

            if (DevExpress.XtraEditors.XtraMessageBox.Show(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("AskOpenXLS"), ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("OpenXLS"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                ilLIB.OpenFile(fname);
        }

        private void bbiPrint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            pclMeasurements.ShowPreview();
        }

        private void xgvMeasurements_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only the displayed text changes; the cell value that export and sort read stays as
            // stored.
            if (e.Column == gcExpr || e.Column == gcVal)
                e.DisplayText = ilLIB.Func2View(e.DisplayText);
            else if (e.Column == gcUnit)
                e.DisplayText = ILStandardLIB.UnitsLIB.GetDisplayUnit(exnLib.exnServices.ExnAppServices.Lib.BaseToDisplayUnit, e.DisplayText);
        }

        bool fMeasurementsExportedToCXN = false;
        /// <summary>
        /// Builds a one-column Guid table from the grid's rows as currently filtered, passes it to
        /// the host, then sets DialogResult to OK, which closes the form when it is shown modally.
        /// </summary>
        private void bbiExportToCXN_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DataTable dtMsrmts = new DataTable("Msrmts2Export");
            dtMsrmts.Columns.Add("MSRMNTGID", typeof(System.Guid));

            // Expanding every group first lets RowCount include rows inside collapsed groups.
            xgvMeasurements.ExpandAllGroups();
            for (int i = 0; i < xgvMeasurements.RowCount; i++)
            {
                object oMsrmntGid = xgvMeasurements.GetRowCellValue(i, gcMSRMNTGID);
                if (oMsrmntGid == null) continue;

                DataRow drMsrmnt = dtMsrmts.NewRow();
                // The GID goes in as a string and the table converts it into the Guid column; a
                // value that does not parse as a GUID throws here.
                drMsrmnt["MSRMNTGID"] = oMsrmntGid.ToString();
                dtMsrmts.Rows.Add(drMsrmnt);
            }

            Proj.Services.ProjectsHostServices.ExportMeasurements(dtMsrmts);

            MeasurementsExportedToCXN = true;
            
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Walks the rows the same way as the host export, returning each non-null GID as a string.
        /// </summary>
        private List<string> GetVisibleMeasurements()
        {
            List<string> lsMeasurements = new List<string>();
            xgvMeasurements.ExpandAllGroups();
            for (int i = 0; i < xgvMeasurements.RowCount; i++)
            {
                object oMsrmntGid = xgvMeasurements.GetRowCellValue(i, gcMSRMNTGID);
                if (oMsrmntGid != null) lsMeasurements.Add(oMsrmntGid.ToString());
            }

            return lsMeasurements;
        }

        private void AnalyzeMeasurements (string TemplateFilename)
        {
            // Both notifications are sent before the analyzer is built, so sheet parameters and
            // measurement results are refreshed before it reads them.
            Notifications.NotificationsManager.SendNotification(new SheetNotificationMessage(DrawingNotificationCode.SheetsParamsNeedUpdate, Proj.ProjGID, null));
            Notifications.NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.ReanalyzeMeasurements, Proj.ProjGID, null));

            exnMsrmnts2d.MeasurementsToXLS m2x = new exnMsrmnts2d.MeasurementsToXLS(Proj, TemplateFilename, false);

            // The images dialog opens only when analysis returns true, and is disposed when it
            // closes.
            if (m2x.AnalyzeMeasurements(GetVisibleMeasurements()))
                using (exnMsrmnts2d.MeasurementsImagesFrm mif = new exnMsrmnts2d.MeasurementsImagesFrm(Proj, m2x))
                    mif.ShowDialog();

        }
        private void bbiMeasurementImagesPrint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DevExpress.XtraBars.BarButtonItem bi = e.Item as DevExpress.XtraBars.BarButtonItem;
            // The Tag holds the template name given to the dropdown item; items without one are
            // ignored.
            if (bi == null || bi.Tag == null) return;

            // Lets pending window messages, such as closing the dropdown, be handled before the
            // analysis starts.
            System.Windows.Forms.Application.DoEvents();

            AnalyzeMeasurements(bi.Tag.ToString());

        }

        /// <summary>
        /// Runs each time the dropdown opens, filling it with one item per template from
        /// GetTemplates, each wired to bbiMeasurementImagesPrint_ItemClick.
        /// </summary>
        private void bbiMeasurementsExport_GetItemData(object sender, EventArgs e)
        {
            exnLib.BarMngr.FillDropDown(bbiDrawRegions__Measuremets, exnMsrmnts2d.MeasurementsToXLS.GetTemplates(), bbiMeasurementImagesPrint_ItemClick, null);
        }

        private void MeasurementsFrm_Load(object sender, EventArgs e)
        {
            // Uses the same "Extraxion" key that FormClosing saves under.
            ilLIB.RestoreControlLayout(this, "Extraxion");

            PrepareControls(bmMeasurements, null, null, false);
            Init();

            AdjustScreenSize(0);
        }

        private void xgvMeasurements_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            if (e.Column == gcDrawing)
            {
                if (e.IsGetData)
                {
                    DataView dv = xgMeasurements.DataSource as DataView;
                    if (dv != null)
                    {
                        // ListSourceRowIndex indexes the filtered DataView, so the row read here
                        // is the one being drawn.
                        DataRow drRow = dv[e.ListSourceRowIndex].Row;
                        DataRow[] drSheet = Drawings.Select(string.Format("SheetGID = '{0}'", drRow["MSRMNTDRNGGID"].ToString()));
                        // A title is given only for exactly one matching drawing; with no match or
                        // several, the cell stays empty.
                        if (drSheet.Length == 1)
                            e.Value = drSheet[0]["DRNGTitle"].ToString();
                    }
                }
            }
        }

        private void MeasurementsFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ilLIB.SaveControlLayout(this, "Extraxion", null);
        }

        private void bbiExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Close();
        }
    }
}
