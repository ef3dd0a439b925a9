/*
 * Moves layout nodes toward the positions held in the layouter's per-node info. Both helpers take
 * the node set and layout from rl's A and M when the graph is an rl, and from the graph itself
 * otherwise; nodes with no info are skipped. LKN sets the positions at once, while LKD moves each
 * node by a bounded step and reports the largest step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using y;

namespace k
{
	internal abstract class cPT
	{
		protected cTP g;

		protected Ty H;

		/// <summary>
		/// The graph is checked before the layouter, and a null in either throws ArgumentException.
		/// </summary>
		protected cPT(cTP layouter, Ty graph)
		{
			if (graph == null)
			{
				throw new ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new ArgumentException("Layouter must not be null");
			}
			g = layouter;
			H = graph;
		}

		public sealed class LKN : cPT
		{
			public LKN(cTP layouter, Ty graph)
				: base(layouter, graph)
			{
			}

			public void R()
			{
				Tk cursor;
				jr layout;
				if (H is rl)
				{
					jG nodes = ((rl)H).A;
					layout = ((rl)H).M;
					cursor = nodes.no();
				}
				else
				{
					cursor = H.no();
					layout = H;
				}
				while (cursor.HasNext)
				{
					object node = cursor.A();
					cNl info = g.a(node);
					if (info == null)
					{
						continue;
					}
					PO nodeLayout = layout.nI(node);
					double height = nodeLayout.v;
					double width = nodeLayout.n;
					nodeLayout.I(info.h1() - width / 2.0, info.h2() - height / 2.0);
				}
			}

			internal static string m(sbyte value, short size, char kind)
			{
				IEnumerable result = null;
				int[] offsets = Nr.T;
				char[] keys = SU.wA.IH;
				byte[] factors = Ec.H;
				char[] selectors = cTj.If;
				char[] nextKeys = Nz.Ab.Iz;
				int round = 0;
				int state = keys[169] - 58706;
				while (true)
				{
					switch (state)
					{
						case 0:
						case 4:
							return result as string;
						case 2:
							round = 0;
							state = keys[169] - 58706;
							break;
						case 3:
							round++;
							state = (size * size + size) % 2 == 0 ? 4 : 5;
							break;
						case 5:
						case 10:
							state = 9;
							break;
						case 6:
							result = Convert.ToString(value);
							state = nextKeys[201] - 44826;
							break;
						case 7:
							state = selectors[243] - 22395;
							break;
						case 8:
							result = null;
							state = selectors[243] - 22395;
							break;
						case 9:
							state = ((((kind ^ size) - 104) ^ round) == 0) ? 6 : factors[260] * 8;
							break;
						default:
							state = offsets[38] - 3622;
							break;
					}
				}
			}
		}

		public sealed class LKD : cPT
		{
			public LKD(cTP layouter, Ty graph)
				: base(layouter, graph)
			{
			}

			public double D(double maxDistance, double factor)
			{
				double maxMove = 0.0;
				Tk cursor;
				jr layout;
				if (H is rl)
				{
					jG nodes = ((rl)H).A;
					layout = ((rl)H).M;
					cursor = nodes.no();
				}
				else
				{
					cursor = H.no();
					layout = H;
				}
				while (cursor.HasNext)
				{
					object node = cursor.A();
					cNl info = g.a(node);
					if (info == null)
					{
						continue;
					}
					PO nodeLayout = layout.nI(node);
					double centerX = nodeLayout.Q + nodeLayout.n / 2.0;
					double centerY = nodeLayout.A + nodeLayout.v / 2.0;
					double targetX = info.h1();
					double targetY = info.h2();
					double dx = targetX - centerX;
					double dy = targetY - centerY;
					double distance = cHV.g(dx * dx + dy * dy, 'ȅ', 592);
					// Nodes within 1.5 of their target stay where they are and do not count toward
					// the result.
					if (!(distance > 1.5))
					{
						continue;
					}
					// The step is the smaller of maxDistance and distance times factor. For
					// example, center (0,0), target (30,40), factor 0.5 and maxDistance 10 give
					// distance 50, step 10 and new center (6,8).
					double step = cjA.V(maxDistance, distance * factor, 443, 405);
					maxMove = cHV.F(maxMove, step, '̧', 882);
					double newX = centerX + step * dx / distance - nodeLayout.n / 2.0;
					double newY = centerY + step * dy / distance - nodeLayout.v / 2.0;
					nodeLayout.I(newX, newY);
				}
				// The result is 0.0 when no node moved.
				return maxMove;
			}
		}
	}
}
