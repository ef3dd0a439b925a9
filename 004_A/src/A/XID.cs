/*
 * Prices bends for a path search and gives a lower estimate of the bend cost still ahead, as a
 * subclass of HF. DA takes the partition grid from its context, and ZA takes the bend cost, the
 * target region and the passable edges, from which it builds PassableEntry segments. BA and EA
 * price a single step, while OA counts the bends the rest of the path still needs and multiplies
 * that count by bendCost. OA uses the corner checks against partitionGrid when no passable entries
 * exist, and PassableHeuristic when they do. All of these read fields that DA and ZA set and that
 * CA clears, so they depend on ZA having run for the current context.
 */
using System;

namespace A
{
	/// <summary> Heuristic bend penalty.
	/// Counts the bend penalty for each edge segment.
	/// </summary>
	internal class XID:HF
	{
		/// <summary> Query data structure for passable regions.</summary>
		private ZHA passableEntries;
		private KL region;
		private YL partitionGrid;
		/// <summary> This is the cost of a bend between turn 90 and turn 270 degrees.</summary>
		private double bendCost;
		public XID()
		{
			return ;
		}
		
		override protected internal void  CA()
		{
			base.CA();
			// Drops every value taken from the last context, so that nothing from it reaches the
			// next search.
			passableEntries = null;
			region = null;
			partitionGrid = null;
			return ;
		}
		
		override protected internal void  DA(AX context)
		{
			base.DA(context);
			partitionGrid = context.Q.TG;
			return ;
		}
		
		override protected internal void  ZA(DX context)
		{
			base.ZA(context);
			bendCost = context.AA.W.KA;
			region = context.QA;
			AK collection = context.PA;
			VDR passableEdges = PA.F(collection);
			VK tmp = passableEdges != null ? passableEdges.R(false) : null;
			// Reset before the checks below, so an earlier context's entries never outlive a
			// context whose passable list is missing, empty or unsupported.
			passableEntries = null;
			if (tmp != null && !tmp.U)
			{
				// --- preprocessing for passable piers ---
				bool unsupported = false;
				// First pass: one edge with H false and K equal to VGA.J is enough to drop the
				// passable preprocessing for the whole region, and OA then falls back to the
				// corner heuristics.
				BL iter = tmp.TA();
				while (iter.J)
				{
					LYA p = (LYA) iter.M();
					if (!p.H && p.K == VGA.J)
					{
						unsupported = true;
						break;
					}
				}
				if (!unsupported)
				{
					// Only reached when no edge failed the check above. So any edge here with K
					// equal to VGA.J also has H true, and PassableEntry then gets non-null bounds
					// for its four-segment case. region is already set, which CreateSegment needs.
					passableEntries = new ZHA(tmp.Count);
					iter = tmp.TA();
					while (iter.J)
					{
						LYA p = (LYA) iter.M();
						passableEntries.L(new XID.PassableEntry(this, p, passableEdges));
					}
				}
			}
			return ;
		}
		
		override internal void  BA(WF path, KL box, XL[] intervals, LC[] entries, double[] costs, double[] values)
		{
			// determine the directions of flow for i-th and (i+1)-th controlpoint
			// turn 180 deg
			// turn 90 or 270 deg
			if (this.bendCost == 0)
			{
				// With a zero bend cost, no turn costs anything, so only a zero is reported and
				// costs is left as it is.
				this.XA("bend penalty", 0, false);
				return ;
			}
			DOA segDir = path.PA;
			if (segDir == null)
			{
				// A path with no current direction has nothing to turn from, so the step gets no
				// penalty.
				this.XA("bend penalty", 0, false);
			}
			else if (entries[0].JA == segDir)
			{
				// Continuing straight in the same direction adds no bend of its own, and the base
				// class prices the step.
				base.BA(path, box, intervals, entries, costs, values);
			}
			else
			{
				double mul = 1;
				// Q is the direction that PassableBends treats as the opposite one, so a reversal
				// counts as two bends. For example, with bendCost 3, a reversal adds 6 and a
				// quarter turn adds 3.
				if (segDir.Q == entries[0].JA)
				{
					mul = 2;
				}
				double bendcost = mul * this.bendCost;
				this.XA("bend penalty", bendcost, false);
				if (bendcost > 0)
				{
					GNR.D(costs, bendcost);
				}
			}
			
			return ;
		}
		
