/*
 * Moves groups of graph nodes, with their edges and edge labels, to spots where they do not
 * collide with the rest of the drawing. PlaceComponents and PlaceSubgraph split the nodes into
 * Component objects held in chv. Each movable component goes to PlaceOnLines when snap lines are
 * given, or to PlaceFreely otherwise, and PlaceFreely also runs when line placement yields
 * nothing. Both placers rasterize elements into OccupancyGrid bit grids at the current gridSize,
 * then search rings of cell offsets around the component's current cell for a spot that clears the
 * obstacle grid. The graph, gridSize, startTime and chv fields are shared by these calls, so an
 * entry point sets them before any placer runs, and HasTimeLeft cuts the search off once
 * maximalDuration has passed since startTime.
 */
using System;
using System.Collections;
using System.Text;

namespace M
{
	internal sealed partial class ComponentPlacer
	{
		/// <summary>
		/// Graph whose node positions and edge paths the Element.Move and BoundingBox members read
		/// and write; each public entry point sets it before any Component is built.
		/// </summary>
		private rH graph;
		/// <summary>
		/// When true, overlap tolerance is turned off, the early exit on area.G() is skipped, and
		/// PlaceSubgraph does not call AlignWithArea.
		/// </summary>
		private bool strictArea;
		/// <summary>
		/// Created only when graph.gJ(Sv.o) is non-null at the start of an entry point; its O() is
		/// called once placement ends, and the field is then cleared.
		/// </summary>
		private FH graphModifier;
		/// <summary>
		/// Each of IgnoreNodes, IgnoreEdges and IgnoreLabels drops one element category from both
		/// the obstacle grid and the component's own grid; with all three set, neither entry point
		/// places anything.
		/// </summary>
		private bool ignoreNodes;
		private bool ignoreEdges;
		/// <summary>
		/// Value of re.W() taken when an entry point starts; HasTimeLeft measures elapsed time from
		/// here against maximalDuration.
		/// </summary>
		private long startTime;
		private bool alignToPlacedComponents;
		/// <summary>
		/// Cell edge length used to turn coordinates into grid cells. PlaceOnLines and PlaceFreely
		/// overwrite it for each component and, when automaticGridSize is set, restore the previous
		/// value after searching.
		/// </summary>
		private double gridSize = 10d;
		/// <summary>
		/// int.MaxValue means no limit: GetMaximalRadius passes it on as the ring radius instead of
		/// dividing it by gridSize.
		/// </summary>
		private int maximalDistance = 2147483647;
		/// <summary>
		/// Ring step in coordinate units; each placement converts it to cells and keeps it at least
		/// 1.
		/// </summary>
		private int searchStep = 10;
		/// <summary>
		/// Clearance added around the moving component's own nodes when its grid is built; it also
		/// pads the bounds in the automatic grid size formula.
		/// </summary>
		private int componentDistance = 15;
		/// <summary>
		/// Coordinate distance that limits which lines feed intersection candidates and how far an
		/// intersection may lie from the ring center.
		/// </summary>
		private int snapDistance = 200;
		private bool ignoreLabels = true;
		private long maximalDuration = 1000L;
		private bool snapping = true;
		private bool automaticGridSize = true;
		private bool exactShapes = true;

		/// <summary>
		/// Divisor shared by every CalculateMinimalGridSize call, computed once when the class is
		/// initialized.
		/// </summary>
		private static readonly int maxValueRoot = re.JF(Math.Floor(pI.B(2.147483647e+09, 'É', 187)));

		public ComponentPlacer()
		{
		}

		public bool ExactShapes
		{
			get { return exactShapes; }
			set { exactShapes = value; }
		}

		public bool AutomaticGridSize
		{
			get { return automaticGridSize; }
			set { automaticGridSize = value; }
		}

		public bool AlignToPlacedComponents
		{
			get { return alignToPlacedComponents; }
			set { alignToPlacedComponents = value; }
		}

		public int SnapDistance
		{
			get { return snapDistance; }
			set { snapDistance = value; }
		}

		public bool Snapping
		{
			get { return snapping; }
			set { snapping = value; }
		}

		public bool IgnoreLabels
		{
			get { return ignoreLabels; }
			set { ignoreLabels = value; }
		}

