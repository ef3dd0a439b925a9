using System;
using A.B;
using A.D;
using A.H;
using A.I;

namespace A
{
	/// <summary>
	/// The default implementation of the <see cref="JCR"/> graph type.
	/// </summary>
	public class TCR : JCR
	{
		/// <summary>
		/// This mapping implements the node map, i.e. the mapping from nodes to
		/// realizers.
		/// </summary>
		private KRR nodeRealizers;
		/// <summary>
		/// This mapping implements the edge map, i.e. the mapping from
		/// edges to realizers.
		/// </summary>
		private NXR edgeRealizers;
		/// <summary>
		/// This mapping represents a mapping from nodes to their labels.
		/// </summary>
		protected KRR K;
		/// <summary>
		/// This mapping represents a mapping from edges to their labels.
		/// </summary>
		protected NXR G;
		/// <summary>
		/// This map maps node labels to nodes.
		/// </summary>
		protected CTL F;
		/// <summary>
		/// This map maps edge labels to edges.
		/// </summary>
		protected CTL D;

		/// <summary>
		/// Creates an empty instance.
		/// </summary>
		public TCR() : base()
		{
			// Both label-to-owner maps start empty here. XU must keep them in step with K and G.
			F = new OOL();
			D = new OOL();
			nodeRealizers = XL();
			K = XL();
			edgeRealizers = RL();
			G = RL();
		}

		/// <summary>
		/// Creates an instance from an existing graph.
		/// </summary>
		public TCR(JCR graph) : this(graph, (ZY) graph.CA())
		{
		}

		/// <summary>
		/// Creates an instance from an existing graph
		/// using the given node enumerator.
		/// </summary>
		public TCR(JCR graph, ZY nodes) : base(graph, nodes)
		{
			F = new OOL();
			D = new OOL();
			nodeRealizers = XL();
			edgeRealizers = RL();
			K = XL();
			G = RL();
		}

		/// <summary>
		/// Creates an instance from an existing instance
		/// using the given node enumerator.
		/// </summary>
		public TCR(TCR graph, ZY nodes) : this((JCR) graph, nodes) {
		}

		/// <summary>
		/// Overwritten to preserve the concrete type of the realizers if this
		/// class is subclassed.
		/// </summary>
		protected override IXR.XXR TR() {
			return new BDR.PDR();
		}

		/// <summary>
		/// Returns the node realizer associated with the
		/// given node, creating one if none is set.
		/// </summary>
		public override JGR ZL(VAR node) {
			// Realizers are created on first access and then stored. Any read of a node's geometry
			// therefore adds an entry, and later calls return that same instance.
			JGR realizer = (JGR) nodeRealizers.O(node);
			if (realizer == null) {
				// AU supplies the realizer type, and subclasses override it to use their own.
				realizer = AU();
				nodeRealizers.D(node, realizer);
			}
			return realizer;
		}

		/// <summary>
		/// Associates the node realizer with the specified
		/// node.
		/// </summary>
		public virtual void NS(VAR node, JGR realizer) {
			// This replaces any realizer, including one that ZL created lazily. Geometry held by
			// the old realizer is not carried over.
			nodeRealizers.D(node, realizer);
		}

		/// <summary>
		/// Associates the edge realizer with the specified
		/// edge.
		/// </summary>
		public virtual void NS(OXR edge, SGR realizer) {
			edgeRealizers.D(edge, realizer);
		}

		/// <summary>
		/// Returns the edge realizer associated with the
		/// given edge, creating one if none is set.
		/// </summary>
		public override SGR ZL(OXR edge) {
			SGR realizer = (SGR) edgeRealizers.O(edge);
			if (realizer == null) {
				// Edge realizers follow the same rule: RU is called once, and its result is stored
				// and reused.
				realizer = RU();
				edgeRealizers.D(edge, realizer);
			}
			return realizer;
		}

		/// <summary>
		/// Returns the array of node labels for a given node.
		/// An empty array is stored if the node has no labels yet.
		/// </summary>
		public override IGR[] QL(VAR node) {
			IGR[] labels = (IGR[]) K.O(node);
			// The empty array is stored so that repeated calls return the same instance.
			if (labels == null) {
				labels = new IGR[0];
				K.D(node, labels);
			}
			return labels;
		}

