/*
 * Runs an iterative depth-first search over a Graph and reports its progress through overridable
 * hooks that subclasses fill in. Start allocates a per-node colour map and, in undirected mode, an
 * edge map of used edges. It traverses from the start node, then, in look-further mode, from each
 * node still unvisited in cursor order, and frees both maps in a finally block. Traverse replaces
 * recursion with TraversalStack frames, each holding a node, the edge it will examine next, the
 * NextEdge iterator state and the node's DFS number. Cancel sets a flag that both loops check.
 */
using System;

namespace zaldaNia.Algorithms
{
	public class Dfs
	{
		/// <summary>
		/// White is null, so an unvisited node is one whose map entry is still null; Gray marks
		/// nodes on the stack and Black marks finished ones.
		/// </summary>
		protected static readonly  object White = null;
		protected static readonly  object Gray = new object();
		protected static readonly  object Black = new object();

		private  IEdgeMap traversedEdges;
		private  int dfsNumberCounter;
		private  int completionNumberCounter;
		private  bool lookFurtherMode;
		private  bool directedMode;
		private  bool canceled;

		protected  INodeMap stateMap;
		/// <summary>
		/// A one-element array lets NextEdge advance the iterator state in place; Traverse saves it
		/// into and restores it from each stack frame.
		/// </summary>
		private readonly  sbyte[] iteratorState = new sbyte[1];

		public Dfs()
		{
			this.directedMode = false;
			this.lookFurtherMode = true;
			this.canceled = false;
		}

		public virtual bool DirectedMode
		{
			set
			{
				this.directedMode = value;
			}
		}

		public virtual bool LookFurtherMode
		{
			set
			{
				this.lookFurtherMode = value;
			}
		}

		public virtual void Start(Graph graph)
		{
			if (graph.NodeCount != 0)
			{
				Start(graph, graph.FirstNode);
			}
		}

		public virtual void Start(Graph graph, Node start)
		{
			// A null start node returns at once, before any map is created.
			if (start != null)
			{
				this.stateMap = graph.CreateNodeMap();
				if (!this.directedMode)
				{
					// Only undirected mode records used edges, so each edge is walked once from
					// either end; directed mode follows out-edges only.
					this.traversedEdges = graph.CreateEdgeMap();
				}
				this.dfsNumberCounter = 0;
				this.completionNumberCounter = 0;
				this.canceled = false;
				// Initial capacity is N+3 capped at 60: 10 nodes give 13 and 100 nodes give 60.
				// Push grows the stack beyond that.
				TraversalStack stack = new TraversalStack(Math.Min(60, graph.N + 3));
				try
				{
					Traverse(stack, start);
					if (this.lookFurtherMode)
					{
						INodeCursor nodeCursor = graph.GetNodeCursor();
						while (nodeCursor.Ok)
						{
							// Cancelling returns here, and the finally block still disposes the
							// maps.
							if (this.canceled)
							{
								return;
							}
							Node node = nodeCursor.Node;
							if (this.stateMap.Get(node) == null)
							{
								// LookFurther is called before each new tree, but not before the
								// first one.
								LookFurther(node);
								Traverse(stack, node);
							}
							nodeCursor.Next();
						}
					}
				}
				finally
				{
					stack = null;
					graph.DisposeNodeMap(this.stateMap);
					this.stateMap = null;
					if (!this.directedMode)
					{
						graph.DisposeEdgeMap(this.traversedEdges);
						this.traversedEdges = null;
					}
				}
			}
		}

		/// <summary>
		/// States: 0 not started, 1 directed out-edges, 2 undirected out-edges that switch to
		/// in-edges when they run out, 3 in-edges. A null return means the node's edges are
		/// exhausted.
		/// </summary>
		private  Edge NextEdge(Node node, Edge edge, sbyte[] state)
		{
			switch (state[0])
			{
				default:
					throw new Exception();
				case 0:
					if (this.directedMode)
					{
						state[0] = 1;
						return node.FirstOutEdge;
					}
					else
					{
						// A node with no out-edges goes straight to state 3 with its first
						// in-edge.
						Edge firstOutEdge = node.FirstOutEdge;
						if (firstOutEdge == null)
						{
							firstOutEdge = node.FirstInEdge;
							state[0] = 3;
							return firstOutEdge;
						}
						state[0] = 2;
						return firstOutEdge;
					}
				case 1:
					return edge.NextOutEdge;
				case 2:
					{
						Edge nextOutEdge = edge.NextOutEdge;
						if (nextOutEdge == null)
						{
							nextOutEdge = node.FirstInEdge;
							state[0] = 3;
						}
						return nextOutEdge;
					}
				case 3:
					return edge.NextInEdge;
			}
		}

