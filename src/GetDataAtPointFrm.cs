/*
 * Asks the user for one number for a named measurement item, in a small tool window opened near
 * the mouse or near a drawing figure. GetData finds the item name in the measurement string,
 * positions the form, shows it modally, and returns "name=value" only when it closes with OK. The
 * editor is bound to m_Value; GetData seeds it from PrevVal and writes the accepted value back to
 * PrevVal. The button handlers only set a flag and DialogResult, and GetData acts on them after
 * ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using ILVSLib;

using ILStandardLIB;

using exnMsrmntsBaseUI;

using exnLib;

using VectorDraw.Geometry;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace norriVel
{
    public partial class GetDataAtPointFrm : ilForm
    {
        private HandleKeyEvents fHandleKeyEvents = null;

        private bool fGetValueFromDrawing = false;

        public GetDataAtPointFrm()
        {
            InitializeComponent();
            PrepareControls(null, null, null, false);

            Opacity = 1.0;
            StartPosition = FormStartPosition.Manual;
            ilLIB.SetNumRegEx(this, String.Empty, null);

            fHandleKeyEvents = new HandleKeyEvents(this);

            // Binds the editor's Text to m_Value, so the number GetData reads after the dialog
            // closes comes from the editor.
            teDataNum.DataBindings.Add("Text", this, "m_Value");
        }

        #region Properties
        public double m_Value { get; set; }
        #endregion Properties

        public string GetData(vdFigure fig, OperationModeBase operationMode,
            string MeasurementData, ref double PrevVal) 
        {
            string RetStr = String.Empty;
            char[] sep = new char[] { '=', ';' };
            // The item name is the token just before the first "?". For "A=1;B=?" the tokens are
            // A, 1, B, ? and DataStr becomes "B"; with no "?" it stays empty.
            string[] MeasurementDataArr = MeasurementData.Split(sep);
            string DataStr = String.Empty;
            for (int i = 0; i < MeasurementDataArr.Length; i++)
                if (MeasurementDataArr[i] == "?") 
                {
                    DataStr = MeasurementDataArr[i - 1];
                    break;
                }
            lblPointData.Text = ilStandardLIB.RsrcMngr.GetStrRsrc(DataStr);
            Text = lblPointData.Text;

            if (fig == null) // Try to open the form next to the mouse location
            {
                Point pt = Control.MousePosition;
                // Opens at the cursor but is clamped to stay 5 pixels inside the virtual screen.
                // With a 1920-wide screen and a 200-wide form, X is at most 1715.
                Location = new Point(Math.Min(pt.X, SystemInformation.VirtualScreen.Width - Width - 5),
                    Math.Min(pt.Y, SystemInformation.VirtualScreen.Height - Height - 5));
            }
            else
            {
                DocCtrl docCtrl = operationMode.m_DocCtrl;
                
                // The figure's bottom-left corner is mapped from user to world to render pixel
                // coordinates, then offset by the drawing control's screen position, so the form's
                // right edge sits at that corner.
                gPoint point = new gPoint(fig.BoundingBox.Left, fig.BoundingBox.Bottom);
                point = docCtrl.vdfcDoc.BaseControl.ActiveDocument.User2WorldMatrix.Transform(point);
                point = ((vdRender)docCtrl.vdfcDoc.BaseControl.ActiveDocument.ActiveLayOut.ActiveActionRender).World2Pixelmatrix.Transform(point);

                Point pt = docCtrl.PointToScreen(new Point(docCtrl.vdfcDoc.Left, docCtrl.vdfcDoc.Top));
                Location = new Point((int)point.x + pt.X - Width, (int)point.y + pt.Y);
            }

            m_Value = PrevVal;
            ActiveControl = teDataNum;
            sbGetLength.Visible = false;

            // Keeps the figure's own highlight state so the finally block restores it rather than
            // simply clearing it.
            bool figInitHighLight = ((fig != null) && (fig.HighLight));
            try
            {
                if (fig != null)
                    fig.SetHighlight(true, true);

                bool repeatShow = true;
                // After a Get length close, GetData asks operationMode.GetLength. On success that
                // value is used as if OK had been pressed; on failure the flag and DialogResult
                // are reset and the dialog is shown again.
                while (repeatShow)
                {
                    repeatShow = false;
                    ShowDialog();
                    if (fGetValueFromDrawing)
                    {
                        double val = 0.0;
                        if (operationMode.GetLength(ref val))
                            m_Value = val;
                        else
                        {
                            repeatShow = true;
                            fGetValueFromDrawing = false;
                            DialogResult = DialogResult.None;
                        }
                    }
                }

                // Closed without OK (the window's close box), nothing is returned.
                if (DialogResult == DialogResult.OK)
                {
                    PrevVal = m_Value;
                    // The number is passed through Num2Calc and joined to the item name.
                    RetStr = String.Format("{0}={1}", DataStr, ilLIB.Num2Calc(m_Value.ToString()));
                }
            }
            finally
            {
                if (fig != null)
                    fig.SetHighlight(figInitHighLight, false);
             }

            return RetStr;
        }

        private void sbOk_Click(object sender, EventArgs e)
        {
            double val;
            if (!ilLIB.ToDoubleEx(teDataNum.Text, out val))
                ilLIB.MsgBoxRsrc("WrongNumber", false);
            else
                DialogResult = DialogResult.OK;
        }

        private void sbGetLength_Click(object sender, EventArgs e)
        {
            // Closes the dialog with OK and leaves it to the loop in GetData to fetch the length.
            fGetValueFromDrawing = true;
            // Invoke the form's DialogResult setter
            DialogResult = DialogResult.OK;
        }

        private void GetDataAtPointFrm_Shown(object sender, EventArgs e)
        {
            // Selects the prefilled previous value so typing replaces it.
            teDataNum.SelectAll();
        }
   }
}
