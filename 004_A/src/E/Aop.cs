/*
 * Stores a direction code for each edge and a first incoming and first outgoing edge for each
 * node, and keeps them consistent as edges are split, merged or changed. Edge codes live in a map
 * taken from the graph, and node records are created on demand in a second graph map. Once a(AFp)
 * registers the object, Rf, RS, bg and bf run as its callbacks for edge changes. B tests the st
 * property from the codes, and the two-node fT rebuilds first edges from each node's circular edge
 * order.
 */
using System;
using System.Text;
namespace E
{
	internal sealed class Aop : AnY
	{
		/// <summary>
		/// G later passes these same two maps back to the graph.
		/// </summary>
		public Aop(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			this.planarInfo = null;
			this.graph = null;
			this.graph = graph;
			this.nodeInfos = graph.SP();
			this.edgeDirections = graph.SU();
		}
		/// <summary>
		/// info is stored before registering because Rf, RS and bg call planarInfo.A while handling
		/// edge changes.
		/// </summary>
		public void a(AFp info)
		{
			this.planarInfo = info;
			info.b(this);
		}
		public void G()
		{
			this.graph.SF(this.nodeInfos);
			this.graph.Sw(this.edgeDirections);
		}
		public void fT(YG node, Az edge)
		{
			this.GetNodeInfo(node).SetFirstIncoming(edge);
		}
		public void P(YG node, Az edge)
		{
			this.GetNodeInfo(node).SetFirstOutgoing(edge);
		}
		public Az a(YG node)
		{
			return this.GetNodeInfo(node).GetFirstIncoming();
		}
		public Az P(YG node)
		{
			return this.GetNodeInfo(node).GetFirstOutgoing();
		}
		public int a(Az edge)
		{
			return this.edgeDirections.C(edge);
		}
		public void fT(Az edge, int direction)
		{
			this.edgeDirections.O(edge, direction);
		}
		/// <summary>
		/// The parts inherit the split edge's code and their planarInfo.A counterparts get the
		/// opposite, so splitting an edge coded 1 gives each part 1 and each counterpart 2.
		/// </summary>
		public void Rf(Az edge, Az[] parts)
		{
			YG source = edge.m;
			YG target = edge.N;
			int direction = this.edgeDirections.C(edge);
			int opposite = Aop.Opposite(direction);
			for (int i = 0; i < parts.Length; i++)
			{
				this.edgeDirections.O(parts[i], direction);
				this.edgeDirections.O(this.planarInfo.A(parts[i]), opposite);
			}
			Az reverse = this.planarInfo.A(edge);
			Az firstPart = parts[0];
			Az lastPartReverse = this.planarInfo.A(parts[parts.Length - 1]);
			// The first part takes over any first-edge role the split edge held at its source, and
			// the last part's counterpart takes over roles the edge's counterpart held at its
			// target.
			if (edge == this.a(source))
			{
				this.fT(source, firstPart);
			}
			if (edge == this.P(source))
			{
				this.P(source, firstPart);
			}
			if (reverse != null)
			{
				if (reverse == this.a(target))
				{
					this.fT(target, lastPartReverse);
				}
				if (reverse == this.P(target))
				{
					this.P(target, lastPartReverse);
				}
			}
		}
		/// <summary>
		/// Expects at least two parts. The merged edge and its reverse take
		/// over any first-edge roles the outer parts held.
		/// </summary>
		public void RS(Az[] parts, Az merged)
		{
			Az reverse = this.planarInfo.A(merged);
			Az firstPart = parts[0];
			Az secondPartReverse = this.planarInfo.A(parts[parts.Length - 1]);
			if (this.P(firstPart.m) == firstPart)
			{
				this.P(firstPart.m, merged);
			}
			if (this.a(firstPart.m) == firstPart)
			{
				this.fT(firstPart.m, merged);
			}
			if (this.P(secondPartReverse.m) == secondPartReverse)
			{
				this.P(secondPartReverse.m, reverse);
			}
			if (this.a(secondPartReverse.m) == secondPartReverse)
			{
				this.fT(secondPartReverse.m, reverse);
			}
			// The counterpart's code is derived from the merged edge's code, so it has to be set
			// after this line.
			this.edgeDirections.O(merged, this.edgeDirections.C(firstPart));
			this.edgeDirections.O(reverse, Aop.Opposite(this.edgeDirections.C(merged)));
		}
		/// <summary>
		/// Only forces the counterpart's code to the opposite of the edge's code; c and d are not
		/// read.
		/// </summary>
		public void bg(Az edge, Ahs[] c, Ahs[] d)
		{
			int direction = this.edgeDirections.C(edge);
			this.edgeDirections.O(this.planarInfo.A(edge), Aop.Opposite(direction));
		}
		public void bf(Az edge, Ahs[] c, Ahs[] d)
		{
		}
		/// <summary>
		/// The provider reads codes through a(Az) on each call, so it reflects later changes.
		/// </summary>
		public Ax e()
		{
			return new Aop.DirectionProvider(this);
		}
		/// <summary>
		/// A node with only edges coded 2 counts as a sink, and one with only edges coded 1 counts
		/// as a source; other codes are ignored. For example, a node with codes 2, 2 and 0 is a
		/// sink. The result is true only for exactly one sink and exactly one source.
		/// </summary>
		public bool B()
		{
			int sinks = 0;
			int sources = 0;
			Yu nodes = this.graph.SK();
			while (nodes.r)
			{
				int outgoing = 0;
				int incoming = 0;
				YG node = nodes.y;
				Yo edges = node.OO();
				while (edges.r)
				{
					int direction = this.a(edges.l);
					if (direction == 1)
					{
						outgoing++;
					}
					else
					{
						if (direction == 2)
						{
							incoming++;
						}
					}
					edges.v();
				}
				if (outgoing == 0 && incoming > 0)
				{
					sinks++;
				}
				else
				{
					if (outgoing > 0 && incoming == 0)
					{
						sources++;
					}
				}
				nodes.v();
			}
			return sinks == 1 && sources == 1;
		}
		/// <summary>
		/// For every node other than first and second, skips leading uncoded edges and takes the
		/// first coded edge's code. It then records the next edge of the other code and, after it,
		/// the next edge of the first code, each as first incoming or first outgoing according to
		/// that edge's own code.
		/// </summary>
		public void fT(YG first, YG second)
		{
			zaldaNia.jalsaTro.Algorithms.Graph planarGraph = this.planarInfo.k();
			int firstDirection;
			int otherDirection;
			Yu nodes = planarGraph.SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				if (node != first && node != second)
				{
					Yo edges = node.OO();
					while (edges.r && this.edgeDirections.C(edges.l) == 0)
					{
						edges.Mk();
					}
					firstDirection = this.edgeDirections.C(edges.l);
					if (firstDirection == 2)
					{
						otherDirection = 1;
					}
					else
					{
						otherDirection = 2;
					}
					while (edges.r && this.edgeDirections.C(edges.l) != otherDirection)
					{
						edges.Mk();
					}
					if (this.edgeDirections.C(edges.l) == 2)
					{
						this.fT(nodes.y, edges.l);
					}
					else
					{
						this.P(nodes.y, edges.l);
					}
					while (edges.r && this.edgeDirections.C(edges.l) != firstDirection)
					{
						edges.Mk();
					}
					if (this.edgeDirections.C(edges.l) == 2)
					{
						this.fT(nodes.y, edges.l);
					}
					else
					{
						this.P(nodes.y, edges.l);
					}
				}
				nodes.v();
			}
		}
		public string A()
		{
			StringBuilder stringBuilder = new StringBuilder("\n");
			Yu nodes = this.planarInfo.k().SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				StringBuilder builder = stringBuilder;
				object[] args = new object[]
				{
					"Node: ",
					node,
					" First Incoming: ",
					this.a(node),
					" First Outgoing: ",
					this.P(node),
					"\n"
				};
				builder.Append(String.Concat(args));
				nodes.v();
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Maps 0 to 0, 1 to 2 and 2 to 1; any other value yields -1.
		/// </summary>
		private static int Opposite(int direction)
		{
			int result = -1;
			switch (direction)
			{
			case 0:
				result = 0;
				break;
			case 1:
				result = 2;
				break;
			case 2:
				result = 1;
				break;
			}
			return result;
		}
		/// <summary>
		/// A missing record is created and stored on first access, so an unset node reads as null
		/// edges.
		/// </summary>
		protected Aop.NodeInfo GetNodeInfo(YG node)
		{
			Aop.NodeInfo info = (Aop.NodeInfo)this.nodeInfos.E(node);
			if (info == null)
			{
				info = this.CreateNodeInfo();
				this.nodeInfos.v(node, info);
			}
			return info;
		}
		protected Aop.NodeInfo CreateNodeInfo()
		{
			return new Aop.NodeInfo();
		}
		protected Yv nodeInfos;
		protected Yj edgeDirections;
		protected AFp planarInfo;
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		private sealed class DirectionProvider : hQ
		{
			public DirectionProvider(Aop directions)
			{
				this.directions = directions;
			}
			public override int C(object edge)
			{
				return this.directions.a((Az)edge);
			}
			private readonly Aop directions;
		}
		public sealed class NodeInfo
		{
			internal void SetFirstIncoming(Az edge)
			{
				this.firstIncoming = edge;
			}
			internal void SetFirstOutgoing(Az edge)
			{
				this.firstOutgoing = edge;
			}
			internal Az GetFirstIncoming()
			{
				return this.firstIncoming;
			}
			internal Az GetFirstOutgoing()
			{
				return this.firstOutgoing;
			}
			private Az firstIncoming;
			private Az firstOutgoing;
		}
	}
}
