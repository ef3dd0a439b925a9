using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> Static helpers for trees and arborescences: extraction of
	/// tree-like parts of graphs, tree tests, roots, leaves, subtree
	/// collection and per-node tree metrics.
	/// </summary>
	public class ULR
	{
		private ULR(){}


		//above this node count the iterative variants are used instead of the recursive ones
		static int MINNODECOUNT = 100;


		/// <summary> Returns, for each node set computed by
		/// <see cref="S(Graph)"/>, the edges that connect nodes of that set.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <returns> One edge list per node set.</returns>
		public static YXR[] L(Graph graph)
		{
			return L(graph, S(graph));
		}
		
		
		/// <summary> Returns, for each of the given node sets, the edges
		/// that connect two nodes of that set. Self-loops are left out.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <param name="components">the node sets</param>
		/// <returns> One edge list per node set, in the same order.</returns>
		public static YXR[] L(Graph graph, TAR[] components)
		{
			// There is one edge list per node set, kept in the same order as the node sets.
			YXR[] result = new YXR[components.Length];

			// The marks array is indexed by node index. It is allocated once and never cleared
			// between sets.
			int[] marks = new int[graph.RA];

			// Each set gets its own mark value, so marks left by earlier sets never match the
			// current one. This is why the array needs no reset.
			int mark = 1;
			for (int i = 0; i < components.Length; i++)
			{
				TAR component = components[i];
				YXR edges = new YXR();

				// Mark every node of the set first, so the membership test below works for both
				// ends of each edge.
				IRR markCursor = component.EA();
				while(markCursor.Q)
				{
					marks[markCursor.IR.Z] = mark;
					markCursor.P();
				}

				IRR nodeCursor = component.EA();
				while(nodeCursor.Q)
				{
					VAR node = nodeCursor.IR;
					PXR edgeCursor = node.QR();
					while (edgeCursor.Q)
					{
						OXR edge = edgeCursor.UR;
						// An edge is kept only when its other end carries the current mark and it
						// is not a self-loop.
						if (marks[edge.H(node).Z] == mark && !edge.XR)
						{
							edges.RR(edge);	
						}
						edgeCursor.P();
					}
					nodeCursor.P();
				}
				result[i] = edges;
				mark++;
			}
			return result;
		}
		
		
		/// <summary> Returns the node sets of the tree-like parts of
		/// <paramref name="graph">graph</paramref>. Leaves are removed
		/// repeatedly; every remaining or removable node whose children were
		/// removed starts a set holding itself and those removed descendants.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <returns> The node sets.</returns>
		public static TAR[] S(Graph graph)
		{
			// Holds the number of children (outgoing edges) of each node not yet removed. It
			// starts at the node's out-degree.
			int[] remaining = new int[graph.RA];
			
			FXR result = new FXR();
			
			TAR queue = new TAR();
			
			for (IRR cursor = graph.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				remaining[node.Z] = node.TR;
				// Seed with nodes that have no children and exactly one parent.
				if (node.TR == 0 && node.JR == 1)
				{
					queue.J(node);
				}
			}
			while (!queue.P)
			{
				VAR node = queue.XL();
				// A node without a parent can be queued when it is a root. It has no parent to
				// update, so it is skipped here.
				if (node.JR > 0)
				{
					VAR parent = node.KR.Q;
					remaining[parent.Z]--;
					// A parent becomes removable once all its children are gone, unless it has
					// more than one parent.
					if (parent.JR <= 1 && remaining[parent.Z] == 0)
					{
						queue.J(parent);
					}
				}
			}
			for (IRR cursor = graph.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				int count = remaining[node.Z];
				// All children were removed. A node that is neither removed itself (in-degree one)
				// nor childless starts its own set.
				if (count == 0)
				{
					if (node.JR != 1 && node.TR > 0)
					{
						TAR tree = new TAR();
						tree.J(node);
						D(node, tree);
						result.J(tree);
					}
				}
				else if (count > 0 && count < node.TR)
				{
					TAR tree = new TAR();
					tree.J(node);
					for (IRR childCursor = node.BR(); childCursor.Q; childCursor.P())
					{
						VAR child = childCursor.IR;
						// Only removed children with a single parent are taken, so every collected
						// subtree hangs on this node alone.
						if (remaining[child.Z] == 0 && child.JR == 1)
						{
							tree.J(child);
							D(child, tree);
						}
					}
					result.J(tree);
				}
			}
			return (TAR[]) result.HR(new TAR[result.Count]);
		}
		
		
		/// <summary> Removes nodes of degree one repeatedly, ignoring edge
		/// directions, and returns for each node that absorbed removed nodes
		/// a list of these nodes followed by that node.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <returns> The node lists.</returns>
		public static TAR[] U(Graph graph)
		{
			TAR[] absorbed = new TAR[graph.RA];
			YXR[] edges = new YXR[graph.RA];
			FXR result = new FXR();
			TAR queue = new TAR();
			int i = 0;
			// Every index gets a list, including indices that no node in the cursor uses.
			while (i < graph.RA)
			{
				absorbed[i] = new TAR();
				i++;
			}
	
			IRR nodeCursor = graph.CA();
			while (nodeCursor.Q)
			{
				int index = nodeCursor.IR.Z;
				absorbed[index] = new TAR();
				edges[index] = new YXR();
				PXR edgeCursor = nodeCursor.IR.DR();
				while (edgeCursor.Q)
				{
					edges[index].K(edgeCursor.UR);
					edgeCursor.P();
				}
				// A node with one edge (ignoring direction) is a leaf to be absorbed.
				if (edges[index].Count == 1)
				{
					queue.J(nodeCursor.IR);
				}
				nodeCursor.P();
			}
			while (!queue.P)
			{
				VAR leaf = queue.XL();
				// A queued node can lose its last edge before it is taken, for example when two
				// leaves share the last edge. Such a node is skipped.
				if (edges[leaf.Z].Count == 0)
				{
					continue;
				}
				OXR edge = edges[leaf.Z].ZA().UR;
				VAR neighbor = edge.H(leaf);
				// The leaf's absorbed nodes are moved before the leaf itself, so the deeper nodes
				// come first in the list.
				absorbed[neighbor.Z].RA(absorbed[leaf.Z]);
				absorbed[neighbor.Z].J(leaf);
				// Only the neighbour side drops the edge. The leaf is never queued again.
				edges[neighbor.Z].Remove(edge);
				if (edges[neighbor.Z].Count == 1)
				{
					queue.J(neighbor);
				}
			}
			for (IRR cursor = graph.CA(); cursor.Q; cursor.P())
			{
				int index = cursor.IR.Z;
				// Nodes that absorbed nothing are left out. The absorbing node is appended last.
				if (absorbed[index].Count > 0)
				{
					absorbed[index].V(cursor.IR);
					result.K(absorbed[index]);
				}
			}
			return (TAR[]) result.HR(new TAR[result.Count]);
		}

		/// <summary>
		/// Returns whether the given graph satisfies <see cref="M(Graph)"/>
		/// and no node has more than <paramref name="maxOutDegree"/> outgoing edges.
		/// </summary>
		/// <param name="g">the graph
		/// </param>
		/// <param name="maxOutDegree">the maximal number of outgoing edges of a node</param>
		public static bool W(Graph g, int maxOutDegree)
		{
			// The out-degree bound is checked only after the rooted-tree test has passed.
			if (M(g))
			{
				for (IRR nc = g.CA(); nc.Q; nc.P())
				{
					if (nc.IR.TR > maxOutDegree)
					{
						return false;
					}
				}
				return true;
			}	
			return false;
		}
		
		
		/// <summary>
		/// Returns whether the given graph is a rooted tree: it is empty, or it has
		/// one edge less than nodes, exactly one node without incoming edges, no node
		/// with more than one incoming edge, and passes <c>URR.U</c>.
		/// </summary>
		/// <param name="g">the graph</param>
		public static bool M(Graph g)
		{
			// An empty graph counts as a rooted tree.
			if (g.SA)
			{
				return true;
			}
			else
			{
				// A tree on n nodes has exactly n - 1 edges. Any other count fails early and
				// cheaply.
				if (g.XA != g.AA + 1)
				{
					return false;
				}
				bool rootFound = false;
				for (IRR nc = g.CA(); nc.Q; nc.P())
				{
					VAR node = nc.IR;
					// A node with two or more incoming edges rules out a rooted tree.
					if (node.JR != 0)
					{
						if (node.JR != 1)
						{
							return false;
						}
						continue;
					}
					// A second node without incoming edges means more than one root.
					if (rootFound)
					{
						return false;
					}
					rootFound = true;
				}
				if (!URR.U(g))
				{
					return false;
				}
				return rootFound;
			}
		}
		
		
		/// <summary> Determines whether <c>graph</c> is a tree, that is a
		/// connected acyclic graph.
		/// </summary>
		/// <param name="graph">the graph
		/// 
		/// </param>
		/// <returns> Whether graph is a tree.
		/// 
		/// </returns>
		public static bool I(Graph graph)
		{
			// The empty graph counts as a tree.
			if (graph.SA)
			{
				return true;
			}
			// Edge count n - 1 plus the absence of cycles found by the search below makes the
			// graph a tree.
			if (graph.XA != graph.AA + 1)
			{
				return false;
			}
			ULR.LLR loopCheck = new ULR.LLR();
			try
			{
				// LLR throws on a non-tree edge or on a call to MR. The exception is turned into
				// false here.
				loopCheck.SR(graph);
			}
			catch (InvalidGraphStructureException)
			{
				return false;
			}
			return true;
		}

		
		/// <summary> Determines whether <c>graph</c> is an arborescence. An
		/// arborescence is an acyclic directed graph that has exactly one
		/// node with only outgoing edges. All edges are directed from the
		/// root to the other nodes.
		/// </summary>		
		/// <returns> Whether graph is an arborescence.</returns>
		/// <param name="graph">the graph</param>
		public static bool V(Graph graph)
		{
			if (graph.SA)
			{
				return true;
			}
			for (IRR cursor = graph.CA(); cursor.Q; cursor.P())
			{
				// Any node with more than one incoming edge rules out an arborescence.
				if (cursor.IR.JR > 1)
				{
					return false;
				}
			}
			return LRR.R(graph);
		}
		
		
		/// <summary> Determines whether <c>graph</c> is an arborescence. An
		/// arborescence is an acyclic directed graph that has exactly one
		/// node with only outgoing edges. All edges are directed from the
		/// root to the other nodes.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <param name="checkAcyclic">Whether to check graph for cyclicity</param>
		public static bool V(Graph graph, bool checkAcyclic)
		{	
			if (graph.SA)
			{
				return true;
			}
			if (checkAcyclic)
			{
				return V(graph);
			}
			// Without the acyclicity check, only the result of TXR.S is used.
			return TXR.S(graph, false).P;
		}
		
		
		/// <summary> Returns a list of the leaf nodes in the given graph.
		/// A node is a leaf iff it has no outgoing edges, or, if leaves are
		/// not characterised that way, iff it has exactly one edge.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <param name="leavesDirectedAway">Whether leaves are characterised by no outgoing edges</param>
		public static TAR J(Graph graph, bool leavesDirectedAway)
		{
			TAR list = new TAR();
			
			for (IRR nodeCursor = graph.CA();
				(nodeCursor.Q); nodeCursor.P())
			{
				VAR node = nodeCursor.IR;
		
				if(leavesDirectedAway)
				{
					if (node.TR == 0)
					{
						list.K(node);
					}
				}
				else
				{
					// In this mode a leaf is a node with total degree one, in any direction.
					if (node.VR == 1)
					{
						list.K(node);
					}
				}
			}
		
			return list;
		}
		
		
		/// <summary> Assumes the given graph to be a tree and returns
		/// the end node of the last path computed for its leaves.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <returns> The end node of the last leaf path, or the only
		/// node of a graph with a single node.
		/// </returns>
		public static VAR T(Graph graph)
		{
			// A single node has no leaves of degree one, so it is returned directly.
			if (graph.XA == 1)
			{
				
				return graph.IA;
			}
			
			TAR[] lPaths = FN.R(graph, J(graph, false));
			
			return lPaths[lPaths.Length - 1].HA();
		}
		
		
		/// <summary> Returns the root of a tree: the only node without
		/// incoming edges, otherwise the only node without outgoing edges,
		/// otherwise the node found by <see cref="G(Graph)"/>.
		/// </summary>
		/// <param name="graph">the graph
		/// 
		/// </param>
		/// <returns> The root node.
		/// </returns>
		public static VAR O(Graph graph)
		{
			IRR noi = graph.CA();
			VAR root = null; 
			int count = 0;
			// XR resets the cursor so the same cursor can be scanned twice.
			noi.XR();
			for(; noi.Q; noi.P())
			{
				if(noi.IR.JR == 0)
				{
					root = noi.IR;
					count++;
				}
			}
			// With several sources or none, fall back to a unique sink.
			if (count == 1)
			{
				return root;
			}

			count = 0;
			noi.XR();
			
			for(; noi.Q; noi.P())
			{
				if(noi.IR.TR == 0)
				{
					root = noi.IR;
					count++;
				}
			}
			
			if (count == 1)
			{
				return root;
			}

			// With no unique source or sink, the node with the most passing paths is chosen.
			return G(graph);
			
		}
		
		
		/// <summary> Directs the tree away from the root returned by
		/// <see cref="O(Graph)"/>.
		/// </summary>
		/// <returns> The edges that were reversed.
		/// </returns>
		public static YXR K(Graph graph)
		{
			return K(graph, O(graph));
		}
		
		
		/// <summary> Finds the node of the tree through which the most
		/// paths between pairs of other nodes pass.
		/// </summary>		
		/// <param name="graph">the graph</param>
		/// <returns> The node with the most passing paths.
		/// </returns>
		public static VAR G(Graph graph)
		{
			int[] values = new int[graph.RA];
			KRR map = UZL.R(values);
			return G(graph, map);
		}
		
		
		/// <summary> Finds the node of the tree through which the most
		/// paths between pairs of other nodes pass. The number of such paths
		/// is stored for each node in <paramref name="values"/>.</summary>
		/// <param name="graph">the graph
		/// </param>
		/// <param name="values">receives the path count of each node</param>
		/// <returns> The node with the most passing paths.
		/// </returns>
		public static VAR G(Graph graph, KRR values)
		{
			// Counting starts from the first node. The edges are directed away from it
			// temporarily.
			VAR root = graph.IA;
			int[] subtreeSizes = new int[graph.RA];
			QTL.L(subtreeSizes, -1);
			
			// The reversed edges are kept so the graph's directions can be restored afterwards.
			YXR reversedEdges = K(graph, root);

			VAR result;
			// Above MINNODECOUNT nodes the iterative variant is used, to limit recursion depth.
			if(graph.XA > MINNODECOUNT)
			{
				result = CountPathsIteratively(root, values);
			}
			else//recursion is used for small graphs only
			{
				VAR[] best = new VAR[1];
				CountPathsRecursively(root, values, best, subtreeSizes, -1);
				result = best[0];
			}

			// The edge directions are restored in every case, so callers see the graph unchanged.
			PXR edgeCursor = reversedEdges.ZA();
			while (edgeCursor.Q)
			{
				graph.PR(edgeCursor.UR);
				edgeCursor.P();
			}

			return result;
		}
		

		/// <summary>
		/// This works bottom-up. A child's size is stored before its parent reads it. The return
		/// value is the largest count seen so far.
		/// </summary>
		private static int CountPathsRecursively(VAR node, KRR values, VAR[] best, int[] sizes, int max)
		{
			int childrenCount = 0;
			for (OXR outgoingEdge = node.OR; outgoingEdge != null; outgoingEdge = outgoingEdge.AR)
			{
				VAR child = outgoingEdge.P;
				int childMax = CountPathsRecursively(child, values, best, sizes, max);
				if (childMax > max)
				{
					max = childMax;
				}
				childrenCount += sizes[child.Z];
			}
			
			// Count the pairs with one end below the node and the other end outside its subtree.
			// On the path A-B-C rooted at A, node B gets 1 * (3 - 1 - 1) = 1.
			int result = childrenCount * (node.D.XA - 1 - childrenCount);
			
			// Add the pairs whose two ends lie in different child subtrees. For a star of 4 nodes
			// the centre gets 1*1 three times, which is 3.
			for (OXR outgoingEdge = node.OR; outgoingEdge != null; outgoingEdge = outgoingEdge.AR)
			{
				VAR child = outgoingEdge.P;
				for (OXR otherEdge = outgoingEdge.AR; otherEdge != null; otherEdge = otherEdge.AR)
				{
					VAR otherChild = otherEdge.P;
					result += sizes[child.Z] * sizes[otherChild.Z];
				}
			}
			
			values.P(node, result);

			// The subtree size includes the node itself.
			sizes[node.Z] = childrenCount + 1;

			if (result > max)
			{
				max = result;
				//per reference
				best[0] = node;
			}
			return max;
		}
		
		
		private static VAR CountPathsIteratively(VAR root, KRR values)
		{
			int maxPath = -1; 
			VAR newRoot = root;
			
			// The node count of the whole graph, not of the subtree, enters the formula below.
			int nodeCount = root.D.XA;
			KRR tD = UZL.S();
		
			for (IRR nodeIter = CollectSubtree(root).EA(); nodeIter.Q;
				 nodeIter.P())
			{
				VAR node = nodeIter.IR;
			
				int childrenCount = 0;
				int result = 0;
				
				for (OXR outgoingEdge = node.OR; outgoingEdge != null;
					 outgoingEdge = outgoingEdge.AR)
				{
					// This uses the same formula as the recursive variant. Sizes are read from tD,
					// which starts empty.
					childrenCount += tD.F(outgoingEdge.P);
					for (OXR outEdge2 = outgoingEdge.AR; outEdge2 != null;
						 outEdge2 = outEdge2.AR)
					{
						result += tD.F(outgoingEdge.P) * tD.F(outEdge2.P);
					}
				}
				
				result += childrenCount * (nodeCount - 1 - childrenCount);
				
				// Store this node's subtree size, counting the node itself.
				tD.P(node, childrenCount + 1);
				
				values.P(node, result);
				
				// On equal counts the first node reached keeps the position.
				if(result > maxPath)
				{
					newRoot = node;
					maxPath = result;
				}
			}
			return newRoot;
		}
		
		
		/// <summary> Directs the tree of <c>graph</c> away from
		/// <c>root</c> by reversing the edges that a search from
		/// <c>root</c> reaches against their direction.
		/// </summary>
		/// <param name="graph">the graph</param>
		/// <param name="root">root of the tree</param>
		/// <returns> the reversed edges</returns>
		public static YXR K(Graph graph, VAR root)
		{
			YXR list = new YXR();
			// The collector keeps the tree edges whose Q end is the node being visited. These are
			// the edges that get reversed.
			YN bfs = new ULR.EdgeCollector(list);
			// The search is run with AR cleared.
			bfs.AR = false;
			bfs.SR(graph, root);
			PXR edges = list.ZA();
			while (edges.Q)
			{
				graph.PR(edges.UR);
				edges.P();
			}
			return list;
		}
		
		
		/// <summary> Inserts the nodes of the subtree of <c>root</c> into <c>nodes</c>.</summary>
		/// <param name="root">the root of the subtree
		/// </param>
		/// <param name="nodes">a list of nodes
		/// </param>
		public static void D(VAR root, TAR nodes)
		{
			// The threshold uses the graph's node index range, not the size of the subtree.
			if (root.D.RA > MINNODECOUNT)
			{
				CollectDescendantsIteratively(root, nodes);
			}
			else
			{//recursion is used for small graphs only
				CollectDescendantsRecursively(root, nodes);
			}
		}


		private static void CollectDescendantsRecursively(VAR root, TAR nodes)
		{
			IRR ec = root.BR();
			while(ec.Q)
			{
				VAR child = ec.IR;
				// Descendants are added depth-first, each before its own children. The root itself
				// is not added.
				nodes.J(child);
				CollectDescendantsRecursively(child, nodes);
				ec.P();
			}
		}
		
		
		private static void CollectDescendantsIteratively(VAR root, TAR nodes)
		{
			// The search starts from the root's children, so the root is not added.
			TAR q = new TAR(root.BR());
			VAR v = null;
			while (!q.P)
			{
				v = q.XL();
				
				nodes.J(v);

				OXR e = v.GR;
				while (e != null)
				{
					q.RR(e.P);
					e = e.SR;
				}
			}
		}
		
		
		/// <summary> Returns the nearest common proper ancestor of the given
		/// nodes, following from each node the edge chosen by
		/// <paramref name="followInEdges"/> towards <paramref name="root"/>.</summary>
		/// <param name="graph">the graph
		/// </param>
		/// <param name="root">the root
		/// </param>
		/// <param name="followInEdges">follow the first incoming edge; else the first outgoing edge
		/// </param>
		/// <param name="nodes">the nodes
		/// </param>
		/// <returns> the common ancestor, <c>root</c> if one of the nodes is
		/// <c>root</c>, or <c>null</c> if <c>nodes</c> is empty.
		/// </returns>
		public static VAR Q(Graph graph, VAR root, bool followInEdges, TAR nodes)
		{
			if (nodes.Count == 0)
			{
				return null;
			}
			// Per node, holds the rank of that node on the first node's path to the root, counting
			// from 1. Nodes that later walks visit are set to 1. Zero means the node has not been
			// visited.
			int[] t = new int[graph.XA];
			
			IRR stackIterator = nodes.EA();
			VAR child = stackIterator.IR;
			if (child == root)
			{
				return root;
			}
			
			int layer = 1;
			while (child != root)
			{
				// Record the first node's path to the root, numbering upward.
				t[child.Z] = layer++;
				child = Next(child, followInEdges);
			}
			t[child.Z] = layer;
			
			// The ancestor starts at the first node's parent, so the result is a proper ancestor.
			VAR ancestor = Next(stackIterator.IR, followInEdges);
			stackIterator.P();
			
			while (ancestor != root && stackIterator.Q)
			{
				child = stackIterator.IR;
				if (child == root)
				{
					return root;
				}
				
				if (t[child.Z] < t[ancestor.Z])
				{
					// Walk up until an already-ranked node is reached, marking the nodes on the
					// way with 1.
					while (t[child.Z] == 0)
					{
						t[child.Z] = 1;
						child = Next(child, followInEdges);
					}
					// Rank 1 marks a node of an earlier walk rather than a point on the path. Only
					// a higher path rank moves the ancestor up.
					if (t[child.Z] != 1 && t[child.Z] > t[ancestor.Z])
					{
						ancestor = child;
					}
				}
				else
				{
					// When this node ranks at or above the current ancestor, the ancestor moves to
					// the node's parent.
					ancestor = Next(child, followInEdges);
				}
				stackIterator.P();
			}
			
			return ancestor;
		}
		
		
		#region ULR_R_VAR_VALUE_METHODS
		/// <summary>
		/// Returns the next node from the given one in either direction.
		/// </summary>
		/// <param name="node">The node to start from.</param>
		/// <param name="followInEdges">If true, the source of the first incoming edge is returned;
		/// otherwise the target of the first outgoing edge.</param>
		/// <returns>The next node.</returns>
		private static VAR Next(VAR node, bool followInEdges)
		{
			if (!followInEdges)
			{
				// This needs an outgoing edge, or an incoming one in the other mode. A root or a
				// leaf with none fails here.
				return node.OR.P;
			}
			
			return node.KR.Q;
		}
		#endregion
		
		
		/// <summary> Stores for each node of the tree rooted at the node
		/// returned by <see cref="O(Graph)"/> the height of its subtree.</summary>
		/// <param name="graph">a tree
		/// </param>
		/// <param name="matrix">receives the heights
		/// 
		/// </param>
		public static void P(Graph graph, KRR matrix)
		{
			VAR root = O(graph);
			
			// Small graphs use recursion. Larger ones use the iterative variant, to limit stack
			// depth.
			if (graph.RA <= MINNODECOUNT)
			{
				ComputeHeightsRecursively(root, matrix);
			}
			else
			{
				ComputeHeightsIteratively(root, matrix);
			}
		}
		
		
		/// <summary> Stores for each node of the tree rooted at the node
		/// returned by <see cref="O(Graph)"/> the number of nodes of its subtree.</summary>
		/// <param name="graph">an arborescence
		/// </param>
		/// <param name="matrix">receives the subtree sizes
		/// 
		/// </param>
		public static void H(Graph graph, KRR matrix)
		{
			VAR root = O(graph);
			
			if (graph.RA <= MINNODECOUNT)
			{
				ComputeSizesRecursively(root, matrix);
			}
			else
			{
				ComputeSizesIteratively(root, matrix);
			}
		}
		
		
		/// <summary> Returns the number of nodes of the subtree of
		/// <c>node</c> and stores it for each node of that subtree.
		/// </summary>
		/// <param name="node">a node contained by a tree
		/// </param>
		/// <returns> the subtree size
		/// </returns>
		private static int ComputeSizesRecursively(VAR node, KRR matrix)
		{
			// A leaf gives 1, and a node's size is 1 plus its children's sizes.
			int retValue = 1;
			for (OXR outEdge = node.OR; outEdge != null; outEdge = outEdge.AR)
			{
				VAR child = outEdge.P;
				retValue += ComputeSizesRecursively(child, matrix);
			}
			
			matrix.P(node, retValue);
			
			return retValue;
		}
		
		private static int ComputeHeightsRecursively(VAR node, KRR matrix)
		{
			// A leaf gets height 1, and every other node gets 1 plus its children's maximum
			// height.
			int retValue = 0;
			for (OXR outEdge = node.OR; outEdge != null; outEdge = outEdge.AR)
			{
				VAR child = outEdge.P;
				retValue = System.Math.Max(retValue, ComputeHeightsRecursively(child, matrix));
			}
			
			matrix.P(node, retValue + 1);
			
			return retValue + 1;
		}
		
		
		/// <summary>
		/// Returns all nodes reachable from <c>node</c> via outgoing edges,
		/// including <c>node</c>.</summary>
		/// <param name="node">a node of a graph
		/// </param>
		/// <returns> the nodes of the subtree of <c>node</c>
		/// </returns>
		private static TAR CollectSubtree(VAR node)
		{
			TAR allConnectedNodes = new TAR();
			
			// The search follows outgoing edges only.
			TAR connectedUndirectedNodes = new TAR(node); //list to be examined
			while (!connectedUndirectedNodes.P)
			{
				VAR currentNode = connectedUndirectedNodes.XL();
				
				allConnectedNodes.V(currentNode);

				OXR edge = currentNode.OR;
				while (edge != null)
				{
					connectedUndirectedNodes.RR(edge.P);
					edge = edge.AR;
				}
			}
			return allConnectedNodes;
		}
		
		
		private static void ComputeHeightsIteratively(VAR root, KRR matrix)
		{
			IRR succ = CollectSubtree(root).EA();
			while(succ.Q)
			{
				VAR m = succ.IR;
				// Adds one to the stored value and passes the maximum on to the parent through its
				// incoming edge.
				matrix.P(m, matrix.F(m) + 1);
				if (m.KR != null)
				{
					VAR parent = m.KR.Q;
					int maxVal = System.Math.Max(matrix.F(parent), matrix.F(m));
					matrix.P(parent, maxVal);
				}
				succ.P();
			}
		}
		
		
		private static void ComputeSizesIteratively(VAR root, KRR matrix)
		{
			IRR succ = CollectSubtree(root).EA();
			while(succ.Q)
			{
				VAR m = succ.IR;
				// Adds one to the stored value and adds the result to the parent through its
				// incoming edge.
				matrix.P(m, matrix.F(m) + 1);
				if (m.KR != null)
				{
					VAR parent = m.KR.Q;
					int sumVal = matrix.F(parent) + matrix.F(m);
					matrix.P(parent, sumVal);
				}
				succ.P();
			}
		}
		
		
		internal class LLR : YN
		{
			public LLR()
			{
				AR = false;
			}
			
			
			protected override void RR(OXR edge, VAR node, bool treeEdge)
			{
				// A non-tree edge means the search met a node twice, which indicates a cycle.
				if(!treeEdge)
				{
					throw new InvalidGraphStructureException(null);
				}
			}
			
			/// <summary>
			/// Any call to MR aborts the test. I(Graph) reports the graph as not a tree.
			/// </summary>
			protected override void MR(VAR node)
			{
				throw new InvalidGraphStructureException(null);
			}
		}
		
		private sealed class EdgeCollector : YN
		{
			private readonly YXR edges;
			
			public EdgeCollector(YXR edges)
			{
				this.edges = edges;
			}
			
			protected override void RR(OXR edge, VAR node, bool treeEdge)
			{
				// Only tree edges that run into the search from their Q end are collected.
				if (treeEdge && edge.Q == node)
				{
					this.edges.RR(edge);
				}
			}
		}
	}
}