		override protected double EA(WF path, KL box, XL interval, LC entry, double cost)
		{
			double mul = 0;
			// Only entries whose DA equals GL.D get a penalty, at twice bendCost. All other
			// entries cost 0.
			if (entry.DA == GL.D)
			{
				mul = 2;
			}
			double bend = mul * this.bendCost;
			this.LA("bend penalty", bend, false);
			return bend;
		}
		
		override protected internal double OA(WF path)
		{
			// Returns 0 when bends are free or when AA.GA accepts the path's box.
			if (this.bendCost == 0 || AA.GA(path.S))
			{
				this.LA("HEUR bend penalty", 0, true);
				return 0;
			}
			else
			{
				int tmp;
				bool before = IsBeforeRegion(path, this.region);
				bool after = IsAfterRegion(path, this.region);
				// Without passable entries, the number of bends depends on where the path sits
				// relative to the region: before it (2, or 2 to 3 with a grid), beside it (1, or 1
				// to 2) or past it (0, or 0 to 3). With no grid, each case falls back to a fixed
				// count.
				if (passableEntries == null)
				{
					if (before)
					{
						if (partitionGrid == null)
						{
							tmp = 2;
						}
						else
						{
							tmp = ParallelHeuristic(path, this.region);
						}
					}
					else if (!after)
					{
						if (partitionGrid == null)
						{
							tmp = 1;
						}
						else
						{
							tmp = OrthogonalHeuristic(path, this.region);
						}
					}
					else if (partitionGrid == null)
					{
						tmp = 0;
					}
					else
					{
						tmp = AfterHeuristic(path, this.region);
					}
				}
				else
				{
					// The position-based count becomes the bound for PassableHeuristic, which
					// stops searching once it finds a segment needing no more bends than that.
					int bound;
					if (before)
					{
						bound = 2;
					}
					else if (after)
					{
						bound = 0;
					}
					else
					{
						bound = 1;
					}
					tmp = PassableHeuristic(path, bound);
				}
				this.LA("HEUR bend penalty", tmp * this.bendCost, true);
				// For example, a path before the region with no grid gives tmp 2, and with
				// bendCost 5 the estimate is 10.
				return tmp * this.bendCost;
			}
		}

        // --- for regular edges ---

        /// <summary> Check if polygon bb polystock.B fulfills
        /// (a) B.lu is strictly above the whole width segment or
        /// (c) B.lu is strictly on the left side of the whole height segment.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="region"></param>
        /// <returns> (a) || (c)</returns>
        private static bool IsBeforeRegion(WF path, KL region)
        {
            DOA direction = path.PA;
            KL polystock = path.S;
            // Each direction compares just one pair of coordinates, one from the region and one
            // from the path's box S. The final branch covers every direction not tested above.
            if (direction == DOA.D)
            {
                return region.AA <= polystock.I;
            }
            else if (direction == DOA.P)
            {
                return polystock.DA <= region.PA;
            }
            else if (direction == DOA.Z)
            {
                return polystock.AA <= region.I;
            }
            else
            {
                return region.DA <= polystock.PA;
            }
        }

        /// <summary> Check if polygon bb polystock.B fulfills
        /// (b) B.rd is strictly below the whole width segment or
        /// (d) B.rd is strictly on the right side of the whole height segment.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="region"></param>
        /// <returns> (b) || (d)</returns>
        private static bool IsAfterRegion(WF path, KL region)
        {
            DOA direction = path.PA;
            XL rd;
            if (direction.J)
            {
                rd = region.NA(KL.TL.Z);
            }
            else
            {
                rd = region.NA(KL.TL.P);
            }
            return path.I.W(rd, 0.1);
        }

        private int ParallelHeuristic(WF path, KL region)
        {
            DOA direction = path.PA;
            XL ext = this.GetTrailingCorner(region, direction);
            XL rev = this.GetSideCorner(region, direction);
            // Returns 3 only when the grid's D check is false for the trailing corner and true for
            // the side corner. Every other combination keeps the base count of 2.
            if (!partitionGrid.D(ext) && partitionGrid.D(rev))
            {
                return 3;
            }
            return 2;
        }

