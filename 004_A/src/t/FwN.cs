/*
 * Chooses vertical positions for groups of nodes relative to nodes already placed. G handles
 * groups in array order. For each group, BuildLayerSegments sorts the placed nodes into layers by
 * vertical span and picks layer centres between the group's placed predecessors and successors.
 * The group is shifted toward the first resulting segment, then handed to placedNodes before the
 * next group. U derives a target rectangle for one group from edge ends on placed nodes, and e
 * turns that rectangle into candidate lines, through cfd when centered. layerOf and layerCenters
 * are rebuilt by every AssignLayers call and extended by AddLayer.
 */
namespace t {
	sealed class FwN {
		/// <summary>
		/// Gap AddLayer uses when fewer than two layer centres exist to measure spacing from.
		/// </summary>
		static double defaultLayerDistance = 30d;
		
		double minExtent;
		double padding;
		/// <summary>
		/// Layer index of each placed node and centre y of each layer share the same numbering;
		/// AddLayer at the front shifts both so they stay aligned.
		/// </summary>
		rY layerOf;
		rM layerCenters;
		/// <summary>
		/// spacing is the gap U keeps between the group and the ends of edges on placed nodes;
		/// scale and maxExtent feed the extent in GetTop, GetBottom, GetLeft and GetRight.
		/// </summary>
		double scale = 1, maxExtent = double.MaxValue, spacing = 30d;
		internal FwG cfd = new FwG();
		public FwN() {}
		public void a(double value) { spacing = value; }
		public double a() { return spacing; }
		
		public rJ G(rt graph, rr[] groups, rr placed) {
			var placedNodes = new rr(placed);
			var result = new lQ();
			for (int index = 0; index < groups.Length; index++) {
				var group = groups[index];
				var segments = BuildLayerSegments(graph, group, placedNodes);
				result.J(group, segments);
				var first = (FG)segments.b;
				// offset is the first segment's Q.a_ minus graph.q(group.j()); a segment at 120
				// and a node value of 90 give 30, passed with 0 and the group's nodes to YM.m.
				double offset = first.Q.a_ - graph.q(group.j());
				YM.m(graph, group.m(), 0, offset);
				// placedNodes is handed each finished group before the next BuildLayerSegments
				// call, so the array order of groups matters.
				placedNodes.y((rG)group);
			}
			return result;
		}
		
		public FwK e(rt graph, rr group, rr placed, rY placedMarker, rJ edgeMap, FY reference, bool centered, Fwd constraints, rY singleNodeMarker, rY nodeSizes) {
			var bounds = graph.tv();
			double left = bounds.T, right = ((Fa)bounds).x;
			var edges = (rs)edgeMap.tZ(group);
			var area = U(graph, group, placedMarker, edges, reference, constraints, singleNodeMarker, nodeSizes);
			FwK lines = null;
			// Centered mode delegates to cfd, which takes placed before group, the reverse of this
			// method's parameter order.
			if (centered) lines = cfd.e(graph, placed, group, area, reference, true);
			else {
				lines = new FQw(Fwa.GVK.r);
				// The single line sits at the anchor's y and reaches one bounds width beyond each
				// side: left 0 and right 100 give x from -100 to 200, weight 0.
				var line = new Fwa.GVK(new FY(left - (right - left), area.a().a_), new FY(right + (right - left), area.a().a_), 0);
				lines.Add(line);
			}
			return lines;
		}
		
