/*
 * Groups the nodes of the original graph into segments for one orientation and builds a constraint
 * graph with one node per segment. Its edges carry minimum distances taken from original edges and
 * constraints. BuildSegments chains nodes along one pair of directions, and BuildMinDistanceEdges
 * reads the other pair. While not in matrix mode, distances live in a per-edge map.
 * ComputeAllPairsLongestPaths switches to a segment-by-segment matrix, where int.MaxValue means no
 * relation; GetMinDist, SetMinDist, AreSeparated, Separate and ReduceTransitively use that matrix.
 * Rebuild and RebuildMinDistances delete every constraint edge and leave matrix mode, so the
 * matrix must be computed again afterwards.
 */
using System;
using System.Collections;
using System.Text;

namespace t
{
	/// <summary>
	/// Constraint graph whose nodes are the segments of one orientation and whose edges
	/// carry the minimum distances between them.
	/// </summary>
	internal sealed partial class ConstraintGraph
	{
		/// <summary>
		/// Only 0 and 1 are handled; any other value makes each build method log a message and
		/// return early.
		/// </summary>
		private int orientation;
		private FYQ representation;
		/// <summary>
		/// The constraint graph, with one node per segment.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		/// <summary>
		/// Per constraint edge minimum distance, read while matrix mode is off and used to seed the
		/// matrix when it is switched on.
		/// </summary>
		private rQ minDistances;
		/// <summary>
		/// Per constraint edge cost; GetEdgeCost reads an edge without an entry as 0.
		/// </summary>
		private rQ edgeCosts;
		private rY nodeToSegment;
		private rY nodeToMaxDistance;
		/// <summary>
		/// Map created on the original graph, so Dispose hands it back to that graph.
		/// </summary>
		private rY originalToSegment;
		/// <summary>
		/// Matrix indexed by segment index, created only by ComputeAllPairsLongestPaths.
		/// </summary>
		private FsO distances;
		private int segmentCount;
		/// <summary>
		/// Segments stored at their own index, so a matrix row or column leads back to its segment
		/// and constraint node.
		/// </summary>
		private Fsi[] segmentArray;
		/// <summary>
		/// Selects whether distances come from the matrix (true) or from the per-edge map (false).
		/// </summary>
		private bool matrixMode;

		/// <summary>
		/// Creates the segments of the given orientation and their distance relations.
		/// </summary>
		public ConstraintGraph(int orientation, FYQ representation)
		{
			this.orientation = orientation;
			this.representation = representation;
			// Segments and node maps must exist before Rebuild, because building the relations
			// looks up segments for original nodes.
			BuildSegments(orientation, representation);
			Rebuild();
		}

		/// <summary>
		/// Recreates the minimum and the maximum distance relations.
		/// </summary>
		public void Rebuild()
		{
			// Minimum edges come first; the max-distance relations only attach to segment nodes
			// and do not depend on them.
			BuildMinDistanceEdges(orientation, representation);
			BuildMaxDistances(orientation, representation);
		}

		/// <summary>
		/// Recreates the minimum distance relations.
		/// </summary>
		public void RebuildMinDistances()
		{
			BuildMinDistanceEdges(orientation, representation);
		}

		/// <summary>
		/// Releases the maps and structures held by this instance.
		/// </summary>
		public void Dispose()
		{
			// The segment map belongs to the original graph, so it is returned to that graph
			// rather than just dropped.
			representation.p().sU(originalToSegment);
			graph = null;
			distances = null;
			s = null;
			segmentArray = null;
		}

		public rN SegmentCursor()
		{
			return s.y();
		}

		public FN SegmentCells()
		{
			return s.X();
		}

		public int SegmentCount
		{
			get
			{
				return segmentCount;
			}
		}

		/// <summary>
		/// Returns the segment that holds the given node of the original graph.
		/// </summary>
		public Fsi GetSegment(rB node)
		{
			return (Fsi)originalToSegment.t(node);
		}

		/// <summary>
		/// Returns the segment that holds the source of the given edge of the original graph.
		/// </summary>
		public Fsi GetSegment(FZ edge)
		{
			return GetSegment(edge.o);
		}

