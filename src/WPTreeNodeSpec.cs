/*
 * Plain data record for a tree node: measurement node type and type codes, two GUIDs and a WP
 * flag.
 */
using System;

namespace norriVel
{
    public class WPTreeNodeSpec
    {
        public int msrmntNodeType { get; set; }
        public int msrmntType { get; set; }
        public Guid msrmntGID { get; set; }
        public Guid wpGID { get; set; }
        public bool IsWP { get; set; }

        public WPTreeNodeSpec()
        {
            msrmntNodeType = 0;
            // Defaults to -1, unlike the node type's 0.
            msrmntType = -1;
            msrmntGID = Guid.Empty;
            wpGID = Guid.Empty;
            IsWP = false;
        }
    }
}
