using System;
using zaldaNia.jalsaTro.Algorithms;

namespace r
{	
	/// <summary>
	/// Class YKR routes the edges of a graph.
	/// This routing happens on the basis of the undirected graph of the model. (m_pGraph).
	/// </summary>
	internal sealed partial class YKR {
		//---- static fields --------------------------
		/// <summary>
		/// Represents the MinimumEdgeLength in the final layout. 
		/// </summary>
		private static int minimumEdgeLen;
		
		/// <summary>
		/// Determines if the minimumEdgelength is at least 1.
		/// </summary>
		private static bool minEdgeLenPossible;

		//---- basic fields --------------------------		
		
		/// <summary>The underlying graph.
		/// </summary>
		protected Graph m_pGraph;
		
		/// <summary>
		/// Represents the model of the underlying graph.
		/// </summary>
		protected YKd m_pGraphWrapper;

		/// <summary>
		/// Determines the behaviour that belongs to the chosen node model.
		/// </summary>
		protected YRV m_pResultChecker;
				
		/// <summary>The result of the routing.
		/// </summary>
		protected Graph m_pResult;
		
		protected xN m_results;
		
		/// <summary>
		/// Represents the model of the result graph.
		/// </summary>
		protected YKC m_pResultGraphWrapper;
		
		/// <summary>
		/// True iff the center edges algorithm should be used instead.
		/// </summary>
		private bool m_centerEdges;
		
		/// <summary>
		/// Maps each node of the graph to its node structure in the result graph.
		/// </summary>
		protected tN m_map;
		
		/// <summary>
		/// Maps each line to its node in the result graph.
		/// </summary>
		protected tL m_lineNodes;
		
		/// <summary>
		/// Maps each line to the result node of its reverse line.
		/// </summary>
		protected tL m_oppositeNodes;
		
		/// <summary>
		/// Stores the offset by which a line is moved.
		/// </summary>
		protected tL m_lineOffsets;
		
		/// <summary>
		/// Represents the default minimum size of a node.
		/// </summary>
		protected int m_defaultMinNodeSpan;
		
		/// <summary>
		/// Taken from the result checker in the constructor; the default true only applies before
		/// that.
		/// </summary>
		protected bool m_even = true;
				
		
		/// <summary>
		/// The resulting height of the drawing.
		/// </summary>
		protected int m_height = -1;
		
		/// <summary>
		/// The resulting width of the drawing.
		/// </summary>
		protected int m_width = -1;
		
		/// <summary>
		/// The number of the maximumgrid lines between the nodes of a bend structure.
		/// </summary>
		protected int m_gridLineCount;
		
		
		
		
		/// <summary>
		/// Constructs a <c>Regular Router</c>, that routes the egdes of the
		/// graph in an orthogonal manner. 
		/// </summary>
		/// <param name="pGraph">The graph.</param>
		/// <param name="nodeModel">Determines the shape of the graphs nodes.</param>
		/// <param name="minNodeDist">The minimum distance between two nodes. This value
		/// must be greater than zero.
		/// </param>
		public YKR(YKd pGraph, short nodeModel, int minNodeDist) {
			
			// just for convenience
			m_pGraph = pGraph.p();
			m_pGraphWrapper = pGraph;
						
			// Checked before the result checker is created, because three of the node models
			// receive this value.
			m_defaultMinNodeSpan = minNodeDist;
			if (m_defaultMinNodeSpan < 1)
				throw new ArgumentException("Invalid grid distance !");
			
			// Create an instance of this interface that represents
			// the method how routed edges will be resolved.
			m_pResultChecker = createToolMethod(nodeModel);
			if (m_pResultChecker == null)
				throw new ArgumentException("Invalid node model !");
			
			// Needs the result checker, so it can only run after the null check above.
			m_even = m_pResultChecker.a9();
		}
		
		
		/// <summary>
		/// Maps the node model codes 0 to 4 to their checker; any other code gives null, and the
		/// constructor turns that into an ArgumentException.
		/// </summary>
		protected YRV createToolMethod(short nodeModel) {
			switch(nodeModel) {
				case 4: return new YRj();
				case 0: return new YRa(m_defaultMinNodeSpan);
				case 1: return new YRq(m_defaultMinNodeSpan);
				case 3: return new YRB();
				case 2: return new YRG(m_defaultMinNodeSpan);
			}
			return null;
		}
		
