using DevExpress.XtraTreeList.Columns;
namespace norriVel
{
    /// <summary>
    /// Options for gathering selected measurements, adding the work item unit column and unit and
    /// duplicate checks.
    /// </summary>
    public class SelectWBSMsrmntsParams : exnMsrmnts2d.SelectMsrmntsParams
    {
        public TreeListColumn WPUnitClmn { get; set; }
        /// <summary>
        /// If true Measurements That are selected in multiple work items will be cleared from select return
        /// </summary>
        public bool ClearMultiple { get; set; }
        /// <summary>
        /// If true measurements are checked if the measurements are assigned to the same  units
        /// </summary>
        public bool CheckUnits { get; set; }

        public SelectWBSMsrmntsParams()
        { ; }
    }
}
