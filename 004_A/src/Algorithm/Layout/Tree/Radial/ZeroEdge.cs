/*
 * For each node, splits the cyclic order of its outgoing edges into angles between group borders,
 * and gives each angle a turn count and a cost. Directions must be set before calculate, because
 * that setter also supplies the graph. calculate first clears the group ids of non-fixed edges, so
 * only fixed edges mark groups.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace Algorithm.Layout.Tree.Radial
{
	/// <summary>
	/// Computes for each node the angles between the groups of its
	/// outgoing edges together with their costs.
	/// </summary>
	internal sealed class ZeroEdge
	{
		protected Graph Graph;
		protected DirectionInfo directions;
		protected OrientationInfo orientation;

		public ZeroEdge()
		{
		}

		public DirectionInfo Directions
		{
			set
			{
				directions = value;
				Graph = value.GetGraph();
			}
		}

		public OrientationInfo Orientation
		{
			set { orientation = value; }
		}

		/// <summary>
		/// Stores a list of angle infos for every node in the given map.
		/// </summary>
		/// <param name="result">The map that receives the lists.</param>
		public void calculate(INodeMap result)
		{
			Edge[] edges = Graph.GetEdgeArray();
			for (int i = 0; i < edges.Length; i++)
			{
				Edge edge = edges[i];
				if (!directions.IsFixed(edge) && directions.GetGroupId(edge) != null)
				{
					directions.ClearGroupId(edge);
				}
			}

			for (NodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				Edge inEdge = orientation.GetIncomingEdge(node);
				Edge outEdge = orientation.GetOutgoingEdge(node);
				// The start edge is the incoming edge, else the outgoing edge, else, for a real
				// node, its first out-edge that still has a group id. A node with none of these
				// gets an empty list.
				Edge start = null;
				if (inEdge != null)
				{
					start = inEdge;
				}
				else if (outEdge != null)
				{
					start = outEdge;
				}
				else if (directions.IsRealNode(node))
				{
					for (EdgeCursor ec = node.OutEdges(); ec.Ok; ec.Next())
					{
						if (directions.GetGroupId(ec.Edge) != null && start == null)
						{
							start = ec.Edge;
						}
					}
				}

				YList angles = new YList();
				if (start != null)
				{
					EdgeCursor around = node.OutEdges();
					moveTo(around, start);
					EdgeList borders = getGroupBorders(around);
					EdgeCursor bc = borders.Edges();
					Edge current = bc.Edge;
					bc.Next();
					// The border scan moved the cursor, so it is reset here. Both ends of each
					// angle are added, so neighbouring angles share their border edge.
					moveTo(around, start);
					for (; bc.Ok; bc.Next())
					{
						Edge previous = current;
						current = bc.Edge;
						AngleInfo angle = new AngleInfo();
						angle.AddEdge(around.Edge);
						do
						{
							around.CyclicNext();
							angle.AddEdge(around.Edge);
						} while (around.Edge != current);
						int turns = countTurns(previous, current, start);
						angle.SetAngle(turns);
						// Each angle at a non-real node costs 5000. On a real node, 0 turns costs
						// 500 and any other count, even -1 or 3, costs 0.
						if (!directions.IsRealNode(node))
						{
							angle.SetCost(5000);
						}
						else if (turns != 0)
						{
							angle.SetCost(0);
						}
						else
						{
							angle.SetCost(500);
						}
						angles.Add(angle);
					}
				}
				result.Set(node, angles);
			}
		}

		/// <summary>
		/// The list begins and ends with the first edge. Each run of equal ids adds its first edge,
		/// and also its last if that differs; null ids are skipped. For example, s(A), x(A), y(B),
		/// z(none) gives s, x, y, s.
		/// </summary>
		private EdgeList getGroupBorders(EdgeCursor cursor)
		{
			EdgeList borders = new EdgeList();
			Edge first = cursor.Edge;
			borders.Add(first);
			cursor.CyclicNext();
			Edge groupEnd = first;
			Edge groupStart = first;
			while (cursor.Edge != first)
			{
				Edge edge = cursor.Edge;
				string groupId = directions.GetGroupId(edge);
				if (groupId != null)
				{
					if (directions.GetGroupId(groupStart) != groupId)
					{
						if (groupEnd != groupStart)
						{
							borders.Add(groupEnd);
						}
						borders.Add(edge);
						groupStart = edge;
					}
					groupEnd = edge;
				}
				cursor.CyclicNext();
			}
			if (groupEnd != groupStart)
			{
				borders.Add(groupEnd);
			}
			borders.Add(first);
			return borders;
		}

		private void moveTo(EdgeCursor cursor, Edge edge)
		{
			Edge start = cursor.Edge;
			while (cursor.Edge != edge)
			{
				cursor.CyclicNext();
				if (cursor.Edge == start)
				{
					throw new ArgumentException("edge is not in EdgeCursor");
				}
			}
		}

		/// <summary>
		/// Counts the Next steps from current's direction to previous's direction, minus one. Equal
		/// directions give -1, which becomes 3 when current is the start edge.
		/// </summary>
		private int countTurns(Edge previous, Edge current, Edge start)
		{
			Direction first = directions.GetDirection(previous);
			Direction second = directions.GetDirection(current);
			int turns = -1;
			while (first != second)
			{
				second = second.Next();
				turns++;
			}
			if (turns == -1 && current == start)
			{
				turns = 3;
			}
			return turns;
		}
	}
}
