/*
 * Places a graph's components one at a time on a coarse cell grid so that they do not overlap
 * components already placed, optionally drawing each toward crossings of weighted guide lines. The
 * first G overload gives every node a component id and calls T, which groups nodes into bfx
 * components; the seven-argument G instead builds one movable component and one fixed component.
 * For each movable component, Y (guide lines) or V (plain search) builds bfQ grids for the
 * component and its obstacles and walks rings of cell offsets outward from its current cell. The
 * shift the grid accumulates, times the cell size cmw, is then applied to every node and edge
 * through bfx.E. Shared state (cmv, cnb, cne, cna and a cmw that Y and V temporarily replace) is
 * reset at the start of each entry method, so one instance handles one placement run at a time.
 */
using System;
using System.Text;
using System.Collections;

namespace T
{
	internal sealed partial class Ycv
	{
		/// <summary>
		/// Computed once per type from helper calls and used only as a divisor in G(component) when
		/// sizing the grid cell.
		/// </summary>
		private static readonly int cmu = fR.G(Yts.U(OJ.V(2.147483647e+09, 459, 499), 364, 'ŝ'));
		
		/// <summary>
		/// Cell size in drawing units. Coordinates are divided by it to get cells, and grid shifts
		/// are multiplied by it to get drawing offsets. Y and V replace it per component and
		/// restore it only when C is set.
		/// </summary>
		private double cmw = 10d;
		/// <summary>
		/// Search distance cap in drawing units. Int32.MaxValue means no cap, and Y(region) keeps
		/// it as is rather than dividing it by cmw.
		/// </summary>
		private int cmx = System.Int32.MaxValue;
		/// <summary>
		/// Spacing between searched rings in drawing units. It becomes a step of cmy / cmw cells,
		/// raised to at least 1 by the helper calls.
		/// </summary>
		private int cmy = 10;
		/// <summary>
		/// Margin around a component in drawing units. It widens the cell-size estimate by 2 * F
		/// per side and is passed to X when the component's own grid is built.
		/// </summary>
		private int F = 15;
		/// <summary>
		/// Divided by cmw to give a cell radius around the start cell within which a guide-line
		/// crossing may replace the first free spot found.
		/// </summary>
		private int cmz = 200;
		/// <summary>
		/// When false, elements of kinds 2 and 3 take part in grids. When true together with cnd
		/// and cnc, no component is moved at all.
		/// </summary>
		private bool R = true;
		/// <summary>
		/// Budget compared by w() against fR.k() minus the start value cne. Once it is used up,
		/// ring searches stop early.
		/// </summary>
		private long I = 1000;
		/// <summary>
		/// When false, a guide-line candidate found by Y is not passed on, no line spacing widens
		/// the grid, and P never pulls components into regions.
		/// </summary>
		private bool K = true;
		/// <summary>
		/// When true, cmw is recomputed from each component's size and restored afterwards, and it
		/// decides overlap fallback for grids of 150 or more cells.
		/// </summary>
		private bool C = true;
		
		public double a()
		{
			return cmw;
		}
		
		public void a(double p)
		{
			cmw = p;
		}
		
		public int e()
		{
			return cmx;
		}
		
		public void c(int p)
		{
			cmx = p;
		}
		
		public int l()
		{
			return cmy;
		}
		
		public void b(int p)
		{
			cmy = p;
		}
		
		public void h(bool p)
		{
			R = p;
		}
		
		public bool b()
		{
			return R;
		}
		
		public long c()
		{
			return I;
		}
		
		public void a(long p)
		{
			I = p;
		}
		
		public bool f()
		{
			return K;
		}
		
		public void b(bool p)
		{
			K = p;
		}
		
		public void g(bool p)
		{
			H = p;
		}
		
		public bool i()
		{
			return H;
		}
		
		public int j()
		{
			return cmz;
		}
		
		public void d(int p)
		{
			cmz = p;
		}
		
		public int n()
		{
			return F;
		}
		
		public void a(int p)
		{
			F = p;
		}
		
		public void e(bool p)
		{
			U = p;
		}
		
		public bool d()
		{
			return U;
		}
		
		public void c(bool p)
		{
			C = p;
		}
		
		public bool k()
		{
			return C;
		}
		
		public bool m()
		{
			return D;
		}
		
		public void f(bool p)
		{
			D = p;
		}
		
		public bool o()
		{
			return cnc;
		}
		
		public void d(bool p)
		{
			cnc = p;
		}
		
		public bool g()
		{
			return cnd;
		}
		
		public void a(bool p)
		{
			cnd = p;
		}
		
		/// <summary>
		/// Read and written only through d() and e(bool); no placement logic shown reads it.
		/// </summary>
		private bool U = true;
		/// <summary>
		/// When true, overlapping placements are never accepted, region checks do not end placement
		/// early, P is skipped, and V may retry outside a region.
		/// </summary>
		private bool H;
		/// <summary>
		/// Graph being laid out. bfA reads and writes node locations and edge paths through it, so
		/// it must be set before any component is built or moved.
		/// </summary>
		private vt cmv;
		/// <summary>
		/// Created only when graph.mg(xv.J) is non-null. B() is called on it at the end of an entry
		/// method, and the field is then cleared.
		/// </summary>
		private Gt cna;
		/// <summary>
		/// When true, node elements (kind 0) are left out of both obstacle and component grids.
		/// </summary>
		private bool cnc = false;
		/// <summary>
		/// When true, edge elements (kind 1) are left out of both obstacle and component grids.
		/// </summary>
		private bool cnd = false;
		
		/// <summary>
		/// When true, T adds guide lines through the centers of components placed earlier before
		/// searching for each later one.
		/// </summary>
		private bool D = false;
		
		/// <summary>
		/// Converts cmx into a cell count. An uncapped cmx stays Int32.MaxValue, and a region
		/// supplies a second bound through region.k() combined by xw.xI.d.
		/// </summary>
		private int Y(Ycp region)
		{
			int limit;
			if (cmx != System.Int32.MaxValue)
				limit = fR.G(Yts.U(cmx / cmw, 208, 'á'));
			else
				limit = System.Int32.MaxValue;
			int result;
			result = limit;
			if (region != null)
				result = xw.xI.d(result, region.k(), 437, 436);
			return result;
		}
		
		/// <summary>
		/// Value of fR.k() at the start of the current entry method; w() measures the budget from
		/// it.
		/// </summary>
		private long cne;
		/// <summary>
		/// Builds the component-id map: each node in a group is mapped to its group object, and
		/// every remaining node to the shared "fixed component" string. The map then drives T, and
		/// afterwards it is passed to the graph's WX.
		/// </summary>
		public void G(vt graph, fG[] groups, vA regions, vA guideLines)
		{
			fA componentIds;
			componentIds = graph.xV();
			System.String fixedId;
			fixedId = "fixed component";
			System.Int32 index;
			
			for (index = 0; index < groups.Length; index++)
			{
				fG group;
				group = groups[index];
				
				fN groupCursor;
				for (groupCursor = group.k(); groupCursor.X; groupCursor.v())
				{
					fU groupNode;
					groupNode = groupCursor.T;
					componentIds.U(groupNode, group);
				}
			}
			
			fN nodeCursor;
			for (nodeCursor = graph.xG(); nodeCursor.X; nodeCursor.v())
			{
				fU node;
				node = nodeCursor.T;
				// Unassigned nodes all share one id, so T gathers them into a single component
				// that the OJ.Q check marks fixed.
				if (componentIds.S(node) == null)
					componentIds.U(node, fixedId);
			}
			
			T(graph, componentIds, fixedId, regions, guideLines);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).WX(componentIds);
		}
		
