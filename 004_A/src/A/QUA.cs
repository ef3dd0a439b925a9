/*
 * Shortens the edges of a tree layout by moving each child's whole subtree along its parent edge
 * in halving steps, keeping a step only when it adds no new overlap. UV finds the root and tree
 * edges, builds depth, subtree area and child round maps, sorts the nodes with ZUA and creates one
 * cell per node, label box, edge segment and multi-edge segment. An initial sweep over all cells
 * records the pairs that already conflict in conflictPairs. Each step then runs through
 * CollectCells, IsValidPlacement and HasConflict, and is rejected only for conflicts outside that
 * record. The nested cell, pair, sweep and comparer classes read the owning instance's graph and
 * maps.
 */
using A;
namespace A
{
	using System;
	internal class QUA : SB
	{
		public const sbyte aca = 0;
		public const sbyte acb = 1;
		
		/// <summary>
		/// Key passed to IR in UV to fetch the per-node shape map; when no map is returned, every
		/// node counts as a rectangle.
		/// </summary>
		public static readonly string J = "NODE_SHAPE_DP";
		
		/// <summary>
		/// Key for the per-node label box lists; the boxes are offsets from the node center, since
		/// CreateCells and GetBounds add the center to them.
		/// </summary>
		public static readonly string T = "NODE_TO_LABEL_BOXES";
		
		/// <summary>
		/// Key for the per-edge lists of DUA cells, each of whose segments must also stay at least
		/// minimalEdgeLength long.
		/// </summary>
		public static readonly string O = "EDGE_TO_MULTI_EDGES";
		
		/// <summary>
		/// ShortenEdge keeps halving its step while the remaining segment is longer than this, so
		/// the last trial step is about this long or shorter.
		/// </summary>
		private const double MinimumSegmentLength = 10D;
		/// <summary>
		/// Subtree areas must differ by more than this for ZUA to order two nodes by area.
		/// </summary>
		private const double SignificantAreaDifference = 100D;
		
		/// <summary>
		/// Results of GetEdgeState for an edge with both, neither or exactly one endpoint inside
		/// the moving subtree.
		/// </summary>
		private const sbyte EdgeInside = 0;
		private const sbyte EdgeOutside = 1;
		private const sbyte EdgeCrossing = 2;
		
		/// <summary>
		/// Lower limit for the edge and each of its multi-edge segments after a trial step; unlike
		/// the next two fields, UV does not clamp it.
		/// </summary>
		private int minimalEdgeLength = 10;
		/// <summary>
		/// Margin by which moving node shapes and the movement bounds are enlarged; UV raises it to
		/// at least 1.
		/// </summary>
		private int minimalNodeDistance = 10;
		/// <summary>
		/// Extra clearance required between a segment and a node it does not end at, used by R(VAR,
		/// LP); UV raises it to at least 1.
		/// </summary>
		private int minimalEdgeNodeDistance = 1;
		
		/// <summary>
		/// Set in UV and read by the helpers and nested classes for the rest of the run.
		/// </summary>
		private JCR graph;
		/// <summary>
		/// Pairs of cells that already conflicted before any move; filled by the initial FUA sweep
		/// and consulted so that only new conflicts reject a step.
		/// </summary>
		private OOL conflictPairs;
		private BXR nodeShapeMap;
		private BXR nodeLabelBoxesMap;
		
		private BXR multiEdgeCellsMap;
		
		/// <summary>
		/// Slots of the two-element array built by CollectCells: slot 0 holds the cells that move
		/// with the subtree, slot 1 every cell that may collide with them, moving ones included.
		/// </summary>
		private sbyte movingIndex;
		
		private sbyte candidateIndex = 1;
		
