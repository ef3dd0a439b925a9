/*
 * Prepares and queries candidate placements. YnW turns an optional area D and the obstacle boxes
 * in ccw into cell boxes sized for one label, then tests cell points against them. Y must run
 * before a, l or Q, because Y is what fills ccy and i. Ynh takes groups in order: it sorts placed
 * nodes into layers by sweeping their ranges, emits horizontal lines at free layer positions, and
 * adds each group to the placed set for the next one. Ynh.R derives a region for a group, and
 * Ynz.W turns offsets between group nodes and placed nodes into costed lines inside that region.
 */
#region Using directives

using System;
using System.Collections;

#endregion

namespace b
{

	internal sealed partial class YnW
	{
		/// <summary>
		/// ccz starts true, so a() checks ccy until the flag is turned off. D starts null, so l()
		/// stays false until an area is set.
		/// </summary>
		public YnW()
		{
			ccz = true;
			D = null;
			ccw = new Yf();
			i = new Yf();
			ccy = null;
		}

		/// <summary>
		/// Shrinks D by the label's extents and grows each obstacle by them, then converts both
		/// with t. ccy gets the shrunk area with expand false, and i gets one grown box per
		/// obstacle with expand true. Each call appends to i without clearing it.
		/// </summary>
		internal void Y(Yd labelBox, double cellSize)
		{
			double halfWidth = labelBox.U/2;
			double halfHeight = labelBox.T/2;
			if (D != null)
			{
				if (labelBox.U <= D.U)
				{
					if (labelBox.T <= D.T)
					{
						// The origin moves in by half the label on each axis and the extents drop
						// by the full label size. For D at (0, 0) with U 100 and T 50 and a 20 by
						// 10 label, the area becomes (10, 5) with extents 80 by 40.
						ccy = t(new Yd(D.a_ + halfWidth, D.y + halfHeight, D.U - labelBox.U, D.T - labelBox.T), cellSize, false);
					}
					else
					{
						// When the label is taller than D, the T extent collapses to 0 at D's
						// vertical middle. With the example above and a label T of 60, this gives
						// (10, 25) with extents 80 by 0.
						ccy = t(new Yd(D.a_ + halfWidth, D.y + D.T/2, D.U - labelBox.U, 0.0), cellSize, false);
					}
				}
				else
				{
					if (labelBox.T <= D.T)
					{
						ccy = t(new Yd(D.a_ + D.U/2, D.y + halfHeight, 0.0, D.T - labelBox.T), cellSize, false);
					}
					else
					{
						// When the label exceeds D on both axes, ccy is null. That makes l()
						// report true and lets a() accept any point outside the obstacles.
						ccy = null;
					}
				}
			}

			if (ccw != null)
			{
				for (Yk node = ccw.v(); node.h; node.G())
				{
					var obstacle = (Yd) node.U;
					// The origin moves back by half the label and the extents grow by the full
					// label, which is half a label on every side.
					var grown = new Yd(obstacle.a_ - halfWidth, obstacle.y - halfHeight, obstacle.U + labelBox.U, obstacle.T + labelBox.T);
					i.Add(t(grown, cellSize, true));
				}
			}
		}

		/// <summary>
		/// Divides the box's H, da, q and Y by cellSize and passes each through the conversion
		/// helpers. With expand true the last two results grow by one; otherwise they shrink by one
		/// but never below 1. A null box yields null.
		/// </summary>
		internal static Yd t(Yd box, double cellSize, bool expand)
		{
			if (box == null)
			{
				return null;
			}
			if (expand)
			{
				return new Yd(RO.HC(YCL.I(box.H/cellSize, 'e', 78)), RO.HC(YCL.I(box.da/cellSize, '\u0312', 825)), RO.HC(YbO.Fxl.s(box.q/cellSize, '\u001E', 66)) + 1, RO.HC(YbO.Fxl.s(((Yp)box).Y/cellSize, 'B', 30)) + 1);
			}
			// The last extent uses Math.Floor directly. A Y of 35 with cellSize 10 gives 3 - 1 =
			// 2, while a Y of 15 gives 1 - 1 = 0, which Math.Max lifts to 1.
			return new Yd(RO.HC(YbO.Fxl.s(box.H/cellSize, '\u0318', 836)), RO.HC(YbO.Fxl.s(box.da/cellSize, '\u0152', 270)), Math.Max(1, RO.HC(YCL.I(box.q/cellSize, '\u03DA', 1009)) - 1), Math.Max(1, RO.HC(Math.Floor(((Yp)box).Y/cellSize)) - 1));
		}

