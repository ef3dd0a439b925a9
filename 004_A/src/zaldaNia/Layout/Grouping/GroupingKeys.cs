using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Grouping
{
    /// <summary>
    /// Registry for keys used to describe the grouping structure of graphs.
    /// </summary>
    public static class GroupingKeys
    {
        /// <summary>
        /// Registry key used to accociate id objects with nodes in nested/grouped graphs.
        /// </summary>
        public static readonly NodeDpKey<object> NodeIdDpKey = new NodeDpKey<object>(typeof(GroupingKeys), "NodeIdDpKey");

        /// <summary>
        /// Registry key used to associate the id objects that represent the group a node belongs to
        /// in nested/grouped graphs (usually this is the id of the group node - if inside a group node,
        /// accoringly the group id of the group node).
        /// </summary>
        public static readonly NodeDpKey<object> ParentNodeIdDpKey = new NodeDpKey<object>(typeof(GroupingKeys), "ParentNodeIdDpKey");

        /// <summary>
        /// Registry key used to identify group nodes.
        /// </summary>
        public static readonly NodeDpKey<bool> GroupDpKey = new NodeDpKey<bool>(typeof(GroupingKeys), "GroupDpKey");

        /// <summary>
        /// Registry key used to associate node insets with nodes that shall be shrinked to fit their
        /// bound graph.
        /// Shrinking means, that nodes are not drawn accoring to their actual node size,
        /// but to their actual node size minus these group node insets.
        /// </summary>
        public static readonly NodeDpKey<Insets> GroupNodeInsetsDpKey = new NodeDpKey<Insets>(typeof(GroupingKeys), "GroupNodeInsetsDpKey");

        /// <summary>
        /// Registry key used to associate minimum node size overrides with nodes that shall be expanded
        /// to fit their bound graph.
        /// </summary>
        public static readonly NodeDpKey<YDimension> MinimumNodeSizeDpKey = new NodeDpKey<YDimension>(typeof(GroupingKeys), "MinimumNodeSizeDpKey");
    }
    // Class: GroupingKeys
}
