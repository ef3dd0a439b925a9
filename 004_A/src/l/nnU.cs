using System;
namespace l {
	/// <summary>
	/// Simulation state of the organic layout.
	/// </summary>
	/// <remarks>
	/// Holds the data associated with each node (position, size and mass) and with each edge,
	/// and keeps running sums of the node positions and masses from which statistics are derived.
	/// Listeners are notified whenever a node location changes.
	/// </remarks>
	internal sealed class nnU : nDR {
		protected int a;

		// how many nodes we have
		private int nodeCount;

		private int graphStamp;
		private nng meanPosition;

		// sums of the node positions and of their squares
		private nng positionSum;
		private nng squaredPositionSum;

		// sums of the node masses and of their squares
		private double massSum;
		private double squaredMassSum;

		// mean mass per node
		private double meanMass;

		// the graph to calculate!
		private pn layoutGraph;

		// maps for accessing the associated node and edge data
		private DC nodeDataMap;
		private Ds edgeDataMap;
		private DX listeners;

		public nnU(pn graph) {
			meanPosition = new nDf();
			positionSum = new nDf();
			squaredPositionSum = new nDf();
			listeners = new DB();
			layoutGraph = graph;
			nodeDataMap = graph.EX();
			edgeDataMap = graph.EM();
			Initialize();
		}

		/// <summary>
		/// Adds a modification listener.
		/// </summary>
		/// <param name="listener">The <see cref="npK"/> to install</param>
		public void eV(npK listener) {
			listeners.Add(listener);
		}

		/// <summary>
		/// Removes a modification listener.
		/// </summary>
		/// <param name="listener">The <see cref="npK"/> to remove</param>
		public void ey(npK listener) {
			int ix = listeners.IndexOf(listener);
			if (ix < 0) {
				return;
			}
			listeners.Remove(ix);
		}

		/// <summary>
		/// Notifies all added listeners that the location of a node has changed.
		/// </summary>
		internal void y(nna node, double oldX, double oldY, double oldZ, double newX, double newY, double newZ) {
			if (!listeners.S) {
				npz.ArN arN = new npz.ArN(this, node, oldX, oldY, oldZ, newX, newY, newZ);
				npK[] modificationListeners = new npK[listeners.i];
				((Dy)listeners).s(modificationListeners);
				for (int i = 0; i < modificationListeners.Length; i++) {
					modificationListeners[i].d(arN);
				}
			}
		}

		/// <summary>
		/// Creates the data of all nodes and initializes the mass sums.
		/// </summary>
		private void CreateNodeData(pn graph) {
			DM nodeCursor = graph.Eu();
			while (nodeCursor.r) {
				DH node = nodeCursor.c;
				nodeDataMap.U(node, ey(node));
				nodeCursor.e();
			}
			// Every new node data starts with mass 0.9, so the sums are set in closed form instead
			// of being read back per node: for 10 nodes the mass sum is 9 and the squared sum is
			// 8.1.
			massSum = nodeCount * 0.9;
			squaredMassSum = 0.81 * nodeCount;
			// Must follow the sum updates, because the mean mass is derived from the mass sum and
			// the node count.
			F();
		}

		private void CreateEdgeData(pn graph) {
			Di edgeCursor = graph.EC();
			while (edgeCursor.r) {
				Dp edge = edgeCursor.T;
				edgeDataMap.U(edge, NewEdgeData(edge));
				edgeCursor.e();
			}
		}

		/// <summary>
		/// Advances the iteration counter, then rebuilds the node statistics before filling in
		/// missing edge data, because new edge data looks up the node data of both end nodes.
		/// </summary>
		protected internal void Y() {
			a++;
			UpdateNodeStatistics();
			UpdateEdgeData();
		}