		/// <summary>
		/// Components of the current run, in creation order. Obstacle grids and the extent in
		/// G(component) are built from all entries except the one being placed.
		/// </summary>
		private Yi cnb;
		
		/// <summary>
		/// Groups the graph's nodes by id, turns each group into a bfx, and places the movable ones
		/// in creation order. Components placed earlier become obstacles for later ones because O
		/// reads their current, already shifted positions.
		/// </summary>
		public void T(vt graph, Yl componentIds, System.Object fixedId, vA regions, vA guideLines)
		{
			cne = fR.k();
			cmv = graph;
			if (graph.mg(xv.J) != null)
				cna = new Gt(graph);
			Yi ids;
			ids = new Yi();
			
			vU nodesById;
			nodesById = new vU();
			fN nodeCursor;
			for (nodeCursor = graph.xG(); nodeCursor.X; nodeCursor.v())
			{
				fU node;
				node = nodeCursor.T;
				System.Object id;
				id = componentIds.S(node);
				
				// Every node must carry an id; the first G overload gives this by assigning
				// fixedId to the rest.
				if (id == null)
					throw new System.Exception("found node without component id");
				
				// nodesById gathers nodes per id, while ids keeps each id once in first-seen
				// order, so components follow the graph's node order.
				if (nodesById.mI(id))
				{
					((fG) nodesById.mq(id)).Add(node);
				}
				else
				{
					fG nodes;
					nodes = new fG();
					nodes.Add(node);
					nodesById.R(id, nodes);
					ids.Add(id);
				}
			}
			
			cnb = new Yi();
			YB idCursor;
			for (idCursor = ids.f(); idCursor.X; idCursor.v())
			{
				System.Object id;
				id = idCursor.h;
				fG nodes;
				nodes = (fG) nodesById.mq(id);
				Ycv.bfx component;
				// The fourth argument comes from OJ.Q over id and fixedId and marks the component
				// fixed; fixed components are skipped below but still act as obstacles.
				component = new Ycv.bfx(this, id, nodes, OJ.Q<object, object>(id, fixedId, 412, 420), null);
				cnb.Add(component);
			}
			
			// With elements of kinds 2 and 3, edges and nodes all excluded, grids would hold
			// nothing, so placement is skipped entirely.
			if (!(g() && b() && o()))
			{
				Yi placedCenters;
				placedCenters = new Yi();
				
				YB componentCursor;
				for (componentCursor = cnb.f(); componentCursor.X; componentCursor.v())
				{
					Ycv.bfx component;
					component = (Ycv.bfx) componentCursor.h;
					// Fixed components never move, and once w() turns false every remaining
					// component keeps its position.
					if (component.b() || !w())
						continue;
					
					Ycx lines;
					lines = null;
					if (guideLines != null)
						lines = (Ycx) guideLines.mq(component.a());
					Ycp region;
					region = null;
					if (regions != null)
						region = (Ycp) regions.mq(component.a());
					
					// Without guide lines for this component's id, the plain ring search V is
					// used. Y returning null also falls back to V.
					if (lines == null)
						V(component, region);
					else
					{
						Yh bounds = component.d();
						// Adds lines through earlier centers before searching, so the crossings P
						// and B compute from lines can include them.
						if (D)
							G(bounds, lines, placedCenters);
						Ycv.bfL candidate;
						candidate = this.Y(component, region, lines, false);
						if (candidate == null)
							V(component, region);
						else if (K)
							this.Y(component, candidate);
					}
					
					// Bounds are read again after placement so that the recorded center is where
					// the component ended up, which is what the D option feeds back.
					Yh placedBounds = component.d();
					Yp center = new Yp(placedBounds.r + 0.5 * ((YD) placedBounds).k, placedBounds.J + 0.5 * placedBounds.m);
					placedCenters.Add(center);
				}
			}
			
			// Runs after all components, including when none were moved.
			if (cna != null)
			{
				cna.B();
				cna = null;
			}
		}
		
		/// <summary>
		/// Places a single component made of nodes relative to one fixed component holding every
		/// node that fixedMarks flags. Unlike T, it may also pull the moved component into region
		/// through P.
		/// </summary>
		public void G(vt graph, Yl fixedMarks, Yl data, fG nodes, Ycp region, Ycx lines, bool exact)
		{
			cne = fR.k();
			cmv = graph;
			if (graph.mg(xv.J) != null)
				cna = new Gt(graph);
			cnb = new Yi();
			// The node collection doubles as the component id here, since no id map is given.
			cnb.Add(new Ycv.bfx(this, nodes, nodes, false, data));
			fG fixedNodes;
			fixedNodes = new fG();
			fN nodeCursor;
			for (nodeCursor = graph.xG(); nodeCursor.X; nodeCursor.v())
			{
				fU node;
				node = nodeCursor.T;
				if (fixedMarks.A(node))
					fixedNodes.Add(node);
			}
			cnb.Add(new Ycv.bfx(this, fixedNodes, fixedNodes, true, data));
			
			if (!(g() && b() && o()))
			{
				YB componentCursor;
				for (componentCursor = cnb.f(); componentCursor.X; componentCursor.v())
				{
					Ycv.bfx component;
					component = (Ycv.bfx) componentCursor.h;
					if (component.b() || !w())
						continue;
					
					// When lines.T holds, no line-based search is tried; the same holds when lines
					// is null.
					if (lines == null || lines.T)
						V(component, region);
					else
					{
						Ycv.bfL candidate;
						candidate = this.Y(component, region, lines, exact);
						if (candidate == null)
							V(component, region);
						else if (K)
							this.Y(component, candidate);
					}
					
					if (K && !H)
						P(component, region);
				}
			}
			
			if (cna != null)
			{
				cna.B();
				cna = null;
			}
		}
		
		/// <summary>
		/// For each earlier center whose distance r from bounds is below 500, adds one horizontal
		/// and one vertical bfY through it, weighted by fR.G of that distance. Example: a center at
		/// (100, 200) gives segments (-4900, 200)–(5100, 200) and (100, -4800)–(100, 5200).
		/// </summary>
		private void G(Yh bounds, Ycx lines, Yi centers)
		{
			YB cursor;
			cursor = centers.f();
			for (; cursor.X; cursor.v())
			{
				Yp center;
				center = (Yp) cursor.h;
				
				double distance;
				distance = r(bounds, center);
				if (!(distance < 500))
					continue;
				lines.Add(new Ycv.bfY(new Yp(center.r - 5000, center.K), new Yp(center.r + 5000, center.K), fR.G(distance)));
				lines.Add(new Ycv.bfY(new Yp(center.r, center.K - 5000), new Yp(center.r, center.K + 5000), fR.G(distance)));
			}
		}
		
		internal void b(Yi p)
		{
			// Orders candidates with CandidateComparer; see that class for the key order.
			p.k(new Ycv.CandidateComparer());
		}
		
