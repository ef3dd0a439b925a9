using System;
using System.Text;

namespace A {
	/// <summary>
	/// Assigns angles and bends to the edges of an embedded graph by solving a
	/// minimum cost flow network.
	/// </summary>
	class PHS: NHS {
		/// <summary>
		/// The graph of the embedding.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// The embedding of the graph.
		/// </summary>
		protected KGS embedding;
		protected XBE bendArcs;
		protected XBE rightCornerArcs;
		protected XBE leftCornerArcs;
		protected XBE angleArcs;
		protected XBE cornerArcs;
		protected XBE firstCoupling;
		protected XBE secondCoupling;
		protected int numberOfBends;

		/// <summary>
		/// If this flag is <code>true</code> then only vertices with a degree
		/// greater than four get corner nodes.
		/// </summary>
		protected bool highDegreeCornersOnly;

		/// <summary>
		/// Specification whether the angles are adjusted after solving the network.
		/// </summary>
		private bool adjustAngles;

		/// <summary>
		/// Costs of the network arcs.
		/// </summary>
		protected static readonly int? CostZero = 0;
		protected static readonly int? CostOne = 1;
		protected static readonly int? CostThree = 3;

		/// <summary>
		/// The solver used to solve the flow problem.
		/// </summary>
		protected DGS solver;

		public PHS() {
			solver = new JGS();
		}

		/// <summary>
		/// Sets the embedding and takes the graph from it.
		/// </summary>
		public virtual void CE(KGS embedding) {
			this.embedding = embedding;
			graph = embedding.Q();
		}

		/// <summary>
		/// Returns <code>true</code> if only vertices with a degree greater than four get corner nodes.
		/// </summary>
		public virtual bool L() {
			return highDegreeCornersOnly;
		}

		/// <summary>
		/// Sets whether only vertices with a degree greater than four get corner nodes.
		/// </summary>
		public virtual void P(bool value) {
			highDegreeCornersOnly = value;
		}

		/// <summary>
		/// Returns <code>true</code> if the angles are adjusted after solving the network.
		/// </summary>
		public virtual bool P() {
			return adjustAngles;
		}

		/// <summary>
		/// Sets whether the angles are adjusted after solving the network.
		/// </summary>
		public virtual void L(bool value) {
			adjustAngles = value;
		}

		/// <summary>
		/// Sets the solver used to solve the flow problem.
		/// </summary>
		public virtual void S(DGS solver) {
			this.solver = solver;
		}

		/// <summary>
		/// Returns the number of the bends in the current solution.
		/// </summary>
		public virtual int PE() {
			return numberOfBends;
		}

		/// <summary>
		/// Computes the bends and angles and hands them to the embedding.
		/// </summary>
		public virtual void NE() {
			XBE bends = graph.BC();
			L(bends);
			embedding.S(bends, graph.ZS().PE, SGS.bda);
			graph.SC(bends);
		}

		/// <summary>
		/// Assigns the angles to the faces of the graph according to the embedding.
		/// Also sets the appropriate bends to the corresponding edges.
		/// </summary>
		public virtual void L(XBE bends) {
			zaldaNia.jalsaTro.Algorithms.Graph network = new zaldaNia.jalsaTro.Algorithms.Graph();
			XBE costs = network.BC();
			IES capacities = new IES();
			IES groups = new IES();
			IEE labels = network.XS();
			KSE[] terminals = new KSE[2];
			int demand = LE(network, costs, capacities, terminals, labels, groups);

			QX.SE(graph, network);
			TE(network, demand, costs, terminals, capacities, groups, bends, labels);

			QX.BE(network);
			if (adjustAngles) {
				RE(embedding, bends);
			}
			network.SC(costs);
			network.EC(labels);
		}