		public rF ConstraintEdges()
		{
			return graph.aD();
		}

		public double GetMinDist(FZ edge)
		{
			// In matrix mode the edge only supplies its two endpoints and the distance comes from
			// the matrix.
			if (matrixMode)
			{
				return GetMinDist(edge.o, edge.X);
			}
			return minDistances.h(edge);
		}

		public double GetMinDist(rB source, rB target)
		{
			if (matrixMode)
				return distances.sf(GetConstraintSegment(source).G(), GetConstraintSegment(target).G());

			// Outside matrix mode only a direct edge counts, and no edge gives int.MaxValue, the
			// same "no relation" value the matrix uses.
			FZ edge = source.V(target);
			if (edge != null)
				return minDistances.h(edge);
			return int.MaxValue;
		}

		public int GetMinDist(Fsi first, Fsi second)
		{
			// Both segments must belong to this graph's orientation, because their indices address
			// this graph's matrix.
			if (first.g() != orientation || second.g() != orientation)
				throw new Exception("Invalid call to get min-dist !");
			if (!matrixMode)
				throw new Exception("getMinDist not permitted in nonmatrix mode");
			return distances.sf(first.G(), second.G());
		}

		/// <summary>
		/// Returns the segment that belongs to the given node of the constraint graph.
		/// </summary>
		public Fsi GetConstraintSegment(rB node)
		{
			return (Fsi)nodeToSegment.t(node);
		}

		/// <summary>
		/// Ensures a minimum distance between the two segments. Returns the constraint edge
		/// that holds the distance, or <c>null</c> if an existing matrix entry was updated.
		/// </summary>
		public FZ SetMinDist(Fsi first, Fsi second, int distance)
		{
			if (first.g() != orientation || second.g() != orientation)
				throw new Exception("Invalid call to set min-dist !");

			rB source = first.f();
			rB target = second.f();
			// The requested gap is enlarged by first.h() and second.a(); for example 5 with values
			// 2 and 1 stores 8.
			distance += first.h() + second.a();

			if (matrixMode)
			{
				// int.MaxValue means no relation yet, so a constraint edge with cost 0 is added
				// and returned. An existing entry is only raised, never lowered, and null is
				// returned.
				if (distances.sf(first.G(), second.G()) == int.MaxValue)
				{
					distances.W(first.G(), second.G(), distance);
					FZ created = graph.Y(source, target);
					SetEdgeCost(created, 0);
					return created;
				}
				if (distances.sf(first.G(), second.G()) < distance)
					distances.W(first.G(), second.G(), distance);
				return null;
			}

			// Map mode keeps at most one edge per ordered pair, raising its distance to the larger
			// of old and new.
			FZ edge = source.V(target);
			if (edge == null)
			{
				edge = graph.Y(source, target);
				minDistances.h(edge, (double)distance);
				SetEdgeCost(edge, 0);
			}
			else if (minDistances.h(edge) < distance)
			{
				minDistances.h(edge, (double)distance);
			}
			return edge;
		}

		public Fse GetMaxDistance(Fsi segment)
		{
			rB node = segment.f();
			return (Fse)nodeToMaxDistance.t(node);
		}

		public void SetEdgeCost(FZ edge, int cost)
		{
			edgeCosts.w(edge, cost);
		}

		public int GetEdgeCost(FZ edge)
		{
			// Checked first so that edges never given a cost read as 0.
			object value = edgeCosts.t(edge);
			if (value == null)
			{
				return 0;
			}
			return edgeCosts.w(edge);
		}

		public bool AreSeparated(Fsi first, Fsi second)
		{
			if (!matrixMode)
			{
				throw new Exception("areSeparated in non-matrix mode");
			}
			// Any finite entry, including one set by Separate, counts as separated.
			return distances.sf(first.G(), second.G()) != int.MaxValue;
		}

