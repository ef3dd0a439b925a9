/*
 * Splits and labels edges at a node using four directions written as the characters ^ > _ <.
 * SetGraph must run first, because it fills graph, dual and workGraph, which ChooseDirection and
 * SplitAtNode read. SplitAtNode threads the edges of ptqW through the dual, giving each a rotated
 * direction string and a turn value. IsBeyond and GetTurnDistance count forward steps in the
 * doubled string ^>_<^>_<.
 */
using System;

namespace p
{
	internal sealed partial class GeO
	{
		private static readonly int UpIndex;

		private static readonly int RightIndex;

		private static readonly int DownIndex;

		private static readonly int LeftIndex;

		/// <summary>
		/// Each slot holds the four direction characters rotated to begin at that slot's direction,
		/// so Up reads ^&gt;_&lt; and Right reads &gt;_&lt;^.
		/// </summary>
		private static readonly string[] compactRepresentation;

		private Gdb dual;

		private GfR graph;

		private zaldaNia.jalsaTro.Algorithms.Graph workGraph;

		static GeO()
		{
			UpIndex = Gkf.k.o();
			RightIndex = Gkf.cia.o();
			DownIndex = Gkf.A.o();
			LeftIndex = Gkf.q.o();
			compactRepresentation = new string[4];
			compactRepresentation[UpIndex] = "^>_<";
			compactRepresentation[RightIndex] = ">_<^";
			compactRepresentation[DownIndex] = "_<^>";
			compactRepresentation[LeftIndex] = "<^>_";
		}

		public GeO()
		{
			this.N = new Wf();
		}

