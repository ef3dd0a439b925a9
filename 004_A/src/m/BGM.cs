/*
 * Builds a grid network from a four-sided graph representation and then turns solved grid
 * coordinates back into node boxes and edge end points. The constructor picks a node model by type
 * code. C() then gives each node either four corner grid nodes or one shared grid node. It gives
 * each edge end a port node and links corners and ports around every node with paired side edges,
 * plus one network edge per graph edge. After that it builds faces and angles and adds size and
 * port-order constraints. p() reads the maps that only C() fills (nodeCorners, sourceNodes,
 * targetNodes, edgeShifts), so C() must run first. p() ends by passing those maps to graph.
 */
namespace M {
	internal sealed partial class BGM {
		/// <summary>
		/// Static, so a(bool) changes it for every instance; C() passes it as the last value of
		/// each side edge.
		/// </summary>
		private static int edgeFlag;
		/// <summary>
		/// Static switch; when true, C() creates debugGraph and p() fills it with a 20 by 20 box
		/// and a label for each grid node.
		/// </summary>
		private static bool debugEnabled;
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		protected BGK representation;
		protected BKI nodeModel;
		protected zaldaNia.jalsaTro.Algorithms.Graph gridGraph;
		protected pj debugGraph;
		/// <summary>
		/// Read from the node model in the constructor. When true, p() sizes nodes from their
		/// corner span; when false, edge ends are moved to values read from the layout instead.
		/// </summary>
		protected bool modelDefinesSize = true;
		protected BGd network;
		protected int gridDistance;
		private bool mergeEdges;
		/// <summary>
		/// Maps each graph node to an ICorners: four grid nodes for nodes the model's Do() accepts,
		/// a SingleCorner otherwise.
		/// </summary>
		protected rS nodeCorners;
		/// <summary>
		/// Maps each graph edge to the grid node at its source end; targetNodes holds the source
		/// port of the reverse edge.
		/// </summary>
		protected ra sourceNodes;
		protected ra targetNodes;
		/// <summary>
		/// Per edge offset along its side, filled with 0 in C() and read in p().
		/// </summary>
		protected ra edgeShifts;
		/// <summary>
		/// Stays -1 until p() has run, as does gridHeight.
		/// </summary>
		protected int gridWidth = -1;
		protected int gridHeight = -1;
		protected int edgeLength;
		/// <summary>
		/// gridDistance is stored before CreateNodeModel because three of the model types take it.
		/// A distance below 1 or an unknown type code throws ArgumentException.
		/// </summary>
		public BGM(BGK c, short d, int e) {
			graph = c.p();
			representation = c;
			gridDistance = e;
			if (gridDistance < 1) {
				throw new System.ArgumentException("Invalid grid distance !");
			}
			nodeModel = CreateNodeModel(d);
			if (nodeModel == null) {
				throw new System.ArgumentException("Invalid node model !");
			}
			modelDefinesSize = nodeModel.a9();
		}

		/// <summary>
		/// Codes 0 to 4 map to one model each; any other code gives null, which the constructor
		/// rejects.
		/// </summary>
		protected BKI CreateNodeModel(short type) {
			switch (type) {
				case 4:
					return new BKL();
				case 2:
					return new BKt(gridDistance);
				case 0:
					return new BKp(gridDistance);
				case 3:
					return new BKv();
				case 1:
					return new BKU(gridDistance);
				default:
					break;
			}
			return null;
		}

		public static void a(bool c) {
			if (c) {
				edgeFlag = 1;
				debugEnabled = true;
			}
			else {
				edgeFlag = 0;
				debugEnabled = false;
			}
		}

		public bool i() {
			return mergeEdges;
		}

		public void b(bool c) {
			mergeEdges = c;
		}

		public BGd g() {
			return network;
		}

		public BM h() {
			return M;
		}

