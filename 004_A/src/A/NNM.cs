namespace A
{
    /// <summary>
	/// Depth first search in graphs.
	/// Subclasses are informed about the progress of the search by overriding the protected callback methods.
	/// </summary>
	public class NNM
	{
        /// <summary>Marks a node that has not been reached yet.</summary>
        protected static readonly System.Object Z = null;
        /// <summary>Marks a node that has been reached but is not completed yet.</summary>
		protected static readonly System.Object Q = new System.Object();
        /// <summary>Marks a completed node.</summary>
		protected static readonly System.Object F = new System.Object();

        /// <summary>
        /// The search of a node resumes its edge iteration in one of these modes; each stack frame
        /// stores the mode next to the edge it resumes with.
        /// </summary>
        private const sbyte ResumeStart = 0;
        private const sbyte ResumeDirectedOut = 1;
        private const sbyte ResumeUndirectedOut = 2;
        private const sbyte ResumeUndirectedIn = 3;

        /// <summary>
        /// Only used when edges are undirected: an edge is reached from both of its ends, and this
        /// map keeps it from being traversed twice.
        /// </summary>
        private TMM edgeVisited;

        private int dfsNumCounter;
		private int completionNumCounter;

        private bool lookFurther = true;

        private bool directedMode = false;

		private bool canceled = false;

        /// <summary>
        /// Holds the state of each node during the search, i.e. <see cref="Z"/>, <see cref="Q"/> or <see cref="F"/>.
        /// </summary>
        protected VMM J;
        /// <summary>
        /// One-element array so that getNextEdge can hand the updated mode back to its caller; the
        /// array is shared by all frames, so every frame's own mode is copied back in from the
        /// stack before use.
        /// </summary>
        private readonly sbyte[] resumeMode;

        public NNM()
            : base()
        {
            resumeMode = new sbyte[1];
        }

		/// <summary>
		/// Defines whether edges are followed in their direction only.
		/// If false, edges are traversed in both directions.
		/// </summary>
		public virtual bool LM
		{
			set
			{
				this.directedMode = value;
			}
		}

		/// <summary>
		/// Defines whether the search continues with the nodes that were not reached from the start node.
		/// Each such continuation starts a new search tree.
		/// </summary>
		public virtual bool OM
		{
			set
			{
				this.lookFurther = value;
			}
		}

        /// <summary>
		/// Performs a depth first search starting at the first node of the graph.
		/// </summary>
		/// <param name="graph"> The graph to examine </param>
		public virtual void EM(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			if (graph.NL == 0)
			{
				return;
			}
			EM(graph, graph.UL);
		}

		/// <summary>
		/// Performs a depth first search based on the given node.
		/// May result in multiple search trees if the graph is disconnected.
		/// </summary>
		/// <param name="graph"> The nodes and edges to examine </param>
		/// <param name="startNode"> The node to start the DFS from </param>
		public virtual void EM(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM startNode)
		{
			if (startNode == null)
			{
				return;
			}

			//initialize structures
			J = graph.WL();
			if (!directedMode)
			{
				edgeVisited = graph.NO();
			}
			dfsNumCounter = 0;
			completionNumCounter = 0;
			canceled = false;

			// Initial capacity only, capped at 60; Push grows the arrays when a deeper path is
			// met.
			int stackSize = (System.Math.Min(60,graph.WM + 3));

			DfsStack stackInfo = new DfsStack(stackSize);

			// The node and edge maps come from the graph and are handed back in the finally block,
			// also when a callback throws.
			try
			{
				//traverse from the start node
				visitNode(stackInfo, startNode);

				//visit nodes
				if (lookFurther)
				{
					//start a new search tree at every node that has not been reached yet
					for (IMM it = graph.KL(); it.R && !canceled; it.H())
					{
						DLM node = it.JM;

						// node not visited?
						if (J.K(node) == null)
						{
							UM(node);
							visitNode(stackInfo, node);
						}
					}
				}
			}
			finally
			{
				stackInfo = null;
				graph.MO(J);
				J = null;
				if (!directedMode)
				{
					graph.LO(edgeVisited);
					edgeVisited = null;
				}
			}
		}

        /// <summary>
        /// Returns the edge after lastEdge for the given node and updates mode[0]. In undirected
        /// mode the outgoing edges come first, then the incoming ones; a null result means the node
        /// has no edges left.
        /// </summary>
        private PNM getNextEdge(DLM node, PNM lastEdge, sbyte[] mode)
		{
			PNM edge, nextEdge;

			switch (mode[0])
			{
				// lastEdge is never null here, since this mode is only set after an edge was
				// returned.
				case ResumeUndirectedOut:
					//continue with the outgoing edges, then switch to the incoming ones
					nextEdge = lastEdge.LM;
					if (nextEdge != null)
					{
						return nextEdge;
					}
					nextEdge = node.KM;
					mode[0] = ResumeUndirectedIn;
					return nextEdge;

				//iteration not yet started: fetch first edge
				case ResumeStart:
					if (!directedMode)
					{
						edge = node.YM;
						if (edge != null)
						{
							mode[0] = ResumeUndirectedOut;
							return edge;
						}
						edge = node.KM;
						mode[0] = ResumeUndirectedIn;
						return edge;
					}
					mode[0] = ResumeDirectedOut;
					return node.YM;

				case ResumeUndirectedIn:
					return lastEdge.OM;

				case ResumeDirectedOut:
					return lastEdge.LM;

				// Reached only if a frame holds a mode outside the four constants.
				default:
					throw new System.Exception();
			}
        }

        /// <summary>
        /// Iterative search with an explicit stack, so deep graphs do not overflow the call stack.
        /// Each frame holds a node, the edge to resume with, its resume mode and its dfs number.
        /// </summary>
        private void visitNode(DfsStack stackInfo, DLM startNode)
		{
			resumeMode[0] = ResumeStart;

			DLM currNode = startNode;
			J.P(currNode, Q);

			NM(currNode, ++dfsNumCounter);

			PNM edge = getNextEdge(currNode, null, resumeMode);
			stackInfo.Push(currNode, edge, resumeMode[0], dfsNumCounter);

			while (!stackInfo.IsEmpty() && !canceled)
			{
				edge = stackInfo.PeekEdge();
				resumeMode[0] = stackInfo.PeekMode();

				while (edge != null)
				{
					// An edge found in the map was already followed from its other end and is
					// skipped without a callback.
					if (!directedMode && edgeVisited.I(edge))
					{
						//edge has already been traversed from its other end
						edge = getNextEdge(currNode, edge, resumeMode);
						stackInfo.SetTop(edge, resumeMode[0]);
						continue;
					}

					DLM nextNode;
					if (directedMode)
					{
						nextNode = edge.H;
					}
					else
					{
						// The edge is marked before it is followed, so its other end skips it
						// later.
						edgeVisited.V(edge, true);
						// For a self-loop W returns the current node itself, which is already
						// marked and so is handled as a non-tree edge.
						nextNode = edge.W(currNode);
					}

					// Any state other than null, reached or completed, gives a non-tree edge.
					if (J.K(nextNode) != null)
					{
						MM(edge, nextNode, false);
						edge = getNextEdge(currNode, edge, resumeMode);
						stackInfo.SetTop(edge, resumeMode[0]);
					}
					else
					{
						MM(edge, nextNode, true);
						J.P(nextNode, Q);
						currNode = nextNode;
						NM(currNode, ++dfsNumCounter);
						// The new node's edge iteration starts over; the frame of its parent keeps
						// the tree edge as its resume point.
						resumeMode[0] = ResumeStart;
						edge = getNextEdge(currNode, null, resumeMode);
						stackInfo.Push(currNode, edge, resumeMode[0], dfsNumCounter);
					}
				}

				//all edges of the current node are done
				TM(currNode, stackInfo.PeekDfsNum(), ++completionNumCounter);
				J.P(currNode, F);
				stackInfo.Pop();
				if (!stackInfo.IsEmpty())
				{
					// The parent frame still holds the tree edge that led to the completed node;
					// the parent continues after it.
					PNM treeEdge = stackInfo.PeekEdge();
					SM(treeEdge, currNode);
					currNode = stackInfo.PeekNode();
					resumeMode[0] = stackInfo.PeekMode();
					PNM nextEdge = getNextEdge(currNode, treeEdge, resumeMode);
					stackInfo.SetTop(nextEdge, resumeMode[0]);
				}
			}
        }

        /// <summary>
        /// Called when a node is reached for the first time.
        /// </summary>
        /// <param name="node">the reached node</param>
        /// <param name="dfsNum">the order in which the node was reached</param>
        protected virtual void NM(DLM node, int dfsNum)
		{
		}

        /// <summary>
        /// Called when all edges of a node have been handled.
        /// </summary>
        /// <param name="node">the completed node</param>
        /// <param name="dfsNum">the order in which the node was reached</param>
        /// <param name="compNum">the order in which the node was completed</param>
        protected virtual void TM(DLM node, int dfsNum, int compNum)
		{
		}

        /// <summary>
        /// Called when an edge is traversed.
        /// </summary>
        /// <param name="edge">the traversed edge</param>
        /// <param name="node">the node at the far end of the edge</param>
        /// <param name="treeEdge">true if the node has been reached through this edge for the first time</param>
        protected virtual void MM(PNM edge, DLM node, bool treeEdge)
		{
		}

        /// <summary>
        /// Called when the search returns over a tree edge after the node reached by it has been completed.
        /// </summary>
        /// <param name="edge">the tree edge</param>
        /// <param name="node">the completed node</param>
        protected virtual void SM(PNM edge, DLM node)
		{
        }

        /// <summary>
        /// Called when a new search tree is started at the given node.
        /// </summary>
        protected virtual void UM(DLM node)
		{
		}

        /// <summary>
        /// Stops the search.
        /// </summary>
        protected internal virtual void JM()
		{
			// The flag is only read between edges, so the search stops after the current step, not
			// at once.
			canceled = true;
		}

        internal sealed class DfsStack
        {
            internal sbyte[] modes;
            internal PNM[] edges;
            internal int[] dfsNums;
            internal DLM[] nodes;
            internal int top = -1;

            internal DfsStack(int size)
            {
                dfsNums = new int[size];
                edges = new PNM[size];
                modes = new sbyte[size];
                nodes = new DLM[size];
            }

            internal bool IsEmpty()
            {
                return top < 0;
            }

            internal void Pop()
            {
                top--;
            }

            internal DLM PeekNode()
            {
                return nodes[top];
            }

            internal PNM PeekEdge()
            {
                return edges[top];
            }

            internal sbyte PeekMode()
            {
                return modes[top];
            }

            internal int PeekDfsNum()
            {
                return dfsNums[top];
            }

            /// <summary>
            /// When full, the arrays grow to twice the new size, e.g. from 60 to 122 on the 61st
            /// push. All four arrays are grown together so that the same index stays valid in each
            /// of them.
            /// </summary>
            internal int Push(DLM node, PNM edge, sbyte mode, int dfsNum)
            {
                top++;
                if (top == nodes.Length)
                {
                    int newSize = (top + 1) * 2;
                    DLM[] newNodes = new DLM[newSize];
                    System.Array.Copy(nodes, 0, newNodes, 0, nodes.Length);
                    nodes = newNodes;
                    PNM[] newEdges = new PNM[newSize];
                    System.Array.Copy(edges, 0, newEdges, 0, edges.Length);
                    edges = newEdges;
                    int[] newDfsNums = new int[newSize];
                    System.Array.Copy(dfsNums, 0, newDfsNums, 0, dfsNums.Length);
                    dfsNums = newDfsNums;
                    sbyte[] newModes = new sbyte[newSize];
                    System.Array.Copy(modes, 0, newModes, 0, modes.Length);
                    modes = newModes;
                }
                nodes[top] = node;
                edges[top] = edge;
                modes[top] = mode;
                // Returns the stored dfs number.
                return dfsNums[top] = dfsNum;
            }

            internal void SetTop(PNM edge, sbyte mode)
            {
                edges[top] = edge;
                modes[top] = mode;
            }
        }
	}
}
