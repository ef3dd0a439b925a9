/*
 * Builds a constraint graph for one direction, given as kind 0 or 1, whose nodes are segments. A
 * segment is a maximal chain of layout nodes joined by edges labelled with one direction pair.
 * Constraint edges carry a minimum distance and a weight, taken from layout edges and relations
 * labelled with the other pair; relations also become max-distance links stored per segment. kw
 * switches to matrix mode, filling an all-pairs longest-distance matrix and adding an edge for
 * every reachable pair. A, FQ(eHT, eHT), X and kL need matrix mode, and CreateConstraints, run by
 * w or q, switches it off.
 */
namespace m
{
	using System;
	using System.Collections;
	
	using zaldaNia.jalsaTro.Algorithms;

	internal sealed class eHe
	{
		/// <summary>
		/// 0 or 1; picks which direction pairs Build and the constraint passes use.
		/// </summary>
		private int type;
		
		private eDp data;
		
		private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
		
		private WO distances;
		
		private WO weights;
		
		/// <summary>
		/// Segment for each constraint-graph node.
		/// </summary>
		private WR segmentsByNode;
		
		private WR maxDistRelations;
		
		/// <summary>
		/// Segment for every layout node of each chain, not only its first node.
		/// </summary>
		private WR segmentsByOriginal;
		
		/// <summary>
		/// Longest distances by segment index, with Int32.MaxValue meaning no relation; it is only
		/// filled by kw.
		/// </summary>
		private eHD distanceMatrix;
		
		private int segmentCount;
		
		private eB segments;
		
		private eHT[] segmentArray;
		
		/// <summary>
		/// Set by kw and cleared by CreateConstraints; it decides whether distances come from
		/// distanceMatrix or from the distances edge map.
		/// </summary>
		private bool matrixMode;
		
		public eHe(int kind, eDp layoutData)
		{
			
			type = kind;
			data = layoutData;
			Build(kind, layoutData);
			w();
		}
		
		public void  w()
		{
			
			CreateConstraints(type, data);
			InitMaxDistGraph(type, data);
		}
		
		public void  q()
		{
			
			CreateConstraints(type, data);
		}
		
		public void  Y()
		{
			
			// Releases the node map added to the layout graph and drops the graph, matrix and
			// segments; methods using them cannot run afterwards.
			data.p().ra(segmentsByOriginal);
			constraintGraph = null;
			distanceMatrix = null;
			segments = null;
			segmentArray = null;
		}
		
		public Wq r()
		{
			
			return (Wq) segments.g();
		}
		
		public eU A()
		{
			
			return segments.L();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			
			return segmentCount;
		}
		
		public eHT tI(WC node)
		{
			
			return (eHT) segmentsByOriginal.U(node);
		}
		
		public eHT tI(Wv edge)
		{
			
			return tI(edge.c);
		}
		
		public Wm Z()
		{
			
			return constraintGraph.VA();
		}
		
		public double te(Wv edge)
		{
			
			if (matrixMode)
			{
				return FQ(edge.c, edge.M);
			}
			return distances.i(edge);
		}
		
		/// <summary>
		/// Outside matrix mode, this returns Int32.MaxValue when no constraint edge joins the two
		/// nodes.
		/// </summary>
		public double FQ(WC start, WC end)
		{
			
			if (!matrixMode)
			{
				Wv edge = start.Y(end);
				if (edge == null)
				{
					return System.Int32.MaxValue;
				}
				return distances.i(edge);
			}
			return distanceMatrix.Fa(te(start).q(), te(end).q());
		}
		
		public int A(eHT first, eHT second)
		{
			
			if (first.g() != type || second.g() != type)
			{
				throw new System.Exception("Invalid call to get min-dist !");
			}
			if (!matrixMode)
			{
				throw new System.Exception("getMinDist not permitted in nonmatrix mode");
			}
			return distanceMatrix.Fa(first.q(), second.q());
		}
		
		public eHT te(WC node)
		{
			
			return (eHT) segmentsByNode.U(node);
		}
		
