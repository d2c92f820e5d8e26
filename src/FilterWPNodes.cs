/*
 * Wraps a caller-supplied NodeValid delegate as a DevExpress tree-list operation, so iterating
 * nodes invokes it on each one.
 */
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using System.Runtime.Remoting;

namespace norriVel
{
    public class FilterWPNodes : TreeListOperation
    {
        private NodeValid m_NodeValidFunc;

        public FilterWPNodes(NodeValid nodeValidFunc) : base()
        {
            m_NodeValidFunc = nodeValidFunc;
        }

        public override void Execute(TreeListNode node)
        {
            // Nothing is done with the delegate's outcome here beyond the call itself.
            m_NodeValidFunc.Invoke(node);
        }
    }
}