		/// <summary>
		/// Minimal edge length accessors; a new value applies from the next UV run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int U()
		{
			return this.minimalEdgeLength;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(int value)
		{
			this.minimalEdgeLength = value;
		}
		
		/// <summary>
		/// Minimal node distance accessors; a value below 1 is raised to 1 when UV runs.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int L()
		{
			return this.minimalNodeDistance;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(int value)
		{
			this.minimalNodeDistance = value;
		}
		
		/// <summary>
		/// Returns null when there is no label box map, so callers check for both null and an empty
		/// list.
		/// </summary>
		private FXR GetLabelBoxes(VAR node)
		{
			if (this.nodeLabelBoxesMap == null)
			{
				return null;
			}
			return (FXR) this.nodeLabelBoxesMap.O(node);
		}
		
		private FXR GetMultiEdgeCells(OXR edge)
		{
			if (this.multiEdgeCellsMap == null)
			{
				return null;
			}
			return (FXR) this.multiEdgeCellsMap.O(edge);
		}
		
		/// <summary>
		/// A node is a rectangle when no shape map exists or its value is 0, and a circle only when
		/// the map gives 1; any other value makes both tests false.
		/// </summary>
		private bool IsRectangle(VAR node)
		{
			return this.nodeShapeMap == null || this.nodeShapeMap.F(node) == 0;
		}
		
		private bool IsCircle(VAR node)
		{
			return this.nodeShapeMap != null && this.nodeShapeMap.F(node) == 1;
		}
		
		public override void UV(JCR layoutGraph)
		{
			// conflictPairs must exist before CreateCells, because its initial FUA sweep stores
			// pairs in it.
			this.conflictPairs = new OOL();
			this.graph = layoutGraph;
			this.nodeShapeMap = layoutGraph.IR(J);
			this.nodeLabelBoxesMap = layoutGraph.IR(T);
			this.multiEdgeCellsMap = layoutGraph.IR(O);
			
			// Clamping keeps the enlargement margin and the edge clearance at least 1 even if a
			// caller set 0 or less.
			this.minimalNodeDistance = System.Math.Max(1, this.minimalNodeDistance);
			this.minimalEdgeNodeDistance = System.Math.Max(1, this.minimalEdgeNodeDistance);
			
			// Tree edges are gathered from the root returned by S(); RZR.Z is applied to each
			// edge's layout before shortening and again afterwards, the second time after PR on
			// the edge.
			VAR root = this.S();
			YXR treeEdges = ULR.K((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, root);
			PXR edgeCursor = treeEdges.ZA();
			
			while (edgeCursor.Q)
			{
				OXR edge = edgeCursor.UR;
				RZR.Z(layoutGraph.ZL(edge));
				edgeCursor.P();
			}
			
			// Nodes are sorted with ZUA, and the parent edge of each non-root node is then
			// shortened in that order, so earlier moves change the positions later steps start
			// from.
			TAR nodes = new TAR(layoutGraph.CA());
			KRR depthMap = layoutGraph.XL();
			this.S(root, depthMap);
			KRR areaMap = layoutGraph.XL();
			this.L(root, areaMap);
			KRR roundMap = layoutGraph.XL();
			this.CalculateChildOrder(roundMap);
			nodes.XA(new QUA.ZUA(depthMap, areaMap, roundMap));
			// CreateCells also runs the initial conflict sweep, so it has to come after the maps
			// are read and before any node moves.
			FXR cells = this.CreateCells();
			// Shared by all ShortenEdge calls; StoreCenters overwrites the entries of the current
			// subtree before each trial step.
			KRR savedCenters = layoutGraph.XL();
			
			for (IRR nodeCursor = nodes.EA(); nodeCursor.Q; nodeCursor.P())
			{
				VAR node = nodeCursor.IR;
				// The root has no parent edge and is never moved.
				if (node != root)
				{
					OXR parentEdge = this.GetParentEdge(node);
					this.ShortenEdge(parentEdge, savedCenters, cells);
				}
			}
			
			edgeCursor = treeEdges.ZA();
			while (edgeCursor.Q)
			{
				OXR edge = edgeCursor.UR;
				layoutGraph.PR(edge);
				RZR.Z(layoutGraph.ZL(edge));
				edgeCursor.P();
			}
			
			// The temporary node maps are released with AL once every edge is done.
			layoutGraph.AL(savedCenters);
			layoutGraph.AL(roundMap);
			layoutGraph.AL(depthMap);
			layoutGraph.AL(areaMap);
		}
		
		/// <summary>
		/// Gives the children of each node with TR above 4 a round number: the out-edges are sorted
		/// by angle around the node, then every other remaining child is taken per round. Children
		/// of other nodes get no entry written here.
		/// </summary>
		private void CalculateChildOrder(KRR roundMap)
		{
			for (IRR nodeCursor = this.graph.CA(); nodeCursor.Q; nodeCursor.P())
			{
				VAR node = nodeCursor.IR;
				if (node.TR <= 4)
				{
					continue;
				}
				IP center = this.graph.EL(node);
				// Without a parent (JR is 0) the angular sweep starts at π; otherwise it starts at
				// the direction from the node to the center of node.KR.Q.
				IP parentCenter = node.JR > 0 ? this.graph.EL(node.KR.Q) : null;
				double referenceAngle = parentCenter == null ? System.Math.PI : Angle(center, parentCenter);
				System.Collections.IComparer comparer = new QUA.AngleComparer(this, center, referenceAngle);
				YXR outEdges = new YXR(node.QR());
				outEdges.XA(comparer);
				TAR children = new TAR();
				for (PXR edgeCursor = outEdges.ZA(); edgeCursor.Q; edgeCursor.P())
				{
					children.K(edgeCursor.UR.P);
				}
				
				// The loop ends only once the list is empty, so ZR must remove the child it
				// returns. With five sorted children a to e, round 1 takes a, c and e, round 2
				// takes b and round 3 takes d, since take restarts as true each round.
				int round = 1;
				while (!children.P)
				{
					bool take = true;
					IRR childCursor = children.EA();
					while (childCursor.Q)
					{
						if (take)
						{
							roundMap.P(children.ZR(childCursor), round);
						}
						take = !take;
						childCursor.P();
					}
					round++;
				}
			}
		}
		
		/// <summary>
		/// Atan2 angle from source to target in (-π, π]; e.g. a target directly along positive x
		/// gives 0 and one along positive y gives π/2.
		/// </summary>
		private static double Angle(IP source, IP target)
		{
			double x = target.R - source.R;
			double y = target.L - source.L;
			return System.Math.Atan2(y, x);
		}
		
		/// <summary>
		/// Used by ShortenEdge both as the end of the trial displacement and as the split point of
		/// the segment.
		/// </summary>
		private IP Midpoint(LP segment)
		{
			return IP.T(segment.H, segment.XR);
		}
		
		/// <summary>
		/// Moves the subtree below the edge's P node in the direction from the edge's PS point to
		/// its YS point by binary search: each trial moves by half the remaining segment, an
		/// accepted trial keeps the far half, and a rejected one restores the centers and keeps the
		/// near half.
		/// </summary>
		private void ShortenEdge(OXR edge, KRR savedCenters, FXR cells)
		{
			VAR child = edge.P;
			// Marks the child and all its descendants; the marks decide which cells count as
			// moving in CollectCells.
			KRR subtreeMarks = UZL.R(new bool[this.graph.RA]);
			TAR subtree = this.GetSubtree(child);
			for (IRR nodeCursor = subtree.EA(); nodeCursor.Q; nodeCursor.P())
			{
				subtreeMarks.Z(nodeCursor.IR, true);
			}
			
			LP segment = new LP(this.graph.PS(edge), this.graph.YS(edge));
			// Bounds and cell lists are computed once for the full segment, so every trial step
			// reuses the same prefiltered lists.
			OP movementBounds = this.GetMovementBounds(segment, subtree, this.minimalNodeDistance);
			FXR[] cellLists = this.CollectCells(subtreeMarks, movementBounds, cells);
			
			// E.g. with length 80: the first trial moves 40; accepted, the far half (40 long)
			// remains and the next trial moves 20 further, rejected, the near half remains and the
			// next trial moves 20 from the start. When the remaining length reaches 10 or less the
			// loop stops, so the subtree ends up moved by 0, 10, 20 and so on up to 70.
			while (segment.UR() > MinimumSegmentLength)
			{
				this.StoreCenters(subtree.EA(), savedCenters);
				IP start = segment.H;
				IP middle = this.Midpoint(segment);
				// The displacement is measured from the segment start in original coordinates;
				// after an accepted step the start becomes the old midpoint, where the subtree
				// already stands.
				RZR.SR(this.graph, subtree.EA(), middle.U - start.U, middle.W - start.W);
				if (!this.IsValidPlacement(edge, cellLists))
				{
					segment = new LP(segment.H, this.Midpoint(segment));
					this.RestoreCenters(subtree.EA(), savedCenters);
				}
				else
				{
					segment = new LP(this.Midpoint(segment), segment.XR);
				}
			}
		}
		
		/// <summary>
		/// Splits all cells into a moving list and a candidate list, keeping only cells whose shape
		/// reaches the movement bounds. Moving cells get shapes rebuilt from current positions and
		/// go in both lists; cells flagged as moving from an earlier edge are rebuilt and
		/// unflagged. Other cells keep their stored shape.
		/// </summary>
		private FXR[] CollectCells(KRR subtreeMarks, OP bounds, FXR cells)
		{
			FXR[] cellLists = new FXR[2];
			cellLists[this.movingIndex] = new FXR();
			cellLists[this.candidateIndex] = new FXR();
			for (ZY cursor = cells.QR(); cursor.Q; cursor.P())
			{
				QUA.CUA cell = (QUA.CUA) cursor.AR;
				if (cell.T())
				{
					VAR node = (VAR) cell.M();
					bool moving = subtreeMarks.K(node);
					if (moving)
					{
						OP shape = this.graph.SS(node);
						// Moving node shapes are enlarged by minimalNodeDistance so a plain
						// overlap test also enforces that distance; the unenlarged box is kept as
						// the original box.
						OP area = Enlarge(shape, this.minimalNodeDistance);
						cell.R((RP) area);
						cell.R(shape);
						cell.R(moving);
						if (OP.WR(area, bounds))
						{
							cellLists[this.movingIndex].K(cell);
							cellLists[this.candidateIndex].K(cell);
						}
					}
					else if (!cell.O())
					{
						if (OP.WR(cell.Z, bounds))
						{
							cellLists[this.candidateIndex].K(cell);
						}
					}
					else
					{
						// Flagged from an earlier edge, so the enlarged shape is replaced by the
						// plain box and the flag cleared.
						OP shape = this.graph.SS(node);
						cell.R((RP) shape);
						cell.R(shape);
						cell.R(false);
						if (OP.WR(shape, bounds))
						{
							cellLists[this.candidateIndex].K(cell);
						}
					}
				}
				else if (cell.I())
				{
					// Label boxes are center offsets, so the absolute area is rebuilt from the
					// current center for moving labels and for labels flagged from before.
					bool moving = subtreeMarks.K(cell.M());
					if (moving || cell.O())
					{
						VAR node = (VAR) cell.M();
						IP center = this.graph.EL(node);
						OP box = cell.L();
						OP area = new OP(center.U + box.JA, center.W + box.TA, box.YR, box.PR);
						cell.R((RP) area);
						cell.R(moving);
						if (OP.WR(area, bounds))
						{
							if (moving)
							{
								cellLists[this.movingIndex].K(cell);
							}
							cellLists[this.candidateIndex].K(cell);
						}
					}
					else if (OP.WR(cell.Z, bounds))
					{
						cellLists[this.candidateIndex].K(cell);
					}
				}
				else
				{
					OXR edge = (OXR) cell.M();
					// An edge counts as moving when either endpoint is in the subtree, including
					// the edge that joins the subtree to the rest.
					bool moving = subtreeMarks.K(edge.Q) || subtreeMarks.K(edge.P);
					if (moving || cell.O())
					{
						// Multi-edge cells get their segment from the DUA; plain edge cells use
						// the segment between the edge's YS and PS points.
						LP segment = cell.W() ? cell.S().R(this.graph) : this.GetEdgeSegment(edge);
						cell.R((RP) segment);
						cell.R(moving);
						if (OP.WR(segment.Z, bounds))
						{
							if (moving)
							{
								cellLists[this.movingIndex].K(cell);
							}
							cellLists[this.candidateIndex].K(cell);
						}
					}
					else if (OP.WR(cell.Z, bounds))
					{
						cellLists[this.candidateIndex].K(cell);
					}
				}
			}
			return cellLists;
		}
		
		/// <summary>
		/// Box swept by the subtree over the whole segment: each node's box, labels included, is
		/// stretched by the segment vector on the side it points to, and the union is widened by
		/// margin. E.g. a box at x 0 to 20 with dx = -30 covers x -30 to 20.
		/// </summary>
		private OP GetMovementBounds(LP segment, TAR nodes, double margin)
		{
			double dx = segment.XR.U - segment.H.U;
			double dy = segment.XR.W - segment.H.W;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			IRR nodeCursor = nodes.EA();
			while (nodeCursor.Q)
			{
				VAR node = nodeCursor.IR;
				// Called per node with margin 0, so the margin is added only once at the end.
				OP layout = this.GetBounds(this.graph, new TAR(node).EA(), 0D);
				if (dx > 0D)
				{
					minX = System.Math.Min(minX, layout.JA);
					maxX = System.Math.Max(maxX, layout.JA + layout.YR + dx);
				}
				else
				{
					minX = System.Math.Min(minX, layout.JA + dx);
					maxX = System.Math.Max(maxX, layout.JA + layout.YR);
				}
				if (dy > 0D)
				{
					minY = System.Math.Min(minY, layout.TA);
					maxY = System.Math.Max(maxY, layout.TA + layout.PR + dy);
				}
				else
				{
					minY = System.Math.Min(minY, layout.TA + dy);
					maxY = System.Math.Max(maxY, layout.TA + layout.PR);
				}
				nodeCursor.P();
			}
			return new OP(minX - margin, minY - margin, maxX - minX + 2D * margin, maxY - minY + 2D * margin);
		}
		
		/// <summary>
		/// Union of the nodes' layout boxes and their label boxes, widened by margin; an empty
		/// cursor gives a box at the origin with width and height -1.
		/// </summary>
		private OP GetBounds(JCR layoutGraph, IRR nodes, double margin)
		{
			if (!nodes.Q)
			{
				return new OP(0D, 0D, -1D, -1D);
			}
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				JGR layout = layoutGraph.ZL(node);
				minX = System.Math.Min(minX, layout.W);
				minY = System.Math.Min(minY, layout.M);
				maxX = System.Math.Max(maxX, layout.W + layout.I);
				maxY = System.Math.Max(maxY, layout.M + layout.V);
				FXR labelBoxes = this.GetLabelBoxes(node);
				if (labelBoxes != null && !labelBoxes.P)
				{
					IP center = this.graph.EL(node);
					for (ZY cursor = labelBoxes.QR(); cursor.Q; cursor.P())
					{
						OP box = (OP) cursor.AR;
						minX = System.Math.Min(minX, center.U + box.JA);
						minY = System.Math.Min(minY, center.W + box.TA);
						maxX = System.Math.Max(maxX, center.U + box.JA + box.YR);
						maxY = System.Math.Max(maxY, center.W + box.TA + box.PR);
					}
				}
				nodes.P();
			}
			return new OP(minX - margin, minY - margin, maxX - minX + 2D * margin, maxY - minY + 2D * margin);
		}
		
		/// <summary>
		/// Saves each node's current center so RestoreCenters can undo a rejected step; both
		/// methods use up the cursor they are given, so each call needs a fresh one.
		/// </summary>
		private void StoreCenters(IRR nodes, KRR savedCenters)
		{
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				savedCenters.D(node, this.graph.EL(node));
				nodes.P();
			}
		}
		
		private void RestoreCenters(IRR nodes, KRR savedCenters)
		{
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				this.graph.US(node, (IP) savedCenters.O(node));
				nodes.P();
			}
		}
		
