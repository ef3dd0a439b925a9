/*
 * Lets a core layout run on a graph where each group of edges between the same two nodes is
 * reduced to one visible leading edge, then routes the rest of each group alongside it.
 * ApplyLayout first groups the edges and hides every member except the leading edge. It then runs
 * the core layout, unhides the members and routes them at offsets from the leading edge's path.
 * The parallelEdges map (leading edge to its other members) and the hiddenEdges list carry state
 * between these steps, so the steps must run in this order. Spacing is either the fixed
 * LineDistance or, in adaptive mode, derived from the widths of the end nodes; end points are then
 * realigned and clipped at node borders.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	public class ParallelEdgeRouter : LayoutStageBase
	{
		/// <summary>
		/// Shared tolerance: the length below which a single-segment path counts as degenerate, the
		/// side of the tiny point rectangle, and the slack in ContainsPoint.
		/// </summary>
		private const double Epsilon = 0.001;

		/// <summary>
		/// When the graph has a provider under this key, only edges for which it returns true are
		/// grouped; without one, every edge is eligible.
		/// </summary>
		public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(ParallelEdgeRouter), "AffectedEdgesDpKey");

		/// <summary>
		/// Within a group, the first edge (in list order) for which this provider returns true
		/// becomes the leading edge, overriding the direction-majority rule.
		/// </summary>
		public static readonly EdgeDpKey<bool> LeadingEdgeDpKey = new EdgeDpKey<bool>(typeof(ParallelEdgeRouter), "LeadingEdgeDpKey");

		/// <summary>
		/// Every edge hidden by HideEdges during one run; UnhideEdges empties it again.
		/// </summary>
		protected EdgeList hiddenEdges;

		/// <summary>
		/// Maps each leading edge to the list of its parallel edges, with the leading edge already
		/// removed from that list. It is created and disposed within each ApplyLayout call.
		/// </summary>
		public IEdgeMap parallelEdges;

		/// <summary>
		/// Upper bound on the gap between neighbouring parallel edges; it is floored before use, so
		/// 10.7 acts as 10.
		/// </summary>
		private double lineDistance;

		/// <summary>
		/// When true, only out-edges are grouped, so u→v and v→u edges form separate groups and
		/// self-loops are grouped at their node.
		/// </summary>
		internal bool directedMode;

		/// <summary>
		/// Passed through to RouteEdgesParallel; when true it also disables the adaptive spacing
		/// branch.
		/// </summary>
		private bool joinEnds;

		private double absJoinEndDistance = 20.0;

		private double relJoinEndDistance = 0.1;

		/// <summary>
		/// When true, the leading edge is shifted as well so the whole group is centred on the core
		/// layout's path.
		/// </summary>
		private bool adjustLeadingEdge = true;

		private bool adaptiveLineDistances = true;

		public virtual bool DirectedMode
		{
			get
			{
				return this.directedMode;
			}
			set
			{
				this.directedMode = value;
			}
		}

		public virtual bool JoinEnds
		{
			get
			{
				return this.joinEnds;
			}
			set
			{
				this.joinEnds = value;
			}
		}

		public virtual double AbsJoinEndDistance
		{
			get
			{
				return this.absJoinEndDistance;
			}
			set
			{
				// Zero is accepted; only negative values are rejected.
				if (value < 0.0)
				{
					throw new ArgumentException("Negative distance: " + value.ToString());
				}
				this.absJoinEndDistance = value;
			}
		}

		public virtual double RelJoinEndDistance
		{
			get
			{
				return this.relJoinEndDistance;
			}
			set
			{
				// Both bounds are inclusive.
				if (value < 0.0 || value > 1.0)
				{
					throw new ArgumentException("The relative distance needs to be within [0,1].");
				}
				this.relJoinEndDistance = value;
			}
		}

		public virtual bool AdjustLeadingEdge
		{
			get
			{
				return this.adjustLeadingEdge;
			}
			set
			{
				this.adjustLeadingEdge = value;
			}
		}

		public virtual bool AdaptiveLineDistances
		{
			get
			{
				return this.adaptiveLineDistances;
			}
			set
			{
				this.adaptiveLineDistances = value;
			}
		}

		public virtual double LineDistance
		{
			get
			{
				return this.lineDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative distance: " + value.ToString());
				}
				this.lineDistance = value;
			}
		}

		/// <summary>
		/// Passes null to the base and then assigns CoreLayout, which may stay null.
		/// </summary>
		public ParallelEdgeRouter(ILayoutAlgorithm coreLayouter = null) : base(null)
		{
			this.hiddenEdges = new EdgeList();
			this.lineDistance = 10.0;
			this.CoreLayout = coreLayouter;
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			// A fresh map per call, so groups from an earlier run never leak into this one.
			this.parallelEdges = graph.CreateEdgeMap();
			this.FindAndHideParallelEdges(graph);
			// The core layout sees only the leading edge of each group, because the other members
			// are hidden at this point.
			this.ApplyLayoutCore(graph);
			AbortHandler.GetFromGraph(graph).Check();
			// Unhiding precedes routing, since routing reads and writes the paths of the formerly
			// hidden members.
			this.UnhideEdges(graph);
			this.LayoutParallelEdges(graph, this.parallelEdges);
			graph.DisposeEdgeMap(this.parallelEdges);
		}

		/// <summary>
		/// True for a path of two points whose only segment is shorter than Epsilon, i.e. source
		/// and target points practically coincide.
		/// </summary>
		private static bool IsDegeneratePath(YPointPath path)
		{
			return path.Length() == 2 && path.GetLineSegment(0).Length() < Epsilon;
		}

		/// <summary>
		/// Returns how many slices the free half-width is split into, so the outermost offset still
		/// fits. With adjustment, n members plus the leading edge are centred and span n·d, so n+2
		/// slices leave a margin (3 members → 5). Without adjustment, the leading edge stays put
		/// and SplitByDirection puts the larger share k on one side. That side reaches k·d, hence
		/// 2k+1 (3 opposite, 1 same → 7).
		/// </summary>
		private int GetDistanceDivisor(Edge leadingEdge, EdgeList edges)
		{
			if (this.adjustLeadingEdge)
			{
				return edges.Count + 2;
			}
			Node source = leadingEdge.Source;
			int sameDirectionCount = 0;
			IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				if (edgeCursor.Edge.Source == source)
				{
					sameDirectionCount++;
				}
				edgeCursor.Next();
			}
			int oppositeCount = edges.Count - sameDirectionCount;
			if (sameDirectionCount < oppositeCount)
			{
				return 2 * oppositeCount + 1;
			}
			return edges.Count + 2;
		}

		protected virtual void LayoutParallelEdges(LayoutGraph graph, IEdgeMap parallelEdges)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Only leading edges have an entry; all other edges are skipped.
				if (parallelEdges.Get(edge) != null)
				{
					EdgeList edges = (EdgeList)parallelEdges.Get(edge);
					YPointPath path = GetSimplifiedPath(edge, graph);
					// With no usable direction, the members get their paths reset instead of being
					// offset.
					if (IsDegeneratePath(path))
					{
						IEdgeCursor parallelCursor = edges.Edges();
						while (parallelCursor.Ok)
						{
							LayoutGraphUtilities.ResetPath(graph, parallelCursor.Edge, true);
							parallelCursor.Next();
						}
					}
					else if (this.adaptiveLineDistances && !this.joinEnds)
					{
						// For a loop, the gap is half the node's smaller side divided by the
						// divisor, capped by lineDistance; join ends is forced off.
						if (edge.SelfLoop)
						{
							YRectangle boundingBox = graph.GetBoundingBox(edge.Source);
							double distance = Math.Min(boundingBox.Width, boundingBox.Height) * 0.5 / (double)this.GetDistanceDivisor(edge, edges);
							ParallelEdgeRouter.RouteParallel(graph, edge, edges, Math.Floor(Math.Min(distance, this.lineDistance)), this.adjustLeadingEdge, false, this.absJoinEndDistance, this.relJoinEndDistance);
						}
						else if (graph.GetPointList(edge).IsEmpty())
						{
							YVector direction = new YVector(graph.GetSourcePointAbs(edge), graph.GetTargetPointAbs(edge));
							YList lines = ParallelEdgeRouter.GetExtremeLines(graph.GetBoundingBox(edge.Source), direction);
							YRectangle targetBounds = graph.GetBoundingBox(edge.Target);
							lines.Splice(ParallelEdgeRouter.GetExtremeLines(targetBounds, direction));
							lines.Sort();
							RoutingLine edgeLine = new RoutingLine(graph.GetSourcePointAbs(edge), direction);
							RoutingLine firstLine = (RoutingLine)lines[1];
							RoutingLine secondLine = (RoutingLine)lines[2];
							double corridorWidth = ParallelEdgeRouter.GetLineDistance(firstLine, secondLine);
							double firstDistance = ParallelEdgeRouter.GetLineDistance(firstLine, edgeLine);
							double secondDistance = ParallelEdgeRouter.GetLineDistance(secondLine, edgeLine);
							double distance;
							// The gap is positive only when the edge line lies inside that
							// corridor. Example: corridor width 30, distances 10 and 20, divisor
							// 5, giving 2·10/5 = 4. With lineDistance 10 the final gap is
							// floor(min(4, 10)) = 4.
							if (!(firstDistance > corridorWidth) && secondDistance <= corridorWidth)
							{
								distance = 2.0 * Math.Min(firstDistance, secondDistance) / (double)this.GetDistanceDivisor(edge, edges);
							}
							else
							{
								distance = 0.0;
							}
							ParallelEdgeRouter.RouteParallel(graph, edge, edges, Math.Floor(Math.Min(distance, this.lineDistance)), this.adjustLeadingEdge, this.joinEnds, this.absJoinEndDistance, this.relJoinEndDistance);
							this.AdjustEndPoints(edges, edge, edge.Source, graph.GetSourcePointAbs(edge), firstLine, secondLine, graph);
							this.AdjustEndPoints(edges, edge, edge.Target, graph.GetTargetPointAbs(edge), firstLine, secondLine, graph);
						}
						else
						{
							// A bent edge is measured at each end separately: the first segment's
							// direction at the source, the last segment's at the target.
							YVector direction = path.GetLineSegment(0).ToYVector();
							YList sourceLines = ParallelEdgeRouter.GetExtremeLines(graph.GetBoundingBox(edge.Source), direction);
							RoutingLine endLine = new RoutingLine(graph.GetSourcePointAbs(edge), direction);
							double sourceWidth = ParallelEdgeRouter.GetLineDistance((RoutingLine)sourceLines.First, (RoutingLine)sourceLines.Last);
							double sourceFirstDistance = ParallelEdgeRouter.GetLineDistance((RoutingLine)sourceLines.First, endLine);
							double sourceLastDistance = ParallelEdgeRouter.GetLineDistance((RoutingLine)sourceLines.Last, endLine);
							double distance;
							if (!(sourceFirstDistance > sourceWidth) && sourceLastDistance <= sourceWidth)
							{
								distance = 2.0 * Math.Min(sourceFirstDistance, sourceLastDistance) / (double)this.GetDistanceDivisor(edge, edges);
							}
							else
							{
								distance = 0.0;
							}
							direction = path.GetLineSegment(path.Length() - 2).ToYVector();
							YList targetLines = ParallelEdgeRouter.GetExtremeLines(graph.GetBoundingBox(edge.Target), direction);
							endLine = new RoutingLine(graph.GetTargetPointAbs(edge), direction);
							// The target side can only shrink the gap; once the source gives 0 it
							// stays 0.
							if (distance > 0.0)
							{
								double targetWidth = ParallelEdgeRouter.GetLineDistance((RoutingLine)targetLines.First, (RoutingLine)targetLines.Last);
								double targetFirstDistance = ParallelEdgeRouter.GetLineDistance((RoutingLine)targetLines.First, endLine);
								double targetLastDistance = ParallelEdgeRouter.GetLineDistance((RoutingLine)targetLines.Last, endLine);
								if (!(targetFirstDistance > targetWidth) && targetLastDistance <= targetWidth)
								{
									distance = Math.Min(distance, 2.0 * Math.Min(targetFirstDistance, targetLastDistance) / (double)this.GetDistanceDivisor(edge, edges));
								}
								else
								{
									distance = 0.0;
								}
							}
							ParallelEdgeRouter.RouteParallel(graph, edge, edges, Math.Floor(Math.Min(distance, this.lineDistance)), this.adjustLeadingEdge, this.joinEnds, this.absJoinEndDistance, this.relJoinEndDistance);
							this.AdjustEndPoints(edges, edge, edge.Source, graph.GetSourcePointAbs(edge), (RoutingLine)sourceLines.First, (RoutingLine)sourceLines.Last, graph);
							this.AdjustEndPoints(edges, edge, edge.Target, graph.GetTargetPointAbs(edge), (RoutingLine)targetLines.First, (RoutingLine)targetLines.Last, graph);
						}
						// Clipping comes last so that it sees the end points moved by
						// AdjustEndPoints.
						ParallelEdgeRouter.ClipPathsAtNodes(edges, edge, graph);
					}
					else
					{
						if (edge.SelfLoop)
						{
							// The fixed spacing ignores node sizes; loops again never join ends.
							ParallelEdgeRouter.RouteParallel(graph, edge, edges, Math.Floor(this.lineDistance), this.adjustLeadingEdge, false, this.absJoinEndDistance, this.relJoinEndDistance);
						}
						else
						{
							ParallelEdgeRouter.RouteParallel(graph, edge, edges, Math.Floor(this.lineDistance), this.adjustLeadingEdge, this.joinEnds, this.absJoinEndDistance, this.relJoinEndDistance);
						}
						ParallelEdgeRouter.ClipPathsAtNodes(edges, edge, graph);
					}
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Clips only the group members, not the leading edge. An end of the leading edge that lies
		/// on its node's border clips the members at that node's box. The other end gets a tiny
		/// rectangle around the end point, so the members are left practically unclipped there.
		/// </summary>
		private static void ClipPathsAtNodes(EdgeList edges, Edge leadingEdge, LayoutGraph graph)
		{
			bool sourceOnBorder = ParallelEdgeRouter.IsOnBorder(graph.GetSourcePointAbs(leadingEdge), graph.GetBoundingBox(leadingEdge.Source));
			bool targetOnBorder = ParallelEdgeRouter.IsOnBorder(graph.GetTargetPointAbs(leadingEdge), graph.GetBoundingBox(leadingEdge.Target));
			if (sourceOnBorder || targetOnBorder)
			{
				YRectangle sourceBounds = sourceOnBorder ? graph.GetBoundingBox(leadingEdge.Source) : ParallelEdgeRouter.CreatePointRectangle(graph.GetSourcePointAbs(leadingEdge));
				YRectangle targetBounds = targetOnBorder ? graph.GetBoundingBox(leadingEdge.Target) : ParallelEdgeRouter.CreatePointRectangle(graph.GetTargetPointAbs(leadingEdge));
				IEdgeCursor edgeCursor = edges.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					YPointPath path = LayoutGraphUtilities.ClipPathOnBounds(graph.GetPath(edge), sourceBounds, targetBounds);
					graph.SetPath(edge, path);
					edgeCursor.Next();
				}
			}
		}

		private static YRectangle CreatePointRectangle(YPoint point)
		{
			double size = Epsilon;
			// Centres an Epsilon-sized square on the point, since 0.0005 is half of Epsilon.
			return new YRectangle(point.X - 0.0005, point.Y - 0.0005, size, size);
		}

		/// <summary>
		/// True when the point lies in the rectangle grown by 1 and within 1 of at least one side.
		/// Example: box x 0..100, y 0..50, point (100.5, 20) is on the border; the centre (50, 25)
		/// is not.
		/// </summary>
		private static bool IsOnBorder(YPoint point, YRectangle rect)
		{
			double tolerance = 1.0;
			return !(point.Y + tolerance < rect.Y) && !(point.Y > rect.Y + rect.Height + tolerance) && !(point.X + tolerance < rect.X) && point.X <= rect.X + rect.Width + tolerance && (Math.Abs(rect.X - point.X) < tolerance || Math.Abs(rect.X + rect.Width - point.X) < tolerance || Math.Abs(rect.Y - point.Y) < tolerance || Math.Abs(rect.Y + rect.Height - point.Y) < tolerance);
		}

		/// <summary>
		/// Splits by the leading edge's source, then moves edges out of sameDirection onto the
		/// front of otherDirection until it holds no more than otherDirection. Example: 3 same, 0
		/// other ends as 1 same, 2 other.
		/// </summary>
		private static void SplitByDirection(EdgeList edges, Edge leadingEdge, EdgeList sameDirection, EdgeList otherDirection)
		{
			sameDirection.Clear();
			otherDirection.Clear();
			Node node = leadingEdge.Source;
			IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (edge.Source == node)
				{
					sameDirection.Add(edge);
				}
				else
				{
					otherDirection.Add(edge);
				}
				edgeCursor.Next();
			}
			while (sameDirection.Count > otherDirection.Count)
			{
				otherDirection.AddFirst(sameDirection.PopEdge());
			}
		}

		/// <summary>
		/// Members of otherDirection get offsets d, 2d, …; members of sameDirection get −d, −2d, ….
		/// The leading edge keeps offset 0 unless it is shifted.
		/// </summary>
		private static void RouteParallel(LayoutGraph graph, Edge leadingEdge, EdgeList edges, double distance, bool adjustLeading, bool joinEnds, double absJoinDistance, double relJoinDistance)
		{
			EdgeList sameDirection = new EdgeList();
			EdgeList otherDirection = new EdgeList();
			ParallelEdgeRouter.SplitByDirection(edges, leadingEdge, sameDirection, otherDirection);
			double shift = 0.0;
			// Centres the group: shift = −(other − same)·d/2. With 2 other, 1 same and d = 10,
			// shift is −5, so the offsets are 5, 15 and −15. The leading edge lands at −5, giving
			// the evenly spaced −15, −5, 5, 15.
			if (adjustLeading)
			{
				int countDifference = otherDirection.Count - sameDirection.Count;
				shift -= distance * (double)countDifference * 0.5;
			}
			double offset = distance;
			IEdgeCursor edgeCursor = otherDirection.Edges();
			while (edgeCursor.Ok)
			{
				LayoutGraphUtilities.RouteEdgesParallel(graph, leadingEdge, edgeCursor.Edge, offset + shift, joinEnds, absJoinDistance, relJoinDistance);
				offset += distance;
				edgeCursor.Next();
			}
			offset = -distance;
			IEdgeCursor edgeCursor2 = sameDirection.Edges();
			while (edgeCursor2.Ok)
			{
				LayoutGraphUtilities.RouteEdgesParallel(graph, leadingEdge, edgeCursor2.Edge, offset + shift, joinEnds, absJoinDistance, relJoinDistance);
				offset -= distance;
				edgeCursor2.Next();
			}
			// The leading edge is only rerouted when it actually moves.
			if (shift != 0.0)
			{
				LayoutGraphUtilities.RouteEdgesParallel(graph, leadingEdge, leadingEdge, shift, joinEnds, absJoinDistance, relJoinDistance);
			}
		}

		/// <summary>
		/// Collinear points are dropped so segment 0 and the last segment are the real end
		/// directions.
		/// </summary>
		private static YPointPath GetSimplifiedPath(Edge edge, LayoutGraph graph)
		{
			return new YPointPath(LayoutGraphUtilities.RemoveCollinearPoints(graph.GetPathList(edge)));
		}

		/// <summary>
		/// Moves the group's end points at one node onto a common horizontal or vertical line
		/// through the node centre. The end point itself is used as the line's origin when it lies
		/// outside the node box, so the edges end side by side.
		/// </summary>
		private void AdjustEndPoints(EdgeList edges, Edge leadingEdge, Node node, YPoint endPoint, RoutingLine firstLine, RoutingLine secondLine, LayoutGraph graph)
		{
			YRectangle boundingBox = graph.GetBoundingBox(node);
			YPoint origin = boundingBox.Contains(endPoint) ? graph.GetCenter(node) : endPoint;
			RoutingLine horizontalLine = new RoutingLine(origin, new YVector(1.0, 0.0));
			RoutingLine verticalLine = new RoutingLine(origin, new YVector(0.0, 1.0));
			bool useHorizontal = this.UseHorizontalLine(boundingBox, verticalLine, horizontalLine, firstLine, secondLine);
			EdgeList edgeList;
			if (this.AdjustLeadingEdge)
			{
				// Copies the list so the leading edge is included without adding it to the stored
				// group list.
				edgeList = new EdgeList(edges);
				edgeList.Add(leadingEdge);
			}
			else
			{
				edgeList = edges;
			}
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				bool atSource = edge.Source == node;
				YPointPath path = GetSimplifiedPath(edge, graph);
				// Takes the segment touching this node: the first one when the edge starts here,
				// otherwise the last.
				RoutingLine segmentLine = new RoutingLine(atSource ? path.GetLineSegment(0) : path.GetLineSegment(path.Length() - 2));
				YPoint intersection = useHorizontal ? RoutingLine.Intersect(horizontalLine, segmentLine) : RoutingLine.Intersect(verticalLine, segmentLine);
				// A segment parallel to the chosen line has no intersection; the method then stops
				// and leaves the remaining end points unchanged.
				if (intersection == null)
				{
					return;
				}
				if (this.IsWithinReach(boundingBox, edgeList, endPoint, intersection))
				{
					if (atSource)
					{
						graph.SetSourcePointAbs(edge, intersection);
					}
					else
					{
						graph.SetTargetPointAbs(edge, intersection);
					}
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Accepts a new end point only if it is closer to the old one than the box diagonal plus
		/// edges·max(1, LineDistance)·10. Example: a 30×40 box (diagonal 50), 3 edges and
		/// LineDistance 10 give a limit of 350.
		/// </summary>
		private bool IsWithinReach(YRectangle bounds, EdgeList edges, YPoint endPoint, YPoint candidate)
		{
			double width = bounds.Width;
			double height = bounds.Height;
			double diagonal = Math.Sqrt(width * width + height * height);
			return candidate.DistanceTo(endPoint) < diagonal + (double)edges.Count * Math.Max(1.0, this.LineDistance) * 10.0;
		}

		/// <summary>
		/// Picks the line that cuts across the edge direction. Vertical corridor lines need the
		/// horizontal line and horizontal ones the vertical line. Otherwise the line whose
		/// crossings with both corridor lines fall inside the box wins, and failing that the one
		/// whose crossings are closer together.
		/// </summary>
		private bool UseHorizontalLine(YRectangle bounds, RoutingLine verticalLine, RoutingLine horizontalLine, RoutingLine firstLine, RoutingLine secondLine)
		{
			if (firstLine.IsVertical())
			{
				return true;
			}
			if (firstLine.IsHorizontal())
			{
				return false;
			}
			// Since firstLine is neither vertical nor horizontal here, both the vertical and the
			// horizontal line cross it.
			YPoint verticalFirst = RoutingLine.Intersect(verticalLine, firstLine);
			YPoint verticalSecond = RoutingLine.Intersect(verticalLine, secondLine);
			if (ParallelEdgeRouter.ContainsPoint(bounds, verticalFirst) && ParallelEdgeRouter.ContainsPoint(bounds, verticalSecond))
			{
				return false;
			}
			YPoint horizontalFirst = RoutingLine.Intersect(horizontalLine, firstLine);
			YPoint horizontalSecond = RoutingLine.Intersect(horizontalLine, secondLine);
			if (ParallelEdgeRouter.ContainsPoint(bounds, horizontalFirst) && ParallelEdgeRouter.ContainsPoint(bounds, horizontalSecond))
			{
				return true;
			}
			double horizontalSpread = Math.Abs(horizontalFirst.X - horizontalSecond.X);
			double verticalSpread = Math.Abs(verticalFirst.Y - verticalSecond.Y);
			return horizontalSpread < verticalSpread;
		}

		private static bool ContainsPoint(YRectangle rect, YPoint point)
		{
			// Inclusive containment test with Epsilon slack on every side.
			return point.X + Epsilon >= rect.X && point.X - rect.X <= rect.Width + Epsilon && point.Y + Epsilon >= rect.Y && point.Y - rect.Y <= rect.Height + Epsilon;
		}

		/// <summary>
		/// Measures the gap between two parallel lines along a normal through the origin. Example:
		/// lines y = 0 and y = 5 meet the vertical normal at (0,0) and (0,5), giving 5. If either
		/// crossing is null, the result is 0.
		/// </summary>
		private static double GetLineDistance(RoutingLine first, RoutingLine second)
		{
			RoutingLine normalLine = new RoutingLine(0.0, 0.0, YVector.OrthoNormal(first.GetDirection()));
			YPoint firstPoint = RoutingLine.Intersect(first, normalLine);
			YPoint secondPoint = RoutingLine.Intersect(second, normalLine);
			if (firstPoint != null && secondPoint != null)
			{
				return YPoint.Distance(firstPoint, secondPoint);
			}
			return 0.0;
		}

		/// <summary>
		/// Draws lines in the given direction through the four side midpoints and keeps the two
		/// with the smallest and largest intercept, the outermost ones. Example: box (0,0,100,50)
		/// with a horizontal direction gives intercepts 0, 25, 25, 50, so y = 0 and y = 50 are
		/// kept.
		/// </summary>
		private static YList GetExtremeLines(YRectangle rect, YVector direction)
		{
			YPoint topCenter = new YPoint(rect.X + 0.5 * rect.Width, rect.Y);
			YPoint leftCenter = new YPoint(rect.X, rect.Y + 0.5 * rect.Height);
			YPoint bottomCenter = new YPoint(rect.X + 0.5 * rect.Width, rect.Y + rect.Height);
			YPoint rightCenter = new YPoint(rect.X + rect.Width, rect.Y + 0.5 * rect.Height);
			YList lines = new YList();
			lines.Add(new RoutingLine(topCenter, direction));
			lines.Add(new RoutingLine(leftCenter, direction));
			lines.Add(new RoutingLine(rightCenter, direction));
			lines.Add(new RoutingLine(bottomCenter, direction));
			lines.Sort();
			return new YList
			{
				lines.First,
				lines.Last
			};
		}

		/// <summary>
		/// Out-edges include self-loops, while in-edges exclude them, so each loop is listed
		/// exactly once.
		/// </summary>
		private static EdgeList GetNonLoopEdges(Node node)
		{
			EdgeList edgeList = new EdgeList(node.GetOutEdgeCursor(null));
			IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
			while (inEdgeCursor.Ok)
			{
				Edge edge = inEdgeCursor.Edge;
				if (!edge.SelfLoop)
				{
					edgeList.Add(edge);
				}
				inEdgeCursor.Next();
			}
			return edgeList;
		}

		/// <summary>
		/// For each node, groups its eligible edges by opposite node. nodeList records the
		/// neighbours seen, so only those map entries are read back and then reset to null before
		/// the next node. A group of two or more gets a leading edge, is stored in parallelEdges
		/// and its remaining members are hidden.
		/// </summary>
		protected virtual void FindAndHideParallelEdges(Graph graph)
		{
			INodeMap nodeMap = graph.CreateNodeMap();
			IDataProvider dataProvider = graph.GetDataProvider(ParallelEdgeRouter.AffectedEdgesDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				EdgeList edgeList = this.directedMode ? new EdgeList(node.GetOutEdgeCursor(null)) : ParallelEdgeRouter.GetNonLoopEdges(node);
				NodeList nodeList = new NodeList();
				IEdgeCursor edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (dataProvider == null || dataProvider.GetBool(edge))
					{
						// For a self-loop the opposite is the node itself, so loops at one node
						// form their own group.
						Node opposite = edge.Opposite(node);
						if ((EdgeList)nodeMap.Get(opposite) == null)
						{
							nodeMap.Set(opposite, new EdgeList(edge));
							nodeList.Add(opposite);
						}
						else
						{
							((EdgeList)nodeMap.Get(opposite)).Add(edge);
						}
					}
					edgeCursor.Next();
				}
				INodeCursor nodeCursor2 = nodeList.Nodes();
				while (nodeCursor2.Ok)
				{
					Node neighbor = nodeCursor2.Node;
					EdgeList edgeList2 = (EdgeList)nodeMap.Get(neighbor);
					if (edgeList2 != null && edgeList2.Count > 1)
					{
						Edge edge = this.SelectLeadingEdge(edgeList2, graph);
						this.parallelEdges.Set(edge, edgeList2);
						this.HideEdges(edgeList2, graph);
					}
					nodeMap.Set(neighbor, null);
					nodeCursor2.Next();
				}
				nodeCursor.Next();
			}
			graph.DisposeNodeMap(nodeMap);
		}

		private void HideEdges(EdgeList edges, Graph graph)
		{
			IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				this.hiddenEdges.Add(edge);
				graph.Hide(edge);
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Removes the chosen leading edge from the list, so the list then holds only the members
		/// to be routed beside it. In directed mode without a provider, the edge from PopEdge
		/// leads. Otherwise a marked edge wins. Failing that, the first opposite edge leads when
		/// more edges run against the first edge's direction (A u→v, B v→u, C v→u gives B).
		/// </summary>
		private Edge SelectLeadingEdge(EdgeList edges, Graph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(ParallelEdgeRouter.LeadingEdgeDpKey);
			if (dataProvider == null && this.directedMode)
			{
				return edges.PopEdge();
			}
			Edge firstEdge = edges.FirstEdge();
			int sameDirectionCount = 0;
			ListCell firstOppositeCell = null;
			for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge)cell.Info;
				if (dataProvider != null && dataProvider.GetBool(edge))
				{
					return (Edge)edges.RemoveCell(cell);
				}
				if (edge.Source != firstEdge.Source)
				{
					if (firstOppositeCell == null)
					{
						firstOppositeCell = cell;
					}
				}
				else
				{
					sameDirectionCount++;
				}
			}
			if (edges.Count - sameDirectionCount > sameDirectionCount)
			{
				return (Edge)edges.RemoveCell(firstOppositeCell);
			}
			return edges.PopEdge();
		}

		private void UnhideEdges(Graph graph)
		{
			// Drains the list so the next run starts empty.
			while (!this.hiddenEdges.IsEmpty())
			{
				graph.Unhide(this.hiddenEdges.PopEdge());
			}
		}

		/// <summary>
		/// An infinite line given by a point and a direction; two such lines compare by intercept,
		/// which orders parallel lines across their direction.
		/// </summary>
		internal class RoutingLine : IComparable
		{
			/// <summary>
			/// Tolerance for this class only, tighter than the router's Epsilon.
			/// </summary>
			private const double Epsilon = 1E-05;

			private readonly double x1;

			private readonly double y1;

			private readonly double x2;

			private readonly double y2;

			private readonly double intercept;

			private readonly YVector direction;

			internal RoutingLine(LineSegment segment) : this(segment.FirstEndPoint, segment.ToYVector())
			{
			}

			internal RoutingLine(double x, double y, YVector direction) : this(x, y, direction.X, direction.Y)
			{
			}

			internal RoutingLine(YPoint point, YVector direction) : this(point.X, point.Y, direction.X, direction.Y)
			{
			}

			/// <summary>
			/// Stores a second point one direction vector away, because Intersect works on two
			/// points per line.
			/// </summary>
			internal RoutingLine(double x, double y, double dx, double dy)
			{
				this.x1 = x;
				this.y1 = y;
				this.x2 = x + dx;
				this.y2 = y + dy;
				this.direction = new YVector(dx, dy);
				this.intercept = this.CalcIntercept();
			}

			public virtual YVector GetDirection()
			{
				return this.direction;
			}

			public virtual bool IsHorizontal()
			{
				// Tests the raw, unnormalised direction; a zero vector is neither horizontal nor
				// vertical.
				return Math.Abs(this.direction.X) > Epsilon && Math.Abs(this.direction.Y) < Epsilon;
			}

			public virtual bool IsVertical()
			{
				return Math.Abs(this.direction.X) < Epsilon && Math.Abs(this.direction.Y) > Epsilon;
			}

			/// <summary>
			/// Returns the y-intercept for a non-vertical line and −x for a vertical one. Example:
			/// through (2,3) with direction (1,1), the slope is 1 and the intercept 1; a vertical
			/// line at x = 4 gives −4.
			/// </summary>
			private double CalcIntercept()
			{
				if (Math.Abs(this.x1 - this.x2) < Epsilon)
				{
					return -this.x1;
				}
				double slope = (this.y2 - this.y1) / (this.x2 - this.x1);
				return this.y1 - this.x1 * slope;
			}

			/// <summary>
			/// Callers treat a null result as "no intersection".
			/// </summary>
			public static YPoint Intersect(RoutingLine first, RoutingLine second)
			{
				return Geom.CalcIntersection(first.x1, first.y1, first.x2, first.y2, second.x1, second.y1, second.x2, second.y2);
			}

			/// <summary>
			/// Compares intercepts only, so the order is meaningful only among lines with the same
			/// direction, as in GetExtremeLines.
			/// </summary>
			public virtual int CompareTo(object target)
			{
				RoutingLine other = (RoutingLine)target;
				if (this.intercept < other.intercept)
				{
					return -1;
				}
				if (this.intercept > other.intercept)
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
