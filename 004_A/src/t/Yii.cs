/*
 * Keeps one direction per edge (0 means no direction, otherwise 1 or 2) and, per node, a record of
 * the first incoming and first outgoing edge that is created when first used. Both are stored in
 * maps made from the graph and released by s(). Once attached to planar information through
 * a(YGi), it is registered as a listener, and xJ gives an edge's F counterpart the reverse
 * direction. M tests the st property by counting sources and sinks, and gC(start, end) rebuilds
 * the node records from each node's edge order.
 */
using System;

namespace T
{
	internal sealed class Yii : YGs
	{
		protected fA nodeData;
		protected fY edgeDirections;
		protected YGi planarInfo;
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// Sets the planar information and registers this augmentor as its listener.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(YGi info)
		{
			planarInfo = info;
			info.b(this);
		}

		/// <summary>
		/// Creates a new instance associated with a given original graph.
		/// </summary>
		/// <remarks>
		/// The augmenting node data of this instance are associated with the given
		/// original graph. 
		/// </remarks>
		/// <param name="graph">Original graph that will be augmented.</param>
		public Yii(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			planarInfo = null;
			this.graph = null;
			this.graph = graph;
			// Both maps come from the graph passed here, and s() releases them through the same
			// graph.
			nodeData = graph.xV();
			edgeDirections = graph.xO();
		}

		/// <summary>
		/// Deletes resources allocated by the augmentor.
		/// </summary>
		public void s()
		{
			graph.WX(nodeData);
			graph.WK(edgeDirections);
		}

		/// <summary>
		/// gC(node, edge) sets first in and h sets first out; a and X read them back, getting null
		/// until they have been set.
		/// </summary>
		public void gC(fU node, YZ edge)
		{
			this.GetData(node).k(edge);
		}

		public void h(fU node, YZ edge)
		{
			this.GetData(node).G(edge);
		}

		public YZ a(fU node)
		{
			return this.GetData(node).k();
		}

		public YZ X(fU node)
		{
			return this.GetData(node).G();
		}

		public int a(YZ edge)
		{
			return edgeDirections.T(edge);
		}

		public void gC(YZ edge, int direction)
		{
			edgeDirections.I(edge, direction);
		}

		/// <summary>
		/// Example: if the edge has direction 1 its F counterpart gets 2; 0 stays 0, and any value
		/// other than 0, 1 or 2 gives -1 through Reverse.
		/// </summary>
		public void xJ(YZ edge, Yxt[] first, Yxt[] second)
		{
			int direction = edgeDirections.T(edge);
			edgeDirections.I(((YYf)planarInfo).F(edge), Yii.Reverse(direction));
		}

		public void xg(YZ edge, Yxt[] first, Yxt[] second)
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Yl e()
		{
			return new Yii.DirectionProvider(this);
		}

		/// <summary>
		/// Returns true only when there is exactly one source and exactly one sink. Direction 1
		/// counts as incoming and 2 as outgoing. A node with only direction-0 edges, or with both
		/// kinds, counts as neither; for example, a node with edges 2, 2, 0 is a source.
		/// </summary>
		public bool M()
		{
			int sources = 0;
			int sinks = 0;
			fN nodes = graph.xG();
			while (nodes.X)
			{
				int incoming = 0;
				int outgoing = 0;
				fU node = nodes.T;
				for (fp edges = node.V(); edges.X; edges.v())
				{
					int direction = a(edges.k);
					if (direction == 1)
					{
						incoming++;
					}
					else if (direction == 2)
					{
						outgoing++;
					}
				}
				if (incoming == 0 && outgoing > 0)
				{
					sources++;
				}
				else if (incoming > 0 && outgoing == 0)
				{
					sinks++;
				}
				nodes.v();
			}
			return sources == 1 && sinks == 1;
		}

		/// <summary>
		/// Same first-in and first-out rebuild as the first pass of Yic.G, without the marked-edge
		/// steps. For each node other than the two ends, the first edge with the other direction,
		/// and then the next edge with the first edge's direction, become the node's entries:
		/// direction 2 goes to first in and anything else to first out.
		/// </summary>
		public void gC(fU startNode, fU endNode)
		{
			zaldaNia.jalsaTro.Algorithms.Graph original = planarInfo.k();
			fN nodes = original.xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				if (!OJ.Q<object, object>(startNode, node, 158, 166) && !OJ.Q<object, object>(endNode, node, 649, 689))
				{
					fp edges = node.V();
					while (edges.X && edgeDirections.T(edges.k) == 0)
					{
						edges.mW();
					}
					int firstDirection = edgeDirections.T(edges.k);
					int otherDirection = firstDirection != 2 ? 2 : 1;
					while (edges.X && edgeDirections.T(edges.k) != otherDirection)
					{
						edges.mW();
					}
					if (edgeDirections.T(edges.k) != 2)
					{
						h(node, edges.k);
					}
					else
					{
						gC(node, edges.k);
					}
					while (edges.X && edgeDirections.T(edges.k) != firstDirection)
					{
						edges.mW();
					}
					if (edgeDirections.T(edges.k) != 2)
					{
						h(node, edges.k);
					}
					else
					{
						gC(node, edges.k);
					}
				}
				nodes.v();
			}
		}

		/// <summary>
		/// Builds a text listing with one line per node giving its first incoming and first
		/// outgoing edge.
		/// </summary>
		public string G()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("\n");
			fN nodes = planarInfo.k().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				System.Text.StringBuilder target = stringBuilder;
				object[] parts = new object[7] { "Node: ", node, " First Incoming: ", null, null, null, null };
				parts[3] = a(node);
				parts[4] = " First Outgoing: ";
				parts[5] = X(node);
				parts[6] = "\n";
				Ypt.boI.boM.m<System.Text.StringBuilder, string>(target, OJ.m(parts, 1015, 975), '\u0013', 96);
				nodes.v();
			}
			return stringBuilder.ToString();
		}

		private static int Reverse(int direction)
		{
			switch (direction)
			{
			default:
				return -1;
			case 2:
				return 1;
			case 1:
				return 2;
			case 0:
				return 0;
			}
		}

		/// <summary>
		/// Creates and stores an empty bQM on first access, so a node that has not been set reads
		/// null for both edges.
		/// </summary>
		protected Yii.bQM GetData(fU node)
		{
			Yii.bQM data = (Yii.bQM)nodeData.S(node);
			if (data == null)
			{
				data = this.CreateData();
				nodeData.U(node, data);
			}
			return data;
		}

		protected Yii.bQM CreateData()
		{
			return new Yii.bQM();
		}
		/// <summary>
		/// Exposes the direction map as the Yl returned by e(); T reads the current direction on
		/// each call, so later changes are visible through it.
		/// </summary>
		private sealed class DirectionProvider : vE
		{
			private readonly Yii owner;
			public DirectionProvider(Yii augmentor) { owner = augmentor; }

			public override int T(object edge)
			{
				return owner.a((YZ)edge);
			}
		}
		public sealed class bQM
		{
			private YZ firstIn;

			private YZ firstOut;
			internal void k(YZ edge)
			{
				firstIn = edge;
			}

			internal void G(YZ edge)
			{
				firstOut = edge;
			}

			internal YZ k()
			{
				return firstIn;
			}

			internal YZ G()
			{
				return firstOut;
			}

			public bQM()
			{
			}
		}

	}
}