		/// <summary>Set's the class minimumEdgeLength.
		/// </summary> 
		public static void a(bool m_bFlag) {
			// Sets both static fields together, so minEdgeLenPossible is true exactly when
			// minimumEdgeLen is 1. Being static, this affects every router.
			if (m_bFlag) {
				minimumEdgeLen = 1;
				minEdgeLenPossible = true;
			} else {
				minimumEdgeLen = 0;
				minEdgeLenPossible = false;
			}
		}
		
		// ******************** interface functions ***************************

		/// <summary>Gets whether or not to center unbent edges between the nodes they connect.
		/// </summary>
		/// <returns>
		/// True iff unbent edges will be centered.
		/// </returns>
		public bool i() {
			return m_centerEdges;
		}
		
		/// <summary>Sets whether or not to center unbent edges between the nodes they connect.
		/// </summary>
		public void b(bool m_bFlag) {
			m_centerEdges = m_bFlag;
		}
		
		/// <summary>Gets the model of the result of the routing algorithm.
		/// </summary>
		public YKC g() {
			return m_pResultGraphWrapper;
		}
		
		/// <summary>Gets the graph that has been routed.
		/// </summary>
		public YR h() {
			return S;
		}
		
		
		
		
		/// <summary> Adds a wrapper of each edge of the given model to the result model.
		/// </summary>
		/// <param name="model">The model whose edges are transferred.</param>
		/// <param name="result">The model that receives the transferred edges.</param>
		private void transfer(YKd model, YKd result) {
			// Each edge of the model is wrapped and added to the result; the cursor is advanced
			// only after the edge was handled.
			YG egen = model.i();
			while(egen.I) {
				YKj edge = (YKj) egen.D;
				result.a(transfer(edge));
				egen.X();
			}
		}
		
		
		/// <summary>Returns a new wrapper for the transfer on the result graphs.
		/// </summary>
		/// <param name="pEdge">The edge whose distances and direction are taken over.</param>
		/// <returns>Returns a wrapper of the original edge, but between the matching
		/// corners of the node structures.</returns>
		private YKj transfer(YKj pEdge) {
			// Take the original nodes
			tK pNodeU = pEdge.e();
			tK pNodeV = pEdge.b();
			
			// Get there representation in the map
			YKj pEdgeWrapper;
			// Both end nodes must already have a structure in m_map, so createNodeStructures has
			// to run first. Otherwise the cast gets null and the corner calls throw.
			qPh pNodeUWrapper = (qPh) m_map.g(pNodeU);
			qPh pNodeVWrapper = (qPh) m_map.g(pNodeV);
			YKq direction = pEdge.c();
			

			// Set the distances and directions in the wrapper of the edge
			if (direction == YKq.I) {

				pEdgeWrapper = new YKj(pNodeUWrapper.LL(), pNodeVWrapper.Lh(), pEdge.d(), pEdge.a(), direction);
				
			} else if (direction == YKq.V) {

				pEdgeWrapper = new YKj(pNodeUWrapper.Lh(), pNodeVWrapper.LL(), pEdge.d(), pEdge.a(), direction);
				
			} else if (direction == YKq.k) {

				pEdgeWrapper = new YKj(pNodeUWrapper.LR(), pNodeVWrapper.Lh(), pEdge.d(), pEdge.a(), direction);
		
			} else {

				pEdgeWrapper = new YKj(pNodeUWrapper.Lh(), pNodeVWrapper.LR(), pEdge.d(), pEdge.a(), direction);
			}
			return pEdgeWrapper;
		}
		
			
		/// <summary> Do the routing on the given structures.
		/// </summary>
		protected void route() {

			// The result checker decides between the two routing methods, not m_centerEdges.
			if (m_pResultChecker.Lv()) {
				VV();
			} else {
				routeUncentered();
			}
		}
		
		// ******************** intern functions ***************************		
		
