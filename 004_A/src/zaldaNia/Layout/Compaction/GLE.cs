using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Compaction
{
	/// <summary>
	/// Compacts the blocks of a drawing horizontally. Nodes keep their order and the
	/// minimal distances within their block, while segments of neighboring nodes are
	/// moved towards the weighted average position of their adjacent nodes so that the
	/// weighted sum of the edge lengths decreases.
	/// <para>
	/// Finally, chains of nodes with one incoming and one outgoing edge are
	/// aligned on a common x-coordinate wherever the distances allow it.
	/// </para>
	/// </summary>
	public class GLE : Block_Layout {
		#region Constant Definitions

		internal const bool DebugPrn = false;

		// The maximal error for double comparisons
		internal const double MaxTOL = 0.00001;

		#endregion

		// if true then moved nodes are rounded to the grid
		private bool snapToGrid;

		// grid step for nodes that belong to edges
		private double edgeGridStep;
		// grid step for all other nodes
		private double nodeGridStep;

		// successor of each node within its block
		protected INodeMap nextNodeMap;
		// predecessor of each node within its block
		protected INodeMap previousNodeMap;

		internal PerfStatItem perfStatPrepareGrid;
		internal PerfStatItem perfStatDrawNormal;
		internal PerfStatItem perfStatStraightenChains;
		internal PerfStatItem perfStatCollectChains;
		internal PerfStatItem perfStatAlignSegment;
		internal PerfStatItem perfStatRelaxNodes;
		internal PerfStatItem perfStatMoveSegments;
		internal PerfStatItem perfStatSplitBlock;
		internal PerfStatItem perfStatPreferredShift;
		internal PerfStatItem perfStatLimitShift;
		internal PerfStatItem perfStatTotalWeight;
		internal PerfStatItem perfStatInitPositions;

		// Relative weight of edges between two edge nodes
		private double edgeNodesWeight = 10.0;
		// Relative weight of edges between an edge node and another node
		private double mixedWeight = 2.0;

		// maximal number of improvement iterations
		private int iterationLimit = 1;

		public GLE() {
			perfStatPrepareGrid = new PerfStatItem (false);
			perfStatDrawNormal = new PerfStatItem (false);
			perfStatStraightenChains = new PerfStatItem (false);
			perfStatCollectChains = new PerfStatItem (false);
			perfStatAlignSegment = new PerfStatItem (false);
			perfStatRelaxNodes = new PerfStatItem (false);
			perfStatMoveSegments = new PerfStatItem (false);
			perfStatSplitBlock = new PerfStatItem (false);
			perfStatPreferredShift = new PerfStatItem (false);
			perfStatLimitShift = new PerfStatItem (false);
			perfStatTotalWeight = new PerfStatItem (false);
			perfStatInitPositions = new PerfStatItem (false);
		}

		protected virtual void prepareGrid () {

			perfStatPrepareGrid.toggle ();

			this.edgeGridStep = Math.Max (minimalAdjacentEdgeDistance, minimalEdgeDistance);

			// A step below 1 is raised to 1 so the grid rounding keeps a positive divisor.
			if (this.edgeGridStep < 1)
				this.edgeGridStep = 1;

			// The node step is a whole multiple of the edge step, so both grids line up. Example:
			// minimalNodeDistance 25 and edge step 10 give 20.
			this.nodeGridStep = MathUtil.floor (minimalNodeDistance / edgeGridStep) * edgeGridStep;

			// the empty neighbor maps
			this.nextNodeMap = Maps.createIndexNodeMap (new object[graph.nodeCount]);
			this.previousNodeMap = Maps.createIndexNodeMap (new object[graph.nodeCount]);

			perfStatPrepareGrid.toggle ();
		}

		protected override void drawNormal (NodeList[] blocks, Command message) {

			perfStatDrawNormal.toggle ();

			prepareGrid ();
			initializePositions (blocks);

			double weight = getTotalEdgesWeight ();
			double oldWeight = double.PositiveInfinity;
			int countIteration = 0;
			LayoutTracker tracker = LayoutTracker.create (graph);

			// we iterate while cost is decreasing
			while (countIteration < iterationLimit && weight < oldWeight) {

				tracker.update ();
				countIteration++;
				oldWeight = weight;

				for (int i = 1; i < blocks.Length; i++) {
					// Top-down sweep: every block but the first is pulled towards its incoming
					// neighbours, so each block follows the positions just settled in the block
					// before it.
					YList segments = splitBlock (blocks [i], -1);
					moveSegments (segments, -1);
				}

				// Bottom-up sweep over every block but the last, this time pulled by outgoing
				// edges only.
				for (int i = blocks.Length - 2; i >= 0; i--) {
					YList segments = splitBlock (blocks [i], 1);
					moveSegments (segments, 1);
				}

				// Inner blocks are balanced against both sides last; the first and last blocks
				// have edges on one side only and are skipped here.
				for (int i = 1; i < blocks.Length - 1; i++) {
					YList segments = splitBlock (blocks [i], 0);
					moveSegments (segments, 0);
				}

				// Segment moves stop at touching neighbours; single nodes that still want to move
				// are settled here.
				relaxNodes ();
				weight = getTotalEdgesWeight ();
			}

			tracker.update ();
			YList chains = collectChains ();
			straightenChains (chains);

			perfStatDrawNormal.toggle ();
		}

		protected virtual void disposeMaps () {
			graph.disposeNodeMap (previousNodeMap);
			graph.disposeNodeMap (nextNodeMap);
		}

		/// <summary>
		/// Aligns the nodes of every chain on common x-coordinates as far as
		/// the distances to their neighbors allow. Repeats while something changes.
		/// </summary>
		/// <param name="chains">the chains of nodes</param>
		/// <returns>true if any node has been moved noticeably</returns>
		protected virtual bool straightenChains (YList chains) {

			perfStatStraightenChains.toggle ();

			bool changed = false;
			double[] interval = new double[2];
			double[] nodeInterval = new double[2];
			double[] intersection = new double[2];
			bool changedInPass;

			// Aligning one chain changes the bounds of nodes in other chains, so passes repeat
			// until none moves a node by more than 5.
			do {
				changedInPass = false;

				for (ICursor c = chains.cursor (); c.ok; c.next ()) {

					NodeList chain = (NodeList) c.current;
					Node node = chain.firstNode ();
					interval [0] = getBound (node, true);
					interval [1] = getBound (node, false);
					ListCell start = chain.firstCell;

					for (ListCell cell = chain.firstCell.succ (); cell != null; cell = cell.succ ()) {

						node = (Node) cell.info;
						nodeInterval [0] = getBound (node, true);
						nodeInterval [1] = getBound (node, false);
						intersection [0] = Math.Max (interval [0], nodeInterval [0]);
						intersection [1] = Math.Min (interval [1], nodeInterval [1]);

						// The allowed range of the run so far and this node's range no longer
						// overlap, so the run up to the previous cell is aligned and a new run
						// starts here.
						if (intersection [1] < intersection [0]) {
							ListCell previous = cell.pred ();
							// A run of a single cell has nothing to align.
							if (previous != null && previous != start) {
								changedInPass |= alignSegment (start, previous, interval);
								changed |= changedInPass;
							}
							start = cell;
							interval [0] = nodeInterval [0];
							interval [1] = nodeInterval [1];
						} else {
							interval [0] = intersection [0];
							interval [1] = intersection [1];
						}
					}

					changedInPass |= alignSegment (start, chain.lastCell, interval);
					changed |= changedInPass;
				}
			} while (changedInPass);

			perfStatStraightenChains.toggle ();
			return changed;
		}

		/// <summary>
		/// Collects the maximal chains of nodes with one incoming and one outgoing edge.
		/// </summary>
		/// <returns>a list of node lists, each with at least two nodes</returns>
		protected virtual YList collectChains () {

			perfStatCollectChains.toggle ();

			INodeMap chainMap = Maps.createIndexNodeMap (new object[graph.nodeCount]);
			YList chains = new YList ();

			for (NodeCursor nc = graph.nodes (); nc.ok; nc.next ()) {

				Node node = nc.node;

				// chainMap marks nodes already placed in a chain, so each node belongs to at most
				// one chain.
				if (chainMap.get (node) != null || !isChainNode (node))
					continue;

				// go back to the first node of the chain
				while (node.inDegree == 1 && isChainNode (node.predecessors ().node)) {
					node = node.predecessors ().node;
				}

				NodeList chain = new NodeList ();
				chain.add (node);
				chainMap.set (node, chain);

				while (node.outDegree == 1) {
					node = node.successors ().node;
					if (!isChainNode (node))
						break;
					chain.add (node);
					chainMap.set (node, chain);
				}

				// Single nodes are dropped because there is nothing to line up.
				if (chain.Count > 1)
					chains.add (chain);
			}

			perfStatCollectChains.toggle ();
			return chains;
		}

		/// <summary>
		/// Moves all nodes from first to last cell to one x-coordinate inside the given interval.
		/// </summary>
		/// <param name="first">the first cell of the segment</param>
		/// <param name="last">the last cell of the segment</param>
		/// <param name="interval">the allowed interval, unbounded sides are narrowed</param>
		/// <returns>true if a node has been moved by more than 5</returns>
		protected virtual bool alignSegment (ListCell first, ListCell last, double[] interval) {

			perfStatAlignSegment.toggle ();

			bool moved = false;

			if (first == last) {
				perfStatAlignSegment.toggle ();
				return false;
			}

			Node firstNode = (Node) first.info;
			Node lastNode = (Node) last.info;
			double position = (interval [0] + interval [1]) / 2.0;

			// An unbounded lower side is narrowed to the smallest x among the run's ends and their
			// outside neighbours, and the run is placed on that side instead of at a meaningless
			// midpoint.
			if (interval [0] <= double.MinValue) {
				interval [0] = Math.Min (graph.getCenterX (firstNode), graph.getCenterX (lastNode));
				double lower = interval [0];
				if (firstNode.inDegree == 1)
					lower = Math.Min (lower, graph.getCenterX (firstNode.predecessors ().node));
				if (lastNode.outDegree == 1)
					lower = Math.Min (lower, graph.getCenterX (lastNode.successors ().node));
				interval [0] = lower;
				if (interval [0] > interval [1])
					interval [0] = interval [1];
				position = interval [0];
			}

			// The same applies to an unbounded upper side; when both sides are unbounded, this
			// side decides the final position.
			if (interval [1] >= double.MaxValue) {
				interval [1] = Math.Max (graph.getCenterX (firstNode), graph.getCenterX (lastNode));
				double upper = interval [1];
				if (firstNode.inDegree == 1)
					upper = Math.Max (upper, graph.getCenterX (firstNode.predecessors ().node));
				if (lastNode.outDegree == 1)
					upper = Math.Max (upper, graph.getCenterX (lastNode.successors ().node));
				interval [1] = upper;
				if (interval [1] < interval [0])
					interval [1] = interval [0];
				position = interval [1];
			}

			ListCell cell = first;
			do {
				Node node = (Node) cell.info;
				// Only moves larger than 5 count as a change. This keeps straightenChains from
				// looping on tiny adjustments.
				if (!moved && Math.Abs (graph.getCenterX (node) - position) > 5.0)
					moved = true;
				graph.setCenter (node, position, graph.getCenterY (node));
				cell = cell.succ ();
			} while (cell != last.succ ());

			perfStatAlignSegment.toggle ();
			return moved;
		}

		/// <summary>
		/// Returns whether the node has exactly one incoming or one outgoing edge
		/// and at most one edge in the other direction.
		/// </summary>
		protected virtual bool isChainNode (Node node) {
			// A chain node has one edge on one side and at most one on the other, so chain ends
			// with a free side still qualify.
			if (node.inDegree == 1)
				return node.outDegree < 2;
			if (node.outDegree == 1)
				return node.inDegree < 2;
			return false;
		}

		/// <summary>
		/// Moves single nodes towards their neighbors until no node wants to move anymore.
		/// </summary>
		protected virtual void relaxNodes () {

			perfStatRelaxNodes.toggle ();

			NodeList queue = new NodeList (graph.nodes ());
			bool[] dequeued = new bool[graph.nodeCount];
			int steps = 0;

			while (!queue.isEmpty) {

				// Moves can bounce between neighbours; the step count is capped at nodeCount
				// squared, for example 100 steps for 10 nodes.
				if (steps >= graph.nodeCount * graph.nodeCount)
					break;

				steps++;
				Node node = queue.popNode ();
				dequeued [node.index] = true;

				double shift = getPreferredShift (node, node.edges ());
				shift = limitShift (node, shift);

				// Shifts within MaxTOL count as no movement, so rounding noise does not re-queue
				// neighbours.
				if (Math.Abs (shift) > MaxTOL) {
					moveNode (node, shift);

					for (NodeCursor nc = node.neighbors (); nc.ok; nc.next ()) {
						// The dequeued flag keeps a node in the queue at most once. A neighbour is
						// queued again only after it has been taken out, because the move just
						// made can change its preferred shift.
						if (dequeued [nc.node.index]) {
							dequeued [nc.node.index] = false;
							queue.addNode (nc.node);
						}
					}
				}
			}

			perfStatRelaxNodes.toggle ();
		}

		/// <summary>
		/// Moves every segment by its preferred shift, limited by its outer neighbors.
		/// </summary>
		/// <param name="segments">the segments of a block</param>
		/// <param name="direction">-1 for incoming edges, 1 for outgoing edges, 0 for both</param>
		protected virtual void moveSegments (YList segments, int direction) {

			perfStatMoveSegments.toggle ();

			for (ICursor c = segments.cursor (); c.ok; c.next ()) {

				NodeList segment = (NodeList) c.current;
				double shift = getPreferredShift (segment.cursor (), direction);

				// In a merged segment the inner nodes are already at minimal distance, so only the
				// outer node on the side of the movement can hit a neighbour.
				if (shift < 0) {
					shift = limitShift (segment.firstNode (), shift);
					moveNodes (segment.cursor (), shift);
				} else {
					shift = limitShift ((Node) segment.last, shift);
					moveNodes (segment.cursor (), shift);
				}
			}

			perfStatMoveSegments.toggle ();
		}

		/// <summary>
		/// Splits a block into segments of touching nodes that want to move together.
		/// </summary>
		/// <param name="block">the block</param>
		/// <param name="direction">-1 for incoming edges, 1 for outgoing edges, 0 for both</param>
		/// <returns>a list of node lists</returns>
		protected virtual YList splitBlock (NodeList block, int direction) {

			perfStatSplitBlock.toggle ();

			YList segments = new YList ();

			for (NodeCursor nc = block.nodes (); nc.ok; nc.next ()) {
				NodeList segment = new NodeList ();
				segment.add (nc.node);
				segments.add (segment);
			}

			bool merged;

			// Merging changes the averaged shifts, so the scan repeats until a full pass merges
			// nothing.
			do {
				merged = false;
				ListCell cell = segments.firstCell;

				while (cell != null) {

					NodeList segment = (NodeList) cell.info;
					cell = cell.succ ();

					if (cell == null)
						continue;

					NodeList nextSegment = (NodeList) cell.info;

					// Two neighbours can only merge when they already sit at their minimal
					// distance; otherwise there is room for each to move on its own.
					if (isTouching ((Node) segment.last, nextSegment.firstNode ())) {

						double shift = getPreferredShift (segment.cursor (), direction);
						double nextShift = getPreferredShift (nextSegment.cursor (), direction);

						// If the left segment wants to move right at least as much as the right
						// one, moving them apart would make them collide, so they are joined and
						// move by one averaged shift.
						if (shift >= nextShift) {
							segment.addAll (nextSegment.cursor ());
							merged = true;
							ListCell removed = cell;
							segments.removeCell (removed);
							cell = cell.succ ();
						}
					}
				}
			} while (merged);

			perfStatSplitBlock.toggle ();
			return segments;
		}

		protected virtual LayoutGraph layoutGraph {
			set {
				graph = value;
			}
		}

		/// <summary>
		/// Returns the weighted average offset of the opposite nodes of the given edges.
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="edges">the edges of the node to be considered</param>
		/// <returns>the preferred shift of the node, 0 if there is none</returns>
		protected virtual double getPreferredShift (Node node, EdgeCursor edges) {

			double weightedSum = 0.0;
			double totalWeight = 0.0;

			edges.toFirst ();

			while (edges.ok) {
				Edge edge = edges.edge;
				double weight = getEdgeWeight (edge);
				totalWeight += weight;
				weightedSum += weight * (graph.getCenterX (edge.opposite (node)) - graph.getCenterX (node));
				edges.next ();
			}

			// With no edges both sums are 0 and 0 is returned, which avoids 0/0. Example: weights
			// 1 and 2 with offsets +9 and -3 give (9 - 6) / 3 = 1.
			if (weightedSum != 0.0)
				return weightedSum / totalWeight;

			return 0.0;
		}

		/// <summary>
		/// Returns whether the two nodes are direct neighbors in their block
		/// and are placed at their minimal distance.
		/// </summary>
		protected virtual bool isTouching (Node node, Node other) {

			// MaxTOL absorbs floating-point error, so nodes placed exactly at the minimal distance
			// still count as touching.
			if (nextNodeMap.get (node) == other)
				return getMinX (other) - getMaxX (node) - MaxTOL < getDistance (node, false);

			if (previousNodeMap.get (node) == other)
				return getMinX (node) - getMaxX (other) - MaxTOL < getDistance (node, true);

			return false;
		}

		/// <summary>
		/// Limits the shift of a node so that it keeps the minimal distance to its neighbor.
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="shift">the wanted shift</param>
		/// <returns>the allowed shift</returns>
		protected virtual double limitShift (Node node, double shift) {

			perfStatLimitShift.toggle ();

			if (shift != 0.0) {
				if (shift < 0) {
					// The shift is limited so that the gap to the neighbour never drops below
					// getDistance. Example: a gap of 30 with minimum 20 allows at most -10.
					Node previous = (Node) previousNodeMap.get (node);
					if (previous != null)
						shift = Math.Max (shift, getMaxX (previous) - getMinX (node) + getDistance (node, true));
				} else {
					Node next = (Node) nextNodeMap.get (node);
					if (next != null)
						shift = Math.Min (shift, getMinX (next) - getMaxX (node) - getDistance (node, false));
				}
			}

			perfStatLimitShift.toggle ();
			return shift;
		}

		/// <summary>
		/// Returns the average preferred shift of the given nodes.
		/// </summary>
		/// <param name="nodes">the nodes</param>
		/// <param name="direction">-1 for incoming edges, 1 for outgoing edges, 0 for both</param>
		protected virtual double getPreferredShift (ICursor nodes, int direction) {

			perfStatPreferredShift.toggle ();

			int count = 0;
			double sum = 0.0;

			nodes.toFirst ();

			while (nodes.ok) {
				count++;
				Node node = (Node) nodes.current;

				if (direction == -1)
					sum += getPreferredShift (node, node.inEdges ());
				else if (direction == 0)
					sum += getPreferredShift (node, node.edges ());
				else
					sum += getPreferredShift (node, node.outEdges ());

				nodes.next ();
			}

			perfStatPreferredShift.toggle ();
			// count is at least 1 for the segments built by splitBlock, since each starts with one
			// node.
			return sum / count;
		}

		protected virtual void moveNode (Node node, double shift) {

			double x = graph.getCenterX (node) + shift;

			if (snapToGrid) {
				if (edgeNodeMap.get (node) != null)
					x = MathUtil.floor ((x + edgeGridStep / 2.0) / edgeGridStep) * edgeGridStep;
				else
					x = MathUtil.floor ((x + nodeGridStep / 2.0) / nodeGridStep) * nodeGridStep;
			}

			graph.setCenter (node, x, graph.getCenterY (node));
		}

		protected virtual void moveNodes (ICursor nodes, double shift) {

			nodes.toFirst ();

			while (nodes.ok) {
				Node node = (Node) nodes.current;
				moveNode (node, shift);
				nodes.next ();
			}
		}

		/// <summary>
		/// Sum the lengths of all the edges of all nodes, each one weighted by its edge weight
		/// </summary>
		/// <returns>The weighted sum of the length of the edges</returns>
		protected virtual double getTotalEdgesWeight () {

			perfStatTotalWeight.toggle ();

			double weight = 0.0;

			for (NodeCursor nc = graph.nodes (); nc.ok; nc.next ()) {
				for (EdgeCursor ec = nc.node.edges (); ec.ok; ec.next ()) {
					Edge edge = ec.edge;
					// Each edge is seen from both of its end nodes and so counted twice. Only the
					// change between passes is used, so the factor does not matter.
					weight += getEdgeWeight (edge) * Math.Abs (graph.getCenterX (edge.source) - graph.getCenterX (edge.target));
				}
			}

			perfStatTotalWeight.toggle ();
			return weight;
		}

		/// <summary>
		/// Returns the weight of an edge depending on how many of its end nodes belong to edges
		/// </summary>
		protected virtual double getEdgeWeight (Edge edge) {

			// Weights are 1 between two plain nodes, mixedWeight (2) for a mixed pair and
			// edgeNodesWeight (10) between two edge nodes, so edge routes are straightened first.
			if (edgeNodeMap.get (edge.source) == null) {
				if (edgeNodeMap.get (edge.target) != null)
					return mixedWeight * 1.0;
				return 1.0;
			}

			if (edgeNodeMap.get (edge.target) != null)
				return edgeNodesWeight * 1.0;

			return mixedWeight * 1.0;
		}

		/// <summary>
		/// Returns the lowest or highest center x-coordinate the node may take
		/// with respect to its neighbors in the block
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="lower">true for the lower bound, false for the upper bound</param>
		/// <returns>the bound, or double.MinValue / double.MaxValue if there is no neighbor</returns>
		protected virtual double getBound (Node node, bool lower) {

			if (lower) {
				Node previous = (Node) previousNodeMap.get (node);
				if (previous != null)
					return getMaxX (previous) + getDistance (node, true) + getLeftExtent (node);
				// MinValue and MaxValue mark an unbounded side. alignSegment checks for exactly
				// these values.
				return double.MinValue;
			}

			Node next = (Node) nextNodeMap.get (node);
			if (next != null)
				return getMinX (next) - getDistance (node, false) - getRightExtent (node);

			return double.MaxValue;
		}

		/// <summary>
		/// Gets the minimal distance between the node and its predecessor or successor
		/// </summary>
		/// <param name="node">the given node</param>
		/// <param name="toPrevious">true for the predecessor, false for the successor</param>
		/// <returns>the minimal distance, 0 if there is no such neighbor</returns>
		protected virtual double getDistance (Node node, bool toPrevious) {

			Node neighbor;

			if (toPrevious) {
				if (previousNodeMap.get (node) == null)
					return 0.0;
				neighbor = (Node) previousNodeMap.get (node);
			} else {
				if (nextNodeMap.get (node) == null)
					return 0.0;
				neighbor = (Node) nextNodeMap.get (node);
			}

			Edge edge = (Edge) edgeNodeMap.get (node);
			Edge neighborEdge = (Edge) edgeNodeMap.get (neighbor);

			// Any pair that involves a plain node uses minimalNodeDistance.
			if (edge == null || neighborEdge == null)
				return minimalNodeDistance;

			// Two edge nodes whose edges share an end node may sit closer, at
			// minimalAdjacentEdgeDistance.
			if (edge.target == neighborEdge.source || edge.target == neighborEdge.target)
				return minimalAdjacentEdgeDistance;

			return minimalEdgeDistance;
		}

		/// <summary>
		/// Initializes the neighbor maps and places the nodes of every block
		/// side by side at their minimal distances.
		/// </summary>
		/// <param name="blocks">the blocks of nodes</param>
		protected virtual void initializePositions (NodeList[] blocks) {

			perfStatInitPositions.toggle ();

			initializeBlocks (graph, blocks);

			for (int i = 0; i < blocks.Length; i++) {

				double x = 0.0;
				Node previous = null;

				for (NodeCursor nc = blocks [i].nodes (); nc.ok; nc.next ()) {

					Node node = nc.node;

					// The neighbour maps must be filled before getDistance is called for this
					// node, because getDistance reads previousNodeMap.
					if (previous != null) {
						nextNodeMap.set (previous, node);
						previousNodeMap.set (node, previous);
					}

					previous = node;
					// x moves from the previous node's right border past the minimal gap to this
					// node's center. The first node of a block gets distance 0.
					x += graph.getSize (node).width / 2.0 + getLeftBorder (node) + getDistance (node, true);

					if (snapToGrid) {
						if (edgeNodeMap.get (node) != null)
							x = MathUtil.floor ((x + edgeGridStep / 2.0) / edgeGridStep) * edgeGridStep;
						else
							x = MathUtil.floor ((x + nodeGridStep / 2.0) / nodeGridStep) * nodeGridStep;
					}

					graph.setCenter (node, x, graph.getCenterY (node));
					// x ends at this node's right border, ready for the next node.
					x += graph.getSize (node).width / 2.0 + getRightBorder (node);
				}
			}

			perfStatInitPositions.toggle ();
		}
	}
}