		/// <summary>
		/// True when an area is set but Y found no room for the label in it.
		/// </summary>
		internal bool l()
		{
			return D != null  &&  ccy == null;
		}

		/// <summary>
		/// Passes ccy's squared extents U*U + T*T through the helpers. Without ccy the result is
		/// int.MaxValue, so no other int is larger.
		/// </summary>
		internal int Q()
		{
			if (ccy != null)
			{
				return RO.HC(YbO.Fxl.s(YkR.FDY.h(ccy.U * ccy.U + ccy.T * ccy.T, 276, 263), '\u012D', 369));
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Rejects a point inside any grown obstacle first. After that, every remaining point
		/// passes while the ccz flag is off; with the flag on, the point must lie in ccy unless ccy
		/// is null.
		/// </summary>
		internal bool a(Yb point)
		{
			if (i != null)
			{
				for (Yk node = i.v(); node.h; node.G())
				{
					var box = (Yd)node.U;
					if (r(box, point))
					{
						return false;
					}
				}
			}
			if (!b())
			{
				return true;
			}
			return ccy == null || r(ccy, point);
		}

		/// <summary>
		/// Inclusive containment, with H and da as the origin and q and Y as the extents. For H 2,
		/// da 3, q 4 and Y 1, the point (6, 4) is inside, since 6 - 2 = 4 and 4 - 3 = 1 each reach
		/// their limit exactly.
		/// </summary>
		private static bool r(Yd box, Yb point)
		{
			return point.bt >= box.H && point.bt - box.H <= box.q && point.Y >= box.da && point.Y - box.da <= ((Yp)box).Y;
		}

		/// <summary>
		/// Getter of the ccz flag that a() consults; a(bool) below sets it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return ccz;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			ccz = value;
		}

		public bool ccx;

		public Yd D;
		private Yd ccy;
		private bool ccz;
	}
	/// <summary>
	/// Places groups of nodes relative to nodes already placed, keeping margin as the gap to fixed
	/// nodes and using cdc to build snapping lines.
	/// </summary>
	internal sealed class Ynh
	{
		public Ynh()
		{
			margin = 30.0;
			cdc = new Ynz();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			margin = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return margin;
		}

		/// <summary>
		/// For each group, builds candidate lines against the set placed so far and stores them
		/// under the group. It then passes the difference between the first line's E.i and the
		/// group's first node's Q to Lp.d with the group's nodes. Finally it adds the group to
		/// placed so later groups layer around it. CreateLayerLines adds at least one line on every
		/// path, so lines.H has a line to cast.
		/// </summary>
		public Rx H(RW graph, RY[] groups, RY placedNodes)
		{
			RY placed = new RY(placedNodes);
			Rx result = new Rz();
			for (int index = 0; index < groups.Length; index++)
			{
				RY group = groups[index];
				Yf lines = CreateLayerLines(graph, group, placed);
				result.U(group, lines);
				YE firstLine = (YE)lines.H;
				double offset = firstLine.E.i - graph.Q(group.e());
				Lp.d(graph, group.H(), 0.0, offset);
				placed.x((RE)group);
			}
			return result;
		}

		/// <summary>
		/// With snapToNodes, the lines come from cdc.W inside the region from R and are costed by
		/// anchor offset. Otherwise a single zero-cost horizontal line is returned at the region
		/// anchor's i.
		/// </summary>
		public Ynx F(RW graph, RY group, RY placedNodes, Rb fixedNodes, Rx edgeMap, Yb anchor, bool snapToNodes, YnW area, Rb groupNodes, Rb sizes)
		{
			Rp bounds = graph.yv();
			double minX = bounds.x;
			double maxX = bounds.f;
			RU edges = (RU)edgeMap.yv(group);
			Ynh.Fbl region = R(graph, group, fixedNodes, edges, anchor, area, groupNodes, sizes);
			Ynx result;
			if (snapToNodes)
			{
				result = cdc.W(graph, placedNodes, group, region, anchor, true);
				return result;
			}
			result = new YRV(Yna.Fck.U);
			// The line reaches one graph width past each side: for minX 0 and maxX 100 it runs
			// from -100 to 200.
			result.Add(new Yna.Fck(new Yb(minX - (maxX - minX), region.a().i), new Yb(maxX + (maxX - minX), region.a().i), 0));
			return result;
		}

