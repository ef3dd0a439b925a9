/*
 * Tests whether a graph is planar by splitting it into biconnected components and, for each one
 * large enough, recursively checking a cycle and the bridges attached to it. IsPlanar(Graph)
 * stores the graph in a shared field that every other method reads, so it must run first. The
 * helpers hide, unhide and reverse edges in place, and the entry point undoes those changes before
 * returning. For each cycle, FindBridges splits off the rest of the graph, each non-trivial bridge
 * is tested on a cycle routed through it, and HasUnresolvableConflicts rejects the cycle when the
 * conflict graph among its bridges is not bipartite.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace zaldaNia.Algorithms.Internal
{
	internal class PlanarityTest
	{
		/// <summary>
		/// Shared working graph for all helper methods; set only by IsPlanar(Graph).
		/// </summary>
		internal Graph graph;

		public virtual bool IsPlanar(Graph graph)
		{
			this.graph = graph;
			GraphHider hider = new GraphHider(graph);
			hider.HideMultipleEdges();
			// Helpers reverse edges to orient cycles and paths, so the original sources are saved
			// here and restored below.
			IEdgeMap originalSource = graph.CreateEdgeMap();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				originalSource.Set(ec.Edge, ec.Edge.Source);
			}

			EdgeList[] components = GraphConnectivity.BiconnectedComponents(graph);
			GraphHider componentHider = new GraphHider(graph);
			// With everything hidden, each component can be unhidden alone, and graph counts then
			// describe only that component.
			componentHider.HideAll();
			bool planar = true;
			for (int i = 0; i < components.Length && planar; i++)
			{
				EdgeList component = components[i];
				// graphs with fewer than nine edges are always planar
				if (component.Count < 9)
				{
					continue;
				}
				GraphHider.UnhideEdges(graph, component.Edges());
				// Euler bound for simple planar graphs: E <= 3n - 6. Example: K5 has 10 edges and
				// 5 nodes, and 10 > 9, so it fails here without the recursive test. K3,3 has 9
				// edges and 6 nodes, 9 <= 12, so it goes on to the full test.
				if (graph.EdgeCount <= 3 * graph.NodeCount - 6)
				{
					planar = IsPlanar();
				}
				else
				{
					planar = false;
				}
				GraphHider.HideEdges(graph, component.Edges());
			}
			componentHider.UnhideAll();

			// restore the original edge directions
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				// Any edge whose source differs from the saved one was reversed by OrientPath and
				// is flipped back.
				if ((Node)originalSource.Get(edge) != edge.Source)
				{
					graph.ReverseEdge(edge);
				}
			}
			graph.DisposeEdgeMap(originalSource);
			hider.UnhideAll();
			return planar;
		}

		internal virtual bool IsPlanar()
		{
			EdgeList cycle = FindCycle();
			// An empty cycle means either no cycle exists or the cycle has no bridges, which
			// FindCycle also reports as empty.
			if (cycle.IsEmpty)
			{
				return true;
			}
			return IsPlanarWithCycle(cycle);
		}

		internal virtual bool IsPlanarWithCycle(EdgeList cycle)
		{
			Debug(cycle);
			Debug(">>>isPlanar");
			BridgeList bridges = FindBridges(cycle);
			// All bridges are hidden so that each non-trivial one can be unhidden alone and tested
			// with only the cycle present.
			for (Cursor c = bridges.Cursor(); c.Ok; c.Next())
			{
				((Bridge)c.Current).Hide(graph);
			}

			bool planar = true;
			for (Cursor c = bridges.Cursor(); c.Ok; c.Next())
			{
				Bridge bridge = (Bridge)c.Current;
				if (bridge.IsTrivial())
				{
					continue;
				}
				bridge.Unhide(graph);
				Debug("---findPath--");
				// Works only while this bridge is the only visible one, because attachments are
				// found by node degree.
				EdgeList subCycle = FindCycleThroughBridge(cycle);
				planar = IsPlanarWithCycle(subCycle);
				bridge.Hide(graph);
				if (!planar)
				{
					break;
				}
			}

			for (Cursor c = bridges.Cursor(); c.Ok; c.Next())
			{
				((Bridge)c.Current).Unhide(graph);
			}
			if (planar)
			{
				// Conflicts are checked only after every bridge has passed its own recursive test.
				planar = !HasUnresolvableConflicts(bridges, cycle);
			}
			Debug(cycle);
			Debug("<<<isPlanar " + planar);
			return planar;
		}

		internal virtual bool HasUnresolvableConflicts(BridgeList bridges, EdgeList cycle)
		{
			Graph conflictGraph = new Graph();
			INodeMap cycleIndex = CycleNodes(cycle);
			IEdgeMap edgeBridge = graph.CreateEdgeMap();

			// Mark receives the cycle-node map and the edge-to-bridge map; the attachment test
			// below looks up each edge's bridge in edgeBridge.
			for (ListCell cell = bridges.FirstCell; cell != null; cell = cell.Succ())
			{
				((Bridge)cell.Info).Mark(cycleIndex, edgeBridge);
			}

			for (ListCell cell = bridges.FirstCell; cell != null; cell = cell.Succ())
			{
				Bridge bridge = (Bridge)cell.Info;

				// attachments of the bridge get even positions, the segments between them odd ones
				int index = -1;
				for (EdgeCursor ec = cycle.Edges(); ec.Ok; ec.Next())
				{
					Node node = ec.Edge.Source;
					bool attached = false;
					for (EdgeCursor nec = node.Edges(); nec.Ok; nec.Next())
					{
						if ((Bridge)edgeBridge.Get(nec.Edge) == bridge)
						{
							attached = true;
							break;
						}
					}
					if (attached)
					{
						index++;
						// Example: cycle a..f, bridge attached at c and e, gives a=-1, b=-1, c=0,
						// d=1, e=2, f=3; index ends at 1.
						cycleIndex.SetInt(node, index * 2);
					}
					else
					{
						cycleIndex.SetInt(node, index * 2 + 1);
					}
				}

				for (ListCell otherCell = cell.Succ(); otherCell != null; otherCell = otherCell.Succ())
				{
					Bridge other = (Bridge)otherCell.Info;
					int max = -3;
					// Starts above any valid position, which is at most index*2+1; max starts
					// below zero likewise.
					int min = index * 4 + 1;
					bool crossing = false;
					for (EdgeCursor oec = other.Edges(); oec.Ok; oec.Next())
					{
						Edge edge = oec.Edge;
						if (cycleIndex.Get(edge.Source) != null)
						{
							int position = cycleIndex.GetInt(edge.Source);
							if (position < 0)
							{
								// Nodes before the first attachment come after the last one around
								// the cycle, so they join the final segment. In the example above,
								// a and b become 3.
								position = index * 2 + 1;
							}
							else if (position > 0 && position < index * 2)
							{
								// The other bridge touches an attachment or segment that lies
								// strictly between the first and last attachments.
								crossing = true;
							}
							max = Math.Max(max, position);
							min = Math.Min(min, position);
						}
						if (cycleIndex.Get(edge.Target) != null)
						{
							int position = cycleIndex.GetInt(edge.Target);
							if (position < 0)
							{
								position = index * 2 + 1;
							}
							else if (position > 0 && position < index * 2)
							{
								crossing = true;
							}
							max = Math.Max(max, position);
							min = Math.Min(min, position);
						}
					}

					bool conflict = false;
					// The left side is the attachment bounding max from above minus the one
					// bounding min from below. Example: attachments 0,2,4 (index 2); positions 1
					// and 3 give 2 - 0 = 2, a conflict; positions 1 and 2 give 1 - 0 = 1, no
					// conflict.
					if ((max + 1) / 2 - min / 2 > 1)
					{
						// With min 0 and max at or past the last attachment, the span can wrap
						// through the final segment, so only an interior touch counts as a
						// conflict.
						if (min != 0 || max < index * 2)
						{
							conflict = true;
						}
						else
						{
							conflict = crossing;
						}
					}
					if (conflict)
					{
						Node bridgeNode = bridge.GetNode();
						if (bridgeNode == null)
						{
							// Conflict-graph nodes are created lazily and remembered on the
							// bridge, so each bridge gets a single node.
							bridgeNode = conflictGraph.CreateNode();
							bridge.SetNode(bridgeNode);
						}
						Node otherNode = other.GetNode();
						if (otherNode == null)
						{
							otherNode = conflictGraph.CreateNode();
							other.SetNode(otherNode);
						}
						conflictGraph.CreateEdge(bridgeNode, otherNode);
					}
				}
			}

			graph.DisposeNodeMap(cycleIndex);
			graph.DisposeEdgeMap(edgeBridge);
			// Not bipartite means the bridges cannot be split into two groups with no conflicting
			// pair inside either group.
			bool result = !BipartitionChecker.IsBipartite(conflictGraph);
			Debug(conflictGraph);
			return result;
		}

		internal virtual BridgeList FindBridges(EdgeList cycle)
		{
			BridgeList bridges = new BridgeList();
			INodeMap onCycle = graph.CreateNodeMap();
			GraphHider hider = new GraphHider(graph);
			for (EdgeCursor ec = cycle.Edges(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				onCycle.SetBool(edge.Source, true);
				// Cycle edges are hidden so that traversal below stops at cycle nodes instead of
				// walking around the cycle.
				hider.Hide(edge);
			}

			// chords form bridges of their own
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				if (onCycle.GetBool(edge.Source) && onCycle.GetBool(edge.Target))
				{
					Bridge bridge = new Bridge();
					bridge.AddEdge(edge);
					// Hiding an edge once it is assigned keeps it out of any later bridge.
					hider.Hide(edge);
					bridges.AddFirst(bridge);
				}
			}

			INodeMap visited = graph.CreateNodeMap();
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				if (onCycle.GetBool(node) || visited.GetBool(node))
				{
					continue;
				}
				visited.SetBool(node, true);
				NodeList queue = new NodeList();
				queue.AddLast(node);
				Bridge bridge = new Bridge();
				while (!queue.IsEmpty)
				{
					// Breadth-first search collects non-cycle nodes and every edge they touch.
					// Cycle endpoints are added as edges only, not expanded, so bridges meet only
					// at cycle nodes.
					Node current = queue.PopNode();
					bridge.AddNode(current);
					for (EdgeCursor ec = current.Edges(); ec.Ok; ec.Next())
					{
						Edge edge = ec.Edge;
						Node opposite = edge.Opposite(current);
						bridge.AddEdge(edge);
						hider.Hide(edge);
						if (onCycle.GetBool(opposite) || visited.GetBool(opposite))
						{
							continue;
						}
						visited.SetBool(opposite, true);
						queue.AddLast(opposite);
					}
				}
				bridges.AddFirst(bridge);
			}

			hider.UnhideAll();
			graph.DisposeNodeMap(visited);
			graph.DisposeNodeMap(onCycle);
			return bridges;
		}

		internal virtual INodeMap CycleNodes(EdgeList cycle)
		{
			INodeMap nodes = graph.CreateNodeMap();
			for (EdgeCursor ec = cycle.Edges(); ec.Ok; ec.Next())
			{
				// The cycle is oriented, so edge sources name each cycle node once.
				nodes.SetBool(ec.Edge.Source, true);
			}
			return nodes;
		}

		public virtual EdgeList FindCycle()
		{
			EdgeList cycle = CycleFinder.FindCycle(graph, false);
			if (cycle.IsEmpty)
			{
				return cycle;
			}
			OrientCycle(cycle);
			BridgeList bridges = FindBridges(cycle);
			if (bridges.Count == 0)
			{
				// A cycle with no bridges is the whole component, which is planar; the empty list
				// signals that to IsPlanar().
				return new EdgeList();
			}
			if (bridges.Count == 1)
			{
				// With a single bridge the conflict check has nothing to compare, so the cycle is
				// rerouted through that bridge instead.
				return FindCycleThroughBridge(cycle);
			}
			return cycle;
		}

		internal virtual void OrientCycle(EdgeList cycle)
		{
			if (cycle.Count > 1)
			{
				Edge first = (Edge)cycle.GetElementAt(0);
				Edge second = (Edge)cycle.GetElementAt(1);
				// The shared end of the first two edges is where the walk continues, so the walk
				// starts at the other end of the first edge. Example: (a,b),(c,b) starts at a, and
				// (c,b) is reversed to (b,c).
				if (first.Target == second.Target || first.Target == second.Source)
				{
					OrientPath(cycle, first.Source);
				}
				else
				{
					OrientPath(cycle, first.Target);
				}
				return;
			}
			if (cycle.Count == 1)
			{
				OrientPath(cycle, cycle.FirstEdge().Source);
			}
		}

		internal virtual void OrientPath(EdgeList path, Node start)
		{
			EdgeCursor ec = path.Edges();
			Edge edge = ec.Edge;
			if (edge.Source != start)
			{
				graph.ReverseEdge(edge);
			}
			ec.Next();
			while (ec.Ok)
			{
				Edge next = ec.Edge;
				// Each edge is flipped as needed so that it starts where the previous one ends.
				if (next.Source != edge.Target)
				{
					graph.ReverseEdge(next);
				}
				edge = next;
				ec.Next();
			}
		}

		internal virtual EdgeList FindCycleThroughBridge(EdgeList cycle)
		{
			ListCell first = null;
			ListCell last = null;
			for (ListCell cell = cycle.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge)cell.Info;
				Node node = edge.Source;
				// Nodes of degree greater than two are attachments of the visible bridge; the
				// first two found become the path ends. At least two are required.
				if (node.Degree <= 2)
				{
					continue;
				}
				if (first == null)
				{
					first = cell;
				}
				else if (last == null)
				{
					last = cell;
				}
			}

			Node source = ((Edge)first.Info).Source;
			Node target = ((Edge)last.Info).Source;
			GraphHider hider = new GraphHider(graph);
			for (EdgeCursor ec = cycle.Edges(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				if (graph.Contains(edge))
				{
					hider.Hide(edge);
				}
				// Every cycle node except the two chosen ends is hidden, so the path must run
				// through the bridge.
				if (first.Info != (object)edge && last.Info != (object)edge)
				{
					hider.Hide(edge.Source);
				}
			}

			EdgeList path = PathFinder.FindPath(graph, source, target, false);
			OrientPath(path, source);
			// The new cycle is the cycle prefix up to source, then the bridge path, then the cycle
			// from target onward; the cycle stretch between source and target is dropped.
			first = first.Pred();
			while (first != null)
			{
				path.AddFirst(first.Info);
				first = first.Pred();
			}
			while (last != null)
			{
				path.AddLast(last.Info);
				last = last.Succ();
			}
			hider.UnhideAll();
			return path;
		}

		/// <summary>
		/// Empty virtual hooks that receive trace messages, cycles and conflict graphs.
		/// </summary>
		internal virtual void Debug(string message)
		{
		}

		internal virtual void Debug(EdgeList cycle)
		{
		}

		internal virtual void Debug(Graph conflictGraph)
		{
		}
	}
}