		/// <summary>
		/// Raises the minimum distance from first to second, widened by first.h() and second.a().
		/// For example, 5 with h() = 3 and a() = 2 stores 10. An existing larger value is kept. A
		/// new constraint edge gets weight 0.
		/// </summary>
		public Wv s(eHT first, eHT second, int distance)
		{
			
			if (first.g() != type || second.g() != type)
			{
				throw new System.Exception("Invalid call to set min-dist !");
			}
			WC firstNode = first.f();
			WC secondNode = second.f();
			distance = distance + first.h() + second.a();
			// In matrix mode, null is returned whenever the pair already had an entry, so callers
			// only get newly created edges.
			if (matrixMode)
			{
				if (distanceMatrix.Fa(first.q(), second.q()) == System.Int32.MaxValue)
				{
					distanceMatrix.H(first.q(), second.q(), distance);
					Wv created = constraintGraph.x(firstNode, secondNode);
					FQ(created, 0);
					return created;
				}
				if (distanceMatrix.Fa(first.q(), second.q()) < distance)
				{
					distanceMatrix.H(first.q(), second.q(), distance);
				}
				return null;
			}
			Wv edge = firstNode.Y(secondNode);
			if (edge != null)
			{
				if (distances.i(edge) < distance)
				{
					distances.i(edge, distance);
				}
				return edge;
			}
			edge = constraintGraph.x(firstNode, secondNode);
			distances.i(edge, distance);
			FQ(edge, 0);
			return edge;
		}
		
		public eHx tI(eHT segment)
		{
			
			WC node = segment.f();
			return (eHx) maxDistRelations.U(node);
		}
		
		public void  FQ(Wv edge, int weight)
		{
			
			weights.L(edge, weight);
		}
		
		public int w(Wv edge)
		{
			
			object value = weights.U(edge);
			if (value == null)
			{
				return 0;
			}
			return weights.L(edge);
		}
		
		public bool FQ(eHT first, eHT second)
		{
			
			if (!matrixMode)
			{
				throw new System.Exception("areSeparated in non-matrix mode");
			}
			return distanceMatrix.Fa(first.q(), second.q()) != System.Int32.MaxValue;
		}
		
		/// <summary>
		/// Forces second after first. Every pair made of first or one of its predecessors and
		/// second or one of its successors gets at least d(source, first) + d(second, target) + 1,
		/// and an edge is added where none existed. Example: d(s, first) = 4 and d(second, t) = 2
		/// require 7; the pair first, second needs at least 1, since the diagonal holds 0.
		/// </summary>
		public void  X(eHT first, eHT second)
		{
			
			if (!matrixMode)
			{
				throw new System.Exception("separate in non-matrix mode");
			}
			eHT source = first;
			Wm incoming = first.f().YE();
			for (; ; )
			{
				Wm outgoing = second.f().Yg();
				eHT target = second;
				for (; ; )
				{
					int current = distanceMatrix.Fa(source.q(), target.q());
					if (current != System.Int32.MaxValue)
					{
						int required = distanceMatrix.Fa(source.q(), first.q()) + distanceMatrix.Fa(second.q(), target.q()) + 1;
						if (required > current)
						{
							distanceMatrix.H(source.q(), target.q(), required);
						}
					}
					else
					{
						Wv edge = constraintGraph.x(source.f(), target.f());
						distanceMatrix.H(source.q(), target.q(), distanceMatrix.Fa(source.q(), first.q()) + distanceMatrix.Fa(second.q(), target.q()) + 1);
						FQ(edge, 0);
					}
					if (!outgoing.Q)
					{
						break;
					}
					target = te(outgoing.M.M);
					outgoing.L();
				}
				if (!incoming.Q)
				{
					break;
				}
				source = te(incoming.M.c);
				incoming.L();
			}
		}
		
		/// <summary>
		/// Nodes with an outgoing backward-labelled edge are not starts. Every other node starts a
		/// segment that follows the first outgoing forward-labelled edge at each step. An unknown
		/// kind only logs, leaving the constraint graph unset.
		/// </summary>
		private void  Build(int kind, eDp layoutData)
		{
			
			zaldaNia.jalsaTro.Algorithms.Graph graph = layoutData.p();
			eDU forward;
			eDU backward;
			short orientation;
			switch (kind)
			{
				
				case 0: 
					forward = eDU.G;
					backward = eDU.J;
					orientation = 0;
					break;
				
				case 1: 
					forward = eDU.bvx;
					backward = eDU.bvy;
					orientation = 1;
					break;
				
				default: 
					WJ.w(yJ.RRz.V<object, object>("Constraint Graph Constructor: Unknown type:", kind, 907, 900));
					return ;
				
			}
			constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			segmentsByNode = constraintGraph.VP();
			segmentsByOriginal = graph.VP();
			segments = new eB();
			segmentCount = 0;
			{
				WB nodes = graph.VD();
				for (; nodes.Q; nodes.L())
				{
					WC node = nodes.f;
					Wv link = FindEdge(node, backward, layoutData);
					if (link != null)
					{
						continue;
					}
					WC segmentNode = constraintGraph.w();
					eHT segment = new eHT(segmentNode, segmentCount, orientation);
					segments.Add(segment);
					segmentCount++;
					segmentsByNode.U(segmentNode, segment);
					segmentsByOriginal.U(node, segment);
					segment.b(node);
					link = FindEdge(node, forward, layoutData);
					for (; link != null; )
					{
						node = link.M;
						segment.b(node);
						segmentsByOriginal.U(node, segment);
						// Each followed link folds its Iq and Is values into the segment's two
						// extents, which s later adds to distances.
						segment.a(Ji.Sj.J(layoutData.Iq(link), segment.a(), 'Ș', 623));
						segment.b(Ji.Sj.J(layoutData.Is(link), segment.h(), 'Ā', 375));
						link = FindEdge(node, forward, layoutData);
					}
				}
			}
			segmentArray = new eHT[segmentCount];
			Wq iterator = segments.g();
			for (; iterator.s; )
			{
				eHT current = (eHT) iterator.y();
				segmentArray[current.q()] = current;
			}

			distances = constraintGraph.Vn();
			weights = constraintGraph.Vn();
		}
		
