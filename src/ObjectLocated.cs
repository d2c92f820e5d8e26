/*
 * Pairs a number and a VectorDraw object handle with an image and a flag marking whether to keep
 * it.
 */
using System.Drawing;
using VectorDraw.Professional.vdObjects;

namespace norriVel
{
    public class ObjectLocated
    {
        public ObjectLocated()
        {
            // New instances start out kept.
            Keep = true;
        }
        public int No { get; set; }

        public vdHandle Handle { get; set; }

        public Image ObjImage { get; set; }

        public bool Keep { get; set; }
    }
}
