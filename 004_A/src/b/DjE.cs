/*
 * Places groups of nodes into horizontal bands of already placed nodes, and scores candidate
 * positions for a single group. AssignSegments sorts placed nodes by span start and merges
 * overlapping spans into numbered segments with stored centers. CalculateLines turns the segment
 * indices of a group's placed upper and lower neighbours into horizontal lines, adding a segment
 * at either end when needed. t moves each group onto its first line and adds it to the placed set.
 * C finds a vertical window from the group's edges to marked nodes, and i turns that window into
 * candidate lines.
 */
using System;
using System.Collections;

namespace B
{
	internal sealed class DjE
	{
		/// <summary>
		/// A value paired with a kind tag; C uses it to record one position for each edge and which
		/// side it bounds.
		/// </summary>
		internal sealed class VTq
		{
			private double value;

			private sbyte kind;

			/// <summary>
			/// C tags values from a marked source end with X and values from a marked target end
			/// with o.
			/// </summary>
			public static sbyte X = 0;

			public static sbyte o = 1;

			public static sbyte s = 2;

			public static sbyte cdn = 3;

			internal VTq(double value, sbyte kind)
			{
				this.kind = kind;
				this.value = value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public sbyte b()
			{
				return kind;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(sbyte newKind)
			{
				kind = newKind;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double newValue)
			{
				value = newValue;
			}
		}

		/// <summary>
		/// A rectangle that also carries an anchor point, which i and DjR.h read for the preferred
		/// line coordinate.
		/// </summary>
		public sealed class VTC : DP
		{
			private DV anchor;
			
			public VTC(double x, double y, double width, double height, DV anchor) : base(x, y, width, height)
			{
				this.anchor = anchor;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public DV a()
			{
				return anchor;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(DV newAnchor)
			{
				anchor = newAnchor;
			}
			
			/// <summary>
			/// Builds the bounding union of this rectangle and other, keeping this rectangle's
			/// anchor.
			/// </summary>
			public DjE.VTC a(DP other)
			{
				Db.dR own = new Db.dR(U, Q, L, O);
				Db.dR otherRect = new Db.dR(other.U, other.Q, other.L, other.O);
				Db union = own.BG(otherRect);
				return new DjE.VTC(union.U, union.O, union.L, union.d, a());
			}
		}

		/// <summary>
		/// minWidth, margin, widthFactor and maxWidth shape the spans from GetMin and GetMax;
		/// minWidth and margin start at zero.
		/// </summary>
		private double minWidth;
		private double margin;
		/// <summary>
		/// Both maps are rebuilt on every AssignSegments call: each placed node's segment index,
		/// and each segment's center in index order.
		/// </summary>
		private wV segmentIndices;
		private wK segmentCenters;
		/// <summary>
		/// Clearance added between a group and its neighbours in C; 30 unless set through
		/// a(double).
		/// </summary>
		private double distance;
		internal DjR cdm;
		private double widthFactor = 1.0;
		private double maxWidth = 1.7976931348623157E+308;

		private static double defaultSegmentSize = 30.0;

		public DjE()
		{
			distance = 30.0;
			cdm = new DjR();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double newDistance)
		{
			distance = newDistance;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return distance;
		}

		/// <summary>
		/// Groups are handled in array order, so each group sees every earlier group as placed.
		/// CalculateLines always returns at least one line, so reading the first line is safe.
		/// </summary>
		public wS t(wa graph, ww[] groups, ww initial)
		{
			ww placed = new ww(initial);
			wS result = new UM();
			for (int i = 0; i < groups.Length; i++)
			{
				ww group = groups[i];
				Dx lines = CalculateLines(graph, group, placed);
				result.T(group, lines);
				Di first = (Di) lines.u;
				// Vertical shift that moves the group's first node onto the first line; all of the
				// group's nodes move by the same amount.
				double offset = first.N.b - graph.U(group.X());
				Vj.t(graph, group.l(), 0.0, offset);
				placed.G((wi) group);
			}
			return result;
		}
		
		/// <summary>
		/// Without useGrid the result is one zero-cost line at the anchor's y from C. With useGrid,
		/// DjR builds alignment lines inside C's window.
		/// </summary>
		public Djb i(wa graph, ww nodes, ww others, wV marked, wS edgeMap, DV origin, bool useGrid, DjH column, wV fixedNodes, wV sizes)
		{
			wt bounds = graph.BR();
			double left = ((Db) bounds).t, right = bounds.k;
			wL edges = (wL) edgeMap.JB(nodes);
			DjE.VTC area = C(graph, nodes, marked, edges, origin, column, fixedNodes, sizes);
			Djb result = null;
			if (!useGrid)
			{
				result = new zL(DjF.Vel.B);
				// The line reaches one full bounds width past each side, so it covers the same
				// three-width span as C's rectangles.
				DjF.Vel line = new DjF.Vel(new DV(left - (right - left), area.a().b), new DV(right + (right - left), area.a().b), 0);
				result.Add(line);
			}
			else
			{
				result = cdm.h(graph, others, nodes, area, origin, true);
			}
			return result;
		}

		/// <summary>
		/// Returns a full-width window plus an anchor on origin's x. A fixed first node is resized
		/// and centred between its neighbours. Otherwise the window comes from scoring the edge
		/// values.
		/// </summary>
		public DjE.VTC C(wa graph, ww nodes, wV marked, wL edges, DV origin, DjH column, wV fixedNodes, wV sizes)
		{
			wt bounds = graph.BR();
			double left = ((Db) bounds).t;
			double right = bounds.k;
			double top = bounds.V;
			double bottom = bounds.e;
			double height = bottom - top;
			Db nodeBounds = Vj.Z(graph, nodes.l());
			double nodesTop = nodeBounds.V;
			// Only the group's first node is checked and used on this path.
			if (fixedNodes.p(nodes.X()))
			{
				Ga edgeHelper = new Ga(graph);
				wG node = nodes.X();
				wL upperEdges = edgeHelper.Yl(node) ?? new wL();
				wL lowerEdges = edgeHelper.YF(node) ?? new wL();
				// With no edges on either side, the node's own rO and rY edges are used instead.
				if (upperEdges.C == 0 && lowerEdges.C == 0)
				{
					upperEdges.G((Dq) node.rO());
					lowerEdges.G((Dq) node.rY());
				}
				// upperLimit is the largest source y above the top bound, and lowerLimit the
				// smallest target y below the bottom bound. A side counts only if some edge moved
				// its limit.
				double upperLimit = top;
				bool hasUpper = false;
				for (wD cursor = upperEdges.h(); cursor.C; cursor.T())
				{
					Dz edge = cursor.b;
					if (graph.U(edge.M) > upperLimit)
					{
						upperLimit = graph.U(edge.M);
						hasUpper = true;
					}
				}
				double lowerLimit = bottom;
				bool hasLower = false;
				for (wD cursor = lowerEdges.h(); cursor.C; cursor.T())
				{
					Dz edge = cursor.b;
					if (graph.U(edge.H) < lowerLimit)
					{
						lowerLimit = graph.U(edge.H);
						hasLower = true;
					}
				}
				Dt size = (Dt) sizes.m(node);
				double nodeHeight = size.O;
				double available;
				// The gap between the neighbours is used only when both sides are bounded;
				// otherwise the node keeps its own height.
				if (hasUpper && hasLower)
				{
					available = lowerLimit - upperLimit;
				}
				else
				{
					available = nodeHeight;
				}
				double newHeight = CE.VCO.e(nodeHeight, available, '¾', '²');
				Dt newSize = new Dt(size.L, newHeight);
				sizes.m(node, newSize);
				graph.h(node, newSize);
				double position = 0.0;
				DS insetsProvider = graph.BF(VK.f);
				wb insets = wF.Lf(insetsProvider.m(node));
				// With neighbours on both sides this is the midpoint between them.
				if (hasUpper && hasLower)
				{
					position = upperLimit + (lowerLimit - upperLimit) / 2.0;
				}
				else if (hasUpper)
				{
					position = upperLimit + newSize.O / 2.0 + distance + insets.g;
				}
				else if (hasLower)
				{
					position = lowerLimit - newSize.O / 2.0 - distance - insets.Q;
				}
				// Starts one bounds width left of the bounds and spans three widths, so horizontal
				// placement is never restricted.
				double areaX = left - (right - left);
				double areaWidth = (right - left) * 3.0;
				return new DjE.VTC(areaX, position - newHeight / 2.0, areaWidth, newHeight, new DV(origin.V, position));
			}

			// Offset of each node's top from the group's top, used to turn the y of an edge's far
			// node into a group position.
			wV offsets = graph.OQ();
			for (wU cursor = nodes.l(); cursor.C; cursor.T())
			{
				wG current = cursor.f;
				double offset = graph.oo(current).b - nodesTop;
				offsets.N(current, offset);
			}
			DjE.VTq[] intervals = new DjE.VTq[edges.C];
			int index = 0;
			for (wD cursor = edges.h(); cursor.C; cursor.T())
			{
				Dz edge = cursor.b;
				// Edges with neither end marked leave a null slot, which the scoring loop skips.
				// If both ends are marked, the target-side value replaces the source-side one.
				if (marked.p(edge.M))
				{
					double value = graph.U(edge.M) + graph.oM(edge.M) / 2.0 + distance - offsets.N(edge.H);
					intervals[index] = new DjE.VTq(value, DjE.VTq.X);
				}
				if (marked.p(edge.H))
				{
					double sourceSize = graph.oM(edge.M);
					double value = graph.U(edge.H) - graph.oM(edge.H) / 2.0 - distance - sourceSize - offsets.N(edge.M);
					intervals[index] = new DjE.VTq(value, DjE.VTq.o);
				}
				index++;
			}
			// The offsets map goes back to the graph once all values are computed.
			graph.TG(offsets);

			// Each value is a candidate. It counts o values at or above it and X values at or
			// below it, and it records the nearest gap on each side.
			int bestCount = 0;
			double bestPosition = 0.0;
			double bestSpaceAfter = height;
			double bestSpaceBefore = height;
			for (int candidateIndex = 0; candidateIndex < intervals.Length; candidateIndex++)
			{
				if (intervals[candidateIndex] == null)
				{
					continue;
				}
				double candidate = intervals[candidateIndex].a();
				int count = 0;
				double spaceAfter = height;
				double spaceBefore = height;
				for (int otherIndex = 0; otherIndex < intervals.Length; otherIndex++)
				{
					DjE.VTq other = intervals[otherIndex];
					if (other == null)
					{
						continue;
					}
					// Example: X at 50 and o at 120. Candidate 50 counts both, with 0 space before
					// and 70 after; candidate 120 also counts both. The earlier one wins.
					if (other.a() >= candidate && other.b() == DjE.VTq.o)
					{
						double gapAfter = other.a() - candidate;
						if (gapAfter < spaceAfter)
						{
							spaceAfter = gapAfter;
						}
						count++;
					}
					if (other.a() <= candidate && other.b() == DjE.VTq.X)
					{
						double gapBefore = candidate - other.a();
						if (gapBefore < spaceBefore)
						{
							spaceBefore = gapBefore;
						}
						count++;
					}
				}
				// Only a strictly higher count replaces the best, so ties keep the earliest
				// candidate. With no candidates the position is 0 and both spaces are the full
				// bounds height.
				if (count > bestCount)
				{
					bestCount = count;
					bestPosition = candidate;
					bestSpaceBefore = spaceBefore;
					bestSpaceAfter = spaceAfter;
				}
			}
			// The anchor moves by half the group's height, and the window is measured from that
			// moved point.
			bestPosition += nodeBounds.d / 2.0;
			double rectX = left - (right - left);
			double rectWidth = (right - left) * 3.0;
			double rectY = bestPosition - bestSpaceBefore;
			double rectHeight = bestSpaceBefore + bestSpaceAfter;
			return new DjE.VTC(rectX, rectY, rectWidth, rectHeight, new DV(origin.V, bestPosition));
		}

		/// <summary>
		/// Lines reach from one bounds width left of the bounds' left edge to two widths right of
		/// it. upperCount and lowerCount count placed neighbours on each side of the group.
		/// </summary>
		private Dx CalculateLines(wa graph, ww nodes, ww placed)
		{
			double width = graph.BR().L;
			double minX = ((Db) graph.BR()).t - width;
			double maxX = ((Db) graph.BR()).t + 2.0 * width;
			Dx lines = new Dx();
			int maxUpperIndex = 0;
			// This also rebuilds segmentIndices and segmentCenters for the current placed set; the
			// return value is the last segment index.
			int lastSegment = AssignSegments(graph, placed);
			int minLowerIndex = lastSegment;
			int upperCount = 0;
			int lowerCount = 0;
			for (wU nodeCursor = nodes.l(); nodeCursor.C; nodeCursor.T())
			{
				wG node = nodeCursor.f;
				for (wU upperCursor = node.rt(); upperCursor.C; upperCursor.T())
				{
					wG upper = upperCursor.f;
					if (placed.Contains(upper))
					{
						upperCount++;
						int upperIndex = segmentIndices.q(upper);
						if (upperIndex > maxUpperIndex)
						{
							maxUpperIndex = upperIndex;
						}
					}
				}
				for (wU lowerCursor = node.rG(); lowerCursor.C; lowerCursor.T())
				{
					wG lower = lowerCursor.f;
					if (placed.Contains(lower))
					{
						lowerCount++;
						int lowerIndex = segmentIndices.q(lower);
						if (lowerIndex < minLowerIndex)
						{
							minLowerIndex = lowerIndex;
						}
					}
				}
			}
			// When at least one empty segment lies between the deepest upper neighbour and the
			// shallowest lower one, every segment in between becomes a line.
			if (maxUpperIndex < minLowerIndex - 1)
			{
				if (upperCount != 0 || lowerCount != 0)
				{
					for (int segment = maxUpperIndex + 1; segment < minLowerIndex; segment++)
					{
						double lineY = wF.Y((IConvertible) segmentCenters.k(segment));
						Di line = new Di(new DV(minX, lineY), new DV(maxX, lineY));
						lines.Add(line);
					}
					// With only lower neighbours, the last line, nearest them, is removed unless it is the only one.
					if (upperCount == 0 && minLowerIndex - maxUpperIndex > 2)
					{
						lines.U();
					}
				}
				else
				{
					// No placed neighbours at all: one line at the first segment's center.
					double firstY = wF.Y((IConvertible) segmentCenters.k(0));
					Di firstLine = new Di(new DV(minX, firstY), new DV(maxX, firstY));
					lines.Add(firstLine);
				}
			}
			else if (upperCount < lowerCount)
			{
				// More lower neighbours: the line goes one segment above the shallowest lower one.
				// If that one is segment 0, a new segment is added in front; the index is
				// increased so it still points at the same segment.
				if (minLowerIndex <= 0)
				{
					AddSegment(placed, true, nodes);
					minLowerIndex++;
				}
				double aboveY = wF.Y((IConvertible) segmentCenters.k(minLowerIndex - 1));
				Di aboveLine = new Di(new DV(minX, aboveY), new DV(maxX, aboveY));
				lines.Add(aboveLine);
			}
			else
			{
				// Otherwise, including the case with no neighbours and at most two segments, the
				// line goes one segment below the deepest upper neighbour. A segment is appended
				// when none lies below it.
				if (maxUpperIndex >= lastSegment)
				{
					AddSegment(placed, false, nodes);
				}
				double belowY = wF.Y((IConvertible) segmentCenters.k(maxUpperIndex + 1));
				Di belowLine = new Di(new DV(minX, belowY), new DV(maxX, belowY));
				lines.Add(belowLine);
			}
			return lines;
		}

		/// <summary>
		/// The step copies the spacing of the two end centers, or 30 when fewer than two exist.
		/// Example: centers 40 and 100 give a new first center of -20 or a new last center of 160.
		/// At the start, every placed node's index is increased by one.
		/// </summary>
		private void AddSegment(ww placed, bool atStart, ww nodes)
		{
			double size = defaultSegmentSize;
			if (atStart)
			{
				for (wU cursor = placed.l(); cursor.C; cursor.T())
				{
					wG node = cursor.f;
					int shifted = segmentIndices.q(node) + 1;
					segmentIndices.q(node, shifted);
				}
				double first = 0.0;
				if (segmentCenters.Count > 0)
				{
					first = wF.Y((IConvertible) segmentCenters.k(0));
				}
				if (segmentCenters.Count > 1)
				{
					double second = wF.Y((IConvertible) segmentCenters.k(1));
					size = second - first;
				}
				segmentCenters.W(0, first - size);
				return;
			}
			double last = 0.0;
			if (segmentCenters.Count > 0)
			{
				last = wF.Y((IConvertible) segmentCenters.k(segmentCenters.Count - 1));
			}
			if (segmentCenters.Count > 1)
			{
				double beforeLast = wF.Y((IConvertible) segmentCenters.k(segmentCenters.Count - 2));
				size = last - beforeLast;
			}
			segmentCenters.Add(last + size);
		}

		/// <summary>
		/// Sweeps the nodes in order of span start. A node whose start lies past the current extent
		/// closes the segment at its midpoint; otherwise it joins and may extend the extent.
		/// Example: spans 0–20, 10–40, 60–80 give centers 20 and 70, and the call returns 1.
		/// </summary>
		private int AssignSegments(wa graph, ww nodes)
		{
			int segment = 0;
			segmentIndices = Ux.E();
			segmentCenters = new wK();
			wG[] sorted = nodes.U();
			Ub.M(sorted, new DjE.NodeStartComparer(this, graph));
			// No nodes: a single segment 0 with a center from Ga.Sz.h, and the call returns 0.
			if (sorted == null || sorted.Length <= 0)
			{
				segmentCenters.W(segment, Ga.Sz.h(0, '\u0348', 791));
			}
			else
			{
				// The first node's extent comes from graph.oP and graph.oM, not from GetMin and
				// GetMax.
				double start = graph.oP(sorted[0]);
				double end = graph.oM(sorted[0]) + start;
				segmentIndices.q(sorted[0], 0);
				for (int i = 1; i < sorted.Length; i++)
				{
					wG node = sorted[i];
					double nodeStart = GetMin(graph, node);
					double nodeEnd = GetMax(graph, node);
					if (nodeStart > end)
					{
						double center = start + (end - start) / 2.0;
						segmentCenters.W(segment, center);
						segment++;
						start = nodeStart;
						end = nodeEnd;
					}
					else if (nodeEnd > end)
					{
						end = nodeEnd;
					}
					segmentIndices.q(node, segment);
				}
				double lastCenter = start + (end - start) / 2.0;
				segmentCenters.W(segment, lastCenter);
			}
			return segment;
		}

		/// <summary>
		/// The width is margin on both sides plus the scaled size, passed through xb.A with
		/// maxWidth and CE.VCO.e with minWidth. The span is centred on the node. Example: w 100, x
		/// 40, margin 5 give width 50, so min 95 and max 145, if the helpers leave it unchanged.
		/// </summary>
		protected double GetMin(wa graph, wG node)
		{
			Uy layout = graph.Be(node);
			double width = CE.VCO.e(minWidth, xb.A(maxWidth, margin * 2.0 + layout.x * widthFactor, 114, 22), '˨', 'ˤ');
			return layout.w + 0.5 * (layout.x - width);
		}

		protected double GetMax(wa graph, wG node)
		{
			Uy layout = graph.Be(node);
			double width = CE.VCO.e(minWidth, xb.A(maxWidth, margin * 2.0 + layout.x * widthFactor, 11, 111), 'I', 'E');
			return layout.w + 0.5 * (layout.x + width);
		}

		/// <summary>
		/// Same span as GetMin and GetMax, but on the other axis, from layout.n and layout.G.
		/// </summary>
		protected double GetMinOrthogonal(wa graph, wG node)
		{
			Uy layout = graph.Be(node);
			double width = CE.VCO.e(minWidth, xb.A(maxWidth, margin * 2.0 + layout.G * widthFactor, 234, 142), 'Θ', 'Δ');
			return layout.n + 0.5 * (layout.G - width);
		}

		protected double GetMaxOrthogonal(wa graph, wG node)
		{
			Uy layout = graph.Be(node);
			double width = CE.VCO.e(minWidth, xb.A(maxWidth, margin * 2.0 + layout.G * widthFactor, 981, 945), 'ϵ', 'Ϲ');
			return layout.n + 0.5 * (layout.G + width);
		}

		/// <summary>
		/// Orders nodes by GetMin, the span start that AssignSegments sweeps over.
		/// </summary>
		private sealed class NodeStartComparer : IComparer
		{
			private readonly DjE owner;

			private readonly wa graph;

			public NodeStartComparer(DjE owner, wa graph)
			{
				this.owner = owner;
				this.graph = graph;
			}

			public int Compare(object x, object y)
			{
				return DC.k(owner.GetMin(graph, (wG) x), owner.GetMin(graph, (wG) y));
			}
		}
	}
}
