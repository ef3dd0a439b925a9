/*
 * Snaps values from two per-item maps up to multiples of V and writes them to each item and its
 * awc.G partner. It then groups items by their PPA.S key and adds two LEA records for each group
 * that has a WP box, before running the base K.
 */
using System;

namespace A
{
	internal class LQA : RQA
	{
		/// <summary>
		/// Corner slots stay null when no member's key matches.
		/// </summary>
		internal class Corners
		{
			internal VAR RightBottom, LeftBottom, LeftTop, RightTop;
		}		


		public LQA() : base()
		{
		}

		/// <summary>
		/// Concatenates awc.AR of each element part into a key; two literal keys map to each
		/// corner, a later match overwrites an earlier one, and any other key is ignored.
		/// </summary>
		private LQA.Corners FindCorners(YXR group)
		{
			LQA.Corners corners = new LQA.Corners();
		
			PXR cursor = group.ZA();
		
			while(cursor.Q)
			{
				OXR item = cursor.UR;
				VAR element = item.Q;
				String key = string.Empty;
				for(PXR part = element.QR(); part.Q; part.P())
				{					
					key = key + awc.AR(part.UR);
				}
				if(key.Equals(">^"))
				{
					corners.RightTop = element;
				}
				else if(key.Equals("_<"))
				{
					corners.LeftBottom = element;
				}
				else if(key.Equals("<^"))
				{
					corners.LeftTop = element;
				}
				else if(key.Equals("^>"))
				{
					corners.RightTop = element;
				}
				else if(key.Equals(">_"))
				{
					corners.RightBottom = element;
				}
				else if(key.Equals("_>"))
				{
					corners.RightBottom = element;
				}
				else if(key.Equals("^<"))
				{
					corners.LeftTop = element;
				}
				else if(key.Equals("<_"))
				{
					corners.LeftBottom = element;
				}

				cursor.P();
			}
			return corners;
		}

		public override void K()
		{
			BXR controlPointSourceX = awd.IR(PPA.bar);
			BXR controlPointSourceY = awd.IR(PPA.L);

			// A missing source contributes 0 to the coordinate it feeds.
			if(controlPointSourceX != null || controlPointSourceY != null)
			{
				PXR D = awd.GA();
				while(D.Q)
				{
					OXR item = D.UR;
					if(!awc.O(item))
					{
						FP hullPoint = null;
						if(controlPointSourceX != null)
						{
							hullPoint = (FP)controlPointSourceX.O(item);
						}
						LZR bounds = null;
						if(controlPointSourceY != null)
						{
							bounds = (LZR)controlPointSourceY.O(item);
						}

						if(hullPoint != null || bounds != null)
						{
							AEA l = awc.AR(item);
							double first = 0d, second = 0d;
							// The case of l picks the two fields; with no matching case both stay
							// 0.
							if(AEA.bda.L(l))
							{
								first = hullPoint != null ? hullPoint.L : 0d;
								second = bounds != null ? bounds.U : 0d;
							}
							else if(AEA.bdb.L(l))
							{
								first = hullPoint != null ? hullPoint.R : 0d;
								second = bounds != null ? bounds.S : 0d;
							}
							else if(AEA.bdc.L(l))
							{
								first = bounds != null ? bounds.M : 0d;
								second = hullPoint != null ? hullPoint.U : 0d;
							}
							else if(AEA.bdd.L(l))
							{
								first = bounds != null ? bounds.W : 0d;
								second = hullPoint != null ? hullPoint.S : 0d;
							}

							// Rounds up to whole units of V, e.g. 7.2 with V 2 gives Ceiling(3.6)
							// = 4.
							first = Math.Ceiling(first/V);
							second = Math.Ceiling(second/V);
							awc.W(item, DOL.R(second));
							awc.W(awc.G(item), DOL.R(second));
							awc.U(item, DOL.R(first));
							awc.U(awc.G(item), DOL.R(first));
						}
					}
					D.P();
				}
			}

			BXR oldSplineMap = awd.IR(HKL.W);
			BXR specMap = awd.IR(PPA.S);

			if(oldSplineMap != null && specMap != null)
			{
				// cp keeps each key once, in first-seen order, so groups are processed in a stable
				// order.
				TAR cp = new TAR();
				KRR groups = awd.XL();
				PXR p = awd.GA();
				while(p.Q)
				{
					OXR item = p.UR;
					VAR key = (VAR)specMap.O(item);
					if(!awc.O(item) && key != null)
					{
						YXR group = (YXR)groups.O(key);
						if(group == null)
						{
							// A key's first item seeds the group; later items are appended.
							group = new YXR(item);
							groups.D(key, group);
							cp.K((object)key);
						}
						else
						{
							group.K((object)item);
						}
					}
					p.P();
				}

				for(IRR keys = cp.EA(); keys.Q; keys.P())
				{
					VAR groupKey = keys.IR;
					YXR group = (YXR)groups.O(groupKey);
					WP box = (WP)oldSplineMap.O(groupKey);
					if(box != null)
					{
						int firstBound = DOL.R(Math.Ceiling(box.YR/V));
						int secondBound = DOL.R(Math.Ceiling(box.PR/V));
						LQA.Corners corners = FindCorners(group);
						// Both records use RightBottom and LeftTop, which stay null if no member
						// matched.
						awc.R(new LEA(corners.RightBottom, corners.LeftTop, firstBound, 1, AEA.bdb));
						awc.R(new LEA(corners.RightBottom, corners.LeftTop, secondBound, 1, AEA.bdc));
					}
				}

				awd.AL(groups);
			}

			// The base K runs after these updates.
			base.K();
		}
	}
}
