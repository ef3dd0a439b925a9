/*
 * Fits a common grid unit to a fixed size and records each accepted node's offset and even extent,
 * then answers per-node queries from those records. a8 must run first. Its first pass over the
 * drawing's nodes shrinks a scale until every node accepted by graph.IK fits its side demands
 * after insets and icon size. The scale is then turned into an integer unit, and a second pass
 * stores offsets in nodes and extents in edges. FL passes the three maps back to the drawing via
 * ra.
 */
using System;

namespace m
{
	/// <exclude/>
	sealed class eHz : eHi
	{
		private eDp g;
		/// <summary>
		/// Holds, per node, whether graph.IK accepted it; edges and nodes receive eHf pairs in the
		/// second pass of a8.
		/// </summary>
		private WR labels;
		private WR edges;
		private WR nodes;
		/// <summary>
		/// Grid step derived from size and the fitted scale; bg returns it.
		/// </summary>
		private int unit;
		private int size;

		public eHz(int size)
		{
			this.size = size;
		}

		public void a8(eDp graph)
		{
			WJ.Y(this, "Prescribed size model !");
			this.g = graph;
			TK draw = (TK) graph.p();
			labels = draw.VP();
			edges = draw.VP();
			nodes = draw.VP();
			// Starts at size and only shrinks in the first pass, because a node's ratio replaces
			// it just when smaller.
			double scale = size;
			WH labelModel = draw.Pt(GG.u);
			WH nodeModel = draw.Pt(eHq.l);
			WB npit = draw.VD();
			while (npit.Q)
			{
				WC node = npit.f;
				if (!graph.IK(node))
				{
					labels.O(node, false);
					npit.L();
					continue;
				}
				labels.O(node, true);
				int[][] corners = graph.IS(node);
				// Entries 0 and 2 feed the horizontal demand, and entries 1 and 3 feed the
				// vertical one.
				int[] cornerMin = new int[4];
				for (int i = 0; i < 4; i++)
				{
					int first = corners[i][0];
					int last = corners[i][2];
					if (first == last)
					{
						cornerMin[i] = first;
					}
					else
					{
						int max = first < last ? last : first;
						cornerMin[i] = Ji.Sj.J(0, max - (1 - corners[i][1]), 'λ', 972);
					}
				}
				int iconsize = 0;
				if (labelModel != null)
				{
					iconsize = labelModel.L(node);
				}
				int top = 0;
				int right = 0;
				int bottom = 0;
				int left = 0;
				if (nodeModel != null)
				{
					eHq.Rlj rlj = (eHq.Rlj) (nodeModel.U(node));
					if (rlj != null)
					{
						top = rlj.a();
						right = rlj.h();
						bottom = rlj.c();
						left = rlj.b();
					}
				}
				int maxVertical = cornerMin[1] > cornerMin[3] ? cornerMin[1] : cornerMin[3];
				int maxHorizontal = cornerMin[0] > cornerMin[2] ? cornerMin[0] : cornerMin[2];
				// The room on each axis is half the width less the bottom and left insets, and
				// half the height less the top and right insets; an icon larger than eTi.m of the
				// two is capped before it is subtracted.
				double xscale = (draw.wd(node) - bottom - left) / 2.0;
				double yscale = (draw.wu(node) - top - right) / 2.0;
				if (iconsize > eTi.m(xscale, yscale, 'ɠ', 'ɜ'))
				{
					iconsize = Wi.yE(pO.Uz.a(eTi.m(xscale, yscale, 'S', 'o'), 963, 987));
				}
				xscale -= iconsize;
				yscale -= iconsize;
				// int.MaxValue keeps an axis with zero demand from lowering scale.
				double xRatio = int.MaxValue;
				double yRatio = int.MaxValue;
				if (maxVertical > 0)
				{
					yRatio = yscale / maxVertical;
				}
				// For example, with size 10, yscale 20 and maxVertical 4, yRatio is 5, so scale
				// drops to 5.
				if (yRatio < scale)
				{
					scale = yRatio;
				}
				if (maxHorizontal > 0)
				{
					xRatio = xscale / maxHorizontal;
				}
				if (xRatio < scale)
				{
					scale = xRatio;
				}
				npit.L();
			}
			// A zero scale would make size / scale divide by zero below, so it is forced to 1.
			if (scale == 0)
			{
				scale = 1;
			}
			if (scale > 1)
			{
				scale = pO.Uz.a(scale, 551, 575);
			}
			else
			{
				scale = 1.0 / evq.J(1.0 / scale, 'ǹ', 410);
			}
			// Rounding unit up and recomputing scale keeps size an exact multiple of unit: with
			// size 10 and scale 4, unit = ceil(2.5) = 3 and scale becomes 10/3.
			unit = Wi.yE(Math.Ceiling(size / scale));
			scale = (double) size / unit;
			WB eit = draw.VD();
			while (eit.Q)
			{
				WC cn = eit.f;
				if (graph.IK(cn))
				{
					int iw = 0;
					if (labelModel != null)
					{
						iw = labelModel.L(cn);
					}
					int top = 0;
					int right = 0;
					int bottom = 0;
					int left = 0;
					if (nodeModel != null)
					{
						eHq.Rlj rlj = (eHq.Rlj) (nodeModel.U(cn));
						if (rlj != null)
						{
							top = rlj.a();
							right = rlj.h();
							bottom = rlj.c();
							left = rlj.b();
						}
					}
					double w = draw.wd(cn) / 2.0;
					double h = draw.wu(cn) / 2.0;
					// Doubling keeps the extent even, so netw * unit / 2 divides exactly.
					int netw = Wi.yE(evq.J(w / size, '8', 91)) * 2;
					int neth = Wi.yE(evq.J(h / size, 'Ŕ', 311)) * 2;
					if (iw > eTi.m((2 * w - bottom - left) / 2.0, (2 * h - top - right) / 2.0, 'ȿ', 'ȃ'))
					{
						iw = Wi.yE(pO.Uz.a(eTi.m((2 * w - bottom - left) / 2.0, (2 * h - top - right) / 2.0, 'Ε', 'Ω'), 532, 524));
					}
					int offsetX = Wi.yE(netw * unit / 2 - pO.Uz.a((w - iw) / scale, 725, 717));
					int offsetY = Wi.yE(neth * unit / 2 - pO.Uz.a((h - iw) / scale, 705, 729));
					nodes.U(cn, new eHf(offsetX, offsetY));
					edges.U(cn, new eHf(netw, neth));
				}
				eit.L();
			}
		}

		public bool a9()
		{
			return false;
		}

		/// <summary>
		/// Reads the offset a8 stored; only nodes accepted by graph.IK received one.
		/// </summary>
		public int tK(WC node)
		{
			eHf pt = (eHf) (nodes.U(node));
			return pt.k;
		}

		public int tn(WC node)
		{
			eHf pt = (eHf) (nodes.U(node));
			return pt.I;
		}

		public bool tM(WC node)
		{
			return labels.O(node);
		}

		public int tV(WC node)
		{
			eHf pt = (eHf) (edges.U(node));
			return pt.k;
		}

		public int tW(WC node)
		{
			eHf pt = (eHf) (edges.U(node));
			return pt.I;
		}

		public bool tu(WC node)
		{
			return tM(node);
		}

		public double bg()
		{
			return unit;
		}

		public int bh()
		{
			return 1;
		}

		public bool Ft()
		{
			return true;
		}

		/// <summary>
		/// Hands labels, edges and nodes back in that order; the getters read these maps, so this
		/// call belongs after the last query.
		/// </summary>
		public void FL()
		{
			g.p().ra(labels);
			g.p().ra(edges);
			g.p().ra(nodes);
		}
	}
}
