namespace m {
    
    
    /// <summary>
    ///  Container for registry keys to be added to a <code>LayoutGraph</code>
    ///  when applying the
    ///  <code>GraphBasedSequenceLayouter</code>
    /// </summary>
    internal class eWR {
        
        /// <summary>
        ///  use this data key if the points of the sequence may be identified by
        ///  integer numbers. The associated datum must be <code>telriVanBasedSequenceLayouter.Id2NodeDataProvider</code>
        /// </summary>
        internal static readonly object y = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
        
        /// <summary>
        ///  Use this data key by giving implementations of the <code>HeadTailDataProvider</code>
        ///  interface
        /// </summary>
        internal static readonly object w = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
        
        internal eWR() {
        }
    }
}
