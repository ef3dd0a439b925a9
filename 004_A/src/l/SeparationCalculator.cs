/*
 * Lines groups of nodes up against nodes already placed. ComputeSeparators handles groups in array
 * order: CalculateLines sorts the placed nodes into rows through AssignRows and picks rows between
 * the group's placed predecessors and successors, adding a row through AddRow when none is free.
 * The group is shifted vertically onto the first line and then joins the placed set, so later
 * groups are lined up against it too. Separately, ComputeFreeArea derives a band from the limits
 * that edges to fixed nodes impose, and ComputeBarriers either asks SegmentCandidateFinder for
 * lines inside that band or returns one wide line through its anchor. rowIndices and rowPositions
 * are rebuilt by each AssignRows call and then read and extended by CalculateLines and AddRow.
 */
namespace l
{
	/// <summary>
	/// Sorts fixed nodes into rows and calculates separator lines and free bands for groups of nodes.
	/// </summary>
	internal sealed class SeparationCalculator
	{
		private double minimumExtent;
		private double margin;
		/// <summary>
		/// Row number of each placed node, filled by AssignRows and shifted by AddRow.
		/// </summary>
		private DC rowIndices;
		/// <summary>
		/// Per-row values indexed by row number; AssignRows stores each row's midpoint between its
		/// top and bottom.
		/// </summary>
		private DB rowPositions;
		private double distance;
		internal SegmentCandidateFinder candidateFinder;
		private double extentFactor = 1d;
		private double maximumExtent = double.MaxValue;

		/// <summary>
		/// Row spacing AddRow uses when fewer than two rows exist.
		/// </summary>
		private static double defaultRowDistance = 30d;

		public SeparationCalculator()
		{
			distance = 30d;
			candidateFinder = new SegmentCandidateFinder();
		}

		/// <summary>
		/// The distance kept between a node and its neighbors.
		/// </summary>
		public double Distance
		{
			get { return distance; }
			set { distance = value; }
		}

		/// <summary>
		/// Calculates the separator lines for each group and moves the group onto its first line.
		/// </summary>
		public pD ComputeSeparators(pn graph, DO[] groups, DO fixedNodes)
		{
			DO placedNodes = new DO(fixedNodes);
			pD result = new ps();
			for (int index = 0; index < groups.Length; index++)
			{
				DO group = groups[index];
				nH lines = CalculateLines(graph, group, placedNodes);
				result.B(group, lines);
				nw firstLine = (nw)lines.I;
				double dy = firstLine.d.b_ - graph.r(group.I());
				sU.W(graph, group.P(), 0d, dy);
				placedNodes.f((Dy)group);
			}
			return result;
		}

		/// <summary>
		/// Calculates the candidate lines on which the given nodes may be placed.
		/// </summary>
		public nCl ComputeBarriers(pn graph, DO nodes, DO otherNodes, DC fixedNodes, pD edgeMap, ni anchor, bool findCandidates, nCB area, DC singleNodes, DC nodeSizes)
		{
			DK graphBounds = graph.nT();
			double minX = ((nQ)graphBounds).d;
			double maxX = graphBounds.f;
			// The edges stored for this node group feed the limits in ComputeFreeArea.
			De edges = (De)edgeMap.nX((object)nodes);
			SeparationCalculator.FreeArea freeArea = ComputeFreeArea(graph, nodes, fixedNodes, edges, anchor, area, singleNodes, nodeSizes);
			nCl barriers;
			if (findCandidates)
			{
				barriers = candidateFinder.FindCandidates(graph, otherNodes, nodes, freeArea, anchor, true);
			}
			else
			{
				barriers = new nfw(nCy.AKX.E);
				// The fallback line spans three times the graph's width at the anchor height with
				// cost 0; with minX = 0 and maxX = 100 it runs from -100 to 200.
				nCy.AKX line = new nCy.AKX(new ni(minX - (maxX - minX), freeArea.Anchor.b_), new ni(maxX + (maxX - minX), freeArea.Anchor.b_), 0);
				barriers.Add(line);
			}
			return barriers;
		}

