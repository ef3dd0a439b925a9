using System;
using zaldaNia.jalsaTro.Algorithms;

namespace t
{
	/// <summary>
	/// This class provides helpful method to access and manipulate an embedding.
	/// In every <see cref="rB"/> one first and a last edge of the node are saved.
	/// The other edges are arranged with help of this class.
	/// </summary>
	internal sealed class FVM : FsQ
	{
		// #################### CONSTRUCTORS & DESTRUCTORS ##########################

		/** Constructor <br>
		* @param planarMap the graph of the planar map
		*/
		public FVM(Graph planarMap)
		{
			m_planarMap = null;
			m_graph = null;
			m_graph = planarMap;
			// the mapper holds the embedding
			m_nodeData = planarMap.ah();
			m_directions = planarMap.@as();
		}

		// #################### PUBLIC METHODS ######################################

		/// <summary>
		/// Sets the planar map and registers this instance with it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(FBM planarMap)
		{
			m_planarMap = planarMap;
			planarMap.b(this);
		}

		/** Releases the node and edge maps. */
		public void G()
		{
			m_graph.sU(m_nodeData);
			m_graph.sp(m_directions);
		}

		/// <summary>
		/// Sets the first edge of the node.
		/// </summary>
		public void sX(rB node, FZ edge)
		{
			GetNodeData(node).SetFirst(edge);
		}

		/// <summary>
		/// Sets the last edge of the node.
		/// </summary>
		public void V(rB node, FZ edge)
		{
			GetNodeData(node).SetLast(edge);
		}

		/// <summary>
		/// Returns the first edge of the node.
		/// </summary>
		public FZ a(rB node)
		{
			return GetNodeData(node).GetFirst();
		}

		/// <summary>
		/// Returns the last edge of the node.
		/// </summary>
		public FZ G(rB node)
		{
			return GetNodeData(node).GetLast();
		}

		/// <summary>
		/// Returns the direction of the edge.
		/// </summary>
		public int a(FZ edge)
		{
			return m_directions.w(edge);
		}

		/// <summary>
		/// Sets the direction of the edge.
		/// </summary>
		/// <param name="edge"></param>
		/// <param name="direction">  direction </param>
		public void sX(FZ edge, int direction)
		{
			m_directions.w(edge, direction);
		}

		/** Called when an edge is split into the given sub edges. */
		public void Ps(FZ edge, FZ[] newSubEdges)
		{
			rB source = edge.o;
			rB target = edge.X;
			int dir = m_directions.w(edge);
			// Sub edges keep the original direction and their reverse edges get the opposite one,
			// so a split never leaves an undirected piece.
			int oppDir = ReverseDirection(dir);
			for (int i = 0; i < newSubEdges.Length; i++)
			{
				m_directions.w(newSubEdges[i], dir);
				m_directions.w(m_planarMap.N(newSubEdges[i]), oppDir);
			}

			FZ reverseEdge = m_planarMap.N(edge);
			FZ first = newSubEdges[0];
			// The target side continues with the reverse of the final sub edge, since that is the
			// piece leaving the target.
			FZ last = m_planarMap.N(newSubEdges[newSubEdges.Length - 1]);

			// Only the source's first or last edge is replaced by the split edge; the rest of its
			// circular order is unchanged.
			if (edge == a(source))
			{
				sX(source, first);
			}
			if (edge == G(source))
			{
				V(source, first);
			}

			// The reverse edge can be null, and then the target's boundary edges are left
			// unchanged.
			if (reverseEdge != null)
			{
				if (reverseEdge == a(target))
				{
					sX(target, last);
				}
				if (reverseEdge == G(target))
				{
					V(target, last);
				}
			}
		}

		/** Called when a new edge replaces the given chain of edges. */
		public void Pg(FZ[] edge, FZ newEdge)
		{
			FZ backEdge = m_planarMap.N(newEdge);
			FZ edge1 = edge[0];
			// The last old edge is handled through its reverse, so the ends of edge1 and edge2
			// are the two ends of the merged edge.
			FZ edge2 = m_planarMap.N(edge[edge.Length - 1]);

			if (G(edge1.o) == edge1)
			{
				V(edge1.o, newEdge);
			}
			if (a(edge1.o) == edge1)
			{
				sX(edge1.o, newEdge);
			}
			if (G(edge2.o) == edge2)
			{
				V(edge2.o, backEdge);
			}
			if (a(edge2.o) == edge2)
			{
				sX(edge2.o, backEdge);
			}

			// ensure right direction
			m_directions.w(newEdge, m_directions.w(edge1));
			// The back edge always gets the opposite of the new edge's direction, so a 1 becomes 2
			// and a 0 stays 0.
			m_directions.w(backEdge, ReverseDirection(m_directions.w(newEdge)));
		}

		/** Sets the direction of the reverse edge to the opposite of the edge. */
		public void yA(FZ edge, FYi[] newNodes, FYi[] oldNodes)
		{
			int dir = m_directions.w(edge);
			m_directions.w(m_planarMap.N(edge), ReverseDirection(dir));
		}

		public void ys(FZ edge, FYi[] newNodes, FYi[] oldNodes)
		{
		}

		/** Returns a data provider for the edge directions. */
		[System.Runtime.CompilerServices.SpecialName]
		public FJ e()
		{
			// The provider reads directions live through this instance, so later direction changes
			// are visible through it.
			return new DirectionProvider(this);
		}