		/// <summary>
		/// Half the larger of RS and AS, used as the radius of circle nodes.
		/// </summary>
		private double GetRadius(VAR node)
		{
			return System.Math.Max(this.graph.RS(node), this.graph.AS(node)) * 0.5D;
		}
		
		private sbyte GetEdgeState(OXR edge, KRR subtreeMarks)
		{
			bool sourceInside = subtreeMarks.K(edge.Q);
			bool targetInside = subtreeMarks.K(edge.P);
			if (sourceInside && targetInside)
			{
				return EdgeInside;
			}
			if (sourceInside || targetInside)
			{
				return EdgeCrossing;
			}
			return EdgeOutside;
		}
		
		/// <summary>
		/// Accepts a trial position only if the edge and each of its multi-edge segments are still
		/// at least minimalEdgeLength long and HasConflict finds no unrecorded conflict; the length
		/// tests run first, so a failure skips the sweep.
		/// </summary>
		private bool IsValidPlacement(OXR edge, FXR[] cellLists)
		{
			double length = IP.I(this.graph.YS(edge), this.graph.PS(edge));
			if (length < this.minimalEdgeLength)
			{
				return false;
			}
			FXR multiEdgeCells = this.GetMultiEdgeCells(edge);
			if (multiEdgeCells != null)
			{
				ZY cursor = multiEdgeCells.QR();
				while (cursor.Q)
				{
					QUA.DUA cell = (QUA.DUA) cursor.AR;
					length = cell.R(this.graph).UR();
					if (length < this.minimalEdgeLength)
					{
						return false;
					}
					cursor.P();
				}
			}
			return !this.HasConflict(cellLists, edge);
		}
		