		/// <summary>
		/// Returns a box three graph widths wide, an anchor at anchor.D and the chosen position. A
		/// group whose first node is in groupNodes is bounded by its hierarchy edges. Any other
		/// group is bounded by limits from its edges to fixed nodes.
		/// </summary>
		public Ynh.Fbl R(RW graph, RY nodes, Rb fixedNodes, RU edges, Yb anchor, YnW area, Rb groupNodes, Rb sizes)
		{
			Rp bounds = graph.yv();
			double minX = bounds.x;
			double maxX = bounds.f;
			double minY = ((Yn)bounds).y;
			double maxY = bounds.J;
			double height = maxY - minY;
			Yn nodeBounds = Lp.F(graph, nodes.H());
			double top = nodeBounds.y;
			if (groupNodes.V(nodes.e()))
			{
				iM hierarchy = new iM(graph);
				RL groupNode = nodes.e();
				RU inEdges = hierarchy.lQ(groupNode);
				RU outEdges = hierarchy.lO(groupNode);
				// A group node with no hierarchy edges falls back to the edges from its own yK and
				// yI.
				if ((inEdges == null || inEdges.C == 0) && (outEdges == null || outEdges.C == 0))
				{
					if (inEdges == null)
					{
						inEdges = new RU();
					}
					if (outEdges == null)
					{
						outEdges = new RU();
					}
					inEdges.x((Yk)groupNode.yK());
					outEdges.x((Yk)groupNode.yI());
				}

				// lower ends as the largest source Q among in-edges that exceeds minY, and upper
				// as the smallest target Q among out-edges below maxY. hasLower and hasUpper
				// record whether any edge moved them.
				double lower = minY;
				bool hasLower = false;
				for (Rq cursor = inEdges.A(); cursor.h; cursor.G())
				{
					Yh edge = cursor.S;
					if (graph.Q(edge.R) > lower)
					{
						lower = graph.Q(edge.R);
						hasLower = true;
					}
				}

				double upper = maxY;
				bool hasUpper = false;
				for (Rq cursor = outEdges.A(); cursor.h; cursor.G())
				{
					Yh edge = cursor.S;
					if (graph.Q(edge.e) < upper)
					{
						upper = graph.Q(edge.e);
						hasUpper = true;
					}
				}

				Yp size = (Yp)sizes.j(groupNode);
				double currentHeight = size.T;
				double available = currentHeight;
				// Only with both bounds does the gap between them become the available height.
				// Otherwise the current height is passed twice.
				if (hasLower && hasUpper)
				{
					available = upper - lower;
				}
				double newHeight = Ybi.FSm.h(currentHeight, available, 831, 845);
				Yp newSize = new Yp(size.U, newHeight);
				sizes.j(groupNode, newSize);
				graph.S(groupNode, newSize);

				// center stays 0.0 when neither bound exists. With only a lower bound, center lies
				// past it by half the new height plus margin plus insets.u: for lower 100, height
				// 40, margin 30 and u 5 it is 155. An upper bound alone mirrors this with
				// insets.J.
				double center = 0.0;
				Yx insetsProvider = graph.yT(UR.b);
				Rn insets = RO.HA(insetsProvider.j(groupNode));
				if (hasLower && hasUpper)
				{
					center = lower + (upper - lower)/2.0;
				}
				else if (hasLower)
				{
					center = lower + newSize.T/2.0 + margin + insets.u;
				}
				else if (hasUpper)
				{
					center = upper - newSize.T/2.0 - margin - insets.J;
				}
				return new Ynh.Fbl(minX - (maxX - minX), center - newHeight/2.0, (maxX - minX)*3.0, newHeight, new Yb(anchor.D, center));
			}

			// Each node's offset is its lW(node).i minus the group's top, and the limits subtract
			// it so they refer to the group's top.
			Rb offsets = graph.fY();
			for (RR cursor = nodes.H(); cursor.h; cursor.G())
			{
				RL node = cursor.d;
				offsets.A(node, graph.lW(node).i - top);
			}

			// One slot per edge. An edge with no fixed end leaves null, and an edge fixed at both
			// ends keeps only the o limit, because the second assignment overwrites the first.
			Ynh.Fcz[] limits = new Ynh.Fcz[edges.C];
			int edgeIndex = 0;
			for (Rq cursor = edges.A(); cursor.h; cursor.G())
			{
				Yh edge = cursor.S;
				if (fixedNodes.V(edge.R))
				{
					// Past the fixed source by half its lT plus margin. The o limit below sits
					// before the fixed target by half its lT, margin and the source's whole lT.
					double limit = graph.Q(edge.R) + graph.lT(edge.R)/2.0 + margin - offsets.A(edge.e);
					limits[edgeIndex] = new Ynh.Fcz(limit, Ynh.Fcz.y);
				}
				if (fixedNodes.V(edge.e))
				{
					double sourceHeight = graph.lT(edge.R);
					double limit = graph.Q(edge.e) - graph.lT(edge.e)/2.0 - margin - sourceHeight - offsets.A(edge.R);
					limits[edgeIndex] = new Ynh.Fcz(limit, Ynh.Fcz.o);
				}
				edgeIndex++;
			}
			graph.kv(offsets);

			// Picks the limit position with the most compatible limits: o limits at or after it
			// and y limits at or before it, itself included. It also keeps the nearest distance on
			// each side, starting from the graph height. Ties keep the earlier candidate: with y
			// at 100 and o at 200 both count 2, so 100 wins with below 0 and above 100. With no
			// limits, position 0 and height on both sides remain.
			int bestCount = 0;
			double bestPosition = 0.0;
			double bestAbove = height;
			double bestBelow = height;
			for (int candidate = 0; candidate < limits.Length; candidate++)
			{
				if (limits[candidate] == null)
				{
					continue;
				}
				double position = limits[candidate].a();
				int count = 0;
				double above = height;
				double below = height;
				for (int other = 0; other < limits.Length; other++)
				{
					if (limits[other] == null)
					{
						continue;
					}
					if (limits[other].a() >= position && limits[other].b() == Ynh.Fcz.o)
					{
						double distance = limits[other].a() - position;
						if (distance < above)
						{
							above = distance;
						}
						count++;
					}
					if (limits[other].a() <= position && limits[other].b() == Ynh.Fcz.y)
					{
						double distance = position - limits[other].a();
						if (distance < below)
						{
							below = distance;
						}
						count++;
					}
				}
				if (count > bestCount)
				{
					bestCount = count;
					bestPosition = position;
					bestBelow = below;
					bestAbove = above;
				}
			}

			// Shifted by half the group's I; the region then runs from bestBelow before this
			// position to bestAbove after it.
			bestPosition += nodeBounds.I/2.0;
			double regionX = minX - (maxX - minX);
			double regionWidth = (maxX - minX)*3.0;
			double regionY = bestPosition - bestBelow;
			double regionHeight = bestBelow + bestAbove;
			Fbl result = new Fbl(regionX, regionY, regionWidth, regionHeight, new Yb(anchor.D, bestPosition));
			return result;
		}