		/// <summary>
		/// Creates the data of all edges that have none yet.
		/// </summary>
		private void UpdateEdgeData() {
			// The stamp is taken from the graph before the edges are scanned, so it records the
			// graph state this data was last synchronized with.
			graphStamp = layoutGraph.C;
			Di edgeCursor = layoutGraph.EC();
			while (edgeCursor.r) {
				Dp edge = edgeCursor.T;
				nDK edgeData = (nDK)edgeDataMap.l(edge);
				// Existing edge data is kept, so spacing values set earlier survive; only edges
				// added since the last update get fresh data.
				if (edgeData == null) {
					edgeData = NewEdgeData(edge);
					edgeDataMap.U(edge, edgeData);
				}
				edgeCursor.e();
			}
		}

		private nnU.AYO NewEdgeData(Dp edge) {
			return new nnU.AYO(this, edge);
		}

		/// <summary>
		/// Initializes some variables needed during the iteration.
		/// In particular, the position and mass sums are recomputed.
		/// </summary>
		private void UpdateNodeStatistics() {
			// All sums are rebuilt from scratch here, which discards any drift from the
			// incremental updates done by the node setters.
			nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph)layoutGraph).R;
			massSum = 0d;
			squaredMassSum = 0d;
			positionSum.iH();
			squaredPositionSum.iH();
			DM nodeCursor = layoutGraph.Eu();
			while (nodeCursor.r) {
				DH node = nodeCursor.c;
				nnU.AYY nb = (nnU.AYY)nodeDataMap.l(node);
				bool created = nb == null;
				// Nodes added after construction get their data lazily here; creating it places
				// the node at the center of its layout, which already adds it to the position sums.
				if (nb == null) {
					nb = this.ey(node);
					nodeDataMap.U(node, nb);
				}
				double mass = nb.h6();
				massSum += mass;
				squaredMassSum += mass * mass;
				nnT position = nb.h0();
				if (!created) {
					positionSum.Un(position);
					double x = position.ex();
					// The squared sums are kept per axis, so each coordinate is squared and added
					// on its own component.
					squaredPositionSum.ey(squaredPositionSum.ex() + x * x);
					double y = position.ez();
					squaredPositionSum.e0(squaredPositionSum.ez() + y * y);
					double z = position.e1();
					squaredPositionSum.e2(squaredPositionSum.e1() + z * z);
				}
				nodeCursor.e();
			}
			// Recomputes the mean mass from the fresh mass sum and node count.
			F();
		}

		protected nnU.AYY ey(DH node) {
			return new nnU.AYY(this, node);
		}

		/// <summary>
		/// Actual iteration counter held by this engine.
		/// </summary>
		/// <value>
		/// the number of the current iteration.
		/// </value>
		[System.Runtime.CompilerServices.SpecialName]
		public int de() {
			return a;
		}

		/// <summary>
		/// Gets the statistic of the node masses computed from the node count,
		/// the sum of the masses and the sum of their squares.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double df() {
			// The statistics use the graph's Q value as the count, not the cached node count, so
			// they follow the graph even before the next update.
			return nDz.k(layoutGraph.Q, massSum, squaredMassSum);
		}

		/// <summary>
		/// Gets the statistic of the node x coordinates computed from the node count,
		/// their sum and the sum of their squares.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double dg() {
			return nDz.k(layoutGraph.Q, positionSum.ex(), squaredPositionSum.ex());
		}

		/// <summary>
		/// Gets the statistic of the node y coordinates computed from the node count,
		/// their sum and the sum of their squares.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double dh() {
			return nDz.k(layoutGraph.Q, positionSum.ez(), squaredPositionSum.ez());
		}

		/// <summary>
		/// Gets the statistic of the node z coordinates computed from the node count,
		/// their sum and the sum of their squares.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double di() {
			return nDz.k(layoutGraph.Q, positionSum.e1(), squaredPositionSum.e1());
		}

		internal void F() {
			// An empty graph gives a mean mass of 0 instead of dividing by zero.
			if (nodeCount <= 0) {
				meanMass = 0d;
			} else {
				meanMass = massSum / nodeCount;
			}
		}

		/// <summary>
		/// Gets the mean position of all nodes.
		/// </summary>
		/// <returns>the mean position; the same instance is reused by every call.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public nnT dj() {
			// Fills and returns the shared instance, so a caller holding an earlier result sees it
			// overwritten.
			meanPosition.ey(dk());
			meanPosition.e0(dl());
			meanPosition.e2(dm());
			return meanPosition;
		}

		/// <summary>
		/// Get the mean x coordinate among all nodes.
		/// </summary>
		/// <returns>the mean x coordinate, or 0 if there are no nodes</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double dk() {
			if (nodeCount <= 0) {
				return 0d;
			}
			return positionSum.ex() / nodeCount;
		}

		/// <summary>
		/// Get the mean y coordinate among all nodes.
		/// </summary>
		/// <returns>the mean y coordinate, or 0 if there are no nodes</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double dl() {
			if (nodeCount <= 0) {
				return 0d;
			}
			return positionSum.ez() / nodeCount;
		}

		/// <summary>
		/// Get the mean z coordinate among all nodes.
		/// </summary>
		/// <returns>the mean z coordinate, or 0 if there are no nodes</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double dm() {
			if (nodeCount <= 0) {
				return 0d;
			}
			return positionSum.e1() / nodeCount;
		}

		/// <summary>
		/// Gets the data associated with the given node.
		/// </summary>
		/// <param name="node">the node to find out</param>
		/// <returns>the internally held node data, or <c>null</c> if there is none.</returns>
		public nna eB(DH node) {
			return (nna)nodeDataMap.l(node);
		}

		/// <summary>
		/// Gets the data associated with the given node.
		/// </summary>
		/// <param name="node">the node to find out</param>
		/// <returns>the internally held node data, or <c>null</c> if there is none.</returns>
		public nnU.AYY eV(DH node) {
			return (nnU.AYY)nodeDataMap.l(node);
		}

		/// <summary>
		/// The node count must be set before the node data is created, because the initial mass
		/// sums are derived from it.
		/// </summary>
		private void Initialize() {
			graphStamp = layoutGraph.C;
			nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph)layoutGraph).R;
			CreateNodeData(layoutGraph);
			// Edge data is created after node data, because each edge data resolves the node data
			// of its source and target in its constructor.
			CreateEdgeData(layoutGraph);
		}

		/// <summary>
		/// Copies the current node positions into the node layouts of the graph.
		/// </summary>
		public void N() {
			DM nodeCursor = layoutGraph.Eu();
			while (nodeCursor.r) {
				DH node = nodeCursor.c;
				nnU.AYY nb = this.eV(node);
				pj ni = layoutGraph.nC(node);
				// Positions are node centers, while the layout takes the upper left corner, so
				// half the width and height are subtracted: a 30 by 20 node centered at (100, 50)
				// is placed at (85, 40).
				ni.a(nb.h1() - ni.d / 2d, nb.h2() - ni.A / 2d);
				nodeCursor.e();
			}
		}

		internal int E() {
			return graphStamp;
		}

		/// <summary>
		/// Gets the actual <see cref="pn"/>.
		/// </summary>
		/// <returns>the actual <see cref="pn"/>.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public pn @do() {
			return layoutGraph;
		}

		/// <summary>
		/// Gets the mean mass per node.
		/// </summary>
		/// <returns>the mean mass per node.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double dp() {
			return meanMass;
		}

		/// <summary>
		/// Gets the number of nodes.
		/// </summary>
		/// <returns>the amount of nodes we iterate over.</returns>
		public int iM() {
			return nodeCount;
		}

		/// <summary>
		/// Ratio of the y statistic to the x statistic; the doubling cancels out, and an x
		/// statistic of 0 yields an infinite or NaN result.
		/// </summary>
		public double q() {
			double o2 = dh() * 2d;
			double o1 = dg() * 2d;
			double o3 = o2 / o1;
			return o3;
		}

		/// <summary>
		/// Gets the data associated with the given edge.
		/// </summary>
		/// <param name="edge">the edge to find out</param>
		/// <returns>the internally held edge data, or <c>null</c> if there is none.</returns>
		public nDK el(Dp edge) {
			return (nDK)edgeDataMap.l(edge);
		}

		/// <summary>
		/// Gets the data associated with the given edge.
		/// </summary>
		/// <param name="edge">the edge to find out</param>
		/// <returns>the internally held edge data, or <c>null</c> if there is none.</returns>
		public nnU.AYO eV(Dp edge) {
			return (nnU.AYO)edgeDataMap.l(edge);
		}

		public void u(pn graph) {
			// Only the graph this state was built for may be disposed, because its node and edge
			// maps are handed back to that graph.
			if ((object)graph != (object)layoutGraph) {
				throw new System.InvalidOperationException();
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(nodeDataMap);
			// The maps and the graph are cleared, so any later access through this instance fails.
			nodeDataMap = null;
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(edgeDataMap);
			edgeDataMap = null;
			layoutGraph = null;
		}

		/// <summary>
		/// Per-node simulation data. Changing its position or mass keeps the owner's running sums
		/// up to date.
		/// </summary>
		public sealed class AYY : nna {
			private nng position = new nDf();
			private double width;
			private double height;
			private nng force = new nDf();
			private DH node;
			private double auxiliaryValue;
			private double radius;
			private nna associate;
			private short state;

			private double secondaryValue;

			private readonly nnU owner;

			/// <summary>
			/// The default mass matches the 0.9 the owner assumes when it initializes the mass
			/// sums.
			/// </summary>
			private double mass = 0.9;

			internal AYY(nnU owner, DH node) {
				this.owner = owner;
				this.node = node;
				// Takes size and center from the node layout; this runs while the owner's data map
				// is being filled, so it must not look up other node data.
				Y();
			}

			/// <summary>
			/// Gets whether this instance has an associate.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public bool hw() {
				return !(associate == null);
			}

			/// <summary>
			/// Gets whether this instance is both active and a root node.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public bool hx() {
				// True only when exactly the active bit (1) and the root bit (2) are set, with no
				// other bit.
				return state == 3;
			}

			/// <summary>
			/// Sets whether this instance resembles a root node.
			/// </summary>
			/// <param name="value">new value for being a root node</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void b(bool value) {
				if (value) {
					state |= 2;
				} else {
					// -3 clears only bit 2 and keeps the active bit; the -2 below clears only bit
					// 1.
					state &= -3;
				}
			}

			/// <summary>
			/// Gets the associate of this instance.
			/// </summary>
			/// <returns>
			/// the value of the associate.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public nna hy() {
				return associate;
			}

			/// <summary>
			/// Modifies the value of the associate.
			/// </summary>
			/// <param name="value">the new value for the associate</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void a(nna value) {
				associate = value;
			}

			/// <summary>
			/// Tells whether any state flag of this instance is set.
			/// </summary>
			/// <returns><c>true</c> iff a state flag is set.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public bool hz() {
				return !(state == 0);
			}

			/// <summary>
			/// Modifies the value of the activity state telling whether this instance is
			/// shown (active) or not.
			/// </summary>
			/// <param name="value">the new activity state</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void a(bool value) {
				if (value) {
					state |= 1;
				} else {
					state &= -2;
				}
			}

			public void Y() {
				pj ni = owner.layoutGraph.nC(node);
				E(ni.d, ni.A);
				u(ni.E + ni.d / 2d, ni.w + ni.A / 2d, 0d);
			}

			public void E(double newWidth, double newHeight) {
				width = newWidth;
				height = newHeight;
				UpdateRadius();
			}

			private void UpdateRadius() {
				// Mean of the half width and half height: a 40 by 20 node gets a radius of 15.
				radius = (width + height) / 4d;
			}

			public void o() {
				UpdateRadius();
			}

			/// <summary>
			/// Adjusts the owner's sums by the difference between the old and new value, so the
			/// statistics stay current between full recomputations.
			/// </summary>
			private void UpdateXSums(double oldValue, double newValue) {
				owner.positionSum.ey(owner.positionSum.ex() - oldValue + newValue);
				owner.squaredPositionSum.ey(owner.squaredPositionSum.ex() + (newValue * newValue - oldValue * oldValue));
			}

			private void UpdateYSums(double oldValue, double newValue) {
				owner.positionSum.e0(owner.positionSum.ez() - oldValue + newValue);
				owner.squaredPositionSum.e0(owner.squaredPositionSum.ez() + (newValue * newValue - oldValue * oldValue));
			}

			private void UpdateZSums(double oldValue, double newValue) {
				owner.positionSum.e2(owner.positionSum.e1() - oldValue + newValue);
				owner.squaredPositionSum.e2(owner.squaredPositionSum.e1() + (newValue * newValue - oldValue * oldValue));
			}

			public void u(double x, double y, double z) {
				// The old coordinates are saved before anything changes, because listeners are
				// told both the old and the new location.
				double oldX = position.ex();
				double oldY = position.ez();
				double oldZ = position.e1();
				// Each sum update must read the coordinate before it is overwritten; swapping the
				// update and the assignment would leave the sums unchanged.
				UpdateXSums(position.ex(), x);
				position.ey(x);
				UpdateYSums(position.ez(), y);
				position.e0(y);
				UpdateZSums(position.e1(), z);
				position.e2(z);
				// Listeners are notified only after all three axes are updated, so they never see
				// a half-moved node.
				owner.y(this, oldX, oldY, oldZ, x, y, z);
			}

			/// <summary>
			/// Gets the current position.
			/// </summary>
			/// <returns>the current position.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public nnT h0() {
				return position;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void c(nnT d) {
				u(d.ex(), d.ez(), d.e1());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void g(double d) {
				double oldx = position.ex();
				UpdateXSums(position.ex(), d);
				position.ey(d);
				// Only x changes here; the current y and z are passed as both the old and the new
				// values.
				owner.y(this, oldx, position.ez(), position.e1(), d, position.ez(), position.e1());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void f(double d) {
				double oldy = position.ez();
				UpdateYSums(position.ez(), d);
				position.e0(d);
				owner.y(this, position.ex(), oldy, position.e1(), position.ex(), d, position.e1());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void b(double d) {
				double oldz = position.e1();
				UpdateZSums(position.e1(), d);
				position.e2(d);
				owner.y(this, position.ex(), position.ez(), oldz, position.ex(), position.ez(), d);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double h1() {
				return position.ex();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double h2() {
				return position.ez();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double h3() {
				return position.e1();
			}

			/// <summary>
			/// Gets the height of the node.
			/// </summary>
			/// <returns>
			/// the height of the node.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double h4() {
				return height;
			}

			/// <summary>
			/// Gets the width of the node.
			/// </summary>
			/// <returns>
			/// the width of the node.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double h5() {
				return width;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double h6() {
				return mass;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void e(double newMass) {
				// The sums are adjusted using the previous mass, so this must run before the field
				// is overwritten.
				UpdateMassSums(mass, newMass);
				mass = newMass;
			}

			private void UpdateMassSums(double oldValue, double newValue) {
				owner.massSum += newValue - oldValue;
				owner.squaredMassSum += newValue * newValue - oldValue * oldValue;
				owner.F();
			}

			/// <summary>
			/// Resets the accumulated force.
			/// </summary>
			public void F() {
				force.iH();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public nnT h7() {
				return force;
			}

			public void d(nnT value) {
				// Adds to the accumulated force; F resets it between iterations.
				force.Un(value);
			}

			/// <summary>
			/// Moves this instance by the given offset.
			/// </summary>
			/// <param name="offset">the offset to translate by</param>
			public void b(nnT offset) {
				// The offset is relative, so it is added to the current position and then routed
				// through u to keep the sums and listeners in step.
				u(offset.ex() + position.ex(), offset.ez() + position.ez(), offset.e1() + position.e1());
			}

			/// <summary>
			/// Moves this instance to the given position.
			/// </summary>
			/// <param name="target">where to translate to</param>
			public void a(nnT target) {
				u(target.ex(), target.ez(), target.e1());
			}

			/// <summary>
			/// Gets the node this data belongs to.
			/// </summary>
			/// <returns>the node this data belongs to.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public DH h8() {
				return node;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double h9() {
				return auxiliaryValue;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void d(double d) {
				auxiliaryValue = d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double ia() {
				return radius;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(double d) {
				radius = d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double ib() {
				return secondaryValue;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void c(double d) {
				secondaryValue = d;
			}

			/// <summary>
			/// Tells the leftmost x coordinate of the instance.
			/// </summary>
			/// <returns>a <c>double</c> value, specifying the minimal x
			/// value this instance resides in.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double ic() {
				return h1() - width / 2d;
			}

			/// <summary>
			/// Tells the rightmost x coordinate of the instance.
			/// </summary>
			/// <returns>a <c>double</c> value, specifying the maximal x
			/// value this instance resides in.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double id() {
				return h1() + width / 2d;
			}

			/// <summary>
			/// Tells the topmost y coordinate of the instance.
			/// </summary>
			/// <returns>a <c>double</c> value, specifying the minimal y
			/// value this instance resides in.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double ie() {
				return h2() - height / 2d;
			}

			/// <summary>
			/// Tells the bottommost y coordinate of the instance.
			/// </summary>
			/// <returns>a <c>double</c> value, specifying the maximal y
			/// value this instance resides in.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double @if() {
				return h2() + height / 2d;
			}

			/// <summary>
			/// Returns the mutable force vector itself, not a copy.
			/// </summary>
			internal nng k() {
				return force;
			}
		}

		/// <summary>
		/// Data associated with an edge.
		/// </summary>
		public sealed class AYO : nDK {
			private Dp edge;
			private nnU.AYY source;

			private nnU.AYY target;

			private nng difference = new nDf();

			private readonly nnU owner;

			/// <summary>
			/// Default gap that am adds to the sum of both end radii.
			/// </summary>
			private double spacing = 50d;

			internal AYO(nnU owner, Dp edge) {
				this.owner = owner;
				this.edge = edge;
				// The end node data is resolved once; if it does not exist yet, these fields stay
				// null and am fails.
				source = this.owner.eV(edge.d);
				target = this.owner.eV(edge.A);
			}

			/// <summary>
			/// Gets the spacing that is added to the radii of the end nodes.
			/// </summary>
			/// <returns>the spacing value.</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public double al() {
				return spacing;
			}

			/// <summary>
			/// Sets the spacing that is added to the radii of the end nodes.
			/// </summary>
			/// <param name="value">the spacing value</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value) {
				spacing = value;
			}

			/// <summary>
			/// Gets the sum of the radii of the end nodes and the spacing.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double am() {
				// Example: radii 15 and 10 with the default spacing of 50 give 75.
				return source.ia() + target.ia() + spacing;
			}

			/// <summary>
			/// Gets the edge this data belongs to.
			/// </summary>
			/// <returns>
			/// the edge.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public Dp a() {
				return edge;
			}

			/// <summary>
			/// Gets the source node of the edge.
			/// </summary>
			/// <returns>the source node.</returns>
			public DH m() {
				return edge.d;
			}

			/// <summary>
			/// Gets the target node of the edge.
			/// </summary>
			/// <returns>the target node.</returns>
			public DH q() {
				return edge.A;
			}

			/// <summary>
			/// Gets the data of the source node.
			/// </summary>
			/// <returns>the data of the source node.</returns>
			internal nnU.AYY v() {
				return source;
			}

			/// <summary>
			/// Gets the data of the target node.
			/// </summary>
			/// <returns>the data of the target node.</returns>
			internal nnU.AYY r() {
				return target;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public nna an() {
				return source;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public nna ao() {
				return target;
			}

			/// <summary>
			/// Calculates a value from the difference vector between the
			/// source and target node positions.
			/// </summary>
			public double I() {
				nnT sourcePosition = source.h0();
				// Writes the source-to-target difference into the reused vector, so each call
				// overwrites the previous result.
				sourcePosition.@is(target.h0(), difference);
				return nfX.ATh.E(difference.iC(), 'ɼ', 555);
			}
		}
	}
}
