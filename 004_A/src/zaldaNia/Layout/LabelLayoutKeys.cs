using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Data provider keys that connect label layout data between the translator and label-aware
	/// layout algorithms.
	/// </summary>
	public static class LabelLayoutKeys
	{
		/// <summary>
		/// The edge data provider key to access layout information for the edge labels.
		/// </summary>
		/// <remarks>
		/// Layout data consists of an array of <see cref="LabelLayoutData"/> instances for each edge.
		/// The set of edges for which this data is available is implementation-dependent.
		/// If data is available for a certain edge, the array contains exactly one <see cref="LabelLayoutData"/>
		/// instance per edge label at the edge, possibly <code>null</code>.
		/// </remarks>
        public static readonly EdgeDpKey<LabelLayoutData[]> EdgeLabelLayoutDpKey = new EdgeDpKey<LabelLayoutData[]>(typeof(LabelLayoutKeys), "EdgeLabelLayoutDpKey");

        /// <summary>
        /// The node data provider key to access layout information for the node labels.
        /// </summary>
        /// <remarks>
        /// Layout data consists of an array of <see cref="LabelLayoutData"/> instances for each node.
        /// The set of nodes for which this data is available is implementation-dependent.
        /// If data is available for a certain node, the array contains exactly one <see cref="LabelLayoutData"/>
        /// instance per node label at the node, possibly <code>null</code>.
        /// </remarks>
        public static readonly NodeDpKey<LabelLayoutData[]> NodeLabelLayoutDpKey = new NodeDpKey<LabelLayoutData[]>(typeof(LabelLayoutKeys), "NodeLabelLayoutDpKey");

        /// <summary>
        /// The label data provider key to mark labels that are to be ignored.
        /// </summary>
        /// <remarks>
        /// This key is to be used in conjunction with the other label keys <see cref="NodeLabelLayoutDpKey"/> and <see cref="EdgeLabelLayoutDpKey"/>.
        /// It marks those labels, which should be ignored and therefore not filled with <see cref="LabelLayoutData"/> instances
        /// by the <see cref="LabelLayoutTranslator"/>.
        /// </remarks>
        public static readonly ILabelLayoutDpKey<bool> IgnoredLabelsDpKey = new ILabelLayoutDpKey<bool>(typeof(LabelLayoutKeys), "IgnoredLabelsDpKey");
	}
}
