/*
 * Expands each block-graph node into a new graph: nodes accepted by the node model's jf become
 * four corner nodes, and every other node becomes one node. Each block edge gets a port node, and
 * the ports are chained around the corners so that every expanded node is enclosed by a cycle.
 * Direction, weight, constraint and face data go into a representation built on that new graph.
 * Orient must run first, because it fills nodeRefs, edgeSourceNodes, edgeTargetNodes and
 * edgeOffsets. ApplyLayout then reads those maps to turn grid positions into node boxes and edge
 * end points scaled by the grid distance.
 */
using System;
using b;

namespace zaldaNia.Layout.Grid {
	/// <summary>
	/// Expands the nodes of a block graph into rectangles of corner nodes on a grid, creates the
	/// constraints and faces of the resulting representation and transfers the computed grid
	/// coordinates back to the layout.
	/// </summary>
	internal sealed partial class NodeOrienter {
		#region Auxiliary Elements that are needed to orient nodes

		/// <summary>
		/// Gives one way to reach any corner of a node on the grid. MapConstraint, DistributeEdges
		/// and ApplyLayout can then treat expanded and unexpanded nodes alike.
		/// </summary>
		internal interface NodeRef {
			RL TopLeft();
			RL BottomLeft();
			RL BottomRight();
			RL TopRight();
		}

		/// <summary>
		/// Filled by CreateReferenceInformation with four distinct new-graph nodes. Each corner
		/// field stays null until its setter is called.
		/// </summary>
		internal sealed class NNode : NodeRef {
			internal RL topLeft;
			internal RL bottomLeft;
			internal RL bottomRight;
			internal RL topRight;

			internal void SetTopLeft(RL node) {
				topLeft = node;
			}

			internal void SetBottomLeft(RL node) {
				bottomLeft = node;
			}

			internal void SetBottomRight(RL node) {
				bottomRight = node;
			}

			internal void SetTopRight(RL node) {
				topRight = node;
			}

			public RL TopLeft() {
				return topLeft;
			}

			public RL BottomLeft() {
				return bottomLeft;
			}

			public RL BottomRight() {
				return bottomRight;
			}

			public RL TopRight() {
				return topRight;
			}
		}

		/// <summary>
		/// Answers every corner with the same node. Spans measured from TopLeft to BottomRight, as
		/// in ApplyLayout, are therefore zero.
		/// </summary>
		internal sealed class FNode : NodeRef {
			internal RL C;

			internal FNode(RL r) {
				C = r;
			}

			public RL TopLeft() {
				return C;
			}

			public RL BottomLeft() {
				return C;
			}

			public RL BottomRight() {
				return C;
			}

			public RL TopRight() {
				return C;
			}
		}
		#endregion
		#region Static Elements
		/// <summary>
		/// Static, so the values are shared by every orienter. debugLevel is passed to
		/// ConnectAlongSide as the level stored on each side edge. debug gates debugLayout in
		/// Orient and the node labels in ApplyLayout.
		/// </summary>
		private static int debugLevel;
		private static bool debug;

		/// <summary>
		/// Switches the debug output on or off.
		/// </summary>
		public static bool Debug {
			set {
				if (value) {
					debugLevel = 1;
					debug = true;
					return;
				}
				debugLevel = 0;
				debug = false;
			}
		}
		#endregion
		#region instance variables needed to orient nodes
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		protected Yin blockGraph;

		// Node Model used within the Layout Algorithm
		protected YCs nodeModel;

		/// <summary>
		/// Created fresh by each Orient call. It holds the corner nodes, the port nodes and the
		/// edges between them.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph newGraph;
		protected hU debugLayout;
		protected Yit representation;
		protected int gridDistance;
		private bool contractEdges;
		/// <summary>
		/// nodeRefs maps each block node to its NodeRef. edgeSourceNodes and edgeTargetNodes map
		/// each block edge to the grid nodes at its two ends. edgeOffsets holds the per-edge shift
		/// written by SpreadPaths and ContractZeroLengthEdges.
		/// </summary>
		protected Rb nodeRefs;
		protected Yz edgeSourceNodes;
		protected Yz edgeTargetNodes;
		protected Yz edgeOffsets;
		protected int totalEdgeLength;
		/// <summary>
		/// Replaced in the constructor by the node model's a9. When it is true, ApplyLayout sizes
		/// nodes from their grid span. When it is false, edge ends are moved onto the existing node
		/// borders.
		/// </summary>
		protected bool resizeNodes = true;
		/// <summary>
		/// Stays -1 until ApplyLayout has measured the grid bounding box.
		/// </summary>
		protected int width = -1;
		protected int height = -1;
		private Yf faces;
		#endregion

		/// <summary>
		/// Whether edges of zero length are contracted when the layout is applied.
		/// </summary>
		public bool ContractEdges {
			get {
				return contractEdges;
			}
			set {
				contractEdges = value;
			}
		}

		/// <summary>
		/// The representation built on the new graph by the last call to <see cref="Orient"/>.
		/// </summary>
		public Yit Representation {
			get {
				return representation;
			}
		}

		/// <summary>
		/// The faces belonging to the expanded nodes.
		/// </summary>
		public Yf Faces {
			get {
				return faces;
			}
		}

		/// <summary>
		/// The width of the bounding box containing the entire layout.
		/// </summary>
		public int Width {
			get {
				return width;
			}
		}

		/// <summary>
		/// The height of the bounding box containing the entire layout.
		/// </summary>
		public int Height {
			get {
				return height;
			}
		}

		/// <summary>
		/// The summed length of all horizontal and vertical edges in grid coordinates.
		/// </summary>
		public int TotalEdgeLength {
			get {
				return totalEdgeLength;
			}
		}

