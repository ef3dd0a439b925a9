/*
 * Lists paths from a source to a target, cheapest first, by ranking detours off a shortest-path
 * tree. PathCursor.Initialize reverses every edge and runs Dijkstra from the target. This gives
 * each node its distance to the target and its next edge toward it. It then restores the edges and
 * returns that shortest path first. Next it gives non-tree edges a reduced cost, builds one
 * persistent detour heap per node (shared with its tree parent through MergeTrees) and seeds a
 * candidate heap. Each Advance pops the cheapest candidate, rebuilds its path from the chain of
 * detours and pushes its successors.
 */
namespace zaldaNia.Algorithms
{
	internal class KShortestPaths
	{
		/// <summary>
		/// Per node index, the root of the merged detour heap for that node and every node after it
		/// on its tree path to the target, or null when none of them has an eligible detour.
		/// PathCursor writes these four fields in Initialize and reads them in Advance, so they
		/// must not be replaced while a cursor is still in use.
		/// </summary>
		private PathNode[] pathTrees;

		private Node[] nodes;

		/// <summary>
		/// Extra cost of taking an edge instead of the tree edge: cost(e) + dist(head) -
		/// dist(tail); e.g. cost 5, tail distance 7, head distance 4 gives 2. Left at 0 for tree
		/// edges.
		/// </summary>
		private IEdgeMap reducedCosts;

		/// <summary>
		/// Set only for non-tree edges whose head has a finite distance to the target; only these
		/// become detours.
		/// </summary>
		private IEdgeMap eligibleEdges;

		/// <summary>
		/// Drains a cursor whose rank and count limits are both k, so the list holds at most k
		/// paths and is empty when the target is unreachable.
		/// </summary>
		public virtual YList CollectPaths(Graph graph, IDataProvider costs, Node source, Node target, int k)
		{
			YList paths = new YList();
			paths.AddAll(new PathCursor(this, graph, costs, source, target, k, k));
			return paths;
		}

		public virtual ICursor GetPathCursor(Graph graph, IDataProvider costs, Node source, Node target, int k)
		{
			// Here k caps only the count; rank 31 sizes the initial candidate storage and switches
			// on the detour search, and that storage grows when needed.
			return new PathCursor(this, graph, costs, source, target, 31, k);
		}

		/// <summary>
		/// Builds pathTrees[nodeIndex] from the node's eligible out-edges: the cheapest by reduced
		/// cost becomes the PathNode's edge (the earlier one wins ties), the rest form its Children
		/// heap, and the node is then inserted into the parent's tree. The parent's tree must
		/// already exist. With no eligible edge the node shares the parent's tree unchanged.
		/// </summary>
		internal virtual void UpdateNode(int nodeIndex, int parentIndex)
		{
			PathNode parentTree = (parentIndex != -1 ? pathTrees[parentIndex] : null);
			// Counts each eligible edge after the first, so it equals the number of non-best edges
			// gathered below.
			int otherCount = 0;
			Edge bestEdge = null;
			for (Edge edge = nodes[nodeIndex].FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				bool eligible = eligibleEdges.GetBool(edge);
				double cost = reducedCosts.GetDouble(edge);
				if (eligible)
				{
					if (bestEdge == null)
					{
						bestEdge = edge;
					}
					else
					{
						if (cost < reducedCosts.GetDouble(bestEdge))
						{
							bestEdge = edge;
						}
						otherCount++;
					}
				}
			}
			if (bestEdge != null)
			{
				pathTrees[nodeIndex] = new PathNode();
				pathTrees[nodeIndex].Edge = bestEdge;
				pathTrees[nodeIndex].ChildCount = otherCount;
				pathTrees[nodeIndex].NodeIndex = nodeIndex;
				if (otherCount > 0)
				{
					Edge[] others = new Edge[otherCount];
					int otherIndex = 0;
					System.Collections.Generic.IComparer<object> comparer;
					Edge edge;
					for (edge = nodes[nodeIndex].FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						if (eligibleEdges.GetBool(edge) && edge != bestEdge)
						{
							others[otherIndex++] = edge;
						}
					}
					comparer = new EdgeCostComparer(this);
					PathNode tree = pathTrees[nodeIndex];
					// The array is heapified in place: ItemAt(0) is the cheapest remaining detour,
					// and slots 2i+1 and 2i+2 are what Advance steps into.
					tree.Children = new MinHeap(others, comparer);
				}
				else
				{
					pathTrees[nodeIndex].Children = null;
				}
				// Only nodes on the insertion route are cloned, so the parent's tree stays valid
				// for its other children.
				pathTrees[nodeIndex] = MergeTrees(parentTree, pathTrees[nodeIndex]);
			}
			else
			{
				pathTrees[nodeIndex] = parentTree;
			}
		}

