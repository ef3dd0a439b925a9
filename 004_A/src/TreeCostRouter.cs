/*
 * Embeds paths in a planar structure and weighs the choice between two directions by edge weights
 * plus memoized subtree costs. ComputeSubtreeCost fills CachedCosts, which InitializeNodes resets.
 * TryEmbedPath and MoveEdgesToSide use those costs to compare directions and to weight new links.
 * TryEmbedPath repeats rounds that explore both directions from the current node, keeps the
 * cheaper one and contracts through the arc it reached. It stops when that arc matches the target
 * index or when both directions are blocked. Initialize and AcceptsItem first check with a
 * TreeOrdering and, if it is accepted, switch to a FaceSizeNodeOrdering.
 */
using Graph=zaldaNia.Algorithms.Graph;


	
	internal class TreeCostRouter : PlanarEmbedder
	{

		
      /// <summary>
      /// Memoized subtree costs indexed by a node's GetDegree value; -1 marks an entry that is not
      /// computed yet.
      /// </summary>
      internal int[] CachedCosts;

      public TreeCostRouter()
		{
      }

      internal TreeCostRouter(GraphProcessor ordering):base(ordering)
		{
      }

      /// <summary>
      /// Rebuilds the cache on each node initialization so costs from an earlier graph are not
      /// reused. A computed cost of exactly -1 would look uncomputed and be recomputed on every
      /// call.
      /// </summary>
      internal override bool InitializeNodes()
			{
				bool result = base.InitializeNodes();
				CachedCosts = new int[nodes.Length];
				for (int i = 0; i < CachedCosts.Length; i++)
				{
					CachedCosts[i] = -1;
				}
				return result;
			}


			/// <summary>
			/// For each pending arc of the node, sums the weights of all edges on the loop that
			/// leaves and returns to that arc, plus the subtree cost of every node met on the way,
			/// computed recursively. Example: a loop with edge weights 1 and 2 around one node
			/// costing 3 gives 1+3+2=6. A node with no pending arcs costs 0.
			/// </summary>
			internal virtual int ComputeSubtreeCost(SearchNode node)
			{
				if (CachedCosts[node.GetDegree()] == -1)
				{
					int cost = 0;
					if (node.GetPendingArcs() != null)
					{
				        IToggleable arcs = node.GetPendingArcs().GetForwardIterator();
						// The loop has no separate advance call, so it ends only if the iterator
						// moves past each arc on its own.
						while (arcs.IsEnabled())
						{
							Arc arc = (Arc) arcs.GetValue();
							MergedEdge edge = arc.GetFirstEdge();
							Vertex vertex = edge.GetOtherEnd(arc);
							cost += edge.GetWeight();
							// Reference comparison: the walk ends when it comes back to the arc it
							// started from.
							while ((object) vertex != (object) arc)
							{
								cost += ComputeSubtreeCost((SearchNode) vertex);
								edge = vertex.GetOppositeEdge(edge);
								cost += edge.GetWeight();
								vertex = edge.GetOtherEnd(vertex);
							}
						}
					}
					CachedCosts[node.GetDegree()] = cost;
				}
				return CachedCosts[node.GetDegree()];
			}
	

			
			/// <summary>
			/// Reconnects the node's last arc from the opposite side to the given side, one arc at
			/// a time, until no incoming arc remains at index. Each new link weighs 2 plus the
			/// node's subtree cost, e.g. 8 for a subtree cost of 6.
			/// </summary>
			protected override void MoveEdgesToSide(SearchNode node, int side, int index)
			{
				while (node.HasIncomingArcAt(index))
				{
					((WeightedLink) node.Connect(node.GetArcs().PeekLast(), side ^ 1, side)).SetWeight(2 + ComputeSubtreeCost(node));
				}
			}


			/// <summary>
			/// Returns true once an arc whose GetDegree equals the target's takes all collected
			/// path edges. Each round explores directions 0 and 1 from the current node, summing
			/// edge weights and subtree costs per direction. It keeps the cheaper direction and, if
			/// the arc reached is not the target, contracts through it and starts a new round. Two
			/// blocked directions in one round end the search with false.
			/// </summary>
			protected override bool TryEmbedPath(SearchNode target, SearchNode start, MergedEdge startEdge)
			{
				int targetIndex = target.GetDegree();
				bool embedded = false;
				// Counts directions blocked in the current round; it is reset whenever the search
				// advances through an arc.
				int blockedCount = 0;
				int[] costs = new int[2];
				bool[] done = new bool[2];
				SearchNode current = start;
				Arc previousArc = null;
				int previousSide = 0;
				Vertex anchor = current;
				int anchorSide = 0;
				pathEdges[0].Reset();
				pathEdges[1].Reset();
				currentEdges.Reset();
				currentEdges.AddLast(startEdge);
				int side = 0;
				bool below = false;
				bool foundBelow = false;
				while (!embedded)
				{
					if (blockedCount >= 2)
					{
						break;
					}
					// Once below is true, it stays true for the rest of the call.
					below = below | foundBelow || current.IsReachableBelow(targetIndex);
					// A node without edges has no direction 0 to explore.
					done[0] = !current.HasEdges();
					done[1] = false;
					costs[0] = 0;
					costs[1] = 0;
					Vertex vertex = null;
					MergedEdge edge = null;
					Arc arc = null;
					int arcSide = 0;
					if (!below && current.HasIncomingArcAt(targetIndex))
					{
						MoveEdgesToSide(current, 1, targetIndex);
					}
					for (int dir = 0; dir < 2; dir++)
					{
				        if (done[dir])
				        {
				            continue;
				        }
				        anchor = current;
				        anchorSide = dir;
				        // After a contraction, direction 1 restarts at the current node itself,
				        // entering through its side-0 edge with no cost added.
				        if (dir == 1 && !below && previousArc != null)
				        {
				            vertex = current;
				            side = dir;
				            edge = current.GetEdgeAt(dir ^ 1);
				        }
				        else
				        {
				            edge = current.GetEdgeAt(dir);
				            vertex = edge.GetOtherEnd(current);
				            costs[dir] += edge.GetWeight();
				            costs[dir] += ComputeSubtreeCost(current);
				        }
				        bool stop = false;
				        while (!stop)
				        {
				            if (done[dir])
				            {
				                break;
				            }
				            if (vertex is Arc)
				            {
				                Arc foundArc = (Arc) vertex;
				                stop = true;
				                // Below the target, the cheaper direction is kept and the other is
				                // closed; on equal costs direction 0 is closed, so side 1 wins.
				                // Example: costs 3 and 7 close direction 1 and keep side 0.
				                if (below)
				                {
				                    if (dir == 1 && !done[0])
				                    {
				                        if (costs[0] >= costs[1])
				                        {
				                            PlanarEmbedder.ConnectEdge(current, arc, 0, arcSide, costs[0]);
				                            done[0] = true;
				                        }
				                        else
				                        {
				                            edge = arc.GetOppositeEdge(PlanarEmbedder.ConnectEdge(anchor, arc, anchorSide, arcSide ^ 1, costs[1]));
				                            done[1] = true;
				                        }
				                    }
				                }
				                else if (dir == 1)
				                {
				                    // Direction 1 is closed only when direction 0 is still open
				                    // and strictly cheaper, e.g. 3 against 7; otherwise, including
				                    // ties, direction 0 is closed.
				                    if (!done[0] && costs[0] < costs[1])
				                    {
				                        done[1] = true;
				                        edge = arc.GetOppositeEdge(PlanarEmbedder.ConnectEdge(anchor, arc, anchorSide, arcSide ^ 1, costs[1]));
				                    }
				                    else
				                    {
				                        done[0] = true;
				                    }
				                }
				                else
				                {
				                    edge = PlanarEmbedder.ConnectEdge(anchor, foundArc, anchorSide, foundArc.GetEndpointIndex(edge, dir ^ 1), costs[0]);
				                }
				                arc = foundArc;
				                arcSide = foundArc.GetEndpointIndex(edge, dir ^ 1);
				            }
				            else if (vertex is SearchNode)
				            {
				                SearchNode node = (SearchNode) vertex;
				                costs[dir] += ComputeSubtreeCost(node);
				                // A node reachable below the target blocks this direction. It is
				                // linked to the anchor with the cost gathered so far, and the
				                // count of blocked directions grows.
				                if (node.IsReachableBelow(targetIndex))
				                {
				                    blockedCount++;
				                    done[dir] = true;
				                    PlanarEmbedder.ConnectEdge(anchor, vertex, anchorSide, node.GetEndpointIndex(edge, 1 ^ side), costs[dir]);
				                    costs[dir] = 0;
				                    foundBelow = true;
				                    stop = !done[0];
				                }
				                else
				                {
				                    if (node.IsBlockingIndex(targetIndex))
				                    {
				                        side = node.GetEndpointIndex(edge, side ^ 1) ^ 1;
				                        if (node.HasIncomingArcAt(targetIndex))
				                        {
				                            MoveEdgesToSide(node, side, targetIndex);
				                        }
				                        // An open link at a blocking node makes that node the new
				                        // anchor. The direction's cost restarts from zero, and the
				                        // link is recorded among this direction's path edges.
				                        if (!node.GetOpenLinks().IsEmpty())
				                        {
				                            MergedEdge openLink = node.PopOpenLink();
				                            anchorSide = side;
				                            anchor = node;
				                            costs[dir] = 0;
				                            if (anchorSide == 1)
				                            {
				                                node.GetElementAtStart(openLink);
				                            }
				                            else
				                            {
				                                node.GetElement(openLink);
				                            }
				                            edge = openLink;
				                            pathEdges[dir].AddLast(openLink);
				                            // Below the target only one direction may continue, so
				                            // the other is closed here and counted as blocked
				                            // once.
				                            if (below)
				                            {
				                                if (dir == 1 && !done[0])
				                                {
				                                    PlanarEmbedder.ConnectEdge(current, arc, 0, arcSide, costs[0]);
				                                }
				                                if (!done[dir ^ 1])
				                                {
				                                    blockedCount++;
				                                }
				                                done[dir ^ 1] = true;
				                            }
				                        }
				                    }
				                    edge = vertex.GetOppositeEdge(edge);
				                    vertex = edge.GetOtherEnd(vertex);
				                    costs[dir] += edge.GetWeight();
				                }
				            }
				        }
				    }
					if (blockedCount < 2)
					{
						// The direction still open wins; when both are open, direction 0 is taken.
						int chosenSide = !done[0] ? 0 : 1;
						if (previousArc != null)
						{
							// The previous arc is released only when the path leaves on the same
							// side it arrived from. Its edges are joined at the front for side 0
							// or at the end for side 1.
							if (previousSide == chosenSide)
							{
								previousArc.ReleaseFromTarget();
							}
							if (chosenSide == 0)
							{
								current.GetEdges().PrependList(previousArc.GetEdges());
							}
							else
							{
								current.GetEdges().AppendList(previousArc.GetEdges());
							}
						}
						else
						{
							// In the first round there is no previous arc, so the start edge
							// itself goes to the front or end of the current node's edges.
							if (chosenSide == 0)
							{
								current.GetElementAtStart(startEdge);
							}
							else
							{
								current.GetElement(startEdge);
							}
							current.PopOpenLink();
						}
						currentEdges.AppendList(pathEdges[chosenSide]);
						if (!below)
						{
							// Above the target, the other direction's edges are also kept, swapped
							// and put in front.
							currentEdges.SwapAndPrepend(pathEdges[chosenSide ^ 1]);
						}
						// Reaching the target index ends the search. Every collected edge takes
						// the arc as its source, is marked removed and joins the arc's edges on
						// the side the arc was reached from.
						if (arc.GetDegree() == targetIndex)
						{
							embedded = true;
							IToggleable cursor = currentEdges.GetEnumerator();
							while (cursor.IsEnabled())
							{
								MergedEdge pathEdge = (MergedEdge) cursor.GetValue();
								pathEdge.SetSource(arc);
								pathEdge.MarkRemoved();
							}
							if (arcSide == 0)
							{
								arc.GetEdges().PrependList(currentEdges);
							}
							else
							{
								arc.GetEdges().SwapAndAppend(currentEdges);
							}
							currentEdges.Reset();
						}
						else
						{
							// Otherwise the arc is detached and its contracted vertex becomes the
							// current node; the arc and its side are kept for the next round.
							arc.Detach();
							previousArc = arc;
							previousSide = arcSide;
							current = arc.GetContractedVertex();
							blockedCount = 0;
						}
						pathEdges[0].Reset();
						pathEdges[1].Reset();
					}
				}
				return embedded;
			}
	

			/// <summary>
			/// Checks first with a TreeOrdering. Only if the base accepts does it switch to a
			/// FaceSizeNodeOrdering and return the base answer for that ordering; on rejection the
			/// TreeOrdering stays set.
			/// </summary>
			public override bool AcceptsItem(PlanarizedEmbedding embedding)
			{
				ordering = new TreeOrdering();
				if (base.AcceptsItem(embedding))
				{
					ordering = new FaceSizeNodeOrdering(embedding);
					return base.AcceptsItem(embedding);
				}
				return false;
			}


			/// <summary>
			/// Runs the same two-step check as AcceptsItem on a fresh embedding of the input graph.
			/// If accepted, InitializeNodes runs directly, which also resets the cost cache;
			/// otherwise the base initialization runs. Flagged edges are removed from the embedding
			/// in both cases.
			/// </summary>
			internal override void Initialize(Graph inputGraph)
			{
				graph = inputGraph;
				ordering = new TreeOrdering();
				PlanarizedEmbedding embedding = new PlanarizedEmbedding(inputGraph);
				if (base.AcceptsItem(embedding))
				{
					ordering = new FaceSizeNodeOrdering(embedding);
					InitializeNodes();
				}
				else
				{
					base.Initialize(inputGraph);
				}
				embedding.RemoveFlaggedEdges();
			}
	}
