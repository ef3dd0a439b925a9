/*
 * Places a node's child branches around it so each sits near an angle given by a provider. After
 * S(provider, values) sets R, GNE handles nodes that S(node) accepts: it packs children in order
 * inside a wedge, finds the worst angular deviation, and while that exceeds the tolerance it grows
 * child radii, then restores them and widens the wedge or loosens the tolerance. Rejected nodes
 * use the base layout.
 */
using System;

namespace A
{
	internal class NPS:APS
	{
		virtual public XBE TPropertyOrderProvider
		{
			get
			{
				return T;
			}
			
			set
			{
				T = value;
			}
			
		}
		/// <summary>
		/// Floor for the radius cap: PPE of 5 keeps it at 10000, PPE of 20 raises it to 20000.
		/// </summary>
		private const int MinimumRadiusLimit = 10000;
		internal IEE abg;
		internal XBE abh;
		virtual public bool CPSIsEnabled
		{
			get
			{
				return cpsEnabled;
			}
			
			set
			{
				cpsEnabled = value;
			}
			
		}
		internal XBE T;
		internal bool R;
		private bool cpsEnabled;
		/// <summary>
		/// Allowed deviation in degrees; GNE raises a local copy, so K itself stays unchanged.
		/// </summary>
		internal System.Double K = 90.0;
		
		public NPS()
		{
		}
		
		/// <summary>
		/// When XY is set, children are sorted by descending T angle and the base ordering is
		/// skipped.
		/// </summary>
		protected override void  ONE(KSE node)
		{
			if (CPSIsEnabled)
			{
				return ;
			}
			if (XY)
			{
				node.BS(new DescendingAngleComparer(this));
				return ;
			}
			
			base.ONE(node);
		}
		
		internal virtual void  S(System.Double value)
		{
			K = value;
		}
		
		internal virtual System.Double S()
		{
			return K;
		}
		
		internal virtual void  S(XBE angleProvider, IEE values)
		{
			abg = values;
			this.abh = angleProvider;
			R = true;
		}
		
