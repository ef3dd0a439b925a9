/*
 * Moves groups of graph nodes, with their edges and edge labels, onto a coarse occupancy grid so
 * that each movable group lands where its cells miss those of the other groups. The search runs
 * outward from the group's current center in rings of growing radius, under a shared time budget.
 * X (through r), r and M record startTime and graph, build the VTV groups held in ccy, and hand
 * each movable group to PlaceNearSegments or PlaceFreely. PlaceNearSegments snaps to horizontal or
 * vertical guide segments and their crossings. Both rasterize elements into VTd bitsets via
 * CreateGrid and t, search with VTd.Q or VTd.M, and move the real layout through VTV.M and VTb.S.
 * The gridSpacing field is shared by all of these and is replaced by a per-component value during
 * a placement when adaptive spacing is on.
 */
using System;
using System.Collections;

namespace B
{
	internal sealed partial class DjF
	{
		/// <summary>
		/// Largest grid side whose square still fits in an int: floor(sqrt(2147483647)) is 46340,
		/// and 46340 * 46340 stays below int.MaxValue. EstimateGridSpacing divides layout extents
		/// by it to keep cell counts bounded.
		/// </summary>
		private static readonly int MaxGridExtent = wF.Lu(Math.Floor(Math.Sqrt(2147483647.0)));

		/// <summary>
		/// Graph being laid out. r and M set it before any element reads positions, and VTV and VTb
		/// reach it through their owner.
		/// </summary>
		private wa graph;
		private bool skipHintAlignment;
		/// <summary>
		/// Created by r or M only when the graph yields a value for VK.a; h() is called on it and
		/// the field is cleared when that run ends.
		/// </summary>
		private Ga layoutHelper;
		private bool ignoreNodes;
		private bool ignoreEdges;
		/// <summary>
		/// Time stamp from wF.h() taken when r or M starts; Y() measures the budget against it.
		/// </summary>
		private long startTime;
		private bool addCenterLines;
		/// <summary>
		/// World units per grid cell. Placement code may replace it for one component and puts the
		/// old value back afterwards when adaptiveGridSpacing is on.
		/// </summary>
		private double gridSpacing = 10.0;
		/// <summary>
		/// Search distance limit in world units; int.MaxValue means no limit, see GetSearchRadius.
		/// </summary>
		private int maximumDistance = 2147483647;
		/// <summary>
		/// Distance in world units between consecutive search rings; it is converted to a cell
		/// count of at least 1.
		/// </summary>
		private int searchStep = 10;
		/// <summary>
		/// Clearance in world units kept around the moving component's nodes when its own grid is
		/// built.
		/// </summary>
		private int componentDistance = 15;
		/// <summary>
		/// World-unit reach around a component's center. Guide segments within it take part in
		/// crossing computation, and crossings within it may replace a found position in VTd.Q.
		/// </summary>
		private int segmentRange = 200;
		private bool ignoreLabels = true;
		/// <summary>
		/// Time budget compared against wF.h() - startTime by Y(). Once it is used up, no further
		/// component is placed and ring searches stop.
		/// </summary>
		private long maximumDuration = 1000L;
		private bool alignToSegments = true;
		private bool adaptiveGridSpacing = true;
		/// <summary>
		/// When false, CreateGrid fills enclosed gaps of each grid through VTd.f.
		/// </summary>
		private bool skipHoleFilling = true;

