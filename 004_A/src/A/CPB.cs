/*
 * Moves each subtree of a rooted tree layout along the line of the edge that leads into it, in
 * bisection steps, and keeps a step only if no edge gets shorter than the minimum length and no
 * new overlap appears among nodes, node labels and edge segments. ER is the entry point. It reads
 * the shape, label-box and multi-edge providers, ranks the nodes by depth, subtree area and child
 * order, builds one JIB item per node, label, edge and multi-edge, and records the conflicts that
 * already exist. It then calls ShortenEdge for each non-root node's incoming edge. The item list,
 * the moved flags set by CollectItems and the initialConflicts table are shared between these
 * steps, and CreateItems must run before any ShortenEdge.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Layout stage driven by the UJ base through ER (run) and PR (applicability check), with
	/// nested helpers for items, pairs, conflict detection, multi-edge geometry and node ordering.
	/// </summary>
	internal class CPB : UJ
	{
		/// <summary>
		/// aca and acb equal the shape codes that IsRectangleShape (0) and IsCircleShape (1)
		/// compare against.
		/// </summary>
		public const sbyte aca = (sbyte) 0;
		public const sbyte acb = (sbyte) 1;
		/// <summary>
		/// ShortenEdge stops bisecting once the remaining interval is 10 units long or shorter.
		/// </summary>
		private const double MinimumSegmentLength = 10.0;
		/// <summary>
		/// Area difference that GPB needs before it treats one subtree as smaller than another;
		/// anything within it counts as a tie.
		/// </summary>
		private const double ClearanceTolerance = 100.0;
		private const sbyte EdgeInside = (sbyte) 0;
		private const sbyte EdgeOutside = (sbyte) 1;
		private const sbyte EdgeCrossing = (sbyte) 2;
		/// <summary>
		/// Keys of the graph data providers read in ER: per-node shape code, per-node label boxes
		/// relative to the node center, and per-edge multi-edge lists.
		/// </summary>
		public static readonly System.String S = "NODE_SHAPE_DP";
		public static readonly System.String D = "NODE_TO_LABEL_BOXES";
		public static readonly System.String F = "EDGE_TO_MULTI_EDGES";
		private OFC graph;
		/// <summary>
		/// Unordered item pairs that already overlapped before any move; a pair found later counts
		/// as a conflict only if it is not in this table.
		/// </summary>
		private TSM initialConflicts;
		private GCC nodeShapes;
		private GCC nodeLabelBoxes;
		private GCC edgeMultiEdges;
		private int minimumEdgeLength = 10;
		private int minimumDistance = 10;
		private int nodeEdgeDistance = 1;
		/// <summary>
		/// localIndex (0) and globalIndex (1) select the two lists in the array that CollectItems
		/// returns.
		/// </summary>
		private sbyte localIndex;
		private sbyte globalIndex = (sbyte) 1;
		
		public CPB() : base()
		{
		}
		
		/// <summary>
		/// P and M(int) read and write minimumEdgeLength, the shortest length IsValidPlacement
		/// accepts for an edge or multi-edge.
		/// </summary>
		public virtual int P()
		{
			return minimumEdgeLength;
		}
		
		public virtual void  M(int value)
		{
			minimumEdgeLength = value;
		}
		
		/// <summary>
		/// M() and G(int) read and write minimumDistance, which ER raises to at least 1 and uses as
		/// the node margin and the sweep-area margin.
		/// </summary>
		public virtual int M()
		{
			return minimumDistance;
		}
		
		public virtual void  G(int value)
		{
			minimumDistance = value;
		}
		
		/// <summary>
		/// Returns null when the graph has no label-box provider; callers then treat the node as
		/// having no labels.
		/// </summary>
		private TGC GetLabelBoxes(DBC node)
		{
			if (nodeLabelBoxes == null)
				return null;
			return (TGC) nodeLabelBoxes.F(node);
		}
		
		private TGC GetMultiEdges(KGC edge)
		{
			if (edgeMultiEdges == null)
				return null;
			return (TGC) edgeMultiEdges.F(edge);
		}
		
		/// <summary>
		/// A missing shape provider makes every node a rectangle and no node a circle.
		/// </summary>
		private bool IsRectangleShape(DBC node)
		{
			return nodeShapes == null || nodeShapes.W(node) == 0;
		}
		
		private bool IsCircleShape(DBC node)
		{
			return nodeShapes != null && nodeShapes.W(node) == 1;
		}
		
		public override void  ER(OFC layoutGraph)
		{
			// initialConflicts must be fresh before CreateItems, because its recording detector
			// fills this table.
			initialConflicts = new TSM();
			graph = layoutGraph;
			nodeShapes = layoutGraph.LC(S);
			nodeLabelBoxes = layoutGraph.LC(D);
			edgeMultiEdges = layoutGraph.LC(F);
			// Clamping keeps both margins positive even if a caller set zero or a negative value.
			minimumDistance = System.Math.Max(1, minimumDistance);
			nodeEdgeDistance = System.Math.Max(1, nodeEdgeDistance);
			DBC root = I();
			// The same edge list is walked again at the end, so whatever the first pass does to
			// these edges' layouts is paired with the calls after it.
			XGC reversedEdges = RMC.K((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, root);
			VGC edgeCursor = reversedEdges.WB();
			while (edgeCursor.J)
			{
				KGC edge = edgeCursor.EC;
				UNC.Z(layoutGraph.WM(edge));
				edgeCursor.Q();
			}
			ABC nodes = new ABC(layoutGraph.AB());
			OCC depths = layoutGraph.CM();
			this.I(root, depths);
			OCC areas = layoutGraph.CM();
			this.M(root, areas);
			OCC orders = layoutGraph.CM();
			this.ComputeChildOrder(orders);
			// Sorts deeper nodes first, then smaller subtree areas, then lower child order, so a
			// subtree is shortened before the edges above it.
			nodes.CB((System.Collections.IComparer) new CPB.GPB(depths, areas, orders));
			// Builds every item and records the overlaps that already exist, before any node
			// moves.
			TGC items = this.CreateItems();
			OCC positions = layoutGraph.CM();
			SCC nodeCursor = nodes.XB();
			while (nodeCursor.J)
			{
				DBC node = nodeCursor.LC;
				// The root has no incoming edge to shorten.
				if (node != root)
				{
					KGC parentEdge = this.GetParentEdge(node);
					this.ShortenEdge(parentEdge, positions, items);
				}
				nodeCursor.Q();
			}
			edgeCursor = reversedEdges.WB();
			while (edgeCursor.J)
			{
				KGC edge = edgeCursor.EC;
				layoutGraph.JC(edge);
				UNC.Z(layoutGraph.WM(edge));
				edgeCursor.Q();
			}
			// The four temporary node maps are released once the moves are done.
			layoutGraph.MM(positions);
			layoutGraph.MM(orders);
			layoutGraph.MM(depths);
			layoutGraph.MM(areas);
		}
		
		/// <summary>
		/// For each node whose DC exceeds 4, sorts its out-edges by angle around the node and gives
		/// the children interleaved order numbers. Nodes at or below that count keep the map's
		/// default value.
		/// </summary>
		private void  ComputeChildOrder(OCC orders)
		{
			SCC nodeCursor = graph.AB();
			while (nodeCursor.J)
			{
				DBC node = nodeCursor.LC;
				if (node.DC > 4)
				{
					SZ center = graph.XM(node);
					// Only a node with incoming edges has a parent; the root's reference angle
					// then falls back to PI.
					SZ parentCenter = (node.SC > 0) ? graph.XM(node.AC.J) : null;
					// The reference angle points toward the parent, so sorting starts next to the
					// parent.
					double startAngle = (parentCenter == null) ? System.Math.PI : CPB.Angle(center, parentCenter);
					System.Collections.IComparer comparer = new CPB.ZIB(this, center, startAngle);
					XGC outEdges = new XGC(node.TC());
					outEdges.CB(comparer);
					ABC children = new ABC();
					VGC edgeCursor = outEdges.WB();
					while (edgeCursor.J)
					{
						children.K((object) edgeCursor.EC.Q);
						edgeCursor.Q();
					}
					// Each round visits the remaining children and gives the current round number
					// to every other one (first, third, fifth ...); the loop repeats with round+1
					// until children is empty, so neighbours by angle get different orders.
					int round = 1;
					while (!children.Q)
					{
						bool assign = true;
						SCC childCursor = children.XB();
						while (childCursor.J)
						{
							if (assign)
								orders.Q(children.WC(childCursor), round);
							assign = !assign;
							childCursor.Q();
						}
						round++;
					}
				}
				nodeCursor.Q();
			}
		}
		
		/// <summary>
		/// Direction from origin to target in radians, in the range -PI to PI, using the G and M
		/// coordinates.
		/// </summary>
		private static double Angle(SZ origin, SZ target)
		{
			double a = target.G - origin.G;
			double b = target.M - origin.M;
			return System.Math.Atan2(b, a);
		}
		
		private SZ GetMidpoint(EZ segment)
		{
			return SZ.D(segment.V, segment.BC);
		}
		
		/// <summary>
		/// Bisects how far the subtree below the edge's Q node is moved along the segment from
		/// JY(edge) to ZY(edge), keeping the furthest tested move that IsValidPlacement accepts.
		/// </summary>
		private void  ShortenEdge(KGC edge, OCC positions, TGC items)
		{
			DBC child = edge.Q;
			// Boolean node map that marks the moved subtree; CollectItems and its helpers use it
			// to tell moved items from fixed ones.
			OCC subtreeNodes = DNM.G(new bool[graph.BB]);
			ABC subtree = this.GetSubtree(child);
			SCC cursor = subtree.XB();
			while (cursor.J)
			{
				subtreeNodes.Z(cursor.LC, true);
				cursor.Q();
			}
			EZ interval = new EZ(graph.JY(edge), graph.ZY(edge));
			// Candidates are collected once, over an area that covers the whole sweep of the
			// subtree along the interval, so they stay valid for every bisection step.
			KZ area = this.GetSweepBounds(interval, subtree, (double) minimumDistance);
			TGC[] candidates = this.CollectItems(subtreeNodes, area, items);
			// Example: an 80-unit interval is tested at 40, 20 and 10 units remaining, and the
			// loop stops once the length reaches 10.
			while (interval.EC() > CPB.MinimumSegmentLength)
			{
				// Saves the positions before each trial move so a rejected move can be undone.
				this.StorePositions(subtree.XB(), positions);
				SZ start = interval.V;
				SZ target = this.GetMidpoint(interval);
				// Translates the whole subtree from the interval start to its midpoint. Moves are
				// relative, so accepted steps add up.
				UNC.PC(graph, subtree.XB(), target.P - start.P, target.U - start.U);
				if (this.IsValidPlacement(edge, candidates))
				{
					// Accepted: keep the move and keep searching in the far half, starting from
					// the midpoint.
					interval = new EZ(this.GetMidpoint(interval), interval.BC);
				}
				else
				{
					// Rejected: keep searching in the near half and put every subtree node back
					// where it was.
					interval = new EZ(interval.V, this.GetMidpoint(interval));
					this.RestorePositions(subtree.XB(), positions);
				}
			}
		}
		
		/// <summary>
		/// Returns [local, global]. Local holds items of the moving subtree, meaning its nodes,
		/// their labels and edges touching it. Global holds every item whose bounds meet the sweep
		/// area. Each item's shape and moved flag is refreshed so that only items of the current
		/// subtree are flagged.
		/// </summary>
		private TGC[] CollectItems(OCC subtreeNodes, KZ area, TGC items)
		{
			TGC[] a = new TGC[2];
			a[(int) localIndex] = new TGC();
			a[(int) globalIndex] = new TGC();
			JT b = items.TC();
			while (b.J)
			{
				CPB.JIB c = (CPB.JIB) b.YC;
				// Node items: subtree nodes get their current bounds enlarged by minimumDistance
				// as shape, so node-node tests enforce the gap. Nodes flagged by an earlier
				// subtree are reset to plain bounds and unflagged.
				if (c.D())
				{
					DBC node = (DBC) c.R();
					bool inSubtree = subtreeNodes.K(node);
					if (inSubtree)
					{
						KZ bounds = graph.IY(node);
						// Example: bounds 20x10 at (0,0) with minimumDistance 10 become 40x30 at
						// (-10,-10).
						KZ enlarged = CPB.Enlarge(bounds, (double) minimumDistance);
						c.G((IZ) enlarged);
						c.G(bounds);
						c.G(inSubtree);
						if (KZ.UC(enlarged, area))
						{
							a[(int) localIndex].K((object) c);
							a[(int) globalIndex].K((object) c);
						}
					}
					else if (!c.F())
					{
						if (KZ.UC(c.Z, area))
							a[(int) globalIndex].K((object) c);
					}
					else
					{
						KZ bounds = graph.IY(node);
						c.G((IZ) bounds);
						c.G(bounds);
						c.G(false);
						if (KZ.UC(bounds, area))
							a[(int) globalIndex].K((object) c);
					}
				}
				else if (c.L())
				{
					// Label items are placed again from the owner's current center plus the stored
					// relative box, if the owner moves now or moved before.
					bool inSubtree = subtreeNodes.K(c.R());
					if (inSubtree || c.F())
					{
						DBC node = (DBC) c.R();
						SZ center = graph.XM(node);
						KZ box = c.M();
						KZ placed = new KZ(center.P + box.HB, center.U + box.SB, box.ZC, box.JC);
						c.G((IZ) placed);
						c.G(inSubtree);
						if (KZ.UC(placed, area))
						{
							if (inSubtree)
								a[(int) localIndex].K((object) c);
							a[(int) globalIndex].K((object) c);
						}
					}
					else if (KZ.UC(c.Z, area))
					{
						a[(int) globalIndex].K((object) c);
					}
				}
				else
				{
					KGC edge = (KGC) c.R();
					bool touchesSubtree = subtreeNodes.K(edge.J) || subtreeNodes.K(edge.Q);
					if (touchesSubtree || c.F())
					{
						// A multi-edge item takes its segment from its VIB offsets; a plain edge
						// item takes the straight segment between its end points.
						EZ segment = c.U() ? c.I().G(graph) : this.GetSegment(edge);
						c.G((IZ) segment);
						c.G(touchesSubtree);
						if (KZ.UC(segment.Z, area))
						{
							if (touchesSubtree)
								a[(int) localIndex].K((object) c);
							a[(int) globalIndex].K((object) c);
						}
					}
					else if (KZ.UC(c.Z, area))
					{
						a[(int) globalIndex].K((object) c);
					}
				}
				b.Q();
			}
			return a;
		}
		
		/// <summary>
		/// Bounding box of the nodes at their start position and after moving by the full interval
		/// vector, grown by margin on every side. Example: a node at U=0 with width L=20 and a
		/// 30-unit move in +x gives x from 0 to 50, then -10 to 60 with margin 10.
		/// </summary>
		private KZ GetSweepBounds(EZ movement, ABC nodes, double margin)
		{
			double a = movement.BC.P - movement.V.P;
			double b = movement.BC.U - movement.V.U;
			double c = System.Double.MaxValue;
			double o = System.Double.MaxValue;
			double maxX = System.Double.MinValue;
			double maxY = System.Double.MinValue;
			SCC cursor = nodes.XB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				OAC layout = graph.WM(node);
				if (a > 0.0)
				{
					c = System.Math.Min(c, layout.U);
					maxX = System.Math.Max(maxX, layout.U + layout.L + a);
				}
				else
				{
					c = System.Math.Min(c, layout.U + a);
					maxX = System.Math.Max(maxX, layout.U + layout.L);
				}
				if (b > 0.0)
				{
					o = System.Math.Min(o, layout.R);
					maxY = System.Math.Max(maxY, layout.R + layout.H + b);
				}
				else
				{
					o = System.Math.Min(o, layout.R + b);
					maxY = System.Math.Max(maxY, layout.R + layout.H);
				}
				cursor.Q();
			}
			return new KZ(c - margin, o - margin, maxX - c + 2.0 * margin, maxY - o + 2.0 * margin);
		}
		
		/// <summary>
		/// Bounds of the nodes plus their label boxes, placed around each node's current center and
		/// grown by margin.
		/// </summary>
		private KZ GetBounds(OFC layoutGraph, SCC cursor, double margin)
		{
			if (cursor.J)
			{
				double a = System.Double.MaxValue;
				double b = System.Double.MaxValue;
				double c = System.Double.MinValue;
				double o = System.Double.MinValue;
				while (cursor.J)
				{
					DBC node = cursor.LC;
					OAC layout = layoutGraph.WM(node);
					a = System.Math.Min(a, layout.U);
					b = System.Math.Min(b, layout.R);
					c = System.Math.Max(c, layout.U + layout.L);
					o = System.Math.Max(o, layout.R + layout.H);
					TGC labelBoxes = this.GetLabelBoxes(node);
					if (labelBoxes != null && !labelBoxes.Q)
					{
						SZ center = graph.XM(node);
						JT boxCursor = labelBoxes.TC();
						while (boxCursor.J)
						{
							KZ box = (KZ) boxCursor.YC;
							a = System.Math.Min(a, center.P + box.HB);
							b = System.Math.Min(b, center.U + box.SB);
							c = System.Math.Max(c, center.P + box.HB + box.ZC);
							o = System.Math.Max(o, center.U + box.SB + box.JC);
							boxCursor.Q();
						}
					}
					cursor.Q();
				}
				return new KZ(a - margin, b - margin, c - a + 2.0 * margin, o - b + 2.0 * margin);
			}
			// With no nodes, returns a box with negative width and height at the origin.
			return new KZ(0.0, 0.0, - 1.0, - 1.0);
		}
		
		/// <summary>
		/// Positions are stored in a per-node map, so RestorePositions undoes only the most recent
		/// StorePositions for each node.
		/// </summary>
		private void  StorePositions(SCC cursor, OCC positions)
		{
			while (cursor.J)
			{
				DBC node = cursor.LC;
				positions.T(node, graph.XM(node));
				cursor.Q();
			}
		}
		
		private void  RestorePositions(SCC cursor, OCC positions)
		{
			while (cursor.J)
			{
				DBC node = cursor.LC;
				graph.PY(node, (SZ) positions.F(node));
				cursor.Q();
			}
		}
		
		/// <summary>
		/// Circle radius: half the larger of the two node dimensions (BY and MY).
		/// </summary>
		private double GetRadius(DBC node)
		{
			return System.Math.Max(graph.BY(node), graph.MY(node)) * 0.5;
		}
		
		/// <summary>
		/// Inside means both end nodes are marked, Crossing means exactly one is marked, and
		/// Outside means neither is.
		/// </summary>
		private sbyte ClassifyEdge(KGC edge, OCC marked)
		{
			if (marked.K(edge.J) && marked.K(edge.Q))
				return EdgeInside;
			if (marked.K(edge.J))
				return EdgeCrossing;
			if (marked.K(edge.Q))
				return EdgeCrossing;
			return EdgeOutside;
		}
		
		/// <summary>
		/// Rejects a position if the edge or any of its multi-edges is now shorter than
		/// minimumEdgeLength. Only then runs the more costly overlap check.
		/// </summary>
		private bool IsValidPlacement(KGC edge, TGC[] candidates)
		{
			double length = SZ.L(graph.ZY(edge), graph.JY(edge));
			if (length < minimumEdgeLength)
				return false;
			TGC multiEdges = this.GetMultiEdges(edge);
			if (multiEdges != null)
			{
				JT cursor = multiEdges.TC();
				while (cursor.J)
				{
					CPB.VIB multiEdge = (CPB.VIB) cursor.YC;
					length = multiEdge.G(graph).EC();
					if (length < minimumEdgeLength)
						return false;
					cursor.Q();
				}
			}
			return !this.HasOverlaps(candidates, edge);
		}
		
		/// <summary>
		/// Corners a (LB), b (a raised by JC), c (b shifted by ZC) and o form the four sides.
		/// Returns the side crossings plus any corner lying on the segment (a point can appear
		/// twice), or null if there are none.
		/// </summary>
		private static SZ[] GetIntersections(KZ rectangle, EZ segment)
		{
			SZ a = rectangle.LB;
			SZ b = new SZ(a.G, a.M + rectangle.JC);
			SZ c = new SZ(b.G + rectangle.ZC, b.M);
			SZ o = new SZ(c.G, a.M);
			TGC points = new TGC();
			EZ side = new EZ(a, b);
			SZ crossing = EZ.BM(side, segment);
			if (crossing != null)
				points.K((object) crossing);
			side = new EZ(o, c);
			crossing = EZ.BM(side, segment);
			if (crossing != null)
				points.K((object) crossing);
			side = new EZ(a, o);
			crossing = EZ.BM(side, segment);
			if (crossing != null)
				points.K((object) crossing);
			side = new EZ(b, c);
			crossing = EZ.BM(side, segment);
			if (crossing != null)
				points.K((object) crossing);
			if (segment.UC(a))
				points.K((object) a);
			if (segment.UC(o))
				points.K((object) o);
			if (segment.UC(b))
				points.K((object) b);
			if (segment.UC(c))
				points.K((object) c);
			if (points.Q)
				return null;
			SZ[] result = new SZ[points.Count];
			int index = 0;
			JT cursor = points.TC();
			while (cursor.J)
			{
				result[index++] = ((SZ) cursor.YC);
				cursor.Q();
			}
			return result;
		}
		
		/// <summary>
		/// Zero when the rectangles meet. Otherwise it is the gap along the line between their
		/// centers: each center lies inside its own rectangle, so the first boundary point found on
		/// each gives the two ends of the gap.
		/// </summary>
		private static double Distance(KZ first, KZ second)
		{
			if (KZ.UC(first, second))
				return 0.0;
			SZ a = new SZ(first.HB + first.ZC * 0.5, first.SB + first.JC * 0.5);
			SZ b = new SZ(second.HB + second.ZC * 0.5, second.SB + second.JC * 0.5);
			EZ c = new EZ(a, b);
			SZ o = CPB.GetIntersections(first, c)[0];
			SZ ao = CPB.GetIntersections(second, c)[0];
			return SZ.L(o, ao);
		}
		
		/// <summary>
		/// Zero when the point is inside; otherwise the smallest distance to any of the four sides.
		/// </summary>
		private static double Distance(KZ rectangle, SZ point)
		{
			if (rectangle.RC(point))
				return 0.0;
			SZ a = rectangle.LB;
			SZ b = new SZ(a.G, a.M + rectangle.JC);
			SZ c = new SZ(b.G + rectangle.ZC, b.M);
			SZ o = new SZ(c.G, a.M);
			EZ left = new EZ(a, b);
			double distance = CPB.Distance(left, point);
			EZ right = new EZ(o, c);
			distance = System.Math.Min(distance, CPB.Distance(right, point));
			EZ bottom = new EZ(a, o);
			distance = System.Math.Min(distance, CPB.Distance(bottom, point));
			EZ top = new EZ(b, c);
			distance = System.Math.Min(distance, CPB.Distance(top, point));
			return distance;
		}
		
		/// <summary>
		/// Node-node overlap. Shape boxes must intersect; for two rectangles that already counts as
		/// overlap. Circles use half their larger side as radius. A rectangle paired with a circle
		/// is treated as a circle of half its diagonal; for example, 6x8 gives radius 5.
		/// </summary>
		internal bool M(CPB.JIB first, CPB.JIB second)
		{
			DBC a = (DBC) first.R();
			DBC b = (DBC) second.R();
			if (!KZ.UC(first.Z, second.Z))
				return false;
			if (this.IsRectangleShape(a) && this.IsRectangleShape(b))
				return true;
			if (this.IsCircleShape(a) && this.IsCircleShape(b))
			{
				double o = System.Math.Max(first.Z.ZC, first.Z.JC) * 0.5;
				double ao = System.Math.Max(second.Z.ZC, second.Z.JC) * 0.5;
				return SZ.L(graph.XM(a), graph.XM(b)) - o - ao < 0.0;
			}
			CPB.JIB boxItem = this.IsRectangleShape(a) ? first : second;
			CPB.JIB roundItem = this.IsCircleShape(a) ? first : second;
			double width = boxItem.Z.ZC;
			double height = boxItem.Z.JC;
			double boxRadius = System.Math.Sqrt(height * height + width * width) * 0.5;
			double roundRadius = System.Math.Max(roundItem.Z.ZC, roundItem.Z.JC) * 0.5;
			return SZ.L(graph.XM(a), graph.XM(b)) - roundRadius - boxRadius < 0.0;
		}
		
		/// <summary>
		/// Node-edge overlap: the node's bounds must meet the segment's bounding box, and the
		/// segment must pass closer to the center than the node radius plus nodeEdgeDistance.
		/// </summary>
		internal bool G(DBC node, EZ segment)
		{
			if (!KZ.UC(graph.IY(node), segment.Z))
				return false;
			double a;
			if (this.IsCircleShape(node))
			{
				a = CPB.Distance(segment, graph.XM(node)) - this.GetRadius(node) - nodeEdgeDistance;
			}
			else
			{
				// Non-circle nodes use the distance from center XM to point CY as their radius.
				double o = SZ.L(graph.XM(node), graph.CY(node));
				a = CPB.Distance(segment, graph.XM(node)) - o - nodeEdgeDistance;
			}
			return a < 0.0;
		}
		
		/// <summary>
		/// Grows the rectangle by margin on every side, so width and height each gain twice the
		/// margin.
		/// </summary>
		private static KZ Enlarge(KZ rectangle, double margin)
		{
			SZ a = rectangle.LB;
			return new KZ(a.P - margin, a.U - margin, rectangle.ZC + 2.0 * margin, rectangle.JC + 2.0 * margin);
		}
		
		/// <summary>
		/// True when the gap between the nodes is larger than minimumDistance. Rectangles are
		/// compared with one box enlarged, and mixed pairs use the rectangle's center-to-CY radius.
		/// </summary>
		private bool AreFarEnough(DBC first, DBC second)
		{
			if (this.IsCircleShape(first) && this.IsCircleShape(second))
			{
				double a = SZ.L(graph.XM(first), graph.XM(second)) - this.GetRadius(first) - this.GetRadius(second);
				return a > minimumDistance;
			}
			if (this.IsRectangleShape(first) && this.IsRectangleShape(second))
			{
				KZ b = CPB.Enlarge(graph.IY(first), (double) minimumDistance);
				return !KZ.UC(b, graph.IY(second));
			}
			DBC boxNode = this.IsRectangleShape(first) ? first : second;
			DBC roundNode = this.IsCircleShape(first) ? first : second;
			double boxRadius = SZ.L(graph.XM(boxNode), graph.CY(boxNode));
			double gap = SZ.L(graph.XM(first), graph.XM(second)) - boxRadius - this.GetRadius(roundNode);
			return gap > minimumDistance;
		}
		
		/// <summary>
		/// Clearance between two nodes for each shape pairing, clamped to zero when they overlap.
		/// </summary>
		private double NodeDistance(DBC first, DBC second)
		{
			double a = 0.0;
			if (this.IsCircleShape(first) && this.IsCircleShape(second))
			{
				a = SZ.L(graph.XM(first), graph.XM(second)) - this.GetRadius(first) - this.GetRadius(second);
			}
			else if (this.IsRectangleShape(first) && this.IsRectangleShape(second))
			{
				a = CPB.Distance(graph.IY(first), graph.IY(second));
			}
			else
			{
				DBC boxNode = this.IsRectangleShape(first) ? first : second;
				DBC roundNode = this.IsCircleShape(first) ? first : second;
				a = CPB.Distance(graph.IY(boxNode), graph.XM(roundNode)) - this.GetRadius(roundNode);
			}
			return System.Math.Max(0.0, a);
		}
		
		/// <summary>
		/// Zero when the segments cross; otherwise the smallest distance from any endpoint to the
		/// other segment.
		/// </summary>
		private static double Distance(EZ first, EZ second)
		{
			if (EZ.BM(first, second) != null)
				return 0.0;
			double a = CPB.Distance(first, second.V);
			a = System.Math.Min(a, CPB.Distance(first, second.BC));
			a = System.Math.Min(a, CPB.Distance(second, first.V));
			a = System.Math.Min(a, CPB.Distance(second, first.BC));
			return a;
		}
		
		private static double Distance(KZ rectangle, EZ segment)
		{
			if (segment.UC(rectangle))
				return 0.0;
			SZ a = rectangle.LB;
			SZ b = new SZ(a.G, a.M + rectangle.JC);
			SZ c = new SZ(b.G + rectangle.ZC, b.M);
			SZ o = new SZ(c.G, a.M);
			EZ left = new EZ(a, b);
			EZ right = new EZ(o, c);
			EZ bottom = new EZ(a, o);
			EZ top = new EZ(b, c);
			double distance = CPB.Distance(segment, left);
			distance = System.Math.Min(distance, CPB.Distance(segment, right));
			distance = System.Math.Min(distance, CPB.Distance(segment, bottom));
			distance = System.Math.Min(distance, CPB.Distance(segment, top));
			return distance;
		}
		
		/// <summary>
		/// Clearance between a node and a straight edge segment, clamped to zero.
		/// </summary>
		private double EdgeDistance(DBC node, KGC edge)
		{
			double a = 0.0;
			EZ b = this.GetSegment(edge);
			if (!this.IsCircleShape(node))
				a = CPB.Distance(graph.IY(node), b);
			else
				a = CPB.Distance(b, graph.XM(node)) - this.GetRadius(node);
			return System.Math.Max(0.0, a);
		}
		
		/// <summary>
		/// Node-label overlap. The node's plain box (not its enlarged shape) must meet the label
		/// box. A rectangular node then counts as overlapping; otherwise both are treated as
		/// circles, with the label's radius half its diagonal.
		/// </summary>
		internal bool I(CPB.JIB nodeItem, CPB.JIB labelItem)
		{
			DBC a = (DBC) nodeItem.R();
			KZ b = labelItem.Z;
			if (!KZ.UC(nodeItem.M(), b))
				return false;
			if (this.IsRectangleShape(a))
				return true;
			double o = System.Math.Sqrt(b.JC * b.JC + b.ZC * b.ZC) * 0.5;
			double ao = System.Math.Max(nodeItem.M().ZC, nodeItem.M().JC) * 0.5;
			SZ labelCenter = new SZ(b.HB + b.ZC * 0.5, b.SB + b.JC * 0.5);
			return SZ.L(graph.XM(a), labelCenter) - ao - o < 0.0;
		}
		
		/// <summary>
		/// True only when exactly one of the two items belongs to the moving subtree. Pairs that
		/// move together, or that both stay fixed, cannot gain a new conflict from the move.
		/// </summary>
		internal bool G(CPB.JIB first, CPB.JIB second)
		{
			int a = first.F()?1:0;
			a += second.F()?1:0;
			return a == 1;
		}
		
		/// <summary>
		/// Point-to-segment distance. Coordinates are shifted so the segment starts at the origin.
		/// If the point projects before the start, the result is the distance to the start; if it
		/// projects past the end, the distance to the end; otherwise the squared projection is
		/// subtracted. Example: segment (0,0)-(10,0), point (5,3): dot=50, projection=2500/100=25,
		/// squared=25+9-25=9, result 3.
		/// </summary>
		private static double Distance(EZ segment, SZ point)
		{
			double a = segment.V.G;
			double b = segment.BC.G;
			double c = segment.V.M;
			double o = segment.BC.M;
			double px = point.P;
			double py = point.U;
			b -= a;
			o -= c;
			px -= a;
			py -= c;
			double projection = 0.0;
			double dot = px * b + py * o;
			if (dot > 0.0)
			{
				// From here px,py is the vector from the point to the segment end, so a
				// non-positive dot means the point lies beyond the end.
				px = b - px;
				py = o - py;
				dot = px * b + py * o;
				if (dot <= 0.0)
					projection = 0.0;
				else
					projection = dot * dot / (b * b + o * o);
			}
			double squared = px * px + py * py - projection;
			// Clamps small negative values from rounding before the square root.
			if (squared < 0.0)
				return 0.0;
			return System.Math.Sqrt(squared);
		}
		
		/// <summary>
		/// Refreshes the geometry of every local item after the trial move and takes their combined
		/// bounds. Global items that are moved or meet those bounds are then checked in pairs for
		/// conflicts not present before any move.
		/// </summary>
		private bool HasOverlaps(TGC[] candidates, KGC edge)
		{
			double a = System.Double.MaxValue;
			double b = System.Double.MaxValue;
			double c = System.Double.MinValue;
			double o = System.Double.MinValue;
			JT cursor = candidates[(int) localIndex].TC();
			while (cursor.J)
			{
				CPB.JIB item = (CPB.JIB) cursor.YC;
				if (item.D())
				{
					DBC node = (DBC) item.R();
					KZ bounds = graph.IY(node);
					KZ enlarged = CPB.Enlarge(bounds, (double) minimumDistance);
					item.G(bounds);
					item.G((IZ) enlarged);
					a = System.Math.Min(a, enlarged.HB);
					b = System.Math.Min(b, enlarged.SB);
					c = System.Math.Max(c, enlarged.HB + enlarged.ZC);
					o = System.Math.Max(o, enlarged.SB + enlarged.JC);
				}
				else if (item.P())
				{
					KGC itemEdge = (KGC) item.R();
					EZ segment = item.U() ? item.I().G(graph) : this.GetSegment(itemEdge);
					item.G((IZ) segment);
					// The shortened edge's own straight segment is left out of the bounds; its
					// multi-edge items are kept.
					if (itemEdge != edge || item.U())
					{
						KZ segmentBounds = segment.Z;
						a = System.Math.Min(a, segmentBounds.HB);
						b = System.Math.Min(b, segmentBounds.SB);
						c = System.Math.Max(c, segmentBounds.HB + segmentBounds.ZC);
						o = System.Math.Max(o, segmentBounds.SB + segmentBounds.JC);
					}
				}
				else
				{
					DBC node = (DBC) item.R();
					SZ center = graph.XM(node);
					KZ box = item.M();
					KZ placed = new KZ(center.P + box.HB, center.U + box.SB, box.ZC, box.JC);
					item.G((IZ) placed);
					a = System.Math.Min(a, placed.HB);
					b = System.Math.Min(b, placed.SB);
					c = System.Math.Max(c, placed.HB + placed.ZC);
					o = System.Math.Max(o, placed.SB + placed.JC);
				}
				cursor.Q();
			}
			KZ area = new KZ(a, b, c - a, o - b);
			TGC relevant = new TGC();
			cursor = candidates[(int) globalIndex].TC();
			while (cursor.J)
			{
				CPB.JIB item = (CPB.JIB) cursor.YC;
				if (item.F() || KZ.UC(item.Z, area))
					relevant.K((object) item);
				cursor.Q();
			}
			// A non-recording detector only flags conflicts that are missing from
			// initialConflicts.
			CPB.XIB detector = new CPB.XIB(this, false);
			YZ.M(relevant, detector);
			return detector.G();
		}
		
		/// <summary>
		/// Gives each item a unique id starting at 1, which drives JIB and QIB equality. It then
		/// runs a recording detector over all items so that overlaps present before any move are
		/// never treated as new.
		/// </summary>
		private TGC CreateItems()
		{
			TGC items = new TGC();
			int id = 1;
			SCC nodeCursor = graph.AB();
			while (nodeCursor.J)
			{
				DBC node = nodeCursor.LC;
				// Node items start with their bounds as both shape and box.
				items.K((object) new CPB.JIB(this, (object) node, id++, (IZ) graph.IY(node), graph.IY(node), JIB.NodeKind));
				TGC labelBoxes = this.GetLabelBoxes(node);
				if (labelBoxes != null && !labelBoxes.Q)
				{
					SZ center = graph.XM(node);
					JT boxCursor = labelBoxes.TC();
					while (boxCursor.J)
					{
						KZ box = (KZ) boxCursor.YC;
						KZ placed = new KZ(center.P + box.HB, center.U + box.SB, box.ZC, box.JC);
						// Label items keep the relative box so they can be placed again after the
						// node moves.
						items.K((object) new CPB.JIB(this, (object) node, id++, (IZ) placed, box, JIB.LabelKind));
						boxCursor.Q();
					}
				}
				nodeCursor.Q();
			}
			VGC edgeCursor = graph.KB();
			while (edgeCursor.J)
			{
				KGC edge = edgeCursor.EC;
				items.K((object) new CPB.JIB(this, (object) edge, id++, (IZ) this.GetSegment(edge), JIB.EdgeKind));
				TGC multiEdges = this.GetMultiEdges(edge);
				if (multiEdges != null && !multiEdges.Q)
				{
					JT multiCursor = multiEdges.TC();
					while (multiCursor.J)
					{
						CPB.VIB multiEdge = (CPB.VIB) multiCursor.YC;
						EZ segment = multiEdge.G(graph);
						// Multi-edges become extra edge items that share the edge as owner, so
						// edge-edge checks skip pairs among them.
						items.K((object) new CPB.JIB(this, (object) edge, id++, (IZ) segment, JIB.EdgeKind, multiEdge));
						multiCursor.Q();
					}
				}
				edgeCursor.Q();
			}
			CPB.XIB recorder = new CPB.XIB(this, true);
			YZ.M(items, recorder);
			return items;
		}
		
		/// <summary>
		/// Segment from ZY to JY, the reverse of the interval that ShortenEdge builds.
		/// </summary>
		private EZ GetSegment(KGC edge)
		{
			SZ a = graph.ZY(edge);
			SZ b = graph.JY(edge);
			return new EZ(a, b);
		}
		
		private ABC GetSubtree(DBC node)
		{
			ABC a = new ABC(node);
			RMC.T(node, a);
			return a;
		}
		
		/// <summary>
		/// Returns the first edge from node.WC(), or null if there is none. More than one edge gets
		/// a console warning but is not an error.
		/// </summary>
		private KGC GetParentEdge(DBC node)
		{
			VGC a = node.WC();
			if (a.IC > 1)
			{
				System.Console.Out.WriteLine("wrong tree structure: node " + node + " has multiple parents");
			}
			if (a.J)
				return a.EC;
			return null;
		}
		
		public virtual void  M(DBC node, OCC areas)
		{
			this.ComputeSubtreeArea(node, areas);
		}
		
		/// <summary>
		/// Area of a node (BY times MY) plus the areas of all nodes reached recursively through its
		/// FC/YC edge chain. Every visited node's total is stored in areas. Example: a 10x20 node
		/// whose children total 50 and 30 gets 280.
		/// </summary>
		private double ComputeSubtreeArea(DBC node, OCC areas)
		{
			double a = graph.BY(node) * graph.MY(node);
			KGC b = node.FC;
			while (b != null)
			{
				DBC c = b.Q;
				a = a + this.ComputeSubtreeArea(c, areas);
				b = b.YC;
			}
			areas.J(node, a);
			return a;
		}
		
		public virtual void  I(DBC root, OCC depths)
		{
			TV.G((zaldaNia.jalsaTro.Algorithms.Graph) graph, new ABC(root), depths);
		}
		
		public virtual DBC I()
		{
			return RMC.F(graph);
		}
		
		/// <summary>
		/// Applicable only when both RMC.L and RCC.P accept the graph.
		/// </summary>
		public override bool PR(OFC layoutGraph)
		{
			return RMC.L(layoutGraph) && RCC.P(layoutGraph);
		}
		
		/// <summary>
		/// Orders out-edges by the angle of their Q node around center, counted from startAngle.
		/// Larger angles come first.
		/// </summary>
		private sealed class ZIB : System.Collections.IComparer
		{
			private readonly SZ center;
			private readonly double startAngle;
			private readonly CPB outer;
			
			public ZIB(CPB outer, SZ center, double startAngle)
			{
				this.outer = outer;
				this.center = center;
				this.startAngle = startAngle;
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				SZ f = outer.graph.XM(((KGC) o1).Q);
				SZ g = outer.graph.XM(((KGC) o2).Q);
				double w1 = CPB.Angle(center, f);
				// Angles below startAngle are shifted up by 2*PI, so all angles fall in
				// [startAngle, startAngle+2*PI).
				if (w1 < startAngle)
					w1 += 2.0 * System.Math.PI;
				double w2 = CPB.Angle(center, g);
				if (w2 < startAngle)
					w2 += 2.0 * System.Math.PI;
				if (w1 < w2)
					return 1;
				if (w1 > w2)
					return - 1;
				return 0;
			}
		}
		
		/// <summary>
		/// One item for collision tests. Its kind (node, edge or label) says what owner is. shape
		/// is the current geometry, box is the node's plain bounds or the label's box relative to
		/// its node, and moved marks membership in the current moving subtree.
		/// </summary>
		internal class JIB : IZ
		{
			internal const sbyte NodeKind = (sbyte) 0;
			internal const sbyte EdgeKind = (sbyte) 1;
			internal const sbyte LabelKind = (sbyte) 2;
			
			/* sum type member */
			private System.Object owner;
			private IZ shape;
			/* sum type kind */
			private sbyte kind;
			internal int id;
			private KZ box;
			private bool moved;
			private CPB.VIB multiEdge;
			private readonly CPB outer;
			
			public JIB(CPB outer, System.Object owner, int id, IZ shape, KZ box, sbyte kind)
			{
				this.outer = outer;
				this.box = null;
				multiEdge = null;
				this.id = id;
				this.owner = owner;
				this.shape = shape;
				this.kind = kind;
				// Edge items never keep a box.
				if (kind != EdgeKind)
					this.box = box;
			}
			
			public JIB(CPB outer, System.Object owner, int id, IZ shape, sbyte kind)
			{
				this.outer = outer;
				box = null;
				multiEdge = null;
				this.id = id;
				this.owner = owner;
				this.shape = shape;
				this.kind = kind;
			}
			
			/// <summary>
			/// multiEdge is kept only for edge items, and U() reports whether one is set.
			/// </summary>
			public JIB(CPB outer, System.Object owner, int id, IZ shape, sbyte kind, CPB.VIB multiEdge)
			{
				this.outer = outer;
				box = null;
				this.multiEdge = null;
				this.id = id;
				this.owner = owner;
				this.shape = shape;
				this.kind = kind;
				if (kind == EdgeKind)
					this.multiEdge = multiEdge;
			}
			
			public virtual bool U()
			{
				return !(multiEdge == null);
			}
			
			public virtual CPB.VIB I()
			{
				return multiEdge;
			}
			
			public virtual bool F()
			{
				return moved;
			}
			
			public virtual void  G(bool value)
			{
				moved = value;
			}
			
			/// <summary>
			/// True only for node items of the current moving subtree.
			/// </summary>
			public virtual bool H()
			{
				return moved && kind == NodeKind;
			}
			
			public virtual KZ M()
			{
				return box;
			}
			
			public virtual void  G(KZ value)
			{
				box = value;
			}
			
			public virtual void  G(IZ value)
			{
				shape = value;
			}
			
			public virtual bool D()
			{
				return kind == NodeKind;
			}
			
			public virtual bool P()
			{
				return kind == EdgeKind;
			}
			
			public virtual bool L()
			{
				return kind == LabelKind;
			}
			
			public virtual System.Object R()
			{
				return owner;
			}
			
			public virtual IZ G()
			{
				return shape;
			}
			
			public virtual sbyte S()
			{
				return kind;
			}
			
			public virtual KZ Z
			{
				get
				{
					return shape.Z;
				}
			}
			
			/// <summary>
			/// Two items are equal exactly when their ids match, so ids from CreateItems must be
			/// unique.
			/// </summary>
			public override bool Equals(System.Object obj)
			{
				if (obj is CPB.JIB)
				{
					CPB.JIB j = (CPB.JIB) obj;
					return j.id == this.id;
				}
				return false;
			}
			
			public override int GetHashCode()
			{
				return id;
			}
		}
		
		/// <summary>
		/// Unordered pair of items, used as a key in initialConflicts.
		/// </summary>
		internal class QIB
		{
			internal CPB.JIB first;
			internal CPB.JIB second;
			private readonly CPB outer;
			
			public QIB(CPB outer, CPB.JIB first, CPB.JIB second)
			{
				this.outer = outer;
				this.first = first;
				this.second = second;
			}
			
			/// <summary>
			/// (A,B) equals (B,A), matching the XOR hash, which is also symmetric.
			/// </summary>
			public override bool Equals(System.Object obj)
			{
				if (obj is CPB.QIB)
				{
					CPB.QIB qib = (CPB.QIB) obj;
					if (first.id == qib.second.id && second.id == qib.first.id)
						return true;
					if (first.id == qib.first.id && second.id == qib.second.id)
						return true;
					return false;
				}
				return false;
			}
			
			public override int GetHashCode()
			{
				int hc1 = first.GetHashCode();
				int hc2 = second.GetHashCode();
				return hc1 ^ hc2;
			}
		}
		
		/// <summary>
		/// Pair callback handed to YZ.M. In recording mode it stores every real overlap in
		/// initialConflicts. Otherwise it sets overlapFound for the first overlap that is not
		/// already stored.
		/// </summary>
		internal class XIB : YZ.QT
		{
			/* returned flag */
			private bool overlapFound;
			private bool recording;
			private readonly CPB outer;
			
			public XIB(CPB outer, bool recording)
			{
				this.outer = outer;
				this.recording = recording;
				this.overlapFound = false;
				// A recording detector calls Z on the shared conflict table before it collects
				// again.
				if (recording)
					outer.initialConflicts.Z();
			}
			
			public virtual bool G()
			{
				return overlapFound;
			}
			
			private bool IsNewConflict(CPB.QIB pair)
			{
				return !outer.initialConflicts.F(pair);
			}
			
			public virtual void  H(System.Object first, System.Object second)
			{
				CPB.JIB j1 = (CPB.JIB) first;
				CPB.JIB j2 = (CPB.JIB) second;
				// Pairs whose bounding boxes do not meet are rejected before any exact test.
				if (!KZ.UC(j1.Z, j2.Z))
					return ;
				CPB.QIB pair = new CPB.QIB(outer, j1, j2);
				if (j1.L() || j2.L())
				{
					// Two labels conflict as soon as their boxes meet, with no moved-flag filter.
					if (j1.L() && j2.L())
					{
						if (recording)
							outer.initialConflicts.O(pair, pair);
						else if (IsNewConflict(pair))
							overlapFound = true;
						return ;
					}
					if (j1.D() || j2.D())
					{
						CPB.JIB nodeItem = j1.D() ? j1 : j2;
						CPB.JIB labelItem = j1.L() ? j1 : j2;
						if (!outer.I(nodeItem, labelItem))
							return ;
						if (recording)
							outer.initialConflicts.O(pair, pair);
						else if (IsNewConflict(pair))
							overlapFound = true;
						return ;
					}
					CPB.JIB label = j1.L() ? j1 : j2;
					CPB.JIB edgeItem = j1.L() ? j2 : j1;
					// In checking mode a label-edge pair counts only if exactly one side moved;
					// recording keeps them all.
					if (!outer.G(j1, j2) && !recording)
						return ;
					EZ segment = (EZ) edgeItem.G();
					if (!segment.UC(label.G().Z))
						return ;
					if (recording)
						outer.initialConflicts.O(pair, pair);
					else if (IsNewConflict(pair))
						overlapFound = true;
					return ;
				}
				if (j1.D() && j2.D())
				{
					if (!outer.G(j1, j2) && !recording)
						return ;
					if (!outer.M(j1, j2))
						return ;
					if (recording)
						outer.initialConflicts.O(pair, pair);
					else if (IsNewConflict(pair))
						overlapFound = true;
					return ;
				}
				if (j1.P() && j2.P())
				{
					KGC edge1 = (KGC) j1.R();
					KGC edge2 = (KGC) j2.R();
					// Items of the same edge, including its multi-edge copies, never conflict with
					// each other.
					if (edge1 == edge2)
						return ;
					if (!outer.G(j1, j2) && !recording)
						return ;
					EZ segment1 = (EZ) j1.G();
					EZ segment2 = (EZ) j2.G();
					if (EZ.BM(segment1, segment2) == null)
						return ;
					if (recording)
						outer.initialConflicts.O(pair, pair);
					else if (IsNewConflict(pair))
						overlapFound = true;
					return ;
				}
				if ((j1.D() && j2.P()) || (j1.P() && j2.D()))
				{
					DBC node = (DBC) (j1.D() ? j1.R() : j2.R());
					KGC edge = (KGC) (j1.P() ? j1.R() : j2.R());
					// An edge never conflicts with its own end nodes.
					if (edge.J == node)
						return ;
					if (edge.Q == node)
						return ;
					if (!outer.G(j1, j2) && !recording)
						return ;
					EZ segment = (EZ) (j1.P() ? j1.G() : j2.G());
					if (!outer.G(node, segment))
						return ;
					if (recording)
						outer.initialConflicts.O(pair, pair);
					else if (IsNewConflict(pair))
						overlapFound = true;
					return ;
				}
				// Reached only for kinds other than the three handled above.
				System.Console.Out.WriteLine("unhandled case detected");
			}
		}
		
		/// <summary>
		/// Multi-edge geometry: a segment between the two end nodes' current positions, each
		/// combined with its stored offset through SZ.H, so it follows the nodes when they move.
		/// </summary>
		internal class VIB
		{
			private KGC edge;
			private SZ sourceOffset;
			private SZ targetOffset;
			
			internal VIB(KGC edge, SZ sourceOffset, SZ targetOffset)
			{
				this.edge = edge;
				this.sourceOffset = sourceOffset;
				this.targetOffset = targetOffset;
			}
			
			internal virtual EZ G(OFC layoutGraph)
			{
				SZ s = layoutGraph.XM(edge.J);
				SZ t = layoutGraph.XM(edge.Q);
				EZ bounds = new EZ(SZ.H(s, sourceOffset), SZ.H(t, targetOffset));
				return bounds;
			}
		}
		
		/// <summary>
		/// Node order for ER's sort: larger depth first, then clearly smaller subtree area, then
		/// smaller child order.
		/// </summary>
		internal class GPB : System.Collections.IComparer, HPC.CPC
		{
			internal OCC depths;
			internal OCC areas;
			internal OCC orders;
			
			public GPB(OCC depths, OCC areas, OCC orders)
			{
				this.depths = depths;
				this.areas = areas;
				this.orders = orders;
			}
			
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				DBC a = (DBC) o1;
				DBC b = (DBC) o2;
				if (depths.W(a) < depths.W(b))
					return 1;
				if (depths.W(a) > depths.W(b))
					return - 1;
				// Areas within ClearanceTolerance of each other fall through to the order
				// comparison.
				if (IsClearlyLess(areas.W(a), areas.W(b)))
					return - 1;
				if (IsClearlyLess(areas.W(b), areas.W(a)))
					return 1;
				if (orders.W(a) < orders.W(b))
					return - 1;
				if (orders.W(a) > orders.W(b))
					return 1;
				return 0;
			}
			
			/// <summary>
			/// True when second exceeds first by more than 100. Both branches compute the same
			/// test. Example: 50 vs 200 is true, 50 vs 120 is false.
			/// </summary>
			private bool IsClearlyLess(int first, int second)
			{
				if (first < second)
				{
					if (first <= - 1)
						return first + CPB.ClearanceTolerance < second;
					return CPB.ClearanceTolerance < second - first;
				}
				return false;
			}
		}
	}
}
