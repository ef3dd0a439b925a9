/*
 * Moves groups of graph nodes, together with their edges and edge labels, so that their rasterized
 * shapes do not collide with other groups, optionally snapping them onto guide lines, line
 * crossings and areas. The public entry points build one Component per group, mark some as fixed
 * obstacles, and for each movable one call PlaceAtLines or PlaceFree. Those methods choose a cell
 * size, rasterize every other component into an obstacle CollisionGrid and the moving one into its
 * own grid, then search rings of growing radius around the component's current cell for an offset
 * at which the two grids share no set cell. The offset found, counted in cells, is multiplied by
 * gridSize and applied through Component.Move, which rewrites node locations and edge paths in the
 * graph. The graph, start time, component list and gridSize live in fields for the length of one
 * call and are read by the nested classes through their placer reference.
 */
using System;
using System.Collections;
using System.Text;

namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Places graph components on a raster grid so that they do not overlap
	/// the other components, optionally near guide lines and inside areas.
	/// </summary>
	internal sealed partial class ComponentGridPlacer
	{
		/// <summary>
		/// Graph of the current placement call; Component and ComponentElement read and write node
		/// locations and edge paths through this field, so it must be set before any Component is
		/// built.
		/// </summary>
		private WO graph;
		private bool lenientArea;
		/// <summary>
		/// Created at the start of a placement call only when graph.lm(QX.N) is non-null; P() is
		/// called on it and the field is cleared when the call ends.
		/// </summary>
		private fZ auxiliary;
		private bool ignoreNodes;
		private bool ignoreEdges;
		/// <summary>
		/// Reading of We.s() taken when a placement call starts; HasTimeLeft measures the duration
		/// budget from it.
		/// </summary>
		private long startTime;
		private bool alignWithPlacedComponents;
		/// <summary>
		/// Cell size in layout units. PlaceAtLines and PlaceFree may replace it for one component
		/// when AdaptiveGridSize is set and put the old value back at the end of their search.
		/// </summary>
		private double gridSize = 10d;
		/// <summary>
		/// int.MaxValue means no limit: GetSearchRadius then keeps int.MaxValue unscaled and
		/// SelectLines keeps every line regardless of position.
		/// </summary>
		private int maximumSearchDistance = 2147483647;
		/// <summary>
		/// Distance between search rings in layout units; it is divided by gridSize and kept at one
		/// cell or more.
		/// </summary>
		private int searchStep = 10;
		/// <summary>
		/// Gap in layout units kept around the moving component: it pads its node boxes in
		/// CreateGrid and enlarges its extents in the adaptive cell-size formula.
		/// </summary>
		private int componentDistance = 15;
		/// <summary>
		/// Lines closer than this (converted to cells) to the component's center take part in the
		/// crossing search, and it also bounds how far a crossing may lie and still be preferred.
		/// </summary>
		private int lineSearchDistance = 200;
		private bool ignoreLabels = true;
		/// <summary>
		/// Compared against the difference of two We.s() readings in HasTimeLeft.
		/// </summary>
		private long maximumDuration = 1000L;
		private bool preciseAlignment = true;
		private bool adaptiveGridSize = true;
		/// <summary>
		/// When false, CreateGrid also fills the interior of the rasterized shapes through
		/// FillInterior, not just their outlines.
		/// </summary>
		private bool outlineOnly = true;

		/// <summary>
		/// Equals 46340, the largest side whose square still fits in an int; ComputeMinimumGridSize
		/// raises the cell size so that a grid's width times height, used as the bit count of its
		/// cells, stays in range.
		/// </summary>
		private static readonly int GridDimensionLimit = (int) Math.Floor(Math.Sqrt(2147483647d));

		public ComponentGridPlacer()
		{
		}

		public bool OutlineOnly
		{
			get { return outlineOnly; }
			set { outlineOnly = value; }
		}

		/// <summary>
		/// When true, PlaceAtLines and PlaceFree derive a per-component cell size from its bounds
		/// and also allow best-effort placement with overlaps on larger grids.
		/// </summary>
		public bool AdaptiveGridSize
		{
			get { return adaptiveGridSize; }
			set { adaptiveGridSize = value; }
		}

		public bool AlignWithPlacedComponents
		{
			get { return alignWithPlacedComponents; }
			set { alignWithPlacedComponents = value; }
		}

		public int LineSearchDistance
		{
			get { return lineSearchDistance; }
			set { lineSearchDistance = value; }
		}

		public bool PreciseAlignment
		{
			get { return preciseAlignment; }
			set { preciseAlignment = value; }
		}

		public bool IgnoreLabels
		{
			get { return ignoreLabels; }
			set { ignoreLabels = value; }
		}

		public long MaximumDuration
		{
			get { return maximumDuration; }
			set { maximumDuration = value; }
		}

		public bool IgnoreNodes
		{
			get { return ignoreNodes; }
			set { ignoreNodes = value; }
		}

		public bool IgnoreEdges
		{
			get { return ignoreEdges; }
			set { ignoreEdges = value; }
		}

		public int ComponentDistance
		{
			get { return componentDistance; }
			set { componentDistance = value; }
		}

		public int SearchStep
		{
			get { return searchStep; }
			set { searchStep = value; }
		}

		/// <summary>
		/// When true, area restrictions are relaxed: an empty area does not abort placement,
		/// overlaps are never accepted, and PlaceFree retries outside the area.
		/// </summary>
		public bool LenientArea
		{
			get { return lenientArea; }
			set { lenientArea = value; }
		}

		public int MaximumSearchDistance
		{
			get { return maximumSearchDistance; }
			set { maximumSearchDistance = value; }
		}

		public double GridSize
		{
			get { return gridSize; }
			set { gridSize = value; }
		}

		/// <summary>
		/// Turns the maximum search distance into a ring count in cells. With a distance of 200 and
		/// a cell size of 10 the radius is 20; an area narrows it further through area.E().
		/// </summary>
		private int GetSearchRadius(Gbk area)
		{
			int radius;
			if (maximumSearchDistance == int.MaxValue)
				radius = int.MaxValue;
			else
				radius = (int) Math.Floor(maximumSearchDistance / gridSize);
			if (area != null)
				radius = Math.Min(radius, area.E());
			return radius;
		}

		/// <summary>
		/// Treats each node group as one component and every other node as part of a single fixed
		/// component that serves only as an obstacle.
		/// </summary>
		public void PlaceNodeGroups(WO graph, WW[] nodeGroups, Wt areas, Wt lines)
		{
			// Map from node to component id; a node's id is the WW group object itself, so groups
			// are told apart by reference.
			WQ componentIds = graph.Uk();
			// Any node not found in a group gets this string as id, and PlaceComponents compares
			// ids against it to mark that component fixed.
			string fixedComponentId = "fixed component";
			for (int i = 0; i < nodeGroups.Length; i++)
			{
				WW group = nodeGroups[i];
				Wu groupNodes = group.s();
				while (groupNodes.e)
				{
					Wc node = groupNodes.h;
					componentIds.V(node, group);
					groupNodes.V();
				}
			}
			// Second pass fills in the fixed id for the ungrouped nodes, so PlaceComponents never
			// sees a node without an id from this path.
			Wu nodes = graph.Ug();
			while (nodes.e)
			{
				Wc node = nodes.h;
				if (componentIds.g(node) == null)
					componentIds.V(node, fixedComponentId);
				nodes.V();
			}
			// The map is handed to graph.Uj once placement is done.
			PlaceComponents(graph, componentIds, fixedComponentId, areas, lines);
			graph.Uj(componentIds);
		}

		/// <summary>
		/// Places every non-fixed component in the order its id is first met in the graph's node
		/// order. Earlier placed components become obstacles for later ones because
		/// CollectObstacles reads their current positions.
		/// </summary>
		public void PlaceComponents(WO graph, Gt componentIds, object fixedComponentId, Wt areas, Wt lines)
		{
			startTime = We.s();
			this.graph = graph;
			// The auxiliary object exists only for the duration of this call and is cleaned up at
			// the end.
			if (graph.lm(QX.N) != null)
				auxiliary = new fZ(graph);

			// ids keeps the first-seen order of component ids, which idToNodes alone does not
			// provide; that order decides which components are placed first.
			Gd ids = new Gd();
			uV idToNodes = new uV();
			Wu nodes = graph.Ug();
			while (nodes.e)
			{
				Wc node = nodes.h;
				object id = componentIds.g(node);
				// Every node must belong to a component, otherwise no grid could account for it
				// and the whole call fails.
				if (id == null)
					throw new Exception("found node without component id");
				if (!idToNodes.lO(id))
				{
					WW list = new WW();
					list.Add(node);
					idToNodes.S(id, list);
					ids.Add(id);
				}
				else
					((WW) idToNodes.lf(id)).Add(node);
				nodes.V();
			}

			// One Component per id; this shared list is what CollectObstacles and
			// ComputeMinimumGridSize iterate.
			cnt = new Gd();
			GA idCursor = ids.S();
			while (idCursor.e)
			{
				object id = idCursor.s;
				WW componentNodes = (WW) idToNodes.lf(id);
				// Fixed status is decided by object.Equals with the fixed id, so a null
				// fixedComponentId marks no component fixed.
				Component component = new Component(this, id, componentNodes, object.Equals(id, fixedComponentId), null);
				cnt.Add(component);
				idCursor.V();
			}

			// With nodes, edges and labels all ignored there is nothing to rasterize, so no
			// component is moved.
			if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
			{
				Gd placedCenters = new Gd();
				GA cursor = cnt.S();
				while (cursor.e)
				{
					Component component = (Component) cursor.s;
					// Once the time budget is used up, remaining components keep their current
					// positions.
					if (!component.IsFixed && HasTimeLeft())
					{
						// Lines and areas are looked up by component id; a missing entry means
						// free placement or no area.
						Gbd componentLines = lines == null ? null : (Gbd) lines.lf(component.Id);
						Gbk area = areas == null ? null : (Gbk) areas.lf(component.Id);
						if (componentLines == null)
							PlaceFree(component, area);
						else
						{
							Gn bounds = component.Bounds;
							// Adds guide lines through the centers of components already placed in
							// this call into componentLines itself, so the collection taken from
							// the lines map grows.
							if (alignWithPlacedComponents)
								AddCenterLines(bounds, componentLines, placedCenters);
							// A null candidate means no line position fit within the search, so
							// the component is placed freely instead.
							GridCandidate candidate = PlaceAtLines(component, area, componentLines, false);
							if (candidate == null)
								PlaceFree(component, area);
							else if (preciseAlignment)
								AlignToLines(component, candidate);
						}
						// Records the final center so that later components can align with it
						// through AddCenterLines.
						Gn placedBounds = component.Bounds;
						GQ placedCenter = new GQ(placedBounds.F + 0.5 * placedBounds.db, placedBounds.cz + 0.5 * placedBounds.dc);
						placedCenters.Add(placedCenter);
					}
					cursor.V();
				}
			}

			if (auxiliary != null)
			{
				auxiliary.P();
				auxiliary = null;
			}
		}

		/// <summary>
		/// Places one moving component built from movingNodes among one fixed component holding
		/// every graph node accepted by fixedNodes.z; nodes in neither set are not obstacles.
		/// </summary>
		public void PlaceIncrementally(WO graph, Gt fixedNodes, Gt edgeFilter, WW movingNodes, Gbk area, Gbd lines, bool preferredLinesOnly)
		{
			startTime = We.s();
			this.graph = graph;
			if (graph.lm(QX.N) != null)
				auxiliary = new fZ(graph);

			cnt = new Gd();
			// The moving component's id is the node list itself; edgeFilter restricts which edges
			// join both components.
			cnt.Add(new Component(this, movingNodes, movingNodes, false, edgeFilter));
			WW fixedList = new WW();
			Wu nodes = graph.Ug();
			while (nodes.e)
			{
				Wc node = nodes.h;
				if (fixedNodes.z(node))
					fixedList.Add(node);
				nodes.V();
			}
			// The fixed component is added after the moving one, so the loop below reaches the
			// moving one first and the fixed one only to skip it.
			cnt.Add(new Component(this, fixedList, fixedList, true, edgeFilter));

			if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
			{
				GA cursor = cnt.S();
				while (cursor.e)
				{
					Component component = (Component) cursor.s;
					if (!component.IsFixed && HasTimeLeft())
					{
						// An absent or empty line collection goes straight to free placement.
						if (lines == null || lines.M)
							PlaceFree(component, area);
						else
						{
							GridCandidate candidate = PlaceAtLines(component, area, lines, preferredLinesOnly);
							if (candidate == null)
								PlaceFree(component, area);
							else if (preciseAlignment)
								AlignToLines(component, candidate);
						}
						// With precise alignment a final nudge pulls the component back inside the
						// area, since alignment to lines may have pushed it out.
						if (preciseAlignment && !lenientArea)
							MoveIntoArea(component, area);
					}
					cursor.V();
				}
			}

			if (auxiliary != null)
			{
				auxiliary.P();
				auxiliary = null;
			}
		}

		/// <summary>
		/// For each earlier center closer than 500 to the bounds, adds one horizontal and one
		/// vertical guide segment of length 10000 through it.
		/// </summary>
		private void AddCenterLines(Gn bounds, Gbd lines, Gd centers)
		{
			GA cursor = centers.S();
			while (cursor.e)
			{
				GQ center = (GQ) cursor.s;
				double distance = DistanceToRectangle(bounds, center);
				if (distance < 500d)
				{
					// The priority is the truncated distance, so a center at distance 37.8 yields
					// priority 37 and nearer centers give lower, earlier-ordered priorities.
					lines.Add(new PrioritizedSegment(new GQ(center.bo - 5000d, center.Y), new GQ(center.bo + 5000d, center.Y), (int) distance));
					lines.Add(new PrioritizedSegment(new GQ(center.bo, center.Y - 5000d), new GQ(center.bo, center.Y + 5000d), (int) distance));
				}
				cursor.V();
			}
		}

		/// <summary>
		/// Sorts in place with PriorityComparer: more lines first, then lower priority.
		/// </summary>
		internal void SortCandidates(Gd candidates)
		{
			candidates.e(new PriorityComparer());
		}

		/// <summary>
		/// Returns 0 when the rectangle contains the point, otherwise the smallest of the distances
		/// to its four sides computed by DistanceToSegment.
		/// </summary>
		internal static double DistanceToRectangle(Gn rectangle, GQ point)
		{
			if (rectangle.N(point.bo, point.Y))
				return 0d;
			GQ topLeft = new GQ(rectangle.a_, rectangle.x);
			GQ bottomLeft = new GQ(topLeft.bo, topLeft.Y + rectangle.l);
			GQ bottomRight = new GQ(bottomLeft.bo + ((Gj) rectangle).B, bottomLeft.Y);
			GQ topRight = new GQ(bottomRight.bo, topLeft.Y);
			double distance = double.MaxValue;
			GP left = new GP(topLeft, bottomLeft);
			distance = Math.Min(distance, DistanceToSegment(left, point));
			GP right = new GP(topRight, bottomRight);
			distance = Math.Min(distance, DistanceToSegment(right, point));
			GP top = new GP(topLeft, topRight);
			distance = Math.Min(distance, DistanceToSegment(top, point));
			GP bottom = new GP(bottomLeft, bottomRight);
			distance = Math.Min(distance, DistanceToSegment(bottom, point));
			return distance;
		}

		/// <summary>
		/// Shifts the component so its center lies exactly on each line of the candidate, using
		/// each line's Original segment from before grid snapping. A candidate on a crossing holds
		/// two lines and is moved on both axes.
		/// </summary>
		private void AlignToLines(Component component, GridCandidate candidate)
		{
			Gn bounds = component.Bounds;
			GQ center = new GQ(bounds.F + 0.5 * bounds.db, bounds.cz + 0.5 * bounds.dc);
			if (!candidate.n.M)
			{
				GA cursor = candidate.n.S();
				while (cursor.e)
				{
					PrioritizedSegment segment = (PrioritizedSegment) cursor.s;
					GP line = segment.Original;
					// Equal coordinates at both ends select which axis to shift along; only that
					// axis of the center is adjusted.
					if (line.T.t == line.E.t)
						component.Move(line.T.t - center.t, 0d);
					else
						component.Move(0d, line.T.x - center.x);
					cursor.V();
				}
			}
		}

		/// <summary>
		/// Nothing happens without an area, without area bounds, when area.cok is set, or when the
		/// area already contains the bounds.
		/// </summary>
		private void MoveIntoArea(Component component, Gbk area)
		{
			if (area == null || area.coi == null || area.cok)
				return;
			Gn areaBounds = area.coi;
			GQ areaCenter = new GQ(areaBounds.F + 0.5 * areaBounds.db, areaBounds.cz + 0.5 * areaBounds.dc);
			Gn bounds = component.Bounds;
			GQ center = new GQ(bounds.F + 0.5 * bounds.db, bounds.cz + 0.5 * bounds.dc);
			if (areaBounds.a(bounds))
				return;

			// Each axis is handled on its own: a component wider than the area is centered on it,
			// otherwise the side sticking out is pushed back. With an area spanning 0 to 100 and a
			// component spanning 90 to 110, the last branch moves it by -10.
			if (((Gj) areaBounds).B < ((Gj) bounds).B)
				component.Move(areaCenter.bo - center.bo, 0d);
			else if (areaBounds.F > bounds.F)
				component.Move(areaBounds.F - bounds.F, 0d);
			else if (areaBounds.F + areaBounds.db < bounds.F + bounds.db)
				component.Move(areaBounds.F + areaBounds.db - bounds.F - bounds.db, 0d);

			// Same rule on the second axis, using the other extent of the bounds.
			if (areaBounds.l < bounds.l)
				component.Move(0d, areaCenter.Y - center.Y);
			else if (areaBounds.cz > bounds.cz)
				component.Move(0d, areaBounds.cz - bounds.cz);
			else if (areaBounds.cz + areaBounds.dc < bounds.cz + bounds.dc)
				component.Move(0d, areaBounds.cz + areaBounds.dc - bounds.cz - bounds.dc);
		}

		/// <summary>
		/// Point-to-segment distance. Translated so the segment starts at the origin, a point that
		/// projects before the start keeps its full distance to the start; otherwise it is measured
		/// from the end, and if it projects between the ends the squared projection is subtracted.
		/// Segment (0,0)-(10,0) and point (5,3) give dot 50, then 50 again, projection 2500/100 =
		/// 25, squared 25+9-25 = 9, result 3.
		/// </summary>
		internal static double DistanceToSegment(GP segment, GQ point)
		{
			double x1 = segment.T.bo;
			double x2 = segment.E.bo;
			double y1 = segment.T.Y;
			double y2 = segment.E.Y;
			double px = point.t;
			double py = point.x;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projection = 0d;
			double dot = px * x2 + py * y2;
			if (dot > 0d)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0d)
					projection = 0d;
				else
					projection = dot * dot / (x2 * x2 + y2 * y2);
			}
			double squared = px * px + py * py - projection;
			// Rounding can make the difference slightly negative, which would give NaN from
			// Math.Sqrt.
			if (squared < 0d)
				return 0d;
			return Math.Sqrt(squared);
		}

		/// <summary>
		/// Checked before each component and in every search ring, so a long search stops at the
		/// first ring after the budget is spent.
		/// </summary>
		internal bool HasTimeLeft()
		{
			return We.s() - startTime < maximumDuration;
		}

		/// <summary>
		/// Computes the smallest cell size at which a grid covering all other components plus this
		/// component's size stays near GridDimensionLimit cells per side. A 92680 by 46340 extent
		/// gives ratio 2 and 5*2 + 92680/46340 = 12.
		/// </summary>
		private int ComputeMinimumGridSize(Component component)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			GA cursor = cnt.S();
			while (cursor.e)
			{
				Component other = (Component) cursor.s;
				if (other != component)
				{
					Gn bounds = other.Bounds;
					minX = Math.Min(minX, bounds.F);
					minY = Math.Min(minY, bounds.cz);
					maxX = Math.Max(maxX, bounds.F + bounds.db);
					maxY = Math.Max(maxY, bounds.cz + bounds.dc);
				}
				cursor.V();
			}
			Gn own = component.Bounds;
			double width = maxX - minX + own.db;
			double height = maxY - minY + own.dc;
			double ratio = Math.Max(width / GridDimensionLimit, height / GridDimensionLimit);
			return (int) Math.Floor(Math.Max(5d * ratio + width / GridDimensionLimit, 5d * ratio + height / GridDimensionLimit));
		}

		/// <summary>
		/// Tries to put the component's center on a guide line or line crossing. Returns the chosen
		/// candidate after moving the component to it, or null, in which case the caller falls back
		/// to PlaceFree.
		/// </summary>
		private GridCandidate PlaceAtLines(Component component, Gbk area, Gbd lines, bool preferredLinesOnly)
		{
			Gn bounds = component.Bounds;
			double oldGridSize = gridSize;
			if (adaptiveGridSize)
				gridSize = (int) RG.V(Math.Sqrt((bounds.l + 2 * componentDistance) * (((Gj) bounds).B + 2 * componentDistance) / 150d), 146, 164);
			// The minimum from ComputeMinimumGridSize wins over a smaller adaptive or configured
			// size.
			gridSize = Math.Max(gridSize, ComputeMinimumGridSize(component));
			if (area != null)
			{
				// area.t receives the bounds and cell size before the area is queried; with a
				// strict area for which area.B() holds, no placement is tried.
				area.t(bounds, gridSize);
				if (!lenientArea && !area.cok && area.B())
					return null;
			}

			GQ center = new GQ(bounds.F + 0.5 * bounds.db, bounds.cz + 0.5 * bounds.dc);
			// Obstacles are gathered without an area filter here, unlike PlaceFree.
			Gd obstacles = CollectObstacles(null, component);
			CollisionGrid obstacleGrid = CreateGrid(obstacles, 0d);
			Gd elements = CollectElements(component);
			double distance = componentDistance;
			double margin;
			// With precise alignment against lines the component is padded by one extra cell
			// beyond componentDistance, since AlignToLines shifts it again after the grid search.
			if (lines.M || !preciseAlignment)
				margin = 0d;
			else
				margin = gridSize;
			// The obstacle grid is unpadded, so the required gap comes only from the padding of
			// the moving component's node boxes.
			CollisionGrid componentGrid = CreateGrid(elements, distance + margin);
			// Cell of the component center: a center at 125 with cell size 10 lies in cell 12, and
			// at -5 in cell -1, because Math.Floor rounds down.
			int x = (int) Math.Floor(center.bo / gridSize);
			int y = (int) Math.Floor(center.Y / gridSize);
			// At least one cell, so the ring loop always advances.
			int step = (int) Math.Max(1d, RG.V(searchStep / gridSize, 625, 583));
			int radius = GetSearchRadius(area);
			// Entry 0 holds the lines within the search radius, entry 1 those within
			// lineSearchDistance, which alone are intersected.
			Gd[] selectedLines = SelectLines(radius, lines, x, y);
			Gd intersections = FindIntersections(selectedLines[1]);

			// Overlaps are accepted only for a non-lenient search: on small grids under 150 cells
			// always, on larger ones only when the cell size is adaptive.
			bool allowOverlaps;
			if (lenientArea || (area != null && area.cok))
				allowOverlaps = false;
			else if (componentGrid.width * componentGrid.height < 150)
				allowOverlaps = true;
			else
				allowOverlaps = adaptiveGridSize;

			// The component grid is moved in cells by the search; its accumulated offset becomes
			// the shift in layout units.
			GridCandidate candidate = componentGrid.FindPositionNearLines(obstacleGrid, x, y, step, radius, allowOverlaps, area, selectedLines[0], intersections, preferredLinesOnly);
			// Applied only on success, since a failed search can still leave an offset in the
			// grid.
			if (candidate != null)
				component.Move(componentGrid.GetOffsetX() * gridSize, componentGrid.GetOffsetY() * gridSize);
			if (adaptiveGridSize)
				gridSize = oldGridSize;
			return candidate;
		}

		/// <summary>
		/// Converts lines to grid cells and splits them into two lists by nearness to cell (x, y).
		/// A line is kept when its cell-space box overlaps the square of the given half-size around
		/// (x, y).
		/// </summary>
		private Gd[] SelectLines(int radius, Gbd lines, int x, int y)
		{
			Gd[] result = new Gd[2];
			result[0] = new Gd();
			result[1] = new Gd();
			int horizontalCount = 0;
			int verticalCount = 0;
			WA cursor = ((WP) lines).l();
			while (cursor.d)
			{
				GP line = (GP) cursor.m();
				bool accepted;
				// Lines must be axis-aligned; a segment with distinct ends on both axes aborts the
				// whole placement.
				if (line.T.t != line.E.t)
				{
					if (line.T.x != line.E.x)
						throw new Exception("found non horizontal/vertical line segment!");
					horizontalCount++;
					// The counter is tested after incrementing, so at most 99 horizontal and 99
					// vertical lines are used and later ones are skipped.
					accepted = horizontalCount < 100;
				}
				else
				{
					verticalCount++;
					accepted = verticalCount < 100;
				}
				if (!accepted)
					continue;

				PrioritizedSegment segment = ToGrid(line, gridSize);
				double minX = Math.Min(segment.T.bo, segment.E.bo);
				double maxX = Math.Max(segment.T.bo, segment.E.bo);
				double minY = Math.Min(segment.T.Y, segment.E.Y);
				double maxY = Math.Max(segment.T.Y, segment.E.Y);
				// An unlimited radius bypasses the box test, which would otherwise overflow in x +
				// radius.
				if (radius >= int.MaxValue)
					result[0].Add(segment);
				else
				{
					bool outside = x - radius > maxX || x + radius < minX || y - radius > maxY || y + radius < minY;
					if (!outside)
						result[0].Add(segment);
				}

				// With lineSearchDistance 200 and cell size 10, lines within 20 cells of (x, y)
				// are collected for crossings.
				double nearDistance = Math.Floor(lineSearchDistance / gridSize);
				bool far = x - nearDistance > maxX || x + nearDistance < minX || y - nearDistance > maxY || y + nearDistance < minY;
				if (!far)
					result[1].Add(segment);
			}
			return result;
		}

		/// <summary>
		/// collector.H is given pairs of segments through GX.F and keeps, as two-line candidates,
		/// those whose GP.s result is non-null.
		/// </summary>
		private Gd FindIntersections(Gd lines)
		{
			IntersectionCollector collector = new IntersectionCollector();
			GX.F(lines, collector);
			return collector.Candidates;
		}

		/// <summary>
		/// Searches outward from the component's current cell for an offset free of collisions,
		/// optionally restricted to an area, and moves the component there. Returns whether it
		/// moved; false also when the start position fits as it is.
		/// </summary>
		private bool PlaceFree(Component component, Gbk area)
		{
			double oldGridSize = gridSize;
			Gn bounds = component.Bounds;
			if (adaptiveGridSize)
				gridSize = (int) RG.V(Math.Sqrt((bounds.l + 2 * componentDistance) * (((Gj) bounds).B + 2 * componentDistance) / 150d), 107, 93);
			gridSize = Math.Max(gridSize, (double) ComputeMinimumGridSize(component));
			if (area != null)
			{
				area.t(bounds, gridSize);
				if (!lenientArea && !area.cok && area.B())
					return false;
			}

			GQ center = new GQ(bounds.F + 0.5 * bounds.db, bounds.cz + 0.5 * bounds.dc);
			// Obstacles are limited to elements meeting the area bounds, since positions outside
			// the area are rejected anyway.
			Gd obstacles = CollectObstacles(area, component);
			CollisionGrid obstacleGrid = CreateGrid(obstacles, 0d);
			Gd elements = CollectElements(component);
			// Padding is componentDistance only, as no line alignment follows free placement.
			CollisionGrid componentGrid = CreateGrid(elements, componentDistance);
			int x = (int) Math.Floor(center.bo / gridSize);
			int y = (int) Math.Floor(center.Y / gridSize);
			int step = (int) Math.Max(1d, RG.V(searchStep / gridSize, 519, 561));
			int radius = GetSearchRadius(area);

			bool allowOverlaps;
			if (lenientArea || (area != null && area.cok))
				allowOverlaps = false;
			else if (componentGrid.width * componentGrid.height < 150)
				allowOverlaps = true;
			else
				allowOverlaps = adaptiveGridSize;

			// Ring search around the current center; see FindFreePosition for the return value at
			// ring 0.
			bool placed = componentGrid.FindFreePosition(obstacleGrid, x, y, step, radius, area, allowOverlaps);
			if (placed)
				component.Move(componentGrid.GetOffsetX() * gridSize, componentGrid.GetOffsetY() * gridSize);
			else if (area != null && (lenientArea || area.cok))
			{
				// Lenient or cok areas get a second search with unlimited radius, all obstacles
				// and no overlaps, continuing from wherever the first search left the component
				// grid.
				radius = GetSearchRadius((Gbk) null);
				obstacles = CollectObstacles(null, component);
				obstacleGrid = CreateGrid(obstacles, 0d);
				// The retry is bracketed by area.a(false) and area.a(true), so the area is back to
				// its earlier setting once it ends.
				area.a(false);
				placed = componentGrid.FindFreePosition(obstacleGrid, x, y, step, radius, area, false);
				area.a(true);
				if (placed)
					component.Move(componentGrid.GetOffsetX() * gridSize, componentGrid.GetOffsetY() * gridSize);
			}

			// Restores the configured cell size so the next component starts from it.
			if (adaptiveGridSize)
				gridSize = oldGridSize;
			return placed;
		}

		/// <summary>
		/// Snaps both endpoints to cell indices by flooring each coordinate: (25,37)-(95,37) with
		/// cell size 10 becomes (2,3)-(9,3). Plain segments get priority 100, and the input line is
		/// kept as Original.
		/// </summary>
		internal static PrioritizedSegment ToGrid(GP line, double gridSize)
		{
			int priority;
			if (line is PrioritizedSegment)
				priority = ((PrioritizedSegment) line).Priority;
			else
				priority = 100;
			GQ source = line.T;
			GQ target = line.E;
			GQ gridSource = new GQ((double) (int) Math.Floor(source.bo / gridSize), (double) (int) Math.Floor(source.Y / gridSize));
			GQ gridTarget = new GQ((double) (int) Math.Floor(target.bo / gridSize), (double) (int) Math.Floor(target.Y / gridSize));
			return new PrioritizedSegment(gridSource, gridTarget, priority, line);
		}

		/// <summary>
		/// Gathers the elements of every component other than the given one that pass the ignore
		/// flags and, when an area has bounds, meet those bounds according to element.JY.
		/// </summary>
		private Gd CollectObstacles(Gbk area, Component component)
		{
			Gd result = new Gd();
			Gn areaBounds = area == null ? null : area.coi;
			GA cursor = cnt.S();
			while (cursor.e)
			{
				Component other = (Component) cursor.s;
				if (other != component)
				{
					GA elements = other.Elements.S();
					while (elements.e)
					{
						ComponentElement element = (ComponentElement) elements.s;
						// Kind 0 is a node, 1 an edge, 2 and 3 labels; each kind counts only while
						// its ignore flag is off.
						bool considered = (!IgnoreLabels && element.IsLabel)
							|| (!IgnoreEdges && element.kind == 1)
							|| (!IgnoreNodes && element.kind == 0);
						if (considered && (areaBounds == null || element.JY(areaBounds)))
							result.Add(element);
						elements.V();
					}
				}
				cursor.V();
			}
			return result;
		}

		/// <summary>
		/// Same filtering as CollectObstacles, applied to the component's own elements with no area
		/// test.
		/// </summary>
		private Gd CollectElements(Component component)
		{
			Gd result = new Gd();
			GA elements = component.Elements.S();
			while (elements.e)
			{
				ComponentElement element = (ComponentElement) elements.s;
				bool considered = (!IgnoreLabels && element.IsLabel)
					|| (!IgnoreEdges && element.kind == 1)
					|| (!IgnoreNodes && element.kind == 0);
				if (considered)
					result.Add(element);
				elements.V();
			}
			return result;
		}

		/// <summary>
		/// Builds a grid in two passes: first the cell-space extent of all elements, then the grid
		/// is allocated and filled. Edges are rasterized segment by segment; nodes are filled as
		/// their box enlarged by margin on each side, labels and margin-free nodes as their plain
		/// box.
		/// </summary>
		private CollisionGrid CreateGrid(Gd elements, double margin)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			Gb.jH rectangle = new Gb.jH();
			GA cursor = elements.S();
			while (cursor.e)
			{
				ComponentElement element = (ComponentElement) cursor.s;
				// Edge extents come from the path's segment endpoints, not from a bounding box.
				if (element.kind == 1)
				{
					Ws path = graph.L((GZ) element.item);
					Gi segments = path.kk();
					while (segments.e)
					{
						GP segment = segments.V;
						minX = Math.Min(minX, (int) Math.Floor(segment.T.bo / gridSize));
						maxX = Math.Max(maxX, (int) Math.Floor(segment.T.bo / gridSize));
						minY = Math.Min(minY, (int) Math.Floor(segment.T.Y / gridSize));
						maxY = Math.Max(maxY, (int) Math.Floor(segment.T.Y / gridSize));
						minX = Math.Min(minX, (int) Math.Floor(segment.E.bo / gridSize));
						maxX = Math.Max(maxX, (int) Math.Floor(segment.E.bo / gridSize));
						minY = Math.Min(minY, (int) Math.Floor(segment.E.Y / gridSize));
						maxY = Math.Max(maxY, (int) Math.Floor(segment.E.Y / gridSize));
						((GA) segments).V();
					}
				}
				else if (margin > 0d && element.kind == 0)
				{
					// Padding applies only to nodes; edges and labels are never widened.
					Gn box = element.BoundingBox;
					rectangle.C(box.a_ - margin, box.x - margin, ((Gj) box).B + 2d * margin, box.l + 2d * margin);
					minX = Math.Min((int) Math.Floor(rectangle.co / gridSize), minX);
					minY = Math.Min((int) Math.Floor(rectangle.cp / gridSize), minY);
					maxX = Math.Max((int) Math.Floor((rectangle.co + rectangle.x) / gridSize), maxX);
					maxY = Math.Max((int) Math.Floor((rectangle.cp + rectangle.cq) / gridSize), maxY);
				}
				else
				{
					Gn box = element.BoundingBox;
					rectangle.C(box.a_, box.x, ((Gj) box).B, box.l);
					minX = Math.Min((int) Math.Floor(rectangle.co / gridSize), minX);
					minY = Math.Min((int) Math.Floor(rectangle.cp / gridSize), minY);
					maxX = Math.Max((int) Math.Floor((rectangle.co + rectangle.x) / gridSize), maxX);
					maxY = Math.Max((int) Math.Floor((rectangle.cp + rectangle.cq) / gridSize), maxY);
				}
				cursor.V();
			}

			// Two spare cells on each side keep the filled rectangles, whose exclusive end is one
			// past the last cell, inside the grid, since SetCell and SetRow throw outside it.
			// Cells 3 to 7 give a grid from 1 spanning 8 cells.
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			CollisionGrid grid = new CollisionGrid(this, minX, minY, maxX - minX, maxY - minY);

			// Second pass over the same elements rasterizes them into the grid allocated just
			// above.
			GA fillCursor = elements.S();
			while (fillCursor.e)
			{
				ComponentElement element = (ComponentElement) fillCursor.s;
				if (element.kind == 1)
				{
					Ws path = graph.L((GZ) element.item);
					Gi segments = path.kk();
					while (segments.e)
					{
						GP segment = segments.V;
						RasterizeSegment(grid, segment.T.bo, segment.T.Y, segment.E.bo, segment.E.Y, gridSize);
						((GA) segments).V();
					}
				}
				else if (margin > 0d && element.kind == 0)
				{
					Gn box = element.BoundingBox;
					rectangle.C(box.a_ - margin, box.x - margin, ((Gj) box).B + 2d * margin, box.l + 2d * margin);
					grid.FillRectangle((int) Math.Floor(rectangle.co / gridSize), (int) Math.Floor(rectangle.cp / gridSize), 1 + (int) Math.Floor((rectangle.co + rectangle.x) / gridSize), 1 + (int) Math.Floor((rectangle.cp + rectangle.cq) / gridSize));
				}
				else
				{
					Gn box = element.BoundingBox;
					rectangle.C(box.a_, box.x, ((Gj) box).B, box.l);
					grid.FillRectangle((int) Math.Floor(rectangle.co / gridSize), (int) Math.Floor(rectangle.cp / gridSize), 1 + (int) Math.Floor((rectangle.co + rectangle.x) / gridSize), 1 + (int) Math.Floor((rectangle.cp + rectangle.cq) / gridSize));
				}
				fillCursor.V();
			}

			// Interior filling makes enclosed space count as occupied, so no component can be
			// placed inside another.
			if (!outlineOnly)
				grid.FillInterior();
			return grid;
		}

		/// <summary>
		/// Marks the cells a segment passes through. Nearly axis-parallel segments fill a one-cell
		/// strip; otherwise the segment is walked one cell at a time along its longer axis, marking
		/// the cell at each step and the next one when the shorter coordinate crosses into another
		/// cell. From (5,5) to (35,15) with cell size 10 it marks (0,0), (1,0), (1,1), (2,1) and
		/// (3,1).
		/// </summary>
		internal static void RasterizeSegment(CollisionGrid grid, double x1, double y1, double x2, double y2, double cellSize)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			// The tolerance shrinks by a factor of ten for each decimal digit of 1 +
			// We.k(cellSize) and is capped at 1e-05 either way.
			double epsilonX = 0.1;
			if (cellSize > 1d)
			{
				int digits = 1 + (int) We.k(cellSize);
				while (digits > 0)
				{
					epsilonX /= 10d;
					digits /= 10;
				}
			}
			epsilonX = Math.Min(epsilonX, 1e-05);
			double epsilonY = 0.1;
			if (cellSize > 1d)
			{
				int digits = 1 + (int) We.k(cellSize);
				while (digits > 0)
				{
					epsilonY /= 10d;
					digits /= 10;
				}
			}
			epsilonY = Math.Min(epsilonY, 1e-05);

			int column1 = (int) Math.Floor(x1 / cellSize);
			int row1 = (int) Math.Floor(y1 / cellSize);
			int column2 = (int) Math.Floor(x2 / cellSize);
			int row2 = (int) Math.Floor(y2 / cellSize);
			int columns = column2 - column1;
			int rows = row2 - row1;

			// Both endpoints in one column, or a negligible horizontal change, fill a single
			// column between the two rows.
			if (columns == 0 || Math.Abs(dx) < epsilonX)
			{
				grid.FillRectangle(column1, Math.Min(row1, row2), column1 + 1, Math.Max(row1, row2) + 1);
				return;
			}
			// Same shortcut for a single row.
			if (rows == 0 || Math.Abs(dy) < epsilonY)
			{
				grid.FillRectangle(Math.Min(column1, column2), row1, Math.Max(column1, column2) + 1, row1 + 1);
				return;
			}

			// Stepping along the axis with the larger change keeps the walk from skipping cells on
			// the other axis.
			if (Math.Abs(dx) > Math.Abs(dy))
			{
				if (column1 <= column2)
				{
					double slope = dy / dx;
					double currentY = y1;
					// Second coordinate at the first cell boundary after the start; each later
					// boundary adds one cell times the slope.
					double nextY = ((Math.Floor(x1 / cellSize) + 1d) * cellSize - x1) * slope + y1;
					double stepY = cellSize * slope;
					for (int column = column1; column < column2; column++)
					{
						int row = (int) Math.Floor(currentY / cellSize);
						int nextRow = (int) Math.Floor(nextY / cellSize);
						grid.SetCell(column, row, true);
						if (row != nextRow)
							grid.SetCell(column, nextRow, true);
						currentY = nextY;
						nextY += stepY;
					}
					// The loop stops before the last column, so the end cell and the row the walk
					// arrived at are set here.
					int lastRow = (int) Math.Floor(currentY / cellSize);
					grid.SetCell(column2, lastRow, true);
					if (lastRow != row2)
						grid.SetCell(column2, row2, true);
				}
				else
				{
					// Endpoints reversed: the walk runs from the second point so the column index
					// always increases.
					double slope = dy / dx;
					double currentY = y2;
					double nextY = ((Math.Floor(x2 / cellSize) + 1d) * cellSize - x2) * slope + y2;
					double stepY = cellSize * slope;
					for (int column = column2; column < column1; column++)
					{
						int row = (int) Math.Floor(currentY / cellSize);
						int nextRow = (int) Math.Floor(nextY / cellSize);
						grid.SetCell(column, row, true);
						if (row != nextRow)
							grid.SetCell(column, nextRow, true);
						currentY = nextY;
						nextY += stepY;
					}
					int lastRow = (int) Math.Floor(currentY / cellSize);
					grid.SetCell(column1, lastRow, true);
					if (lastRow != row1)
						grid.SetCell(column1, row1, true);
				}
			}
			else if (row1 <= row2)
			{
				// Mostly vertical segments use the same walk with the axes swapped.
				double slope = dx / dy;
				double currentX = x1;
				double nextX = ((Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
				double stepX = cellSize * slope;
				for (int row = row1; row < row2; row++)
				{
					int column = (int) Math.Floor(currentX / cellSize);
					int nextColumn = (int) Math.Floor(nextX / cellSize);
					grid.SetCell(column, row, true);
					if (column != nextColumn)
						grid.SetCell(nextColumn, row, true);
					currentX = nextX;
					nextX += stepX;
				}
				int lastColumn = (int) Math.Floor(currentX / cellSize);
				grid.SetCell(lastColumn, row2, true);
				if (lastColumn != column2)
					grid.SetCell(column2, row2, true);
			}
			else
			{
				double slope = dx / dy;
				double currentX = x2;
				double nextX = ((Math.Floor(y2 / cellSize) + 1d) * cellSize - y2) * slope + x2;
				double stepX = cellSize * slope;
				for (int row = row2; row < row1; row++)
				{
					int column = (int) Math.Floor(currentX / cellSize);
					int nextColumn = (int) Math.Floor(nextX / cellSize);
					grid.SetCell(column, row, true);
					if (column != nextColumn)
						grid.SetCell(nextColumn, row, true);
					currentX = nextX;
					nextX += stepX;
				}
				int lastColumn = (int) Math.Floor(currentX / cellSize);
				grid.SetCell(lastColumn, row1, true);
				if (lastColumn != column1)
					grid.SetCell(column1, row1, true);
			}
		}

		/// <summary>
		/// Orders candidates by their number of lines (descending), then by priority.
		/// </summary>
		private sealed class PriorityComparer : IComparer
		{
			public PriorityComparer()
			{
			}

			public int Compare(object o1, object o2)
			{
				// Arguments are passed o2 first, which reverses the order so candidates with more
				// lines come first; priority then sorts ascending.
				int result = GR.F(((GridCandidate) o2).n.w, ((GridCandidate) o1).n.w);
				if (result != 0)
					return result;
				return GR.F(((GridCandidate) o1).Priority, ((GridCandidate) o2).Priority);
			}
		}

		/// <summary>
		/// A grid position lying on one or two lines.
		/// </summary>
		internal sealed partial class GridCandidate
		{
			internal readonly int X;
			internal readonly int Y;
			internal readonly int Priority;

			/// <summary>
			/// Point coordinates are cast to int, which truncates toward zero; the line list n
			/// starts empty and the public constructors add one or two lines.
			/// </summary>
			private GridCandidate(GQ point, int priority)
			{
				X = (int) point.bo;
				this.Y = (int) point.Y;
				Priority = priority;
				n = new Gd();
			}

			internal GridCandidate(GQ point, int priority, PrioritizedSegment line) : this(point, priority)
			{
				n.Add(line);
			}

			internal GridCandidate(GQ point, int priority, PrioritizedSegment line1, PrioritizedSegment line2) : this(point, priority)
			{
				n.Add(line1);
				n.Add(line2);
			}
		}

		/// <summary>
		/// A line segment with a priority and the segment it was derived from.
		/// </summary>
		internal sealed class PrioritizedSegment : GP
		{
			/// <summary>
			/// Lower values are preferred by every comparer here.
			/// </summary>
			private readonly int priority;
			/// <summary>
			/// The segment before snapping to the grid; null for segments built without one, as in
			/// AddCenterLines.
			/// </summary>
			private readonly GP original;

			internal PrioritizedSegment(GQ source, GQ target, int priority) : base(source, target)
			{
				original = null;
				this.priority = priority;
			}

			internal PrioritizedSegment(GQ source, GQ target, int priority, GP original) : base(source, target)
			{
				this.priority = priority;
				this.original = original;
			}

			/// <summary>
			/// Horizontal means both endpoints share the same Y.
			/// </summary>
			public override bool IsHorizontal
			{
				get
				{
					return T.Y == E.Y;
				}
			}

			public int Priority
			{
				get
				{
					return priority;
				}
			}

			public GP Original
			{
				get
				{
					return original;
				}
			}

			public override string ToString()
			{
				return string.Concat(new object[] { T, " ", E, " priority: ", priority });
			}

			/// <summary>
			/// Equality uses priority and both endpoints but ignores Original, so snapped copies of
			/// different lines can be equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				if ((object) this == obj)
					return true;
				if (obj == null || GetType() != obj.GetType())
					return false;
				PrioritizedSegment other = (PrioritizedSegment) obj;
				if (priority != other.priority)
					return false;
				if (!object.Equals(T, other.T))
					return false;
				return object.Equals(E, other.E);
			}

			/// <summary>
			/// Combines the same three values Equals compares, so equal segments hash alike.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = priority;
				hash = 31 * hash + T.GetHashCode();
				hash = 31 * hash + E.GetHashCode();
				return hash;
			}

			/// <summary>
			/// Orders segments by U first, then by ascending priority.
			/// </summary>
			internal static readonly IComparer SegmentOrder = new SegmentComparer();
		}

		/// <summary>
		/// Orders candidates by distance bucket from a center, then by lines and priority.
		/// </summary>
		internal sealed class DistanceComparer : IComparer, GR.ss
		{
			/// <summary>
			/// Null means every candidate counts as distance 0, so ordering falls back to lines and
			/// priority.
			/// </summary>
			private GQ center;
			private readonly ComponentGridPlacer placer;

			internal DistanceComparer(ComponentGridPlacer placer)
			{
				this.placer = placer;
				center = null;
			}

			internal DistanceComparer(ComponentGridPlacer placer, double x, double y)
			{
				this.placer = placer;
				center = new GQ(x, y);
			}

			/// <summary>
			/// Buckets of 50 layout units, expressed in cells, make candidates at almost the same
			/// distance compare by line count and priority instead. With cell size 10 the bucket is
			/// 5 cells, so distances 12 and 14 both fall into bucket 2.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				double bucketSize = 50d / placer.gridSize;
				GridCandidate first = (GridCandidate) o1;
				GridCandidate second = (GridCandidate) o2;
				double firstDistance = center != null ? GQ.G(center.bo, center.Y, first.X, first.Y) : 0d;
				double secondDistance = center != null ? GQ.G(center.bo, center.Y, second.X, second.Y) : 0d;
				int firstBucket = (int) Math.Floor(firstDistance / bucketSize);
				int secondBucket = (int) Math.Floor(secondDistance / bucketSize);
				if (firstBucket < secondBucket)
					return -1;
				if (firstBucket > secondBucket)
					return 1;
				int result = GR.F(((GridCandidate) o2).n.w, ((GridCandidate) o1).n.w);
				if (result != 0)
					return result;
				return GR.F(((GridCandidate) o1).Priority, ((GridCandidate) o2).Priority);
			}
		}

		/// <summary>
		/// Collects the crossings of line segments as candidates.
		/// </summary>
		internal sealed class IntersectionCollector : GX.jB
		{
			/// <summary>
			/// The summed priority makes crossings of two low-priority lines preferred over other
			/// crossings.
			/// </summary>
			public void H(object first, object second)
			{
				PrioritizedSegment firstSegment = (PrioritizedSegment) first;
				PrioritizedSegment secondSegment = (PrioritizedSegment) second;
				int priority = firstSegment.Priority + secondSegment.Priority;
				GQ intersection = GP.s(firstSegment, secondSegment);
				if (intersection != null)
					T.Add(new GridCandidate(intersection, priority, firstSegment, secondSegment));
			}

			public Gd Candidates
			{
				get
				{
					return T;
				}
			}

			public IntersectionCollector()
			{
				T = new Gd();
			}
		}

		/// <summary>
		/// Segments whose U is true sort before the rest; priority breaks ties.
		/// </summary>
		private sealed class SegmentComparer : IComparer
		{
			public int Compare(object o1, object o2)
			{
				PrioritizedSegment first = (PrioritizedSegment) o1;
				PrioritizedSegment second = (PrioritizedSegment) o2;
				if (first.U && !second.U)
					return -1;
				if (!first.U && second.U)
					return 1;
				int firstPriority = first.Priority;
				int secondPriority = second.Priority;
				if (firstPriority < secondPriority)
					return -1;
				if (firstPriority > secondPriority)
					return 1;
				return 0;
			}

			public SegmentComparer()
			{
			}
		}

		/// <summary>
		/// A group of nodes together with its edges and edge labels.
		/// </summary>
		internal sealed partial class Component
		{
			private bool isFixed;
			private object id;
			private readonly ComponentGridPlacer placer;

			/// <summary>
			/// Builds the element list from the given nodes, their edges and edge labels. Edge
			/// elements need placer.graph to be set.
			/// </summary>
			internal Component(ComponentGridPlacer placer, object id, WW nodes, bool isFixed, Gt edgeFilter)
			{
				this.placer = placer;
				this.id = id;
				N = nodes;
				this.isFixed = isFixed;
				// Membership set used to keep only edges whose both ends are in this component.
				WQ membership = ud.R();
				Wu cursor = nodes.s();
				while (cursor.e)
				{
					Wc node = cursor.h;
					membership.Y(node, true);
					cursor.V();
				}
				InitializeElements(membership, edgeFilter);
			}

			/// <summary>
			/// Nodes become kind 0 elements; each edge met at any member node is collected once
			/// through the seen set, then edges inside the component become kind 1 elements
			/// followed by their labels as kind 3.
			/// </summary>
			private void InitializeElements(Gt membership, Gt edgeFilter)
			{
				C = new Gd();
				Wf edges = new Wf();
				WV seen = ud.Q();
				Wu nodeCursor = N.s();
				while (nodeCursor.e)
				{
					Wc node = nodeCursor.h;
					WG edgeCursor = node.R();
					while (((GA) edgeCursor).e)
					{
						GZ edge = edgeCursor.e;
						if (!seen.z(edge))
						{
							edges.Add(edge);
							seen.Y(edge, true);
						}
						edgeCursor.V();
					}
					ComponentElement nodeElement = new ComponentElement(placer, node, node, 0);
					C.Add(nodeElement);
					nodeCursor.V();
				}

				WG cursor = edges.I();
				while (((GA) cursor).e)
				{
					GZ edge = cursor.e;
					// Edges leading to another component are excluded, as are those rejected by a
					// non-null edgeFilter.
					if ((edgeFilter == null || edgeFilter.z(edge)) && membership.z(edge.X) && membership.z(edge.s))
					{
						ComponentElement edgeElement = new ComponentElement(placer, edge, edge, 1);
						C.Add(edgeElement);
						iZ[] labels = placer.graph.lJ(edge);
						for (int i = 0; i < labels.Length; i++)
						{
							ComponentElement labelElement = new ComponentElement(placer, labels[i], edge, 3);
							C.Add(labelElement);
						}
					}
					cursor.V();
				}
			}

			/// <summary>
			/// A zero shift returns early without touching the graph.
			/// </summary>
			public void Move(double dx, double dy)
			{
				if (dx == 0d && dy == 0d)
					return;
				GA cursor = C.S();
				while (cursor.e)
				{
					ComponentElement element = (ComponentElement) cursor.s;
					element.k(dx, dy);
					cursor.V();
				}
			}

			/// <summary>
			/// Union of all element boxes, recomputed on each read from the current graph, so it
			/// reflects every Move already made.
			/// </summary>
			public Gn Bounds
			{
				get
				{
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;
					GA cursor = C.S();
					while (cursor.e)
					{
						ComponentElement element = (ComponentElement) cursor.s;
						Gn box = element.BoundingBox;
						minX = Math.Min(minX, box.F);
						minY = Math.Min(minY, box.cz);
						maxX = Math.Max(maxX, box.F + box.db);
						maxY = Math.Max(maxY, box.cz + box.dc);
						cursor.V();
					}
					return new Gn(minX, minY, maxX - minX, maxY - minY);
				}
			}

			public object Id
			{
				get { return id; }
			}

			public bool IsFixed
			{
				get { return isFixed; }
			}

			public WW Nodes
			{
				get { return N; }
			}

			public Gd Elements
			{
				get { return C; }
			}
		}

		/// <summary>
		/// A node (kind 0), edge (kind 1), node label (kind 2) or edge label (kind 3) of a component.
		/// </summary>
		internal sealed class ComponentElement : Gh
		{
			/// <summary>
			/// The node, edge or label the element stands for.
			/// </summary>
			internal object item;
			/// <summary>
			/// The node or edge a label belongs to; for nodes and edges it is the item itself.
			/// </summary>
			internal object owner;
			internal sbyte kind;
			private readonly ComponentGridPlacer placer;

			internal ComponentElement(ComponentGridPlacer placer, object item, object owner, sbyte kind)
			{
				this.placer = placer;
				this.item = item;
				this.owner = owner;
				this.kind = kind;
			}

			public bool IsLabel
			{
				get
				{
					return kind == 2 || kind == 3;
				}
			}

			/// <summary>
			/// Edges get their path rewritten with every point shifted, nodes get a new location;
			/// label elements are not moved by this method.
			/// </summary>
			public void k(double dx, double dy)
			{
				if (kind == 1)
				{
					Ws path = placer.graph.j((GZ) item);
					Gd points = new Gd();
					Gy cursor = path.u();
					while (cursor.e)
					{
						GQ point = cursor.v;
						points.Add(new GQ(point.bo + dx, point.Y + dy));
						cursor.V();
					}
					placer.graph.K((GZ) item, points);
					return;
				}
				// A node moves by setting its location shifted by (dx, dy).
				if (kind == 0)
				{
					GQ location = placer.graph.c((Wc) item);
					placer.graph.y((Wc) item, new GQ(location.bo + dx, location.Y + dy));
				}
			}

			/// <summary>
			/// Edge boxes span every path point, labels take the box of their computed layout, and
			/// nodes the box built from their layout values.
			/// </summary>
			public Gn BoundingBox
			{
				get
				{
					if (kind == 1)
					{
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						Ws path = placer.graph.L((GZ) item);
						Gy cursor = path.u();
						while (cursor.e)
						{
							GQ point = cursor.v;
							minX = Math.Min(minX, point.bo);
							minY = Math.Min(minY, point.Y);
							maxX = Math.Max(maxX, point.bo);
							maxY = Math.Max(maxY, point.Y);
							cursor.V();
						}
						return new Gn(minX, minY, maxX - minX, maxY - minY);
					}
					if (kind == 3)
					{
						GZ edge = (GZ) owner;
						iZ label = (iZ) item;
						Wl edgeLabelLayout = label.t.m(label.k.K, placer.graph.lY(edge), placer.graph.lV(edge.X), placer.graph.lV(edge.s), label.R);
						return edgeLabelLayout.r;
					}
					if (kind == 2)
					{
						Wc node = (Wc) owner;
						Qn label = (Qn) item;
						Wl nodeLabelLayout = label.N.r(label.k.K, placer.graph.lV(node), label.R);
						return nodeLabelLayout.r;
					}
					uh layout = placer.graph.lV(item);
					return new Gn(layout.s, layout.W, layout.J, layout.w);
				}
			}

			/// <summary>
			/// For edges the path's segments are tested one by one, so an edge whose box overlaps
			/// the rectangle without any segment meeting it is not counted.
			/// </summary>
			public bool JY(Gn rectangle)
			{
				if (kind == 1)
				{
					Ws path = placer.graph.L((GZ) item);
					Gi segments = path.kk();
					while (segments.e)
					{
						GP segment = segments.V;
						if (segment.K(rectangle))
							return true;
						((GA) segments).V();
					}
					return false;
				}
				return Gn.W(rectangle, BoundingBox);
			}
		}

		/// <summary>
		/// A bit raster that marks the cells covered by a set of elements.
		/// </summary>
		internal sealed class CollisionGrid
		{
			/// <summary>
			/// Size and origin in cell units; cells are stored row by row, index = (y - top) *
			/// width + (x - left).
			/// </summary>
			internal int width;
			internal int height;
			internal int left;
			internal int top;
			/// <summary>
			/// Sum of all moves made since creation, in cells; callers multiply it by gridSize to
			/// move the component.
			/// </summary>
			internal int offsetX;
			internal int offsetY;
			private ty cells;
			/// <summary>
			/// Fewest overlaps seen during an overlap-tolerant search and the move that gave it,
			/// relative to the position at the start of the search.
			/// </summary>
			private int bestOverlaps;
			private int bestDx;
			private int bestDy;
			private readonly ComponentGridPlacer placer;

			/// <summary>
			/// Bits are allocated for width * height cells, which must fit in an int.
			/// </summary>
			internal CollisionGrid(ComponentGridPlacer placer, int left, int top, int width, int height)
			{
				this.placer = placer;
				this.width = width;
				this.height = height;
				this.left = left;
				offsetX = 0;
				this.top = top;
				offsetY = 0;
				cells = new ty(width * height);
			}

			internal int GetOffsetX()
			{
				return offsetX;
			}

			internal int GetOffsetY()
			{
				return offsetY;
			}

			/// <summary>
			/// Fills rows fromRow up to but not including toRow, from fromColumn up to toColumn
			/// exclusive.
			/// </summary>
			internal void FillRectangle(int fromColumn, int fromRow, int toColumn, int toRow)
			{
				for (int row = fromRow; row < toRow; row++)
					SetRow(fromColumn, toColumn, row, true);
			}

			/// <summary>
			/// Fills cells that lie inside the horizontal span of set cells on their row and the
			/// vertical span of set cells on their column.
			/// </summary>
			internal void FillInterior()
			{
				int[] rowMin = new int[height];
				int[] rowMax = new int[height];
				int[] columnMin = new int[width];
				int[] columnMax = new int[width];
				for (int i = 0; i < rowMin.Length; i++)
				{
					rowMin[i] = width;
					rowMax[i] = -1;
				}
				for (int i = 0; i < columnMin.Length; i++)
				{
					columnMin[i] = height;
					columnMax[i] = -1;
				}

				// Index is advanced through cells.x until it turns negative; each index is split
				// into column and row to widen that row's and column's spans.
				int index = cells.x(0);
				while (index >= 0)
				{
					int column = index % width;
					int row = index / width;
					rowMin[row] = Math.Min(rowMin[row], column);
					columnMin[column] = Math.Min(columnMin[column], row);
					rowMax[row] = Math.Max(rowMax[row], column);
					columnMax[column] = Math.Max(columnMax[column], row);
					index = cells.x(index + 1);
				}

				int rowStart = 0;
				for (int row = 0; row < height; row++)
				{
					// Each run starts at a column whose vertical span covers this row and extends
					// while following columns cover it too; the bits from the start to the run end
					// are set in one call.
					for (int column = rowMin[row]; column < rowMax[row]; column++)
					{
						if (columnMin[column] > row || columnMax[column] < row)
							continue;
						int end = column + 1;
						// No end bound is checked here, as the run stops at the first column whose
						// span misses the row.
						while (columnMin[end] <= row && columnMax[end] >= row)
							end++;
						cells.k(rowStart + column, rowStart + end);
					}
					rowStart += width;
				}
			}

			/// <summary>
			/// Moves the grid centre to cell (x, y) and then searches rings of growing radius, in
			/// steps of step, for a line point the grid can occupy. When the time limit is reached,
			/// the search ends.
			/// </summary>
			internal GridCandidate FindPositionNearLines(CollisionGrid obstacles, int x, int y, int step, int radius, bool allowOverlaps, Gbk area, Gd lines, Gd intersections, bool preferredLinesOnly)
			{
				// Resets the best-overlap tracking before a new search.
				bestOverlaps = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				// Centers the grid on cell (x, y); the center is then re-read so ring positions
				// are measured from there.
				Translate(x - centerX, y - centerY);
				centerX = left + width / 2;
				centerY = top + height / 2;
				GridCandidate candidate = null;
				for (int distance = 0; distance < radius; distance += step)
				{
					if (!placer.HasTimeLeft())
						break;
					candidate = FindPositionOnLines(obstacles, distance, area, lines, allowOverlaps, preferredLinesOnly);
					if (candidate == null)
						continue;

					// Distance of the accepted line point from the search center, used to decide
					// how far a crossing may lie.
					double candidateDistance = Math.Sqrt((centerX - candidate.X) * (centerX - candidate.X) + (centerY - candidate.Y) * (centerY - candidate.Y));
					// A crossing can beat the line point: the grid is first shifted back by the
					// candidate's accepted move so that crossings are tried from the same center.
					if (intersections != null && !intersections.M)
					{
						int dx = centerX - candidate.X;
						int dy = centerY - candidate.Y;
						left += dx;
						top += dy;
						offsetX += dx;
						offsetY += dy;
						IComparer comparer = new DistanceComparer(placer, centerX, centerY);
						intersections.e(comparer);
						GA cursor = intersections.S();
						while (cursor.e)
						{
							GridCandidate intersection = (GridCandidate) cursor.s;
							// Only crossings that sort before the candidate are tried; a crossing
							// in the same distance bucket wins because it carries two lines.
							if (comparer.Compare(intersection, candidate) < 0)
							{
								// A crossing is near when it lies within max(lineSearchDistance /
								// gridSize, candidateDistance) of the center, or within 15 units
								// of the line point; with cell size 10 that is 20 cells or 1.5
								// cells.
								bool near = GQ.G(centerX, centerY, intersection.X, intersection.Y) < Math.Max(placer.lineSearchDistance / placer.gridSize, candidateDistance)
									|| GQ.G(candidate.X, candidate.Y, intersection.X, intersection.Y) < 15d / placer.gridSize;
								if (near && TryOffset(obstacles, intersection.X - centerX, intersection.Y - centerY, area, allowOverlaps))
									return intersection;
							}
							cursor.V();
						}
						// No crossing was taken, so the line point's move is reapplied.
						left -= dx;
						top -= dy;
						offsetX -= dx;
						offsetY -= dy;
					}
					// A line point found at ring 0 yields null, so the caller moves nothing and
					// places the component freely instead.
					if (distance == 0)
						return null;
					return candidate;
				}
				// Any ring that produced a candidate returns inside the loop, so candidate is null
				// here; with overlaps allowed the grid still takes the move with fewest overlaps.
				if (!allowOverlaps)
					return null;
				left += bestDx;
				top += bestDy;
				offsetX += bestDx;
				offsetY += bestDy;
				return candidate;
			}

			/// <summary>
			/// Searches ring by ring from cell (x, y). Returns false when the position at ring 0
			/// fits, since no move is needed, and true for a later ring or, with overlaps allowed,
			/// for the move with fewest overlaps.
			/// </summary>
			internal bool FindFreePosition(CollisionGrid obstacles, int x, int y, int step, int radius, Gbk area, bool allowOverlaps)
			{
				bestOverlaps = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				Translate(x - centerX, y - centerY);
				for (int distance = 0; distance < radius && placer.HasTimeLeft(); distance += step)
				{
					// Offsets are relative to the grid's current position, which TryCircle leaves
					// unchanged unless it succeeds.
					if (TryCircle(obstacles, 0, 0, distance, area, allowOverlaps))
						return distance != 0;
				}
				// Strict searches that run out of rings or time fail without moving.
				if (!allowOverlaps)
					return false;
				left += bestDx;
				top += bestDy;
				offsetX += bestDx;
				offsetY += bestDy;
				return true;
			}

			/// <summary>
			/// At ring 0 tests the grid center on each line; otherwise collects the points where a
			/// circle of the given radius meets each line and tries them in line-count and priority
			/// order.
			/// </summary>
			internal GridCandidate FindPositionOnLines(CollisionGrid obstacles, int distance, Gbk area, Gd lines, bool allowOverlaps, bool preferredLinesOnly)
			{
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				// Ring 0 needs no offset, only a check that the center lies on the line.
				if (distance == 0)
				{
					GA cursor = lines.S();
					while (cursor.e)
					{
						PrioritizedSegment line = (PrioritizedSegment) cursor.s;
						if (!preferredLinesOnly || line.U)
						{
							GQ center = new GQ((double) centerX, (double) centerY);
							if (line.w(center) && TryOffset(obstacles, 0, 0, area, allowOverlaps))
								return new GridCandidate(center, line.Priority, line);
						}
						cursor.V();
					}
					return null;
				}

				// Horizontal lines are met through circle.Wq with their fixed coordinate, vertical
				// ones through circle.R; points rejected by line.w are dropped.
				Guk circle = new Guk(new GQ((double) centerX, (double) centerY), distance);
				Gd candidates = new Gd();
				GA lineCursor = lines.S();
				while (lineCursor.e)
				{
					PrioritizedSegment line = (PrioritizedSegment) lineCursor.s;
					if (!preferredLinesOnly || line.U)
					{
						GQ[] points;
						if (line.T.t != line.E.t)
							points = circle.Wq(line.T.x);
						else
							points = circle.R(line.T.t);
						if (points != null)
						{
							for (int i = 0; i < points.Length; i++)
							{
								if (line.w(points[i]))
								{
									int priority = line.Priority;
									candidates.Add(new GridCandidate(points[i], priority, line));
								}
							}
						}
					}
					lineCursor.V();
				}

				// No center is given, so every candidate falls into one bucket and order depends
				// on lines and priority only.
				IComparer comparer = new DistanceComparer(placer);
				candidates.e(comparer);
				GA candidateCursor = candidates.S();
				while (candidateCursor.e)
				{
					GridCandidate candidate = (GridCandidate) candidateCursor.s;
					if (TryOffset(obstacles, candidate.X - centerX, candidate.Y - centerY, area, allowOverlaps))
						return candidate;
					candidateCursor.V();
				}
				return null;
			}

			/// <summary>
			/// Walks one octant of a midpoint circle and tries the eight symmetric offsets of each
			/// point. For radius 1 it tries (±1,0) and (0,±1), each twice, and stops after one
			/// step.
			/// </summary>
			internal bool TryCircle(CollisionGrid obstacles, int x, int y, int radius, Gbk area, bool allowOverlaps)
			{
				if (radius == 0)
					return TryOffset(obstacles, x, y, area, allowOverlaps);
				int dx = radius;
				int dy = 0;
				int limit = radius * radius;
				int error = limit;
				while (dx >= dy)
				{
					if (TryOffset(obstacles, x + dx, y + dy, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x + dx, y - dy, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x - dx, y + dy, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x - dx, y - dy, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x + dy, y + dx, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x + dy, y - dx, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x - dy, y + dx, area, allowOverlaps))
						return true;
					if (TryOffset(obstacles, x - dy, y - dx, area, allowOverlaps))
						return true;
					// When the error reaches the squared radius the walk steps diagonally,
					// otherwise straight along dy.
					if (error >= limit)
					{
						error += 2 - 2 * dx + 2 * dy;
						dx--;
						dy++;
					}
					else
					{
						error += 1 + 2 * dy;
						dy++;
					}
				}
				return false;
			}

			/// <summary>
			/// Tries moving the grid by (dx, dy). The grid's center must satisfy the area; then
			/// either any shared cell rejects the move, or overlaps are counted and the best move
			/// is remembered.
			/// </summary>
			private bool TryOffset(CollisionGrid obstacles, int dx, int dy, Gbk area, bool allowOverlaps)
			{
				GQ center = new GQ(dx + left + width * 0.5, dy + top + height * 0.5);
				// The center tested is the grid's center after the move, in cell coordinates.
				if (area != null && !area.a(center))
					return false;
				if (!allowOverlaps)
					return TryMove(obstacles, dx, dy);
				// The grid is moved to count overlaps and moved back unless the count is zero.
				left += dx;
				top += dy;
				int overlaps = CountOverlaps(obstacles);
				if (overlaps < bestOverlaps)
				{
					bestOverlaps = overlaps;
					bestDx = dx;
					bestDy = dy;
				}
				if (overlaps == 0)
				{
					offsetX += dx;
					offsetY += dy;
					return true;
				}
				// Undoes the trial move so the next offset starts from the same position.
				left -= dx;
				top -= dy;
				return false;
			}

			/// <summary>
			/// Keeps the move only when no set cell is shared with the obstacles; otherwise
			/// restores left and top.
			/// </summary>
			private bool TryMove(CollisionGrid obstacles, int dx, int dy)
			{
				left += dx;
				top += dy;
				if (!Intersects(obstacles))
				{
					offsetX += dx;
					offsetY += dy;
					return true;
				}
				left -= dx;
				top -= dy;
				return false;
			}

			/// <summary>
			/// Counts cells set in both grids over the overlap of their extents; an empty overlap
			/// gives 0.
			/// </summary>
			private int CountOverlaps(CollisionGrid other)
			{
				int minX = Math.Max(left, other.left);
				int maxX = Math.Min(left + width, other.left + other.width);
				int minY = Math.Max(top, other.top);
				int maxY = Math.Min(top + height, other.top + other.height);
				int count = 0;
				for (int x = minX; x < maxX; x++)
				{
					for (int y = minY; y < maxY; y++)
					{
						if (IsSet(x, y) && other.IsSet(x, y))
							count++;
					}
				}
				return count;
			}

			/// <summary>
			/// Cells outside the grid count as empty, so overlap checks may pass any coordinates.
			/// </summary>
			public bool IsSet(int x, int y)
			{
				if (x < left || x >= left + width || y < top || y >= top + height)
					return false;
				int index = (y - top) * width + x - left;
				return cells.u(index);
			}

			/// <summary>
			/// Unlike IsSet, writing outside the grid throws, so callers must allocate enough
			/// margin.
			/// </summary>
			public void SetCell(int x, int y, bool value)
			{
				if (x < left || x >= left + width || y < top || y >= top + height)
					throw new IndexOutOfRangeException();
				int index = (y - top) * width + x - left;
				if (value)
					cells.k(index);
				else
					cells.I(index);
			}

			/// <summary>
			/// toX is an exclusive end, so it may equal left + width.
			/// </summary>
			public void SetRow(int fromX, int toX, int y, bool value)
			{
				// Range covers cells fromX to toX - 1 of one row, set or cleared in one call.
				if (fromX < left || toX > left + width || y < top || y >= top + height)
					throw new IndexOutOfRangeException();
				int fromIndex = (y - top) * width + fromX - left;
				int toIndex = (y - top) * width + toX - left;
				if (value)
					cells.k(fromIndex, toIndex);
				else
					cells.w(fromIndex, toIndex);
			}

			/// <summary>
			/// Moves the grid and records the move in its offset, so the move is later applied to
			/// the component.
			/// </summary>
			public void Translate(int dx, int dy)
			{
				left += dx;
				top += dy;
				offsetX += dx;
				offsetY += dy;
			}

			/// <summary>
			/// Walks the set cells of both grids inside their common window in row order, always
			/// advancing the one that lags behind, and reports the first cell set in both. Disjoint
			/// extents return false at once.
			/// </summary>
			public bool Intersects(CollisionGrid other)
			{
				if (other.left >= left + width || other.top >= top + height || other.left + other.width <= left || other.top + other.height <= top)
					return false;

				CollisionGrid first = this;
				CollisionGrid second = other;
				int minX = Math.Max(first.left, second.left);
				int maxX = Math.Min(first.left + first.width, second.left + second.width);
				int minY = Math.Max(first.top, second.top);
				int maxY = Math.Max(first.top + first.height, second.top + second.height);
				if (minX >= maxX || minY >= maxY)
					return false;

				// Each NextSetCell call returns a local index into its own grid, converted back to
				// grid coordinates in the loop.
				int firstIndex = first.NextSetCell(minX, minY, minX, minY, maxX, maxY);
				int secondIndex = second.NextSetCell(minX, minY, minX, minY, maxX, maxY);
				while (firstIndex >= 0 && secondIndex >= 0)
				{
					int firstX = firstIndex % first.width + first.left;
					int secondX = secondIndex % second.width + second.left;
					int firstY = firstIndex / first.width + first.top;
					int secondY = secondIndex / second.width + second.top;
					if (firstY == secondY)
					{
						if (firstX == secondX)
							return true;
						if (firstX >= secondX)
							secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
						else
							firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
					}
					else if (firstY >= secondY)
						secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
					else
						firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
				}
				return false;
			}

			/// <summary>
			/// Returns the local index of the first set cell at or after (x, y) inside the window,
			/// or -1. Positions left of the window jump to its first column; positions right of it
			/// jump to the start of the next row.
			/// </summary>
			public int NextSetCell(int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - left + (y - top) * width;
				minX -= left;
				maxX -= left;
				minY -= top;
				maxY -= top;
				bool inside = index >= 0
					&& index % width >= minX
					&& index % width < maxX
					&& index / width >= minY
					&& index / width < maxY;
				while (true)
				{
					// Only positions outside the window are moved before searching with cells.x.
					if (!inside)
					{
						if (index % width >= minX)
							index += width - index % width;
						else
							index += minX - index % width;
					}
					index = cells.x(index);
					if (index < 0)
						return -1;
					inside = index % width >= minX
						&& index % width < maxX
						&& index / width >= minY
						&& index / width < maxY;
					if (inside)
						return index;
				}
			}

			/// <summary>
			/// Renders set cells as '#' and empty ones as '.', one row per line, after the grid
			/// origin.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder(width * height + height + 1);
				int index = 0;
				for (int row = 0; row < height; row++)
				{
					for (int column = 0; column < width; column++)
					{
						if (cells.u(index))
							builder.Append('#');
						else
							builder.Append('.');
						index++;
					}
					builder.Append('\n');
				}
				return string.Concat(new object[] { "x: ", left, " y: ", top, "\n", builder.ToString() });
			}
		}
	}
}