		/// <summary>
		/// Sets the label for a given node.
		/// Note that this method will overwrite previous settings.
		/// </summary>
		public virtual void XU(VAR node, IGR label) {
			// The single label is wrapped in an array, and it replaces every previous label of the
			// node.
			IGR[] labels = new IGR[1];
			labels[0] = label;
			XU(node, labels);
		}

		/// <summary>
		/// Sets the array of node labels for a given node.
		/// Ownership of the labels in <paramref name="labels"/> will be taken by
		/// the receiver of this method, i.e. the labels will not be copied by this method.
		/// Note that this method will overwrite previous settings.
		/// </summary>
		public virtual void XU(VAR node, IGR[] labels) {
			// Old labels are unmapped before the new ones are mapped. A label that appears in both
			// arrays therefore stays linked to the node; the reverse order would drop it. A node
			// with no stored entry skips the unmapping.
			Object previous = K.O(node);
			if (previous is IGR[]) {
				IGR[] oldLabels = (IGR[]) previous;
				for (int i = 0; i < oldLabels.Length; ++i) {
					IGR oldLabel = oldLabels[i];
					F.F(oldLabel);
				}
			}
			// The array is stored, not copied. Changing its elements later does not update the
			// label-to-node map that YL reads.
			K.D(node, labels);
			for (int i = 0; i < labels.Length; ++i) {
				IGR label = labels[i];
				F.G(label, node);
			}
		}

		/// <summary>
		/// Sets the array of edge labels for a given edge.
		/// Ownership of the labels in <paramref name="labels"/> will be taken by
		/// the receiver of this method, i.e. the labels will not be copied by this method.
		/// Note that this method will overwrite previous settings.
		/// </summary>
		public virtual void XU(OXR edge, YGR[] labels) {
			// This uses the same unmap-then-map order as node labels, so a label kept across the
			// call stays linked to the edge.
			Object previous = G.O(edge);
			if (previous is YGR[]) {
				YGR[] oldLabels = (YGR[]) previous;
				for (int i = 0; i < oldLabels.Length; ++i) {
					YGR oldLabel = oldLabels[i];
					D.F(oldLabel);
				}
			}
			G.D(edge, labels);
			for (int i = 0; i < labels.Length; ++i) {
				YGR label = labels[i];
				D.G(label, edge);
			}
		}

		/// <summary>
		/// Returns the array of edge labels for a given edge.
		/// An empty array is stored if the edge has no labels yet.
		/// </summary>
		public override YGR[] QL(OXR edge) {
			YGR[] labels = (YGR[]) G.O(edge);
			if (labels == null) {
				labels = new YGR[0];
				G.D(edge, labels);
			}
			return labels;
		}

		/// <summary>
		/// Returns the node that is associated with a node label.
		/// </summary>
		/// <param name="label">the node label.</param>
		/// <returns>
		/// the node that is associated with the node label
		/// <paramref name="label"/>.
		/// </returns>
		public override VAR YL(IGR label) {
			// Only labels registered through XU resolve here.
			return (VAR) F.K(label);
		}

		/// <summary>
		/// Returns the edge that is associated with an edge label.
		/// </summary>
		/// <param name="label">the edge label.</param>
		/// <returns>
		/// the edge that is associated with the edge label
		/// <paramref name="label"/>.
		/// </returns>
		public override OXR YL(YGR label) {
			return (OXR) D.K(label);
		}

		/// <summary>
		/// Returns a new instance of the desired edge realizer type.
		/// Must be overwritten if this class is sub classed and an appropriate new edge
		/// realizer must be created.
		/// </summary>
		protected virtual SGR RU() {
			return new UGR();
		}

		/// <summary>
		/// Returns a new instance of the desired node realizer type.
		/// Should be overwritten if this class is subclassed and an appropriate new node
		/// realizer must be created.
		/// </summary>
		protected virtual JGR AU() {
			return new TGR();
		}
	}
}
