/*
 * Two forces built on a node's graph neighborhood, found by breadth-first search from the node up
 * to MaxDepth hops, with each node visited at most once. For every node reached they add a vector
 * along the line between the two positions. Its size depends on the gap between their circles,
 * which is the distance minus both radii, and it is weakened by Decay raised to depth - 1.
 * Attraction relates the gap to the summed edge lengths on the search path, and repulsion relates
 * the context's preferred edge length to the gap. Both reset result first, so it holds only the
 * sum of these contributions.
 */
using System;

namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Force that pulls a node towards the nodes in its graph neighborhood,
	/// depending on their distance along the edges.
	/// </summary>
	internal class NeighborhoodAttractionForce : IForce
	{
		private double decay = 0.5;
		private int exponent = 1;
		private int maxDepth = 1;

		public NeighborhoodAttractionForce()
		{
		}

		public virtual int MaxDepth
		{
			get
			{
				return maxDepth;
			}
			set
			{
				maxDepth = value;
			}
		}

		public virtual int Exponent
		{
			get
			{
				return exponent;
			}
			set
			{
				exponent = value;
			}
		}

		public virtual double Decay
		{
			get
			{
				return decay;
			}
			set
			{
				decay = value;
			}
		}

		public virtual IVector Calculate(ForceNodeData node, LayoutContext context, IMutableVector result)
		{
			ForceGraphData graph = context.GetGraphData();
			// Scratch arrays indexed by Node.Index, so every index must be below NodeCount; they
			// are allocated anew on each call.
			bool[] visited = new bool[graph.NodeCount()];
			int[] depths = new int[graph.NodeCount()];
			double[] pathLengths = new double[graph.NodeCount()];
			IVector position = node.GetPosition();
			Node start = node.GetNode();
			NodeQueue queue = new NodeQueue();
			result.Reset();
			visited[start.Index] = true;
			depths[start.Index] = 0;
			Node current = start;
			IMutableVector force = new Vector3D();

			while (current != null)
			{
				int depth = depths[current.Index];
				// The start node has depth 0 and adds nothing; only nodes taken from the queue add
				// a vector.
				if (depth != 0)
				{
					IVector otherPosition = graph.GetNodeData(current).GetPosition();
					otherPosition.DifferenceTo(position, force);
					double distance = position.DistanceTo(otherPosition);
					// The gap is floored at 0.001, so overlapping circles still give a small
					// positive value.
					double gap = Math.Max(distance - (node.GetRadius() + graph.GetNodeData(current).GetRadius()), 0.001);
					double pathLength = pathLengths[current.Index];
					// Normalizing only above 0.001 avoids dividing by a near-zero distance; nodes
					// that close keep their raw difference vector.
					if (distance > 0.001)
					{
						force.Scale(1d / distance);
					}
					double strength;
					// Exponents 1 and 2 are computed inline and other values go through
					// MathUtil.Pow; pathLength is at least 0.001 for any reached node, so the
					// division is defined.
					switch (exponent)
					{
						case 2:
							strength = gap * gap / (pathLength * pathLength);
							break;
						case 1:
							strength = gap / pathLength;
							break;
						default:
							strength = MathUtil.Pow(gap / pathLength, exponent);
							break;
					}
					// Example: gap 30 and path length 60 with exponent 1 give 0.5; at depth 2 with
					// the default decay 0.5 this becomes 0.25.
					force.Scale(strength * MathUtil.Pow(decay, depth - 1));
					result.Add(force);
				}
				// With the default MaxDepth 1 only direct neighbors are enqueued; MaxDepth 0
				// leaves result at zero.
				if (depth < maxDepth)
				{
					INodeCursor cursor = current.GetNeighbors();
					while (cursor.Ok)
					{
						Node neighbor = cursor.Node;
						if (!visited[neighbor.Index])
						{
							visited[neighbor.Index] = true;
							depths[neighbor.Index] = depth + 1;
							// The path length is the parent's plus this edge's length, with each
							// edge counting at least 0.001. It follows the path on which the
							// search first reached the neighbor, which need not be the shortest by
							// length.
							pathLengths[neighbor.Index] = pathLengths[current.Index] + Math.Max(graph.GetEdgeData(current.GetEdgeTo(neighbor)).GetLength(), 0.001);
							queue.Append(neighbor);
						}
						cursor.Next();
					}
				}
				if (queue.IsEmpty)
				{
					break;
				}
				current = queue.Pop();
			}
			return result;
		}
	}

	/// <summary>
	/// Force that pushes a node away from the nodes in its graph neighborhood
	/// that are closer than the preferred edge length.
	/// </summary>
	internal class NeighborhoodRepulsionForce : IForce
	{
		private double decay = 0.5;
		private int exponent = 2;
		private int maxDepth = 1;

		public NeighborhoodRepulsionForce()
		{
		}

		public virtual int MaxDepth
		{
			get
			{
				return maxDepth;
			}
			set
			{
				maxDepth = value;
			}
		}

		public virtual int Exponent
		{
			get
			{
				return exponent;
			}
			set
			{
				exponent = value;
			}
		}

		public virtual double Decay
		{
			get
			{
				return decay;
			}
			set
			{
				decay = value;
			}
		}

		public virtual IVector Calculate(ForceNodeData node, LayoutContext context, IMutableVector result)
		{
			ForceGraphData graph = context.GetGraphData();
			bool[] visited = new bool[graph.NodeCount()];
			int[] depths = new int[graph.NodeCount()];
			IVector position = node.GetPosition();
			Node start = node.GetNode();
			NodeQueue queue = new NodeQueue();
			result.Reset();
			visited[start.Index] = true;
			depths[start.Index] = 0;
			Node current = start;
			IMutableVector force = new Vector3D();

			while (current != null)
			{
				int depth = depths[current.Index];
				if (depth != 0)
				{
					IVector otherPosition = graph.GetNodeData(current).GetPosition();
					// The operands are swapped compared with the attraction force, so this vector
					// points the other way along the same line.
					position.DifferenceTo(otherPosition, force);
					double distance = position.DistanceTo(otherPosition);
					double gap = Math.Max(distance - (node.GetRadius() + graph.GetNodeData(current).GetRadius()), 0.001);
					double preferredLength = context.GetPreferredEdgeLength();
					// Scaling by 1/gap rather than 1/distance leaves the vector at length
					// distance/gap, so it grows as the circles approach overlap.
					force.Scale(1d / gap);
					double strength;
					switch (exponent)
					{
						case 1:
							strength = preferredLength / gap;
							break;
						case 2:
							strength = preferredLength * preferredLength / (gap * gap);
							break;
						default:
							strength = MathUtil.Pow(preferredLength / gap, exponent);
							break;
					}
					// Example with exponent 2: preferred length 40, distance 30 and radii of 5
					// each give gap 20, strength 4 and vector length 1.5, so a depth-1 neighbor
					// adds length 6. There is no cutoff: a gap of 80 still gives strength 0.25.
					force.Scale(strength * MathUtil.Pow(decay, depth - 1));
					result.Add(force);
				}
				if (depth < maxDepth)
				{
					INodeCursor cursor = current.GetNeighbors();
					while (cursor.Ok)
					{
						Node neighbor = cursor.Node;
						if (!visited[neighbor.Index])
						{
							visited[neighbor.Index] = true;
							depths[neighbor.Index] = depth + 1;
							queue.Append(neighbor);
						}
						cursor.Next();
					}
				}
				if (queue.IsEmpty)
				{
					break;
				}
				current = queue.Pop();
			}
			return result;
		}
	}
}