		/// <summary>
		/// upperLayer is the highest layer of a placed predecessor (at least 0), and lowerLayer the
		/// lowest layer of a placed successor (at most the last layer). For layers 0 to 4, a
		/// predecessor at 1 and a successor at 4 give lines at layers 2 and 3. Each line runs from
		/// one yv().H before yv().x to two after it.
		/// </summary>
		private Yf CreateLayerLines(RW graph, RY nodes, RY placedNodes)
		{
			double spacing = graph.yv().H;
			double left = graph.yv().x - spacing;
			double right = graph.yv().x + 2.0*spacing;
			Yf lines = new Yf();
			int upperLayer = 0;
			// AssignLayers returns the index of the last layer, not a count. It rebuilds
			// layerIndices and layerPositions, which InsertLayer then edits.
			int layerCount = AssignLayers(graph, placedNodes);
			int lowerLayer = layerCount;
			int predecessorCount = 0;
			int successorCount = 0;
			for (RR cursor = nodes.H(); cursor.h; cursor.G())
			{
				RL node = cursor.d;
				for (RR predecessors = node.yr(); predecessors.h; predecessors.G())
				{
					RL predecessor = predecessors.d;
					if (placedNodes.Contains(predecessor))
					{
						predecessorCount++;
						int layer = layerIndices.T(predecessor);
						if (layer > upperLayer)
						{
							upperLayer = layer;
						}
					}
				}
				for (RR successors = node.yX(); successors.h; successors.G())
				{
					RL successor = successors.d;
					if (placedNodes.Contains(successor))
					{
						successorCount++;
						int layer = layerIndices.T(successor);
						if (layer < lowerLayer)
						{
							lowerLayer = layer;
						}
					}
				}
			}

			// With a gap of at least one layer between the lowest predecessor layer and the
			// highest successor layer, every layer in that gap is a candidate. When there are only
			// successors, the last candidate is dropped by O(), unless it is the only one.
			if (upperLayer < lowerLayer - 1)
			{
				if (predecessorCount != 0 || successorCount != 0)
				{
					for (int layer = upperLayer + 1; layer < lowerLayer; layer++)
					{
						double position = RO.Q((IConvertible)layerPositions.f(layer));
						lines.Add(new YE(new Yb(left, position), new Yb(right, position)));
					}
					if (predecessorCount == 0 && lowerLayer - upperLayer > 2)
					{
						lines.O();
					}
				}
				else
				{
					double position = RO.Q((IConvertible)layerPositions.f(0));
					lines.Add(new YE(new Yb(left, position), new Yb(right, position)));
				}
			}
			else if (predecessorCount < successorCount)
			{
				// The line goes one layer before the lowest successor. A successor in layer 0
				// first needs a new layer at the start, and that shifts every index by one.
				if (lowerLayer <= 0)
				{
					InsertLayer(placedNodes, true, nodes);
					lowerLayer++;
				}
				double position = RO.Q((IConvertible)layerPositions.f(lowerLayer - 1));
				lines.Add(new YE(new Yb(left, position), new Yb(right, position)));
			}
			else
			{
				// The line goes one layer after the highest predecessor, with a layer appended
				// first when that would run past the last one.
				if (upperLayer >= layerCount)
				{
					InsertLayer(placedNodes, false, nodes);
				}
				double position = RO.Q((IConvertible)layerPositions.f(upperLayer + 1));
				lines.Add(new YE(new Yb(left, position), new Yb(right, position)));
			}
			return lines;
		}

