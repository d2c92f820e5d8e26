namespace norriVel
{
    partial class GetDataAtPointFrm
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
        private void InitializeComponent()
        {
            this.lblPointData = new DevExpress.XtraEditors.LabelControl();
            this.teDataNum = new DevExpress.XtraEditors.TextEdit();
            this.sbOk = new DevExpress.XtraEditors.SimpleButton();
            this.sbGetLength = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.teDataNum.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPointData
            // 
            this.lblPointData.Location = new System.Drawing.Point(12, 15);
            this.lblPointData.Name = "lblPointData";
            this.lblPointData.Size = new System.Drawing.Size(82, 13);
            this.lblPointData.TabIndex = 0;
            this.lblPointData.Text = "Get data at point";
            // 
            // teDataNum
            // 
            this.teDataNum.Location = new System.Drawing.Point(103, 12);
            this.teDataNum.Name = "teDataNum";
            this.teDataNum.Properties.Appearance.Options.UseTextOptions = true;
            this.teDataNum.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.teDataNum.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.teDataNum.Size = new System.Drawing.Size(80, 20);
            this.teDataNum.TabIndex = 1;
            // 
            // sbOk
            // 
            this.sbOk.Location = new System.Drawing.Point(109, 53);
            this.sbOk.Name = "sbOk";
            this.sbOk.Size = new System.Drawing.Size(75, 23);
            this.sbOk.TabIndex = 2;
            this.sbOk.Text = "OK";
            this.sbOk.Click += new System.EventHandler(this.sbOk_Click);
            // 
            // sbGetLength
            // 
            this.sbGetLength.Location = new System.Drawing.Point(12, 53);
            this.sbGetLength.Name = "sbGetLength";
            this.sbGetLength.Size = new System.Drawing.Size(75, 23);
            this.sbGetLength.TabIndex = 3;
            this.sbGetLength.Text = "Get length";
            this.sbGetLength.Click += new System.EventHandler(this.sbGetLength_Click);
            // 
            // GetDataAtPointFrm
            // 
            this.AcceptButton = this.sbOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(195, 88);
            this.Controls.Add(this.sbGetLength);
            this.Controls.Add(this.sbOk);
            this.Controls.Add(this.teDataNum);
            this.Controls.Add(this.lblPointData);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetDataAtPointFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Get data at point";
            this.Shown += new System.EventHandler(this.GetDataAtPointFrm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.teDataNum.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblPointData;
        private DevExpress.XtraEditors.TextEdit teDataNum;
        private DevExpress.XtraEditors.SimpleButton sbOk;
        private DevExpress.XtraEditors.SimpleButton sbGetLength;
    }
}