		protected override void  GNE(KSE node)
		{
			if (!this.S(node))
			{
				base.GNE(node);
				return ;
			}
			UBE edges = new UBE(node.JE());
			
			System.Double growthFactor = NPE;
			int radiusLimit = Math.Max(MinimumRadiusLimit, PPE * 1000);
			// Original radii, so a failed round of growth can be undone.
			IEE savedRadii = TJC.L();
			REE ao = node.YE();
			while (ao.O)
			{
				KSE child = ao.RE;
				savedRadii.O(child, IPE(child).R);
				ao.G();
			}
			
			System.Double bestDeviation = System.Double.MaxValue;
			System.Double tolerance = K;
			System.Double sector = WNE(node);
			System.Double maxRadius = PPE;
			
			while (true)
			{
				// The wedge is centred on 180: a sector of 180 spans 90 to 270.
				System.Double sectorEnd = (360.0 - sector) / 2.0 + sector;
				QPE(node);
				System.Double position = (360.0 - sector) / 2.0;
				QEE lastCell = null;
				APS.PPS lastInfo = null;
				
				for (QEE cell = edges.LE; cell != null; cell = cell.T())
				{
					ABE edge = (ABE) cell.K;
					APS.PPS info = IPE(edge.G);
					System.Double preferred = abh.D(edge);
					// Positive shift is the gap that puts this branch's centre, at position + L,
					// on its preferred angle; negative means it already lies past it.
					System.Double shift = preferred - (position + info.L);
					if (shift >= 0 && preferred + info.P >= sectorEnd)
					{
						if (position + info.M <= sectorEnd)
						{
							shift = sectorEnd - position - info.M;
						}
						else
						{
							shift = 2.0 * (sectorEnd - (preferred + info.P));
						}
					}
					info.T = 0;
					if (shift >= 0)
					{
						info.T = shift;
						lastCell = cell;
						lastInfo = info;
					}
					else
					{
						// Moves back half the overshoot, at most half the branch width, taking the
						// space from earlier gaps newest first, then from the start position.
						if (-shift > info.P + info.L)
						{
							shift = (info.P + info.L) / 2.0;
						}
						else
						{
							shift /= - 2.0;
						}
						position -= shift;
						// Keeps a branch that straddles the wedge end fully inside it.
						if (position <= sectorEnd && position + info.M > sectorEnd)
						{
							position += shift;
							shift = position + info.M - sectorEnd;
							position -= shift;
						}
						while (lastCell != null && shift > lastInfo.T)
						{
							shift -= lastInfo.T;
							lastInfo.T = 0;
							lastCell = lastCell.R();
							if (lastCell != null)
							{
								lastInfo = IPE(((ABE) lastCell.K).G);
							}
							else
							{
								lastInfo = null;
							}
						}
						if (lastCell == null)
						{
							position += shift;
						}
						else
						{
							lastInfo.T -= shift;
						}
					}
					position += info.M;
				}
				
				// Deviation is measured only when every branch fits inside the wedge, or the wedge
				// already spans 360.
				if (position <= sectorEnd || sector >= 360.0)
				{
					System.Double deviation = 0;
					position = (360.0 - sector) / 2.0;
					for (YBE cursor = node.JE(); cursor.O; cursor.G())
					{
						ABE edge = cursor.PE;
						System.Double preferred = abh.D(edge);
						APS.PPS info = IPE(edge.G);
						System.Double center = position + info.T + info.L;
						if (deviation < System.Math.Abs(center - preferred))
						{
							deviation = System.Math.Abs(center - preferred);
						}
						position += info.M;
					}
					
					if (deviation <= tolerance)
					{
						return ;
					}
					// A round that does not beat the last one forces the reset below.
					if (deviation >= bestDeviation)
					{
						maxRadius = radiusLimit + 1;
					}
					bestDeviation = deviation;
				}
				
				if (maxRadius <= radiusLimit)
				{
					for (REE it = node.YE(); it.O; it.G())
					{
						KSE child = it.RE;
						// Radii grow geometrically: factor 0.1 turns 100 into 110, then 121.
						System.Double radius = IPE(child).R * (1.0 + growthFactor);
						maxRadius = System.Math.Max(maxRadius, radius);
						IPE(child).R = radius;
					}
				}
				
				if (maxRadius > radiusLimit)
				{
					maxRadius = PPE;
					for (REE it = node.YE(); it.O; it.G())
					{
						KSE child = it.RE;
						IPE(child).R = savedRadii.D(child);
					}
					// Overflowing branches widen the wedge by 10 degrees; otherwise the tolerance
					// rises by 10.
					if (position > sectorEnd && sector < 360.0)
					{
						sector += 10.0;
					}
					else
					{
						tolerance += 10.0;
					}
					bestDeviation = System.Double.MaxValue;
				}
			}
		}
		
		protected override System.Double WNE(KSE node)
		{
			if (this.S(node))
			{
				// Wedge size for accepted nodes: SPE when FE is zero, EPE otherwise.
				if (node.FE == 0)
				{
					return this.SPE;
				}
				return this.EPE;
			}
			return base.WNE(node);
		}
		
		internal virtual bool S(KSE node)
		{
			if (!R || node.VE == 0)
			{
				return false;
			}
			
			// Requires the provider to be set, VE to be nonzero and the provider to return an
			// entry for AE.
			return abh.Q(node.AE) != null;
		}
		/// <summary>
		/// Largest angle first: angles 30 and 10 give -1, so 30 comes before 10.
		/// </summary>
		private sealed class DescendingAngleComparer:System.Collections.IComparer
		{
			public int Compare(System.Object o1, System.Object o2)
			{
				System.Double d1 = owner.T.D(o1);
				System.Double d2 = owner.T.D(o2);
				if (d1 > d2)
				{
					return - 1;
				}

				if (d1 < d2)
				{
					return 1;
				}
				
				return 0;
			}
			private readonly NPS owner;
			public DescendingAngleComparer(NPS owner)
			{
				this.owner = owner;
			}
		}
	}
}
