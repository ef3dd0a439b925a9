/*
 * Assigns every node of a graph to a layer by building a starting layering and then moving nodes
 * between layers while the target layers stay below a size limit. A temporary root is added and
 * linked to each other node with no incoming edge, so later passes see one source; the root is
 * removed before returning. The single pass starts from another layerer or from a cost-driven
 * topological order, pulls nodes up toward their parents, pushes them down toward their children,
 * then closes empty layers. The iterative mode reduces the graph to tree edges to size subtrees
 * and repeats layering while the layer count keeps shrinking.
 */
using System;
using System.Collections;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	/// <summary>
	/// Layerer that places the nodes in topological order and then moves each node
	/// next to its neighbours as long as the target layers hold only few nodes.
	/// </summary>
	public class TWR : USR, ISR
	{
		/// <summary>
		/// Set through QD; when true, the single pass takes its starting layers from an MSR layerer
		/// instead of the cost-driven topological order.
		/// </summary>
		internal bool S;
		/// <summary>
		/// Chooses the route taken by the three-argument AC; the default is the single pass.
		/// </summary>
		private bool singlePass = true;
		/// <summary>
		/// Size limit read through ZD: a layer counted at this size or more stops a node from
		/// moving into it, but only when that node is bound to its parent or child.
		/// </summary>
		internal int fq = 5;

		public TWR()
		{
		}

		/// <summary>
		/// Specifies whether the layers are assigned in a single pass instead of
		/// repeated refinement.
		/// </summary>
		public virtual bool DD
		{
			get { return singlePass; }
			set { singlePass = value; }
		}

		/// <summary>
		/// The number of nodes a layer may hold before nodes that are bound to
		/// their neighbours stop moving into it.
		/// </summary>
		public virtual int ZD
		{
			get { return fq; }
			set { fq = value; }
		}

		/// <summary>
		/// Specifies whether the initial layering of the single pass is computed by
		/// another layerer instead of a topological order.
		/// </summary>
		public virtual bool QD
		{
			set { S = value; }
		}

		/// <summary>
		/// Phases run in a fixed order: hide the nodes the grouping support selects, add the root,
		/// build the starting layers, pull nodes up, push them down, remove the root, close gaps.
		/// The hider is called once more at the end, after all layer values are final.
		/// </summary>
		private int assignLayersSinglePass(JCR graph, KRR layers, YXR reversedEdges)
		{
			int layerCount = 0;
			// Nodes are handed to the hider before the root is added, so they get neither a root
			// edge nor a layer in the passes below.
			VDL hider = new VDL(graph);
			TVR grouping = (TVR) graph.IR("groupingSupport").O(graph);
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (grouping.VA(node))
				{
					hider.F(node);
				}
			}

			// Without this root, each node with no incoming edge would have no parent, and its
			// minimum layer would stay at -1.
			VAR root = graph.KR();
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (node != root && node.JR == 0)
				{
					graph.GR(root, node);
				}
			}

			if (this.S)
			{
				MSR layerer = new MSR();
				graph.MS(root, 0d, double.MinValue);
				layerCount = layerer.AC(graph, layers, reversedEdges);
			}
			else
			{
				assignTopologicalOrder((Graph) graph, layers, root);
				// The topological order gives each node its own layer, so the node count bounds
				// the layer indices and one extra slot is kept on top.
				layerCount = graph.XA + 1;
			}

			// Secondary sort key for the pull-up queue: among nodes on the same layer, the
			// comparer orders them by this count.
			KRR reachableCounts = UZL.R(new int[graph.XA]);
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				reachableCounts.P(node, URR.O(graph, new TAR(node), int.MaxValue).Count);
			}

			TAR queue = new TAR(graph.OA());
			queue.XA(new LayerThenWeightComparer(layers, reachableCounts));
			BXR groupKeys = graph.IR(TQR.S);
			BXR otherGroupKeys = graph.IR(TQR.U);
			// Each node is handled once, and layer occupancy is rebuilt from scratch for it
			// because earlier moves changed the layers.
			while (!queue.P)
			{
				VAR node = queue.XL();
				int layer = layers.F(node);
				// Occupancy per layer is the nodes on it, plus one for every edge passing through
				// it, plus one for every group whose internal edges span it.
				int[] layerSizes = new int[layerCount];
				for (IRR nc = graph.CA(); nc.Q; nc.P())
				{
					layerSizes[layers.F(nc.IR)]++;
				}
				for (PXR ec = graph.GA(); ec.Q; ec.P())
				{
					OXR edge = ec.UR;
					if (edge.Q == root)
					{
						continue;
					}
					// When both group key maps exist, an edge is skipped when its two keys are
					// equal, and also when both are null. Only edges whose keys differ count as
					// passing through.
					if (groupKeys != null && otherGroupKeys != null)
					{
						object groupKey = groupKeys.O(edge);
						if (groupKey == otherGroupKeys.O(edge) || groupKey != null && groupKey.Equals(otherGroupKeys.O(edge)))
						{
							continue;
						}
					}
					// Only layers strictly between the endpoints are counted: an edge from layer 2
					// to layer 5 adds one to layers 3 and 4, and an edge between adjacent layers
					// adds nothing.
					int first = Math.Min(layers.F(edge.Q), layers.F(edge.P)) + 1;
					int last = Math.Max(layers.F(edge.Q), layers.F(edge.P)) - 1;
					for (int i = first; i <= last; i++)
					{
						layerSizes[i]++;
					}
				}

				CTL groupRanges = new OOL();
				collectGroupRanges((Graph) graph, (BXR) layers, groupRanges);
				QE entries = groupRanges.H().YR();
				while (entries.J)
				{
					int[] range = (int[]) ((KOL) entries.T()).V;
					for (int i = range[0]; i <= range[1]; i++)
					{
						layerSizes[i]++;
					}
				}

				int limit = ZD;
				int minLayer = -1;
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					minLayer = Math.Max(layers.F(edge.Q), minLayer);
				}
				// The node climbs one layer at a time toward the lowest parent layer, stopping
				// just below it. For example, a node on layer 6 with parents on layers 2 and 3
				// tries layers 5 and 4.
				for (int candidate = layer - 1; candidate > minLayer; candidate--)
				{
					// The size limit applies only to bound nodes; a node that is not bound moves
					// into full layers as well. Breaking leaves the node on the last layer it
					// reached.
					if (layerSizes[candidate] >= limit && isBoundToParent(node, layers, root))
					{
						break;
					}
					layers.P(node, candidate);
				}
			}

			// The push-down runs with the root still present, so the root's edges still limit how
			// the nodes move.
			pushNodesDown((Graph) graph, layers, layerCount, root);
			graph.FR(root);
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				// Every remaining node drops one layer index after the root is removed;
				// removeEmptyLayers then renumbers whatever gaps remain.
				layers.P(node, layers.F(node) - 1);
			}

			// removeEmptyLayers returns the highest layer index, so the count returned is one more
			// than that.
			layerCount = removeEmptyLayers((Graph) graph, (BXR) layers, (EXR) layers);
			hider.O();
			return layerCount + 1;
		}

		// true if the node has a single parent that is the root or that has
		// another child on the same or a lower layer
		private bool isBoundToParent(VAR node, KRR layers, VAR root)
		{
			if (node.JR != 1)
			{
				return false;
			}
			VAR parent = node.KR.Q;
			if (parent == root)
			{
				return true;
			}
			// The node itself is among the parent's children that are counted, so a count above
			// one means a second child sits on the same or a lower layer.
			int layer = layers.F(node);
			int count = 0;
			for (OXR edge = parent.OR; edge != null; edge = edge.AR)
			{
				if (layers.F(edge.P) >= layer)
				{
					count++;
				}
			}
			return count > 1;
		}

		// true if the node has a single child that is the root or that has
		// another parent on the same or a higher layer
		private bool isBoundToChild(VAR node, KRR layers, VAR root)
		{
			if (node.TR != 1)
			{
				return false;
			}
			VAR child = node.OR.P;
			if (child == root)
			{
				return true;
			}
			// The node itself is among the child's counted parents, so count > 1 requires another
			// parent on the same or a higher layer.
			int layer = layers.F(node);
			int count = 0;
			for (OXR edge = child.KR; edge != null; edge = edge.LR)
			{
				if (layers.F(edge.Q) <= layer)
				{
					count++;
				}
			}
			return count > 1;
		}

		private void reduceToTree(JCR graph, VDL hider)
		{
			// Edge weights depend on group sizes: each outgoing edge of a node in a group of k
			// nodes gets weight 1/k, so a group of 4 gives 0.25. Edges of ungrouped nodes get no
			// weight entry.
			BXR groupKeys = graph.IR(TQR.S);
			YXR edgesToRemove = URR.L(graph);
			CTL groupSizes = new OOL();
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (groupKeys != null)
				{
					object groupKey = groupKeys.O(node);
					if (groupKey != null)
					{
						int? size = (int?) groupSizes.K(groupKey);
						if (!size.HasValue)
						{
							groupSizes.G(groupKey, 1);
						}
						else
						{
							groupSizes.G(groupKey, size.Value + 1);
						}
					}
				}
			}

			NXR weights = UZL.W();
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (groupKeys != null)
				{
					object groupKey = groupKeys.O(node);
					if (groupKey != null)
					{
						int? size = (int?) groupSizes.K(groupKey);
						for (PXR ec = node.QR(); ec.Q; ec.P())
						{
							OXR edge = ec.UR;
							if (!size.HasValue)
							{
								weights.Q(edge, 1d);
							}
							else
							{
								weights.Q(edge, 1d / size.Value);
							}
						}
					}
				}
			}

			YXR treeEdges = XLR.R(graph, weights);
			// These edges are deleted only after the tree edges were computed, so they still took
			// part in that computation.
			while (!edgesToRemove.P)
			{
				graph.DR(edgesToRemove.PA());
			}
			for (PXR ec = treeEdges.ZA(); ec.Q; ec.P())
			{
				// Tree edges whose D is null are dropped from the keep-list before the rest of the
				// edges are collected.
				if (ec.UR.D == null)
				{
					treeEdges.ZR(ec);
				}
			}
			// Every edge not kept as a tree edge goes to the hider, leaving only tree edges for
			// the subtree sizing that follows.
			YXR edgesToHide = new YXR(graph.GA());
			edgesToHide.GR(treeEdges);
			hider.F(edgesToHide);
		}

		// for each group, the range of layers spanned by the edges inside that group
		private void collectGroupRanges(Graph graph, BXR layers, CTL ranges)
		{
			BXR groupKeys = graph.IR(TQR.S);
			BXR otherGroupKeys = graph.IR(TQR.U);
			for (PXR ec = graph.GA(); ec.Q; ec.P())
			{
				OXR edge = ec.UR;
				// Only edges whose two group keys are non-null and equal add to a range.
				if (groupKeys == null || otherGroupKeys == null || otherGroupKeys.O(edge) == null || !otherGroupKeys.O(edge).Equals(groupKeys.O(edge)))
				{
					continue;
				}
				object groupKey = otherGroupKeys.O(edge);
				int[] range = (int[]) ranges.K(groupKey);
				if (range == null)
				{
					// The sentinels make the first edge set both bounds, since any real layer is
					// below MaxValue and above MinValue.
					range = new int[2];
					range[0] = int.MaxValue;
					range[1] = int.MinValue;
					ranges.G(groupKey, range);
				}
				// The range excludes endpoint layers. Edges 1→4 and 2→6 in one group give [2, 5].
				// A single edge 3→4 gives [4, 3], which the occupancy loops treat as empty.
				range[0] = Math.Min(range[0], layers.F(edge.Q) + 1);
				range[0] = Math.Min(range[0], layers.F(edge.P) + 1);
				range[1] = Math.Max(range[1], layers.F(edge.Q) - 1);
				range[1] = Math.Max(range[1], layers.F(edge.P) - 1);
			}
		}

		private static void calculateSubtreeSizes(Graph graph, KRR sizes)
		{
			VAR root = ULR.O(graph);
			calculateSubtreeSize(root, sizes);
		}

		private static int calculateSubtreeSize(VAR node, KRR sizes)
		{
			// A node's size is one plus its children's sizes: a leaf gets 1, and a node with two
			// leaf children gets 3. A node reachable along several paths is visited once per path.
			int size = 1;
			for (OXR edge = node.OR; edge != null; edge = edge.AR)
			{
				size += calculateSubtreeSize(edge.P, sizes);
			}
			sizes.P(node, size);
			return size;
		}

		/// <summary>
		/// The cost of placing the node next combines two counts. The first is the number of nodes
		/// newly marked below the node and its group siblings. The second is the number of nodes
		/// reached upward from those nodes and from all placed nodes. Upward walks cannot climb
		/// through nodes that are placed or below the node, and each ancestor found is blocked so
		/// it is counted at most once.
		/// </summary>
		internal virtual int YD(Graph graph, VAR node, bool[] placed)
		{
			int count = 0;
			bool[] descendants = new bool[graph.XA];
			TAR siblings = collectGroupSiblings(graph, node, placed);
			for (IRR nc = siblings.EA(); nc.Q; nc.P())
			{
				count += markDescendants(nc.IR, descendants);
			}
			// Placed nodes join the descendant set, so upward walks also start from them.
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR other = nc.IR;
				if (placed[other.Z])
				{
					descendants[other.Z] = true;
				}
			}

			bool[] blocked = new bool[graph.XA];
			for (int i = 0; i < descendants.Length; i++)
			{
				blocked[i] = placed[i] || descendants[i];
			}

			bool[] ancestors = new bool[graph.XA];
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR other = nc.IR;
				if (descendants[other.Z])
				{
					count += markAncestors(other, blocked, ancestors);
					for (int i = 0; i < ancestors.Length; i++)
					{
						blocked[i] = blocked[i] || ancestors[i];
					}
				}
			}
			return count;
		}

		// the node itself and the unplaced siblings that belong to the same group
		private TAR collectGroupSiblings(Graph graph, VAR node, bool[] placed)
		{
			TAR siblings = new TAR(node);
			BXR groupKeys = graph.IR(TQR.S);
			// Siblings are gathered only for a node with exactly one incoming edge. Keys are
			// compared with ==, which on object compares references, so two null keys match and
			// equal but distinct key objects do not.
			if (groupKeys != null && node.JR == 1)
			{
				OXR inEdge = node.KR;
				object groupKey = groupKeys.O(inEdge);
				VAR parent = inEdge.Q;
				for (OXR edge = parent.OR; edge != null; edge = edge.AR)
				{
					if (edge != inEdge && groupKeys.O(edge) == groupKey && !placed[edge.P.Z])
					{
						siblings.K(edge.P);
					}
				}
			}
			return siblings;
		}

		private int markDescendants(VAR node, bool[] marked)
		{
			// Only newly marked nodes are counted, so descendants shared by several siblings add
			// to the cost once.
			int count = 0;
			if (!marked[node.Z])
			{
				count++;
				marked[node.Z] = true;
			}
			for (OXR edge = node.OR; edge != null; edge = edge.AR)
			{
				VAR child = edge.P;
				if (!marked[child.Z])
				{
					count += markDescendants(child, marked);
				}
			}
			return count;
		}

		private int markAncestors(VAR node, bool[] blocked, bool[] marked)
		{
			int count = 0;
			// The start node is counted even when it is blocked; only parents are checked against
			// the blocked set.
			if (!marked[node.Z])
			{
				count++;
				marked[node.Z] = true;
			}
			for (OXR edge = node.KR; edge != null; edge = edge.LR)
			{
				VAR parent = edge.Q;
				if (!blocked[parent.Z] && !marked[parent.Z])
				{
					count += markAncestors(parent, blocked, marked);
				}
			}
			return count;
		}

		// topological order that always takes the source with the lowest cost next
		private void assignTopologicalOrder(Graph graph, KRR layers, VAR root)
		{
			int[] remainingInDegrees = new int[graph.RA];
			TAR candidates = new TAR();
			bool[] placed = new bool[graph.XA];
			int nextLayer = 0;
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				remainingInDegrees[node.Z] = node.JR;
				if (node.JR == 0)
				{
					candidates.K(node);
				}
			}

			// Every candidate is re-scored on each step, since its cost depends on the placed set.
			// Ties keep the earliest candidate because the test is strict.
			while (!candidates.P)
			{
				GRR best = null;
				int bestCost = int.MaxValue;
				for (GRR cell = candidates.WR; cell != null; cell = cell.U())
				{
					VAR candidate = (VAR) cell.M;
					int cost = YD(graph, candidate, placed);
					if (isAncestorOfPending(graph, candidate, placed, root))
					{
						// Subtracting the node count gives a candidate that leads to an unplaced
						// child of a placed node priority over ordinary candidates.
						cost -= graph.XA;
					}
					if (cost < bestCost)
					{
						bestCost = cost;
						best = cell;
					}
				}

				VAR next = (VAR) best.M;
				candidates.DR(best);
				for (OXR edge = next.OR; edge != null; edge = edge.AR)
				{
					// A child becomes a candidate once all its parents are placed; each placed
					// node takes the next free layer, so n nodes get layers 0 to n-1.
					if (--remainingInDegrees[edge.P.Z] == 0)
					{
						candidates.K(edge.P);
					}
				}
				placed[next.Z] = true;
				layers.P(next, nextLayer++);
			}
		}

		// true if the node is an unplaced ancestor of a node that already has a placed parent
		private bool isAncestorOfPending(Graph graph, VAR node, bool[] placed, VAR root)
		{
			for (PXR ec = graph.GA(); ec.Q; ec.P())
			{
				OXR edge = ec.UR;
				// Only edges from a placed non-root node to an unplaced node start a search. The
				// upward walk does not climb through placed nodes.
				if (edge.Q != root && placed[edge.Q.Z] && !placed[edge.P.Z])
				{
					bool[] ancestors = new bool[graph.XA];
					markAncestors(edge.P, placed, ancestors);
					if (ancestors[node.Z])
					{
						return true;
					}
				}
			}
			return false;
		}

		private void pushNodesDown(Graph graph, KRR layers, int layerCount, VAR root)
		{
			// The queue is sorted with the layer comparison reversed.
			TAR queue = new TAR(graph.OA());
			queue.XA(new DescendingLayerComparer(layers));
			BXR groupKeys = graph.IR(TQR.S);
			BXR otherGroupKeys = graph.IR(TQR.U);
			while (!queue.P)
			{
				VAR node = queue.XL();
				int layer = layers.F(node);
				int[] layerSizes = new int[layerCount];
				for (IRR nc = graph.CA(); nc.Q; nc.P())
				{
					layerSizes[layers.F(nc.IR)]++;
				}
				for (PXR ec = graph.GA(); ec.Q; ec.P())
				{
					OXR edge = ec.UR;
					if (edge.Q == root)
					{
						continue;
					}
					if (groupKeys != null && otherGroupKeys != null)
					{
						object groupKey = groupKeys.O(edge);
						if (groupKey == otherGroupKeys.O(edge) || groupKey != null && groupKey.Equals(otherGroupKeys.O(edge)))
						{
							continue;
						}
					}
					int first = Math.Min(layers.F(edge.Q), layers.F(edge.P)) + 1;
					int last = Math.Max(layers.F(edge.Q), layers.F(edge.P)) - 1;
					for (int i = first; i <= last; i++)
					{
						layerSizes[i]++;
					}
				}

				CTL groupRanges = new OOL();
				collectGroupRanges(graph, (BXR) layers, groupRanges);
				QE entries = groupRanges.H().YR();
				while (entries.J)
				{
					int[] range = (int[]) ((KOL) entries.T()).V;
					for (int i = range[0]; i <= range[1]; i++)
					{
						layerSizes[i]++;
					}
				}

				int limit = ZD;
				int maxLayer = int.MaxValue;
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					maxLayer = Math.Min(layers.F(edge.P), maxLayer);
				}
				// A node with no children keeps its layer.
				if (maxLayer >= int.MaxValue)
				{
					continue;
				}
				// The node descends toward its highest child, stopping one layer above it. For
				// example, a node on layer 2 with children on layers 5 and 7 tries layers 3 and 4.
				for (int candidate = layer + 1; candidate < maxLayer; candidate++)
				{
					if (layerSizes[candidate] >= limit && isBoundToChild(node, layers, root))
					{
						break;
					}
					layers.P(node, candidate);
				}
			}
		}

		private int removeEmptyLayers(Graph graph, BXR layers, EXR newLayers)
		{
			if (graph.SA)
			{
				return 0;
			}
			VAR[] nodes = graph.OA();
			// The gap logic needs the nodes in ascending layer order. Layers {2, 2, 5, 6} become
			// {0, 0, 1, 2}: the gap starts at 2, grows to 4 at layer 5, and the method returns 2.
			MWR.T((Array) nodes, MWR.W(layers));
			int lastLayer = layers.F(nodes[0]);
			int gap = lastLayer;
			for (int i = 0; i < nodes.Length; i++)
			{
				int layer = layers.F(nodes[i]);
				if (layer - lastLayer > 1)
				{
					gap += layer - lastLayer - 1;
				}
				newLayers.P(nodes[i], layer - gap);
				lastLayer = layer;
			}
			return lastLayer - gap;
		}

		public virtual int AC(JCR graph, KRR layers, YXR reversedEdges)
		{
			if (singlePass)
			{
				return assignLayersSinglePass(graph, layers, reversedEdges);
			}
			return assignLayersIteratively(graph, layers, reversedEdges);
		}

		private int assignLayersIteratively(JCR graph, KRR layers, YXR reversedEdges)
		{
			// The first pass builds layers from a fresh order, and each later pass refines the
			// current layers. Looping stops at the first pass that does not lower the count, and
			// that pass's count is returned.
			int previous = AC(graph, layers, reversedEdges, false);
			int current = AC(graph, layers, reversedEdges, true);
			while (previous > current)
			{
				previous = current;
				current = AC(graph, layers, reversedEdges, true);
			}
			return current;
		}

		public virtual int AC(JCR graph, KRR layers, YXR reversedEdges, bool refine)
		{
			int layerCount = 0;
			VDL hider = new VDL(graph);
			// Grouped nodes are hidden and the root is added exactly as in the single pass.
			TVR grouping = (TVR) graph.IR("groupingSupport").O(graph);
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (grouping.VA(node))
				{
					hider.F(node);
				}
			}

			VAR root = graph.KR();
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (node != root && node.JR == 0)
				{
					graph.GR(root, node);
				}
			}

			reduceToTree(graph, hider);
			KRR subtreeSizes = UZL.R(new int[graph.XA]);
			calculateSubtreeSizes((Graph) graph, subtreeSizes);
			// The subtree sizes are passed to the graph's ZA before the hider's G call, which
			// comes ahead of layering.
			graph.ZA((IComparer) null, MWR.L(subtreeSizes));
			hider.G();

			if (refine)
			{
				// The root goes to -1 and every node moves down one, so the root lands on layer 0.
				// Layers 0 to 3 become 1 to 4, and the count is 5.
				layers.P(root, -1);
				layerCount = 0;
				for (IRR nc = graph.CA(); nc.Q; nc.P())
				{
					layers.P(nc.IR, layers.F(nc.IR) + 1);
					layerCount = Math.Max(layerCount, layers.F(nc.IR));
				}
				layerCount++;
			}
			else
			{
				// Without refinement each node of the reversed order gets its own layer, so the
				// count equals the number of nodes.
				TAR order = KAR.L((Graph) graph);
				order.NR();
				for (IRR nc = order.EA(); nc.Q; nc.P())
				{
					layers.P(nc.IR, layerCount++);
				}
			}

			TAR queue = new TAR(graph.OA());
			queue.XA(new LayerThenSubtreeSizeComparer(layers, subtreeSizes));
			BXR groupKeys = graph.IR(TQR.S);
			BXR otherGroupKeys = graph.IR(TQR.U);
			while (!queue.P)
			{
				VAR node = queue.XL();
				int layer = layers.F(node);
				int[] layerSizes = new int[layerCount];
				for (IRR nc = graph.CA(); nc.Q; nc.P())
				{
					layerSizes[layers.F(nc.IR)]++;
				}
				for (PXR ec = graph.GA(); ec.Q; ec.P())
				{
					OXR edge = ec.UR;
					if (edge.Q == root)
					{
						continue;
					}
					if (groupKeys != null && otherGroupKeys != null)
					{
						object groupKey = groupKeys.O(edge);
						if (groupKey == otherGroupKeys.O(edge) || groupKey != null && groupKey.Equals(otherGroupKeys.O(edge)))
						{
							continue;
						}
					}
					int first = Math.Min(layers.F(edge.Q), layers.F(edge.P)) + 1;
					int last = Math.Max(layers.F(edge.Q), layers.F(edge.P)) - 1;
					for (int i = first; i <= last; i++)
					{
						layerSizes[i]++;
					}
				}

				CTL groupRanges = new OOL();
				collectGroupRanges((Graph) graph, (BXR) layers, groupRanges);
				QE entries = groupRanges.H().YR();
				while (entries.J)
				{
					int[] range = (int[]) ((KOL) entries.T()).V;
					for (int i = range[0]; i <= range[1]; i++)
					{
						layerSizes[i]++;
					}
				}

				int limit = ZD;
				int minLayer = -1;
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					minLayer = Math.Max(layers.F(edge.Q), minLayer);
				}
				// Same pull-up as the single pass, except that nodes on one layer are ordered by
				// subtree size.
				for (int candidate = layer - 1; candidate > minLayer; candidate--)
				{
					if (layerSizes[candidate] >= limit && isBoundToParent(node, layers, root))
					{
						break;
					}
					layers.P(node, candidate);
				}
			}

			// This mode has no push-down and no gap removal, so the count is simply the highest
			// layer after the shift, plus one.
			layerCount = 0;
			graph.FR(root);
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				layers.P(node, layers.F(node) - 1);
			}

			hider.O();
			for (IRR nc = graph.CA(); nc.Q; nc.P())
			{
				layerCount = Math.Max(layerCount, layers.F(nc.IR));
			}
			return layerCount + 1;
		}

		public virtual void VC(JCR graph, HTR layers, ETR layerer)
		{
			new VOR(this).VC(graph, layers, layerer);
		}

		private sealed class LayerThenWeightComparer : IComparer
		{
			private readonly KRR layers;
			private readonly KRR weights;

			public LayerThenWeightComparer(KRR layers, KRR weights)
			{
				this.layers = layers;
				this.weights = weights;
			}

			public int Compare(object o1, object o2)
			{
				// Layer decides the order; the weight is compared only when the layers are equal.
				int result = MWR.J(layers.F(o1), layers.F(o2));
				if (result == 0)
				{
					result = MWR.J(weights.F(o1), weights.F(o2));
				}
				return result;
			}
		}

		private sealed class DescendingLayerComparer : IComparer
		{
			private readonly KRR layers;

			public DescendingLayerComparer(KRR layers)
			{
				this.layers = layers;
			}

			public int Compare(object o1, object o2)
			{
				// Swapping the arguments reverses the layer comparison.
				return MWR.J(layers.F(o2), layers.F(o1));
			}
		}

		private sealed class LayerThenSubtreeSizeComparer : IComparer
		{
			private readonly KRR layers;
			private readonly KRR subtreeSizes;

			public LayerThenSubtreeSizeComparer(KRR layers, KRR subtreeSizes)
			{
				this.layers = layers;
				this.subtreeSizes = subtreeSizes;
			}

			public int Compare(object o1, object o2)
			{
				int result = MWR.J(layers.F(o1), layers.F(o2));
				if (result == 0)
				{
					result = MWR.J(subtreeSizes.F(o1), subtreeSizes.F(o2));
				}
				return result;
			}
		}
	}
}
