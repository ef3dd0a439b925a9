/*
 * Routes the collected edges of each node with that node moved to the origin, and feeds each
 * routed path and edge label into four per-side obstacle records. The steps share two pieces of
 * state: the edge list, which collection fills and every later pass walks, and the node-to-info
 * map, which registration fills and routing reads. So the code needs collection before
 * registration, registration before routing, and routing before the pass that shifts bends back by
 * the node position. Port sides come from explicit layout data or from the cheapest candidate.
 * Spacing values reach the router through provider objects attached to the graph only while
 * routing runs.
 */
using System;
namespace A {
	internal class LFS {
		/// <summary>
		/// Filled by P(graph, edge) and walked by every later pass, so it must be filled first.
		/// </summary>
		private UBE edges;
		/// <summary>
		/// Cast to VME whenever a candidate's point or direction is read.
		/// </summary>
		private sbyte orientation;
		/// <summary>
		/// Lazily filled map from node to OKS; a node without an entry is skipped by the routing
		/// pass.
		/// </summary>
		private IVC nodeInfos;
		/// <summary>
		/// Fallback for edge, corner and node spacing when layout data has no descriptor; also read
		/// each time a routing pass builds its router.
		/// </summary>
		private double spacing = 15d;
		/// <summary>
		/// Fallback minimum length for edges without a descriptor; also handed to the router when
		/// it is built.
		/// </summary>
		private double minimumLength = 10d;
		public LFS(sbyte orientation) {
			nodeInfos = new VAC();
			edges = new UBE();
			this.orientation = orientation;
		}
		/// <summary>
		/// Collects every graph edge whose BE flag is set, hiding each one through P.
		/// </summary>
		public virtual void S(FZE graph) {
			YBE cursor = graph.ZS();
			while (cursor.O) {
				ABE edge = (ABE)cursor.PE;
				if (edge.BE) {
					this.P(graph, edge);
				}
				cursor.G();
			}
		}
		/// <summary>
		/// Hides the edge only if the graph still contains it, but records it either way.
		/// </summary>
		public virtual void P(FZE graph, ABE edge) {
			if (graph.PS(edge)) {
				graph.YE(edge);
			}
			edges.M((object)edge);
		}
		/// <summary>
		/// The containment check makes this harmless for an edge that is already present.
		/// </summary>
		public virtual void S(FZE graph, ABE edge) {
			if (!graph.PS(edge)) {
				graph.OE(edge);
			}
		}
		public virtual void P(FZE graph) {
			for (QEE cell = edges.LE; cell != null; cell = cell.T()) {
				this.S(graph, (ABE)cell.K);
			}
		}
		/// <summary>
		/// Returns the node's info, creating it on first request around a TFS bound to the node's
		/// current layout object, so later calls share the same side lists.
		/// </summary>
		public virtual OKS S(FZE graph, KSE node) {
			OKS info = (OKS)nodeInfos.M(node);
			if (info == null) {
				info = new OKS(new TFS(graph.IC(node)));
				nodeInfos.D(node, info);
			}
			return info;
		}
		public virtual bool S(KSE node) {
			return nodeInfos.Q(node);
		}
		/// <summary>
		/// Adds each collected edge to the info of its O node and puts it on one of three lists per
		/// free side, chosen by how the path turns from source side to target side.
		/// </summary>
		public virtual void S(FZE graph, GVE layoutData) {
			for (QEE cell = edges.LE; cell != null; cell = cell.T()) {
				ABE edge = (ABE)cell.K;
				// A hidden edge is put back for this iteration and hidden again at the end,
				// leaving the graph as it was.
				bool contained = graph.PS(edge);
				if (!contained) {
					graph.OE(edge);
				}
				OKS info = this.S(graph, edge.O);
				info.M(edge);
				RHE sourceSide = this.S(graph, layoutData, edge);
				RHE targetSide = this.P(graph, layoutData, edge);
				// Only sides without the D flag get a list slot; the routing pass likewise assigns
				// no list port to a side with D set.
				bool sourceFree = !sourceSide.D;
				bool targetFree = !targetSide.D;
				int sourceDirection = HLS.S((sbyte)sourceSide.J, (sbyte)2);
				int targetDirection = HLS.S((sbyte)targetSide.J, (sbyte)0);
				// & binds looser than + and -, so this is (4 + target - source) mod 4: source 1
				// and target 3 give 6 & 3 = 2, and source 3 with target 0 give 5 & 3 = 1.
				int turn = 4 + targetDirection - sourceDirection & 3;
				// At the source, turn 0 uses list R, turns 1 and 2 use K, and turn 3 uses T; the
				// routing pass repeats this mapping to find the same list again, so both must
				// change together.
				if (sourceFree) {
					switch (turn) {
					case 0: 
						info.R(sourceDirection).EE(edge);
						break;

					case 1: 
					case 2: 
						info.K(sourceDirection).EE(edge);
						break;

					case 3: 
						info.T(sourceDirection).EE(edge);
						break;
					}
				}
				// The target uses R for turn 0 like the source, but T for turns 1 and 2 and K for
				// turn 3, the reverse of the source choice.
				if (targetFree) {
					switch (turn) {
					case 0: 
						info.R(targetDirection).EE(edge);
						break;

					case 1: 
					case 2: 
						info.T(targetDirection).EE(edge);
						break;

					case 3: 
						info.K(targetDirection).EE(edge);
						break;
					}
				}
				if (!contained) {
					graph.YE(edge);
				}
			}
		}
		/// <summary>
		/// Routes the edges of each registered node in layer order with the node at the origin, so
		/// every produced coordinate is node-relative until the shifting pass adds the position
		/// back.
		/// </summary>
		public virtual void S(FZE graph, WVE layers, GVE layoutData) {
			// The source and target providers go straight to the router; the other six are
			// attached to the graph under UAE keys.
			OBE sourceSides = new SourceSideProvider(this, graph, layoutData);
			OBE targetSides = new TargetSideProvider(this, graph, layoutData);
			OBE edgeSpacings = new EdgeSpacingProvider(this, layoutData);
			OBE cornerSpacings = new CornerSpacingProvider(this, layoutData);
			OBE minimumLengths = new MinimumLengthProvider(this, layoutData);
			OBE nodeSpacings = new NodeSpacingProvider(this, layoutData);
			OBE routingFlags = new RoutingFlagProvider(layoutData);
			OBE offsets = new EdgeOffsetProvider(layoutData);
			graph.LC(UAE.I, minimumLengths);
			graph.LC(UAE.V, cornerSpacings);
			graph.LC(UAE.T, nodeSpacings);
			graph.LC(UAE.F, edgeSpacings);
			graph.LC(UAE.R, routingFlags);
			graph.LC(UAE.K, offsets);
			// The finally block detaches all six providers even if routing throws.
			try {
				// One array serves every node; it is cleared or refilled for each node before use.
				QU[] obstacles = new QU[4];
				UAE router = new UAE(this.spacing, this.minimumLength);
				System.Collections.IComparer comparer = new EdgeDirectionComparer(this, graph, layoutData);
				for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
					XVE layer = layers.R(layerIndex);
					for (QEE nodeCell = layer.Q.LE; nodeCell != null; nodeCell = nodeCell.T()) {
						KSE node = (KSE)nodeCell.K;
						FQE nodeLayout = graph.IC(node);
						// Nodes without an info entry are skipped.
						if (!this.S(node)) {
							continue;
						}
						OKS info = this.S(graph, node);
						// Sorting first makes the port loop below visit edges in comparer order.
						info.Q().XE(comparer);
						if (info.Q().Count < 1) {
							continue;
						}
						// The position is saved and the node moved to the origin, then restored
						// once its edges are done.
						double x = nodeLayout.R;
						double y = nodeLayout.K;
						nodeLayout.I(0d, 0d);
						HVE nodeData = layoutData.T(node);
						// A nonzero SE clears all four slots, and every obstacle update checks for
						// null, so nothing is recorded for such a node.
						if (nodeData.SE != 0) {
							for (int side = 0; side < 4; side++) {
								obstacles[side] = null;
							}
						} else {
							for (int side = 0; side < 4; side++) {
								obstacles[side] = nodeData.EE(side, nodeLayout);
							}
						}
						// Sets a fixed port point for each side without D, taken from the same
						// list the edge was added to at registration.
						for (QEE edgeCell = info.D(); edgeCell != null; edgeCell = edgeCell.T()) {
							ABE edge = (ABE)edgeCell.K;
							bool contained = graph.PS(edge);
							if (!contained) {
								graph.OE(edge);
							}
							RHE sourceSide = this.S(graph, layoutData, edge);
							RHE targetSide = this.P(graph, layoutData, edge);
							int sourceDirection = HLS.S((sbyte)sourceSide.J, (sbyte)2);
							int targetDirection = HLS.S((sbyte)targetSide.J, (sbyte)0);
							int turn = 4 + targetDirection - sourceDirection & 3;
							if (!sourceSide.D) {
								FLS sourceList;
								switch (turn) {
								case 0: 
									sourceList = info.R(sourceDirection);
									break;

								case 3: 
									sourceList = info.T(sourceDirection);
									break;

								default: 
									sourceList = info.K(sourceDirection);
									break;
								}
								RY sourcePoint = sourceList.VE(sourceList.PE(), 0d);
								graph.GN(edge, sourcePoint);
							}
							if (!targetSide.D) {
								FLS targetList;
								switch (turn) {
								case 0: 
									targetList = info.R(targetDirection);
									break;

								case 3: 
									targetList = info.K(targetDirection);
									break;

								default: 
									targetList = info.T(targetDirection);
									break;
								}
								RY targetPoint = targetList.VE(targetList.PE(), 0d);
								graph.WN(edge, targetPoint);
							}
							if (!contained) {
								graph.YE(edge);
							}
						}
						// The router works on this node's edges in sorted order, with the obstacle
						// state left by earlier nodes' edges in this pass.
						router.D(graph, node, info.D(), sourceSides, targetSides, obstacles);
						// Each routed path, from YN through every bend to ON, is added segment by
						// segment, then the edge's labels are added.
						for (QEE edgeCell = info.D(); edgeCell != null; edgeCell = edgeCell.T()) {
							ABE edge = (ABE)edgeCell.K;
							NQE bends = graph.ZC(edge);
							RY previous = graph.YN(edge);
							for (int i = 0; i < bends.T(); i++) {
								RY point = bends.R(i);
								S(obstacles, previous, point);
								previous = point;
							}
							S(obstacles, previous, graph.ON(edge));
							S(obstacles, graph, edge, layoutData);
						}
						nodeLayout.I(x, y);
					}
				}
			}
			finally {
				graph.TC(UAE.I);
				graph.TC(UAE.V);
				graph.TC(UAE.T);
				graph.TC(UAE.F);
				graph.TC(UAE.R);
				graph.TC(UAE.K);
			}
		}
		/// <summary>
		/// Adds one segment to the slots: an axis-parallel segment gives a range plus a fixed
		/// coordinate, any other a QU built from both endpoints. Slots 0 and 2 take x ranges at the
		/// lower and upper y, and slots 3 and 1 take y ranges at the lower and upper x.
		/// </summary>
		private static void S(QU[] obstacles, RY start, RY end) {
			if (start.S == end.S || start.P == end.P) {
				double minX = Math.Min(start.S, end.S);
				double maxX = Math.Max(start.S, end.S);
				double minY = Math.Min(start.P, end.P);
				double maxY = Math.Max(start.P, end.P);
				// Wider than tall counts as horizontal; a zero-length segment has two equal spans
				// and lands in the vertical branch.
				if (maxX - minX > maxY - minY) {
					if (obstacles[0] != null) {
						obstacles[0].K(minX, maxX, minY);
					}
					if (obstacles[2] != null) {
						obstacles[2].F(minX, maxX, maxY);
					}
				} else {
					if (obstacles[3] != null) {
						obstacles[3].K(minY, maxY, minX);
					}
					if (obstacles[1] != null) {
						obstacles[1].F(minY, maxY, maxX);
					}
				}
			} else {
				// Endpoints are ordered by x and each y travels with its endpoint rather than
				// being sorted: start (5, 10) and end (2, 4) give fromX 2, toX 5, fromY 4, toY 10.
				bool ascendingX = start.S < end.S;
				double fromX = ascendingX ? start.S : end.S;
				double toX = ascendingX ? end.S : start.S;
				double fromY = ascendingX ? start.P : end.P;
				double toY = ascendingX ? end.P : start.P;
				QU segment = new QU(fromX, toX, fromY, toY);
				if (obstacles[0] != null) {
					obstacles[0].EE(segment);
				}
				if (obstacles[2] != null) {
					obstacles[2].BE(segment);
				}
				// The same segment is ordered again by y, with coordinates in y-first order, for
				// the slots that take y ranges.
				bool ascendingY = start.P < end.P;
				double lowY = ascendingY ? start.P : end.P;
				double highY = ascendingY ? end.P : start.P;
				double lowX = ascendingY ? start.S : end.S;
				double highX = ascendingY ? end.S : start.S;
				segment = new QU(lowY, highY, lowX, highX);
				if (obstacles[3] != null) {
					obstacles[3].EE(segment);
				}
				if (obstacles[1] != null) {
					obstacles[1].BE(segment);
				}
			}
		}
		/// <summary>
		/// For each label, finds the first inner path segment whose orientation matches the
		/// helper's horizontal decision and adds a rectangle beside it. The first and last segments
		/// are never tried, so when M is 2 or less neither loop runs.
		/// </summary>
		private static void S(QU[] obstacles, FZE graph, ABE edge, GVE layoutData) {
			VY path = graph.AN(edge);
			WTS helper = WTS.S(graph);
			ZDE[] labels = helper.S(graph, edge);
			if (labels != null) {
				for (int i = 0; i < labels.Length; i++) {
					ZDE label = labels[i];
					AHE model = label.Q;
					// Computed per label, though it depends only on edge, path and layout data.
					bool horizontal = helper.S(edge, path, layoutData);
					// NE or PE models search from the front of the path; all others search from
					// the back.
					if (model.NE || model.PE) {
						for (int j = 1; j < path.M - 1; j++) {
							CY segment = path.J(j);
							if (segment.G && horizontal || segment.O && !horizontal) {
								S(obstacles, label, model, segment);
								break;
							}
						}
					} else {
						for (int j = path.M - 2; j > 0; j--) {
							CY segment = path.J(j);
							if (segment.G && horizontal || segment.O && !horizontal) {
								S(obstacles, label, model, segment);
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds the label's rectangle next to the segment and adds it through the rectangle
		/// method; a null segment adds nothing.
		/// </summary>
		private static void S(QU[] obstacles, ZDE label, AHE model, CY segment) {
			if (segment != null) {
				RY start = segment.W;
				RY end = segment.BE;
				bool ascendingX = start.T < end.T;
				bool ascendingY = start.R < end.R;
				// RE models center the label across the segment: a G segment that starts at (0,
				// 50) with ascending T and a label K of 20 gives a rectangle at (0, 40), 20 high,
				// as long as the absolute FE.
				if (model.RE) {
					if (segment.G) {
						double height = label.K;
						double length = Math.Abs(segment.FE);
						if (ascendingX) {
							S(obstacles, start.T, start.R - height * 0.5, length, height);
						} else {
							S(obstacles, end.T, end.R - height * 0.5, length, height);
						}
					} else {
						double width = label.R;
						double length = Math.Abs(segment.VE);
						if (ascendingY) {
							S(obstacles, start.T - width * 0.5, start.R, width, length);
						} else {
							S(obstacles, end.T - width * 0.5, end.R, width, length);
						}
					}
				} else {
					// A negative CE counts as zero, and the distance is added to the label size so
					// the gap is part of the obstacle.
					double distance = Math.Max(0d, model.CE);
					if (segment.G) {
						double height = label.K + distance;
						double length = Math.Abs(segment.FE);
						// With TE, an ascending segment puts the rectangle on the lower-R side of
						// the start and a descending one on the higher-R side of the end; without
						// TE both choices flip.
						if (model.TE) {
							if (ascendingX) {
								S(obstacles, start.T, start.R - height, length, height);
							} else {
								S(obstacles, end.T, end.R, length, height);
							}
						} else if (ascendingX) {
							S(obstacles, start.T, start.R, length, height);
						} else {
							S(obstacles, end.T, end.R - height, length, height);
						}
					} else {
						double length = Math.Abs(segment.VE);
						double width = label.R + distance;
						// Vertical segments follow the same pattern on the T axis, but only TE and
						// KE add anything; a model with neither flag adds no rectangle here.
						if (model.TE) {
							if (ascendingY) {
								S(obstacles, start.T, start.R, width, length);
							} else {
								S(obstacles, end.T - width, end.R, width, length);
							}
						} else if (model.KE) {
							if (ascendingY) {
								S(obstacles, start.T - width, start.R, width, length);
							} else {
								S(obstacles, end.T, end.R, width, length);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds the rectangle's four borders: lower-y to slot 0, higher-x to slot 1, higher-y to
		/// slot 2 and lower-x to slot 3, skipping null slots.
		/// </summary>
		private static void S(QU[] obstacles, double x, double y, double width, double height) {
			if (obstacles[0] != null) {
				obstacles[0].K(x, x + width, y);
			}
			if (obstacles[1] != null) {
				obstacles[1].F(y, y + height, x + width);
			}
			if (obstacles[2] != null) {
				obstacles[2].F(x, x + width, y + height);
			}
			if (obstacles[3] != null) {
				obstacles[3].K(y, y + height, x);
			}
		}
		/// <summary>
		/// Shifts every bend of each collected edge still in the graph by the position of its O
		/// node, making node-relative routes absolute. Each call shifts again, so it belongs once
		/// after routing has restored node positions.
		/// </summary>
		public virtual void P(FZE graph, WVE layers, GVE layoutData) {
			for (QEE cell = edges.LE; cell != null; cell = cell.T()) {
				ABE edge = (ABE)cell.K;
				if (!graph.PS(edge)) {
					continue;
				}
				NQE bends = graph.ZC(edge);
				FQE nodeLayout = graph.IC(edge.O);
				double dx = nodeLayout.R;
				double dy = nodeLayout.K;
				for (int i = 0; i < bends.T(); i++) {
					RY point = bends.R(i);
					bends.K(i, point.S + dx, point.P + dy);
				}
			}
		}
		/// <summary>
		/// Resolves the source side: explicit J data first, else the best source candidate, used as
		/// is when W is not set. Otherwise the target side decides, checked in this order: null, W
		/// or H gives 8, G gives 2, U gives 8, O gives 2, with the candidate's D flag passed on.
		/// </summary>
		internal RHE S(FZE graph, GVE layoutData, ABE edge) {
			UVE edgeData = layoutData.L(edge);
			RHE candidate = edgeData.J != null ? edgeData.J : this.S(edge, edgeData, graph, true);
			if (candidate != null && !candidate.W) {
				return candidate;
			}
			bool strong = candidate != null && candidate.D;
			RHE opposite = edgeData.O != null ? edgeData.O : this.S(edge, edgeData, graph, false);
			if (opposite == null || opposite.W || opposite.H) {
				return RHE.PE((DME)8, strong);
			}
			if (opposite.G) {
				return RHE.PE((DME)2, strong);
			}
			if (opposite.U) {
				return RHE.PE((DME)8, strong);
			}
			if (opposite.O) {
				return RHE.PE((DME)2, strong);
			}
			return candidate;
		}
		/// <summary>
		/// Picks the candidate with the lowest BE, preferring one without H on a tie and otherwise
		/// keeping the first: BE values 3 (H), 3 (no H), 5 select the second. An H winner also
		/// writes its point as the source or target point, and H becomes the second argument of
		/// RHE.PE.
		/// </summary>
		internal virtual RHE S(ABE edge, UVE edgeData, FZE graph, bool atSource) {
			DES candidates = atSource ? edgeData.H : edgeData.G;
			if (candidates == null || candidates.G) {
				return null;
			}
			EHE best = null;
			HG cursor = candidates.HE();
			while (cursor.I) {
				EHE current = (EHE)cursor.Z();
				if (best == null || current.BE < best.BE || current.BE == best.BE && !current.H && best.H) {
					best = current;
				}
			}
			if (best.H) {
				double x = best.SE((VME)this.orientation);
				double y = best.CE((VME)this.orientation);
				if (atSource) {
					graph.HN(edge, new RY(x, y));
				} else {
					graph.UN(edge, new RY(x, y));
				}
			}
			int direction = (int)best.EE((VME)this.orientation);
			return RHE.PE((DME)direction, best.H);
		}
		/// <summary>
		/// Target resolver with its own fallback order: null or W gives 1, H gives 4, G gives 1, U
		/// gives 4, O gives 1.
		/// </summary>
		internal RHE P(FZE graph, GVE layoutData, ABE edge) {
			UVE edgeData = layoutData.L(edge);
			RHE candidate = edgeData.O != null ? edgeData.O : this.S(edge, edgeData, graph, false);
			if (candidate != null && !candidate.W) {
				return candidate;
			}
			bool strong = candidate != null && candidate.D;
			RHE opposite = edgeData.J != null ? edgeData.J : this.S(edge, edgeData, graph, true);
			if (opposite == null || opposite.W) {
				return RHE.PE((DME)1, strong);
			}
			if (opposite.H) {
				return RHE.PE((DME)4, strong);
			}
			if (opposite.G) {
				return RHE.PE((DME)1, strong);
			}
			if (opposite.U) {
				return RHE.PE((DME)4, strong);
			}
			if (opposite.O) {
				return RHE.PE((DME)1, strong);
			}
			return candidate;
		}
		public virtual void S(double value) {
			spacing = value;
		}
		public virtual double S() {
			return minimumLength;
		}
		public virtual void P(double value) {
			minimumLength = value;
		}
		/// <summary>
		/// Reports a default for each collected edge whose side is missing or has W set: value 2
		/// for the source and 1 for the target, each built once and reused.
		/// </summary>
		internal virtual void S(GVE layoutData, DVE.WKE handler) {
			RHE sourceDefault = RHE.PE((DME)2);
			RHE targetDefault = RHE.PE((DME)1);
			for (YBE cursor = edges.DS(); cursor.O; cursor.G()) {
				ABE edge = (ABE)cursor.PE;
				UVE edgeData = layoutData.L(edge);
				if (edgeData.J == null || edgeData.J.W) {
					handler.MS(edge, true, sourceDefault);
				}
				if (edgeData.O == null || edgeData.O.W) {
					handler.MS(edge, false, targetDefault);
				}
			}
		}
		/// <summary>
		/// Resolves the side again on each query, so candidate selection reruns for edges without
		/// explicit data.
		/// </summary>
		private sealed class SourceSideProvider : PO {
			private readonly FZE graph;
			private readonly GVE layoutData;
			private readonly LFS owner;
			public SourceSideProvider(LFS owner, FZE graph, GVE layoutData) {
				this.owner = owner;
				this.graph = graph;
				this.layoutData = layoutData;
			}
			public override object Q(object item) {
				return owner.S(graph, layoutData, (ABE)item);
			}
		}
		private sealed class TargetSideProvider : PO {
			private readonly FZE graph;
			private readonly GVE layoutData;
			private readonly LFS owner;
			public TargetSideProvider(LFS owner, FZE graph, GVE layoutData) {
				this.owner = owner;
				this.graph = graph;
				this.layoutData = layoutData;
			}
			public override object Q(object item) {
				return owner.P(graph, layoutData, (ABE)item);
			}
		}
		/// <summary>
		/// The descriptor's Z, else the owner's spacing as it stands when queried.
		/// </summary>
		private sealed class EdgeSpacingProvider : PO {
			private readonly GVE layoutData;
			private readonly LFS owner;
			public EdgeSpacingProvider(LFS owner, GVE layoutData) {
				this.owner = owner;
				this.layoutData = layoutData;
			}
			public override double D(object item) {
				JRE descriptor = layoutData.L((ABE)item).Z;
				if (descriptor == null) {
					return owner.spacing;
				}
				return descriptor.Z;
			}
		}
		/// <summary>
		/// Same descriptor as edge spacing but its Q value, with the same fallback.
		/// </summary>
		private sealed class CornerSpacingProvider : PO {
			private readonly GVE layoutData;
			private readonly LFS owner;
			public CornerSpacingProvider(LFS owner, GVE layoutData) {
				this.owner = owner;
				this.layoutData = layoutData;
			}
			public override double D(object item) {
				JRE descriptor = layoutData.L((ABE)item).Z;
				if (descriptor == null) {
					return owner.spacing;
				}
				return descriptor.Q;
			}
		}
		private sealed class MinimumLengthProvider : PO {
			private readonly GVE layoutData;
			private readonly LFS owner;
			public MinimumLengthProvider(LFS owner, GVE layoutData) {
				this.owner = owner;
				this.layoutData = layoutData;
			}
			public override double D(object item) {
				JRE descriptor = layoutData.L((ABE)item).Z;
				if (descriptor == null) {
					return owner.minimumLength;
				}
				return descriptor.D;
			}
		}
		private sealed class NodeSpacingProvider : PO {
			private readonly GVE layoutData;
			private readonly LFS owner;
			public NodeSpacingProvider(LFS owner, GVE layoutData) {
				this.owner = owner;
				this.layoutData = layoutData;
			}
			public override double D(object item) {
				RAE descriptor = layoutData.T((KSE)item).I;
				if (descriptor == null) {
					return owner.spacing;
				}
				return descriptor.M;
			}
		}
		/// <summary>
		/// True only when the edge has a descriptor whose G.Z differs from XRE.S.
		/// </summary>
		private sealed class RoutingFlagProvider : PO {
			private readonly GVE layoutData;
			public RoutingFlagProvider(GVE layoutData) {
				this.layoutData = layoutData;
			}
			public override bool M(object item) {
				JRE descriptor = layoutData.L((ABE)item).Z;
				return descriptor != null && !(descriptor.G.Z == XRE.S);
			}
		}
		private sealed class EdgeOffsetProvider : PO {
			private readonly GVE layoutData;
			public EdgeOffsetProvider(GVE layoutData) {
				this.layoutData = layoutData;
			}
			public override double D(object item) {
				JRE descriptor = layoutData.L((ABE)item).Z;
				if (descriptor != null) {
					return descriptor.W;
				}
				return 0d;
			}
		}
		/// <summary>
		/// Orders a node's edges by turn: ranks maps turn 2 to 1 and the other turns to 0, so
		/// turn-2 edges sort apart from the rest. Equal ranks compare source directions. Two turn-2
		/// edges compare the smaller of source and target direction, with arguments swapped: A (1
		/// to 3) against B (0 to 2) calls TLE.I(0, 1).
		/// </summary>
		internal sealed class EdgeDirectionComparer : System.Collections.IComparer {
			internal FZE graph;
			internal GVE layoutData;
			internal readonly int[] ranks = new int[4];
			private readonly LFS owner;
			internal EdgeDirectionComparer(LFS owner, FZE graph, GVE layoutData) {
				this.owner = owner;
				ranks[2] = 1;
				this.graph = graph;
				this.layoutData = layoutData;
			}
			public int Compare(object o1, object o2) {
				RHE source1 = owner.S(graph, layoutData, (ABE)o1);
				RHE source2 = owner.S(graph, layoutData, (ABE)o2);
				RHE target1 = owner.P(graph, layoutData, (ABE)o1);
				RHE target2 = owner.P(graph, layoutData, (ABE)o2);
				int sourceDirection1 = HLS.S((sbyte)source1.J, (sbyte)2);
				int sourceDirection2 = HLS.S((sbyte)source2.J, (sbyte)2);
				int targetDirection1 = HLS.S((sbyte)target1.J, (sbyte)0);
				int targetDirection2 = HLS.S((sbyte)target2.J, (sbyte)0);
				int turn1 = 4 + targetDirection1 - sourceDirection1 & 3;
				int turn2 = 4 + targetDirection2 - sourceDirection2 & 3;
				if (turn1 == 2 && turn2 == 2) {
					return TLE.I(Math.Min(sourceDirection2, targetDirection2), Math.Min(sourceDirection1, targetDirection1));
				}
				turn1 = ranks[turn1];
				turn2 = ranks[turn2];
				if (turn1 == turn2) {
					return TLE.I(sourceDirection1, sourceDirection2);
				}
				return TLE.I(turn1, turn2);
			}
		}
	}
}
