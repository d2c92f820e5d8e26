/*
 * Writes the visible nodes of a tree list into a FlexCel workbook, one sheet row per node. The
 * tree's operation walker calls Execute once for each node. The row counter and the cached format
 * indexes live on the instance, so one instance serves one export and its rows follow the visiting
 * order. Each column in the array maps to sheet column index + 1. Measurement and group rows get
 * their own lazily created formats.
 */
using System;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors.Repository;
using exnLib;
using ILVSLib;

namespace norriVel
{
    public class ExportNodes : TreeListOperation
    {
        private WPMeasurementsTreeFrm m_Frm;
        /// <summary>
        /// Holds the last row written. It starts at 1, so the first exported node lands on row 2,
        /// and it carries over between Execute calls.
        /// </summary>
        private int m_RowCntr = 1;
        private ExcelFile m_XLS;
        private TreeListColumn[]  m_Cols;
        /// <summary>
        /// These hold the format indexes that AddFormat returns; -1 means the format has not been
        /// added to the workbook yet.
        /// </summary>
        private int m_MeasurementRowfmt = -1;
        private int m_GroupRowfmt = -1;
        /// <summary>
        /// When this is 1 or 4, Execute skips nodes whose type text ends with "MM".
        /// </summary>
        private int m_What2Export = -1;

        public ExportNodes(WPMeasurementsTreeFrm frm, 
                           ExcelFile aXLS,
                           TreeListColumn[] Cols,
                           int What2Export) 
        { 
            m_Frm = frm;
            m_XLS = aXLS;
            m_Cols = Cols;
            m_What2Export = What2Export;
        }

        public override void Execute(TreeListNode node)
        {
            if (!node.Visible) return;
            // A null type becomes "", so the type checks below see an empty string instead of
            // throwing.
            string strType = node.GetValue(m_Frm.tlcObjType) == null ? 
                             "" : node.GetValue(m_Frm.tlcObjType).ToString();
            //1 Samo ako u Root-u korisnik nije selektovao da vidi i struktuiranje
            if ((m_What2Export == 1 ||
                 m_What2Export == 4) && 
                 strType.EndsWith("MM")) return;
            // The counter moves only after the skip checks, so hidden or skipped nodes leave no
            // blank rows.
            m_RowCntr++;
            for (int i = 1; i <= m_Cols.Length; i++) 
            {
                if (m_Cols[i - 1] == m_Frm.tlcObjPos &&
                    exnLibUtils.IsMeasurementRow(strType)) continue;
                // Measurement rows get a solid fill taken from the stored ARGB integer. A new
                // format is added for every such row, and other rows leave the cell untouched.
                if (m_Cols[i - 1] == m_Frm.tlcColor) 
                {
                    if (exnLibUtils.IsMeasurementRow(strType)) 
                        m_XLS.SetCellFormat(m_RowCntr, 
                                            i, 
                                            CreateFormat(Color.FromArgb((int)node.GetValue(m_Cols[i - 1])), 1));
                    continue;
                }
                if (m_Cols[i - 1] == m_Frm.tlcExpr) 
                {
                    if (exnLibUtils.IsMeasurementRow(strType)) 
                        m_XLS.SetCellValue(m_RowCntr,
                                           i,
                                           ilLIB.Func2View(node.GetDisplayText(m_Cols[i - 1]).ToString()));
                    continue;
                }
                // Measurement rows show their parent node's unit, and all other rows show their
                // own.
                if (m_Cols[i - 1] == m_Frm.tlcUnit)
                {
                    if (exnLibUtils.IsMeasurementRow(strType))
                        m_XLS.SetCellValue(m_RowCntr,
                                           i,
                                           node.ParentNode.GetDisplayText(m_Cols[i - 1]));
                    else
                        m_XLS.SetCellValue(m_RowCntr, 
                                           i, 
                                           node.GetDisplayText(m_Cols[i - 1]));
                    continue;
                }

                // A null value leaves the cell empty. Lookup columns write the display text, and
                // other columns write the raw value.
                if (node.GetValue(m_Cols[i - 1]) != null) 
                {
                    string str2Put = node.GetDisplayText(m_Cols[i - 1]).ToString();
                    if (m_Cols[i - 1].ColumnEdit is RepositoryItemLookUpEdit) 
                        m_XLS.SetCellValue(m_RowCntr, i, str2Put);
                    else
                        m_XLS.SetCellValue(m_RowCntr, i, node.GetValue(m_Cols[i - 1]));
                    if (exnLibUtils.IsMeasurementRow(strType))    // if MSRMNT
                    {
                        // The format is created on first use and then reused for every later
                        // measurement cell.
                        if (m_MeasurementRowfmt == -1)
                            m_MeasurementRowfmt = CreateFormat(Color.Blue, 2);
                        m_XLS.SetCellFormat(m_RowCntr, i, m_MeasurementRowfmt);
                    }
                    else if (exnLibUtils.IsGroupRow(strType))       // if GROUP
                    {
                        if (m_GroupRowfmt == -1)
                            m_GroupRowfmt = CreateFormat(Color.Empty, 3);
                        m_XLS.SetCellFormat(m_RowCntr, i, m_GroupRowfmt);   // if GROUP
                    }
                }
            }
        }
        /// <summary>
        /// Starts from the workbook default format and changes one property: 1 sets a solid fill, 2
        /// sets the font color and 3 sets bold. Any other value adds the default unchanged. The
        /// method returns the new format index, and aColor is ignored for 3.
        /// </summary>
        private int CreateFormat(Color aColor, int DoWhat)
        { 
            TFlxFormat aFormat = m_XLS.GetDefaultFormat;
            switch (DoWhat)
            { 
                case 1:
                    aFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
                    aFormat.FillPattern.FgColor = aColor;
                    break;
                case 2:
                    aFormat.Font.Color = aColor;
                    break;
                case 3:
                    aFormat.Font.Style = FlexCel.Core.TFlxFontStyles.Bold;
                    break;
            }

            return m_XLS.AddFormat(aFormat);
        }
    }
}
