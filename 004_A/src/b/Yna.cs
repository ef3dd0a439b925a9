/*
 * Moves groups of nodes, together with their edges and edge labels, into free space in the graph.
 * Each group's elements are drawn into an OccupancyGrid whose cells are gridSize layout units
 * wide. The elements of every other group are drawn into a second grid. The group's grid is then
 * shifted ring by ring outward from the group's center until it no longer overlaps the obstacles.
 * When snap lines are supplied, FindSnapPosition looks for positions on those lines and on their
 * crossings, and SnapToCandidate then lines the group's center up with the chosen line. B and w
 * are the entry points: they set graph and startTime, and these are read by Obstacle and by
 * HasTimeLeft, which stops every search once maxDuration has elapsed.
 */
using System;
using System.Collections;

namespace b
{
	internal sealed partial class Yna
	{
		/// <summary>
		/// Set by B and w before any component is built; every Obstacle reads and writes geometry
		/// through this field via its placer, so those calls must not run before an entry point.
		/// </summary>
		private RW graph;
		private bool ignoreGroupBounds;
		/// <summary>
		/// Created only when graph.yT(UR.v) returns non-null. Both entry points call xs() on it and
		/// clear it after placement.
		/// </summary>
		private iM graphState;
		private bool ignoreNodes;
		private bool ignoreEdges;
		/// <summary>
		/// Stamped at the start of B and w. HasTimeLeft measures elapsed RO.H() time against this
		/// value.
		/// </summary>
		private long startTime;
		private bool alignWithComponents;
		/// <summary>
		/// Cell size in layout units; every coordinate is divided by it. When adaptGridSize is set,
		/// PlaceComponent and FindSnapPosition replace it for one component and restore it
		/// afterwards.
		/// </summary>
		private double gridSize = 10d;
		/// <summary>
		/// int.MaxValue means no limit; GetMaxRadius passes that value through without dividing it.
		/// </summary>
		private int maxDistance = int.MaxValue;
		/// <summary>
		/// Ring spacing in layout units. The searches divide it by gridSize to get the step in
		/// cells between rings.
		/// </summary>
		private int radiusStep = 10;
		/// <summary>
		/// Padding in layout units around the moving component's own nodes in its grid. It also
		/// enlarges the area used for the adaptive grid size.
		/// </summary>
		private int minDistance = 15;
		/// <summary>
		/// In layout units. Divided by gridSize, it sets how far from the center lines are kept for
		/// intersections and how far an intersection may lie and still be snapped to.
		/// </summary>
		private int snapDistance = 200;
		private bool ignoreLabels = true;
		private long maxDuration = 1000L;
		private bool snapToLines = true;
		private bool adaptGridSize = true;
		/// <summary>
		/// While true, CreateGrid returns its grid without calling FillHoles.
		/// </summary>
		private bool skipHoleFilling = true;

		/// <summary>
		/// Derived from 2147483647d through helper calls. ComputeMinGridSize divides the overall
		/// layout extent by it.
		/// </summary>
		private static readonly int SqrtMaxInt = RO.HC (YCL.I (YkR.FDY.h (2147483647d, 770, 785), '͟', 884));

		/// <summary>
		/// The one-letter accessors below read and write the option fields one to one and check
		/// nothing. gridSize must therefore stay non-zero, because every search divides by it.
		/// </summary>
		public bool d ()
		{
			return this.skipHoleFilling;
		}

		public void e (bool value)
		{
			this.skipHoleFilling = value;
		}

		public bool k ()
		{
			return this.adaptGridSize;
		}

		public void c (bool value)
		{
			this.adaptGridSize = value;
		}

		public bool m ()
		{
			return this.alignWithComponents;
		}

		public void f (bool value)
		{
			this.alignWithComponents = value;
		}

		public int j ()
		{
			return this.snapDistance;
		}

		public void d (int value)
		{
			this.snapDistance = value;
		}

		public bool f ()
		{
			return this.snapToLines;
		}

		public void b (bool value)
		{
			this.snapToLines = value;
		}

		public bool b ()
		{
			return this.ignoreLabels;
		}

		public void h (bool value)
		{
			this.ignoreLabels = value;
		}

		public long c ()
		{
			return this.maxDuration;
		}

		public void a (long value)
		{
			this.maxDuration = value;
		}

		public bool o ()
		{
			return this.ignoreNodes;
		}

		public void d (bool value)
		{
			this.ignoreNodes = value;
		}

		public bool g ()
		{
			return this.ignoreEdges;
		}

		public void a (bool value)
		{
			this.ignoreEdges = value;
		}

		public int n ()
		{
			return this.minDistance;
		}

		public void a (int value)
		{
			this.minDistance = value;
		}

		public int l ()
		{
			return this.radiusStep;
		}

		public void b (int value)
		{
			this.radiusStep = value;
		}

		public bool i ()
		{
			return this.ignoreGroupBounds;
		}

		public void g (bool value)
		{
			this.ignoreGroupBounds = value;
		}

		public int e ()
		{
			return this.maxDistance;
		}

		public void c (int value)
		{
			this.maxDistance = value;
		}

		public double a ()
		{
			return this.gridSize;
		}

		/// <summary>
		/// No check here. A zero or negative value reaches the divisions in CreateGrid,
		/// CollectLines and GetMaxRadius.
		/// </summary>
		public void a (double value)
		{
			this.gridSize = value;
		}

		/// <summary>
		/// Turns maxDistance into a search radius counted in cells. For example, maxDistance 200
		/// with gridSize 10 passes 20 through YCL.I. A group limit from groupBounds.Q() is then
		/// combined with it through Yjd.t.
		/// </summary>
		private int GetMaxRadius (YnW groupBounds)
		{
			int limit;
			if (this.maxDistance == int.MaxValue)
			{
				limit = int.MaxValue;
			}
			else
			{
				limit = RO.HC (YCL.I (this.maxDistance / this.gridSize, 'Ɣ', 447));
			}
			int radius = limit;
			if (groupBounds != null)
			{
				radius = Yjd.t (radius, groupBounds.Q (), 321, 'ō');
			}
			return radius;
		}

		/// <summary>
		/// Builds a node-to-component map from the given arrays. Any node not listed in a component
		/// gets the shared fixedId string, which marks it as part of the immovable group. The map
		/// is handed to B and passed back to graph.kv afterwards.
		/// </summary>
		public void S (RW graph, RY[] components, Rx groupBoundsMap, Rx linesMap)
		{
			Rb componentIds = graph.fY ();
			// This same object is passed to B as fixedId. B compares each node's id against it to
			// decide which component is fixed.
			string fixedId = "fixed component";
			for (int i = 0; i < components.Length; i++)
			{
				RY component = components[i];
				for (RR cursor = component.H (); cursor.h; cursor.G ())
				{
					RL node = cursor.d;
					componentIds.j ((object) node, (object) component);
				}
			}
			for (RR cursor = graph.fu (); cursor.h; cursor.G ())
			{
				RL node = cursor.d;
				if (componentIds.j ((object) node) == null)
				{
					componentIds.j ((object) node, (object) fixedId);
				}
			}
			this.B (graph, componentIds, fixedId, groupBoundsMap, linesMap);
			graph.kv (componentIds);
		}

		/// <summary>
		/// Groups every graph node by its id in componentIds and builds one FcG per distinct id, in
		/// the order ids are first seen. The component whose id matches fixedId is built as fixed.
		/// A node with no id stops the whole call with an exception. Each non-fixed component is
		/// then placed while time remains. The maps are looked up by component id, and null maps
		/// simply give no lines and no group bounds.
		/// </summary>
		public void B (RW graph, Yx componentIds, object fixedId, Rx groupBoundsMap, Rx linesMap)
		{
			this.startTime = RO.H ();
			this.graph = graph;
			if (graph.yT (UR.v) != null)
			{
				this.graphState = new iM (graph);
			}
			// ids keeps first-seen order so that components are placed deterministically.
			// nodesById only serves lookups.
			Yf ids = new Yf ();
			Rz nodesById = new Rz ();
			for (RR cursor = graph.fu (); cursor.h; cursor.G ())
			{
				RL node = cursor.d;
				object id = componentIds.j (node);
				if (id == null)
				{
					throw new Exception ("found node without component id");
				}
				if (!nodesById.yn (id))
				{
					RY nodes = new RY ();
					nodes.Add (node);
					nodesById.U (id, nodes);
					ids.Add (id);
				}
				else
				{
					((RY) nodesById.yv (id)).Add (node);
				}
			}
			// Shared with CollectObstacles and ComputeMinGridSize. Every other entry in this list
			// counts as an obstacle, including components that have not been placed yet.
			this.ccm = new Yf ();
			for (Yk cursor = ids.v (); cursor.h; cursor.G ())
			{
				object id = cursor.U;
				RY nodes = (RY) nodesById.yv (id);
				Yna.FcG component = new Yna.FcG (this, id, nodes, UW.YS.l<object, object> (id, fixedId, 616, 'Ȓ'), null);
				this.ccm.Add (component);
			}
			// When nodes, edges and labels are all ignored, no element would enter a grid, so
			// placement is skipped entirely.
			if (!this.ignoreEdges || !this.ignoreLabels || !this.ignoreNodes)
			{
				Yf centers = new Yf ();
				for (Yk cursor = this.ccm.v (); cursor.h; cursor.G ())
				{
					Yna.FcG component = (Yna.FcG) cursor.U;
					// Uses continue rather than break. Once time runs out, each remaining
					// component is still visited but is left where it is.
					if (component.IsFixed || !this.HasTimeLeft ())
					{
						continue;
					}
					Ynx lines = linesMap == null ? null : (Ynx) linesMap.yv (component.Id);
					YnW groupBounds = groupBoundsMap == null ? null : (YnW) groupBoundsMap.yv (component.Id);
					if (lines == null)
					{
						this.PlaceComponent (component, groupBounds);
					}
					else
					{
						Yd bounds = component.Bounds;
						if (this.alignWithComponents)
						{
							// Adds lines through the centers of components placed earlier in this
							// loop into the Ynx taken from linesMap. The added segments therefore
							// remain in that object after this call.
							this.AddAlignmentLines (bounds, lines, centers);
						}
						// On success, FindSnapPosition has already moved the component by its grid
						// offset. SnapToCandidate only fine-tunes the position onto the exact
						// line.
						Yna.Fcq candidate = this.FindSnapPosition (component, groupBounds, lines, false);
						if (candidate == null)
						{
							this.PlaceComponent (component, groupBounds);
						}
						else if (this.snapToLines)
						{
							this.SnapToCandidate (component, candidate);
						}
					}
					// The center is recorded even when PlaceComponent found no free spot, so later
					// components can still align with it.
					Yd placed = component.Bounds;
					Yb center = new Yb (placed.H + 0.5 * placed.q, placed.da + 0.5 * ((Yp) placed).Y);
					centers.Add (center);
				}
			}
			if (this.graphState != null)
			{
				this.graphState.xs ();
				this.graphState = null;
			}
		}

