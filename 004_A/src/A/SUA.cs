/*
 * Places each node's children in an angular sector and steers each child toward a preferred angle
 * that abh gives for its edge. ESR places the children in order and grows node radii by a factor
 * while the fit is poor. Once the radii pass a cap, it restores them and widens either the sector
 * or the tolerance. This layout applies only after R(NXR, KRR) sets W, and only to nodes that
 * R(VAR) accepts; other nodes use the base class.
 */
namespace A
{
	using System;
	using System.Collections;
	internal class SUA : OUA
	{
		private const int MinimumRadiusLimit = 10000;
		internal KRR abg;
		internal NXR abh;
		internal NXR U;
		internal bool W;
		private bool angleSorting;
		/// <summary>
		/// Allowed deviation in degrees between a child's placed and preferred angle; ESR copies it
		/// and raises its copy by 10 when it resets.
		/// </summary>
		internal double M = 90.0;
		public SUA()
		{
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual NXR S()
		{
			return U;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(NXR R)
		{
			U = R;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool L()
		{
			return angleSorting;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(bool R)
		{
			angleSorting = R;
		}
		protected override void BSR(VAR R)
		{
			// When the flag is true, no sorting happens at all; when it is false and NP holds,
			// children are ordered by their U values, highest first.
			if (!angleSorting)
			{
				if (NP)
				{
					IComparer comparer = new AngleComparer(this);
					R.RA(comparer);
				}
				else
				{
					base.BSR(R);
				}
			}
		}
		internal virtual void R(double R)
		{
			M = R;
		}
		internal virtual double R()
		{
			return M;
		}
		/// <summary>
		/// Setting W here is what lets R(VAR) return true, so this must run before ESR can take the
		/// custom path.
		/// </summary>
		internal virtual void R(NXR R, KRR L)
		{
			abg = L;
			abh = R;
			W = true;
		}
		protected override void ESR(VAR R)
		{
			if (!this.R(R))
			{
				base.ESR(R);
				return;
			}
			YXR edges = new YXR(R.QR());
			double growthFactor = this.SUR;
			// With UUR at 5 the cap is max(10000, 5000) = 10000; with UUR at 20 it is 20000.
			int maxRadius = Math.Max(10000, this.UUR * 1000);
			KRR initialRadii = UZL.S();
			for (IRR nodes = R.BR(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				initialRadii.Q(node, KUR(node).W);
			}
			double bestDeviation = double.MaxValue;
			double tolerance = this.M;
			double sectorSize = this.HSR(R);
			double radius = this.UUR;
			while (true)
			{
				// The sector is centred on 180 degrees, so a 120 degree sector runs from 120 to
				// 240.
				double end = (360.0 - sectorSize) / 2.0 + sectorSize;
				GUR(R);
				double current = (360.0 - sectorSize) / 2.0;
				GRR pendingCell = null;
				OUA.UUA pendingInfo = null;
				for (GRR cell = edges.WR; cell != null; cell = cell.U())
				{
					OXR edge = (OXR)cell.M;
					VAR child = edge.P;
					OUA.UUA info = KUR(child);
					double preferred = abh.G(edge);
					// A positive delta is free space before the child reaches its preferred angle;
					// if the child would then run past end, the gap is reduced so it still fits.
					double delta = preferred - (current + info.S);
					if (delta >= 0.0 && preferred + info.L >= end)
					{
						if (current + info.K <= end)
						{
							delta = end - current - info.K;
						}
						else
						{
							delta = 2.0 * (end - (preferred + info.L));
						}
					}
					info.U = 0.0;
					if (delta >= 0.0)
					{
						info.U = delta;
						pendingCell = cell;
						pendingInfo = info;
					}
					else
					{
						// A child that wants to sit earlier pulls back by half its overshoot,
						// capped at half its extent, and is kept from straddling end.
						if (-delta > info.L + info.S)
						{
							delta = (info.L + info.S) / 2.0;
						}
						else
						{
							delta /= -2.0;
						}
						current -= delta;
						if (current <= end && current + info.K > end)
						{
							current += delta;
							delta = current + info.K - end;
							current -= delta;
						}
						// The pull-back is paid from slack left before earlier children, walking
						// backward; any part that can't be covered is added back to current.
						while (pendingCell != null && delta > pendingInfo.U)
						{
							delta -= pendingInfo.U;
							pendingInfo.U = 0.0;
							pendingCell = pendingCell.W();
							if (pendingCell != null)
							{
								pendingInfo = KUR(((OXR)pendingCell.M).P);
							}
							else
							{
								pendingInfo = null;
							}
						}
						if (pendingCell == null)
						{
							current += delta;
						}
						else
						{
							pendingInfo.U -= delta;
						}
					}
					current += info.K;
				}
				// Only a placement that fits inside the sector is scored, using the largest gap
				// between the actual and preferred centre.
				if (current <= end)
				{
					double deviation = 0.0;
					current = (360.0 - sectorSize) / 2.0;
					for (PXR outEdges = R.QR(); outEdges.Q; outEdges.P())
					{
						OXR edge = outEdges.UR;
						VAR child = edge.P;
						double preferred = abh.G(edge);
						OUA.UUA childInfo = KUR(child);
						double actual = current + childInfo.U + childInfo.S;
						if (deviation < Math.Abs(actual - preferred))
						{
							deviation = Math.Abs(actual - preferred);
						}
						current += childInfo.K;
					}
					if (deviation <= tolerance)
					{
						return;
					}
					// If the score did not improve, radius is pushed over the cap, which forces
					// the reset below instead of further growth.
					if (deviation >= bestDeviation)
					{
						radius = maxRadius + 1;
					}
					bestDeviation = deviation;
				}
				if (radius <= maxRadius)
				{
					for (IRR nodes = R.BR(); nodes.Q; nodes.P())
					{
						VAR node = nodes.IR;
						// radius keeps the largest grown value, so the cap check below sees it.
						double grown = KUR(node).W * (1.0 + growthFactor);
						radius = Math.Max(radius, grown);
						KUR(node).W = grown;
					}
				}
				if (radius > maxRadius)
				{
					radius = this.UUR;
					for (IRR nodes = R.BR(); nodes.Q; nodes.P())
					{
						VAR node = nodes.IR;
						KUR(node).W = initialRadii.G(node);
					}
					// A placement that overflowed widens the sector by 10 degrees until it reaches
					// 360; otherwise the tolerance is loosened.
					if (current > end && sectorSize < 360.0)
					{
						sectorSize += 10.0;
					}
					else
					{
						tolerance += 10.0;
					}
					bestDeviation = double.MaxValue;
				}
			}
		}
		/// <summary>
		/// A node whose JR is 0 gets AUR as its sector, and every other accepted node gets RUR.
		/// </summary>
		protected override double HSR(VAR R)
		{
			if (this.R(R))
			{
				if (R.JR == 0)
				{
					return this.AUR;
				}
				return this.RUR;
			}
			return base.HSR(R);
		}
		/// <summary>
		/// Requires W to be set, a nonzero TR, and an entry in abh for OR.
		/// </summary>
		internal virtual bool R(VAR R)
		{
			if (W)
			{
				if (R.TR == 0)
				{
					return false;
				}
				return abh.O(R.OR) != null;
			}
			return false;
		}
		private sealed class AngleComparer : IComparer
		{
			private readonly SUA owner;
			public AngleComparer(SUA owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// The comparison is reversed so that larger U values sort first.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				double num = owner.U.G(o1);
				double num2 = owner.U.G(o2);
				if (num > num2)
				{
					return -1;
				}
				if (num < num2)
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