		/// <summary>
		/// Creates an orienter creating four corner nodes representing each node on the grid.
		/// </summary>
		/// <param name="blockGraph">the block graph as a representation of the original graph and the block definition.</param>
		/// <param name="node_type">the node type as used in this package.</param>
		/// <param name="grid_distance">the steps in which the grid is increased.</param>
		public NodeOrienter(Yin blockGraph, short node_type, int grid_distance) {
			graph = blockGraph.p();
			this.blockGraph = blockGraph;
			// This must be assigned before CreateNodeModel runs, because types 0, 1 and 2 read
			// gridDistance when their model is built.
			gridDistance = grid_distance;
			if (gridDistance < 1) {
				throw new ArgumentException("Invalid grid distance !");
			}
			nodeModel = CreateNodeModel(node_type);
			if (nodeModel == null) {
				throw new ArgumentException("Invalid node model !");
			}
			this.resizeNodes = nodeModel.a9();
		}

		/// <summary>
		/// Types 0, 1 and 2 receive the grid distance; 3 and 4 do not. Any other type yields null,
		/// which the constructor rejects.
		/// </summary>
		protected YCs CreateNodeModel(short type) {
			switch (type) {
				case 4:
					return new YCx();
				case 2:
					return new YCV(gridDistance);
				case 0:
					return new YCh(gridDistance);
				case 3:
					return new YCM();
				case 1:
					return new YCa(gridDistance);
			}
			return null;
		}

		/// <summary>
		/// Expands the nodes into corner nodes, connects them with the edges of the block graph,
		/// creates the faces and places the edges on the node sides.
		/// </summary>
		public void Orient() {
			// The model is prepared with the block graph before any jf, jW or jj query below.
			nodeModel.a8(blockGraph);
			// For each block node, this keeps one edge of the cycle around that node. It is used
			// later to look up the face that belongs to the node.
			Rb nodeEdges = graph.fY();
			YfR outerFace = blockGraph.y();
			Yh outerEdge = outerFace.Q().S;
			// Every side edge built by ConnectAlongSide in this method gets this weight.
			double sideWeight = 30d;
			Yz edgeMap = graph.fx();
			newGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			if (debug) {
				debugLayout = new hU();
			}
			representation = new Yit(newGraph);
			// nodeRefs must be filled before MapEdgesToGridNodes and CopyConstraints, because
			// GetGridNode and MapConstraint both read it.
			nodeRefs = graph.fY();
			CreateReferenceInformation();
			edgeSourceNodes = graph.fx();
			edgeTargetNodes = graph.fx();
			MapEdgesToGridNodes();
			CopyConstraints(blockGraph, (Yin) representation);
			// Indexed by edge.p, so it marks the block edges whose grid edge is flagged through TI
			// below.
			bool[] fixedEdges = blockGraph.vF();

			Rf.l(this, 3, "-----> Create edges for nodes:");

			// iterate the nodes in the block graph.
			for (RR nodeIt = graph.fu(); nodeIt.h; nodeIt.G()) {
				Rq nodeEdgeIt = null;
				RL block_node = nodeIt.d;
				RL[] corners = new RL[4];
				NodeRef refType = (NodeRef) nodeRefs.j(block_node);
				corners[0] = refType.TopLeft();
				corners[1] = refType.TopRight();
				corners[2] = refType.BottomRight();
				corners[3] = refType.BottomLeft();
				// Tv gives the edge the walk starts from. When it is null, the node has no edges,
				// and only the corner-to-corner links are built.
				Yh firstEdge = Tv(block_node);
				if (firstEdge != null) {
					nodeEdgeIt = block_node.H(firstEdge);
				}
				Yh edge = firstEdge;
				for (int side = 0; side < 4; side++) {
					bool hasMore = firstEdge != null;
					RL corner = corners[side];
					// edge is kept across sides, so each side resumes where the previous one
					// stopped. This relies on the node's edge order being grouped by side 0 to 3,
					// starting at firstEdge.
					while (hasMore && blockGraph.ye(edge) == side) {
						RL source = (RL) edgeSourceNodes.j(edge);
						RL target = (RL) edgeTargetNodes.j(edge);
						Yh sideEdge = ConnectAlongSide(block_node, corner, source, side, sideWeight, debugLevel);
						nodeEdges.j(block_node, sideEdge);
						// The port becomes the next starting point, so a side reads corner, port,
						// port and so on up to the next corner.
						corner = source;
						// This is the real grid edge, leading from this edge's port node to the
						// port node at its other end.
						Yh gridEdge = newGraph.o(source, target);
						if (fixedEdges[edge.p]) {
							representation.TI(gridEdge);
						}
						representation.Ra(gridEdge, blockGraph.Ta(edge));
						representation.Ra(gridEdge, 1d);
						if (blockGraph.Tn(edge)) {
							representation.Ra(gridEdge, YCa.U(blockGraph.TU(edge), 1, '͛', 890));
						} else {
							representation.Ra(gridEdge, 1);
						}
						representation.B(gridEdge, blockGraph.yg(edge));
						representation.S(gridEdge, blockGraph.yA(edge));
						edgeMap.j(edge, gridEdge);
						// nodeEdgeIt is not null here: the loop runs only while hasMore is true,
						// and that requires firstEdge to be non-null. The walk stops once it comes
						// back round to firstEdge.
						nodeEdgeIt.yU();
						edge = nodeEdgeIt.S;
						hasMore = edge != firstEdge;
					}
					// Side 3 closes the cycle back to TopLeft. A node without edges has no entry
					// in nodeEdges yet, so the closing edge is stored for it. Otherwise the entry
					// keeps the side edge from the last port.
					if (side == 3) {
						Yh closingEdge = ConnectAlongSide(block_node, corner, corners[0], 3, sideWeight, debugLevel);
						if (firstEdge == null) {
							nodeEdges.j(block_node, closingEdge);
						}
					} else {
						ConnectAlongSide(block_node, corner, corners[side + 1], side, sideWeight, debugLevel);
					}
				}
			}

			// The comparison of the endpoints' U values selects one direction of each edge pair.
			// Each grid edge is therefore linked to the grid edge of its reverse (found by TT)
			// only once.
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				if (edge.e.U < edge.R.U) {
					Yh reverse = blockGraph.TT(edge);
					representation.Ra((Yh) edgeMap.j(edge), (Yh) edgeMap.j(reverse));
				}
			}