		private  void Traverse(TraversalStack stack, Node startNode)
		{
			this.iteratorState[0] = 0;
			Node current = startNode;
			this.stateMap.Set(current, Gray);
			int dfsNumber = this.dfsNumberCounter + 1;
			this.dfsNumberCounter = dfsNumber;
			this.PreVisit(current, dfsNumber);
			Edge firstEdge = this.NextEdge(current, null, this.iteratorState);
			stack.Push(current, firstEdge, this.iteratorState[0], this.dfsNumberCounter);
			while (!stack.IsEmpty())
			{
				if (this.canceled)
				{
					break;
				}
				Edge edge = stack.PeekEdge();
				this.iteratorState[0] = stack.PeekState();
				while (edge != null)
				{
					// An undirected edge already used, such as the tree edge back to the parent,
					// is skipped without calling PreTraverse.
					if (!this.directedMode && this.traversedEdges.GetBool(edge))
					{
						edge = this.NextEdge(current, edge, this.iteratorState);
						stack.UpdateTop(edge, this.iteratorState[0]);
					}
					else
					{
						Node node;
						if (!this.directedMode)
						{
							this.traversedEdges.SetBool(edge, true);
							node = edge.Opposite(current);
						}
						else
						{
							node = edge.Target;
						}
						// An unvisited endpoint makes this a tree edge: a new frame is pushed, and
						// the inner loop continues with that node's first edge.
						if (this.stateMap.Get(node) == null)
						{
							this.PreTraverse(edge, node, true);
							this.stateMap.Set(node, Gray);
							current = node;
							dfsNumber = this.dfsNumberCounter + 1;
							this.dfsNumberCounter = dfsNumber;
							this.PreVisit(current, dfsNumber);
							this.iteratorState[0] = 0;
							edge = this.NextEdge(current, null, this.iteratorState);
							stack.Push(current, edge, this.iteratorState[0], this.dfsNumberCounter);
						}
						else
						{
							// A gray or black endpoint makes this a non-tree edge; the frame moves
							// on to the next edge.
							this.PreTraverse(edge, node, false);
							edge = this.NextEdge(current, edge, this.iteratorState);
							stack.UpdateTop(edge, this.iteratorState[0]);
						}
					}
				}
				// The inner loop exits when the top frame's edge is null, meaning every edge of
				// current is done.
				int nodeDfsNumber = stack.PeekNumber();
				int completionNumber = this.completionNumberCounter + 1;
				this.completionNumberCounter = completionNumber;
				this.PostVisit(current, nodeDfsNumber, completionNumber);
				this.stateMap.Set(current, Black);
				stack.Pop();
				if (!stack.IsEmpty())
				{
					// The parent's frame still holds the tree edge to the finished child, because
					// descending did not advance it. PostTraverse receives that edge, and the
					// parent then steps past it using its saved state.
					Edge treeEdge = stack.PeekEdge();
					this.PostTraverse(treeEdge, current);
					current = stack.PeekNode();
					this.iteratorState[0] = stack.PeekState();
					Edge nextEdge = this.NextEdge(current, treeEdge, this.iteratorState);
					stack.UpdateTop(nextEdge, this.iteratorState[0]);
				}
			}
		}

		protected virtual void PreVisit(Node node, int dfsNumber)
		{
		}

		protected virtual void PostVisit(Node node, int dfsNumber, int compNumber)
		{
		}

		protected virtual void PreTraverse(Edge edge, Node node, bool treeEdge)
		{
		}

		protected virtual void PostTraverse(Edge edge, Node node)
		{
		}

		protected virtual void LookFurther(Node node)
		{
		}

		protected internal virtual void Cancel()
		{
			this.canceled = true;
		}

		/// <summary>
		/// Four parallel arrays share one index, top, which is -1 when the stack is empty.
		/// </summary>
		internal sealed class TraversalStack
		{
			internal TraversalStack(int capacity)
			{
				this.numbers = new int[capacity];
				this.edges = new Edge[capacity];
				this.states = new sbyte[capacity];
				this.nodes = new Node[capacity];
			}

			internal  bool IsEmpty()
			{
				return this.top < 0;
			}

			/// <summary>
			/// Pop does not check for an empty stack; Traverse pops only after its loop has
			/// confirmed a frame exists.
			/// </summary>
			internal  void Pop()
			{
				this.top--;
			}

			internal  Node PeekNode()
			{
				return this.nodes[this.top];
			}

			internal  Edge PeekEdge()
			{
				return this.edges[this.top];
			}

			internal  sbyte PeekState()
			{
				return this.states[this.top];
			}

			internal  int PeekNumber()
			{
				return this.numbers[this.top];
			}

			internal  int Push(Node node, Edge edge, sbyte state, int number)
			{
				this.top++;
				// When full, all four arrays grow to 2*(top+1): with capacity 60, top reaches 60
				// and the arrays become 122 long.
				if (this.top == this.nodes.Length)
				{
					int num = 2 * (this.top + 1);
					Node[] array = new Node[num];
					Array.Copy(this.nodes, 0, array, 0, this.nodes.Length);
					this.nodes = array;
					Edge[] array2 = new Edge[num];
					Array.Copy(this.edges, 0, array2, 0, this.edges.Length);
					this.edges = array2;
					int[] array3 = new int[num];
					Array.Copy(this.numbers, 0, array3, 0, this.numbers.Length);
					this.numbers = array3;
					sbyte[] array4 = new sbyte[num];
					Array.Copy(this.states, 0, array4, 0, this.states.Length);
					this.states = array4;
				}
				this.nodes[this.top] = node;
				this.edges[this.top] = edge;
				this.states[this.top] = state;
				// The stored number is returned, but Traverse ignores it.
				return this.numbers[this.top] = number;
			}

			internal  void UpdateTop(Edge edge, sbyte state)
			{
				this.edges[this.top] = edge;
				this.states[this.top] = state;
			}

			internal sbyte[] states;
			internal Edge[] edges;
			internal int[] numbers;
			internal Node[] nodes;
			internal int top = -1;
		}
	}
}
