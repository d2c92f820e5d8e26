/*
 * Small modal dialog that edits a measured region's description and color. Both properties read
 * and write the editor controls directly, the description is trimmed on read, and the OK and
 * Cancel buttons close it with their designer-set results.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ILVSLib;

namespace norriVel 
{
    public partial class MeasuredRegionFrm : ilForm
    {
        public MeasuredRegionFrm(Guid operationId)
            : base(operationId)
        {
            InitializeComponent();
            PrepareControls(null, null, null, false);
        }

        #region Properties

        public Color MeasuredRegionColor
        {
            get { return ceColor.Color; }
            set { ceColor.Color = value; }
        }

        public string MeasuredRegionDescr
        {
            get { return teDescr.Text.Trim(); }
            set { teDescr.Text = value; }
        }

        #endregion
    }
}