		/** Checks whether the directions form an st graph. */
		public bool j()
		{
			// The directions form an st graph only when exactly one node has only direction 2
			// among its out edges and exactly one has only direction 1; edges with direction 0 are
			// not counted.
			int inCount = 0;
			int outCount = 0;
			for (rl full = m_graph.aL(); full.V; full.l())
			{
				int dirOneCount = 0;
				int dirTwoCount = 0;
				rB current = full.D;
				for (rF outEdges = current.jC(); outEdges.V; outEdges.l())
				{
					int dir = a(outEdges.J);
					if (dir == 1)
					{
						dirOneCount++;
					}
					else if (dir == 2)
					{
						dirTwoCount++;
					}
				}

				if (dirOneCount == 0 && dirTwoCount > 0)
				{
					inCount++;
				}
				else if (dirOneCount > 0 && dirTwoCount == 0)
				{
					outCount++;
				}
			}
			return inCount == 1 && outCount == 1;
		}

		/** Sets the first and last edge of every node except the two given nodes. */
		public void sX(rB node, rB node2)
		{
			Graph map = m_planarMap.k();
			int dir, oppDir;
			for (rl full = map.aL(); full.V; full.l())
			{
				if (node == full.D || node2 == full.D)
				{
					continue;
				}

				rF outEdges = full.D.jC();
				// Undirected edges (direction 0) are skipped. If a node has only such edges, the
				// cursor runs off the end before the direction is read.
				while (outEdges.V && m_directions.w(outEdges.J) == 0)
				{
					outEdges.tU();
				}

				//determine dir of outEdges
				dir = m_directions.w(outEdges.J);
				if (dir == 2)
				{
					oppDir = 1;
				}
				else
				{
					oppDir = 2;
				}

				// The first edge with the opposite direction after the first directed edge marks a
				// switch in the circular order. An edge with direction 2 becomes the first edge,
				// and any other becomes the last edge.
				while (outEdges.V && m_directions.w(outEdges.J) != oppDir)
				{
					outEdges.tU();
				}
				if (m_directions.w(outEdges.J) == 2)
				{
					sX(full.D, outEdges.J);
				}
				else
				{
					V(full.D, outEdges.J);
				}

				// The switch back to the original direction gives the other boundary, so each node
				// ends up with both its first and its last edge.
				while (outEdges.V && m_directions.w(outEdges.J) != dir)
				{
					outEdges.tU();
				}
				if (m_directions.w(outEdges.J) == 2)
				{
					sX(full.D, outEdges.J);
				}
				else
				{
					V(full.D, outEdges.J);
				}
			}
		}

		/// <summary>
		/// Used for debug. Returns a string representation of the internal structure.
		/// </summary>
		/// <returns>string representation of internal structure</returns>
		public string V()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\n");
			for (rl npIt = m_planarMap.k().aL(); npIt.V; npIt.l())
			{
				rB current = npIt.D;
				sb.Append("Node: " + current + " First Incoming: " + a(current) + " First Outgoing: " + G(current) + "\n");
			}
			return sb.ToString();
		}

		// #################### PRIVATE/PROTECTED STATICS ############################

		/// <summary>
		/// reverses the direction
		/// </summary>
		/// <param name="dir">  direction </param>
		/// <returns> opposite direction </returns>
		private static int ReverseDirection(int dir)
		{
			switch (dir)
			{
				// reverse direction
				case 1:
					return 2;

				case 0:
					return 0;

				case 2:
					return 1;

				default:
					break;
			}
			// Any value other than 0, 1 or 2 maps to -1 instead of raising an error.
			return -1;
		}

		// #################### PRIVATE/PROTECTED METHODS ############################

		/// <summary>
		/// Returns the attribute data of the node, creating it if needed.
		/// </summary>
		/// <param name="node"> </param>
		protected GVR GetNodeData(rB node)
		{
			// Node data is created on first access, so a node that is only read still gets an
			// entry in the map with null edges.
			GVR nodeADE = (GVR)m_nodeData.t(node);
			if (nodeADE == null)
			{
				nodeADE = CreateNodeData();
				m_nodeData.t(node, nodeADE);
			}
			return nodeADE;
		}

		/** Returns a new empty node attribute data. */
		protected GVR CreateNodeData()
		{
			return new GVR();
		}

		#region --- Nested Type DirectionProvider ---
		private sealed class DirectionProvider : lY
		{
			private readonly FVM m_embedder;

			public DirectionProvider(FVM embedder)
			{
				m_embedder = embedder;
			}

			public override int w(object obj)
			{
				return m_embedder.a((FZ)obj);
			}
		}

		#endregion

		#region --- Nested Type GVR ---
		/// <summary>
		/// This class represents a node attribute which is used for planar embedding.
		/// For every node the first and last edge for embedding is saved in this attribute.
		/// </summary>
		public sealed class GVR
		{
			private FZ m_first;
			private FZ m_last;

			internal void SetFirst(FZ edge)
			{
				m_first = edge;
			}

			internal void SetLast(FZ edge)
			{
				m_last = edge;
			}

			internal FZ GetFirst()
			{
				return m_first;
			}

			internal FZ GetLast()
			{
				return m_last;
			}
		}
		#endregion

		// #################### PROTECTED VARIABLES ##########################
		protected rY m_nodeData;
		protected rQ m_directions;
		protected FBM m_planarMap;
		protected Graph m_graph;
	}
}
