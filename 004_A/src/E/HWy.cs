namespace E {
    /// <summary>
    /// Key under which the node faces of an edge are stored.
    /// </summary>
    internal static class HWy {
        /// <summary> Name of zaldaNia.jalsaTro.Layout.orthogonal.general.NodeSplitter.NodeFaces Property of an Edge. </summary>
        public static readonly string n = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
    }
}
