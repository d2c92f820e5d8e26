/*
 * Declares a tree action that adds nothing beyond its base constructor.
 */
using System.Windows.Forms;
using VectorDraw.Professional.vdObjects;
using HostServices;
using exnLib;
using DevExpress.XtraTreeList;

namespace norriVel
{
    public class WbsEditMsrmnts : WbsTreeAction
    {
        public WbsEditMsrmnts(IProjectDomainExt proj, TreeList treeList) : base(proj, treeList) { }
    }
}
