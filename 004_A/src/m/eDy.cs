/*
 * Adds spacing from cluster insets, then runs the base RO. First, each edge with insets in the map
 * registered under eDq.x gets two scaled values, chosen by its direction, set on it and on its IM
 * counterpart through N and G. Then border edges are grouped by the cluster node recorded under
 * eDq.bwa. For each cluster, q finds corner nodes and two eDG constraints are added between them.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class eDy : GG
	{
		public override void RO()
		{
			WH wh = this.Y.Pt(eDq.x);
			if (wh != null)
			{
				for (Wm edges = this.Y.VA(); edges.Q; edges.L())
				{
					Wv edge = edges.M;
					if (this.w.A(edge))
						continue;
					Wf insets = Wi.yh(wh.U(edge));
					eDU edU = this.w.Ip(edge);
					if (insets == null)
						continue;
					// Only one inset per variable is taken, by direction: ^ reads a and > reads Y
					// into firstInset, while _ reads n and < reads x into secondInset. The other
					// variable stays 0, and v leaves both at 0. With Y = 20 and P = 10, firstInset
					// is 2 before evq.J.
					double firstInset = 0.0;
					double secondInset = 0.0;
					if (edU.ed(eDU.J))
						firstInset = insets.a;
					if (edU.ed(eDU.bvx))
						firstInset = insets.Y;
					if (edU.ed(eDU.G))
						secondInset = insets.n;
					if (edU.ed(eDU.bvy))
						secondInset = insets.x;
					secondInset = evq.J(secondInset / this.P, '\u0324', 839);
					firstInset = evq.J(firstInset / this.P, 'ƃ', 480);
					this.w.N(edge, Wi.yE(secondInset));
					this.w.N(this.w.IM(edge), Wi.yE(secondInset));
					this.w.G(edge, Wi.yE(firstInset));
					this.w.G(this.w.IM(edge), Wi.yE(firstInset));
				}
			}
			WH nodeInsets = this.Y.Pt(Dz.S);
			WH borderInfo = this.Y.Pt(eDq.bwa);
			if (nodeInsets != null && borderInfo != null)
			{
				Wp clusterNodes = new Wp();
				WR borderEdges = this.Y.VP();
				for (Wm edges = this.Y.VA(); edges.Q; edges.L())
				{
					Wv edge = edges.M;
					WC node = (WC)borderInfo.U(edge);
					if (this.w.A(edge) || node == null)
						continue;
					Ws nodeEdges = (Ws)borderEdges.U((object)node);
					if (nodeEdges == null)
					{
						nodeEdges = new Ws(edge);
						borderEdges.U((object)node, (object)nodeEdges);
						// clusterNodes keeps each cluster once, in the order its first border edge
						// is met.
						clusterNodes.Add(node);
					}
					else
					{
						nodeEdges.Add(edge);
					}
				}
				for (WB nodes = clusterNodes.r(); nodes.Q; nodes.L())
				{
					WC node = nodes.f;
					Ws nodeEdges = (Ws)borderEdges.U((object)node);
					WT insets = (WT)nodeInsets.U(node);
					if (insets == null)
						continue;
					int rightDistance = Wi.yE(evq.J(insets.L / this.P, 'ˉ', 682));
					int bottomDistance = Wi.yE(evq.J(insets.a / this.P, '˺', 665));
					// q supplies the corner nodes. A ROM field stays null when no border edge
					// source matches its symbol pairs.
					eDy.ROM ag = this.q(nodeEdges);
					this.w.a(new eDG(ag.F, ag.l, rightDistance, 1, eDU.bvx));
					this.w.a(new eDG(ag.F, ag.l, bottomDistance, 1, eDU.G));
				}
				this.Y.ra(borderEdges);
			}
			base.RO();
		}

		private eDy.ROM q(Ws edges)
		{
			eDy.ROM rom = new eDy.ROM();
			for (Wm m = edges.m(); m.Q; m.L())
			{
				Wv edge = m.M;
				WC node = edge.c;
				string str = string.Empty;
				// str is built from the direction of every edge that Yg gives for the source node,
				// then compared against symbol pairs: ">_" or "_>" sets F, "<_" or "_<" sets h,
				// ">^" or "^>" sets r, and "<^" or "^<" sets l. A later match overwrites an
				// earlier one.
				for (Wm wm = node.Yg(); wm.Q; wm.L())
				{
					Wv other = wm.M;
					eDU edU = this.w.Ip(other);
					str = yJ.RRz.V<object, object>(str, edU, 161, 174);
				}
				if (RB.u<string, string>(str, ">_", 434, 408) || RB.u<string, string>(str, "_>", 936, 898))
					rom.F = node;
				else if (str.Equals("<_") || RB.u<string, string>(str, "_<", 388, 430))
					rom.h = node;
				else if (RB.u<string, string>(str, ">^", 964, 1006) || str.Equals("^>"))
					rom.r = node;
				else if (RB.u<string, string>(str, "<^", 84, 126) || RB.u<string, string>(str, "^<", 423, 397))
					rom.l = node;
			}
			return rom;
		}

		public eDy()
		{
		}

		internal sealed class ROM
		{
			internal WC F;
			internal WC h;
			internal WC l;
			internal WC r;

			public ROM()
			{
			}
		}
	}
}
