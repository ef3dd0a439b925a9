/*
 * Visitor that appends every visited node to the given list and ignores the parent group;
 * GetNodesInGroup uses it.
 */
using zaldaNia.Algorithms;

internal partial class GroupHierarchy
{
    private sealed class NodeCollector : GroupHierarchy.IGroupVisitor
    {
        private readonly NodeList nodes;

        public NodeCollector(NodeList target)
        {
            nodes = target;
        }

        public void Visit(Node node, Node parentGroup)
        {
            nodes.Add(node);
        }
    }
}
