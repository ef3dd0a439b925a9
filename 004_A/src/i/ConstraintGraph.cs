namespace i
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed partial class ConstraintGraph
	{
		private int m_type;
		private LOh m_layouter;
		private Graph m_graph;
		private Ng m_distances;
		private Ng m_minDists;
		private Nw m_nodeVariables;
		private Nw m_maxDistRelations;
		private Nw m_layeringVariables;
		private DistanceMatrix m_matrix;
		private int m_variableCount;
		private ConstraintVariable[] m_variablesByIndex;
		/// <summary>
		/// False until ComputeLongestPaths runs. InitializeDistances resets it, so after Update or
		/// Reset distances come from m_distances per edge again, and m_matrix is left stale.
		/// </summary>
		private bool m_isMatrix;

		/// <summary>
		/// Initialize must run before Reset, because the distance and max-dist setup look up the
		/// variables that Initialize maps to the layering nodes.
		/// </summary>
		public ConstraintGraph(int type, LOh hl)
		{
			m_type = type;
			m_layouter = hl;

			Initialize(type, hl);
			Reset();
		}

		public void Reset()
		{
			InitializeDistances(m_type, m_layouter);
			InitializeMaxDistGraph(m_type, m_layouter);
		}

		/// <summary>
		/// Rebuilds only the min-dist constraints. The max-dist relations from the last Reset stay
		/// in place.
		/// </summary>
		public void Update()
		{
			InitializeDistances(m_type, m_layouter);
		}

		public void Uninitialize()
		{
			m_layouter.p().KQ(m_layeringVariables);

			m_graph = null;
			m_matrix = null;
			S = null;
			m_variablesByIndex = null;
		}

		// access methods
		public BB GetVariableIterator()
		{
			return S.V();
		}

		public LY GetVariableCursor()
		{
			return S.p();
		}

		// Returns the number of variables in this problem. A variable
		// represents an equivalence class in the original problem graph.
		public int VariableCount
		{
			get { return m_variableCount; }
		}

		// Returns the ConstraintVariable representing the given node of the
		// layering graph.
		public ConstraintVariable GetVariable(NF node)
		{
			return (ConstraintVariable)m_layeringVariables.N(node);
		}

		public ConstraintVariable GetVariable(Lz constraintEdge)
		{
			return GetVariable(constraintEdge.e);
		}

		public NL GetConstraintEdges()
		{
			return m_graph.xn();
		}

		// Returns the minimum distance between the end points of a constraint edge
		public double GetMinDist(Lz constraintEdge)
		{
			if (m_isMatrix)
			{
				return GetMinDist(constraintEdge.e, constraintEdge.c);
			}
			return m_distances.p(constraintEdge);
		}

		// Returns the minimum distance between two nodes of this graph,
		// MAX_VALUE if they are not related.
		public double GetMinDist(NF node1, NF node2)
		{
			if (!m_isMatrix)
			{
				Lz edge = node1.d(node2);
				if (edge != null)
				{
					return m_distances.p(edge);
				}
				// Equals int.MaxValue as a double, the same "not related" marker the matrix uses.
				return 2.147483647E9;
			}
			return m_matrix.Get(GetVariableForConstraintNode(node1).Index(), GetVariableForConstraintNode(node2).Index());
		}

		// Retrieves the current minimal distance between two constraint variables
		// of this problem. Only available in matrix mode, otherwise an exception
		// is thrown.
		public int GetMinDist(ConstraintVariable fromNode, ConstraintVariable toNode)
		{
			if (fromNode.Type != m_type)
			{
				throw new System.Exception("Invalid call to get min-dist !");
			}
			if (toNode.Type != m_type)
			{
				throw new System.Exception("Invalid call to get min-dist !");
			}
			if (m_isMatrix == false)
			{
				throw new System.Exception("getMinDist not permitted in nonmatrix mode");
			}
			return m_matrix.Get(fromNode.Index(), toNode.Index());
		}

		// Returns the ConstraintVariable belonging to a node of this graph.
		public ConstraintVariable GetVariableForConstraintNode(NF node_)
		{
			return (ConstraintVariable)m_nodeVariables.N(node_);
		}

		// Makes sure that the distance from fromNode to toNode is at least
		// min_dist (plus the spaces of both variables). Returns the constraint
		// edge, or null if an existing relation was only updated in matrix mode.
		public Lz RequireMinDist(ConstraintVariable fromNode, ConstraintVariable toNode, int min_dist)
		{
			if (fromNode.Type != m_type)
			{
				throw new System.Exception("Invalid call to set min-dist !");
			}
			if (toNode.Type != m_type)
			{
				throw new System.Exception("Invalid call to set min-dist !");
			}
			NF n3 = fromNode.Node;
			NF n4 = toNode.Node;
			// The spaces widen the requested gap, e.g. min_dist 1, TrailingSpace 3 and
			// LeadingSpace 2 give 6.
			min_dist = min_dist + fromNode.TrailingSpace + toNode.LeadingSpace;

			if (m_isMatrix)
			{
				// int.MaxValue means no relation yet. The new edge gets no m_distances entry in
				// matrix mode; its distance lives only in the matrix.
				if (m_matrix.Get(fromNode.Index(), toNode.Index()) == int.MaxValue)
				{
					// the nodes were not related, create the constraint
					m_matrix.Set(fromNode.Index(), toNode.Index(), min_dist);
					Lz ce = m_graph.U(n3, n4);
					SetEdgeMinDist(ce, 0);
					return ce;
				}
				else
				{
					// Only ever raises a distance, so duplicate requests keep the largest one.
					if (m_matrix.Get(fromNode.Index(), toNode.Index()) < min_dist)
					{
						m_matrix.Set(fromNode.Index(), toNode.Index(), min_dist);
					}
					return null;
				}
			}

			// having to search...
			Lz pce = n3.d(n4);
			if (pce != null)
			{
				// As in matrix mode, an existing distance is never lowered.
				if (m_distances.p(pce) < min_dist)
				{
					m_distances.p(pce, (double)min_dist);
				}
			}
			else
			{
				// not found, create
				pce = m_graph.U(n3, n4);
				m_distances.p(pce, (double)min_dist);
				SetEdgeMinDist(pce, 0);
			}
			return pce;
		}

		// Returns the max-dist relation the given variable takes part in
		public MaxDistRelation GetMaxDistRelation(ConstraintVariable cv)
		{
			NF k = cv.Node;
			return (MaxDistRelation)m_maxDistRelations.N(k);
		}

		public void SetEdgeMinDist(Lz e, int min_dist)
		{
			m_minDists.k(e, min_dist);
		}

		// Returns the min dist stored for a constraint edge, 0 if there is none
		public int GetEdgeMinDist(Lz e)
		{
			object o = m_minDists.N(e);
			if (o == null)
			{
				return 0;
			}
			return m_minDists.k(e);
		}

		// tells if two constraint variables are related. Only available
		// for matrix mode!
		public bool AreRelated(ConstraintVariable fromnode, ConstraintVariable tonode)
		{
			if (m_isMatrix != true)
			{
				throw new System.Exception("areSeparated in non-matrix mode");
			}

			return !(m_matrix.Get(fromnode.Index(), tonode.Index()) == int.MaxValue);
		}

		// For snake drawing. Adds the relation "second is after first" to this
		// graph and updates the distances of all predecessors of first to all
		// successors of second.
		public void Separate(ConstraintVariable aN, ConstraintVariable bN)
		{
			if (m_isMatrix != true)
			{
				throw new System.Exception("separate in non-matrix mode");
			}
			// Pairs every predecessor of aN (starting with aN) with every successor of bN
			// (starting with bN). The diagonal is 0, so aN to bN gets 1. For other related pairs,
			// e.g. aS to aN of 3 and bN to bS of 2, the distance becomes 6 if larger.
			ConstraintVariable aS = aN;
			NL en = aN.Node.pM();
			while (true)
			{
				ConstraintVariable bS = bN;
				NL sn = bN.Node.pp();
				while (true)
				{
					int current = m_matrix.Get(aS.Index(), bS.Index());
					if (current == int.MaxValue)
					{
						// node pairs are in different equivalence classes
						Lz new_edge = m_graph.U(aS.Node, bS.Node);
						m_matrix.Set(aS.Index(), bS.Index(), m_matrix.Get(aS.Index(), aN.Index()) + m_matrix.Get(bN.Index(), bS.Index()) + 1);
						SetEdgeMinDist(new_edge, 0);
					}
					else
					{
						int new_dist = m_matrix.Get(aS.Index(), aN.Index()) + m_matrix.Get(bN.Index(), bS.Index()) + 1;
						if (new_dist > current)
						{
							m_matrix.Set(aS.Index(), bS.Index(), new_dist);
						}
					}
					if (!sn.D)
					{
						break;
					}
					bS = GetVariableForConstraintNode(sn.Y.c);
					sn.Ph();
				}
				if (!en.D)
				{
					break;
				}
				aS = GetVariableForConstraintNode(en.Y.e);
				en.Ph();
			}
		}

		private void Initialize(int a, LOh b)
		{
			Graph ng = b.p();

			LMx dt1, dt2;
			short v1;
			// A node with no outgoing dt2 edge starts a chain. Nodes reached over outgoing dt1
			// edges join that chain's variable.
			switch (a)
			{
				case 1:
					dt1 = LMx.Y;
					dt2 = LMx.j;
					v1 = 1;
					break;
				case 0:
					dt1 = LMx.r;
					dt2 = LMx.E;
					v1 = 0;
					break;
				default:
					Nr.E(Leh.Q<object, object>("Constraint Graph Constructor: Unknown type:", a, 260, 'Ē'));
					return;
			}
			m_graph = new Graph();
			m_nodeVariables = m_graph.xd();
			m_layeringVariables = ng.xd();
			S = new LF();
			m_variableCount = 0;

			// every chain of layering nodes is represented by one constraint variable
			NM ni = ng.xm();
			while (ni.D)
			{
				NF nod = ni.O;
				Lz ua = FindEdge(nod, dt2, b);

				if (ua == null)
				{
					NF cn = m_graph.m();
					ConstraintVariable cu = new ConstraintVariable(cn, m_variableCount, v1);
					S.Add(cu);
					m_variableCount++;
					m_nodeVariables.N(cn, cu);
					m_layeringVariables.N(nod, cu);
					cu.AddNode(nod);

					ua = FindEdge(nod, dt1, b);
					while (ua != null)
					{
						NF buNode = ua.c;
						cu.AddNode(buNode);
						m_layeringVariables.N(buNode, cu);
						cu.LeadingSpace = kL.W(b.fx(ua), cu.LeadingSpace, 228, 179);
						cu.TrailingSpace = kL.W(b.fI(ua), cu.TrailingSpace, 602, 525);
						ua = FindEdge(buNode, dt1, b);
					}
				}
				ni.Ph();
			}

			// Indices are handed out densely from 0 in creation order, so this array maps a matrix
			// row back to its variable.
			m_variablesByIndex = new ConstraintVariable[m_variableCount];
			BB nl = S.V();
			while (nl.l)
			{
				ConstraintVariable cv = (ConstraintVariable)nl.u();
				m_variablesByIndex[cv.Index()] = cv;
			}
			m_distances = m_graph.xk();
			m_minDists = m_graph.xk();
		}

		// initializes the constraint graph with distancing information.
		private void InitializeDistances(int a, LOh b)
		{
			// Back to edge mode. The matrix must be rebuilt by ComputeLongestPaths before
			// matrix-only calls are valid again.
			m_isMatrix = false;
			Graph ng = b.p();

			// remove the constraint edges of a former initialization
			NL el = m_graph.xn();
			// Drops every constraint edge, including those added by ComputeLongestPaths, Separate
			// or an earlier sweep, so each call starts from the layouter's own edges.
			while (el.D)
			{
				m_graph.d(el.Y);
				el.Ph();
			}

			LMx dt, dt_dual;
			// The kinds are swapped relative to Initialize. The kinds that chain type 1 variables
			// separate type 0 variables here, and vice versa.
			switch (a)
			{
				case 0:
					dt = LMx.Y;
					dt_dual = LMx.j;
					break;
				case 1:
					dt = LMx.r;
					dt_dual = LMx.E;
					break;
				default:
					Nr.o(this, (short)1, Leh.Q<object, object>("Constraint Graph Constructor: Unknown type:", a, 783, '̙'));
					return;
			}

			NL sn = ng.xn();
			while (sn.D)
			{
				Lz ua = sn.Y;
				if (b.jR(ua))
				{
					ConstraintVariable i1 = null;
					ConstraintVariable i2 = null;
					if (b.fr(ua).jZ(dt))
					{
						i1 = GetVariable(ua.e);
						i2 = GetVariable(ua.c);
					}
					// If an edge matches both kinds, this later check wins and the order is
					// reversed.
					if (b.fr(ua).jZ(dt_dual))
					{
						i1 = GetVariable(ua.c);
						i2 = GetVariable(ua.e);
					}
					if (i1 != null && i2 != null)
					{
						// m_isMatrix is false here, so RequireMinDist always returns an edge and
						// never null.
						Lz ce = RequireMinDist(i1, i2, b.ja(ua));
						int dist = NP.Fk(b.jc(ua));
						// The edge min dist becomes the largest value over all layouter edges
						// mapped to the same variable pair.
						if (GetEdgeMinDist(ce) < dist)
						{
							SetEdgeMinDist(ce, dist);
						}
					}
				}
				sn.Ph();
			}

			LY items = b.i();
			while (items.D)
			{
				LMa p = (LMa)items.X;
				if (p.a() != 2)
				{
					ConstraintVariable first = null;
					ConstraintVariable second = null;
					if (p.c().jZ(dt))
					{
						first = GetVariable(p.e());
						second = GetVariable(p.b());
					}
					if (p.c().jZ(dt_dual))
					{
						first = GetVariable(p.b());
						second = GetVariable(p.e());
					}
					if (first != null && second != null)
					{
						RequireMinDist(first, second, p.d());
					}
				}
				items.Ph();
			}
		}

		// calculates the longest path between all pairs of variables and
		// switches this graph to matrix mode.
		public void ComputeLongestPaths()
		{
			Nr.o(this, (short)3, "-----> All Pair Longest Path:");
			m_isMatrix = true;

			m_matrix = new DistanceMatrix(m_variableCount);
			for (int jd = 0; jd < m_variableCount; jd++)
			{
				for (int v = 0; v < m_variableCount; v++)
				{
					if (jd == v)
					{
						m_matrix.Set(jd, v, 0);
					}
					else
					{
						m_matrix.Set(jd, v, int.MaxValue);
					}
				}
			}

			// Initialization of Matrix corresponding to size edges
			NL el = m_graph.xn();
			while (el.D)
			{
				Lz e = el.Y;
				// Distances are converted to int for the matrix.
				m_matrix.Set(GetVariableForConstraintNode(e.e).Index(), GetVariableForConstraintNode(e.c).Index(), NP.Fk(m_distances.p(e)));
				el.Ph();
			}

			// A single relaxation pass is only correct if every node is visited after all its
			// predecessors.
			NB sorted = wh.w(m_graph);
			NM n = sorted.w();
			while (n.D)
			{
				NF node = n.O;
				int i = GetVariableForConstraintNode(node).Index();
				NL edgeIter = node.pp();
				while (edgeIter.D)
				{
					NF target = edgeIter.Y.c;
					int j = GetVariableForConstraintNode(target).Index();
					int d_ij = m_matrix.Get(i, j);

					for (int jd = 0; jd < m_variableCount; ++jd)
					{
						// Unreachable rows are skipped so int.MaxValue plus d_ij never overflows.
						if (m_matrix.Get(jd, i) < int.MaxValue)
						{
							// For example, jd to i of 4 and an edge i to j of 3 give 7, which
							// replaces a smaller jd to j distance.
							int temp_max_dist = m_matrix.Get(jd, i) + d_ij;
							if (temp_max_dist > m_matrix.Get(jd, j) || m_matrix.Get(jd, j) == int.MaxValue)
							{
								if (m_matrix.Get(jd, j) == int.MaxValue)
								{
									// A pair that becomes related also gets an edge, so the edge
									// list covers every related pair.
									m_graph.U(m_variablesByIndex[jd].Node, target);
								}
								m_matrix.Set(jd, j, temp_max_dist);
							}
						}
					}
					edgeIter.Ph();
				}
				n.Ph();
			}
		}

		// Initializes the relations for the max distances of the variables
		// (cf. Sugiyamas compaction algorithm).
		private void InitializeMaxDistGraph(int a, LOh b)
		{
			Nr.o(this, (short)5, "Init max-dist graph: ");
			// Each relation is stored under both of its variables' nodes.
			m_maxDistRelations = m_graph.xd();
			LMx d, e;
			switch (a)
			{
				case 1:
					d = LMx.r;
					e = LMx.E;
					break;
				case 0:
					d = LMx.Y;
					e = LMx.j;
					break;
				default:
					Nr.o(this, (short)5, Leh.Q<object, object>("Constraint Graph Constructor: Unknown type:", a, 790, '̀'));
					return;
			}
			LY nsl = b.i();

			while (nsl.D)
			{
				LMa p = (LMa)nsl.X;
				if (p.a() != 1)
				{
					ConstraintVariable current_vertex = null;
					ConstraintVariable corresponding_other_vertex = null;
					if (p.c().jZ(d))
					{
						current_vertex = GetVariable(p.e());
						corresponding_other_vertex = GetVariable(p.b());
					}
					if (p.c().jZ(e))
					{
						current_vertex = GetVariable(p.b());
						corresponding_other_vertex = GetVariable(p.e());
					}
					if (current_vertex != null && corresponding_other_vertex != null)
					{
						MaxDistRelation mid = new MaxDistRelation(current_vertex, corresponding_other_vertex, p.d());
						m_maxDistRelations.N(current_vertex.Node, mid);
						m_maxDistRelations.N(corresponding_other_vertex.Node, mid);
					}
				}
				nsl.Ph();
			}
		}

		// For debugging only: returns a String representing this graph
		internal string SegmentsToString()
		{
			System.Text.StringBuilder ergebnis = new System.Text.StringBuilder();
			Lav.e<System.Text.StringBuilder, string>(ergebnis, cO.YYQ.O<object, object, object>("Segments of type: ",
				m_type, "\n", 663, '˜'), '̢', 822);
			LY it = S.p();
			while (it.D)
			{
				ergebnis.Append(Sr.i<object>(it.X, 649, 671) + "\n");
				it.Ph();
			}
			return ergebnis.ToString();
		}

		// For debugging only: returns a String representing this graph
		internal string MinDistRelationsToString()
		{
			System.Text.StringBuilder ergebnis = new System.Text.StringBuilder();
			Lav.e<System.Text.StringBuilder, string>(ergebnis, cO.YYQ.O<object, object, object>("Min Dist relations: ",
				m_type, "\n", 514, 'ɉ'), 'ʠ', 692);
			NL en = m_graph.xn();
			while (en.D)
			{
				Lz ia = en.Y;
				ConstraintVariable cvu = GetVariableForConstraintNode(ia.e);
				ConstraintVariable cvv = GetVariableForConstraintNode(ia.c);
				ergebnis.Append(Sr.i<object>(ia, 70, 80) + " " + GetMinDist(cvu, cvv) + "\n");
				en.Ph();
			}
			return ergebnis.ToString();
		}

		private Lz FindEdge(NF a, LMx b, LOh d)
		{
			// Returns the first outgoing edge of kind b, or null if there is none.
			for (NL e = a.pp(); e.D; e.Ph())
			{
				if (d.fr(e.Y).jZ(b))
				{
					return e.Y;
				}
			}
			return null;
		}

		public Graph UnderlyingGraph
		{
			get { return m_graph; }
		}

		private sealed class EdgeValueComparer : System.Collections.IComparer
		{
			private readonly Ng m_map;

			public EdgeValueComparer(Ng map)
			{
				m_map = map;
			}

			public int Compare(object a, object b)
			{
				Lz d = (Lz)a;
				Lz e = (Lz)b;
				return Lj.u(m_map.k(d), m_map.k(e));
			}
		}
	}
}