		/// <summary>
		/// Creates the flow network for the graph and its embedding.
		/// </summary>
		/// <param name="network">
		/// An empty graph.
		/// </param>
		/// <param name="costs">
		/// Receives the cost of every arc.
		/// </param>
		/// <param name="capacities">
		/// Receives the capacities of the arcs.
		/// </param>
		/// <param name="terminals">
		/// Source and target node of the flow network.
		/// </param>
		/// <param name="labels">
		/// Receives a label for every node.
		/// </param>
		/// <param name="groups">
		/// Receives the groups of coupled arcs.
		/// </param>
		/// <returns>
		/// The demand of the network.
		/// </returns>
		protected virtual int LE(zaldaNia.jalsaTro.Algorithms.Graph network, XBE costs, IES capacities, KSE[] terminals, IEE labels, IES groups) {
			angleArcs = graph.BC();
			cornerArcs = graph.BC();
			bendArcs = graph.BC();
			rightCornerArcs = graph.BC();
			leftCornerArcs = graph.BC();
			IEE vertexNodes = graph.XS();
			YSC faceNodes = embedding.G();

			secondCoupling = network.BC();
			firstCoupling = network.BC();
			KSE source = network.IE();
			labels.H(source, "S");
			KSE target = network.IE();
			labels.H(target, "T");
			terminals[0] = source;
			terminals[1] = target;

			int demand = 0;
			// create one node for every vertex
			for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
				KSE vertex = nodes.RE;
				KSE vertexNode = network.IE();
				labels.H(vertexNode, "V(" + vertex + ")");
				vertexNodes.H(vertex, vertexNode);
				if (vertex.FE < 4) {
					ABE supplyArc = network.ZE(source, vertexNode);
					costs.H(supplyArc, CostZero);
					// Supply 4 - degree tops a vertex up to four units of flow. A degree-2 vertex
					// injects 2 units, and the same amount is added to the demand.
					capacities.M(new LWS(supplyArc, 4 - vertex.FE));
					demand += 4 - vertex.FE;
				}
				if (vertex.FE > 4) {
					// Vertices with degree above four drain their surplus to the target. This
					// drain is not added to the demand.
					ABE drainArc = network.ZE(vertexNode, target);
					costs.H(drainArc, CostZero);
					capacities.M(new LWS(drainArc, vertex.FE - 4));
				}
			}

			// create one node for every face
			int faceIndex = 0;
			for (QSC faces = embedding.J(); faces.O; faces.G()) {
				ZSC face = faces.FE();
				KSE faceNode = network.IE();
				labels.H(faceNode, "F(" + faceIndex++ + ")");
				bool outerFace = embedding.H() == face;
				if (face.S().CE < 4 && !outerFace) {
					ABE supplyArc = network.ZE(source, faceNode);
					costs.H(supplyArc, CostZero);
					// An inner face with fewer than four edges supplies 4 - size units. A triangle
					// face supplies 1 and adds 1 to the demand.
					capacities.M(new LWS(supplyArc, 4 - face.S().CE));
					demand += 4 - face.S().CE;
				}
				if (face.S().CE > 4 && !outerFace) {
					ABE drainArc = network.ZE(faceNode, target);
					costs.H(drainArc, CostZero);
					capacities.M(new LWS(drainArc, face.S().CE - 4));
				}
				if (outerFace) {
					ABE drainArc = network.ZE(faceNode, target);
					costs.H(drainArc, CostZero);
					// The outer face always drains size + 4, while inner faces drain size - 4.
					// With 6 boundary edges the outer face drains 10 units.
					capacities.M(new LWS(drainArc, face.S().CE + 4));
				}
				faceNodes.EE(face, faceNode);
			}

