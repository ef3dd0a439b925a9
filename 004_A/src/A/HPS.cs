/*
 * Moves each subtree of a tree-shaped graph along the edge to its parent, and keeps a move only
 * when it creates no overlap beyond those present at the start. TK computes depth, subtree area
 * and an angular child order into node maps, then sorts the nodes with PlacementOrder. It builds
 * Obstacle items for nodes, label boxes, edges and multi-edge segments, and a collecting
 * ConflictDetector fills the shared conflicts set from them. Each non-root node then gets
 * PlaceSubtree, which bisects the parent edge, re-measures the moved items in HasConflicts and
 * undoes rejected steps from a saved position map. The Obstacle moved flag and shape carry state
 * from one placement to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace A
{
	internal class HPS:NO
	{
		public const sbyte aca = 0;
		public const sbyte acb = 1;

		/// <summary>
		/// Bisection in PlaceSubtree stops once the remaining range is 10 or shorter, so each move
		/// is settled to within that length.
		/// </summary>
		private const double MinRangeLength = 10.0;
		/// <summary>
		/// PlacementOrder treats two subtree areas as different only when they differ by more than
		/// 100; 250 against 400 differ, while 250 against 300 fall through to the child order.
		/// </summary>
		private const double AreaTolerance = 100.0;

		/// <summary>
		/// Kind tags stored in Obstacle.kind; Obstacle.Z, T and F test for these three values.
		/// </summary>
		private const sbyte NodeItem = 0;
		private const sbyte EdgeItem = 1;
		private const sbyte LabelItem = 2;

		/// <summary>
		/// Set at the start of TK and read by every helper. The three OBE maps come from g.RE with
		/// the keys I, Z and Q and may be null, which the accessors below treat as no label boxes,
		/// no multi-edges and box shape.
		/// </summary>
		private FZE graph;
		/// <summary>
		/// Pairs of obstacles that already conflict before any move; ConflictDetector in collecting
		/// mode clears and fills it, and in checking mode it ignores pairs found here.
		/// </summary>
		private VAC conflicts;
		private OBE nodeShapes;
		private OBE nodeLabelBoxes;
		private OBE multiEdges;

		/// <summary>
		/// Indexes into the two-element group array of Classify; movableIndex defaults to 0 and
		/// fixedIndex to 1, so the two groups occupy separate slots.
		/// </summary>
		private sbyte movableIndex;

		/// <summary>
		/// radius is the shortest edge length IsPlacementValid accepts; distance is the clearance
		/// added around moving node boxes and sweep bounds; minDistance is the extra gap
		/// NodeHitsSegment demands between a node and a segment.
		/// </summary>
		private int radius = 10;
		private int distance = 10;
		private int minDistance = 1;

		private sbyte fixedIndex = 1;

		public static readonly string I = "NODE_SHAPE_DP";
		public static readonly string Z = "NODE_TO_LABEL_BOXES";
		public static readonly string Q = "EDGE_TO_MULTI_EDGES";

		/// <summary>
		/// Reads and writes the minimum edge length; the setter has no check, so a zero or negative
		/// value lets any edge length pass.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int T()
		{
			return radius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(int value)
		{
			radius = value;
		}

		/// <summary>
		/// Reads and writes the clearance margin; TK raises values below 1 to 1 before use.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int P()
		{
			return distance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(int value)
		{
			distance = value;
		}

		/// <summary>
		/// Label box offsets for a node, or null when the graph had no map under Z.
		/// </summary>
		private MBE GetLabelBoxes(KSE node)
		{
			return nodeLabelBoxes == null?null:(MBE) nodeLabelBoxes.Q(node);
		}

		private MBE GetMultiEdges(ABE edge)
		{
			return multiEdges == null?null:(MBE) multiEdges.Q(edge);
		}

		/// <summary>
		/// Shape code 0, or no shape map at all, means box; code 1 means round.
		/// </summary>
		private bool IsBoxShaped(KSE node)
		{
			return nodeShapes == null || nodeShapes.J(node) == 0;
		}

		private bool IsRoundShaped(KSE node)
		{
			return nodeShapes != null && nodeShapes.J(node) == 1;
		}

		/// <summary>
		/// Runs the whole placement. The order matters: item shapes and the conflicts set are built
		/// from positions before any move, and the sort needs depth, area and child order computed
		/// first.
		/// </summary>
		public override void TK(FZE g)
		{
			conflicts = new VAC();
			graph = g;
			nodeShapes = g.RE(I);
			nodeLabelBoxes = g.RE(Z);
			multiEdges = g.RE(Q);
			// Keeps both margins at 1 or more, so a zero or negative setting still leaves
			// clearance.
			distance = System.Math.Max(1, distance);
			minDistance = System.Math.Max(1, minDistance);
			// The root comes from PCE.Q; the edges PCE.M returns for it are passed to g.UE only
			// after all subtrees are placed.
			KSE root = L();
			UBE hiddenEdges = PCE.M((zaldaNia.jalsaTro.Algorithms.Graph) g, root);
			YBE cursor = hiddenEdges.DS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				EJE.U(g.JC(edge));
				cursor.G();
			}

			// Sorted deepest first; within a depth, clearly smaller subtrees come first, then
			// lower round numbers from AssignChildOrder.
			VSE nodes = new VSE(g.IS());
			IEE depthMap = g.XS();
			L(root, depthMap);
			IEE areaMap = g.XS();
			this.P(root, areaMap);
			IEE orderMap = g.XS();
			AssignChildOrder(orderMap);
			nodes.XE((System.Collections.IComparer) new PlacementOrder(depthMap, areaMap, orderMap));

			// Building the items also records the initial conflicts, so it must precede every
			// PlaceSubtree call.
			MBE items = CreateItems();
			// Holds saved centers for undoing rejected bisection steps; shared by all PlaceSubtree
			// calls.
			IEE positionMap = g.XS();

			REE nodeCursor = nodes.OS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				// The root has no parent edge to slide along, so it is never moved.
				if ((object) node == (object) root)
				{
					nodeCursor.G();
					continue;
				}
				// ParentEdge prints a warning when a node has several in-edges and uses the first
				// one.
				ABE parentEdge = ParentEdge(node);
				PlaceSubtree(parentEdge, positionMap, items);
				nodeCursor.G();
			}

			YBE hiddenCursor = hiddenEdges.DS();
			while (hiddenCursor.O)
			{
				ABE edge = hiddenCursor.PE;
				g.UE(edge);
				EJE.U(g.JC(edge));
				hiddenCursor.G();
			}

			// Each map obtained from g.XS in this method is handed back to g.EC here.
			g.EC(positionMap);
			g.EC(orderMap);
			g.EC(depthMap);
			g.EC(areaMap);
		}

		/// <summary>
		/// Writes a round number into orderMap for the children of nodes whose VE exceeds 4.
		/// Out-edges are sorted by AngleComparer, starting from the direction to the parent, or
		/// from π when FE is 0. Repeated passes then take every other remaining child and tag it
		/// with the current round. Later rounds get higher numbers, so PlacementOrder places those
		/// children later. Children of other nodes are not written here.
		/// </summary>
		private void AssignChildOrder(IEE orderMap)
		{
			REE cursor = graph.IS();
			while (cursor.O)
			{
				KSE node = cursor.RE;
				if (node.VE > 4)
				{
					RY center = graph.WC(node);
					// node.IE.O serves as the parent whose center fixes the start angle.
					RY parentCenter = node.FE > 0 ? graph.WC(node.IE.O) : null;
					double startAngle = parentCenter == null ? System.Math.PI : HPS.Angle(center, parentCenter);

					System.Collections.IComparer comparer = new AngleComparer(this, center, startAngle);
					UBE outEdges = new UBE(node.JE());
					outEdges.XE(comparer);
					VSE children = new VSE();

					YBE edgeCursor = outEdges.DS();
					while (edgeCursor.O)
					{
						children.M((object) edgeCursor.PE.G);
						edgeCursor.G();
					}

					int round = 1;
					// The loop ends only when children becomes empty, so it relies on children.DE
					// taking each marked child out of the list.
					while (!children.G)
					{
						bool take = true;
						REE childCursor = children.OS();
						while (childCursor.O)
						{
							if (take)
							{
								orderMap.G(children.DE(childCursor), round);
							}
							take = !take;
							childCursor.G();
						}
						round++;
					}
				}

				cursor.G();
			}
		}

		/// <summary>
		/// Direction from one point to another in radians between -π and π, from Atan2 of the
		/// coordinate differences; from (0,0) to (0,5) it gives π/2.
		/// </summary>
		private static double Angle(RY from, RY to)
		{
			double dx = to.S - from.S;
			double dy = to.P - from.P;
			return System.Math.Atan2(dy, dx);
		}

		private RY Midpoint(CY segment)
		{
			return RY.Z(segment.W, segment.BE);
		}

		/// <summary>
		/// Slides the subtree under edge.G along the vector from ON(edge) to YN(edge) by bisection.
		/// Each step saves the centers, moves the subtree by half the remaining range and checks
		/// the result. A rejected step is undone and the range becomes its first half; an accepted
		/// step stays and the range becomes its second half. For a range of 80: +40 is accepted,
		/// +20 is rejected and undone, and +10 is accepted, leaving a total offset of 50 when the
		/// range has shrunk to 10.
		/// </summary>
		private void PlaceSubtree(ABE edge, IEE positionMap, MBE items)
		{
			KSE child = edge.G;
			// Membership flags sized by the graph's node count; items of nodes marked here count
			// as moving.
			IEE inSubtree = TJC.S(new bool[graph.BS]);
			VSE subtree = Subtree(child);
			REE cursor = subtree.OS();
			while (cursor.O)
			{
				inSubtree.U(cursor.RE, true);
				cursor.G();
			}

			CY range = new CY(graph.ON(edge), graph.YN(edge));
			// Bounds and groups are computed once, from positions before the first step. The sweep
			// bounds already cover the full move plus the margin, so items outside them cannot be
			// reached.
			AY bounds = SweepBounds(range, subtree, distance);
			MBE[] groups = Classify(inSubtree, bounds, items);

			while (range.PE() > MinRangeLength)
			{
				SavePositions(subtree.OS(), positionMap);
				RY start = range.W;
				RY middle = Midpoint(range);
				// The shift runs from the range start to its midpoint, so it is relative to the
				// current positions; range holds fixed coordinates and does not follow the moved
				// edge.
				EJE.NE(graph, subtree.OS(), middle.T - start.T, middle.R - start.R);
				if (!IsPlacementValid(edge, groups))
				{
					// On a rejected step the subtree returns to the saved centers, and only the
					// shorter first half is tried next.
					range = new CY(range.W, Midpoint(range));
					RestorePositions(subtree.OS(), positionMap);
				}
				else
				{
					range = new CY(Midpoint(range), range.BE);
				}
			}
		}

		/// <summary>
		/// Splits items into a movable group and a fixed group, and drops any item whose bounding
		/// box fails AY.LE against the sweep bounds. Moving items go into both groups, so the
		/// checks see them against each other as well as against fixed items. Shapes of moving
		/// items, and of items still flagged moved from an earlier subtree, are rebuilt here from
		/// the current node centers.
		/// </summary>
		private MBE[] Classify(IEE inSubtree, AY bounds, MBE items)
		{
			MBE[] groups = new MBE[2];
			groups[movableIndex] = new MBE();
			groups[fixedIndex] = new MBE();

			JU cursor = items.JE();
			while (cursor.O)
			{
				Obstacle item = (Obstacle) cursor.SE;

				if (item.Z())
				{
					KSE node = (KSE) item.K();
					bool moving = inSubtree.M(node);
					if (moving)
					{
						AY box = graph.PN(node);
						// A moving node's shape is its box grown by distance on all sides, while
						// originalBox keeps the plain box for the label and overlap tests.
						AY enlarged = HPS.Enlarge(box, distance);
						item.S((EY) enlarged);
						item.S(box);
						item.S(moving);
						if (AY.LE(enlarged, bounds))
						{
							groups[movableIndex].M((object) item);
							groups[fixedIndex].M((object) item);
						}
					}
					else if (!item.Q())
					{
						if (AY.LE(item.U, bounds))
						{
							groups[fixedIndex].M((object) item);
						}
					}
					else
					{
						// The node was moved with an earlier subtree: its enlarged shape is
						// replaced by the plain current box and the moved flag is cleared.
						AY box = graph.PN(node);
						item.S((EY) box);
						item.S(box);
						item.S(false);
						if (AY.LE(box, bounds))
						{
							groups[fixedIndex].M((object) item);
						}
					}
				}
				else if (item.F())
				{
					bool moving = inSubtree.M(item.K());
					if (moving || item.Q())
					{
						KSE node = (KSE) item.K();
						RY center = graph.WC(node);
						// For label items, originalBox holds the offset from the node center set
						// in CreateItems, so the absolute box is the center plus that offset.
						AY offset = item.P();
						AY box = new AY(center.T + offset.KS, center.R + offset.FS, offset.HE, offset.UE);
						item.S((EY) box);
						item.S(moving);
						if (AY.LE(box, bounds))
						{
							if (moving)
							{
								groups[movableIndex].M((object) item);
							}
							groups[fixedIndex].M((object) item);
						}
					}
					else if (AY.LE(item.U, bounds))
					{
						groups[fixedIndex].M((object) item);
					}
				}
				else
				{
					ABE edge = (ABE) item.K();
					// An edge counts as moving when either endpoint is in the subtree, since its
					// segment changes with that end.
					bool moving = inSubtree.M(edge.O) || inSubtree.M(edge.G);
					if (moving || item.Q())
					{
						// Multi-edge items rebuild their offset segment; plain edges use the line
						// between the two endpoints.
						CY segment = item.R() ? item.L().GetSegment(graph) : Segment(edge);
						item.S((EY) segment);
						item.S(moving);
						if (AY.LE(segment.U, bounds))
						{
							if (moving)
							{
								groups[movableIndex].M((object) item);
							}
							groups[fixedIndex].M((object) item);
						}
					}
					else if (AY.LE(item.U, bounds))
					{
						groups[fixedIndex].M((object) item);
					}
				}

				cursor.G();
			}

			return groups;
		}

		/// <summary>
		/// Box covering every node box at every point of the move along range, grown by margin. The
		/// move vector extends each box on the side it moves toward; a box at x 0 with width 10 and
		/// dx of -30 spans x from -30 to 10 before the margin is added.
		/// </summary>
		private AY SweepBounds(CY range, VSE nodes, double margin)
		{
			double dx = range.BE.T - range.W.T;
			double dy = range.BE.R - range.W.R;

			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;

			REE cursor = nodes.OS();
			while (cursor.O)
			{
				KSE node = cursor.RE;
				FQE box = graph.JC(node);

				if (dx > 0.0)
				{
					minX = System.Math.Min(minX, box.R);
					maxX = System.Math.Max(maxX, box.R + box.F + dx);
				}
				else
				{
					minX = System.Math.Min(minX, box.R + dx);
					maxX = System.Math.Max(maxX, box.R + box.F);
				}

				if (dy > 0.0)
				{
					minY = System.Math.Min(minY, box.K);
					maxY = System.Math.Max(maxY, box.K + box.V + dy);
				}
				else
				{
					minY = System.Math.Min(minY, box.K + dy);
					maxY = System.Math.Max(maxY, box.K + box.V);
				}

				cursor.G();
			}

			return new AY(minX - margin, minY - margin, maxX - minX + 2.0 * margin, maxY - minY + 2.0 * margin);
		}

		/// <summary>
		/// Bounding box of the node boxes and their label boxes from the cursor, grown by margin;
		/// an exhausted cursor gives a box with width and height of -1. The cursor is used up.
		/// </summary>
		private AY SubtreeBounds(FZE g, REE nodes, double margin)
		{
			if (nodes.O)
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;

				while (nodes.O)
				{
					KSE node = nodes.RE;
					FQE box = g.JC(node);
					minX = System.Math.Min(minX, box.R);
					minY = System.Math.Min(minY, box.K);
					maxX = System.Math.Max(maxX, box.R + box.F);
					maxY = System.Math.Max(maxY, box.K + box.V);

					MBE labelBoxes = GetLabelBoxes(node);
					if (labelBoxes != null && !labelBoxes.G)
					{
						// Label box offsets are relative to the node center, as in CreateItems.
						RY center = graph.WC(node);
						JU cursor = labelBoxes.JE();
						while (cursor.O)
						{
							AY offset = (AY) cursor.SE;
							minX = System.Math.Min(minX, center.T + offset.KS);
							minY = System.Math.Min(minY, center.R + offset.FS);
							maxX = System.Math.Max(maxX, center.T + offset.KS + offset.HE);
							maxY = System.Math.Max(maxY, center.R + offset.FS + offset.UE);
							cursor.G();
						}
					}

					nodes.G();
				}

				return new AY(minX - margin, minY - margin, maxX - minX + 2.0 * margin, maxY - minY + 2.0 * margin);
			}

			return new AY(0.0, 0.0, - 1.0, - 1.0);
		}

		/// <summary>
		/// Walks the cursor to its end, which is why PlaceSubtree passes a fresh cursor on every
		/// call.
		/// </summary>
		private void SavePositions(REE nodes, IEE positionMap)
		{
			while (nodes.O)
			{
				KSE node = nodes.RE;
				positionMap.H(node, graph.WC(node));
				nodes.G();
			}
		}

		/// <summary>
		/// Moves every node back to the center stored for it by the last SavePositions call, which
		/// covered the same subtree.
		/// </summary>
		private void RestorePositions(REE nodes, IEE positionMap)
		{
			while (nodes.O)
			{
				KSE node = nodes.RE;
				graph.LN(node, (RY) positionMap.Q(node));
				nodes.G();
			}
		}

		/// <summary>
		/// Half the larger node dimension from SN and CN, used as a round node's radius; a 20 by 30
		/// node gives 15.
		/// </summary>
		private double Radius(KSE node)
		{
			return System.Math.Max(graph.SN(node), graph.CN(node))* 0.5;
		}

		/// <summary>
		/// Returns 0 when both ends are in the subtree, 2 when exactly one is, and 1 when neither
		/// is.
		/// </summary>
		private sbyte EdgeKind(ABE edge, IEE inSubtree)
		{
			if (inSubtree.M(edge.O) && inSubtree.M(edge.G))
			{
				return 0;
			}
			if (inSubtree.M(edge.O) || inSubtree.M(edge.G))
			{
				return 2;
			}
			return 1;
		}

		/// <summary>
		/// Rejects a step when the edge, or any of its multi-edge segments, has become shorter than
		/// radius. Only then does it run the more costly conflict check.
		/// </summary>
		private bool IsPlacementValid(ABE edge, MBE[] groups)
		{
			double length = RY.F(graph.YN(edge), graph.ON(edge));
			if (length < radius)
			{
				return false;
			}

			MBE segments = GetMultiEdges(edge);
			if (segments != null)
			{
				JU cursor = segments.JE();
				while (cursor.O)
				{
					MultiEdgeSegment segment = (MultiEdgeSegment) cursor.SE;
					length = segment.GetSegment(graph).PE();
					if (length < radius)
					{
						return false;
					}
					cursor.G();
				}
			}

			return !HasConflicts(groups, edge);
		}

		/// <summary>
		/// Points where line meets the four sides of box, plus any corner lying on line; null when
		/// there are none.
		/// </summary>
		private static RY[] Intersections(AY box, CY line)
		{
			// a is RS; b adds the height UE to its second coordinate; c adds the width HE to b's
			// first; d pairs c's first coordinate with a's second. So a-b, d-c, a-d and b-c are
			// the four sides.
			RY a = box.RS;
			RY b = new RY(a.S, a.P + box.UE);
			RY c = new RY(b.S + box.HE, b.P);
			RY d = new RY(c.S, a.P);

			MBE points = new MBE();

			RY hit = CY.BC(new CY(a, b), line);
			if (hit != null)
			{
				points.M((object) hit);
			}
			hit = CY.BC(new CY(d, c), line);
			if (hit != null)
			{
				points.M((object) hit);
			}
			hit = CY.BC(new CY(a, d), line);
			if (hit != null)
			{
				points.M((object) hit);
			}
			hit = CY.BC(new CY(b, c), line);
			if (hit != null)
			{
				points.M((object) hit);
			}

			if (line.LE(a))
			{
				points.M((object) a);
			}
			if (line.LE(d))
			{
				points.M((object) d);
			}
			if (line.LE(b))
			{
				points.M((object) b);
			}
			if (line.LE(c))
			{
				points.M((object) c);
			}

			if (points.G)
			{
				return null;
			}

			RY[] result = new RY[points.Count];
			int index = 0;
			JU cursor = points.JE();
			while (cursor.O)
			{
				result[index++] = (RY) cursor.SE;
				cursor.G();
			}

			return result;
		}

		/// <summary>
		/// Zero when AY.LE holds for the two boxes. Otherwise it is the gap along the line between
		/// the two centers, from the first border point found on the first box to the first found
		/// on the second.
		/// </summary>
		private static double Distance(AY first, AY second)
		{
			if (AY.LE(first, second))
			{
				return 0.0;
			}

			RY firstCenter = new RY(first.KS + first.HE*0.5, first.FS + first.UE*0.5);
			RY secondCenter = new RY(second.KS + second.HE*0.5, second.FS + second.UE*0.5);

			CY line = new CY(firstCenter, secondCenter);

			RY firstBorder = HPS.Intersections(first, line)[0];
			RY secondBorder = HPS.Intersections(second, line)[0];

			return RY.F(firstBorder, secondBorder);
		}

		/// <summary>
		/// Zero for a point that box.TE reports as inside; otherwise the smallest distance to any
		/// of the four sides.
		/// </summary>
		private static double Distance(AY box, RY point)
		{
			if (box.TE(point))
			{
				return 0.0;
			}

			RY a = box.RS;
			RY b = new RY(a.S, a.P + box.UE);
			RY c = new RY(b.S + box.HE, b.P);
			RY d = new RY(c.S, a.P);

			CY side = new CY(a, b);
			double result = HPS.Distance(side, point);

			side = new CY(d, c);
			result = System.Math.Min(result, HPS.Distance(side, point));

			side = new CY(a, d);
			result = System.Math.Min(result, HPS.Distance(side, point));

			side = new CY(b, c);
			result = System.Math.Min(result, HPS.Distance(side, point));

			return result;
		}

		/// <summary>
		/// Overlap test for two node items on their current shapes, run after the bounding box
		/// test. Two box nodes count as overlapping outright, and two round nodes compare center
		/// distance with the sum of their radii. A mixed pair treats the box as a circle whose
		/// radius is half its diagonal; a 6 by 8 box gets radius 5. Shapes of moving nodes are
		/// enlarged by distance, so this also enforces that clearance.
		/// </summary>
		internal bool NodesOverlap(Obstacle first, Obstacle second)
		{
			KSE a = (KSE) first.K();
			KSE b = (KSE) second.K();

			if (!AY.LE(first.U, second.U))
			{
				return false;
			}

			if (IsBoxShaped(a) && IsBoxShaped(b))
			{
				return true;
			}

			if (IsRoundShaped(a) && IsRoundShaped(b))
			{
				double firstRadius = System.Math.Max(first.U.HE, first.U.UE)*0.5;
				double secondRadius = System.Math.Max(second.U.HE, second.U.UE)*0.5;
				return RY.F(graph.WC(a), graph.WC(b)) - firstRadius - secondRadius < 0.0;
			}

			Obstacle boxItem = IsBoxShaped(a) ? first : second;
			Obstacle roundItem = IsRoundShaped(a) ? first : second;

			double width = boxItem.U.HE;
			double height = boxItem.U.UE;
			double boxRadius = System.Math.Sqrt(height*height + width*width)*0.5;

			double roundRadius = System.Math.Max(roundItem.U.HE, roundItem.U.UE)*0.5;
			return RY.F(graph.WC(a), graph.WC(b)) - roundRadius - boxRadius < 0.0;
		}

		/// <summary>
		/// True when the segment passes closer to the node center than the node's radius plus
		/// minDistance. Round nodes use Radius; other nodes use the distance from the center to the
		/// point EN returns. A failed bounding box test against the segment's box returns false
		/// first.
		/// </summary>
		internal bool NodeHitsSegment(KSE node, CY segment)
		{
			double gap;
			if (!(AY.LE(graph.PN(node), segment.U)))
			{
				return false;
			}

			if (IsRoundShaped(node))
			{
				gap = HPS.Distance(segment, graph.WC(node)) - Radius(node) - minDistance;
			}
			else
			{
				double cornerRadius = RY.F(graph.WC(node), graph.EN(node));
				gap = HPS.Distance(segment, graph.WC(node)) - cornerRadius - minDistance;
			}

			return gap < 0.0;
		}

		/// <summary>
		/// Grows a box by margin on every side: (10, 10, 20, 30) with margin 10 becomes (0, 0, 40,
		/// 50).
		/// </summary>
		private static AY Enlarge(AY box, double margin)
		{
			RY corner = box.RS;
			return new AY(corner.T - margin, corner.R - margin, box.HE + 2.0*margin, box.UE + 2.0*margin);
		}

		/// <summary>
		/// True when two nodes are more than distance apart, using circle tests for round and mixed
		/// pairs and an enlarged-box test for box pairs.
		/// </summary>
		private bool AreSeparated(KSE first, KSE second)
		{
			if (IsRoundShaped(first) && IsRoundShaped(second))
			{
				double gap = RY.F(graph.WC(first), graph.WC(second)) - Radius(first) - Radius(second);
				return gap > distance;
			}

			if (IsBoxShaped(first) && IsBoxShaped(second))
			{
				AY enlarged = HPS.Enlarge(graph.PN(first), distance);
				return !AY.LE(enlarged, graph.PN(second));
			}

			KSE boxNode = IsBoxShaped(first) ? first : second;
			KSE roundNode = IsRoundShaped(first) ? first : second;

			double boxRadius = RY.F(graph.WC(boxNode), graph.EN(boxNode));
			double distanceLeft = RY.F(graph.WC(first), graph.WC(second)) - boxRadius - Radius(roundNode);
			return distanceLeft > distance;
		}

		/// <summary>
		/// Gap between two nodes chosen by their shapes, clamped at 0 so that overlapping nodes
		/// report 0.
		/// </summary>
		private double Distance(KSE first, KSE second)
		{
			double result = 0.0;
			if (IsRoundShaped(first) && IsRoundShaped(second))
			{
				result = RY.F(graph.WC(first), graph.WC(second)) - Radius(first) - Radius(second);
			}
			else
			{
				if (IsBoxShaped(first) && IsBoxShaped(second))
				{
					result = HPS.Distance(graph.PN(first), graph.PN(second));
				}
				else
				{
					KSE boxNode = IsBoxShaped(first) ? first : second;
					KSE roundNode = IsRoundShaped(first) ? first : second;
					result = HPS.Distance(graph.PN(boxNode), graph.WC(roundNode)) - Radius(roundNode);
				}
			}

			return System.Math.Max(0.0, result);
		}

		/// <summary>
		/// Zero when the segments cross; otherwise the smallest distance from an endpoint of one
		/// segment to the other segment.
		/// </summary>
		private static double Distance(CY first, CY second)
		{
			if (CY.BC(first, second) != null)
			{
				return 0.0;
			}
			double result = HPS.Distance(first, second.W);
			result = System.Math.Min(result, HPS.Distance(first, second.BE));
			result = System.Math.Min(result, HPS.Distance(second, first.W));
			result = System.Math.Min(result, HPS.Distance(second, first.BE));
			return result;
		}

		/// <summary>
		/// Zero when segment.LE holds for the box; otherwise the smallest distance from the segment
		/// to any side.
		/// </summary>
		private static double Distance(AY box, CY segment)
		{
			if (segment.LE(box))
			{
				return 0.0;
			}

			RY a = box.RS;
			RY b = new RY(a.S, a.P + box.UE);
			RY c = new RY(b.S + box.HE, b.P);
			RY d = new RY(c.S, a.P);

			CY left = new CY(a, b);
			CY right = new CY(d, c);
			CY top = new CY(a, d);
			CY bottom = new CY(b, c);

			double result = HPS.Distance(segment, left);
			result = System.Math.Min(result, HPS.Distance(segment, right));
			result = System.Math.Min(result, HPS.Distance(segment, top));
			result = System.Math.Min(result, HPS.Distance(segment, bottom));

			return result;
		}

		/// <summary>
		/// Gap between a node and the straight segment of edge, clamped at 0; multi-edge offsets
		/// play no part.
		/// </summary>
		private double Distance(KSE node, ABE edge)
		{
			double result = 0.0;
			CY segment = Segment(edge);
			if (IsRoundShaped(node))
			{
				result = HPS.Distance(segment, graph.WC(node)) - Radius(node);
			}
			else
			{
				result = HPS.Distance(graph.PN(node), segment);
			}
			return System.Math.Max(0.0, result);
		}

		/// <summary>
		/// Uses the node item's originalBox, which is the plain box, not the shape that may be
		/// enlarged. Box nodes overlap a label as soon as the boxes pass AY.LE. Round nodes compare
		/// center distance with the node radius plus half the label's diagonal.
		/// </summary>
		internal bool NodeHitsLabel(Obstacle nodeItem, Obstacle labelItem)
		{
			KSE node = (KSE) nodeItem.K();

			AY labelBox = labelItem.U;
			if (!AY.LE(nodeItem.P(), labelBox))
			{
				return false;
			}

			if (IsBoxShaped(node))
			{
				return true;
			}
			double labelRadius = System.Math.Sqrt(labelBox.UE*labelBox.UE + labelBox.HE*labelBox.HE)*0.5;

			double nodeRadius = System.Math.Max(nodeItem.P().HE, nodeItem.P().UE)*0.5;

			RY labelCenter = new RY(labelBox.KS + labelBox.HE*0.5, labelBox.FS + labelBox.UE*0.5);
			return RY.F(graph.WC(node), labelCenter) - nodeRadius - labelRadius < 0.0;
		}

		/// <summary>
		/// Exactly one of the two items has its moved flag set; in checking mode the detector skips
		/// node, edge and label-edge pairs that fail this.
		/// </summary>
		internal bool ExactlyOneMoved(Obstacle first, Obstacle second)
		{
			int count = first.Q()?1:0;
			count += second.Q()?1:0;
			return 1 == count;
		}

		/// <summary>
		/// Point-to-segment distance. Coordinates are shifted so the segment starts at the origin;
		/// a point behind the start measures to the start, a point past the end measures to the
		/// end, and any other point uses the perpendicular distance.
		/// </summary>
		private static double Distance(CY segment, RY point)
		{
			double x1 = segment.W.S;
			double x2 = segment.BE.S;
			double y1 = segment.W.P;
			double y2 = segment.BE.P;

			double px = point.T;
			double py = point.R;

			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;

			// For segment (0,0)-(10,0) and point (4,3): dot is 40, the vector to the end is (6,-3)
			// with dot 60, projectionSquared is 3600/100 = 36, and 45 - 36 = 9 gives 3.
			double projectionSquared = 0.0;

			double dot = px*x2 + py*y2;
			if (dot > 0.0)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0.0)
				{
					projectionSquared = 0.0;
				}
				else
				{
					projectionSquared = dot * dot / (x2 * x2 + y2 * y2);
				}
			}

			double lengthSquared = px*px + py*py - projectionSquared;
			// Rounding can make the difference slightly negative, so it is clamped to 0. A
			// zero-length segment gives dot 0, so the result is the distance to its start and no
			// division happens.
			if (lengthSquared < 0.0)
			{
				return 0.0;
			}
			return System.Math.Sqrt(lengthSquared);
		}

		/// <summary>
		/// Recomputes the shapes of the movable items at their new positions and takes the box
		/// around them. It then checks them together with fixed items in that area. The detector
		/// runs in checking mode, so only pairs absent from conflicts count, and overlaps that
		/// existed before any move never block a step.
		/// </summary>
		private bool HasConflicts(MBE[] groups, ABE edge)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;

			JU cursor = groups[movableIndex].JE();
			while (cursor.O)
			{
				Obstacle item = (Obstacle) cursor.SE;
				if (item.Z())
				{
					KSE node = (KSE) item.K();
					AY box = graph.PN(node);
					AY enlarged = HPS.Enlarge(box, distance);
					item.S(box);
					item.S((EY) enlarged);
					minX = System.Math.Min(minX, enlarged.KS);
					minY = System.Math.Min(minY, enlarged.FS);
					maxX = System.Math.Max(maxX, enlarged.KS + enlarged.HE);
					maxY = System.Math.Max(maxY, enlarged.FS + enlarged.UE);
				}
				else if (item.T())
				{
					ABE itemEdge = (ABE) item.K();
					CY segment = item.R() ? item.L().GetSegment(graph) : Segment(itemEdge);
					item.S((EY) segment);
					// The placed edge's own segment is left out of the area unless it is a
					// multi-edge segment; its shape is still updated.
					if ((object) itemEdge != (object) edge || item.R())
					{
						AY box = segment.U;
						minX = System.Math.Min(minX, box.KS);
						minY = System.Math.Min(minY, box.FS);
						maxX = System.Math.Max(maxX, box.KS + box.HE);
						maxY = System.Math.Max(maxY, box.FS + box.UE);
					}
				}
				else
				{
					KSE node = (KSE) item.K();
					RY center = graph.WC(node);
					AY offset = item.P();
					AY box = new AY(center.T + offset.KS, center.R + offset.FS, offset.HE, offset.UE);
					item.S((EY) box);
					minX = System.Math.Min(minX, box.KS);
					minY = System.Math.Min(minY, box.FS);
					maxX = System.Math.Max(maxX, box.KS + box.HE);
					maxY = System.Math.Max(maxY, box.FS + box.UE);
				}

				cursor.G();
			}

			AY area = new AY(minX, minY, maxX - minX, maxY - minY);
			MBE candidates = new MBE();
			JU fixedCursor = groups[fixedIndex].JE();
			while (fixedCursor.O)
			{
				Obstacle item = (Obstacle) fixedCursor.SE;
				// Moving items are also in the fixed group with the moved flag set, so they always
				// become candidates; unmoved items do only when their box meets the area.
				if (item.Q() || AY.LE(item.U, area))
				{
					candidates.M((object) item);
				}
				fixedCursor.G();
			}

			ConflictDetector detector = new ConflictDetector(this, false);
			BY.P(candidates, detector);
			return detector.S();
		}

		/// <summary>
		/// Builds one item per node, per label box, per edge and per multi-edge segment, numbered
		/// upward from 1 so each id is distinct; Obstacle and ObstaclePair equality rely on that. A
		/// collecting detector then stores every pair already in conflict.
		/// </summary>
		private MBE CreateItems()
		{
			MBE items = new MBE();
			int id = 1;

			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				// Node items start with shape and originalBox both set to the node box.
				items.M((object) new Obstacle(this, node, id++, (EY) graph.PN(node), graph.PN(node), NodeItem));
				MBE labelBoxes = GetLabelBoxes(node);
				if (labelBoxes != null && !labelBoxes.G)
				{
					RY center = graph.WC(node);
					JU boxCursor = labelBoxes.JE();
					while (boxCursor.O)
					{
						AY offset = (AY) boxCursor.SE;
						AY box = new AY(center.T + offset.KS, center.R + offset.FS, offset.HE, offset.UE);
						// Label items keep the offset as originalBox, so later code can rebuild
						// the box around a moved center.
						items.M((object) new Obstacle(this, node, id++, (EY) box, offset, LabelItem));
						boxCursor.G();
					}
				}
				nodeCursor.G();
			}

			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				items.M((object) new Obstacle(this, edge, id++, (EY) Segment(edge), EdgeItem));
				MBE segments = GetMultiEdges(edge);
				if (segments != null && !segments.G)
				{
					JU segmentCursor = segments.JE();
					while (segmentCursor.O)
					{
						MultiEdgeSegment segment = (MultiEdgeSegment) segmentCursor.SE;
						CY line = segment.GetSegment(graph);
						items.M((object) new Obstacle(this, edge, id++, (EY) line, EdgeItem, segment));
						segmentCursor.G();
					}
				}

				edgeCursor.G();
			}

			ConflictDetector detector = new ConflictDetector(this, true);
			BY.P(items, detector);

			return items;
		}

		/// <summary>
		/// Runs from YN(edge) to ON(edge), the reverse direction of the range in PlaceSubtree.
		/// </summary>
		private CY Segment(ABE edge)
		{
			return new CY(graph.YN(edge), graph.ON(edge));
		}

		/// <summary>
		/// List starting with root and extended by PCE.H; its contents decide which nodes
		/// PlaceSubtree moves.
		/// </summary>
		private VSE Subtree(KSE root)
		{
			VSE nodes = new VSE(root);
			PCE.H(root, nodes);
			return nodes;
		}

		/// <summary>
		/// First in-edge of node, or null when it has none; a second in-edge only prints a warning.
		/// </summary>
		private ABE ParentEdge(KSE node)
		{
			YBE inEdges = node.DE();
			if (inEdges.CE > 1)
			{
				System.Console.Out.WriteLine("wrong tree structure: node " + node + " has multiple parents");
			}

			return inEdges.O?inEdges.PE:null;
		}

		public virtual void P(KSE root, IEE areaMap)
		{
			ComputeSubtreeArea(root, areaMap);
		}

		/// <summary>
		/// Recursive sum of SN times CN over the node and all descendants reached through the AE/SE
		/// edge chain, with each node's total stored in areaMap. A 10 by 10 leaf under a 20 by 20
		/// parent gives 100 and 500. Recursion depth equals the tree height.
		/// </summary>
		private double ComputeSubtreeArea(KSE node, IEE areaMap)
		{
			double area = graph.SN(node)*graph.CN(node);

			ABE edge = node.AE;
			while (edge != null)
			{
				KSE child = edge.G;
				area += ComputeSubtreeArea(child, areaMap);
				edge = edge.SE;
			}
			areaMap.O(node, area);
			return area;
		}

		/// <summary>
		/// Fills depthMap through MX.S, starting from the root alone.
		/// </summary>
		public virtual void L(KSE root, IEE depthMap)
		{
			MX.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, new VSE(root), depthMap);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual KSE L()
		{
			return PCE.Q(graph);
		}

		public override bool LK(FZE g)
		{
			return PCE.F(g) && PEE.T(g);
		}

		/// <summary>
		/// Orders child edges by the angle of the child center around center, largest first. Angles
		/// below startAngle get 2π added; with startAngle π/2, a child at angle 0 counts as 2π and
		/// comes before one at π.
		/// </summary>
		private sealed class AngleComparer:System.Collections.IComparer
		{
			public AngleComparer(HPS layout, RY center, double startAngle)
			{
				this.owner = layout;
				this.center = center;
				this.startAngle = startAngle;
			}

			private readonly RY center;
			private readonly double startAngle;
			private readonly HPS owner;

			public int Compare(object o1, object o2)
			{
				RY first = owner.graph.WC(((ABE) o1).G);
				RY second = owner.graph.WC(((ABE) o2).G);

				double firstAngle = HPS.Angle(center, first);
				if (firstAngle < startAngle)
				{
					firstAngle += 2 * System.Math.PI;
				}
				double secondAngle = HPS.Angle(center, second);
				if (secondAngle < startAngle)
				{
					secondAngle += 2 * System.Math.PI;
				}

				if (firstAngle > secondAngle)
				{
					return -1;
				}

				if (firstAngle < secondAngle)
				{
					return 1;
				}

				return 0;
			}
		}

		/// <summary>
		/// Shared wrapper for node, label and edge items. shape is the current geometry whose U
		/// drives bounding box tests; originalBox is the plain node box or a label's center offset;
		/// moved marks items shifted with a subtree.
		/// </summary>
		internal class Obstacle:EY
		{
			public Obstacle(HPS layout, object item, int id, EY shape, AY box, sbyte kind)
			{
				this.layout = layout;
				originalBox = null;
				multiSegment = null;
				this.id = id;
				this.item = item;
				this.shape = shape;
				this.kind = kind;
				// Edge items keep no originalBox even when one is passed.
				if (kind != HPS.EdgeItem)
					originalBox = box;
			}

			public Obstacle(HPS layout, object item, int id, EY shape, sbyte kind)
			{
				this.layout = layout;
				originalBox = null;
				multiSegment = null;
				this.id = id;
				this.item = item;
				this.shape = shape;
				this.kind = kind;
			}

			public Obstacle(HPS layout, object item, int id, EY shape, sbyte kind, MultiEdgeSegment segment)
			{
				this.layout = layout;
				originalBox = null;
				multiSegment = null;
				this.id = id;
				this.item = item;
				this.shape = shape;
				this.kind = kind;
				// The segment is stored only for edge items.
				if (kind == HPS.EdgeItem)
					multiSegment = segment;
			}

			public virtual bool R()
			{
				return multiSegment != null;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual MultiEdgeSegment L()
			{
				return multiSegment;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool Q()
			{
				return moved;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(bool value)
			{
				moved = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool V()
			{
				return moved && kind == HPS.NodeItem;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual AY P()
			{
				return originalBox;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(AY value)
			{
				originalBox = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(EY value)
			{
				shape = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool Z()
			{
				return kind == HPS.NodeItem;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool T()
			{
				return kind == HPS.EdgeItem;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool F()
			{
				return kind == HPS.LabelItem;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual object K()
			{
				return item;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual EY S()
			{
				return shape;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual sbyte I()
			{
				return kind;
			}

			public virtual AY U
			{
				get
				{
					return shape.U;
				}
			}

			private object item;
			private EY shape;
			private sbyte kind;
			internal int id;
			private AY originalBox;
			private bool moved;
			private MultiEdgeSegment multiSegment;
			private readonly HPS layout;

			/// <summary>
			/// Equality and hash use id alone, so two items are equal exactly when their ids match.
			/// </summary>
			public override bool Equals(System.Object obj)
			{
				if (obj is Obstacle)
				{
					Obstacle other = (Obstacle) obj;
					return other.id == id;
				}

				return false;
			}

			public override int GetHashCode()
			{
				return id;
			}

			internal const sbyte NodeType = HPS.NodeItem;
			internal const sbyte EdgeType = HPS.EdgeItem;
			internal const sbyte LabelType = HPS.LabelItem;
		}

		/// <summary>
		/// Unordered pair: (3, 5) equals (5, 3), and the XOR hash is 6 for both orders, so lookups
		/// in conflicts ignore order.
		/// </summary>
		internal class ObstaclePair
		{
			public ObstaclePair(HPS layout, Obstacle first, Obstacle second)
			{
				this.owner = layout;
				this.first = first;
				this.second = second;
			}

			internal Obstacle first;
			internal Obstacle second;
			private readonly HPS owner;

			public override bool Equals(System.Object obj)
			{
				if (obj is ObstaclePair)
				{
					ObstaclePair other = (ObstaclePair) obj;
					if (first.id == other.first.id && second.id == other.second.id)
					{
						return true;
					}
					if (first.id != other.second.id)
					{
						return false;
					}
					return second.id == other.first.id;
				}

				return false;
			}

			public override int GetHashCode()
			{
				int firstHash = first.GetHashCode();
				int secondHash = second.GetHashCode();
				return firstHash ^ secondHash;
			}
		}

		/// <summary>
		/// Pair callback handed to BY.P. Constructed with true, it clears conflicts and records
		/// every conflicting pair. Constructed with false, it only sets the flag read by S, and
		/// only for a conflicting pair not already recorded.
		/// </summary>
		internal class ConflictDetector:BY.HU
		{
			private readonly HPS owner;

			public ConflictDetector(HPS layout, bool collect)
			{
				owner = layout;
				this.collect = collect;
				conflictFound = false;
				if (collect)
				{
					// Clearing here means each collecting run replaces the earlier set.
					owner.conflicts.U();
				}
			}

			private bool conflictFound;

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool S()
			{
				return conflictFound;
			}

			private bool collect;

			private bool IsNew(ObstaclePair pair)
			{
				return !owner.conflicts.Q(pair);
			}

			private void Report(ObstaclePair pair)
			{
				if (!collect)
				{
					if (IsNew(pair))
					{
						conflictFound = true;
					}
					return;
				}

				owner.conflicts.D(pair, pair);
			}

			public virtual void V(System.Object first, System.Object second)
			{
				Obstacle a = (Obstacle) first;
				Obstacle b = (Obstacle) second;
				// Pairs whose bounding boxes fail AY.LE are dropped before any precise test.
				if (!(AY.LE(a.U, b.U)))
				{
					return;
				}
				ObstaclePair pair = new ObstaclePair(owner, a, b);

				// Two labels conflict on the box test alone. Node-label pairs are tested in both
				// modes without the moved filter; only label-edge pairs go through it.
				if (a.F() || b.F())
				{
					if (a.F() && b.F())
					{
						Report(pair);
						return;
					}

					if (a.Z() || b.Z())
					{
						Obstacle nodeItem = a.Z() ? a : b;
						Obstacle labelItem = a.F() ? a : b;
						if (owner.NodeHitsLabel(nodeItem, labelItem))
						{
							Report(pair);
						}
						return;
					}

					Obstacle label = a.F() ? a : b;
					Obstacle other = a.F() ? b : a;
					if (!owner.ExactlyOneMoved(a, b) && !collect)
					{
						return;
					}
					// The other item is an edge here, so its shape is a segment.
					CY segment = (CY)(object) other.S();
					if (segment.LE(label.S().U))
					{
						Report(pair);
					}
					return;
				}

				if (a.Z() && b.Z())
				{
					if (!owner.ExactlyOneMoved(a, b) && !collect)
					{
						return;
					}
					if (owner.NodesOverlap(a, b))
					{
						Report(pair);
					}
					return;
				}

				if (a.T() && b.T())
				{
					ABE firstEdge = (ABE) a.K();
					ABE secondEdge = (ABE) b.K();
					// Items of the same edge, such as its multi-edge segments, are never reported
					// against each other.
					if ((object) firstEdge == (object) secondEdge)
					{
						return;
					}
					if (!owner.ExactlyOneMoved(a, b) && !collect)
					{
						return;
					}
					CY firstSegment = (CY)(object) a.S();
					CY secondSegment = (CY)(object) b.S();
					if (CY.BC(firstSegment, secondSegment) != null)
					{
						Report(pair);
					}
					return;
				}

				if ((a.Z() && b.T()) || (a.T() && b.Z()))
				{
					KSE node = (KSE) (a.Z() ? a.K() : b.K());
					ABE edge = (ABE) (a.T() ? a.K() : b.K());
					// An edge is never reported against its own end nodes.
					if ((object) edge.O == (object) node || (object) edge.G == (object) node)
					{
						return;
					}
					if (!owner.ExactlyOneMoved(a, b) && !collect)
					{
						return;
					}
					CY segment = (CY)(object) (a.T() ? a.S() : b.S());
					if (owner.NodeHitsSegment(node, segment))
					{
						Report(pair);
					}
					return;
				}

				// Reached only for a kind outside the three tags.
				System.Console.Out.WriteLine("unhandled case detected");
			}
		}

		/// <summary>
		/// Offset copy of an edge. Its ends are the current centers of edge.O and edge.G combined
		/// with the stored offsets by RY.V, so the segment follows node moves.
		/// </summary>
		internal class MultiEdgeSegment
		{
			internal MultiEdgeSegment(ABE edge, RY sourceOffset, RY targetOffset)
			{
				this.edge = edge;
				this.sourceOffset = sourceOffset;
				this.targetOffset = targetOffset;
			}

			private ABE edge;
			private RY sourceOffset;
			private RY targetOffset;

			internal virtual CY GetSegment(FZE g)
			{
				RY source = g.WC(edge.O);
				RY target = g.WC(edge.G);

				CY segment = new CY(RY.V(source, sourceOffset), RY.V(target, targetOffset));

				return segment;
			}
		}

		/// <summary>
		/// Placement sort key: greater depth first, then clearly smaller area, then the smaller
		/// round number from orderMap.
		/// </summary>
		internal class PlacementOrder:System.Collections.IComparer, TLE.GPE
		{
			public PlacementOrder(IEE depthMap, IEE areaMap, IEE orderMap)
			{
				this.depthMap = depthMap;
				this.areaMap = areaMap;
				this.orderMap = orderMap;
			}
			internal IEE depthMap;
			internal IEE areaMap;
			internal IEE orderMap;

			public virtual int Compare(object o1, object o2)
			{
				KSE first = (KSE) o1;
				KSE second = (KSE) o2;

				if (depthMap.J(first) < depthMap.J(second))
				{
					return 1;
				}
				if (depthMap.J(first) > depthMap.J(second))
				{
					return - 1;
				}
				if (IsClearlySmaller(areaMap.J(first), areaMap.J(second)))
				{
					return - 1;
				}
				if (IsClearlySmaller(areaMap.J(second), areaMap.J(first)))
				{
					return 1;
				}
				if (orderMap.J(first) < orderMap.J(second))
				{
					return - 1;
				}
				if (orderMap.J(first) > orderMap.J(second))
				{
					return 1;
				}

				return 0;
			}

			/// <summary>
			/// True when first is smaller than second by more than AreaTolerance; both branches
			/// compute the same test.
			/// </summary>
			private bool IsClearlySmaller(int first, int second)
			{
				if (first < second)
				{
					if (first <= - 1)
					{
						return first + HPS.AreaTolerance < second;
					}
					return HPS.AreaTolerance < second - first;
				}
				return false;
			}
		}
	}
}
