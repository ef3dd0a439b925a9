#region
using System;
using zaldaNia.Algorithms.Util;
#endregion

namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Provides methods related to simple trees.
	/// </summary>
	/// <remarks><para>
	/// A tree is a simple connected graph - which equals to a connected graph without cycles
	/// and parallel edges. Sometimes a tree is distinguished from a forrest by calling a tree rooted
	/// if it has a special indicated root node. These considerations finally result in the following
	/// equivalent descriptions of a tree:
	/// <list type="number">
	/// <item><description>
	/// A rooted tree is defined by a connected graph without any cycles
	/// with one dedicated root node. Consequently the basic graph of
	/// a tree is also simple, which means that it does not contain any parallel
	/// edges or loops.
	/// </description></item>
	/// <item><description>
	/// A tree is a simple connected graph whereas a loop or parallel edge are considered
	/// to be cycles of length 1 or 2.
	/// </description></item>
	/// <item><description>
	/// A tree is a simple graph with <i>|V|-|E|==1</i>, whereas <i>|V|</i> and <i>|E|</i> are the number of
	/// nodes and edges of the basic graph respectively.
	/// </description>
	/// </item>
	/// </list>
	/// </para><para>
	/// Most of the tree algorithms provided here consider an undirected tree which means an isolated
	/// graph. Further these methods also provide support for directed rooted trees, where
	/// all edges are directed away from the tree root.
	/// </para>
	/// <seealso cref="GraphChecker.IsTree(Graph)"/>
	/// </remarks>
	public static class Trees
	{
        /// <summary>
		/// Returns the tree edges for each tree node list given.
		/// </summary>
		/// <returns>Returns the tree edges for each tree node list given.</returns>
		/// <remarks>
		/// If no node lists are given, <see cref="GetTreeNodes(Graph)"/> provides the nodes of
		/// the trees found in the graph.
		/// </remarks>
		public static EdgeList[] GetTreeEdges(Graph graph, NodeList[] treeNodes = null) {
			if(treeNodes == null) {
				treeNodes = GetTreeNodes(graph);
			}
			EdgeList[] treeEdges = new EdgeList[treeNodes.Length];
			int[] treeNr = new int[graph.NodeCount];
			// Starts at 1 because treeNr entries start at 0, which marks no tree.
			int treeCount = 1;
			for(int i = 0; i < treeNodes.Length; ++i) {
				NodeList tree = treeNodes[i];

				EdgeList edges = new EdgeList();
				INodeCursor nc = tree.Nodes();
				while(nc.Ok) {
					treeNr[nc.Node.Index] = treeCount;
					nc.Next();
				}
				// collect edges
				nc = tree.Nodes();
			    while(nc.Ok) {
					Node v = nc.Node;
					IEdgeCursor ec = v.GetOutEdgeCursor();
					while(ec.Ok) {
						Edge edge = ec.Edge;
						// An edge counts only when both ends are in the current tree, and self
						// loops are skipped.
						if(treeNr[edge.Opposite(v).Index] == treeCount && !edge.SelfLoop) {
							// edge does not connect different components
							edges.Push(edge);
						}
						ec.Next();
					} 
					nc.Next();
				}
				treeEdges[i] = edges;
				++treeCount;
			}
			return treeEdges;
		}

		/// <summary>
		/// Returns the tree node lists of the graph.
		/// </summary>
		/// <returns>Returns the tree node lists of the graph.</returns>
		/// <remarks>
		/// <see cref="GetTreeEdges ( Graph, NodeList[] )"/> provides the edges that describe the hierarchy of nodes provided here.
		/// </remarks>
		public static NodeList[] GetTreeNodes(Graph graph)
		{
			// Holds out-degrees that fall while leaves are peeled off the bottom of directed
			// trees.
			int[] nodeToDeg = new int[graph.NodeCount];
			NodeList[] nl;
		    YList result = new YList();
            NodeList chain = new NodeList();
            
		    INodeCursor nc = graph.GetNodeCursor();
		    while(nc.Ok) {
		    	Node v = nc.Node;
		        nodeToDeg[v.Index] = v.OutDegree;
		        if (v.OutDegree == 0 && v.InDegree == 1)
		            chain.AddLast(v);
		        nc.Next();    
		    }
		    
			
			while(!chain.IsEmpty()) {
				Node v = chain.PopNode();
				if (v.InDegree > 0) {
					Node u = v.FirstInEdge.Source;
					--nodeToDeg[u.Index];
					// A parent joins the queue once all its children are peeled and it has at most
					// one parent of its own.
					if (u.InDegree <= 1 && nodeToDeg[u.Index] == 0) {
						chain.AddLast(u);
					}
				}
			}
			
			nc.ToFirst();
			while(nc.Ok) {
				Node v = nc.Node;
				NodeList comp;
				int count = nodeToDeg[v.Index];
				// trees without root are found
				if (count == 0 && v.InDegree != 1 && v.OutDegree > 0) {
					comp = new NodeList();
					comp.AddLast(v);
					CollectSubtree(v, comp);
					result.AddLast(comp);
				} else if (count > 0 && count < v.OutDegree) {
				// trees with root are found
		            comp = new NodeList();
		            comp.AddLast(v);
		            INodeCursor sc = v.GetSuccessorCursor();
		            while(sc.Ok) {
		            	Node w = sc.Node;
						if (nodeToDeg[w.Index] == 0 && w.InDegree == 1) {
							comp.AddLast(w);
		                	CollectSubtree(w, comp);
		                }
						sc.Next();
		            }
		            result.AddLast(comp);
		        }
		        nc.Next();    
			}
			nl = new NodeList[result.Count];
			result.ToArray(nl);
			return nl;
		}

		/// <summary>
		/// Returns all isolated edge-maximal trees of graph.
		/// </summary>
		/// <returns>Returns all isolated edge-maximal trees of graph.</returns>
		/// <remarks><para>
		/// Each node list comprises the root node of a tree followed by the nodes that hang in that tree.
		/// </para><para>
		/// Undirected means, that edge directions are ignored.
		/// </para></remarks>
		/// <seealso cref="GetTreeNodes ( Graph )"/>
		public static NodeList[] GetUndirectedTreeNodes(Graph graph)
		{
			return GetFilteredTreeNodes(graph, null);
		}

		/// <summary>
		/// Returns the undirected trees of graph, considering only the edges accepted by the given filter.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="edgeFilter">provides a bool for each edge whether to consider it, or <c>null</c> to consider all edges.</param>
		internal static NodeList[] GetFilteredTreeNodes(Graph graph, IDataProvider edgeFilter)
		{
			// Each node collects the subtrees cut off into it; a node whose list ends non-empty
			// becomes a tree root.
			NodeList[] subtrees = new NodeList[graph.NodeCount];
			EdgeList[] remainingEdges = new EdgeList[graph.NodeCount];
			YList result = new YList();
			NodeList leaves = new NodeList();
			for(int i = 0; i < graph.NodeCount; i++) {
				subtrees[i] = new NodeList();
			}
			INodeCursor nc = graph.GetNodeCursor();
			while(nc.Ok) {
				int index = nc.Node.Index;
				subtrees[index] = new NodeList();
				remainingEdges[index] = new EdgeList();
				IEdgeCursor ec = nc.Node.GetEdgeCursor();
				while(ec.Ok) {
					if(edgeFilter == null || edgeFilter.GetBool(ec.Edge)) {
						remainingEdges[index].Add(ec.Edge);
					}
					ec.Next();
				}
				if(remainingEdges[index].Count == 1) {
					leaves.AddLast(nc.Node);
				}
				nc.Next();
			}
			// repeatedly cut off leaves and hang them into their neighbor
			while(!leaves.IsEmpty()) {
				Node leaf = leaves.PopNode();
				// The count can already be 0 when the last two nodes of a tree both reach the
				// queue; then the first one hangs into the second.
				if(remainingEdges[leaf.Index].Count != 0) {
					Edge edge = remainingEdges[leaf.Index].Edges().Edge;
					Node neighbor = edge.Opposite(leaf);
					subtrees[neighbor.Index].Splice(subtrees[leaf.Index]);
					subtrees[neighbor.Index].AddLast(leaf);
					remainingEdges[neighbor.Index].Remove(edge);
					// Only an exact count of 1 queues a node, so nodes in cycles are never peeled
					// and stay outside every tree.
					if(remainingEdges[neighbor.Index].Count == 1) {
						leaves.AddLast(neighbor);
					}
				}
			}
			INodeCursor rootCursor = graph.GetNodeCursor();
			while(rootCursor.Ok) {
				int index = rootCursor.Node.Index;
				if(subtrees[index].Count > 0) {
					subtrees[index].AddFirst(rootCursor.Node);
					result.Add(subtrees[index]);
				}
				rootCursor.Next();
			}
			NodeList[] trees = new NodeList[result.Count];
			result.ToArray(trees);
			return trees;
		}

		/// <summary>
		/// Checks whether the given graph can be classified as directed N-ary tree with N at most max.
		/// </summary>
		public static bool IsNaryTree(Graph graph, int max) {
		    if(IsRootedTree(graph)) {
		        // Test if the tree hast at most 'max' children.
		        INodeCursor nc = graph.GetNodeCursor();
		        while(nc.Ok) {
		        	if(nc.Node.OutDegree > max) 
		                return false;
		        	nc.Next();
		        }
		        return true;
		    }
		    return false;
		}

		/// <summary>
		/// Checks whether the given graph is a directed tree rooted at one node.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method checks whether graph contains a node, that &#160;
		/// <list type="bullet">
		/// <item><description>just has outgoing edges and</description></item>
		/// <item><description>all other nodes have exactly one incoming edge.</description></item></list>
		/// </para>
		/// <para>
		/// This is a very restrictive way, to check whether a graph is a rooted tree. This
		/// method fails if the root is not unique, or if just single nodes between subtrees are wrongly
		/// directed.
		/// </para></remarks>
		public static bool IsRootedTree(Graph graph)
		{
		    if(graph.Empty) {
		        return true;
		    }
		    // there must be exactly N-1 Edges in the graph to be a tree
		    if(graph.N != graph.E + 1) {
		        return false;
		    }
		    bool found = false;
		    INodeCursor nc = graph.GetNodeCursor();
		    while(nc.Ok) {
		        Node v = nc.Node;
		        if(v.InDegree == 0) {
		            if(found) {
		                return false;
		            }
		            found = true;
		        } else if(v.InDegree != 1) {
		            return false;
		        }
		        nc.Next();
		    }
		    // it is possible we have not found a rooted tree, only an (N-1) ary forest
		    return GraphConnectivity.IsConnected(graph) && found;
		}

		/// <summary>
		/// Checks whether the given graph can be considered as simple unrooted tree.
		/// </summary>
		/// <remarks>
		/// A tree is defined by having one more node than edge and the basic
		/// graph has to be simple.
		/// </remarks>
		public static bool IsTree(Graph graph)
		{
			if(graph.Empty) {
				return true;
			}
			// With exactly N-1 edges, a connected graph is a tree, and TreeChecker throws on any
			// non-tree edge or a second component.
			if(graph.N != graph.E + 1) {
                return false;
            }
			TreeChecker dfs = new TreeChecker();
			try {
				dfs.Start(graph);
				return true;
			}catch(InvalidGraphStructureException) {
				return false;
			}
		}

		/// <summary>
		/// Checks whether the given graph is acyclic and has maximal indegree of 1.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Indegree of 1 means that each node has at most one edge entering into it.
		/// </para></remarks>
		public static bool IsForest(Graph graph)
		{
			if(graph.Empty) {
				return true;
			}
		    INodeCursor nc = graph.GetNodeCursor();
		    while(nc.Ok) {
		        if(nc.Node.InDegree > 1) {
		            return false;
		        }
		        nc.Next();
		    }
		    return GraphChecker.IsAcyclic(graph);
		}

		/// <summary>
		/// Checks whether the given graph is a directed forest, where all edges are directed away
		/// from the tree root.
		/// </summary>
		/// <remarks>
		/// The second parameter must be true if the graph is expected to be a forest of directed rooted trees.
		/// Otherwise the graph is expected to be a isolated forest.
		/// </remarks>
		public static bool IsForest(Graph graph, bool directedRootedTree)
		{
			if(graph.Empty) {
				return true;
			}
			if(!directedRootedTree) {
				// With directions ignored, a forest is any graph with no cycle.
				return Cycles.FindCycle(graph, false).IsEmpty();
			}
			return IsForest(graph);
		}

		/// <summary>
		/// Returns all leaf nodes of the given tree.
		/// </summary>
		/// <param name="directedRootedTree">Indicates whether to prefer edge directions in the test whether a node is a leaf or not.</param>
		/// <returns>All leaf nodes of the tree tree.</returns>
		public static NodeList GetLeafNodes(Graph tree, bool directedRootedTree)
		{
			NodeList leafs = new NodeList();
			INodeCursor nc = tree.GetNodeCursor();
			while(nc.Ok) {
				Node v = nc.Node;
				// leafs are found.
				if((directedRootedTree && v.OutDegree == 0) 
				   || (!directedRootedTree && v.Degree == 1)) {
					leafs.Add(v);
				}
				nc.Next();		
			}
			return leafs;
		}

		/// <summary>
		/// Returns a node which will be the node on the center of the longest path in the
		/// given tree.
		/// </summary>
		public static Node GetCenterRoot(Graph tree)
		{
			// The diameter search needs at least one BFS layer; a single node is its own centre.
			if(tree.N == 1) {
				return tree.FirstNode;
			}
			NodeList path = GetDiameter(tree);
			// center is : i = |nodes|/2
			return (Node)path[path.Count / 2];
		}

		/// <summary>
		/// LongestPath is found via two BFSs.
		/// </summary>
		static NodeList GetDiameter(Graph graph)
		{
			// The farthest node from any start is one end of a longest path; a second BFS from it
			// finds the other end.
			NodeList[] layers = Bfs.GetLayers(graph, new NodeList(graph.FirstNode));
			Node start = layers[layers.Length - 1].FirstNode();
			
			layers = Bfs.GetLayers(graph, new NodeList(start));
			Node end = layers[layers.Length - 1].FirstNode();
			
			return Paths.ConstructNodePath(Paths.FindPath(graph, start, end, false));
		}

		/// <summary>
		/// Assigns a node to the give undirected tree which will be the root of the directed tree,
		/// which can resulted by directing each edge away from this root node.
		/// </summary>
		public static Node GetRoot(Graph tree)
		{
	        INodeCursor nc = tree.GetNodeCursor();
	        Node root = null;
	        int root_count = 0;

	        // check for a unique source
	        nc.ToFirst();
	        while(nc.Ok) {
	        	if(nc.Node.InDegree == 0) {
	        		root = nc.Node;
	        		++root_count;
	        	}
	            nc.Next();
	        }
	        if(root_count == 1) {
	        	return root;
	        }
			
			// otherwise check for a unique sink
	        root_count = 0;
	        nc.ToFirst();
	        while(nc.Ok) {
	        	if(nc.Node.OutDegree == 0) {
	        		root = nc.Node;
	        		++root_count;
	        	}
	            nc.Next();
	        }
	        if(root_count == 1) {
	        	return root;
	        }
	        // maximal weighted center node of tree causes more symmetric directing
			return GetWeightedCenterNode(tree, null);
		}

		/// <summary>
		/// Optimal (that means unique) root for DirectedTree() algorithm,
		/// causes a maximal weighted center node is taken.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Time-complexity of this algorithm is <i>O(n)</i> where n is the number of nodes contained in <paramref name="tree"/>.
		/// Space-complexity of this alrogithm is <i>O(n)</i>.
		///</para>
		/// </remarks>
		public static Node GetWeightedCenterNode(Graph tree, INodeMap intWeight = null)
		{
			if(intWeight == null) {
				intWeight = Maps.CreateIndexNodeMap(new int[tree.NodeCount]);
			}
		    Node arbitraryStart = tree.FirstNode;
		    int[] numDescendents = new int[tree.NodeCount];
		    // Fill with -1 is overwritten by CenterHelper; Center uses its own map.
		    ArrayUtilities.FillInts(numDescendents, -1);
		    
		    // In order to do two passes using postToVisit, we simply arbitrarily redirect
		    // the structure, compute the answer, then undo the redirection.
		    EdgeList undirect = DirectTree(tree, arbitraryStart);

		    Node result;
		    // Recursion depth equals tree height, so only small trees use the recursive helper.
		    if(tree.N <= STACK_UNWIND_LIMIT) {
		        // first compute number descendents incl self for each node using recursion (rooted DFS)
				Node[] store = new Node[1];
		        CenterHelper(arbitraryStart, intWeight, store, numDescendents, -1);
				result = store[0];
			} else {
				// nonrecursive computation of the center
				result = Center(arbitraryStart, intWeight);
			}
	    
		    // restore the tree for the user
		    IEdgeCursor ec = undirect.Edges();
		    while(ec.Ok) {
		    	tree.ReverseEdge(ec.Edge);
		        ec.Next();
		    }
			return result;
		}
		
		///<summary>one step of recursive center calculation</summary>
		private static int CenterHelper(Node node, INodeMap intWeight, Node[] center, int[] treeSize, int maxPathLength) {
			int allSubtreeNodesCount = 0;
			for(Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge) {
				Node succ = e.Target;
				int pathLength = CenterHelper(succ, intWeight, center, treeSize, maxPathLength);
				if(pathLength > maxPathLength) {
					maxPathLength = pathLength;
				}
				allSubtreeNodesCount += treeSize[succ.Index];
			}
			
			// Weight counts node pairs whose path passes through this node: below times above plus
			// pairs of different child subtrees. Example, a path of 3 nodes, middle node:
			// 1*(3-1-1) = 1.
			int val = allSubtreeNodesCount*(node.Graph.N - 1 - allSubtreeNodesCount);
			for(Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge) {
				Node n = e.Target;
				for(Edge f = e.NextOutEdge; f != null; f = f.NextOutEdge) {
					Node next = f.Target;
					val += treeSize[n.Index]*treeSize[next.Index];
				}
			}
			intWeight.SetInt(node, val);
			treeSize[node.Index] = allSubtreeNodesCount + 1;
			// maxPathLength holds the best weight seen so far, so the node with the largest weight
			// wins and, on ties, the first one found.
			if(val > maxPathLength) {
				maxPathLength = val;
				center[0] = node;
			}
			return maxPathLength;
		}

		///<summary>one step of the center calculation [instead of recursion]</summary>
		private static Node Center(Node node, INodeMap intWeight) {
			int centerValue = -1;
			Node center = node;

			int n = node.Graph.N;

		    INodeMap numberOfDescendants = Maps.CreateHashedNodeMap();

			// InitStack lists children before parents, so each child's size is known when its
			// parent is processed.
			INodeCursor nc = InitStack(node).Nodes();
			while(nc.Ok) {
				Node v = nc.Node;
				int numDescendantsV = 0;
				int subtreeSizeContribution = 0;
				for(Edge e = v.FirstOutEdge; e != null; e = e.NextOutEdge) {
					subtreeSizeContribution += numberOfDescendants.GetInt(e.Target);
					for(Edge f = e.NextOutEdge; f != null; f = f.NextOutEdge) {
						numDescendantsV += numberOfDescendants.GetInt(e.Target)*numberOfDescendants.GetInt(f.Target);
					}
				}

			    // Same pair count as CenterHelper; the map returns 0 for nodes not yet set.
			    numDescendantsV += subtreeSizeContribution*(n - 1 - subtreeSizeContribution);

				numberOfDescendants.SetInt(v, subtreeSizeContribution + 1);
				intWeight.SetInt(v, numDescendantsV);
				if(numDescendantsV > centerValue) {
					centerValue = numDescendantsV;
					center = v;
				}
				nc.Next();
			}
			return center;
		}
		
		private static int STACK_UNWIND_LIMIT = 100;

		/// <summary>This method directs the edges of the tree away from root.</summary>
		/// <param name="tree">the undirected graph to direct edges</param>
		/// <param name="root">the root node, or <c>null</c> to determine it with <see cref="GetRoot(Graph)"/></param>
		/// <returns>all edges that have been reversed</returns>
		public static EdgeList DirectTree(Graph tree, Node root = null)
		{
			if(root == null) {
				root = GetRoot(tree);
			}
			EdgeList undirect = new EdgeList();
			// Collects tree edges that point toward the root; reversing them makes every edge
			// point away from root.
			new TreeEdgeCollector(undirect).Start(tree, root);
		    IEdgeCursor ec = undirect.Edges();
		    while(ec.Ok) {
		        tree.ReverseEdge(ec.Edge);
		        ec.Next();
		    }
            return undirect;
		}
		#region CollectSubtree
		/// <summary>
		/// Adds all descendants of <paramref name="root"/> to <paramref name="nodes"/>.
		/// </summary>
		public static void CollectSubtree(Node root, NodeList nodes) {
			if(root.Graph.NodeCount > STACK_UNWIND_LIMIT) {
				CollectSubtreeUnwindedHelper(root, nodes);
			} else {
				CollectSubtreeHelper(root, nodes);
			}
		}
		/// <summary>
		/// Helper method.
		/// </summary>
		private static void CollectSubtreeHelper(Node node, NodeList nodeList) 
		{
			INodeCursor nc = node.GetSuccessorCursor();
			while(nc.Ok) {
				Node succ = nc.Node;
				nodeList.AddLast(succ);
				Trees.CollectSubtreeHelper(succ, nodeList);
				nc.Next();
			}
		}

		// nonrecursive version, used for graphs with more than STACK_UNWIND_LIMIT nodes
		private static void CollectSubtreeUnwindedHelper(Node root, NodeList treeNodes) {
			NodeList treeStack = new NodeList(root.GetSuccessorCursor());
			Node node = null;
			while(!treeStack.IsEmpty()) {
				node = treeStack.PopNode();
				treeNodes.AddLast(node);
				// from last to first child, because stack is used
				for(Edge e = node.LastOutEdge; e != null; e = e.PrevOutEdge) {
					treeStack.Push(e.Target);
				}
			}
		}
		#endregion CollectSubtree
	    #region GetNearestCommonAncestor
		///<summary>Based on the idea that for each target node - starting at deepest one - must be checked, whether ancestor exists - to avoid redundant path searches.</summary>
		public static Node GetNearestCommonAncestor(Graph tree, Node root, bool rootedDownward, NodeList nodes)
		{
			// All nodes are expected in the tree with root; Parent follows the first edge toward
			// root and dereferences null at a node with no such edge.
			if(nodes.Count == 0) {
				return null;
			}
		    int n = tree.N;
		    int[] depth = new int[n];
		    // depth == 0 : node's not visited

		    // first mark all nodes of the path, which is between the first node and 'root'
		    INodeCursor nc = nodes.Nodes();
		    Node node = nc.Node;
		    if(node == root) {
		        return root;
		    }
		    int x = 1;
		    while(node != root) {
		    	// depth along the first node's path grows toward root, so larger values are nearer
		    	// root.
		    	depth[node.Index] = x++;
		        node = Parent(node, rootedDownward);
		    }
		    depth[node.Index] = x;

		    // now process the remaining nodes, starting from the second one
		    Node ancestor = Parent(nc.Node, rootedDownward);
		    nc.Next();
		    while(ancestor != root && nc.Ok) {
		        node = nc.Node;
		        if(node == root) {
		            return root;
		        }
		        // A node already marked deeper than or equal to the ancestor lies on its path, so
		        // the answer moves no closer to root than its parent.
		        if(depth[node.Index] >= depth[ancestor.Index]) {
		            ancestor = Parent(node, rootedDownward);
		        } else {
		            // mark the path until an already marked node
		            while(depth[node.Index] == 0) {
		                // A value of 1 marks a node seen only from the later nodes; it is not on
		                // the first path.
		                depth[node.Index] = 1;
		                node = Parent(node, rootedDownward);
		            }
		            if(depth[node.Index] != 1) {
		                // found a node in some other path
		                if(depth[node.Index] > depth[ancestor.Index]) {
		                    // and furthermore it is deeper than the current ancestor
		                    ancestor = node;
		                }
		            }
		        }
		        nc.Next();
		    }
		    return ancestor;
		}
		
		private static Node Parent(Node child, bool childToParent) 
		{
			if(!childToParent) {
				// childToParent false means edges point toward root, so the parent is the out-edge
				// target.
				return child.FirstOutEdge.Target;
            }
        	return child.FirstInEdge.Source;
		}
		#endregion
		
		#region GetSubTreeDepths
        /// <summary>
        /// Computes for a given directed rooted tree the height of all subtrees situated in the tree and set this information
        /// into subtreeDepthMap.
        /// </summary>
        /// <param name="tree">the directed rooted tree</param>
        /// <param name="subtreeDepthMap">the resulting map containing the height of all subtrees</param>
        /// <remarks> subtree depth or heighte means actually the biggest path length which can be found under the concerned node</remarks>
        public static void GetSubTreeDepths(Graph tree, INodeMap subtreeDepthMap) 
        {
            Node root = GetRoot(tree);
            if(tree.NodeCount <= STACK_UNWIND_LIMIT) {
            	GetSubTreeDepthsHelper(root, subtreeDepthMap);
            } else {
	    		GetSubTreeDepthsNonrecursive(root, subtreeDepthMap);
            }
        }
        #endregion
        
        #region GetSubTreeSizes
		/// <summary>
	    /// This method computes for a given directed rooted tree the number of all tree members of all subtrees situated in tree
	    /// and sets this information into subtreeSizeMap.
	    /// </summary>
	    /// <param name="tree">the directed rooted tree</param>
	    /// <param name="subtreeSizeMap">the resulting map containing the number of subtree-members of all subtrees</param>
		public static void GetSubTreeSizes(Graph tree, INodeMap subtreeSizeMap) 
		{
			Node root = GetRoot(tree);
			if(tree.NodeCount <= STACK_UNWIND_LIMIT) {
            	GetSubTreeSizesHelper(root, subtreeSizeMap);
            } else {
	    		GetSubTreeSizesNonrecursive(root, subtreeSizeMap);
            }
		}
		
		/// <summary>
		/// Recursion based version of this algorithm.
		/// </summary>
		/// <remarks>
		/// Attention: subtreeSizeMap also stores the numbers of the nodes of the tree parts.
		/// </remarks>
		private static int GetSubTreeSizesHelper(Node node, INodeMap subtreeSizeMap) 
		{
			int subtreeSize = 1;
			for(Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge)  {
				Node succ = e.Target;
				subtreeSize += GetSubTreeSizesHelper(succ, subtreeSizeMap);
			}
			// saves the number of subnodes of each node, subtreesize where 'node' is the root
			subtreeSizeMap.SetInt(node, subtreeSize);
			return subtreeSize;
		}

		/// <summary>
		/// Recursion based version of the implementation.
		/// </summary>
		private static int GetSubTreeDepthsHelper(Node node, INodeMap subtreeDepthMap) 
		{
			int maxLevel = 0;
			for(Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge)  {
				Node succ = e.Target;
				maxLevel = Math.Max(maxLevel, GetSubTreeDepthsHelper(succ, subtreeDepthMap));
			}
			subtreeDepthMap.SetInt(node, maxLevel + 1);
			return maxLevel + 1;
		}

		#region unwinded code : SubTreeDepths, SubTreeSizes
		///<summary>
		///Stores all nodes of the subtree in preorder, reversed, so that children come before their parents.
		///</summary>
		private static NodeList InitStack(Node node) {
			NodeList stack = new NodeList();
			NodeList buffer = new NodeList(node);
			while(!buffer.IsEmpty()) {
				node = buffer.PopNode();
				stack.AddFirst(node);
				for(Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge) {
					// Push puts children on top, and AddFirst reverses the preorder, so every
					// child ends before its parent.
					buffer.Push(e.Target);
				}
			}
			return stack;
		}

		private static void GetSubTreeDepthsNonrecursive(Node root, INodeMap subtreeDepthMap) {
			INodeCursor nc = InitStack(root).Nodes();
			while(nc.Ok) {
				Node v = nc.Node;
		    	// add 1 for the actual node
		    	subtreeDepthMap.SetInt(v, subtreeDepthMap.GetInt(v) + 1);
		    	// influence parent's value, parent is processed later
		    	if(v.FirstInEdge != null) // non-root cond
		    	{
		    		Node parent = v.FirstInEdge.Source;
		    		int newvalue = Math.Max(subtreeDepthMap.GetInt(parent), subtreeDepthMap.GetInt(v));
		    		subtreeDepthMap.SetInt(parent, newvalue);
		    	}
				nc.Next();
			}
		}
		#endregion
		#region unwinded code : SubTreeSizes()
		private static void GetSubTreeSizesNonrecursive(Node root, INodeMap subtreeSizeMap) {
			INodeCursor nc = InitStack(root).Nodes();
			while(nc.Ok) {
				Node v = nc.Node;
				// Children have added their sizes already; adding 1 counts this node, so the map
				// must start at 0.
				subtreeSizeMap.SetInt(v, subtreeSizeMap.GetInt(v) + 1);
				if(v.FirstInEdge != null) {
					Node parent = v.FirstInEdge.Source;
					int newvalue = subtreeSizeMap.GetInt(parent) + subtreeSizeMap.GetInt(v);
					subtreeSizeMap.SetInt(parent, newvalue);
				}
				nc.Next();
			}
		}
		#endregion

		#endregion

		internal class TreeChecker : Dfs {
            public TreeChecker()
            {
                DirectedMode = false;
            }
		    protected override void PreTraverse(Edge edge, Node node, bool treeEdge) 
		    {
		    	if(!treeEdge) {
		    		// In an undirected DFS, any non-tree edge closes a cycle.
		    		throw new InvalidGraphStructureException(null);
				}
		    }
		    protected override void LookFurther(Node node) 
		    {
		    	// Reaching another start node means the graph is not connected.
		    	throw new InvalidGraphStructureException(null);
		    }
		}

		private sealed class TreeEdgeCollector : Dfs {
            public TreeEdgeCollector(EdgeList undirect)
            {
                this.undirect = undirect;
                DirectedMode = false;
            }
		    protected override void PreTraverse(Edge edge, Node node, bool treeEdge) 
		    {
		        // A tree edge with source equal to the node already reached points back toward the
		        // root and must be reversed.
		        if(treeEdge && edge.Source == node) {
		            undirect.Push(edge);
		        }
		    }
            private readonly EdgeList undirect;
        }
	}
}