		/// <summary>
		/// Separates the two segments and updates the distances between their predecessors
		/// and successors accordingly.
		/// </summary>
		public void Separate(Fsi first, Fsi second)
		{
			if (!matrixMode)
				throw new Exception("separate in non-matrix mode");

			// Every pair taken from first plus its direct predecessors and second plus its direct
			// successors is separated. A new pair gets, and an existing pair is raised to,
			// d(from, first) + d(second, to) + 1; with d(p, first) = 4 and d(second, s) = 3 the
			// pair p, s needs at least 8.
			Fsi from = first;
			// The outer loop starts with first itself and then moves to each source of first's
			// incoming edges. The successor cursor is fetched again in every outer round, so each
			// from is paired with second and all its successors.
			rF predecessors = first.f().jR();
			while (true)
			{
				rF successors = second.f().jC();
				Fsi to = second;
				while (true)
				{
					int current = distances.sf(from.G(), to.G());
					// The diagonal is 0, so the pair first, second needs d(first, first) +
					// d(second, second) + 1 = 1.
					int required = distances.sf(from.G(), first.G()) + distances.sf(second.G(), to.G()) + 1;
					if (current == int.MaxValue)
					{
						FZ edge = graph.Y(from.f(), to.f());
						distances.W(from.G(), to.G(), required);
						SetEdgeCost(edge, 0);
					}
					else if (required > current)
						distances.W(from.G(), to.G(), required);

					// The current pair is handled before the cursor is checked, which is how
					// second itself and first itself are included.
					if (!successors.V)
						break;
					to = GetConstraintSegment(successors.J.X);
					successors.l();
				}

				if (!predecessors.V)
					break;
				from = GetConstraintSegment(predecessors.J.o);
				predecessors.l();
			}
		}

		private void BuildSegments(int orientation, FYQ representation)
		{
			zaldaNia.jalsaTro.Algorithms.Graph original = representation.p();
			FYa forward;
			FYa backward;
			short type;
			// Orientation 1 chains along S/bza and orientation 0 along E/I. BuildMinDistanceEdges
			// uses the opposite pair for each value.
			switch (orientation)
			{
				case 1:
					forward = FYa.S;
					backward = FYa.bza;
					type = 1;
					break;
				case 0:
					forward = FYa.E;
					backward = FYa.I;
					type = 0;
					break;
				default:
					// An unknown orientation leaves the graph and maps unset.
					rw.b(lN.YY.YR.b<object, object>("Constraint Graph Constructor: Unknown type:", orientation, 'ʴ', 683));
					return;
			}

			graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			nodeToSegment = graph.ah();
			originalToSegment = original.ah();
			s = new Fw();
			segmentCount = 0;

			rl nodes = original.aL();
			while (nodes.V)
			{
				rB node = nodes.D;
				// A node with no backward edge starts a new segment. Following the first forward
				// edge from it collects the rest of its chain into the same segment.
				if (FindEdge(node, backward, representation) == null)
				{
					rB segmentNode = graph.aK();
					// The running count becomes the segment's index, so indices run from 0 to
					// segmentCount - 1 in creation order.
					Fsi segment = new Fsi(segmentNode, segmentCount, type);
					s.Add(segment);
					segmentCount++;
					nodeToSegment.t(segmentNode, segment);
					originalToSegment.t(node, segment);
					segment.b(node);

					FZ edge = FindEdge(node, forward, representation);
					while (edge != null)
					{
						node = edge.X;
						segment.b(node);
						originalToSegment.t(node, segment);
						// Each forward edge in the chain folds its values from the representation
						// into the segment's two values.
						segment.a(wK.J(representation.mL(edge), segment.a(), '̑', 818));
						segment.b(wK.J(representation.mv(edge), segment.h(), 'ƞ', 445));
						edge = FindEdge(node, forward, representation);
					}
				}
				nodes.l();
			}

			// Filled by index after all segments exist, since the count is only known then.
			segmentArray = new Fsi[segmentCount];
			rN cursor = s.y();
			while (cursor.V)
			{
				Fsi current = (Fsi)cursor.I();
				segmentArray[current.G()] = current;
			}

			// Created after the graph exists because they are keyed by its edges.
			minDistances = graph.@as();
			edgeCosts = graph.@as();
		}