		public GLc U(rt graph, rr group, rY placedMarker, rs edges, FY reference, Fwd constraints, rY singleNodeMarker, rY nodeSizes) {
			var bounds = graph.tv();
			double left = bounds.T, right = ((Fa)bounds).x, top = bounds.o, bottom = bounds.X;
			double height = bottom - top;
			var groupBounds = YM.z(graph, group.m());
			double groupTop = groupBounds.o;
			// This branch sizes and centres group.j() from its own edges instead of the per-edge
			// limits computed further down.
			if (singleNodeMarker.p(group.j())) {
				var helper = new ss(graph);
				var node = group.j();
				var inEdges = helper.YI(node) ?? new rs();
				var outEdges = helper.YP(node) ?? new rs();
				// When neither edge list has entries, the edges from node.jR() and node.jC() are
				// used instead.
				if (inEdges.I == 0 && outEdges.I == 0) {
					inEdges.y((FN)node.jR());
					outEdges.y((FN)node.jC());
				}
				// upper ends as the greatest graph.q(edge.o) above top's value and lower as the
				// least graph.q(edge.X) under bottom; hasUpper and hasLower record whether any
				// edge moved them.
				double upper = top;
				bool hasUpper = false;
				for (var cursor = inEdges.m(); cursor.V; cursor.l()) {
					var edge = cursor.J;
					if (graph.q(edge.o) > upper) {
						upper = graph.q(edge.o);
						hasUpper = true;
					}
				}
				double lower = bottom;
				bool hasLower = false;
				for (var cursor = outEdges.m(); cursor.V; cursor.l()) {
					var edge = cursor.J;
					if (graph.q(edge.X) < lower) {
						lower = graph.q(edge.X);
						hasLower = true;
					}
				}
				var size = (Fe)nodeSizes.t(node);
				double nodeHeight = size.N;
				// available is the gap between upper and lower only when both exist; otherwise the
				// node's current height is passed on.
				double available = hasUpper && hasLower ? lower - upper : nodeHeight;
				double newHeight = Vh.b(nodeHeight, available, 900, 1023);
				var newSize = new Fe(size.G, newHeight);
				nodeSizes.t(node, newSize);
				graph.H(node, newSize);
				double center = 0d;
				var insetsProvider = graph.tM(YZ.P);
				var insets = ru.vj(insetsProvider.t(node));
				
				// With both bounds the centre is their midpoint (upper 100, lower 200 give 150);
				// with one, the node is set spacing plus an inset beyond it; with none, center
				// stays 0.
				if (hasUpper && hasLower) center = upper + (lower - upper) / 2d;
				else if (hasUpper) center = upper + newSize.N / 2d + spacing + insets.I;
				else if (hasLower) center = lower - newSize.N / 2d - spacing - insets.gq;
				
				// The area is three bounds widths wide starting one width left of bounds.T,
				// newHeight tall around center, and its anchor keeps reference.b as x.
				return new GLc(left - (right - left), center - newHeight / 2d, (right - left) * 3d, newHeight, new FY(reference.b, center));
			}
			var offsets = graph.ah();
			for (var nodes = group.m(); nodes.V; nodes.l()) {
				var node = nodes.D;
				// Offsets are measured from groupTop, so each limit below is corrected by the edge
				// end's own offset inside the group.
				double offset = graph.YG(node).a_ - groupTop;
				offsets.h(node, offset);
			}
			var limits = new GLT[edges.I];
			int index = 0;
			// One limit slot per edge: kind p when the o end is placed, kind h when the X end is
			// placed. If both are placed, the h limit overwrites the p one; if neither is, the
			// slot stays null and is skipped later.
			for (var cursor = edges.m(); cursor.V; cursor.l()) {
				var edge = cursor.J;
				if (placedMarker.p(edge.o)) {
					double limit = graph.q(edge.o) + graph.YA(edge.o) / 2d + spacing - offsets.h(edge.X);
					limits[index] = new GLT(limit, GLT.p);
				}
				if (placedMarker.p(edge.X)) {
					double sourceHeight = graph.YA(edge.o), limit = graph.q(edge.X) - graph.YA(edge.X) / 2d - spacing - sourceHeight - offsets.h(edge.o);
					limits[index] = new GLT(limit, GLT.h);
				}
				index++;
			}
			graph.sU(offsets);
			int bestCount = 0;
			double bestCenter = 0d;
			double bestBelow = height;
			double bestAbove = height;
			// Each non-null limit is tried as the centre. It counts every h limit at or above it
			// and every p limit at or below it, keeping the nearest distance each way. It counts
			// itself with distance 0, so a p candidate gets above 0 and an h candidate below 0.
			// Only a strictly larger count wins, so ties keep the earliest edge.
			for (int candidateIndex = 0; candidateIndex < limits.Length; candidateIndex++) {
				if (limits[candidateIndex] == null) continue;
				double candidate = limits[candidateIndex].a();
				int count = 0;
				double below = height;
				double above = height;
				for (int other = 0; other < limits.Length; other++) {
					if (limits[other] == null) continue;
					if (limits[other].a() >= candidate && limits[other].b() == GLT.h) {
						double distance = limits[other].a() - candidate;
						if (distance < below) below = distance;
						count++;
					}
					if (limits[other].a() <= candidate && limits[other].b() == GLT.p) {
						double distance = candidate - limits[other].a();
						if (distance < above) above = distance;
						count++;
					}
				}
				if (count > bestCount) {
					bestCount = count;
					bestCenter = candidate;
					bestAbove = above;
					bestBelow = below;
				}
			}
			// Limits p 50 and h 80 both count 2, so 50 wins with above 0 and below 30; with
			// groupBounds.b 20 the centre becomes 60, giving y 60 and height 30. If nothing
			// counted, the centre starts from 0 and both distances stay height.
			bestCenter += groupBounds.b / 2d;
			double x = left - (right - left);
			double y, width = (right - left) * 3d;
			y = bestCenter - bestAbove;
			double areaHeight = bestAbove + bestBelow;
			var area = new GLc(x, y, width, areaHeight, new FY(reference.b, bestCenter));
			return area;
		}
		