		/// <summary>
		/// Collects the points where the segment crosses each side of the rectangle, then the
		/// corners lying on it; returns null instead of an empty array when there are none.
		/// </summary>
		private static IP[] GetIntersections(OP rectangle, LP segment)
		{
			IP topLeft = rectangle.VA;
			IP bottomLeft = new IP(topLeft.R, topLeft.L + rectangle.PR);
			IP bottomRight = new IP(bottomLeft.R + rectangle.YR, bottomLeft.L);
			IP topRight = new IP(bottomRight.R, topLeft.L);
			FXR points = new FXR();
			IP intersection = LP.RL(new LP(topLeft, bottomLeft), segment);
			if (intersection != null)
			{
				points.K(intersection);
			}
			intersection = LP.RL(new LP(topRight, bottomRight), segment);
			if (intersection != null)
			{
				points.K(intersection);
			}
			intersection = LP.RL(new LP(topLeft, topRight), segment);
			if (intersection != null)
			{
				points.K(intersection);
			}
			intersection = LP.RL(new LP(bottomLeft, bottomRight), segment);
			if (intersection != null)
			{
				points.K(intersection);
			}
			if (segment.WR(topLeft))
			{
				points.K(topLeft);
			}
			if (segment.WR(topRight))
			{
				points.K(topRight);
			}
			if (segment.WR(bottomLeft))
			{
				points.K(bottomLeft);
			}
			if (segment.WR(bottomRight))
			{
				points.K(bottomRight);
			}
			if (points.P)
			{
				return null;
			}
			IP[] result = new IP[points.Count];
			int index = 0;
			for (ZY cursor = points.QR(); cursor.Q; cursor.P())
			{
				result[index++] = (IP) cursor.AR;
			}
			return result;
		}
		
		/// <summary>
		/// Gap between two rectangles along the line joining their centers: 0 when they intersect,
		/// otherwise the distance between the first intersection GetIntersections reports for each
		/// rectangle.
		/// </summary>
		private static double Distance(OP first, OP second)
		{
			if (OP.WR(first, second))
			{
				return 0D;
			}
			IP firstCenter = new IP(first.JA + first.YR * 0.5D, first.TA + first.PR * 0.5D);
			IP secondCenter = new IP(second.JA + second.YR * 0.5D, second.TA + second.PR * 0.5D);
			LP connection = new LP(firstCenter, secondCenter);
			IP firstPoint = GetIntersections(first, connection)[0];
			IP secondPoint = GetIntersections(second, connection)[0];
			return IP.I(firstPoint, secondPoint);
		}
		
		/// <summary>
		/// 0 for a point inside the rectangle, otherwise the smallest distance to any of its four
		/// sides.
		/// </summary>
		private static double Distance(OP rectangle, IP point)
		{
			if (rectangle.MR(point))
			{
				return 0D;
			}
			IP topLeft = rectangle.VA;
			IP bottomLeft = new IP(topLeft.R, topLeft.L + rectangle.PR);
			IP bottomRight = new IP(bottomLeft.R + rectangle.YR, bottomLeft.L);
			IP topRight = new IP(bottomRight.R, topLeft.L);
			LP left = new LP(topLeft, bottomLeft);
			double distance = Distance(left, point);
			LP right = new LP(topRight, bottomRight);
			distance = System.Math.Min(distance, Distance(right, point));
			LP top = new LP(topLeft, topRight);
			distance = System.Math.Min(distance, Distance(top, point));
			LP bottom = new LP(bottomLeft, bottomRight);
			distance = System.Math.Min(distance, Distance(bottom, point));
			return distance;
		}
		
		/// <summary>
		/// Node-node overlap on the cells' current shapes, which include the minimalNodeDistance
		/// enlargement for moving nodes. Two rectangles conflict as soon as the boxes intersect.
		/// Circles use half their larger side as radius: centers 30 apart with radii 10 and 15 give
		/// 30 - 25 = 5, so no conflict.
		/// </summary>
		internal bool L(QUA.CUA first, QUA.CUA second)
		{
			VAR firstNode = (VAR) first.M();
			VAR secondNode = (VAR) second.M();
			if (!OP.WR(first.Z, second.Z))
			{
				return false;
			}
			if (this.IsRectangle(firstNode) && this.IsRectangle(secondNode))
			{
				return true;
			}
			if (this.IsCircle(firstNode) && this.IsCircle(secondNode))
			{
				double firstRadius = System.Math.Max(first.Z.YR, first.Z.PR) * 0.5D;
				double secondRadius = System.Math.Max(second.Z.YR, second.Z.PR) * 0.5D;
				return IP.I(this.graph.EL(firstNode), this.graph.EL(secondNode)) - firstRadius - secondRadius < 0D;
			}
			// Mixed case: the rectangle is treated as the circle through its corners, with half
			// its diagonal as radius.
			QUA.CUA rectangleCell = this.IsRectangle(firstNode) ? first : second;
			QUA.CUA circleCell = this.IsCircle(firstNode) ? first : second;
			double width = rectangleCell.Z.YR;
			double height = rectangleCell.Z.PR;
			double halfDiagonal = System.Math.Sqrt(height * height + width * width) * 0.5D;
			double radius = System.Math.Max(circleCell.Z.YR, circleCell.Z.PR) * 0.5D;
			return IP.I(this.graph.EL(firstNode), this.graph.EL(secondNode)) - radius - halfDiagonal < 0D;
		}
		
