using System;

namespace A
{
	/// <summary>
	/// Layerer that adds the nodes marked by a data provider to an existing layering.
	/// The other components are layered separately and then merged.
	/// </summary>
	public class MIE : RNE
	{
		/// <summary> 
		/// Remaining cycle weight below which an edge counts as used up.
		/// </summary>
		private const double TINY_BEND = 0.001;

		private RNE singleLayerer;
		private LRE layeredMerger;

		/// <summary>
		/// Creates a new instance of this layerer.
		/// </summary>
		public MIE()
		{
			singleLayerer = new KAE(new VTE());
			layeredMerger = new TRE();
		}

		/// <summary>
		/// Reads the layerer and the merger from the given options.
		/// </summary>
		internal virtual void ApplyOptions(IVC options)
		{
			object obj = options.M("IncrementalLayerer.separateComponentsLayerer");
			if (obj is RNE)
			{
				OY = (RNE) obj;
			}
			obj = options.M("IncrementalLayerer.layeredComponentsMerger");
			if (obj is LRE)
			{
				GY = (LRE) obj;
			}
		}

		/// <summary>
		/// Assigns the layers.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="layers">The layers.</param>
		/// <param name="layeringInfo">The layering data.</param>
		public virtual void AZ(FZE graph, WVE layers, GVE layeringInfo)
		{
			// Without the marker provider, the method returns and the layers stay as they were.
			OBE incrementalMarker = graph.RE(DVE.QC);
			if (incrementalMarker == null)
			{
				return;
			}

			IES markedNodes = new IES(64);
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				if (incrementalMarker.M(node))
				{
					markedNodes.M(node);
				}
			}

			zaldaNia.jalsaTro.Algorithms.Graph layerGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			IEE componentMap = graph.XS();
			int componentCount = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, componentMap);
			int[] componentTarget = new int[componentCount];
			for (int i = 0; i < componentTarget.Length; i++)
			{
				componentTarget[i] = i;
			}
			KSE[] layerNodeOf = new KSE[graph.XE];
			XBE weights = layerGraph.BC();
			XBE minLengths = layerGraph.BC();
			IEE layerIndex = layerGraph.XS();
			KSE[] layerNodes = new KSE[layers.V()];
			// The component of the first node in layer 0 is treated as the fixed one. Every
			// component that owns a layered node is merged into it below.
			int fixedComponent = layers.V() > 0 ? componentMap.J(layers.R(0).Q.GS()) : -1;