		private void  CreateConstraints(int kind, eDp layoutData)
		{
			
			// Cleared first so that s returns the created or reused edge, which the weight step
			// below needs.
			matrixMode = false;
			zaldaNia.jalsaTro.Algorithms.Graph graph = layoutData.p();
			Wm oldEdges = constraintGraph.VA();
			for (; oldEdges.Q; )
			{
				constraintGraph.rq(oldEdges.M);
				oldEdges.L();
			}

			eDU forward;
			eDU backward;
			// This pair is the opposite of the one Build uses for the same kind, so constraints
			// run across segments.
			if (kind == 0)
			{
				forward = eDU.bvx;
				backward = eDU.bvy;
			}
			else if (kind == 1)
			{
				forward = eDU.G;
				backward = eDU.J;
			}
			else
			{
				WJ.Q(this, 1, yJ.RRz.V<object, object>("Constraint Graph Constructor: Unknown type:", kind, 62, 49));
				return ;
			}
			Wm cursor = graph.VA();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				if (layoutData.Iz(edge))
				{
					eHT first = null;
					eHT second = null;
					if (layoutData.Ip(edge).ed(forward))
					{
						first = tI(edge.c);
						second = tI(edge.M);
					}
					// When an edge carries both labels, this later test wins and the pair is
					// reversed.
					if (layoutData.Ip(edge).ed(backward))
					{
						first = tI(edge.M);
						second = tI(edge.c);
					}
					if (first != null)
					{
						if (second != null)
						{
							// The weight only rises, so the largest weight among layout edges
							// mapping to one constraint edge is kept.
							Wv constraint = s(first, second, layoutData.Ix(edge));
							int weight = Wi.yE(layoutData.eO(edge));
							if (w(constraint) < weight)
							{
								FQ(constraint, weight);
							}
						}
					}
				}
				cursor.L();
			}

			eU relations = layoutData.i();
			for (; relations.Q; relations.L())
			{
				eDG relation = (eDG) relations.F;
				// Relations with a() == 2 are skipped here and those with a() == 1 are skipped in
				// InitMaxDistGraph, so other values feed both passes.
				if (relation.a() == 2)
				{
					continue;
				}
				eHT first = null;
				eHT second = null;
				if (relation.c().ed(forward))
				{
					first = tI(relation.e());
					second = tI(relation.b());
				}
				if (relation.c().ed(backward))
				{
					first = tI(relation.b());
					second = tI(relation.e());
				}
				if (first != null && second != null)
				{
					s(first, second, relation.d());
				}
			}
		}
		