		public void C() {
			nodeModel.a8(representation);
			rS nodeSideEdges = graph.Mr();
			BGx outerFace = representation.y();
			Bz outerEdge = outerFace.x().x;
			// Same cost on every side edge created below.
			double sideCost = 30d;
			ra networkEdges = graph.MN();
			gridGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			if (debugEnabled) {
				debugGraph = new pj();
			}
			network = new BGd(gridGraph);
			// Corner nodes must exist before port nodes, because CreatePortNode reuses a node's
			// TopLeft corner for nodes the model does not size.
			nodeCorners = graph.Mr();
			CreateCornerNodes();
			sourceNodes = graph.MN();
			targetNodes = graph.MN();
			CreatePortNodes();
			CopyConstraints(representation, network);
			// Indexed by edge.x; a true entry marks the matching network edge through kH.
			bool[] fixedEdges = representation.AT();
			rM.x((object) this, 3, (object) "-----> Create edges for nodes:");
			rG nodes = graph.Mg();
			// For each node, its edges are walked in cyclic order from kn(node), side 0 to 3. Each
			// edge on the current side gets a side edge from the last point to its port and a
			// network edge to the opposite port. After a side, the last point is joined to the
			// next corner, and side 3 closes back to corners[0].
			while (nodes.I) {
				rB edgeCursor = null;
				rF node = nodes.a;
				rF[] corners = new rF[4];
				BGM.ICorners box = (BGM.ICorners) nodeCorners.I(node);
				corners[0] = box.TopLeft();
				corners[1] = box.TopRight();
				corners[2] = box.BottomRight();
				corners[3] = box.BottomLeft();
				Bz firstEdge = kn(node);
				if (firstEdge != null) {
					edgeCursor = node.U(firstEdge);
				}
				Bz edge = firstEdge;
				for (int side = 0; side < 4; side++) {
					// A node with no edges skips the inner loop, so each side just links corner to
					// corner and edgeCursor stays unused.
					bool more = firstEdge != null;
					rF last = corners[side];
					int flag = edgeFlag;
					while (more) {
						// The walk for a side stops at the first edge of another side. Since edge
						// keeps its value across sides, the next side resumes there, so edges must
						// appear grouped by side in the cyclic order.
						if (representation.N(edge) != side) {
							more = false;
							continue;
						}
						rF source = (rF) sourceNodes.I(edge);
						rF target = (rF) targetNodes.I(edge);
						Bz sideEdge = CreateSideEdges(node, last, source, side, sideCost, flag);
						// The recorded side edge is later used to find the face that lies inside
						// the node's box.
						nodeSideEdges.E(node, sideEdge);
						last = (rF) sourceNodes.I(edge);
						Bz networkEdge = gridGraph.W(source, target);
						if (fixedEdges[edge.x]) {
							network.kH(networkEdge);
						}
						// The following oI overloads copy per-edge values from the representation
						// onto the network edge.
						network.oI(networkEdge, representation.kD(edge));
						network.oI(networkEdge, 1d);
						if (representation.kt(edge)) {
							network.oI(networkEdge, pC.Wuf.b(representation.kA(edge), 1, 223, '\u009E'));
						}
						else {
							network.oI(networkEdge, 1);
						}
						network.Q(networkEdge, representation.R(edge));
						network.V(networkEdge, representation.aq(edge));
						networkEdges.E(edge, networkEdge);
						// Advancing the cyclic cursor and stopping on returning to firstEdge makes
						// each edge of the node handled at most once.
						edgeCursor.gP();
						edge = edgeCursor.x;
						if (edge == firstEdge) {
							more = false;
						}
					}
					if (side == 3) {
						Bz closingEdge = CreateSideEdges(node, last, corners[0], 3, sideCost, edgeFlag);
						// Only a node with no edges gets its closing side edge recorded, since no
						// port side edge exists for it.
						if (firstEdge == null) {
							nodeSideEdges.E(node, closingEdge);
						}
					}
					else {
						CreateSideEdges(node, last, corners[side + 1], side, sideCost, edgeFlag);
					}
				}
				nodes.X();
			}
			rB edges = graph.Me();
			while (edges.I) {
				Bz current = edges.x;
				// Only one of an edge and its reverse has m.a below R.a, so each pair of network
				// edges is linked once.
				if (current.m.a < current.R.a) {
					Bz reverse = representation.kJ(current);
					network.oI((Bz) networkEdges.I(current), (Bz) networkEdges.I(reverse));
				}
				edges.X();
			}
			rM.x((object) this, 3, (object) "Create Faces:");
			// Faces must exist before AssignFaceAngles walks them and before the outer face is
			// chosen from the outer edge's network edge.
			network.U();
			AssignFaceAngles();
			Bz outerNetworkEdge = (Bz) networkEdges.I(outerEdge);
			network.a(network.L(outerNetworkEdge));
			M = new BM();
			// Collects the face inside each sized node's box via the side edge recorded for that
			// node.
			rG faceNodes = graph.Mg();
			while (faceNodes.I) {
				rF faceNode = faceNodes.a;
				if (nodeModel.Do(faceNode)) {
					Bz sideEdge = (Bz) nodeSideEdges.I(faceNode);
					BGx face = network.L(sideEdge);
					M.Add(face);
				}
				faceNodes.X();
			}
			AddNodeSizeConstraints();
			// Grid edges whose both ends pass network.kk and which fail network.kt get the value
			// 0.
			rB gridEdges = gridGraph.Me();
			while (gridEdges.I) {
				Bz gridEdge = gridEdges.x;
				if (network.kk(gridEdge.R) && network.kk(gridEdge.m) && !network.kt(gridEdge)) {
					network.oI(gridEdge, 0);
				}
				gridEdges.X();
			}
			rM.x((object) this, 3, (object) "-----> Center Edges:");
			// Every edge starts with shift 0, so later readers find a value even when no
			// distribution happens.
			edgeShifts = graph.MN();
			rB shiftEdges = graph.Me();
			while (shiftEdges.I) {
				edgeShifts.A(shiftEdges.x, 0d);
				shiftEdges.X();
			}
			PlaceEdges();
			// The two local maps are handed to graph once the network is complete.
			graph.NV(networkEdges);
			graph.NC(nodeSideEdges);
		}