		private void BuildMinDistanceEdges(int orientation, FYQ representation)
		{
			// Leaving matrix mode makes SetMinDist below write into the per-edge map.
			matrixMode = false;
			zaldaNia.jalsaTro.Algorithms.Graph original = representation.p();

			// Every constraint edge is deleted first so rebuilt distances do not merge with stale
			// ones.
			rF constraintEdges = graph.aD();
			while (constraintEdges.V)
			{
				graph.sD(constraintEdges.J);
				constraintEdges.l();
			}

			FYa forward;
			FYa backward;
			switch (orientation)
			{
				case 0:
					forward = FYa.S;
					backward = FYa.bza;
					break;
				case 1:
					forward = FYa.E;
					backward = FYa.I;
					break;
				default:
					rw.b(this, 1, lN.YY.YR.b<object, object>("Constraint Graph Constructor: Unknown type:", orientation, 'Ȧ', 569));
					return;
			}

			rF edges = original.aD();
			while (edges.V)
			{
				FZ edge = edges.J;
				// Only original edges accepted by representation.et produce relations.
				if (representation.et(edge))
				{
					Fsi first = null;
					Fsi second = null;
					// A forward edge orders source before target and a backward edge reverses it.
					// If both flags match, the backward assignment wins because it runs second.
					if (representation.me(edge).eg(forward))
					{
						first = GetSegment(edge.o);
						second = GetSegment(edge.X);
					}
					if (representation.me(edge).eg(backward))
					{
						first = GetSegment(edge.X);
						second = GetSegment(edge.o);
					}
					if (first != null && second != null)
					{
						// Several original edges can map to one constraint edge. The distance
						// keeps the largest value, and the cost is raised to the largest cost.
						FZ minDistEdge = SetMinDist(first, second, representation.fZ(edge));
						int cost = ru.vx(representation.eh(edge));
						if (GetEdgeCost(minDistEdge) < cost)
							SetEdgeCost(minDistEdge, cost);
					}
				}
				edges.l();
			}

			FN constraints = representation.i();
			while (constraints.V)
			{
				FYK constraint = (FYK)constraints.d;
				// Constraints of kind 2 are skipped here, and BuildMaxDistances skips kind 1. Kind
				// 2 therefore only yields max relations, kind 1 only min relations, and any other
				// kind both.
				if (constraint.a() != 2)
				{
					Fsi first = null;
					Fsi second = null;
					if (constraint.c().eg(forward))
					{
						first = GetSegment(constraint.e());
						second = GetSegment(constraint.b());
					}
					if (constraint.c().eg(backward))
					{
						first = GetSegment(constraint.b());
						second = GetSegment(constraint.e());
					}
					if (first != null && second != null)
						SetMinDist(first, second, constraint.d());
				}
				constraints.l();
			}
		}

		/// <summary>
		/// Switches to matrix mode and computes the longest path distances between all segments.
		/// </summary>
		public void ComputeAllPairsLongestPaths()
		{
			rw.b(this, 3, "-----> All Pair Longest Path:");
			matrixMode = true;
			// Every pair starts unrelated except each segment with itself, which is 0.
			distances = new FsO(segmentCount);
			for (int row = 0; row < segmentCount; row++)
			{
				for (int column = 0; column < segmentCount; column++)
				{
					if (row == column)
						distances.W(row, column, 0);
					else
						distances.W(row, column, int.MaxValue);
				}
			}

			rF edges = graph.aD();
			while (edges.V)
			{
				FZ edge = edges.J;
				// Each constraint edge seeds its pair with its stored minimum distance.
				distances.W(GetConstraintSegment(edge.o).G(), GetConstraintSegment(edge.X).G(), ru.vx(minDistances.h(edge)));
				edges.l();
			}

			rr order = si.q(graph);
			rl nodes = order.m();
			while (nodes.V)
			{
				// A relaxation reads d(segment, from) as final, which holds only if every node
				// that reaches this one was handled earlier in the order.
				rB node = nodes.D;
				int from = GetConstraintSegment(node).G();
				rF outEdges = node.jC();
				while (outEdges.V)
				{
					rB target = outEdges.J.X;
					int to = GetConstraintSegment(target).G();
					int length = distances.sf(from, to);
					for (int segment = 0; segment < segmentCount; segment++)
					{
						if (distances.sf(segment, from) < int.MaxValue)
						{
							// For example d(a, from) = 3 and an edge of length 4 give d(a, to) at
							// least 7. Longer values replace shorter ones because these are
							// longest paths.
							int candidate = distances.sf(segment, from) + length;
							if (candidate > distances.sf(segment, to) || distances.sf(segment, to) == int.MaxValue)
							{
								// A newly reachable pair also gets a constraint edge, so
								// ReduceTransitively can later see and remove it.
								if (distances.sf(segment, to) == int.MaxValue)
									graph.Y(segmentArray[segment].f(), target);
								distances.W(segment, to, candidate);
							}
						}
					}
					outEdges.l();
				}
				nodes.l();
			}
		}

