using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using bririzoDrawings;
using exnLib;
using exnMsrmnts2d;
using ILVSLib;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Frames = exnMsrmntsBaseUI;

namespace norriVel
{
    /// <summary>
    /// Tree action that gathers selected measurement rows with their work item context.
    /// </summary>
    public class WbsTreeAction : TreeAction
    {
        public WbsTreeAction(IProjectDomainExt proj, TreeList treeList): base(proj, treeList)
        {
        }
        /// <summary>
        /// Gets ist of selected wetasurement for the most specific case the selected nodes might be measurement nodes.
        /// Then selected nodes are nor only sheets nodes, but there may be cases selected huge number of sheets.
        /// In such cases runnign the operations may result in randomly accessing sheet in which case useing 
        /// remote measurements would be impossible. If we work only on selected measurements and group by
        /// sheets before work on on sheet measurement we improve performance and avoithuge randmo disc access
        /// </summary>
        /// <returns>List of selected measurements for given operation. The result is sorted by sheet</returns>
        public SelectedWBSMsrmnts SelectedWBSMsrmnts(SelectWBSMsrmntsParams prms)
        {
            // Null marks that no work item unit has been taken yet.
            SelectedWBSMsrmnts res = new SelectedWBSMsrmnts();
            res.WIUnit = null;
            // Only measurement rows are gathered, in selection order. Other selected nodes are
            // ignored.
            foreach (TreeListNode selectedNode in m_TreeList.Selection)
                if (exnLibUtils.IsMeasurementRow(ObjType(selectedNode, prms.NodeTypeClmn)))
                {
                    // Just one WI per all measurements
                    //----------------------------------------------------------------------------------------
                    if (res.WIUnit == null)
                        res.WIUnit = ilLIB.o2s(selectedNode.ParentNode.GetValue(prms.WPUnitClmn));
                    // Check if the units of work item differ
                    //----------------------------------------------------------------------------------------
                    if (prms.CheckUnits && 
                            String.Compare(res.WIUnit, ilLIB.o2s(selectedNode.ParentNode.GetValue(prms.WPUnitClmn)), true) != 0)
                        ilLIB.MessageExceptionRsrc("WorkItemsUnitsDiffer");
                    // The Guid constructor throws if the cell text is not a GUID.
                    Guid msrmntId = new Guid(selectedNode.GetValue(prms.MsrmntIdClmn).ToString());
                    Guid keyId = new Guid(selectedNode[m_TreeList.KeyFieldName].ToString());
                    res.Selected.Add(new WBSMsrmntActionInfo()
                    {
                        KeyId = keyId,
                        SheetId = new Guid(selectedNode.GetValue(prms.SheetIdClmn).ToString()),
                        WBSItemId = new Guid(selectedNode.GetValue(prms.MsrmntParentId).ToString()),
                        MsrmntId = msrmntId,
                        MsrmntDescr = selectedNode.GetValue(prms.DescrClmn).ToString(),
                        MsrmntType = Convert.ToInt32(selectedNode.GetValue(prms.MsrmntTypeClmn).ToString())
                    });
            }
            // With ClearMultiple, measurements picked under several work items are removed.
            if (prms.ClearMultiple)
                ClearInMultipleItems(res);
            return res;
        }
        /// <summary>
        /// Geet measurement that are selected , but are also selected in some other work items.
        /// These are found and cleared from selected mesurements , unique measurements are added to inMultipleN=WorkItems list
        /// </summary>
        private void ClearInMultipleItems(SelectedWBSMsrmnts items)
        {
            if (items.Selected == null || items.Selected.Count == 0)
                return;

            // The scan restarts after each removal, because Selected cannot change during a
            // foreach.
            while (true)
            {
                bool foundMultuple = false;
                Guid curId = Guid.Empty;
                foreach(WBSMsrmntActionInfo item in items.Selected)
                {
                    curId = item.MsrmntId;
                    if (items.Selected.FindAll(delegate(WBSMsrmntActionInfo msrmnt) { return msrmnt.MsrmntId == curId; }).Count > 1)
                    { 
                        items.InMultipleWorkItems.Add(curId);
                        foundMultuple = true;
                        break;
                    }
                }
                if (!foundMultuple)
                    break;
                items.Selected.RemoveAll(delegate(WBSMsrmntActionInfo msrmnt) { return msrmnt.MsrmntId == curId; });
            }
        }
        /// <summary>
        /// KeyId and WBSItemId are dropped, and only sheet, id, description and type are kept.
        /// </summary>
        public List<MsrmntActionInfo> ConvertList(List<WBSMsrmntActionInfo> msrmntsWbs)
        {
            List<MsrmntActionInfo> res = new List<MsrmntActionInfo>();
            foreach (var item in msrmntsWbs)
                res.Add( new MsrmntActionInfo() { SheetId = item.SheetId, MsrmntDescr = item.MsrmntDescr, MsrmntId = item.MsrmntId, MsrmntType = item.MsrmntType });
            return res;
        }
    }
}