		/// <summary>
		/// Creates the node structure in the result graph for each node of the graph.
		/// </summary>
		private void createNodeStructures() {
			tE nodeCursor = m_pGraph.xh();
			while (nodeCursor.I) {
				tK node = nodeCursor.J;
				
				// Nodes the checker accepts get four separate corner nodes, each marked as added
				// in the result model. All other nodes share one center node for all four corners.
				if (m_pResultChecker.WW(node)) {
					YKR.qPA modelNodeStructure = new YKR.qPA();
					
					tK topLeft = m_pResult.s();
					m_pResultGraphWrapper.vQ(topLeft);
					modelNodeStructure.r(topLeft);
					
					tK bottomRight = m_pResult.s();
					m_pResultGraphWrapper.vQ(bottomRight);
					modelNodeStructure.WO(bottomRight);
					
					tK bottomLeft = m_pResult.s();
					m_pResultGraphWrapper.vQ(bottomLeft);
					modelNodeStructure.WW(bottomLeft);
					
					tK topRight = m_pResult.s();
					m_pResultGraphWrapper.vQ(topRight);
					modelNodeStructure.WD(topRight);
					
					// The node is mapped only after all four corners are set, so the structure is
					// complete whenever it is looked up.
					m_map.g(node, modelNodeStructure);
				} else {
					tK center = m_pResult.s();
					
					// Flags of the input node are copied onto the center node. The first and third
					// checks both lead to the same marking call.
					if (m_pGraphWrapper.CJ(node)) m_pResultGraphWrapper.CF(center);
					if (m_pGraphWrapper.CM(node)) m_pResultGraphWrapper.CA(center);
					if (m_pGraphWrapper.Cy(node)) m_pResultGraphWrapper.CF(center);
					
					m_map.g(node, new YKR.qPc(center));
				}
				
				nodeCursor.X();
			}
		}
		
		/// <summary>
		/// Determines the edge at which the cyclic order of the edges of a node starts.
		/// </summary>
		protected Yz findStartEdge(tK node) {
			// A node with no edges has no start edge, so null is returned.
			if (node.I == 0) // Node without degree
				return null;

			// Records which of the four ports have at least one edge; each entry is 0 or 1, not a
			// count.
			short [] numAtPorts = new short[4];
			int minPort = 4;
			Yz edge = null;

			tY edgeIter;
			
			for (edgeIter = node.SI(); edgeIter.I; edgeIter.X()) {
				edge = edgeIter.C;
				int port = m_pGraphWrapper.jt(edge);
				// The port index must lie between 0 and 3, or the array access throws.
				numAtPorts[port] = 1;
				if (port < minPort)
					minPort = port;
			}
			
			bool searching = true;
			
			// If edges sit at more than one port, the start is the first edge at the smallest port
			// after the block that wraps around the cyclic order. Both loops assume the order
			// holds at least one edge off that port and one on it, or they never end.
			if ((numAtPorts[0] + numAtPorts[1] + numAtPorts[2] + numAtPorts[3]) != 1) {
				edgeIter = node.SI();
				
				// leave the block of edges at the minimal port
				while (searching) {
					edge = edgeIter.C;
					if (m_pGraphWrapper.jt(edge) != minPort)
						searching = false;
					edgeIter.QS();
				}
				
				// find the next edge at the minimal port
				searching = true;
				while (searching) {
					edge = edgeIter.C;
					if (m_pGraphWrapper.jt(edge) == minPort)
						searching = false;
					edgeIter.QS();
				}
				return edge;
			}
			
			// If all edges use one port, the start is the first edge whose value is 4; the loop
			// never ends if no edge has it.
			edgeIter = node.SI();
			while (searching) {
				edge = edgeIter.C;
				if (m_pGraphWrapper.CF(edge) == 4)
					searching = false;
				edgeIter.QS();
			}
			return edge;
		}
		
		
		
