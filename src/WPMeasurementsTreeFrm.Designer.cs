namespace norriVel
{
    partial class WPMeasurementsTreeFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.repositoryItemColorEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.psWPMeasurements = new DevExpress.XtraPrinting.PrintingSystem(this.components);
            this.bmWPMeasurements = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bbiPrint = new DevExpress.XtraBars.BarButtonItem();
            this.bbiXLS = new DevExpress.XtraBars.BarSubItem();
            this.bbiExportWPs = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExportWPMeasurements = new DevExpress.XtraBars.BarButtonItem();
            this.bmExportWPMeasurements2 = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExportFrm = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tlWPs = new DevExpress.XtraTreeList.TreeList();
            this.tlcObjPos = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcWPDescr = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcDrawing = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcSheet = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcObjType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcQnt = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcUnit = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcPrice = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcColor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcExpr = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcComments = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcCateg = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcCost = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcWPCode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcWPId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcFormula = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcInstanceParams = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcFormulaNoSymbols = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcMSRMNTValue = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcWIType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcMsrmntLabel = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.psWPMeasurements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmWPMeasurements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlWPs)).BeginInit();
            this.SuspendLayout();
            // 
            // ttcCommon
            // 
            this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ttcCommon.Appearance.Options.UseFont = true;
            // 
            // repositoryItemColorEdit1
            // 
            this.repositoryItemColorEdit1.AutoHeight = false;
            this.repositoryItemColorEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemColorEdit1.Name = "repositoryItemColorEdit1";
            this.repositoryItemColorEdit1.NullText = "\"\"";
            // 
            // psWPMeasurements
            // 
            this.psWPMeasurements.ExportOptions.Xls.SheetName = "Sheet1";
            this.psWPMeasurements.ExportOptions.Xlsx.SheetName = "Sheet1";
            // 
            // bmWPMeasurements
            // 
            this.bmWPMeasurements.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.bmWPMeasurements.DockControls.Add(this.barDockControlTop);
            this.bmWPMeasurements.DockControls.Add(this.barDockControlBottom);
            this.bmWPMeasurements.DockControls.Add(this.barDockControlLeft);
            this.bmWPMeasurements.DockControls.Add(this.barDockControlRight);
            this.bmWPMeasurements.Form = this;
            this.bmWPMeasurements.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.bbiPrint,
            this.bbiExportWPs,
            this.bbiExportWPMeasurements,
            this.bbiExportFrm,
            this.bmExportWPMeasurements2,
            this.bbiXLS,
            this.bbiExit});
            this.bmWPMeasurements.MainMenu = this.bar2;
            this.bmWPMeasurements.MaxItemId = 11;
            this.bmWPMeasurements.StatusBar = this.bar3;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiPrint),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiXLS),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExit, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // bbiPrint
            // 
            this.bbiPrint.Caption = "Print";
            this.bbiPrint.Id = 1;
            this.bbiPrint.ImageOptions.ImageIndex = 1;
            this.bbiPrint.Name = "bbiPrint";
            this.bbiPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiPrint_ItemClick);
            // 
            // bbiXLS
            // 
            this.bbiXLS.Id = 8;
            this.bbiXLS.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExportWPs),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExportWPMeasurements),
            new DevExpress.XtraBars.LinkPersistInfo(this.bmExportWPMeasurements2),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExportFrm)});
            this.bbiXLS.Name = "bbiXLS";
            this.bbiXLS.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // bbiExportWPs
            // 
            this.bbiExportWPs.Caption = "ÅîáãùãÞ ðñïûðïëïãéóìïý";
            this.bbiExportWPs.Id = 4;
            this.bbiExportWPs.Name = "bbiExportWPs";
            this.bbiExportWPs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExportWPs_ItemClick);
            // 
            // bbiExportWPMeasurements
            // 
            this.bbiExportWPMeasurements.Caption = "ÅîáãùãÞ áíáëõôéêÞò åðéìÝôñçóçò";
            this.bbiExportWPMeasurements.Id = 5;
            this.bbiExportWPMeasurements.Name = "bbiExportWPMeasurements";
            this.bbiExportWPMeasurements.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExportWPMeasurements_ItemClick);
            // 
            // bmExportWPMeasurements2
            // 
            this.bmExportWPMeasurements2.Caption = "ÅîáãùãÞ óõíïðôéêÞò åðéìÝôñçóçò";
            this.bmExportWPMeasurements2.Id = 7;
            this.bmExportWPMeasurements2.Name = "bmExportWPMeasurements2";
            this.bmExportWPMeasurements2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bmExportWPMeasurements2_ItemClick);
            // 
            // bbiExportFrm
            // 
            this.bbiExportFrm.Caption = "ÅîáãùãÞ óôïé÷åßùí öüñìáò";
            this.bbiExportFrm.Id = 6;
            this.bbiExportFrm.Name = "bbiExportFrm";
            this.bbiExportFrm.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExportFrm_ItemClick);
            // 
            // bbiExit
            // 
            this.bbiExit.Caption = "Exit";
            this.bbiExit.Id = 10;
            this.bbiExit.Name = "bbiExit";
            this.bbiExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExit_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 1;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.MultiLine = true;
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
            this.barDockControlTop.Manager = this.bmWPMeasurements;
            this.barDockControlTop.Size = new System.Drawing.Size(1413, 41);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 642);
            this.barDockControlBottom.Manager = this.bmWPMeasurements;
            this.barDockControlBottom.Size = new System.Drawing.Size(1413, 20);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 41);
            this.barDockControlLeft.Manager = this.bmWPMeasurements;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 601);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1413, 41);
            this.barDockControlRight.Manager = this.bmWPMeasurements;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 601);
            // 
            // tlWPs
            // 
            this.tlWPs.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcObjPos,
            this.tlcWPDescr,
            this.tlcDrawing,
            this.tlcSheet,
            this.tlcObjType,
            this.tlcQnt,
            this.tlcUnit,
            this.tlcPrice,
            this.tlcColor,
            this.tlcExpr,
            this.tlcComments,
            this.tlcCateg,
            this.tlcCost,
            this.tlcWPCode,
            this.tlcWPId,
            this.tlcFormula,
            this.tlcInstanceParams,
            this.tlcFormulaNoSymbols,
            this.tlcMSRMNTValue,
            this.tlcWIType,
            this.tlcMsrmntLabel});
            this.tlWPs.Cursor = System.Windows.Forms.Cursors.Default;
            this.tlWPs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlWPs.KeyFieldName = "WPGID";
            this.tlWPs.Location = new System.Drawing.Point(0, 41);
            this.tlWPs.Name = "tlWPs";
            this.tlWPs.OptionsBehavior.Editable = false;
            this.tlWPs.OptionsSelection.InvertSelection = true;
            this.tlWPs.OptionsSelection.UseIndicatorForSelection = true;
            this.tlWPs.OptionsView.ShowSummaryFooter = true;
            this.tlWPs.ParentFieldName = "ObjParentGID";
            this.tlWPs.Size = new System.Drawing.Size(1413, 601);
            this.tlWPs.TabIndex = 15;
            this.tlWPs.GetSelectImage += new DevExpress.XtraTreeList.GetSelectImageEventHandler(this.tlWPs_GetSelectImage);
            // 
            // tlcObjPos
            // 
            this.tlcObjPos.Caption = "ObjPos";
            this.tlcObjPos.FieldName = "ObjPos";
            this.tlcObjPos.MinWidth = 35;
            this.tlcObjPos.Name = "tlcObjPos";
            this.tlcObjPos.Width = 35;
            // 
            // tlcWPDescr
            // 
            this.tlcWPDescr.Caption = "WPDescr";
            this.tlcWPDescr.FieldName = "WPDescr";
            this.tlcWPDescr.MinWidth = 49;
            this.tlcWPDescr.Name = "tlcWPDescr";
            this.tlcWPDescr.OptionsColumn.AllowSort = false;
            this.tlcWPDescr.Visible = true;
            this.tlcWPDescr.VisibleIndex = 0;
            this.tlcWPDescr.Width = 174;
            // 
            // tlcDrawing
            // 
            this.tlcDrawing.Caption = "SheetGID";
            this.tlcDrawing.FieldName = "SheetGID";
            this.tlcDrawing.Name = "tlcDrawing";
            this.tlcDrawing.Visible = true;
            this.tlcDrawing.VisibleIndex = 3;
            // 
            // tlcSheet
            // 
            this.tlcSheet.Caption = "SheetGID";
            this.tlcSheet.FieldName = "SheetGID";
            this.tlcSheet.Name = "tlcSheet";
            this.tlcSheet.OptionsColumn.AllowEdit = false;
            this.tlcSheet.Visible = true;
            this.tlcSheet.VisibleIndex = 4;
            // 
            // tlcObjType
            // 
            this.tlcObjType.Caption = "ObjType";
            this.tlcObjType.FieldName = "ObjType";
            this.tlcObjType.Name = "tlcObjType";
            this.tlcObjType.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcQnt
            // 
            this.tlcQnt.Caption = "Qnt";
            this.tlcQnt.FieldName = "Qnt";
            this.tlcQnt.Name = "tlcQnt";
            this.tlcQnt.Visible = true;
            this.tlcQnt.VisibleIndex = 6;
            this.tlcQnt.Width = 55;
            // 
            // tlcUnit
            // 
            this.tlcUnit.Caption = "Unit";
            this.tlcUnit.FieldName = "WPUnit";
            this.tlcUnit.Name = "tlcUnit";
            this.tlcUnit.Visible = true;
            this.tlcUnit.VisibleIndex = 5;
            this.tlcUnit.Width = 55;
            // 
            // tlcPrice
            // 
            this.tlcPrice.Caption = "Price";
            this.tlcPrice.FieldName = "WPPrice";
            this.tlcPrice.Name = "tlcPrice";
            this.tlcPrice.Visible = true;
            this.tlcPrice.VisibleIndex = 7;
            this.tlcPrice.Width = 55;
            // 
            // tlcColor
            // 
            this.tlcColor.Caption = "Color";
            this.tlcColor.FieldName = "MSRMNTColor";
            this.tlcColor.Name = "tlcColor";
            this.tlcColor.Visible = true;
            this.tlcColor.VisibleIndex = 10;
            this.tlcColor.Width = 74;
            // 
            // tlcExpr
            // 
            this.tlcExpr.Caption = "Expr";
            this.tlcExpr.FieldName = "MSRMNTGID";
            this.tlcExpr.Name = "tlcExpr";
            this.tlcExpr.Visible = true;
            this.tlcExpr.VisibleIndex = 11;
            this.tlcExpr.Width = 73;
            // 
            // tlcComments
            // 
            this.tlcComments.Caption = "Comments";
            this.tlcComments.FieldName = "Comments";
            this.tlcComments.Name = "tlcComments";
            this.tlcComments.Visible = true;
            this.tlcComments.VisibleIndex = 12;
            this.tlcComments.Width = 74;
            // 
            // tlcCateg
            // 
            this.tlcCateg.Caption = "Categ";
            this.tlcCateg.FieldName = "MSRMNTMCGID";
            this.tlcCateg.Name = "tlcCateg";
            this.tlcCateg.Visible = true;
            this.tlcCateg.VisibleIndex = 9;
            this.tlcCateg.Width = 74;
            // 
            // tlcCost
            // 
            this.tlcCost.AllNodesSummary = true;
            this.tlcCost.Caption = "Cost";
            this.tlcCost.FieldName = "Cost";
            this.tlcCost.Name = "tlcCost";
            this.tlcCost.Visible = true;
            this.tlcCost.VisibleIndex = 8;
            // 
            // tlcWPCode
            // 
            this.tlcWPCode.Caption = "WPCode";
            this.tlcWPCode.FieldName = "WPCode";
            this.tlcWPCode.Name = "tlcWPCode";
            this.tlcWPCode.Visible = true;
            this.tlcWPCode.VisibleIndex = 1;
            this.tlcWPCode.Width = 94;
            // 
            // tlcWPId
            // 
            this.tlcWPId.Caption = "WPId";
            this.tlcWPId.FieldName = "WPId";
            this.tlcWPId.Name = "tlcWPId";
            this.tlcWPId.Visible = true;
            this.tlcWPId.VisibleIndex = 2;
            this.tlcWPId.Width = 34;
            // 
            // tlcFormula
            // 
            this.tlcFormula.Caption = "Formula";
            this.tlcFormula.FieldName = "Formula";
            this.tlcFormula.Name = "tlcFormula";
            this.tlcFormula.Visible = true;
            this.tlcFormula.VisibleIndex = 13;
            // 
            // tlcInstanceParams
            // 
            this.tlcInstanceParams.Caption = "InstanceParams";
            this.tlcInstanceParams.FieldName = "InstanceParams";
            this.tlcInstanceParams.Name = "tlcInstanceParams";
            this.tlcInstanceParams.Visible = true;
            this.tlcInstanceParams.VisibleIndex = 14;
            // 
            // tlcFormulaNoSymbols
            // 
            this.tlcFormulaNoSymbols.Caption = "FormulaNoSymbols";
            this.tlcFormulaNoSymbols.FieldName = "FormulaNoSymbols";
            this.tlcFormulaNoSymbols.Name = "tlcFormulaNoSymbols";
            this.tlcFormulaNoSymbols.Visible = true;
            this.tlcFormulaNoSymbols.VisibleIndex = 15;
            // 
            // tlcMSRMNTValue
            // 
            this.tlcMSRMNTValue.Caption = "MSRMNTValue";
            this.tlcMSRMNTValue.FieldName = "MSRMNTValue";
            this.tlcMSRMNTValue.Name = "tlcMSRMNTValue";
            this.tlcMSRMNTValue.Visible = true;
            this.tlcMSRMNTValue.VisibleIndex = 16;
            // 
            // tlcWIType
            // 
            this.tlcWIType.Caption = "WIType";
            this.tlcWIType.FieldName = "WIType";
            this.tlcWIType.Name = "tlcWIType";
            this.tlcWIType.Visible = true;
            this.tlcWIType.VisibleIndex = 17;
            // 
            // tlcMsrmntLabel
            // 
            this.tlcMsrmntLabel.Caption = "MsrmntLabel";
            this.tlcMsrmntLabel.FieldName = "MsrmntLabel";
            this.tlcMsrmntLabel.Name = "tlcMsrmntLabel";
            this.tlcMsrmntLabel.Visible = true;
            this.tlcMsrmntLabel.VisibleIndex = 18;
            // 
            // WPMeasurementsTreeFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1413, 662);
            this.Controls.Add(this.tlWPs);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "WPMeasurementsTreeFrm";
            this.ShowInTaskbar = false;
            this.Text = "WPMeasurementsTreeFrm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WPMeasurementsTreeFrm_FormClosing);
            this.Load += new System.EventHandler(this.WPMeasurementsTreeFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.psWPMeasurements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmWPMeasurements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlWPs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraPrinting.PrintingSystem psWPMeasurements;
        private DevExpress.XtraBars.BarManager bmWPMeasurements;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarButtonItem bbiPrint;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        public DevExpress.XtraTreeList.TreeList tlWPs;
        private DevExpress.XtraBars.BarButtonItem bbiExportWPs;
        private DevExpress.XtraBars.BarButtonItem bbiExportWPMeasurements;
        private DevExpress.XtraBars.BarButtonItem bbiExportFrm;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit1;
        private DevExpress.XtraBars.BarButtonItem bmExportWPMeasurements2;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcExpr;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcObjPos;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcWPDescr;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcSheet;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcObjType;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcQnt;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcUnit;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcPrice;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcColor;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcComments;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcCateg;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcCost;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcWPCode;
        public DevExpress.XtraTreeList.Columns.TreeListColumn tlcWPId;
        private DevExpress.XtraBars.BarSubItem bbiXLS;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcDrawing;
        private DevExpress.XtraBars.BarButtonItem bbiExit;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcInstanceParams;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcFormulaNoSymbols;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcFormula;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcMSRMNTValue;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcWIType;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcMsrmntLabel;
    }
}
