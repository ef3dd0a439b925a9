/*
 * Moves groups of graph elements to nearby free spots on a grid of square cells, optionally onto
 * horizontal or vertical guide lines. Y and R group nodes into Dtw components; M builds one
 * movable group and one fixed group. Each non-fixed group is then handled while the time budget
 * checked by v lasts: it is tried on guides with PlaceOnGuides, or placed with PlaceWithoutGuides.
 * Both build DtP cell bitmaps through R and let DtP search outward in rings for a free offset,
 * after which Dtw.p moves the real nodes and edge paths. The fields graph, startTime and cellSize
 * are set per run and read by the nested classes through their owner reference.
 */
using System;
using System.Collections;
using System.Text;

namespace k
{
	internal sealed partial class cVQ
	{
		/// <summary>
		/// Graph being laid out, set at the start of R and M. DtU.B and DtU.H read it through their
		/// owner, so elements always move in the graph of the latest call.
		/// </summary>
		private Xa graph;

		/// <summary>
		/// When true, an area that reports no room does not abort a placement, the least-overlap
		/// fallback is turned off, PlaceWithoutGuides may retry outside the area, and M skips
		/// AlignWithArea.
		/// </summary>
		private bool relaxedArea;

		/// <summary>
		/// Created at the start of R or M only when graph.Nc(iH.e) is non-null, then released with
		/// d() and cleared at the end of the same call.
		/// </summary>
		private ya graphHelper;

		/// <summary>
		/// When set, kind 0 elements are left out of both the obstacle grid and the component's own
		/// grid.
		/// </summary>
		private bool ignoreNodes;

		/// <summary>
		/// When set, kind 1 elements are left out of both grids. If this, ignoreNodes and
		/// ignoreExtraElements are all set, R and M place nothing.
		/// </summary>
		private bool ignoreEdges;

		/// <summary>
		/// Hr.H() reading taken when R or M begins; v measures the elapsed time from it.
		/// </summary>
		private long startTime;

		/// <summary>
		/// When set, R adds guides through the centres of groups it has already handled to the
		/// guide set of each later group.
		/// </summary>
		private bool alignCenters;

		/// <summary>
		/// Grid cell edge in layout units. The placement methods overwrite it for each component
		/// and put the old value back only when adaptiveCellSize is on.
		/// </summary>
		private double cellSize = 10d;

		/// <summary>
		/// Search limit in layout units. int.MaxValue means no limit: GetSearchRadius then passes
		/// int.MaxValue through unchanged.
		/// </summary>
		private int maxDistance = 2147483647;

		/// <summary>
		/// Ring spacing in layout units; the placement methods turn it into a step in cells.
		/// </summary>
		private int searchStep = 10;

		/// <summary>
		/// Padding in layout units added around a component's own grid. It also enters the adaptive
		/// cell size formula twice per side.
		/// </summary>
		private int spacing = 15;

		/// <summary>
		/// Distance in layout units within which guides and crossings may attract a component; it
		/// is divided by cellSize before use.
		/// </summary>
		private int snapDistance = 200;

		private bool ignoreExtraElements = true;

		/// <summary>
		/// Time budget for one R or M call, compared by v with the elapsed Hr.H() difference.
		/// </summary>
		private long maxDuration = 1000L;

		/// <summary>
		/// When set, a guide placement is followed by SnapToGuides, the own grid gets one extra
		/// cell of padding, and M runs AlignWithArea.
		/// </summary>
		private bool snapToGuides = true;

		/// <summary>
		/// When set, each placement derives its own cellSize from the component's padded bounds and
		/// restores the previous value afterwards.
		/// </summary>
		private bool adaptiveCellSize = true;

		private bool auxiliaryOption = true;

		/// <summary>
		/// Divisor in MinimumCellSize: the lower cell size grows with the layout extent divided by
		/// this value.
		/// </summary>
		private static readonly int CellLimit = Hr.GD(Hg.FH.Fs.S(Hg.FH.Fs.S(2.147483647e+09, 'ē', 'Ŭ'), 'ʃ', 'Ȃ'));

		public bool d()
		{
			return this.auxiliaryOption;
		}

		public void e(bool value)
		{
			this.auxiliaryOption = value;
		}

		public bool k()
		{
			return this.adaptiveCellSize;
		}

		public void c(bool value)
		{
			this.adaptiveCellSize = value;
		}

		public bool m()
		{
			return this.alignCenters;
		}

		public void f(bool value)
		{
			this.alignCenters = value;
		}

		public int j()
		{
			return this.snapDistance;
		}

		public void d(int value)
		{
			this.snapDistance = value;
		}

		public bool f()
		{
			return this.snapToGuides;
		}

		public void b(bool value)
		{
			this.snapToGuides = value;
		}

		public bool b()
		{
			return this.ignoreExtraElements;
		}

		public void h(bool value)
		{
			this.ignoreExtraElements = value;
		}

		public long c()
		{
			return this.maxDuration;
		}

		public void a(long value)
		{
			this.maxDuration = value;
		}

		public bool o()
		{
			return this.ignoreNodes;
		}

		public void d(bool value)
		{
			this.ignoreNodes = value;
		}

		public bool g()
		{
			return this.ignoreEdges;
		}

		public void a(bool value)
		{
			this.ignoreEdges = value;
		}

		public int n()
		{
			return this.spacing;
		}

		public void a(int value)
		{
			this.spacing = value;
		}

		public int l()
		{
			return this.searchStep;
		}

		public void b(int value)
		{
			this.searchStep = value;
		}

		public bool i()
		{
			return this.relaxedArea;
		}

		public void g(bool value)
		{
			this.relaxedArea = value;
		}

		public int e()
		{
			return this.maxDistance;
		}

		public void c(int value)
		{
			this.maxDistance = value;
		}

		public double a()
		{
			return this.cellSize;
		}

		public void a(double value)
		{
			this.cellSize = value;
		}

		/// <summary>
		/// Returns the search radius in cells. It is int.MaxValue when maxDistance is unlimited;
		/// otherwise maxDistance / cellSize (200 / 10 gives 20 before Hr.GD). When an area is
		/// given, the value is combined with area.W() through cK.U.
		/// </summary>
		private int GetSearchRadius(cVz area)
		{
			int radius;
			if (this.maxDistance == int.MaxValue)
			{
				radius = int.MaxValue;
			}
			else
			{
				radius = Hr.GD(Hg.FH.Fs.S(this.maxDistance / this.cellSize, '̴', 'ε'));
			}
			int result = radius;
			if (area != null)
			{
				result = cK.U(result, area.W(), 406, 'Ʈ');
			}
			return result;
		}

		/// <summary>
		/// Builds a per-node component id map from the given node groups, gives every remaining
		/// node one shared id, runs R with that map, and then passes the map to graph.Uy.
		/// </summary>
		public void Y(Xa graph, Ht[] components, XV areas, XV guides)
		{
			He componentIds = graph.HK();
			// R receives this same object as fixedComponentId, and the Hi.G comparison against it
			// supplies each Dtw's isFixed flag.
			string fixedComponentId = "fixed component";
			for (int index = 0; index < components.Length; index++)
			{
				Ht component = components[index];
				HN componentNodes = component.R();
				while (componentNodes.j)
				{
					Hg node = componentNodes.W;
					componentIds.D(node, component);
					componentNodes.G();
				}
			}
			// This pass runs after all groups are recorded, so only nodes that still have no entry
			// get the shared id.
			HN nodes = graph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				if (componentIds.F(node) == null)
				{
					componentIds.D(node, fixedComponentId);
				}
				nodes.G();
			}
			R(graph, componentIds, fixedComponentId, areas, guides);
			graph.Uy(componentIds);
		}