		/// <summary> Gets the minimum distance of a single point to a rectangle.
		/// </summary>
		/// <param name="rectangle">The rectangle to use
		/// </param>
		/// <param name="point">The point to measure from
		/// </param>
		/// <returns> The distance
		/// </returns>
		internal static double r(Yh rectangle, Yp point)
		{
			if (rectangle.X(point.r, point.K))
				return 0;
			// Corners come from the origin (a_, A) and the two YD extents. The point is then
			// measured against the left, right, top and bottom edges in turn through B.
			Yp topLeft = new Yp(rectangle.a_, rectangle.A);
			Yp bottomLeft = new Yp(topLeft.r, topLeft.K + ((YD) rectangle).r);
			Yp bottomRight = new Yp(bottomLeft.r + ((YD) rectangle).a, bottomLeft.K);
			Yp topRight = new Yp(bottomRight.r, topLeft.K);
			double distance;
			distance = double.MaxValue;
			YE left = new YE(topLeft, bottomLeft);
			distance = Yts.J(distance, B(left, point), 905, 'Φ');
			YE right = new YE(topRight, bottomRight);
			distance = Yts.J(distance, B(right, point), 390, 'Ʃ');
			YE top = new YE(topLeft, topRight);
			distance = Yts.J(distance, B(top, point), 558, 'ȁ');
			YE bottom = new YE(bottomLeft, bottomRight);
			distance = System.Math.Min(distance, B(bottom, point));
			return distance;
		}
		
		/// <summary>
		/// Moves a placed component back into region.C, one axis at a time. If the area is narrower
		/// on an axis, centers the component on that axis; otherwise pushes the overhanging side
		/// back inside. Example: area r = 0, k = 100 with bounds r = 80, k = 40 gives a shift of
		/// 100 - 120 = -20.
		/// </summary>
		private void P(Ycv.bfx component, Ycp region)
		{
			if (region == null || region.C == null || region.F)
				return;
			Yh area;
			area = region.C;
			Yp areaCenter;
			areaCenter = new Yp(area.r + 0.5 * ((YD) area).k, area.J + 0.5 * area.m);
			Yh bounds;
			bounds = component.d();
			Yp center;
			center = new Yp(bounds.r + 0.5 * ((YD) bounds).k, bounds.J + 0.5 * bounds.m);
			
			// Nothing to do when area.R accepts the whole bounds, or when the region is absent,
			// has no area, or has F set.
			if (area.R(bounds))
				return;
			
			if (((YD) area).a < ((YD) bounds).a)
				component.E(areaCenter.r - center.r, 0d);
			else if (area.r > bounds.r)
				component.E(area.r - bounds.r, 0d);
			else if (area.r + ((YD) area).k < bounds.r + ((YD) bounds).k)
				component.E(area.r + ((YD) area).k - bounds.r - ((YD) bounds).k, 0d);
			
			// bounds is not read again after the horizontal move, but the vertical test only reads
			// J and m, which a shift of (dx, 0) leaves unchanged.
			if (((YD) area).r < ((YD) bounds).r)
				component.E(0d, areaCenter.K - center.K);
			else if (area.J > bounds.J)
				component.E(0d, area.J - bounds.J);
			else if (area.J + area.m < bounds.J + bounds.m)
				component.E(0d, area.J + area.m - bounds.J - bounds.m);
		}
		
		/// <summary>
		/// True while the elapsed fR.k() value since cne stays below I. Both searches and T test
		/// it, so every loop ends on its own once the budget runs out.
		/// </summary>
		internal bool w()
		{
			return fR.k() - cne < I;
		}
		
		/// <summary>
		/// Finds a lower bound for the cell size from the extent of all other components plus this
		/// component's own width and height, scaled by cmu. With no other component, the min and
		/// max stay at their sentinels, so width and height are not finite.
		/// </summary>
		private int G(Ycv.bfx component)
		{
			double minX, minY, maxX, maxY;
			minX = double.MaxValue;
			minY = double.MaxValue;
			maxX = double.MinValue;
			maxY = double.MinValue;
			YB cursor;
			cursor = cnb.f();
			for (; cursor.X; cursor.v())
			{
				Ycv.bfx other;
				other = (Ycv.bfx) cursor.h;
				if (other == component)
					continue;
				Yh bounds;
				bounds = other.d();
				minX = Yts.J(minX, bounds.r, 462, 'ǡ');
				minY = Yts.J(minY, bounds.J, 778, '\u0325');
				maxX = YYY.bYn.c(maxX, bounds.r + ((YD) bounds).k, 850, 869);
				maxY = YYY.bYn.c(maxY, bounds.J + bounds.m, 97, 86);
			}
			Yh ownBounds;
			ownBounds = component.d();
			double width, height, larger;
			width = maxX - minX + ((YD) ownBounds).k;
			height = maxY - minY + ownBounds.m;
			larger = YYY.bYn.c(width / cmu, height / cmu, 887, 832);
			return fR.G(System.Math.Floor(System.Math.Max(5d * larger + width / cmu, 5d * larger + height / cmu)));
		}
		
		/// <summary>
		/// Guide-line placement. Sizes the cell, builds obstacle and component grids, gets line
		/// crossings near the start cell from P, and asks the component grid for a bfL. A non-null
		/// result means the component was shifted by the grid's accumulated offset.
		/// </summary>
		private Ycv.bfL Y(Ycv.bfx component, Ycp region, Ycx lines, bool exact)
		{
			Yh bounds;
			bounds = component.d();
			double oldDistance;
			oldDistance = cmw;
			// Cell size follows the component's padded area divided by 150, passed through helper
			// calls, so larger components search on coarser cells.
			if (C)
				cmw = fR.G(hJ.wf.h(OJ.V((((YD) bounds).r + 2 * F) * (((YD) bounds).a + 2 * F) / 150d, 354, 346), 30, 48));
			cmw = YYY.bYn.c(cmw, G(component), 292, 275);
			if (region != null)
			{
				region.k(bounds, cmw);
				// An exclusive or H-restricted region skips this test; otherwise region.r() after
				// region.k() ends the attempt with null, and the caller falls back to V.
				if (!H && !region.F && region.r())
					return null;
			}
			
			Yp center;
			center = new Yp(bounds.r + 0.5 * ((YD) bounds).k, bounds.J + 0.5 * bounds.m);
			Yi obstacles;
			obstacles = O(null, component);
			Ycv.bfQ obstacleGrid;
			obstacleGrid = X(obstacles, 0d);
			Yi ownElements;
			ownElements = E(component);
			double border;
			border = F;
			double lineSpace;
			// Guide-line search pads the component grid by one extra cell size unless lines.T
			// holds or K is off.
			if (lines.T || !K)
				lineSpace = 0d;
			else
				lineSpace = cmw;
			Ycv.bfQ componentGrid;
			componentGrid = X(ownElements, border + lineSpace);
			// Start cell containing the component's center, taken through Yts.U and fR.G.
			int column = fR.G(Yts.U(center.r / cmw, 972, 'Ͻ'));
			int row = fR.G(Yts.U(center.K / cmw, 329, 'Ÿ'));
			int step = fR.G(YYY.bYn.c(1d, hJ.wf.h(cmy / cmw, 882, 860), 856, 879));
			int maxRadius = this.Y(region);
			Yi[] intersections;
			intersections = P(maxRadius, lines, column, row);
			// intersections[0] holds line candidates for the ring search, and intersections[1]
			// holds segments whose pairwise crossings B turns into bfL candidates.
			Yi candidates = this.B(intersections[1]);
			
			// Overlap fallback is banned when H is set or the region is exclusive, always used for
			// grids under 150 cells, and otherwise follows C.
			bool allowOverlap;
			if (H || (region != null && region.F))
				allowOverlap = false;
			else if (componentGrid.L * componentGrid.cni < 150)
				allowOverlap = true;
			else
				allowOverlap = C;
			
			Ycv.bfL result;
			result = componentGrid.h(obstacleGrid, column, row, step, maxRadius, allowOverlap, region, intersections[0], candidates, exact);
			if (result != null)
				component.E(componentGrid.r() * cmw, componentGrid.k() * cmw);
			if (C)
				cmw = oldDistance;
			return result;
		}
		