		/// <summary>
		/// Re-expresses each constraint of the source representation on grid corner nodes and adds
		/// it to the target.
		/// </summary>
		private void CopyConstraints(BGK source, BGK target) {
			Bt cursor = source.i();
			while (cursor.I) {
				BGL constraint = (BGL) cursor.t;
				target.a(TranslateConstraint(constraint));
				cursor.X();
			}
		}

		/// <summary>
		/// Chooses the corners by direction. For X it uses source bottom-left to target top-left,
		/// for D top-left to bottom-left, for B top-right to top-left, and for any other direction
		/// top-left to top-right. The values d(), a() and the direction are kept. For a
		/// SingleCorner node all four corners are the same grid node.
		/// </summary>
		private BGL TranslateConstraint(BGL constraint) {
			rF sourceNode = constraint.e();
			rF targetNode = constraint.b();
			BGL result;
			BGM.ICorners source = (BGM.ICorners) nodeCorners.I(sourceNode);
			BGM.ICorners target = (BGM.ICorners) nodeCorners.I(targetNode);
			BGU direction = constraint.c();
			if (direction == BGU.X) {
				result = new BGL(source.BottomLeft(), target.TopLeft(), constraint.d(), constraint.a(), direction);
			}
			else if (direction == BGU.D) {
				result = new BGL(source.TopLeft(), target.BottomLeft(), constraint.d(), constraint.a(), direction);
			}
			else if (direction == BGU.B) {
				result = new BGL(source.TopRight(), target.TopLeft(), constraint.d(), constraint.a(), direction);
			}
			else {
				result = new BGL(source.TopLeft(), target.TopRight(), constraint.d(), constraint.a(), direction);
			}
			return result;
		}

		protected void PlaceEdges() {
			// When the model's JM() holds, ll() handles edges; otherwise only the order of ports
			// along each side is constrained.
			if (nodeModel.JM()) {
				ll();
				return;
			}
			AddPortConstraints();
		}

		private void CreateCornerNodes() {
			rG nodes = graph.Mg();
			while (nodes.I) {
				rF node = nodes.a;
				if (nodeModel.Do(node)) {
					BGM.CornerNodes corners = new BGM.CornerNodes();
					// Each of the four corners is a new grid node marked with kH.
					rF topLeft = gridGraph.d();
					network.kH(topLeft);
					corners.SetTopLeft(topLeft);
					rF topRight = gridGraph.d();
					network.kH(topRight);
					corners.SetTopRight(topRight);
					rF bottomRight = gridGraph.d();
					network.kH(bottomRight);
					corners.SetBottomRight(bottomRight);
					rF bottomLeft = gridGraph.d();
					network.kH(bottomLeft);
					corners.SetBottomLeft(bottomLeft);
					nodeCorners.E(node, corners);
				}
				else {
					// A node the model does not size gets one grid node, flagged according to kX,
					// kk and kB of the representation.
					rF point = gridGraph.d();
					if (representation.kX(node)) {
						network.kP(point);
					}
					if (representation.kk(node)) {
						network.kJ(point);
					}
					if (representation.kB(node)) {
						network.kP(point);
					}
					nodeCorners.E(node, new BGM.SingleCorner(point));
				}
				nodes.X();
			}
		}

		/// <summary>
		/// Adds a grid edge from one point to another and a reverse edge. Both get the side's
		/// directions (c() forward, h() backward), the cost and the flag, and are linked to each
		/// other. The reverse edge is returned, and it is what C() records. When 'to' already has
		/// edges, the reverse is inserted through R relative to the edge after its first one;
		/// otherwise it is simply added with W.
		/// </summary>
		private Bz CreateSideEdges(rF node, rF from, rF to, int side, double cost, int flag) {
			if (Ua.U<object, object>(from, to, 937, 925)) {
				return null;
			}
			BGU forward = BGU.G(side).c();
			BGU backward = BGU.G(side).h();
			Bz edge = gridGraph.W(from, to);
			network.oI(edge, Bay.f<object>(forward, 746, 680));
			network.oI(edge, cost);
			network.oI(edge, flag);
			Bz reverse;
			rB cursor = to.m();
			if (cursor.I) {
				cursor.X();
				Bz next = cursor.x;
				reverse = gridGraph.R(to, next, from, (Bz) null, rn.g, rn.f);
			}
			else {
				reverse = gridGraph.W(to, from);
			}
			network.oI(reverse, Bay.f<object>(backward, 78, 12));
			network.oI(reverse, cost);
			network.oI(reverse, flag);
			network.oI(edge, reverse);
			return reverse;
		}

