namespace norriVel
{
  partial class MsrmntFigDataNodesFrm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
      this.gcNodes = new DevExpress.XtraGrid.GridControl();
      this.gvNodes = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.gcNodeNo = new DevExpress.XtraGrid.Columns.GridColumn();
      this.gcNodeVal = new DevExpress.XtraGrid.Columns.GridColumn();
      ((System.ComponentModel.ISupportInitialize)(this.pcDialog)).BeginInit();
      this.pcDialog.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
      this.panelControl2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gcNodes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvNodes)).BeginInit();
      this.SuspendLayout();
      // 
      // pcDialog
      // 
      this.pcDialog.Location = new System.Drawing.Point(0, 199);
      this.pcDialog.Size = new System.Drawing.Size(194, 43);
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(31, 8);
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(112, 8);
      // 
      // panelControl2
      // 
      this.panelControl2.Controls.Add(this.gcNodes);
      this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelControl2.Location = new System.Drawing.Point(0, 0);
      this.panelControl2.Name = "panelControl2";
      this.panelControl2.Size = new System.Drawing.Size(194, 199);
      this.panelControl2.TabIndex = 6;
      // 
      // gcNodes
      // 
      this.gcNodes.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gcNodes.Location = new System.Drawing.Point(2, 2);
      this.gcNodes.MainView = this.gvNodes;
      this.gcNodes.Name = "gcNodes";
      this.gcNodes.Size = new System.Drawing.Size(190, 195);
      this.gcNodes.TabIndex = 9;
      this.gcNodes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNodes});
      // 
      // gvNodes
      // 
      this.gvNodes.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcNodeNo,
            this.gcNodeVal});
      this.gvNodes.GridControl = this.gcNodes;
      this.gvNodes.Name = "gvNodes";
      this.gvNodes.OptionsView.ShowGroupPanel = false;
      // 
      // gcNodeNo
      // 
      this.gcNodeNo.Caption = "No";
      this.gcNodeNo.FieldName = "NodeNo";
      this.gcNodeNo.Name = "gcNodeNo";
      this.gcNodeNo.OptionsColumn.AllowEdit = false;
      this.gcNodeNo.OptionsColumn.AllowFocus = false;
      this.gcNodeNo.Visible = true;
      this.gcNodeNo.VisibleIndex = 0;
      this.gcNodeNo.Width = 44;
      // 
      // gcNodeVal
      // 
      this.gcNodeVal.Caption = "Value";
      this.gcNodeVal.FieldName = "NodeVal";
      this.gcNodeVal.Name = "gcNodeVal";
      this.gcNodeVal.Visible = true;
      this.gcNodeVal.VisibleIndex = 1;
      this.gcNodeVal.Width = 149;
      // 
      // MsrmntFigDataNodesFrm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(194, 242);
      this.Controls.Add(this.panelControl2);
      this.Name = "MsrmntFigDataNodesFrm";
      this.Controls.SetChildIndex(this.pcDialog, 0);
      this.Controls.SetChildIndex(this.panelControl2, 0);
      ((System.ComponentModel.ISupportInitialize)(this.pcDialog)).EndInit();
      this.pcDialog.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
      this.panelControl2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gcNodes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvNodes)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
    private DevExpress.XtraEditors.PanelControl panelControl2;
    private DevExpress.XtraGrid.GridControl gcNodes;
    private DevExpress.XtraGrid.Views.Grid.GridView gvNodes;
    private DevExpress.XtraGrid.Columns.GridColumn gcNodeNo;
    private DevExpress.XtraGrid.Columns.GridColumn gcNodeVal;
  }
}