		/// <summary>
		/// Groups nodes by componentIds in first-seen order, wraps each group in a Dtw stored in Q,
		/// and then places every non-fixed group in turn using that group's own area and guide set,
		/// looked up by its id.
		/// </summary>
		public void R(Xa graph, HV componentIds, object fixedComponentId, XV areas, XV guides)
		{
			// Restarts the budget that v checks before each component and each search ring.
			this.startTime = Hr.H();
			this.graph = graph;
			if (graph.Nc(iH.e) != null)
			{
				this.graphHelper = new ya(graph);
			}
			cN ids = new cN();
			Xj nodesById = new Xj();
			HN nodes = graph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				object id = componentIds.F(node);
				if (id == null)
				{
					// Every node needs an id; Y guarantees this by giving the fixed id to nodes
					// outside all groups.
					throw new Exception("found node without component id");
				}
				// The first node seen for an id creates its group and records the id, so ids keeps
				// the order in which groups first appear in graph.Hg().
				if (!nodesById.Nq(id))
				{
					Ht componentNodes = new Ht();
					componentNodes.Add(node);
					nodesById.P(id, componentNodes);
					ids.Add(id);
				}
				else
				{
					((Ht)nodesById.NA(id)).Add(node);
				}
				nodes.G();
			}
			Q = new cN();
			cQ idCursor = ids.y();
			while (idCursor.j)
			{
				object id = idCursor.g;
				Ht componentNodes = (Ht)nodesById.NA(id);
				Dtw component = new Dtw(this, id, componentNodes, Hi.G<object, object>(id, fixedComponentId, 'ƥ', 462), null);
				Q.Add(component);
				idCursor.G();
			}
			// Placement is skipped entirely when edges, extra elements and nodes are all ignored,
			// because the grids would then be empty.
			if (!g() || !b() || !o())
			{
				// Centres of groups handled so far; AddCenterGuides turns the nearby ones into
				// extra guides for the next group.
				cN centers = new cN();
				cQ components = Q.y();
				while (components.j)
				{
					Dtw component = (Dtw)components.g;
					// Fixed groups are never moved. Once v reports the budget spent, the remaining
					// groups stay where they are.
					if (!component.b() && v())
					{
						cdW componentGuides = guides == null ? null : (cdW)guides.NA(component.a());
						cVz area = areas == null ? null : (cVz)areas.NA(component.a());
						if (componentGuides == null)
						{
							PlaceWithoutGuides(component, area);
						}
						else
						{
							HH bounds = component.d();
							// Centre guides are added into the group's own guide set before the
							// guide search, so they compete with the given guides by priority.
							if (this.alignCenters)
							{
								AddCenterGuides(bounds, componentGuides, centers);
							}
							// A null result means no usable guide position, or a hit at radius 0.
							// Either way the group falls back to placement without guides.
							Dtt crossing = PlaceOnGuides(component, area, componentGuides, false);
							if (crossing == null)
							{
								PlaceWithoutGuides(component, area);
							}
							else if (this.snapToGuides)
							{
								SnapToGuides(component, crossing);
							}
						}
						// The centre is recorded whether or not a placement moved the group, so
						// later groups still get guides through it.
						HH placed = component.d();
						cF center = new cF(placed.J + 0.5 * ((Hi)placed).h, placed.t + 0.5 * placed.S);
						centers.Add(center);
					}
					components.G();
				}
			}
			if (this.graphHelper != null)
			{
				this.graphHelper.d();
				this.graphHelper = null;
			}
		}

		/// <summary>
		/// Places one movable group made of the given nodes against one fixed group holding the
		/// graph nodes that fixedNodes selects. Both groups share the same extraElements, area and
		/// guides.
		/// </summary>
		public void M(Xa graph, HV fixedNodes, HV extraElements, Ht nodes, cVz area, cdW guides, bool strictGuides)
		{
			this.startTime = Hr.H();
			this.graph = graph;
			if (graph.Nc(iH.e) != null)
			{
				this.graphHelper = new ya(graph);
			}
			Q = new cN();
			// The movable group uses the node collection itself as its id and is never fixed.
			Q.Add(new Dtw(this, nodes, nodes, false, extraElements));
			Ht fixedSet = new Ht();
			HN graphNodes = graph.Hg();
			while (graphNodes.j)
			{
				Hg node = graphNodes.W;
				if (fixedNodes.J(node))
				{
					fixedSet.Add(node);
				}
				graphNodes.G();
			}
			// The fixed group exists only to supply obstacles; the loop below skips it because its
			// b() is true.
			Q.Add(new Dtw(this, fixedSet, fixedSet, true, extraElements));
			if (!g() || !b() || !o())
			{
				cQ components = Q.y();
				while (components.j)
				{
					Dtw component = (Dtw)components.g;
					if (!component.b() && v())
					{
						// A null or H-flagged guide set leads straight to placement without
						// guides.
						if (guides == null || guides.H)
						{
							PlaceWithoutGuides(component, area);
						}
						else
						{
							Dtt crossing = PlaceOnGuides(component, area, guides, strictGuides);
							if (crossing == null)
							{
								PlaceWithoutGuides(component, area);
							}
							else if (this.snapToGuides)
							{
								SnapToGuides(component, crossing);
							}
						}
						// After snapping, AlignWithArea pulls the group back toward the area,
						// except in relaxed mode.
						if (this.snapToGuides && !this.relaxedArea)
						{
							AlignWithArea(component, area);
						}
					}
					components.G();
				}
			}
			if (this.graphHelper != null)
			{
				this.graphHelper.d();
				this.graphHelper = null;
			}
		}

		/// <summary>
		/// For each recorded centre with Y(bounds, center) below 500, adds one horizontal and one
		/// vertical guide, each 10000 units long, crossing at that centre. Both use the distance
		/// passed through Hr.GD as priority.
		/// </summary>
		private void AddCenterGuides(HH bounds, cdW guides, cN centers)
		{
			cQ cursor = centers.y();
			while (cursor.j)
			{
				cF center = (cF)cursor.g;
				double distance = Y(bounds, center);
				if (distance < 500d)
				{
					// For a centre at (100, 50), the horizontal guide runs from (-4900, 50) to
					// (5100, 50), and the vertical one from (100, -4950) to (100, 5050).
					guides.Add(new DtC(new cF(center.ay - 5000d, center.az), new cF(center.ay + 5000d, center.az), Hr.GD(distance)));
					guides.Add(new DtC(new cF(center.ay, center.az - 5000d), new cF(center.ay, center.az + 5000d), Hr.GD(distance)));
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Sorts crossings with CrossingComparer.
		/// </summary>
		internal void b(cN crossings)
		{
			crossings.j(new CrossingComparer());
		}

		/// <summary>
		/// Moves the group in layout units so that its bounds centre lies exactly on each source
		/// guide of the crossing. This refines the cell-level position found by the grid search.
		/// </summary>
		private void SnapToGuides(Dtw component, Dtt crossing)
		{
			HH bounds = component.d();
			cF center = new cF(bounds.J + 0.5 * ((Hi)bounds).h, bounds.t + 0.5 * bounds.S);
			if (!crossing.h.H)
			{
				cQ lines = crossing.h.y();
				while (lines.j)
				{
					DtC line = (DtC)lines.g;
					HW source = line.b();
					// A source whose endpoints share a_ gets a shift along the first axis only;
					// any other source gets a shift along the second axis. A crossing of two lines
					// therefore adjusts both axes.
					if (source.q.a_ == source.d.a_)
					{
						component.p(source.q.a_ - center.a_, 0d);
					}
					else
					{
						component.p(0d, source.q.b_ - center.b_);
					}
					lines.G();
				}
			}
		}

		/// <summary>
		/// Shifts a group so that it lies inside area.r. It does nothing when there is no area, no
		/// rectangle, area.h is set, or the rectangle already passes areaBounds.P(bounds).
		/// </summary>
		private void AlignWithArea(Dtw component, cVz area)
		{
			if (area == null || area.r == null || area.h)
			{
				return;
			}
			HH areaBounds = area.r;
			cF areaCenter = new cF(areaBounds.J + 0.5 * ((Hi)areaBounds).h, areaBounds.t + 0.5 * areaBounds.S);
			HH bounds = component.d();
			cF center = new cF(bounds.J + 0.5 * ((Hi)bounds).h, bounds.t + 0.5 * bounds.S);
			if (areaBounds.P(bounds))
			{
				return;
			}
			// When the area's N is smaller than the group's, edge alignment cannot hold both sides
			// on this axis, so the centres are matched instead.
			if (((Hi)areaBounds).N < ((Hi)bounds).N)
			{
				component.p(areaCenter.ay - center.ay, 0d);
			}
			else if (areaBounds.J > bounds.J)
			{
				component.p(areaBounds.J - bounds.J, 0d);
			}
			else if (areaBounds.J + ((Hi)areaBounds).h < bounds.J + ((Hi)bounds).h)
			{
				// With area J=0, h=100 and bounds J=80, h=50, this moves the group by 0+100-80-50
				// = -30, so its far edge meets the area's far edge at 100.
				component.p(areaBounds.J + ((Hi)areaBounds).h - bounds.J - ((Hi)bounds).h, 0d);
			}
			// The second axis follows the same three cases, and each case returns as soon as it
			// has moved the group.
			if (((Hi)areaBounds).u < ((Hi)bounds).u)
			{
				component.p(0d, areaCenter.az - center.az);
				return;
			}
			if (areaBounds.t > bounds.t)
			{
				component.p(0d, areaBounds.t - bounds.t);
				return;
			}
			if (areaBounds.t + areaBounds.S < bounds.t + bounds.S)
			{
				component.p(0d, areaBounds.t + areaBounds.S - bounds.t - bounds.S);
			}
		}

		/// <summary>
		/// Measures how far point lies from segment: the value is squared first and then passed
		/// through Hg.FH.Fs.S. The segment's start becomes the origin, and the point's position
		/// decides whether the nearest spot is the start, the end or the interior.
		/// </summary>
		internal static double B(HW segment, cF point)
		{
			double x1 = segment.q.ay;
			double x2 = segment.d.ay;
			double y1 = segment.q.az;
			double y2 = segment.d.az;
			double px = point.a_;
			double py = point.b_;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projection = 0d;
			// A non-positive dot product means the point lies before the start, so the projection
			// stays 0 and the squared distance is to the start. For segment (0,0)-(10,0) and point
			// (-4,3) that gives 16+9 = 25.
			double dot = px * x2 + py * y2;
			if (dot > 0d)
			{
				// Measures again from the end. A non-positive dot product here means the point
				// lies past the end; for point (14,3) that gives (-4)²+(-3)² = 25.
				px = x2 - px;
				py = y2 - py;
				dot = px * x2 + py * y2;
				if (dot <= 0d)
				{
					projection = 0d;
				}
				else
				{
					// For an interior point such as (5,3), dot = 50 and the projection is 2500/100
					// = 25, so the squared distance is 25+9-25 = 9.
					projection = dot * dot / (x2 * x2 + y2 * y2);
				}
			}
			double squaredDistance = px * px + py * py - projection;
			// Rounding can make the subtraction slightly negative, so negative values are returned
			// as 0.
			if (squaredDistance < 0d)
			{
				return 0d;
			}
			return Hg.FH.Fs.S(squaredDistance, 'ś', 'Ĥ');
		}

		/// <summary>
		/// True while time since the last R or M start is below maxDuration. It is checked per
		/// component and per search ring, so the runtime can exceed the budget by one ring's work.
		/// </summary>
		internal bool v()
		{
			return Hr.H() - this.startTime < this.maxDuration;
		}

		/// <summary>
		/// Computes a lower bound for cellSize from the span of all other groups' bounds plus this
		/// group's own size. The bound grows with width / CellLimit and height / CellLimit, which
		/// keeps the grid for large layouts coarse.
		/// </summary>
		private int MinimumCellSize(Dtw component)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			cQ cursor = Q.y();
			while (cursor.j)
			{
				Dtw other = (Dtw)cursor.g;
				// The group itself adds only its size, not its position, because it is about to
				// move.
				if (other != component)
				{
					HH bounds = other.d();
					minX = NF.xH.j(minX, bounds.J, 973, 'ϔ');
					minY = NF.xH.j(minY, bounds.t, 91, 'B');
					maxX = cyH.u(maxX, bounds.J + ((Hi)bounds).h, 'ơ', 455);
					maxY = cyH.u(maxY, bounds.t + bounds.S, '[', 61);
				}
				cursor.G();
			}
			HH ownBounds = component.d();
			double width = maxX - minX + ((Hi)ownBounds).h;
			double height = maxY - minY + ownBounds.S;
			double scale = cyH.u(width / CellLimit, height / CellLimit, ' ', 70);
			return Hr.GD(Math.Floor(Math.Max(5d * scale + width / CellLimit, 5d * scale + height / CellLimit)));
		}

		/// <summary>
		/// Tries to put a group on a guide position within the search radius. It returns the
		/// crossing or single-line hit that was used, or null if it found none. On success the
		/// group has already been moved by the shape's accumulated cell offset.
		/// </summary>
		private Dtt PlaceOnGuides(Dtw component, cVz area, cdW guides, bool strict)
		{
			HH bounds = component.d();
			// Kept so that the adaptive cell size for this group does not leak into the next
			// group.
			double previousCellSize = this.cellSize;
			if (this.adaptiveCellSize)
			{
				// The adaptive size is derived from the group's bounds padded by spacing on each
				// side, multiplied together and divided by 150. Larger groups therefore get
				// coarser cells.
				this.cellSize = Hr.GD(lW.Ks.N(Hg.FH.Fs.S((((Hi)bounds).u + 2 * this.spacing) * (((Hi)bounds).N + 2 * this.spacing) / 150d, 'ȫ', 'ɔ'), 801, 791));
			}
			this.cellSize = cyH.u(this.cellSize, MinimumCellSize(component), 'C', 37);
			if (area != null)
			{
				area.u(bounds, this.cellSize);
				// Unless relaxed, an area that reports no room after area.u aborts before any grid
				// is built.
				if (!this.relaxedArea && !area.h && area.m())
				{
					return null;
				}
			}
			cF center = new cF(bounds.J + 0.5 * ((Hi)bounds).h, bounds.t + 0.5 * bounds.S);
			// Obstacles here come from all other groups regardless of area. PlaceWithoutGuides, by
			// contrast, filters them to the area bounds.
			cN obstacleElements = CollectObstacles(null, component);
			DtP obstacles = R(obstacleElements, 0d);
			cN ownElements = CollectOwnElements(component);
			double margin = this.spacing;
			double extra;
			// With snapping on and guides present, one extra cell of padding leaves room for the
			// later sub-cell snap move.
			if (guides.H)
			{
				extra = 0d;
			}
			else if (this.snapToGuides)
			{
				extra = this.cellSize;
			}
			else
			{
				extra = 0d;
			}
			double padding = margin + extra;
			DtP shape = R(ownElements, padding);
			// Grid column and row of the group's current centre, which is where the ring search
			// starts.
			int column = Hr.GD(Hg.FH.Fs.S(center.ay / this.cellSize, '\u0092', '\u0013'));
			int row = Hr.GD(Hg.FH.Fs.S(center.az / this.cellSize, 'ȿ', 'ʾ'));
			// Ring step in cells, combined with 1 through cyH.u so a searchStep smaller than one
			// cell still yields an integer step.
			int step = Hr.GD(cyH.u(1d, lW.Ks.N(this.searchStep / this.cellSize, 188, 138), 'Ⱦ', 600));
			int radius = GetSearchRadius(area);
			// lines[0] holds grid guides inside the search square and is searched for positions;
			// lines[1] holds those within snap range, whose mutual crossings act as preferred
			// targets.
			cN[] lines = SplitGuides(radius, guides, column, row);
			cN crossings = FindCrossings(lines[1]);
			bool allowBest;
			// The least-overlap fallback is allowed only for strict areas, and only when the
			// padded shape covers fewer than 150 cells or the cell size is adaptive.
			if (this.relaxedArea || (area != null && area.h))
			{
				allowBest = false;
			}
			else
			{
				allowBest = shape.csp * shape.I < 150 || this.adaptiveCellSize;
			}
			Dtt crossing = shape.D(obstacles, column, row, step, radius, allowBest, area, lines[0], crossings, strict);
			if (crossing != null)
			{
				// shape.W() and shape.n() hold the total cell shift since the shape was built, so
				// multiplying by cellSize gives the move in layout units.
				component.p(shape.W() * this.cellSize, shape.n() * this.cellSize);
			}
			if (this.adaptiveCellSize)
			{
				this.cellSize = previousCellSize;
			}
			return crossing;
		}

		/// <summary>
		/// Converts guides to grid lines and sorts them into two lists: lines that reach the search
		/// square around (column, row), and lines within snapDistance / cellSize cells of it. For
		/// example, 200 / 10 gives a 20-cell range.
		/// </summary>
		private cN[] SplitGuides(int radius, cdW guides, int column, int row)
		{
			cN[] result = new cN[2];
			result[0] = new cN();
			result[1] = new cN();
			int horizontalCount = 0;
			int verticalCount = 0;
			Hz lines = ((XW)guides).N();
			while (lines.W)
			{
				HW line = (HW)lines.X();
				bool accepted;
				// A line whose endpoints share a_ is counted as vertical; any other line must
				// share b_ or an exception is thrown.
				if (line.q.a_ == line.d.a_)
				{
					verticalCount++;
					// Only the first 99 lines of each orientation are kept: the 100th makes its
					// count 100 and is dropped.
					accepted = verticalCount < 100;
				}
				else
				{
					if (line.q.b_ != line.d.b_)
					{
						throw new Exception("found non horizontal/vertical line segment!");
					}
					horizontalCount++;
					accepted = horizontalCount < 100;
				}
				if (!accepted)
				{
					continue;
				}
				// The grid copy keeps the original line as its source, which SnapToGuides later
				// aligns to.
				DtC gridLine = p(line, this.cellSize);
				double minX = NF.xH.j(gridLine.q.ay, gridLine.d.ay, 884, 'ͭ');
				double maxX = cyH.u(gridLine.q.ay, gridLine.d.ay, 'Σ', 965);
				double minY = NF.xH.j(gridLine.q.az, gridLine.d.az, 472, 'ǁ');
				double maxY = cyH.u(gridLine.q.az, gridLine.d.az, 'Ǚ', 447);
				// With an unlimited radius, every accepted line is searchable.
				if (radius >= int.MaxValue)
				{
					result[0].Add(gridLine);
				}
				else
				{
					bool outside = column - radius > maxX || column + radius < minX || row - radius > maxY || row + radius < minY;
					if (!outside)
					{
						result[0].Add(gridLine);
					}
				}
				double range = Hg.FH.Fs.S(this.snapDistance / this.cellSize, '̀', 'ρ');
				bool outOfRange = column - range > maxX || column + range < minX || row - range > maxY || row + range < minY;
				if (!outOfRange)
				{
					result[1].Add(gridLine);
				}
			}
			return result;
		}

		private cN FindCrossings(cN lines)
		{
			Dtx collector = new Dtx();
			Hc.h(lines, collector);
			return collector.a();
		}

		/// <summary>
		/// Places a group on the nearest free grid offset without guides and returns whether it was
		/// moved. The cell-size handling matches PlaceOnGuides, but obstacles are limited to the
		/// area bounds.
		/// </summary>
		private bool PlaceWithoutGuides(Dtw component, cVz area)
		{
			double previousCellSize = this.cellSize;
			HH bounds = component.d();
			if (this.adaptiveCellSize)
			{
				this.cellSize = Hr.GD(lW.Ks.N(Hg.FH.Fs.S((((Hi)bounds).u + 2 * this.spacing) * (((Hi)bounds).N + 2 * this.spacing) / 150d, 'ύ', 'β'), 808, 798));
			}
			this.cellSize = Math.Max(this.cellSize, MinimumCellSize(component));
			if (area != null)
			{
				area.u(bounds, this.cellSize);
				if (!this.relaxedArea && !area.h && area.m())
				{
					return false;
				}
			}
			cF center = new cF(bounds.J + 0.5 * ((Hi)bounds).h, bounds.t + 0.5 * bounds.S);
			// Passing the area limits obstacles to elements that touch area.r.
			cN obstacleElements = CollectObstacles(area, component);
			DtP obstacles = R(obstacleElements, 0d);
			cN ownElements = CollectOwnElements(component);
			DtP shape = R(ownElements, this.spacing);
			int column = Hr.GD(Hg.FH.Fs.S(center.ay / this.cellSize, 'Ş', 'ǟ'));
			int row = Hr.GD(Hg.FH.Fs.S(center.az / this.cellSize, 'ˍ', 'Ɍ'));
			int step = Hr.GD(cyH.u(1d, lW.Ks.N(this.searchStep / this.cellSize, 121, 79), '\u03A2', 964));
			int radius = GetSearchRadius(area);
			bool allowBest;
			if (this.relaxedArea || (area != null && area.h))
			{
				allowBest = false;
			}
			else
			{
				allowBest = shape.csp * shape.I < 150 || this.adaptiveCellSize;
			}
			// A free spot found at radius 0 returns false, because no move is needed.
			bool placed = shape.u(obstacles, column, row, step, radius, area, allowBest);
			if (placed)
			{
				component.p(shape.W() * this.cellSize, shape.n() * this.cellSize);
			}
			else if (area != null && (this.relaxedArea || area.h))
			{
				// Relaxed or h-flagged areas get a second try with the radius from maxDistance
				// alone, obstacles from the whole graph, and no fallback.
				radius = GetSearchRadius(null);
				obstacleElements = CollectObstacles(null, component);
				obstacles = R(obstacleElements, 0d);
				// area.a(false) is switched back to true right after the search, so the area's
				// setting only differs during this retry.
				area.a(false);
				placed = shape.u(obstacles, column, row, step, radius, area, false);
				area.a(true);
				if (placed)
				{
					component.p(shape.W() * this.cellSize, shape.n() * this.cellSize);
				}
			}
			if (this.adaptiveCellSize)
			{
				this.cellSize = previousCellSize;
			}
			return placed;
		}

		/// <summary>
		/// Maps a layout line to grid coordinates by dividing each endpoint by cell. It keeps the
		/// priority, or uses 100 for a plain HW, and records the original as the source.
		/// </summary>
		internal static DtC p(HW line, double cell)
		{
			int priority;
			if (line is DtC)
			{
				priority = ((DtC)line).a();
			}
			else
			{
				priority = 100;
			}
			cF start = line.q;
			cF end = line.d;
			cF gridStart = new cF((double)Hr.GD(Hg.FH.Fs.S(start.ay / cell, 'Y', 'Ø')), (double)Hr.GD(Hg.FH.Fs.S(start.az / cell, 'Ũ', 'ǩ')));
			cF gridEnd = new cF((double)Hr.GD(Hg.FH.Fs.S(end.ay / cell, '˂', 'Ƀ')), (double)Hr.GD(Hg.FH.Fs.S(end.az / cell, '˳', 'ɲ')));
			return new DtC(gridStart, gridEnd, priority, line);
		}

		/// <summary>
		/// Gathers the elements of every group except the given one that pass the ignore flags.
		/// When an area rectangle exists, only elements whose H test touches it are kept.
		/// </summary>
		private cN CollectObstacles(cVz area, Dtw component)
		{
			cN result = new cN();
			HH areaBounds = area == null ? null : area.r;
			cQ components = Q.y();
			while (components.j)
			{
				Dtw other = (Dtw)components.g;
				if (other != component)
				{
					cQ elements = other.c().y();
					while (elements.j)
					{
						DtU element = (DtU)elements.g;
						// Kinds 2 and 3 count as extra elements, kind 1 as edges and kind 0 as
						// nodes. Each kind is kept unless its ignore flag is set.
						if ((!b() && element.a()) || (!g() && element.W == 1) || (!o() && element.W == 0))
						{
							if (areaBounds == null || element.H(areaBounds))
							{
								result.Add(element);
							}
						}
						elements.G();
					}
				}
				components.G();
			}
			return result;
		}

		/// <summary>
		/// Applies the same ignore filter as CollectObstacles to the group's own elements, without
		/// any area test.
		/// </summary>
		private cN CollectOwnElements(Dtw component)
		{
			cN result = new cN();
			cQ elements = component.c().y();
			while (elements.j)
			{
				DtU element = (DtU)elements.g;
				if ((!b() && element.a()) || (!g() && element.W == 1) || (!o() && element.W == 0))
				{
					result.Add(element);
				}
				elements.G();
			}
			return result;
		}

		/// <summary>
		/// Marks every grid cell that the segment from (x1,y1) to (x2,y2) passes through, with cell
		/// as the cell size. Nearly axis-parallel segments are filled as one-cell-wide bands; other
		/// segments are walked along their longer axis.
		/// </summary>
		internal static void Y(DtP grid, double x1, double y1, double x2, double y2, double cell)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			// The tolerance starts at 0.1 and is divided by 10 once for each decimal digit of 1 +
			// Hr.GD(Hr.Y(cell)). A value of 3 gives one division, so 0.01. It is then combined
			// with 1e-05.
			double epsilonX = 0.1;
			if (cell > 1d)
			{
				int digitsX = 1 + Hr.GD(Hr.Y(cell));
				while (digitsX > 0)
				{
					epsilonX /= 10d;
					digitsX /= 10;
				}
			}
			epsilonX = NF.xH.j(epsilonX, 1e-05, 390, 'Ɵ');
			double epsilonY = 0.1;
			if (cell > 1d)
			{
				int digitsY = 1 + Hr.GD(Hr.Y(cell));
				while (digitsY > 0)
				{
					epsilonY /= 10d;
					digitsY /= 10;
				}
			}
			epsilonY = NF.xH.j(epsilonY, 1e-05, 882, 'ͫ');
			int startColumn = Hr.GD(Hg.FH.Fs.S(x1 / cell, '˚', 'ɛ'));
			int startRow = Hr.GD(Hg.FH.Fs.S(y1 / cell, ';', 'º'));
			int endColumn = Hr.GD(Hg.FH.Fs.S(x2 / cell, '{', 'ú'));
			int endRow = Hr.GD(Hg.FH.Fs.S(y2 / cell, '˼', 'ɽ'));
			int columns = endColumn - startColumn;
			int rows = endRow - startRow;
			// Same column at both ends, or a tiny dx: the segment is filled as a one-column band
			// covering every row between the two end rows.
			if (columns == 0 || cyO.DAQ.H(dx, 780, 832) < epsilonX)
			{
				grid.u(startColumn, cK.U(startRow, endRow, 376, 'ŀ'), startColumn + 1, cyQ.D(startRow, endRow, 630, 540) + 1);
				return;
			}
			// The same shortcut applies to a single row or a tiny dy.
			if (rows == 0 || cyO.DAQ.H(dy, 138, 198) < epsilonY)
			{
				grid.u(cK.U(startColumn, endColumn, 229, 'Ý'), startRow, cyQ.D(startColumn, endColumn, 417, 459) + 1, startRow + 1);
				return;
			}
			// The longer axis drives the walk, so no cell is skipped along it.
			if (cyO.DAQ.H(dx, 84, 24) > cyO.DAQ.H(dy, 329, 261))
			{
				if (startColumn <= endColumn)
				{
					double slope = dy / dx;
					double currentY = y1;
					// nextY is the segment's y where it crosses the next column boundary; each
					// later boundary adds cell * slope.
					double nextY = ((Hg.FH.Fs.S(x1 / cell, '̎', 'Ώ') + 1d) * cell - x1) * slope + y1;
					double stepY = cell * slope;
					for (int column = startColumn; column < endColumn; column++)
					{
						int row = Hr.GD(Hg.FH.Fs.S(currentY / cell, 'Į', 'Ư'));
						int nextRow = Hr.GD(Hg.FH.Fs.S(nextY / cell, 'Ϯ', 'ͯ'));
						// Both the entry row and the exit row of each column are marked, because
						// the segment can cross a row boundary inside one column.
						grid.m(column, row, true);
						if (row != nextRow)
						{
							grid.m(column, nextRow, true);
						}
						currentY = nextY;
						nextY += stepY;
					}
					// The end column is handled after the loop, and the end cell is also marked so
					// that the endpoint is always covered.
					int lastRow = Hr.GD(Hg.FH.Fs.S(currentY / cell, '\'', '¦'));
					grid.m(endColumn, lastRow, true);
					if (lastRow != endRow)
					{
						grid.m(endColumn, endRow, true);
					}
				}
				else
				{
					// This branch walks from the second endpoint so that the column loop still
					// counts upward.
					double slope = dy / dx;
					double currentY = y2;
					double nextY = ((Hg.FH.Fs.S(x2 / cell, 'Ȳ', 'ʳ') + 1d) * cell - x2) * slope + y2;
					double stepY = cell * slope;
					for (int column = endColumn; column < startColumn; column++)
					{
						int row = Hr.GD(Hg.FH.Fs.S(currentY / cell, 'Ɓ', 'Ā'));
						int nextRow = Hr.GD(Hg.FH.Fs.S(nextY / cell, 'ϻ', 'ͺ'));
						grid.m(column, row, true);
						if (row != nextRow)
						{
							grid.m(column, nextRow, true);
						}
						currentY = nextY;
						nextY += stepY;
					}
					int lastRow = Hr.GD(Hg.FH.Fs.S(currentY / cell, 'ǡ', 'Š'));
					grid.m(startColumn, lastRow, true);
					if (lastRow != startRow)
					{
						grid.m(startColumn, startRow, true);
					}
				}
			}
			else if (startRow <= endRow)
			{
				double slope = dx / dy;
				double currentX = x1;
				// With cell 10 from (0,0) to (5,30), slope = 5/30 and nextX = (0+1)*10*(5/30) ≈
				// 1.67. That is the x where the segment reaches y = 10, and each later row
				// boundary adds about 1.67.
				double nextX = ((Math.Floor(y1 / cell) + 1d) * cell - y1) * slope + x1;
				double stepX = cell * slope;
				for (int row = startRow; row < endRow; row++)
				{
					int column = Hr.GD(Hg.FH.Fs.S(currentX / cell, 'ƛ', 'Ě'));
					int nextColumn = Hr.GD(Hg.FH.Fs.S(nextX / cell, 'ɿ', '˾'));
					grid.m(column, row, true);
					if (column != nextColumn)
					{
						grid.m(nextColumn, row, true);
					}
					currentX = nextX;
					nextX += stepX;
				}
				int lastColumn = Hr.GD(Hg.FH.Fs.S(currentX / cell, 'ζ', '̷'));
				grid.m(lastColumn, endRow, true);
				if (lastColumn != endColumn)
				{
					grid.m(endColumn, endRow, true);
				}
			}
			else
			{
				double slope = dx / dy;
				double currentX = x2;
				double nextX = ((Hg.FH.Fs.S(y2 / cell, 'Ϙ', '͙') + 1d) * cell - y2) * slope + x2;
				double stepX = cell * slope;
				for (int row = endRow; row < startRow; row++)
				{
					int column = Hr.GD(Math.Floor(currentX / cell));
					int nextColumn = Hr.GD(Math.Floor(nextX / cell));
					grid.m(column, row, true);
					if (column != nextColumn)
					{
						grid.m(nextColumn, row, true);
					}
					currentX = nextX;
					nextX += stepX;
				}
				int lastColumn = Hr.GD(Hg.FH.Fs.S(currentX / cell, 'Ȫ', 'ʫ'));
				grid.m(lastColumn, startRow, true);
				if (lastColumn != startColumn)
				{
					grid.m(startColumn, startRow, true);
				}
			}
		}

		/// <summary>
		/// Orders crossings by the h.j values of their line lists with y's value first, so the
		/// order of that key is reversed. Ties fall back to comparing g with x first.
		/// </summary>
		private sealed class CrossingComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				int result = Hl.h(((Dtt)y).h.j, ((Dtt)x).h.j);
				if (result != 0)
				{
					return result;
				}
				return Hl.h(((Dtt)x).g, ((Dtt)y).g);
			}
		}

		internal sealed partial class Dtt
		{
			/// <summary>
			/// Grid column of the point, from Hr.GD.
			/// </summary>
			internal readonly int f;

			/// <summary>
			/// Grid row of the point, from Hr.GD.
			/// </summary>
			internal readonly int M;

			/// <summary>
			/// Priority: the line's own priority for a single-line hit, or the sum of both lines'
			/// priorities for a crossing.
			/// </summary>
			internal readonly int g;

			private Dtt(cF point, int priority)
			{
				f = Hr.GD(point.ay);
				M = Hr.GD(point.az);
				g = priority;
				h = new cN();
			}

			internal Dtt(cF point, int priority, DtC line) : this(point, priority)
			{
				h.Add(line);
			}

			internal Dtt(cF point, int priority, DtC first, DtC second) : this(point, priority)
			{
				h.Add(first);
				h.Add(second);
			}
		}

		/// <summary>
		/// A guide segment carrying a priority and, for grid copies made by p, the layout line it
		/// came from.
		/// </summary>
		internal sealed class DtC : HW
		{
			private readonly int priority;

			private readonly HW source;

			/// <summary>
			/// Shared SegmentComparer instance.
			/// </summary>
			internal static readonly IComparer h = new SegmentComparer();

			internal DtC(cF start, cF end, int priority) : base(start, end)
			{
				this.source = null;
				this.priority = priority;
			}

			internal DtC(cF start, cF end, int priority, HW source) : base(start, end)
			{
				this.priority = priority;
				this.source = source;
			}

			/// <summary>
			/// True when both endpoints share az.
			/// </summary>
			public override bool IsHorizontal
			{
				get
				{
					return q.az == d.az;
				}
			}

			public int a()
			{
				return this.priority;
			}

			public HW b()
			{
				return this.source;
			}

			public override string ToString()
			{
				return NF.xH.n(new object[] { q, " ", d, " priority: ", this.priority }, 120, 'a');
			}

			/// <summary>
			/// Two lines are equal only if they have the same runtime type, priority and both
			/// endpoints, in order. The source is not compared.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (this == obj)
				{
					return true;
				}
				if (obj == null)
				{
					return false;
				}
				if (Hg.FH.Fs.h<object>(this, 'ǐ', 'Ư') != obj.GetType())
				{
					return false;
				}
				DtC other = (DtC)obj;
				if (this.priority != other.priority)
				{
					return false;
				}
				if (!Hi.G<object, object>(q, other.q, 'ȟ', 628))
				{
					return false;
				}
				if (!Hi.G<object, object>(d, other.d, '̄', 879))
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Combines priority and both endpoints with factor 31, matching the fields Equals
			/// compares. With priority 5 the value starts at 155 plus q's hash before the second
			/// step.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = this.priority;
				hash = 31 * hash + tX.xG.q<object>(q, 296, 313);
				hash = 31 * hash + tX.xG.q<object>(d, 831, 814);
				return hash;
			}
		}

		/// <summary>
		/// Orders candidate positions by distance band from an optional centre, then by the reverse
		/// of the h.j values of their line lists, then by priority g. Without a centre every
		/// distance is 0, so only the last two keys count.
		/// </summary>
		internal sealed class DtL : IComparer, Hl.DV
		{
			private cF center;

			private readonly cVQ owner;

			internal DtL(cVQ owner)
			{
				this.owner = owner;
				this.center = null;
			}

			internal DtL(cVQ owner, double x, double y)
			{
				this.owner = owner;
				this.center = new cF(x, y);
			}

			public int Compare(object x, object y)
			{
				// Each band is 50 layout units expressed in cells, so with cellSize 10 a band is 5
				// cells wide and near-equal distances tie.
				double bucket = 50d / owner.cellSize;
				Dtt first = (Dtt)x;
				Dtt second = (Dtt)y;
				double firstDistance = center != null ? cF.k(center.ay, center.az, first.f, first.M) : 0d;
				double secondDistance = center != null ? cF.k(center.ay, center.az, second.f, second.M) : 0d;
				int firstBucket = Hr.GD(Hg.FH.Fs.S(firstDistance / bucket, '(', '©'));
				int secondBucket = Hr.GD(Hg.FH.Fs.S(secondDistance / bucket, 'ά', '̭'));
				if (firstBucket < secondBucket)
				{
					return -1;
				}
				if (firstBucket > secondBucket)
				{
					return 1;
				}
				int result = Hl.h(second.h.j, first.h.j);
				if (result != 0)
				{
					return result;
				}
				return Hl.h(first.g, second.g);
			}
		}

		internal sealed partial class Dtx : Hc.Dm
		{
			/// <summary>
			/// Called with two lines; when HW.h gives a crossing point, stores a two-line Dtt with
			/// the summed priority.
			/// </summary>
			public void I(object x, object y)
			{
				DtC first = (DtC)x;
				DtC second = (DtC)y;
				int priority = first.a() + second.a();
				cF crossing = HW.h(first, second);
				if (crossing != null)
				{
					h.Add(new Dtt(crossing, priority, first, second));
				}
			}

			public cN a()
			{
				return h;
			}

			public Dtx()
			{
				h = new cN();
			}
		}

		/// <summary>
		/// Puts lines with M set before the others, then orders by ascending priority; equal
		/// priorities compare as 0.
		/// </summary>
		private sealed class SegmentComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				DtC first = (DtC)x;
				DtC second = (DtC)y;
				if (first.M && !second.M)
				{
					return -1;
				}
				if (!first.M && second.M)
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

		internal sealed partial class Dtw
		{
			private bool isFixed;

			private object id;

			private readonly cVQ owner;

			/// <summary>
			/// Marks every node of the group in a fresh map and hands it with the extra elements to
			/// x, which fills the group's element list.
			/// </summary>
			internal Dtw(cVQ owner, object id, Ht nodes, bool isFixed, HV extraElements)
			{
				this.owner = owner;
				this.id = id;
				h = nodes;
				this.isFixed = isFixed;
				He included = XO.i();
				HN cursor = nodes.R();
				while (cursor.j)
				{
					Hg node = cursor.W;
					included.h(node, true);
					cursor.G();
				}
				x(included, extraElements);
			}

			/// <summary>
			/// Moves every element of the group by (dx, dy) in layout units. A zero move returns at
			/// once, so edge paths are not rewritten for nothing.
			/// </summary>
			public void p(double dx, double dy)
			{
				if (dx == 0d && dy == 0d)
				{
					return;
				}
				cQ cursor = this.k.y();
				while (cursor.j)
				{
					DtU element = (DtU)cursor.g;
					element.B(dx, dy);
					cursor.G();
				}
			}

			/// <summary>
			/// Union of all element bounding boxes. Elements moved through p are seen on the next
			/// call.
			/// </summary>
			public HH d()
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				cQ cursor = this.k.y();
				while (cursor.j)
				{
					DtU element = (DtU)cursor.g;
					HH bounds = element.BoundingBox;
					minX = NF.xH.j(minX, bounds.J, 128, '\u0099');
					minY = NF.xH.j(minY, bounds.t, 128, '\u0099');
					maxX = cyH.u(maxX, bounds.J + ((Hi)bounds).h, '͜', 826);
					maxY = cyH.u(maxY, bounds.t + bounds.S, 'ϖ', 944);
					cursor.G();
				}
				return new HH(minX, minY, maxX - minX, maxY - minY);
			}

			public object a()
			{
				return this.id;
			}

			public bool b()
			{
				return this.isFixed;
			}

			public Ht e()
			{
				return h;
			}

			public cN c()
			{
				return this.k;
			}
		}

		internal sealed partial class DtU : HF
		{
			/// <summary>
			/// Graph object this element stands for: an Hg for kind 0, an Hd for kind 1.
			/// </summary>
			internal object D;

			internal object G;

			/// <summary>
			/// Element kind: 0 is handled as a node, 1 as an edge, and 2 or 3 as extra elements.
			/// </summary>
			internal sbyte W;

			private readonly cVQ owner;

			internal DtU(cVQ owner, object element, object data, sbyte kind)
			{
				this.owner = owner;
				D = element;
				G = data;
				W = kind;
			}

			public bool a()
			{
				return W == 2 || W == 3;
			}

			/// <summary>
			/// Kind 1 rebuilds the edge's point list shifted by (dx, dy) and writes it back. Kind 0
			/// moves the node's location. Extra kinds 2 and 3 are not moved here.
			/// </summary>
			public void B(double dx, double dy)
			{
				if (W == 1)
				{
					HB path = owner.graph.dq((Hd)D);
					cN points = new cN();
					Hy cursor = path.k();
					while (cursor.j)
					{
						cF point = cursor.e;
						points.Add(new cF(point.ay + dx, point.az + dy));
						cursor.G();
					}
					owner.graph.y((Hd)D, points);
					return;
				}
				if (W == 0)
				{
					cF location = owner.graph.m((Hg)D);
					owner.graph.d((Hg)D, new cF(location.ay + dx, location.az + dy));
				}
			}

			/// <summary>
			/// An edge counts when any segment of its path passes A(bounds); other kinds use HH.R
			/// on the bounding box.
			/// </summary>
			public bool H(HH bounds)
			{
				if (W == 1)
				{
					HB path = owner.graph.du((Hd)D);
					cB segments = path.B();
					while (segments.j)
					{
						HW segment = segments.f;
						if (segment.A(bounds))
						{
							return true;
						}
						segments.G();
					}
					return false;
				}
				return HH.R(bounds, BoundingBox);
			}
		}

		internal sealed class DtP
		{
			internal int csp;

			internal int I;

			internal int G;

			internal int t;

			internal int B;

			internal int o;

			/// <summary>
			/// One bit per cell, in row-major order with index (y - t) * csp + (x - G).
			/// </summary>
			private BN bits;

			/// <summary>
			/// Best fallback state from the last D or u search: the smallest overlap seen and the
			/// offset that produced it.
			/// </summary>
			private int bestOverlap;

			private int bestDx;

			private int bestDy;

			private readonly cVQ owner;

			internal DtP(cVQ owner, int x, int y, int width, int height)
			{
				this.owner = owner;
				csp = width;
				I = height;
				G = x;
				this.B = 0;
				t = y;
				o = 0;
				bits = new BN(width * height);
			}

			internal int W()
			{
				return this.B;
			}

			internal int n()
			{
				return o;
			}

			/// <summary>
			/// Sets all cells in columns x1..x2-1 for each row y1..y2-1, in grid coordinates. A row
			/// outside the grid throws.
			/// </summary>
			internal void u(int x1, int y1, int x2, int y2)
			{
				for (int row = y1; row < y2; row++)
				{
					m(x1, x2, row, true);
				}
			}

			/// <summary>
			/// Fills a set cell into each position that lies between the first and last set cell of
			/// its row and also between the first and last set cell of its column. For example, a
			/// row with marks at columns 1 and 5 is filled across columns 2-4 wherever those
			/// columns have marks above and below it.
			/// </summary>
			internal void L()
			{
				int[] rowStart = new int[I];
				int[] rowEnd = new int[I];
				int[] columnStart = new int[csp];
				int[] columnEnd = new int[csp];
				for (int i = 0; i < rowStart.Length; i++)
				{
					rowStart[i] = csp;
					rowEnd[i] = -1;
				}
				for (int i = 0; i < columnStart.Length; i++)
				{
					columnStart[i] = I;
					columnEnd[i] = -1;
				}
				// The loop stops when bits.p returns a negative value; each index splits into
				// column index % csp and row index / csp.
				int index = bits.p(0);
				while (index >= 0)
				{
					int column = index % csp;
					int row = index / csp;
					rowStart[row] = cK.U(rowStart[row], column, 313, 'ā');
					columnStart[column] = cK.U(columnStart[column], row, 68, '|');
					rowEnd[row] = cyQ.D(rowEnd[row], column, 886, 796);
					columnEnd[column] = cyQ.D(columnEnd[column], row, 155, 241);
					index = bits.p(index + 1);
				}
				int offset = 0;
				for (int currentRow = 0; currentRow < I; currentRow++)
				{
					for (int start = rowStart[currentRow]; start < rowEnd[currentRow]; start++)
					{
						// A column whose vertical extent does not cover this row starts no run.
						if (columnStart[start] > currentRow || columnEnd[start] < currentRow)
						{
							continue;
						}
						int end = start + 1;
						while (columnStart[end] <= currentRow && columnEnd[end] >= currentRow)
						{
							end++;
						}
						bits.j(offset + start, offset + end);
					}
					offset += csp;
				}
			}

			/// <summary>
			/// Ring search for a guide position. It first moves the shape's centre to (x, y), then
			/// widens the radius by step until a ring yields a hit. A nearby crossing that ranks
			/// better can replace that hit.
			/// </summary>
			internal Dtt D(DtP obstacles, int x, int y, int step, int maxRadius, bool allowBest, cVz area, cN guides, cN crossings, bool strict)
			{
				bestOverlap = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = G + csp / 2;
				int centerY = t + I / 2;
				// Moving to the start cell goes through m, so this shift is counted in B and o and
				// becomes part of the final move.
				m(x - centerX, y - centerY);
				centerX = G + csp / 2;
				centerY = t + I / 2;
				Dtt result = null;
				for (int radius = 0; radius < maxRadius; radius += step)
				{
					if (!owner.v())
					{
						break;
					}
					result = u(obstacles, radius, area, guides, allowBest, strict);
					if (result == null)
					{
						continue;
					}
					double distance = Hg.FH.Fs.S((centerX - result.f) * (centerX - result.f) + (centerY - result.M) * (centerY - result.M), 'ʽ', '˂');
					// TryOffset has already moved the shape onto the hit. This block moves it back
					// to the start, sorts crossings around the start, and accepts the first
					// better-ranked crossing that fits. The crossing must lie within snap range of
					// the start or within 15 layout units of the hit.
					if (crossings != null && !crossings.H)
					{
						int shiftX = centerX - result.f;
						int shiftY = centerY - result.M;
						G += shiftX;
						t += shiftY;
						this.B += shiftX;
						o += shiftY;
						IComparer comparer = new DtL(owner, centerX, centerY);
						crossings.j(comparer);
						cQ candidates = crossings.y();
						while (candidates.j)
						{
							Dtt candidate = (Dtt)candidates.g;
							if (comparer.Compare(candidate, result) < 0
								&& (cF.k(centerX, centerY, candidate.f, candidate.M) < cyH.u(owner.snapDistance / owner.cellSize, distance, 'ˇ', 673)
									|| cF.k(result.f, result.M, candidate.f, candidate.M) < 15d / owner.cellSize)
								&& TryOffset(obstacles, candidate.f - centerX, candidate.M - centerY, area, allowBest))
							{
								return candidate;
							}
							candidates.G();
						}
						// No crossing fitted, so the shape returns to the original hit.
						G -= shiftX;
						t -= shiftY;
						this.B -= shiftX;
						o -= shiftY;
					}
					// A hit at radius 0 returns null, so callers leave the group where it is.
					if (radius == 0)
					{
						return null;
					}
					return result;
				}
				// When the rings run out or time ends, the shape takes the least-overlap offset;
				// the result is still the last ring value.
				if (allowBest)
				{
					G += bestDx;
					t += bestDy;
					this.B += bestDx;
					o += bestDy;
					return result;
				}
				return null;
			}

			/// <summary>
			/// Ring search without guides that tries up to eight points per octant step of each
			/// ring through h. It returns true when the shape has moved to a fitting offset, and
			/// false when it already fit at radius 0 or nothing fit.
			/// </summary>
			internal bool u(DtP obstacles, int x, int y, int step, int maxRadius, cVz area, bool allowBest)
			{
				bestOverlap = int.MaxValue;
				bestDx = 0;
				bestDy = 0;
				int centerX = G + csp / 2;
				int centerY = t + I / 2;
				m(x - centerX, y - centerY);
				for (int radius = 0; radius < maxRadius; radius += step)
				{
					if (!owner.v())
					{
						break;
					}
					if (h(obstacles, 0, 0, radius, area, allowBest))
					{
						if (radius == 0)
						{
							return false;
						}
						return true;
					}
				}
				// With the fallback allowed, the least-overlap offset is applied and reported as
				// success even though it may overlap.
				if (allowBest)
				{
					G += bestDx;
					t += bestDy;
					this.B += bestDx;
					o += bestDy;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Collects guide points at exactly this radius from the shape's centre and returns the
			/// first that fits. At radius 0 it only checks whether the centre already lies on a
			/// usable line.
			/// </summary>
			internal Dtt u(DtP obstacles, int radius, cVz area, cN guides, bool allowBest, bool strict)
			{
				int centerX = G + csp / 2;
				int centerY = t + I / 2;
				if (radius == 0)
				{
					cQ lines = guides.y();
					while (lines.j)
					{
						DtC line = (DtC)lines.g;
						// In strict mode only lines with M set are considered.
						if (!strict || line.M)
						{
							cF center = new cF((double)centerX, (double)centerY);
							if (line.d(center) && TryOffset(obstacles, 0, 0, area, allowBest))
							{
								return new Dtt(center, line.a(), line);
							}
						}
						lines.G();
					}
					return null;
				}
				ccz circle = new ccz(new cF((double)centerX, (double)centerY), radius);
				cN candidates = new cN();
				cQ cursor = guides.y();
				while (cursor.j)
				{
					DtC line = (DtC)cursor.g;
					if (!strict || line.M)
					{
						cF[] points;
						// Lines whose endpoints differ in a_ are intersected with the circle at
						// their shared b_; the other lines at their shared a_.
						if (line.q.a_ != line.d.a_)
						{
							points = circle.GX(line.q.b_);
						}
						else
						{
							points = circle.u(line.q.a_);
						}
						if (points != null)
						{
							for (int index = 0; index < points.Length; index++)
							{
								if (line.d(points[index]))
								{
									int priority = line.a();
									candidates.Add(new Dtt(points[index], priority, line));
								}
							}
						}
					}
					cursor.G();
				}
				// Candidates are sorted without a centre, so lines with larger h.j come first and
				// then lower priority.
				IComparer comparer = new DtL(owner);
				candidates.j(comparer);
				cQ candidateCursor = candidates.y();
				while (candidateCursor.j)
				{
					Dtt candidate = (Dtt)candidateCursor.g;
					if (TryOffset(obstacles, candidate.f - centerX, candidate.M - centerY, area, allowBest))
					{
						return candidate;
					}
					candidateCursor.G();
				}
				return null;
			}

			/// <summary>
			/// Tries the offsets on a circle of the given radius around (x, y), mirroring one
			/// octant into eight points in the order shown, and stops at the first that fits.
			/// Radius 2 tries (±2,0), (0,±2) and then (±1,±1).
			/// </summary>
			internal bool h(DtP obstacles, int x, int y, int radius, cVz area, bool allowBest)
			{
				if (radius == 0)
				{
					return TryOffset(obstacles, x, y, area, allowBest);
				}
				int outer = radius;
				int inner = 0;
				// Midpoint-style error term: while it stays at or above radius², the next point
				// steps inward diagonally; otherwise only inner advances.
				int limit = radius * radius;
				int error = limit;
				while (outer >= inner)
				{
					if (TryOffset(obstacles, x + outer, y + inner, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x + outer, y - inner, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x - outer, y + inner, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x - outer, y - inner, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x + inner, y + outer, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x + inner, y - outer, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x - inner, y + outer, area, allowBest))
					{
						return true;
					}
					if (TryOffset(obstacles, x - inner, y - outer, area, allowBest))
					{
						return true;
					}
					if (error >= limit)
					{
						error += 2 - 2 * outer + 2 * inner;
						outer--;
						inner++;
					}
					else
					{
						error += 1 + 2 * inner;
						inner++;
					}
				}
				return false;
			}

			/// <summary>
			/// Checks one relative offset: the moved centre must pass area.a. Then either a strict
			/// collision test runs, or the overlap is counted and the smallest count is recorded. B
			/// and o grow only when the offset is accepted.
			/// </summary>
			private bool TryOffset(DtP obstacles, int dx, int dy, cVz area, bool allowBest)
			{
				cF center = new cF(dx + G + csp * 0.5, dy + t + I * 0.5);
				if (area != null && !area.a(center))
				{
					return false;
				}
				if (!allowBest)
				{
					return TryShift(obstacles, dx, dy);
				}
				G += dx;
				t += dy;
				int overlap = CountOverlap(obstacles);
				if (overlap < bestOverlap)
				{
					bestOverlap = overlap;
					bestDx = dx;
					bestDy = dy;
				}
				// Only a zero overlap is accepted in fallback mode; any other count just updates
				// the best offset and undoes the move.
				if (overlap == 0)
				{
					this.B += dx;
					o += dy;
					return true;
				}
				G -= dx;
				t -= dy;
				return false;
			}

			/// <summary>
			/// Accepts the offset only when C finds no shared set cell with the obstacles;
			/// otherwise the position is restored.
			/// </summary>
			private bool TryShift(DtP obstacles, int dx, int dy)
			{
				G += dx;
				t += dy;
				if (!C(obstacles))
				{
					this.B += dx;
					o += dy;
					return true;
				}
				G -= dx;
				t -= dy;
				return false;
			}

			/// <summary>
			/// Counts the cells set in both grids across the window derived from both rectangles.
			/// </summary>
			private int CountOverlap(DtP other)
			{
				int left = cyQ.D(G, other.G, 605, 567);
				int right = cK.U(G + csp, other.G + other.csp, 849, 'ͩ');
				int top = cyQ.D(t, other.t, 647, 749);
				int bottom = cK.U(t + I, other.t + other.I, 840, 'Ͱ');
				int count = 0;
				for (int x = left; x < right; x++)
				{
					for (int y = top; y < bottom; y++)
					{
						if (u(x, y) && other.u(x, y))
						{
							count++;
						}
					}
				}
				return count;
			}

			/// <summary>
			/// Reads a cell in grid coordinates; positions outside the grid read as clear.
			/// </summary>
			public bool u(int x, int y)
			{
				if (x >= G && x < G + csp && y >= t && y < t + I)
				{
					int index = (y - t) * csp + x - G;
					return bits.x(index);
				}
				return false;
			}

			/// <summary>
			/// Sets or clears one cell in grid coordinates. Outside the grid it throws
			/// IndexOutOfRangeException instead of growing.
			/// </summary>
			public void m(int x, int y, bool set)
			{
				if (x >= G && x < G + csp && y >= t && y < t + I)
				{
					int index = (y - t) * csp + x - G;
					if (set)
					{
						bits.u(index);
					}
					else
					{
						bits.j(index);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Row run from x1 inclusive to x2 exclusive, so x2 may equal G + csp.
			/// </summary>
			public void m(int x1, int x2, int y, bool set)
			{
				if (x1 >= G && x2 <= G + csp && y >= t && y < t + I)
				{
					int start = (y - t) * csp + x1 - G;
					int end = (y - t) * csp + x2 - G;
					if (set)
					{
						bits.j(start, end);
					}
					else
					{
						bits.s(start, end);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Shifts the grid and adds the same amount to the accumulated offset that callers turn
			/// into the real move.
			/// </summary>
			public void m(int dx, int dy)
			{
				G += dx;
				t += dy;
				this.B += dx;
				o += dy;
			}

			/// <summary>
			/// Collision test: disjoint rectangles return false at once. Otherwise the set cells of
			/// both grids inside the window are walked in row-major order, like merging two sorted
			/// lists, and the test returns true at the first cell set in both.
			/// </summary>
			public bool C(DtP other)
			{
				if (other.G >= G + csp || other.t >= t + I || other.G + other.csp <= G || other.t + other.I <= t)
				{
					return false;
				}
				DtP first = this;
				DtP second = other;
				int left = cyQ.D(first.G, second.G, 243, 153);
				int right = cK.U(first.G + first.csp, second.G + second.csp, 48, '\u0008');
				int top = cyQ.D(first.t, second.t, 872, 770);
				int bottom = cyQ.D(first.t + first.I, second.t + second.I, 960, 938);
				if (left >= right || top >= bottom)
				{
					return false;
				}
				int firstIndex = first.m(left, top, left, top, right, bottom);
				int secondIndex = second.m(left, top, left, top, right, bottom);
				while (firstIndex >= 0 && secondIndex >= 0)
				{
					int firstX = firstIndex % first.csp + first.G;
					int secondX = secondIndex % second.csp + second.G;
					int firstY = firstIndex / first.csp + first.t;
					int secondY = secondIndex / second.csp + second.t;
					// The grid whose current cell comes earlier jumps to the other's position, so
					// each grid skips clear stretches instead of testing cell by cell.
					if (firstY == secondY)
					{
						if (firstX == secondX)
						{
							return true;
						}
						if (firstX >= secondX)
						{
							secondIndex = second.m(firstX, firstY, left, top, right, bottom);
						}
						else
						{
							firstIndex = first.m(secondX, secondY, left, top, right, bottom);
						}
					}
					else if (firstY >= secondY)
					{
						secondIndex = second.m(firstX, firstY, left, top, right, bottom);
					}
					else
					{
						firstIndex = first.m(secondX, secondY, left, top, right, bottom);
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the local index of the next set cell at or after (x, y) in this grid that
			/// lies inside the window, or -1. With csp 10 and left 2, a column-0 index jumps 2
			/// ahead to column 2, and one at or past right jumps to the next row's start.
			/// </summary>
			public int m(int x, int y, int left, int top, int right, int bottom)
			{
				int index = x - G + (y - t) * csp;
				left -= G;
				right -= G;
				top -= t;
				bottom -= t;
				bool inside = index >= 0 && index % csp >= left && index % csp < right && index / csp >= top && index / csp < bottom;
				while (true)
				{
					if (!inside)
					{
						if (index % csp >= left)
						{
							index += csp - index % csp;
						}
						else
						{
							index += left - index % csp;
						}
					}
					index = bits.p(index);
					if (index < 0)
					{
						return -1;
					}
					inside = index % csp >= left && index % csp < right && index / csp >= top && index / csp < bottom;
					if (inside)
					{
						return index;
					}
				}
			}

			/// <summary>
			/// Renders the grid as rows of '.' for clear and '#' for set cells, each followed by a
			/// newline and preceded by the grid position.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder(csp * I + I + 1);
				int index = 0;
				for (int row = 0; row < I; row++)
				{
					for (int column = 0; column < csp; column++)
					{
						if (!bits.x(index))
						{
							Hg.FH.Fs.x<StringBuilder>(builder, '.', '\u0089', 'ö');
						}
						else
						{
							Hg.FH.Fs.x<StringBuilder>(builder, '#', 'ł', 'Ľ');
						}
						index++;
					}
					Hg.FH.Fs.x<StringBuilder>(builder, '\n', 'ˏ', 'ʰ');
				}
				return string.Concat(new object[] { "x: ", G, " y: ", t, "\n", builder.ToString() });
			}
		}
	}
}
