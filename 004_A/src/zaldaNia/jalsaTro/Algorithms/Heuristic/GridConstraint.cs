using System;
using zaldaNia.jalsaTro.Algorithms;
using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {

	/**
	 * Constrains nodes to virtual grid points in order to layout only with orthogonal lines,
	 * which are created by connecting two virtual grid points with orthogonal lines.
	 */
	internal sealed class GridConstraint {

		/** Key for storing minimum distance instances at the data provider. */
		public static readonly String MinDistDpKey = "MIN_DIST_DP_KEY";

		/**
		 * Where graph is for the graph and gridDistance for grid buildup.
		 */
		TK graph;
		int gridDistance;

		/** Where trackers is for the node data. */
		WR trackers;
		WO sourceOrientations;
		WO targetOrientations;
		
		/** The original source points of the edges. */
		WO sourcePoints;
		/** The original target points of the edges. */
		WO targetPoints;

		/**
		 * @param tool The graph to work with.
		 * @param theGridPointDist The distance of virtual grid points.
		 */
		public GridConstraint(TK tool,int theGridPointDist) {
			
			this.graph = tool;
			this.gridDistance = theGridPointDist;
			
			this.sourceOrientations = tool.Vn();
			this.targetOrientations = tool.Vn();
			this.sourcePoints = tool.Vn();
			this.targetPoints = tool.Vn();
			
			this.trackers = tool.VP();
			tool.j(GridConstraint.MinDistDpKey,this.trackers);
		}

		/**
		 * Places the specifed node on a virtual grid point with respect to virtual grid point distance
		 * and current minimum distances of the specified node. 
		 * 
		 * @param node The node to place on a virtual grid point.
		 * @param left The distance to its left neighbour.
		 * @param above The distance to its aboveward neighbour.
		 * @param right The distance to its rightward neighbour.
		 * @param below The distance to its belowward neighbour.
		 * @return The newly created minimum distance instance which holds the new minimum distances
		 * values for the given node.
		 */
		public GridTracker Constrain(WC node,double left,double above,double right,double below) {

			// Without the tracker map no constraint is recorded and null is returned.
			if (trackers == null) {
				return null;
			}
            GridTracker tracker = new GridTracker(this, node, left, above, right, below);
			trackers.U(node, tracker);
			// Enlarges the node right away: GetPosition gives its size grown by the rounded
			// distances, and Relocate later restores the original size.
			graph.E(node, tracker.GetPosition());

			return tracker;
		}

		/**
		 * Clears the resources of this instance.
		 */
		private void ReleaseResources() {
			// Called at the end of PlaceNodes; the stored points, orientations and the provider
			// key are gone afterwards.
			graph.rD(sourceOrientations);
			graph.rD(targetOrientations);
			graph.rD(sourcePoints);
			graph.rD(targetPoints);
			graph.rI(MinDistDpKey);
			graph.ra(trackers);
			trackers = null;
		}

		/**
		 * Computes the orientation of the edge from its first two points, starting at the
		 * target end if <code>atSource</code> is <code>false</code>.
		 * 
		 * @param edge The edge to check.
		 * @param atSource If <code>true</code> then the source orientation is computed, else the target
		 * orientation.
		 * @return The computed orientation.
		 */
		private eDU ComputeOrientation(Wv edge, bool atSource) {
			
			eB points = graph.wo(edge);
			if (!atSource) {
				// Reversing the points makes the target end come first, so the same two-point test
				// serves both ends.
				points.p();
			}
			ex first = (ex)points.x();
			ex second = (ex)points.x();
			// Differing f values decide the orientation; otherwise a_ decides it.
			if (first.f != second.f) {
				if (first.f < second.f) {
					return eDU.bvx;
				}
				return eDU.bvy;
			}
			if (first.a_ < second.a_) {
				return eDU.G;
			}
			return eDU.J;
		}

		/**
		 * Stores the orientations and end points of all edges and moves every constrained
		 * node to its virtual grid point.
		 */
		public void PlaceNodes() {

			if (trackers == null) {
				return;
			}

			// Orientations and end points must be stored before any node moves, since Relocate
			// reads these saved values.
			Wm wl = graph.VA();
			while (wl.Q) {
				Wv wT = wl.M;
				sourceOrientations.U(wT,ComputeOrientation(wT,true));
				targetOrientations.U(wT,ComputeOrientation(wT,false));

				sourcePoints.U(wT,graph.wG(wT));
				targetPoints.U(wT,graph.wT(wT));

				wl.L();
			}

			WB wp = graph.VD();
			while (wp.Q) {
				WC node = wp.f;
				GridTracker tracker = (GridTracker)trackers.U(node);
				if (tracker != null) {
					tracker.Relocate();
				}
				wp.L();
			}

			ReleaseResources();
		}
		
		/**	
		 * Just the minimum distance values and the adjustment of nodes, so that the computed left,
		 * above, bottom and right distance values point to virtual grid points.
		 */
		public sealed class GridTracker {
			
			// the node to work with
			private WC node;
			// the minimum distances of the node to its neighbours and the grid
			private int[] distances;
			
			// the original position of the node
			private WT originalPosition;
		
            private readonly GridConstraint owner;
		
			/**
			 * The minimum distance for one node to its surround grid, means the distances to
			 * leftward, aboveward, rightward and belowward grid.
			 * 
			 * @param constraint The constraint this tracker belongs to.
			 * @param theNode The node where the distances are valid.
			 * @param left The distance to the left grid.
			 * @param above The distance to the above grid.
			 * @param right The distance to the right grid.
			 * @param below The distance to the bottom grid.
			 */
			public GridTracker(GridConstraint constraint, WC theNode, double left, double above, double right, double below) {

				owner = constraint;
				node = theNode;
				
				this.distances = new int[4];
				int tmpLeft = Ji.Sj.J(0,Wi.yE(evq.J(left,'Ƙ',507)),'Ù',174);
				int tmpUp = Ji.Sj.J(0,Wi.yE(evq.J(above,'~',29)),'Ǚ',430);
				int tmpRight = Ji.Sj.J(0,Wi.yE(evq.J(right,'\u0382',993)),'Ǻ',397);
				int tmpDown = Ji.Sj.J(0,Wi.yE(evq.J(below,'ʨ',715)),'͐',807);

				int leftPad;
				// Each distance is rounded up to the next multiple of gridDistance; an exact
				// multiple gets no padding.
				if (tmpLeft%owner.gridDistance != 0) {
					leftPad = (owner.gridDistance)-(tmpLeft%owner.gridDistance);
				} else {
					leftPad = 0;
				}

				int upPad;
				if (tmpUp%owner.gridDistance != 0) {
					upPad = (owner.gridDistance)-(tmpUp%owner.gridDistance);
				} else {
					upPad = 0;
				}

				// Left plus above must be an even number of grid units; if odd, one more grid unit
				// goes to the smaller pad. Example: grid 10, left 13, above 25 give pads 7 and 5,
				// sum 50 is 5 units, so above becomes 40.
				if ((tmpLeft+leftPad+tmpUp+upPad)/owner.gridDistance % 2 == 1) {
					if (leftPad <= upPad) {
						leftPad += owner.gridDistance;
					} else {
						upPad += owner.gridDistance;
					}
				}

				int rightPad;
				if (tmpRight%owner.gridDistance != 0) {
					rightPad = (owner.gridDistance)-(tmpRight%owner.gridDistance);
				} else {
					rightPad = 0;
				}

				int downPad;
				if (tmpDown%owner.gridDistance != 0) {
					downPad = (owner.gridDistance)-(tmpDown%owner.gridDistance);
				} else {
					downPad = 0;
				}

				// Same even-sum rule for right plus below.
				if ((tmpRight+rightPad+tmpDown+downPad)/owner.gridDistance % 2 == 1) {
					if (rightPad <= downPad) {
						rightPad += owner.gridDistance;
					} else {
						downPad += owner.gridDistance;
					}
				}

				distances[0] = tmpLeft+leftPad;
				distances[1] = tmpUp+upPad;
				distances[2] = tmpRight+rightPad;
				distances[3] = tmpDown+downPad;
				
				// save the original size, which Relocate restores
				this.originalPosition = owner.graph.wm(theNode);
			}

			//@return The distance to the left grid.
			[System.Runtime.CompilerServices.SpecialName]
			public int GetLeft() {
				return distances[0];
			}
			//@return The distance to the above grid.
			[System.Runtime.CompilerServices.SpecialName]
			public int GetAbove() {
				return distances[1];
			}
			
			//@return The distance to the right grid.
			[System.Runtime.CompilerServices.SpecialName]
			public int GetRight() {
				return distances[2];
			}
			
			//@return The distance to the bottom grid.
			[System.Runtime.CompilerServices.SpecialName]
			public int GetBelow() {
				return distances[3];
			}
		
			//@return The size of the node grown by the minimum distances (not a position).
			[System.Runtime.CompilerServices.SpecialName]
			public WT GetPosition() {

				TK m = (TK)(node.p);
				double a = m.wd(node);
				double b = m.wu(node);
				// Left and above are added to b, right and below to a.
				for (int c = 0; c < distances.Length; c++) {
					if (c == 0 || c == 1) {
						b += distances[c];
					} else {
						a += distances[c];
					}
				}
				return new WT(a,b);
			}
			
			/**
			 * Sets the new position where the minimum distances point to. Mainly, each
			 * node is placed to a virtual grid point.
			 */
			public void Relocate() {

				// A node whose four distances are all zero is left untouched.
				if (!IsConstrained()) {
					return;
				}

				ex a = owner.graph.wH(node);
				ex mx = new ex(a.f+GetRight(),a.a_+GetLeft());
				// Constrain enlarged the node by the distances; it gets its original size back and
				// is moved by the right and left distances, so it sits inside the enlarged box.
				owner.graph.E(node,originalPosition);
				owner.graph.m(node,mx);
			
				Wm b = node.Yg();
				while(b.Q) {
					Wv c = b.M;
					ex d = (ex)owner.sourcePoints.U(c);
					eDU art = (eDU)owner.sourceOrientations.U(c);
					// Each edge source is moved from its saved point along its stored orientation
					// by the matching distance.
					if (art.ed(eDU.J)) {
						owner.graph.D(c,new ex(d.f,d.a_+GetLeft()));
					} else if (art.ed(eDU.G)) {
						owner.graph.D(c,new ex(d.f,d.a_-GetAbove()));
					} else if (art.ed(eDU.bvy)) {
						owner.graph.D(c,new ex(d.f+GetRight(),d.a_));
					} else if (art.ed(eDU.bvx)) {
						owner.graph.D(c,new ex(d.f-GetBelow(),d.a_));
					}
					b.L();
				}
			
				Wm e = node.YE();
				while(e.Q) {
					Wv f = e.M;
					ex g = (ex)owner.targetPoints.U(f);
					eDU art = (eDU)owner.targetOrientations.U(f);
			
					// Target ends are moved the same way from their saved points.
					if (art.ed(eDU.J)) {
						owner.graph.A(f,new ex(g.f,g.a_+GetLeft()));
					} else if (art.ed(eDU.G)) {
						owner.graph.A(f,new ex(g.f,g.a_-GetAbove()));
					} else if (art.ed(eDU.bvy)) {
						owner.graph.A(f,new ex(g.f+GetRight(),g.a_));
					} else if (art.ed(eDU.bvx)) {
						owner.graph.A(f,new ex(g.f-GetBelow(),g.a_));
					}
					e.L();
				}
			}
			
			//@return The original size of the current node.
			[System.Runtime.CompilerServices.SpecialName]
			public WT GetOriginalPosition() {
				return originalPosition;
			}
	
			/**
			 * Computes the wether the node is constrained or not.
			 * 	 @return <code>True</code> if the node is constrained to a virtual grid point,
			 * <code>false</code> else.
			 */
			public bool IsConstrained() {
				int i;
				for(i = 0;i < distances.Length;i++) {
					if (distances[i] > 0) return true;
				}
				return false;
			}
		}
	};
};
