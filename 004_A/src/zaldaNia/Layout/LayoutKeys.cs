using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
    /// <summary>
    /// Provides keys to be used with the 
    /// <see cref="INodeMap"/> and <see cref="IEdgeMap"/> interfaces. 
    /// </summary>
    public static class LayoutKeys
    {
        /// <summary>
        /// Node data provider key to access object ids. 
        /// </summary>
        /// <remarks>
        /// This key can be used to determine the corresponding ids for
        /// <see cref="zaldaNia.Algorithms.Node"/> instances of the <see cref="LayoutGraph"/>.
        /// </remarks>
        public static readonly NodeDpKey<object> NodeIdDpKey = new NodeDpKey<object>(typeof(LayoutKeys), "NodeIdDpKey");

        /// <summary>
        /// Edge data provider key to access object ids. 
        /// </summary>
        /// <remarks>
        /// This key can be used to determine the corresponding ids for
        /// <see cref="zaldaNia.Algorithms.Edge"/> instances of the <see cref="LayoutGraph"/>.
        /// </remarks>
        public static readonly EdgeDpKey<object> EdgeIdDpKey = new EdgeDpKey<object>(typeof(LayoutKeys), "EdgeIdDpKey");
        
        /// <summary>
        /// Node data provider key to mark affected node instances.
        /// </summary>
        public static readonly NodeDpKey<bool> AffectedNodesDpKey = new NodeDpKey<bool>(typeof(LayoutKeys), "AffectedNodesDpKey");

        /// <summary>
        /// Edge data provider key to mark affected edge instances.
        /// </summary>
        public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(LayoutKeys), "AffectedEdgesDpKey");
    }
}
