namespace A
{
    /// <summary>
    /// Keys of the data providers that describe the grouping structure.
    /// </summary>
    public static class GIC
    {
        /// <summary>
        /// The key to obtain a data provider that maps nodes to ids.
        /// Every node must have such an id, which is used to describe
        /// group structures.
        /// </summary>
        public static readonly object S = "y.layout.grouping.GroupingKeys.NODE_ID_DPKEY";
        /// <summary>
        /// The key to obtain a data provider that maps nodes to the id of their parent node.
        /// Top-level nodes have no parent node id.
        /// </summary>
        public static readonly object P = "y.layout.grouping.GroupingKeys.PARENT_NODE_ID_DPKEY";
        /// <summary>
        /// The key to obtain the boolean data provider that marks the group nodes.
        /// </summary>
        public static readonly object L = "y.layout.grouping.GroupingKeys.GROUP_DPKEY";
        /// <summary>
        /// The key to obtain the data provider that maps group nodes to their insets.
        /// </summary>
        public static readonly object T = "y.layout.grouping.GroupingKeys.GROUP_NODE_INSETS_DPKEY.";

        /// <summary> The key to obtain the data provider for minimum node bounds.
        /// </summary>
        public static readonly object R = "y.layout.grouping.GroupingKeys.MINIMUM_BOUNDS_DPKEY";
    }
}