			Rf.l(this, 3, "Create Faces:");
			// Faces must exist before OrientFaceEdges walks them and before yc is asked for the
			// face at an edge.
			representation.Y();
			OrientFaceEdges();
			Yh outerGridEdge = (Yh) edgeMap.j(outerEdge);
			representation.a(representation.yc(outerGridEdge));

			faces = new Yf();
			// Collects, for each expanded node, the face at the side edge stored in nodeEdges. The
			// list is exposed through Faces.
			for (RR nodeIt = graph.fu(); nodeIt.h; nodeIt.G()) {
				RL node = nodeIt.d;
				if (nodeModel.jf(node)) {
					Yh sideEdge = (Yh) nodeEdges.j(node);
					YfR face = representation.yc(sideEdge);
					faces.Add(face);
				}
			}

			CreateNodeSizeConstraints();
			for (Rq edges = newGraph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				if (representation.Th(edge.R) && representation.Th(edge.e) && !representation.Tn(edge)) {
					representation.Ra(edge, 0);
				}
			}

			Rf.l(this, 3, "-----> Center Edges:");
			// Every block edge starts with offset 0. Later steps overwrite selected entries, and
			// ApplyLayout reads all of them.
			edgeOffsets = graph.fx();
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				edgeOffsets.A(edges.S, 0d);
			}
			PlaceEdgesOnSides();
			graph.kX(edgeMap);
			graph.kv(nodeEdges);
		}

		private void CopyConstraints(Yin source, Yin target) {
			Yk constraints = source.i();
			while (constraints.h) {
				Yix constraint = (Yix) constraints.U;
				target.a(MapConstraint(constraint));
				constraints.G();
			}
		}

		/// <summary>
		/// Moves a block-level constraint onto corner nodes. For G it runs from source BottomLeft
		/// to target TopLeft, and w swaps those corners. X runs from source TopRight to target
		/// TopLeft, and any other direction from source TopLeft to target TopRight. Distance and
		/// weight are copied unchanged. For an FNode, every corner is its single node.
		/// </summary>
		private Yix MapConstraint(Yix constraint) {
			RL source = constraint.e();
			RL target = constraint.b();
			Yix result;
			NodeRef sourceRef = (NodeRef) nodeRefs.j(source);
			NodeRef targetRef = (NodeRef) nodeRefs.j(target);
			Yia direction = constraint.c();
			if (direction == Yia.G) {
				result = new Yix(sourceRef.BottomLeft(), targetRef.TopLeft(), constraint.d(), constraint.a(), direction);
			} else if (direction == Yia.w) {
				result = new Yix(sourceRef.TopLeft(), targetRef.BottomLeft(), constraint.d(), constraint.a(), direction);
			} else if (direction == Yia.X) {
				result = new Yix(sourceRef.TopRight(), targetRef.TopLeft(), constraint.d(), constraint.a(), direction);
			} else {
				result = new Yix(sourceRef.TopLeft(), targetRef.TopRight(), constraint.d(), constraint.a(), direction);
			}
			return result;
		}

		protected void PlaceEdgesOnSides() {
			if (nodeModel.PT()) {
				DistributeEdges();
				return;
			}
			ConnectEdgesWithoutCentering();
		}

		/// <summary>
		/// Expanded nodes get four new corner nodes, each flagged with TI. Other nodes get one
		/// node, flagged through TE or TT depending on the TO, Th and TW tests on the block node.
		/// </summary>
		private void CreateReferenceInformation() {
			for (RR blocks = graph.fu(); blocks.h; blocks.G()) {
				RL block = blocks.d;
				if (nodeModel.jf(block)) {
					NNode ref_info = new NNode();
					RL topLeft = newGraph.p();
					representation.TI(topLeft);
					ref_info.SetTopLeft(topLeft);
					RL topRight = newGraph.p();
					representation.TI(topRight);
					ref_info.SetTopRight(topRight);
					RL bottomRight = newGraph.p();
					representation.TI(bottomRight);
					ref_info.SetBottomRight(bottomRight);
					RL bottomLeft = newGraph.p();
					representation.TI(bottomLeft);
					ref_info.SetBottomLeft(bottomLeft);
					nodeRefs.j(block, ref_info);
				} else {
					RL nlBlock = newGraph.p();
					if (blockGraph.TO(block)) {
						representation.TE(nlBlock);
					}
					if (blockGraph.Th(block)) {
						representation.TT(nlBlock);
					}
					if (blockGraph.TW(block)) {
						representation.TE(nlBlock);
					}
					nodeRefs.j(block, new FNode(nlBlock));
				}
			}
		}

		/// <summary>
		/// Creates the pair from→to and to→from. The pair is labelled with the side's c() and h()
		/// directions, carries the same weight and level, and is linked through Ra. When the l
		/// check on from and to holds, nothing is created and null is returned.
		/// </summary>
		private Yh ConnectAlongSide(RL node, RL from, RL to, int side, double weight, int level) {
			if (global::b.UW.YS.l<object, object>(from, to, 921, 'ϣ')) {
				return null;
			}
			Yia direction = Yia.Y(side).c();
			Yia opposite = Yia.Y(side).h();
			Yh forward = newGraph.o(from, to);
			representation.Ra(forward, Cs.R<object>(direction, '}', 27));
			representation.Ra(forward, weight);
			representation.Ra(forward, level);
			Yh backward;
			// If to already has edges, the backward edge is placed, using Ri.G and Ri.f, relative
			// to the edge reached one step along to's edge cursor. This controls where it sits in
			// to's edge order.
			Rq targetEdges = to.yI();
			if (targetEdges.h) {
				targetEdges.G();
				Yh next = targetEdges.S;
				backward = newGraph.s(to, next, from, null, Ri.G, Ri.f);
			} else {
				backward = newGraph.o(to, from);
			}
			representation.Ra(backward, Cs.R<object>(opposite, 'ɀ', 550));
			representation.Ra(backward, weight);
			representation.Ra(backward, level);
			representation.Ra(forward, backward);
			return backward;
		}

		/// <summary>
		/// Phase one gives each edge a source port. For each side, it visits as many edges as the
		/// Tn counts give, starting at Tv(block) and stepping with kM. For example, counts
		/// {2,0,1,0} assign three ports. Phase two sets each edge's target to its reverse's source,
		/// so both directions share the same two grid nodes.
		/// </summary>
		private void MapEdgesToGridNodes() {
			for (RR blocks = graph.fu(); blocks.h; blocks.G()) {
				RL block = blocks.d;
				int[] sideCounts = blockGraph.Tn(block);
				Yh edge = Tv(block);
				for (int side = 0; side < 4; side++) {
					for (int i = 0; i < sideCounts[side]; i++) {
						RL gridNode = GetGridNode(edge);
						edgeSourceNodes.j(edge, gridNode);
						edge = blockGraph.o().kM(edge);
					}
				}
			}
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				Yh reverse = blockGraph.TT(edge);
				edgeTargetNodes.j(edge, edgeSourceNodes.j(reverse));
				edgeTargetNodes.j(reverse, edgeSourceNodes.j(edge));
			}
		}

		/// <summary>
		/// An expanded source gets a fresh port node flagged with TG. An unexpanded source reuses
		/// its single node, so all of its edges start at that one node.
		/// </summary>
		private RL GetGridNode(Yh edge) {
			RL gridNode;
			if (nodeModel.jf(edge.R)) {
				gridNode = newGraph.p();
				representation.TG(gridNode);
			} else {
				NodeRef ref_info = (NodeRef) nodeRefs.j(edge.R);
				gridNode = ref_info.TopLeft();
			}
			return gridNode;
		}

		/// <summary>
		/// For each expanded node, adds two constraints from TopLeft to BottomRight: jW along X and
		/// jj along G. Their weight is 0 when jT holds and 1 otherwise.
		/// </summary>
		private void CreateNodeSizeConstraints() {
			for (RR blocks = graph.fu(); blocks.h; blocks.G()) {
				RL block = blocks.d;
				if (!nodeModel.jf(block)) {
					continue;
				}
				NodeRef ref_info = (NodeRef) nodeRefs.j(block);
				RL topLeft = ref_info.TopLeft();
				RL bottomRight = ref_info.BottomRight();
				int weight = nodeModel.jT(block) ? 0 : 1;
				Yix widthConstraint = new Yix(topLeft, bottomRight, nodeModel.jW(block), weight, Yia.X);
				representation.a(widthConstraint);
				Yix heightConstraint = new Yix(topLeft, bottomRight, nodeModel.jj(block), weight, Yia.G);
				representation.a(heightConstraint);
			}
		}

		/// <summary>
		/// Sets, through Rn, a value on each face edge. The value is computed from the difference
		/// between that edge's ye and the p() of its predecessor's yu(...).d().
		/// </summary>
		private void OrientFaceEdges() {
			for (YfY faceIt = representation.A(); faceIt.h; faceIt.G()) {
				YfR face = faceIt.hd();
				Rq edges = face.Q();
				// Tracing edges e0, e1, e2: e1 is paired with e0, e2 with e1, and e0 with e2, and
				// the loop then stops back at e1. Each edge is visited once, together with its
				// predecessor.
				Yh previous = edges.S;
				edges.G();
				Yh first = edges.S;
				do {
					Yh current = edges.S;
					Yia previousDirection = representation.yu(previous).d();
					int previousValue = previousDirection.p();
					int currentValue = representation.ye(current);
					representation.Rn(current, Yia.Y(currentValue - previousValue).p());
					previous = current;
					edges.yU();
				} while (edges.S != first);
			}
		}

		#region Edge placement

		/// <summary>
		/// For each expanded node side that has edges, orders the ports as leading, middle,
		/// trailing. Each neighbouring pair is then chained by a constraint of distance 1 and
		/// weight 1. The constraint direction is chosen by side.g().
		/// </summary>
		private void ConnectEdgesWithoutCentering() {
			Rf.l(this, 1, "Do not center edges !");

			for (RR blocks = graph.fu(); blocks.h; blocks.G()) {
				RL block = blocks.d;
				if (!nodeModel.jf(block)) {
					continue;
				}
				int[][] block_edge_distribution = blockGraph.Ta(block);

				// iterate all sides
				for (int i = 0; i < 4; i++) {
					Yia side = Yia.Y(i);
					int[] side_distribution = block_edge_distribution[i];
					int side_total = side_distribution[0] + side_distribution[1] + side_distribution[2];

					if (side_total == 0) {
						continue;
					}

					RU fpaths = new RU();
					RU rpaths = new RU();
					Yh middle = FindMiddleEdge(block, side, fpaths, rpaths, side_distribution);

					RU reorderedExitList = new RU();
					reorderedExitList.x((Yk) fpaths.A());
					reorderedExitList.Add(middle);
					reorderedExitList.x((Yk) rpaths.A());

					char pos_mul = '>';
					if (!side.g()) {
						pos_mul = '_';
					}
					Yh lastNode = null;
					for (Rq reorderedExitListIt = reorderedExitList.A(); reorderedExitListIt.h; reorderedExitListIt.G()) {
						Yh previousNode = lastNode;
						lastNode = reorderedExitListIt.S;
						if (previousNode != null) {
							RL last = (RL) edgeSourceNodes.j(previousNode);
							RL now = (RL) edgeSourceNodes.j(lastNode);

							Yix connector = new Yix(last, now, 1, 1, Yia.u(pos_mul));
							representation.a(connector);
						}
					}
				}
			}
		}

		/// <summary>
		/// For each expanded node side that has edges, takes the side length and cell count from
		/// the model. It may widen the padding with node insets, then computes a centering offset.
		/// Leading ports are spread forward, the middle port is pinned, and the trailing ports,
		/// whose list is reversed, are spread backward.
		/// </summary>
		private void DistributeEdges() {
			Yx edgePlacements = blockGraph.p().yT(YYb.J);
			Yx nodeInsets = blockGraph.p().yT(YCW.W);

			// Placements are used only with the YCh model, which is node type 0, and only when its
			// data lookup exists.
			bool usePlacements = nodeModel is YCh && edgePlacements != null;

			for (RR nodeIt = graph.fu(); nodeIt.h; nodeIt.G()) {
				RL node = nodeIt.d;
				if (!nodeModel.jf(node)) {
					continue;
				}
				NodeRef refInfo = (NodeRef) nodeRefs.j(node);
				int[][] nodeEdgeDistribution = blockGraph.Ta(node);
				for (int i = 0; i < 4; i++) {
					Yia side = Yia.Y(i);
					int[] sideDistribution = nodeEdgeDistribution[i];
					int sideTotal = sideDistribution[0] + sideDistribution[1] + sideDistribution[2];

					if (sideTotal == 0) {
						continue;
					}

					RU paths = new RU();
					RU paths_ = new RU();
					Yh middleEdge = FindMiddleEdge(node, side, paths, paths_, sideDistribution);
					paths_.O();

					int sideLength = 0;
					int cellCount = 0;
					if (side.g()) {
						cellCount = nodeModel.jE(node);
						sideLength = nodeModel.jW(node);
					}
					if (side.a()) {
						cellCount = nodeModel.jO(node);
						sideLength = nodeModel.jj(node);
					}
					int scale = RO.HC(nodeModel.bg());
					int cells = RO.HC(YbO.Fxl.s((double) cellCount / scale, 'ʮ', 754));
					int startInset = cellCount;
					int endInset = cellCount;
					int startPadding = cells;
					int endPadding = cells;
					if (nodeInsets != null && blockGraph.TO(node)) {
						YCW.FeG insets = (YCW.FeG) nodeInsets.j(node);
						if (insets != null) {
							// Converts layout insets to scaled grid units. For example,
							// gridDistance 10 and scale 2 give a factor of 5, so an inset of 15
							// adds 3.
							double factor = (double) gridDistance / scale;
							if (side.g()) {
								startInset += RO.HC(YCL.I(insets.c() / factor, 'ʿ', 660));
								endInset += RO.HC(YCL.I(insets.b() / factor, 'Į', 261));
							} else if (side.a()) {
								startInset += RO.HC(YCL.I(insets.a() / factor, 'ɠ', 587));
								endInset += RO.HC(YCL.I(insets.h() / factor, '̟', 820));
							}
						}
						startPadding = RO.HC(YbO.Fxl.s((double) startInset / scale, 'Ϗ', 915));
						endPadding = RO.HC(YbO.Fxl.s((double) endInset / scale, '̉', 853));
					}

					// With sideLength 6 and both paddings 1, the offset is (6-1-1)*0.5 = 2. Max
					// keeps it at 0 when the paddings exceed the side length.
					int offset = Math.Max(0, RO.HC(YCL.I((sideLength - startPadding - endPadding) * 0.5, '˦', 717)));
					SpreadPaths(paths, refInfo, sideLength, offset, scale, endInset + startInset, startPadding, true);

					if (middleEdge != null) {
						if (usePlacements && edgePlacements.j(node) != null) {
							iW placementInfo = (iW) edgePlacements.j(node);
							fY placement = placementInfo.x;
							// When yo holds, the side is flipped through d(). Placement b pushes
							// the middle port to one end, and neither b nor W pushes it to the
							// other. With W alone, both distances stay equal: offset 2 and cells 1
							// give 3 and 3, while b towards the start gives 6 and 0.
							Yia direction = blockGraph.yo(middleEdge) ? side.d() : side;
							bool towardsStart = direction == Yia.w || direction == Yia.X;
							int startCoord = offset + cells;
							int endCoord = offset + cells;
							if (placement.b) {
								if (towardsStart) {
									startCoord = 2 * startCoord;
									endCoord = 0;
								} else {
									startCoord = 0;
									endCoord = 2 * endCoord;
								}
							} else if (!placement.W) {
								if (towardsStart) {
									startCoord = 0;
									endCoord = 2 * endCoord;
								} else {
									startCoord = 2 * startCoord;
									endCoord = 0;
								}
							}
							AddPortConstraints(middleEdge, refInfo, startCoord, endCoord);
						} else {
							AddPortConstraints(middleEdge, refInfo, offset + startPadding, offset + endPadding);
						}
					}

					SpreadPaths(paths_, refInfo, sideLength, offset, scale, endInset + startInset, startPadding, false);
				}
			}
		}

		/// <summary>
		/// Spreads the ports over slots+1 slots, each slot half of the end slots' share. With no
		/// slots, every edge goes into slot 0 and the increment divides the scaled side length,
		/// less the insets, among 2*numEdges steps. For example, 4 edges over 2 slots give
		/// equidistance 2, surplus 0, per-slot counts [1,2,1] and increment scale/2.
		/// </summary>
		private void SpreadPaths(RU paths, NodeRef refInfo, int sideLength, int slots, int scale, int insets, int padding, bool forward) {
			int numEdges = paths.C;
			if (numEdges == 0) {
				return;
			}
			int direction = forward ? 1 : -1;
			int[] edgesPerSlot = new int[slots + 1];
			double increment = 1d;

			if (slots <= 0) {
				edgesPerSlot[0] = numEdges;
				if (sideLength != 0) {
					increment = (sideLength * scale - insets) / (numEdges * 2d);
				} else {
					increment = 0d;
				}
			} else {
				int equidistance = RO.HC(YbO.Fxl.s((double) numEdges / slots, 'ʯ', 755));
				int surplus = equidistance * slots - numEdges;
				edgesPerSlot[0] = RO.HC(YbO.Fxl.s(equidistance * 0.5, 'ɷ', 555));
				edgesPerSlot[slots] = RO.HC(YCL.I(equidistance * 0.5, ')', 2));
				for (int k = 1; k < slots; k++) {
					edgesPerSlot[k] = equidistance;
				}
				for (int k = 0; k < surplus; k++) {
					edgesPerSlot[k]--;
				}
				increment = (double) scale / equidistance;
			}

			Rq orthIt = paths.A();
			// The position is padding + slots - direction*(slots - j). With padding 1 and slots 2,
			// forward spreading gives 1, 2, 3 and backward spreading gives 5, 4, 3. The far-end
			// distance is sideLength minus that position.
			int endCoord = padding + slots;

			for (int j = 0; j < edgesPerSlot.Length; j++) {
				double shift = 0d;
				// Slots after the first start their shift at minus half their count times the
				// increment, and the last slot at minus its full count. For example, 3 edges in a
				// middle slot with increment 1 get shifts -1, 0 and 1.
				if (j > 0) {
					shift = -RO.HC(YbO.Fxl.s((edgesPerSlot[j] - 1) / 2d, '4', 104)) * increment;
				}
				if (j == edgesPerSlot.Length - 1) {
					shift = -edgesPerSlot[j] * increment;
				}
				for (int t = 0; t < edgesPerSlot[j]; t++) {
					Yh orthNode = orthIt.S;

					int coord = endCoord - direction * (slots - j);

					AddPortConstraints(orthNode, refInfo, coord, sideLength - coord);

					orthIt.G();

					edgeOffsets.A(orthNode, direction * shift);
					// The reverse edge gets the same offset, so both directions of an edge are
					// shifted alike in ApplyLayout.
					edgeOffsets.A(blockGraph.TT(orthNode), direction * shift);

					shift += increment;
				}
			}
		}

		/// <summary>
		/// Places the edge's port between the two corners of the side it leaves. On bxv and X
		/// sides, it sits between a top corner and a bottom corner along G. On w and G sides, it
		/// sits between a left corner and a right corner along X. startCoord is the distance from
		/// the first corner, and endCoord the distance on to the second.
		/// </summary>
		private void AddPortConstraints(Yh edge, NodeRef refInfo, int startCoord, int endCoord) {
			Yix startBend = null;
			Yix endBend = null;
			RL coords = (RL) edgeSourceNodes.j(edge);
			Yia side = blockGraph.yu(edge);
			if (side.Wx(Yia.bxv)) {
				startBend = new Yix(refInfo.TopLeft(), coords, startCoord, 1, Yia.G);
				endBend = new Yix(coords, refInfo.BottomLeft(), endCoord, 1, Yia.G);
			}
			if (side.Wx(Yia.X)) {
				startBend = new Yix(refInfo.TopRight(), coords, startCoord, 1, Yia.G);
				endBend = new Yix(coords, refInfo.BottomRight(), endCoord, 1, Yia.G);
			}
			if (side.Wx(Yia.w)) {
				startBend = new Yix(refInfo.TopLeft(), coords, startCoord, 1, Yia.X);
				endBend = new Yix(coords, refInfo.TopRight(), endCoord, 1, Yia.X);
			}
			if (side.Wx(Yia.G)) {
				startBend = new Yix(refInfo.BottomLeft(), coords, startCoord, 1, Yia.X);
				endBend = new Yix(coords, refInfo.BottomRight(), endCoord, 1, Yia.X);
			}
			representation.a(startBend);
			representation.a(endBend);
		}

		/// <summary>
		/// Walks the node's edges cyclically from Tv and keeps only those on this side. The first
		/// sideDistribution[2] become leading edges. The next one becomes the middle edge when
		/// sideDistribution[1] is 1, and the rest become trailing edges. For bxv and G sides, both
		/// lists are reversed and swapped.
		/// </summary>
		protected Yh FindMiddleEdge(RL node, Yia side, RU paths, RU paths_, int[] sideDistribution) {
			paths.Clear();
			paths_.Clear();
			Yh middleEdge = null;
			Rq nodesOnPath = node.H(Tv(node));
			int found = 0;
			int sideTotal = sideDistribution[0] + sideDistribution[1] + sideDistribution[2];
			if (sideTotal == 0) {
				return null;
			}
			RU leading = new RU();
			RU trailing = new RU();
			while (found < sideTotal) {
				Yh orgPathNode = nodesOnPath.S;
				if (blockGraph.yu(orgPathNode).Wx(side)) {
					if (found < sideDistribution[2]) {
						leading.Add(orgPathNode);
					} else if (found == sideDistribution[2] && sideDistribution[1] == 1) {
						middleEdge = orgPathNode;
					} else {
						trailing.Add(orgPathNode);
					}
					found++;
				}
				nodesOnPath.yU();
			}
			if (side.Wx(Yia.bxv) || side.Wx(Yia.G)) {
				leading.O();
				trailing.O();
				paths.x((Yk) trailing.A());
				paths_.x((Yk) leading.A());
			} else {
				paths.x((Yk) leading.A());
				paths_.x((Yk) trailing.A());
			}
			// Without an explicit middle edge, one edge is removed from the longer list to serve
			// as the middle. On a tie, it comes from paths_.
			if (middleEdge == null) {
				if (paths.C > paths_.C) {
					middleEdge = paths.p();
					paths.tt(paths.V);
				} else {
					middleEdge = paths_.t();
					paths_.tt(paths_.U);
				}
			}
			return middleEdge;
		}
		#endregion

		#region Applying the layout

		/// <summary>
		/// Transfers the grid coordinates of the new graph to the layout of the original graph.
		/// </summary>
		public void ApplyLayout(Rb gridPositions, RW layout) {
			Rf.K(this, jO.G<object, object>("Grid: ", gridDistance, 'μ', 957));
			double cellWidth = gridDistance;
			double cellHeight = gridDistance;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			for (RR nodeIt = newGraph.fu(); nodeIt.h; nodeIt.G()) {
				RL node = nodeIt.d;
				Yb position = (Yb) gridPositions.j(node);
				minX = Yjd.t(minX, RO.HC(position.D), 254, 'ò');
				maxX = YCa.U(maxX, RO.HC(position.D), '˸', 729);
				minY = Yjd.t(minY, RO.HC(position.i), 7, '\u000B');
				maxY = YCa.U(maxY, RO.HC(position.i), '̛', 826);
			}
			width = maxX - minX;
			height = maxY - minY;
			totalEdgeLength = 0;
			// Only X and G direction edges are summed. Each pair is then counted once, through its
			// forward member.
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				Yb start = (Yb) gridPositions.j(edgeSourceNodes.j(edge));
				Yb end = (Yb) gridPositions.j(edgeTargetNodes.j(edge));
				if (blockGraph.yu(edge).Wx(Yia.X)) {
					totalEdgeLength = (int) (totalEdgeLength + (end.D - start.D));
				}
				if (blockGraph.yu(edge).Wx(Yia.G)) {
					totalEdgeLength = (int) (totalEdgeLength + (end.i - start.i));
				}
			}

			if (debug) {
				Rb labels = newGraph.fY();
				for (RR nodeIt = newGraph.fu(); nodeIt.h; nodeIt.G()) {
					RL node = nodeIt.d;
					Yb position = (Yb) gridPositions.j(node);
					Yb scaled = new Yb(position.D * cellWidth, position.i * cellHeight);
					fE nodeLayout = new fE();
					nodeLayout.v(20d, 20d);
					nodeLayout.B(scaled.D, scaled.i);
					debugLayout.c(node, nodeLayout);
					labels.j(node, jO.G<object, object>(string.Empty, node.U, '\u0007', 6));
				}
				newGraph.kv(labels);
			}

			Rf.l(this, 3, "Merging nodes:");
			for (RR nodeIt = graph.fu(); nodeIt.h; nodeIt.G()) {
				RL node = nodeIt.d;
				NodeRef refInfo = (NodeRef) nodeRefs.j(node);
				Yb topLeft = (Yb) gridPositions.j(refInfo.TopLeft());
				Yb bottomRight = (Yb) gridPositions.j(refInfo.BottomRight());
				// For example, topLeft (2,3), bottomRight (5,4) and gridDistance 10 give 30 by 10.
				// With resizing, the size becomes 35 by 15 and the node sits at 20+(30-35)/2 =
				// 17.5 and 30+(10-15)/2 = 27.5.
				double nodeWidth = (bottomRight.D - topLeft.D) * cellWidth;
				double nodeHeight = (bottomRight.i - topLeft.i) * cellHeight;
				if (!blockGraph.TO(node)) {
					layout.P(node, 0d, 0d);
				}
				if (this.resizeNodes) {
					layout.S(node, new Yp(nodeWidth + cellWidth / 2d, nodeHeight + cellHeight / 2d));
				}
				Yp size = layout.lh(node);
				double currentWidth = size.U;
				double currentHeight = size.T;
				double x = topLeft.D * cellWidth + (nodeWidth - currentWidth) / 2d;
				double y = topLeft.i * cellHeight + (nodeHeight - currentHeight) / 2d;
				layout.U(node, new Yb(x, y));
			}

			if (contractEdges) {
				ContractZeroLengthEdges(layout);
			}

			// Each end point is the grid position times the cell size plus the edge offset, scaled
			// by gridDistance/bg. For example, offset 1, gridDistance 10 and bg 2 shift it by 5,
			// along x when side.g() holds and along y otherwise.
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				RL source = edge.R;
				RL target = edge.e;
				double shiftX = 0d;
				double shiftY = 0d;
				if (blockGraph.yu(edge).g()) {
					shiftX = edgeOffsets.A(edge) * gridDistance / nodeModel.bg();
				} else {
					shiftY = edgeOffsets.A(edge) * gridDistance / nodeModel.bg();
				}
				Yb sourceGrid = (Yb) gridPositions.j(edgeSourceNodes.j(edge));
				Yb sourcePoint = new Yb(sourceGrid.D * cellWidth + shiftX, sourceGrid.i * cellHeight + shiftY);
				Yb targetGrid = (Yb) gridPositions.j(edgeTargetNodes.j(edge));
				Yb targetPoint = new Yb(targetGrid.D * cellWidth + shiftX, targetGrid.i * cellHeight + shiftY);
				// Without resizing, the coordinate across the side is snapped to the node border,
				// using the layout position plus width or height.
				if (!this.resizeNodes) {
					if (blockGraph.yu(edge).Wx(Yia.bxv)) {
						sourcePoint = new Yb(layout.u(source), sourcePoint.i);
						targetPoint = new Yb(layout.u(target) + layout.ll(target), targetPoint.i);
					}
					if (blockGraph.yu(edge).Wx(Yia.X)) {
						sourcePoint = new Yb(layout.u(source) + layout.ll(source), sourcePoint.i);
						targetPoint = new Yb(layout.u(target), targetPoint.i);
					}
					if (blockGraph.yu(edge).Wx(Yia.w)) {
						sourcePoint = new Yb(sourcePoint.D, layout.e(source));
						targetPoint = new Yb(targetPoint.D, layout.e(target) + layout.lT(target));
					}
					if (blockGraph.yu(edge).Wx(Yia.G)) {
						sourcePoint = new Yb(sourcePoint.D, layout.e(source) + layout.lT(source));
						targetPoint = new Yb(targetPoint.D, layout.e(target));
					}
				}
				// For nodes passing TO, the points go onto the edge. For other nodes, the node
				// itself is moved to the point through F.
				if (blockGraph.TO(source)) {
					layout.l(edge, sourcePoint);
				} else {
					layout.F(source, sourcePoint);
				}
				if (blockGraph.TO(target)) {
					layout.w(edge, targetPoint);
				} else {
					layout.F(target, targetPoint);
				}
			}

			graph.kv(nodeRefs);
			graph.kX(edgeOffsets);
			graph.kX(edgeSourceNodes);
			graph.kX(edgeTargetNodes);
			nodeModel.PW();
		}

		/// <summary>
		/// Candidates are edges that fail fD, pass Wv at both ends and have endpoints at the same
		/// layout position. A candidate is merged only when exactly one neighbouring edge's outer
		/// end passes WI. The merged edge and its reverse then take that neighbour's offset, Ta
		/// value and grid end nodes. Finally, the offset is propagated along chains through nodes
		/// that pass Wa, in both directions.
		/// </summary>
		private void ContractZeroLengthEdges(RW layout) {
			RU candidates = new RU();
			YOq mapping = (YOq) (object) blockGraph.o();
			for (Rq edges = graph.fp(); edges.h; edges.G()) {
				Yh edge = edges.S;
				if (!mapping.fD(edge) && HasZeroLength(edge, layout) && mapping.Wv(edge.R) && mapping.Wv(edge.e)) {
					candidates.Add(edge);
				}
			}

			for (Rq candidateIt = candidates.A(); candidateIt.h; candidateIt.G()) {
				Yh candidate = candidateIt.S;
				Rq cursor = candidate.R.yK();
				// A candidate with no neighbouring edge on either end is skipped.
				if (cursor.S == null) {
					continue;
				}
				if (mapping.fD(cursor.S)) {
					cursor.yU();
				}
				Yh first = cursor.S;
				Yh firstReverse = mapping.u(first);
				cursor = candidate.e.yI();
				if (cursor.S == null) {
					continue;
				}
				if (mapping.fD(cursor.S)) {
					cursor.yU();
				}
				Yh second = cursor.S;
				Yh secondReverse = mapping.u(second);

				bool firstFixed = mapping.WI(first.R);
				bool secondFixed = mapping.WI(second.e);
				if (firstFixed == secondFixed) {
					continue;
				}
				if (!firstFixed) {
					first = second;
					firstReverse = secondReverse;
				}

				mapping.jx(candidate.R);
				Yh merged = mapping.jx(candidate.e);
				mapping.Wn(merged);
				Yh mergedReverse = mapping.u(merged);
				edgeOffsets.A(merged, edgeOffsets.A(first));
				edgeOffsets.A(mergedReverse, edgeOffsets.A(first));
				blockGraph.Ra(merged, blockGraph.Ta(first));
				blockGraph.Ra(mergedReverse, blockGraph.Ta(firstReverse));
				edgeSourceNodes.j(merged, edgeSourceNodes.j(first));
				edgeTargetNodes.j(merged, edgeTargetNodes.j(first));
				edgeTargetNodes.j(mergedReverse, edgeSourceNodes.j(first));
				edgeSourceNodes.j(mergedReverse, edgeTargetNodes.j(first));

				Yh current = merged;
				while (mapping.Wa(current.R)) {
					Yh mappedEdge = mapping.jx(current);
					Rq around = current.R.H(current);
					Yh next;
					do {
						around.yU();
						next = around.S;
					} while (mapping.jx(mapping.u(next)) != mappedEdge);
					Yh nextReverse = mapping.u(next);
					edgeOffsets.A(nextReverse, edgeOffsets.A(first));
					edgeOffsets.A(next, edgeOffsets.A(first));
					current = nextReverse;
				}

				current = merged;
				while (mapping.Wa(current.e)) {
					Yh mappedEdge = mapping.jx(current);
					Rq around = current.e.H(current);
					Yh next;
					do {
						around.yU();
						next = around.S;
					} while (mapping.jx(next) != mappedEdge);
					Yh nextReverse = mapping.u(next);
					edgeOffsets.A(next, edgeOffsets.A(first));
					edgeOffsets.A(nextReverse, edgeOffsets.A(first));
					current = next;
				}
			}
		}

		/// <summary>
		/// Uses exact equality of the layout coordinates of both endpoints.
		/// </summary>
		private bool HasZeroLength(Yh edge, RW layout) {
			return layout.u(edge.R) == layout.u(edge.e) && layout.e(edge.R) == layout.e(edge.e);
		}
		#endregion
	}
}
