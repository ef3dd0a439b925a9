/*
 * Picks the edges whose vertical segments cross other segments most often, builds edge paths with
 * at most one bend or a three-bend detour around the end nodes, and manages channels, which are
 * intervals with a start W(), an end BE() and a width H(). A channel for a position is looked up
 * in per-node lists chosen by a direction flag. Channels are measured against a grid of spacing
 * KE, and when one is too narrow, space is sought among its neighbour lists cav and caw so that
 * its bounds can be widened. The methods share the maps MS, GL, WL, IS and QS and settings such as
 * KE, VE and NE.
 */
using System;
using System.Collections;

namespace A {

	public partial class MYE : JG {

		/// <summary>
		/// Builds the edge list, cuts every path into segments, charges each crossing to one of the
		/// two edges by rank, then returns the edges with crossings in ZYE order. The loop stops at
		/// the first edge with zero crossings or once the result holds more than limit edges, so it
		/// returns at most floor(limit)+1 edges: with 100 edges the limit is 10, giving up to 11
		/// edges, and with 20 edges the limit is 5, giving up to 6.
		/// </summary>
		internal virtual UBE LSE()
		{
			// Indexed by edge.U, so every edge's U must lie below SE.ES.
			int[] crossings = new int[SE.ES];
			XBE remainingEdges = TJC.P(new bool[SE.ES]);
			int count = PSE(remainingEdges);
			ABE[] edges = new ABE[count];
			for (YBE edgeCursor = SE.ZS(); edgeCursor.O; edgeCursor.G())
			{
				if (remainingEdges.M(edgeCursor.PE))
				{
					// Filling from the back relies on PSE having returned exactly the number of
					// edges marked in remainingEdges.
					edges[--count] = edgeCursor.PE;
				}
			}

			// split the edge paths into vertical and other segments
			DBE verticalSegments = new IES(SE.ES);
			DBE otherSegments = new IES(SE.ES);
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				MBE path = SE.IN(edge);
				RY point = (RY) path.NE();
				// The side of the box to clamp to is chosen from where the neighbouring point
				// lies: with box R=0, F=10 and neighbour.S=-5, the end point moves to x=0 and
				// keeps its y.
				RY neighbour = (RY) path.CE;
				FQE box = SE.JC(edge.G);

				// move the end point onto the border of the target node
				if (neighbour.S < box.R)
				{
					point = new RY(box.R, point.P);
				}
				else if (neighbour.S > box.R + box.F)
				{
					point = new RY(box.R + box.F, point.P);
				}
				else if (neighbour.P < box.K)
				{
					point = new RY(point.S, box.K);
				}
				else if (neighbour.P > box.K + box.V)
				{
					point = new RY(point.S, box.K + box.V);
				}
				// Only the adjusted end point is stored back; the start point stays in the local
				// variable and opens the first segment below.
				path.M(point);

				point = (RY) path.BE();
				neighbour = (RY) path.W;
				box = SE.JC(edge.O);

				// move the start point onto the border of the source node
				if (neighbour.S < box.R)
				{
					point = new RY(box.R, point.P);
				}
				else if (neighbour.S > box.R + box.F)
				{
					point = new RY(box.R + box.F, point.P);
				}
				else if (neighbour.P < box.K)
				{
					point = new RY(point.S, box.K);
				}
				else if (neighbour.P > box.K + box.V)
				{
					point = new RY(point.S, box.K + box.V);
				}

				// Consumes the path: each point closes a segment with the one before it, and a
				// segment whose x values differ by less than BE counts as vertical.
				while (!path.G)
				{
					RY next = (RY) path.BE();
					QYE segment = new QYE(point, next, edge);
					if (System.Math.Abs(point.S - next.S) < BE)
					{
						verticalSegments.M(segment);
					}
					else
					{
						otherSegments.M(segment);
					}
					point = next;
				}
			}