		private void CreatePortNodes() {
			rG nodes = graph.Mg();
			while (nodes.I) {
				rF node = nodes.a;
				// counts[side] tells how many of the node's edges lie on each side; one port is
				// created per edge, following XM from kn(node).
				int[] counts = representation.kt(node);
				Bz edge = kn(node);
				for (int side = 0; side < 4; side++) {
					for (int i = 0; i < counts[side]; i++) {
						rF port = CreatePortNode(edge);
						sourceNodes.E(edge, port);
						edge = representation.o().XM(edge);
					}
				}
				nodes.X();
			}
			// The target port of an edge is the source port of its reverse, e.g. for e with
			// reverse r, targetNodes[e] = sourceNodes[r] and targetNodes[r] = sourceNodes[e].
			rB edges = graph.Me();
			while (edges.I) {
				Bz edge = edges.x;
				Bz reverse = representation.kJ(edge);
				targetNodes.E(edge, sourceNodes.I(reverse));
				targetNodes.E(reverse, sourceNodes.I(edge));
				edges.X();
			}
		}

		/// <summary>
		/// A sized source node gets a fresh grid node, marked with kE, per port. Other nodes reuse
		/// their single point, so all their ports share one grid node.
		/// </summary>
		private rF CreatePortNode(Bz edge) {
			rF port;
			if (nodeModel.Do(edge.R)) {
				port = gridGraph.d();
				network.kE(port);
				return port;
			}
			BGM.ICorners corners = (BGM.ICorners) nodeCorners.I(edge.R);
			port = corners.TopLeft();
			return port;
		}

		/// <summary>
		/// For every sized node, adds a B and an X constraint between top-left and bottom-right
		/// with the model's DB and Dq values. The kind is 0 when DJ holds and 1 otherwise.
		/// </summary>
		private void AddNodeSizeConstraints() {
			rG nodes = graph.Mg();
			while (nodes.I) {
				rF node = nodes.a;
				if (!nodeModel.Do(node)) {
					nodes.X();
					continue;
				}
				BGM.ICorners corners = (BGM.ICorners) nodeCorners.I(node);
				rF topLeft = corners.TopLeft();
				rF bottomRight = corners.BottomRight();
				int kind;
				if (nodeModel.DJ(node)) {
					kind = 0;
				}
				else {
					kind = 1;
				}
				BGL widthConstraint = new BGL(topLeft, bottomRight, nodeModel.DB(node), kind, BGU.B);
				network.a(widthConstraint);
				BGL heightConstraint = new BGL(topLeft, bottomRight, nodeModel.Dq(node), kind, BGU.X);
				network.a(heightConstraint);
				nodes.X();
			}
		}

		/// <summary>
		/// For each edge of a face, stores BGU.G of its N value minus the Y of the previous edge's
		/// d() direction. The walk starts with the cursor on the second edge and ends on returning
		/// to it, so the first edge is handled last.
		/// </summary>
		private void AssignFaceAngles() {
			BGH faces = network.T();
			while (faces.I) {
				BGx face = faces.hd();
				rB cursor = face.x();
				Bz previous = cursor.x;
				cursor.X();
				Bz start = cursor.x;
				do {
					Bz current = cursor.x;
					BGU direction = network.C(previous).d();
					int previousAngle = direction.Y();
					int currentAngle = network.N(current);
					network.oc(current, BGU.G(currentAngle - previousAngle).Y());
					previous = current;
					cursor.gP();
				} while (cursor.x != start);
				faces.X();
			}
		}