        private int AfterHeuristic(WF path, KL region)
        {
            DOA direction = path.PA;
            XL lu = this.GetLeadingCorner(region, direction);
            XL ex = this.GetSideCorner(region, direction);
            XL rd = path.I;
            XL iex = XL.I(rd, lu);
            XL nullvec = new XL(rd.M, lu.M, 0, !rd.V);
            if (partitionGrid.D(iex))
            {
                return 0;
            }
            else
            {
                bool tmp_lu = partitionGrid.D(lu);
                bool tmp_ex = partitionGrid.D(ex);
                bool tmp_rd = partitionGrid.D(rd);
                bool tmp_zv = partitionGrid.D(nullvec);
                // When the grid marks rd, a marked side corner gives 1, otherwise a marked leading
                // corner gives 2, otherwise 1.
                if (tmp_rd)
                {
                    if (tmp_ex)
                    {
                        return 1;
                    }
                    else if (tmp_lu)
                    {
                        return 2;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (!rd.S(lu))
                {
                    if (!tmp_ex && tmp_lu && tmp_zv)
                    {
                        return 2;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (tmp_lu)
                {
                    if (tmp_zv)
                    {
                        return 2;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (tmp_ex && tmp_zv)
                {
                    return 3;
                }
                else
                {
                    return 0;
                }
            }
        }

        private int OrthogonalHeuristic(WF path, KL region)
        {
            DOA direction = path.PA;
            // The variable lu here holds the trailing corner, not the leading one.
            XL lu = this.GetTrailingCorner(region, direction);
            XL ex = this.GetSideCorner(region, direction);
            XL rd = path.I;
            double start = rd.M;
            double x;
            // For directions D and R, nullvec ends at the side corner's G value; for the others it
            // ends at its O value. It always starts at the path's rd.M and lies at the side
            // corner's M with the side corner's V.
            if ((direction == DOA.D) || (direction == DOA.R))
            {
                x = ex.G;
            }
            else
            {
                x = ex.O;
            }
            XL nullvec = new XL(start, x, ex.M, ex.V);
            if (partitionGrid.D(nullvec))
            {
                return 1;
            }
            else if (partitionGrid.D(lu))
            {
                return 2;
            }
            return 1;
        }

        /// <summary> Returns the corner of the given box that belongs to the given direction.
        /// </summary>
        /// <param name="box"></param>
        /// <param name="direction">{D, R, Z, P}</param>
        /// <exception cref="System.ArgumentException">if the direction is not known
        /// </exception>
        private XL GetLeadingCorner(KL box, DOA direction)
        {
            // For each direction, the leading and trailing corners swap the same two KL.TL values:
            // D uses Z and R, R uses P and D, Z uses R and Z, and P uses D and P.
            if (direction == DOA.D)
            {
                return box.NA(KL.TL.Z);
            }
            else if (direction == DOA.R)
            {
                return box.NA(KL.TL.P);
            }
            else if (direction == DOA.Z)
            {
                return box.NA(KL.TL.R);
            }
            else if (direction == DOA.P)
            {
                return box.NA(KL.TL.D);
            }
            else
            {
                throw new System.ArgumentException("Unknown direction: " + direction);
            }
        }

        private XL GetTrailingCorner(KL box, DOA direction)
        {
            if (direction == DOA.D)
            {
                return box.NA(KL.TL.R);
            }
            else if (direction == DOA.R)
            {
                return box.NA(KL.TL.D);
            }
            else if (direction == DOA.Z)
            {
                return box.NA(KL.TL.Z);
            }
            else if (direction == DOA.P)
            {
                return box.NA(KL.TL.P);
            }
            else
            {
                throw new System.ArgumentException("Unknown direction: " + direction);
            }
        }

        private XL GetSideCorner(KL box, DOA direction)
        {
            // The side corner only depends on the axis: D and Z give corner P, and R and P give
            // corner Z.
            if ((direction == DOA.D) || (direction == DOA.Z))
            {
                return box.NA(KL.TL.P);
            }
            else if ((direction == DOA.R) || (direction == DOA.P))
            {
                return box.NA(KL.TL.Z);
            }
            else
            {
                throw new System.ArgumentException("Unknown direction: " + direction);
            }
        }

        // --- for passable (edges in pier regions) ---
        private int PassableHeuristic(WF path, int bound)
        {
            // Starts at Int32.MaxValue so that the first segment always sets the minimum. The
            // search returns early when the minimum falls to bound or below. Otherwise the minimum
            // over every segment is returned.
            int ret = System.Int32.MaxValue;
            if (passableEntries != null && !passableEntries.U)
            {
                BL iter = passableEntries.TA();
                while (iter.J)
                {
                    XID.PassableEntry l = (XID.PassableEntry) iter.M();
                    for (int i = 0; i < l.Segments.Length; i++)
                    {
                        ret = System.Math.Min(ret, this.PassableBends(path, l.Segments[i], l.Directions[i]));
                        if (ret <= bound)
                        {
                            return ret;
                        }
                    }
                }
            }
            else
            {
                // With no entries there is nothing better to offer, so the position-based bound is
                // used as it stands.
                return bound;
            }
            return ret;
        }
        
        private int PassableBends(WF path, XL segment, DOA direction)
        {
            XL cur = path.I;
            DOA dir = path.PA;
            
            if (dir == direction)
            {
                // Same direction: if the segment is not ahead, the path must turn away and come
                // back, which counts as 4 bends.
                bool tmp = IsAhead(cur.M, segment.M, dir);
                if (!tmp)
                {
                    // must bend
                    return 4;
                }
                else if (cur.W(segment, segment.Q > 0?0.1:0))
                {
                    // movement ends between pier and vertex
                    if (segment.Q > 0 && partitionGrid != null && !partitionGrid.D(XL.I(cur, segment)))
                    {
                        if (partitionGrid.D(cur) || partitionGrid.D(segment))
                        {
                            // if a partition grid is given, and there is anything within
                            // a local quadtree region, the edge itself is extended, if
                            // there is someting in the local q.t. region of lu or rd
                            // the edge is extended in opposite direction (thus crossed
                            // by another edge), otherwise is will crash with the edge
                            // coming from above.
                            return 2;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
            else if (dir.Q == direction)
            {
                // opposite
                XL L_x = region.NA(KL.TL.O(direction));
                if (IsAhead(cur.M, L_x.M, dir) && cur.S(L_x))
                {
                    return 4;
                }
                else
                {
                    // 2 bends
                    return 2;
                }
            }
            else
            {
                // tmp_1 holds when both of cur's ends, O and G, lie ahead of segment.M along the
                // segment's direction, or when a grid is present and IsBlockedForward reports a
                // block.
                bool tmp_1 = (IsAhead(segment.M, cur.O, direction) && IsAhead(segment.M, cur.G, direction)) || (partitionGrid != null && this.IsBlockedForward(cur, segment, direction));
                // tmp_2 holds when neither of the segment's ends lies ahead of cur.M along the
                // path's direction, or when a grid is present and IsBlockedBackward reports a
                // block. A clean perpendicular meeting costs 1 bend; anything else costs 3.
                bool tmp_2 = (!IsAhead(cur.M, segment.O, dir) && !IsAhead(cur.M, segment.G, dir)) || (partitionGrid != null && this.IsBlockedBackward(cur, segment, dir));
                if (!tmp_1 && !tmp_2)
                {
                    return 1;
                }
                else
                {
                    return 3;
                }
            }
        }
        
        private bool IsBlockedForward(XL cur, XL segment, DOA direction)
        {
            // Only checked when cur.J.O accepts segment.M; otherwise the answer is false.
            if (cur.J.O(segment.M))
            {
                XL movement = new XL(cur.G, segment.M, 0, cur.V);
                XL polymovement = new XL(cur.O, segment.M, 0, cur.V);
                // Both spans run from one of cur's ends to segment.M, and directions D and R swap
                // which end is used for each span.
                if ((direction == DOA.D) || (direction == DOA.R))
                {
                    movement = new XL(cur.O, segment.M, 0, cur.V);
                    polymovement = new XL(cur.G, segment.M, 0, cur.V);
                }
                // If the grid marks movement, the answer is false straight away and polymovement
                // is not checked.
                if (partitionGrid.D(movement))
                {
                    // Polygon vertex is in row and along movement (is valid answer)
                    // Check if there's something along a movement of polygon vertex
                    return false;
                }
                else
                {
                    return partitionGrid.D(polymovement);
                }
            }
            return false;
        }

        private bool IsBlockedBackward(XL cur, XL segment, DOA direction)
        {
            // Mirror of IsBlockedForward, with the roles swapped: the spans run from the segment's
            // ends to cur.M, and the check on segment.J.O decides whether to test at all.
            if (segment.J.O(cur.M))
            {
                XL movement = new XL(segment.O, cur.M, 0, segment.V);
                XL polymovement = new XL(segment.G, cur.M, 0, segment.V);
                if ((direction == DOA.D) || (direction == DOA.R))
                {
                    movement = new XL(segment.G, cur.M, 0, segment.V);
                    polymovement = new XL(segment.O, cur.M, 0, segment.V);
                }
                if (partitionGrid.D(movement))
                {
                    // Polygon vertex is in row and along movement (is valid answer)
                    // Check if there's something along a movement of polygon vertex
                    return false;
                }
                else
                {
                    return partitionGrid.D(polymovement);
                }
            }
            return false;
        }

        private static bool IsAhead(double from, double to, DOA direction)
        {
            // D and R move toward larger values and the other directions toward smaller ones. For
            // example, with from 3 and to 5, the result is true for D and false for P.
            if ((DOA.D == direction) || (DOA.R == direction))
            {
                return to > from;
            }
            else
            {
                return to < from;
            }
        }
        
        internal static DOA P(int flag)
        {
            // The flags 1, 2, 4 and 8 match the orientation values that PassableEntry pairs with
            // R, P, Z and D. Flag 3 and any unlisted flag give R.
            switch (flag)
            {
                
                case 1:  return DOA.R;
                
                case 2:  return DOA.P;
                
                case 4:  return DOA.Z;
                
                case 3:  return DOA.R;
                
                case 8:  return DOA.D;
                }
            
            return DOA.R;
        }
        
        /// <summary>
        /// Segments and Directions are parallel arrays: the segment at index i is reached by moving
        /// in Directions[i].
        /// </summary>
        private class PassableEntry
        {
            internal readonly XL[] Segments;
            internal readonly DOA[] Directions;
            private readonly XID owner;
            
            internal PassableEntry(XID owner, LYA edge, VDR passableEdges)
            {
                this.owner = owner;
                KM bounds = null;
                // Bounds are only fetched for edges with H set, and CreateSegment only reads them
                // when H is true, so a null here is never read.
                if (edge.H)
                {
                    bounds = passableEdges.P(edge, false);
                }
                if (edge.K == VGA.J)
                {
                    // --- 4 orientations ---
                    Segments = new XL[4];
                    Directions = new DOA[4];
                    KM minLength = bounds;
                    Segments[0] = this.CreateSegment(1, edge.H, minLength);
                    Directions[0] = DOA.R;
                    Segments[1] = this.CreateSegment(2, edge.H, minLength);
                    Directions[1] = DOA.P;
                    Segments[2] = this.CreateSegment(4, edge.H, minLength);
                    Directions[2] = DOA.Z;
                    Segments[3] = this.CreateSegment(8, edge.H, minLength);
                    Directions[3] = DOA.D;
                    return ;
                }
                else
                {
                    // One orientation: the segment comes from the edge's own K, and its direction
                    // comes from the K of edge.U(), mapped through P.
                    Segments = new XL[]{this.CreateSegment((int) edge.K, edge.H, bounds)};
                    Directions = new DOA[]{XID.P((int) ((sbyte) edge.U().K))};
                }
                return ;
            }
            
            private XL CreateSegment(int orientation, bool useBounds, KM bounds)
            {
                if (useBounds)
                {
                    // With bounds, orientations 1 and 2 give a segment at bounds.Z placed at
                    // region.PA or region.DA with flag false. Orientations 4 and 8 use bounds.V at
                    // region.AA or region.I with flag true.
                    if (orientation == 1)
                    {
                        return new XL(bounds.Z, bounds.Z, this.owner.region.PA, false);
                    }
                    else if (orientation == 2)
                    {
                        return new XL(bounds.Z, bounds.Z, this.owner.region.DA, false);
                    }
                    else if (orientation == 4)
                    {
                        return new XL(bounds.V, bounds.V, this.owner.region.AA, true);
                    }
                    else if (orientation == 8)
                    {
                        return new XL(bounds.V, bounds.V, this.owner.region.I, true);
                    }
                    else
                    {
                        // Any orientation other than 1, 2, 4 or 8 yields null.
                        return null;
                    }
                }
                else if (orientation == 1)
                {
                    // Without bounds, each orientation takes the whole side of the region given by
                    // KL.TL: P, D, R or Z.
                    return this.owner.region.NA(KL.TL.P);
                }
                else if (orientation == 2)
                {
                    return this.owner.region.NA(KL.TL.D);
                }
                else if (orientation == 4)
                {
                    return this.owner.region.NA(KL.TL.R);
                }
                else if (orientation == 8)
                {
                    return this.owner.region.NA(KL.TL.Z);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