		public long MaximalDuration
		{
			get { return maximalDuration; }
			set { maximalDuration = value; }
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

		public bool StrictArea
		{
			get { return strictArea; }
			set { strictArea = value; }
		}

		public int MaximalDistance
		{
			get { return maximalDistance; }
			set { maximalDistance = value; }
		}

		public double GridSize
		{
			get { return gridSize; }
			set { gridSize = value; }
		}

		/// <summary>
		/// Turns maximalDistance into a ring limit in cells, then caps it by area.K() when an area
		/// is given. With maximalDistance 95 and gridSize 10, Math.Floor gives 9.0 before re.JF.
		/// </summary>
		private int GetMaximalRadius(BnO area)
		{
			int radius;
			if (maximalDistance == int.MaxValue)
			{
				radius = int.MaxValue;
			}
			else
			{
				radius = re.JF(Math.Floor(maximalDistance / gridSize));
			}
			if (area != null)
			{
				radius = Math.Min(radius, area.K());
			}
			return radius;
		}

		/// <summary>
		/// Convenience overload: each node in components[i] gets the list components[i] itself as
		/// its id, and every other graph node gets the shared string fixedId, which the overload
		/// below tests through Ua.U to set each component's Fixed flag. The id map comes from
		/// graph.Mr() and goes back through graph.NC after placement.
		/// </summary>
		public void PlaceComponents(rH graph, rr[] components, rx areas, rx lines)
		{
			rS componentIds = graph.Mr();
			string fixedId = "fixed component";
			for (int i = 0; i < components.Length; i++)
			{
				rr component = components[i];
				rG cursor = component.R();
				while (cursor.I)
				{
					rF node = cursor.a;
					componentIds.E(node, component);
					cursor.X();
				}
			}
			rG nodes = graph.Mg();
			while (nodes.I)
			{
				rF node = nodes.a;
				// Nodes already claimed by a listed component keep their id; only unmapped nodes
				// join the fixedId group.
				if (componentIds.I(node) == null)
				{
					componentIds.E(node, fixedId);
				}
				nodes.X();
			}
			// The map is read while the components are built, so graph.NC runs only after
			// placement returns.
			PlaceComponents(graph, componentIds, fixedId, areas, lines);
			graph.NC(componentIds);
		}

		/// <summary>
		/// Groups the graph nodes by the id componentIds gives them, builds one Component per
		/// distinct id, and places each non-fixed one. areas and lines are looked up by the same
		/// id, so a component with no entry there is placed freely with no area.
		/// </summary>
		public void PlaceComponents(rH graph, Bx componentIds, object fixedId, rx areas, rx lines)
		{
			startTime = re.W();
			this.graph = graph;
			// The modifier is created before any element moves and finished after the loops below.
			if (graph.gJ(Sv.o) != null)
			{
				graphModifier = new FH(graph);
			}
			BM ids = new BM();
			Ga nodesById = new Ga();
			rG nodes = graph.Mg();
			while (nodes.I)
			{
				rF node = nodes.a;
				object id = componentIds.I(node);
				// Every node needs an id; one unmapped node aborts the call before anything moves.
				if (id == null)
				{
					throw new Exception("found node without component id");
				}
				// ids records each id once, at its first appearance, and this fixes the order in
				// which components are placed.
				if (!nodesById.gt(id))
				{
					rr list = new rr();
					list.Add(node);
					nodesById.u(id, list);
					ids.Add(id);
				}
				else
				{
					((rr) nodesById.gn(id)).Add(node);
				}
				nodes.X();
			}
			chv = new BM();
			Bt idCursor = ids.w();
			while (idCursor.I)
			{
				object id = idCursor.t;
				rr componentNodes = (rr) nodesById.gn(id);
				// The fourth argument, Ua.U on id and fixedId, becomes Component.Fixed; fixed
				// components only supply obstacles.
				Component component = new Component(this, id, componentNodes, Ua.U<object, object>(id, fixedId, 842, 894), null);
				chv.Add(component);
				idCursor.X();
			}
			// With nodes, edges and labels all ignored, there is nothing to rasterize, so no
			// component moves.
			if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
			{
				// centers collects one middle point per component in placement order, so the
				// alignment lines of later components can pass through it.
				BM centers = new BM();
				Bt componentCursor = chv.w();
				while (componentCursor.I)
				{
					Component component = (Component) componentCursor.t;
					// Once the time budget is spent, the remaining components are skipped and stay
					// where they were.
					if (!component.Fixed && HasTimeLeft())
					{
						BnL componentLines = lines == null ? null : (BnL) lines.gn(component.Id);
						BnO area = areas == null ? null : (BnO) areas.gn(component.Id);
						if (componentLines == null)
						{
							PlaceFreely(component, area);
						}
						else
						{
							BU bounds = component.Bounds;
							// Lines through the centers of nearby earlier components are added to
							// componentLines before the search, so the component can line up with
							// them.
							if (alignToPlacedComponents)
							{
								AddAlignmentLines(bounds, componentLines, centers);
							}
							// strictLines is false here, so every line in componentLines may be
							// used.
							Candidate candidate = PlaceOnLines(component, area, componentLines, false);
							if (candidate == null)
							{
								PlaceFreely(component, area);
							}
							else if (snapping)
							{
								// The grid search is only accurate to a cell; SnapToLines then
								// shifts the component onto the exact coordinates of the line or
								// lines it hit.
								SnapToLines(component, candidate);
							}
						}
						BU placed = component.Bounds;
						// Bounds is read after the move, so the recorded point is the final
						// position; a point is recorded even when no placement succeeded.
						BS center = new BS(placed.R + 0.5 * placed.cb, placed.ca + 0.5 * placed.cc);
						centers.Add(center);
					}
					componentCursor.X();
				}
			}
			// Finishes the modifier opened at the start, then clears the field so a later call
			// makes a new one.
			if (graphModifier != null)
			{
				graphModifier.O();
				graphModifier = null;
			}
		}

		/// <summary>
		/// Places one movable component built from nodes against a fixed component made of every
		/// graph node for which fixedNodes.z is true. edgeFilter limits which edges both components
		/// include, and strictLines is passed on to the line search.
		/// </summary>
		public void PlaceSubgraph(rH graph, Bx fixedNodes, Bx edgeFilter, rr nodes, BnO area, BnL lines, bool strictLines)
		{
			startTime = re.W();
			this.graph = graph;
			if (graph.gJ(Sv.o) != null)
			{
				graphModifier = new FH(graph);
			}
			chv = new BM();
			// The movable component goes in first, and its id is the nodes list itself.
			chv.Add(new Component(this, nodes, nodes, false, edgeFilter));
			rr fixedList = new rr();
			rG cursor = graph.Mg();
			while (cursor.I)
			{
				rF node = cursor.a;
				if (fixedNodes.z(node))
				{
					fixedList.Add(node);
				}
				cursor.X();
			}
			// The fixed component only supplies obstacles; the loop below skips it.
			chv.Add(new Component(this, fixedList, fixedList, true, edgeFilter));
			if (!IgnoreEdges || !IgnoreLabels || !IgnoreNodes)
			{
				Bt componentCursor = chv.w();
				while (componentCursor.I)
				{
					Component component = (Component) componentCursor.t;
					if (!component.Fixed && HasTimeLeft())
					{
						// A null or empty line collection (lines.m) sends the component straight
						// to free placement.
						if (lines == null || lines.m)
						{
							PlaceFreely(component, area);
						}
						else
						{
							Candidate candidate = PlaceOnLines(component, area, lines, strictLines);
							if (candidate == null)
							{
								PlaceFreely(component, area);
							}
							else if (snapping)
							{
								SnapToLines(component, candidate);
							}
						}
						// After placement the component is pulled back inside the area's box when
						// it sticks out; this step is skipped when strictArea is set.
						if (snapping && !strictArea)
						{
							AlignWithArea(component, area);
						}
					}
					componentCursor.X();
				}
			}
			if (graphModifier != null)
			{
				graphModifier.O();
				graphModifier = null;
			}
		}

		/// <summary>
		/// For each earlier center closer than 500 to bounds, adds a horizontal and a vertical
		/// SnapLine 10000 long through that center. The distance, passed through re.JF, becomes the
		/// priority of both lines. A center 120 away yields lines built with 120; one 600 away adds
		/// nothing.
		/// </summary>
		private void AddAlignmentLines(BU bounds, BnL lines, BM centers)
		{
			Bt cursor = centers.w();
			while (cursor.I)
			{
				BS center = (BS) cursor.t;
				double distance = DistanceToRectangle(bounds, center);
				if (distance < 500d)
				{
					lines.Add(new SnapLine(new BS(center.ax - 5000d, center.ay), new BS(center.ax + 5000d, center.ay), re.JF(distance)));
					lines.Add(new SnapLine(new BS(center.ax, center.ay - 5000d), new BS(center.ax, center.ay + 5000d), re.JF(distance)));
				}
				cursor.X();
			}
		}

		/// <summary>
		/// Sorts the list in place with CandidateComparer.
		/// </summary>
		internal void SortCandidates(BM candidates)
		{
			candidates.E(new CandidateComparer());
		}

		/// <summary>
		/// Returns 0 when rectangle.l reports the point inside. Otherwise returns the smallest
		/// DistanceToSegment over the four sides built from the J/F corner and the Bp sizes. For a
		/// point 30 straight out from the middle of one side, that side gives 30 and the others
		/// give more.
		/// </summary>
		internal static double DistanceToRectangle(BU rectangle, BS point)
		{
			if (rectangle.l(point.ax, point.ay))
			{
				return 0d;
			}
			BS topLeft = new BS(rectangle.J, rectangle.F);
			BS bottomLeft = new BS(topLeft.ax, topLeft.ay + ((Bp) rectangle).J);
			BS bottomRight = new BS(bottomLeft.ax + ((Bp) rectangle).Y, bottomLeft.ay);
			BS topRight = new BS(bottomRight.ax, topLeft.ay);
			double distance = double.MaxValue;
			BW left = new BW(topLeft, bottomLeft);
			distance = Math.Min(distance, DistanceToSegment(left, point));
			BW right = new BW(topRight, bottomRight);
			distance = Math.Min(distance, DistanceToSegment(right, point));
			BW top = new BW(topLeft, topRight);
			distance = Math.Min(distance, DistanceToSegment(top, point));
			BW bottom = new BW(bottomLeft, bottomRight);
			distance = Math.Min(distance, DistanceToSegment(bottom, point));
			return distance;
		}

		/// <summary>
		/// Uses the world-coordinate Original kept in each SnapLine, not its cell copy. A line
		/// whose endpoints share c moves the component along the first axis until the center
		/// matches that c; any other line moves it along the second axis. An intersection candidate
		/// holds two lines and can therefore adjust both axes.
		/// </summary>
		private void SnapToLines(Component component, Candidate candidate)
		{
			BU bounds = component.Bounds;
			BS center = new BS(bounds.R + 0.5 * bounds.cb, bounds.ca + 0.5 * bounds.cc);
			if (!candidate.B.m)
			{
				Bt cursor = candidate.B.w();
				while (cursor.I)
				{
					SnapLine line = (SnapLine) cursor.t;
					BW original = line.Original;
					if (original.n.c == original.l.c)
					{
						component.Move(original.n.c - center.c, 0d);
					}
					else
					{
						component.Move(0d, original.n.D - center.D);
					}
					cursor.X();
				}
			}
		}

		/// <summary>
		/// Moves a placed component back inside area.l when it sticks out, one axis at a time. On
		/// each axis, if the area is smaller than the component, their centers are matched.
		/// Otherwise an overhang on the start side is removed first, and failing that one on the
		/// end side. Example: an area starting at 0 with size 100 and a component starting at -20
		/// with size 50 gives a move of +20.
		/// </summary>
		private void AlignWithArea(Component component, BnO area)
		{
			// With no area, no area box, or area.cij set, there is nothing to align to.
			if (area == null || area.l == null || area.cij)
			{
				return;
			}
			BU areaBounds = area.l;
			BS areaCenter = new BS(areaBounds.R + 0.5 * areaBounds.cb, areaBounds.ca + 0.5 * areaBounds.cc);
			BU bounds = component.Bounds;
			BS center = new BS(bounds.R + 0.5 * bounds.cb, bounds.ca + 0.5 * bounds.cc);
			// A component already contained in the box is left alone.
			if (areaBounds.l(bounds))
			{
				return;
			}
			if (((Bp) areaBounds).Y < ((Bp) bounds).Y)
			{
				component.Move(areaCenter.ax - center.ax, 0d);
			}
			else if (areaBounds.R > bounds.R)
			{
				component.Move(areaBounds.R - bounds.R, 0d);
			}
			else if (areaBounds.R + areaBounds.cb < bounds.R + bounds.cb)
			{
				component.Move(areaBounds.R + areaBounds.cb - bounds.R - bounds.cb, 0d);
			}
			// The second axis reuses the bounds read before the first move; that move only changed
			// the other axis, so these values still hold.
			if (((Bp) areaBounds).J < ((Bp) bounds).J)
			{
				component.Move(0d, areaCenter.ay - center.ay);
				return;
			}
			if (areaBounds.ca > bounds.ca)
			{
				component.Move(0d, areaBounds.ca - bounds.ca);
				return;
			}
			if (areaBounds.ca + areaBounds.cc < bounds.ca + bounds.cc)
			{
				component.Move(0d, areaBounds.ca + areaBounds.cc - bounds.ca - bounds.cc);
			}
		}

		/// <summary>
		/// Returns pI.B of the squared distance from point to the nearest spot on segment. The
		/// segment is shifted so its start is the origin. A non-positive dot product means the
		/// start is nearest. A non-positive second dot product, taken toward the end, means the end
		/// is nearest. Otherwise the squared projection length is subtracted. Example: segment
		/// (0,0)-(10,0) and point (5,3): dot 50, then 50 again, projection 2500/100 = 25, squared
		/// distance 25+9-25 = 9.
		/// </summary>
		internal static double DistanceToSegment(BW segment, BS point)
		{
			double x1 = segment.n.ax;
			double x2 = segment.l.ax;
			double y1 = segment.n.ay;
			double y2 = segment.l.ay;
			double px = point.c;
			double py = point.D;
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
				{
					projection = 0d;
				}
				else
				{
					projection = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double squaredDistance = px * px + py * py - projection;
			// Rounding can push the difference just below zero; clamping returns 0 in that case.
			if (squaredDistance < 0d)
			{
				return 0d;
			}
			return pI.B(squaredDistance, 'Ƅ', 502);
		}

		/// <summary>
		/// Compares the re.W() time elapsed since startTime with maximalDuration; search loops that
		/// check it stop starting new rings once it is false.
		/// </summary>
		internal bool HasTimeLeft()
		{
			return re.W() - startTime < maximalDuration;
		}

		/// <summary>
		/// Spans the bounds of all other components plus this component's own size, and turns that
		/// into a lower bound for gridSize in units of maxValueRoot. Example: if width/maxValueRoot
		/// is 2 and height/maxValueRoot is 0.5, factor is 2 and the result is floor(max(12, 10.5))
		/// = 12.
		/// </summary>
		private int CalculateMinimalGridSize(Component component)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			Bt cursor = chv.w();
			while (cursor.I)
			{
				Component other = (Component) cursor.t;
				if (other != component)
				{
					BU bounds = other.Bounds;
					minX = Math.Min(minX, bounds.R);
					minY = Math.Min(minY, bounds.ca);
					maxX = Math.Max(maxX, bounds.R + bounds.cb);
					maxY = Math.Max(maxY, bounds.ca + bounds.cc);
				}
				cursor.X();
			}
			BU own = component.Bounds;
			double width = maxX - minX + own.cb;
			double height = maxY - minY + own.cc;
			double factor = Math.Max(width / maxValueRoot, height / maxValueRoot);
			return re.JF(Math.Floor(Math.Max(5d * factor + width / maxValueRoot, 5d * factor + height / maxValueRoot)));
		}

		/// <summary>
		/// Searches for a cell position where the component's own grid clears all other components'
		/// elements while its middle lies on one of lines, then moves the component there. Returns
		/// the Candidate naming the line or lines hit, or null when none fits, and callers then
		/// fall back to PlaceFreely. CreateGrid, CollectLines and ToGrid all read the gridSize
		/// chosen here through the field.
		/// </summary>
		private Candidate PlaceOnLines(Component component, BnO area, BnL lines, bool strictLines)
		{
			BU bounds = component.Bounds;
			double oldGridSize = gridSize;
			if (automaticGridSize)
			{
				// The automatic size grows with the area of the component's bounds, padded by
				// componentDistance on every side.
				gridSize = re.JF(CU.JH.F(pI.B((((Bp) bounds).J + 2 * componentDistance) * (((Bp) bounds).Y + 2 * componentDistance) / 150d, 'Ϲ', 907), 845, 787));
			}
			// CalculateMinimalGridSize sets a floor that neither the automatic nor the configured
			// value can go below.
			gridSize = Math.Max(gridSize, CalculateMinimalGridSize(component));
			if (area != null)
			{
				// area.W receives the bounds and cell size before area.G() is checked and before
				// TryMove calls area.a.
				area.W(bounds, gridSize);
				// Outside strict mode, a true area.G() ends line placement with null.
				if (!strictArea && !area.cij && area.G())
				{
					return null;
				}
			}
			BS center = new BS(bounds.R + 0.5 * bounds.cb, bounds.ca + 0.5 * bounds.cc);
			// Obstacles here are not filtered by the area, unlike in PlaceFreely.
			BM obstacles = CollectObstacles(null, component);
			OccupancyGrid obstacleGrid = CreateGrid(obstacles, 0d);
			BM ownElements = CollectOwnElements(component);
			double margin = componentDistance;
			double extra;
			// With non-empty lines and snapping on, the clearance of the own grid grows by one
			// gridSize.
			if (!lines.m && snapping)
			{
				extra = gridSize;
			}
			else
			{
				extra = 0d;
			}
			OccupancyGrid grid = CreateGrid(ownElements, margin + extra);
			int cellX = re.JF(Math.Floor(center.ax / gridSize));
			int cellY = re.JF(Math.Floor(center.ay / gridSize));
			// Converts searchStep to cells; Math.Max keeps it at least 1, so rings advance even
			// when searchStep is smaller than a cell.
			int step = re.JF(Math.Max(1d, CU.JH.F(searchStep / gridSize, 573, 611)));
			int radius = GetMaximalRadius(area);
			// collectedLines[0] feeds the ring search; collectedLines[1], limited by snapDistance,
			// feeds the intersection candidates.
			BM[] collectedLines = CollectLines(radius, lines, cellX, cellY);
			BM intersections = CalculateIntersections(collectedLines[1]);
			bool allowOverlaps;
			// Overlaps are never tolerated under strictArea or area.cij. Small grids tolerate them
			// (under 150 cells, for example 10 by 14 = 140), and larger grids follow
			// automaticGridSize.
			if (strictArea || (area != null && area.cij))
			{
				allowOverlaps = false;
			}
			else if (grid.width * grid.height < 150)
			{
				allowOverlaps = true;
			}
			else
			{
				allowOverlaps = automaticGridSize;
			}
			Candidate candidate = grid.FindPosition(obstacleGrid, cellX, cellY, step, radius, allowOverlaps, area, collectedLines[0], intersections, strictLines);
			if (candidate != null)
			{
				// Grid offsets are in cells, so they are scaled by the current gridSize into
				// coordinates before gridSize is restored.
				component.Move(grid.GetMovedX() * gridSize, grid.GetMovedY() * gridSize);
			}
			if (automaticGridSize)
			{
				gridSize = oldGridSize;
			}
			return candidate;
		}

		/// <summary>
		/// Splits lines into two lists of cell-space SnapLines. [0] holds those whose cell box
		/// meets the square of radius cells around (cellX, cellY), or all of them when radius is
		/// unlimited; [1] holds those within snapDistance, converted to cells. Each line must be
		/// horizontal or vertical, or an exception is thrown. At most 99 lines of each orientation
		/// are used, since each counter is tested after it is incremented.
		/// </summary>
		private BM[] CollectLines(int radius, BnL lines, int cellX, int cellY)
		{
			BM[] result = new BM[2];
			result[0] = new BM();
			result[1] = new BM();
			int horizontalCount = 0;
			int verticalCount = 0;
			rt cursor = ((rW) lines).g();
			while (cursor.R)
			{
				BW line = (BW) cursor.o();
				bool accepted;
				if (line.n.c != line.l.c)
				{
					if (line.n.D != line.l.D)
					{
						throw new Exception("found non horizontal/vertical line segment!");
					}
					horizontalCount++;
					accepted = horizontalCount < 100;
				}
				else
				{
					verticalCount++;
					accepted = verticalCount < 100;
				}
				if (!accepted)
				{
					continue;
				}
				SnapLine gridLine = ToGrid(line, gridSize);
				double minX = Math.Min(gridLine.n.ax, gridLine.l.ax);
				double maxX = Math.Max(gridLine.n.ax, gridLine.l.ax);
				double minY = Math.Min(gridLine.n.ay, gridLine.l.ay);
				double maxY = Math.Max(gridLine.n.ay, gridLine.l.ay);
				if (radius >= int.MaxValue)
				{
					result[0].Add(gridLine);
				}
				else
				{
					bool outside = cellX - radius > maxX || cellX + radius < minX || cellY - radius > maxY || cellY + radius < minY;
					if (!outside)
					{
						result[0].Add(gridLine);
					}
				}
				// Example: snapDistance 200 at gridSize 10 gives 20 cells; with cellX 5, a line
				// whose cells start at x 30 lies beyond 25 and stays out of [1].
				double snapRadius = Math.Floor(snapDistance / gridSize);
				bool far = cellX - snapRadius > maxX || cellX + snapRadius < minX || cellY - snapRadius > maxY || cellY + snapRadius < minY;
				if (!far)
				{
					result[1].Add(gridLine);
				}
			}
			return result;
		}

		/// <summary>
		/// Bv.I receives the lines and the collector; each pair it hands to IntersectionCollector.B
		/// that yields a crossing point becomes a two-line Candidate.
		/// </summary>
		private BM CalculateIntersections(BM lines)
		{
			IntersectionCollector collector = new IntersectionCollector();
			Bv.I(lines, collector);
			return collector.Candidates;
		}

		/// <summary>
		/// Places the component at the nearest ring offset where its grid clears the obstacles,
		/// ignoring lines, and returns whether a move was applied. Under strictArea or area.cij, a
		/// failed search is repeated once: obstacles are not filtered by the area, the radius is
		/// not capped by it, and area.a(false) is in force, with area.a(true) restored afterwards.
		/// </summary>
		private bool PlaceFreely(Component component, BnO area)
		{
			double oldGridSize = gridSize;
			BU bounds = component.Bounds;
			if (automaticGridSize)
			{
				gridSize = re.JF(CU.JH.F(pI.B((((Bp) bounds).J + 2 * componentDistance) * (((Bp) bounds).Y + 2 * componentDistance) / 150d, 'Ƣ', 464), 939, 1013));
			}
			gridSize = Math.Max(gridSize, (double) CalculateMinimalGridSize(component));
			if (area != null)
			{
				area.W(bounds, gridSize);
				if (!strictArea && !area.cij && area.G())
				{
					return false;
				}
			}
			BS center = new BS(bounds.R + 0.5 * bounds.cb, bounds.ca + 0.5 * bounds.cc);
			// Only obstacles that meet the area's box count here, so elements outside the area do
			// not block spots inside it.
			BM obstacles = CollectObstacles(area, component);
			OccupancyGrid obstacleGrid = CreateGrid(obstacles, 0d);
			BM ownElements = CollectOwnElements(component);
			// The own grid gets componentDistance of clearance around its nodes, which keeps that
			// gap to the obstacles.
			OccupancyGrid grid = CreateGrid(ownElements, componentDistance);
			int cellX = re.JF(Math.Floor(center.ax / gridSize));
			int cellY = re.JF(Math.Floor(center.ay / gridSize));
			int step = re.JF(Math.Max(1d, CU.JH.F(searchStep / gridSize, 395, 469)));
			int radius = GetMaximalRadius(area);
			bool allowOverlaps;
			if (strictArea || (area != null && area.cij))
			{
				allowOverlaps = false;
			}
			else if (grid.width * grid.height >= 150)
			{
				allowOverlaps = automaticGridSize;
			}
			else
			{
				allowOverlaps = true;
			}
			// A fit on ring 0 returns false, so a component that already fits where it is stays
			// unmoved and is reported as not placed.
			bool placed = grid.FindPosition(obstacleGrid, cellX, cellY, step, radius, area, allowOverlaps);
			if (placed)
			{
				component.Move(grid.GetMovedX() * gridSize, grid.GetMovedY() * gridSize);
			}
			else if (area != null && (strictArea || area.cij))
			{
				radius = GetMaximalRadius(null);
				obstacles = CollectObstacles(null, component);
				obstacleGrid = CreateGrid(obstacles, 0d);
				area.a(false);
				// The same grid can be reused because FindPosition first translates it so its
				// middle sits on (cellX, cellY); overlaps stay forbidden in the retry.
				placed = grid.FindPosition(obstacleGrid, cellX, cellY, step, radius, area, false);
				area.a(true);
				if (placed)
				{
					component.Move(grid.GetMovedX() * gridSize, grid.GetMovedY() * gridSize);
				}
			}
			if (automaticGridSize)
			{
				gridSize = oldGridSize;
			}
			return placed;
		}

		/// <summary>
		/// Turns a line's endpoints into cell indices by flooring each coordinate divided by
		/// gridSize. It keeps the priority of a SnapLine, uses 100 for any other line, and stores
		/// the input as Original. Example: (25, 7)-(95, 7) at gridSize 10 becomes (2, 0)-(9, 0).
		/// </summary>
		internal static SnapLine ToGrid(BW line, double gridSize)
		{
			int priority;
			if (line is SnapLine)
			{
				priority = ((SnapLine) line).Priority;
			}
			else
			{
				priority = 100;
			}
			BS start = line.n;
			BS end = line.l;
			BS gridStart = new BS((double) re.JF(Math.Floor(start.ax / gridSize)), (double) re.JF(Math.Floor(start.ay / gridSize)));
			BS gridEnd = new BS((double) re.JF(Math.Floor(end.ax / gridSize)), (double) re.JF(Math.Floor(end.ay / gridSize)));
			return new SnapLine(gridStart, gridEnd, priority, line);
		}

		/// <summary>
		/// Gathers the elements of every component other than the given one, fixed ones included,
		/// whose category is not ignored; with an area, only those meeting area.l are kept.
		/// </summary>
		private BM CollectObstacles(BnO area, Component component)
		{
			BM obstacles = new BM();
			BU areaBounds = area == null ? null : area.l;
			Bt componentCursor = chv.w();
			while (componentCursor.I)
			{
				Component other = (Component) componentCursor.t;
				if (other != component)
				{
					Bt elementCursor = other.Elements.w();
					while (elementCursor.I)
					{
						Element element = (Element) elementCursor.t;
						// Labels are tested first, so a label gets in only through IgnoreLabels;
						// types 1 and 0 are checked afterwards.
						if (!IgnoreLabels && element.IsLabel)
						{
							if (areaBounds == null || element.Intersects(areaBounds))
							{
								obstacles.Add(element);
							}
						}
						else if (!IgnoreEdges && element.type == 1)
						{
							if (areaBounds == null || element.Intersects(areaBounds))
							{
								obstacles.Add(element);
							}
						}
						else if (!IgnoreNodes && element.type == 0)
						{
							if (areaBounds == null || element.Intersects(areaBounds))
							{
								obstacles.Add(element);
							}
						}
						elementCursor.X();
					}
				}
				componentCursor.X();
			}
			return obstacles;
		}

		/// <summary>
		/// Uses the same category filter as CollectObstacles on the component's own elements, with
		/// no area check.
		/// </summary>
		private BM CollectOwnElements(Component component)
		{
			BM elements = new BM();
			Bt cursor = component.Elements.w();
			while (cursor.I)
			{
				Element element = (Element) cursor.t;
				if (!IgnoreLabels && element.IsLabel)
				{
					elements.Add(element);
				}
				else if (!IgnoreEdges && element.type == 1)
				{
					elements.Add(element);
				}
				else if (!IgnoreNodes && element.type == 0)
				{
					elements.Add(element);
				}
				cursor.X();
			}
			return elements;
		}

		/// <summary>
		/// Builds a grid covering all the elements in two passes: the first finds the cell bounds,
		/// the second writes the same shapes into the bits. Edges are traced segment by segment
		/// with RasterizeSegment, nodes are filled as boxes widened by margin, and other elements,
		/// or nodes when margin is 0, are filled as their plain boxes.
		/// </summary>
		private OccupancyGrid CreateGrid(BM elements, double margin)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			Bd.Ws rectangle = new Bd.Ws();
			Bt cursor = elements.w();
			while (cursor.I)
			{
				Element element = (Element) cursor.t;
				if (element.type == 1)
				{
					rq path = graph.gv((Bz) element.item);
					BI segments = path.qy();
					while (segments.I)
					{
						BW segment = segments.Y;
						minX = Math.Min(minX, re.JF(Math.Floor(segment.n.ax / gridSize)));
						maxX = Math.Max(maxX, re.JF(Math.Floor(segment.n.ax / gridSize)));
						minY = Math.Min(minY, re.JF(Math.Floor(segment.n.ay / gridSize)));
						maxY = Math.Max(maxY, re.JF(Math.Floor(segment.n.ay / gridSize)));
						minX = Math.Min(minX, re.JF(Math.Floor(segment.l.ax / gridSize)));
						maxX = Math.Max(maxX, re.JF(Math.Floor(segment.l.ax / gridSize)));
						minY = Math.Min(minY, re.JF(Math.Floor(segment.l.ay / gridSize)));
						maxY = Math.Max(maxY, re.JF(Math.Floor(segment.l.ay / gridSize)));
						segments.X();
					}
				}
				else if (margin > 0d && element.type == 0)
				{
					BU bounds = element.BoundingBox;
					// Example: a box starting at 12 with size 20 and margin 15 spans -3 to 47,
					// which covers cells -1 through 4 at gridSize 10.
					rectangle.s(bounds.J - margin, bounds.F - margin, ((Bp) bounds).Y + 2d * margin, ((Bp) bounds).J + 2d * margin);
					minX = Math.Min(re.JF(Math.Floor(rectangle.bs / gridSize)), minX);
					minY = Math.Min(re.JF(Math.Floor(rectangle.bt / gridSize)), minY);
					maxX = Math.Max(re.JF(Math.Floor((rectangle.bs + rectangle.bu) / gridSize)), maxX);
					maxY = Math.Max(re.JF(Math.Floor((rectangle.bt + rectangle.e) / gridSize)), maxY);
				}
				else
				{
					BU bounds = element.BoundingBox;
					rectangle.s(bounds.J, bounds.F, ((Bp) bounds).Y, ((Bp) bounds).J);
					minX = Math.Min(re.JF(Math.Floor(rectangle.bs / gridSize)), minX);
					minY = Math.Min(re.JF(Math.Floor(rectangle.bt / gridSize)), minY);
					maxX = Math.Max(re.JF(Math.Floor((rectangle.bs + rectangle.bu) / gridSize)), maxX);
					maxY = Math.Max(re.JF(Math.Floor((rectangle.bt + rectangle.e) / gridSize)), maxY);
				}
				cursor.X();
			}
			// Two extra cells are added on each side of the found bounds; SetCell and SetRow throw
			// for any cell outside the grid.
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			OccupancyGrid grid = new OccupancyGrid(this, minX, minY, maxX - minX, maxY - minY);
			Bt fillCursor = elements.w();
			while (fillCursor.I)
			{
				Element element = (Element) fillCursor.t;
				if (element.type == 1)
				{
					rq path = graph.gv((Bz) element.item);
					BI segments = path.qy();
					while (segments.I)
					{
						BW segment = segments.Y;
						RasterizeSegment(grid, segment.n.ax, segment.n.ay, segment.l.ax, segment.l.ay, gridSize);
						segments.X();
					}
				}
				else if (margin > 0d && element.type == 0)
				{
					BU bounds = element.BoundingBox;
					rectangle.s(bounds.J - margin, bounds.F - margin, ((Bp) bounds).Y + 2d * margin, ((Bp) bounds).J + 2d * margin);
					// The end arguments are one past the last covered cell, because FillRectangle
					// treats them as exclusive.
					grid.FillRectangle(re.JF(Math.Floor(rectangle.bs / gridSize)), re.JF(Math.Floor(rectangle.bt / gridSize)), 1 + re.JF(Math.Floor((rectangle.bs + rectangle.bu) / gridSize)), 1 + re.JF(Math.Floor((rectangle.bt + rectangle.e) / gridSize)));
				}
				else
				{
					BU bounds = element.BoundingBox;
					rectangle.s(bounds.J, bounds.F, ((Bp) bounds).Y, ((Bp) bounds).J);
					grid.FillRectangle(re.JF(Math.Floor(rectangle.bs / gridSize)), re.JF(Math.Floor(rectangle.bt / gridSize)), 1 + re.JF(Math.Floor((rectangle.bs + rectangle.bu) / gridSize)), 1 + re.JF(Math.Floor((rectangle.bt + rectangle.e) / gridSize)));
				}
				fillCursor.X();
			}
			// Without exact shapes, FillGaps also marks cells lying between occupied cells.
			if (!exactShapes)
			{
				grid.FillGaps();
			}
			return grid;
		}

