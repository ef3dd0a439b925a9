/*
 * Builds a constraint graph for the segments of one orientation of a planarization. Each segment
 * is a chain of original nodes joined by edges in the forward direction, and it gets one node in
 * this graph. Construction first creates the segments and then runs Y, which adds min-distance
 * edges and weights from planarization edges and constraints and records max-distance constraints
 * per segment node; G rebuilds only the edges. In list mode distances live in an edge map. S
 * switches to matrix mode, where a segment-indexed longest-distance matrix answers queries and L,
 * q and the separation test require it. m releases the node map and drops the graph references.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary>  the contraint-graph
	/// </summary>
	internal sealed partial class nOK
	{
		/// <summary>
		/// The segment orientation given to the constructor; the min-dist getter and setter reject
		/// segments of any other orientation.
		/// </summary>
		private int segmentType;
		private nsC planarization;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		/// <summary>
		/// Minimum distance of each constraint edge, read only while matrixMode is false.
		/// </summary>
		private Ds minDists;
		/// <summary>
		/// Weight of each constraint edge; an edge with no entry reads as 0 through Y(Dp).
		/// </summary>
		private Ds weights;
		/// <summary>
		/// Maps each node of this graph back to the segment it stands for.
		/// </summary>
		private DC segmentOfConstraintNode;
		/// <summary>
		/// Max-distance constraint per segment node; both segments of a constraint map to the same
		/// object, so a segment keeps only the last one stored.
		/// </summary>
		private DC maxDistConstraints;
		/// <summary>
		/// Maps each original node to its segment; the map belongs to the original graph and m
		/// hands it back.
		/// </summary>
		private DC segmentOfNode;
		/// <summary>
		/// Distances indexed by segment index, where int.MaxValue means no known relation and the
		/// diagonal is 0; created by S.
		/// </summary>
		private nMn distMatrix;
		private int segmentCount;
		/// <summary>
		/// Segments indexed by their own index, so a matrix row or column can be turned back into a
		/// segment node.
		/// </summary>
		private nMf[] segments;
		/// <summary>
		/// Set by S and cleared whenever constraint edges are rebuilt; selects distMatrix over
		/// minDists for every distance query.
		/// </summary>
		private bool matrixMode;

		/// <summary> construct for a given type of the segments
		/// </summary>
		/// <param name="type">the type of the segments
		/// </param>
		/// <param name="planarization">the planarization we use
		/// </param>
		public nOK(int type, nsC planarization)
		{
			segmentType = type;
			this.planarization = planarization;
			// Segments must exist before any edge is added, because edge creation looks up the
			// segment of each original node.
			CreateSegments(type, planarization);
			Y();
		}

		/// <summary>
		/// Rebuilds the constraint edges, then the max-distance map; rebuilding the edges also
		/// returns the graph to list mode.
		/// </summary>
		public void Y()
		{
			CreateConstraintEdges(segmentType, planarization);
			CreateMaxDistGraph(segmentType, planarization);
		}

		public void G()
		{
			CreateConstraintEdges(segmentType, planarization);
		}

		public void m()
		{
			// After this the object keeps no graph, matrix or segments, so it cannot be used
			// again.
			planarization.p().nk(segmentOfNode);
			graph = null;
			distMatrix = null;
			cfh = null;
			segments = null;
		}

		public DV o()
		{
			return cfh.n();
		}

		public ng v()
		{
			return cfh.K();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return segmentCount;
		}

		public nMf aD(DH node)
		{
			return (nMf) segmentOfNode.l(node);
		}

		public nMf aD(Dp edge)
		{
			return aD(edge.d);
		}

		public Di W()
		{
			return graph.EC();
		}

		public double ap(Dp edge)
		{
			// In matrix mode an edge's distance is the matrix entry between the segments of its
			// endpoints, not its stored minimum distance.
			if (matrixMode)
			{
				return OU(edge.d, edge.A);
			}
			return minDists.j(edge);
		}

		public double OU(DH source, DH target)
		{
			if (matrixMode)
			{
				return distMatrix.OQ(ap(source).Y(), ap(target).Y());
			}
			// In list mode only a direct edge counts; without one the result is int.MaxValue, so
			// unrelated nodes read as infinitely far rather than as a path length.
			Dp edge = source.o(target);
			if (edge != null)
			{
				return minDists.j(edge);
			}
			return int.MaxValue;
		}

		/// <summary> Get the min distance of segments
		/// 
		/// </summary>
		/// <param name="s1">
		/// </param>
		/// <param name="s2">
		/// 
		/// </param>
		/// <returns>the distance of the two given segments to each other
		/// </returns>
		public int m(nMf s1, nMf s2)
		{
			// Both checks throw, so callers need segments of this graph's orientation and a prior
			// call to S.
			if (s1.g() != segmentType || s2.g() != segmentType)
			{
				throw new System.Exception("Invalid call to get min-dist !");
			}
			if (!matrixMode)
			{
				throw new System.Exception("getMinDist not permitted in nonmatrix mode");
			}
			return distMatrix.OQ(s1.Y(), s2.Y());
		}

		/// <summary> Get the segment that is represented by the given node
		/// 
		/// </summary>
		/// <param name="node">the given node
		/// </param>
		/// <returns>the segment of the node
		/// </returns>
		public nMf ap(DH node)
		{
			return (nMf) segmentOfConstraintNode.l(node);
		}

		/// <summary> Set the min distance of two given segments
		/// </summary>
		/// <param name="s1">
		/// </param>
		/// <param name="s2">
		/// </param>
		/// <param name="dist">
		/// </param>
		/// <returns>the edge constraint that represents the two given segments
		/// </returns>
		public Dp Y(nMf s1, nMf s2, int dist)
		{
			if (s1.g() != segmentType || s2.g() != segmentType)
			{
				throw new System.Exception("Invalid call to set min-dist !");
			}
			DH source = s1.f();
			DH target = s2.f();
			// The requested gap is widened by values collected into each segment while it was
			// built; for example a gap of 1 with s1.h() 2 and s2.a() 3 is stored as 6.
			dist += s1.h() + s2.a();
			if (matrixMode)
			{
				// A known matrix entry means the pair is already related: the distance can only
				// grow, no edge is added and null is returned.
				if (distMatrix.OQ(s1.Y(), s2.Y()) != int.MaxValue)
				{
					if (distMatrix.OQ(s1.Y(), s2.Y()) < dist)
					{
						distMatrix.b(s1.Y(), s2.Y(), dist);
					}
					return null;
				}
				distMatrix.b(s1.Y(), s2.Y(), dist);
				// A pair with no known distance gets a new edge with weight 0.
				Dp added = graph.U(source, target);
				OU(added, 0);
				return added;
			}
			// In list mode no parallel edge is made; the existing edge keeps the larger distance
			// and is returned.
			Dp edge = source.o(target);
			if (edge != null)
			{
				if (minDists.j(edge) < dist)
				{
					minDists.T(edge, dist);
				}
				return edge;
			}
			edge = graph.U(source, target);
			minDists.T(edge, dist);
			OU(edge, 0);
			return edge;
		}

		/// <summary> Get the maximun distance constraint for a given segment
		/// 
		/// </summary>
		/// <param name="s">the given segment
		/// </param>
		/// <returns>the max-dist constraint with source or target s
		/// </returns>
		public nMD aD(nMf s)
		{
			DH node = s.f();
			return (nMD) maxDistConstraints.l(node);
		}

		/// <summary>  set the weight om a given edge constraint </summary>
		public void OU(Dp edge, int weight)
		{
			weights.g(edge, weight);
		}

		/// <summary>  get the gap of a given edge constraint </summary>
		public int Y(Dp edge)
		{
			// A missing weight reads as 0, so a freshly added edge compares as lighter than any
			// positive weight.
			object value = weights.l(edge);
			if (value == null)
			{
				return 0;
			}
			return weights.R(edge);
		}

		/// <summary>  are two segments separated </summary>
		public bool OU(nMf s1, nMf s2)
		{
			if (!matrixMode)
			{
				throw new System.Exception("areSeparated in non-matrix mode");
			}
			return !(distMatrix.OQ(s1.Y(), s2.Y()) == int.MaxValue);
		}

		/// <summary>  separate two given segments </summary>
		public void q(nMf s1, nMf s2)
		{
			if (!matrixMode)
			{
				throw new System.Exception("separate in non-matrix mode");
			}
			// Raises every pair (before, after) to at least dist(before, s1) + dist(s2, after) +
			// 1, where before is s1 or the source of an in-edge of s1's node and after is s2 or
			// the target of an out-edge of s2's node; for example dist(p, s1) 4 and dist(s2, t) 2
			// demand 7 between p and t.
			nMf before = s1;
			Di predecessors = s1.f().WR();
			while (true)
			{
				// The out-edges are fetched again for each before, because the inner loop consumes
				// the cursor.
				Di successors = s2.f().WM();
				nMf after = s2;
				while (true)
				{
					int current = distMatrix.OQ(before.Y(), after.Y());
					if (current != int.MaxValue)
					{
						int required = distMatrix.OQ(before.Y(), s1.Y()) + distMatrix.OQ(s2.Y(), after.Y()) + 1;
						if (required > current)
						{
							distMatrix.b(before.Y(), after.Y(), required);
						}
					}
					else
					{
						// Pairs with no known distance get a fresh edge and the same distance as
						// above; because the loop visits s1 and s2 first, this is where the pair
						// itself is separated.
						Dp edge = graph.U(before.f(), after.f());
						distMatrix.b(before.Y(), after.Y(), distMatrix.OQ(before.Y(), s1.Y()) + distMatrix.OQ(s2.Y(), after.Y()) + 1);
						OU(edge, 0);
					}
					if (!successors.r)
					{
						break;
					}
					after = ap(successors.T.A);
					successors.e();
				}
				if (!predecessors.r)
				{
					return;
				}
				before = ap(predecessors.T.d);
				predecessors.e();
			}
		}

		/// <summary>
		/// A node with an edge in the backward direction is skipped as a chain start. From each
		/// start node the forward edge is followed and every node reached joins the segment; for
		/// example forward edges a to b and b to c yield one segment of three nodes.
		/// </summary>
		private void CreateSegments(int type, nsC planarization)
		{
			zaldaNia.jalsaTro.Algorithms.Graph original = planarization.p();
			nsy forward, backward;
			short orientation;
			switch (type)
			{
				case 1:
					forward = nsy.O;
					backward = nsy.V;
					orientation = 1;
					break;
				case 0:
					forward = nsy.u;
					backward = nsy.H;
					orientation = 0;
					break;
				// An unknown type is only reported, and the graph and maps stay unset.
				default:
					DQ.d((object) nMK.R<object, object>("Constraint Graph Constructor: Unknown type:", (object) type, 6, 16));
					return;
			}
			graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			segmentOfConstraintNode = graph.EX();
			segmentOfNode = original.EX();
			cfh = new nH();
			segmentCount = 0;
			for (DM nodes = original.Eu(); nodes.r; nodes.e())
			{
				DH node = nodes.c;
				if (FindEdge(node, backward, planarization) != null)
				{
					continue;
				}
				DH segmentNode = graph.F();
				nMf segment = new nMf(segmentNode, segmentCount, orientation);
				cfh.Add(segment);
				segmentCount++;
				segmentOfConstraintNode.U(segmentNode, segment);
				segmentOfNode.U(node, segment);
				segment.b(node);
				Dp edge = FindEdge(node, forward, planarization);
				while (edge != null)
				{
					node = edge.A;
					segment.b(node);
					segmentOfNode.U(node, segment);
					segment.a(HQ.u(planarization.Z(edge), segment.a(), 178, 161));
					segment.b(HQ.u(planarization.rj(edge), segment.h(), 157, 142));
					edge = FindEdge(node, forward, planarization);
				}
			}
			// Segments are placed by their own index so that matrix indices map straight back to
			// them.
			segments = new nMf[segmentCount];
			DV cursor = cfh.n();
			while (cursor.J)
			{
				nMf segment = (nMf) cursor.i();
				segments[segment.Y()] = segment;
			}
			minDists = graph.EM();
			weights = graph.EM();
		}

		private void CreateConstraintEdges(int type, nsC planarization)
		{
			// Edges are about to be rebuilt with list-mode distances, so matrix entries would be
			// out of date.
			matrixMode = false;
			zaldaNia.jalsaTro.Algorithms.Graph original = planarization.p();
			// Every existing constraint edge is removed, so repeated calls rebuild the edges from
			// scratch.
			Di edges = graph.EC();
			while (edges.r)
			{
				graph.G(edges.T);
				edges.e();
			}
			nsy forward, backward;
			switch (type)
			{
				case 0:
					forward = nsy.O;
					backward = nsy.V;
					break;
				case 1:
					forward = nsy.u;
					backward = nsy.H;
					break;
				default:
					DQ.j(this, 1, nMK.R<object, object>("Constraint Graph Constructor: Unknown type:", (object) type, 875, 893));
					return;
			}
			for (Di cursor = original.EC(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				// Planarization edges for which Qg is false give no constraint.
				if (!planarization.Qg(edge))
				{
					continue;
				}
				nMf source = null;
				nMf target = null;
				if (planarization.I(edge).QB(forward))
				{
					source = aD(edge.d);
					target = aD(edge.A);
				}
				// An edge flagged in both directions ends up oriented backward, because this
				// assignment comes last.
				if (planarization.I(edge).QB(backward))
				{
					source = aD(edge.A);
					target = aD(edge.d);
				}
				if (source == null || target == null)
				{
					continue;
				}
				Dp constraint = Y(source, target, planarization.QT(edge));
				int weight = DT.aY(planarization.Qw(edge));
				// The weight only grows, so several planarization edges between the same two
				// segments leave the largest weight.
				if (Y(constraint) < weight)
				{
					OU(constraint, weight);
				}
			}
			for (ng cursor = planarization.i(); cursor.r; cursor.e())
			{
				nsl constraint = (nsl) cursor.t;
				// This pass skips constraints whose a() is 2 and CreateMaxDistGraph skips those
				// whose a() is 1, so each pass handles one kind and any other value reaches both.
				if (constraint.a() == 2)
				{
					continue;
				}
				nMf first = null;
				nMf second = null;
				if (constraint.c().QB(forward))
				{
					first = aD(constraint.e());
					second = aD(constraint.b());
				}
				if (constraint.c().QB(backward))
				{
					first = aD(constraint.b());
					second = aD(constraint.e());
				}
				if (first != null && second != null)
				{
					Y(first, second, constraint.d());
				}
			}
		}

		public void S()
		{
			DQ.j(this, 3, "-----> All Pair Longest Path:");
			// From here on every distance query reads the matrix.
			matrixMode = true;
			distMatrix = new nMn(segmentCount);
			for (int row = 0; row < segmentCount; row++)
			{
				for (int column = 0; column < segmentCount; column++)
				{
					if (row == column)
					{
						distMatrix.b(row, column, 0);
					}
					else
					{
						distMatrix.b(row, column, int.MaxValue);
					}
				}
			}
			for (Di edges = graph.EC(); edges.r; edges.e())
			{
				Dp edge = edges.T;
				// The direct entries come from the stored minimum distances passed through DT.aY.
				distMatrix.b(ap(edge.d).Y(), ap(edge.A).Y(), DT.aY(minDists.j(edge)));
			}
			// Nodes are visited in the order MH.I gives. Each out-edge from to to extends every
			// source already related to from; for example s to from at 2 plus an edge length of 3
			// raises an entry for s to to of 4 up to 5.
			DO order = MH.I(graph);
			for (DM nodes = order.P(); nodes.r; nodes.e())
			{
				DH node = nodes.c;
				int from = ap(node).Y();
				for (Di outEdges = node.WM(); outEdges.r; outEdges.e())
				{
					DH target = outEdges.T.A;
					int to = ap(target).Y();
					// The edge length is read once from the matrix, so raises made in the inner
					// loop do not change it.
					int length = distMatrix.OQ(from, to);
					for (int source = 0; source < segmentCount; source++)
					{
						if (distMatrix.OQ(source, from) >= int.MaxValue)
						{
							continue;
						}
						int dist = distMatrix.OQ(source, from) + length;
						if (dist > distMatrix.OQ(source, to) || distMatrix.OQ(source, to) == int.MaxValue)
						{
							if (distMatrix.OQ(source, to) == int.MaxValue)
							{
								// When a pair gains its first distance, an edge from the source
								// segment's node to the target is added, so every related pair
								// ends up with an edge.
								graph.U(segments[source].f(), target);
							}
							distMatrix.b(source, to, dist);
						}
					}
				}
			}
		}

		/// <summary>  Computes the transitive reduction of the graph
		/// </summary>
		public void L()
		{
			DQ.j(this, 3, "-----> Transitive Reduction:");
			// Edges are numbered by the number MH.I gives their target, and each node's out-edges
			// are sorted by that number.
			int[] topologicalNumbers = new int[graph.Q];
			MH.I(graph, topologicalNumbers);
			DQ.j(this, 4, "Number edges:");
			Ds edgeNumbers = graph.EM();
			for (Di edges = graph.EC(); edges.r; edges.e())
			{
				Dp edge = edges.T;
				int number = topologicalNumbers[edge.A.k];
				edgeNumbers.g(edge, number);
			}
			DQ.j(this, 4, "Sort edges around nodes:");
			IComparer comparer = new nOK.WeightComparer(edgeNumbers);
			for (DM nodes = graph.Eu(); nodes.r; nodes.e())
			{
				DH node = nodes.c;
				DQ.j(this, 5, nMK.R<object, object>("Sort: ", ap(node), 658, 644));
				if (node.H > 0)
				{
					node.G(comparer);
				}
			}
			graph.nr(edgeNumbers);
			nMn reach = new nMn(segmentCount);
			// Nodes are walked from order.T() by order.U(). Each node's reach row starts empty,
			// and an edge is kept only if reach to its target is unknown or shorter than the
			// edge's matrix length. For example, with from to a at 2 and a to b at 3, a later edge
			// from to b of length 4 sees reach 5 and is removed.
			DM order = MH.I(graph).P();
			order.T();
			while (order.r)
			{
				DH node = order.c;
				DQ.j(this, 4, nMK.R<object, object>("Examing node: ", ap(node), 332, 346));
				int from = ap(node).Y();
				for (int column = 0; column < segmentCount; column++)
				{
					reach.b(from, column, int.MaxValue);
				}
				reach.b(from, from, 0);
				for (Di outEdges = node.WM(); outEdges.r; outEdges.e())
				{
					Dp edge = outEdges.T;
					int to = ap(edge.A).Y();
					int length = distMatrix.OQ(from, to);
					object[] message = new object[4];
					message[0] = "Examing edge: ";
					message[1] = ap(edge.A);
					message[2] = " W: ";
					message[3] = (object) length;
					DQ.j(this, 4, nfM.b(message, 'k', 93));
					if (reach.OQ(from, to) == int.MaxValue || reach.OQ(from, to) < length)
					{
						for (int target = 0; target < segmentCount; target++)
						{
							if (reach.OQ(to, target) == int.MaxValue)
							{
								continue;
							}
							// Reach through a kept edge uses the matrix distance onward from its
							// target, added to the edge's own length.
							int dist = distMatrix.OQ(to, target) + length;
							if (reach.OQ(from, target) == int.MaxValue || reach.OQ(from, target) < dist)
							{
								reach.b(from, target, dist);
							}
						}
					}
					else
					{
						graph.G(edge);
						DQ.j(this, 4, "Remove Edge ! ");
					}
				}
				order.U();
			}
		}

		/// <summary>  Create the seg-max-dist graph of the contraint graph
		/// </summary>
		private void CreateMaxDistGraph(int type, nsC planarization)
		{
			DQ.j(this, 5, "Init max-dist graph: ");
			maxDistConstraints = graph.EX();
			nsy forward, backward;
			switch (type)
			{
				case 1:
					forward = nsy.u;
					backward = nsy.H;
					break;
				case 0:
					forward = nsy.O;
					backward = nsy.V;
					break;
				default:
					DQ.j(this, 5, nMK.R<object, object>("Constraint Graph Constructor: Unknown type:", (object) type, 177, 167));
					return;
			}
			for (ng cursor = planarization.i(); cursor.r; cursor.e())
			{
				nsl constraint = (nsl) cursor.t;
				if (constraint.a() == 1)
				{
					continue;
				}
				nMf first = null;
				nMf second = null;
				if (constraint.c().QB(forward))
				{
					first = aD(constraint.e());
					second = aD(constraint.b());
				}
				if (constraint.c().QB(backward))
				{
					first = aD(constraint.b());
					second = aD(constraint.e());
				}
				if (first != null && second != null)
				{
					// Both segment nodes point to one shared constraint object.
					nMD maxDist = new nMD(first, second, constraint.d());
					maxDistConstraints.U(first.f(), maxDist);
					maxDistConstraints.U(second.f(), maxDist);
				}
			}
		}

		/// <summary>
		/// Lists every segment of this orientation, one per line.
		/// </summary>
		internal string r()
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			nQQ.a<System.Text.StringBuilder, string>(b, nUj.A<object, object, object>("Segments of type: ", (object) segmentType, "\n", 'ʅ', 'ˠ'), 260, 'Ş');
			ng d = cfh.K();
			while (true)
			{
				if (!d.r)
				{
					break;
				}
				b.Append(string.Concat(gO.v<object>(d.t, 'ł', 285), "\n"));
				d.e();
			}
			return b.ToString();
		}

		/// <summary>
		/// Calls m for every edge, so it throws unless S has switched on matrix mode.
		/// </summary>
		internal string t()
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			nQQ.a<System.Text.StringBuilder, string>(b, nUj.A<object, object, object>("Min Dist relations: ", (object) segmentType, "\n", 'ʀ', '˥'), 991, '΅');
			Di d = graph.EC();
			while (true)
			{
				if (!d.r)
				{
					break;
				}
				Dp e = d.T;
				nMf g = ap(e.d);
				nMf h = ap(e.A);
				System.Text.StringBuilder j = b;
				object[] i = new object[4];
				i[0] = gO.v<object>(e, 'ɕ', 522);
				i[1] = " ";
				i[2] = (object) m(g, h);
				i[3] = "\n";
				j.Append(string.Concat(i));
				d.e();
			}
			return b.ToString();
		}

		/// <summary>
		/// Returns the first out-edge of the node whose planarization direction contains the given
		/// flag, or null when there is none.
		/// </summary>
		private Dp FindEdge(DH node, nsy direction, nsC planarization)
		{
			for (Di edges = node.WM(); edges.r; edges.e())
			{
				Dp edge = edges.T;
				if (planarization.I(edge).QB(direction))
				{
					return edge;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public zaldaNia.jalsaTro.Algorithms.Graph c()
		{
			return graph;
		}

		/// <summary> the Comparator that compare the edge according weights of the edges
		/// </summary>
		private sealed class WeightComparer : System.Collections.IComparer
		{
			private readonly Ds weights;
			public WeightComparer(Ds weights)
			{
				this.weights = weights;
			}
			/// <summary>
			/// Orders edges by the number stored for them, using nz.m on the two numbers.
			/// </summary>
			public int Compare(object first, object second)
			{
				Dp firstEdge = (Dp) first;
				Dp secondEdge = (Dp) second;
				return nz.m(weights.R(firstEdge), weights.R(secondEdge));
			}
		}
	}
}