		private Yi B(Yi p)
		{
			Ycv.bfG q;
			q = new Ycv.bfG();
			YO.X(p, q);
			return q.a();
		}
		
		/// <summary>
		/// Plain ring search without guide lines, returning whether the component was moved. The
		/// obstacles come only from elements that touch the region's area. When the search fails in
		/// an exclusive or H-restricted region, it retries over all obstacles without the region's
		/// distance cap.
		/// </summary>
		private bool V(Ycv.bfx component, Ycp region)
		{
			double oldDistance;
			oldDistance = cmw;
			Yh bounds;
			bounds = component.d();
			if (C)
				cmw = fR.G(hJ.wf.h(OJ.V((((YD) bounds).r + 2 * F) * (((YD) bounds).a + 2 * F) / 150d, 19, 43), 106, 68));
			cmw = System.Math.Max(cmw, G(component));
			if (region != null)
			{
				region.k(bounds, cmw);
				if (!H && !region.F && region.r())
					return false;
			}
			
			Yp center;
			Yi obstacles;
			Ycv.bfQ obstacleGrid;
			Yi ownElements;
			Ycv.bfQ componentGrid;
			int column, row, step;
			center = new Yp(bounds.r + 0.5 * ((YD) bounds).k, bounds.J + 0.5 * bounds.m);
			// Restricting obstacles to the region area keeps grids small; the retry below rebuilds
			// them from every other component.
			obstacles = O(region, component);
			obstacleGrid = X(obstacles, 0d);
			ownElements = E(component);
			componentGrid = X(ownElements, F);
			column = fR.G(Yts.U(center.r / cmw, 568, 'ȉ'));
			row = fR.G(Yts.U(center.K / cmw, 602, 'ɫ'));
			step = fR.G(YYY.bYn.c(1d, hJ.wf.h(cmy / cmw, 952, 918), 977, 998));
			int maxRadius = this.Y(region);
			
			bool allowOverlap;
			if (H || (region != null && region.F))
				allowOverlap = false;
			else if (componentGrid.L * componentGrid.cni >= 150)
				allowOverlap = C;
			else
				allowOverlap = true;
			
			bool placed;
			placed = componentGrid.h(obstacleGrid, column, row, step, maxRadius, region, allowOverlap);
			if (placed)
				component.E(componentGrid.r() * cmw, componentGrid.k() * cmw);
			else if (region != null && (H || region.F))
			{
				maxRadius = this.Y(null);
				obstacles = O(null, component);
				obstacleGrid = X(obstacles, 0d);
				// The region's a flag is switched off only for the retry and then set back to
				// true.
				region.a(false);
				placed = componentGrid.h(obstacleGrid, column, row, step, maxRadius, region, false);
				region.a(true);
				if (placed)
					component.E(componentGrid.r() * cmw, componentGrid.k() * cmw);
			}
			if (C)
				cmw = oldDistance;
			return placed;
		}
		
