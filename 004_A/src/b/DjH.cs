/*
 * Converts an allowed area and obstacle rectangles into grid cells for the center of an item of a
 * given size, then tests grid points against them. Call t first. a rejects any point inside an
 * enlarged obstacle and, when the area check is on, any point outside the grid area.
 */
using System;

namespace B
{
	internal sealed partial class DjH
	{
		private DP gridArea;
		private bool areaCheckEnabled;

		public DP y;
		public bool G;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return areaCheckEnabled;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool enabled)
		{
			areaCheckEnabled = enabled;
		}
		
		/// <summary>
		/// Shrinks area y by half the item size on each side. Example: area (0,0,100,50) and size
		/// 20×10 give (10,5,80,40). When only one dimension fits, a zero-width column or
		/// zero-height row through the area's middle is used instead. When neither fits, the grid
		/// area is null.
		/// </summary>
		internal void t(DP size, double gridSize)
		{
			double halfWidth = size.L / 2d;
			double halfHeight = size.O / 2d;
			if (y != null)
			{
				if (size.L <= y.L)
				{
					if (size.O <= y.O)
					{
						DP area = new DP(y.U + halfWidth, y.Q + halfHeight, y.L - size.L, y.O - size.O);
						gridArea = l(area, gridSize, false);
					}
					else
					{
						DP row = new DP(y.U + halfWidth, y.Q + y.O / 2.0, y.L - size.L, 0.0);
						gridArea = l(row, gridSize, false);
					}
				}
				else if (size.O <= y.O)
				{
					DP column = new DP(y.U + y.L / 2.0, y.Q + halfHeight, 0.0, y.O - size.O);
					gridArea = l(column, gridSize, false);
				}
				else
				{
					gridArea = null;
				}
			}
			// Each obstacle grows by half the item size on every side, so a center outside it
			// keeps the whole item clear.
			if (D != null)
			{
				for (Dq cursor = D.Y(); cursor.C; cursor.T())
				{
					DP obstacle = (DP) cursor.M;
					DP enlarged = new DP(obstacle.U - halfWidth, obstacle.Q - halfHeight, obstacle.L + size.L, obstacle.O + size.O);
					cdk.Add(l(enlarged, gridSize, true));
				}
			}
		}
		
		/// <summary>
		/// Maps a rectangle to grid units. Enlarged rectangles get one extra cell in width and
		/// height. Others lose one cell, but never go below 1.
		/// </summary>
		internal static DP l(DP rect, double gridSize, bool enlarge)
		{
			if (rect == null)
			{
				return null;
			}
			else if (enlarge)
			{
				return new DP(wF.Lu(Ux.Ch.Ci.s(rect.h / gridSize, 'Ǧ', 437)), wF.Lu(Ux.Ch.Ci.s(rect.C / gridSize, 'Ϛ', 905)), wF.Lu(bH.Oq.f(((Dt) rect).C / gridSize, 'Ȃ', 'ɨ')) + 1, wF.Lu(bH.Oq.f(((Dt) rect).f / gridSize, 'ʤ', 'ˎ')) + 1);
			}
			else
			{
				return new DP(wF.Lu(bH.Oq.f(rect.h / gridSize, 'ǐ', 'ƺ')), wF.Lu(bH.Oq.f(rect.C / gridSize, 'ϯ', '΅')), Math.Max(1, wF.Lu(Ux.Ch.Ci.s(((Dt) rect).C / gridSize, 'f', 53)) - 1), Math.Max(1, wF.Lu(Math.Floor(((Dt) rect).f / gridSize)) - 1));
			}
		}
		
		/// <summary>
		/// True when an area is set but the item fits it in neither direction.
		/// </summary>
		internal bool Y()
		{
			return y != null && gridArea == null;
		}
		
		/// <summary>
		/// Derived from the grid area's squared width plus squared height; int.MaxValue when there
		/// is no grid area.
		/// </summary>
		internal int l()
		{
			if (gridArea != null)
			{
				return wF.Lu(bH.Oq.f(jK.L(gridArea.L * gridArea.L + gridArea.O * gridArea.O, 218, 'È'), 'ÿ', '\u0095'));
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Obstacles are checked before the area, so a point inside an obstacle is rejected even
		/// when it lies in the area.
		/// </summary>
		internal bool a(DV point)
		{
			if (cdk != null)
			{
				for (Dq cursor = cdk.Y(); cursor.C; cursor.T())
				{
					DP obstacle = (DP) cursor.M;
					if (IsInside(obstacle, point))
					{
						return false;
					}
				}
			}
			if (b() && gridArea != null)
			{
				return IsInside(gridArea, point);
			}
			return true;
		}
		
		/// <summary>
		/// Both edges are inclusive, so a point on a border counts as inside.
		/// </summary>
		private static bool IsInside(DP rect, DV point)
		{
			if (!(point.bd >= rect.h) || !(point.bd - rect.h <= ((Dt) rect).C))
			{
				return false;
			}
			if (!(point.r >= rect.C) || !(point.r - rect.C <= ((Dt) rect).f))
			{
				return false;
			}
			return true;
		}

		public DjH()
		{
			areaCheckEnabled = true;
			y = null;
			D = new Dx();
			cdk = new Dx();
			gridArea = null;
		}
	}
}