		/// <summary>
		/// Adds a line and its reverse line to the result graph.
		/// </summary>
		private Yz addLinePair(tK u, tK v, tK helper, int qType, double length, int k) {
			// If this check holds, nothing is added and null is returned, so callers must handle a
			// null reverse line.
			if (Vf.I<object, object>(v, helper, 698, 716)) {
				return null;
			}

			YKq qDirection = YKq.r(qType).c();
			YKq qReverseDirection = YKq.r(qType).h();

			// add the line to the result graph
			Yz edge = m_pResult.H(v, helper);
			m_pResultGraphWrapper.hF(edge, ti.r<object>(qDirection, 690, 669));
			m_pResultGraphWrapper.hF(edge, length);
			m_pResultGraphWrapper.hF(edge, k);
			
			Yz reverse;
			// Where the helper already has edges, the reverse is inserted relative to its second
			// edge to keep a fixed cyclic order at the helper. If the helper has only one edge,
			// the reverse is simply added.
			tY edgeIter = helper.SI();
			
			// insert the reverse line behind the second edge of the helper, if there is one
			if (edgeIter.I) {
				edgeIter.X();
			}
			if (edgeIter.I) {
				Yz next = edgeIter.C;
				reverse = m_pResult.C(helper, next, v, null, ts.l, ts.I);
			} else {
				reverse = m_pResult.H(helper, v);
			}
			
			m_pResultGraphWrapper.hF(reverse, ti.r<object>(qReverseDirection, 13, 34));
			m_pResultGraphWrapper.hF(reverse, length);
			m_pResultGraphWrapper.hF(reverse, k);
			// Links the line to its reverse, so later steps can move from either line to the
			// other.
			m_pResultGraphWrapper.hF(edge, reverse);
			return reverse;
		}
		
		
		
		
		/// <summary>Creates a result node for each line around the nodes and
		/// links every line with the result node of its reverse line.
		/// </summary>
		private void createLineNodes() {
			tE siter = m_pGraph.xh();
			while (siter.I) {
				tK node = siter.J;
				// The walk from the start edge assumes the port counts add up to the node's degree
				// and that the cyclic order lists edges port by port. Then each line gets exactly
				// one line node.
				int[] nodePorts = m_pGraphWrapper.Cb(node);
				
				Yz pLine = findStartEdge(node);
				
				for (int i = 0; i < 4; ++i) {
					for (int k = 0; k < nodePorts[i]; ++k) {
						tK lineNode = vi(pLine);
						m_lineNodes.g(pLine, lineNode);
						pLine = m_pGraphWrapper.o().nd(pLine);
					}
				}
				
				siter.X();
			}
			
			// Runs only after every line has its node, since the reverse line's node must already
			// exist in m_lineNodes.
			tY edgeIter = m_pGraph.xP();
			while (edgeIter.I) {
				Yz line = edgeIter.C;
				Yz reverse = m_pGraphWrapper.CA(line);
				m_oppositeNodes.g(line, m_lineNodes.g(reverse));
				m_oppositeNodes.g(reverse, m_lineNodes.g(line));
				edgeIter.X();
			}
		}
				
		/// <summary>
		/// Adds the sides of the node structures to the result.
		/// </summary>
		private void createNodeSides() {
			tE siter = m_pGraph.xh();
				
			while(siter.I) {
				tK node = siter.J;
				
				if (m_pResultChecker.WW(node)) {
					qPh pModelNodeStructure = (qPh) m_map.g(node);
					YKj edge;

					tK topLeft = pModelNodeStructure.Lh();
					tK bottomLeft = pModelNodeStructure.LE();
					
					// The strip index is 0 for nodes WA accepts and 1 for the rest.
					int unmakeStripIndex = 1;
					
					if (m_pResultChecker.WA(node)) {
						unmakeStripIndex = 0;
					}

					// Both sides connect the top-left and bottom-left corners, with the two
					// checker values as distances in opposite directions.
					edge = new YKj(topLeft, bottomLeft, m_pResultChecker.Wy(node), unmakeStripIndex, YKq.k);
					m_pResultGraphWrapper.a(edge);
					edge = new YKj(topLeft, bottomLeft, m_pResultChecker.WX(node), unmakeStripIndex, YKq.I);
					m_pResultGraphWrapper.a(edge);
				}
				
				siter.X();
			}
		}
		
