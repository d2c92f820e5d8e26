using System;
using exnMsrmnts2d;
using ILStandardLIB;
using exnLib;

namespace norriVel
{
    public class WBSMsrmntActionInfo :MsrmntActionInfo
    {
        /// <summary>
        /// If may return Guid.Empty. In this cased the measurement is a member of WP
        /// </summary>
        public Guid KeyId { get; set; }
        /// <summary>
        /// Id of the work item the measurement was selected under.
        /// </summary>
        public Guid WBSItemId { get; set; }

        public WBSMsrmntActionInfo()
        { ; }
    }
}
