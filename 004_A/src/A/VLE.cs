using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Assigns layers to the nodes of a graph. Optionally the number of elements
	/// per layer is balanced by moving nodes into less crowded layers.
	/// </summary>
	public class VLE : PNE, RNE
	{
		/// <summary>
		/// The node layering should be calculated top down.
		/// </summary>
		internal bool L;
		
		/// <summary>
		/// The node layering should be calculated balanced.
		/// </summary>
		private bool balanceLayering = true;

		/// <summary>
		/// The number of elements a layer may hold before nodes stop being moved into it.
		/// </summary>
		internal int fq = 5;
		
		/// <summary>
		/// Instantiates this stage with default settings.
		/// </summary>
		public VLE()
		{
		}

		#region BalanceLayering option

		/// <summary>
		/// Gets/sets whether or not the assigned node layers should be equally distributed.
		/// </summary>
		public virtual bool DD
		{
			get
			{
				return this.balanceLayering;
			}
			set
			{
				balanceLayering = value;
			}
		}

		#endregion

		#region MaximumLayerLength option

		/// <summary>
		/// Gets/sets the number of elements a layer may hold before nodes stop being moved into it.
		/// This will be used to equally distribute the node layering.
		/// </summary>
		public virtual int JD
		{
			get
			{
				return fq;
			}
			set
			{
				fq = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets/sets whether or not the top down layering algorithm should be used.
		/// </summary>
		public virtual bool HD
		{
			set
			{
				this.L = value;
			}
		}

		/// <summary>
		/// Calculates a balanced layering.
		/// </summary>
		/// <param name="graph">the graph to work on</param>
		/// <param name="layers">the map that receives the layering</param>
		/// <param name="data">additional layering data</param>
		/// <returns>the number of layers</returns>
		private int AssignBalancedLayers(FZE graph, IEE layers, UBE data)
		{
			int max = 0;
			// Group nodes are hidden for the whole layering and are only restored at the end, so
			// they receive no layer of their own.
			KDC hider = new KDC(graph);
			VKE grouping = (VKE) graph.RE("groupingSupport").Q(graph);
			REE d = graph.IS();
			while (d.O)
			{
				KSE n = d.RE;
				if (grouping.RS(n))
				{
					hider.J(n);
				}
				d.G();
			}

			// A temporary root is linked to every node without predecessors, so each of those
			// nodes has exactly one incoming edge. It is removed again before the method returns.
			KSE root = graph.IE();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (node != root && node.FE == 0)
				{
					graph.ZE(root, node);
				}
				nodes.G();
			}

			if (this.L)
			{
				TNE topDown = new TNE();
				graph.RN(root, 0d, double.MinValue);
				max = topDown.PZ(graph, layers, data);
			}
			else
			{
				AssignTopologicalOrder(graph, layers, root);
				// A topological order gives every node its own layer, so the layer count is the
				// node count plus one.
				max = graph.XE + 1;
			}

			IEE reachCount = TJC.S(new int[graph.XE]);
			REE reachIter = graph.IS();
			while (reachIter.O)
			{
				KSE node = reachIter.RE;
				// The reach count breaks ties in the queue order. Among nodes in the same layer,
				// those reaching fewer nodes are handled first.
				reachCount.G(node, PEE.Q(graph, new VSE(node), int.MaxValue).Count);
				reachIter.G();
			}

			IComparer comp = new LayerReachComparer(layers, reachCount);
			VSE queue = new VSE(graph.VS());
			queue.XE(comp);
			OBE highLow = graph.RE(VHE.L);
			OBE similar = graph.RE(VHE.T);
			while (!queue.G)
			{
				KSE node = queue.XS();
				// The layer sizes are rebuilt for every node taken from the queue, because earlier
				// moves change the sizes.
				int layer = layers.J(node);
				int[] layerSizes = new int[max];
				REE sizeIter = graph.IS();
				while (sizeIter.O)
				{
					layerSizes[layers.J(sizeIter.RE)]++;
					sizeIter.G();
				}
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					// Edges that leave the temporary root do not occupy layers. Edges whose two
					// edge-group values are equal are skipped here because they are counted once
					// per group through the group intervals below. Each other edge adds one to
					// every layer strictly between its ends; an edge from layer 1 to layer 4
					// counts in layers 2 and 3.
					if (edge.O != root && !(highLow != null && similar != null && object.Equals(highLow.Q(edge), similar.Q(edge))))
					{
						int low = Math.Min(layers.J(edge.O), layers.J(edge.G)) + 1;
						int high = Math.Max(layers.J(edge.O), layers.J(edge.G)) - 1;
						for (int i = low; i <= high; i++)
						{
							layerSizes[i]++;
						}
					}
					edges.G();
				}
				IVC groupIntervals = new VAC();
				CollectGroupIntervals((zaldaNia.jalsaTro.Algorithms.Graph) graph, (OBE) layers, groupIntervals);
				HG entries = groupIntervals.W().HE();
				while (entries.I)
				{
					int[] interval = (int[]) ((AAC) entries.Z()).V;
					for (int i = interval[0]; i <= interval[1]; i++)
					{
						layerSizes[i]++;
					}
				}
				int maxLayerSize = JD;
				int minLayer = -1;
				ABE inEdge = node.IE;
				while (inEdge != null)
				{
					minLayer = Math.Max(layers.J(inEdge.O), minLayer);
					inEdge = inEdge.CE;
				}
				// The node moves up one layer at a time and never reaches the layer of its
				// lowest-placed predecessor, so edges keep pointing downwards. It stops early only
				// when the next layer is full and the node is bound to its parent; an unbound node
				// may still enter a crowded layer.
				for (int candidate = layer - 1; candidate > minLayer; candidate--)
				{
					if (layerSizes[candidate] >= maxLayerSize && IsBoundToParent(node, layers, root))
					{
						break;
					}
					layers.G(node, candidate);
				}
			}

			PushNodesDown((zaldaNia.jalsaTro.Algorithms.Graph) graph, layers, max, root);
			graph.QE(root);
			REE shift = graph.IS();
			while (shift.O)
			{
				KSE node = shift.RE;
				layers.G(node, layers.J(node) - 1);
				shift.G();
			}
			// The same map is passed both as the source and as the target, so each node's layer is
			// rewritten in place while the nodes are processed in ascending layer order.
			max = CompactLayers((zaldaNia.jalsaTro.Algorithms.Graph) graph, (OBE) layers, (GBE) layers);
			hider.Q();
			return max;
		}
		
		/// <summary>
		/// Stores the highest layer of the node and its direct successors.
		/// </summary>
		private void StoreMaxSuccessorLayer(IEE target, KSE node, OBE layers)
		{
			// Starting from the node's own layer means a node without successors stores its own
			// layer.
			int max_out = layers.J( node );

			ABE i = node.AE;
			while(i != null)
			{
				KSE opp = i.G;
				max_out = System.Math.Max(max_out, layers.J( opp ));
				i = i.SE;
			}
			
			target.G(node, max_out);
		}

		/// <summary>
		/// Checks whether node n has a single parent that is either <code>root</code>
		/// or has more than one child in the layer of n or below.
		/// </summary>
		private bool IsBoundToParent(KSE n, IEE d, KSE root)
		{
			if (n.FE == 1)
			{
				KSE layerLinker = n.IE.O;
				if (layerLinker == root)
				{
					// A node whose only parent is the temporary root is always treated as bound.
					return true;
				}
				else
				{
					int layer = d.J( n );
					int cnt = 0;
					ABE iter = layerLinker.AE;
					while (iter != null)
					{
						if (d.J(iter.G) >= layer)
						{
							cnt++;
						}
						iter = iter.SE;
					}
					// The node counts as bound when its parent has at least two children at or
					// below this node's layer.
					return cnt > 1;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks whether node n has a single child that is either <code>root</code>
		/// or has more than one parent in the layer of n or above.
		/// </summary>
		private bool IsBoundToChild(KSE n, IEE d, KSE root)
		{
			if (n.VE == 1)
			{
				KSE layerLinker = n.AE.G;
				if (layerLinker == root)
				{
					return true;
				}
				else
				{
					int layer = d.J( n );
					int cnt = 0;
					ABE iter = layerLinker.IE;
					while (iter != null)
					{
						if (d.J(iter.O) <= layer)
						{
							cnt++;
						}
						iter = iter.CE;
					}
					return cnt > 1;
				}
			}
			return false;
		}

		/// <summary>
		/// Hides all edges that are not part of a spanning tree. Edges of grouped
		/// nodes are weighted by the size of their group.
		/// </summary>
		private void HideNonTreeEdges(FZE graph, KDC hider)
		{
			OBE groups = graph.RE(VHE.L);
			UBE addedEdges = PEE.P(graph);
			IVC groupSizes = new VAC();

			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (groups != null)
				{
					object group = groups.Q(node);
					if (group != null)
					{
						// Each group is counted by the number of its nodes. The edges of a larger
						// group get a smaller weight, for example 1/4 for a group of four, which
						// presumably makes them favoured by the spanning tree.
						System.Nullable<int> size = (System.Nullable<int>) groupSizes.M(group);
						if (!size.HasValue)
						{
							groupSizes.D(group, 1);
						}
						else
						{
							groupSizes.D(group, MAC.P((IConvertible) size) + 1);
						}
					}
				}
				nodes.G();
			}

			XBE weights = TJC.R();
			REE weightIter = graph.IS();
			while (weightIter.O)
			{
				KSE node = weightIter.RE;
				if (groups != null)
				{
					object group = groups.Q(node);
					if (group != null)
					{
						System.Nullable<int> size = (System.Nullable<int>) groupSizes.M(group);
						YBE edges = node.JE();
						while (edges.O)
						{
							ABE edge = edges.PE;
							if (!size.HasValue)
							{
								weights.O(edge, 1d);
							}
							else
							{
								weights.O(edge, 1d / MAC.V((IConvertible) size));
							}
							edges.G();
						}
					}
				}
				weightIter.G();
			}

			UBE tree = BCE.S(graph, weights);
			// The edges that the spanning tree call added are removed again, and any tree edges
			// left without a graph are dropped, before the remaining edges are hidden.
			while (!addedEdges.G)
			{
				graph.ME(addedEdges.US());
			}
			YBE treeIter = tree.DS();
			while (treeIter.O)
			{
				ABE edge = treeIter.PE;
				if (edge.H == null)
				{
					tree.DE(treeIter);
				}
				treeIter.G();
			}
			// Every edge outside the tree is hidden, so the subtree sizes that follow see a
			// forest.
			UBE nonTreeEdges = new UBE(graph.ZS());
			nonTreeEdges.ZE(tree);
			hider.J(nonTreeEdges);
		}

		/// <summary>
		/// Collects for each group of similar edges the interval of layers spanned by them.
		/// </summary>
		private void CollectGroupIntervals(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE layers, IVC intervals)
		{
			OBE highLow = graph.RE(VHE.L);
			OBE similar = graph.RE(VHE.T);
			YBE fte = graph.ZS();
			while(fte.O)
			{
				ABE inEdge = fte.PE;
				if (highLow != null && similar != null && similar.Q(inEdge) != null && similar.Q(inEdge).Equals(highLow.Q(inEdge)))
				{
					object low = similar.Q(inEdge);

					int[] minHighLow = (int[]) intervals.M(low);
					if(minHighLow == null)
					{
						minHighLow = new int[]{int.MaxValue, int.MinValue};
						intervals.D(low, minHighLow);
					}
					// The interval covers the layers strictly between the ends of every edge in
					// the group. If all of a group's edges join adjacent layers, the start ends up
					// above the end and the interval adds nothing.
					minHighLow[0] = System.Math.Min(minHighLow[0], layers.J( inEdge.O )+1);
					minHighLow[0] = System.Math.Min(minHighLow[0], layers.J( inEdge.G )+1);
					minHighLow[1] = System.Math.Max(minHighLow[1], layers.J( inEdge.O )-1);
					minHighLow[1] = System.Math.Max(minHighLow[1], layers.J( inEdge.G )-1);
				}
				fte.G();
			}
		}

		private static void AssignSubtreeSizes(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE sizes)
		{
			KSE dfsTreeRoot = PCE.Q(graph);
			VLE.AssignSubtreeSize(dfsTreeRoot, sizes);
		}

		/// <summary>
		/// This returns the node count of the subtree rooted at o, including o itself, and records
		/// that count for every node on the way down.
		/// </summary>
		private static int AssignSubtreeSize(KSE o, IEE sizes)
		{
			int subtreeSize = 1;

			ABE n = o.AE;
			while(n != null)
			{
				KSE t = n.G;
				subtreeSize += VLE.AssignSubtreeSize(t, sizes);
				n = n.SE;
			}
			sizes.G(o, subtreeSize);
			return subtreeSize;
		}

		/// <summary>
		/// Counts the nodes that would become bound if the given node was placed next.
		/// </summary>
		internal virtual int UD(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node, bool[] placed)
		{
			int count = 0;
			bool[] reached = new bool[graph.XE];
			VSE siblings = CollectGroupSiblings(graph, node, placed);
			REE siblingIter = siblings.OS();
			while (siblingIter.O)
			{
				// The node and its unplaced group siblings, together with all of their
				// descendants, are marked as reached.
				count += MarkDescendants(siblingIter.RE, reached);
				siblingIter.G();
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE n = nodes.RE;
				if (placed[n.U])
				{
					reached[n.U] = true;
				}
				nodes.G();
			}
			bool[] blocked = new bool[graph.XE];
			for (int i = 0; i < reached.Length; i++)
			{
				blocked[i] = placed[i] || reached[i];
			}
			bool[] ancestors = new bool[graph.XE];
			REE reachedIter = graph.IS();
			while (reachedIter.O)
			{
				KSE n = reachedIter.RE;
				if (reached[n.U])
				{
					// Ancestors are collected without crossing placed nodes or nodes already
					// reached. The blocked set grows after each collection, so no node is counted
					// twice.
					count += MarkAncestors(n, blocked, ancestors);
					for (int i = 0; i < ancestors.Length; i++)
					{
						blocked[i] = blocked[i] || ancestors[i];
					}
				}
				reachedIter.G();
			}
			return count;
		}

		/// <summary>
		/// Returns the node together with the unplaced siblings that share its group.
		/// </summary>
		private VSE CollectGroupSiblings(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node, bool[] placed)
		{
			VSE siblings = new VSE(node);
			OBE groups = graph.RE(VHE.L);
			if (groups != null && node.FE == 1)
			{
				ABE inEdge = node.IE;
				object group = groups.Q(inEdge);
				KSE parent = inEdge.O;
				ABE edge = parent.AE;
				while (edge != null)
				{
					if (edge != inEdge && groups.Q(edge) == group && !placed[edge.G.U])
					{
						siblings.M((object) edge.G);
					}
					edge = edge.SE;
				}
			}
			return siblings;
		}

		private int MarkDescendants(KSE node, bool[] marked)
		{
			int count = 0;
			if (!marked[node.U])
			{
				count++;
				marked[node.U] = true;
			}
			ABE edge = node.AE;
			while (edge != null)
			{
				KSE child = edge.G;
				if (!marked[child.U])
				{
					count += MarkDescendants(child, marked);
				}
				edge = edge.SE;
			}
			return count;
		}

		private int MarkAncestors(KSE node, bool[] blocked, bool[] marked)
		{
			int count = 0;
			if (!marked[node.U])
			{
				count++;
				marked[node.U] = true;
			}
			ABE edge = node.IE;
			while (edge != null)
			{
				KSE parent = edge.O;
				if (!blocked[parent.U] && !marked[parent.U])
				{
					count += MarkAncestors(parent, blocked, marked);
				}
				edge = edge.CE;
			}
			return count;
		}

		/// <summary>
		/// Assigns a topological order, always choosing the ready node that binds the fewest other nodes.
		/// </summary>
		private void AssignTopologicalOrder(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE order, KSE root)
		{
			int[] inDegree = new int[graph.BS];
			VSE ready = new VSE();
			bool[] placed = new bool[graph.XE];
			int index = 0;
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				inDegree[node.U] = node.FE;
				if (inDegree[node.U] == 0)
				{
					ready.M((object) node);
				}
				nodes.G();
			}
			while (!ready.G)
			{
				QEE best = null;
				int bestValue = int.MaxValue;
				QEE cell = ready.LE;
				while (cell != null)
				{
					KSE candidate = (KSE) cell.K;
					int value = UD(graph, candidate, placed);
					// A candidate that lies above the current frontier has the node count
					// subtracted from its value. This ranks it ahead of every candidate that does
					// not.
					if (IsAncestorOfFrontier(graph, candidate, placed, root))
					{
						value -= graph.XE;
					}
					// The strict comparison keeps the first of several equal candidates.
					if (value < bestValue)
					{
						bestValue = value;
						best = cell;
					}
					cell = cell.T();
				}
				KSE next = (KSE) best.K;
				ready.ME(best);
				ABE edge = next.AE;
				while (edge != null)
				{
					// A successor becomes ready once its last predecessor has been placed.
					if (--inDegree[edge.G.U] == 0)
					{
						ready.M((object) edge.G);
					}
					edge = edge.SE;
				}
				placed[next.U] = true;
				order.G(next, index++);
			}
		}

		/// <summary>
		/// Checks whether the node is an unplaced ancestor of the target of an edge
		/// leaving the placed nodes.
		/// </summary>
		private bool IsAncestorOfFrontier(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node, bool[] placed, KSE root)
		{
			YBE downEdges = graph.ZS();
			while (downEdges.O)
			{
				ABE outEdge = downEdges.PE;
				if (outEdge.O != root && placed[outEdge.O.U] && !placed[outEdge.G.U])
				{
					KSE to = outEdge.G;
					bool[] subTreeMap = new bool[graph.XE];
					// The marking climbs from the frontier target and stops at placed nodes, so
					// only unplaced ancestors get marked.
					this.MarkAncestors(to, placed, subTreeMap);
					if (subTreeMap[node.U])
					{
						return true;
					}
				}
				downEdges.G();
			}
			return false;
		}

		/// <summary>
		/// Moves nodes towards their successors as long as the target layers are not crowded.
		/// </summary>
		private void PushNodesDown(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE layers, int layerCount, KSE root)
		{
			// Nodes are handled from the deepest layer upwards, so lower nodes move first and make
			// room for the nodes above them.
			IComparer comp = new DescendingValueComparer(layers);
			VSE queue = new VSE(graph.VS());
			queue.XE(comp);
			OBE highLow = graph.RE(VHE.L);
			OBE similar = graph.RE(VHE.T);
			while (!queue.G)
			{
				KSE node = queue.XS();
				int layer = layers.J(node);
				int[] layerSizes = new int[layerCount];
				REE sizeIter = graph.IS();
				while (sizeIter.O)
				{
					layerSizes[layers.J(sizeIter.RE)]++;
					sizeIter.G();
				}
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (edge.O != root && !(highLow != null && similar != null && object.Equals(highLow.Q(edge), similar.Q(edge))))
					{
						int low = Math.Min(layers.J(edge.O), layers.J(edge.G)) + 1;
						int high = Math.Max(layers.J(edge.O), layers.J(edge.G)) - 1;
						for (int i = low; i <= high; i++)
						{
							layerSizes[i]++;
						}
					}
					edges.G();
				}
				IVC groupIntervals = new VAC();
				CollectGroupIntervals(graph, (OBE) layers, groupIntervals);
				HG entries = groupIntervals.W().HE();
				while (entries.I)
				{
					int[] interval = (int[]) ((AAC) entries.Z()).V;
					for (int i = interval[0]; i <= interval[1]; i++)
					{
						layerSizes[i]++;
					}
				}
				int maxLayerSize = JD;
				int maxLayer = int.MaxValue;
				ABE outEdge = node.AE;
				while (outEdge != null)
				{
					maxLayer = Math.Min(layers.J(outEdge.G), maxLayer);
					outEdge = outEdge.SE;
				}
				// A node without successors has no lower bound, so it is left where it is.
				if (maxLayer >= int.MaxValue)
				{
					continue;
				}
				// The node moves down one layer at a time and stays above its nearest successor.
				// It stops early only if the next layer is full and the node is bound to its
				// single child.
				for (int candidate = layer + 1; candidate < maxLayer; candidate++)
				{
					if (layerSizes[candidate] >= maxLayerSize && IsBoundToChild(node, layers, root))
					{
						break;
					}
					layers.G(node, candidate);
				}
			}
		}

		/// <summary>
		/// Removes empty layers and shifts the layering so that it starts at zero.
		/// </summary>
		/// <returns>the number of layers</returns>
		private int CompactLayers(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE layers, GBE target)
		{
			// An empty graph has no layers.
			if (graph.CS)
			{
				return 0;
			}
			KSE[] nodes = graph.VS();
			TLE.Z((Array) nodes, TLE.R(layers));
			int first = layers.J(nodes[0]);
			int previous = first;
			int gap = first;
			for (int i = 0; i < nodes.Length; i++)
			{
				int layer = layers.J(nodes[i]);
				if (layer - previous > 1)
				{
					// The gap accumulates all empty layers seen so far and also includes the first
					// layer's offset, so the first node's layer becomes zero. Layers 2, 2, 5
					// become 0, 0, 2.
					gap += layer - previous - 1;
				}
				target.G(nodes[i], layer - gap);
				previous = layer;
			}
			return previous - gap + 1;
		}

		/// <summary>
		/// Calculates the layering, balanced or repeated until it is stable.
		/// </summary>
		public virtual int PZ(FZE graph, IEE layers, UBE data)
		{
			if (balanceLayering)
			{
				return this.AssignBalancedLayers(graph, layers, data);
			}
			return this.AssignUntilStable(graph, layers, data);
		}

		/// <summary>
		/// Repeats the layering until the number of layers does not decrease anymore.
		/// This will prevent cycling.
		/// </summary>
		private int AssignUntilStable(FZE c, IEE L, UBE D)
		{
			// The first pass starts from a fresh layering and every later pass starts from the
			// previous result. The loop stops as soon as a pass does not reduce the layer count;
			// for counts 7, 5, 5 it runs three passes and returns 5.
			int a = PZ(c, L, D, false);
			int b = PZ(c, L, D, true);
			while(a > b)
			{
				a = b;
				b = PZ(c, L, D, true);
			}
			return b;			
		}

		/// <summary>
		/// Calculates a layering based on a spanning tree and moves nodes towards
		/// their predecessors as long as the target layers are not crowded.
		/// </summary>
		/// <param name="graph">the graph to work on</param>
		/// <param name="layers">the map that receives the layering</param>
		/// <param name="data">additional layering data</param>
		/// <param name="fromExisting">whether the existing layering is used as start</param>
		/// <returns>the number of layers</returns>
		public virtual int PZ(FZE graph, IEE layers, UBE data, bool fromExisting)
		{
			int max = 0;
			KDC bias = new KDC(graph);
			VKE gcomp = (VKE) graph.RE("groupingSupport").Q(graph);			
			REE d = graph.IS();
			while (d.O)
			{
				KSE n = d.RE;
				if (gcomp.RS(n))
				{
					bias.J( n );
				}
				d.G();
			}

			KSE root = graph.IE();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (node != root && node.FE == 0)
				{
					graph.ZE(root, node);
				}
				nodes.G();
			}

			HideNonTreeEdges(graph, bias);
			IEE subtreeSizes = TJC.S(new int[graph.XE]);
			VLE.AssignSubtreeSizes((zaldaNia.jalsaTro.Algorithms.Graph) graph, subtreeSizes);
			// Nodes are ordered by subtree size with the tree edges in place. The hidden edges are
			// restored immediately afterwards so that the layering sees the whole graph.
			graph.DS((IComparer) null, TLE.P(subtreeSizes));
			bias.D();

			if (fromExisting)
			{
				// The temporary root is placed at -1 and every node moves up by one, so no node
				// shares the root's layer. The layer array size is then one more than the highest
				// shifted layer; for layers 0..3 the shifted maximum is 4 and five slots are
				// allocated.
				layers.G(root, -1);
				max = 0;
				REE shiftIter = graph.IS();
				while (shiftIter.O)
				{
					// Layers were shifted up by one so the temporary root can sit at -1; with the
					// root gone, every node is shifted back down, so the lowest real layer returns
					// to zero.
					layers.G(shiftIter.RE, layers.J(shiftIter.RE) + 1);
					max = Math.Max(max, layers.J(shiftIter.RE));
					shiftIter.G();
				}
				max++;
			}
			else
			{
				VSE order = ISE.P((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				order.WE();
				REE orderIter = order.OS();
				while (orderIter.O)
				{
					KSE node = orderIter.RE;
					layers.G(node, max++);
					orderIter.G();
				}
			}

			IEE successorLayers = TJC.S(new int[graph.XE]);
			REE successorIter = graph.IS();
			while (successorIter.O)
			{
				KSE node = successorIter.RE;
				StoreMaxSuccessorLayer(successorLayers, node, (OBE) layers);
				successorIter.G();
			}

			IComparer comp = new LayerSizeComparer(layers, successorLayers);
			VSE queue = new VSE(graph.VS());
			queue.XE(comp);
			OBE highLow = graph.RE(VHE.L);
			OBE similar = graph.RE(VHE.T);
			while (!queue.G)
			{
				KSE node = queue.XS();
				int layer = layers.J(node);
				int[] layerSizes = new int[max];
				REE sizeIter = graph.IS();
				while (sizeIter.O)
				{
					layerSizes[layers.J(sizeIter.RE)]++;
					sizeIter.G();
				}
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (edge.O != root && !(highLow != null && similar != null && object.Equals(highLow.Q(edge), similar.Q(edge))))
					{
						int low = Math.Min(layers.J(edge.O), layers.J(edge.G)) + 1;
						int high = Math.Max(layers.J(edge.O), layers.J(edge.G)) - 1;
						for (int i = low; i <= high; i++)
						{
							layerSizes[i]++;
						}
					}
					edges.G();
				}
				IVC groupIntervals = new VAC();
				CollectGroupIntervals((zaldaNia.jalsaTro.Algorithms.Graph) graph, (OBE) layers, groupIntervals);
				HG entries = groupIntervals.W().HE();
				while (entries.I)
				{
					int[] interval = (int[]) ((AAC) entries.Z()).V;
					for (int i = interval[0]; i <= interval[1]; i++)
					{
						layerSizes[i]++;
					}
				}
				int maxLayerSize = JD;
				int minLayer = -1;
				ABE inEdge = node.IE;
				while (inEdge != null)
				{
					minLayer = Math.Max(layers.J(inEdge.O), minLayer);
					inEdge = inEdge.CE;
				}
				for (int candidate = layer - 1; candidate > minLayer; candidate--)
				{
					if (layerSizes[candidate] >= maxLayerSize && IsBoundToParent(node, layers, root))
					{
						break;
					}
					layers.G(node, candidate);
				}
			}

			max = 0;
			graph.QE(root);
			REE shift = graph.IS();
			while (shift.O)
			{
				KSE node = shift.RE;
				layers.G(node, layers.J(node) - 1);
				shift.G();
			}
			bias.Q();
			REE maxIter = graph.IS();
			while (maxIter.O)
			{
				max = Math.Max(max, layers.J(maxIter.RE));
				maxIter.G();
			}
			return max + 1;
		}

		public virtual void AZ(FZE graph, WVE layers, GVE layoutData)
		{
			new KAE(this).AZ(graph, layers, layoutData);
		}

		#region aux classes

		private sealed class LayerReachComparer : System.Collections.IComparer
		{
			private readonly IEE layers;

			private readonly IEE reach;

			public LayerReachComparer(IEE layers, IEE reach)
			{
				this.layers = layers;
				this.reach = reach;
			}

			public int Compare(object o1, object o2)
			{
				// Nodes are ordered by ascending layer, and by the second value when layers are
				// equal.
				int result = TLE.I(layers.J( o1 ), layers.J( o2 ));
				if(result == 0)
				{
					result = TLE.I(reach.J( o1 ), reach.J( o2 ));
				}
				return result;
			}
		}

		private sealed class DescendingValueComparer : System.Collections.IComparer
		{
			private readonly IEE values;

			public DescendingValueComparer(IEE values)
			{
				this.values = values;
			}

			public int Compare(object o1, object o2)
			{
				// The arguments are swapped, which gives descending order.
				return TLE.I(values.J( o2 ), values.J( o1 ));
			}
		}

		private sealed class LayerSizeComparer : System.Collections.IComparer
		{
			private readonly IEE layers;

			private readonly IEE secondary;

			public LayerSizeComparer(IEE layers, IEE secondary)
			{
				this.layers = layers;
				this.secondary = secondary;
			}

			public int Compare(object o1, object o2)
			{
				int result = TLE.I(layers.J( o1 ), layers.J( o2 ));
				if(result == 0)
				{
					result = TLE.I(secondary.J( o1 ), secondary.J( o2 ));
				}
				return result;
			}
		}

		#endregion
	}
}