		/// <summary>
		/// Sets, for each cycle of lines, the value of every line
		/// relative to the direction of its predecessor.
		/// </summary>
		private void adjustCycleValues() {
			YKx sEdgeList = m_pResultGraphWrapper.jY();
			while(sEdgeList.I) {
				YKo uGraphItem = sEdgeList.hd();
				tY sdNodeOffsets = uGraphItem.e();

				// The loop starts at the second element, with the first as its predecessor, and
				// stops after it comes back around to that start. The cycle therefore needs at
				// least two lines.
				Yz previous = sdNodeOffsets.C;
				sdNodeOffsets.X();
				Yz first = sdNodeOffsets.C;

				do {
					Yz current = sdNodeOffsets.C;
					
					YKq direction = m_pResultGraphWrapper.jE(previous).d();
					int distance = direction.t();
					int max = m_pResultGraphWrapper.jt(current);
					// New value is max minus the predecessor's direction value, wrapped through
					// YKq.r; for example max 3 and predecessor 1 give direction 2.
					m_pResultGraphWrapper.hJ(current, YKq.r(max - distance).t());

					previous = current;
					sdNodeOffsets.QS();
				} while (sdNodeOffsets.C != first);

				sEdgeList.X();
			}
		}
		
		
		/// <summary>
		/// Connects the result nodes of the lines along each side of the nodes
		/// without centering the edges.
		/// </summary>
		private void routeUncentered() {
			tR.I(this, 1, "Do not center edges !");
			tE tNodeCursor = m_pGraph.xh();
			while (tNodeCursor.I) {
				tK uNodeToHandle = tNodeCursor.J;
				
				if (m_pResultChecker.WW(uNodeToHandle)) {
					int[][] sdNumberOfGridlines = m_pGraphWrapper.Cg(uNodeToHandle);
					
					// for each side of the node
					for (int i = 0; i < 4; i++) {
						YKq direction = YKq.r(i);
						
						int[] distances = sdNumberOfGridlines[i];
						// The three entries are the gridline counts for root, middle and back. A
						// side with no lines adds no edges.
						int numberOfBends = distances[0] + distances[1] + distances[2];
						if (numberOfBends == 0) {
							continue;
						}
						
						td rootBend;
						td backBend;
						Yz rootLine = splitLines(uNodeToHandle, direction, rootBend = new td(), backBend = new td(), distances);
						
						// Joins root part, middle line and back part in order, so the edges below
						// link each line node to the next along the side.
						td bend = new td();
						bend.P((YG) rootBend.t());
						bend.Add(rootLine);
						bend.P((YG) backBend.t());
						
						
						char bendend = '_';
						// The edge type depends on whether the direction of this side passes g().
						if (direction.g()) {
							bendend = '>';
						}

						Yz current = null;
						tY iter = bend.t();
						
						while(iter.I) {
							if (current == null) {
								current = iter.C;
								iter.X();
								continue;
							}
							
							Yz lastcurrent = current;
							
							current = iter.C;
							tK currentNode = (tK) m_lineNodes.g(lastcurrent);
							tK nextNode = (tK) m_lineNodes.g(current);

							YKj edge = new YKj(currentNode, nextNode, 1, 1, YKq.m(bendend));
							m_pResultGraphWrapper.a(edge);
							
							iter.X();
						}
					}
				}
				
				tNodeCursor.X();
			}
		}
		
