/*
 * Defines a cjK that holds two rj values and a cKz mode, and during layout splits one node into
 * two new nodes. Nq returns a DLx bound to this instance, the graph and the node; oy does nothing,
 * and ql and cw always throw. DLx.NE creates both new nodes, copies the original node's layout
 * values into them and gives each one rj through its first Xd. It then reattaches the edges toward
 * Eo's nodes to the first new node and those toward EK's nodes to the second. Last, it calls
 * graph.t with the original node and each new node.
 */
using System;

namespace k
{

	public partial class cKQ : cjK
	{

		/// <summary>
		/// Given to the first new node in DLx.NE and exposed through T.
		/// </summary>
		private readonly rj first;

		/// <summary>
		/// Given to the second new node in DLx.NE and exposed through h.
		/// </summary>
		private readonly rj second;

		/// <summary>
		/// Stored as an sbyte and converted through n; it starts at cKz.j.
		/// </summary>
		private sbyte mode = (sbyte)cKz.j;

		public virtual cKz n
		{
			get
			{
				return (cKz)mode;
			}
			set
			{
				mode = (sbyte)value;
			}
		}

		public virtual rj h
		{
			get
			{
				return second;
			}
		}

		public virtual rj T
		{
			get
			{
				return first;
			}
		}

		/// <summary>
		/// b becomes T and c becomes h; a goes to the cjK base constructor.
		/// </summary>
		public cKQ(cjK.DCC a, rj b, rj c) : base(a)
		{
			first = b;
			second = c;
		}

		/// <summary>
		/// layout is not used, and each call returns a fresh DLx.
		/// </summary>
		public override rK Nq(rV layout, Xa graph, Hg node)
		{
			return new cKQ.DLx(this, graph, node);
		}

		public override void oy(Hg node, Xd data)
		{
		}

		/// <summary>
		/// Always throws ArgumentException instead of returning an rd.
		/// </summary>
		protected override rd ql(Hg node)
		{
			throw new System.ArgumentException(("Should not reach"));
		}

		/// <summary>
		/// Always throws ArgumentException instead of returning a cjt.
		/// </summary>
		protected override cjt cw(Hg node, rd data)
		{
			throw new System.ArgumentException(("Should not reach"));
		}

		internal static System.Reflection.Module m<T0>(T0 type, char first, char second) where T0 : System.Type
		{
			System.Reflection.Module result = null;
			int[] jumpsA = cFS.R;
			byte[] jumpsB = tM.P;
			byte[] jumpsC = jX.lI;
			int pass = 0;
			int state = 4;
			while (true)
			{
				switch (state)
				{
					case 0:
						result = type.Module;
						state = 5;
						break;
					case 1:
						result = null;
						state = 5;
						break;
					case 3:
						return result;
					case 4:
						if (((second ^ first) - 38 ^ pass) == 0)
						{
							state = jumpsA[92] - 14654;
						}
						else
						{
							state = 1;
						}
						break;
					case 5:
					case 10:
					case 11:
						pass++;
						int low = 63;
						int high = 248;
						if (992 > high - low * 4)
						{
							state = jumpsC[439] / 5;
						}
						else
						{
							state = jumpsB[140] / 6;
						}
						break;
					case 6:
						state = 4;
						break;
					case 9:
						state = jumpsA[356] - 57820;
						break;
					default:
						pass = 0;
						state = 4;
						break;
				}
			}
		}

		internal static System.Xml.XmlNodeList K<T0, T1>(T0 node, T1 query, char first, short second) where T0 : System.Xml.XmlNode where T1 : class
		{
			System.Xml.XmlNodeList result = null;
			char[] jumpsA = cWy.lu;
			byte[] jumpsB = ccQ.DeC.Th;
			char[] jumpsC = cXd.hC;
			int pass = 0;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 6:
						result = null;
						state = jumpsA[575] - 28233;
						break;
					case 2:
						if (((second ^ first) - 92 ^ pass) == 0)
						{
							state = 3;
						}
						else
						{
							state = 6;
						}
						break;
					case 3:
						result = node.SelectNodes((string)(object)query);
						state = 7;
						break;
					case 4:
						state = jumpsC[388] - 45547;
						break;
					case 5:
					case 8:
						return result;
					case 7:
						pass++;
						if ((first * first + first) % 2 == 0)
						{
							state = jumpsB[106] - jumpsB[249];
						}
						else
						{
							state = 4;
						}
						break;
					case 10:
						state = jumpsA[575] - 28233;
						break;
					case 11:
						state = 2;
						break;
					default:
						pass = 0;
						state = 2;
						break;
				}
			}
		}

		/// <summary>
		/// Helper created by Nq for one node; firstDummy and secondDummy stay null until NE runs.
		/// </summary>
		private sealed class DLx : rK
		{

			private Xa graph;

			private Hg node;

			private Hg firstDummy;

			private Hg secondDummy;

			private readonly cKQ owner;

			internal DLx(cKQ owner, Xa graph, Hg node)
			{
				this.owner = owner;
				this.graph = graph;
				this.node = node;
			}

			public void NE(Xd a, Xd b, Xd c)
			{
				// Layout record of the original node, whose two value pairs seed both new nodes.
				FF layout = this.graph.ND(this.node);
				// graph.t() with no arguments yields the Hg used as the first new node; its layout
				// record then receives the original's P, p and j, h pairs.
				this.firstDummy = this.graph.t();
				FF firstLayout = this.graph.NV(this.firstDummy);
				firstLayout.J(layout.P, layout.p);
				firstLayout.w(layout.j, layout.h);
				// The owner's first rj is recorded for the first new node through a; NE does not
				// use b or c.
				a.D(this.firstDummy, this.owner.first);
				this.secondDummy = this.graph.t();
				FF secondLayout = this.graph.NV(this.secondDummy);
				secondLayout.J(layout.P, layout.p);
				secondLayout.w(layout.j, layout.h);
				a.D(this.secondDummy, this.owner.second);
				// Both node sets are read before either loop changes an edge.
				Ht firstNodes = this.owner.Eo(this.node);
				Ht secondNodes = this.owner.EK(this.node);
				HN firstCursor = firstNodes.R();
				while (firstCursor.j)
				{
					Hg other = firstCursor.W;
					// node.x(other) gives the edge joining the original node to this neighbour; W
					// receives that edge, the new node and the edge's current end edge.u.
					Hd edge = this.node.x(other);
					this.graph.W(edge, this.firstDummy, edge.u);
					firstCursor.G();
				}
				HN secondCursor = secondNodes.R();
				while (secondCursor.j)
				{
					Hg other = secondCursor.W;
					Hd edge = this.node.x(other);
					this.graph.W(edge, this.secondDummy, edge.u);
					secondCursor.G();
				}
				// After all edges are rerouted, graph.t is called with the original node and each
				// new node in turn.
				this.graph.t(this.node, this.firstDummy);
				this.graph.t(this.node, this.secondDummy);
			}
		}
	}

}