		/// <summary>
		/// Spaces the new layer like its two neighbours, or by defaultLayerDistance when fewer than
		/// two exist. Only the start case renumbers layerIndices, because appending leaves existing
		/// indices valid.
		/// </summary>
		private void InsertLayer(RY placedNodes, bool atStart, RY nodes)
		{
			double distance = defaultLayerDistance;
			if (atStart)
			{
				for (RR cursor = placedNodes.H(); cursor.h; cursor.G())
				{
					RL node = cursor.d;
					layerIndices.T(node, layerIndices.T(node) + 1);
				}
				double first = 0.0;
				if (layerPositions.Count > 0)
				{
					first = RO.Q((IConvertible)layerPositions.f(0));
					if (layerPositions.Count > 1)
					{
						double second = RO.Q((IConvertible)layerPositions.f(1));
						distance = second - first;
					}
				}
				// For positions 100 and 140, the new first position is 60.
				layerPositions.s(0, first - distance);
			}
			else
			{
				double last = 0.0;
				if (layerPositions.Count > 0)
				{
					last = RO.Q((IConvertible)layerPositions.f(layerPositions.Count - 1));
				}
				if (layerPositions.Count > 1)
				{
					double previous = RO.Q((IConvertible)layerPositions.f(layerPositions.Count - 2));
					distance = last - previous;
				}
				layerPositions.Add(last + distance);
			}
		}

