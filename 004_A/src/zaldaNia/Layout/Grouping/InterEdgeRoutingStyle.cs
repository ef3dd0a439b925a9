namespace zaldaNia.Layout.Grouping
{
    /// <summary>
    /// How <see cref="FixGroupLayoutStage"/> lays out the edges it had to reattach because one end
    /// lies inside a fixed group node.
    /// </summary>
    public enum InterEdgeRoutingStyle : sbyte
    {
        /// <summary>
        /// The reattached edges keep their paths; only the ends at non-strong port constraints are
        /// moved back to the node centres.
        /// </summary>
        ReRoute = 0,

        /// <summary>
        /// The reattached edges are routed by the stage's inter-edge router.
        /// </summary>
        Auto = 1,

        /// <summary>
        /// The reattached edges lose their bends and run straight between their ends.
        /// </summary>
        ReDrawFromScratch = 2
    }
}
