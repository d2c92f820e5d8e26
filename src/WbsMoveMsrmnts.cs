/*
 * Relinks selected measurements from their current work item to a target work item. DoExecute
 * loads and locks the sheets of all measurements at once, then handles each item: it obtains an
 * editable sheet and passes types below 100 to MoveMsrmnt2d. Each failure is collected as a
 * message with the measurement description appended. MoveMsrmnt2d reloads the measurement,
 * rewrites its work item link rows and saves it. Sheets are unlocked in finally even when an item
 * throws.
 */
using System;
using System.Collections.Generic;
using bririzoDrawings;
using HostServices;
using exnLib;
using DevExpress.XtraTreeList;
using exnMsrmntsBase;
using System.Data;
using ILStandardLIB;
using exnMsrmnts2d;
using static bririzoDrawings.SheetsOperations;

namespace norriVel
{
    public class WbsMoveMsrmnts : WbsTreeAction
    {
        public WbsMoveMsrmnts(IProjectDomainExt proj, TreeList treeList) : base(proj, treeList){ ; }

        /// <summary>
        /// Moves the specified measurements to the specified work item.
        /// </summary>
        /// <param name="msrmnts">The measurements to move.</param>
        /// <param name="workItemId">The ID of the work item to move the measurements to.</param>
        /// <returns>A list of error messages for any measurements that could not be moved.</returns>
        public List<string> DoExecute(List<WBSMsrmntActionInfo> msrmnts, Guid workItemId)
        {
            List<string> errRes = new List<string>();

            // The variable is declared outside try so finally can unlock whatever was loaded. If
            // LoadSheets throws, it stays null and nothing is unlocked.
            SheetsOperations so = null;
            try
            {
                so = LoadSheets(ConvertList(msrmnts));
                List<Guid> successfullModifiedMsrmnts = new List<Guid>();
                foreach (var item in msrmnts)
                {
                    SheetOperationRes sheetRes = so.GetEditableSheet(item.SheetId);

                    if (sheetRes.SheetOpRes == SheetOpRes.NoError)
                    {
                        string itemErr = null;

                        // Types 100 and above are not moved, but with itemErr still null they are
                        // counted as successful.
                        if (item.MsrmntType < 100)
                            itemErr = MoveMsrmnt2d(item, workItemId);

                        if (String.IsNullOrEmpty(itemErr))
                            successfullModifiedMsrmnts.Add(item.MsrmntId);
                        else
                            errRes.Add(itemErr + " (" + item.MsrmntDescr + ")");
                    }
                    else
                        errRes.Add(sheetRes.GetSheetOpResMsg() + " (" + item.MsrmntDescr + ")");
                }
            }
            finally
            {
                if (so != null)
                    so.UnlockSheets();
            }

            // An empty list means no item reported an error.
            return errRes;
        }

        /// <summary>
        /// Moves the specified measurement to a different work item
        /// </summary>
        /// <param name="item">The measurement to move</param>
        /// <param name="workItemId">The Id of the work item to move the measurement to</param>
        /// <returns>An error message if the operation fails, null otherwise</returns>
        private string MoveMsrmnt2d(WBSMsrmntActionInfo item, Guid workItemId)
        {
            Msrmnt2d msrmnt = MsrmntBase.LoadMeasurement(m_Proj.OperationId, m_Proj, item.MsrmntId, MsrmntClassType.Measurement2d) as Msrmnt2d;
            // Exactly one existing link to the target means the measurement is already there, so
            // it is refused to avoid a second link.
            DataRow[] rows = msrmnt.TblMeasurementWPs.Select(String.Format("WPGID = '{0}'", workItemId));
            if (rows.Length == 1)
                return ilStandardLIB.RsrcMngr.GetStrRsrc("MsrmntAlreadyInWotkItem");

            rows = msrmnt.TblMeasurementWPs.Select(String.Format("WPGID = '{0}'", item.WBSItemId));
            // Zero or several links to the source work item abort the move before any row is
            // changed.
            if (rows.Length != 1)
                return ilStandardLIB.RsrcMngr.GetStrRsrc("MeasurementWorkItemNotFound");
            // The link is moved in place, so its Func, Value and other columns are kept.
            rows[0]["WPGID"] = workItemId;
            foreach (DataRow msrmntInstance in msrmnt.TblMeasurementInstances.Rows)
            {
                if (msrmntInstance.RowState == DataRowState.Deleted)
                    continue;
                int instanceId = Convert.ToInt32(msrmntInstance[MsrmntInstncFields.InstanceId.ToString()].ToString());
                // Instance ids are read through ToString and Convert.ToInt32, so the stored value
                // only has to format as an integer.
                rows = msrmnt.TblMeasurementInstancesWPs.Select(String.Format("(InstanceId = {0}) and (WPGID = '{1}')", instanceId, item.WBSItemId));

                // Unless exactly one instance row links to the source, a new target row is built
                // from the instance's MIValue, with Params and Func left empty.
                if (rows.Length != 1)
                {
                    DataRow newRow = msrmnt.TblMeasurementInstancesWPs.NewRow();
                    newRow[MsrmntWPFields.ProjGID.ToString()] = msrmnt.MSRMNTProjGID;
                    newRow[MsrmntWPFields.MSRMNTGID.ToString()] = msrmnt.MSRMNTGID;
                    newRow[MsrmntInstncFields.InstanceId.ToString()] = msrmntInstance[MsrmntInstncFields.InstanceId.ToString()];
                    newRow[MsrmntWPFields.WPGID.ToString()] = workItemId;
                    newRow[MsrmntWPFields.Value.ToString()] = msrmntInstance[MsrmntInstncFields.MIValue.ToString()];
                    newRow[MsrmntWPFields.Params.ToString()] = string.Empty;
                    newRow[MsrmntWPFields.Func.ToString()] = string.Empty;

                    msrmnt.TblMeasurementInstancesWPs.Rows.Add(newRow);
                }
                else
                    rows[0]["WPGID"] = workItemId;
            }
            // Changes are persisted only here, so an early return leaves the loaded measurement
            // unsaved.
            msrmnt.Save(new MsrmntSaveParams() { NotifyAfterSave = true });
            return null;
        }
    }
}