		/// <summary>
		/// Follows each node's predecessor edge to its Target, appending the edges until reaching
		/// 'to', which must lie on the tree path from 'from'; from == to appends nothing.
		/// </summary>
		internal virtual void AppendPathEdges(Node from, Node to, IDataProvider predecessors, EdgeList path)
		{
			Edge edge;
			Node current = from;
			while (current != to)
			{
				edge = (Edge) predecessors.Get(current);
				path.Add(edge);
				current = edge.Target;
			}
		}

		/// <summary>
		/// Persistent insert of a one-node tree into a heap ordered by the reduced cost of each
		/// node's edge. The existing root is shallow-cloned and deepened, the insert goes into the
		/// shallower side, and the cheaper of copy and added stays on top; on ties the existing one
		/// stays on top. Subtrees not on the route are shared, not copied.
		/// </summary>
		internal virtual PathNode MergeTrees(PathNode existing, PathNode added)
		{
			if (existing == null)
			{
				added.Left = added.Right = null;
				added.Depth = 0;
				return added;
			}
			PathNode copy = (PathNode) existing.Clone();
			copy.Depth++;
			// Left when empty or when the right is deeper, e.g. left depth 1, right depth 2 goes
			// left.
			bool goLeft = copy.Left == null || copy.Right != null && copy.Right.Depth > copy.Left.Depth;
			if (reducedCosts.GetDouble(copy.Edge) > reducedCosts.GetDouble(added.Edge))
			{
				added.Left = copy.Left;
				added.Right = copy.Right;
				added.Depth = copy.Depth;
				if (goLeft)
				{
					added.Left = MergeTrees(added.Left, copy);
				}
				else
				{
					added.Right = MergeTrees(added.Right, copy);
				}
				return added;
			}
			if (goLeft)
			{
				copy.Left = MergeTrees(copy.Left, added);
			}
			else
			{
				copy.Right = MergeTrees(copy.Right, added);
			}
			return copy;
		}

		/// <summary>
		/// Forward-only cursor: Current is the latest path as an EdgeList, Ok turns false once no
		/// path is left, and Next computes the next one.
		/// </summary>
		internal class PathCursor : ICursor
		{
			internal Graph Graph;

			internal IDataProvider CostProvider;

			internal Node SourceNode;

			internal Node TargetNode;

			/// <summary>
			/// Sizes CandidateList and the candidate heap; detours are set up only when it exceeds
			/// 1.
			/// </summary>
			internal int RankLimit;

			/// <summary>
			/// Most paths reported, the first shortest path included.
			/// </summary>
			internal int CountLimit;

			internal int PathsFound;

			/// <summary>
			/// Scratch record filled and cloned onto the heap; its Parent is the candidate just
			/// popped, so every clone links back to it.
			/// </summary>
			internal Candidate RootCandidate;

			internal INodeMap PredecessorEdges;

			internal INodeMap Distances;

			internal MinHeap CandidateHeap;

			internal Candidate[] CandidateList;

			internal int CandidateCount;

			internal EdgeList CurrentPath;

			private readonly KShortestPaths outer;