			//one node per existing layer, chained in layer order
			UBE layerEdges = new UBE();
			for (int i = 0; i < layerNodes.Length; i++)
			{
				KSE layerNode = layerGraph.IE();
				layerNodes[i] = layerNode;
				int degreeSum = 0;
				for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					degreeSum += node.FE;
					layerNodeOf[node.U] = layerNode;
					// Layered nodes retarget their component to the fixed one; the loop below then
					// relabels all nodes of those components.
					componentTarget[componentMap.J(node)] = fixedComponent;
				}
				if (i > 0)
				{
					ABE edge = layerGraph.ZE(layerNodes[i - 1], layerNode);
					layerEdges.M((object)edge);
					// Consecutive layers have to stay at least one apart. The weight is the degree
					// sum of the lower layer, so dense layers resist being stretched.
					minLengths.G(edge, 1);
					weights.G(edge, degreeSum);
				}
			}

			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				if (componentTarget[componentMap.J(node)] == fixedComponent)
				{
					componentMap.G(node, fixedComponent);
				}
			}

			//one node per marked node of the layered component
			IES markedEdges = new IES(markedNodes.Count + 32);
			for (HG it = markedNodes.HE(); it.I; )
			{
				KSE node = (KSE)it.Z();
				if (componentMap.J(node) != fixedComponent)
				{
					continue;
				}
				KSE layerNode = layerGraph.IE();
				layerNodeOf[node.U] = layerNode;
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					// Edges for which BE holds are skipped, and so are neighbours that have no
					// layer node yet.
					if (edge.BE)
					{
						continue;
					}
					KSE other = layerNodeOf[edge.O.U];
					if (other == null)
					{
						continue;
					}
					// Parallel edges are merged into a single layer edge, and each one adds 1 to
					// its weight.
					ABE layerEdge = other.OE(layerNode);
					if (layerEdge != null)
					{
						weights.G(layerEdge, weights.J(layerEdge) + 1);
					}
					else
					{
						layerEdge = layerGraph.ZE(other, layerNode);
						markedEdges.M((object)layerEdge);
						weights.G(layerEdge, 1);
						minLengths.G(layerEdge, 1);
					}
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					if (edge.BE)
					{
						continue;
					}
					KSE other = layerNodeOf[edge.G.U];
					if (other == null)
					{
						continue;
					}
					ABE layerEdge = layerNode.OE(other);
					if (layerEdge != null)
					{
						weights.G(layerEdge, weights.J(layerEdge) + 1);
					}
					else
					{
						layerEdge = layerGraph.ZE(layerNode, other);
						markedEdges.M((object)layerEdge);
						weights.G(layerEdge, 1);
						minLengths.G(layerEdge, 1);
					}
				}
			}

			//edges between existing layers are expensive to reverse
			XBE costs = TJC.R();
			// The layer-chain cost exceeds the number of layer edges, so reversing any chain edge
			// costs more than reversing all marked edges.
			int layerEdgeCost = layerGraph.SS + 1;
			for (YBE ec = layerEdges.DS(); ec.O; ec.G())
			{
				costs.G(ec.PE, layerEdgeCost);
			}
			for (int i = 0; i < markedEdges.Count; i++)
			{
				ABE edge = (ABE)markedEdges.NS(i);
				costs.G(edge, 1);
			}

			XBE reversed = TJC.R();
			// Reversed marked edges are flipped for ranking and flipped back afterwards, so the
			// layerGraph keeps its edge directions.
			MIE.BreakCycles(layerGraph, reversed, costs);
			UBE reversedEdges = new UBE();
			for (HG it = markedEdges.HE(); it.I; )
			{
				ABE edge = (ABE)it.Z();
				if (reversed.M(edge))
				{
					layerGraph.UE(edge);
					reversedEdges.M((object)edge);
				}
			}
			OSE.S(layerGraph, layerIndex, (OBE)weights, (OBE)minLengths);
			for (YBE ec = reversedEdges.DS(); ec.O; ec.G())
			{
				layerGraph.UE(ec.PE);
			}

			int minLayer = int.MaxValue;
			for (REE nc = layerGraph.IS(); nc.O; nc.G())
			{
				minLayer = Math.Min(minLayer, layerIndex.J(nc.RE));
			}

			//insert empty layers where the new layering needs them
			for (int i = 0, layer = 0; i < layerNodes.Length; i++, layer++)
			{
				// The layer indices are shifted so that the lowest rank is 0. Empty layers are
				// inserted wherever the new ranks of existing layers have gaps.
				int targetLayer = layerIndex.J(layerNodes[i]) - minLayer;
				while (targetLayer > layer)
				{
					layers.K(ORE.S, layer);
					layer++;
				}
			}

			for (HG it = markedNodes.HE(); it.I; )
			{
				KSE node = (KSE)it.Z();
				if (componentMap.J(node) != fixedComponent)
				{
					continue;
				}
				KSE layerNode = layerNodeOf[node.U];
				// A marked node with no layer node is placed in layer 0, which is created if the
				// layering is empty.
				if (layerNode == null)
				{
					if (layers.V() == 0)
					{
						layers.K(ORE.S, 0);
					}
					layers.R(0).I(node);
				}
				else
				{
					int layer = layerIndex.J(layerNode) - minLayer;
					// New layers are appended until the target index exists.
					while (layer >= layers.V())
					{
						layers.K(ORE.S, layers.V());
					}
					layers.R(layer).I(node);
				}
			}

			//layer the other components separately and merge them
			VDC componentHider = new VDC(graph, componentMap);
			for (int i = 0; i < componentTarget.Length; i++)
			{
				int component = componentTarget[i];
				if (component == fixedComponent)
				{
					continue;
				}
				componentHider.Q((object)component);
				WVE componentLayers = layers.T();
				// Each component is layered on its own into a fresh layer set and then merged into
				// the main layers.
				singleLayerer.AZ(graph, componentLayers, layeringInfo);
				layeredMerger.P(graph, layeringInfo, componentLayers, layers);
			}
			componentHider.G();
			graph.EC(componentMap);
		}

		/// <summary>
		/// Marks the edges that have to be reversed to make the graph acyclic,
		/// preferring edges of small cost.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="reversed">Receives true for each edge to reverse.</param>
		/// <param name="costs">The cost of each edge.</param>
		private static void BreakCycles(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE reversed, OBE costs)
		{
			if (CEE.S(graph))
			{
				return;
			}
			KDC hider = new KDC(graph);
			XBE remaining = TJC.R();
			for (YBE ec = graph.ZS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				remaining.O(edge, costs.D(edge));
				reversed.U(edge, false);
				// Edges for which BE holds are hidden and marked reversed from the start.
				if (edge.BE)
				{
					hider.J(edge);
					reversed.U(edge, true);
				}
			}

			UBE removed = new UBE();
			UBE cycle;
			while (!(cycle = VBE.L(graph, true)).G)
			{
				double minCost = double.MaxValue;
				for (YBE ec = cycle.DS(); ec.O; ec.G())
				{
					double cost = remaining.D(ec.PE);
					if (cost < minCost)
					{
						minCost = cost;
					}
				}
				for (YBE ec = cycle.DS(); ec.O; ec.G())
				{
					ABE edge = ec.PE;
					// The cycle's cheapest remaining cost is subtracted from each edge on it;
					// edges that drop under TINY_BEND are removed, which is at least the minimum
					// edge of the cycle.
					double rest = remaining.D(edge) - minCost;
					remaining.O(edge, rest);
					if (rest < TINY_BEND)
					{
						hider.J(edge);
						removed.M((object)edge);
					}
				}
			}

			//restore removed edges, most expensive first, as long as no cycle arises
			removed.XE((System.Collections.IComparer)new DescendingCostComparer(costs));
			for (YBE ec = removed.DS(); ec.O; ec.G())
			{
				ABE edge = ec.PE;
				hider.O(edge);
				// Expensive edges are restored first. If an edge would close a cycle, it is hidden
				// again and marked reversed.
				if (!CEE.S(graph))
				{
					hider.J(edge);
					reversed.U(edge, true);
				}
			}
			hider.Q();
		}

		/// <summary>
		/// The layerer for the separate components.
		/// </summary>
		public virtual RNE OY
		{
			get { return singleLayerer; }
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				singleLayerer = value;
			}
		}

		/// <summary>
		/// The merger for the separately layered components.
		/// </summary>
		public virtual LRE GY
		{
			get { return layeredMerger; }
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				layeredMerger = value;
			}
		}

		/// <summary>
		/// Orders edges by descending cost.
		/// </summary>
		private sealed class DescendingCostComparer : System.Collections.IComparer
		{
			private readonly OBE costs;

			public DescendingCostComparer(OBE costs)
			{
				this.costs = costs;
			}

			public int Compare(object o1, object o2)
			{
				// Negating the costs makes the ascending compare give a descending order.
				return TLE.I(-costs.D(o1), -costs.D(o2));
			}
		}
	}
}