		/// <summary>
		/// Marks the cells a segment passes through. A segment within one column or one row is
		/// filled as a strip. Otherwise the walk runs along the axis where pI.B reports the larger
		/// change, starting from the endpoint with the smaller cell index; for each column or row
		/// it marks the cells at the entry and exit coordinates, then marks the end cell.
		/// </summary>
		internal static void RasterizeSegment(OccupancyGrid grid, double x1, double y1, double x2, double y2, double gridSize)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			// The tolerance starts at 0.1 and is divided by 10 once per decimal digit of 1 +
			// re.JF(re.x(gridSize)), then capped at 1e-05. A one-digit count gives 0.01, which the
			// cap lowers to 1e-05; only a count of five or more digits goes lower.
			double epsilonX = 0.1;
			if (gridSize > 1d)
			{
				int digits = 1 + re.JF(re.x(gridSize));
				while (digits > 0)
				{
					epsilonX /= 10d;
					digits /= 10;
				}
			}
			epsilonX = Math.Min(epsilonX, 1e-05);
			double epsilonY = 0.1;
			if (gridSize > 1d)
			{
				int digits = 1 + re.JF(re.x(gridSize));
				while (digits > 0)
				{
					epsilonY /= 10d;
					digits /= 10;
				}
			}
			epsilonY = Math.Min(epsilonY, 1e-05);
			int startX = re.JF(Math.Floor(x1 / gridSize));
			int startY = re.JF(Math.Floor(y1 / gridSize));
			int endX = re.JF(Math.Floor(x2 / gridSize));
			int endY = re.JF(Math.Floor(y2 / gridSize));
			int cellsX = endX - startX;
			int cellsY = endY - startY;
			// A segment within one column is filled there from the lower to the higher row index,
			// inclusive.
			if (cellsX == 0 || pI.B(dx, 'ϸ', 907) < epsilonX)
			{
				grid.FillRectangle(startX, Math.Min(startY, endY), startX + 1, Math.Max(startY, endY) + 1);
				return;
			}
			if (cellsY == 0 || pI.B(dy, 'Ǻ', 393) < epsilonY)
			{
				grid.FillRectangle(Math.Min(startX, endX), startY, Math.Max(startX, endX) + 1, startY + 1);
				return;
			}
			// Example for the first branch: (0,0)-(30,12) at gridSize 10 has slope 0.4 and y steps
			// of 4. Columns 0 and 1 stay in row 0, column 2 runs from y 8 to 12 and marks rows 0
			// and 1, and the end cell (3,1) is marked last.
			if (pI.B(dx, 'ȴ', 583) > pI.B(dy, 'ǩ', 410))
			{
				if (startX <= endX)
				{
					double slope = dy / dx;
					double currentY = y1;
					double nextY = ((Math.Floor(x1 / gridSize) + 1d) * gridSize - x1) * slope + y1;
					double deltaY = gridSize * slope;
					int column = startX;
					while (column < endX)
					{
						int row = re.JF(Math.Floor(currentY / gridSize));
						int nextRow = re.JF(Math.Floor(nextY / gridSize));
						grid.SetCell(column, row, true);
						if (row != nextRow)
						{
							grid.SetCell(column, nextRow, true);
						}
						currentY = nextY;
						nextY += deltaY;
						column++;
					}
					int lastRow = re.JF(Math.Floor(currentY / gridSize));
					grid.SetCell(endX, lastRow, true);
					// The end cell is also marked when the accumulated y ends up in a different
					// row, so the segment's last cell is covered.
					if (lastRow != endY)
					{
						grid.SetCell(endX, endY, true);
					}
				}
				else
				{
					double slope = dy / dx;
					double currentY = y2;
					double nextY = ((Math.Floor(x2 / gridSize) + 1d) * gridSize - x2) * slope + y2;
					double deltaY = gridSize * slope;
					int column = endX;
					while (column < startX)
					{
						int row = re.JF(Math.Floor(currentY / gridSize));
						int nextRow = re.JF(Math.Floor(nextY / gridSize));
						grid.SetCell(column, row, true);
						if (row != nextRow && column < startX)
						{
							grid.SetCell(column, nextRow, true);
						}
						currentY = nextY;
						nextY += deltaY;
						column++;
					}
					int lastRow = re.JF(Math.Floor(currentY / gridSize));
					grid.SetCell(startX, lastRow, true);
					if (lastRow != startY)
					{
						grid.SetCell(startX, startY, true);
					}
				}
			}
			else
			{
				if (startY <= endY)
				{
					double slope = dx / dy;
					double currentX = x1;
					double nextX = ((Math.Floor(y1 / gridSize) + 1d) * gridSize - y1) * slope + x1;
					double deltaX = gridSize * slope;
					int row = startY;
					while (row < endY)
					{
						int column = re.JF(Math.Floor(currentX / gridSize));
						int nextColumn = re.JF(Math.Floor(nextX / gridSize));
						grid.SetCell(column, row, true);
						if (column != nextColumn)
						{
							grid.SetCell(nextColumn, row, true);
						}
						currentX = nextX;
						nextX += deltaX;
						row++;
					}
					int lastColumn = re.JF(Math.Floor(currentX / gridSize));
					grid.SetCell(lastColumn, endY, true);
					if (lastColumn != endX)
					{
						grid.SetCell(endX, endY, true);
					}
				}
				else
				{
					double slope = dx / dy;
					double currentX = x2;
					double nextX = ((Math.Floor(y2 / gridSize) + 1d) * gridSize - y2) * slope + x2;
					double deltaX = gridSize * slope;
					int row = endY;
					while (row < startY)
					{
						int column = re.JF(Math.Floor(currentX / gridSize));
						int nextColumn = re.JF(Math.Floor(nextX / gridSize));
						grid.SetCell(column, row, true);
						if (column != nextColumn)
						{
							grid.SetCell(nextColumn, row, true);
						}
						currentX = nextX;
						nextX += deltaX;
						row++;
					}
					int lastColumn = re.JF(Math.Floor(currentX / gridSize));
					grid.SetCell(lastColumn, startY, true);
					if (lastColumn != startX)
					{
						grid.SetCell(startX, startY, true);
					}
				}
			}
		}