		/// <summary>
		/// Calculates the horizontal band in which the given nodes may be placed.
		/// </summary>
		public SeparationCalculator.FreeArea ComputeFreeArea(pn graph, DO nodes, DC fixedNodes, De edges, ni anchor, nCB area, DC singleNodes, DC nodeSizes)
		{
			DK graphBounds = graph.nT();
			double minX = ((nQ)graphBounds).d;
			double maxX = graphBounds.f;
			double minY = ((nQ)graphBounds).A;
			double maxY = graphBounds.C;
			double height = maxY - minY;
			nQ nodesBounds = sU.P(graph, nodes.P());
			double nodesMinY = nodesBounds.A;
			// A single node gets a band sized and centered between the edges that touch it,
			// instead of the limit vote below.
			if (singleNodes.K(nodes.I()))
			{
				Oj edgeFinder = new Oj(graph);
				DH node = nodes.I();
				De inEdges = edgeFinder.P(node) ?? new De();
				De outEdges = edgeFinder.m(node) ?? new De();
				// With no edges found, the node's WR and WM entries are used instead.
				if (inEdges.i == 0 && outEdges.i == 0)
				{
					inEdges.f((ng)node.WR());
					outEdges.f((ng)node.WM());
				}

				// upperLimit becomes the largest graph.r among the in-edge sources that exceed
				// minY, and lowerLimit the smallest graph.r among the out-edge targets below maxY.
				double upperLimit = minY;
				bool hasUpperLimit = false;
				for (Di cursor = inEdges.u(); cursor.r; cursor.e())
				{
					Dp edge = cursor.T;
					if (graph.r(edge.d) > upperLimit)
					{
						upperLimit = graph.r(edge.d);
						hasUpperLimit = true;
					}
				}

				double lowerLimit = maxY;
				bool hasLowerLimit = false;
				for (Di cursor = outEdges.u(); cursor.r; cursor.e())
				{
					Dp edge = cursor.T;
					if (graph.r(edge.A) < lowerLimit)
					{
						lowerLimit = graph.r(edge.A);
						hasLowerLimit = true;
					}
				}

				nK size = (nK)nodeSizes.l(node);
				double originalHeight = size.A;
				double availableHeight;
				// The gap between the limits is used only when both exist; otherwise the node's
				// current height stands.
				if (hasUpperLimit && hasLowerLimit)
				{
					availableHeight = lowerLimit - upperLimit;
				}
				else
				{
					availableHeight = originalHeight;
				}
				double newHeight = nfM.l(originalHeight, availableHeight, 'ɋ', 637);
				nK newSize = new nK(size.d, newHeight);
				nodeSizes.U(node, newSize);
				graph.P(node, newSize);

				double centerY = 0d;
				DD marginProvider = graph.nO(sB.Y);
				Dg nodeMargins = DT.aT(marginProvider.l(node));
				// With both limits the center lies midway, so limits at 100 and 200 give 150; with
				// one limit the node sits half its height plus distance and the margin on that
				// side away from it; with neither, centerY stays 0.
				if (hasUpperLimit && hasLowerLimit)
				{
					centerY = upperLimit + (lowerLimit - upperLimit) / 2d;
				}
				else if (hasUpperLimit)
				{
					centerY = upperLimit + newSize.A / 2d + distance + nodeMargins.F;
				}
				else if (hasLowerLimit)
				{
					centerY = lowerLimit - newSize.A / 2d - distance - nodeMargins.G;
				}
				return new SeparationCalculator.FreeArea(minX - (maxX - minX), centerY - newHeight / 2d, (maxX - minX) * 3d, newHeight, new ni(anchor.a_, centerY));
			}

			// Each node's offset from the group's top edge, so limits derived from one member can
			// be turned into a position for the whole group.
			DC offsets = graph.EX();
			for (DM cursor = nodes.P(); cursor.r; cursor.e())
			{
				DH node = cursor.c;
				double offset = graph.J(node).b_ - nodesMinY;
				offsets.T(node, offset);
			}

			// One slot per edge; a slot stays null when neither end is fixed, and when both ends
			// are fixed the Maximum overwrites the Minimum.
			SeparationCalculator.Bound[] limits = new SeparationCalculator.Bound[edges.i];
			int index = 0;
			for (Di cursor = edges.u(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				if (fixedNodes.K(edge.d))
				{
					// For example, graph.r = 100, graph.t = 40, distance 30 and target offset 10
					// give a minimum of 100 + 20 + 30 - 10 = 140.
					double minimum = graph.r(edge.d) + graph.t(edge.d) / 2d + distance - offsets.j(edge.A);
					limits[index] = new SeparationCalculator.Bound(minimum, SeparationCalculator.Bound.Minimum);
				}
				if (fixedNodes.K(edge.A))
				{
					double sourceHeight = graph.t(edge.d);
					double maximum = graph.r(edge.A) - graph.t(edge.A) / 2d - distance - sourceHeight - offsets.j(edge.d);
					limits[index] = new SeparationCalculator.Bound(maximum, SeparationCalculator.Bound.Maximum);
				}
				index++;
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(offsets);

			// Each non-null limit is tried as a position; it scores one for each Maximum at or
			// above it and each Minimum at or below it, counting itself. The smallest slack on
			// each side is recorded. Ties keep the earlier limit, and with no limits the value
			// stays 0 with both spaces equal to the graph height.
			int bestCount = 0;
			double bestValue = 0d;
			double bestSpaceBelow = height;
			double bestSpaceAbove = height;
			for (int candidate = 0; candidate < limits.Length; candidate++)
			{
				if (limits[candidate] == null)
				{
					continue;
				}
				double value = limits[candidate].Value;
				int count = 0;
				double spaceBelow = height;
				double spaceAbove = height;
				for (int other = 0; other < limits.Length; other++)
				{
					if (limits[other] == null)
					{
						continue;
					}
					if (limits[other].Value >= value && limits[other].Kind == SeparationCalculator.Bound.Maximum)
					{
						double slack = limits[other].Value - value;
						if (slack < spaceBelow)
						{
							spaceBelow = slack;
						}
						count++;
					}
					if (limits[other].Value <= value && limits[other].Kind == SeparationCalculator.Bound.Minimum)
					{
						double slack = value - limits[other].Value;
						if (slack < spaceAbove)
						{
							spaceAbove = slack;
						}
						count++;
					}
				}
				if (count > bestCount)
				{
					bestCount = count;
					bestValue = value;
					bestSpaceAbove = spaceAbove;
					bestSpaceBelow = spaceBelow;
				}
			}
			// The band is measured from the shifted value; for example, 140 with j = 20,
			// spaceAbove 30 and spaceBelow 50 gives a top of 120, a height of 80 and an anchor at
			// 150.
			bestValue += nodesBounds.j / 2d;
			return new SeparationCalculator.FreeArea(minX - (maxX - minX), bestValue - bestSpaceAbove, (maxX - minX) * 3d, bestSpaceAbove + bestSpaceBelow, new ni(anchor.a_, bestValue));
		}

		private nH CalculateLines(pn graph, DO nodes, DO placedNodes)
		{
			double spacing = ((nQ)graph.nT()).X;
			double left = ((nQ)graph.nT()).d - spacing;
			double right = ((nQ)graph.nT()).d + 2d * spacing;
			nH lines = new nH();
			// Starting at 0 and lastRow, the predecessor and successor rows leave rows 1 to
			// lastRow - 1 open when no neighbor is placed.
			int lastPredecessorRow = 0;
			int lastRow = AssignRows(graph, placedNodes);
			int firstSuccessorRow = lastRow;
			int predecessorCount = 0;
			int successorCount = 0;
			for (DM cursor = nodes.P(); cursor.r; cursor.e())
			{
				DH node = cursor.c;
				for (DM predecessors = node.Wc(); predecessors.r; predecessors.e())
				{
					DH predecessor = predecessors.c;
					if (placedNodes.Contains(predecessor))
					{
						predecessorCount++;
						int row = rowIndices.R(predecessor);
						if (row > lastPredecessorRow)
						{
							lastPredecessorRow = row;
						}
					}
				}
				for (DM successors = node.WQ(); successors.r; successors.e())
				{
					DH successor = successors.c;
					if (placedNodes.Contains(successor))
					{
						successorCount++;
						int row = rowIndices.R(successor);
						if (row < firstSuccessorRow)
						{
							firstSuccessorRow = row;
						}
					}
				}
			}

			// Free rows lie strictly between the last predecessor row and the first successor row;
			// rows 1 and 4 yield lines at rows 2 and 3.
			if (lastPredecessorRow < firstSuccessorRow - 1)
			{
				if (predecessorCount == 0 && successorCount == 0)
				{
					double position = RowPosition(0);
					lines.Add(new nw(new ni(left, position), new ni(right, position)));
					return lines;
				}
				for (int row = lastPredecessorRow + 1; row < firstSuccessorRow; row++)
				{
					double position = RowPosition(row);
					lines.Add(new nw(new ni(left, position), new ni(right, position)));
				}
				if (predecessorCount == 0 && firstSuccessorRow - lastPredecessorRow > 2)
				{
					// With only successors the last free row is dropped, so the lines stop one row
					// above the first successor row, unless it is the only free row.
					lines.h();
				}
				return lines;
			}

			// With no free row, a group with more successors goes one row above the first
			// successor; at row 0 a row is first inserted at the start, which moves every index up
			// by one.
			if (predecessorCount < successorCount)
			{
				if (firstSuccessorRow <= 0)
				{
					AddRow(placedNodes, true, nodes);
					firstSuccessorRow++;
				}
				double abovePosition = RowPosition(firstSuccessorRow - 1);
				lines.Add(new nw(new ni(left, abovePosition), new ni(right, abovePosition)));
				return lines;
			}

			// Otherwise the group goes one row below its last predecessor, and a row is appended
			// first when that predecessor is in the last row.
			if (lastPredecessorRow >= lastRow)
			{
				AddRow(placedNodes, false, nodes);
			}
			double belowPosition = RowPosition(lastPredecessorRow + 1);
			lines.Add(new nw(new ni(left, belowPosition), new ni(right, belowPosition)));
			return lines;
		}

		private double RowPosition(int row)
		{
			return DT.o((System.IConvertible)rowPositions.M(row));
		}

		/// <summary>
		/// The new row's spacing copies the gap between the two outer rows at that end, or
		/// defaultRowDistance if fewer than two exist.
		/// </summary>
		private void AddRow(DO placedNodes, bool atStart, DO nodes)
		{
			double rowDistance = defaultRowDistance;
			if (atStart)
			{
				// Inserting at the start renumbers every placed node, so old row r becomes r + 1.
				for (DM cursor = placedNodes.P(); cursor.r; cursor.e())
				{
					DH node = cursor.c;
					int row = rowIndices.R(node) + 1;
					rowIndices.g(node, row);
				}
				double first = 0d;
				if (rowPositions.Count > 0)
				{
					first = RowPosition(0);
				}
				if (rowPositions.Count > 1)
				{
					double second = RowPosition(1);
					rowDistance = second - first;
				}
				// Rows at 50 and 120 put the new first row at -20; appending at the end instead
				// gives 190.
				rowPositions.p(0, (object)(first - rowDistance));
				return;
			}
			double last = 0d;
			if (rowPositions.Count > 0)
			{
				last = RowPosition(rowPositions.Count - 1);
			}
			if (rowPositions.Count > 1)
			{
				double secondLast = RowPosition(rowPositions.Count - 2);
				rowDistance = last - secondLast;
			}
			rowPositions.Add((object)(last + rowDistance));
		}

		/// <summary>
		/// Nodes sorted by GetTop are swept into rows: a node whose top is past the current row's
		/// bottom opens a new row, otherwise it joins and may extend the bottom. Spans [0,40],
		/// [30,60] and [80,100] give rows 0, 0 and 1 with positions 30 and 90. Returns the index of
		/// the last row.
		/// </summary>
		private int AssignRows(pn graph, DO placedNodes)
		{
			int row = 0;
			rowIndices = pQ.J();
			rowPositions = new DB();
			DH[] sortedNodes = placedNodes.t();
			pg.m((System.Array)sortedNodes, (System.Collections.IComparer)new SeparationCalculator.TopComparer(this, graph));
			// With no placed nodes, one row 0 entry is stored and 0 returned.
			if (sortedNodes == null || sortedNodes.Length <= 0)
			{
				rowPositions.p(row, (object)XV.zO.F(0, 'Ǎ', 507));
				return row;
			}
			double rowTop = graph.Y(sortedNodes[0]);
			double rowBottom = graph.t(sortedNodes[0]) + rowTop;
			rowIndices.g(sortedNodes[0], 0);
			for (int i = 1; i < sortedNodes.Length; i++)
			{
				DH node = sortedNodes[i];
				double top = GetTop(graph, node);
				double bottom = GetBottom(graph, node);
				if (top > rowBottom)
				{
					rowPositions.p(row, (object)(rowTop + (rowBottom - rowTop) / 2d));
					row++;
					rowTop = top;
					rowBottom = bottom;
				}
				else if (bottom > rowBottom)
				{
					rowBottom = bottom;
				}
				rowIndices.g(node, row);
			}
			rowPositions.p(row, (object)(rowTop + (rowBottom - rowTop) / 2d));
			return row;
		}

		protected double GetTop(pn graph, DH node)
		{
			pj layout = graph.nU(node);
			// extent comes from margin * 2 + A * extentFactor, combined with minimumExtent and
			// maximumExtent; top and bottom sit symmetrically around w + A / 2, so w = 10, A = 20
			// and extent 30 give -5 and 35.
			double extent = nfM.l(minimumExtent, nUj.N(maximumExtent, margin * 2d + layout.A * extentFactor, 'd', '\u0001'), 'ơ', 407);
			return layout.w + 0.5 * (layout.A - extent);
		}

		protected double GetBottom(pn graph, DH node)
		{
			pj layout = graph.nU(node);
			double extent = nfM.l(minimumExtent, nUj.N(maximumExtent, margin * 2d + layout.A * extentFactor, '\u0080', 'å'), 'ɍ', 635);
			return layout.w + 0.5 * (layout.A + extent);
		}

		/// <summary>
		/// Same scheme as GetTop and GetBottom, applied to E and d.
		/// </summary>
		protected double GetLeft(pn graph, DH node)
		{
			pj layout = graph.nU(node);
			double extent = nfM.l(minimumExtent, nUj.N(maximumExtent, margin * 2d + layout.d * extentFactor, 'ź', 'ğ'), 'ƨ', 414);
			return layout.E + 0.5 * (layout.d - extent);
		}

		protected double GetRight(pn graph, DH node)
		{
			pj layout = graph.nU(node);
			double extent = nfM.l(minimumExtent, nUj.N(maximumExtent, margin * 2d + layout.d * extentFactor, 'þ', '\u009B'), 'ɪ', 604);
			return layout.E + 0.5 * (layout.d + extent);
		}

		private sealed class TopComparer : System.Collections.IComparer
		{
			private readonly pn graph;
			private readonly SeparationCalculator calculator;

			public TopComparer(SeparationCalculator calculator, pn graph)
			{
				this.calculator = calculator;
				this.graph = graph;
			}

			/// <summary>
			/// Orders nodes by their GetTop values, which AssignRows needs for its single sweep.
			/// </summary>
			public int Compare(object first, object second)
			{
				return nz.r(calculator.GetTop(graph, (DH)first), calculator.GetTop(graph, (DH)second));
			}
		}

		/// <summary>
		/// A lower or upper limit for the position of a group.
		/// </summary>
		internal sealed class Bound
		{
			private double value;
			private sbyte kind;

			internal Bound(double value, sbyte kind)
			{
				this.kind = kind;
				this.value = value;
			}

			public sbyte Kind
			{
				get { return kind; }
				set { kind = value; }
			}

			public double Value
			{
				get { return value; }
				set { this.value = value; }
			}

			/// <summary>
			/// Only Minimum and Maximum are produced in this class.
			/// </summary>
			public static sbyte Minimum = 0;
			public static sbyte Maximum = 1;
			public static sbyte Exact = 2;
			public static sbyte Ignored = 3;
		}

		/// <summary>
		/// A rectangle with an anchor point inside.
		/// </summary>
		public sealed class FreeArea : ny
		{
			private ni anchor;

			public FreeArea(double x, double y, double width, double height, ni anchor) : base(x, y, width, height)
			{
				this.anchor = anchor;
			}

			public ni Anchor
			{
				get { return anchor; }
				set { anchor = value; }
			}

			/// <summary>
			/// The result keeps this area's anchor, whatever the other area holds.
			/// </summary>
			public SeparationCalculator.FreeArea Combine(ny other)
			{
				nQ.AT bounds = new nQ.AT(c_, w, ((nK)this).d, ((nK)this).A);
				nQ.AT otherBounds = new nQ.AT(other.c_, other.w, ((nK)other).d, ((nK)other).A);
				nQ combined = bounds.U((nQ)otherBounds);
				return new SeparationCalculator.FreeArea(combined.o, combined.g, combined.X, combined.j, Anchor);
			}
		}
	}
}