		/// <summary>
		/// Distributes the lines of a bend over the side of a node structure
		/// and stores the offset of each line.
		/// </summary>
		private void distributeLines(td bend, qPh structure, int sideLength, int steps, int backDist, int back, int root, bool attach) {
			// An empty bend attaches nothing and stores no offsets.
			int bendSize = bend.y;

			if (bendSize == 0) {
				return;
			}
			
			int sign = attach ? 1 : -1;
			int[] distanceData = new int[(steps + 1)];
			double topSpace = 1;
			
			// Spreads bendSize lines over steps gridlines. For example, 5 lines and 2 steps give a
			// rounded per-step count; any extra is taken one each from the front slots so the
			// slots add up to bendSize.
			if (steps > 0) {
				// The summarized distance of all gridlines
				int summarizedGridLineSteps = tP.MR(EL.u((double)bendSize / (double)steps, 'ɜ', 609));
				// The distance of the space which is not used.
				int spaceAtBack = summarizedGridLineSteps * steps - bendSize;
				
				// The first element with its half distance.
				distanceData[0] = tP.MR(EL.u(summarizedGridLineSteps * 0.5, 'ȅ', 568));
				// The last element with its half distance to the end.
				distanceData[steps] = tP.MR(YNP.P(summarizedGridLineSteps * 0.5, 275, 285));
				
				// For all middle elements assign the average distance.
				for (int l = 1; l < steps; l++) {
					distanceData[l] = summarizedGridLineSteps;
				}
				
				// Remove the space which is not used.
				for (int l = 0; l < spaceAtBack; l++) {
					distanceData[l]--;
				}
				
				// This factor is a multiplier for the positions on that edgebend.
				topSpace = (double) backDist / (double) summarizedGridLineSteps;
				
			} else {
				// With no steps, every line shares one slot. A zero side length means there is no
				// spacing.
				distanceData[0] = bendSize;
				if (sideLength == 0) {
					topSpace = 0;
				} else {
					topSpace = (sideLength * backDist - back) / (bendSize * 2.0);
				}
			}
			
			
			// For each element in the list, attach it to the node structure
			// and store the distance it is moved by.
			tY iter = bend.t();
			
			// Slot l sits sign times (steps minus l) away from root plus steps. The back offset is
			// whatever remains of the side length.
			int offsetBorder = root + steps;
			for (int l = 0; l < distanceData.Length; l++) {
				double moveBy = 0;
				
				if (l > 0) {
					// Later slots begin half their width back, and the last slot begins its full
					// width back, so its lines finish at the side end.
					moveBy = -tP.MR(EL.u((distanceData[l] - 1) / 2.0, '-', 16)) * topSpace;
				}
				
				if (l == distanceData.Length - 1) {
					moveBy = -(distanceData[l]) * topSpace;
				}
				
				for (int m = 0; m < distanceData[l]; m++) {
					Yz element = iter.C;
					int tmp = offsetBorder - sign * (steps - l);
					attachToNode(element, structure, tmp, sideLength - tmp);
					iter.X();
					
					// Stores the same offset on the reverse line as well, so both directions of a
					// line move together.
					m_lineOffsets.V(element, sign * moveBy);
					m_lineOffsets.V(m_pGraphWrapper.CA(element), sign * moveBy);
					
					moveBy += topSpace;
				}
			}
		}
		