		/// <summary>
		/// Sorts placed nodes by range start and sweeps them. A node starting past the current
		/// merged range opens a new layer; otherwise it joins the range and may extend it. Each
		/// layer sits at its merged range's midpoint, so ranges [0, 10], [5, 20] and [25, 30] give
		/// layers at 10 and 27.5 and return 1. The first node's range comes from graph.e and lT
		/// rather than GetRangeStart and GetRangeEnd.
		/// </summary>
		private int AssignLayers(RW graph, RY placedNodes)
		{
			int layer = 0;
			layerIndices = bE.H();
			layerPositions = new Rt();
			RL[] sorted = placedNodes.Q();
			bM.N(sorted, new RangeStartComparer(this, graph));
			if (sorted != null && sorted.Length > 0)
			{
				double start = graph.e(sorted[0]);
				double end = graph.lT(sorted[0]) + start;
				layerIndices.T(sorted[0], 0);
				for (int index = 1; index < sorted.Length; index++)
				{
					RL node = sorted[index];
					double nodeStart = GetRangeStart(graph, node);
					double nodeEnd = GetRangeEnd(graph, node);
					if (nodeStart > end)
					{
						double center = start + (end - start)/2.0;
						layerPositions.s(layer, center);
						layer++;
						start = nodeStart;
						end = nodeEnd;
					}
					else if (nodeEnd > end)
					{
						end = nodeEnd;
					}
					layerIndices.T(node, layer);
				}
				double lastCenter = start + (end - start)/2.0;
				layerPositions.s(layer, lastCenter);
			}
			else
			{
				// With no placed nodes, one position from Yif.P is stored and 0 is returned, so
				// layer 0 still exists.
				layerPositions.s(layer, Yif.P(0, 910, 914));
			}
			return layer;
		}

		/// <summary>
		/// The extent is the scaled box.x plus padding on both sides, passed through the helpers
		/// with minimumExtent and maximumExtent. The range is centred on box.i + box.x/2, so an
		/// extent of box.x gives exactly box.i to box.i + box.x.
		/// </summary>
		protected double GetRangeStart(RW graph, RL node)
		{
			LU box = graph.yG(node);
			double extent = Ybi.FSm.h(minimumExtent, Eq.U(maximumExtent, padding*2.0 + box.x*scale, 561, '\u0237'), 859, 809);
			return box.i + 0.5*(box.x - extent);
		}

		protected double GetRangeEnd(RW graph, RL node)
		{
			LU box = graph.yG(node);
			double extent = Ybi.FSm.h(minimumExtent, Eq.U(maximumExtent, padding*2.0 + box.x*scale, 718, '\u02C8'), 840, 826);
			return box.i + 0.5*(box.x + extent);
		}

		/// <summary>
		/// Same computation on the cross axis, with D and G in place of i and x.
		/// </summary>
		protected double GetCrossRangeStart(RW graph, RL node)
		{
			LU box = graph.yG(node);
			double extent = Ybi.FSm.h(minimumExtent, Eq.U(maximumExtent, padding*2.0 + box.G*scale, 875, '\u036D'), 253, 143);
			return box.D + 0.5*(box.G - extent);
		}

		protected double GetCrossRangeEnd(RW graph, RL node)
		{
			LU box = graph.yG(node);
			double extent = Ybi.FSm.h(minimumExtent, Eq.U(maximumExtent, padding*2.0 + box.G*scale, 340, '\u0152'), 264, 378);
			return box.D + 0.5*(box.G + extent);
		}

		/// <summary>
		/// Orders nodes by their GetRangeStart values through YM.F, as the sweep in AssignLayers
		/// needs.
		/// </summary>
		private sealed class RangeStartComparer : IComparer
		{
			private readonly RW graph;
			private readonly Ynh owner;

			public RangeStartComparer(Ynh owner, RW graph)
			{
				this.owner = owner;
				this.graph = graph;
			}

			public int Compare(object first, object second)
			{
				return YM.F(owner.GetRangeStart(graph, (RL)first), owner.GetRangeStart(graph, (RL)second));
			}
		}

		/// <summary>
		/// A limit position with a kind; R uses y for bounds from a fixed source and o for bounds
		/// from a fixed target.
		/// </summary>
		internal sealed class Fcz
		{
			internal Fcz(double c, sbyte d)
			{
				kind = d;
				value = c;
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

			public static sbyte y = 0;

			public static sbyte o = 1;

			public static sbyte N = 2;

			public static sbyte s = 3;

			private double value;
			private sbyte kind;
		}

		/// <summary>
		/// A region box that carries an anchor point. a(Yd) builds a box from this one and another
		/// through Yn.RG.n and keeps this anchor.
		/// </summary>
		public sealed class Fbl : Yd
		{