		Fw BuildLayerSegments(rt graph, rr group, rr placed) {
			double margin = graph.tv().G;
			// Segments run from margin before bounds.T to twice margin after it: T 10 and margin
			// 100 give -90 to 210.
			double start = graph.tv().T - margin, end = graph.tv().T + 2d * margin;
			var segments = new Fw();
			int maxAbove = 0;
			int lastLayer = AssignLayers(graph, placed);
			// maxAbove is the deepest layer among placed predecessors (0 if none) and minBelow the
			// shallowest among placed successors (lastLayer if none).
			int minBelow = lastLayer;
			int aboveCount = 0, belowCount = 0;
			for (var nodes = group.m(); nodes.V; nodes.l()) {
				var node = nodes.D;
				for (var predecessors = node.jT(); predecessors.V; predecessors.l()) {
					var neighbor = predecessors.D;
					if (placed.Contains(neighbor)) {
						aboveCount++;
						int layer = layerOf.w(neighbor);
						if (layer > maxAbove) maxAbove = layer;
					}
				}
				for (var successors = node.jk(); successors.V; successors.l()) {
					var neighbor = successors.D;
					if (placed.Contains(neighbor)) {
						belowCount++;
						int layer = layerOf.w(neighbor);
						if (layer < minBelow) minBelow = layer;
					}
				}
			}
			
			// A free layer lies strictly between them: maxAbove 1 and minBelow 4 offer layers 2
			// and 3. In this branch, a group with no placed neighbours is offered only layer 0.
			if (maxAbove < minBelow - 1) {
				if (aboveCount == 0 && belowCount == 0) {
					double center = ru.G((System.IConvertible)(double?)layerCenters.r(0));
					segments.Add(new FG(new FY(start, center), new FY(end, center)));
					return segments;
				}
				for (int layer = maxAbove + 1; layer < minBelow; layer++) {
					double center = ru.G((System.IConvertible)(double?)layerCenters.r(layer));
					segments.Add(new FG(new FY(start, center), new FY(end, center)));
				}
				if (aboveCount == 0) segments.m();
				return segments;
			}
			// With no free layer, the group goes just above its successors when they outnumber its
			// predecessors, otherwise just below its predecessors. A layer is added when the
			// needed index would be -1 or past lastLayer; minBelow++ keeps pointing at the same
			// layer after the front insertion.
			if (aboveCount < belowCount) {
				if (minBelow <= 0) {
					AddLayer(placed, true, group);
					minBelow++;
				}
				double center = ru.G((System.IConvertible)(double?)layerCenters.r(minBelow - 1));
				segments.Add(new FG(new FY(start, center), new FY(end, center)));
			} else {
				if (maxAbove >= lastLayer) AddLayer(placed, false, group);
				double center = ru.G((System.IConvertible)(double?)layerCenters.r(maxAbove + 1));
				segments.Add(new FG(new FY(start, center), new FY(end, center)));
			}
			return segments;
		}
		
		/// <summary>
		/// New centres repeat the spacing of the two nearest ones: 100 and 140 give 60 in front or
		/// 180 at the end; with one centre defaultLayerDistance is used, so 50 gives 20 or 80.
		/// </summary>
		void AddLayer(rr placed, bool atFront, rr group) {
			double distance = defaultLayerDistance;
			if (atFront) {
				// Moving every placed node up one index keeps layerOf aligned with the centre
				// inserted at position 0.
				for (var nodes = placed.m(); nodes.V; nodes.l()) {
					var node = nodes.D;
					layerOf.w(node, layerOf.w(node) + 1);
				}
				double first = 0d;
				if (layerCenters.Count > 0) first = ru.G((System.IConvertible)(double?)layerCenters.r(0));
				if (layerCenters.Count > 1) distance = ru.G((System.IConvertible)(double?)layerCenters.r(1)) - first;
				layerCenters.A(0, first - distance);
				return;
			}
			double last = 0d;
			if (layerCenters.Count > 0) last = ru.G((System.IConvertible)(double?)layerCenters.r(layerCenters.Count - 1));
			if (layerCenters.Count > 1) distance = last - ru.G((System.IConvertible)(double?)layerCenters.r(layerCenters.Count - 2));
			layerCenters.Add(last + distance);
		}
		
