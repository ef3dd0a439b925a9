/*
 * Builds a grid-based node model for the nodes the LyP model reports through xt. It gives each
 * such node an even cell count per axis, an offset, and one grid size shared by all nodes. a8 must
 * run before any accessor. It reads per-node distances stored under Zn.F and margins stored by LrL
 * under LrL.p. It then lowers a common scale until each marked node's inner half size, less
 * distance, can be split into its range extents, and derives gridSize from that scale. mh releases
 * the maps that a8 creates.
 */
using System;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms;

namespace p
{
	internal sealed class Lrg : LiE
	{
		private LyP model;
		private ny fixedNodes;
		private ny sizes;
		private ny offsets;
		private int gridSize;
		private int spacing;

		/// <summary>
		/// a is the spacing. a8 starts the scale at this value and derives gridSize from it.
		/// </summary>
		public Lrg(int a)
		{
			spacing = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a8(LyP a)
		{
			nr.e(this, "Prescribed size model !");
			model = a;
			aq graph = (aq)a.p();
			fixedNodes = graph.gn();
			sizes = graph.gn();
			offsets = graph.gn();
			// scale only decreases in the first pass, so it ends at the smallest step found, or at
			// spacing if no step is smaller.
			double scale = spacing;
			Lc distances = graph.nh(Zn.F);
			Lc marginMap = graph.nh(LrL.p);
			ng nodes = graph.gp();
			while (((LU)nodes).u)
			{
				nD node = nodes.u;
				if (!a.xt(node))
				{
					fixedNodes.L(node, false);
				}
				else
				{
					fixedNodes.L(node, true);
					int[][] ranges = a.xu(node);
					int[] extents = new int[4];
					// For each of four directions, ranges[k][0] and ranges[k][2] are the bounds
					// compared below. ranges[k][1] only matters when they differ.
					for (int k = 0; k < 4; k++)
					{
						int low = ranges[k][0];
						int high = ranges[k][2];
						// When the range is not a single value, the larger bound is used, reduced
						// by 1 - ranges[k][1] and clamped at zero.
						if (low == high)
						{
							extents[k] = low;
						}
						else
						{
							int larger;
							if (low < high)
							{
								larger = high;
							}
							else
							{
								larger = low;
							}
							extents[k] = rD.D(0, larger - (1 - ranges[k][1]), 724, 735);
						}
					}
					int distance = 0;
					if (distances != null)
					{
						distance = distances.J(node);
					}
					int verticalMargin1 = 0;
					int verticalMargin2 = 0;
					int horizontalMargin1 = 0;
					int horizontalMargin2 = 0;
					if (marginMap != null)
					{
						LrL.TsQ margins = (LrL.TsQ)marginMap.n(node);
						if (margins != null)
						{
							verticalMargin1 = margins.a();
							verticalMargin2 = margins.h();
							horizontalMargin1 = margins.c();
							horizontalMargin2 = margins.b();
						}
					}
					// The cell count per axis is the larger extent of each opposite pair: indices
					// 1 and 3 for the vertical axis, 0 and 2 for the horizontal one.
					int verticalCount;
					if (extents[1] > extents[3])
					{
						verticalCount = extents[1];
					}
					else
					{
						verticalCount = extents[3];
					}
					int horizontalCount;
					if (extents[0] > extents[2])
					{
						horizontalCount = extents[0];
					}
					else
					{
						horizontalCount = extents[2];
					}
					// LrL margins are removed before halving, so only the part inside the margins
					// is divided into steps.
					double halfWidth = (graph.e(node) - horizontalMargin1 - horizontalMargin2) / 2d;
					double halfHeight = (graph.aM(node) - verticalMargin1 - verticalMargin2) / 2d;
					// When distance exceeds the value vE.oU.n derives from both half sizes, it is
					// replaced by a value derived from that same pair.
					if (distance > vE.oU.n(halfWidth, halfHeight, '̯', 874))
					{
						distance = nS.Ep(LyB.TcN.h(vE.oU.n(halfWidth, halfHeight, 'J', 15), 510, 'ơ'));
					}
					halfWidth -= distance;
					halfHeight -= distance;
					// Both steps start at int.MaxValue, so an axis with a zero count never lowers
					// scale.
					double widthStep = 2.147483647e+09;
					double heightStep = 2.147483647e+09;
					if (verticalCount > 0)
					{
						heightStep = halfHeight / verticalCount;
					}
					if (heightStep < scale)
					{
						scale = heightStep;
					}
					if (horizontalCount > 0)
					{
						widthStep = halfWidth / horizontalCount;
					}
					if (widthStep < scale)
					{
						scale = widthStep;
					}
				}
				nodes.s();
			}
			// A zero scale is set to 1 so that spacing / scale below stays defined.
			if (scale == 0d)
			{
				scale = 1d;
			}
			if (scale > 1d)
			{
				scale = LyB.TcN.h(scale, 890, '̥');
			}
			else
			{
				scale = 1d / vE.oU.K(1d / scale, 'ξ', 1016);
			}
			// Example: if scale arrives here as 3 with spacing 10, gridSize is ceil(3.33) = 4 and
			// scale becomes 10 / 4 = 2.5. The final scale therefore divides spacing exactly.
			gridSize = nS.Ep(System.Math.Ceiling(spacing / scale));
			scale = (double)spacing / (double)gridSize;
			ng placedNodes = graph.gp();
			while (((LU)placedNodes).u)
			{
				nD node = placedNodes.u;
				if (a.xt(node))
				{
					int distance = 0;
					if (distances != null)
					{
						distance = distances.J(node);
					}
					int verticalMargin1 = 0;
					int verticalMargin2 = 0;
					int horizontalMargin1 = 0;
					int horizontalMargin2 = 0;
					if (marginMap != null)
					{
						LrL.TsQ margins = (LrL.TsQ)marginMap.n(node);
						if (margins != null)
						{
							verticalMargin1 = margins.a();
							verticalMargin2 = margins.h();
							horizontalMargin1 = margins.c();
							horizontalMargin2 = margins.b();
						}
					}
					double halfWidth = graph.e(node) / 2d;
					double halfHeight = graph.aM(node) / 2d;
					// Sizes come from the full half size over spacing and are doubled, so width
					// and height are always even.
					int width = nS.Ep(vE.oU.K(halfWidth / spacing, 'Μ', 986)) * 2;
					int height = nS.Ep(vE.oU.K(halfHeight / spacing, 'ı', 375)) * 2;
					// In this pass margins only limit distance; the size computed above ignores
					// them.
					if (distance > vE.oU.n((2d * halfWidth - horizontalMargin1 - horizontalMargin2) / 2d, (2d * halfHeight - verticalMargin1 - verticalMargin2) / 2d, 'λ', 1022))
					{
						distance = nS.Ep(LyB.TcN.h(vE.oU.n((2d * halfWidth - horizontalMargin1 - horizontalMargin2) / 2d, (2d * halfHeight - verticalMargin1 - verticalMargin2) / 2d, 'Ŭ', 297), 806, '\u0379'));
					}
					// Because width is even, width * gridSize / 2 is exact. The offset is that
					// half span minus a value derived from (halfWidth - distance) / scale.
					int offsetX = nS.Ep(width * gridSize / 2 - LyB.TcN.h((halfWidth - distance) / scale, 475, 'Ƅ'));
					int offsetY = nS.Ep(height * gridSize / 2 - LyB.TcN.h((halfHeight - distance) / scale, 93, '\u0002'));
					offsets.n(node, new Lic(offsetX, offsetY));
					sizes.n(node, new Lic(width, height));
				}
				placedNodes.s();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return false;
		}

		public int sE(nD a)
		{
			// Only nodes marked by xt got an offset in a8.
			Lic lic = (Lic)offsets.n(a);
			return lic.y;
		}

		public int st(nD a)
		{
			Lic lic = (Lic)offsets.n(a);
			return lic.e;
		}

		public bool ss(nD a)
		{
			return fixedNodes.L(a);
		}

		public int sP(nD a)
		{
			Lic lic = (Lic)sizes.n(a);
			return lic.y;
		}

		public int sI(nD a)
		{
			Lic lic = (Lic)sizes.n(a);
			return lic.e;
		}

		/// <summary>
		/// Gives the same answer as ss.
		/// </summary>
		public bool sh(nD a)
		{
			return this.ss(a);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			// This is the whole-number cell count a8 fitted into one spacing.
			return (double)gridSize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 1;
		}

		public bool ms()
		{
			return true;
		}

		/// <summary>
		/// Disposes the three maps a8 created on the model's graph. The accessors must not be
		/// called after this.
		/// </summary>
		public void mh()
		{
			model.p().RS(fixedNodes);
			model.p().RS(sizes);
			model.p().RS(offsets);
		}
	}
}