		/// <summary>
		/// Collects the elements of every other component that take part in grids: kinds 2 and 3
		/// unless b(), edges unless g(), nodes unless o(). When a region area exists, only elements
		/// for which Q reports contact with it are kept.
		/// </summary>
		private Yi O(Ycp region, Ycv.bfx component)
		{
			Yi result;
			result = new Yi();
			Yh area;
			if (region != null)
				area = region.C;
			else
				area = null;
			YB componentCursor;
			for (componentCursor = cnb.f(); componentCursor.X; componentCursor.v())
			{
				Ycv.bfx other;
				other = (Ycv.bfx) componentCursor.h;
				if (other == component)
					continue;
				YB elementCursor;
				for (elementCursor = other.c().f(); elementCursor.X; elementCursor.v())
				{
					Ycv.bfA element = (Ycv.bfA) elementCursor.h;
					bool considered;
					if (!b() && element.a())
						considered = true;
					else if (!g() && element.cnh == 1)
						considered = true;
					else
						considered = !o() && element.cnh == 0;
					if (considered && (area == null || element.Q(area)))
						result.Add(element);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Applies the same kind filter as O to the component's own elements, with no area test, so
		/// its grid matches what O would report for it.
		/// </summary>
		private Yi E(Ycv.bfx component)
		{
			Yi result;
			result = new Yi();
			YB cursor;
			cursor = component.c().f();
			for (; cursor.X; cursor.v())
			{
				Ycv.bfA element;
				element = (Ycv.bfA) cursor.h;
				if (!b() && element.a())
					result.Add(element);
				else if (!g() && element.cnh == 1)
					result.Add(element);
				else if (!o() && element.cnh == 0)
					result.Add(element);
			}
			return result;
		}
		
		/// <summary>
		/// Marks the cells that the segment (x1, y1)–(x2, y2) passes through, walking one column or
		/// row at a time along the longer axis. V throws for cells outside the grid, so the grid
		/// must cover the whole segment.
		/// </summary>
		internal static void Y(Ycv.bfQ grid, double x1, double y1, double x2, double y2, double cellSize)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			double toleranceX = 0.1;
			if (cellSize > 1)
			{
				// Tolerance shrinks tenfold for each time integer division by 10 keeps digits
				// positive. Example: digits = 25 runs the loop twice (25, then 2), so 0.1 becomes
				// 0.001.
				int digits = 1 + fR.G(fR.k(cellSize));
				for (; digits > 0; digits /= 10)
					toleranceX /= 10;
			}
			toleranceX = Yts.J(toleranceX, 0.00001, 8, '\'');
			double toleranceY = 0.1;
			if (cellSize > 1)
			{
				int digits = 1 + fR.G(fR.k(cellSize));
				for (; digits > 0; digits /= 10)
					toleranceY /= 10;
			}
			toleranceY = Yts.J(toleranceY, 0.00001, 31, '0');
			
			int startColumn = fR.G(Yts.U(x1 / cellSize, 877, '\u035c'));
			int startRow = fR.G(Yts.U(y1 / cellSize, 695, 'ʆ'));
			int endColumn = fR.G(Yts.U(x2 / cellSize, 354, 'œ'));
			int endRow = fR.G(Yts.U(y2 / cellSize, 609, 'ɐ'));
			int columnSpan = endColumn - startColumn;
			int rowSpan = endRow - startRow;
			// Near-vertical segments fill a one-column block; the row bounds are chosen by xw.xI.d
			// and sA.wR.a, and +1 makes the end exclusive for j.
			if (columnSpan == 0 || Yts.U(dx, 23, '8') < toleranceX)
			{
				grid.j(startColumn, xw.xI.d(startRow, endRow, 470, 471), startColumn + 1, sA.wR.a(startRow, endRow, 1008, 949) + 1);
				return;
			}
			if (rowSpan == 0 || Yts.U(dy, 801, '\u030e') < toleranceY)
			{
				grid.j(xw.xI.d(startColumn, endColumn, 154, 155), startRow, sA.wR.a(startColumn, endColumn, 164, 225) + 1, startRow + 1);
				return;
			}
			
			// Mostly horizontal: for each column, the rows where the segment enters and leaves
			// that column are both marked, so steep parts inside one column leave no gaps.
			if (Yts.U(dx, 280, 'ķ') > Yts.U(dy, 25, '6'))
			{
				if (startColumn <= endColumn)
				{
					double slope = dy / dx;
					double rowStart = y1;
					double rowEnd = ((Yts.U(x1 / cellSize, 302, 'ğ') + 1) * cellSize - x1) * slope + y1;
					double rowStep = cellSize * slope;
					int column;
					for (column = startColumn; column < endColumn; column++)
					{
						int first = fR.G(Yts.U(rowStart / cellSize, 897, 'ΰ'));
						int last = fR.G(Yts.U(rowEnd / cellSize, 352, 'ő'));
						grid.V(column, first, true);
						if (first != last)
							grid.V(column, last, true);
						rowStart = rowEnd;
						rowEnd += rowStep;
					}
					int finalRow = fR.G(Yts.U(rowStart / cellSize, 280, 'ĩ'));
					grid.V(endColumn, finalRow, true);
					if (finalRow != endRow)
						grid.V(endColumn, endRow, true);
				}
				else
				{
					// Walks from the (x2, y2) end when it lies in a lower column, so the column
					// loop still counts upward.
					double slope = dy / dx;
					double rowStart = y2;
					double rowEnd = ((Yts.U(x2 / cellSize, 551, 'Ȗ') + 1) * cellSize - x2) * slope + y2;
					double rowStep = cellSize * slope;
					int column;
					for (column = endColumn; column < startColumn; column++)
					{
						int first = fR.G(Yts.U(rowStart / cellSize, 731, '˪'));
						int last = fR.G(Yts.U(rowEnd / cellSize, 182, '\u0087'));
						grid.V(column, first, true);
						if (first != last && column < startColumn)
							grid.V(column, last, true);
						rowStart = rowEnd;
						rowEnd += rowStep;
					}
					int finalRow = fR.G(Yts.U(rowStart / cellSize, 984, 'ϩ'));
					grid.V(startColumn, finalRow, true);
					if (finalRow != startRow)
						grid.V(startColumn, startRow, true);
				}
			}
			else
			{
				if (startRow <= endRow)
				{
					double slope = dx / dy;
					double columnStart = x1;
					// columnEnd is the x where the segment crosses the next row boundary. Example:
					// cellSize 10, y1 = 5, x1 = 0 and slope 0.5 give (10 - 5) * 0.5 + 0 = 2.5.
					double columnEnd = ((System.Math.Floor(y1 / cellSize) + 1) * cellSize - y1) * slope + x1;
					double columnStep = cellSize * slope;
					int row;
					for (row = startRow; row < endRow; row++)
					{
						int first = fR.G(Yts.U(columnStart / cellSize, 748, '˝'));
						int last = fR.G(Yts.U(columnEnd / cellSize, 169, '\u0098'));
						grid.V(first, row, true);
						if (first != last)
							grid.V(last, row, true);
						columnStart = columnEnd;
						columnEnd += columnStep;
					}
					int finalColumn = fR.G(Yts.U(columnStart / cellSize, 157, '¬'));
					grid.V(finalColumn, endRow, true);
					if (finalColumn != endColumn)
						grid.V(endColumn, endRow, true);
				}
				else
				{
					double slope = dx / dy;
					double columnStart = x2;
					double columnEnd = ((Yts.U(y2 / cellSize, 279, 'Ħ') + 1) * cellSize - y2) * slope + x2;
					double columnStep = cellSize * slope;
					int row;
					for (row = endRow; row < startRow; row++)
					{
						int first = fR.G(System.Math.Floor(columnStart / cellSize));
						int last = fR.G(System.Math.Floor(columnEnd / cellSize));
						grid.V(first, row, true);
						if (first != last)
							grid.V(last, row, true);
						columnStart = columnEnd;
						columnEnd += columnStep;
					}
					int finalColumn = fR.G(Yts.U(columnStart / cellSize, 688, 'ʁ'));
					grid.V(finalColumn, startRow, true);
					if (finalColumn != startColumn)
						grid.V(startColumn, startRow, true);
				}
			}
		}
		
		/// <summary>
		/// Orders candidates by the X of their line lists, with operands swapped, and then by the
		/// candidate's own X in normal order.
		/// </summary>
		private sealed class CandidateComparer : System.Collections.IComparer
		{
			public System.Int32 Compare(System.Object p, System.Object q)
			{
				Ycv.bfL first, second;
				first = (Ycv.bfL) p;
				second = (Ycv.bfL) q;
				System.Int32 result;
				result = YJ.r(second.cnf.X, first.cnf.X);
				if (result != 0)
					return result;
				return YJ.r(first.X, second.X);
			}
		}
		
		/// <summary>
		/// Candidate spot in cell coordinates (h, q) with weight X, plus the one or two guide
		/// segments in cnf that produced it.
		/// </summary>
		internal sealed class bfL
		{
			internal readonly int h;
			internal readonly int q;
			internal readonly System.Int32 X;
			internal readonly Yi cnf;
			private bfL(Yp p, System.Int32 s)
			{
				h = fR.G(p.r);
				q = fR.G(p.K);
				X = s;
				cnf = new Yi();
			}
			internal bfL(Yp p, System.Int32 s, Ycv.bfY t) : this(p, s)
			{
				cnf.Add(t);
			}
			internal bfL(Yp p, System.Int32 s, Ycv.bfY t, Ycv.bfY v) : this(p, s)
			{
				cnf.Add(t);
				cnf.Add(v);
			}
		}
		
		/// <summary>
		/// Guide segment carrying an integer weight l and an optional related YE g.
		/// </summary>
		internal sealed class bfY : YE
		{
			private readonly int l;
			private readonly YE g;
			
			internal bfY(Yp s, Yp x, int z) : base(s, x)
			{
				g = null;
				l = z;
			}
			internal bfY(Yp s, Yp x, int z, YE aa) : base(s, x)
			{
				l = z;
				g = aa;
			}
			internal static readonly System.Collections.IComparer y = new Ycv.SegmentComparer();
			public int a()
			{
				return l;
			}
			public YE b()
			{
				return g;
			}
		}
		
		/// <summary>
		/// Orders candidates by ring number around U, with ties broken like CandidateComparer. Ring
		/// width is 50 / cmw cells: with cmw = 10, each distance is divided by 5 before Yts.U and
		/// fR.G. Without U every distance is 0, so only the tie rules apply.
		/// </summary>
		internal sealed class bfs : System.Collections.IComparer, YJ.CL
		{
			private Yp U;
			private readonly Ycv E;
			
			internal bfs(Ycv owner)
			{
				E = owner;
				U = null;
			}
			
			internal bfs(Ycv owner, double x, double y)
			{
				E = owner;
				U = new Yp(x, y);
			}
			
			public int Compare(object p, object q)
			{
				double cell = 50d / E.cmw;
				Ycv.bfL first = (Ycv.bfL) p;
				Ycv.bfL second = (Ycv.bfL) q;
				double firstDistance;
				if (U != null)
					firstDistance = Yp.a(U.r, U.K, first.h, first.q);
				else
					firstDistance = 0d;
				double secondDistance;
				if (U != null)
					secondDistance = Yp.a(U.r, U.K, second.h, second.q);
				else
					secondDistance = 0d;
				int firstRing = fR.G(Yts.U(firstDistance / cell, 623, 'ɞ'));
				int secondRing = fR.G(Yts.U(secondDistance / cell, 278, 'ħ'));
				if (firstRing < secondRing)
					return -1;
				if (firstRing > secondRing)
					return 1;
				int result = YJ.r(second.cnf.X, first.cnf.X);
				if (result != 0)
					return result;
				return YJ.r(first.X, second.X);
			}
		}
		
		/// <summary>
		/// Collector that keeps one bfL for each pair of segments it is handed that YE.X finds
		/// crossing. The weight is the sum of both segment weights.
		/// </summary>
		internal sealed class bfG : YO.bP
		{
			private readonly Yi b;
			
			public bfG()
			{
				b = new Yi();
			}
			
			public void H(object p, object q)
			{
				Ycv.bfY first = (Ycv.bfY) p;
				Ycv.bfY second = (Ycv.bfY) q;
				int weight = first.a() + second.a();
				Yp crossing = YE.X(first, second);
				if (crossing != null)
					b.Add(new Ycv.bfL(crossing, weight, first, second));
			}
			
			public Yi a()
			{
				return b;
			}
		}
		
		/// <summary>
		/// Puts segments with G set first, then orders by ascending weight.
		/// </summary>
		private sealed class SegmentComparer : System.Collections.IComparer
		{
			public System.Int32 Compare(System.Object p, System.Object q)
			{
				Ycv.bfY first, second;
				first = (Ycv.bfY) p;
				second = (Ycv.bfY) q;
				if (first.G && !second.G)
					return -1;
				if (!first.G && second.G)
					return 1;
				int firstWeight, secondWeight;
				firstWeight = first.a();
				secondWeight = second.a();
				if (firstWeight < secondWeight)
					return -1;
				else if (firstWeight > secondWeight)
					return 1;
				else
					return 0;
			}
		}
		
		internal sealed partial class bfx
		{
			/// <summary>
			/// Fixed flag, id, nodes and the element list H built by Q from the node marks and
			/// data. H must be filled before E or d is called.
			/// </summary>
			private bool cng;
			private System.Object n;
			private readonly Ycv u;
			private fG W;
			private Yi H;
			
			internal bfx(Ycv owner, System.Object id, fG nodes, bool fixedComponent, Yl data)
			{
				u = owner;
				n = id;
				W = nodes;
				cng = fixedComponent;
				fA marks;
				marks = vJ.n();
				fN cursor;
				for (cursor = nodes.k(); cursor.X; cursor.v())
				{
					fU node;
					node = cursor.T;
					marks.N(node, true);
				}
				Q(marks, data);
			}
			
			/// <summary>
			/// Moves every element by (dx, dy). A zero shift on both axes touches nothing.
			/// </summary>
			public void E(double dx, double dy)
			{
				if (dx != 0)
				{
					YB cursor;
					for (cursor = H.f(); cursor.X; cursor.v())
					{
						Ycv.bfA element = (Ycv.bfA) cursor.h;
						element.h(dx, dy);
					}
				}
				else
				{
					if (dy != 0)
					{
						YB cursor;
						for (cursor = H.f(); cursor.X; cursor.v())
						{
							Ycv.bfA element = (Ycv.bfA) cursor.h;
							element.h(dx, dy);
						}
					}
				}
			}
			
			/// <summary>
			/// Union of the elements' bounding boxes. With no elements, the result starts at
			/// double.MaxValue and has a non-finite negative size.
			/// </summary>
			public Yh d()
			{
				double minX, minY, maxX, maxY;
				minX = double.MaxValue;
				minY = double.MaxValue;
				maxX = double.MinValue;
				maxY = double.MinValue;
				YB cursor;
				for (cursor = H.f(); cursor.X; cursor.v())
				{
					Ycv.bfA element;
					element = (Ycv.bfA) cursor.h;
					Yh bounds = element.BoundingBox;
					minX = Yts.J(minX, bounds.r, 910, 'Ρ');
					minY = Yts.J(minY, bounds.J, 155, '´');
					maxX = YYY.bYn.c(maxX, bounds.r + ((YD) bounds).k, 54, 1);
					maxY = YYY.bYn.c(maxY, bounds.J + bounds.m, 958, 905);
				}
				return new Yh(minX, minY, maxX - minX, maxY - minY);
			}
			
			public System.Object a()
			{
				return n;
			}
			
			public bool b()
			{
				return cng;
			}
			
			public fG e()
			{
				return W;
			}
			
			public Yi c()
			{
				return H;
			}
		}
		
		internal sealed partial class bfA : YR
		{
			/// <summary>
			/// Layout element of a component. b is the graph item, and cnh its kind: 0 is a node, 1
			/// an edge path, 2 and 3 are kinds that h never moves.
			/// </summary>
			private readonly Ycv T;
			
			internal System.Object b;
			internal System.Object u;
			internal sbyte cnh;
			
			internal bfA(Ycv owner, System.Object item, System.Object node, sbyte kind)
			{
				this.T = owner;
				b = item;
				u = node;
				cnh = kind;
			}
			
			public bool a()
			{
				return cnh == 2 || cnh == 3;
			}
			
			public void h(double dx, double dy)
			{
				if (cnh == 1)
				{
					// Edge paths move point by point: a shifted copy is built and written back
					// through cmv.f.
					fZ path = this.T.cmv.n((YZ) b);
					Yi points;
					points = new Yi();
					Ym cursor;
					cursor = path.X();
					while (((YB) cursor).X)
					{
						Yp point;
						point = cursor.X;
						points.Add(new Yp(point.r + dx, point.K + dy));
						cursor.v();
					}
					this.T.cmv.f((YZ) b, points);
				}
				else if (cnh == 0)
				{
					Yp location = this.T.cmv.t((fU) b);
					this.T.cmv.c((fU) b, new Yp(location.r + dx, location.K + dy));
				}
			}
			
			/// <summary>
			/// Edges count as touching the area if any path segment passes q; other kinds test
			/// their bounding box with Yh.M.
			/// </summary>
			public bool Q(Yh area)
			{
				if (cnh == 1)
				{
					fZ path;
					path = this.T.cmv.G((YZ) b);
					YU cursor;
					for (cursor = path.B(); cursor.X; cursor.v())
					{
						YE segment = cursor.T;
						if (segment.q(area))
							return true;
					}
					return false;
				}
				return Yh.M(area, BoundingBox);
			}
		}
		
		internal sealed partial class bfQ
		{
			/// <summary>
			/// Grid width and height in cells. G and q are the top-left cell, x and s the total
			/// shift since creation, and p holds one entry per cell at index (row - q) * L +
			/// (column - G).
			/// </summary>
			internal int L;
			internal int cni;
			internal int G;
			internal int q;
			internal int x;
			internal int s;
			private JE p;
			
			/// <summary>
			/// Best overlap count seen during an overlap-allowed search (u), and the offset where
			/// it occurred (n, cnj).
			/// </summary>
			private int u, n;
			
			private int cnj;
			
			private readonly Ycv F;
			
			internal bfQ(Ycv owner, int left, int top, int width, int height)
			{
				F = owner;
				L = width;
				cni = height;
				G = left;
				x = 0;
				q = top;
				s = 0;
				p = new JE(width * height);
			}
			
			internal int r()
			{
				return x;
			}
			
			internal int k()
			{
				return s;
			}
			
			/// <summary>
			/// Fills rows startRow up to endRow, with column range [startColumn, endColumn); both
			/// ends are exclusive.
			/// </summary>
			internal void j(int startColumn, int startRow, int endColumn, int endRow)
			{
				int row;
				for (row = startRow; row < endRow; row++)
				{
					i(startColumn, endColumn, row, true);
				}
			}
			
			/// <summary>
			/// Fills holes: a cell becomes set when its row has set cells on both sides and its
			/// column has set cells above and below. Example: with set cells at columns 1 and 3 of
			/// row 2 and at rows 1 and 3 of column 2, cell (2, 2) is filled.
			/// </summary>
			internal void Y()
			{
				int[] firstInRow = new int[cni], lastInRow = new int[cni];
				int[] firstInColumn = new int[L], lastInColumn = new int[L];
				
				for (int row = 0; row < firstInRow.Length; row++)
				{
					firstInRow[row] = L;
					lastInRow[row] = -1;
				}
				for (System.Int32 column = 0; column < firstInColumn.Length; column++)
				{
					firstInColumn[column] = cni;
					lastInColumn[column] = -1;
				}
				
				// p.l(i) is called for the next index from i on and ends the walk with a negative
				// value.
				int index = p.l(0);
				while (index >= 0)
				{
					int cellColumn, cellRow;
					cellColumn = index % L;
					cellRow = index / L;
					firstInRow[cellRow] = xw.xI.d(firstInRow[cellRow], cellColumn, 870, 871);
					firstInColumn[cellColumn] = xw.xI.d(firstInColumn[cellColumn], cellRow, 255, 254);
					lastInRow[cellRow] = sA.wR.a(lastInRow[cellRow], cellColumn, 429, 488);
					lastInColumn[cellColumn] = sA.wR.a(lastInColumn[cellColumn], cellRow, 465, 404);
					index = p.l(index + 1);
				}
				int rowOffset = 0;
				int currentRow = 0;
				while (currentRow < cni)
				{
					int start = firstInRow[currentRow];
					while (start < lastInRow[currentRow])
					{
						if (firstInColumn[start] <= currentRow && lastInColumn[start] >= currentRow)
						{
							int end = start + 1;
							while (firstInColumn[end] <= currentRow && lastInColumn[end] >= currentRow)
								end++;
							p.Q(rowOffset + start, rowOffset + end);
						}
						start++;
					}
					rowOffset += L;
					currentRow++;
				}
			}
			
			/// <summary>
			/// Centers the grid on (column, row), then checks ring after ring for a candidate.
			/// Example: G = 4, L = 6 puts the center at 7; for column 10, X shifts by 3, so the
			/// center becomes 10. A hit at radius 0 returns null, so the caller falls back to V.
			/// </summary>
			internal Ycv.bfL h(Ycv.bfQ obstacles, int column, int row, int step, int maxRadius, bool allowOverlap, Ycp region, Yi lineCandidates, Yi crossings, bool exact)
			{
				u = System.Int32.MaxValue;
				n = 0;
				cnj = 0;
				int centerX = G + L / 2;
				int centerY = q + cni / 2;
				X(column - centerX, row - centerY);
				centerX = G + L / 2;
				centerY = q + cni / 2;
				Ycv.bfL found = null;
				int radius;
				for (radius = 0; radius < maxRadius; radius += step)
				{
					// Once the time budget is spent, the search stops, so the overlap fallback
					// below applies.
					if (!F.w())
						break;
					found = h(obstacles, radius, region, lineCandidates, allowOverlap, exact);
					if (found == null)
						continue;
					// Compared with crossing distances below as a search radius; OJ.V is applied
					// to the squared offset from the start cell.
					double distance = OJ.V((centerX - found.h) * (centerX - found.h) + (centerY - found.q) * (centerY - found.q), 921, 929);
					// Before accepting a found spot, crossings ordered around the start cell are
					// tried if they are near the start or within 15 / cmw cells of the found spot.
					// The temporary shift is undone when none of them fit.
					if (crossings != null && !crossings.T)
					{
						int shiftX = centerX - found.h;
						int shiftY = centerY - found.q;
						G += shiftX;
						q += shiftY;
						x += shiftX;
						s += shiftY;
						System.Collections.IComparer comparer = new Ycv.bfs(F, centerX, centerY);
						crossings.k(comparer);
						YB cursor;
						for (cursor = crossings.f(); cursor.X; cursor.v())
						{
							Ycv.bfL crossing = (Ycv.bfL) cursor.h;
							if (comparer.Compare(crossing, found) >= 0)
								continue;
							if (Yp.a(centerX, centerY, crossing.h, crossing.q) < YYY.bYn.c(F.cmz / F.cmw, distance, 331, 380)
								|| Yp.a(found.h, found.q, crossing.h, crossing.q) < 15d / F.cmw)
							{
								if (h(obstacles, crossing.h - centerX, crossing.q - centerY, region, allowOverlap))
									return crossing;
							}
						}
						G -= shiftX;
						q -= shiftY;
						x -= shiftX;
						s -= shiftY;
					}
					if (radius == 0)
						return null;
					return found;
				}
				// Reached when the rings or the budget run out: unless overlap is allowed, nothing
				// moves; otherwise the grid takes the least-overlapping offset seen.
				if (!allowOverlap)
					return null;
				G += n;
				q += cnj;
				x += n;
				s += cnj;
				return found;
			}
			
			/// <summary>
			/// Same ring search without candidates. It returns false for a fit at radius 0, because
			/// the component need not move.
			/// </summary>
			internal bool h(Ycv.bfQ obstacles, int column, int row, int step, int maxRadius, Ycp region, bool allowOverlap)
			{
				u = System.Int32.MaxValue;
				n = 0;
				cnj = 0;
				int centerX = G + L / 2;
				int centerY = q + cni / 2;
				X(column - centerX, row - centerY);
				int radius;
				for (radius = 0; radius < maxRadius; radius += step)
				{
					if (!F.w())
						break;
					if (A(obstacles, 0, 0, radius, region, allowOverlap))
						return radius != 0;
				}
				if (!allowOverlap)
					return false;
				G += n;
				q += cnj;
				x += n;
				s += cnj;
				return true;
			}
			
			/// <summary>
			/// Midpoint-circle walk testing the eight mirrored cells of each (outer, inner) pair.
			/// Example radius 2: sum = 4 tests (±2, 0) and (0, ±2), then sum = 2 tests (±1, ±1),
			/// then inner = 2 ends the loop.
			/// </summary>
			internal bool A(Ycv.bfQ obstacles, int centerX, int centerY, int radius, Ycp region, bool allowOverlap)
			{
				if (radius == 0)
					return h(obstacles, centerX, centerY, region, allowOverlap);
				int outer = radius;
				int inner = 0;
				int radiusSquared = radius * radius;
				int sum = radiusSquared;
				while (outer >= inner)
				{
					if (h(obstacles, centerX + outer, centerY + inner, region, allowOverlap))
						return true;
					if (h(obstacles, centerX + outer, centerY - inner, region, allowOverlap))
						return true;
					if (h(obstacles, centerX - outer, centerY + inner, region, allowOverlap))
						return true;
					if (h(obstacles, centerX - outer, centerY - inner, region, allowOverlap))
						return true;
					if (h(obstacles, centerX + inner, centerY + outer, region, allowOverlap))
						return true;
					if (h(obstacles, centerX + inner, centerY - outer, region, allowOverlap))
						return true;
					if (h(obstacles, centerX - inner, centerY + outer, region, allowOverlap))
						return true;
					if (h(obstacles, centerX - inner, centerY - outer, region, allowOverlap))
						return true;
					if (sum >= radiusSquared)
					{
						sum += 2 - 2 * outer + 2 * inner;
						outer--;
						inner++;
					}
					else
					{
						sum += 1 + 2 * inner;
						inner++;
					}
				}
				return false;
			}
			
			/// <summary>
			/// The grid center after the move must satisfy region.a. Without overlap the move is
			/// kept only if it causes no collision. With overlap, the lowest overlap is recorded in
			/// u, n and cnj, and the move is kept only at zero overlap.
			/// </summary>
			private bool h(Ycv.bfQ obstacles, int dx, int dy, Ycp region, bool allowOverlap)
			{
				Yp position = new Yp(dx + G + L * 0.5, dy + q + cni * 0.5);
				if (region != null && !region.a(position))
					return false;
				if (!allowOverlap)
					return h(obstacles, dx, dy);
				G += dx;
				q += dy;
				int overlap = P(obstacles);
				if (overlap < u)
				{
					u = overlap;
					n = dx;
					cnj = dy;
				}
				if (overlap != 0)
				{
					G -= dx;
					q -= dy;
					return false;
				}
				x += dx;
				s += dy;
				return true;
			}
			
			/// <summary>
			/// Tentatively shifts the origin and keeps the shift, adding it to x and s, only when O
			/// finds no shared set cell.
			/// </summary>
			private bool h(Ycv.bfQ obstacles, int dx, int dy)
			{
				G += dx;
				q += dy;
				if (!O(obstacles))
				{
					x += dx;
					s += dy;
					return true;
				}
				G -= dx;
				q -= dy;
				return false;
			}
			
			/// <summary>
			/// Counts cells set in both grids over the rectangle where their extents meet. It is
			/// used only to rank overlapping offsets.
			/// </summary>
			private int P(Ycv.bfQ other)
			{
				int left = sA.wR.a(G, other.G, 936, 1005);
				int right = xw.xI.d(G + L, other.G + other.L, 571, 570);
				int top = sA.wR.a(q, other.q, 566, 627);
				int bottom = xw.xI.d(q + cni, other.q + other.cni, 852, 853);
				int count = 0;
				int column;
				for (column = left; column < right; column++)
				{
					int row;
					for (row = top; row < bottom; row++)
					{
						if (r(column, row) && other.r(column, row))
							count++;
					}
				}
				return count;
			}
			
			/// <summary>
			/// Cells outside the grid read as unset, so grids of different extents can be compared
			/// freely.
			/// </summary>
			public bool r(int column, int row)
			{
				if (column >= G && column < G + L && row >= q && row < q + cni)
				{
					int index = (row - q) * L + column - G;
					return p.n(index);
				}
				return false;
			}
			
			/// <summary>
			/// Unlike r, writing outside the grid throws.
			/// </summary>
			public void V(int column, int row, bool value)
			{
				if (column >= G && column < G + L && row >= q && row < q + cni)
				{
					int index = (row - q) * L + column - G;
					if (value)
						p.s(index);
					else
						p.t(index);
					return;
				}
				throw new System.IndexOutOfRangeException();
			}
			
			/// <summary>
			/// Sets or clears the column range [startColumn, endColumn) of one row; the whole range
			/// must lie inside the grid.
			/// </summary>
			public void i(int startColumn, int endColumn, int row, bool value)
			{
				if (startColumn >= G && endColumn <= G + L && row >= q && row < q + cni)
				{
					int start = (row - q) * L + startColumn - G;
					int end = (row - q) * L + endColumn - G;
					if (value)
						p.Q(start, end);
					else
						p.n(start, end);
					return;
				}
				throw new System.IndexOutOfRangeException();
			}
			
			/// <summary>
			/// Moves the grid and adds the same amount to its accumulated shift, which callers
			/// multiply by cmw to move the component.
			/// </summary>
			public void X(int dx, int dy)
			{
				G += dx;
				q += dy;
				x += dx;
				s += dy;
			}
			
			/// <summary>
			/// Leapfrog test: both grids step through their set cells inside the shared rectangle
			/// in row-major order, each jumping to the other's position, until one cell is set in
			/// both or either runs out.
			/// </summary>
			public bool O(Ycv.bfQ other)
			{
				if (other.G >= G + L || other.q >= q + cni || other.G + other.L <= G || other.q + other.cni <= q)
					return false;
				Ycv.bfQ first = this;
				Ycv.bfQ second = other;
				int left = sA.wR.a(first.G, second.G, 651, 718);
				int right = xw.xI.d(first.G + first.L, second.G + second.L, 729, 728);
				int top = sA.wR.a(first.q, second.q, 303, 362);
				int bottom = sA.wR.a(first.q + first.cni, second.q + second.cni, 104, 45);
				if (left >= right || top >= bottom)
					return false;
				int firstIndex = first.W(left, top, left, top, right, bottom);
				int secondIndex = second.W(left, top, left, top, right, bottom);
				while (firstIndex >= 0 && secondIndex >= 0)
				{
					int firstColumn = firstIndex % first.L + first.G;
					int secondColumn = secondIndex % second.L + second.G;
					int firstRow = firstIndex / first.L + first.q;
					int secondRow = secondIndex / second.L + second.q;
					if (firstRow == secondRow && firstColumn == secondColumn)
						return true;
					if (firstRow > secondRow || (firstRow == secondRow && firstColumn > secondColumn))
						secondIndex = second.W(firstColumn, firstRow, left, top, right, bottom);
					else
						firstIndex = first.W(secondColumn, secondRow, left, top, right, bottom);
				}
				return false;
			}
			
			/// <summary>
			/// Returns this grid's local index of the next set cell at or after (column, row)
			/// inside the given world-cell rectangle, or -1. Starting outside the rectangle jumps
			/// to minColumn or to the start of the next row.
			/// </summary>
			public int W(int column, int row, int minColumn, int minRow, int maxColumn, int maxRow)
			{
				int index = column - G + (row - q) * L;
				minColumn -= G;
				maxColumn -= G;
				minRow -= q;
				maxRow -= q;
				bool inside = index >= 0 && index % L >= minColumn && index % L < maxColumn && index / L >= minRow && index / L < maxRow;
				while (true)
				{
					if (!inside)
					{
						if (index % L >= minColumn)
							index += L - index % L;
						else
							index += minColumn - index % L;
					}
					index = p.l(index);
					if (index < 0)
						return -1;
					inside = index % L >= minColumn && index % L < maxColumn && index / L >= minRow && index / L < maxRow;
					if (inside)
						return index;
				}
			}
			
			/// <summary>
			/// Prints one line per row, '#' for set and '.' for unset cells, after the origin.
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder(L * cni + cni + 1);
				int index = 0;
				int row;
				for (row = 0; row < cni; row++)
				{
					int column;
					for (column = 0; column < L; column++)
					{
						if (p.n(index))
							OJ.L<System.Text.StringBuilder>(builder, '#', 873, 849);
						else
							OJ.L<System.Text.StringBuilder>(builder, '.', 541, 549);
						index++;
					}
					OJ.L<System.Text.StringBuilder>(builder, '\n', 175, 151);
				}
				return "x: " + G + " y: " + q + "\n" + builder.ToString();
			}
		}
	}
}