		/// <summary>
		/// Initialises the diagonal to 0 and every other entry to Int32.MaxValue, then seeds the
		/// matrix with edge distances and relaxes outgoing edges in Ki.w's order.
		/// </summary>
		public void  kw()
		{
			
			WJ.Q(this, 3, "-----> All Pair Longest Path:");
			matrixMode = true;
			distanceMatrix = new eHD(segmentCount);
			for (int row = 0; row < segmentCount; row++)
			{
				for (int column = 0; column < segmentCount; column++)
				{
					if (row == column)
					{
						distanceMatrix.H(row, column, 0);
					}
					else
					{
						distanceMatrix.H(row, column, System.Int32.MaxValue);
					}
				}
			}

			Wm edges = constraintGraph.VA();
			for (; edges.Q; )
			{
				Wv edge = edges.M;
				distanceMatrix.H(te(edge.c).q(), te(edge.M).q(), Wi.yE(distances.i(edge)));
				edges.L();
			}

			// Each entry d(row, source) is extended with the value it holds when source is reached
			// in this order.
			Wp order = Ki.w(constraintGraph);
			WB nodes = order.r();
			for (; nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				int sourceIndex = te(node).q();
				Wm outgoing = node.Yg();
				for (; outgoing.Q; )
				{
					WC target = outgoing.M.M;
					int targetIndex = te(target).q();
					int step = distanceMatrix.Fa(sourceIndex, targetIndex);
					for (int row = 0; row < segmentCount; row++)
					{
						if (distanceMatrix.Fa(row, sourceIndex) < System.Int32.MaxValue)
						{
							int sum = distanceMatrix.Fa(row, sourceIndex) + step;
							if (sum > distanceMatrix.Fa(row, targetIndex) || distanceMatrix.Fa(row, targetIndex) == System.Int32.MaxValue)
							{
								// A pair that was unreachable also gets a constraint edge. For
								// example, d(A, B) = 3 with B to C of step 4 stores d(A, C) = 7
								// and adds A to C.
								if (distanceMatrix.Fa(row, targetIndex) == System.Int32.MaxValue)
								{
									constraintGraph.x(segmentArray[row].f(), target);
								}
								distanceMatrix.H(row, targetIndex, sum);
							}
						}
					}
					outgoing.L();
				}
			}
		}
		
		/// <summary>
		/// Stores each relation's eHx under both of its segments' nodes; relations whose segments
		/// are missing are skipped.
		/// </summary>
		private void  InitMaxDistGraph(int kind, eDp layoutData)
		{
			
			WJ.Q(this, 5, "Init max-dist graph: ");
			maxDistRelations = constraintGraph.VP();
			eDU forward, backward;
			switch (kind)
			{
				
				case 0: 
					forward = eDU.bvx;
					backward = eDU.bvy;
					break;
				
				case 1: 
					forward = eDU.G;
					backward = eDU.J;
					break;
				
				default: 
					WJ.Q(this, 5, yJ.RRz.V<object, object>("Constraint Graph Constructor: Unknown type:", kind, 725, 730));
					return ;
				
			}
			eU relations = layoutData.i();
			for (; relations.Q; relations.L())
			{
				eDG relation = (eDG) relations.F;
				if (relation.a() == 1)
				{
					continue;
				}
				eHT first = null;
				eHT second = null;
				if (relation.c().ed(forward))
				{
					first = tI(relation.e());
					second = tI(relation.b());
				}
				if (relation.c().ed(backward))
				{
					first = tI(relation.b());
					second = tI(relation.e());
				}
				if (first == null || second == null)
				{
					continue;
				}
				eHx link = new eHx(first, second, relation.d());
				maxDistRelations.U(first.f(), link);
				maxDistRelations.U(second.f(), link);
			}
		}
		
		internal string kv()
		{
			
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append("Segments of type: " + type + "\n");
			eU cursor = segments.L();
			for (; cursor.Q; cursor.L())
			{
				text.Append(((eHT) cursor.F) + "\n");
			}
			return text.ToString();
		}
		
		/// <summary>
		/// A throws outside matrix mode, so this only works after kw.
		/// </summary>
		internal string kL()
		{
			
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append("Min Dist relations: " + type + "\n");
			Wm edges = constraintGraph.VA();
			for (; edges.Q; edges.L())
			{
				Wv edge = edges.M;
				eHT source = te(edge.c);
				eHT target = te(edge.M);
				text.Append(edge + " " + A(source, target) + "\n");
			}
			return text.ToString();
		}
		
		/// <summary>
		/// Returns the first outgoing edge whose Ip flags include direction, or null.
		/// </summary>
		private Wv FindEdge(WC node, eDU direction, eDp layoutData)
		{
			
			Wm cursor = node.Yg();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				if (layoutData.Ip(edge).ed(direction))
				{
					return edge;
				}
				cursor.L();
			}
			return null;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public zaldaNia.jalsaTro.Algorithms.Graph c()
		{
			return constraintGraph;
		}
		/// <summary>
		/// Orders edges by their integer values in the given map, compared through WD.I.
		/// </summary>
		private sealed class EdgeValueComparer : System.Collections.IComparer
		{
			
			public EdgeValueComparer(WO values)
			{
				
				this.values = values;
			}
			
			public int Compare(System.Object first, System.Object second)
			{
				
				Wv firstEdge = (Wv) first;
				Wv secondEdge = (Wv) second;
				return WD.I(values.L(firstEdge), values.L(secondEdge));
			}
			private readonly WO values;
		}
	}
}