		/// <summary>
		/// Edge-node conflict: after a bounding box test, the distance from the node center to the
		/// segment must exceed the node's radius, or for other shapes the distance from center to
		/// XS, plus minimalEdgeNodeDistance.
		/// </summary>
		internal bool R(VAR node, LP segment)
		{
			if (!OP.WR(this.graph.SS(node), segment.Z))
			{
				return false;
			}
			double distance;
			if (this.IsCircle(node))
			{
				distance = Distance(segment, this.graph.EL(node)) - this.GetRadius(node) - this.minimalEdgeNodeDistance;
			}
			else
			{
				double halfDiagonal = IP.I(this.graph.EL(node), this.graph.XS(node));
				distance = Distance(segment, this.graph.EL(node)) - halfDiagonal - this.minimalEdgeNodeDistance;
			}
			return distance < 0D;
		}
		
		/// <summary>
		/// Grows the box by margin on every side; e.g. a 20 by 10 box at (0, 0) with margin 5
		/// becomes 30 by 20 at (-5, -5).
		/// </summary>
		private static OP Enlarge(OP rectangle, double margin)
		{
			IP topLeft = rectangle.VA;
			return new OP(topLeft.U - margin, topLeft.W - margin, rectangle.YR + 2D * margin, rectangle.PR + 2D * margin);
		}
		
		/// <summary>
		/// Same three shape cases as L, but on live node geometry: true when the clearance exceeds
		/// minimalNodeDistance, or for two rectangles when the first box, enlarged by it, does not
		/// touch the second.
		/// </summary>
		private bool HasSufficientDistance(VAR first, VAR second)
		{
			if (this.IsCircle(first) && this.IsCircle(second))
			{
				double distance = IP.I(this.graph.EL(first), this.graph.EL(second)) - this.GetRadius(first) - this.GetRadius(second);
				return distance > this.minimalNodeDistance;
			}
			if (this.IsRectangle(first) && this.IsRectangle(second))
			{
				OP area = Enlarge(this.graph.SS(first), this.minimalNodeDistance);
				return !OP.WR(area, this.graph.SS(second));
			}
			VAR rectangleNode = this.IsRectangle(first) ? first : second;
			VAR circleNode = this.IsCircle(first) ? first : second;
			double halfDiagonal = IP.I(this.graph.EL(rectangleNode), this.graph.XS(rectangleNode));
			double gap = IP.I(this.graph.EL(first), this.graph.EL(second)) - halfDiagonal - this.GetRadius(circleNode);
			return gap > this.minimalNodeDistance;
		}
		
		/// <summary>
		/// Clearance between two nodes by shape case, clamped at 0 so overlapping shapes give 0
		/// rather than a negative value.
		/// </summary>
		private double NodeDistance(VAR first, VAR second)
		{
			double distance;
			if (this.IsCircle(first) && this.IsCircle(second))
			{
				distance = IP.I(this.graph.EL(first), this.graph.EL(second)) - this.GetRadius(first) - this.GetRadius(second);
			}
			else if (this.IsRectangle(first) && this.IsRectangle(second))
			{
				distance = Distance(this.graph.SS(first), this.graph.SS(second));
			}
			else
			{
				VAR rectangleNode = this.IsRectangle(first) ? first : second;
				VAR circleNode = this.IsCircle(first) ? first : second;
				distance = Distance(this.graph.SS(rectangleNode), this.graph.EL(circleNode)) - this.GetRadius(circleNode);
			}
			return System.Math.Max(0D, distance);
		}
		
		/// <summary>
		/// 0 when the segments cross; otherwise the smallest of the four endpoint-to-segment
		/// distances, which for non-crossing segments is their exact distance.
		/// </summary>
		private static double Distance(LP first, LP second)
		{
			if (LP.RL(first, second) != null)
			{
				return 0D;
			}
			double distance = Distance(first, second.H);
			distance = System.Math.Min(distance, Distance(first, second.XR));
			distance = System.Math.Min(distance, Distance(second, first.H));
			distance = System.Math.Min(distance, Distance(second, first.XR));
			return distance;
		}
		
		/// <summary>
		/// 0 when WR reports the segment touching the rectangle, otherwise the smallest distance
		/// from the segment to any of the four sides.
		/// </summary>
		private static double Distance(OP rectangle, LP segment)
		{
			if (segment.WR(rectangle))
			{
				return 0D;
			}
			IP topLeft = rectangle.VA;
			IP bottomLeft = new IP(topLeft.R, topLeft.L + rectangle.PR);
			IP bottomRight = new IP(bottomLeft.R + rectangle.YR, bottomLeft.L);
			IP topRight = new IP(bottomRight.R, topLeft.L);
			LP left = new LP(topLeft, bottomLeft);
			LP right = new LP(topRight, bottomRight);
			LP top = new LP(topLeft, topRight);
			LP bottom = new LP(bottomLeft, bottomRight);
			double distance = Distance(segment, left);
			distance = System.Math.Min(distance, Distance(segment, right));
			distance = System.Math.Min(distance, Distance(segment, top));
			distance = System.Math.Min(distance, Distance(segment, bottom));
			return distance;
		}
		
		/// <summary>
		/// Circle nodes subtract their radius from the center-to-segment distance; other nodes
		/// measure from their box; the result is clamped at 0.
		/// </summary>
		private double GetNodeEdgeDistance(VAR node, OXR edge)
		{
			double distance;
			LP segment = this.GetEdgeSegment(edge);
			if (this.IsCircle(node))
			{
				distance = Distance(segment, this.graph.EL(node)) - this.GetRadius(node);
			}
			else
			{
				distance = Distance(this.graph.SS(node), segment);
			}
			return System.Math.Max(0D, distance);
		}
		
		/// <summary>
		/// Node-label overlap, tested against the node's original box rather than its enlarged
		/// shape, so labels need no extra node distance. Rectangles conflict on intersection;
		/// circles compare center distance with node radius plus half the label diagonal.
		/// </summary>
		internal bool S(QUA.CUA nodeCell, QUA.CUA labelCell)
		{
			VAR node = (VAR) nodeCell.M();
			OP labelBounds = labelCell.Z;
			if (!OP.WR(nodeCell.L(), labelBounds))
			{
				return false;
			}
			if (this.IsRectangle(node))
			{
				return true;
			}
			double halfDiagonal = System.Math.Sqrt(labelBounds.PR * labelBounds.PR + labelBounds.YR * labelBounds.YR) * 0.5D;
			double radius = System.Math.Max(nodeCell.L().YR, nodeCell.L().PR) * 0.5D;
			IP labelCenter = new IP(labelBounds.JA + labelBounds.YR * 0.5D, labelBounds.TA + labelBounds.PR * 0.5D);
			return IP.I(this.graph.EL(node), labelCenter) - radius - halfDiagonal < 0D;
		}
		
		/// <summary>
		/// True when exactly one of the two cells is flagged as moving; FUA applies this outside
		/// the initial pass to skip pairs where both or neither move.
		/// </summary>
		internal bool R(QUA.CUA first, QUA.CUA second)
		{
			int movingCount = first.O() ? 1 : 0;
			movingCount += second.O() ? 1 : 0;
			return movingCount == 1;
		}
		