			public Fbl(double c, double d, double f, double h, Yb i) : base(c, d, f, h)
			{
				anchor = i;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Yb a()
			{
				return anchor;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(Yb newAnchor)
			{
				anchor = newAnchor;
			}

			public Fbl a(Yd c)
			{
				var rg = new Yn.RG(a_, y, U, T);
				var rg2 = new Yn.RG(c.a_, c.y, c.U, c.T);
				Yn yn = rg.n(rg2);
				return new Fbl(yn.C, yn.X, yn.H, yn.I, a());
			}

			private Yb anchor;
		}

		/// <summary>
		/// Parameters of the range extent used by GetRangeStart and its siblings.
		/// </summary>
		private double minimumExtent;

		private double scale = 1.0;
		private double padding;
		private double maximumExtent = double.MaxValue;
		private Rb layerIndices;
		private Rt layerPositions;

		private double margin;

		internal Ynz cdc;
		private static double defaultLayerDistance = 30.0;
	}

	/// <summary>
	/// Produces costed lines that align a group with nodes already placed.
	/// </summary>
	internal sealed class Ynz
	{

		public Ynx W(RW graph, RY placedNodes, RY group, Ynh.Fbl region, Yb anchor, bool useAnchorOffset)
		{
			Ynx lines = new YRV(Yna.Fck.U);
			Yn groupBounds = Lp.F(graph, group.H());
			Yn placedBounds = Lp.F(graph, placedNodes.H());
			bU verticalOffsets = new bU();
			bU horizontalOffsets = new bU();
			double left = placedBounds.x - graph.a*groupBounds.H;
			double right = placedBounds.f + graph.a*groupBounds.H;
			double top = placedBounds.y - graph.a*groupBounds.I;
			double bottom = placedBounds.J + graph.a*groupBounds.I;
			bool found = false;
			for (RR groupCursor = group.H(); groupCursor.h; groupCursor.G())
			{
				RL groupNode = groupCursor.d;
				for (RR placedCursor = placedNodes.H(); placedCursor.h; placedCursor.G())
				{
					RL placedNode = placedCursor.d;
					double verticalOffset = graph.Q(placedNode) - graph.Q(groupNode);
					// A horizontal line is made only when verticalOffsets.Add returns true and its
					// y falls inside the region, inclusive. Its cost comes from Yb.e of the node's
					// Y and the anchor, or, with useAnchorOffset, from RV.C of the node's Q minus
					// anchor.i.
					if (verticalOffsets.Add(verticalOffset))
					{
						double lineY = groupBounds.i + verticalOffset;
						if (lineY >= region.y && lineY <= region.y + region.T)
						{
							int cost;
							if (!useAnchorOffset)
							{
								cost = RO.HC(Yb.e(graph.Y(placedNode), anchor));
							}
							else
							{
								cost = RO.HC(RV.C(graph.Q(placedNode) - anchor.i, '\u03A0', 908));
							}
							found = true;
							lines.Add(new Yna.Fck(new Yb(left, lineY), new Yb(right, lineY), cost));
						}
					}
					// Vertical lines follow the same rule on l offsets and the region's a_ to a_ +
					// U range, always costed through Yb.e.
					double horizontalOffset = graph.l(placedNode) - graph.l(groupNode);
					if (horizontalOffsets.Add(horizontalOffset))
					{
						double lineX = groupBounds.k + horizontalOffset;
						if (lineX >= region.a_ && lineX <= region.a_ + region.U)
						{
							int cost = RO.HC(Yb.e(graph.Y(placedNode), anchor));
							lines.Add(new Yna.Fck(new Yb(lineX, top), new Yb(lineX, bottom), cost));
						}
					}
				}
			}
			// found tracks only horizontal lines. So with useAnchorOffset, a line at the region
			// anchor is added when no horizontal line fell inside the region, even if vertical
			// lines exist.
			if (!found && useAnchorOffset)
			{
				double lineY = region.a().i;
				int cost = RO.HC(RV.C(lineY - anchor.i, '\u0366', 842));
				lines.Add(new Yna.Fck(new Yb(left, lineY), new Yb(right, lineY), cost));
			}
			return lines;
		}
	}
}
