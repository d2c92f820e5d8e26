using System;
using System.Collections.Generic;

namespace norriVel
{
    /// <summary>
    /// Holds the measurements gathered from the tree selection. WIUnit is the unit of the first
    /// selected measurement's work item, and stays null when no measurement is selected.
    /// </summary>
    public class SelectedWBSMsrmnts
    {
        public List<WBSMsrmntActionInfo> Selected { get; set; }
        public List<Guid> InMultipleWorkItems { get; set; }
        public string WIUnit { get; set; }

        public SelectedWBSMsrmnts()
        {
            Selected = new List<WBSMsrmntActionInfo>();
            InMultipleWorkItems = new List<Guid>();
        }
        /// <summary>
        /// Da li je zadati Work Item selektovan. Ako jeste desio se u kontektu nekog akcije.
        /// On znaci da je on ili direktno izabran ili je izabrana neka od njegovih merenja.
        /// IIF(WIInSelected(wiId = true, akcija se nece desiti u kontektu tog WI-a
        /// </summary>
        /// <param name="wiId">Work Item Id</param>
        /// <returns></returns>
        public bool WIInSelected(Guid wiId)
        {
            // True when any selected entry was picked under this work item. This is a linear scan
            // of Selected.
            return Selected.Find(delegate(WBSMsrmntActionInfo msrmn) { return msrmn.WBSItemId == wiId; } ) != null;
        }
    }
}