		/// <summary>
		/// Single-group variant. The movable component is the given node list, which also serves as
		/// its id. A second, fixed component holds every graph node accepted by fixedNodes. Both
		/// are built through edgeFilter. Nodes in neither list are not obstacles. After placement,
		/// MoveIntoGroup pushes the component back inside its group area when snapping is on and
		/// group bounds are honoured.
		/// </summary>
		public void w (RW graph, Yx fixedNodes, Yx edgeFilter, RY nodes, YnW groupBounds, Ynx lines, bool restrictLines)
		{
			this.startTime = RO.H ();
			this.graph = graph;
			if (graph.yT (UR.v) != null)
			{
				this.graphState = new iM (graph);
			}
			this.ccm = new Yf ();
			this.ccm.Add (new Yna.FcG (this, nodes, nodes, false, edgeFilter));
			RY fixedNodeList = new RY ();
			for (RR cursor = graph.fu (); cursor.h; cursor.G ())
			{
				RL node = cursor.d;
				if (fixedNodes.V (node))
				{
					fixedNodeList.Add (node);
				}
			}
			this.ccm.Add (new Yna.FcG (this, fixedNodeList, fixedNodeList, true, edgeFilter));
			if (!this.ignoreEdges || !this.ignoreLabels || !this.ignoreNodes)
			{
				for (Yk cursor = this.ccm.v (); cursor.h; cursor.G ())
				{
					Yna.FcG component = (Yna.FcG) cursor.U;
					if (component.IsFixed || !this.HasTimeLeft ())
					{
						continue;
					}
					// With no lines, or when the l flag of lines is set, plain free-space
					// placement is used.
					if (lines == null || lines.l)
					{
						this.PlaceComponent (component, groupBounds);
					}
					else
					{
						// restrictLines is passed down to FindLinePosition, where it skips every
						// line whose C flag is not set.
						Yna.Fcq candidate = this.FindSnapPosition (component, groupBounds, lines, restrictLines);
						if (candidate == null)
						{
							this.PlaceComponent (component, groupBounds);
						}
						else if (this.snapToLines)
						{
							this.SnapToCandidate (component, candidate);
						}
					}
					// Runs after both placement paths, so a snap that left the group area is
					// corrected here.
					if (this.snapToLines && !this.ignoreGroupBounds)
					{
						this.MoveIntoGroup (component, groupBounds);
					}
				}
			}
			if (this.graphState != null)
			{
				this.graphState.xs ();
				this.graphState = null;
			}
		}

		/// <summary>
		/// For each recorded center within 500 units of bounds (0 when inside them), adds one
		/// horizontal and one vertical segment through that center, reaching 5000 units each way.
		/// The priority comes from the distance, so nearer components give lower priority values,
		/// which SegmentComparer orders first.
		/// </summary>
		private void AddAlignmentLines (Yd bounds, Ynx lines, Yf centers)
		{
			for (Yk cursor = centers.v (); cursor.h; cursor.G ())
			{
				Yb center = (Yb) cursor.U;
				double distance = DistanceToRectangle (bounds, center);
				if (distance < 500d)
				{
					lines.Add (new Yna.PrioritizedSegment (new Yb (center.bt - 5000d, center.Y), new Yb (center.bt + 5000d, center.Y), RO.HC (distance)));
					lines.Add (new Yna.PrioritizedSegment (new Yb (center.bt, center.Y - 5000d), new Yb (center.bt, center.Y + 5000d), RO.HC (distance)));
				}
			}
		}

		/// <summary>
		/// Orders candidates as CandidateComparer does: by line count first, then by priority.
		/// </summary>
		internal void SortCandidates (Yf candidates)
		{
			candidates.ts (new Yna.CandidateComparer ());
		}

		/// <summary>
		/// Returns 0 as soon as rectangle.Q reports that the point is inside. Otherwise it builds
		/// the four sides from the corner (a_, y), width U and height T. It then folds each side's
		/// DistanceToSegment into a running value that starts at double.MaxValue; the last side is
		/// folded with Math.Min.
		/// </summary>
		internal static double DistanceToRectangle (Yd rectangle, Yb point)
		{
			if (rectangle.Q (point.bt, point.Y))
			{
				return 0d;
			}
			Yb topLeft = new Yb (rectangle.a_, rectangle.y);
			Yb bottomLeft = new Yb (topLeft.bt, topLeft.Y + rectangle.T);
			Yb bottomRight = new Yb (bottomLeft.bt + rectangle.U, bottomLeft.Y);
			Yb topRight = new Yb (bottomRight.bt, topLeft.Y);
			double distance = double.MaxValue;
			YE left = new YE (topLeft, bottomLeft);
			distance = Eq.U (distance, DistanceToSegment (left, point), 231, 'á');
			YE right = new YE (topRight, bottomRight);
			distance = Eq.U (distance, DistanceToSegment (right, point), 872, 'ͮ');
			YE top = new YE (topLeft, topRight);
			distance = Eq.U (distance, DistanceToSegment (top, point), 696, 'ʾ');
			YE bottom = new YE (bottomLeft, bottomRight);
			distance = Math.Min (distance, DistanceToSegment (bottom, point));
			return distance;
		}