		/// <summary>
		/// Compares B.l of the second candidate against the first, which reverses the order on that
		/// key relative to the Priority tie break that follows.
		/// </summary>
		private sealed class CandidateComparer : IComparer
		{
			public CandidateComparer()
			{
			}

			public int Compare(object first, object second)
			{
				int result = Bj.Y(((Candidate) second).B.l, ((Candidate) first).B.l);
				if (result != 0)
				{
					return result;
				}
				return Bj.Y(((Candidate) first).Priority, ((Candidate) second).Priority);
			}
		}

		internal sealed partial class Candidate
		{
			/// <summary>
			/// Cell coordinates of the candidate point, taken through re.JF.
			/// </summary>
			internal readonly int X;
			internal readonly int Y;
			/// <summary>
			/// Sum of both line priorities for an intersection, otherwise the single line's
			/// priority.
			/// </summary>
			internal readonly int Priority;

			private Candidate(BS point, int priority)
			{
				X = re.JF(point.ax);
				Y = re.JF(point.ay);
				Priority = priority;
				B = new BM();
			}

			/// <summary>
			/// B receives the one or two SnapLines the point lies on, which SnapToLines later
			/// walks.
			/// </summary>
			internal Candidate(BS point, int priority, SnapLine line) : this(point, priority)
			{
				B.Add(line);
			}

