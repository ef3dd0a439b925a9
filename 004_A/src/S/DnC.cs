namespace S {
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// Keeps the direction of each edge and the first incoming and first outgoing edge
	/// of each node in the circular order of a planar embedding.
	/// </summary>
	internal sealed class DnC : DjL {
		protected eX nodeInformation;
		protected eL edgeDirections;
		protected DuC planarInformation;
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		public DnC(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			planarInformation = null;
			this.graph = null;
			this.graph = graph;
			nodeInformation = graph.pN();
			edgeDirections = graph.pb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(DuC information) {
			planarInformation = information;
			information.b(this);
		}

		public void W() {
			graph.DX(nodeInformation);
			graph.DQ(edgeDirections);
		}

		public void dT(eP node, Dz edge) {
			GetNodeInformation(node).SetFirstInEdge(edge);
		}

		public void E(eP node, Dz edge) {
			GetNodeInformation(node).SetFirstOutEdge(edge);
		}

		public Dz a(eP node) {
			return GetNodeInformation(node).GetFirstInEdge();
		}

		public Dz J(eP node) {
			return GetNodeInformation(node).GetFirstOutEdge();
		}

		public int a(Dz edge) {
			return edgeDirections.m(edge);
		}

		public void dT(Dz edge, int direction) {
			edgeDirections.G(edge, direction);
		}

		public void wd(Dz edge, Dz[] edges) {
			// The edge is being replaced by the given chain; each piece inherits the edge's
			// direction and each piece's reverse gets the opposite one.
			eP source = edge.c;
			eP target = edge.J;
			int direction = edgeDirections.m(edge);
			int oppositeDirection = OppositeDirection(direction);
			for (int i = 0; i < edges.Length; i++) {
				edgeDirections.G(edges[i], direction);
				edgeDirections.G(((DLq) planarInformation).H(edges[i]), oppositeDirection);
			}
			Dz reverse = ((DLq) planarInformation).H(edge);
			Dz first = edges[0];
			Dz lastReverse = ((DLq) planarInformation).H(edges[edges.Length - 1]);
			// If the replaced edge was a node's first in or out edge, the first piece of the chain
			// takes over that role at the source, and the reverse of the last piece at the target.
			if (edge == a(source))
				dT(source, first);
			if (edge == J(source))
				E(source, first);
			// Without a reverse edge the target's first edges are left untouched.
			if (reverse != null) {
				if (reverse == a(target))
					dT(target, lastReverse);
				if (reverse == J(target))
					E(target, lastReverse);
			}
		}

		public void wf(Dz[] edges, Dz edge) {
			// Opposite of the split: the given chain collapses back into one edge, so first-edge
			// entries that pointed at the chain's first piece or at the last piece's reverse
			// move to the edge or its reverse.
			Dz reverse = ((DLq) planarInformation).H(edge);
			Dz first = edges[0];
			Dz secondReverse = ((DLq) planarInformation).H(edges[edges.Length - 1]);
			if (first == J(first.c))
				E(first.c, edge);
			if (first == a(first.c))
				dT(first.c, edge);
			if (secondReverse == J(secondReverse.c))
				E(secondReverse.c, reverse);
			if (secondReverse == a(secondReverse.c))
				dT(secondReverse.c, reverse);

			// The merged edge copies the direction of the chain's first piece, and its reverse
			// gets the opposite, so the pair stays consistent.
			edgeDirections.G(edge, edgeDirections.m(first));
			edgeDirections.G(reverse, OppositeDirection(edgeDirections.m(edge)));
		}

		public void Se(Dz edge, DRG[] before, DRG[] after) {
			// Only keeps the reverse edge opposite to the edge; the before and after arrays are
			// not read.
			int direction = edgeDirections.m(edge);
			edgeDirections.G(((DLq) planarInformation).H(edge), OppositeDirection(direction));
		}

		public void Sd(Dz edge, DRG[] before, DRG[] after) {
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Db e() {
			return new DirectionProvider(this);
		}

		/// <summary>
		/// Checks that exactly one node has only edges of direction 2 and
		/// exactly one node has only edges of direction 1.
		/// </summary>
		public bool L() {
			int sourceCount = 0;
			int sinkCount = 0;

			eR nodes = graph.pL();

			// A node with no directed edges, or with both directions, counts as neither source nor
			// sink.
			while(nodes.L) {
				eP node = nodes.A;
				int firstDirectionCount = 0;
				int secondDirectionCount = 0;

				eD edges = node.I();
				while(edges.L) {
					int direction = a(edges.h);
					if(direction == 1)
						firstDirectionCount++;
					else if(direction == 2)
						secondDirectionCount++;
					((Df) edges).h();
				}

				if(firstDirectionCount == 0 && secondDirectionCount > 0)
					sourceCount++;
				else if(firstDirectionCount > 0 && secondDirectionCount == 0)
					sinkCount++;
				nodes.h();
			}

			// Any other count, including zero, means the orientation is not a single-source,
			// single-sink graph.
			if(sourceCount != 1)
				return false;
			if(sinkCount != 1)
				return false;

			return true;
		}

		/// <summary>
		/// The two excluded nodes are skipped, so their first edges stay as they are.
		/// </summary>
		public void dT(eP excludedFirst, eP excludedSecond) {
			zaldaNia.jalsaTro.Algorithms.Graph embeddedGraph = planarInformation.k();

			eR nodes = embeddedGraph.pL();
			while(nodes.L) {
				if(!Dnv.e<object, object>(excludedFirst, nodes.A, 962, 'τ') && !Dnv.e<object, object>(excludedSecond, nodes.A, 883, '͵')) {
					eD edges = nodes.A.I();
					// Skips leading edges without direction; the direction found first decides
					// which kind of edge is searched for first.
					while(edges.L && edgeDirections.m(edges.h) == 0)
						edges.Ob();

					int firstDirection = edgeDirections.m(edges.h);
					int otherDirection;
					if(firstDirection == 2)
						otherDirection = 1;
					else
						otherDirection = 2;

					// After the first change of direction in the circular order, that edge becomes
					// the first edge of its kind; then the next change back sets the first edge of
					// the other kind. Direction 2 is stored as first in, anything else as first
					// out.
					while(edges.L && edgeDirections.m(edges.h) != otherDirection)
						edges.Ob();
					if(edgeDirections.m(edges.h) == 2)
						dT(nodes.A, edges.h);
					else
						E(nodes.A, edges.h);

					while(edges.L && edgeDirections.m(edges.h) != firstDirection)
						edges.Ob();
					if(edgeDirections.m(edges.h) == 2)
						dT(nodes.A, edges.h);
					else
						E(nodes.A, edges.h);
				}
				nodes.h();
			}
		}

		public string J() {
			System.Text.StringBuilder builder = 
				new System.Text.StringBuilder("\n");
			eR nodes = planarInformation.k().pL();
			while(nodes.L) {
				eP node = nodes.A;
				DLP.NXB.q<string, System.Text.StringBuilder>(builder, DLP.NXB.n(new object[] { "Node: ", node, " First Incoming: ", a(node), " First Outgoing: ", J(node), "\n" }, 685, 674), 39, 40);
				nodes.h();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns the direction of the reversed edge for the given direction.
		/// </summary>
		private static int OppositeDirection(int direction) {
			// Direction 0 (no direction) maps to itself; any unknown value yields -1.
			int value = direction;
			switch (value) {
				case 1:
					return 2;
				case 2:
					return 1;
				case 0:
					return 0;
			}
			return -1;
		}

		/// <summary>
		/// Returns the information that is associated with a node.
		/// Creates a new information object if no information is available.
		/// </summary>
		/// <param name="node">the node for which the information should be returned</param>
		/// <returns>information for this node, creates new if necessary</returns>
		protected NodeInformation GetNodeInformation(eP node) {
			// Node entries are created lazily, so reading a node never seen returns a fresh entry
			// with both edges null.
			NodeInformation information = (NodeInformation) nodeInformation.u(node);
			if(information == null) {
				information = CreateNodeInformation();
				nodeInformation.h(node, information); 
			}
			return information;
		}

		/// <summary>
		/// Returns a new node information object.
		/// </summary>
		protected NodeInformation CreateNodeInformation() {
			return new NodeInformation();
		}

		/// <summary>
		/// Information for each node.
		/// </summary>
		public sealed class NodeInformation {
			private Dz firstInEdge;
			private Dz firstOutEdge;
			/// <summary>
			/// The edge that is the first incoming edge of the node, circularly ordered.
			/// </summary>
			internal void SetFirstInEdge(Dz edge) {
				firstInEdge = edge;
			}
			/// <summary>
			/// The edge that is the first outgoing edge of the node, circularly ordered.
			/// </summary>
			internal void SetFirstOutEdge(Dz edge) {
				firstOutEdge = edge;
			}
			/// <summary>
			/// getter for firstInEdge
			/// </summary>
			/// <returns>The first incoming edge of the node circularly ordered.</returns>
			internal Dz GetFirstInEdge() {
				return this.firstInEdge;
			}
			/// <summary>
			/// getter for firstOutEdge
			/// </summary>
			/// <returns>the first outgoing edge of the node circularly ordered.</returns>
			internal Dz GetFirstOutEdge() {
				return this.firstOutEdge;
			}
		}

		/// <summary>
		/// Exposes the stored edge directions as a per-edge integer map.
		/// </summary>
		private sealed class DirectionProvider : KO {
			private readonly DnC owner;

			public DirectionProvider(DnC owner) {
				this.owner = owner;
			}

			public override int m(object edge) {
				return owner.a((Dz) edge);
			}
		}
	}
}