			// connect vertices with faces for the angles and faces with faces for the bends
			for (QSC faces = embedding.J(); faces.O; faces.G()) {
				ZSC face = faces.FE();
				KSE faceNode = (KSE) faceNodes.Q(face);
				for (YBE edges = face.S(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					// Angle arcs are only built for vertices of degree at most four. Higher-degree
					// vertices get their angles through the corner arcs instead.
					if (edge.O.VE <= 4) {
						KSE vertexNode = (KSE) vertexNodes.Q(edge.O);
						ABE angleArc = network.ZE(vertexNode, faceNode);
						costs.H(angleArc, CostZero);
						if (embedding.Z(edge.O)) {
							// The vertex test on the embedding closes this angle arc with capacity
							// 0. Those vertices also get no corner nodes later.
							capacities.M(new LWS(angleArc, 0));
						} else {
							capacities.M(new LWS(angleArc, 3));
						}
						angleArcs.H(edge, angleArc);
					}
					ZSC neighborFace = embedding.U(embedding.D(edge));
					ABE bendArc = network.ZE(faceNode, (KSE) faceNodes.Q(neighborFace));
					costs.H(bendArc, CostOne);
					bendArcs.H(edge, bendArc);
					// Each unit of flow on a bend arc costs one and stands for one bend. The
					// capacity of 10000 is the most bends this arc can carry.
					capacities.M(new LWS(bendArc, 10000));
				}
			}

			// create the corner nodes of the vertices
			XBE cornerNodes = graph.BC();
			for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
				KSE vertex = nodes.RE;
				// Vertices excluded here get no corner arcs. Their edges therefore read zero
				// corner flow when the solution is parsed.
				if (embedding.Z(vertex) || (highDegreeCornersOnly && vertex.FE <= 4)) {
					continue;
				}
				KSE vertexNode = (KSE) vertexNodes.Q(vertex);
				YBE edges = vertex.JE();
				while (edges.O) {
					ABE edge = edges.PE;
					KSE cornerNode = network.IE();
					labels.H(cornerNode, "H(" + vertex + "," + labels.Q(faceNodes.Q(embedding.U(edge))) + ")");
					cornerNodes.H(edge, cornerNode);
					ABE cornerArc = network.ZE(cornerNode, vertexNode);
					costs.H(cornerArc, CostZero);
					capacities.M(new LWS(cornerArc, 1));
					cornerArcs.H(edge, cornerArc);
					edges.G();
				}

				// The edge cursor is rewound here. Each step of the loop below then pairs an edge
				// with its successor around the vertex.
				edges.BE();
				ABE current = edges.PE;
				ABE lastLeft = null;
				ABE lastRight = null;
				ABE firstLeft = null;
				ABE firstRight = null;
				IES group = new IES();
				for (int i = 0; i < vertex.VE; i++) {
					edges.LE();
					ABE previous = current;
					current = edges.PE;
					ZSC currentFace = embedding.U(current);
					ZSC previousFace = embedding.U(previous);
					KSE leftNode = network.IE();
					KSE rightNode = network.IE();
					labels.H(leftNode, "NC-L (" + previous.G + "," + vertex + ")");
					labels.H(rightNode, "NC-R (" + previous.G + "," + vertex + ")");

					// The left arc runs from the face of current into the corner node of previous.
					// The right arc runs from the face of previous into the corner node of
					// current.
					ABE leftArc = network.ZE((KSE) faceNodes.Q(currentFace), (KSE) cornerNodes.Q(previous));
					costs.H(leftArc, CostOne);
					leftCornerArcs.H(previous, leftArc);
					ABE rightArc = network.ZE((KSE) faceNodes.Q(previousFace), (KSE) cornerNodes.Q(current));
					costs.H(rightArc, CostOne);
					rightCornerArcs.H(previous, rightArc);

					if (lastLeft != null) {
						firstCoupling.H(leftArc, lastLeft);
						secondCoupling.H(lastLeft, leftArc);
					}
					if (lastRight != null) {
						secondCoupling.H(rightArc, lastRight);
						firstCoupling.H(lastRight, rightArc);
					}
					lastRight = rightArc;
					lastLeft = leftArc;
					if (firstRight == null) {
						firstRight = lastRight;
					}
					if (firstLeft == null) {
						firstLeft = lastLeft;
					}

					// The left and right arcs share a joint capacity of 1, so at most one of them
					// carries flow.
					LWS pair = new LWS(1);
					pair.P(rightArc);
					pair.P(leftArc);
					capacities.M(pair);
					group.M(pair);
				}
				groups.M(group);
				// Coupling closes the cycle around the vertex, linking the last arc back to the
				// first. The solver then sees every left and right arc with both a predecessor and
				// a successor.
				firstCoupling.H(firstLeft, lastLeft);
				secondCoupling.H(lastLeft, firstLeft);
				secondCoupling.H(firstRight, lastRight);
				firstCoupling.H(lastRight, firstRight);
			}