		/// <summary>
		/// Removes the constraint edges that are implied by longer paths.
		/// </summary>
		public void ReduceTransitively()
		{
			rw.b(this, 3, "-----> Transitive Reduction:");
			// Ranks are looked up by each node's H value.
			int[] topologicalOrder = new int[graph.I];
			si.E(graph, topologicalOrder);

			rw.b(this, 4, "Number edges:");
			rQ edgeOrder = graph.@as();
			rF edges = graph.aD();
			while (edges.V)
			{
				FZ edge = edges.J;
				// An edge's key is the rank of its target node. Sorting by it orders each node's
				// outgoing edges by where their targets fall in that ranking.
				int rank = topologicalOrder[edge.X.H];
				edgeOrder.w(edge, rank);
				edges.l();
			}

			rw.b(this, 4, "Sort edges around nodes:");
			IComparer comparer = new EdgeKeyComparer(edgeOrder);
			rl nodes = graph.aL();
			while (nodes.V)
			{
				rB node = nodes.D;
				rw.b(this, 5, lN.YY.YR.b<object, object>("Sort: ", GetConstraintSegment(node), '·', 920));
				// Only nodes whose q is positive are sorted.
				if (node.q > 0)
					node.NN(comparer);
				nodes.l();
			}

			graph.sp(edgeOrder);
			FsO reduced = new FsO(segmentCount);
			nodes = si.q(graph).m();
			nodes.U();
			while (nodes.V)
			{
				rB node = nodes.D;
				rw.b(this, 4, lN.YY.YR.b<object, object>("Examing node: ", GetConstraintSegment(node), 'ĉ', 278));
				int from = GetConstraintSegment(node).G();
				// The row for this node is rebuilt from scratch, starting with only the node
				// itself at distance 0.
				for (int column = 0; column < segmentCount; column++)
					reduced.W(from, column, int.MaxValue);
				reduced.W(from, from, 0);

				edges = node.jC();
				while (edges.V)
				{
					FZ edge = edges.J;
					int to = GetConstraintSegment(edge.X).G();
					int length = distances.sf(from, to);

					object[] parts = new object[4];
					parts[0] = "Examing edge: ";
					parts[1] = GetConstraintSegment(edge.X);
					parts[2] = " W: ";
					parts[3] = length;
					rw.b(this, 4, MV.V(parts, 563, 515));

					// An edge is removed when its target is already reached through earlier edges
					// with a distance at least as long. For example, a path worth 9 makes a direct
					// edge of 7 redundant.
					if (reduced.sf(from, to) != int.MaxValue && reduced.sf(from, to) >= length)
					{
						graph.sD(edge);
						rw.b(this, 4, "Remove Edge ! ");
					}
					else
					{
						for (int segment = 0; segment < segmentCount; segment++)
						{
							// Only segments already reached from to in the reduced matrix are
							// extended. Their distance comes from the full matrix plus the edge
							// length, keeping the larger value.
							if (reduced.sf(to, segment) != int.MaxValue)
							{
								int candidate = distances.sf(to, segment) + length;
								if (reduced.sf(from, segment) == int.MaxValue || reduced.sf(from, segment) < candidate)
									reduced.W(from, segment, candidate);
							}
						}
					}
					edges.l();
				}
				nodes.X();
			}
		}

