/*
 * Layout stage that numbers nodes into components along the group hierarchy read from the grouping
 * field.
 */
namespace Algorithms.Internal
{
    public class GroupedComponentStage : LayoutStageBase
    {
        private GroupingInfo grouping;
        private ComponentOptions options;

        public GroupedComponentStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
        {
            options = new ComponentOptions();
        }

        public GroupedComponentStage()
        {
            options = new ComponentOptions();
        }

        public override bool CanLayout(LayoutGraph graph)
        {
            return base.CanLayout(graph);
        }

        /// <summary>
        /// Every node starts at -1, meaning unassigned. Each top-level group node, taken in sorted
        /// order, that has no group in- or out-edges gets its own number for its whole subtree. The
        /// top-level nodes still unassigned then share one last number together with their
        /// contents. A number is used up only when it labels at least one node. Example: an
        /// isolated group A, a group B with edges, and plain nodes x and y give 0 to A's subtree
        /// and 1 to B, its members, x and y, so the method returns 2.
        /// </summary>
        protected virtual int AssignComponents(LayoutGraph graph, INodeMap componentMap)
        {
            NodeList topLevelNodes = grouping.GetChildNodes(grouping.Root);
            topLevelNodes.Sort();
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                componentMap.SetInt(nodes.Node, -1);
            }
            int count = 0;
            for (NodeCursor nodes = topLevelNodes.Nodes(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                if (grouping.IsGroupNode(node)
                    && grouping.GetGroupInEdges(node).IsEmpty
                    && grouping.GetGroupOutEdges(node).IsEmpty)
                {
                    if (this.AssignComponent(graph, node, componentMap, count) > 0)
                    {
                        count++;
                    }
                }
            }
            if (this.AssignComponent(graph, null, componentMap, count) > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Labels every unassigned child of parent, and recursively the contents of child groups,
        /// with component, and returns how many nodes it labelled. Nodes already at 0 or above are
        /// skipped and not counted.
        /// </summary>
        internal virtual int AssignComponent(zaldaNia.jalsaTro.Algorithms.Graph graph, Node parent, INodeMap componentMap, int component)
        {
            int count = 0;
            for (NodeCursor nodes = grouping.GetChildren(parent).Nodes(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                if (componentMap.GetInt(node) >= 0)
                {
                    continue;
                }
                componentMap.SetInt(node, component);
                count++;
                if (grouping.IsGroupNode(node))
                {
                    count += this.AssignComponent(graph, node, componentMap, component);
                }
            }
            return count;
        }
    }
}