			internal Candidate(BS point, int priority, SnapLine first, SnapLine second) : this(point, priority)
			{
				B.Add(first);
				B.Add(second);
			}
		}

		/// <summary>
		/// Line carrying a priority and, for the cell copies made by ToGrid, the world line it came
		/// from in Original.
		/// </summary>
		internal sealed class SnapLine : BW
		{
			private readonly int priority;
			private readonly BW original;

			internal static readonly IComparer PriorityComparer = new LineComparer();

			internal SnapLine(BS start, BS end, int priority) : base(start, end)
			{
				// Lines built this way, such as alignment lines, have no Original; ToGrid later
				// wraps them and keeps them as Original.
				original = null;
				this.priority = priority;
			}

			internal SnapLine(BS start, BS end, int priority, BW original) : base(start, end)
			{
				this.priority = priority;
				this.original = original;
			}

			/// <summary>
			/// Horizontal here means both ends share ay.
			/// </summary>
			public override bool IsHorizontal
			{
				get
				{
					return n.ay == l.ay;
				}
			}

			public int Priority
			{
				get { return priority; }
			}

			public BW Original
			{
				get { return original; }
			}

			public override string ToString()
			{
				object[] parts = new object[5];
				parts[0] = n;
				parts[1] = " ";
				parts[2] = l;
				parts[3] = " priority: ";
				parts[4] = priority;
				return pI.W(parts, 'į', 349);
			}

			/// <summary>
			/// Apart from the type check, equality needs the same priority and both endpoints equal
			/// under Ua.U; Original is not compared.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (ReferenceEquals(this, obj))
				{
					return true;
				}
				if (obj == null || (object) BSd.E<object>(this, 151, 175) != (object) obj.GetType())
				{
					return false;
				}
				SnapLine other = (SnapLine) obj;
				if (priority != other.priority)
				{
					return false;
				}
				if (!Ua.U<object, object>(n, other.n, 586, 638))
				{
					return false;
				}
				return Ua.U<object, object>(l, other.l, 810, 798);
			}

