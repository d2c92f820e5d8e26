/*
 * Declares a callback that receives a single tree list node.
 */
using DevExpress.XtraTreeList.Nodes;

namespace norriVel
{
    public delegate void NodeValid(TreeListNode node);
}