		private void BuildMaxDistances(int orientation, FYQ representation)
		{
			rw.b(this, 5, "Init max-dist graph: ");
			// A fresh map on every rebuild, so relations from earlier runs do not remain.
			nodeToMaxDistance = graph.ah();
			FYa forward;
			FYa backward;
			switch (orientation)
			{
				case 1:
					forward = FYa.E;
					backward = FYa.I;
					break;
				case 0:
					forward = FYa.S;
					backward = FYa.bza;
					break;
				default:
					rw.b(this, 5, lN.YY.YR.b<object, object>("Constraint Graph Constructor: Unknown type:", orientation, 'χ', 984));
					return;
			}

			FN constraints = representation.i();
			while (constraints.V)
			{
				FYK constraint = (FYK)constraints.d;
				// Kind 1 constraints are skipped here, matching the kind 2 skip in the minimum
				// pass.
				if (constraint.a() != 1)
				{
					Fsi first = null;
					Fsi second = null;
					if (constraint.c().eg(forward))
					{
						first = GetSegment(constraint.e());
						second = GetSegment(constraint.b());
					}
					if (constraint.c().eg(backward))
					{
						first = GetSegment(constraint.b());
						second = GetSegment(constraint.e());
					}
					if (first != null && second != null)
					{
						// One relation object is stored under both segments' nodes, so
						// GetMaxDistance returns it for either segment.
						Fse relation = new Fse(first, second, constraint.d());
						nodeToMaxDistance.t(first.f(), relation);
						nodeToMaxDistance.t(second.f(), relation);
					}
				}
				constraints.l();
			}
		}

		internal string SegmentsToString()
		{
			StringBuilder builder = new StringBuilder();
			MV.U<string, StringBuilder>(builder, Ju.G<object, object, object>("Segments of type: ", orientation, "\n", '̂', '̬'), 231, 215);
			FN cell = s.X();
			while (cell.V)
			{
				builder.Append(string.Concat(FQF.O<object>(cell.d, 136, 229), "\n"));
				cell.l();
			}
			return builder.ToString();
		}

		internal string MinDistancesToString()
		{
			StringBuilder builder = new StringBuilder();
			MV.U<string, StringBuilder>(builder, Ju.G<object, object, object>("Min Dist relations: ", orientation, "\n", '\u0002', ','), 195, 243);
			rF edges = graph.aD();
			while (edges.V)
			{
				FZ edge = edges.J;
				Fsi first = GetConstraintSegment(edge.o);
				Fsi second = GetConstraintSegment(edge.X);
				object[] parts = new object[4];
				parts[0] = FQF.O<object>(edge, 255, 146);
				parts[1] = " ";
				// GetMinDist for segments throws outside matrix mode, so this text can only be
				// built after ComputeAllPairsLongestPaths.
				parts[2] = GetMinDist(first, second);
				parts[3] = "\n";
				builder.Append(string.Concat(parts));
				edges.l();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns the first outgoing edge of the node that points in the given direction.
		/// </summary>
		private FZ FindEdge(rB node, FYa direction, FYQ representation)
		{
			// Only outgoing edges are scanned, and the first one whose direction matches is
			// returned.
			rF edges = node.jC();
			while (edges.V)
			{
				FZ edge = edges.J;
				if (representation.me(edge).eg(direction))
					return edge;
				edges.l();
			}
			return null;
		}

		public zaldaNia.jalsaTro.Algorithms.Graph Graph
		{
			get
			{
				return graph;
			}
		}

		/// <summary>
		/// Compares edges by the integer keys stored for them in a map.
		/// </summary>
		private sealed class EdgeKeyComparer : IComparer
		{
			private readonly rQ keys;

			public EdgeKeyComparer(rQ keys)
			{
				this.keys = keys;
			}

			public int Compare(object x, object y)
			{
				FZ first = (FZ)x;
				FZ second = (FZ)y;
				// Compares the integer keys stored for the two edges. ReduceTransitively uses this
				// to sort edges around a node by the rank of their targets.
				return FP.K(keys.w(first), keys.w(second));
			}
		}
	}
}