			// Corner node and vertex node maps are only needed while building the network. They
			// are disposed here, but the arc maps stay alive for parsing in TE.
			graph.SC(cornerNodes);
			graph.EC(vertexNodes);
			return demand;
		}

		/// <summary>
		/// Solves the flow problem and parses the solution to identify the angles and
		/// bends.
		/// </summary>
		/// <param name="network">
		/// The flow network.
		/// </param>
		/// <param name="demand">
		/// Demand of the network.
		/// </param>
		/// <param name="costs">
		/// The cost of every arc.
		/// </param>
		/// <param name="terminals">
		/// Source and target of the network.
		/// </param>
		/// <param name="capacities">
		/// The capacities of the arcs.
		/// </param>
		/// <param name="groups">
		/// The groups of coupled arcs.
		/// </param>
		/// <param name="bends">
		/// Receives the sequence of bends of every edge.
		/// </param>
		/// <param name="labels">
		/// The labels of the nodes.
		/// </param>
		/// <returns>
		/// The result of this network.
		/// </returns>
		protected virtual double TE(zaldaNia.jalsaTro.Algorithms.Graph network, int demand, XBE costs, KSE[] terminals, IES capacities, IES groups, XBE bends, IEE labels) {
			PNS timer = new PNS();

			XBE flow = network.BC();

			// Solve the network.
			double result = -1;
			result = solver.CE(network, terminals[0], terminals[1], costs, flow, demand, capacities, groups, firstCoupling, secondCoupling);
			HDC.T(this, "---> Solving Network took " + timer);
			timer.V();

			// Parse the solution to get the angle and bends of each edge.
			numberOfBends = 0;
			StringBuilder sequence = new StringBuilder(12);
			for (YBE edges = graph.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				ABE reverse = embedding.D(edges.PE);
				sequence.Length = 0;

				object arc = leftCornerArcs.Q(edge);
				int leftFlow = arc != null ? flow.J(arc) : 0;
				arc = rightCornerArcs.Q(edge);
				int rightFlow = arc != null ? flow.J(arc) : 0;
				// The bend string is read along the edge. First come the corner bends at the
				// source end, then the bend arcs of both directions, then the corner bends of the
				// reverse edge. '<' and '>' are the two turn directions.
				AppendRepeated(sequence, rightFlow, '<');
				AppendRepeated(sequence, leftFlow, '>');

				int forwardBends = flow.J(bendArcs.Q(edge));
				int backwardBends = flow.J(bendArcs.Q(reverse));
				AppendRepeated(sequence, backwardBends, '>');
				AppendRepeated(sequence, forwardBends, '<');

				arc = leftCornerArcs.Q(reverse);
				int reverseLeftFlow = arc != null ? flow.J(arc) : 0;
				arc = rightCornerArcs.Q(reverse);
				int reverseRightFlow = arc != null ? flow.J(arc) : 0;
				AppendRepeated(sequence, reverseLeftFlow, '<');
				AppendRepeated(sequence, reverseRightFlow, '>');

				// Every edge is visited in both directions, so each bend is counted twice. The
				// total is halved after the loop.
				numberOfBends += sequence.Length;
				bends.H(edge, sequence.ToString());

				// parse the angle
				arc = angleArcs.Q(edge);
				int angleFlow = arc != null ? flow.J(arc) : 0;
				arc = cornerArcs.Q(edge);
				int cornerFlow = arc != null ? flow.J(arc) : 0;
				// The stored angle is angleFlow - cornerFlow + 1. An angle flow of 1 with no
				// corner flow gives 2.
				embedding.P(edge, angleFlow - cornerFlow + 1);
			}

			// This logs the halved value before numberOfBends is halved itself.
			HDC.T(this, 1, "Number of bends: " + numberOfBends / 2);
			numberOfBends /= 2; // because an edge has two directions

			HDC.T(this, 3, "---> Parsing Network solution took " + timer);

			graph.SC(angleArcs);
			graph.SC(cornerArcs);
			graph.SC(bendArcs);
			graph.SC(rightCornerArcs);
			graph.SC(leftCornerArcs);
			network.SC(flow);
			network.SC(firstCoupling);
			network.SC(secondCoupling);

			return result;
		}