		/// <summary>Connects the result node of a line with two corners of the node structure.
		/// </summary>
		private void attachToNode(Yz line, qPh structure, int rootOffset, int backOffset) {
			YKj rootEdge = null;
			YKj backEdge = null;
			
			tK proNode = (tK) m_lineNodes.g(line);
			YKq direction = m_pGraphWrapper.jE(line);
			
			// Each direction picks its own pair of corners, and the edge direction runs across
			// that side. A direction matching none of the four cases leaves both edges null when
			// they are added.
			if (direction.vT(YKq.P)) {
				rootEdge = new YKj(structure.Lh(), proNode, rootOffset, 1, YKq.I);
				backEdge = new YKj(proNode, structure.LL(), backOffset, 1, YKq.I);
			}
			if (direction.vT(YKq.k)) {
				rootEdge = new YKj(structure.LR(), proNode, rootOffset, 1, YKq.I);
				backEdge = new YKj(proNode, structure.LE(), backOffset, 1, YKq.I);
			}
			if (direction.vT(YKq.V)) {
				rootEdge = new YKj(structure.Lh(), proNode, rootOffset, 1, YKq.k);
				backEdge = new YKj(proNode, structure.LR(), backOffset, 1, YKq.k);
			}
			if (direction.vT(YKq.I)) {
				rootEdge = new YKj(structure.LL(), proNode, rootOffset, 1, YKq.k);
				backEdge = new YKj(proNode, structure.LE(), backOffset, 1, YKq.k);
			}
			
			m_pResultGraphWrapper.a(rootEdge);
			m_pResultGraphWrapper.a(backEdge);
		}
		
		
		/// <summary>
		/// Splits the lines of a node in the given direction into the root and the back part
		/// and returns the line between them.
		/// </summary>
		protected Yz splitLines(tK node, YKq direction, td rootBend, td backBend, int [] distances) {
			
			// initialize
			rootBend.Clear();
			backBend.Clear();
			
			Yz result = null;
			
			// Walks the cyclic order from the start edge and counts only lines in the given
			// direction. It never ends if fewer such lines exist than the three distances add up
			// to.
			tY bendEdgesIter = node.r(findStartEdge(node));
		
			// number of lines found in the given direction
			int edgeCount = 0;
			
			int edgesAtPort = distances[0] + distances[1] + distances[2];

			if (edgesAtPort == 0) {
				return null;
			}
			
			td rootLines = new td();
			td backLines = new td();
			
			while (edgeCount < edgesAtPort) {
				Yz line = bendEdgesIter.C;
				
				if (m_pGraphWrapper.jE(line).vT(direction)) {
					// The first distances[2] lines form the root part. When distances[1] is 1, the
					// next one is the middle line and the rest form the back part.
					if (edgeCount < distances[2]) {
						rootLines.Add(line);
					} else if (edgeCount == distances[2] && distances[1] == 1) {
						result = line;
					} else {
						backLines.Add(line);
					}
					edgeCount++;
				}
				
				bendEdgesIter.QS();
			}
			
			// For two of the directions both parts are reversed and swapped, so the root part
			// always comes first along the side.
			if (direction.vT(YKq.P) || direction.vT(YKq.I)) {
				rootLines.y();
				backLines.y();
				rootBend.P((YG) backLines.t());
				backBend.P((YG) rootLines.t());
			} else {
				rootBend.P((YG) rootLines.t());
				backBend.P((YG) backLines.t());
			}
			
			// With no middle line, one is taken from the longer part, or from the back part on a
			// tie, and removed from it.
			if (result == null) {
				if (rootBend.y > backBend.y) {
					result = rootBend.r();
					rootBend.GB(((YR) rootBend).t);
				} else {
					result = backBend.l();
					backBend.GB(backBend.v);
				}
			}
			return result;
		}
		
		/* Getter and Setter */
		
		/// <summary>
		/// Gets the width of this drawing.
		/// </summary>
		public int k() {
			return m_width;
		}
		
		/// <summary>
		/// Gets the height of this drawing.
		/// </summary>
		public int m() {
			return m_height;
		}
		
		/// <summary>
		/// Gets the maximumGridLineCount (number of maximum gridlines) of this drawing.
		/// </summary>
		public int l() {
			return m_gridLineCount;
		}
		
		
		/// <summary>
		/// Structure for a node without corners: all four corner accessors return the same center
		/// node.
		/// </summary>
		internal sealed class qPc : qPh {
			internal tK m_node;
			internal qPc(tK node) {
				m_node = node;
			}
			
			public tK Lh() {
				return m_node;
			}
			
			public tK LL() {
				return m_node;
			}
			
			public tK LE() {
				return m_node;
			}
			
			public tK LR() {
				return m_node;
			}
		}
		
		/// <summary>
		/// Four-corner structure; every setter must be called before use, or its accessor returns
		/// null.
		/// </summary>
		internal sealed class qPA : qPh {
			internal tK m_nw;
			internal tK m_ne;
			internal tK m_sw;
			internal tK m_se;

			internal void r(tK topLeft) {
				this.m_nw = topLeft;
			}
			internal void WD(tK topRight) {
				this.m_ne = topRight;
			}

			internal void WW(tK bottomLeft) {
				this.m_sw = bottomLeft;
			}

			internal void WO(tK bottomRight) {
				this.m_se = bottomRight;
			}
			
			public tK Lh() {
				return m_nw;
			}
			
			public tK LL() {
				return m_ne;
			}
			
			public tK LE() {
				return m_sw;
			}
			
			public tK LR() {
				return m_se;
			}
		}
				
		internal interface qPh {
					tK Lh();
					tK LL();
					tK LE();
					tK LR();
		}
		
	}
}