		/// <summary>
		/// Distance from a point to a segment. E.g. segment (0, 0) to (10, 0) and point (3, 4): dot
		/// 30 &gt; 0, flipped vector (7, -4) with dot 70 &gt; 0, projection squared 4900 / 100 =
		/// 49, and 65 - 49 = 16 gives 4.
		/// </summary>
		private static double Distance(LP segment, IP point)
		{
			double x1 = segment.H.R;
			double x2 = segment.XR.R;
			double y1 = segment.H.L;
			double y2 = segment.XR.L;
			double px = point.U;
			double py = point.W;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			// If the point projects before the start (dot ≤ 0), the result is its distance to the
			// start; the vector is then taken from the point to the end, and if it projects past
			// the end the result is the distance to the end; only in between is the projection
			// subtracted.
			double projectionSquared = 0D;
			double dot = px * x2 + py * y2;
			if (dot > 0D)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot > 0D)
				{
					projectionSquared = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double distanceSquared = px * px + py * py - projectionSquared;
			// Floating point rounding can make the difference slightly negative, so it is clamped
			// to 0 before the square root.
			if (distanceSquared < 0D)
			{
				return 0D;
			}
			return System.Math.Sqrt(distanceSquared);
		}
		
		/// <summary>
		/// Rebuilds the shapes of the moving cells at the trial position and takes their joint
		/// bounding box. The moving cells plus the candidates that reach into that box are then
		/// passed with a non-initial FUA to XP.L, and the FUA's R result tells whether any pair
		/// outside conflictPairs conflicts.
		/// </summary>
		private bool HasConflict(FXR[] cellLists, OXR edge)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for (ZY cursor = cellLists[this.movingIndex].QR(); cursor.Q; cursor.P())
			{
				QUA.CUA cell = (QUA.CUA) cursor.AR;
				if (cell.T())
				{
					VAR node = (VAR) cell.M();
					OP shape = this.graph.SS(node);
					OP area = Enlarge(shape, this.minimalNodeDistance);
					cell.R(shape);
					cell.R((RP) area);
					minX = System.Math.Min(minX, area.JA);
					minY = System.Math.Min(minY, area.TA);
					maxX = System.Math.Max(maxX, area.JA + area.YR);
					maxY = System.Math.Max(maxY, area.TA + area.PR);
				}
				else if (cell.U())
				{
					OXR cellEdge = (OXR) cell.M();
					LP segment = cell.W() ? cell.S().R(this.graph) : this.GetEdgeSegment(cellEdge);
					cell.R((RP) segment);
					// The plain cell of the edge being shortened is left out of the box; its
					// multi-edge cells still count.
					if (cellEdge != edge || cell.W())
					{
						OP segmentBounds = segment.Z;
						minX = System.Math.Min(minX, segmentBounds.JA);
						minY = System.Math.Min(minY, segmentBounds.TA);
						maxX = System.Math.Max(maxX, segmentBounds.JA + segmentBounds.YR);
						maxY = System.Math.Max(maxY, segmentBounds.TA + segmentBounds.PR);
					}
				}
				else
				{
					VAR node = (VAR) cell.M();
					IP center = this.graph.EL(node);
					OP box = cell.L();
					OP area = new OP(center.U + box.JA, center.W + box.TA, box.YR, box.PR);
					cell.R((RP) area);
					minX = System.Math.Min(minX, area.JA);
					minY = System.Math.Min(minY, area.TA);
					maxX = System.Math.Max(maxX, area.JA + area.YR);
					maxY = System.Math.Max(maxY, area.TA + area.PR);
				}
			}
			OP bounds = new OP(minX, minY, maxX - minX, maxY - minY);
			FXR candidates = new FXR();
			for (ZY cursor = cellLists[this.candidateIndex].QR(); cursor.Q; cursor.P())
			{
				QUA.CUA cell = (QUA.CUA) cursor.AR;
				// Moving cells always join the sweep; a fixed cell joins only if it touches the
				// box.
				if (cell.O() || OP.WR(cell.Z, bounds))
				{
					candidates.K(cell);
				}
			}
			QUA.FUA sweep = new QUA.FUA(this, false);
			XP.L(candidates, sweep);
			return sweep.R();
		}

		/// <returns> the cells of all nodes, node labels, edges and multi-edges </returns>
		private FXR CreateCells()
		{
			// Ids start at 1 and grow by one per cell; CUA and GUA equality and hashing rely on
			// them being distinct. Node cells store the absolute box as shape and original box,
			// label cells the absolute area plus the center-relative box, edge cells only their
			// segment.
			FXR cells = new FXR();
			int id = 1;
			for (IRR nodeCursor = this.graph.CA(); nodeCursor.Q; nodeCursor.P())
			{
				VAR node = nodeCursor.IR;
				cells.K(new QUA.CUA(this, node, id++, (RP) this.graph.SS(node), this.graph.SS(node), 0));
				FXR labelBoxes = this.GetLabelBoxes(node);
				if (labelBoxes != null && !labelBoxes.P)
				{
					IP center = this.graph.EL(node);
					for (ZY cursor = labelBoxes.QR(); cursor.Q; cursor.P())
					{
						OP box = (OP) cursor.AR;
						OP area = new OP(center.U + box.JA, center.W + box.TA, box.YR, box.PR);
						cells.K(new QUA.CUA(this, node, id++, (RP) area, box, 2));
					}
				}
			}
			for (PXR edgeCursor = this.graph.GA(); edgeCursor.Q; edgeCursor.P())
			{
				OXR edge = edgeCursor.UR;
				cells.K(new QUA.CUA(this, edge, id++, (RP) this.GetEdgeSegment(edge), 1));
				FXR multiEdgeCells = this.GetMultiEdgeCells(edge);
				if (multiEdgeCells != null && !multiEdgeCells.P)
				{
					for (ZY cursor = multiEdgeCells.QR(); cursor.Q; cursor.P())
					{
						QUA.DUA multiEdgeCell = (QUA.DUA) cursor.AR;
						LP segment = multiEdgeCell.R(this.graph);
						cells.K(new QUA.CUA(this, edge, id++, (RP) segment, 1, multiEdgeCell));
					}
				}
			}
			// The initial sweep records every conflict already present, so a layout that starts
			// with overlaps can still be shortened.
			QUA.FUA sweep = new QUA.FUA(this, true);
			XP.L(cells, sweep);
			return cells;
		}

		private LP GetEdgeSegment(OXR edge)
		{
			return new LP(this.graph.YS(edge), this.graph.PS(edge));
		}
		
		private TAR GetSubtree(VAR root)
		{
			// The list starts with root itself, so the moved set always contains the child.
			TAR subtree = new TAR(root);
			ULR.D(root, subtree);
			return subtree;
		}
		