			/// <summary>
			/// Mixes priority with both endpoints using the factor 31, over the same fields Equals
			/// compares.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = priority;
				hash = 31 * hash + OH.P<object>(n, 224, 208);
				hash = 31 * hash + OH.P<object>(l, 276, 292);
				return hash;
			}
		}

		/// <summary>
		/// Orders candidates by distance from center in buckets of 50 coordinate units (50 /
		/// gridSize cells), and inside a bucket by the same keys as CandidateComparer. At gridSize
		/// 10 a bucket is 5 cells, so distances 3 and 4.9 share bucket 0 and 5.1 falls into bucket
		/// 1. Without a center, every candidate lands in bucket 0.
		/// </summary>
		internal sealed class DistanceComparer : IComparer, Bj.WJ
		{
			private BS center;
			private readonly ComponentPlacer placer;

			internal DistanceComparer(ComponentPlacer placer)
			{
				this.placer = placer;
				center = null;
			}

			internal DistanceComparer(ComponentPlacer placer, double x, double y)
			{
				this.placer = placer;
				center = new BS(x, y);
			}

			public int Compare(object first, object second)
			{
				// Reads placer.gridSize at compare time, so the buckets follow the size set for
				// the current placement.
				double bucketSize = 50d / placer.gridSize;
				Candidate a = (Candidate) first;
				Candidate b = (Candidate) second;
				double distanceA = center != null ? BS.l(center.ax, center.ay, a.X, a.Y) : 0d;
				double distanceB = center != null ? BS.l(center.ax, center.ay, b.X, b.Y) : 0d;
				int bucketA = re.JF(Math.Floor(distanceA / bucketSize));
				int bucketB = re.JF(Math.Floor(distanceB / bucketSize));
				if (bucketA < bucketB)
				{
					return -1;
				}
				if (bucketA > bucketB)
				{
					return 1;
				}
				int result = Bj.Y(b.B.l, a.B.l);
				if (result != 0)
				{
					return result;
				}
				return Bj.Y(a.Priority, b.Priority);
			}
		}

		internal sealed partial class IntersectionCollector : Bv.Wf
		{
			public IntersectionCollector()
			{
				R = new BM();
			}

			/// <summary>
			/// Called with a pair of SnapLines; when BW.Y returns a point, adds a Candidate there
			/// holding both lines, with their priorities summed.
			/// </summary>
			public void B(object first, object second)
			{
				SnapLine a = (SnapLine) first;
				SnapLine b = (SnapLine) second;
				int priority = a.Priority + b.Priority;
				BS intersection = BW.Y(a, b);
				if (intersection != null)
				{
					R.Add(new Candidate(intersection, priority, a, b));
				}
			}

			public BM Candidates
			{
				get { return R; }
			}
		}

		/// <summary>
		/// Sorts lines whose S is true ahead of the rest, then by ascending Priority; equal keys
		/// compare as 0.
		/// </summary>
		private sealed class LineComparer : IComparer
		{
			public LineComparer()
			{
			}

			public int Compare(object first, object second)
			{
				SnapLine a = (SnapLine) first;
				SnapLine b = (SnapLine) second;
				if (a.S && !b.S)
				{
					return -1;
				}
				if (!a.S && b.S)
				{
					return 1;
				}
				int priorityA = a.Priority;
				int priorityB = b.Priority;
				if (priorityA < priorityB)
				{
					return -1;
				}
				if (priorityA > priorityB)
				{
					return 1;
				}
				return 0;
			}
		}

		internal sealed partial class Component
		{
			private bool isFixed;
			private object id;
			private readonly ComponentPlacer placer;

			/// <summary>
			/// Builds the element list for a node set: a type 0 element per node, a type 1 element
			/// per edge that passes edgeFilter and has both ends among the nodes, and a type 3
			/// element per entry of graph.gD for each such edge.
			/// </summary>
			internal Component(ComponentPlacer placer, object id, rr nodes, bool isFixed, Bx edgeFilter)
			{
				this.placer = placer;
				this.id = id;
				I = nodes;
				this.isFixed = isFixed;
				// nodeSet gives CreateElements a membership test, so edges leading out of the
				// component are dropped.
				rS nodeSet = GM.b();
				rG cursor = nodes.R();
				while (cursor.I)
				{
					rF node = cursor.a;
					nodeSet.k(node, true);
					cursor.X();
				}
				CreateElements(nodeSet, edgeFilter);
			}

			private void CreateElements(Bx nodeSet, Bx edgeFilter)
			{
				B = new BM();
				rK edges = new rK();
				// visited keeps an edge reached from both of its end nodes from being listed
				// twice.
				ra visited = GM.p();
				rG nodes = I.R();
				while (nodes.I)
				{
					rF node = nodes.a;
					rB edgeCursor = node.h();
					while (edgeCursor.I)
					{
						Bz edge = edgeCursor.x;
						if (!visited.z(edge))
						{
							edges.Add(edge);
							visited.k(edge, true);
						}
						edgeCursor.X();
					}
					Element element = new Element(placer, node, node, 0);
					B.Add(element);
					nodes.X();
				}
				rB cursor = edges.m();
				while (cursor.I)
				{
					Bz edge = cursor.x;
					// A null edgeFilter accepts every edge.
					if ((edgeFilter == null || edgeFilter.z(edge)) && nodeSet.z(edge.R) && nodeSet.z(edge.m))
					{
						Element element = new Element(placer, edge, edge, 1);
						B.Add(element);
						// Label elements are owned by their edge, so BoundingBox can compute their
						// layout from it.
						Cr[] labels = placer.graph.gD(edge);
						for (int i = 0; i < labels.Length; i++)
						{
							Cr label = labels[i];
							Element labelElement = new Element(placer, label, edge, 3);
							B.Add(labelElement);
						}
					}
					cursor.X();
				}
			}

			/// <summary>
			/// Zero offsets skip the walk; otherwise every element gets the same offset.
			/// </summary>
			public void Move(double dx, double dy)
			{
				if (dx != 0d || dy != 0d)
				{
					Bt cursor = B.w();
					while (cursor.I)
					{
						Element element = (Element) cursor.t;
						element.Move(dx, dy);
						cursor.X();
					}
				}
			}

			/// <summary>
			/// Union of all element boxes, recomputed from the graph on each read, so it reflects
			/// moves made so far.
			/// </summary>
			public BU Bounds
			{
				get
				{
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;
					Bt cursor = B.w();
					while (cursor.I)
					{
						Element element = (Element) cursor.t;
						BU bounds = element.BoundingBox;
						minX = Math.Min(minX, bounds.R);
						minY = Math.Min(minY, bounds.ca);
						maxX = Math.Max(maxX, bounds.R + bounds.cb);
						maxY = Math.Max(maxY, bounds.ca + bounds.cc);
						cursor.X();
					}
					return new BU(minX, minY, maxX - minX, maxY - minY);
				}
			}

			public object Id
			{
				get { return id; }
			}

			public bool Fixed
			{
				get { return isFixed; }
			}

			public rr Nodes
			{
				get { return I; }
			}

			public BM Elements
			{
				get { return B; }
			}
		}

		/// <summary>
		/// One piece of a component: type 0 wraps a node, type 1 an edge, type 3 an edge label
		/// owned by its edge, and type 2 a label whose owner is a node. For nodes and edges, owner
		/// is the item itself.
		/// </summary>
		internal sealed class Element : BL
		{
			internal object item;
			internal object owner;
			internal sbyte type;
			private readonly ComponentPlacer placer;

			internal Element(ComponentPlacer placer, object item, object owner, sbyte type)
			{
				this.placer = placer;
				this.item = item;
				this.owner = owner;
				this.type = type;
			}

			public bool IsLabel
			{
				get { return type == 2 || type == 3; }
			}

			/// <summary>
			/// Only nodes and edges are moved here; label types pass through unchanged.
			/// </summary>
			public void Move(double dx, double dy)
			{
				if (type == 1)
				{
					// The edge path is rebuilt point by point with the offset added, then written
					// back through graph.H.
					rq path = placer.graph.gS((Bz) item);
					BM points = new BM();
					By cursor = path.h();
					while (((Bt) cursor).I)
					{
						BS point = cursor.I;
						points.Add(new BS(point.ax + dx, point.ay + dy));
						cursor.X();
					}
					placer.graph.H((Bz) item, points);
					return;
				}
				if (type == 0)
				{
					BS location = placer.graph.i((rF) item);
					placer.graph.u((rF) item, new BS(location.ax + dx, location.ay + dy));
				}
			}

			/// <summary>
			/// An edge box encloses all its path points, a label box comes from the label's layout
			/// computed from its owner, and any other type reads the node layout from graph.gE.
			/// </summary>
			public BU BoundingBox
			{
				get
				{
					if (type == 1)
					{
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						rq path = placer.graph.gv((Bz) item);
						By cursor = path.h();
						while (((Bt) cursor).I)
						{
							BS point = cursor.I;
							minX = Math.Min(minX, point.ax);
							minY = Math.Min(minY, point.ay);
							maxX = Math.Max(maxX, point.ax);
							maxY = Math.Max(maxY, point.ay);
							cursor.X();
						}
						return new BU(minX, minY, maxX - minX, maxY - minY);
					}
					if (type == 3)
					{
						Bz edge = (Bz) owner;
						Cr label = (Cr) item;
						rC layout = label.r.o(label.a.Y, placer.graph.gk(edge), placer.graph.gE(edge.R), placer.graph.gE(edge.m), label.H);
						return layout.m;
					}
					if (type == 2)
					{
						rF node = (rF) owner;
						SU label = (SU) item;
						rC layout = label.g.B(label.a.Y, placer.graph.gE(node), label.H);
						return layout.m;
					}
					GL nodeLayout = placer.graph.gE(item);
					return new BU(nodeLayout.c, nodeLayout.f, nodeLayout.B, nodeLayout.h);
				}
			}

			/// <summary>
			/// An edge counts as intersecting when any path segment meets the rectangle, which is
			/// tighter than testing its box; other elements use BU.m on their box.
			/// </summary>
			public bool Intersects(BU rectangle)
			{
				if (type == 1)
				{
					rq path = placer.graph.gv((Bz) item);
					BI segments = path.qy();
					while (segments.I)
					{
						BW segment = segments.Y;
						if (segment.n(rectangle))
						{
							return true;
						}
						segments.X();
					}
					return false;
				}
				return BU.m(rectangle, BoundingBox);
			}
		}

		/// <summary>
		/// Bit grid of cells placed at (left, top) in cell coordinates, where bit (y - top) * width
		/// + (x - left) stands for cell (x, y). Moving the grid changes only left and top, so the
		/// bits stay where they are.
		/// </summary>
		internal sealed class OccupancyGrid
		{
			internal int width;
			internal int height;
			internal int left;
			internal int top;
			/// <summary>
			/// movedX and movedY sum every shift applied to left and top since construction; the
			/// placers scale them by gridSize to move the component.
			/// </summary>
			internal int movedX;
			internal int movedY;
			private pt cells;
			/// <summary>
			/// Fewest overlapping cells seen in the current search and the offset that produced
			/// them, applied by the allowOverlaps fallbacks.
			/// </summary>
			private int bestOverlap;
			private int bestDx;
			private int bestDy;
			private readonly ComponentPlacer placer;

			internal OccupancyGrid(ComponentPlacer placer, int left, int top, int width, int height)
			{
				this.placer = placer;
				this.width = width;
				this.height = height;
				this.left = left;
				movedX = 0;
				this.top = top;
				movedY = 0;
				cells = new pt(width * height);
			}

			internal int GetMovedX()
			{
				return movedX;
			}

			internal int GetMovedY()
			{
				return movedY;
			}

			/// <summary>
			/// Fills rows y1 to y2 - 1, each from x1 up to but not including x2.
			/// </summary>
			internal void FillRectangle(int x1, int y1, int x2, int y2)
			{
				for (int y = y1; y < y2; y++)
				{
					SetRow(x1, x2, y, true);
				}
			}

			/// <summary>
			/// Records the first and last occupied index for every row and column. Then, within
			/// each row, from each column whose vertical span covers that row, it fills forward
			/// while the following columns' spans cover it too.
			/// </summary>
			internal void FillGaps()
			{
				int[] rowStart = new int[height];
				int[] rowEnd = new int[height];
				int[] columnStart = new int[width];
				int[] columnEnd = new int[width];
				for (int i = 0; i < rowStart.Length; i++)
				{
					rowStart[i] = width;
					rowEnd[i] = -1;
				}
				for (int i = 0; i < columnStart.Length; i++)
				{
					columnStart[i] = height;
					columnEnd[i] = -1;
				}
				// The loop visits the indices returned by cells.x starting at 0 and stops at a
				// negative result.
				int index = cells.x(0);
				while (index >= 0)
				{
					// Index to column and row: with width 8, index 19 is column 3, row 2.
					int cellColumn = index % width;
					int cellRow = index / width;
					rowStart[cellRow] = Math.Min(rowStart[cellRow], cellColumn);
					columnStart[cellColumn] = Math.Min(columnStart[cellColumn], cellRow);
					rowEnd[cellRow] = Math.Max(rowEnd[cellRow], cellColumn);
					columnEnd[cellColumn] = Math.Max(columnEnd[cellColumn], cellRow);
					index = cells.x(index + 1);
				}
				int offset = 0;
				for (int row = 0; row < height; row++)
				{
					for (int column = rowStart[row]; column < rowEnd[row]; column++)
					{
						if (columnStart[column] > row || columnEnd[column] < row)
						{
							continue;
						}
						int end = column + 1;
						while (columnStart[end] <= row && columnEnd[end] >= row)
						{
							end++;
						}
						cells.N(offset + column, offset + end);
					}
					offset += width;
				}
			}

			/// <summary>
			/// Line-based search. After centering the grid on (cellX, cellY), it tries rings of
			/// growing distance for a spot on a line, and on a hit may switch to a nearby
			/// intersection of two lines. The grid stays shifted to the accepted spot, with movedX
			/// and movedY holding the offset.
			/// </summary>
			internal Candidate FindPosition(OccupancyGrid obstacles, int cellX, int cellY, int step, int radius, bool allowOverlaps, BnO area, BM lines, BM intersections, bool strictLines)
			{
				bestOverlap = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				// Moves the grid's middle onto the requested cell; movedX and movedY include this
				// shift.
				Translate(cellX - centerX, cellY - centerY);
				centerX = left + width / 2;
				centerY = top + height / 2;
				Candidate found = null;
				// Rings grow outward by step cells. When time runs out the loop ends, and
				// allowOverlaps can then apply the best partial result.
				for (int distance = 0; distance < radius; distance += step)
				{
					if (!placer.HasTimeLeft())
					{
						break;
					}
					found = FindPositionOnLines(obstacles, distance, area, lines, allowOverlaps, strictLines);
					if (found == null)
					{
						continue;
					}
					double foundDistance = pI.B((centerX - found.X) * (centerX - found.X) + (centerY - found.Y) * (centerY - found.Y), 'ţ', 273);
					if (intersections != null && !intersections.m)
					{
						// TryMove left the grid at found, so adding this difference moves it back
						// to the ring center, which intersection offsets are measured from.
						int backX = centerX - found.X;
						int backY = centerY - found.Y;
						left += backX;
						top += backY;
						movedX += backX;
						movedY += backY;
						IComparer comparer = new DistanceComparer(placer, centerX, centerY);
						intersections.E(comparer);
						Bt cursor = intersections.w();
						while (cursor.I)
						{
							Candidate intersection = (Candidate) cursor.t;
							// Only intersections that DistanceComparer orders before found are
							// tried, in sorted order.
							if (comparer.Compare(intersection, found) < 0)
							{
								// An intersection qualifies when it lies within max(snapDistance /
								// gridSize, foundDistance) of the center, or within 15 / gridSize
								// of found.
								bool near = BS.l(centerX, centerY, intersection.X, intersection.Y) < Math.Max(placer.snapDistance / placer.gridSize, foundDistance)
									|| BS.l(found.X, found.Y, intersection.X, intersection.Y) < 15d / placer.gridSize;
								if (near && TryMove(obstacles, intersection.X - centerX, intersection.Y - centerY, area, allowOverlaps))
								{
									return intersection;
								}
							}
							cursor.X();
						}
						// No intersection fit, so the grid moves forward to found again.
						left -= backX;
						top -= backY;
						movedX -= backX;
						movedY -= backY;
					}
					// A hit on ring 0 returns null, so PlaceOnLines reports no candidate for a
					// component whose current spot already lies on a line.
					if (distance == 0)
					{
						return null;
					}
					return found;
				}
				if (allowOverlaps)
				{
					left += bestDx;
					top += bestDy;
					movedX += bestDx;
					movedY += bestDy;
					return found;
				}
				return null;
			}

			/// <summary>
			/// Free search: centers the grid on (cellX, cellY) and tries rings of growing distance
			/// with SearchRing. Returns true when a ring beyond 0 fits and false when the start
			/// spot itself fits. When no ring fits and allowOverlaps is set, it applies the
			/// least-overlapping offset tried and returns true.
			/// </summary>
			internal bool FindPosition(OccupancyGrid obstacles, int cellX, int cellY, int step, int radius, BnO area, bool allowOverlaps)
			{
				bestOverlap = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				Translate(cellX - centerX, cellY - centerY);
				for (int distance = 0; distance < radius && placer.HasTimeLeft(); distance += step)
				{
					if (SearchRing(obstacles, 0, 0, distance, area, allowOverlaps))
					{
						return distance != 0;
					}
				}
				if (allowOverlaps)
				{
					left += bestDx;
					top += bestDy;
					movedX += bestDx;
					movedY += bestDy;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Finds a spot on one of lines at the given ring distance. Ring 0 only checks lines
			/// through the grid's middle. Other rings intersect a zO of that distance around the
			/// middle with each usable line, keep the points line.e accepts, sort them with
			/// DistanceComparer, and take the first one TryMove accepts.
			/// </summary>
			internal Candidate FindPositionOnLines(OccupancyGrid obstacles, int distance, BnO area, BM lines, bool allowOverlaps, bool strictLines)
			{
				int centerX = left + width / 2;
				int centerY = top + height / 2;
				if (distance == 0)
				{
					Bt cursor = lines.w();
					while (cursor.I)
					{
						SnapLine line = (SnapLine) cursor.t;
						// With strictLines, only lines whose S is true are used.
						if (!strictLines || line.S)
						{
							BS center = new BS(centerX, centerY);
							if (line.e(center) && TryMove(obstacles, 0, 0, area, allowOverlaps))
							{
								return new Candidate(center, line.Priority, line);
							}
						}
						cursor.X();
					}
					return null;
				}
				zO ring = new zO(new BS(centerX, centerY), distance);
				BM candidates = new BM();
				Bt lineCursor = lines.w();
				while (lineCursor.I)
				{
					SnapLine line = (SnapLine) lineCursor.t;
					if (!strictLines || line.S)
					{
						BS[] points;
						// Lines whose ends differ in c go to ring.Xo with their D value; the rest
						// go to ring.W with their c value.
						if (line.n.c != line.l.c)
						{
							points = ring.Xo(line.n.D);
						}
						else
						{
							points = ring.W(line.n.c);
						}
						if (points != null)
						{
							for (int i = 0; i < points.Length; i++)
							{
								if (line.e(points[i]))
								{
									int priority = line.Priority;
									candidates.Add(new Candidate(points[i], priority, line));
								}
							}
						}
					}
					lineCursor.X();
				}
				IComparer comparer = new DistanceComparer(placer);
				candidates.E(comparer);
				Bt candidateCursor = candidates.w();
				while (candidateCursor.I)
				{
					Candidate candidate = (Candidate) candidateCursor.t;
					if (TryMove(obstacles, candidate.X - centerX, candidate.Y - centerY, area, allowOverlaps))
					{
						return candidate;
					}
					candidateCursor.X();
				}
				return null;
			}

			/// <summary>
			/// Tries the grid at offsets on a ring of the given radius around (dx, dy), eight
			/// symmetric points per step, in the manner of a midpoint circle walk. Example for
			/// radius 2: (±2,0) and (0,±2) are tried first; error 4 then becomes 2 and (±1,±1) is
			/// tried; error becomes 5, minor reaches 2, and the walk stops.
			/// </summary>
			internal bool SearchRing(OccupancyGrid obstacles, int dx, int dy, int radius, BnO area, bool allowOverlaps)
			{
				if (radius == 0)
				{
					return TryMove(obstacles, dx, dy, area, allowOverlaps);
				}
				int major = radius;
				int minor = 0;
				int limit = radius * radius;
				int error = limit;
				while (major >= minor)
				{
					if (TryMove(obstacles, dx + major, dy + minor, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx + major, dy - minor, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx - major, dy + minor, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx - major, dy - minor, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx + minor, dy + major, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx + minor, dy - major, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx - minor, dy + major, area, allowOverlaps))
					{
						return true;
					}
					if (TryMove(obstacles, dx - minor, dy - major, area, allowOverlaps))
					{
						return true;
					}
					if (error >= limit)
					{
						error += 2 - 2 * major + 2 * minor;
						major--;
						minor++;
					}
					else
					{
						error += 1 + 2 * minor;
						minor++;
					}
				}
				return false;
			}

			/// <summary>
			/// Tries shifting the grid by (dx, dy); when an area is given, the grid's middle after
			/// the shift must pass area.a. Without overlap tolerance, any shared cell rejects the
			/// move. With it, the overlap count is stored as best when it is the lowest so far, but
			/// only zero overlap is accepted. A rejected move leaves left and top as they were.
			/// </summary>
			private bool TryMove(OccupancyGrid obstacles, int dx, int dy, BnO area, bool allowOverlaps)
			{
				BS center = new BS(dx + left + width * 0.5, dy + top + height * 0.5);
				if (area != null && !area.a(center))
				{
					return false;
				}
				if (!allowOverlaps)
				{
					return TryMoveWithoutOverlap(obstacles, dx, dy);
				}
				left += dx;
				top += dy;
				int overlap = CountOverlaps(obstacles);
				if (overlap < bestOverlap)
				{
					bestOverlap = overlap;
					bestDx = dx;
					bestDy = dy;
				}
				if (overlap == 0)
				{
					movedX += dx;
					movedY += dy;
					return true;
				}
				left -= dx;
				top -= dy;
				return false;
			}

			private bool TryMoveWithoutOverlap(OccupancyGrid obstacles, int dx, int dy)
			{
				left += dx;
				top += dy;
				if (!Overlaps(obstacles))
				{
					movedX += dx;
					movedY += dy;
					return true;
				}
				left -= dx;
				top -= dy;
				return false;
			}

			/// <summary>
			/// Counts cells occupied in both grids over the range they share.
			/// </summary>
			private int CountOverlaps(OccupancyGrid other)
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
						if (IsOccupied(x, y) && other.IsOccupied(x, y))
						{
							count++;
						}
					}
				}
				return count;
			}

			/// <summary>
			/// Cells outside the grid read as free.
			/// </summary>
			public bool IsOccupied(int x, int y)
			{
				if (x >= left && x < left + width && y >= top && y < top + height)
				{
					int index = (y - top) * width + x - left;
					return cells.G(index);
				}
				return false;
			}

			/// <summary>
			/// Writes one bit; a cell outside the grid throws IndexOutOfRangeException.
			/// </summary>
			public void SetCell(int x, int y, bool value)
			{
				if (x >= left && x < left + width && y >= top && y < top + height)
				{
					int index = (y - top) * width + x - left;
					if (value)
					{
						cells.V(index);
					}
					else
					{
						cells.K(index);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Sets or clears a run of cells in row y; a run reaching outside the grid throws
			/// instead.
			/// </summary>
			public void SetRow(int x1, int x2, int y, bool value)
			{
				// x2 is exclusive in the bit range, so a row may end exactly at the right edge.
				if (x1 >= left && x2 <= left + width && y >= top && y < top + height)
				{
					int from = (y - top) * width + x1 - left;
					int to = (y - top) * width + x2 - left;
					if (value)
					{
						cells.N(from, to);
					}
					else
					{
						cells.R(from, to);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Shifts the grid and records the shift in movedX and movedY.
			/// </summary>
			public void Translate(int dx, int dy)
			{
				left += dx;
				top += dy;
				movedX += dx;
				movedY += dy;
			}

			/// <summary>
			/// Returns early when the two grids' ranges do not meet. Otherwise it walks both grids'
			/// occupied cells inside the shared window in row-major order, each time advancing the
			/// grid whose cell comes first to the other's position, until both land on the same
			/// cell.
			/// </summary>
			public bool Overlaps(OccupancyGrid other)
			{
				if (other.left >= left + width || other.top >= top + height || other.left + other.width <= left || other.top + other.height <= top)
				{
					return false;
				}
				OccupancyGrid first = this;
				OccupancyGrid second = other;
				int minX = Math.Max(first.left, second.left);
				int maxX = Math.Min(first.left + first.width, second.left + second.width);
				int minY = Math.Max(first.top, second.top);
				int maxY = Math.Max(first.top + first.height, second.top + second.height);
				if (minX >= maxX || minY >= maxY)
				{
					return false;
				}
				int firstIndex = first.NextOccupied(minX, minY, minX, minY, maxX, maxY);
				int secondIndex = second.NextOccupied(minX, minY, minX, minY, maxX, maxY);
				while (firstIndex >= 0 && secondIndex >= 0)
				{
					int firstX = firstIndex % first.width + first.left;
					int secondX = secondIndex % second.width + second.left;
					int firstY = firstIndex / first.width + first.top;
					int secondY = secondIndex / second.width + second.top;
					if (firstY == secondY)
					{
						if (firstX == secondX)
						{
							return true;
						}
						if (firstX >= secondX)
						{
							secondIndex = second.NextOccupied(firstX, firstY, minX, minY, maxX, maxY);
						}
						else
						{
							firstIndex = first.NextOccupied(secondX, secondY, minX, minY, maxX, maxY);
						}
					}
					else if (firstY >= secondY)
					{
						secondIndex = second.NextOccupied(firstX, firstY, minX, minY, maxX, maxY);
					}
					else
					{
						firstIndex = first.NextOccupied(secondX, secondY, minX, minY, maxX, maxY);
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the local index of the first occupied cell at or after (x, y) within the
			/// window, or -1. The window bounds are converted to local columns and rows. An index
			/// outside the window moves to the start of the next row when it is at or past minX, or
			/// to minX in its row, before cells.x is asked again.
			/// </summary>
			public int NextOccupied(int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - left + (y - top) * width;
				minX -= left;
				maxX -= left;
				minY -= top;
				maxY -= top;
				bool inside = index >= 0 && index % width >= minX && index % width < maxX && index / width >= minY && index / width < maxY;
				while (true)
				{
					if (!inside)
					{
						if (index % width >= minX)
						{
							index += width - index % width;
						}
						else
						{
							index += minX - index % width;
						}
					}
					index = cells.x(index);
					if (index < 0)
					{
						return -1;
					}
					inside = index % width >= minX && index % width < maxX && index / width >= minY && index / width < maxY;
					if (inside)
					{
						return index;
					}
				}
			}

			/// <summary>
			/// Draws the grid as text: "x: " left " y: " top, then one line per row with '#' for
			/// occupied cells and '.' for free ones.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder(width * height + height + 1);
				int index = 0;
				for (int row = 0; row < height; row++)
				{
					for (int column = 0; column < width; column++)
					{
						if (!cells.G(index))
						{
							CB.M<StringBuilder>(builder, '.', 888, 'Ϳ');
						}
						else
						{
							CB.M<StringBuilder>(builder, '#', 989, 'Ϛ');
						}
						index++;
					}
					CB.M<StringBuilder>(builder, '\n', 876, 'ͫ');
				}
				object[] parts = new object[6];
				parts[0] = "x: ";
				parts[1] = left;
				parts[2] = " y: ";
				parts[3] = top;
				parts[4] = "\n";
				parts[5] = builder.ToString();
				return string.Concat(parts);
			}
		}
	}
}