		/// <summary>
		/// On each side with ports, orders the edges as before, middle, after, and chains a
		/// constraint of distance 1 between each consecutive pair of ports. The relation character
		/// depends on direction.g().
		/// </summary>
		private void AddPortConstraints() {
			rM.x((object) this, 1, (object) "Do not center edges !");
			rG nodes = graph.Mg();
			while (nodes.I) {
				rF node = nodes.a;
				if (nodeModel.Do(node)) {
					int[][] portCounts = representation.kD(node);
					for (int side = 0; side < 4; side++) {
						BGU direction = BGU.G(side);
						int[] counts = portCounts[side];
						int total = counts[0] + counts[1] + counts[2];
						if (total == 0) {
							continue;
						}
						rK before = new rK();
						rK after = new rK();
						Bz middle = SplitSideEdges(node, direction, before, after, counts);
						rK ordered = new rK();
						ordered.s((Bt) before.m());
						ordered.Add(middle);
						ordered.s((Bt) after.m());
						char relation;
						if (direction.g()) {
							relation = '>';
						}
						else {
							relation = '_';
						}
						Bz current = null;
						rB cursor = ordered.m();
						while (cursor.I) {
							Bz previous = current;
							current = cursor.x;
							if (previous != null) {
								rF previousPort = (rF) sourceNodes.I(previous);
								rF currentPort = (rF) sourceNodes.I(current);
								BGL constraint = new BGL(previousPort, currentPort, 1, 1, BGU.S(relation));
								network.a(constraint);
							}
							cursor.X();
						}
					}
				}
				nodes.X();
			}
		}

		/// <summary>
		/// Gives each edge on a side a corner-distance constraint and a shift. With no segments,
		/// all edges share one group and the step is (sideLength*spacing - used)/(2*count). For
		/// example, sideLength 4, spacing 10, used 20 and two edges give step 5, so the first shift
		/// is -10 and the second -5. With segments, the first surplus groups shrink by one and the
		/// step is spacing/perSegment.
		/// </summary>
		private void DistributePorts(rK edges, BGM.ICorners corners, int sideLength, int segments, int spacing, int used, int start, bool forward) {
			int count = edges.l;
			if (count == 0) {
				return;
			}
			int sign;
			if (forward) {
				sign = 1;
			}
			else {
				sign = -1;
			}
			int[] sizes = new int[segments + 1];
			double step = 1d;
			if (segments > 0) {
				int perSegment = re.JF(CU.JH.F((double) count / (double) segments, 851, 781));
				int surplus = perSegment * segments - count;
				sizes[0] = re.JF(CU.JH.F(perSegment * 0.5, 767, 673));
				sizes[segments] = re.JF(BBr.b(perSegment * 0.5, 629, '\u0227'));
				for (int i = 1; i < segments; i++) {
					sizes[i] = perSegment;
				}
				for (int i = 0; i < surplus; i++) {
					sizes[i]--;
				}
				step = (double) spacing / (double) perSegment;
			}
			else {
				sizes[0] = count;
				if (sideLength == 0) {
					step = 0d;
				}
				else {
					step = (sideLength * spacing - used) / (count * 2d);
				}
			}
			rB cursor = edges.m();
			int basePosition = start + segments;
			for (int segment = 0; segment < sizes.Length; segment++) {
				double shift = 0d;
				if (segment > 0) {
					shift = -re.JF(CU.JH.F((sizes[segment] - 1) / 2d, 603, 517)) * step;
				}
				if (segment == sizes.Length - 1) {
					shift = -sizes[segment] * step;
				}
				for (int i = 0; i < sizes[segment]; i++) {
					Bz edge = cursor.x;
					// Forward gives start + segment; backward gives start + 2*segments - segment.
					int position = basePosition - sign * (segments - segment);
					AddPortConstraint(edge, corners, position, sideLength - position);
					cursor.X();
					edgeShifts.A(edge, sign * shift);
					// An edge and its reverse always receive the same shift.
					edgeShifts.A(representation.kJ(edge), sign * shift);
					shift += step;
				}
			}
		}

		/// <summary>
		/// Adds two constraints along the side the edge leaves from: corner to port at distance
		/// before, and port to the far corner at distance after. Left and right sides use X, top
		/// and bottom use B.
		/// </summary>
		private void AddPortConstraint(Bz edge, BGM.ICorners corners, int before, int after) {
			BGL first = null;
			BGL second = null;
			rF port = (rF) sourceNodes.I(edge);
			BGU direction = representation.C(edge);
			if (direction.kl(BGU.cci)) {
				first = new BGL(corners.TopLeft(), port, before, 1, BGU.X);
				second = new BGL(port, corners.BottomLeft(), after, 1, BGU.X);
			}
			if (direction.kl(BGU.B)) {
				first = new BGL(corners.TopRight(), port, before, 1, BGU.X);
				second = new BGL(port, corners.BottomRight(), after, 1, BGU.X);
			}
			if (direction.kl(BGU.D)) {
				first = new BGL(corners.TopLeft(), port, before, 1, BGU.B);
				second = new BGL(port, corners.TopRight(), after, 1, BGU.B);
			}
			if (direction.kl(BGU.X)) {
				first = new BGL(corners.BottomLeft(), port, before, 1, BGU.B);
				second = new BGL(port, corners.BottomRight(), after, 1, BGU.B);
			}
			network.a(first);
			network.a(second);
		}