		/// <summary>
		/// Returns the first incoming edge, or null if there is none; more than one only produces a
		/// console message, and the first is still used.
		/// </summary>
		private OXR GetParentEdge(VAR node)
		{
			PXR inEdges = node.ZR();
			if (inEdges.LR > 1)
			{
				System.Console.Out.WriteLine("wrong tree structure: node " + node + " has multiple parents");
			}
			if (inEdges.Q)
			{
				return inEdges.UR;
			}
			return null;
		}
		
		public virtual void L(VAR node, KRR areaMap)
		{
			this.CalculateSubtreeArea(node, areaMap);
		}
		
		/// <summary>
		/// Recursive sum of width times height over the subtree, walking the child edges through OR
		/// and AR; recursion depth equals the subtree height. E.g. a 10 by 10 node with two 5 by 4
		/// leaves gets 100 + 20 + 20 = 140.
		/// </summary>
		private double CalculateSubtreeArea(VAR node, KRR areaMap)
		{
			double area = this.graph.RS(node) * this.graph.AS(node);
			OXR edge = node.OR;
			while (edge != null)
			{
				VAR child = edge.P;
				area += this.CalculateSubtreeArea(child, areaMap);
				edge = edge.AR;
			}
			areaMap.Q(node, area);
			return area;
		}
		
