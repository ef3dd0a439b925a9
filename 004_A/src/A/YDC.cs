/*
 * Builds a dependency graph between the vertical and horizontal segments of a layout and settles
 * pairs that have only one way to be separated. The constructor balances each assignment against
 * the other. CPC must be set before init. init creates one node per segment, initialises both
 * assignments and marks vertical–horizontal pairs drawn from the same point array. It then drops
 * pairs that meet at a node or lie on the same segment, and repeatedly applies single-option
 * separations. getWeightedEdgeLength is a static measure of the layout's total edge length.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace A{ 
	class YDC {

		protected CPC m_CPC;
		protected AlignmentAssignment m_horizontal;
		protected AlignmentAssignment m_vertical;
		protected Graph m_dependency;
		/// <summary>
		/// Maps each dependency-graph node back to the segment it was created for; Initialise fills
		/// it and getNode reads it.
		/// </summary>
		protected NodeMap m_originMap;
		
		
		public YDC(AlignmentAssignment p_v, AlignmentAssignment p_h) {
			m_vertical = p_v;
			m_horizontal = p_h;
			checkBalance();
		}

		virtual public CPC CPC {
			
			set {
				m_CPC = value;
			}
		}

		/// <summary>
		/// Each call builds a new collection of two-element arrays, source segment then target
		/// segment, one per current dependency edge.
		/// </summary>
		virtual public XV Dependencies {
			get {
				//	collect all dependency edges as pairs of segments
				XV result = new XV();

				//	iterate them and store the entries of each edges in the collection
				EdgeCursor entries = m_dependency.edges();
				while (entries.ok) {
					Edge leadership = entries.edge;
					ADC[] entry = { getNode(leadership.source), getNode(leadership.target)};
					result.add(entry);
					entries.next();
				}

				//	return collection
				return result;
			}
		}

		
		/// <summary>
		/// Rebuilds the graph and its map from scratch, discarding earlier nodes and edges. m_CPC
		/// must already be set, because createDependency reads its point arrays and graph.
		/// </summary>
		virtual public void init() {
			//	Create new dependency graph and its mapping from graph nodes to segments
			m_dependency = new Graph();
			m_originMap = m_dependency.createNodeMap();			
			
			//	Init graph's nodes and their mapping
			Initialise(m_vertical);
			Initialise(m_horizontal);
			
			//	create Longest Paths
			TBZ.DEBUG(this, 3, "-->> All Pair longest path");
			m_vertical.init();
			m_horizontal.init();
			
			TBZ.DEBUG(this, 3, "-->> Init Dependency Graph");
			createDependency();
			TBZ.DEBUG(this, 5, Description);
			
		}

		protected virtual ADC getNode(Node p_n) {
			return (ADC) m_originMap.get(p_n);
		}
		
		/// <summary>
		/// True when the vertical alignment records m0 leading m1's lower end or m1's upper end
		/// leading m0, or the horizontal alignment records the mirrored pairs.
		/// </summary>
		protected virtual bool onSameSegment(ADC m0, ADC m1) {
			if (m_vertical.isLeader(m0, m1.getLower()) ||
				m_vertical.isLeader(m1.getUpper(), m0)) {
				return true;
			}
			if (m_horizontal.isLeader(m1, m0.getLower()) ||
				m_horizontal.isLeader(m0.getUpper(), m1)) {
				return true;
			}
			
			return false;
			
		}

		/// <summary>
		/// Offers up to four separations, two per alignment, each placing one segment relative to
		/// an end of the other. An option is left out when the opposite leadership already holds in
		/// that alignment, so the list holds between zero and four entries.
		/// </summary>
		virtual public UV getNodePairPossibilities(ADC node0, ADC node1) {
			//	create Lists of all possible node Pairs
			ZRK nodePairs = new ZRK(4);
			if (!m_vertical.isLeader(node1.getLower(), node0)) {
				nodePairs.add(new DDC(node0, node1.getLower(), m_vertical));
			}
			if (!m_vertical.isLeader(node0, node1.getUpper())) {
				nodePairs.add(new DDC(node1.getUpper(), node0, m_vertical));
			}
			if (!m_horizontal.isLeader(node0.getLower(), node1)) {
				nodePairs.add(new DDC(node1, node0.getLower(), m_horizontal));
			}
			if (!m_horizontal.isLeader(node1, node0.getUpper())) {
				nodePairs.add(new DDC(node0.getUpper(), node1, m_horizontal));
			}

			//	return all posibilities
			return nodePairs;
		}
		
		protected virtual bool createDependency(ADC node0, ADC node1) {
			//	find possibilities to separate two nodes
			UV nodePairs = getNodePairPossibilities(node0, node1);

			//	select match
			DDC nodePair;
			// A single option is applied at once, and none is reported on standard error. Two or
			// more leave the pair, and its edge, for a later pass.
			switch (nodePairs.Count) {
				case 1:
					nodePair = (DDC) nodePairs.get(0);
					nodePair.createSeparation();
					return true;
				case 0:
					Console.Error.WriteLine("ERROR: No Possibilities to separate Segments: "+node0+" "+node1);
					break;
			}						
			return false;
		}
		
		private void createDependency() {
			//	Create a dependency matrix from all segments of the same point array
			FP entryIterator, nodeIterator;
			// Rows are vertical segment IDs and columns horizontal ones, so each ID must lie below
			// its assignment's entry count.
			ODC dependencyMatrix = new ODC(m_vertical.getNumberOfEntries(), m_horizontal.getNumberOfEntries());
			TBZ.DEBUG(this, 3, "Init Dependency Matrix");
			XV queue = new XV();
			XV queue2 = new XV();
			bool[] firstOrientationNodesVisited = new bool[m_vertical.getNumberOfEntries()];
			bool[] secondOrientationNodesVisited = new bool[m_horizontal.getNumberOfEntries()];
			EdgeCursor eiter;
			PointArrayIterator piter;

			//	iterate all point arrays
			piter = m_CPC.getPointArrayIterator();
			while (piter.ok) {
				PointArray pointArray = piter.pointArray();

				//	reset queues ...
				queue.Clear();
				queue2.Clear();
				// Visited flags are cleared per point array, so a segment is collected once for
				// each point array it touches.
				for (int i = 0; i < secondOrientationNodesVisited.Length; i++) {
					secondOrientationNodesVisited[i] = false;
				}
				for (int i = 0; i < firstOrientationNodesVisited.Length; i++) {
					firstOrientationNodesVisited[i] = false;
				}

				//	collect the segments of the point array in both orientations
				eiter = pointArray.edges();
				while (eiter.ok) {
					// Each edge contributes its source node's horizontal and vertical segments.
					// Example: edges starting at nodes a and b that share one vertical segment but
					// have different horizontal segments yield one vertical and two horizontal
					// entries, marking two matrix cells.
					Node node = eiter.edge.source;
					ADC opNode = m_horizontal.getNode(node);
					if (!secondOrientationNodesVisited[opNode.getID()]) {
						queue2.add(opNode);
						secondOrientationNodesVisited[opNode.getID()] = true;
					}
					opNode = m_vertical.getNode(node);
					if (!firstOrientationNodesVisited[opNode.getID()]) {
						queue.add(opNode);
						firstOrientationNodesVisited[opNode.getID()] = true;
					}
					eiter.next();
				}
				
				//	mark each pair of collected segments
				entryIterator = queue.iterator();
				while (entryIterator.hasNext) {
					ADC fromNode = (ADC) entryIterator.next();
					nodeIterator = queue2.iterator();
					while (nodeIterator.hasNext) {
						ADC toNode = (ADC) nodeIterator.next();
						dependencyMatrix.setEntry(
							fromNode.getID(),
							toNode.getID(), 1);
					}
				}
				
				piter.next();
			}

			//	segments meeting in a node do not depend on each other
			NodeCursor nodes = m_CPC.graph().nodes();
			while (nodes.ok) {
				Node node = nodes.node;
				dependencyMatrix.setEntry(m_vertical.getNode(node).getID(), m_horizontal.getNode(node).getID(), 0);
				nodes.next();
			}

			//	remove all previous dependencies
			EdgeCursor edges = m_dependency.edges();
			// Removal walks from the last edge backwards via prev.
			edges.toLast();
			while (edges.ok) {
				m_dependency.removeEdge(edges.edge);
				edges.prev();
			}

			//	create a dependency for each marked pair
			entryIterator = m_vertical.getEntries();
			while (entryIterator.hasNext) {
				ADC fromNode = (ADC) entryIterator.next();
				nodeIterator = m_horizontal.getEntries();
				while (nodeIterator.hasNext) {
					ADC toNode = (ADC) nodeIterator.next();
					if (dependencyMatrix.getEntry(fromNode.getID(), toNode.getID()) == 1) {
						m_dependency.createEdge(fromNode.getNode(), toNode.getNode());
					}
				}
			}

			//	drop dependencies of adjacent segments
			edges = m_dependency.edges();
			while (edges.ok) {
				Edge e = edges.edge;
				// Pairs that onSameSegment links are not kept as dependencies.
				if (onSameSegment(getNode(e.source), getNode(e.target))) {
					m_dependency.removeEdge(e);
				}
				edges.next();
			}

			TBZ.DEBUG(this, 3, "Check for simple Extensions");
			bool again = true;
			// Passes repeat until one removes no edge. Each removed edge is one createDependency
			// call that applied a single-option separation.
			while (again) {
				again = false;
				edges = m_dependency.edges();
				while (edges.ok) {
					Edge e = edges.edge;
					ADC node0 = getNode(e.source);
					ADC node1 = getNode(e.target);
					if (createDependency(node0, node1)) {
						m_dependency.removeEdge(e);
						again = true;
					}
					edges.next();
				}
			}			
		}

		/// <summary>
		/// Each entry gets a fresh dependency node, which the segment stores and m_originMap maps
		/// back, as getNode relies on.
		/// </summary>
		private void Initialise(AlignmentAssignment assignment) {
			FP nodeIterator = assignment.getEntries();
			while (nodeIterator.hasNext) {
				ADC node = (ADC)nodeIterator.next();
				Node newNode = m_dependency.createNode();
				node.setNode(newNode);
				m_originMap.set(newNode, node);
			}
		}

		virtual public string Description {
			get {
				StringBuilder 	mS;
				Iterator 		entryIterator;
				
				mS = new StringBuilder();
				mS.Append("Dependencies: ");
				entryIterator = Dependencies.cursor();
				while (entryIterator.ok) {
					ADC[] entry = ((ADC[])entryIterator.current);
					mS.Append(entry[0]+" -> "+entry[1]+"\n");
					entryIterator.next();
				}
				return mS.ToString();
			}
		}

		private void checkBalance() {
			checkBalance(m_vertical, m_horizontal);
			checkBalance(m_horizontal, m_vertical);
		}

		/// <summary>
		/// For every entry of the first assignment, the first and last items of its getEdges
		/// collection are taken as nodes. They are mapped to their segments in the other assignment
		/// and passed to addToBalance.
		/// </summary>
		private void checkBalance(AlignmentAssignment assignment_1, AlignmentAssignment assignment_2) {
			FP nodeIterator = assignment_1.getEntries();
			while (nodeIterator.hasNext) {
				ADC node = (ADC) nodeIterator.next();
				Iterator followerEdgesIterator = node.getEdges().cursor();
				Node followerNode = (Node) followerEdgesIterator.current;
				followerEdgesIterator.toLast();
				Node op = (Node) followerEdgesIterator.current;
				node.addToBalance(
					assignment_2.getNode(followerNode),
					assignment_2.getNode(op)
				);
			}
		}
		/// <summary>
		/// Sums target minus source position along each flagged edge, in the vertical alignment for
		/// VERTICAL and the horizontal one for HORIZONTAL; an edge with both flags counts in both.
		/// Example: a VERTICAL edge from position 3 to 8 adds 5.
		/// </summary>
		public static int getWeightedEdgeLength(CPC cpc, AlignmentAssignment vertical, AlignmentAssignment horizontal) {
			int result = 0;
			EdgeCursor edges = cpc.graph().edges();
			while (edges.ok) {
				Edge edge = edges.edge;
				if (cpc.getIntMap(edge).hasFlag(CompactionFlags.VERTICAL)) {
					ADC source = vertical.getNode(edge.source);
					ADC target = vertical.getNode(edge.target);
					result += (target.getPosition() - source.getPosition());
				}
				if (cpc.getIntMap(edge).hasFlag(CompactionFlags.HORIZONTAL)) {
					ADC source = horizontal.getNode(edge.source);
					ADC target = horizontal.getNode(edge.target);
					result += (target.getPosition() - source.getPosition());
				}
				edges.next();
			}
			return result;
		}
	}
}