		/// <summary>
		/// Walks the node's edges cyclically from kn(node), counting only edges in the given
		/// direction. The first counts[2] go to first, the next becomes middle when counts[1] is 1,
		/// and the rest go to last. The walk ends only after total matching edges are seen. For cci
		/// and X both lists are reversed and swapped.
		/// </summary>
		protected Bz SplitSideEdges(rF node, BGU direction, rK before, rK after, int[] counts) {
			before.Clear();
			after.Clear();
			Bz middle = null;
			rB cursor = node.U(kn(node));
			int index = 0;
			int total = counts[0] + counts[1] + counts[2];
			if (total == 0) {
				return null;
			}
			rK first = new rK();
			rK last = new rK();
			while (index < total) {
				Bz edge = cursor.x;
				if (representation.C(edge).kl(direction)) {
					if (index < counts[2]) {
						first.Add(edge);
					}
					else if (index == counts[2] && counts[1] == 1) {
						middle = edge;
					}
					else {
						last.Add(edge);
					}
					index++;
				}
				cursor.gP();
			}
			if (direction.kl(BGU.cci) || direction.kl(BGU.X)) {
				first.P();
				last.P();
				before.s((Bt) last.m());
				after.s((Bt) first.m());
			}
			else {
				before.s((Bt) first.m());
				after.s((Bt) last.m());
			}
			// Without a middle, one edge is taken from the longer list, from after on a tie. For
			// example, counts {1,0,2} put two edges in first and one in last; for a B side, before
			// holds two, so the middle comes from before.
			if (middle == null) {
				if (before.l > after.l) {
					middle = before.i();
					before.j(before.t);
				}
				else {
					middle = after.S();
					after.j(((BM) after).I);
				}
			}
			return middle;
		}