		/// <summary>
		/// Sweeps placed nodes in GetTop order, merging overlapping spans into one layer. A node
		/// starting past the current end closes the layer at its midpoint: spans 0–20, 10–30 and
		/// 50–60 give centres 15 and 55. The first node's span comes from graph.m and graph.YA.
		/// Returns the last layer index, not a count.
		/// </summary>
		int AssignLayers(rt graph, rr nodes) {
			int layer = 0;
			layerOf = lN.b();
			layerCenters = new rM();
			rB[] sorted = nodes.q();
			lC.V(sorted, new GLs(this, graph));
			if (sorted == null || sorted.Length <= 0) {
				layerCenters.A(layer, KQ.D(0, 551, 555));
				return layer;
			}
			double start = graph.m(sorted[0]);
			double end = graph.YA(sorted[0]) + start;
			layerOf.w(sorted[0], 0);
			for (int index = 1; index < sorted.Length; index++) {
				var node = sorted[index];
				double nodeTop = GetTop(graph, node), nodeBottom = GetBottom(graph, node);
				if (nodeTop > end) {
					layerCenters.A(layer, start + (end - start) / 2d);
					layer++;
					start = nodeTop;
					end = nodeBottom;
				} else if (nodeBottom > end) end = nodeBottom;
				layerOf.w(node, layer);
			}
			layerCenters.A(layer, start + (end - start) / 2d);
			return layer;
		}
		
		protected double GetTop(rt graph, rB node) {
			var layout = graph.tU(node);
			// The span is centred on layout.W + layout.O / 2 and reaches half of extent each way;
			// GetBottom mirrors it, and GetLeft and GetRight do the same with layout.m and
			// layout.o.
			double extent = Vh.b(minExtent, MV.g(maxExtent, padding * 2d + layout.O * scale, 54, 6), 181, 206);
			return layout.W + 0.5 * (layout.O - extent);
		}
		
		protected double GetBottom(rt graph, rB node) {
			var layout = graph.tU(node);
			double extent = Vh.b(minExtent, MV.g(maxExtent, padding * 2d + layout.O * scale, 30, 46), 361, 274);
			return layout.W + 0.5 * (layout.O + extent);
		}
		
		protected double GetLeft(rt graph, rB node) {
			var layout = graph.tU(node);
			double extent = Vh.b(minExtent, MV.g(maxExtent, padding * 2d + layout.o * scale, 143, 191), 442, 449);
			return layout.m + 0.5 * (layout.o - extent);
		}
		
		protected double GetRight(rt graph, rB node) {
			var layout = graph.tU(node);
			double extent = Vh.b(minExtent, MV.g(maxExtent, padding * 2d + layout.o * scale, 827, 779), 279, 364);
			return layout.m + 0.5 * (layout.o + extent);
		}
		
		/// <summary>
		/// Orders nodes by their GetTop values for the sweep in AssignLayers.
		/// </summary>
		sealed class GLs : System.Collections.IComparer {
			readonly rt graph;
			readonly FwN owner;
			
			public GLs(FwN owner, rt graph) { this.owner = owner; this.graph = graph; }
			public int Compare(object b, object c) { return FP.q(owner.GetTop(graph, (rB)b), owner.GetTop(graph, (rB)c)); }
		}
		
		/// <summary>
		/// A limit value with its kind; U creates kinds p and h and reads them back through a() and
		/// b().
		/// </summary>
		internal sealed class GLT {
			double value;
			sbyte kind;
		
			internal GLT(double value, sbyte kind) { this.kind = kind; this.value = value; }
			public sbyte b() { return kind; }
			public void a(sbyte value) { kind = value; }
			public double a() { return this.value; }
			public void a(double value) { this.value = value; }
			
			public static sbyte p = 0, h = 1, w = 2, v = 3;
		}
		
		/// <summary>
		/// A rectangle with an anchor point; a(FC) returns a new GLc built from the Fa that
		/// own.U(given) returns, keeping this anchor.
		/// </summary>
		public sealed class GLc : FC {
			FY anchor;
			public GLc(double x, double y, double width, double height, FY anchor) : base(x, y, width, height) { this.anchor = anchor; }
			public FY a() { return anchor; }
			public void a(FY value) { anchor = value; }
			public GLc a(FC other) {
				var own = new Fa.sK(b_, c_, ((Fe)this).G, N);
				var given = new Fa.sK(other.b_, other.c_, ((Fe)other).G, other.N);
				Fa intersection = own.U(given);
				return new GLc(intersection.s, intersection.k, intersection.G, intersection.b, a());
			}
		}
	}
}