		public virtual void S(VAR node, KRR map)
		{
			FN.R((zaldaNia.jalsaTro.Algorithms.Graph) this.graph, new TAR(node), map);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual VAR S()
		{
			return ULR.O(this.graph);
		}
		
		/// <summary>
		/// Layout runs only when both ULR.I and URR.U accept the graph.
		/// </summary>
		public override bool SV(JCR layoutGraph)
		{
			return ULR.I(layoutGraph) && URR.U(layoutGraph);
		}
		
		/// <summary>
		/// Orders out-edges by the angle of their P node around center so the sweep starts at
		/// referenceAngle: angles below it get 2π added, and larger angles sort first. E.g. with
		/// reference π, a child at π/2 becomes 5π/2 and precedes one at 0, which becomes 2π.
		/// </summary>
		private sealed class AngleComparer : System.Collections.IComparer
		{
			private readonly IP center;
			private readonly double referenceAngle;
			private readonly QUA owner;

			public AngleComparer(QUA owner, IP center, double referenceAngle)
			{
				this.owner = owner;
				this.center = center;
				this.referenceAngle = referenceAngle;
			}

			public int Compare(object o1, object o2)
			{
				IP first = this.owner.graph.EL(((OXR) o1).P);
				IP second = this.owner.graph.EL(((OXR) o2).P);
				double firstAngle = QUA.Angle(this.center, first);
				if (firstAngle < this.referenceAngle)
				{
					firstAngle += 2 * System.Math.PI;
				}
				double secondAngle = QUA.Angle(this.center, second);
				if (secondAngle < this.referenceAngle)
				{
					secondAngle += 2 * System.Math.PI;
				}
				if (firstAngle < secondAngle)
				{
					return 1;
				}
				if (firstAngle > secondAngle)
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary> Data structure for cells in the cell structure. </summary>
		internal class CUA : RP
		{
			internal const sbyte acg = 0;
			internal const sbyte ach = 0x01;
			internal const sbyte aci = 0x02;
			
			/// <summary>
			/// The element is a node for type 0 and 2 cells and an edge for type 1; the shape is a
			/// box or a segment to match and is replaced whenever positions are refreshed.
			/// </summary>
			private object element;
			private RP shape;
			private sbyte type;
			
			/// <summary>
			/// Id assigned by CreateCells; Equals and GetHashCode use nothing else.
			/// </summary>
			internal int acm;

			/// <summary>
			/// For node cells the unenlarged absolute box, for label cells the box relative to the
			/// node center; edge cells keep none.
			/// </summary>
			private OP originalBox = null;
			/// <summary>
			/// Set by CollectCells for the current subtree and left as is until the next
			/// CollectCells call resets it.
			/// </summary>
			private bool moving;
			private QUA.DUA multiEdgeCell = null;

			private readonly QUA owner;

			public CUA(QUA owner, object element, int id, RP shape, OP originalBox, sbyte type)
			{
				this.owner = owner;
				acm = id;
				this.element = element;
				this.shape = shape;
				this.type = type;
				// Edge cells discard the box they are given.
				if (type != 0x01)
				{
					this.originalBox = originalBox;
				}
			}

			public CUA(QUA owner, object element, int id, RP shape, sbyte type)
			{
				this.owner = owner;
				acm = id;
				this.element = element;
				this.shape = shape;
				this.type = type;
			}

			public CUA(QUA owner, object element, int id, RP shape, sbyte type, QUA.DUA multiEdgeCell)
			{
				this.owner = owner;
				acm = id;
				this.element = element;
				this.shape = shape;
				this.type = type;
				// Only edge cells keep a multi-edge cell; W reports whether one is set.
				if (type == 0x01)
				{
					this.multiEdgeCell = multiEdgeCell;
				}
			}

			public virtual bool W()
			{
				return !(this.multiEdgeCell == null);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual QUA.DUA S()
			{
				return this.multiEdgeCell;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool O()
			{
				return this.moving;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void R(bool value)
			{
				this.moving = value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool V()
			{
				return this.moving && this.type == 0;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual OP L()
			{
				return this.originalBox;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void R(OP value)
			{
				this.originalBox = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void R(RP value)
			{
				this.shape = value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool T()
			{
				return this.type == 0;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool U()
			{
				return this.type == 1;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool I()
			{
				return this.type == 2;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual object M()
			{
				return this.element;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual RP R()
			{
				return this.shape;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual sbyte J()
			{
				return this.type;
			}

			/// <summary>
			/// Bounding box of the current shape, used by every overlap prefilter.
			/// </summary>
			public virtual OP Z
			{
				get
				{
					return this.shape.Z;
				}
			}
			
			public override bool Equals(object obj)
			{
				if (obj is QUA.CUA)
				{
					QUA.CUA other = (QUA.CUA) obj;
					return other.acm == this.acm;
				}
				return false;
			}
			
			public override int GetHashCode()
			{
				return this.acm;
			}
		}

		/// <summary>
		/// Unordered pair of cells: equal when the ids match in either order, with a symmetric XOR
		/// hash to match, so (a, b) and (b, a) are one entry in conflictPairs.
		/// </summary>
		internal class GUA
		{
			internal QUA.CUA R;

			internal QUA.CUA L;

			private readonly QUA owner;

			public GUA(QUA owner, QUA.CUA first, QUA.CUA second)
			{
				this.owner = owner;
				this.R = first;
				this.L = second;
			}
			
			public override bool Equals(object obj)
			{
				if (obj is QUA.GUA)
				{
					QUA.GUA other = (QUA.GUA) obj;
					if (this.R.acm == other.R.acm && this.L.acm == other.L.acm)
					{
						return true;
					}
					if (this.R.acm != other.L.acm)
					{
						return false;
					}
					return this.L.acm == other.R.acm;
				}
				return false;
			}

			public override int GetHashCode()
			{
				int first = this.R.GetHashCode();
				int second = this.L.GetHashCode();
				return first ^ second;
			}
		}

		/// <summary>
		/// Decides for each pair of cells passed to V whether they conflict. In the initial pass
		/// every conflict is stored in conflictPairs; in later passes only a conflict missing from
		/// it sets the flag read through R.
		/// </summary>
		internal class FUA : XP.QY
		{
			
			private bool conflictFound;
			private bool isInitialPass;
			private readonly QUA owner;
			public FUA(QUA owner, bool isInitialPass)
			{
				this.owner = owner;
				this.isInitialPass = isInitialPass;
				conflictFound = false;
				if (isInitialPass)
				{
					owner.conflictPairs.Z();
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool R()
			{
				return this.conflictFound;
			}

			private bool IsNewConflict(QUA.GUA pair)
			{
				return !this.owner.conflictPairs.O(pair);
			}
			
			public virtual void V(object first, object second)
			{
				QUA.CUA firstCell = (QUA.CUA) first;
				QUA.CUA secondCell = (QUA.CUA) second;
				if (!OP.WR(firstCell.Z, secondCell.Z))
				{
					return;
				}
				QUA.GUA pair = new QUA.GUA(this.owner, firstCell, secondCell);
				bool conflict;
				// Two label boxes whose bounding boxes intersect always conflict, even when
				// neither moves; in later passes only pairs not already recorded count.
				if (firstCell.I() && secondCell.I())
				{
					conflict = true;
				}
				else if (firstCell.I() || secondCell.I())
				{
					if (firstCell.T() || secondCell.T())
					{
						QUA.CUA nodeCell = firstCell.T() ? firstCell : secondCell;
						QUA.CUA labelCell = firstCell.I() ? firstCell : secondCell;
						conflict = this.owner.S(nodeCell, labelCell);
					}
					else
					{
						QUA.CUA labelCell = firstCell.I() ? firstCell : secondCell;
						QUA.CUA edgeCell = firstCell.I() ? secondCell : firstCell;
						// Label against edge: the segment must touch the label's box.
						conflict = (this.owner.R(firstCell, secondCell) || this.isInitialPass)
							&& ((LP) edgeCell.R()).WR(labelCell.R().Z);
					}
				}
				else if (firstCell.T() && secondCell.T())
				{
					conflict = (this.owner.R(firstCell, secondCell) || this.isInitialPass)
						&& this.owner.L(firstCell, secondCell);
				}
				else if (firstCell.U() && secondCell.U())
				{
					OXR firstEdge = (OXR) firstCell.M();
					OXR secondEdge = (OXR) secondCell.M();
					// Crossing segments of distinct edges conflict; two segments of the same edge,
					// such as its multi-edge cells, never do.
					conflict = firstEdge != secondEdge
						&& (this.owner.R(firstCell, secondCell) || this.isInitialPass)
						&& LP.RL((LP) firstCell.R(), (LP) secondCell.R()) != null;
				}
				else if ((firstCell.T() && secondCell.U()) || (firstCell.U() && secondCell.T()))
				{
					VAR node = (VAR) (firstCell.T() ? firstCell.M() : secondCell.M());
					OXR edge = (OXR) (firstCell.U() ? firstCell.M() : secondCell.M());
					// An edge is never tested against its own end nodes.
					conflict = edge.Q != node && edge.P != node
						&& (this.owner.R(firstCell, secondCell) || this.isInitialPass)
						&& this.owner.R(node, (LP) (firstCell.U() ? firstCell.R() : secondCell.R()));
				}
				else
				{
					// Reached only for a cell type outside 0, 1 and 2.
					System.Console.Out.WriteLine("unhandled case detected");
					return;
				}
				
				if (conflict)
				{
					if (this.isInitialPass)
					{
						this.owner.conflictPairs.G(pair, pair);
					}
					else if (this.IsNewConflict(pair))
					{
						this.conflictFound = true;
					}
				}
			}
		}

		/// <summary>
		/// Segment of a multi-edge cell, held as two offsets that IP.V combines with the current
		/// centers of edge.Q and edge.P, so the segment follows the nodes when they move.
		/// </summary>
		internal class DUA
		{
			private OXR edge;
			
			private IP sourceOffset;
			
			private IP targetOffset;
			
			internal DUA(OXR edge, IP sourceOffset, IP targetOffset)
			{
				this.edge = edge;
				this.sourceOffset = sourceOffset;
				this.targetOffset = targetOffset;
			}
			
			/// <summary>Computes the segment of the cell for the current node positions </summary>
			internal virtual LP R(JCR layoutGraph)
			{
				IP source = layoutGraph.EL(this.edge.Q);
				IP target = layoutGraph.EL(this.edge.P);
				LP segment = new LP(IP.V(source, this.sourceOffset), IP.V(target, this.targetOffset));
				return segment;
			}
		}

		/// <summary>
		/// Node order for shortening: a larger act value comes first, then a node whose area is
		/// more than SignificantAreaDifference smaller comes first, then the lower round comes
		/// first. Areas within 100 of each other fall through to the round comparison.
		/// </summary>
		internal class ZUA : System.Collections.IComparer, MWR.EUR
		{
			internal KRR act;
			internal KRR L;
			internal KRR S;

			public ZUA(KRR depthMap, KRR areaMap, KRR roundMap)
			{
				act = depthMap;
				this.L = areaMap;
				this.S = roundMap;
			}

			public virtual int Compare(object o1, object o2)
			{
				VAR first = (VAR) o1;
				VAR second = (VAR) o2;
				if (this.act.F(first) < this.act.F(second))
				{
					return 1;
				}
				if (this.act.F(first) > this.act.F(second))
				{
					return -1;
				}
				if (this.IsMuchSmaller(this.L.F(first), this.L.F(second)))
				{
					return -1;
				}
				if (this.IsMuchSmaller(this.L.F(second), this.L.F(first)))
				{
					return 1;
				}
				if (this.S.F(first) < this.S.F(second))
				{
					return -1;
				}
				if (this.S.F(first) > this.S.F(second))
				{
					return 1;
				}
				return 0;
			}

			/// <summary>
			/// Both branches test whether larger minus smaller exceeds 100; e.g. 50 and 200 differ
			/// by 150 and give true, while 150 and 200 give false.
			/// </summary>
			private bool IsMuchSmaller(int smaller, int larger)
			{
				if (smaller < larger)
				{
					if (smaller <= -1)
					{
						return smaller + SignificantAreaDifference < larger;
					}
					return SignificantAreaDifference < larger - smaller;
				}
				return false;
			}
		}
	}
}
