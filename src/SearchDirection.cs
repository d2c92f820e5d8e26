/*
 * Pairs an image with a flag for searching in direction.
 */
using System.Drawing;

namespace norriVel
{
    public class SearchDirection
    {
        public Image SearchImage { get; set; }

        public bool SearchInDirection { get; set; }
    }
}
