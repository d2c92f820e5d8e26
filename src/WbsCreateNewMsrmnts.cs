using System;
using System.Collections.Generic;
using exnLib;
using bririzoDrawings;
using exnMsrmnts2d;
using static bririzoDrawings.SheetsOperations;
using DevExpress.XtraTreeList;
using exnMsrmntsBase;
using ILStandardLIB;
using System.Data;
using HostServices;

namespace norriVel
{
    /// <summary>
    /// Copies measurements to another work item, keeping each link's formula, value and unit
    /// conversion.
    /// </summary>
    public class WbsCreateNewMsrmnts : WbsTreeAction
    {
        public WbsCreateNewMsrmnts(IProjectDomainExt proj, TreeList treeList) : base(proj, treeList) { ; }
        /// <summary>
        /// Creates a new measurement object based on the specified measurements and work item ID.
        /// </summary>
        /// <param name="msrmnts">A list of measurements to create a new measurement object from.</param>
        /// <param name="workItemId">The ID of the work item associated with the new measurement object.</param>
        /// <returns>A list of error messages, if any, that occurred during the creation of new measurement objects.</returns>
        public List<string> DoExecute(List<WBSMsrmntActionInfo> msrmnts, Guid workItemId)
        {
            // One message per failed measurement. A failure does not stop the remaining items.
            List<string> errRes = new List<string>();

            SheetsOperations so = null;
            try
            {
                // All affected sheets are loaded once, and the finally block unlocks them even if
                // an exception is thrown.
                so = LoadSheets(ConvertList(msrmnts));
                List<Guid> successfullModifiedMsrmnts = new List<Guid>();
                foreach (var item in msrmnts)
                {
                    SheetOperationRes sheetRes = so.GetEditableSheet(item.SheetId);

                    if (sheetRes.SheetOpRes == SheetOpRes.NoError)
                    {
                        string itemErr = null;

                        // Types of 100 and above are not copied here, but with no error message
                        // they are still counted as successful.
                        if (item.MsrmntType < 100)
                            itemErr = NewMsrmnt2d(item, workItemId, sheetRes.Document);

                        if (String.IsNullOrEmpty(itemErr))
                            successfullModifiedMsrmnts.Add(item.MsrmntId);
                        else
                            errRes.Add(itemErr + " (" + item.MsrmntDescr +")");
                    }
                    else
                        errRes.Add(sheetRes.GetSheetOpResMsg() + "(" + item.MsrmntDescr + ")");
                }
            }
            finally
            {
                if (so != null)
                    so.UnlockSheets();
            }
            return errRes;
        }
        /// <summary>
        /// Creates a new measurement object for a measurement on a sheet.
        /// </summary>
        /// <param name="item">The information about the measurement to be duplicated.</param>
        /// <param name="workItemId">The ID of the work item to associate with the new measurement object.</param>
        /// <param name="doc">The document that contains the measurement object.</param>
        /// <returns>Error message if an error occurred during the measurement object creation, or null if successful.</returns>
        private string NewMsrmnt2d(WBSMsrmntActionInfo item, Guid workItemId, VectorDraw.Professional.vdObjects.vdDocument doc)
        {
            // Types above 0 need the sheet document, while type 0 or less loads without one.
            if (item.MsrmntType > 0 && doc == null)
                return ilStandardLIB.RsrcMngr.GetStrRsrc("SheetNotFound");
            bool AddLayer = item.MsrmntType > 0;
            Msrmnt2d msrmntDup = MsrmntBase.LoadMeasurement(m_Proj.OperationId, m_Proj, item.MsrmntId, MsrmntClassType.Measurement2d, AddLayer ? doc : null) as Msrmnt2d;
            DataRow[] rows = msrmntDup.TblMeasurementWPs.Select(String.Format("WPGID = '{0}'", item.WBSItemId));
            // The source must be linked exactly once to the work item it was selected under.
            if (rows.Length != 1)
                return ilStandardLIB.RsrcMngr.GetStrRsrc("MeasurementWorkItemNotFound");

            // The copy stays on the same sheet. Without a layer, the "_1" suffix tells its
            // description apart from the source's.
            Msrmnt2d msrmnt = msrmntDup.Duplicate(new MsrmntDuplicateInfo() { ParentId = item.SheetId, AddLayer = AddLayer }) as Msrmnt2d;
            if (!AddLayer)
                msrmnt.MSRMNTDescr = msrmnt.MSRMNTDescr + "_1";
            // The copy drops all inherited links and gets one link to the target, with formula,
            // value and conversion taken from the source link.
            msrmnt.TblMeasurementWPs.Clear();
            DataRow newRow = msrmnt.TblMeasurementWPs.NewRow();

            newRow[MsrmntWPFields.ProjGID.ToString()] = msrmnt.MSRMNTProjGID;
            newRow[MsrmntWPFields.MSRMNTGID.ToString()] = msrmnt.MSRMNTGID;
            newRow[MsrmntWPFields.WPGID.ToString()] = workItemId;
            newRow[MsrmntWPFields.Func.ToString()] = rows[0][MsrmntWPFields.Func.ToString()];
            newRow[MsrmntWPFields.Value.ToString()] = rows[0][MsrmntWPFields.Value.ToString()];
            newRow[MsrmntWPFields.ConvertToWPUnit.ToString()] = rows[0][MsrmntWPFields.ConvertToWPUnit.ToString()];
            msrmnt.TblMeasurementWPs.Rows.Add(newRow);

            // Instance links are rebuilt. The value comes from the instance's MIValue, and Params
            // and Func are copied only when exactly one source link exists, otherwise they are
            // empty.
            msrmnt.TblMeasurementInstancesWPs.Clear();
            foreach (DataRow msrmntInstance in msrmnt.TblMeasurementInstances.Rows)
            {
                // Fields of deleted rows cannot be read, so those rows are skipped.
                if (msrmntInstance.RowState == DataRowState.Deleted)
                    continue;
                int instanceId = Convert.ToInt32(msrmntInstance[MsrmntInstncFields.InstanceId.ToString()].ToString());
                rows = msrmntDup.TblMeasurementInstancesWPs.Select(String.Format("(InstanceId = {0}) and (WPGID = '{1}')", instanceId, item.WBSItemId));

                newRow = msrmnt.TblMeasurementInstancesWPs.NewRow();
                newRow[MsrmntWPFields.ProjGID.ToString()] = msrmnt.MSRMNTProjGID;
                newRow[MsrmntWPFields.MSRMNTGID.ToString()] = msrmnt.MSRMNTGID;
                newRow[MsrmntInstncFields.InstanceId.ToString()] = msrmntInstance[MsrmntInstncFields.InstanceId.ToString()];
                newRow[MsrmntWPFields.WPGID.ToString()] = workItemId;
                newRow[MsrmntWPFields.Value.ToString()] = msrmntInstance[MsrmntInstncFields.MIValue.ToString()];
                newRow[MsrmntWPFields.Params.ToString()] = (rows.Length == 1) ? rows[0][MsrmntWPFields.Params.ToString()] : string.Empty;
                newRow[MsrmntWPFields.Func.ToString()] = (rows.Length == 1) ? rows[0][MsrmntWPFields.Func.ToString()] : string.Empty;

                msrmnt.TblMeasurementInstancesWPs.Rows.Add(newRow);
            }
            // The measurement document is saved as well, since the copy adds new objects.
            msrmnt.Save(new MsrmntSaveParams() { NotifyAfterSave = true, SaveMeasurementDoc = true });
            return null;
        }
    }
}