		/// <summary>
		/// Adjusts the angles along the boundaries of the faces and sets the corners of
		/// special nodes.
		/// </summary>
		protected virtual void RE(KGS layoutEmbedding, XBE bends) {
			for (QSC faces = layoutEmbedding.J(); faces.O; faces.G()) {
				ABE start = null;
				ZSC face = faces.FE();
				int fourCount = 0;
				int sixCount = 0;
				int size = 0;
				int startKind = 0;
				for (YBE edges = face.S(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					// A vertex of kind 4 is only counted. A vertex of kind 6 takes precedence as
					// the start. Otherwise the start is the vertex with the highest kind seen so
					// far.
					if (edge.O.KE == 4) {
						fourCount++;
					} else if (edge.O.KE == 6) {
						sixCount++;
						if (start == null) {
							start = edge;
							startKind = 6;
						}
					} else if (edge.O.KE > startKind) {
						start = edge;
						startKind = edge.O.KE;
					}
					size++;
				}

				// Only faces with a kind-6 vertex, or with more than four edges and a kind-4
				// vertex, are smoothed.
				if ((size > 4 && fourCount > 0) || sixCount > 0) {
					ABE[] run = new ABE[size];
					int runLength = 0;
					int balance = 0;
					YBE cursor = face.S();
					if (start != null) {
						while (cursor.PE != start) {
							cursor.LE();
						}
					}
					// The cursor steps back one edge to read the neighbor face of the edge before
					// the start. The first edge of the walk then opens a new run only if its
					// neighbor differs.
					cursor.TE();
					ZSC runFace = layoutEmbedding.U(layoutEmbedding.D(cursor.PE));
					cursor.LE();
					for (int i = 0; i < size; i++) {
						ABE edge = cursor.PE;
						int kind = edge.O.KE;
						ZSC neighborFace = layoutEmbedding.U(layoutEmbedding.D(edge));
						string edgeBends = bends.Q(edge) as string;
						bool hasBends = edgeBends != null && edgeBends.Length > 0;
						// Excess is the angle minus 2. Angles 1 to 3 give -1 to 1. Anything else
						// is irregular and ends the current run.
						int excess = layoutEmbedding.V(edge) - 2;
						bool irregular = excess < -1 || excess > 1;

						if (neighborFace != runFace || hasBends || irregular) {
							if (runLength > 0) {
								// The run is flushed both when the neighbor face changes and when
								// this edge cannot join a run. An edge that starts a new run adds
								// no excess to the balance.
								AdjustRun(bends, run, runLength, balance, face, runFace);
							}
							runLength = 0;
							balance = 0;
							runFace = neighborFace;
						}

						if (irregular || (runLength != 0 && kind != 4 && kind != 6) || hasBends) {
							if (runLength > 0) {
								AdjustRun(bends, run, runLength, balance, face, runFace);
							}
							runLength = 0;
							balance = 0;
							runFace = neighborFace;
						} else {
							if (runLength > 0) {
								balance += excess;
							}
							run[runLength++] = edge;
						}
						cursor.LE();
					}
					if (runLength > 0) {
						AdjustRun(bends, run, runLength, balance, face, runFace);
					}
				}
			}

			for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				if (node.KE == 4) {
					ABE first = node.AE;
					ABE last = node.ZE;
					// When the first and last edges of a kind-4 node lie in the same face, both
					// are set to angle 2.
					if (layoutEmbedding.U(first) == layoutEmbedding.U(last)) {
						layoutEmbedding.P(first, 2);
						layoutEmbedding.P(last, 2);
					}
				}
			}
		}