			internal PathCursor(KShortestPaths owner, Graph graph, IDataProvider costs, Node source, Node target, int rankLimit, int countLimit)
			{
				outer = owner;
				Graph = graph;
				CostProvider = costs;
				SourceNode = source;
				TargetNode = target;
				RankLimit = rankLimit;
				CountLimit = countLimit;
				Initialize();
			}

			public virtual bool Ok
			{
				get
				{
					return CurrentPath != null;
				}

			}

			public virtual void  Next()
			{
				Advance();
			}

			public virtual object Current
			{
				get
				{
					return CurrentPath;
				}

			}

			/// <summary>
			/// Dijkstra on the reversed graph from the target fills Distances with each node's
			/// distance to the target and PredecessorEdges with its edge toward it. The edges are
			/// reversed back so edge.Target again points toward the target for AppendPathEdges.
			/// </summary>
			internal virtual void  Initialize()
			{
				CurrentPath = null;
				object[] predecessors = new Edge[Graph.N];
				PredecessorEdges = Util.Maps.CreateIndexNodeMap(predecessors);
				Distances = Util.Maps.CreateIndexNodeMap(new double[Graph.N]);
				IEdgeCursor reverseCursor = Graph.GetEdgeCursor();
				while (reverseCursor.Ok)
				{
					Graph.ReverseEdge(reverseCursor.Edge);
					reverseCursor.Next();
				}
				ShortestPaths.Dijkstra(Graph, TargetNode, true, CostProvider, Distances, PredecessorEdges);
				EdgeList shortest;
				IEdgeCursor restoreCursor = Graph.GetEdgeCursor();
				while (restoreCursor.Ok)
				{
					Graph.ReverseEdge(restoreCursor.Edge);
					restoreCursor.Next();
				}
				shortest = new EdgeList();
				// No predecessor means the target is unreachable unless source equals target,
				// which yields an empty path; otherwise CurrentPath stays null and Ok is false.
				if (PredecessorEdges.Get(SourceNode) != null || SourceNode == TargetNode)
				{
					outer.AppendPathEdges(SourceNode, TargetNode, PredecessorEdges, shortest);
					CurrentPath = shortest;
					if (RankLimit > 1)
					{
						outer.nodes = Graph.GetNodeArray();
						outer.pathTrees = new PathNode[Graph.N];
						outer.reducedCosts = Util.Maps.CreateIndexEdgeMap(new double[Graph.E]);
						outer.eligibleEdges = Util.Maps.CreateIndexEdgeMap(new bool[Graph.E]);
						ObjectStack queue;
						INodeCursor nodeCursor = Graph.GetNodeCursor();
						while (nodeCursor.Ok)
						{
							Node node = nodeCursor.Node;
							Edge treeEdge = (Edge) PredecessorEdges.Get(node);
							for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
							{
								// Tree edges are skipped so they are never offered as detours.
								if (edge != treeEdge && Distances.GetDouble(edge.Target) < double.MaxValue)
								{
									double reduced = CostProvider.GetDouble(edge) - (Distances.GetDouble(node) - Distances.GetDouble(edge.Target));
									outer.reducedCosts.SetDouble(edge, reduced);
									outer.eligibleEdges.SetBool(edge, true);
								}
							}
							nodeCursor.Next();
						}
						// Walk from the target over tree children: a node is pushed only by its
						// tree parent, so the parent's tree exists before UpdateNode reads it. The
						// target has no predecessor and gets parent -1.
						queue = new ObjectStack(Graph.N);
						queue.Push(TargetNode);
						while (!queue.IsEmpty())
						{
							Node current = (Node) queue.Pop();
							Edge predecessor = (Edge) PredecessorEdges.Get(current);
							outer.UpdateNode(current.Index, predecessor == null ? - 1 : predecessor.Target.Index);
							for (Edge inEdge = current.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
							{
								Node inSource = inEdge.Source;
								if (PredecessorEdges.Get(inSource) == inEdge)
								{
									queue.Push(inSource);
								}
							}
						}
						// When no node on the source's tree path has a detour, CandidateHeap stays
						// null and only the shortest path is produced.
						if (outer.pathTrees[SourceNode.Index] != null)
						{
							System.Collections.Generic.IComparer<object> comparer = new ByCostComparer();
							CandidateList = new Candidate[RankLimit + 1];
							CandidateCount = 0;
							RootCandidate = new Candidate();
							RootCandidate.Cost = outer.reducedCosts.GetDouble(outer.pathTrees[SourceNode.Index].Edge);
							RootCandidate.Slot = - 1;
							RootCandidate.Tree = outer.pathTrees[SourceNode.Index];
							RootCandidate.Parent = null;
							CandidateHeap = new MinHeap(4 * (RankLimit + 1), comparer);
							CandidateHeap.Push(RootCandidate.Clone());
						}
					}
					// The shortest path counts toward CountLimit.
					PathsFound++;
				}
			}

			/// <summary>
			/// Pops the cheapest candidate, turns it into a path and pushes its successors: moves
			/// within the same detour heap, which swap the last detour for the next cheaper one,
			/// and a jump into the heap of the last detour's head, which adds a further detour.
			/// CurrentPath stays null once the heap is empty or CountLimit is passed.
			/// </summary>
			internal virtual void  Advance()
			{
				CurrentPath = null;
				if (CandidateHeap != null && !CandidateHeap.IsEmpty())
				{
					Candidate candidate;
					Edge edge;
					EdgeList sidetracks;
					Candidate parent;
					EdgeList path;
					Node current;
					int slot;
					Edge lastEdge;
					PathNode tree;
					double cost;
					PathsFound++;
					if (PathsFound <= CountLimit)
					{
						// Peeked here, popped only after the path is built.
						candidate = (Candidate) CandidateHeap.ItemAt(0);
						sidetracks = new EdgeList();
						if (candidate.Slot == - 1)
						{
							edge = candidate.Tree.Edge;
						}
						else
						{
							edge = (Edge) candidate.Tree.Children.ItemAt(candidate.Slot);
						}
						sidetracks.Push(edge);
						// A parent's edge is kept only when the step to its child was a jump into
						// another node's heap (child slot -1 and child tree not the parent's Left
						// or Right); a step within one heap replaced the parent's edge, so that
						// edge is dropped.
						for (; (parent = candidate.Parent) != null; candidate = parent)
						{
							if (parent.Slot != - 1 || candidate.Slot != 0 && candidate.Tree != parent.Tree.Left && candidate.Tree != parent.Tree.Right)
							{
								if (parent.Slot < 0 || candidate.Slot == - 1)
								{
									if (parent.Slot == - 1)
									{
										edge = parent.Tree.Edge;
									}
									else
									{
										edge = (Edge) parent.Tree.Children.ItemAt(parent.Slot);
									}
									sidetracks.Push(edge);
								}
							}
						}
						// Joins tree segments and detours: follow tree edges to each detour's
						// tail, take the detour, go on from its head, and finish along the tree to
						// the target.
						path = new EdgeList();
						current = SourceNode;
						IEdgeCursor sidetrackCursor = sidetracks.Edges();
						while (sidetrackCursor.Ok)
						{
							Edge sidetrack = sidetrackCursor.Edge;
							outer.AppendPathEdges(current, sidetrack.Source, PredecessorEdges, path);
							current = sidetrack.Target;
							path.Add(sidetrack);
							sidetrackCursor.Next();
						}
						outer.AppendPathEdges(current, TargetNode, PredecessorEdges, path);
						CurrentPath = path;
						if (CandidateList.Length <= CandidateCount)
						{
							Candidate[] grown = new Candidate[CandidateList.Length + System.Math.Min(CandidateList.Length, 1024)];
							System.Array.Copy(CandidateList, 0, grown, 0, CandidateList.Length);
							CandidateList = grown;
						}
						CandidateList[CandidateCount++] = RootCandidate.Parent = (Candidate) CandidateHeap.Pop();
						slot = RootCandidate.Parent.Slot;
						tree = RootCandidate.Parent.Tree;
						cost = RootCandidate.Parent.Cost;
						// The root edge of a tree was taken: successors are the roots of its two
						// subtrees and slot 0 of its Children heap.
						if (slot == - 1)
						{
							lastEdge = tree.Edge;
							RootCandidate.Slot = - 1;
							if (tree.Left != null)
							{
								RootCandidate.Tree = tree.Left;
								// E.g. popped cost 5, last edge reduced cost 2, left root edge 3:
								// 5 + 3 - 2 = 6.
								RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Edge) - outer.reducedCosts.GetDouble(lastEdge);
								CandidateHeap.Push(RootCandidate.Clone());
							}
							if (tree.Right != null)
							{
								RootCandidate.Tree = tree.Right;
								RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Edge) - outer.reducedCosts.GetDouble(lastEdge);
								CandidateHeap.Push(RootCandidate.Clone());
							}
							if (tree.ChildCount > 0)
							{
								RootCandidate.Slot = 0;
								RootCandidate.Tree = tree;
								RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Children.ItemAt(0)) - outer.reducedCosts.GetDouble(lastEdge);
								CandidateHeap.Push(RootCandidate.Clone());
							}
						}
						else
						{
							// Inside a Children heap, successors are array children 2*slot+1 and
							// 2*slot+2 where present.
							lastEdge = (Edge) tree.Children.ItemAt(slot);
							RootCandidate.Tree = tree;
							int child = 2 * slot + 1;
							if (tree.ChildCount > child)
							{
								RootCandidate.Slot = child;
								RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Children.ItemAt(child)) - outer.reducedCosts.GetDouble(lastEdge);
								CandidateHeap.Push(RootCandidate.Clone());
								if (tree.ChildCount > (child = child + 1))
								{
									RootCandidate.Slot = child;
									RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Children.ItemAt(child)) - outer.reducedCosts.GetDouble(lastEdge);
									CandidateHeap.Push(RootCandidate.Clone());
								}
							}
						}
						// Jump successor: keep the last detour and add the cheapest one on its
						// head's tree path, raising the cost by that edge's reduced cost.
						if (outer.pathTrees[lastEdge.Target.Index] != null)
						{
							RootCandidate.Slot = - 1;
							RootCandidate.Tree = outer.pathTrees[lastEdge.Target.Index];
							RootCandidate.Cost = cost + outer.reducedCosts.GetDouble(RootCandidate.Tree.Edge);
							CandidateHeap.Push(RootCandidate.Clone());
						}
					}
				}
			}

			public virtual void  Prev()
			{
				throw new System.NotSupportedException("prev() not supported");
			}

			public virtual void  ToFirst()
			{
				throw new System.NotSupportedException("toFirst() not supported");
			}

			public virtual void  ToLast()
			{
				throw new System.NotSupportedException("toLast() not supported");
			}

			public virtual int Size
			{
				get
				{
					throw new System.NotSupportedException("size() not supported");
				}

			}

			private sealed class ByCostComparer : System.Collections.Generic.IComparer<object>
			{
				public ByCostComparer()
				{
				}

				public int Compare(object edge1, object edge2)
				{
					return Util.Comparers.Compare(((Candidate) edge1).Cost, ((Candidate) edge2).Cost);
				}
			}
		}

		/// <summary>
		/// Compares by the owner's current reducedCosts, which must be filled before a Children
		/// heap is built.
		/// </summary>
		private sealed class EdgeCostComparer : System.Collections.Generic.IComparer<object>
		{
			private readonly KShortestPaths owner;

			public EdgeCostComparer(KShortestPaths owner)
			{
				this.owner = owner;
			}

			public int Compare(object edge1, object edge2)
			{
				return Util.Comparers.Compare(owner.reducedCosts.GetDouble(edge1), owner.reducedCosts.GetDouble(edge2));
			}
		}

		/// <summary>
		/// Persistent heap node: Edge is the cheapest detour leaving node NodeIndex, Children holds
		/// its ChildCount other detours, Left and Right are merged subtrees, and Depth picks
		/// MergeTrees' side.
		/// </summary>
		internal class PathNode : System.ICloneable
		{
			internal PathNode Left;

			internal PathNode Right;

			internal int Depth;

			internal Edge Edge;

			internal MinHeap Children;

			internal int ChildCount;

			internal int NodeIndex;

			public virtual object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// A ranked path: Parent is the candidate it extends, and Tree with Slot locates its last
		/// detour (-1 for Tree.Edge, otherwise a Children index). Cost is the summed reduced cost,
		/// the path's excess over the shortest.
		/// </summary>
		internal class Candidate : System.ICloneable
		{
			internal PathNode Tree;

			internal int Slot;

			internal Candidate Parent;

			internal double Cost;

			public virtual object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// Array min-heap: smallest at index 0, children of i at 2i+1 and 2i+2.
		/// </summary>
		internal class MinHeap
		{
			internal object[] Items;

			internal System.Collections.Generic.IComparer<object> Comparer;

			internal int Count;

			internal int Capacity;

			internal MinHeap(int capacity, System.Collections.Generic.IComparer<object> comparer)
			{
				Items = new object[capacity];
				Comparer = comparer;
				Capacity = capacity;
			}

			/// <summary>
			/// Uses the given array itself and heapifies bottom-up from index length/2 - 1.
			/// </summary>
			internal MinHeap(object[] items, System.Collections.Generic.IComparer<object> comparer)
			{
				Items = items;
				Comparer = comparer;
				Count = items.Length;
				for (int index = items.Length / 2 - 1; index >= 0; index--)
				{
					SiftDown(index);
				}
			}

			/// <summary>
			/// Shifts smaller children up into a hole; the loop covers nodes with two children and
			/// the check after it covers a lone last child, e.g. Count 4 where node 1 has only
			/// child 3.
			/// </summary>
			internal virtual void  SiftDown(int index)
			{
				object item = Items[index];
				int hole = index;
				int child = 2 * index + 1;
				int last = Count - 1;
				for (; child < last;child = 2 * child + 1)
				{
					if (Comparer.Compare(Items[child], Items[child + 1]) > 0)
					{
						child++;
					}
					if (Comparer.Compare(item, Items[child]) <= 0)
					{
						break;
					}
					Items[hole] = Items[child];
					hole = child;
				}
				if (child == last && Comparer.Compare(item, Items[child]) > 0)
				{
					Items[hole] = Items[child];
					hole = child;
				}
				Items[hole] = item;
			}

			/// <summary>
			/// Grows by the smaller of twice the capacity and 1024, then moves larger parents down
			/// into the hole; equal items stay above.
			/// </summary>
			internal virtual void  Push(object item)
			{
				int hole;
				if (Count == Capacity)
				{
					Capacity += System.Math.Min(2 * Capacity, 1024);
					object[] grown = new object[Capacity];
					System.Array.Copy(Items, 0, grown, 0, Items.Length);
					Items = grown;
				}
				hole = Count;
				if (hole > 0)
				{
					for (int parent = (hole - 1) / 2; Comparer.Compare(Items[parent], item) > 0; parent = (hole - 1) / 2)
					{
						Items[hole] = Items[parent];
						hole = parent;
						if (parent <= 0)
						{
							break;
						}
					}
				}
				Items[hole] = item;
				Count++;
			}

			/// <summary>
			/// Moves the last item to the root and sifts it down; the heap must not be empty.
			/// </summary>
			internal virtual object Pop()
			{
				object top = Items[0];
				Count--;
				Items[0] = Items[Count];
				SiftDown(0);
				return top;
			}

			internal virtual bool IsEmpty()
			{
				return Count == 0;
			}

			internal virtual int GetCount()
			{
				return Count;
			}

			internal virtual object ItemAt(int index)
			{
				return Items[index];
			}
		}
	}
}