			// count the crossings of vertical segments with the other segments
			IComparer order = new IYE();
			// The lookups at from and to below rely on this same IYE order.
			TLE.Z(otherSegments, order);
			// These probes carry only an S point, set per vertical segment to its lower and upper
			// end, so the two lookups give the index range of other segments lying between them.
			QYE low = new QYE(null, null, null);
			QYE high = new QYE(null, null, null);
			for (int i = 0; i < verticalSegments.Count; i++)
			{
				QYE vertical = (QYE) verticalSegments.NS(i);
				// Ranks come from JS; each crossing is charged to the edge of lower rank, and none
				// is counted when the ranks are equal.
				int rank = ((NPC) JS.Q(vertical.L)).H;
				double x = vertical.S.S;
				double minY, maxY;
				if (vertical.S.P < vertical.P.P)
				{
					minY = vertical.S.P;
					maxY = vertical.P.P;
					low.S = vertical.S;
					high.S = vertical.P;
				}
				else
				{
					minY = vertical.P.P;
					maxY = vertical.S.P;
					low.S = vertical.P;
					high.S = vertical.S;
				}

				int from = PAC.S(otherSegments, low, order);
				if (from < 0)
				{
					// Turns a negative lookup result into an insertion index, e.g. -4 becomes 3.
					from = -from - 1;
				}
				int to = PAC.S(otherSegments, high, order);
				if (to < 0)
				{
					to = -to - 1;
				}

				for (int j = from; j < to; j++)
				{
					QYE other = (QYE) otherSegments.NS(j);
					// Only the other segment's first point is tested, and strictly: for a vertical
					// running from y=0 to y=10, a segment at y=10 is skipped.
					if (other.S.P <= minY || other.S.P >= maxY)
						continue;

					double left = other.S.S;
					double right = other.P.S;
					if (left > right)
					{
						right = other.S.S;
						left = other.P.S;
					}

					// Strict on both sides, so a segment that only touches x at one end is not a
					// crossing.
					if (left < x && right > x)
					{
						int otherRank = ((NPC) JS.Q(other.L)).H;
						if (rank > otherRank)
						{
							crossings[other.L.U]++;
						}
						else if (rank < otherRank)
						{
							crossings[vertical.L.U]++;
						}
					}
				}
			}