		/// <summary>
		/// Straightens a run of edges of a face that border the same neighbor face and
		/// compensates the direction changes at its ends.
		/// </summary>
		private void AdjustRun(XBE bends, ABE[] run, int length, int balance, ZSC face, ZSC neighborFace) {
			// A single edge has no inner direction changes to straighten.
			if (length <= 1) {
				return;
			}

			ABE first = run[0];
			// If the predecessor is null, the walk wraps to the last edge at the node. For a
			// kind-6 node, one more step is allowed to reach the neighbor face.
			ABE before = first.NE != null ? first.NE : first.O.ZE;
			if (embedding.U(before) != neighborFace && first.O.KE == 6) {
				before = before.NE != null ? before.NE : before.O.ZE;
			}
			if (embedding.U(before) == neighborFace) {
				// Angles move by one unit between first and before, keeping their sum constant.
				// Each stays within 1 to 3.
				while (balance < 0 && embedding.V(first) > 1 && embedding.V(before) < 3) {
					balance++;
					embedding.P(first, embedding.V(first) - 1);
					embedding.P(before, embedding.V(before) + 1);
				}
				while (balance > 0 && embedding.V(before) > 1 && embedding.V(first) < 3) {
					balance--;
					embedding.P(first, embedding.V(first) + 1);
					embedding.P(before, embedding.V(before) - 1);
				}
			}

			ABE last = run[length - 1];
			ABE lastReverse = embedding.D(last);
			// This scans the edges at the end node of last for the one lying in the face. That
			// edge and the reverse of last then absorb any remaining balance.
			ABE after = last.G.AE;
			while (embedding.U(after) != face) {
				after = after.SE;
			}
			if (after != last && embedding.U(lastReverse) == neighborFace) {
				while (balance < 0 && embedding.V(after) > 1 && embedding.V(lastReverse) < 3) {
					balance++;
					embedding.P(after, embedding.V(after) - 1);
					embedding.P(lastReverse, embedding.V(lastReverse) + 1);
				}
				while (balance > 0 && embedding.V(lastReverse) > 1 && embedding.V(after) < 3) {
					balance--;
					embedding.P(after, embedding.V(after) + 1);
					embedding.P(lastReverse, embedding.V(lastReverse) - 1);
				}
			}

			for (int i = 1; i < length; i++) {
				ABE edge = run[i];
				KSE node = edge.O;
				ABE neighbor = edge.NE != null ? edge.NE : node.ZE;
				if (embedding.U(neighbor) != neighborFace) {
					throw new InvalidOperationException("Wrong face!");
				}
				int angle = embedding.V(edge);
				int wanted;
				// A negative balance is spent as angle 1. A positive balance is spent as angle 3,
				// but only at kind-4 nodes. Otherwise the angle is set to 2.
				if (balance < 0) {
					balance++;
					wanted = 1;
				} else if (balance > 0 && node.KE == 4) {
					balance--;
					wanted = 3;
				} else {
					wanted = 2;
				}

				int change = wanted - angle;
				if (change == 0) {
					continue;
				}
				int neighborAngle = embedding.V(neighbor);
				// The neighbor gives up exactly the change, so the angle sum at the node stays
				// fixed. A result outside 1 to 3 is only retried at kind-6 nodes, using the next
				// edge.
				if (neighborAngle - change < 1 || neighborAngle - change >= 4) {
					if (node.KE != 6) {
						throw new InvalidOperationException("Incompatible degree!");
					}
					neighbor = neighbor.NE != null ? neighbor.NE : node.ZE;
					if (embedding.U(neighbor) != neighborFace) {
						throw new InvalidOperationException("Wrong face!");
					}
					neighborAngle = embedding.V(neighbor);
					if (neighborAngle - change < 1 || neighborAngle - change >= 4) {
						throw new InvalidOperationException("Could not assign new angle!");
					}
				}
				embedding.P(neighbor, neighborAngle - change);
				embedding.P(edge, angle + change);
			}

			// Any balance still left means the run's direction changes could not be absorbed, so
			// the method throws.
			if (balance != 0) {
				throw new InvalidOperationException("Could not compensate directions changes.");
			}
		}

		protected static void AppendRepeated(StringBuilder sb, int amount, char ch)
		{
			int i = 0;
			while (i < amount)
			{
				sb.Append(ch);
				i++;
			}
		}

	}
}