		public void SubdivideEdges(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			WG wG = g.Ue();
			while (((GA)wG).e)
			{
				if (wG.e.e)
				{
					this.N.y(wG.e);
					g.d(wG.e);
				}
				wG.V();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetGraph(GfR graph)
		{
			this.graph = graph;
			this.dual = (Gdb)(object)this.graph.o();
			this.workGraph = this.dual.k();
		}

		/// <summary>
		/// Scores each pair of neighbouring directions, for Up array[Up][0] + array[Right][2] with
		/// b[Up] + b[Right] as the tiebreak, and so on around Up, Right, Down, Left. The lowest
		/// score wins, then the lower tiebreak, then the earlier direction; scores 4, 2, 2, 5 with
		/// tiebreaks 1, 3, 1, 0 give Down.
		/// </summary>
		private Gkf ChooseDirection(Wc ptW)
		{
			int[][] array = this.graph.YJ(ptW);
			int[] b = this.graph.YO(ptW);
			int num = array[UpIndex][0] + array[RightIndex][2];
			int num2 = b[UpIndex] + b[RightIndex];
			int num3 = array[RightIndex][0] + array[DownIndex][2];
			int num4 = b[RightIndex] + b[DownIndex];
			int num5 = array[DownIndex][0] + array[LeftIndex][2];
			int num6 = b[DownIndex] + b[LeftIndex];
			int num7 = array[LeftIndex][0] + array[UpIndex][2];
			int num8 = b[LeftIndex] + b[UpIndex];
			int num9 = num;
			int num10 = num2;
			int num11 = UpIndex;
			if (num3 < num9 || (num3 == num9 && num4 < num10))
			{
				num9 = num3;
				num10 = num4;
				num11 = RightIndex;
			}
			if (num5 < num9 || (num5 == num9 && num6 < num10))
			{
				num9 = num5;
				num10 = num6;
				num11 = DownIndex;
			}
			if (num7 < num9 || (num7 == num9 && num8 < num10))
			{
				num9 = num7;
				num10 = num8;
				num11 = LeftIndex;
			}
			return Gkf.x(num11);
		}

		/// <summary>
		/// A null or empty ptqW changes nothing. If ptW has an edge with positive Yb, ptW's edges
		/// from it onward are stepped through until one lies beyond direction, and the chain is
		/// attached after the last edge before that one. With no such edge, the first new edge
		/// starts its own chain through dual.A with turn value 3.
		/// </summary>
		private void SplitAtNode(Wc ptW, Gkf direction, Wf ptqW)
		{
			if (ptqW == null || ptqW.w == 0)
			{
				return;
			}
			GZ gZ = null;
			WG wG = ptW.wk();
			while (((GA)wG).e)
			{
				if (this.graph.Yb(wG.e) > 0)
				{
					gZ = wG.e;
					break;
				}
				wG.V();
			}
			GZ previous = null;
			GZ next = null;
			if (gZ != null)
			{
				Gkf gkf = this.graph.G(gZ);
				WG wG2 = ptW.s(gZ);
				for (int k = 0; k < wG2.O; k++)
				{
					GZ candidate = wG2.e;
					if (this.IsBeyond(gkf, this.graph.G(candidate), direction))
					{
						break;
					}
					previous = candidate;
					wG2.lb();
				}
				WG wG3 = ptW.s(previous);
				wG3.lb();
				next = wG3.e;
			}
			GZ gZ2 = ptqW.o();
			this.workGraph.lC(gZ2);
			GZ gZ5;
			if (gZ != null)
			{
				this.dual.G(next, gZ2);
				gZ5 = this.graph.Ym(gZ2);
				this.graph.qg(gZ2, compactRepresentation[direction.o()]);
				this.graph.YW(gZ2);
				this.graph.qU(gZ2, this.GetTurnDistance(previous, gZ2));
				this.graph.qU(gZ5, 1);
				this.graph.qU(next, this.GetTurnDistance(gZ5, next));
				((Guc)this.dual).Q();
			}
			else
			{
				gZ5 = this.dual.A(gZ2);
				this.graph.qg(gZ2, compactRepresentation[direction.o()]);
				this.graph.YW(gZ2);
				this.graph.qU(gZ2, 3);
				this.graph.qU(gZ5, 1);
				((Guc)this.dual).L();
				this.dual.d(((Guc)this.dual).P().hd());
			}
			previous = gZ2;
			next = gZ5;
			WG wG4 = ptqW.I();
			while (((GA)wG4).e)
			{
				GZ gZ6 = wG4.e;
				this.workGraph.lC(gZ6);
				this.dual.G(next, gZ6);
				GZ gZ7 = this.graph.Ym(gZ6);
				this.graph.qg(gZ6, compactRepresentation[direction.o()]);
				this.graph.YW(gZ6);
				this.graph.qU(gZ6, 0);
				this.graph.qU(gZ7, 1);
				this.graph.qU(next, 0);
				((Guc)this.dual).Q();
				previous = gZ6;
				next = gZ7;
				wG4.V();
			}
		}

		/// <summary>
		/// Searches for g2 and g3 forward from g1's position in the doubled string, so the order
		/// wraps around; g1 &gt;, g2 &lt;, g3 _ gives 3 against 2, so the result is true.
		/// </summary>
		private bool IsBeyond(Gkf g1, Gkf g2, Gkf g3)
		{
			string text = "^>_<^>_<";
			int num = text.IndexOf(g1.ToString());
			int num2 = text.IndexOf(g2.ToString(), num);
			int num3 = text.IndexOf(g3.ToString(), num);
			return num2 > num3;
		}

		/// <summary>
		/// Counts forward steps from fromV's first direction character to toV's, 0 to 3 for these
		/// characters; from &gt; to ^ is 4 minus 1, so 3.
		/// </summary>
		private int GetTurnDistance(GZ fromV, GZ toV)
		{
			string text = "^>_<^>_<";
			char value = this.graph.YJ(fromV)[0];
			char c = this.graph.YJ(toV)[0];
			int num = text.IndexOf(value);
			int num2 = text.IndexOf(c, num);
			return num2 - num;
		}
	}
}