		/// <summary>
		/// c holds each grid node's solved point; d is the layout that receives node sizes,
		/// positions and edge end points. Grid units are scaled by gridDistance in both axes.
		/// </summary>
		public void p(rS c, rH d) {
			rM.m((object) this, (object) zx.R<object, object>("Grid: ", (object) gridDistance, '\u00B4', '\u00C5'));
			double scaleX = gridDistance;
			double scaleY = gridDistance;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			rG gridNodes = gridGraph.Mg();
			while (gridNodes.I) {
				rF gridNode = gridNodes.a;
				BS point = (BS) c.I(gridNode);
				minX = Hy.I(minX, re.JF(point.c), 1007, 953);
				maxX = pC.Wuf.b(maxX, re.JF(point.c), 152, '\u00D9');
				minY = Hy.I(minY, re.JF(point.D), 123, 45);
				maxY = pC.Wuf.b(maxY, re.JF(point.D), 121, '8');
				gridNodes.X();
			}
			// The span between the two running values gathered over all grid nodes' rounded
			// coordinates; edgeLength sums source-to-target differences of B edges in c and X
			// edges in D.
			gridWidth = maxX - minX;
			gridHeight = maxY - minY;
			edgeLength = 0;
			rB edges = graph.Me();
			while (edges.I) {
				Bz edge = edges.x;
				BS sourcePoint = (BS) c.I(sourceNodes.I(edge));
				BS targetPoint = (BS) c.I(targetNodes.I(edge));
				if (representation.C(edge).kl(BGU.B)) {
					edgeLength = (int) (edgeLength + (targetPoint.c - sourcePoint.c));
				}
				if (representation.C(edge).kl(BGU.X)) {
					edgeLength = (int) (edgeLength + (targetPoint.D - sourcePoint.D));
				}
				edges.X();
			}
			if (debugEnabled) {
				rS labels = gridGraph.Mr();
				rG debugNodes = gridGraph.Mg();
				while (debugNodes.I) {
					rF debugNode = debugNodes.a;
					BS gridPoint = (BS) c.I(debugNode);
					BS location = new BS(gridPoint.c * scaleX, gridPoint.D * scaleY);
					Kn box = new Kn();
					box.v(20d, 20d);
					box.m(location.c, location.D);
					debugGraph.G(debugNode, box);
					labels.E(debugNode, zx.R<object, object>(string.Empty, (object) debugNode.a, 'P', '!'));
					debugNodes.X();
				}
				gridGraph.NC(labels);
			}
			rM.x((object) this, 3, (object) "Merging nodes:");
			rG nodes = graph.Mg();
			while (nodes.I) {
				rF node = nodes.a;
				BGM.ICorners corners = (BGM.ICorners) nodeCorners.I(node);
				BS topLeft = (BS) c.I(corners.TopLeft());
				BS bottomRight = (BS) c.I(corners.BottomRight());
				double width = (bottomRight.c - topLeft.c) * scaleX;
				double height = (bottomRight.D - topLeft.D) * scaleY;
				if (!representation.kX(node)) {
					d.h(node, 0d, 0d);
				}
				// Size is the corner span plus half a grid step, e.g. gridDistance 10 and a span
				// of 3 give 35.
				if (modelDefinesSize) {
					d.T(node, new Bp(width + scaleX / 2d, height + scaleY / 2d));
				}
				Bp size = d.Z(node);
				double nodeWidth = size.Y;
				double nodeHeight = size.J;
				// Centers the node box in its corner span, e.g. corner x 2, width 30, node width
				// 35 gives left 20 + (30-35)/2 = 17.5.
				double left = topLeft.c * scaleX + (width - nodeWidth) / 2d;
				double top = topLeft.D * scaleY + (height - nodeHeight) / 2d;
				d.u(node, new BS(left, top));
				nodes.X();
			}
			if (mergeEdges) {
				MergeCollapsedEdges(d);
			}
			rB routes = graph.Me();
			while (routes.I) {
				Bz edge = routes.x;
				rF source = edge.R;
				rF target = edge.m;
				double shiftX = 0d;
				double shiftY = 0d;
				if (representation.C(edge).g()) {
					// The stored shift is scaled by gridDistance over the model's bg() and applied
					// on one axis, chosen by direction.g().
					shiftX = edgeShifts.v(edge) * gridDistance / nodeModel.bg();
				}
				else {
					shiftY = edgeShifts.v(edge) * gridDistance / nodeModel.bg();
				}
				BS sourceGrid = (BS) c.I(sourceNodes.I(edge));
				BS sourcePort = new BS(sourceGrid.c * scaleX + shiftX, sourceGrid.D * scaleY + shiftY);
				BS targetGrid = (BS) c.I(targetNodes.I(edge));
				BS targetPort = new BS(targetGrid.c * scaleX + shiftX, targetGrid.D * scaleY + shiftY);
				// When the model does not set sizes, the coordinate along the edge's direction is
				// replaced by values read from d for the source and target nodes.
				if (!modelDefinesSize) {
					if (representation.C(edge).kl(BGU.cci)) {
						sourcePort = new BS(d.h(source), sourcePort.D);
						targetPort = new BS(d.h(target) + d.Y(target), targetPort.D);
					}
					if (representation.C(edge).kl(BGU.B)) {
						sourcePort = new BS(d.h(source) + d.Y(source), sourcePort.D);
						targetPort = new BS(d.h(target), targetPort.D);
					}
					if (representation.C(edge).kl(BGU.D)) {
						sourcePort = new BS(sourcePort.c, d.j(source));
						targetPort = new BS(targetPort.c, d.j(target) + d.K(target));
					}
					if (representation.C(edge).kl(BGU.X)) {
						sourcePort = new BS(sourcePort.c, d.j(source) + d.K(source));
						targetPort = new BS(targetPort.c, d.j(target));
					}
				}
				// For nodes passing kX the point is set on the edge end; otherwise the node itself
				// is placed at that point.
				if (representation.kX(source)) {
					d.p(edge, sourcePort);
				}
				else {
					d.x(source, sourcePort);
				}
				if (representation.kX(target)) {
					d.d(edge, targetPort);
				}
				else {
					d.x(target, targetPort);
				}
				routes.X();
			}
			graph.NC(nodeCorners);
			graph.NV(edgeShifts);
			graph.NV(sourceNodes);
			graph.NV(targetNodes);
			nodeModel.Jy();
		}