		/// <summary>
		/// For each line of the candidate, aligns the component center with the unrounded Original
		/// segment. If Original has equal D at both ends, the component moves along x; otherwise it
		/// moves along y. For example, a center at x 47 and a vertical line at x 50 give Move(3,
		/// 0). The center is computed once before the loop, so both moves of a crossing use the
		/// same starting center.
		/// </summary>
		private void SnapToCandidate (Yna.FcG component, Yna.Fcq candidate)
		{
			Yd bounds = component.Bounds;
			Yb center = new Yb (bounds.H + 0.5 * bounds.q, bounds.da + 0.5 * ((Yp) bounds).Y);
			if (!candidate.C.l)
			{
				for (Yk cursor = candidate.C.v (); cursor.h; cursor.G ())
				{
					Yna.PrioritizedSegment line = (Yna.PrioritizedSegment) cursor.U;
					// Candidate lines come from ToGrid, which always stores the source segment.
					// That gives layout coordinates here rather than cell coordinates.
					YE original = line.Original;
					if (original.E.D == original.u.D)
					{
						component.Move (original.E.D - center.D, 0d);
					}
					else
					{
						component.Move (0d, original.E.i - center.i);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing without an area, when ccx is set, or when area.ys(bounds) holds. On each
		/// axis it centers the component on the area when the area is the smaller of the two.
		/// Otherwise it pushes the component in by its overhang on the near or the far side. For
		/// example, an area with H 0 and q 100 and bounds with H 90 and q 20 give a far edge of
		/// 110, so Move(-10, 0).
		/// </summary>
		private void MoveIntoGroup (Yna.FcG component, YnW groupBounds)
		{
			if (groupBounds == null || groupBounds.D == null || groupBounds.ccx)
			{
				return;
			}
			Yd area = groupBounds.D;
			Yb areaCenter = new Yb (area.H + 0.5 * area.q, area.da + 0.5 * ((Yp) area).Y);
			Yd bounds = component.Bounds;
			Yb center = new Yb (bounds.H + 0.5 * bounds.q, bounds.da + 0.5 * ((Yp) bounds).Y);
			if (area.ys (bounds))
			{
				return;
			}
			if (area.U < bounds.U)
			{
				component.Move (areaCenter.bt - center.bt, 0d);
			}
			else if (area.H > bounds.H)
			{
				component.Move (area.H - bounds.H, 0d);
			}
			else if (area.H + area.q < bounds.H + bounds.q)
			{
				component.Move (area.H + area.q - bounds.H - bounds.q, 0d);
			}
			if (area.T < bounds.T)
			{
				component.Move (0d, areaCenter.Y - center.Y);
			}
			else if (area.da > bounds.da)
			{
				component.Move (0d, area.da - bounds.da);
			}
			else if (area.da + ((Yp) area).Y < bounds.da + ((Yp) bounds).Y)
			{
				component.Move (0d, area.da + ((Yp) area).Y - bounds.da - ((Yp) bounds).Y);
			}
		}

		/// <summary>
		/// Moves the segment start to the origin and measures the point against the direction
		/// vector. A dot product of 0 or less means the point lies before the start: projected
		/// stays 0 and the squared distance to the start is used. Otherwise the vectors are
		/// reversed to measure from the end. For segment (0,0)-(10,0) and point (4,3): dot 40, then
		/// px 6, py -3, dot 60, projected 3600/100 = 36, squared 36 + 9 - 36 = 9. This squared
		/// value is passed to YkR.FDY.h.
		/// </summary>
		internal static double DistanceToSegment (YE segment, Yb point)
		{
			double x1 = segment.E.bt;
			double x2 = segment.u.bt;
			double y1 = segment.E.Y;
			double y2 = segment.u.Y;
			double px = point.D;
			double py = point.i;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projected = 0d;
			double dot = px * x2 + py * y2;
			if (dot > 0d)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0d)
				{
					projected = 0d;
				}
				else
				{
					projected = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double squared = px * px + py * py - projected;
			// Rounding can push the difference slightly below zero, so it is clamped before the
			// final call.
			if (squared < 0d)
			{
				return 0d;
			}
			return YkR.FDY.h (squared, 155, 136);
		}

		/// <summary>
		/// Uses a strict comparison, so a maxDuration of 0 or less makes every search stop before
		/// its first ring.
		/// </summary>
		internal bool HasTimeLeft ()
		{
			return RO.H () - this.startTime < this.maxDuration;
		}

		/// <summary>
		/// Gives a lower bound on gridSize. It takes the extent spanned by every other component,
		/// adds this component's own width and height, and divides both by SqrtMaxInt. The result
		/// is the floor of the larger of the two sums, each sum being 5 times the combined ratio
		/// plus one quotient. The bound therefore grows with the size of the whole layout.
		/// </summary>
		private int ComputeMinGridSize (Yna.FcG component)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for (Yk cursor = this.ccm.v (); cursor.h; cursor.G ())
			{
				Yna.FcG other = (Yna.FcG) cursor.U;
				if (other == component)
				{
					continue;
				}
				Yd bounds = other.Bounds;
				minX = Eq.U (minX, bounds.H, 1005, 'ϫ');
				minY = Eq.U (minY, bounds.da, 516, 'Ȃ');
				maxX = Ybi.FSm.h (maxX, bounds.H + bounds.q, 150, 228);
				maxY = Ybi.FSm.h (maxY, bounds.da + ((Yp) bounds).Y, 1012, 902);
			}
			Yd own = component.Bounds;
			double width = maxX - minX + own.q;
			double height = maxY - minY + ((Yp) own).Y;
			double ratio = Ybi.FSm.h (width / SqrtMaxInt, height / SqrtMaxInt, 843, 825);
			return RO.HC (Math.Floor (Math.Max (5d * ratio + width / SqrtMaxInt, 5d * ratio + height / SqrtMaxInt)));
		}

		/// <summary>
		/// Searches line positions for one component on a grid sized for it. The component is moved
		/// by the grid offset only when a candidate comes back. When adaptGridSize is false, the
		/// raise from ComputeMinGridSize is not undone at the end and stays in gridSize.
		/// </summary>
		private Yna.Fcq FindSnapPosition (Yna.FcG component, YnW groupBounds, Ynx lines, bool restrictLines)
		{
			Yd bounds = component.Bounds;
			double oldGridSize = this.gridSize;
			if (this.adaptGridSize)
			{
				// The adaptive cell size comes from the component's area padded by minDistance on
				// every side, divided by 150, so larger components get coarser cells.
				this.gridSize = RO.HC (YbO.Fxl.s (YkR.FDY.h ((bounds.T + 2 * this.minDistance) * (bounds.U + 2 * this.minDistance) / 150d, 390, 405), 'Ņ', 281));
			}
			this.gridSize = Ybi.FSm.h (this.gridSize, this.ComputeMinGridSize (component), 991, 941);
			if (groupBounds != null)
			{
				// Gives the group object the component bounds at the current cell size. When group
				// bounds are honoured and not relaxed by ccx, groupBounds.l() ends the search with
				// no candidate.
				groupBounds.Y (bounds, this.gridSize);
				if (!this.ignoreGroupBounds && !groupBounds.ccx && groupBounds.l ())
				{
					return null;
				}
			}
			Yb center = new Yb (bounds.H + 0.5 * bounds.q, bounds.da + 0.5 * ((Yp) bounds).Y);
			// No group area is passed here, so obstacles from every other component count, unlike
			// in PlaceComponent.
			Yf obstacles = this.CollectObstacles (null, component);
			Yna.OccupancyGrid obstacleGrid = this.CreateGrid (obstacles, 0d);
			Yf ownElements = this.CollectOwnElements (component);
			double margin = this.minDistance;
			double extraMargin;
			// When snapping onto non-empty lines, the component is padded by one extra cell. This
			// keeps room for the later sub-cell shift done by SnapToCandidate.
			if (lines.l || !this.snapToLines)
			{
				extraMargin = 0d;
			}
			else
			{
				extraMargin = this.gridSize;
			}
			Yna.OccupancyGrid componentGrid = this.CreateGrid (ownElements, margin + extraMargin);
			int gridX = RO.HC (YCL.I (center.bt / this.gridSize, 'ǝ', 502));
			int gridY = RO.HC (YCL.I (center.Y / this.gridSize, 'Ȩ', 515));
			int step = RO.HC (Ybi.FSm.h (1d, YbO.Fxl.s (this.radiusStep / this.gridSize, '¹', 229), 675, 721));
			int maxRadius = this.GetMaxRadius (groupBounds);
			// Index 0 holds lines within maxRadius cells of the center, used for ring search.
			// Index 1 holds lines within snap range, used for intersections.
			Yf[] lineSets = this.CollectLines (maxRadius, lines, gridX, gridY);
			Yf intersections = this.ComputeIntersections (lineSets[1]);
			bool bestEffort;
			// Best-effort mode accepts the least-overlapping offset when no free one exists. It is
			// off when group bounds are ignored or relaxed. Otherwise it is on for grids under 150
			// cells or whenever the grid size is adaptive.
			if (this.ignoreGroupBounds || (groupBounds != null && groupBounds.ccx))
			{
				bestEffort = false;
			}
			else
			{
				bestEffort = componentGrid.width * componentGrid.height < 150 || this.adaptGridSize;
			}
			Yna.Fcq result = componentGrid.FindCandidatePosition (obstacleGrid, gridX, gridY, step, maxRadius, bestEffort, groupBounds, lineSets[0], intersections, restrictLines);
			if (result != null)
			{
				component.Move (componentGrid.GetOffsetX () * this.gridSize, componentGrid.GetOffsetY () * this.gridSize);
			}
			if (this.adaptGridSize)
			{
				this.gridSize = oldGridSize;
			}
			return result;
		}

		/// <summary>
		/// Maps each input segment onto the grid and sorts it into the two lists. A segment that is
		/// neither horizontal nor vertical stops the call with an exception. Counters are increased
		/// before the check, so at most 99 horizontal and 99 vertical segments are used and the
		/// rest are dropped in input order.
		/// </summary>
		private Yf[] CollectLines (int maxRadius, Ynx lines, int gridX, int gridY)
		{
			Yf[] result = new Yf[2];
			result[0] = new Yf ();
			result[1] = new Yf ();
			int horizontalCount = 0;
			int verticalCount = 0;
			Rk cursor = ((RE) lines).y ();
			while (cursor.H)
			{
				YE segment = (YE) cursor.M ();
				bool accept;
				if (segment.E.D != segment.u.D)
				{
					if (segment.E.i != segment.u.i)
					{
						throw new Exception ("found non horizontal/vertical line segment!");
					}
					horizontalCount++;
					accept = horizontalCount < 100;
				}
				else
				{
					verticalCount++;
					accept = verticalCount < 100;
				}
				if (!accept)
				{
					continue;
				}
				Yna.PrioritizedSegment line = ToGrid (segment, this.gridSize);
				double minX = Eq.U (line.E.bt, line.u.bt, 224, 'æ');
				double maxX = Ybi.FSm.h (line.E.bt, line.u.bt, 78, 60);
				double minY = Eq.U (line.E.Y, line.u.Y, 88, '^');
				double maxY = Ybi.FSm.h (line.E.Y, line.u.Y, 188, 206);
				if (maxRadius >= int.MaxValue)
				{
					result[0].Add (line);
				}
				else
				{
					// A box test on the cell coordinates. With gridX 10 and maxRadius 5, a segment
					// whose x range is 20 to 30 fails because 10 + 5 < 20, so it is left out.
					bool outOfReach = gridX - maxRadius > maxX || gridX + maxRadius < minX || gridY - maxRadius > maxY || gridY + maxRadius < minY;
					if (!outOfReach)
					{
						result[0].Add (line);
					}
				}
				// With the defaults, snapDistance 200 and gridSize 10, the value before YCL.I is
				// 20 cells.
				double snapRange = YCL.I (this.snapDistance / this.gridSize, 'ƛ', 432);
				bool outOfSnapRange = gridX - snapRange > maxX || gridX + snapRange < minX || gridY - snapRange > maxY || gridY + snapRange < minY;
				if (!outOfSnapRange)
				{
					result[1].Add (line);
				}
			}
			return result;
		}

		/// <summary>
		/// Yt.G hands pairs of segments to the handler's M. The crossings it finds come back as Fcq
		/// objects holding both segments.
		/// </summary>
		private Yf ComputeIntersections (Yf lines)
		{
			Yna.FcW handler = new Yna.FcW ();
			Yt.G (lines, handler);
			return handler.Intersections;
		}

		/// <summary>
		/// Free-space placement without lines. Obstacles are limited to elements touching the group
		/// area. If that fails while the group is ignored or relaxed, the search is retried with no
		/// radius limit, every obstacle, and strict mode. groupBounds.a(false) is in force during
		/// the retry and a(true) is restored after it.
		/// </summary>
		private bool PlaceComponent (Yna.FcG component, YnW groupBounds)
		{
			double oldGridSize = this.gridSize;
			Yd bounds = component.Bounds;
			if (this.adaptGridSize)
			{
				// Same padded-area formula as in FindSnapPosition.
				this.gridSize = RO.HC (YbO.Fxl.s (YkR.FDY.h ((bounds.T + 2 * this.minDistance) * (bounds.U + 2 * this.minDistance) / 150d, 926, 909), 'g', 59));
			}
			this.gridSize = Math.Max (this.gridSize, this.ComputeMinGridSize (component));
			if (groupBounds != null)
			{
				groupBounds.Y (bounds, this.gridSize);
				if (!this.ignoreGroupBounds && !groupBounds.ccx && groupBounds.l ())
				{
					return false;
				}
			}
			Yb center = new Yb (bounds.H + 0.5 * bounds.q, bounds.da + 0.5 * ((Yp) bounds).Y);
			Yf obstacles = this.CollectObstacles (groupBounds, component);
			Yna.OccupancyGrid obstacleGrid = this.CreateGrid (obstacles, 0d);
			Yf ownElements = this.CollectOwnElements (component);
			Yna.OccupancyGrid componentGrid = this.CreateGrid (ownElements, this.minDistance);
			int gridX = RO.HC (YCL.I (center.bt / this.gridSize, 'ȡ', 522));
			int gridY = RO.HC (YCL.I (center.Y / this.gridSize, '̞', 821));
			int step = RO.HC (Ybi.FSm.h (1d, YbO.Fxl.s (this.radiusStep / this.gridSize, 'Ƴ', 495), 576, 562));
			int maxRadius = this.GetMaxRadius (groupBounds);
			bool bestEffort;
			if (this.ignoreGroupBounds || (groupBounds != null && groupBounds.ccx))
			{
				bestEffort = false;
			}
			else
			{
				bestEffort = componentGrid.width * componentGrid.height < 150 || this.adaptGridSize;
			}
			bool found = componentGrid.FindFreePosition (obstacleGrid, gridX, gridY, step, maxRadius, groupBounds, bestEffort);
			if (found)
			{
				component.Move (componentGrid.GetOffsetX () * this.gridSize, componentGrid.GetOffsetY () * this.gridSize);
			}
			else if (groupBounds != null && (this.ignoreGroupBounds || groupBounds.ccx))
			{
				maxRadius = this.GetMaxRadius (null);
				obstacles = this.CollectObstacles (null, component);
				obstacleGrid = this.CreateGrid (obstacles, 0d);
				groupBounds.a (false);
				found = componentGrid.FindFreePosition (obstacleGrid, gridX, gridY, step, maxRadius, groupBounds, false);
				groupBounds.a (true);
				if (found)
				{
					component.Move (componentGrid.GetOffsetX () * this.gridSize, componentGrid.GetOffsetY () * this.gridSize);
				}
			}
			if (this.adaptGridSize)
			{
				this.gridSize = oldGridSize;
			}
			// found is also false when the start position was already free, because
			// FindFreePosition reports a zero-radius fit as false.
			return found;
		}

		/// <summary>
		/// Divides both endpoints by gridSize through YCL.I. For example, (25,40)-(95,40) with
		/// gridSize 10 passes 2.5, 4, 9.5 and 4. The source priority is kept, or 100 is used for a
		/// plain segment. The source segment is stored as Original for later snapping.
		/// </summary>
		internal static Yna.PrioritizedSegment ToGrid (YE segment, double gridSize)
		{
			int priority;
			if (segment is Yna.PrioritizedSegment)
			{
				priority = ((Yna.PrioritizedSegment) segment).Priority;
			}
			else
			{
				priority = 100;
			}
			Yb start = segment.E;
			Yb end = segment.u;
			Yb gridStart = new Yb (RO.HC (YCL.I (start.bt / gridSize, 'ˍ', 742)), RO.HC (YCL.I (start.Y / gridSize, 'û', 208)));
			Yb gridEnd = new Yb (RO.HC (YCL.I (end.bt / gridSize, 'ǉ', 482)), RO.HC (YCL.I (end.Y / gridSize, 'Ȝ', 567)));
			return new Yna.PrioritizedSegment (gridStart, gridEnd, priority, segment);
		}

		/// <summary>
		/// Gathers elements of every other component of the kinds not ignored. The kinds are tested
		/// in order: labels, then edges, then nodes. With a group area, only elements whose l(area)
		/// test passes are kept.
		/// </summary>
		private Yf CollectObstacles (YnW groupBounds, Yna.FcG component)
		{
			Yf result = new Yf ();
			Yd area = groupBounds == null ? null : groupBounds.D;
			for (Yk cursor = this.ccm.v (); cursor.h; cursor.G ())
			{
				Yna.FcG other = (Yna.FcG) cursor.U;
				if (other == component)
				{
					continue;
				}
				for (Yk elements = other.Elements.v (); elements.h; elements.G ())
				{
					Yna.Obstacle obstacle = (Yna.Obstacle) elements.U;
					if (!this.ignoreLabels && obstacle.IsLabel)
					{
						if (area == null || obstacle.l (area))
						{
							result.Add (obstacle);
						}
					}
					else if (!this.ignoreEdges && obstacle.type == Yna.Obstacle.EdgeType)
					{
						if (area == null || obstacle.l (area))
						{
							result.Add (obstacle);
						}
					}
					else if (!this.ignoreNodes && obstacle.type == Yna.Obstacle.NodeType)
					{
						if (area == null || obstacle.l (area))
						{
							result.Add (obstacle);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same kind filter as CollectObstacles, applied to the component's own elements and with
		/// no area test.
		/// </summary>
		private Yf CollectOwnElements (Yna.FcG component)
		{
			Yf result = new Yf ();
			for (Yk cursor = component.Elements.v (); cursor.h; cursor.G ())
			{
				Yna.Obstacle element = (Yna.Obstacle) cursor.U;
				if (!this.ignoreLabels && element.IsLabel)
				{
					result.Add (element);
				}
				else if (!this.ignoreEdges && element.type == Yna.Obstacle.EdgeType)
				{
					result.Add (element);
				}
				else if (!this.ignoreNodes && element.type == Yna.Obstacle.NodeType)
				{
					result.Add (element);
				}
			}
			return result;
		}

		/// <summary>
		/// Works in two passes. The first finds the covered cell range: edges by their segment
		/// endpoints, nodes padded by margin when margin is positive, and other elements by their
		/// bounding box. The range gets 2 spare cells on each side. The second pass rasterizes
		/// edges and fills boxes into a grid of exactly that range.
		/// </summary>
		private Yna.OccupancyGrid CreateGrid (Yf elements, double margin)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			Yn.RG rect = new Yn.RG ();
			for (Yk cursor = elements.v (); cursor.h; cursor.G ())
			{
				Yna.Obstacle element = (Yna.Obstacle) cursor.U;
				if (element.type == Yna.Obstacle.EdgeType)
				{
					Rj path = this.graph.lF ((Yh) element.element);
					for (YG segments = path.vE (); segments.h; segments.G ())
					{
						YE segment = segments.J;
						minX = Yjd.t (minX, RO.HC (YCL.I (segment.E.bt / this.gridSize, '¸', 147)), 49, '=');
						maxX = YCa.U (maxX, RO.HC (YCL.I (segment.E.bt / this.gridSize, 'Ǥ', 463)), 'ĺ', 283);
						minY = Yjd.t (minY, RO.HC (YCL.I (segment.E.Y / this.gridSize, '̯', 772)), 413, 'Ƒ');
						maxY = YCa.U (maxY, RO.HC (YCL.I (segment.E.Y / this.gridSize, 'ϯ', 964)), 'ȝ', 572);
						minX = Yjd.t (minX, RO.HC (YCL.I (segment.u.bt / this.gridSize, 'ƥ', 398)), 543, 'ȓ');
						maxX = YCa.U (maxX, RO.HC (YCL.I (segment.u.bt / this.gridSize, 'ɢ', 585)), 'θ', 921);
						minY = Yjd.t (minY, RO.HC (YCL.I (segment.u.Y / this.gridSize, 'ˑ', 762)), 940, 'Π');
						maxY = YCa.U (maxY, RO.HC (YCL.I (segment.u.Y / this.gridSize, '8', 19)), 'θ', 921);
					}
				}
				else if (margin > 0d && element.type == Yna.Obstacle.NodeType)
				{
					Yd box = element.BoundingBox;
					rect.x (box.a_ - margin, box.y - margin, box.U + 2d * margin, box.T + 2d * margin);
					minX = Yjd.t (RO.HC (YCL.I (rect.F / this.gridSize, 'ȷ', 540)), minX, 976, 'Ϝ');
					minY = Yjd.t (RO.HC (YCL.I (rect.g / this.gridSize, 'Ȗ', 573)), minY, 651, 'ʇ');
					maxX = YCa.U (RO.HC (YCL.I ((rect.F + rect.cn) / this.gridSize, 'ů', 324)), maxX, 'Ɛ', 433);
					maxY = Math.Max (RO.HC (YCL.I ((rect.g + rect.U) / this.gridSize, 'Ē', 313)), maxY);
				}
				else
				{
					Yd box = element.BoundingBox;
					rect.x (box.a_, box.y, box.U, box.T);
					minX = Yjd.t (RO.HC (YCL.I (rect.F / this.gridSize, 'É', 226)), minX, 309, 'Ĺ');
					minY = Yjd.t (RO.HC (YCL.I (rect.g / this.gridSize, 'r', 89)), minY, 119, '{');
					maxX = YCa.U (RO.HC (YCL.I ((rect.F + rect.cn) / this.gridSize, 'ł', 361)), maxX, '̇', 806);
					maxY = YCa.U (RO.HC (YCL.I ((rect.g + rect.U) / this.gridSize, '\u009C', 183)), maxY, 'Ž', 348);
				}
			}
			// The spare cells matter because FillRect is given an end column one past the last
			// covered cell, and SetRange throws unless that end stays strictly inside the grid.
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			Yna.OccupancyGrid grid = new Yna.OccupancyGrid (this, minX, minY, maxX - minX, maxY - minY);
			for (Yk cursor = elements.v (); cursor.h; cursor.G ())
			{
				Yna.Obstacle element = (Yna.Obstacle) cursor.U;
				if (element.type == Yna.Obstacle.EdgeType)
				{
					Rj path = this.graph.lF ((Yh) element.element);
					for (YG segments = path.vE (); segments.h; segments.G ())
					{
						YE segment = segments.J;
						RasterizeLine (grid, segment.E.bt, segment.E.Y, segment.u.bt, segment.u.Y, this.gridSize);
					}
				}
				else if (margin > 0d && element.type == Yna.Obstacle.NodeType)
				{
					Yd box = element.BoundingBox;
					rect.x (box.a_ - margin, box.y - margin, box.U + 2d * margin, box.T + 2d * margin);
					// The +1 on the far corner makes FillRect cover the cell that holds the box's
					// right and bottom edge.
					grid.FillRect (RO.HC (Math.Floor (rect.F / this.gridSize)), RO.HC (Math.Floor (rect.g / this.gridSize)), 1 + RO.HC (Math.Floor ((rect.F + rect.cn) / this.gridSize)), 1 + RO.HC (Math.Floor ((rect.g + rect.U) / this.gridSize)));
				}
				else
				{
					Yd box = element.BoundingBox;
					rect.x (box.a_, box.y, box.U, box.T);
					grid.FillRect (RO.HC (YCL.I (rect.F / this.gridSize, 'Ê', 225)), RO.HC (YCL.I (rect.g / this.gridSize, 'g', 76)), 1 + RO.HC (YCL.I ((rect.F + rect.cn) / this.gridSize, 'ˇ', 748)), 1 + RO.HC (YCL.I ((rect.g + rect.U) / this.gridSize, 'M', 102)));
				}
			}
			if (!this.skipHoleFilling)
			{
				grid.FillHoles ();
			}
			return grid;
		}

		/// <summary>
		/// Marks every cell a straight segment passes through. Segments with no column change, or
		/// with |dx| under the tolerance, fill one column span. Segments with no row change fill
		/// one row span. Otherwise the walk steps along the dominant axis, one cell at a time from
		/// the endpoint with the smaller index. In each step it marks the cell where the line
		/// enters and, if different, the cell where it leaves.
		/// </summary>
		internal static void RasterizeLine (Yna.OccupancyGrid grid, double x1, double y1, double x2, double y2, double cellSize)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			double xTolerance = 0.1;
			if (cellSize > 1d)
			{
				// The loop divides the tolerance by 10 once for each decimal digit of digits. For
				// example, digits 12 takes two passes, turning 0.1 into 0.001. The result is then
				// combined with 1e-05.
				int digits = 1 + RO.HC (RO.He (cellSize));
				while (digits > 0)
				{
					xTolerance /= 10d;
					digits /= 10;
				}
			}
			xTolerance = Eq.U (xTolerance, 1e-05, 780, '̊');
			double yTolerance = 0.1;
			if (cellSize > 1d)
			{
				int digits = 1 + RO.HC (RO.He (cellSize));
				while (digits > 0)
				{
					yTolerance /= 10d;
					digits /= 10;
				}
			}
			yTolerance = Eq.U (yTolerance, 1e-05, 807, '̡');
			int startColumn = RO.HC (YCL.I (x1 / cellSize, 'Ã', 232));
			int startRow = RO.HC (YCL.I (y1 / cellSize, 'Ȑ', 571));
			int endColumn = RO.HC (YCL.I (x2 / cellSize, 'œ', 376));
			int endRow = RO.HC (YCL.I (y2 / cellSize, 'Δ', 959));
			int columnDelta = endColumn - startColumn;
			int rowDelta = endRow - startRow;
			if (columnDelta == 0 || RV.C (dx, 'Ă', 302) < xTolerance)
			{
				grid.FillRect (startColumn, Yjd.t (startRow, endRow, 498, 'Ǿ'), startColumn + 1, YCa.U (startRow, endRow, 'ʄ', 677) + 1);
				return;
			}
			if (rowDelta == 0 || RV.C (dy, '˭', 705) < yTolerance)
			{
				grid.FillRect (Yjd.t (startColumn, endColumn, 817, '̽'), startRow, YCa.U (startColumn, endColumn, 'ƫ', 394) + 1, startRow + 1);
				return;
			}
			if (RV.C (dx, '\u0097', 187) > RV.C (dy, 'Ǘ', 507))
			{
				if (startColumn <= endColumn)
				{
					double slope = dy / dx;
					double currentY = y1;
					// nextY is the line's y where it crosses into the next column, so each column
					// gets both the rows it enters and leaves on.
					double nextY = ((YCL.I (x1 / cellSize, 'ϵ', 990) + 1d) * cellSize - x1) * slope + y1;
					double stepY = cellSize * slope;
					int column = startColumn;
					while (column < endColumn)
					{
						int row = RO.HC (YCL.I (currentY / cellSize, 'Í', 230));
						int nextRow = RO.HC (YCL.I (nextY / cellSize, 'Ĕ', 319));
						grid.Set (column, row, true);
						if (row != nextRow)
						{
							grid.Set (column, nextRow, true);
						}
						currentY = nextY;
						nextY += stepY;
						column++;
					}
					int lastRow = RO.HC (YCL.I (currentY / cellSize, 'Ɓ', 426));
					// The last column is marked separately because the loop stops before
					// endColumn. The exact end row is also set in case the stepped value drifted.
					grid.Set (endColumn, lastRow, true);
					if (lastRow != endRow)
					{
						grid.Set (endColumn, endRow, true);
					}
				}
				else
				{
					double slope = dy / dx;
					double currentY = y2;
					double nextY = ((YCL.I (x2 / cellSize, '͡', 842) + 1d) * cellSize - x2) * slope + y2;
					double stepY = cellSize * slope;
					int column = endColumn;
					while (column < startColumn)
					{
						int row = RO.HC (YCL.I (currentY / cellSize, 'Ε', 958));
						int nextRow = RO.HC (YCL.I (nextY / cellSize, 'g', 76));
						grid.Set (column, row, true);
						if (row != nextRow)
						{
							grid.Set (column, nextRow, true);
						}
						currentY = nextY;
						nextY += stepY;
						column++;
					}
					int lastRow = RO.HC (YCL.I (currentY / cellSize, 'ɏ', 612));
					grid.Set (startColumn, lastRow, true);
					if (lastRow != startRow)
					{
						grid.Set (startColumn, startRow, true);
					}
				}
			}
			else
			{
				if (startRow <= endRow)
				{
					double slope = dx / dy;
					double currentX = x1;
					// Mirror of the x-major walk with the axes swapped. nextX is the x where the
					// line crosses into the next row.
					double nextX = ((Math.Floor (y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
					double stepX = cellSize * slope;
					int row = startRow;
					while (row < endRow)
					{
						int column = RO.HC (YCL.I (currentX / cellSize, '̂', 809));
						int nextColumn = RO.HC (YCL.I (nextX / cellSize, '̂', 809));
						grid.Set (column, row, true);
						if (column != nextColumn)
						{
							grid.Set (nextColumn, row, true);
						}
						currentX = nextX;
						nextX += stepX;
						row++;
					}
					int lastColumn = RO.HC (YCL.I (currentX / cellSize, 'Ʊ', 410));
					grid.Set (lastColumn, endRow, true);
					if (lastColumn != endColumn)
					{
						grid.Set (endColumn, endRow, true);
					}
				}
				else
				{
					double slope = dx / dy;
					double currentX = x2;
					double nextX = ((YCL.I (y2 / cellSize, 'ǀ', 491) + 1d) * cellSize - y2) * slope + x2;
					double stepX = cellSize * slope;
					int row = endRow;
					while (row < startRow)
					{
						int column = RO.HC (Math.Floor (currentX / cellSize));
						int nextColumn = RO.HC (Math.Floor (nextX / cellSize));
						grid.Set (column, row, true);
						if (column != nextColumn)
						{
							grid.Set (nextColumn, row, true);
						}
						currentX = nextX;
						nextX += stepX;
						row++;
					}
					int lastColumn = RO.HC (YCL.I (currentX / cellSize, '\u0002', 41));
					grid.Set (lastColumn, startRow, true);
					if (lastColumn != startColumn)
					{
						grid.Set (startColumn, startRow, true);
					}
				}
			}
		}

		/// <summary>
		/// Ranks candidates by C.C of the second against the first, an order reversed from the
		/// priority tie-break, which compares the first with the second.
		/// </summary>
		private sealed class CandidateComparer : IComparer
		{
			public int Compare (object first, object second)
			{
				int result = YM.h (((Yna.Fcq) second).C.C, ((Yna.Fcq) first).C.C);
				if (result != 0)
				{
					return result;
				}
				return YM.h (((Yna.Fcq) first).Priority, ((Yna.Fcq) second).Priority);
			}
		}

		internal sealed partial class Fcq
		{
			/// <summary>
			/// Grid cell coordinates of the candidate point. C holds one line for a point on a
			/// line, or two segments for an intersection.
			/// </summary>
			internal readonly int X;
			internal readonly int Y;
			internal readonly int Priority;

			private Fcq (Yb position, int priority)
			{
				this.X = RO.HC (position.bt);
				this.Y = RO.HC (position.Y);
				this.Priority = priority;
				this.C = new Yf ();
			}

			internal Fcq (Yb position, int priority, Yna.PrioritizedSegment line) : this (position, priority)
			{
				this.C.Add (line);
			}

			internal Fcq (Yb position, int priority, Yna.PrioritizedSegment edge0, Yna.PrioritizedSegment edge1) : this (position, priority)
			{
				this.C.Add (edge0);
				this.C.Add (edge1);
			}
		}

		/// <summary>
		/// An axis-parallel segment with a priority; SegmentComparer orders lower values first.
		/// Original keeps the layout-space segment that a grid copy came from, and is null for
		/// segments built with three arguments.
		/// </summary>
		internal sealed class PrioritizedSegment : YE
		{
			private readonly int priority;
			private readonly YE original;

			internal PrioritizedSegment (Yb start, Yb end, int priority) : base (start, end)
			{
				this.original = null;
				this.priority = priority;
			}

			internal PrioritizedSegment (Yb start, Yb end, int priority, YE original) : base (start, end)
			{
				this.priority = priority;
				this.original = original;
			}

			/// <summary>
			/// Compares only the y values of the endpoints, so a zero-length segment also counts as
			/// horizontal.
			/// </summary>
			public override bool IsHorizontal
			{
				get
				{
					return this.E.Y == this.u.Y;
				}
			}

			public int Priority
			{
				get
				{
					return this.priority;
				}
			}

			public YE Original
			{
				get
				{
					return this.original;
				}
			}

			public override string ToString ()
			{
				return EY.t (new object[]{this.E, " ", this.u, " priority: ", this.priority}, 848, 879);
			}

			/// <summary>
			/// Equal only for the same runtime type, the same priority and equal endpoints.
			/// Original is not compared.
			/// </summary>
			public override bool Equals (object obj)
			{
				if (ReferenceEquals (this, obj))
				{
					return true;
				}
				if (obj == null)
				{
					return false;
				}
				if (RU.x<object> (this, 466, 442) != obj.GetType ())
				{
					return false;
				}
				Yna.PrioritizedSegment other = (Yna.PrioritizedSegment) obj;
				return this.priority == other.priority
					&& UW.YS.l<object, object> (this.E, other.E, 363, 'đ')
					&& UW.YS.l<object, object> (this.u, other.u, 143, 'õ');
			}

			/// <summary>
			/// Combines the same three values as Equals with multiplier 31, so equal segments hash
			/// alike.
			/// </summary>
			public override int GetHashCode ()
			{
				int hash = this.priority;
				hash = 31 * hash + YRC.I<object> (this.E, 545, 'Ȟ');
				hash = 31 * hash + YRC.I<object> (this.u, 918, 'Ω');
				return hash;
			}

			internal static readonly IComparer PriorityComparer = new Yna.SegmentComparer ();
		}

		/// <summary>
		/// Groups candidates into distance bands 50 layout units wide, that is 50/gridSize cells.
		/// Within a band they are ranked by line count, then by priority. Built without a center,
		/// as FindLinePosition does, every distance is 0 and only the tie-breaks decide.
		/// </summary>
		internal sealed class DistanceComparer : IComparer, YM.hP
		{
			private Yb center;
			private readonly Yna owner;

			internal DistanceComparer (Yna owner)
			{
				this.owner = owner;
				this.center = null;
			}

			internal DistanceComparer (Yna owner, double x, double y)
			{
				this.owner = owner;
				this.center = new Yb (x, y);
			}

			public int Compare (object p0, object p1)
			{
				// With gridSize 10 the band is 5 cells wide. The Yb.S values of two candidates at
				// 3 and 4.9 both give 0.6 and 0.98 before YCL.I.
				double bucketSize = 50d / this.owner.gridSize;
				Yna.Fcq first = (Yna.Fcq) p0;
				Yna.Fcq second = (Yna.Fcq) p1;
				double firstDistance = this.center != null ? Yb.S (this.center.bt, this.center.Y, first.X, first.Y) : 0d;
				double secondDistance = this.center != null ? Yb.S (this.center.bt, this.center.Y, second.X, second.Y) : 0d;
				int firstBucket = RO.HC (YCL.I (firstDistance / bucketSize, 'ȥ', 526));
				int secondBucket = RO.HC (YCL.I (secondDistance / bucketSize, 'ϕ', 1022));
				if (firstBucket < secondBucket)
				{
					return -1;
				}
				if (firstBucket > secondBucket)
				{
					return 1;
				}
				int result = YM.h (((Yna.Fcq) p1).C.C, ((Yna.Fcq) p0).C.C);
				if (result != 0)
				{
					return result;
				}
				return YM.h (((Yna.Fcq) p0).Priority, ((Yna.Fcq) p1).Priority);
			}
		}

		internal sealed partial class FcW : Yt.RO
		{
			public void M (object p0, object p1)
			{
				Yna.PrioritizedSegment edge = (Yna.PrioritizedSegment) p0;
				Yna.PrioritizedSegment edge2 = (Yna.PrioritizedSegment) p1;
				int priority = edge.Priority + edge2.Priority;
				Yb q = YE.l (edge, edge2);
				if (q != null)
				{
					this.G.Add (new Yna.Fcq (q, priority, edge, edge2));
				}
			}

			public Yf Intersections
			{
				get
				{
					return this.G;
				}
			}

			public FcW ()
			{
				this.G = new Yf ();
			}
		}

		/// <summary>
		/// Puts segments whose C flag is set before those without it, then orders by ascending
		/// priority. Equal priority returns 0.
		/// </summary>
		private sealed class SegmentComparer : IComparer
		{
			public int Compare (object p0, object p1)
			{
				Yna.PrioritizedSegment first = (Yna.PrioritizedSegment) p0;
				Yna.PrioritizedSegment second = (Yna.PrioritizedSegment) p1;
				if (first.C && !second.C)
				{
					return -1;
				}
				if (!first.C && second.C)
				{
					return 1;
				}
				int num = first.Priority;
				int num2 = second.Priority;
				if (num < num2)
				{
					return -1;
				}
				if (num > num2)
				{
					return 1;
				}
				return 0;
			}
		}

		internal sealed partial class FcG
		{
			private bool isFixed;
			private object id;
			private readonly Yna owner;

			/// <summary>
			/// Builds a lookup set of the nodes so that CollectElements can keep only edges whose
			/// two ends both lie in the group.
			/// </summary>
			internal FcG (Yna owner, object id, RY nodes, bool isFixed, Yx edgeFilter)
			{
				this.owner = owner;
				this.id = id;
				this.J = nodes;
				this.isFixed = isFixed;
				Rb nodeSet = bE.H ();
				for (RR cursor = nodes.H (); cursor.h; cursor.G ())
				{
					RL node = cursor.d;
					nodeSet.V ((object) node, true);
				}
				this.CollectElements (nodeSet, edgeFilter);
			}

			/// <summary>
			/// Visits each incident edge once through seen, and adds a node obstacle for every
			/// node. An edge becomes an obstacle only if edgeFilter, when given, accepts it and
			/// both edge.R and edge.e are in the node set. Each kept edge also adds one obstacle
			/// per label returned by graph.ya.
			/// </summary>
			private void CollectElements (Yx nodeSet, Yx edgeFilter)
			{
				this.G = new Yf ();
				RU edges = new RU ();
				Yz seen = bE.t ();
				for (RR cursor = this.J.H (); cursor.h; cursor.G ())
				{
					RL node = cursor.d;
					for (Rq edgeCursor = node.ye (); edgeCursor.h; edgeCursor.G ())
					{
						Yh edge = edgeCursor.S;
						if (!seen.V ((object) edge))
						{
							edges.Add (edge);
							seen.V ((object) edge, true);
						}
					}
					Yna.Obstacle nodeObstacle = new Yna.Obstacle (this.owner, node, node, Yna.Obstacle.NodeType);
					this.G.Add (nodeObstacle);
				}
				for (Rq cursor = edges.A (); cursor.h; cursor.G ())
				{
					Yh edge = cursor.S;
					if (edgeFilter != null && !edgeFilter.V (edge))
					{
						continue;
					}
					if (!nodeSet.V (edge.R) || !nodeSet.V (edge.e))
					{
						continue;
					}
					Yna.Obstacle edgeObstacle = new Yna.Obstacle (this.owner, edge, edge, Yna.Obstacle.EdgeType);
					this.G.Add (edgeObstacle);
					jG[] labels = this.owner.graph.ya (edge);
					for (int i = 0; i < labels.Length; i++)
					{
						jG label = labels[i];
						Yna.Obstacle labelObstacle = new Yna.Obstacle (this.owner, label, edge, Yna.Obstacle.EdgeLabelType);
						this.G.Add (labelObstacle);
					}
				}
			}

			/// <summary>
			/// A zero move returns at once. Label wrappers ignore Ph; their boxes are recomputed
			/// from the owning edge, so labels follow their edges.
			/// </summary>
			public void Move (double dx, double dy)
			{
				if (dx == 0d && dy == 0d)
				{
					return;
				}
				for (Yk cursor = this.G.v (); cursor.h; cursor.G ())
				{
					Yna.Obstacle element = (Yna.Obstacle) cursor.U;
					element.Ph (dx, dy);
				}
			}

			/// <summary>
			/// The union of every element's bounding box, recomputed from the graph on each read.
			/// Callers that need the position after a Move must read it again.
			/// </summary>
			public Yd Bounds
			{
				get
				{
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;
					for (Yk cursor = this.G.v (); cursor.h; cursor.G ())
					{
						Yna.Obstacle element = (Yna.Obstacle) cursor.U;
						Yd box = element.BoundingBox;
						minX = Eq.U (minX, box.H, 6, '\0');
						minY = Eq.U (minY, box.da, 639, 'ɹ');
						maxX = Ybi.FSm.h (maxX, box.H + box.q, 539, 617);
						maxY = Ybi.FSm.h (maxY, box.da + ((Yp) box).Y, 848, 802);
					}
					return new Yd (minX, minY, maxX - minX, maxY - minY);
				}
			}

			public object Id
			{
				get
				{
					return this.id;
				}
			}

			public bool IsFixed
			{
				get
				{
					return this.isFixed;
				}
			}

			public RY Nodes
			{
				get
				{
					return this.J;
				}
			}

			public Yf Elements
			{
				get
				{
					return this.G;
				}
			}
		}

		/// <summary>
		/// Wraps one node, edge or label. For nodes and edges, owner is the element itself. For
		/// labels, owner is the node or edge used to place them.
		/// </summary>
		internal sealed class Obstacle : YV
		{
			internal const sbyte NodeType = 0;
			internal const sbyte EdgeType = 1;
			internal const sbyte NodeLabelType = 2;
			internal const sbyte EdgeLabelType = 3;

			internal object element;
			internal object owner;
			internal sbyte type;

			private readonly Yna placer;

			internal Obstacle (Yna placer, object element, object owner, sbyte type)
			{
				this.placer = placer;
				this.element = element;
				this.owner = owner;
				this.type = type;
			}

			public bool IsLabel
			{
				get
				{
					return this.type == NodeLabelType || this.type == EdgeLabelType;
				}
			}

			/// <summary>
			/// An edge is moved by shifting every path point and writing the new list back with
			/// graph.G. A node is moved by shifting its location. Both label types are left as they
			/// are.
			/// </summary>
			public void Ph (double x, double y)
			{
				if (this.type == EdgeType)
				{
					Rj path = this.placer.graph.lO ((Yh) this.element);
					Yf list = new Yf ();
					for (Ya cursor = path.l (); cursor.h; cursor.G ())
					{
						Yb point = cursor.H;
						list.Add (new Yb (point.bt + x, point.Y + y));
					}
					this.placer.graph.G ((Yh) this.element, list);
				}
				else if (this.type == NodeType)
				{
					Yb location = this.placer.graph.lW ((RL) this.element);
					this.placer.graph.U ((RL) this.element, new Yb (location.bt + x, location.Y + y));
				}
			}

			/// <summary>
			/// An edge box spans its path points. A label box is asked of its label model, using
			/// the owner's geometry. A node box comes from its layout values D, i, G and x.
			/// </summary>
			public Yd BoundingBox
			{
				get
				{
					if (this.type == EdgeType)
					{
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						Rj path = this.placer.graph.lF ((Yh) this.element);
						for (Ya cursor = path.l (); cursor.h; cursor.G ())
						{
							Yb point = cursor.H;
							minX = Eq.U (minX, point.bt, 601, 'ɟ');
							minY = Eq.U (minY, point.Y, 431, 'Ʃ');
							maxX = Ybi.FSm.h (maxX, point.bt, 171, 217);
							maxY = Ybi.FSm.h (maxY, point.Y, 349, 303);
						}
						return new Yd (minX, minY, maxX - minX, maxY - minY);
					}
					if (this.type == EdgeLabelType)
					{
						Yh edge = (Yh) this.owner;
						jG label = (jG) this.element;
						RC position = label.U.P (label.y.R, this.placer.graph.yh (edge), this.placer.graph.yG (edge.R), this.placer.graph.yG (edge.e), ((UL) label).T);
						return position.t;
					}
					if (this.type == NodeLabelType)
					{
						RL node = (RL) this.owner;
						Ub label = (Ub) this.element;
						RC position = label.t.D (label.y.R, this.placer.graph.yG (node), ((UL) label).T);
						return position.t;
					}
					LU layout = this.placer.graph.yG (this.element);
					return new Yd (layout.D, layout.i, layout.G, layout.x);
				}
			}

			/// <summary>
			/// An edge passes when any of its path segments satisfies yy(p0). Every other kind is
			/// tested by Yd.X against its bounding box.
			/// </summary>
			public bool l (Yd p0)
			{
				if (this.type == EdgeType)
				{
					Rj path = this.placer.graph.lF ((Yh) this.element);
					for (YG cursor = path.vE (); cursor.h; cursor.G ())
					{
						YE segment = cursor.J;
						if (segment.yy (p0))
						{
							return true;
						}
					}
					return false;
				}
				return Yd.X (p0, this.BoundingBox);
			}
		}

		/// <summary>
		/// A grid window placed at (left, top) in cell coordinates. offsetX and offsetY add up
		/// every shift since construction, and callers multiply them by gridSize to move the
		/// component. The best fields remember the least-overlapping offset tried in best-effort
		/// mode.
		/// </summary>
		internal sealed class OccupancyGrid
		{
			internal int width;
			internal int height;
			internal int left;
			internal int top;
			internal int offsetX;
			internal int offsetY;
			private xW cells;
			private int bestOverlap;
			private int bestDx;
			private int bestDy;
			private readonly Yna owner;

			internal OccupancyGrid (Yna owner, int left, int top, int width, int height)
			{
				this.owner = owner;
				this.width = width;
				this.height = height;
				this.left = left;
				this.offsetX = 0;
				this.top = top;
				this.offsetY = 0;
				// Sized width*height. A cell (x, y) lives at index (y - top) * width + (x - left).
				this.cells = new xW (width * height);
			}

			internal int GetOffsetX ()
			{
				return this.offsetX;
			}

			internal int GetOffsetY ()
			{
				return this.offsetY;
			}

			/// <summary>
			/// Fills rows y1 up to but not including y2. Each row goes through SetRange, which
			/// throws unless x2 is less than left + width.
			/// </summary>
			internal void FillRect (int x1, int y1, int x2, int y2)
			{
				for (int row = y1; row < y2; row++)
				{
					this.SetRange (x1, x2, row, true);
				}
			}

			/// <summary>
			/// Records the lowest and highest occupied index for each row and each column, starting
			/// from width/height and -1 so that empty rows and columns are skipped. It then fills a
			/// run in each row wherever a column's vertical span also covers that row, so cells
			/// enclosed along both axes become occupied.
			/// </summary>
			internal void FillHoles ()
			{
				int[] rowMin = new int[this.height];
				int[] rowMax = new int[this.height];
				int[] columnMin = new int[this.width];
				int[] columnMax = new int[this.width];
				for (int i = 0; i < rowMin.Length; i++)
				{
					rowMin[i] = this.width;
					rowMax[i] = -1;
				}
				for (int i = 0; i < columnMin.Length; i++)
				{
					columnMin[i] = this.height;
					columnMax[i] = -1;
				}
				for (int index = this.cells.vA (0); index >= 0; index = this.cells.vA (index + 1))
				{
					int column = index % this.width;
					int row = index / this.width;
					rowMin[row] = Yjd.t (rowMin[row], column, 39, '+');
					columnMin[column] = Yjd.t (columnMin[column], row, 751, 'ˣ');
					rowMax[row] = YCa.U (rowMax[row], column, 'ʀ', 673);
					columnMax[column] = YCa.U (columnMax[column], row, 'ĥ', 260);
				}
				int rowStart = 0;
				for (int row = 0; row < this.height; row++)
				{
					int column = rowMin[row];
					while (column < rowMax[row])
					{
						if (columnMin[column] <= row && columnMax[column] >= row)
						{
							int end = column + 1;
							while (columnMin[end] <= row && columnMax[end] >= row)
							{
								end++;
							}
							this.cells.H (rowStart + column, rowStart + end);
						}
						column++;
					}
					rowStart += this.width;
				}
			}

			/// <summary>
			/// First centers the grid on cell (x, y), then tries ring radii 0, step, 2*step and so
			/// on below maxRadius. When FindLinePosition has already moved the grid to a candidate,
			/// each listed intersection ranked before it is tried as an offset from the original
			/// center. A hit returns that intersection; otherwise the candidate's shift is restored
			/// and the candidate is returned.
			/// </summary>
			internal Yna.Fcq FindCandidatePosition (Yna.OccupancyGrid obstacles, int x, int y, int step, int maxRadius, bool bestEffort, YnW groupBounds, Yf lines, Yf intersections, bool restrictLines)
			{
				this.bestOverlap = int.MaxValue;
				this.bestDx = 0;
				this.bestDy = 0;
				int centerX = this.left + this.width / 2;
				int centerY = this.top + this.height / 2;
				this.Translate (x - centerX, y - centerY);
				centerX = this.left + this.width / 2;
				centerY = this.top + this.height / 2;
				Yna.Fcq candidate = null;
				for (int radius = 0; radius < maxRadius; radius += step)
				{
					if (!this.owner.HasTimeLeft ())
					{
						break;
					}
					candidate = this.FindLinePosition (obstacles, radius, groupBounds, lines, bestEffort, restrictLines);
					if (candidate == null)
					{
						continue;
					}
					double distance = YkR.FDY.h ((centerX - candidate.X) * (centerX - candidate.X) + (centerY - candidate.Y) * (centerY - candidate.Y), 306, 289);
					if (intersections != null && !intersections.l)
					{
						// dx and dy undo the move to the candidate, so intersection offsets are
						// measured from the original center.
						int dx = centerX - candidate.X;
						int dy = centerY - candidate.Y;
						this.left += dx;
						this.top += dy;
						this.offsetX += dx;
						this.offsetY += dy;
						IComparer comparer = new Yna.DistanceComparer (this.owner, centerX, centerY);
						intersections.ts (comparer);
						for (Yk cursor = intersections.v (); cursor.h; cursor.G ())
						{
							Yna.Fcq intersection = (Yna.Fcq) cursor.U;
							if (comparer.Compare (intersection, candidate) >= 0)
							{
								continue;
							}
							if (Yb.S (centerX, centerY, intersection.X, intersection.Y) < Ybi.FSm.h (this.owner.snapDistance / this.owner.gridSize, distance, 755, 641)
								|| Yb.S (candidate.X, candidate.Y, intersection.X, intersection.Y) < 15d / this.owner.gridSize)
							{
								if (this.TryOffset (obstacles, intersection.X - centerX, intersection.Y - centerY, groupBounds, bestEffort))
								{
									return intersection;
								}
							}
						}
						this.left -= dx;
						this.top -= dy;
						this.offsetX -= dx;
						this.offsetY -= dy;
					}
					// A line already passing through the center at radius 0 needs no move, so null
					// is returned.
					if (radius == 0)
					{
						return null;
					}
					return candidate;
				}
				// In every path that reaches this point, candidate is null. Callers therefore see
				// no result even when the best-effort offsets are applied.
				if (!bestEffort)
				{
					return null;
				}
				this.left += this.bestDx;
				this.top += this.bestDy;
				this.offsetX += this.bestDx;
				this.offsetY += this.bestDy;
				return candidate;
			}

			/// <summary>
			/// After centering on (x, y), tries rings until one fits or time runs out. A fit at
			/// radius 0 returns false, meaning the start was already free and nothing has to move.
			/// In best-effort mode a failed search applies the least-overlapping offset and reports
			/// true.
			/// </summary>
			internal bool FindFreePosition (Yna.OccupancyGrid obstacles, int x, int y, int step, int maxRadius, YnW groupBounds, bool bestEffort)
			{
				this.bestOverlap = int.MaxValue;
				this.bestDx = 0;
				this.bestDy = 0;
				int centerX = this.left + this.width / 2;
				int centerY = this.top + this.height / 2;
				this.Translate (x - centerX, y - centerY);
				for (int radius = 0; radius < maxRadius; radius += step)
				{
					if (!this.owner.HasTimeLeft ())
					{
						break;
					}
					if (this.TryRing (obstacles, 0, 0, radius, groupBounds, bestEffort))
					{
						return radius != 0;
					}
				}
				if (!bestEffort)
				{
					return false;
				}
				this.left += this.bestDx;
				this.top += this.bestDy;
				this.offsetX += this.bestDx;
				this.offsetY += this.bestDy;
				return true;
			}

			/// <summary>
			/// At radius 0, returns the first line through the current center where the grid fits,
			/// without moving it. At larger radii, collects the points where a circle of that
			/// radius meets each line and keeps those lying on the segment. These are sorted
			/// without a center, so only line count and priority decide, and the first offset that
			/// fits wins.
			/// </summary>
			internal Yna.Fcq FindLinePosition (Yna.OccupancyGrid obstacles, int radius, YnW groupBounds, Yf lines, bool bestEffort, bool restrictLines)
			{
				int centerX = this.left + this.width / 2;
				int centerY = this.top + this.height / 2;
				if (radius == 0)
				{
					for (Yk cursor = lines.v (); cursor.h; cursor.G ())
					{
						Yna.PrioritizedSegment line = (Yna.PrioritizedSegment) cursor.U;
						if (restrictLines && !line.C)
						{
							continue;
						}
						Yb center = new Yb (centerX, centerY);
						if (!line.t (center))
						{
							continue;
						}
						if (!this.TryOffset (obstacles, 0, 0, groupBounds, bestEffort))
						{
							continue;
						}
						return new Yna.Fcq (center, line.Priority, line);
					}
					return null;
				}
				YRW circle = new YRW (new Yb (centerX, centerY), radius);
				Yf candidates = new Yf ();
				for (Yk cursor = lines.v (); cursor.h; cursor.G ())
				{
					Yna.PrioritizedSegment line = (Yna.PrioritizedSegment) cursor.U;
					if (restrictLines && !line.C)
					{
						continue;
					}
					Yb[] points;
					// Lines whose endpoints differ in D are horizontal and are cut with kf at
					// their y. The rest are vertical and are cut with l at their x.
					if (line.E.D != line.u.D)
					{
						points = circle.kf (line.E.i);
					}
					else
					{
						points = circle.l (line.E.D);
					}
					if (points == null)
					{
						continue;
					}
					for (int i = 0; i < points.Length; i++)
					{
						if (line.t (points[i]))
						{
							int priority = line.Priority;
							candidates.Add (new Yna.Fcq (points[i], priority, line));
						}
					}
				}
				IComparer comparer = new Yna.DistanceComparer (this.owner);
				candidates.ts (comparer);
				for (Yk cursor = candidates.v (); cursor.h; cursor.G ())
				{
					Yna.Fcq candidate = (Yna.Fcq) cursor.U;
					if (this.TryOffset (obstacles, candidate.X - centerX, candidate.Y - centerY, groupBounds, bestEffort))
					{
						return candidate;
					}
				}
				return null;
			}

			/// <summary>
			/// Walks one octant of a circle of this radius with an integer error term, testing the
			/// eight mirrored offsets at each step. For radius 1: (1,0) is tried in eight mirrored
			/// forms, then error 1 &gt;= 1 moves to i 0, j 1, and the loop ends. Some offsets
			/// repeat on the axes and diagonals.
			/// </summary>
			internal bool TryRing (Yna.OccupancyGrid obstacles, int x, int y, int radius, YnW groupBounds, bool bestEffort)
			{
				if (radius == 0)
				{
					return this.TryOffset (obstacles, x, y, groupBounds, bestEffort);
				}
				int i = radius;
				int j = 0;
				int threshold = radius * radius;
				int error = threshold;
				while (i >= j)
				{
					if (this.TryOffset (obstacles, x + i, y + j, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x + i, y - j, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x - i, y + j, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x - i, y - j, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x + j, y + i, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x + j, y - i, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x - j, y + i, groupBounds, bestEffort))
					{
						return true;
					}
					if (this.TryOffset (obstacles, x - j, y - i, groupBounds, bestEffort))
					{
						return true;
					}
					if (error >= threshold)
					{
						error += 2 - 2 * i + 2 * j;
						i--;
						j++;
					}
					else
					{
						error += 1 + 2 * j;
						j++;
					}
				}
				return false;
			}

			/// <summary>
			/// Offsets are relative to the grid's current left and top. A group test on the shifted
			/// center rejects first. Strict mode then defers to TryMove. Best-effort mode shifts
			/// the grid, counts shared cells, records the lowest count, and keeps the shift only
			/// when the count is 0.
			/// </summary>
			private bool TryOffset (Yna.OccupancyGrid obstacles, int dx, int dy, YnW groupBounds, bool bestEffort)
			{
				Yb center = new Yb (dx + this.left + this.width * 0.5, dy + this.top + this.height * 0.5);
				if (groupBounds != null && !groupBounds.a (center))
				{
					return false;
				}
				if (!bestEffort)
				{
					return this.TryMove (obstacles, dx, dy);
				}
				this.left += dx;
				this.top += dy;
				int overlap = this.CountOverlap (obstacles);
				if (overlap < this.bestOverlap)
				{
					this.bestOverlap = overlap;
					this.bestDx = dx;
					this.bestDy = dy;
				}
				if (overlap != 0)
				{
					this.left -= dx;
					this.top -= dy;
					return false;
				}
				this.offsetX += dx;
				this.offsetY += dy;
				return true;
			}

			/// <summary>
			/// Shifts the grid, keeps the shift and adds it to the offsets if it overlaps nothing,
			/// and otherwise shifts back.
			/// </summary>
			private bool TryMove (Yna.OccupancyGrid obstacles, int dx, int dy)
			{
				this.left += dx;
				this.top += dy;
				bool result;
				if (!this.Overlaps (obstacles))
				{
					this.offsetX += dx;
					this.offsetY += dy;
					result = true;
				}
				else
				{
					this.left -= dx;
					this.top -= dy;
					result = false;
				}
				return result;
			}

			/// <summary>
			/// Visits each cell in the window that both grids share and counts the cells set in
			/// both. IsSet returns false outside either grid, so partial overlaps are counted
			/// safely.
			/// </summary>
			private int CountOverlap (Yna.OccupancyGrid other)
			{
				int minX = YCa.U (this.left, other.left, 'Ͷ', 855);
				int maxX = Yjd.t (this.left + this.width, other.left + other.width, 342, 'Ś');
				int minY = YCa.U (this.top, other.top, 'Œ', 371);
				int maxY = Yjd.t (this.top + this.height, other.top + other.height, 1020, 'ϰ');
				int count = 0;
				for (int i = minX; i < maxX; i++)
				{
					for (int j = minY; j < maxY; j++)
					{
						if (this.IsSet (i, j) && other.IsSet (i, j))
						{
							count++;
						}
					}
				}
				return count;
			}

			/// <summary>
			/// Out-of-window coordinates read as empty rather than throwing, unlike Set.
			/// </summary>
			public bool IsSet (int x, int y)
			{
				if (x >= this.left && x < this.left + this.width && y >= this.top && y < this.top + this.height)
				{
					int i = (y - this.top) * this.width + x - this.left;
					return this.cells.Y (i);
				}
				return false;
			}

			/// <summary>
			/// Throws for any cell outside the window. CreateGrid sizes each grid to cover every
			/// endpoint it marks.
			/// </summary>
			public void Set (int x, int y, bool value)
			{
				if (x < this.left || x >= this.left + this.width || y < this.top || y >= this.top + this.height)
				{
					throw new IndexOutOfRangeException ();
				}
				int index = (y - this.top) * this.width + x - this.left;
				if (value)
				{
					this.cells.vj (index);
				}
				else
				{
					this.cells.H (index);
				}
			}

			/// <summary>
			/// Throws unless x2 lies strictly inside the window, so the far end can never fall on
			/// the last column.
			/// </summary>
			public void SetRange (int x1, int x2, int y, bool value)
			{
				if (x1 < this.left || x2 >= this.left + this.width || y < this.top || y >= this.top + this.height)
				{
					throw new IndexOutOfRangeException ();
				}
				int start = (y - this.top) * this.width + x1 - this.left;
				int end = (y - this.top) * this.width + x2 - this.left;
				if (value)
				{
					this.cells.H (start, end);
				}
				else
				{
					this.cells.t (start, end);
				}
			}

			/// <summary>
			/// Moves the window and adds the same amount to the offsets, so the component later
			/// moves by the same number of cells.
			/// </summary>
			public void Translate (int deltaX, int deltaY)
			{
				this.left += deltaX;
				this.top += deltaY;
				this.offsetX += deltaX;
				this.offsetY += deltaY;
			}

			/// <summary>
			/// Rejects disjoint windows at once. Otherwise it walks two cursors through the shared
			/// rectangle in row-major order, always moving the one that is behind to the other's
			/// position. It reports overlap when both land on the same cell.
			/// </summary>
			public bool Overlaps (Yna.OccupancyGrid other)
			{
				if (other.left >= this.left + this.width || other.top >= this.top + this.height || other.left + other.width <= this.left || other.top + other.height <= this.top)
				{
					return false;
				}
				int minX = YCa.U (this.left, other.left, '\u008A', 171);
				int maxX = Yjd.t (this.left + this.width, other.left + other.width, 114, '~');
				int minY = YCa.U (this.top, other.top, 'Ƣ', 387);
				int maxY = YCa.U (this.top + this.height, other.top + other.height, 'ĳ', 274);
				if (minX >= maxX || minY >= maxY)
				{
					return false;
				}
				int index = this.NextInRect (minX, minY, minX, minY, maxX, maxY);
				int otherIndex = other.NextInRect (minX, minY, minX, minY, maxX, maxY);
				while (index >= 0 && otherIndex >= 0)
				{
					int x = index % this.width + this.left;
					int otherX = otherIndex % other.width + other.left;
					int y = index / this.width + this.top;
					int otherY = otherIndex / other.width + other.top;
					if (y == otherY)
					{
						if (x == otherX)
						{
							return true;
						}
						if (x >= otherX)
						{
							otherIndex = other.NextInRect (x, y, minX, minY, maxX, maxY);
						}
						else
						{
							index = this.NextInRect (otherX, otherY, minX, minY, maxX, maxY);
						}
					}
					else if (y >= otherY)
					{
						otherIndex = other.NextInRect (x, y, minX, minY, maxX, maxY);
					}
					else
					{
						index = this.NextInRect (otherX, otherY, minX, minY, maxX, maxY);
					}
				}
				return false;
			}

			/// <summary>
			/// Starting from cell (x, y), returns the first index this grid's cells.vA walk yields
			/// inside the window, or -1 when the walk gives a negative value. An index outside the
			/// window jumps to the next row start when it is at or past minX, or to minX in the
			/// same row. For example, with width 10 and window columns 3 to 6, index 27 jumps to
			/// 30, and a walk landing on 31 then moves to 33.
			/// </summary>
			public int NextInRect (int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - this.left + (y - this.top) * this.width;
				minX -= this.left;
				maxX -= this.left;
				minY -= this.top;
				maxY -= this.top;
				bool inside = index >= 0
					&& index % this.width >= minX
					&& index % this.width < maxX
					&& index / this.width >= minY
					&& index / this.width < maxY;
				while (true)
				{
					if (!inside)
					{
						if (index % this.width >= minX)
						{
							index += this.width - index % this.width;
						}
						else
						{
							index += minX - index % this.width;
						}
					}
					index = this.cells.vA (index);
					if (index < 0)
					{
						return -1;
					}
					inside = index % this.width >= minX
						&& index % this.width < maxX
						&& index / this.width >= minY
						&& index / this.width < maxY;
					if (inside)
					{
						return index;
					}
				}
			}

			/// <summary>
			/// One character per cell, '#' where cells.Y is true and '.' otherwise. Rows are
			/// separated by newlines, and the text is prefixed with the window origin.
			/// </summary>
			public override string ToString ()
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder (this.width * this.height + this.height + 1);
				int num = 0;
				for (int i = 0; i < this.height; i++)
				{
					for (int j = 0; j < this.width; j++)
					{
						if (this.cells.Y (num))
						{
							Ef.kT.B<System.Text.StringBuilder> (stringBuilder, '#', 'Č', 'ą');
						}
						else
						{
							Ef.kT.B<System.Text.StringBuilder> (stringBuilder, '.', '\u0096', '\u009F');
						}
						num++;
					}
					Ef.kT.B<System.Text.StringBuilder> (stringBuilder, '\n', 'ŷ', 'ž');
				}

				return string.Concat(new object[] { "x: ", this.left, " y: ", this.top, "\n", stringBuilder.ToString() });
			}
		}
	}
}