		/// <summary>
		/// The accessor pairs below each read or write one setting field as given, with no range
		/// check.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return skipHoleFilling;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value)
		{
			skipHoleFilling = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool k()
		{
			return adaptiveGridSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool value)
		{
			adaptiveGridSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool m()
		{
			return addCenterLines;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(bool value)
		{
			addCenterLines = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int j()
		{
			return segmentRange;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(int value)
		{
			segmentRange = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			return alignToSegments;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			alignToSegments = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return ignoreLabels;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(bool value)
		{
			ignoreLabels = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long c()
		{
			return maximumDuration;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(long value)
		{
			maximumDuration = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool o()
		{
			return ignoreNodes;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(bool value)
		{
			ignoreNodes = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			return ignoreEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			ignoreEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int n()
		{
			return componentDistance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			componentDistance = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return searchStep;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			searchStep = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return skipHintAlignment;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void g(bool value)
		{
			skipHintAlignment = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return maximumDistance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(int value)
		{
			maximumDistance = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return gridSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			gridSpacing = value;
		}

		/// <summary>
		/// Converts maximumDistance to whole cells, keeping int.MaxValue as unlimited, then caps
		/// the result by the hint's l() when a hint is given. Example: maximumDistance 200 and
		/// gridSpacing 10 give 20 cells, and a hint whose l() is 12 lowers that to 12.
		/// </summary>
		private int GetSearchRadius(DjH hint)
		{
			int limit;
			if (maximumDistance == int.MaxValue)
			{
				limit = int.MaxValue;
			}
			else
			{
				limit = wF.Lu(Math.Floor(maximumDistance / gridSpacing));
			}
			int radius = limit;
			if (hint != null)
			{
				radius = Math.Min(radius, hint.l());
			}
			return radius;
		}

		/// <summary>
		/// Nodes outside every listed component all share the string key, which r treats as the
		/// fixed id. The listed components keep their own objects as ids and are the ones that get
		/// moved. The node map from OQ is passed to TG once r returns.
		/// </summary>
		public void X(wa layoutGraph, ww[] fixedComponents, wS hints, wS segments)
		{
			wV componentIds = layoutGraph.OQ();
			string fixedId = "fixed component";
			for (int index = 0; index < fixedComponents.Length; index++)
			{
				ww component = fixedComponents[index];
				wU nodes = component.l();
				while (nodes.C)
				{
					wG node = nodes.f;
					componentIds.m((object)node, (object)component);
					nodes.T();
				}
			}
			wU allNodes = layoutGraph.OT();
			while (allNodes.C)
			{
				wG node = allNodes.f;
				if (componentIds.m((object)node) == null)
				{
					componentIds.m((object)node, (object)fixedId);
				}
				allNodes.T();
			}
			this.r(layoutGraph, componentIds, fixedId, hints, segments);
			layoutGraph.TG(componentIds);
		}

		/// <summary>
		/// Groups nodes by component id into VTV objects and flags the group whose id equals
		/// fixedComponentId as fixed. It then places each other group while time remains. Every
		/// node must carry an id, else an exception is thrown. hints and segmentsById are looked up
		/// by component id and may each be null.
		/// </summary>
		public void r(wa layoutGraph, DS componentIds, object fixedComponentId, wS hints, wS segmentsById)
		{
			startTime = wF.h();
			graph = layoutGraph;
			if (layoutGraph.BF(VK.a) != null)
			{
				layoutHelper = new Ga(layoutGraph);
			}
			// ids records each id once, in the order it is first met, and that order is the order
			// in which components are later placed.
			Dx ids = new Dx();
			UM nodesById = new UM();
			wU nodes = layoutGraph.OT();
			while (nodes.C)
			{
				wG node = nodes.f;
				object id = componentIds.m(node);
				if (id == null)
				{
					throw new Exception("found node without component id");
				}
				if (!nodesById.Bz(id))
				{
					ww componentNodes = new ww();
					componentNodes.Add(node);
					nodesById.T(id, componentNodes);
					ids.Add(id);
				}
				else
				{
					((ww)nodesById.JB(id)).Add(node);
				}
				nodes.T();
			}
			// ccy is rebuilt on each call, so only groups from this call act as obstacles for one
			// another.
			ccy = new Dx();
			Dq idCursor = ids.Y();
			while (idCursor.C)
			{
				object id = idCursor.M;
				ww componentNodes = (ww)nodesById.JB(id);
				DjF.VTV component = new DjF.VTV(this, id, componentNodes, object.Equals(id, fixedComponentId), null);
				ccy.Add(component);
				idCursor.T();
			}
			// With nodes, edges and labels all ignored there is nothing to rasterize, so no
			// component is moved.
			if (!ignoreEdges || !ignoreLabels || !ignoreNodes)
			{
				// centers collects the centers of components handled in this loop; with
				// addCenterLines, later components gain guide lines through them.
				Dx centers = new Dx();
				Dq components = ccy.Y();
				while (components.C)
				{
					DjF.VTV component = (DjF.VTV)components.M;
					// Y() is checked per component, so once the budget runs out the remaining
					// components keep their positions.
					if (!component.b() && Y())
					{
						Djb segments = segmentsById != null ? (Djb)segmentsById.JB(component.a()) : null;
						DjH hint = hints != null ? (DjH)hints.JB(component.a()) : null;
						if (segments == null)
						{
							PlaceFreely(component, hint);
						}
						else
						{
							DP bounds = component.d();
							if (addCenterLines)
							{
								// The lines are added to the caller's own segment collection, so
								// they remain in it after this call.
								AddCenterLines(bounds, segments, centers);
							}
							// A null result means no segment position was taken, and the component
							// is placed freely instead.
							DjF.Vey position = PlaceNearSegments(component, hint, segments, false);
							if (position == null)
							{
								PlaceFreely(component, hint);
							}
							else if (alignToSegments)
							{
								AlignToSegments(component, position);
							}
						}
						// The center is recorded whether or not either placement actually moved
						// the component.
						DP placedBounds = component.d();
						DV center = new DV(placedBounds.h + 0.5 * ((Dt)placedBounds).C, placedBounds.C + 0.5 * ((Dt)placedBounds).f);
						centers.Add(center);
					}
					components.T();
				}
			}
			if (layoutHelper != null)
			{
				layoutHelper.h();
				layoutHelper = null;
			}
		}

		/// <summary>
		/// Places one group of nodes against a fixed group made of every graph node in
		/// fixedNodeSet; the node list itself serves as the group id. edgeFilter limits which edges
		/// join either group's elements. After placement the group is also pulled into the hint's
		/// area when alignToSegments is on and skipHintAlignment is off.
		/// </summary>
		public void M(wa layoutGraph, DS fixedNodeSet, DS edgeFilter, ww componentNodes, DjH hint, Djb segments, bool filterSegments)
		{
			startTime = wF.h();
			graph = layoutGraph;
			if (layoutGraph.BF(VK.a) != null)
			{
				layoutHelper = new Ga(layoutGraph);
			}
			ccy = new Dx();
			// The movable group is added first and the fixed group second, which is the order of
			// the loop below; the loop skips the fixed group by its flag.
			ccy.Add(new DjF.VTV(this, componentNodes, componentNodes, false, edgeFilter));
			ww fixedNodes = new ww();
			wU nodes = layoutGraph.OT();
			while (nodes.C)
			{
				wG node = nodes.f;
				if (fixedNodeSet.p(node))
				{
					fixedNodes.Add(node);
				}
				nodes.T();
			}
			ccy.Add(new DjF.VTV(this, fixedNodes, fixedNodes, true, edgeFilter));
			if (!ignoreEdges || !ignoreLabels || !ignoreNodes)
			{
				Dq components = ccy.Y();
				while (components.C)
				{
					DjF.VTV component = (DjF.VTV)components.M;
					if (!component.b() && Y())
					{
						// A null or empty (A) segment set goes straight to free placement.
						if (segments == null || segments.A)
						{
							PlaceFreely(component, hint);
						}
						else
						{
							DjF.Vey position = PlaceNearSegments(component, hint, segments, filterSegments);
							if (position == null)
							{
								PlaceFreely(component, hint);
							}
							else if (alignToSegments)
							{
								AlignToSegments(component, position);
							}
						}
						if (alignToSegments && !skipHintAlignment)
						{
							AlignToHint(component, hint);
						}
					}
					components.T();
				}
			}
			if (layoutHelper != null)
			{
				layoutHelper.h();
				layoutHelper = null;
			}
		}

		private void AddCenterLines(DP bounds, Djb segments, Dx centers)
		{
			Dq cursor = centers.Y();
			while (cursor.C)
			{
				DV center = (DV)cursor.M;
				double distance = X(bounds, center);
				if (distance < 500.0)
				{
					segments.Add(new DjF.Vel(new DV(center.bd - 5000.0, center.r), new DV(center.bd + 5000.0, center.r), wF.Lu(distance)));
					segments.Add(new DjF.Vel(new DV(center.bd, center.r - 5000.0), new DV(center.bd, center.r + 5000.0), wF.Lu(distance)));
				}
				cursor.T();
			}
		}

		/// <summary>
		/// Sorts crossings so that those joining more segments come first, with ties going to the
		/// lower priority.
		/// </summary>
		internal void b(Dx crossings)
		{
			crossings.ae(new DjF.Veh());
		}

		/// <summary>
		/// Distance from a point to a rectangle: 0 when bounds.b reports the point inside,
		/// otherwise the least of its distances to the four sides, each measured by P. Example: for
		/// a 10 by 10 box at the origin and the point (13, 4), the right side is nearest and gives
		/// 3.
		/// </summary>
		internal static double X(DP bounds, DV point)
		{
			if (bounds.b(point.bd, point.r))
			{
				return 0.0;
			}
			DV topLeft = new DV(bounds.U, bounds.Q);
			DV bottomLeft = new DV(topLeft.bd, topLeft.r + bounds.O);
			DV bottomRight = new DV(bottomLeft.bd + bounds.L, bottomLeft.r);
			DV topRight = new DV(bottomRight.bd, topLeft.r);
			double distance = double.MaxValue;
			Di left = new Di(topLeft, bottomLeft);
			distance = Math.Min(distance, P(left, point));
			Di right = new Di(topRight, bottomRight);
			distance = Math.Min(distance, P(right, point));
			Di top = new Di(topLeft, topRight);
			distance = Math.Min(distance, P(top, point));
			Di bottom = new Di(bottomLeft, bottomRight);
			distance = Math.Min(distance, P(bottom, point));
			return distance;
		}

		/// <summary>
		/// Snaps the component's center onto each segment behind the chosen position, using the
		/// segment's source b() in world units rather than its grid copy. A vertical source shifts
		/// only x, and any other source shifts only y. The center is measured once before the loop;
		/// at a crossing of one vertical and one horizontal segment each axis is moved once, so the
		/// earlier measurement still holds for the axis being moved.
		/// </summary>
		private void AlignToSegments(DjF.VTV component, DjF.Vey position)
		{
			DP bounds = component.d();
			DV center = new DV(bounds.h + 0.5 * ((Dt)bounds).C, bounds.C + 0.5 * ((Dt)bounds).f);
			if (!position.i.A)
			{
				Dq cursor = position.i.Y();
				while (cursor.C)
				{
					DjF.Vel segment = (DjF.Vel)cursor.M;
					Di original = segment.b();
					if (original.N.V == original.L.V)
					{
						component.M(original.N.V - center.V, 0.0);
					}
					else
					{
						component.M(0.0, original.N.b - center.b);
					}
					cursor.T();
				}
			}
		}

		/// <summary>
		/// Moves the component toward the hint's area y along each axis on its own. If the area is
		/// narrower than the component, the two centers are matched. Otherwise the component is
		/// pushed in just far enough past whichever side sticks out. Example: an area spanning x 0
		/// to 100 and a component spanning -20 to 30 move the component right by 20. Nothing
		/// happens when area.a(bounds) holds or hint.G is set.
		/// </summary>
		private void AlignToHint(DjF.VTV component, DjH hint)
		{
			if (hint == null || hint.y == null || hint.G)
			{
				return;
			}
			DP area = hint.y;
			DV areaCenter = new DV(area.h + 0.5 * ((Dt)area).C, area.C + 0.5 * ((Dt)area).f);
			DP bounds = component.d();
			DV center = new DV(bounds.h + 0.5 * ((Dt)bounds).C, bounds.C + 0.5 * ((Dt)bounds).f);
			if (area.a(bounds))
			{
				return;
			}
			if (area.L < bounds.L)
			{
				component.M(areaCenter.bd - center.bd, 0.0);
			}
			else if (area.h > bounds.h)
			{
				component.M(area.h - bounds.h, 0.0);
			}
			else if (area.h + ((Dt)area).C < bounds.h + ((Dt)bounds).C)
			{
				component.M(area.h + ((Dt)area).C - bounds.h - ((Dt)bounds).C, 0.0);
			}
			if (area.O < bounds.O)
			{
				component.M(0.0, areaCenter.r - center.r);
			}
			else if (area.C > bounds.C)
			{
				component.M(0.0, area.C - bounds.C);
			}
			else if (area.C + ((Dt)area).f < bounds.C + ((Dt)bounds).f)
			{
				component.M(0.0, area.C + ((Dt)area).f - bounds.C - ((Dt)bounds).f);
			}
		}

		/// <summary>
		/// Distance from a point to a segment. After the start is moved to the origin, a
		/// non-positive dot product with the direction puts the point before the start, giving its
		/// distance to the start. Otherwise the vector is turned to run from the point to the end,
		/// and a non-positive second dot product puts it past the end. In between, the squared
		/// projection is subtracted to leave the perpendicular part. Example: segment (0,0)-(10,0)
		/// and point (5,3) give dot 50, projection 2500/100 = 25, then 25 + 9 - 25 = 9, distance 3.
		/// </summary>
		internal static double P(Di segment, DV point)
		{
			double x1 = segment.N.bd;
			double x2 = segment.L.bd;
			double y1 = segment.N.r;
			double y2 = segment.L.r;
			double px = point.V;
			double py = point.b;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projection = 0.0;
			double dot = px * x2 + py * y2;
			if (dot > 0.0)
			{
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0.0)
				{
					projection = 0.0;
				}
				else
				{
					projection = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double squared = px * px + py * py - projection;
			// Rounding can push the difference slightly below zero, which would make Math.Sqrt
			// return NaN.
			if (squared < 0.0)
			{
				return 0.0;
			}
			return Math.Sqrt(squared);
		}

		/// <summary>
		/// True while the time since startTime, as measured by wF.h(), is below maximumDuration;
		/// checked before each component and each search ring.
		/// </summary>
		internal bool Y()
		{
			return wF.h() - startTime < maximumDuration;
		}

		/// <summary>
		/// Lower bound on the cell size, so that a grid spanning all other components plus this one
		/// stays within MaxGridExtent cells per side. The formula reduces to floor(6 * max(width,
		/// height) / 46340). Example: a width of 463400 gives ratio 10 and 5*10 + 10 = 60, so cells
		/// are at least 60 units wide and the side is about 7723 cells. Extents below 7724 units
		/// yield 0, which leaves gridSpacing as it is.
		/// </summary>
		private int EstimateGridSpacing(DjF.VTV component)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			Dq cursor = ccy.Y();
			while (cursor.C)
			{
				DjF.VTV other = (DjF.VTV)cursor.M;
				if (other != component)
				{
					DP bounds = other.d();
					minX = Math.Min(minX, bounds.h);
					minY = Math.Min(minY, bounds.C);
					maxX = Math.Max(maxX, bounds.h + ((Dt)bounds).C);
					maxY = Math.Max(maxY, bounds.C + ((Dt)bounds).f);
				}
				cursor.T();
			}
			DP own = component.d();
			double width = maxX - minX + ((Dt)own).C;
			double height = maxY - minY + ((Dt)own).f;
			double ratio = Math.Max(width / MaxGridExtent, height / MaxGridExtent);
			return wF.Lu(Math.Floor(Math.Max(5.0 * ratio + width / MaxGridExtent, 5.0 * ratio + height / MaxGridExtent)));
		}

		/// <summary>
		/// Tries to land the component's center on one of the guide segments or their crossings. It
		/// builds an obstacle grid from all other components without margin, and a grid of the
		/// component's own elements inflated by componentDistance. When aligning to a non-empty
		/// segment set, one cell width is added to that margin. VTd.Q then searches outward. On
		/// success the component is moved by the grid's accumulated cell offset times gridSpacing;
		/// null means no segment position was accepted.
		/// </summary>
		private DjF.Vey PlaceNearSegments(DjF.VTV component, DjH hint, Djb segments, bool filterSegments)
		{
			DP bounds = component.d();
			double previousSpacing = gridSpacing;
			if (adaptiveGridSpacing)
			{
				// Picks a cell size so that the component plus clearance covers roughly 150 cells.
				// Example: a 100 by 100 component with componentDistance 15 gives
				// sqrt(130*130/150) = 10.6, rounded up to 11, which is about 12 by 12 cells.
				gridSpacing = wF.Lu(Math.Ceiling(Math.Sqrt((bounds.O + 2 * componentDistance) * (bounds.L + 2 * componentDistance) / 150.0)));
			}
			gridSpacing = Math.Max(gridSpacing, EstimateGridSpacing(component));
			if (hint != null)
			{
				hint.t(bounds, gridSpacing);
				// When hint alignment is active and hint.G is not set, a true Y() after t ends the
				// attempt with null, and the callers then fall back to free placement.
				if (!skipHintAlignment && !hint.G && hint.Y())
				{
					return null;
				}
			}
			DV center = new DV(bounds.h + 0.5 * ((Dt)bounds).C, bounds.C + 0.5 * ((Dt)bounds).f);
			// Obstacles here come from everywhere, regardless of the hint's area; PlaceFreely
			// limits them to that area on its first try.
			Dx obstacles = CollectObstacles(null, component);
			DjF.VTd obstacleGrid = this.CreateGrid(obstacles, 0.0);
			Dx ownElements = CollectOwnElements(component);
			double margin = componentDistance;
			double extraMargin;
			if (segments.A)
			{
				extraMargin = 0.0;
			}
			else if (alignToSegments)
			{
				extraMargin = gridSpacing;
			}
			else
			{
				extraMargin = 0.0;
			}
			DjF.VTd componentGrid = this.CreateGrid(ownElements, margin + extraMargin);
			// Grid coordinates of the center. Math.Floor keeps negative coordinates in the right
			// cell: -5 / 10 gives cell -1, not 0.
			int centerX = wF.Lu(Math.Floor(center.bd / gridSpacing));
			int centerY = wF.Lu(Math.Floor(center.r / gridSpacing));
			// Ring step in cells, never below 1: a searchStep of 10 gives 1 cell at spacing 11 and
			// 4 cells at spacing 3.
			int step = wF.Lu(Math.Max(1.0, Math.Ceiling(searchStep / gridSpacing)));
			int radius = GetSearchRadius(hint);
			// Element 0 holds the segments within the search radius and is searched. Element 1
			// holds those within segmentRange and only feeds crossing detection.
			Dx[] segmentSets = this.CollectSegments(radius, segments, centerX, centerY);
			Dx crossings = ComputeIntersections(segmentSets[1]);
			bool minimizeOverlap;
			// Best-overlap mode is off whenever hints are skipped or hint.G is set. Otherwise it
			// is forced on for small grids of under 150 cells and left to adaptiveGridSpacing for
			// larger ones.
			if (skipHintAlignment)
			{
				minimizeOverlap = false;
			}
			else if (hint != null && hint.G)
			{
				minimizeOverlap = false;
			}
			else if (componentGrid.o * componentGrid.cde < 150)
			{
				minimizeOverlap = true;
			}
			else
			{
				minimizeOverlap = adaptiveGridSpacing;
			}
			DjF.Vey position = componentGrid.Q(obstacleGrid, centerX, centerY, step, radius, minimizeOverlap, hint, segmentSets[0], crossings, filterSegments);
			if (position != null)
			{
				// U() and Y() return the grid's total shift in cells since CreateGrid, so
				// multiplying by gridSpacing gives the world offset.
				component.M(componentGrid.U() * gridSpacing, componentGrid.Y() * gridSpacing);
			}
			if (adaptiveGridSpacing)
			{
				gridSpacing = previousSpacing;
			}
			return position;
		}

		/// <summary>
		/// Converts guide segments to grid units and splits them into two lists, keeping only
		/// axis-parallel ones; a segment that is neither horizontal nor vertical throws. At most 99
		/// horizontal and 99 vertical segments are taken, counted in iteration order, whether or
		/// not they pass the distance tests afterwards.
		/// </summary>
		private Dx[] CollectSegments(int radius, Djb segments, int centerX, int centerY)
		{
			Dx[] result = new Dx[2];
			result[0] = new Dx();
			result[1] = new Dx();
			int horizontalCount = 0;
			int verticalCount = 0;
			wq cursor = ((wi)segments).B();
			while (cursor.M)
			{
				Di segment = (Di)cursor.m();
				bool accepted;
				if (segment.N.V != segment.L.V)
				{
					if (segment.N.b != segment.L.b)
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
				DjF.Vel gridSegment = r(segment, gridSpacing);
				double minX = Math.Min(gridSegment.N.bd, gridSegment.L.bd);
				double maxX = Math.Max(gridSegment.N.bd, gridSegment.L.bd);
				double minY = Math.Min(gridSegment.N.r, gridSegment.L.r);
				double maxY = Math.Max(gridSegment.N.r, gridSegment.L.r);
				if (radius >= int.MaxValue)
				{
					result[0].Add(gridSegment);
				}
				else
				{
					// A segment is dropped only when its grid box lies wholly outside the square
					// of half-size radius around the center; an unlimited radius keeps every
					// segment.
					bool outsideRadius = centerX - radius > maxX || centerX + radius < minX || centerY - radius > maxY || centerY + radius < minY;
					if (!outsideRadius)
					{
						result[0].Add(gridSegment);
					}
				}
				// segmentRange expressed in cells: 200 units at spacing 10 give 20.
				double range = Math.Floor(segmentRange / gridSpacing);
				bool outsideRange = centerX - range > maxX || centerX + range < minX || centerY - range > maxY || centerY + range < minY;
				if (!outsideRange)
				{
					result[1].Add(gridSegment);
				}
			}
			return result;
		}

		/// <summary>
		/// DK.e hands segments to the collector's L two at a time, and L records a Vey whenever
		/// Di.M returns a crossing point.
		/// </summary>
		private Dx ComputeIntersections(Dx segments)
		{
			DjF.Vez collector = new DjF.Vez();
			DK.e(segments, collector);
			return collector.a();
		}

		/// <summary>
		/// Moves the component to the nearest spot around its center where its own grid, inflated
		/// by componentDistance, misses the other components' elements. When the hint has an area,
		/// only obstacles touching that area count on the first try. Returns what the grid search
		/// reports, so a fit at the starting spot yields false and no move.
		/// </summary>
		private bool PlaceFreely(DjF.VTV component, DjH hint)
		{
			double previousSpacing = gridSpacing;
			DP bounds = component.d();
			if (adaptiveGridSpacing)
			{
				gridSpacing = wF.Lu(Math.Ceiling(Math.Sqrt((bounds.O + 2 * componentDistance) * (bounds.L + 2 * componentDistance) / 150.0)));
			}
			gridSpacing = Math.Max(gridSpacing, (double)EstimateGridSpacing(component));
			if (hint != null)
			{
				hint.t(bounds, gridSpacing);
				if (!skipHintAlignment && !hint.G && hint.Y())
				{
					return false;
				}
			}
			DV center = new DV(bounds.h + 0.5 * ((Dt)bounds).C, bounds.C + 0.5 * ((Dt)bounds).f);
			Dx obstacles = CollectObstacles(hint, component);
			DjF.VTd obstacleGrid = this.CreateGrid(obstacles, 0.0);
			Dx ownElements = CollectOwnElements(component);
			DjF.VTd componentGrid = this.CreateGrid(ownElements, componentDistance);
			int centerX = wF.Lu(Math.Floor(center.bd / gridSpacing));
			int centerY = wF.Lu(Math.Floor(center.r / gridSpacing));
			int step = wF.Lu(Math.Max(1.0, Math.Ceiling(searchStep / gridSpacing)));
			int radius = GetSearchRadius(hint);
			bool minimizeOverlap;
			if (skipHintAlignment)
			{
				minimizeOverlap = false;
			}
			else if (hint != null && hint.G)
			{
				minimizeOverlap = false;
			}
			else if (componentGrid.o * componentGrid.cde >= 150)
			{
				minimizeOverlap = adaptiveGridSpacing;
			}
			else
			{
				minimizeOverlap = true;
			}
			bool placed = componentGrid.M(obstacleGrid, centerX, centerY, step, radius, hint, minimizeOverlap);
			if (placed)
			{
				component.M(componentGrid.U() * gridSpacing, componentGrid.Y() * gridSpacing);
			}
			else if (hint != null && (skipHintAlignment || hint.G))
			{
				radius = GetSearchRadius((DjH)null);
				obstacles = CollectObstacles(null, component);
				obstacleGrid = this.CreateGrid(obstacles, 0.0);
				hint.a(false);
				placed = componentGrid.M(obstacleGrid, centerX, centerY, step, radius, hint, false);
				hint.a(true);
				if (placed)
				{
					component.M(componentGrid.U() * gridSpacing, componentGrid.Y() * gridSpacing);
				}
			}
			if (adaptiveGridSpacing)
			{
				gridSpacing = previousSpacing;
			}
			return placed;
		}

		/// <summary>
		/// Snaps both endpoints to the cells that contain them and keeps the original as source, so
		/// AlignToSegments can later work in world coordinates. The priority is kept from a Vel and
		/// is 100 for any other segment. Example: at spacing 10, (25, -3)-(25, 40) becomes (2,
		/// -1)-(2, 4).
		/// </summary>
		internal static DjF.Vel r(Di segment, double spacing)
		{
			int priority;
			if (segment is DjF.Vel)
			{
				priority = ((DjF.Vel)segment).a();
			}
			else
			{
				priority = 100;
			}
			DV start = segment.N;
			DV end = segment.L;
			DV gridStart = new DV((double)wF.Lu(Math.Floor(start.bd / spacing)), (double)wF.Lu(Math.Floor(start.r / spacing)));
			DV gridEnd = new DV((double)wF.Lu(Math.Floor(end.bd / spacing)), (double)wF.Lu(Math.Floor(end.r / spacing)));
			return new DjF.Vel(gridStart, gridEnd, priority, segment);
		}

		/// <summary>
		/// Gathers the obstacle elements of every other component, fixed or not. Labels count
		/// unless ignoreLabels is set, edges (G 1) unless ignoreEdges, and nodes (G 0) unless
		/// ignoreNodes. When the hint has an area y, only elements for which j(area) holds are
		/// kept.
		/// </summary>
		private Dx CollectObstacles(DjH hint, DjF.VTV component)
		{
			Dx obstacles = new Dx();
			DP area;
			if (hint != null)
			{
				area = hint.y;
			}
			else
			{
				area = null;
			}
			Dq components = ccy.Y();
			while (components.C)
			{
				DjF.VTV other = (DjF.VTV)components.M;
				if (other != component)
				{
					Dq elements = other.c().Y();
					while (elements.C)
					{
						DjF.VTb element = (DjF.VTb)elements.M;
						bool include;
						if (!ignoreLabels && element.a())
						{
							include = true;
						}
						else if (!ignoreEdges && element.G == 1)
						{
							include = true;
						}
						else
						{
							include = !ignoreNodes && element.G == 0;
						}
						if (include && (area == null || element.j(area)))
						{
							obstacles.Add(element);
						}
						elements.T();
					}
				}
				components.T();
			}
			return obstacles;
		}

		/// <summary>
		/// Applies the same kind filter as CollectObstacles to the component's own elements, with
		/// no area test.
		/// </summary>
		private Dx CollectOwnElements(DjF.VTV component)
		{
			Dx elements = new Dx();
			Dq cursor = component.c().Y();
			while (cursor.C)
			{
				DjF.VTb element = (DjF.VTb)cursor.M;
				if (!ignoreLabels && element.a())
				{
					elements.Add(element);
				}
				else if (!ignoreEdges && element.G == 1)
				{
					elements.Add(element);
				}
				else if (!ignoreNodes && element.G == 0)
				{
					elements.Add(element);
				}
				cursor.T();
			}
			return elements;
		}

		/// <summary>
		/// Builds a grid just large enough for the elements. A first pass finds the covered cell
		/// range, which is padded by two cells on every side. A second pass marks cells: edges
		/// segment by segment through t, nodes as their box grown by margin when margin is
		/// positive, and labels (and nodes at zero margin) as their plain box. Margin is applied to
		/// nodes only, not to edges or labels. Unless skipHoleFilling is set, f then fills enclosed
		/// empty cells.
		/// </summary>
		private DjF.VTd CreateGrid(Dx elements, double margin)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			Db.dR rect = new Db.dR();
			Dq cursor = elements.Y();
			while (cursor.C)
			{
				DjF.VTb element = (DjF.VTb)cursor.M;
				if (element.G == 1)
				{
					wE path = graph.oU((Dz)element.P);
					DR pathSegments = path.tk();
					while (pathSegments.C)
					{
						Di segment = pathSegments.N;
						minX = Math.Min(minX, wF.Lu(Math.Floor(segment.N.bd / gridSpacing)));
						maxX = Math.Max(maxX, wF.Lu(Math.Floor(segment.N.bd / gridSpacing)));
						minY = Math.Min(minY, wF.Lu(Math.Floor(segment.N.r / gridSpacing)));
						maxY = Math.Max(maxY, wF.Lu(Math.Floor(segment.N.r / gridSpacing)));
						minX = Math.Min(minX, wF.Lu(Math.Floor(segment.L.bd / gridSpacing)));
						maxX = Math.Max(maxX, wF.Lu(Math.Floor(segment.L.bd / gridSpacing)));
						minY = Math.Min(minY, wF.Lu(Math.Floor(segment.L.r / gridSpacing)));
						maxY = Math.Max(maxY, wF.Lu(Math.Floor(segment.L.r / gridSpacing)));
						pathSegments.T();
					}
				}
				else if (margin > 0.0 && element.G == 0)
				{
					DP bounds = element.BoundingBox;
					rect.G(bounds.U - margin, bounds.Q - margin, bounds.L + 2.0 * margin, bounds.O + 2.0 * margin);
					minX = Math.Min(wF.Lu(Math.Floor(rect.M / gridSpacing)), minX);
					minY = Math.Min(wF.Lu(Math.Floor(rect.ca / gridSpacing)), minY);
					maxX = Math.Max(wF.Lu(Math.Floor((rect.M + rect.w) / gridSpacing)), maxX);
					maxY = Math.Max(wF.Lu(Math.Floor((rect.ca + rect.cb) / gridSpacing)), maxY);
				}
				else
				{
					DP bounds = element.BoundingBox;
					rect.G(bounds.U, bounds.Q, bounds.L, bounds.O);
					minX = Math.Min(wF.Lu(Math.Floor(rect.M / gridSpacing)), minX);
					minY = Math.Min(wF.Lu(Math.Floor(rect.ca / gridSpacing)), minY);
					maxX = Math.Max(wF.Lu(Math.Floor((rect.M + rect.w) / gridSpacing)), maxX);
					maxY = Math.Max(wF.Lu(Math.Floor((rect.ca + rect.cb) / gridSpacing)), maxY);
				}
				cursor.T();
			}
			// The fill pass uses the exclusive bound 1 + floor(...), which reaches one cell past
			// the highest cell found. Without this padding, P would throw IndexOutOfRangeException
			// there.
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			DjF.VTd grid = new DjF.VTd(this, minX, minY, maxX - minX, maxY - minY);
			Dq fillCursor = elements.Y();
			while (fillCursor.C)
			{
				DjF.VTb element = (DjF.VTb)fillCursor.M;
				if (element.G == 1)
				{
					wE path = graph.oU((Dz)element.P);
					DR pathSegments = path.tk();
					while (pathSegments.C)
					{
						Di segment = pathSegments.N;
						t(grid, segment.N.bd, segment.N.r, segment.L.bd, segment.L.r, gridSpacing);
						pathSegments.T();
					}
				}
				else if (margin > 0.0 && element.G == 0)
				{
					DP bounds = element.BoundingBox;
					rect.G(bounds.U - margin, bounds.Q - margin, bounds.L + 2.0 * margin, bounds.O + 2.0 * margin);
					// Right and bottom bounds are exclusive, hence the 1 +: a box from x 0 to 25
					// at spacing 10 covers cells 0, 1 and 2.
					grid.g(wF.Lu(Math.Floor(rect.M / gridSpacing)), wF.Lu(Math.Floor(rect.ca / gridSpacing)), 1 + wF.Lu(Math.Floor((rect.M + rect.w) / gridSpacing)), 1 + wF.Lu(Math.Floor((rect.ca + rect.cb) / gridSpacing)));
				}
				else
				{
					DP bounds = element.BoundingBox;
					rect.G(bounds.U, bounds.Q, bounds.L, bounds.O);
					grid.g(wF.Lu(Math.Floor(rect.M / gridSpacing)), wF.Lu(Math.Floor(rect.ca / gridSpacing)), 1 + wF.Lu(Math.Floor((rect.M + rect.w) / gridSpacing)), 1 + wF.Lu(Math.Floor((rect.ca + rect.cb) / gridSpacing)));
				}
				fillCursor.T();
			}
			if (!skipHoleFilling)
			{
				grid.f();
			}
			return grid;
		}

		/// <summary>
		/// Marks every cell that a straight segment, given in world coordinates with the given cell
		/// size, passes through. Nearly vertical or horizontal segments fill a single column or row
		/// span. Otherwise it walks one cell column (or row) at a time along the longer axis,
		/// starting from the endpoint with the smaller index. It marks the cells where the line
		/// enters and leaves each column, and finally the endpoint's own cell.
		/// </summary>
		internal static void t(DjF.VTd grid, double startX, double startY, double endX, double endY, double spacing)
		{
			double dx = endX - startX;
			double dy = endY - startY;
			// Tolerance below which a coordinate difference counts as zero. It starts at 0.1 and,
			// for spacings above 1, is divided by ten once per decimal digit of 1 +
			// wF.Lu(wF.LX(spacing)). It is then capped, so it never exceeds 1e-05.
			double epsilonX = 0.1;
			if (spacing > 1.0)
			{
				int digits = 1 + wF.Lu(wF.LX(spacing));
				while (digits > 0)
				{
					epsilonX /= 10.0;
					digits /= 10;
				}
			}
			epsilonX = Math.Min(epsilonX, 1e-05);
			double epsilonY = 0.1;
			if (spacing > 1.0)
			{
				int digits = 1 + wF.Lu(wF.LX(spacing));
				while (digits > 0)
				{
					epsilonY /= 10.0;
					digits /= 10;
				}
			}
			epsilonY = Math.Min(epsilonY, 1e-05);
			int column1 = wF.Lu(Math.Floor(startX / spacing));
			int row1 = wF.Lu(Math.Floor(startY / spacing));
			int column2 = wF.Lu(Math.Floor(endX / spacing));
			int row2 = wF.Lu(Math.Floor(endY / spacing));
			int columns = column2 - column1;
			int rows = row2 - row1;
			// Same cell column, or a horizontal change too small to matter: the column is filled
			// from the lower to the higher row, both inclusive.
			if (columns == 0 || Math.Abs(dx) < epsilonX)
			{
				grid.g(column1, Math.Min(row1, row2), column1 + 1, Math.Max(row1, row2) + 1);
				return;
			}
			// Same cell row, or a vertical change too small to matter: the row is filled from the
			// lower to the higher column, both inclusive.
			if (rows == 0 || Math.Abs(dy) < epsilonY)
			{
				grid.g(Math.Min(column1, column2), row1, Math.Max(column1, column2) + 1, row1 + 1);
				return;
			}
			// Flatter than 45 degrees: the walk steps through columns. Ties go to the row-wise
			// branch below.
			if (Math.Abs(dx) > Math.Abs(dy))
			{
				if (column1 <= column2)
				{
					double slope = dy / dx;
					double currentY = startY;
					// nextY is the line's y where it leaves the start column through its right
					// boundary. Example: spacing 10, from (3, 0) to (33, 15): slope 0.5 and nextY
					// = (10 - 3) * 0.5 = 3.5. Columns 0 and 1 mark row 0, and column 2 spans y 8.5
					// to 13.5 and marks rows 0 and 1. The last column, 3, marks row 1, which is
					// also row2.
					double nextY = ((Math.Floor(startX / spacing) + 1.0) * spacing - startX) * slope + startY;
					double stepY = spacing * slope;
					int column = column1;
					while (column < column2)
					{
						int rowA = wF.Lu(Math.Floor(currentY / spacing));
						int rowB = wF.Lu(Math.Floor(nextY / spacing));
						grid.r(column, rowA, true);
						if (rowA != rowB)
						{
							grid.r(column, rowB, true);
						}
						currentY = nextY;
						nextY += stepY;
						column++;
					}
					int lastRow = wF.Lu(Math.Floor(currentY / spacing));
					// The final column is marked at the row where the walk entered it, and also at
					// the endpoint's row when the line changes row inside that column.
					grid.r(column2, lastRow, true);
					if (lastRow != row2)
					{
						grid.r(column2, row2, true);
					}
				}
				else
				{
					// Leftward segments are walked from the end point instead, so the column index
					// still rises and the start point's cell is marked last.
					double slope = dy / dx;
					double currentY = endY;
					double nextY = ((Math.Floor(endX / spacing) + 1.0) * spacing - endX) * slope + endY;
					double stepY = spacing * slope;
					int column = column2;
					while (column < column1)
					{
						int rowA = wF.Lu(Math.Floor(currentY / spacing));
						int rowB = wF.Lu(Math.Floor(nextY / spacing));
						grid.r(column, rowA, true);
						if (rowA != rowB && column < column1)
						{
							grid.r(column, rowB, true);
						}
						currentY = nextY;
						nextY += stepY;
						column++;
					}
					int lastRow = wF.Lu(Math.Floor(currentY / spacing));
					grid.r(column1, lastRow, true);
					if (lastRow != row1)
					{
						grid.r(column1, row1, true);
					}
				}
			}
			else
			{
				// Steeper segments take the same walk with the roles of x and y swapped, one row
				// at a time.
				if (row1 <= row2)
				{
					double slope = dx / dy;
					double currentX = startX;
					double nextX = ((Math.Floor(startY / spacing) + 1.0) * spacing - startY) * slope + startX;
					double stepX = spacing * slope;
					int row = row1;
					while (row < row2)
					{
						int columnA = wF.Lu(Math.Floor(currentX / spacing));
						int columnB = wF.Lu(Math.Floor(nextX / spacing));
						grid.r(columnA, row, true);
						if (columnA != columnB)
						{
							grid.r(columnB, row, true);
						}
						currentX = nextX;
						nextX += stepX;
						row++;
					}
					int lastColumn = wF.Lu(Math.Floor(currentX / spacing));
					grid.r(lastColumn, row2, true);
					if (lastColumn != column2)
					{
						grid.r(column2, row2, true);
					}
				}
				else
				{
					double slope = dx / dy;
					double currentX = endX;
					double nextX = ((Math.Floor(endY / spacing) + 1.0) * spacing - endY) * slope + endX;
					double stepX = spacing * slope;
					int row = row2;
					while (row < row1)
					{
						int columnA = wF.Lu(Math.Floor(currentX / spacing));
						int columnB = wF.Lu(Math.Floor(nextX / spacing));
						grid.r(columnA, row, true);
						if (columnA != columnB)
						{
							grid.r(columnB, row, true);
						}
						currentX = nextX;
						nextX += stepX;
						row++;
					}
					int lastColumn = wF.Lu(Math.Floor(currentX / spacing));
					grid.r(lastColumn, row1, true);
					if (lastColumn != column1)
					{
						grid.r(column1, row1, true);
					}
				}
			}
		}

		/// <summary>
		/// Orders crossings by segment count, most first, then by priority, lowest first; used by
		/// b.
		/// </summary>
		private sealed class Veh : IComparer
		{
			public int Compare(object first, object second)
			{
				int result = ((Vey) second).i.C.CompareTo((object)((Vey) first).i.C);
				if (result != 0)
					return result;
				return ((Vey) first).l.CompareTo((object)((Vey) second).l);
			}
		}

		internal sealed partial class Vey
		{
			/// <summary>
			/// Grid column of the position, from wF.Lu applied to the point's x; k is the row.
			/// </summary>
			internal readonly int U;
			internal readonly int k;
			/// <summary>
			/// Priority. Lower values sort first in Veh and Vej, and a crossing carries the sum of
			/// its two segments' priorities.
			/// </summary>
			internal readonly int l;

			private Vey(DV point, int priority)
			{
				this.U = wF.Lu(point.bd);
				this.k = wF.Lu(point.r);
				this.l = priority;
				// i lists the one or two segments the position lies on, and its count C decides
				// order in the comparers.
				this.i = new Dx();
			}

			internal Vey(DV point, int priority, DjF.Vel segment)
				: this(point, priority)
			{
				this.i.Add(segment);
			}

			internal Vey(DV point, int priority, DjF.Vel first, DjF.Vel second)
				: this(point, priority)
			{
				this.i.Add(first);
				this.i.Add(second);
			}
		}

		/// <summary>
		/// Guide segment with a priority and, when built by DjF.r, the segment it was scaled from.
		/// </summary>
		internal sealed class Vel : Di
		{
			public override bool IsHorizontal
			{
				get
				{
					// Horizontal here means equal y at both ends.
					return this.N.r == this.L.r;
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return this.priority;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Di b()
			{
				return this.source;
			}

			private readonly int priority;
			
			private readonly Di source;
			
			/// <summary>
			/// Shared comparer of type VTX: segments whose e holds come first, then lower priority
			/// first.
			/// </summary>
			internal static readonly IComparer B = new DjF.VTX();

			internal Vel(DV start, DV end, int priority)
				: base(start, end)
			{
				this.source = null;
				this.priority = priority;
			}

			internal Vel(DV start, DV end, int priority, Di source)
				: base(start, end)
			{
				this.priority = priority;
				this.source = source;
			}

			public override string ToString()
			{
				object[] parts = new object[5];
				parts[0] = (object) this.N;
				parts[1] = (object) " ";
				parts[2] = (object) this.L;
				parts[3] = (object) " priority: ";
				parts[4] = (object) this.priority;
				return string.Concat( parts );
			}

			/// <summary>
			/// Equal when of the same type with the same priority and endpoints; source is not
			/// compared, which matches GetHashCode.
			/// </summary>
			public override bool Equals(object other)
			{
				if ((object) this != other)
				{
					if (other != null)
					{
						if (this.GetType() == other.GetType())
						{
							DjF.Vel segment = (DjF.Vel) other;
							if (this.priority == segment.priority)
							{
								if (!object.Equals((object) this.N, (object) segment.N))
									return false;
								if (object.Equals((object) this.L, (object) segment.L))
									return true;
								return false;
							}
						}
					}
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				// Combines the priority and both endpoints with factor 31, the same fields that
				// Equals compares.
				int hash = this.priority;
				hash = 31*hash + ((object) this.N).GetHashCode();
				hash = 31*hash + ((object) this.L).GetHashCode();
				return hash;
			}
		}

		/// <summary>
		/// Orders candidate positions by distance from an optional center, in bands of 50 world
		/// units, then by segment count (most first), then by priority (lowest first). Without a
		/// center every distance is 0, so only the last two keys apply.
		/// </summary>
		internal sealed class Vej : IComparer, DC.nb
		{
			private DV center;
			
			private readonly DjF owner;

			internal Vej(DjF owner)
			{
				this.owner = owner;
				this.center = (DV) null;
			}

			internal Vej(DjF owner, double x, double y)
			{
				this.owner = owner;
				this.center = new DV(x, y);
			}

			public int Compare(object p, object q)
			{
				// Band width in cells, read at compare time: spacing 10 gives 5 cells, so
				// positions 4 and 9 cells away fall in bands 0 and 1.
				double bucketSize = 50.0/this.owner.gridSpacing;
				DjF.Vey first = (DjF.Vey) p;
				DjF.Vey second = (DjF.Vey) q;
				double firstDistance;
				
				if (this.center != null)
				{
					firstDistance = DV.a( this.center.bd, this.center.r, (double) first.U, (double) first.k );
				}
				else
				{
					firstDistance = 0.0;
				}
				
				double secondDistance;
				
				if (this.center != null)
				{
					secondDistance = DV.a( this.center.bd, this.center.r, (double) second.U, (double) second.k );
				}
				else
				{
					secondDistance = 0.0;
				}
				
				int firstBucket = wF.Lu(Math.Floor(firstDistance/bucketSize));
				int secondBucket = wF.Lu(Math.Floor(secondDistance/bucketSize));
				if (firstBucket < secondBucket)
				{
					return -1;
				}
				if (firstBucket > secondBucket)
				{
					return 1;
				}
				int result = second.i.C.CompareTo((object) first.i.C);
				
				if (result == 0)
				{
					return first.l.CompareTo((object) second.l);
				}
				
				return result;
			}
		}

		internal sealed partial class Vez : DK.dU
		{
			/// <summary>
			/// Called with two segments. When Di.M gives their crossing point, it records that
			/// point as a position on both segments, with the summed priority.
			/// </summary>
			public void L(object p, object q)
			{
				DjF.Vel first = (DjF.Vel) p;
				DjF.Vel second = (DjF.Vel) q;
				int priority = first.a() + second.a();
				DV crossing = Di.M(first, second);
				
				if (crossing != null)
				{
					this.E.Add((object) new DjF.Vey(crossing, priority, first, second));
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Dx a()
			{
				return this.E;
			}
			
			public Vez()
			{
				this.E = new Dx();
			}
		}

		/// <summary>
		/// Puts segments whose e holds before the others, then orders by ascending priority; equal
		/// priorities compare as 0.
		/// </summary>
		private sealed class VTX : IComparer
		{
			public int Compare(object p, object q)
			{
				DjF.Vel first = (DjF.Vel) p;
				DjF.Vel second = (DjF.Vel) q;
				
				if (first.e && !second.e)
				{
					return -1;
				}
				
				if (!first.e && second.e)
				{
					return 1;
				}
				int firstPriority = first.a();
				int secondPriority = second.a();
				
				if (firstPriority < secondPriority)
				{
					return -1;
				}
				
				if (firstPriority <= secondPriority)
				{
					return 0;
				}
				return 1;
			}
		}

		internal sealed partial class VTV
		{
			/// <summary>
			/// Builds a component from its node list: a node set for membership tests, then its
			/// element list through CollectElements. isFixed marks a component that r and M place
			/// others around but skip when placing.
			/// </summary>
			internal VTV(DjF owner, object id, ww nodes, bool isFixed, DS edgeFilter)
			{
				this.owner = owner;
				this.id = id;
				this.cdd = nodes;
				this.isFixed = isFixed;
				wV nodeSet = Ux.E();
				wU nodeCursor = nodes.l();
				while (nodeCursor.C)
				{
					wG node = nodeCursor.f;
					nodeSet.p((object)node, true);
					nodeCursor.T();
				}
				this.CollectElements(nodeSet, edgeFilter);
			}

			/// <summary>
			/// Adds one node element (kind 0) per node, then walks each incident edge once;
			/// seenEdges removes repeats, since an edge between two members is met from both ends.
			/// An edge is kept only when it passes edgeFilter (if one is given) and both its ends M
			/// and H are members. A kept edge adds an edge element (kind 1) and one label element
			/// (kind 3) per label from BR.
			/// </summary>
			private void CollectElements(DS nodeSet, DS edgeFilter)
			{
				this.t = new Dx();
				wL edges = new wL();
				wM seenEdges = Ux.U();
				wU nodeCursor = this.cdd.l();
				
				while (nodeCursor.C)
				{
					wG node = nodeCursor.f;
					wD edgeCursor = node.rj();
					while (edgeCursor.C)
					{
						Dz edge = edgeCursor.b;
						if (!seenEdges.p((object) edge))
						{
							edges.Add((object) edge);
							seenEdges.p( (object) edge, true );
						}
						edgeCursor.T();
					}
					DjF.VTb nodeElement = new DjF.VTb( this.owner, (object) node, (object) node, (sbyte) 0 );
					this.t.Add((object) nodeElement);
					nodeCursor.T();
				}
				
				wD cursor = edges.h();
				while (cursor.C)
				{
					Dz edge = cursor.b;
					if ((edgeFilter == null || edgeFilter.p((object) edge)) && nodeSet.p((object) edge.M) && nodeSet.p((object) edge.H))
					{
						DjF.VTb edgeElement = new DjF.VTb( this.owner, (object) edge, (object) edge, (sbyte) 1 );
						this.t.Add((object) edgeElement);
						// Labels are read only for kept edges, so a filtered-out edge contributes
						// no label elements either.
						Hw[] labels = this.owner.graph.BR((object) edge);
						int index = 0;
						while (index < labels.Length)
						{
							Hw label = labels[index];
							DjF.VTb labelElement = new DjF.VTb( this.owner, (object) label, (object) edge, (sbyte) 3 );
							this.t.Add((object) labelElement);
							index++;
						}
					}
					cursor.T();
				}
			}

			/// <summary>
			/// Shifts every element by (dx, dy) world units; a zero shift is skipped. Only node and
			/// edge elements move themselves. Label boxes are computed from the edge and node
			/// layout, so labels follow.
			/// </summary>
			public void M(double dx, double dy)
			{
				if (dx != 0.0 || dy != 0.0)
				{
					Dq cursor = this.t.Y();
					while (cursor.C)
					{
						DjF.VTb element = (DjF.VTb) cursor.M;
						element.S( dx, dy );
						cursor.T();
					}
				}
			}

			/// <summary>
			/// Union of all element boxes, recomputed from the graph on every call, so it reflects
			/// any moves made since the last call.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public DP d()
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				Dq cursor = this.t.Y();
				while (cursor.C)
				{
					DjF.VTb element = (DjF.VTb) cursor.M;
					DP bounds = element.BoundingBox;
					minX = System.Math.Min( minX, bounds.h );
					minY = System.Math.Min( minY, bounds.C );
					maxX = System.Math.Max( maxX, bounds.h + ((Dt)bounds).C );
					maxY = System.Math.Max( maxY, bounds.C + ((Dt)bounds).f );
					cursor.T();
				}
				return new DP( minX, minY, maxX - minX, maxY - minY );
			}

			[System.Runtime.CompilerServices.SpecialName]
			public object a()
			{
				return this.id;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public bool b()
			{
				return this.isFixed;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public ww e()
			{
				return this.cdd;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Dx c()
			{
				return this.t;
			}

			private bool isFixed;
			private object id;
			private readonly DjF owner;
		}

		internal sealed class VTb : Dy
		{
			[System.Runtime.CompilerServices.SpecialName]
			public bool a()
			{
				// Kinds 2 and 3 are labels; 0 is a node and 1 an edge.
				return this.G == 2 || this.G == 3;
			}

			/// <summary>
			/// Edges get every path point moved and written back through D, and nodes get their
			/// location moved through o. Label kinds are left as they are.
			/// </summary>
			public void S(double dx, double dy)
			{
				if (this.G == 1)
				{
					wE path = this.owner.graph.ox( (Dz) this.P );
					Dx points = new Dx();
					DN cursor = path.X();
					while (cursor.C)
					{
						DV point = cursor.G;
						points.Add( (object) new DV( point.bd + dx, point.r + dy ) );
						cursor.T();
					}
					this.owner.graph.D( (Dz) this.P, points );
					return;
				}
				if (this.G == 0)
				{
					DV location = this.owner.graph.oo( (wG) this.P );
					this.owner.graph.o( (wG) this.P, new DV( location.bd + dx, location.r + dy ) );
				}
			}

			/// <summary>
			/// Edges report the box around their path points. Labels report the box S of the layout
			/// their model computes from the current edge or node layout, so it tracks moves of
			/// those. Nodes report a box built from the node layout's four values.
			/// </summary>
			public DP BoundingBox
			{
				get
				{
					if (this.G == 1)
					{
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						wE path = this.owner.graph.oU( (Dz) this.P );
						DN cursor = path.X();
						while (cursor.C)
						{
							DV point = cursor.G;
							minX = System.Math.Min( minX, point.bd );
							minY = System.Math.Min( minY, point.r );
							maxX = System.Math.Max( maxX, point.bd );
							maxY = System.Math.Max( maxY, point.r );
							cursor.T();
						}
						return new DP( minX, minY, maxX - minX, maxY - minY );
					}
					if (this.G == 3)
					{
						Dz edge = (Dz) this.o;
						Hw label = (Hw) this.P;
						wH layout = label.U.v( label.W.K, this.owner.graph.BT( edge ), this.owner.graph.Be( edge.M ), this.owner.graph.Be( edge.H ), label.D );
						return layout.S;
					}
					if (this.G == 2)
					{
						wG node = (wG) this.o;
						VP label = (VP) this.P;
						wH layout = label.x.C( label.W.K, this.owner.graph.Be( node ), label.D );
						return layout.S;
					}
					Uy nodeLayout = this.owner.graph.Be( this.P );
					return new DP( nodeLayout.n, nodeLayout.w, nodeLayout.G, nodeLayout.x );
				}
			}

			/// <summary>
			/// P is the item itself (node, edge or label), o the item it belongs to (the edge for
			/// an edge label), and G the kind code.
			/// </summary>
			internal VTb(DjF owner, object item, object context, sbyte kind)
			{
				this.owner = owner;
				this.P = item;
				this.o = context;
				this.G = kind;
			}

			/// <summary>
			/// Edges test each path segment against the area with Bs; every other kind tests its
			/// box with DP.x.
			/// </summary>
			public bool j(DP area)
			{
				if (this.G == 1)
				{
					DR segments = this.owner.graph.oU( (Dz) this.P ).tk();
					while (segments.C)
					{
						Di segment = segments.N;
						if ( segment.Bs( area ))
							return true;
						segments.T();
					}
					return false;
				}
				return DP.x( area, this.BoundingBox );
			}

			internal object P;
			internal object o;
			internal sbyte G;
			private readonly DjF owner;
		}

		/// <summary>
		/// Occupancy grid: a bitset cells of o by cde cells in row-major order, whose top-left cell
		/// sits at world cell (q, cdf). C and cdg add up every shift applied since construction,
		/// which the caller turns into the real move. bestOverlap, bestDx and bestDy remember the
		/// least-overlapping offset seen during one search.
		/// </summary>
		internal sealed class VTd
		{
			internal int o;
			internal int cde;
			internal int q;
			internal int cdf;
			internal int C;
			internal int cdg;
			private int bestOverlap;
			private int bestDx;
			private int bestDy;
			private tL cells;
			private readonly DjF owner;

			internal VTd(DjF owner, int x, int y, int width, int height)
			{
				this.owner = owner;
				this.o = width;
				this.cde = height;
				this.q = x;
				this.C = 0;
				this.cdf = y;
				this.cdg = 0;
				// Cell (x, y) is stored at index (y - cdf) * o + (x - q), so shifting q and cdf
				// moves the whole pattern without touching the bits.
				this.cells = new tL( width*height );
			}

			internal int U()
			{
				return this.C;
			}

			internal int Y()
			{
				return this.cdg;
			}

			/// <summary>
			/// Sets the rectangle of cells with left and top inclusive and right and bottom
			/// exclusive, one row at a time through P.
			/// </summary>
			internal void g(int left, int top, int right, int bottom)
			{
				int row = top;
				while (row < bottom)
				{
					P(left, right, row, true);
					row++;
				}
			}

			/// <summary>
			/// Fills cells enclosed by occupied ones: a cell is set when it lies between the first
			/// and last occupied cell of its row and also between those of its column. Example: a
			/// hollow square ring of cells gets its inside filled, while an L shape gains nothing.
			/// </summary>
			internal void f()
			{
				int[] rowMin = new int[this.cde];
				int[] rowMax = new int[this.cde];
				int[] columnMin = new int[this.o];
				int[] columnMax = new int[this.o];
				int rowIndex = 0;
				
				while (rowIndex < rowMin.Length)
				{
					rowMin[rowIndex] = this.o;
					rowMax[rowIndex] = -1;
					++rowIndex;
				}
				
				int columnIndex = 0;
				while (columnIndex < columnMin.Length)
				{
					columnMin[columnIndex] = this.cde;
					columnMax[columnIndex] = -1;
					++columnIndex;
				}
				
				// tl is used as a scan that returns the next set index at or after its argument,
				// and a negative value when none remain.
				int index = this.cells.tl( 0 );
				while (index >= 0)
				{
					int column = index%this.o;
					int row = index/this.o;
					rowMin[row] = System.Math.Min(rowMin[row], column);
					columnMin[column] = System.Math.Min(columnMin[column], row);
					rowMax[row] = System.Math.Max(rowMax[row], column);
					columnMax[column] = System.Math.Max(columnMax[column], row);
					index = this.cells.tl( index + 1 );
				}
				int offset = 0;
				int currentRow = 0;
				
				while (currentRow < this.cde)
				{
					int column = rowMin[currentRow];
					
					// Scans the row's occupied span. For each column whose vertical span covers
					// this row, it runs on to the end of that stretch and sets [column, end) in
					// one call.
					while (column < rowMax[currentRow])
					{
						if (columnMin[column] <= currentRow && columnMax[column] >= currentRow)
						{
							int end = column + 1;
							while (columnMin[end] <= currentRow && columnMax[end] >= currentRow)
							{
								++end;
							}
							this.cells.V(offset + column, offset + end);
						}
						++column;
					}
					offset += this.o;
					++currentRow;
				}
			}

			/// <summary>
			/// Searches for a position on a guide segment. It first shifts the grid so its center
			/// cell lands on (x, y), then tries rings of radius 0, step, 2*step and so on below
			/// maxRadius through U while time remains. A hit is then challenged by crossings that
			/// sort earlier under Vej and lie within reach, and the first of those that fits wins.
			/// A hit at radius 0 yields null when no crossing wins, as does running out of radius
			/// without minimizeOverlap. With minimizeOverlap, the least-overlapping offset seen is
			/// applied to the grid first.
			/// </summary>
			internal DjF.Vey Q(DjF.VTd other, int x, int y, int step, int maxRadius, bool minimizeOverlap, DjH hint, Dx segments, Dx crossings, bool filterSegments)
			{
				this.bestOverlap = int.MaxValue;
				this.bestDx = 0;
				this.bestDy = 0;
				int centerX = this.q + this.o/2;
				int centerY = this.cdf + this.cde/2;
				this.V(x - centerX, y - centerY);
				centerX = this.q + this.o/2;
				centerY = this.cdf + this.cde/2;
				DjF.Vey found = (DjF.Vey) null;
				int radius = 0;
				
				while (radius < maxRadius)
				{
					if (this.owner.Y())
					{
						found = this.U( other, radius, hint, segments, minimizeOverlap, filterSegments );
						if (found != null)
						{
							// Distance in cells from the start center to the hit.
							double distance = System.Math.Sqrt( (double) ((centerX - found.U)*(centerX - found.U) + (centerY - found.k)*(centerY - found.k)) );
							if (crossings != null && !crossings.A)
							{
								// TryPosition already moved the grid onto the hit, and adding
								// center minus hit moves it back to the start so crossing offsets
								// are measured from there. The subtraction after the loop returns
								// it to the hit.
								int dx = centerX - found.U;
								int dy = centerY - found.k;
								this.q += dx;
								this.cdf += dy;
								this.C += dx;
								this.cdg += dy;
								IComparer comparer = new DjF.Vej( this.owner, (double) centerX, (double) centerY );
								crossings.ae( comparer );
								Dq cursor = crossings.Y();
								while (cursor.C)
								{
									DjF.Vey crossing = (DjF.Vey) cursor.M;
									if (comparer.Compare( (object) crossing, (object) found ) < 0)
									{
										// A crossing qualifies when it is nearer the start than
										// max(segmentRange in cells, distance to the hit), or lies
										// within 15 world units, converted to cells, of the hit
										// itself.
										if (DV.a( (double) centerX, (double) centerY, (double) crossing.U, (double) crossing.k ) < System.Math.Max( this.owner.segmentRange/this.owner.gridSpacing, distance )
											|| DV.a( (double) found.U, (double) found.k, (double) crossing.U, (double) crossing.k ) < 15.0/this.owner.gridSpacing)
										{
											if (this.TryPosition( other, crossing.U - centerX, crossing.k - centerY, hint, minimizeOverlap ))
											{
												return crossing;
											}
										}
									}
									cursor.T();
								}
								this.q -= dx;
								this.cdf -= dy;
								this.C -= dx;
								this.cdg -= dy;
							}
							// A hit at radius 0 means no move is needed, and the null result makes
							// the callers fall back to free placement.
							if (radius == 0)
							{
								return (DjF.Vey) null;
							}
							return found;
						}
					}
					else
					{
						break;
					}
					radius += step;
				}
				if (!minimizeOverlap)
				{
					return (DjF.Vey) null;
				}
				this.q += this.bestDx;
				this.cdf += this.bestDy;
				this.C += this.bestDx;
				this.cdg += this.bestDy;
				return found;
			}

			/// <summary>
			/// Ring search without segments. It tests offsets around the center through l for
			/// radius 0, step, 2*step and so on below maxRadius while time remains. Success reports
			/// radius != 0, so a fit at the start leaves the component in place and returns false.
			/// If nothing fits and minimizeOverlap is on, the least-overlapping offset seen is
			/// applied and true is returned; otherwise the result is false.
			/// </summary>
			internal bool M(DjF.VTd other, int x, int y, int step, int maxRadius, DjH hint, bool minimizeOverlap)
			{
				this.bestOverlap = int.MaxValue;
				this.bestDx = 0;
				this.bestDy = 0;
				int centerX = this.q + this.o/2;
				int centerY = this.cdf + this.cde/2;
				this.V(x - centerX, y - centerY);
				int radius = 0;
				while (radius < maxRadius && this.owner.Y())
				{
					if (this.l( other, 0, 0, radius, hint, minimizeOverlap ))
					{
						return radius != 0;
					}
					radius += step;
				}
				if (!minimizeOverlap)
				{
					return false;
				}
				this.q += this.bestDx;
				this.cdf += this.bestDy;
				this.C += this.bestDx;
				this.cdg += this.bestDy;
				return true;
			}

			/// <summary>
			/// Finds a position on a segment at the given ring radius. At radius 0 it tries the
			/// current center against each segment that contains it. Otherwise it asks the circle
			/// zH for its points on each segment's line (Hq with the y of a horizontal segment, X
			/// with the x of a vertical one) and keeps the points that lie on the segment. These
			/// candidates are tried in Vej order without a center, that is by segment count and
			/// then priority. With filterSegments, only segments whose e holds are used.
			/// </summary>
			internal DjF.Vey U(DjF.VTd other, int radius, DjH hint, Dx segments, bool minimizeOverlap, bool filterSegments)
			{
				int centerX = this.q + this.o/2;
				int centerY = this.cdf + this.cde/2;
				if (radius == 0)
				{
					Dq cursor = segments.Y();
					while (cursor.C)
					{
						DjF.Vel segment = (DjF.Vel) cursor.M;
						if (!filterSegments || segment.e)
						{
							DV center = new DV( (double) centerX, (double) centerY );
							if (segment.j( center ) && this.TryPosition( other, 0, 0, hint, minimizeOverlap ))
							{
								return new DjF.Vey( center, segment.a(), segment );
							}
						}
						cursor.T();
					}
					return (DjF.Vey) null;
				}
				zH circle = new zH( new DV( (double) centerX, (double) centerY ), radius );
				Dx candidates = new Dx();
				Dq segmentCursor = segments.Y();
				while (segmentCursor.C)
				{
					DjF.Vel segment = (DjF.Vel) segmentCursor.M;
					if (!filterSegments || segment.e)
					{
						DV[] points;
						if (segment.N.V != segment.L.V)
						{
							points = circle.Hq( segment.N.b );
						}
						else
						{
							points = circle.X( segment.N.V );
						}
						if (points != null)
						{
							int index = 0;
							while (index < points.Length)
							{
								if (segment.j( points[index] ))
								{
									int priority = segment.a();
									candidates.Add( (object) new DjF.Vey( points[index], priority, segment ) );
								}
								++index;
							}
						}
					}
					segmentCursor.T();
				}
				IComparer comparer = new DjF.Vej( this.owner );
				candidates.ae( comparer );
				Dq candidateCursor = candidates.Y();
				while (candidateCursor.C)
				{
					DjF.Vey candidate = (DjF.Vey) candidateCursor.M;
					if (this.TryPosition( other, candidate.U - centerX, candidate.k - centerY, hint, minimizeOverlap ))
					{
						return candidate;
					}
					candidateCursor.T();
				}
				return (DjF.Vey) null;
			}

			/// <summary>
			/// Tries the eight symmetric offsets at each step of a midpoint-style circle walk of
			/// the given radius around (dx, dy) and stops at the first that fits. Example, radius
			/// 3: offsets (±3,0) and (0,±3) come first. Then error 9 + 2 - 6 = 5 moves on to
			/// (±2,±1) and (±1,±2). Next, error 5 + 3 = 8 gives (±2,±2), and finally 8 + 5 = 13
			/// with b = 3 &gt; a ends the walk.
			/// </summary>
			internal bool l(DjF.VTd other, int dx, int dy, int radius, DjH hint, bool minimizeOverlap)
			{
				if (radius == 0)
				{
					return this.TryPosition( other, dx, dy, hint, minimizeOverlap );
				}
				int a = radius;
				int b = 0;
				int limit = radius*radius;
				int error = limit;
				while (a >= b)
				{
					if (this.TryPosition( other, dx + a, dy + b, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx + a, dy - b, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx - a, dy + b, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx - a, dy - b, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx + b, dy + a, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx + b, dy - a, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx - b, dy + a, hint, minimizeOverlap ))
					{
						return true;
					}
					if (this.TryPosition( other, dx - b, dy - a, hint, minimizeOverlap ))
					{
						return true;
					}
					if (error >= limit)
					{
						error += 2 - 2*a + 2*b;
						--a;
						++b;
					}
					else
					{
						error += 1 + 2*b;
						++b;
					}
				}
				return false;
			}

			/// <summary>
			/// Tests the grid shifted by (dx, dy) cells, and a hint whose a() rejects the shifted
			/// center vetoes the shift. Without minimizeOverlap the bitwise test in TryShift
			/// decides. With it, overlapping cells are counted, the smallest count so far is
			/// remembered with its offset, and only zero overlap is accepted. An accepted shift
			/// stays applied and is added to C and cdg; a rejected one is undone.
			/// </summary>
			private bool TryPosition(DjF.VTd other, int dx, int dy, DjH hint, bool minimizeOverlap)
			{
				DV center = new DV( dx + this.q + this.o*0.5, dy + this.cdf + this.cde*0.5 );
				if (hint != null && !hint.a( center ))
				{
					return false;
				}
				if (!minimizeOverlap)
				{
					return this.TryShift( other, dx, dy );
				}
				this.q += dx;
				this.cdf += dy;
				int overlap = this.CountOverlap(other);
				if (overlap < this.bestOverlap)
				{
					this.bestOverlap = overlap;
					this.bestDx = dx;
					this.bestDy = dy;
				}
				if (overlap == 0)
				{
					this.C += dx;
					this.cdg += dy;
					return true;
				}
				this.q -= dx;
				this.cdf -= dy;
				return false;
			}

			/// <summary>
			/// Applies the shift, keeps it and records it in C and cdg when S finds no common cell,
			/// and otherwise undoes it.
			/// </summary>
			private bool TryShift(DjF.VTd other, int dx, int dy)
			{
				this.q += dx;
				this.cdf += dy;
				if (!this.S( other ))
				{
					this.C += dx;
					this.cdg += dy;
					return true;
				}
				this.q -= dx;
				this.cdf -= dy;
				return false;
			}

			/// <summary>
			/// Counts cells set in both grids over their common world rectangle, one cell at a
			/// time; an empty intersection gives 0.
			/// </summary>
			private int CountOverlap(DjF.VTd other)
			{
				int left = System.Math.Max( this.q, other.q );
				int right = System.Math.Min( this.q + this.o, other.q + other.o );
				int top = System.Math.Max( this.cdf, other.cdf );
				int bottom = System.Math.Min( this.cdf + this.cde, other.cdf + other.cde );
				int count = 0;
				int x = left;
				while (x < right)
				{
					int y = top;
					while (y < bottom)
					{
						if (this.g( x, y ))
						{
							if (other.g( x, y ))
							{
								++count;
							}
						}
						++y;
					}
					++x;
				}
				return count;
			}

			/// <summary>
			/// Reads a cell by world cell coordinates; anything outside the grid reads as empty.
			/// </summary>
			public bool g(int x, int y)
			{
				if (x >= this.q && (x < this.q + this.o && (y >= this.cdf && y < this.cdf + this.cde)))
				{
					int position = (y - this.cdf)*this.o + x - this.q;
					return this.cells.U( position );
				}
				return false;
			}

			/// <summary>
			/// Sets or clears one cell by world coordinates; unlike g, coordinates outside the grid
			/// throw IndexOutOfRangeException.
			/// </summary>
			public void r(int x, int y, bool value)
			{
				if (x < this.q || (x >= this.q + this.o || (y < this.cdf || y >= this.cdf + this.cde)))
				{
					throw new IndexOutOfRangeException();
				}
				int position = (y - this.cdf)*this.o + x - this.q;
				if (value)
				{
					this.cells.Y( position );
				}
				else
				{
					this.cells.P( position );
				}
			}

			/// <summary>
			/// Sets or clears columns startX up to endX in row y, in world cell coordinates;
			/// out-of-range arguments throw.
			/// </summary>
			public void P(int startX, int endX, int y, bool value)
			{
				// The end column is exclusive in cells, so a row may reach the last column.
				if (startX < this.q || (endX > this.q + this.o || (y < this.cdf || y >= this.cdf + this.cde)))
				{
					throw new IndexOutOfRangeException();
				}
				int start = (y - this.cdf)*this.o + startX - this.q;
				int end = (y - this.cdf)*this.o + endX - this.q;
				if (value)
				{
					this.cells.V( start, end );
				}
				else
				{
					this.cells.A( start, end );
				}
			}

			/// <summary>
			/// Moves the grid by whole cells and adds the shift to the running offset held in C and
			/// cdg.
			/// </summary>
			public void V(int dx, int dy)
			{
				this.q += dx;
				this.cdf += dy;
				this.C += dx;
				this.cdg += dy;
			}

			/// <summary>
			/// Reports whether any cell is set in both grids. After a bounding-rectangle check it
			/// walks the set cells of each grid inside the common rectangle in row-major world
			/// order. It always moves the one that is behind up to the other's position, like
			/// merging two sorted lists, and meeting on the same cell means overlap. Example: if
			/// this grid's next cell is (5, 2) and the other's is (3, 2), the other jumps to its
			/// first set cell at or after (5, 2).
			/// </summary>
			public bool S(DjF.VTd other)
			{
				if (other.q >= this.q + this.o || other.q + other.o <= this.q || (other.cdf >= this.cdf + this.cde || other.cdf + other.cde <= this.cdf))
				{
					return false;
				}
				int left = System.Math.Max( this.q, other.q );
				int right = System.Math.Min( this.q + this.o, other.q + other.o );
				int top = System.Math.Max( this.cdf, other.cdf );
				int bottom = System.Math.Min( this.cdf + this.cde, other.cdf + other.cde );
				if (left >= right || top >= bottom)
				{
					return false;
				}
				int ownIndex = this.r( left, top, left, top, right, bottom );
				int otherIndex = other.r( left, top, left, top, right, bottom );
				while (ownIndex >= 0 && otherIndex >= 0)
				{
					int ownX = ownIndex%this.o + this.q;
					int otherX = otherIndex%other.o + other.q;
					int ownY = ownIndex/this.o + this.cdf;
					int otherY = otherIndex/other.o + other.cdf;
					if (ownY == otherY)
					{
						if (ownX == otherX)
						{
							return true;
						}
						if (ownX >= otherX)
						{
							otherIndex = other.r( ownX, ownY, left, top, right, bottom );
						}
						else
						{
							ownIndex = this.r( otherX, otherY, left, top, right, bottom );
						}
					}
					else if (ownY >= otherY)
					{
						otherIndex = other.r( ownX, ownY, left, top, right, bottom );
					}
					else
					{
						ownIndex = this.r( otherX, otherY, left, top, right, bottom );
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the local index of the first set cell, at or after world cell (x, y) in
			/// row-major order, that lies inside the world rectangle [minX, maxX) by [minY, maxY),
			/// or -1 if there is none. Before each tl scan, a position outside the rectangle jumps
			/// ahead: to the rectangle's left column if it is left of it, otherwise to the start of
			/// the next row.
			/// </summary>
			public int r(int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - this.q + (y - this.cdf)*this.o;
				minX -= this.q;
				maxX -= this.q;
				minY -= this.cdf;
				maxY -= this.cdf;
				bool inside = index >= 0 && index%this.o >= minX && index%this.o < maxX && index/this.o >= minY && index/this.o < maxY;
				while (true)
				{
					if (!inside)
					{
						if (index%this.o >= minX)
						{
							index += this.o - index%this.o;
						}
						else
						{
							index += minX - index%this.o;
						}
					}
					index = this.cells.tl( index );
					if (index < 0)
					{
						return -1;
					}
					inside = index%this.o >= minX && index%this.o < maxX && index/this.o >= minY && index/this.o < maxY;
					if (inside)
					{
						return index;
					}
				}
			}

			/// <summary>
			/// Draws the grid row by row, '#' for set and '.' for empty cells, below a line giving
			/// the origin q and cdf.
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder( this.o*this.cde + this.cde + 1 );
				int position = 0;
				int row = 0;
				
				while (row < this.cde)
				{
					int column = 0;
					
					while (column < this.o)
					{
						if ( this.cells.U( position ) )
						{
							builder.Append( '#' );
						}
						else
						{
							builder.Append( '.' );
						}
						++position;
						++column;
					}
					builder.Append( '\n' );
					++row;
				}
				return "x: " + (object) this.q + " y: " + (object) this.cdf + "\n" + builder.ToString();
			}
		}
	}
}
