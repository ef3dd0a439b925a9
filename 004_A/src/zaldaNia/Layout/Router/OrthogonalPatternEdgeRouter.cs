/*
 * Routes edges orthogonally by trying fixed bend patterns for every pair of source and target port
 * candidates and keeping the cheapest path. ApplyLayout reads the data providers, then fills two
 * sweep-line event lists, one along x and one along y, with node boxes and with segments of edges
 * the affected-edges provider excludes; ordinary edges are routed first and self-loops after them.
 * CreatePatternPath rotates the geometry so the source port sits on the top border, builds a
 * pattern with the AddUp/AddDown/AddLeft/AddRight helpers and rotates the points back.
 * CalculateCost adds length, bend, crossing, port and restriction terms, and crossings are counted
 * by walking the sweep lists backward. Each chosen route is inserted into both lists, so edges
 * routed later pay for crossing it.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Router
{
	/// <summary>
	/// Computes orthogonal edge routes by evaluating fixed routing patterns between the port candidates
	/// of the source and target node and choosing the route with minimal costs.
	/// </summary>
	public class OrthogonalPatternEdgeRouter : LayoutStageBase
	{
		#region MonotonicPathRestriction related stuff

		/// <summary>
		/// Specifies which monotonic path restriction should be applied during the edge routing.
		/// <para>
		/// By setting the restriction to <see cref="F:zaldaNia.Layout.Router.MonotonicPathRestriction.Horizontal" />, routes that are
		/// not monotonic in the horizontal direction are penalized.</para>
		/// <para>
		/// By setting the restriction to <see cref="F:zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical" />, routes that are
		/// not monotonic in the vertical direction are penalized.</para>
		/// <para>
		/// By setting the restriction to <see cref="F:zaldaNia.Layout.Router.MonotonicPathRestriction.Both" />, routes have to be
		/// monotonic in both directions.</para>
		/// </summary>
		public virtual MonotonicPathRestriction MonotonicPathRestriction
		{
			get
			{
				return (MonotonicPathRestriction)monotonicRestriction;
			}
			set
			{
				// Values outside 0..3 are rejected before the cast. All other members compare
				// against the stored sbyte, not the enum.
				int restriction = (int)value;
				if (restriction < 0 || restriction > 3)
				{
					throw new ArgumentException();
				}
				monotonicRestriction = (sbyte)value;
			}
		}

		/// <summary>
		/// True for Vertical or Both. CalculateCost then penalises any path for which
		/// GetMonotonicity returns neither 1 nor 3, that is, a path that has both upward and
		/// downward segments.
		/// </summary>
		private bool IsRestrictedHorizontally()
		{
			if (monotonicRestriction != (sbyte) MonotonicPathRestriction.Vertical)
			{
				return monotonicRestriction == (sbyte) MonotonicPathRestriction.Both;
			}
			return true;
		}

		/// <summary>
		/// True for Horizontal or Both. CalculateCost checks this only when
		/// IsRestrictedHorizontally is false, and then penalises any path whose GetMonotonicity
		/// value is neither 2 nor 3.
		/// </summary>
		private bool IsRestrictedVertically()
		{
			if (monotonicRestriction != (sbyte) MonotonicPathRestriction.Horizontal)
			{
				return monotonicRestriction == (sbyte) MonotonicPathRestriction.Both;
			}
			return true;
		}

		#endregion

		/// <summary>
		/// The default data provider key used to mark the edges that should be routed.
		/// </summary>
		public readonly static EdgeDpKey<bool> DefaultAffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(OrthogonalPatternEdgeRouter), "DefaultAffectedEdgesDpKey");

		/// <summary>
		/// Marker provider that ApplyLayout adds while it runs, so nested calls on the same graph
		/// skip the node-size check.
		/// </summary>
		private static readonly NodeDpKey<bool> NodeSizeCheckedDpKey = new NodeDpKey<bool>(typeof(OrthogonalPatternEdgeRouter), "OrthogonalPatternEdgeRouterNodeSizeCheckedDpKey");

		/// <summary>
		/// Clearance kept between bends and node borders in every pattern. It is also the inset of
		/// the self-loop candidates from the corners and the margin HasRoomForBend demands on both
		/// sides of a bend.
		/// </summary>
		private double minimumDistance = 10.0;

		private double bendCost = 1.0;

		private double edgeCrossingCost = 5.0;

		private double nodeCrossingCost = 50.0;

		private double gridSpacing = 10.0;

		/// <summary>
		/// PrepareSweepEvents restarts long-open items once the accumulated weight exceeds this
		/// value.
		/// </summary>
		private int maxSweepWeight = 50;

		/// <summary>
		/// Items open for more than this many events are the ones a restart closes and reopens.
		/// </summary>
		private int maxSweepSpan = 20;

		/// <summary>
		/// Tolerance used to decide whether a segment is vertical or horizontal and whether two
		/// fixed ports are aligned.
		/// </summary>
		private const double Epsilon = 0.001;

		private bool gridRouting;

		private YPoint gridOrigin;

		/// <summary>
		/// Grid origin in the rotated frame of the current pattern. CreatePatternPath sets it
		/// before any snapping, and SnapToGrid reads only this field, never gridOrigin.
		/// </summary>
		private YPoint rotatedGridOrigin;

		/// <summary>
		/// Four free candidates, one per side, created once. SplitPortCandidates returns this same
		/// list instance when it has nothing else to return.
		/// </summary>
		private readonly ObjectArrayList defaultPortCandidates;

		/// <summary>
		/// Events sorted along x, each spanning a y-range. Vertical path segments are queried
		/// against this list.
		/// </summary>
		private readonly IList<object> xSweepEvents;

		/// <summary>
		/// The same kind of list with x and y exchanged. Horizontal segments are queried against
		/// it.
		/// </summary>
		private readonly IList<object> ySweepEvents;

		/// <summary>
		/// Incremented before each segment query. AddCrossingCosts writes it into items whose
		/// closing event it passes, so their openings are skipped.
		/// </summary>
		private int crossingQueryStamp;

		private object affectedEdgesDpKey;

		/// <summary>
		/// These providers are cached per ApplyLayout run and are read by GetPortCandidates and
		/// InitializeSweepEvents.
		/// </summary>
		private IDataProvider affectedEdgesProvider;

		private double edgeOverlapCost;

		private sbyte monotonicRestriction;

		private IDataProvider sourcePortCandidatesProvider;

		private IDataProvider targetPortCandidatesProvider;

		private IDataProvider sourcePortConstraintProvider;

		private IDataProvider targetPortConstraintProvider;

		private IDataProvider nodePortCandidateSetProvider;

		/// <summary>
		/// Creates a new instance of OrthogonalPatternEdgeRouter with default settings.
		/// </summary>
		public OrthogonalPatternEdgeRouter()
			: base(null)
		{
			gridOrigin = new YPoint(0.0, 0.0);
			affectedEdgesDpKey = DefaultAffectedEdgesDpKey;
			defaultPortCandidates = new ObjectArrayList();
			// Order North, East, South, West. This order decides which pattern wins when two
			// candidates tie on cost.
			defaultPortCandidates.Add(PortCandidate.CreateCandidate(PortDirections.North));
			defaultPortCandidates.Add(PortCandidate.CreateCandidate(PortDirections.East));
			defaultPortCandidates.Add(PortCandidate.CreateCandidate(PortDirections.South));
			defaultPortCandidates.Add(PortCandidate.CreateCandidate(PortDirections.West));
			xSweepEvents = new ObjectArrayList();
			ySweepEvents = new ObjectArrayList();
		}

		/// <inheritdoc cref="M:zaldaNia.Layout.LayoutStageBase.ApplyLayout(zaldaNia.Layout.LayoutGraph)" />
		public override void ApplyLayout(LayoutGraph graph)
		{
			// Only the call that added the marker removes it at the end, so an inner call sees the
			// provider and skips CheckNodeSize.
			bool addedNodeSizeMarker = false;
			if (graph.GetDataProvider(NodeSizeCheckedDpKey) == null)
			{
				CheckNodeSize(graph);
				graph.AddDataProvider(NodeSizeCheckedDpKey, DataProviders.CreateConstantDataProvider(true));
				addedNodeSizeMarker = true;
			}
			// The base stage's core layout runs before any routing, so the routes below use the
			// node positions it leaves.
			ApplyLayoutCore(graph);
			if (graph.EdgeCount > 0)
			{
				// Outer ports are snapped to node borders first. affectedEdgesProvider must be
				// read before InitializeSweepEvents, which uses it to pick the edges whose current
				// segments become obstacles.
				new SnapOuterPortsToNodeBorderStage().ApplyLayout(graph);
				affectedEdgesProvider = graph.GetDataProvider(affectedEdgesDpKey);
				sourcePortCandidatesProvider = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
				targetPortCandidatesProvider = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
				sourcePortConstraintProvider = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
				targetPortConstraintProvider = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
				nodePortCandidateSetProvider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
				// Records whether the best path so far was built from target to source and must be
				// turned around before SetPath.
				bool reversed = false;
				InitializeSweepEvents(graph);
				AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
				YList bestPath = new YList();
				// Pass 0 handles every edge except self-loops and pass 1 handles only self-loops,
				// so loops are priced against all other routes already inserted into the sweep
				// lists. Edges the provider marks false are skipped in both passes.
				for (int pass = 0; pass < 2; pass++)
				{
					IEdgeCursor edgeCursor = graph.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						abortHandler.Check();
						// Starting at MaxValue makes the first evaluated pair always become the
						// best, which also sets reversed.
						double bestCost = double.MaxValue;
						bestPath.Clear();
						Edge edge = edgeCursor.Edge;
						if (pass == 0 && edge.SelfLoop || (pass == 1 && !edge.SelfLoop) || (affectedEdgesProvider != null && !affectedEdgesProvider.GetBool(edge)))
						{
							edgeCursor.Next();
							continue;
						}
						Node source = edge.Source;
						Node target = edge.Target;
						// Both collections hold one direction per candidate after
						// SplitPortCandidates, and they are never empty.
						ICollection<object> sourceCandidates = GetPortCandidates(graph, edge, true);
						ICollection<object> targetCandidates = GetPortCandidates(graph, edge, false);
						bool aborted = false;
						// Each source/target pair is tried twice: the pattern from source to
						// target, and the pattern from target to source with the candidates
						// swapped. Only a strictly lower cost replaces the best, so ties keep the
						// earlier path.
						IToggleable sourceIterator = CollectionExtensions.AsIterator<object>(sourceCandidates);
						while (sourceIterator.IsEnabled())
						{
							if (aborted)
							{
								break;
							}
							PortCandidate sourceCandidate = (PortCandidate)sourceIterator.GetValue();
							IToggleable targetIterator = CollectionExtensions.AsIterator<object>(targetCandidates);
							while (targetIterator.IsEnabled())
							{
								PortCandidate targetCandidate = (PortCandidate)targetIterator.GetValue();
								YList forwardPath = CreatePatternPath(graph, source, target, sourceCandidate, targetCandidate);
								double forwardCost = CalculateCost(edge, forwardPath, sourceCandidate, targetCandidate);
								if (forwardCost < bestCost)
								{
									bestPath = forwardPath;
									bestCost = forwardCost;
									reversed = false;
								}
								YList backwardPath = CreatePatternPath(graph, target, source, targetCandidate, sourceCandidate);
								double backwardCost = CalculateCost(edge, backwardPath, sourceCandidate, targetCandidate);
								if (backwardCost < bestCost)
								{
									bestPath = backwardPath;
									bestCost = backwardCost;
									reversed = true;
								}
								// An abort request stops the pair search for this edge, and the
								// best path found so far is still applied.
								if (abortHandler.Check())
								{
									aborted = true;
									break;
								}
							}
						}
						// A stored route needs at least two points. An edge for which no pair was
						// evaluated gets no SetPath call and adds nothing to the sweep lists.
						if (bestPath.Count > 1)
						{
							if (reversed)
							{
								bestPath.Reverse();
							}
							graph.SetPath(edge, bestPath);
							// The new route becomes an obstacle for every edge routed after it in
							// this run.
							AddPathToSweep(bestPath);
						}
						edgeCursor.Next();
					}
				}
			}
			if (addedNodeSizeMarker)
			{
				graph.RemoveDataProvider(NodeSizeCheckedDpKey);
			}
		}

		/// <summary>
		/// Validates the node sizes of the graph before the edges are routed. This method is called only if the
		/// node sizes have not been checked yet during the current layout.
		/// </summary>
		/// <param name="graph">the graph being checked</param>
		protected virtual void CheckNodeSize(LayoutGraph graph)
		{
			LayoutGraphUtilities.ValidateNodeSizes(graph);
		}

		private ICollection<object> CreateSelfLoopPortCandidates(INodeLayout nodeLayout)
		{
			// Eight fixed candidates, two per side, given as offsets from the node center, inset
			// by minimumDistance from the corners, each costing 0.1. Example: width 60, height 40
			// and minimumDistance 10 give North at (-20,-20) and (20,-20), and East at (30,-10)
			// and (30,10).
			double cost = 0.1;
			ObjectArrayList candidates = new ObjectArrayList();
			double height = nodeLayout.Height;
			double width = nodeLayout.Width;
			candidates.Add(PortCandidate.CreateCandidate(-width * 0.5 + minimumDistance, -height * 0.5, PortDirections.North, cost));
			candidates.Add(PortCandidate.CreateCandidate(width * 0.5 - minimumDistance, -height * 0.5, PortDirections.North, cost));
			candidates.Add(PortCandidate.CreateCandidate(width * 0.5, minimumDistance - height * 0.5, PortDirections.East, cost));
			candidates.Add(PortCandidate.CreateCandidate(width * 0.5, height * 0.5 - minimumDistance, PortDirections.East, cost));
			candidates.Add(PortCandidate.CreateCandidate(width * 0.5 - minimumDistance, height * 0.5, PortDirections.South, cost));
			candidates.Add(PortCandidate.CreateCandidate(-width * 0.5 + minimumDistance, height * 0.5, PortDirections.South, cost));
			candidates.Add(PortCandidate.CreateCandidate(-width * 0.5, height * 0.5 - minimumDistance, PortDirections.West, cost));
			candidates.Add(PortCandidate.CreateCandidate(-width * 0.5, -height * 0.5 + minimumDistance, PortDirections.West, cost));
			return candidates;
		}

		private void InitializeSweepEvents(LayoutGraph graph)
		{
			// Both lists are rebuilt from scratch on each run.
			ySweepEvents.Clear();
			xSweepEvents.Clear();
			IDataProvider groupProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			IDataProvider nodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			IDataProvider parentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				INodeLayout layout = ((LayoutGraph)node.Graph).GetLayout(node);
				double x = layout.X;
				double y = layout.Y;
				double width = layout.Width;
				double height = layout.Height;
				// The x list gets an opening event at the node's left border and a closing event
				// at its right border, both spanning the node's y-range.
				SweepItem xItem = new NodeSweepItem(node, x, y, width, height, nodeIdProvider, groupProvider, parentIdProvider);
				SweepEvent xOpening = new SweepEvent(true, x, y, y + height, xItem);
				SweepEvent xClosing = new SweepEvent(false, x + width, y, y + height, xItem);
				xSweepEvents.Add(xOpening);
				xSweepEvents.Add(xClosing);
				// The y item receives y and x exchanged, so its min/max fields hold the y-range as
				// sweep axis and the x-range as span, and one query routine serves both lists.
				SweepItem yItem = new NodeSweepItem(node, y, x, height, width, nodeIdProvider, groupProvider, parentIdProvider);
				SweepEvent yOpening = new SweepEvent(true, y, x, x + width, yItem);
				SweepEvent yClosing = new SweepEvent(false, y + height, x, x + width, yItem);
				ySweepEvents.Add(yOpening);
				ySweepEvents.Add(yClosing);
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					// Existing segments count as obstacles only for edges the provider marks
					// false. With no provider every edge gets rerouted, so no edge segment is
					// added here.
					if (affectedEdgesProvider != null && !affectedEdgesProvider.GetBool(edge))
					{
						YPoint previous = null;
						IToggleable pointIterator = graph.GetPathList(edge).GetForwardIterator();
						while (pointIterator.IsEnabled())
						{
							YPoint point = (YPoint)pointIterator.GetValue();
							if (previous != null)
							{
								// The endpoints are ordered left to right for the x list and top
								// to bottom for the swapped y list, so each segment opens at its
								// smaller sweep coordinate.
								YPoint leftPoint;
								YPoint rightPoint;
								if (point.X <= previous.X)
								{
									leftPoint = point;
									rightPoint = previous;
								}
								else
								{
									leftPoint = previous;
									rightPoint = point;
								}
								YPoint topPoint;
								YPoint bottomPoint;
								if (point.Y <= previous.Y)
								{
									topPoint = point;
									bottomPoint = previous;
								}
								else
								{
									topPoint = previous;
									bottomPoint = point;
								}
								AddSegmentEvents(xSweepEvents, leftPoint.X, leftPoint.Y, rightPoint.X, rightPoint.Y);
								AddSegmentEvents(ySweepEvents, topPoint.Y, topPoint.X, bottomPoint.Y, bottomPoint.X);
							}
							previous = point;
						}
					}
					outEdgeCursor.Next();
				}
				nodeCursor.Next();
			}
			// Sorting and the open counts that AddCrossingCosts relies on are set only after all
			// events are in.
			PrepareSweepEvents(xSweepEvents);
			PrepareSweepEvents(ySweepEvents);
		}

		/// <summary>
		/// True when the y-ranges of the two end nodes intersect, with touching borders counted.
		/// Example: source y 0..40 and target y 40..80 give 40 ≥ 40 and 80 ≥ 0, so the result is
		/// true.
		/// </summary>
		private static bool OverlapVertically(LayoutGraph graph, Edge edge)
		{
			Node sourceNode = edge.Source;
			Node targetNode = edge.Target;
			double sourceY = graph.GetY(sourceNode);
			double targetY = graph.GetY(targetNode);
			if (sourceY + graph.GetHeight(sourceNode) >= targetY)
			{
				return targetY + graph.GetHeight(targetNode) >= sourceY;
			}
			return false;
		}

		/// <summary>
		/// Same test on the x-ranges. Touching borders count as overlap.
		/// </summary>
		private static bool OverlapHorizontally(LayoutGraph graph, Edge edge)
		{
			Node sourceNode = edge.Source;
			Node targetNode = edge.Target;
			double sourceX = graph.GetX(sourceNode);
			double targetX = graph.GetX(targetNode);
			if (sourceX + graph.GetWidth(sourceNode) >= targetX)
			{
				return targetX + graph.GetWidth(targetNode) >= sourceX;
			}
			return false;
		}

		/// <summary>
		/// Candidates come from the first source that yields a collection, in this order: the
		/// edge's candidate collection, its port constraint, the node's PortCandidateSet, a side
		/// chosen by the Horizontal or Vertical restriction, and finally the defaults. The result
		/// is always split into single-direction candidates.
		/// </summary>
		private ICollection<object> GetPortCandidates(LayoutGraph graph, Edge edge, bool atSource)
		{
			IDataProvider candidateProvider;
			if (!atSource)
			{
				candidateProvider = targetPortCandidatesProvider;
			}
			else
			{
				candidateProvider = sourcePortCandidatesProvider;
			}
			ICollection<object> candidates = null;
			Node source;
			Node target;
			if (candidateProvider != null)
			{
				// An explicit collection wins even when it is empty. An empty one ends up as the
				// four default sides after SplitPortCandidates.
				candidates = ReadOnlyCollections.AsReadOnlyCollection(candidateProvider.Get(edge));
			}
			else
			{
				IDataProvider constraintProvider;
				if (!atSource)
				{
					constraintProvider = targetPortConstraintProvider;
				}
				else
				{
					constraintProvider = sourcePortConstraintProvider;
				}
				if (constraintProvider != null)
				{
					PortConstraint portConstraint = (PortConstraint)constraintProvider.Get(edge);
					if (portConstraint != null)
					{
						candidates = new ObjectArrayList();
						PortCandidate portCandidate;
						// The constraint side is widened into direction flags. An unconstrained
						// side allows all four directions.
						int directions = SideToDirections((sbyte)portConstraint.Side);
						// A strong constraint pins the port to the edge's current relative end
						// point while keeping the side. A weak one fixes only the side and lets
						// CreatePatternPath place the port centrally.
						if (portConstraint.Strong)
						{
							YPoint point = atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
							portCandidate = PortCandidate.CreateCandidate(point.X, point.Y, (PortDirections)directions, 0.0);
						}
						else
						{
							portCandidate = PortCandidate.CreateCandidate((PortDirections)directions);
						}
						candidates.Add(portCandidate);
					}
				}
			}
			source = edge.Source;
			target = edge.Target;
			if (candidates == null)
			{
				IDataProvider candidateSetProvider = nodePortCandidateSetProvider;
				if (candidateSetProvider != null)
				{
					Node node = atSource ? source : target;
					PortCandidateSet portCandidateSet = (PortCandidateSet)candidateSetProvider.Get(node);
					if (portCandidateSet != null)
					{
						candidates = new ObjectArrayList();
						// Each entry's candidate is offered for this end of the edge, with its own
						// fixed offset or side and its own cost.
						IToggleable entryIterator = portCandidateSet.EntriesI;
						while (entryIterator.IsEnabled())
						{
							PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry)entryIterator.GetValue();
							candidates.Add(entry.PortCandidate);
						}
					}
				}
			}
			if (candidates == null && (monotonicRestriction == (sbyte) MonotonicPathRestriction.Horizontal || monotonicRestriction == (sbyte) MonotonicPathRestriction.Vertical))
			{
				// If the nodes overlap on the restricted axis, the list stays empty rather than
				// null. SplitPortCandidates then returns the defaults, and self-loop candidates
				// are not added.
				candidates = new ObjectArrayList();
				if (monotonicRestriction == (sbyte) MonotonicPathRestriction.Vertical && !OverlapVertically(graph, edge))
				{
					bool targetAbove = graph.GetCenterY(target) < graph.GetCenterY(source);
					// targetAbove means the target center has the smaller y. Then the source gets
					// North and the target South; otherwise the source gets South and the target
					// North, so both ports face each other.
					if ((!atSource || !targetAbove) && (atSource || targetAbove))
					{
						candidates.Add(PortCandidate.CreateCandidate(PortDirections.South));
					}
					else
					{
						candidates.Add(PortCandidate.CreateCandidate(PortDirections.North));
					}
				}
				else if (monotonicRestriction == (sbyte) MonotonicPathRestriction.Horizontal && !OverlapHorizontally(graph, edge))
				{
					// When the target center lies left of the source center, the source gets West
					// and the target East, and the reverse otherwise.
					bool targetLeft = graph.GetCenterX(source) > graph.GetCenterX(target);
					if ((!atSource || !targetLeft) && (atSource || targetLeft))
					{
						candidates.Add(PortCandidate.CreateCandidate(PortDirections.East));
					}
					else
					{
						candidates.Add(PortCandidate.CreateCandidate(PortDirections.West));
					}
				}
			}
			if (candidates == null)
			{
				candidates = new ObjectArrayList(defaultPortCandidates);
				if (edge.SelfLoop)
				{
					// Self-loops also get the eight fixed loop candidates of the node at this end,
					// after the four free ones.
					CollectionExtensions.TryAddRange<object>(candidates, CreateSelfLoopPortCandidates(graph.GetNodeLayout(atSource ? source : target)));
				}
			}
			return SplitPortCandidates(candidates);
		}

		/// <summary>
		/// 1, 2, 4 and 8 pass through unchanged. 0 and every other value become 15, which has all
		/// four of those bits set, so SplitPortCandidates offers all four sides.
		/// </summary>
		private int SideToDirections(sbyte side)
		{
			switch (side)
			{
				case 0:
					side = 15;
					break;
				case 1:
					side = 1;
					break;
				case 2:
					side = 2;
					break;
				case 4:
					side = 4;
					break;
				default:
					side = 15;
					break;
				case 8:
					side = 8;
					break;
			}
			return side;
		}

		/// <summary>
		/// Expands each candidate into one candidate per direction bit it carries, keeping its
		/// fixed offset or free status and its cost. Example: a free candidate for North and South
		/// with cost 2 becomes a free North candidate and a free South candidate, each costing 2.
		/// </summary>
		private ICollection<object> SplitPortCandidates(ICollection<object> candidates)
		{
			ICollection<object> result = new ObjectArrayList();
			if (candidates == null)
			{
				result = defaultPortCandidates;
			}
			else
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
				while (iterator.IsEnabled())
				{
					PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
					if ((portCandidate.Direction & PortDirections.North) == PortDirections.North)
					{
						if (portCandidate.Fixed)
						{
							result.Add(PortCandidate.CreateCandidate(portCandidate.XOffset, portCandidate.YOffset, PortDirections.North, portCandidate.Cost));
						}
						else
						{
							result.Add(PortCandidate.CreateCandidate(PortDirections.North, portCandidate.Cost));
						}
					}
					if ((portCandidate.Direction & PortDirections.East) == PortDirections.East)
					{
						if (portCandidate.Fixed)
						{
							result.Add(PortCandidate.CreateCandidate(portCandidate.XOffset, portCandidate.YOffset, PortDirections.East, portCandidate.Cost));
						}
						else
						{
							result.Add(PortCandidate.CreateCandidate(PortDirections.East, portCandidate.Cost));
						}
					}
					if ((portCandidate.Direction & PortDirections.South) == PortDirections.South)
					{
						if (portCandidate.Fixed)
						{
							result.Add(PortCandidate.CreateCandidate(portCandidate.XOffset, portCandidate.YOffset, PortDirections.South, portCandidate.Cost));
						}
						else
						{
							result.Add(PortCandidate.CreateCandidate(PortDirections.South, portCandidate.Cost));
						}
					}
					if ((portCandidate.Direction & PortDirections.West) == PortDirections.West)
					{
						if (portCandidate.Fixed)
						{
							result.Add(PortCandidate.CreateCandidate(portCandidate.XOffset, portCandidate.YOffset, PortDirections.West, portCandidate.Cost));
						}
						else
						{
							result.Add(PortCandidate.CreateCandidate(PortDirections.West, portCandidate.Cost));
						}
					}
				}
			}
			// A null input or an input with no recognised direction bits ends up as the shared
			// default list.
			if (CollectionExtensions.IsEmptyCollection<object>(result))
			{
				result = defaultPortCandidates;
			}
			return result;
		}

		/// <summary>
		/// Builds a single orthogonal path in a frame rotated so the source port is on the top
		/// border. The pattern depends on the relative position of the two rotated boxes and on the
		/// rotated target side. The points are then mapped back, so each pattern only has to be
		/// written for one source orientation.
		/// </summary>
		private YList CreatePatternPath(LayoutGraph graph, Node sourceNode, Node targetNode, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			PortCandidate sourceCandidate = sourcePortCandidate;
			PortCandidate targetCandidate = targetPortCandidate;
			YList path = new YList();
			INodeLayout sourceLayout = graph.GetNodeLayout(sourceNode);
			INodeLayout targetLayout = graph.GetNodeLayout(targetNode);
			int sourceDirection = (int)sourceCandidate.Direction;
			int targetDirection = (int)targetCandidate.Direction;
			// transform holds the matrix that maps rotated points back. Fixed candidate offsets
			// use the opposite rotation to enter the rotated frame.
			double[] transform = new double[4] { 1.0, 0.0, 0.0, 1.0 };
			// Each branch rotates both boxes, the grid origin and the target direction together. A
			// source on the top side, or any other value, uses the identity.
			switch (sourceDirection)
			{
				case (int) PortDirections.West:
					transform[0] = 0.0;
					transform[1] = 1.0;
					transform[2] = -1.0;
					transform[3] = 0.0;
					// (X,Y,W,H) becomes (-(Y+H), X, H, W). Example: a node at x 10, y 20, 30 wide
					// and 40 high becomes x -60, y 10, 40 wide and 30 high.
					sourceLayout = new global::NodeLayout(-(sourceLayout.Y + sourceLayout.Height), sourceLayout.X, sourceLayout.Height, sourceLayout.Width);
					targetLayout = new global::NodeLayout(-(targetLayout.Y + targetLayout.Height), targetLayout.X, targetLayout.Height, targetLayout.Width);
					rotatedGridOrigin = new YPoint(-gridOrigin.Y, gridOrigin.X);
					// The rotation step passed to RotateDirection differs per branch, so the
					// target side turns by the same amount as the geometry.
					targetDirection = RotateDirection(targetDirection, 0);
					break;
				case (int) PortDirections.South:
					transform[0] = -1.0;
					transform[1] = 0.0;
					transform[2] = 0.0;
					transform[3] = -1.0;
					// A half turn: (X,Y,W,H) becomes (-(X+W), -(Y+H), W, H).
					sourceLayout = new global::NodeLayout(-(sourceLayout.X + sourceLayout.Width), -(sourceLayout.Y + sourceLayout.Height), sourceLayout.Width, sourceLayout.Height);
					targetLayout = new global::NodeLayout(-(targetLayout.X + targetLayout.Width), -(targetLayout.Y + targetLayout.Height), targetLayout.Width, targetLayout.Height);
					rotatedGridOrigin = new YPoint(-gridOrigin.X, -gridOrigin.Y);
					targetDirection = RotateDirection(targetDirection, 1);
					break;
				default:
					rotatedGridOrigin = gridOrigin;
					break;
				case (int) PortDirections.East:
					transform[0] = 0.0;
					transform[1] = -1.0;
					transform[2] = 1.0;
					transform[3] = 0.0;
					// (X,Y,W,H) becomes (Y, -(X+W), H, W).
					sourceLayout = new global::NodeLayout(sourceLayout.Y, -(sourceLayout.X + sourceLayout.Width), sourceLayout.Height, sourceLayout.Width);
					targetLayout = new global::NodeLayout(targetLayout.Y, -(targetLayout.X + targetLayout.Width), targetLayout.Height, targetLayout.Width);
					rotatedGridOrigin = new YPoint(gridOrigin.Y, -gridOrigin.X);
					targetDirection = RotateDirection(targetDirection, 2);
					break;
			}
			if (!sourcePortCandidate.Fixed)
			{
				// Direction 1 falls into the default branch of CreateCenteredCandidate, which puts
				// a free source port at the middle of the top border, shifted onto the grid when
				// grid routing is on.
				sourceCandidate = CreateCenteredCandidate(sourcePortCandidate, sourceLayout, 1);
			}
			else
			{
				// Rotates the fixed offset into the new frame. For a West source, (xo, yo) becomes
				// (-yo, xo), so a port at (-15, 0) on a node 30 wide lands at (0, -15), the top of
				// the rotated box, which is 30 high.
				double offsetX = sourceCandidate.XOffset * transform[0] + sourceCandidate.YOffset * transform[2];
				double offsetY = sourceCandidate.XOffset * transform[1] + sourceCandidate.YOffset * transform[3];
				sourceCandidate = PortCandidate.CreateCandidate(offsetX, offsetY, sourceCandidate.Direction, sourceCandidate.Cost);
			}
			if (!targetPortCandidate.Fixed)
			{
				// Free target ports are centered on the side given by the rotated target
				// direction.
				targetCandidate = CreateCenteredCandidate(targetPortCandidate, targetLayout, targetDirection);
			}
			else
			{
				double offsetX = targetCandidate.XOffset * transform[0] + targetCandidate.YOffset * transform[2];
				double offsetY = targetCandidate.XOffset * transform[1] + targetCandidate.YOffset * transform[3];
				targetCandidate = PortCandidate.CreateCandidate(offsetX, offsetY, targetCandidate.Direction, targetCandidate.Cost);
			}
			double md = minimumDistance;
			double sx;
			double sy;
			double tx;
			double ty;
			double sh;
			double sw;
			double th;
			double tw;
			double sourceCenterX;
			double sourceCenterY;
			double targetCenterX;
			double targetCenterY;
			double startX;
			double startY;
			double endX;
			double endY;
			bool routeAsSelfLoop = false;
			// Both ends on one node always use the loop pattern further down, whatever the
			// candidates.
			if (sourceNode == targetNode)
			{
				routeAsSelfLoop = true;
				sx = sourceLayout.X;
				sy = sourceLayout.Y;
				tx = targetLayout.X;
				ty = targetLayout.Y;
				sh = sourceLayout.Height;
				sw = sourceLayout.Width;
				th = targetLayout.Height;
				tw = targetLayout.Width;
				sourceCenterX = sx + 0.5 * sw;
				sourceCenterY = sy + 0.5 * sh;
				targetCenterX = tx + 0.5 * tw;
				targetCenterY = ty + 0.5 * th;
				startX = sourceCenterX + sourceCandidate.XOffset;
				startY = sourceCenterY + sourceCandidate.YOffset;
				endX = targetCenterX + targetCandidate.XOffset;
				endY = targetCenterY + targetCandidate.YOffset;
				path.Add(new YPoint(startX, startY));
			}
			else
			{
				// Computed on the rotated boxes, so every case below assumes the source port faces
				// up, toward smaller y.
				sbyte relativePosition = GetRelativePosition(sourceLayout, targetLayout);
				sx = sourceLayout.X;
				sy = sourceLayout.Y;
				tx = targetLayout.X;
				ty = targetLayout.Y;
				sh = sourceLayout.Height;
				sw = sourceLayout.Width;
				th = targetLayout.Height;
				tw = targetLayout.Width;
				sourceCenterX = sx + 0.5 * sw;
				sourceCenterY = sy + 0.5 * sh;
				targetCenterX = tx + 0.5 * tw;
				targetCenterY = ty + 0.5 * th;
				startX = sourceCenterX + sourceCandidate.XOffset;
				startY = sourceCenterY + sourceCandidate.YOffset;
				endX = targetCenterX + targetCandidate.XOffset;
				endY = targetCenterY + targetCandidate.YOffset;
				path.Add(new YPoint(startX, startY));
				switch (relativePosition)
				{
					case 8:
						routeAsSelfLoop = true;
						break;
					case 0:
						{
							// Source above the target with overlapping x-ranges, and its port
							// faces away from the target. Every pattern climbs md above the source
							// and swings round its right side. The spans measure from the start x
							// to each node's right border.
							double sourceRightSpan = sx + sw - startX;
							double targetRightSpan = tx + tw - startX;
							double endSpan = endX - startX;
							double gapStart = sy + sh;
							double gapEnd = ty;
							double bend = gridRouting ? SnapToGrid(sy + sh + md, true, true) : sy + sh + md;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									// Climbs, runs right past both nodes, descends below the
									// target, goes md left of the target, rises to endY and turns
									// right onto the port.
									AddUp(path, startY - sy + md, true);
									if (targetRightSpan > sourceRightSpan)
									{
										AddRight(path, targetRightSpan + md, true);
									}
									else
									{
										AddRight(path, sourceRightSpan + md, true);
									}
									AddDown(path, ty + th + md - LastY(path), true);
									AddLeft(path, LastX(path) - tx + md, true);
									AddUp(path, LastY(path) - endY, false);
									AddRight(path, endX - LastX(path), false);
									break;
								case (int) PortDirections.North:
									AddUp(path, startY - sy + md, true);
									// The direct route needs the end more than md right of the
									// source's right border. Example: source x 0..40, start 20, md
									// 10, end 70 gives 50 > 30, so the path goes right to x 70 and
									// straight down with two bends.
									if (endSpan > sourceRightSpan + md)
									{
										AddRight(path, endSpan, false);
										AddDown(path, endY - LastY(path), false);
										break;
									}
									AddRight(path, sourceRightSpan + md, true);
									// Otherwise the run back to endX lies in the gap between
									// source bottom and target top: md below the source if
									// HasRoomForBend allows it, else in the middle of the gap.
									// Example: bottom 40, top 70, md 10 gives y 50, while top 55
									// gives 47.5.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddDown(path, sy + sh + md - LastY(path), true);
									}
									else
									{
										double gap = ty - (sy + sh);
										AddDown(path, sy + sh + 0.5 * gap - LastY(path), false);
									}
									AddLeft(path, LastX(path) - endX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								// Climbs, passes right of both nodes, descends md below the
								// target, goes left to endX and rises onto the port.
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									if (targetRightSpan > sourceRightSpan)
									{
										AddRight(path, targetRightSpan + md, true);
									}
									else
									{
										AddRight(path, sourceRightSpan + md, true);
									}
									AddDown(path, ty + th + md - LastY(path), true);
									AddLeft(path, LastX(path) - endX, false);
									AddUp(path, LastY(path) - endY, false);
									break;
								// Climbs, runs md past the wider right border, descends to endY
								// and turns left onto the port.
								case (int) PortDirections.East:
									AddUp(path, startY - sy + md, true);
									AddRight(path, Math.Max(targetRightSpan, sourceRightSpan) + md, true);
									AddDown(path, endY - LastY(path), false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 1:
						{
							// Source below the target with overlapping x-ranges, and its port
							// faces the target. The two flags tell whether the start x lies left
							// or right of the target's x-range.
							bool startLeftOfTarget = startX < tx;
							bool startRightOfTarget = startX > tx + tw;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									// From left of the target a single bend reaches the port.
									// Otherwise the path climbs, passes md left of the target,
									// rises to endY and turns right.
									if (startLeftOfTarget)
									{
										AddUp(path, startY - endY, false);
										AddRight(path, endX - startX, false);
										break;
									}
									AddUp(path, startY - sy + md, true);
									AddLeft(path, startX - tx + md, true);
									AddUp(path, LastY(path) - endY, false);
									AddRight(path, endX - LastX(path), false);
									break;
								case (int) PortDirections.North:
									// The port faces away from the source, so the path climbs md
									// above the target top. When the start is within the target's
									// x-range, it first detours md right of the target.
									if (startLeftOfTarget)
									{
										AddUp(path, startY - ty + md, true);
										AddRight(path, endX - startX, false);
									}
									else if (startRightOfTarget)
									{
										AddUp(path, startY - ty + md, true);
										AddLeft(path, startX - endX, false);
									}
									else
									{
										AddUp(path, startY - sy + md, true);
										AddRight(path, tx + tw - startX + md, true);
										AddUp(path, sy - ty, true);
										AddLeft(path, LastX(path) - endX, false);
									}
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									{
										// The shared x-interval of both nodes. Example: source x
										// 0..40 and target x 20..80 give 20..40 with center 30.
										double overlapStart = sx;
										if (tx > sx)
										{
											overlapStart = tx;
										}
										double overlapEnd = tx + tw;
										if (sx + sw < tx + tw)
										{
											overlapEnd = sx + sw;
										}
										double overlapCenter = overlapStart + 0.5 * (overlapEnd - overlapStart);
										if (sourcePortCandidate.Fixed && targetPortCandidate.Fixed)
										{
											// Two fixed ports within Epsilon in x get a single
											// vertical segment. Otherwise the path climbs md, jogs
											// to endX and rises, giving two bends.
											if (Math.Abs(startX - endX) < Epsilon)
											{
												AddUp(path, startY - endY, false);
											}
											else
											{
												AddUp(path, startY - sy + md, true);
												AddRight(path, endX - startX, false);
												AddUp(path, LastY(path) - endY, false);
											}
										}
										else if (sourcePortCandidate.Fixed)
										{
											// A fixed source inside the shared interval goes
											// straight up. Otherwise the path jogs to the
											// interval's center and rises to the target bottom.
											if (startX >= overlapStart && startX <= overlapEnd)
											{
												AddUp(path, startY - endY, false);
											}
											else
											{
												AddUp(path, startY - sy + md, true);
												AddRight(path, overlapCenter - startX, false);
												AddUp(path, sy - endY - md, false);
											}
										}
										else if (targetPortCandidate.Fixed)
										{
											if (endX >= overlapStart && endX <= overlapEnd)
											{
												// The start is moved to endX on the source's top
												// border, so a fixed target inside the shared
												// interval is reached by one vertical segment.
												path.Clear();
												path.Add(new YPoint(endX, sy));
												AddUp(path, startY - endY, false);
											}
											else
											{
												AddUp(path, startY - sy + md, true);
												AddRight(path, endX - startX, false);
												AddUp(path, sy - endY - md, false);
											}
										}
										else
										{
											// With both ports free, the route is one vertical
											// segment at the shared center, from the source top to
											// the target bottom. In the example above that is x
											// 30.
											path.Clear();
											path.Add(new YPoint(overlapCenter, sy));
											AddUp(path, sy - (ty + th), false);
										}
										break;
									}
								case (int) PortDirections.East:
									// From right of the target a single bend reaches the port.
									// Otherwise the path climbs, passes md right of the target,
									// rises to endY and turns left.
									if (startRightOfTarget)
									{
										AddUp(path, startY - endY, false);
										AddLeft(path, startX - endX, false);
										break;
									}
									AddUp(path, startY - sy + md, true);
									AddRight(path, tx + tw - startX + md, true);
									AddUp(path, LastY(path) - endY, false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 2:
						{
							// Source left of the target with overlapping y-ranges. The spans are
							// how far the start lies below the source top, below the target top
							// and below the end point. The gap runs from the source's right border
							// to the target's left border.
							double sourceTopSpan = startY - sy;
							double targetTopSpan = startY - ty;
							double endSpan = startY - endY;
							double gapStart = sx + sw;
							double gapEnd = tx;
							double bend = gridRouting ? SnapToGrid(sx + sw + md, true, true) : sx + sw + md;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									// A single bend suffices when the end lies at least md above
									// the source top. Otherwise the path climbs, drops into the
									// gap (md right of the source or the gap's middle), descends
									// to endY and turns right.
									if (endSpan >= sourceTopSpan + md)
									{
										AddUp(path, endSpan, false);
										AddRight(path, endX - startX, false);
										break;
									}
									AddUp(path, sourceTopSpan + md, true);
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, sx + sw + md - LastX(path), true);
									}
									else
									{
										double gap = tx - (sx + sw);
										AddRight(path, tx - 0.5 * gap - LastX(path), false);
									}
									AddDown(path, endY - LastY(path), false);
									AddRight(path, endX - LastX(path), false);
									break;
								// The climb goes md above whichever top has the smaller y, so the
								// horizontal run clears both nodes.
								case (int) PortDirections.North:
									if (sourceTopSpan > targetTopSpan)
									{
										AddUp(path, startY - sy + md, true);
									}
									else
									{
										AddUp(path, startY - ty + md, true);
									}
									AddRight(path, endX - startX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								// With room, the path enters the gap, descends md below the target
								// and comes back up onto the port. Without room it goes round the
								// source's left side and descends md below the lower of the two
								// bottoms.
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, sx + sw - startX + md, true);
										AddDown(path, ty + th + md - LastY(path), true);
										AddRight(path, endX - LastX(path), false);
										AddUp(path, LastY(path) - endY, false);
										break;
									}
									AddLeft(path, startX - sx + md, true);
									if (sy + sh + md > ty + th)
									{
										AddDown(path, sy + sh + md - LastY(path), true);
									}
									else
									{
										AddDown(path, ty + th + md - LastY(path), true);
									}
									AddRight(path, endX - LastX(path), false);
									AddUp(path, LastY(path) - endY, false);
									break;
								// Climbs above the higher top, passes md right of the target,
								// descends to endY and turns left onto the port.
								case (int) PortDirections.East:
									if (sourceTopSpan > targetTopSpan)
									{
										AddUp(path, startY - sy + md, true);
									}
									else
									{
										AddUp(path, startY - ty + md, true);
									}
									AddRight(path, tx + tw - startX + md, true);
									AddDown(path, endY - LastY(path), false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 3:
						{
							// Mirror of the previous case: source right of the target. The gap
							// runs from the target's right border to the source's left border, and
							// the bend candidate lies md left of the source.
							double sourceTopSpan = startY - sy;
							double targetTopSpan = startY - ty;
							double endSpan = startY - endY;
							double gapStart = tx + tw;
							double gapEnd = sx;
							double bend = gridRouting ? SnapToGrid(sx - md, false, true) : sx - md;
							switch (targetDirection)
							{
								// Climbs above the higher top, passes md left of the target,
								// descends to endY and turns right onto the port.
								case (int) PortDirections.West:
									if (sourceTopSpan > targetTopSpan)
									{
										AddUp(path, startY - sy + md, true);
									}
									else
									{
										AddUp(path, startY - ty + md, true);
									}
									AddLeft(path, startX - tx + md, true);
									AddDown(path, endY - LastY(path), false);
									AddRight(path, endX - LastX(path), false);
									break;
								// Climbs above the higher top, runs left to endX and descends onto
								// the port.
								case (int) PortDirections.North:
									if (sourceTopSpan > targetTopSpan)
									{
										AddUp(path, startY - sy + md, true);
									}
									else
									{
										AddUp(path, startY - ty + md, true);
									}
									AddLeft(path, startX - endX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									// With room, the path turns left into the gap, descends below
									// the target, and goes left and up onto the port. Without room
									// it passes right of the source and descends below the lower
									// of the two bottoms.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - sx + md, true);
										AddDown(path, ty + th + md - LastY(path), true);
										AddLeft(path, LastX(path) - endX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddRight(path, sx + sw - startX + md, true);
										if (sy + sh + md > ty + th)
										{
											AddDown(path, sy + sh + md - LastY(path), true);
											AddLeft(path, LastX(path) - endX, false);
											AddUp(path, LastY(path) - endY, false);
										}
										else
										{
											AddDown(path, ty + th + md - LastY(path), true);
											AddLeft(path, LastX(path) - endX, false);
											AddUp(path, LastY(path) - endY, false);
										}
									}
									break;
								case (int) PortDirections.East:
									// A single bend suffices when the end lies at least md above
									// the source top. Otherwise the path runs in the gap, at sx -
									// md or at the gap's middle, before descending and turning
									// left.
									if (endSpan >= sourceTopSpan + md)
									{
										AddUp(path, endSpan, false);
										AddLeft(path, startX - endX, false);
										break;
									}
									AddUp(path, sourceTopSpan + md, true);
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - sx + md, true);
									}
									else
									{
										double gap = sx - (tx + tw);
										AddLeft(path, startX - (tx + tw) - 0.5 * gap, false);
									}
									AddDown(path, endY - LastY(path), false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 4:
						{
							// Source left of and above the target, with no overlap on either axis.
							// The gap is the x-interval between the two boxes.
							double gapStart = sx + sw;
							double gapEnd = tx;
							double bend = gridRouting ? SnapToGrid(sx + sw + md, true, true) : sx + sw + md;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									AddUp(path, startY - sy + md, true);
									// With room, the descent runs in the gap. Without room it runs
									// md left of the source, and the run at endY then passes below
									// the source, because the target lies entirely lower.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, sx + sw + md - startX, true);
									}
									else
									{
										AddLeft(path, startX - sx + md, true);
									}
									AddDown(path, endY - LastY(path), false);
									AddRight(path, endX - LastX(path), false);
									break;
								case (int) PortDirections.North:
									AddUp(path, startY - sy + md, true);
									AddRight(path, endX - startX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									// Both variants descend md below the target and come up onto
									// the port, via the gap if there is room, else md right of the
									// target.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, sx + sw + md - startX, true);
										AddDown(path, ty + th + md - LastY(path), true);
										AddRight(path, endX - LastX(path), false);
									}
									else
									{
										AddRight(path, tx + tw + md - startX, true);
										AddDown(path, ty + th + md - LastY(path), true);
										AddLeft(path, LastX(path) - endX, false);
									}
									AddUp(path, LastY(path) - endY, false);
									break;
								case (int) PortDirections.East:
									AddUp(path, startY - sy + md, true);
									AddRight(path, tx + tw - startX + md, true);
									AddDown(path, endY - LastY(path), false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 5:
						{
							// Source right of and above the target. The gap lies between the
							// target's right border and the source's left border.
							double gapStart = tx + tw;
							double gapEnd = sx;
							double bend = gridRouting ? SnapToGrid(sx - md, false, true) : sx - md;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									AddUp(path, startY - sy + md, true);
									AddLeft(path, startX - tx + md, true);
									AddDown(path, endY - LastY(path), false);
									AddRight(path, endX - LastX(path), false);
									break;
								case (int) PortDirections.North:
									AddUp(path, startY - sy + md, true);
									AddLeft(path, startX - endX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									// With room, the path turns into the gap. Otherwise it goes
									// round the source's right side. Both variants then pass md
									// below the target and come up onto the port.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - sx + md, true);
										AddDown(path, md + ty + th - LastY(path), true);
										AddLeft(path, LastX(path) - endX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddRight(path, sx + sw - startX + md, true);
										AddDown(path, md + ty + th - LastY(path), true);
										AddLeft(path, LastX(path) - endX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									break;
								case (int) PortDirections.East:
									AddUp(path, startY - sy + md, true);
									// The descent to endY runs md left of the source when the gap
									// allows it, else md right of it, before the final run left.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - sx + md, true);
									}
									else
									{
										AddRight(path, sx + sw - startX + md, true);
									}
									AddDown(path, endY - LastY(path), false);
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 6:
						{
							// Source left of and below the target. The gap is now the y-interval
							// between the target bottom and the source top, with the bend
							// candidate md above the source.
							double gapStart = ty + th;
							double gapEnd = sy;
							double bend = gridRouting ? SnapToGrid(sy - md, false, false) : sy - md;
							switch (targetDirection)
							{
								// The port faces the source horizontally, so a single bend at endY
								// reaches it.
								case (int) PortDirections.West:
									AddUp(path, startY - endY, false);
									AddRight(path, endX - startX, false);
									break;
								case (int) PortDirections.North:
									AddUp(path, startY - ty + md, true);
									AddRight(path, endX - startX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									// With room, the path climbs md, runs to endX and rises onto
									// the bottom port. Otherwise it loops left of and below the
									// source before coming up at endX.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, endX - startX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddLeft(path, startX - sx + md, true);
										AddDown(path, sy + sh + md - LastY(path), true);
										AddRight(path, endX - LastX(path), false);
										AddUp(path, LastY(path) - endY, false);
									}
									break;
								case (int) PortDirections.East:
									AddUp(path, startY - sy + md, true);
									// With room, the path climbs, passes md right of the target
									// and rises to endY. Otherwise it loops round the source's
									// left side and bottom and rises md right of the target. Both
									// variants end with a run left onto the port.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddRight(path, tx + tw - startX + md, true);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddLeft(path, startX - sx + md, true);
										AddDown(path, sy + sh + md - LastY(path), true);
										AddRight(path, tx + tw + md - LastX(path), true);
										AddUp(path, LastY(path) - endY, false);
									}
									AddLeft(path, LastX(path) - endX, false);
									break;
							}
							break;
						}
					case 7:
						{
							// Source right of and below the target, with the same vertical gap as
							// the previous case.
							double gapStart = ty + th;
							double gapEnd = sy;
							double bend = gridRouting ? SnapToGrid(sy - md, false, false) : sy - md;
							switch (targetDirection)
							{
								case (int) PortDirections.West:
									AddUp(path, startY - sy + md, true);
									// With room, the path climbs, passes md left of the target and
									// rises to endY. Otherwise it loops round the source's right
									// side and bottom first. Both variants finish rightward onto
									// the port.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - tx + md, true);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddRight(path, sx + sw - startX + md, true);
										AddDown(path, sy + sh + md - LastY(path), true);
										AddLeft(path, LastX(path) - tx + md, true);
										AddUp(path, LastY(path) - endY, false);
									}
									AddRight(path, endX - LastX(path), false);
									break;
								case (int) PortDirections.North:
									AddUp(path, startY - ty + md, true);
									AddLeft(path, startX - endX, false);
									AddDown(path, endY - LastY(path), false);
									break;
								case (int) PortDirections.South:
									AddUp(path, startY - sy + md, true);
									// With room, the path climbs, runs left to endX and rises onto
									// the bottom port. Otherwise it loops right of and below the
									// source.
									if (HasRoomForBend(gapStart, gapEnd, bend))
									{
										AddLeft(path, startX - endX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									else
									{
										AddRight(path, sx + sw + md - LastX(path), true);
										AddDown(path, sy + sh + md - LastY(path), true);
										AddLeft(path, LastX(path) - endX, false);
										AddUp(path, LastY(path) - endY, false);
									}
									break;
								// The port faces the source, so one bend at endY reaches it.
								case (int) PortDirections.East:
									AddUp(path, startY - endY, false);
									AddLeft(path, startX - endX, false);
									break;
							}
							break;
						}
				}
			}
			if (routeAsSelfLoop)
			{
				// The loop keeps half of the node's smaller dimension as clearance. Example: 40
				// high and 60 wide gives 20.
				double loopDistance = Math.Min(sh, sw) / 2.0;
				AddUp(path, startY - sy + loopDistance, true);
				switch (targetDirection)
				{
					case (int) PortDirections.West:
						AddLeft(path, startX - sx + loopDistance, true);
						AddDown(path, endY - LastY(path), false);
						AddRight(path, endX - LastX(path), false);
						break;
					case (int) PortDirections.North:
						{
							// For two top ports, the path runs left by the x distance between
							// them. Identical x values move it to one unit inside the left border
							// instead of adding a zero-length segment.
							double dx = startX - endX;
							if (dx != 0.0)
							{
								AddLeft(path, dx, false);
							}
							else
							{
								AddLeft(path, startX - sx - 1.0, false);
							}
							AddDown(path, endY - LastY(path), false);
							break;
						}
					case (int) PortDirections.South:
						AddLeft(path, startX - sx + loopDistance, true);
						AddDown(path, sy + sh + loopDistance - LastY(path), true);
						AddRight(path, endX - LastX(path), false);
						AddUp(path, LastY(path) - endY, false);
						break;
					case (int) PortDirections.East:
						AddRight(path, sx + sw - startX + loopDistance, true);
						AddDown(path, endY - LastY(path), false);
						AddLeft(path, LastX(path) - endX, false);
						break;
				}
			}
			// Maps every point back with the matrix. The half turn negates both coordinates, so
			// (-50,-30) becomes (50,30).
			for (ListCell cell = path.FirstCell; cell != null; cell = cell.Succ())
			{
				YPoint point = (YPoint)cell.Info;
				cell.Info = new YPoint(point.X * transform[0] + point.Y * transform[1], point.X * transform[2] + point.Y * transform[3]);
			}
			return path;
		}

		/// <summary>
		/// Calculate the cost of a given path based on the given source and target port candidates.
		/// </summary>
		/// <param name="edge">the edge that may be assigned this route</param>
		/// <param name="path">the actual path</param>
		/// <param name="sourcePortCandidate">the port candidate for the first path point.</param>
		/// <param name="targetPortCandidate">the port candidate for the last path point.</param>
		/// <returns>total cost of the path.</returns>
		protected virtual double CalculateCost(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			double lengthCost = CalculateEdgeLength(edge, path, sourcePortCandidate, targetPortCandidate);
			double bendCosts = CalculateBendCost(edge, path, sourcePortCandidate, targetPortCandidate);
			double crossingCosts = CalculateCrossingCosts(edge, path, sourcePortCandidate, targetPortCandidate);
			double selfLoopCost = CalculateSelfLoopSelfSidePenaltyCost(edge, path, sourcePortCandidate, targetPortCandidate);
			double portCandidateCost = CalculatePortCandidateCost(edge, path, sourcePortCandidate, targetPortCandidate);
			// Self-loops drop the length and restriction terms, and only they receive the
			// same-side penalty.
			if (edge.SelfLoop)
			{
				return bendCosts + crossingCosts + selfLoopCost + portCandidateCost;
			}
			double restrictionPenalty = 0.0;
			if (monotonicRestriction != (sbyte) MonotonicPathRestriction.None)
			{
				sbyte monotonicity = GetMonotonicity(path, sourcePortCandidate, targetPortCandidate);
				if (IsRestrictedHorizontally() && monotonicity != 1 && monotonicity != 3)
				{
					// The penalty is large, so a violating path loses to a compliant one unless
					// the compliant one carries comparably huge crossing costs.
					restrictionPenalty = 100000.0;
				}
				else if (IsRestrictedVertically() && monotonicity != 2 && monotonicity != 3)
				{
					restrictionPenalty = 100000.0;
				}
			}
			return lengthCost + bendCosts + crossingCosts + portCandidateCost + restrictionPenalty;
		}

		/// <summary>
		/// Counts segments per direction class from LineSegmentInfo and returns 1 when no segments
		/// go both up and down and no free-direction port leaves horizontally. It returns 2 when
		/// that test fails but the horizontal one passes, and 3 when both tests fail only through
		/// free-direction ports, with no real reversal. Everything else gives 0.
		/// </summary>
		private sbyte GetMonotonicity(YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			int[] directionCounts = new int[4];
			YPoint previous = null;
			LineSegmentInfo firstSegment = null;
			LineSegmentInfo lastSegment = null;
			ICursor cursor = path.Cursor();
			while (cursor.Ok)
			{
				YPoint point = (YPoint)cursor.Current;
				if (previous != null)
				{
					LineSegmentInfo segment = new LineSegmentInfo(previous, point);
					directionCounts[segment.GetDirectionIndex()]++;
					if (firstSegment == null)
					{
						firstSegment = segment;
					}
					lastSegment = segment;
				}
				previous = point;
				cursor.Next();
			}
			sbyte result = 0;
			// Example: up, right, down gives counts[0] = 1 and counts[1] = 1, which fails the
			// first test. The single horizontal segment passes the second test, so the result is
			// 2.
			if ((directionCounts[0] != 0 && directionCounts[1] != 0) || ((sourcePortCandidate.Direction == PortDirections.Any && !firstSegment.IsVertical()) || (targetPortCandidate.Direction == PortDirections.Any && !lastSegment.IsVertical())))
			{
				if ((directionCounts[2] != 0 && directionCounts[3] != 0) || ((sourcePortCandidate.Direction == PortDirections.Any && firstSegment.IsVertical()) || (targetPortCandidate.Direction == PortDirections.Any && lastSegment.IsVertical())))
				{
					if ((directionCounts[2] == 0 || directionCounts[3] == 0) && (directionCounts[0] == 0 || directionCounts[1] == 0))
					{
						result = 3;
					}
				}
				else
				{
					result = 2;
				}
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Calculate the cost of a given path based on the costs of the used port candidates.
		/// </summary>
		/// <param name="edge">the edge that may be assigned this route</param>
		/// <param name="path">the actual path</param>
		/// <param name="sourcePortCandidate">the port candidate for the first path point.</param>
		/// <param name="targetPortCandidate">the port candidate for the last path point.</param>
		/// <returns>the sum of the costs of both port candidates.</returns>
		protected virtual double CalculatePortCandidateCost(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			return sourcePortCandidate.Cost + targetPortCandidate.Cost;
		}

		/// <summary>
		/// Calculate the cost of a given path based on its number of bends.
		/// </summary>
		/// <param name="edge">the edge that may be assigned this route</param>
		/// <param name="path">the actual path</param>
		/// <param name="sourcePortCandidate">the port candidate for the first path point.</param>
		/// <param name="targetPortCandidate">the port candidate for the last path point.</param>
		/// <returns>cost evaluation regarding the number of bends.</returns>
		/// <seealso cref="P:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.BendCost" />
		protected virtual double CalculateBendCost(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			// Interior points are bends. A two-point path costs 0, and a four-point path costs 2 ×
			// bendCost.
			return bendCost * (path.Count - 2);
		}

		/// <summary>
		/// Calculates the self-loop self-side penalty cost.
		/// </summary>
		/// <param name="edge">the edge that may be assigned this route.</param>
		/// <param name="path">
		/// the path that may be applied to the source and target node of
		/// the edge.
		/// </param>
		/// <param name="sourcePortCandidate">
		/// the port candidate for the first path point.
		/// </param>
		/// <param name="targetPortCandidate">
		/// the port candidate for the last path point.
		/// </param>
		/// <returns>
		/// the cost evaluation for a self loop with the same source and target port on the same side.
		/// </returns>
		protected virtual double CalculateSelfLoopSelfSidePenaltyCost(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			// Penalises loops whose two ports share a direction, by one bend plus 1.
			if (sourcePortCandidate.Direction == targetPortCandidate.Direction && edge.Source == edge.Target)
			{
				return bendCost + 1.0;
			}
			return 0.0;
		}

		/// <summary>
		/// Calculate the cost of a given path based on its length.
		/// </summary>
		/// <param name="edge">the edge that may be assigned this route</param>
		/// <param name="path">the actual path</param>
		/// <param name="sourcePortCandidate">the port candidate for the first path point.</param>
		/// <param name="targetPortCandidate">the port candidate for the last path point.</param>
		/// <returns>cost evaluation for short edges</returns>
		protected virtual double CalculateEdgeLength(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			double length = 0.0;
			YPoint previous = null;
			IToggleable iterator = path.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				YPoint point = (YPoint)iterator.GetValue();
				if (previous != null)
				{
					length += previous.DistanceTo(point);
				}
				previous = point;
			}
			// An empty or zero-length path costs nothing.
			if (!(length > 0.0))
			{
				return 0.0;
			}
			// Grows toward 1 with length: 50 gives 0.98 and 2 gives 0.5. For lengths of at least 1
			// the term stays below 1, so with the default bend cost one extra bend outweighs any
			// length difference.
			return 1.0 - 1.0 / length;
		}

		/// <summary>
		/// Calculate the cost of a given path based on the nodes and edges it crosses or overlaps.
		/// Returns 0 if all crossing and overlap costs are 0.
		/// </summary>
		/// <param name="edge"> edge object to be routed.</param>
		/// <param name="path">path to evaluate for crossings</param>
		/// <param name="sourcePortCandidate">the port candidate for the first path point.</param>
		/// <param name="targetPortCandidate">the port candidate for the last path point.</param>
		/// <returns>the cost evaluation for all crossings detected or 0</returns>
		protected virtual double CalculateCrossingCosts(Edge edge, YList path, PortCandidate sourcePortCandidate, PortCandidate targetPortCandidate)
		{
			double cost = 0.0;
			// With all three weights at zero, the sweep lists are not queried at all.
			if (EdgeCrossingCost == 0.0 && EdgeOverlapCost == 0.0 && NodeCrossingCost == 0.0)
			{
				return cost;
			}
			YPoint previous = null;
			IToggleable iterator = path.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				YPoint point = (YPoint)iterator.GetValue();
				if (previous != null)
				{
					// Each segment gets a fresh stamp, so markings left by the previous segment's
					// query do not suppress items.
					crossingQueryStamp++;
					double x1 = point.X;
					double y1 = point.Y;
					double x2 = previous.X;
					double y2 = previous.Y;
					// A vertical segment queries the x list at its x with its y-range. A
					// horizontal one queries the y list at its y with its x-range. Segments that
					// are off-axis by more than Epsilon in both coordinates abort the routing.
					if (Math.Abs(x1 - x2) <= Epsilon)
					{
						cost = AddCrossingCosts(edge, cost, xSweepEvents, x1, Math.Min(y1, y2), Math.Max(y1, y2));
					}
					else if (Math.Abs(y1 - y2) <= Epsilon)
					{
						cost = AddCrossingCosts(edge, cost, ySweepEvents, y1, Math.Min(x1, x2), Math.Max(x1, x2));
					}
					else
					{
						throw new InvalidOperationException("Edge is not routed orthogonally!");
					}
				}
				previous = point;
			}
			return cost;
		}

		/// <summary>
		/// Walks backward from the last event at or before the coordinate. Closings mark their item
		/// with the current stamp, and openings of unmarked items add that item's cost.
		/// openEventCount of the start event says how many items are open, so the walk stops once
		/// all of them are found. Example: [A open x0, B open x5, A close x8] queried at x10 marks
		/// A and charges only B.
		/// </summary>
		private double AddCrossingCosts(Edge edge, double cost, IList<object> events, double coordinate, double from, double to)
		{
			int index = FindEventIndex(coordinate, events) - 1;
			if (index >= 0)
			{
				SweepEvent sweepEvent = (SweepEvent)events[index];
				int remaining = sweepEvent.openEventCount;
				while (remaining != 0)
				{
					if (sweepEvent == null)
					{
						break;
					}
					if (!sweepEvent.isOpening)
					{
						sweepEvent.sweepItem.sweepIndex = crossingQueryStamp;
					}
					else if (sweepEvent.sweepItem.sweepIndex != crossingQueryStamp)
					{
						cost += sweepEvent.sweepItem.GetCrossingCost(edge, coordinate, from, to, this);
						remaining--;
					}
					sweepEvent = (index > 0) ? ((SweepEvent)events[--index]) : null;
				}
			}
			return cost;
		}

		/// <summary>
		/// Binary search for the first event lying after the coordinate. Openings at exactly the
		/// coordinate count as before it and closings as after, so an item spanning zero width at
		/// that coordinate is treated as open. Example: x values [0 open, 10 open, 10 close, 20
		/// close] queried at 10 return 2.
		/// </summary>
		private int FindEventIndex(double coordinate, IList<object> events)
		{
			if (CollectionExtensions.IsEmptyCollection<object>(events))
			{
				return 0;
			}
			if (((SweepEvent)events[0]).eventX > coordinate)
			{
				return 0;
			}
			int low = 0;
			int high = events.Count;
			do
			{
				int middle = (low + high) / 2;
				SweepEvent sweepEvent = (SweepEvent)events[middle];
				if (sweepEvent.eventX < coordinate)
				{
					low = middle;
				}
				else if (sweepEvent.eventX > coordinate)
				{
					high = middle;
				}
				else if (sweepEvent.isOpening)
				{
					low = middle;
				}
				else
				{
					high = middle;
				}
			}
			while (high - low > 1);
			return high;
		}

		/// <summary>
		/// Returns the index just past every event that compares less than or equal to the new one,
		/// so equal events keep their insertion order. Example: opening at 10 into [0 open, 10
		/// open, 10 close] returns 2.
		/// </summary>
		private int FindInsertionIndex(SweepEvent sweepEvent, IList<object> events)
		{
			if (CollectionExtensions.IsEmptyCollection<object>(events))
			{
				return 0;
			}
			if (((SweepEvent)events[0]).CompareTo(sweepEvent) > 0)
			{
				return 0;
			}
			if (((SweepEvent)events[events.Count - 1]).CompareTo(sweepEvent) < 0)
			{
				return events.Count;
			}
			int low = 0;
			int high = events.Count;
			do
			{
				int middle = (low + high) / 2;
				if (((SweepEvent)events[middle]).CompareTo(sweepEvent) > 0)
				{
					high = middle;
				}
				else
				{
					low = middle;
				}
			}
			while (high - low > 1);
			return high;
		}

		/// <summary>
		/// The bend must keep minimumDistance to both ends of the gap. Example: gap 100..140 with
		/// md 10 and bend 110 gives 10 ≥ 10 and 30 ≥ 10, so the result is true.
		/// </summary>
		private bool HasRoomForBend(double gapStart, double gapEnd, double bend)
		{
			if (bend - gapStart >= minimumDistance)
			{
				return gapEnd - bend >= minimumDistance;
			}
			return false;
		}

		private double LastX(YList path)
		{
			// The path must already contain a point. Every pattern adds its start point before
			// calling the helpers.
			return ((YPoint)path.Last).X;
		}

		private double LastY(YList path)
		{
			return ((YPoint)path.Last).Y;
		}

		/// <summary>
		/// Returns a candidate on the middle of one border, given as an offset from the node
		/// center. 8 selects the left border, 4 the right, 2 the bottom, and any other value the
		/// top. With grid routing on, the position along the border moves to the nearest grid line.
		/// </summary>
		private PortCandidate CreateCenteredCandidate(PortCandidate portCandidate, INodeLayout nodeLayout, int direction)
		{
			double offsetX;
			double offsetY;
			switch (direction)
			{
				case 8:
					offsetX = -nodeLayout.Width * 0.5;
					if (gridRouting)
					{
						offsetY = GetGridOffset(nodeLayout.Y + 0.5 * nodeLayout.Height, false);
					}
					else
					{
						offsetY = 0.0;
					}
					break;
				case 2:
					if (gridRouting)
					{
						offsetX = GetGridOffset(nodeLayout.X + 0.5 * nodeLayout.Width, true);
					}
					else
					{
						offsetX = 0.0;
					}
					offsetY = nodeLayout.Height * 0.5;
					break;
				default:
					if (gridRouting)
					{
						offsetX = GetGridOffset(nodeLayout.X + 0.5 * nodeLayout.Width, true);
					}
					else
					{
						offsetX = 0.0;
					}
					offsetY = -nodeLayout.Height * 0.5;
					break;
				case 4:
					offsetX = nodeLayout.Width * 0.5;
					if (gridRouting)
					{
						offsetY = GetGridOffset(nodeLayout.Y + 0.5 * nodeLayout.Height, false);
					}
					else
					{
						offsetY = 0.0;
					}
					break;
			}
			return PortCandidate.CreateCandidate(offsetX, offsetY, portCandidate.Direction, portCandidate.Cost);
		}

		/// <summary>
		/// Chooses the smaller shift to the grid line below or above, and an exact tie goes up.
		/// Example: origin 0, spacing 10 and center 23 give -3 rather than 7.
		/// </summary>
		private double GetGridOffset(double coordinate, bool useX)
		{
			if (gridRouting && gridSpacing > 0.0)
			{
				double lowerOffset = SnapToGrid(coordinate, false, useX) - coordinate;
				double upperOffset = SnapToGrid(coordinate, true, useX) - coordinate;
				if (Math.Abs(lowerOffset) < Math.Abs(upperOffset))
				{
					return lowerOffset;
				}
				return upperOffset;
			}
			return 0.0;
		}

		/// <summary>
		/// Classifies the boxes: 0 and 1 for overlapping x-ranges with the source above or below, 2
		/// and 3 for overlapping y-ranges with the source left or right. 4 to 7 cover the diagonal
		/// cases: left-above, right-above, left-below and right-below. When both ranges overlap,
		/// the value follows which box starts first.
		/// </summary>
		private sbyte GetRelativePosition(INodeLayout sourceLayout, INodeLayout targetLayout)
		{
			sbyte result = 0;
			double x = sourceLayout.X;
			double y = sourceLayout.Y;
			double width = sourceLayout.Width;
			double height = sourceLayout.Height;
			double x2 = targetLayout.X;
			double y2 = targetLayout.Y;
			double width2 = targetLayout.Width;
			double height2 = targetLayout.Height;
			bool sourceLeft = x < x2 && x + width < x2;
			bool sourceRight = x > x2 && x > x2 + width2;
			bool sourceAbove = y < y2 && y + height < y2;
			bool sourceBelow = y > y2 && y > y2 + height2;
			if (!(sourceLeft | sourceRight))
			{
				if (y + height < y2)
				{
					result = 0;
				}
				else if (y > y2 + height2)
				{
					result = 1;
				}
				else if (y < y2)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
			else if (!(sourceAbove | sourceBelow))
			{
				if (x + width < x2)
				{
					result = 2;
				}
				else if (x > x2 + width2)
				{
					result = 3;
				}
				else if (x < x2)
				{
					result = 2;
				}
				else
				{
					result = 3;
				}
			}
			else if (x < x2)
			{
				if (y < y2)
				{
					result = 4;
				}
				else if (y > y2)
				{
					result = 6;
				}
			}
			else if (x > x2)
			{
				if (y < y2)
				{
					result = 5;
				}
				else if (y > y2)
				{
					result = 7;
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps only the first flag found in the order 1, 4, 2, 8. Its index in that sequence is
		/// what RotateDirection shifts.
		/// </summary>
		private static bool[] ToSideFlags(int direction)
		{
			bool[] sides = new bool[4];
			if ((direction & 1) != 0)
			{
				sides[0] = true;
			}
			else if ((direction & 4) != 0)
			{
				sides[1] = true;
			}
			else if ((direction & 2) != 0)
			{
				sides[2] = true;
			}
			else if ((direction & 8) != 0)
			{
				sides[3] = true;
			}
			return sides;
		}

		private static int ToDirectionMask(bool[] sides)
		{
			int direction = 0;
			if (sides[0])
			{
				direction |= 1;
			}
			else if (sides[1])
			{
				direction |= 4;
			}
			else if (sides[2])
			{
				direction |= 2;
			}
			else if (sides[3])
			{
				direction |= 8;
			}
			return direction;
		}

		/// <summary>
		/// Moves the single side flag forward by one, two or three places in the cyclic order 1, 4,
		/// 2, 8. Example: 2 with rotation 0 becomes 8, and 8 with rotation 2 becomes 2. A value
		/// with none of these flags comes back as 0.
		/// </summary>
		private int RotateDirection(int direction, sbyte rotation)
		{
			bool[] sides = ToSideFlags(direction);
			int index = 0;
			while (true)
			{
				if (index < sides.Length)
				{
					if (sides[index])
					{
						break;
					}
					index++;
					continue;
				}
				return ToDirectionMask(sides);
			}
			int rotatedIndex;
			switch (rotation)
			{
				case 0:
					rotatedIndex = (index + 1) % sides.Length;
					break;
				case 1:
					rotatedIndex = (index + 2) % sides.Length;
					break;
				case 2:
					rotatedIndex = (index + 3) % sides.Length;
					break;
				default:
					throw new ArgumentException("Undefined angle given: " + rotation);
			}
			sides[rotatedIndex] = true;
			sides[index] = false;
			return ToDirectionMask(sides);
		}

		/// <summary>
		/// Rounds to the grid anchored at rotatedGridOrigin. Example: origin 5, spacing 10 and
		/// value 23 give 25 rounding up and 15 rounding down. With grid routing off, the value is
		/// returned unchanged.
		/// </summary>
		private double SnapToGrid(double value, bool roundUp, bool useX)
		{
			if (gridRouting)
			{
				if (roundUp)
				{
					if (useX)
					{
						double originX = rotatedGridOrigin.X;
						return Math.Ceiling((value - originX) / gridSpacing) * gridSpacing + originX;
					}
					double originY = rotatedGridOrigin.Y;
					return Math.Ceiling((value - originY) / gridSpacing) * gridSpacing + originY;
				}
				if (useX)
				{
					double originX = rotatedGridOrigin.X;
					return Math.Floor((value - originX) / gridSpacing) * gridSpacing + originX;
				}
				double lowerOriginY = rotatedGridOrigin.Y;
				return Math.Floor((value - lowerOriginY) / gridSpacing) * gridSpacing + lowerOriginY;
			}
			return value;
		}

		/// <summary>
		/// Moves to larger y. Snapping rounds up, so the clearance in the direction of travel never
		/// shrinks.
		/// </summary>
		private void AddDown(YList path, double distance, bool snap)
		{
			double x = LastX(path);
			double y = LastY(path);
			double newY;
			if (snap && gridRouting)
			{
				newY = SnapToGrid(y + distance, true, false);
			}
			else
			{
				newY = y + distance;
			}
			path.Add(new YPoint(x, newY));
		}

		/// <summary>
		/// Moves to smaller x. Snapping rounds down, again away from the node being cleared.
		/// </summary>
		private void AddLeft(YList path, double distance, bool snap)
		{
			double x = LastX(path);
			double y = LastY(path);
			double newX;
			if (snap && gridRouting)
			{
				newX = SnapToGrid(x - distance, false, true);
			}
			else
			{
				newX = x - distance;
			}
			path.Add(new YPoint(newX, y));
		}

		/// <summary>
		/// Moves to larger x, rounding up when snapping.
		/// </summary>
		private void AddRight(YList path, double distance, bool snap)
		{
			double x = LastX(path);
			double y = LastY(path);
			double newX;
			if (snap && gridRouting)
			{
				newX = SnapToGrid(x + distance, true, true);
			}
			else
			{
				newX = x + distance;
			}
			path.Add(new YPoint(newX, y));
		}

		/// <summary>
		/// Moves to smaller y, rounding down when snapping. Example: spacing 10, last y 35 and
		/// distance 12 give 23, which snaps to 20.
		/// </summary>
		private void AddUp(YList path, double distance, bool snap)
		{
			double x = LastX(path);
			double y = LastY(path);
			double newY;
			if (snap && gridRouting)
			{
				newY = SnapToGrid(y - distance, false, false);
			}
			else
			{
				newY = y - distance;
			}
			path.Add(new YPoint(x, newY));
		}

		/// <summary>
		/// Adds an unsorted opening/closing pair for one obstacle segment. PrepareSweepEvents sorts
		/// the list and sets the counts later.
		/// </summary>
		private void AddSegmentEvents(IList<object> events, double x1, double y1, double x2, double y2)
		{
			SweepItem item = new EdgeSweepItem(x1, y1, x2, y2);
			double minY = Math.Min(y1, y2);
			double maxY = Math.Max(y1, y2);
			SweepEvent opening = new SweepEvent(true, x1, minY, maxY, item);
			SweepEvent closing = new SweepEvent(false, x2, minY, maxY, item);
			events.Add(opening);
			events.Add(closing);
		}

		/// <summary>
		/// After sorting, it records for every event how many items remain open after it. The
		/// searches rely on the SweepEvent order: position first, then openings before closings.
		/// weight grows by the open count at each event, so it roughly measures how far
		/// AddCrossingCosts would have to walk back.
		/// </summary>
		private void PrepareSweepEvents(IList<object> events)
		{
			ListUtilities.SortWithComparer(events, null);
			ActiveEdgeSet activeItems = new ActiveEdgeSet();
			int openCount = 0;
			int weight = 0;
			double lastX = double.MinValue;
			for (int i = 0; i < events.Count; i++)
			{
				SweepEvent sweepEvent = (SweepEvent)events[i];
				// At the first event of a new position, while the weight is too high, items open
				// for more than maxSweepSpan events are closed and reopened there. Backward walks
				// from later positions then find their openings sooner.
				if (sweepEvent.eventX > lastX && weight > maxSweepWeight)
				{
					IList<object> restartedItems = new ObjectArrayList();
					IToggleable iterator = activeItems.GetItems();
					while (iterator.IsEnabled())
					{
						SweepItem item = (SweepItem)iterator.GetValue();
						if (i - item.sweepIndex <= maxSweepSpan)
						{
							continue;
						}
						restartedItems.Add(item);
						SweepEvent closing = item.CreateEvent(false, sweepEvent.eventX);
						closing.openEventCount = --openCount;
						events.Insert(i, closing);
						weight -= i - sweepEvent.sweepItem.sweepIndex;
						i++;
					}
					// Reopenings go in after the inserted closings at the same position, and each
					// restarted item's start index moves to its new opening.
					for (int j = restartedItems.Count - 1; j >= 0; j--)
					{
						SweepItem item = (SweepItem)restartedItems[j];
						SweepEvent opening = item.CreateEvent(true, sweepEvent.eventX);
						opening.openEventCount = ++openCount;
						events.Insert(i, opening);
						item.sweepIndex = i;
						i++;
						weight += openCount;
					}
				}
				lastX = sweepEvent.eventX;
				// While an item is open, sweepIndex holds the index of its opening. A closing
				// subtracts the item's span from the weight and resets the index to 0.
				if (sweepEvent.isOpening)
				{
					activeItems.AddItem(sweepEvent.sweepItem);
					sweepEvent.sweepItem.sweepIndex = i;
					openCount++;
				}
				else
				{
					activeItems.RemoveItem(sweepEvent.sweepItem);
					weight -= i - sweepEvent.sweepItem.sweepIndex;
					sweepEvent.sweepItem.sweepIndex = 0;
					openCount--;
				}
				weight += openCount;
				sweepEvent.openEventCount = openCount;
			}
		}

		/// <summary>
		/// The y list receives each segment with x and y swapped, matching how it was built.
		/// </summary>
		private void AddPathToSweep(YList path)
		{
			YPoint previous = null;
			IToggleable iterator = path.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				YPoint point = (YPoint)iterator.GetValue();
				if (previous != null)
				{
					InsertSegmentEvents(new YPoint(point.Y, point.X), new YPoint(previous.Y, previous.X), ySweepEvents);
					InsertSegmentEvents(point, previous, xSweepEvents);
				}
				previous = point;
			}
		}

		/// <summary>
		/// Inserts one segment into an already sorted list and keeps the open counts right. Every
		/// existing event between the new opening and closing gains one open item.
		/// </summary>
		private void InsertSegmentEvents(YPoint point1, YPoint point2, IList<object> events)
		{
			YPoint first;
			YPoint second;
			if (point1.X <= point2.X)
			{
				first = point1;
				second = point2;
			}
			else
			{
				first = point2;
				second = point1;
			}
			double x1 = first.X;
			double y1 = first.Y;
			double x2 = second.X;
			double y2 = second.Y;
			SweepItem item = new EdgeSweepItem(x1, y1, x2, y2);
			SweepEvent opening = new SweepEvent(true, x1, y1, y2, item);
			SweepEvent closing = new SweepEvent(false, x2, y2, y1, item);
			// Both positions come from the unmodified list. Since the opening never sorts after
			// the closing, openIndex ≤ closeIndex.
			int closeIndex = FindInsertionIndex(closing, events);
			int openIndex = FindInsertionIndex(opening, events);
			// Read before the increments below: once the new item has closed, the open count
			// equals the count of the event before it.
			closing.openEventCount = (events.Count > closeIndex - 1 && closeIndex > 0) ? ((SweepEvent)events[closeIndex - 1]).openEventCount : 0;
			for (int i = openIndex; i < closeIndex; i++)
			{
				((SweepEvent)events[i]).openEventCount++;
			}
			// The event before the opening lies outside the incremented range, so adding 1 counts
			// the new item itself.
			opening.openEventCount = ((events.Count > openIndex - 1 && openIndex > 0) ? ((SweepEvent)events[openIndex - 1]).openEventCount : 0) + 1;
			// The closing goes in first, at the larger index, so openIndex still points to the
			// right slot.
			events.Insert(closeIndex, closing);
			events.Insert(openIndex, opening);
		}

		/// <summary>
		/// The data provider key used to specify the edges to process.
		/// </summary>
		/// <seealso cref="M:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.ApplyLayout(zaldaNia.Layout.LayoutGraph)" />
		/// <seealso cref="F:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.DefaultAffectedEdgesDpKey" />
		public virtual object AffectedEdgesDpKey
		{
			get
			{
				// ApplyLayout uses this key on each run to look up the affected-edges provider.
				return affectedEdgesDpKey;
			}
			set
			{
				if (affectedEdgesDpKey == null)
				{
					throw new ArgumentException("The given data provider key is null.");
				}
				affectedEdgesDpKey = value;
			}
		}

		/// <summary>
		/// Specifies the minimum distance that edges have to keep to nodes
		/// </summary>
		public virtual double MinimumDistance
		{
			get
			{
				return minimumDistance;
			}
			set
			{
				// Zero is accepted and lets bends touch node borders.
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				minimumDistance = value;
			}
		}

		/// <summary>
		/// Specifies the grid spacing for placing bends of edges.
		/// Only values of at least two are accepted.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.GridRouting" />
		public virtual double GridSpacing
		{
			get
			{
				return gridSpacing;
			}
			set
			{
				// Values below 2 are rejected, so SnapToGrid never divides by zero or by a tiny
				// spacing.
				if (value < 2.0)
				{
					throw new ArgumentException("Grid spacing may not be less than 2 but is " + value + ".");
				}
				gridSpacing = value;
			}
		}

		/// <summary>
		/// Specifies the grid origin for placing bends of edges.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.GridRouting" />
		public virtual YPoint GridOrigin
		{
			get
			{
				return gridOrigin;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				gridOrigin = value;
			}
		}

		/// <summary>
		/// Whether edges should be routed such that bends are placed on a virtual grid.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.GridSpacing" />
		/// <seealso cref="P:zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter.GridOrigin" />
		public virtual bool GridRouting
		{
			get
			{
				return gridRouting;
			}
			set
			{
				// Read by the snapping helpers and by CreateCenteredCandidate. When it is off,
				// SnapToGrid returns its input unchanged.
				gridRouting = value;
			}
		}

		/// <summary>
		/// Specifies the cost for crossing another edge.
		/// </summary>
		public virtual double EdgeCrossingCost
		{
			get
			{
				return edgeCrossingCost;
			}
			set
			{
				// Negative values are rejected. Zero here, together with zero for the other two
				// crossing weights, skips the crossing queries.
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				edgeCrossingCost = value;
			}
		}

		/// <summary>
		/// Specifies the cost for crossing a node.
		/// </summary>
		public virtual double NodeCrossingCost
		{
			get
			{
				return nodeCrossingCost;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				nodeCrossingCost = value;
			}
		}

		/// <summary>
		/// Specifies the cost for a path bend.
		/// </summary>
		public virtual double BendCost
		{
			get
			{
				return bendCost;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				bendCost = value;
			}
		}

		/// <summary>
		/// Specifies the cost for overlapping edges.
		/// </summary>
		public virtual double EdgeOverlapCost
		{
			get
			{
				return edgeOverlapCost;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				edgeOverlapCost = value;
			}
		}

		/// <summary>
		/// An ordered segment. GetMonotonicity uses it to put each path segment into one of four
		/// direction classes.
		/// </summary>
		private class LineSegmentInfo
		{
			private YPoint start;

			private YPoint end;

			internal LineSegmentInfo(YPoint start, YPoint end)
			{
				this.start = start;
				this.end = end;
			}

			internal bool IsVertical()
			{
				// Exact comparison of x. Pattern points share x on vertical runs because each
				// helper copies the previous x.
				return start.X == end.X;
			}

			internal virtual bool IsUpward()
			{
				if (IsVertical())
				{
					return start.Y > end.Y;
				}
				return false;
			}

			internal virtual bool IsDownward()
			{
				if (IsVertical())
				{
					return start.Y < end.Y;
				}
				return false;
			}

			internal virtual bool IsLeftward()
			{
				if (!IsVertical())
				{
					return start.X < end.X;
				}
				return false;
			}

			internal virtual bool IsRightward()
			{
				if (!IsVertical())
				{
					return start.X > end.X;
				}
				return false;
			}

			/// <summary>
			/// 0 for a vertical segment going to smaller y, 1 for larger y, 2 for a horizontal
			/// segment going to smaller x, and 3 for anything else, including a zero-length
			/// segment.
			/// </summary>
			internal virtual int GetDirectionIndex()
			{
				if (IsUpward())
				{
					return 0;
				}
				if (IsDownward())
				{
					return 1;
				}
				if (IsRightward())
				{
					return 2;
				}
				return 3;
			}
		}

		/// <summary>
		/// The set of items currently open in PrepareSweepEvents. The dictionary maps each item to
		/// its list cell, so removal needs no search.
		/// </summary>
		private class ActiveEdgeSet
		{
			internal readonly IDictionary<object, object> cellsByItem;

			internal readonly YList orderedItems;

			internal ActiveEdgeSet()
			{
				cellsByItem = new ReferenceDictionary();
				orderedItems = new YList();
			}

			internal virtual void Reset()
			{
				cellsByItem.Clear();
				orderedItems.Clear();
			}

			internal virtual void AddItem(object item)
			{
				// Duplicates are ignored. New items go to the front, so iteration starts with the
				// most recently opened.
				if (!cellsByItem.ContainsKey(item))
				{
					ListCell cell = orderedItems.AddFirst(item);
					cellsByItem[item] = cell;
				}
			}

			internal virtual void RemoveItem(object item)
			{
				if (cellsByItem.ContainsKey(item))
				{
					ListCell cell = (ListCell)CollectionExtensions.TakeValue<object, object>(cellsByItem, item);
					orderedItems.RemoveCell(cell);
				}
			}

			internal virtual IToggleable GetItems()
			{
				return orderedItems.GetForwardIterator();
			}
		}

		internal abstract class SweepItem
		{
			/// <summary>
			/// Used in two ways: PrepareSweepEvents stores the event index of the item's opening
			/// here, and crossing queries store their stamp here to mark items already closed.
			/// </summary>
			internal int sweepIndex;

			protected SweepItem()
			{
			}

			internal abstract double GetCrossingCost(Edge edge, double coordinate, double from, double to, OrthogonalPatternEdgeRouter router);

			internal abstract SweepEvent CreateEvent(bool isOpening, double eventX);
		}

		/// <summary>
		/// A node's box in sweep coordinates. For the y list the constructor receives the axes
		/// swapped.
		/// </summary>
		internal class NodeSweepItem : SweepItem
		{
			private readonly Node node;

			private readonly double minX;

			private readonly double minY;

			private readonly double maxX;

			private readonly double maxY;

			private readonly IDataProvider nodeIdProvider;

			private readonly IDataProvider groupProvider;

			private readonly IDataProvider parentIdProvider;

			internal NodeSweepItem(Node node, double x, double y, double width, double height, IDataProvider nodeIdProvider, IDataProvider groupProvider, IDataProvider parentIdProvider)
			{
				this.node = node;
				minX = x;
				minY = y;
				maxX = width + x;
				maxY = height + y;
				this.nodeIdProvider = nodeIdProvider;
				this.groupProvider = groupProvider;
				this.parentIdProvider = parentIdProvider;
			}

			internal override double GetCrossingCost(Edge edge, double coordinate, double from, double to, OrthogonalPatternEdgeRouter router)
			{
				Node source = edge.Source;
				Node target = edge.Target;
				// An edge may run through a group node that is the parent of either end, and
				// through its own end nodes.
				if (nodeIdProvider != null && parentIdProvider != null && groupProvider != null && groupProvider.GetBool(node))
				{
					object nodeId = nodeIdProvider.Get(node);
					object sourceParentId = parentIdProvider.Get(source);
					object targetParentId = parentIdProvider.Get(target);
					if ((sourceParentId != null && sourceParentId.Equals(nodeId)) || (targetParentId != null && targetParentId.Equals(nodeId)))
					{
						return 0.0;
					}
				}
				if (node == source || node == target)
				{
					return 0.0;
				}
				// The coordinate must lie inside the node's extent on the sweep axis, and the
				// query range must overlap its span.
				if (coordinate >= minX && coordinate <= maxX && from <= maxY && to >= minY)
				{
					return router.NodeCrossingCost;
				}
				return 0.0;
			}

			internal override SweepEvent CreateEvent(bool isOpening, double eventX)
			{
				return new SweepEvent(isOpening, eventX, minY, maxY, this);
			}

			public override string ToString()
			{
				return "NodeObject{node=" + node?.ToString() + "}";
			}
		}

		/// <summary>
		/// A stored segment in sweep coordinates, with x1 ≤ x2 as ordered when it was added.
		/// </summary>
		internal class EdgeSweepItem : SweepItem
		{
			private readonly double x1;

			private readonly double y1;

			private readonly double x2;

			private readonly double y2;

			internal EdgeSweepItem(double x1, double y1, double x2, double y2)
			{
				this.x1 = x1;
				this.y1 = y1;
				this.x2 = x2;
				this.y2 = y2;
			}

			public override string ToString()
			{
				return "EdgeObject{}";
			}

			internal override SweepEvent CreateEvent(bool isOpening, double eventX)
			{
				return new SweepEvent(isOpening, eventX, Math.Min(y1, y2), Math.Max(y1, y2), this);
			}

			internal override double GetCrossingCost(Edge edge, double coordinate, double from, double to, OrthogonalPatternEdgeRouter router)
			{
				// A query range entirely above or below the segment never meets it.
				if (to < y1 && to < y2)
				{
					return 0.0;
				}
				if (from > y1 && from > y2)
				{
					return 0.0;
				}
				double crossingCost = router.EdgeCrossingCost;
				// A segment running along the sweep axis is crossed where its y at the query
				// coordinate falls inside the query range.
				if (x2 != x1)
				{
					double slope = (y2 - y1) / (x2 - x1);
					double y = y1 + slope * (coordinate - x1);
					if (y <= to && !(y < from))
					{
						return crossingCost;
					}
					return 0.0;
				}
				// A segment perpendicular to the sweep axis is only open at its own coordinate, so
				// it lies on the same line as the query. Any shared stretch costs the overlap
				// weight.
				double overlapCost = router.EdgeOverlapCost;
				if (y2 > y1)
				{
					if (from <= y2 && !(to < y1))
					{
						return overlapCost;
					}
					return 0.0;
				}
				if (from <= y1 && !(to < y2))
				{
					return overlapCost;
				}
				return 0.0;
			}
		}

		internal class SweepEvent : IComparable
		{
			internal readonly bool isOpening;

			internal readonly double eventX;

			internal readonly double yBegin;

			internal readonly double yEnd;

			/// <summary>
			/// Number of items open right after this event. The backward walk in AddCrossingCosts
			/// needs it to know when to stop.
			/// </summary>
			internal int openEventCount;

			internal readonly SweepItem sweepItem;

			internal SweepEvent(bool isOpening, SweepItem sweepItem)
				: this(isOpening, 0.0, 0.0, 0.0, sweepItem)
			{
			}

			internal SweepEvent(bool isOpening, double eventX, double y1, double y2, SweepItem sweepItem)
			{
				this.isOpening = isOpening;
				this.sweepItem = sweepItem;
				this.eventX = eventX;
				// The span is normalised so that yBegin ≤ yEnd, whatever order the constructor
				// receives.
				if (y1 < y2)
				{
					yBegin = y1;
					yEnd = y2;
				}
				else
				{
					yBegin = y2;
					yEnd = y1;
				}
			}

			/// <summary>
			/// Orders by position. At equal positions, openings come before closings, so touching
			/// items count as meeting.
			/// </summary>
			public virtual int CompareTo(object target)
			{
				SweepEvent other = (SweepEvent)target;
				int result = Comparers.Compare(eventX, other.eventX);
				if (result != 0)
				{
					return result;
				}
				if (isOpening)
				{
					if (!other.isOpening)
					{
						return -1;
					}
					return 0;
				}
				if (!other.isOpening)
				{
					return 0;
				}
				return 1;
			}

			public override string ToString()
			{
				return "Event{open=" + isOpening + ", x=" + eventX + ", yBegin=" + yBegin + ", yEnd=" + yEnd + ", openEventCount=" + openEventCount + ", graphicalObject=" + sweepItem + "}";
			}
		}
	}
}