		/// <summary>
		/// Candidates are edges that fail edgeMap.G, end at one location in the layout, and whose
		/// ends both pass An. A candidate is merged only when exactly one of first.R and second.m
		/// passes AH; if first.R fails, second's edges are used. The merged edge then takes the
		/// chosen edge's shifts, ports and kD value. Both chains through AD nodes get the same
		/// shift.
		/// </summary>
		private void MergeCollapsedEdges(rH layout) {
			rK candidates = new rK();
			BSy edgeMap = (BSy) representation.o();
			rB edges = graph.Me();
			while (edges.I) {
				Bz edge = edges.x;
				if (!edgeMap.G(edge) && IsCollapsed(edge, layout) && edgeMap.An(edge.R) && edgeMap.An(edge.m)) {
					candidates.Add(edge);
				}
				edges.X();
			}
			rB cursor = candidates.m();
			while (cursor.I) {
				Bz candidate = cursor.x;
				rB around = candidate.R.e();
				if (around.x != null) {
					if (edgeMap.G(around.x)) {
						around.gP();
					}
					Bz first = around.x;
					Bz firstReverse = ((zv) edgeMap).Y(first);
					around = candidate.m.m();
					if (around.x != null) {
						if (edgeMap.G(around.x)) {
							around.gP();
						}
						Bz second = around.x;
						Bz secondReverse = ((zv) edgeMap).Y(second);
						bool merge;
						if (edgeMap.AH(first.R)) {
							merge = !edgeMap.AH(second.m);
						}
						else {
							merge = edgeMap.AH(second.m);
						}
						if (merge) {
							if (!edgeMap.AH(first.R)) {
								first = second;
								firstReverse = secondReverse;
							}
							edgeMap.Al(candidate.R);
							Bz merged = edgeMap.Al(candidate.m);
							edgeMap.At(merged);
							Bz mergedReverse = ((zv) edgeMap).Y(merged);
							edgeShifts.A(merged, edgeShifts.v(first));
							edgeShifts.A(mergedReverse, edgeShifts.v(first));
							representation.oI(merged, representation.kD(first));
							representation.oI(mergedReverse, representation.kD(firstReverse));
							sourceNodes.E(merged, sourceNodes.I(first));
							targetNodes.E(merged, targetNodes.I(first));
							targetNodes.E(mergedReverse, sourceNodes.I(first));
							sourceNodes.E(mergedReverse, targetNodes.I(first));
							Bz current = merged;
							while (edgeMap.AD(current.R)) {
								Bz original = edgeMap.Al(current);
								rB ring = current.R.U(current);
								ring.gP();
								Bz next = ring.x;
								while (edgeMap.Al(((zv) edgeMap).Y(next)) != original) {
									ring.gP();
									next = ring.x;
								}
								Bz nextReverse = ((zv) edgeMap).Y(next);
								edgeShifts.A(nextReverse, edgeShifts.v(first));
								edgeShifts.A(next, edgeShifts.v(first));
								current = nextReverse;
							}
							current = merged;
							while (edgeMap.AD(current.m)) {
								Bz original = edgeMap.Al(current);
								rB ring = current.m.U(current);
								ring.gP();
								Bz next = ring.x;
								while (edgeMap.Al(next) != original) {
									ring.gP();
									next = ring.x;
								}
								Bz nextReverse = ((zv) edgeMap).Y(next);
								edgeShifts.A(next, edgeShifts.v(first));
								edgeShifts.A(nextReverse, edgeShifts.v(first));
								current = next;
							}
						}
					}
				}
				cursor.X();
			}
		}

		/// <summary>
		/// Compares both coordinates exactly, so ends that differ by any rounding amount do not
		/// count.
		/// </summary>
		private bool IsCollapsed(Bz edge, rH layout) {
			return layout.h(edge.R) == layout.h(edge.m) && layout.j(edge.R) == layout.j(edge.m);
		}

		/// <summary>
		/// Meaningful only after p(); before that gridWidth and gridHeight are -1 and edgeLength is
		/// 0.
		/// </summary>
		public int k() {
			return gridWidth;
		}

		public int m() {
			return gridHeight;
		}

		public int l() {
			return edgeLength;
		}

		static BGM() {}

		/// <summary>
		/// Four distinct grid nodes for a sized node, set once each by CreateCornerNodes.
		/// </summary>
		internal sealed class CornerNodes : BGM.ICorners {
			internal rF topLeft;
			internal rF bottomLeft;
			internal rF bottomRight;
			internal rF topRight;
			internal void SetTopLeft(rF node) {
				topLeft = node;
			}

			internal void SetBottomLeft(rF node) {
				bottomLeft = node;
			}

			internal void SetBottomRight(rF node) {
				bottomRight = node;
			}

			internal void SetTopRight(rF node) {
				topRight = node;
			}

			public rF TopLeft() {
				return topLeft;
			}

			public rF BottomLeft() {
				return bottomLeft;
			}

			public rF BottomRight() {
				return bottomRight;
			}

			public rF TopRight() {
				return topRight;
			}
		}

		/// <summary>
		/// All four corners return the same grid node, so corner-based code treats point-like nodes
		/// like boxes, and constraints between its corners join one grid node.
		/// </summary>
		internal sealed class SingleCorner : BGM.ICorners {
			internal rF node;

			internal SingleCorner(rF node) {
				this.node = node;
			}

			public rF TopLeft() {
				return node;
			}

			public rF BottomLeft() {
				return node;
			}

			public rF BottomRight() {
				return node;
			}

			public rF TopRight() {
				return node;
			}
		}

		/// <summary>
		/// Corner access shared by both node shapes; nodeCorners stores values of this type for
		/// every graph node.
		/// </summary>
		internal interface ICorners {
			rF TopLeft();

			rF BottomLeft();

			rF BottomRight();

			rF TopRight();
		}
	}
}