			// take the edges with most crossings, but only a limited number of them
			TLE.Z(edges, new ZYE(crossings));
			UBE result = new UBE();
			// At least 5, otherwise a tenth of the edge count.
			double limit = System.Math.Max(0.1 * SE.ES, 5.0);
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				if (crossings[edge.U] == 0 || result.Count > limit)
					break;
				result.M(edge);
			}
			return result;
		}

		/// <summary>
		/// Returns the largest extent, along the axis picked by this node's channel, of the
		/// channels of all neighbours joined by edges without the BE flag. When CE() is true the P
		/// coordinates are used, otherwise S. It returns 0 if there is no such neighbour or every
		/// extent is negative.
		/// </summary>
		private double S(KSE node)
		{
			double max = 0;
			JKC channel = (JKC) this.MS.Q(node);
			bool horizontal = channel.CE();

			// outgoing edges
			for (ABE edge = node.AE; edge != null; edge = edge.SE)
			{
				if (edge.BE)
					continue;

				JKC other = (JKC) this.MS.Q(edge.W(node));
				if (other == null)
					continue;

				double delta = horizontal ? (other.P.P - other.car.P) : (other.P.S - other.car.S);
				if (delta > max)
					max = delta;
			}

			// incoming edges
			for (ABE edge = node.IE; edge != null; edge = edge.CE)
			{
				if (edge.BE)
					continue;

				JKC other = (JKC) this.MS.Q(edge.W(node));
				if (other == null)
					continue;

				double delta = horizontal ? (other.P.P - other.car.P) : (other.P.S - other.car.S);
				if (delta > max)
					max = delta;
			}

			return max;
		}

		/// <summary>
		/// Joins two edge chains meeting at meeting: GL gives, for each node, the edge leading back
		/// toward source, and WL the edge leading on toward target. Each node on the way needs an
		/// entry; if meeting equals source or target, that chain adds no edge.
		/// </summary>
		private UBE S(KSE source, KSE meeting, KSE target)
		{
			UBE result = new UBE();

			// walk back to the source
			KSE node = meeting;
			while (node != source)
			{
				ABE edge = (ABE) this.GL.Q(node);
				result.M(edge);
				node = edge.W(node);
			}

			// Applied to the back-walk edges before the forward edges are appended.
			result.WE();

			// walk on to the target
			node = meeting;
			while (node != target)
			{
				ABE edge = (ABE) this.WL.Q(node);
				result.M(edge);
				node = edge.W(node);
			}

			return result;
		}

		/// <summary>
		/// Stores a new path from the source port to the sink port. Edges with the BE flag leave
		/// the source vertically to a level outside its box, run across to a column outside the
		/// sink box, and then reach the sink's y. Other edges get one corner when both coordinates
		/// differ, otherwise a straight segment.
		/// </summary>
		private void P(ABE edge)
		{
			KSE sourceVertex = edge.O;
			KSE sinkVertex = edge.G;

			MBE pnts = new MBE();

			RY source = this.SE.YN(edge);
			RY sink = this.SE.ON(edge);

			pnts.M(source);
			if (edge.BE)
			{
				// route around the nodes
				double dist = System.Math.Max(10.0, this.FE);
				FQE box = this.SE.JC(sourceVertex);
				double y;
				// With box K=0, V=20 and dist=10, a source port below OC gives y=30, otherwise
				// y=-10.
				if (source.P > this.SE.OC(sourceVertex))
				{
					y = box.K + box.V + dist;
				}
				else
				{
					y = box.K - dist;
				}

				box = this.SE.JC(sinkVertex);
				double x;
				if (sink.S > this.SE.YC(sinkVertex))
				{
					x = box.R + box.F + dist;
				}
				else
				{
					x = box.R - dist;
				}

				pnts.M(new RY(source.S, y));
				pnts.M(new RY(x, y));
				pnts.M(new RY(x, sink.P));
			}
			else if (source.S != sink.S && source.P != sink.P)
			{
				// a single bend
				pnts.M(new RY(source.S, sink.P));
			}

			pnts.M(sink);
			this.SE.ZN(edge, pnts);
		}

		/// <summary>
		/// Direction 1 or 2 uses BN as the reference value and direction 4 or 8 uses XC, each with
		/// its own pair of channel lists. The first channel in the containing list whose [W(),
		/// BE()] holds the position wins. Otherwise the nearby channel holding it whose EE() lies
		/// closest to the reference wins, ties going to the later one because of &lt;=. It returns
		/// null when no channel holds the position.
		/// </summary>
		private JKC S(KSE node, double position, sbyte direction)
		{
			MBE containing = null;
			MBE nearby = null;
			double from = 0.0;

			JKC result = null;
			bool found = false;

			TPC pc = (TPC) this.IS.Q(node);
			switch (direction)
			{
				case 1:
					containing = pc.bsk;
					nearby = pc.bsl;
					from = SE.BN(node);
					break;
				case 2:
					containing = pc.bsm;
					nearby = pc.bsn;
					from = SE.BN(node);
					break;
				case 4:
					containing = pc.bsq;
					nearby = pc.bsr;
					from = SE.XC(node);
					break;
				case 8:
					containing = pc.bso;
					nearby = pc.bsp;
					from = SE.XC(node);
					break;
			}

			// search for a channel containing the position
			for (JU cursor = containing.JE(); cursor.O && !found; cursor.G())
			{
				JKC channel = (JKC) cursor.SE;
				if (position >= channel.W() && position <= channel.BE())
				{
					result = channel;
					found = true;
				}
			}

			if (!found)
			{
				// search for the nearest channel containing the position
				double minDist = double.MaxValue;
				for (JU cursor = nearby.JE(); cursor.O; cursor.G())
				{
					JKC channel = (JKC) cursor.SE;
					if (position >= channel.W() && position <= channel.BE())
					{
						if (System.Math.Abs(from - channel.EE()) <= minDist)
						{
							minDist = System.Math.Abs(from - channel.EE());
							result = channel;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the grid lines within the given interval, or null if there are none.
		/// </summary>
		private MBE S(double from, double to, bool useX)
		{
			MBE result = null;

			double start;
			if (useX)
			{
				start = this.PE.S;
			}
			else
			{
				start = this.PE.P;
			}

			// The first grid line is the smallest one at or above from, and the last is the
			// largest one below to. With start 0, KE=10, from=15 and to=40, the first is 20 and
			// the last 30, giving {20, 30}. With to=18 the last is 10, so the list comes back
			// empty.
			int intervals = MAC.S(System.Math.Floor((from - start) / KE));
			double first = intervals * KE + start;
			if (first < from)
			{
				first += KE;
			}

			intervals = MAC.S(System.Math.Floor((to - start) / KE));
			double last = intervals * KE + start;
			if (last >= to)
			{
				last -= KE;
			}

			if (first >= from && last < to)
			{
				result = new MBE();
				for (double lgap = first; lgap <= last; lgap += KE)
				{
					result.M(lgap);
				}
			}

			return result;
		}

		/// <summary>
		/// Grid lines across the channel's own span, on the axis given by CE().
		/// </summary>
		private MBE I(JKC channel)
		{
			return this.S(channel.W(), channel.BE(), channel.CE());
		}

		/// <summary>
		/// Get the number of grid lines of the corridor which are already in use.
		/// </summary>
		private int F(JKC channel)
		{
			int result = 0;

			UKC sc = (UKC) channel;

			if (sc.Z())
			{
				MBE rs = this.I(sc);
				if (rs != null)
				{
					for (JU used = sc.Q().JE(); used.O; used.G())
					{
						if (rs.G)
							break;

						double val = ((UKC.HKC) used.SE).P;
						for (JU cursor = rs.JE(); cursor.O; cursor.G())
						{
							double test = MAC.V((IConvertible) cursor.SE);
							if (System.Math.Abs(val - test) <= 0.5)
							{
								rs.DE(cursor);
								result++;
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Get the count of grid intervals that are covered by the
		/// interval [from, to].
		/// </summary>
		private int S(double from, double to)
		{
			int result = 0;

			double lfrom = from / KE;
			lfrom = System.Math.Floor(lfrom);
			if (from - lfrom * KE == 0)
			{
				result++;
			}

			double lto = to / KE;
			lto = System.Math.Floor(lto);
			if (to - lto * KE == 0)
			{
				result--;
			}

			int hitintervals = MAC.S(lto - lfrom) + result;

			return hitintervals;
		}

		/// <summary>
		/// Returns false for an empty list or when any checked channel fails; it checks every
		/// channel rather than stopping at the first failure. The first and last channels are
		/// skipped when asked or when their K flag, set by the widening routine, is on. A failing
		/// channel has all edges of its QS node passed to ZS.O with W, and the node is passed to
		/// HS.U when FP is set.
		/// </summary>
		private bool S(MBE channels, bool skipFirst, bool skipLast)
		{
			if (channels.G)
				return false;

			if (((JKC) channels.W).K)
			{
				skipFirst = true;
			}
			if (((JKC) channels.CE).K)
			{
				skipLast = true;
			}

			bool res = true;

			if (NE)
			{
				int count = channels.Count - (skipLast ? 1 : 0);
				for (int i = skipFirst ? 1 : 0; i < count; i++)
				{
					JKC channel = (JKC) channels.PE(i);
					if (channel == null)
						continue;

					KSE node = (KSE) this.QS.Q(channel);
					int free = this.S(channel.W(), channel.BE());
					// In grid mode a channel needs at least one grid line that no used value
					// occupies.
					free -= this.F(channel);
					if (free < 1)
					{
						for (YBE edgeCursor = node.ME(); edgeCursor.O; edgeCursor.G())
						{
							ZS.O(edgeCursor.PE, W);
						}
						if (FP)
						{
							HS.U(node, true);
						}
						res = false;
					}
				}
			}
			else
			{
				// With VE=5 a channel narrower than 10 is checked: a width of 5.5 (below 6) fails
				// outright, and a width of 8 first tries to widen to 10.
				double threshold = 2.0 * VE;
				int count = channels.Count - (skipLast ? 1 : 0);
				for (int i = skipFirst ? 1 : 0; i < count; i++)
				{
					JKC channel = (JKC) channels.PE(i);
					if (channel == null)
						continue;

					KSE node = (KSE) this.QS.Q(channel);
					if (!(channel.H() < threshold))
						continue;

					if (channel.H() < VE + 1.0)
					{
						for (YBE edgeCursor = node.ME(); edgeCursor.O; edgeCursor.G())
						{
							ZS.O(edgeCursor.PE, W);
						}
						if (FP)
						{
							HS.U(node, true);
						}
						res = false;
					}
					else if (!this.S(channels, threshold, i))
					{
						for (YBE edgeCursor = node.ME(); edgeCursor.O; edgeCursor.G())
						{
							ZS.O(edgeCursor.PE, W);
						}
						if (FP)
						{
							HS.U(node, true);
						}
						res = false;
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Tries to widen the corridor at the given index by moving its neighbouring
		/// corridors aside.
		/// </summary>
		private bool S(MBE channels, double required, int index)
		{
			bool atStart = false;
			bool atEnd = false;

			UKC prev = null;
			UKC succ = null;
			UKC couple = (UKC) channels.PE(index);

			if (index > 0)
			{
				prev = (UKC) channels.PE(index - 1);
			}
			else if (couple.CE())
			{
				// Without a previous channel, the ZE node's position decides whether the channel
				// sits at the start.
				atStart = SE.OC(ZE) < couple.G();
			}
			else
			{
				atStart = SE.YC(ZE) < couple.O();
			}

			if (index < channels.Count - 1)
			{
				succ = (UKC) channels.PE(index + 1);
			}
			else if (couple.CE())
			{
				atEnd = SE.OC(QE) < couple.G();
			}
			else
			{
				atEnd = SE.YC(QE) < couple.O();
			}

			double low, high;
			if (prev == null && succ == null)
			{
				if (couple.CE())
				{
					low = couple.car.P;
					high = ((JKC) couple).P.P;
				}
				else
				{
					low = couple.car.S;
					high = ((JKC) couple).P.S;
				}
			}
			else if (prev != null && succ != null)
			{
				if (couple.CE())
				{
					low = System.Math.Min(prev.car.P, succ.car.P);
					high = System.Math.Max(((JKC) prev).P.P, ((JKC) succ).P.P);
				}
				else
				{
					low = System.Math.Min(prev.car.S, succ.car.S);
					high = System.Math.Max(((JKC) prev).P.S, ((JKC) succ).P.S);
				}
			}
			else if (prev != null)
			{
				if (atEnd)
				{
					low = couple.CE() ? couple.car.P : couple.car.S;
					if (prev.CE())
					{
						high = System.Math.Max(prev.car.S, ((JKC) prev).P.S);
					}
					else
					{
						high = System.Math.Max(prev.car.P, ((JKC) prev).P.P);
					}
				}
				else
				{
					high = couple.CE() ? ((JKC) couple).P.P : ((JKC) couple).P.S;
					if (prev.CE())
					{
						low = System.Math.Min(prev.car.S, ((JKC) prev).P.S);
					}
					else
					{
						low = System.Math.Min(prev.car.P, ((JKC) prev).P.P);
					}
				}
			}
			else
			{
				if (atStart)
				{
					low = couple.CE() ? couple.car.P : couple.car.S;
					if (succ.CE())
					{
						high = System.Math.Max(succ.car.S, ((JKC) succ).P.S);
					}
					else
					{
						high = System.Math.Max(succ.car.P, ((JKC) succ).P.P);
					}
				}
				else
				{
					high = couple.CE() ? ((JKC) couple).P.P : ((JKC) couple).P.S;
					if (succ.CE())
					{
						low = System.Math.Min(succ.car.S, ((JKC) succ).P.S);
					}
					else
					{
						low = System.Math.Min(succ.car.P, ((JKC) succ).P.P);
					}
				}
			}

			// The extra width still missing, e.g. required 10 and width 8 gives 2.
			double needed = required - couple.H();

			double[] pair = new double[2];
			pair[0] = low;
			pair[1] = high;
			MBE lowerChannels = new MBE();
			double lowerSpace = 0.0;
			if (this.S(couple, true, pair, lowerChannels))
			{
				lowerSpace = this.L(lowerChannels);
			}

			pair[0] = low;
			pair[1] = high;
			MBE upperChannels = new MBE();
			double upperSpace = 0.0;
			if (this.S(couple, false, pair, upperChannels))
			{
				upperSpace = this.L(upperChannels);
			}

			if (lowerSpace + upperSpace < needed)
			{
				couple.K(false);
				return false;
			}

			couple.K(true);
			couple.T(pair[0]);
			couple.R(pair[1]);

			if (lowerSpace < needed && upperSpace < needed)
			{
				if (lowerSpace < upperSpace)
				{
					couple.P(couple.W() - lowerSpace);
					couple.L(couple.BE() + (needed - lowerSpace));
				}
				else
				{
					couple.P(couple.W() - (needed - upperSpace));
					couple.L(couple.BE() + upperSpace);
				}
				couple.S(lowerChannels);
				couple.P(upperChannels);
			}
			else if (lowerSpace < needed)
			{
				couple.P(couple.W() - lowerSpace);
				couple.L(couple.BE() + (needed - lowerSpace));
				couple.S(lowerChannels);
				couple.P(upperChannels);
			}
			else if (upperSpace < needed)
			{
				couple.P(couple.W() - (needed - upperSpace));
				couple.L(couple.BE() + upperSpace);
				couple.S(lowerChannels);
				couple.P(upperChannels);
			}
			else if (lowerSpace < upperSpace)
			{
				couple.P(couple.W() - needed);
				couple.L(couple.BE());
				couple.S(lowerChannels);
			}
			else
			{
				couple.P(couple.W());
				couple.L(couple.BE() + needed);
				couple.P(upperChannels);
			}

			return true;
		}

		/// <summary>
		/// Collects the corridors that overlap the given interval and tells whether
		/// they cover it without gaps.
		/// </summary>
		private bool S(UKC couple, bool lower, double[] interval, MBE covering)
		{
			MBE nl;

			if (lower)
			{
				nl = couple.cav;
			}
			else
			{
				nl = couple.caw;
			}

			double result = 0;
			double tend = interval[1];
			double hend = interval[0];

			for (JU cpr = nl.JE(); cpr.O; cpr.G())
			{
				UKC tuc = (UKC) cpr.SE;
				double val = tuc.EE();
				double vend = tuc.SE();

				if (vend <= interval[0] || val >= interval[1])
					continue;

				covering.M(tuc);
				if (val < tend)
				{
					tend = val;
				}
				if (vend > hend)
				{
					hend = vend;
				}
				result += vend - val;
			}

			if (tend > interval[0])
				return false;
			if (hend < interval[1])
				return false;

			return !(result < System.Math.Abs(hend - tend));
		}

		/// <summary>
		/// Get the smallest width of the given corridors.
		/// </summary>
		private double L(MBE channels)
		{
			if (channels.G)
				return 0;

			double smallest = double.PositiveInfinity;
			for (JU curs = channels.JE(); curs.O; curs.G())
			{
				UKC wut = (UKC) curs.SE;
				double width = wut.H();

				if (width < smallest)
				{
					smallest = width;
				}
			}
			return smallest;
		}

		/// <summary>
		/// Tells whether the corridors next to the given one leave a gap within
		/// the limits.
		/// </summary>
		private bool S(UKC couple, bool lower, double[] interval, double depth)
		{
			MBE nl;

			if (lower)
				nl = couple.cav;
			else
				nl = couple.caw;

			double result = 0.0;
			double low = couple.SE();
			double high = couple.EE();

			for (JU cursor = nl.JE(); cursor.O; cursor.G())
			{
				UKC uc = (UKC) cursor.SE;

				double cv = uc.EE();
				double cu = uc.SE();

				if (uc.H() > depth)
				{
					if (cu <= interval[0] || cv >= interval[1])
						continue;
				}
				else
				{
					double[] part = new double[2];
					part[0] = cv;
					part[1] = cu;
					if (!this.S(uc, lower, part, depth - uc.H()))
						continue;
				}

				if (cv < low)
				{
					low = cv;
				}
				if (cu > high)
				{
					high = cu;
				}
				result += cu - cv;
			}

			return result < high - low;
		}
	}
}
