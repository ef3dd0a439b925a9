/*
 * Builds an embedding of the planar map given through e4, using the embedder given through hb to
 * keep a direction per edge and a first and last edge per node. Pn runs in phases: the FwQ and Fwl
 * steps give edges directions, FwF inserts the directed edges the worker returned, o and
 * UpdateBoundaryEdges recompute each node's first and last edge, and Fwr inserts the undirected
 * ones and, if enabled, reroutes. A listener is attached to the map during insertion and removed
 * at the end. The time of each phase and the directed and undirected edge counts are kept for the
 * accessors.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace t
{
	///<summary> Creates an embedding for a planar map. Directions are distributed
	/// over the edges first, then the remaining edges are inserted and, if enabled,
	/// rerouted afterwards.
	/// </summary>
	internal sealed class FVC : FVt
	{
		/// <summary>
		/// Constructs and initializes a new <see cref="FVC"/> instance.
		/// </summary>
		public FVC()
		{
			// Every collaborator stays null until its setter is called, so all of them must be set
			// before Pn runs; only the timer is created here.
			m_planarEmbedder = null;
			m_treePar = null;
			m_nonTreeParEdgesMap = null;
			m_nonTreeParNodesMap = null;
			m_realNodesMap = null;
			m_convertedNodesMap = null;
			m_crossesMap = null;
			m_timer = new Fi();
		}

		/// <summary>
		/// Runs the embedding.
		/// </summary>
		public void Pn()
		{
			PrintSettings();

			if (m_graph == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}

			// Registers the embedder with the map, so later splits and merges of edges keep its
			// directions and first and last edges up to date; this must happen before any edge is
			// inserted.
			m_planarEmbedder.a(m_graph);
			// An edge map from @as that marks edges the worker inserted; it is released with sp at
			// the end of Pn.
			rQ edgeFlags = m_graph.k().@as();
			FJ dir = m_planarEmbedder.e();

			FVZ topologyInserter = new FVZ(m_graph);
			// Paired with topologyInserter.N(), which is called on both the early return and the
			// normal end.
			topologyInserter.V();
			rs undirectedEdges = new rs();

			// Edges with direction 0 before distribution are collected here and later form the
			// candidate set for rerouting.
			for (rF current = m_graph.k().aD(); current.V; current.l())
			{
				FZ edge = current.J;
				if (m_planarEmbedder.a(edge) == 0)
				{
					undirectedEdges.Add(edge);
				}
			}

			// When the graph's D count is zero, every phase is skipped: the inserter is closed and
			// the face from the map's face cursor is handed to d.
			if (m_graph.k().D == 0)
			{
				topologyInserter.N();
				m_graph.d(((FQh)m_graph).W().hd());
				return;
			}

			// distribute the edge directions
			FwQ biAlgorithm = new FwQ(m_graph.k(), dir, m_nonTreeParEdgesMap);
			biAlgorithm.G();
			// The distribution time covers only the worker steps from here to the c() read below.
			m_timer.N();

			FVJ worker = new Fwl();
			((Fwl)worker).c(m_allowRandomizationInEdgeDistribution);
			((FsY)(Fwl)worker).a(m_numberOfRandomTests);
			worker.d6(m_planarEmbedder);
			worker.d7(m_nonTreeParEdgesMap);
			worker.MO(m_graph);
			m_timeDistribution = (int)m_timer.c();
			// After distribution every edge must have a nonzero direction and the directions must
			// form an st graph.
			CheckConsistency(true, true);

			rs e1 = new rs();
			rs e3 = new rs();

			// Edges from worker.g() with direction 0 go to e1 and are inserted by the
			// post-processor; all others go to e3 and are inserted by the rerouter.
			for (rF current = worker.g().m(); current.V; current.l())
			{
				FZ wEdge = current.J;
				if (dir.w(wEdge) == 0)
				{
					e1.Add(wEdge);
				}
				else
				{
					e3.Add(wEdge);
				}
			}

			biAlgorithm.x(m_graph, e1, e3);
			biAlgorithm.j();
			FVX nodeConverter = new FVX(m_convertedNodesMap, m_planarEmbedder, m_treePar);
			nodeConverter.W(m_graph);

			// Edges the worker inserted and their reverse edges are flagged; o later strips their
			// direction and skips them as boundary edges, and EdgeCosts prices them cheaply.
			rs insertedEdges = worker.d2();
			for (rF current = insertedEdges.m(); current.V; current.l())
			{
				edgeFlags.p(current.J, true);
				edgeFlags.p(m_graph.N(current.J), true);
			}

			// insert the remaining edges
			FsQ listener = new FVP(m_graph, m_nonTreeParEdgesMap, m_realNodesMap, edgeFlags, m_treePar, m_crossesMap);
			// The listener stays registered through insertion, post-processing and rerouting, and
			// is removed with m_graph.a(listener) as the last step.
			m_graph.b(listener);
			rB target = worker.d4();
			rB source = worker.d3();
			m_timer.N();
			// The rerouter gets the same source and target nodes from the worker that o later
			// leaves unchanged.
			FwF rerouter = new FwF(m_graph, m_planarEmbedder, source, target);
			rerouter.a(m_nonTreeParEdgesMap);
			rerouter.b(m_nonTreeParNodesMap);
			// Recorded before the loop, since the loop empties e3.
			m_directedEdgeCount = e3.I;

			// The loop only ends once e3 reports empty, so each pass must shrink e3 through c() or
			// x.
			while (!e3.s)
			{
				FZ edge = (FZ)e3.c();
				rerouter.x(edge, e3, insertedEdges);
				CheckConsistency(true, true);
			}

			// Recomputes the first and last edge of each node now that all directed edges are in
			// place.
			o(m_planarEmbedder, edgeFlags, source, target);
			topologyInserter.N();
			UpdateBoundaryEdges(worker.d5());
			nodeConverter.m(m_graph);

			Fwr postProcessor = new Fwr(m_graph);
			rQ edgeCosts = new EdgeCosts(edgeFlags);
			postProcessor.a(edgeCosts);
			postProcessor.N(e1);
			// Only planarity and the outer face are required here, because the e1 edges just
			// inserted may have no direction.
			CheckConsistency(false, false);
			m_undirectedEdgeCount = e1.I;
			m_timeInsertion = (int)m_timer.c();
			m_timer.N();

			// reroute the edges
			if (m_reroutingEnabled)
			{
				// Reroutes among the edges that had no direction before distribution;
				// m_rerouteIterations of -1 means no bound.
				postProcessor.T(m_rerouteIterations, undirectedEdges);
			}

			m_timeRerouting = (int)m_timer.c();
			m_graph.G();
			// Clears the flags before sp releases the flag map.
			ResetEdgeFlags(insertedEdges, edgeFlags);
			m_graph.k().sp(edgeFlags);
			m_graph.a(listener);
		}

		/// <summary>
		/// Determines the first and last edge of every node.
		/// </summary>
		public void o(FVM worker, rQ edgeFlags, rB source, rB target)
		{
			// For each node except source and target, the scan skips undirected out edges and
			// takes the first directed one's value as dir. It then advances to the first edge with
			// the opposite value and then to the next with dir again; an edge with value 2 becomes
			// first and any other becomes last. Example: out edges with values 0,2,2,1: dir is 2,
			// the edge with 1 becomes last, and the next 2 reached by the same cursor becomes
			// first.
			Graph m = m_graph.k();
			int dir, oppDir;

			for (rl nodeIt = m.aL(); nodeIt.V; nodeIt.l())
			{
				rB cNode = nodeIt.D;
				if (source != cNode && target != cNode)
				{
					rF outEdges = cNode.jC();
					while (outEdges.V && worker.a(outEdges.J) == 0)
					{
						outEdges.tU();
					}

					dir = worker.a(outEdges.J);
					if (dir == 2)
					{
						oppDir = 1;
					}
					else
					{
						oppDir = 2;
					}

					while (outEdges.V && worker.a(outEdges.J) != oppDir)
					{
						outEdges.tU();
					}
					if (worker.a(outEdges.J) == 2)
					{
						worker.sX(nodeIt.D, outEdges.J);
					}
					else
					{
						worker.V(nodeIt.D, outEdges.J);
					}

					while (outEdges.V && worker.a(outEdges.J) != dir)
					{
						outEdges.tU();
					}
					if (worker.a(outEdges.J) == 2)
					{
						worker.sX(nodeIt.D, outEdges.J);
					}
					else
					{
						worker.V(nodeIt.D, outEdges.J);
					}
				}

				// skip flagged edges at the end of the embedding circle
				FZ last = m_planarEmbedder.G(cNode);
				// Clears last, then walks on from the old last edge; the first unflagged edge with
				// value 1 becomes last. The walk stops and leaves last null on an edge with any
				// other value, or once it returns to the old last edge.
				if (last != null)
				{
					m_planarEmbedder.V(cNode, null);
					rF hlp = cNode.b(last);
					while (true)
					{
						FZ curEdge = hlp.J;
						if (m_planarEmbedder.a(curEdge) != 1)
						{
							break;
						}
						if (!edgeFlags.p(curEdge))
						{
							m_planarEmbedder.V(cNode, curEdge);
							break;
						}
						hlp.tU();
						if (hlp.J == last)
						{
							break;
						}
					}
				}

				// skip flagged edges at the start of the embedding circle
				FZ first = m_planarEmbedder.a(cNode);
				// Same walk for first, accepting only unflagged edges with value 2.
				if (first != null)
				{
					m_planarEmbedder.sX(cNode, (FZ)null);
					rF hlp = cNode.b(first);
					while (true)
					{
						FZ curEdge = hlp.J;
						if (m_planarEmbedder.a(curEdge) != 2)
						{
							break;
						}
						if (!edgeFlags.p(curEdge))
						{
							m_planarEmbedder.sX(cNode, curEdge);
							break;
						}
						hlp.tU();
						if (hlp.J == first)
						{
							break;
						}
					}
				}
			}

			// Flagged edges lose their direction, so they count as undirected from here on.
			for (rF edgeIt = m.aD(); edgeIt.V; edgeIt.l())
			{
				FZ edge = edgeIt.J;
				if (edgeFlags.p(edge))
				{
					m_planarEmbedder.sX(edge, 0);
				}
			}
		}

		/// <summary>
		/// Resets the flags of all edges after handing the given edges to the planar map.
		/// </summary>
		private void ResetEdgeFlags(rs edges, rQ edgeFlags)
		{
			// With an empty list nothing happens and the flags keep their values.
			if (!edges.s)
			{
				m_graph.a(edges);
				for (rF edgeIt = m_graph.k().aD(); edgeIt.V; edgeIt.l())
				{
					edgeFlags.p(edgeIt.J, false);
				}
				m_graph.G();
			}
		}

		/// <summary>
		/// Clears the directions of the given edges and their parts and
		/// determines the first and last edge of every node again.
		/// </summary>
		private void UpdateBoundaryEdges(rF edges)
		{
			// Zeroes the direction of each given edge, of every part returned by Mh and of each
			// part's reverse edge.
			for (; edges.V; edges.l())
			{
				FZ edge = edges.J;
				m_planarEmbedder.sX(edge, 0);
				for (rF parts = m_graph.Mh(edge); parts.V; parts.l())
				{
					m_planarEmbedder.sX(parts.J, 0);
					m_planarEmbedder.sX(m_graph.N(parts.J), 0);
				}
			}

			for (rl nodeIt = m_graph.k().aL(); nodeIt.V; nodeIt.l())
			{
				rB node = nodeIt.D;

				FZ first = m_planarEmbedder.a(node);
				FZ newFirst = null;
				// Walks from the old first edge and takes the first edge with value 2; if none is
				// found before returning to the old first edge, or the node had no first edge, the
				// first edge becomes null. Example: if the old first edge was just zeroed and the
				// next edge has value 2, that next edge becomes first.
				if (first != null)
				{
					rF cursor = node.b(first);
					do
					{
						FZ curEdge = cursor.J;
						if (m_planarEmbedder.a(curEdge) == 2)
						{
							newFirst = curEdge;
						}
						cursor.tU();
					}
					while (cursor.J != first && newFirst == null);
				}
				m_planarEmbedder.sX(node, newFirst);

				FZ last = m_planarEmbedder.G(node);
				FZ newLast = null;
				// Same search for last, accepting only value 1.
				if (last != null)
				{
					rF cursor = node.b(last);
					do
					{
						FZ curEdge = cursor.J;
						if (m_planarEmbedder.a(curEdge) == 1)
						{
							newLast = curEdge;
						}
						cursor.tU();
					}
					while (cursor.J != last && newLast == null);
				}
				m_planarEmbedder.V(node, newLast);
			}
		}

		/// <summary>
		/// Finishes the embedding.
		/// </summary>
		public void Pw()
		{
			m_graph.W();
			m_graph.Ac();
		}

		/// <summary>
		/// Checks planarity, outer face, edge directions and the st property if checks are enabled.
		/// </summary>
		protected void CheckConsistency(bool s, bool t)
		{
			// With checks disabled the method returns at once and throws nothing, whatever s and t
			// say.
			if (!m_checksEnabled)
			{
				return;
			}
			if (m_graph.p() == false)
			{
				throw new Exception("Not Planar!");
			}
			if (m_graph.j() == false)
			{
				throw new Exception("Outer Face not set !");
			}
			if (s == true)
			{
				CheckDirections();
			}
			// The embedder's j accepts only if exactly one node has out edges of value 2 only and
			// exactly one has out edges of value 1 only.
			if (t == true && m_planarEmbedder.j() == false)
			{
				throw new Exception("Not an st graph !");
			}
		}

		/// <summary>
		/// Throws if an edge has no direction.
		/// </summary>
		protected void CheckDirections()
		{
			for (rF pf = m_graph.k().aD(); pf.V; pf.l())
			{
				FZ edge = pf.J;
				if (m_planarEmbedder.a(edge) == 0)
				{
					throw new Exception("Edge has no direction (" + edge + ") !");
				}
			}
		}

		/// <summary>
		/// Prints the settings.
		/// </summary>
		private void PrintSettings()
		{
			rw.b(this, 0, "***************************************");
			rw.b(this, 0, "********   PLANAR EMBEDDING    ********");
			rw.b(this, 0, "***************************************");

			rw.b(this, 3, "\nSETTINGS:");
			rw.b(this, 3, "  edge rerouting enabled    : " + m_reroutingEnabled);
			// -1 is the default and means no bound.
			if (m_rerouteIterations != -1)
			{
				rw.b(this, 3, "  reroute iterations        : " + m_rerouteIterations);
			}
			else
			{
				rw.b(this, 3, "  no reroute iterations bound");
			}
			rw.b(this, 3, "  allow randomization       : " + m_allowRandomizationInEdgeDistribution + "\n");
		}

		/// <summary>
		/// Used for debug. Prints the edge directions.
		/// </summary>
		private void PrintEdgeDirections()
		{
			rw.V(0, "*** SHOWING EDGE DIRECTIONS ***");
			rF dIt = m_graph.k().aD();

			while (dIt.V)
			{
				rw.V(0, " Edge: " + dIt.J + " direction: " + m_planarEmbedder.a(dIt.J));
				dIt.l();
			}
		}

		/// <summary>
		/// Used for debug. Prints faces, circular edge order and edge directions.
		/// </summary>
		protected void PrintDebugInformation()
		{
			rw.V(0, "\n******************* DEBUG INFORMATION *******************");
			rw.V(0, "SHOWING FACES");
			// first show faces
			for (FYC fs = ((FQh)m_graph).W(); fs.V; fs.l())
			{
				rw.V(0, "  Face: " + fs.hd());
			}
			rw.V(0, "  outer face: " + m_graph.s());

			rl nIt = m_graph.k().aL();
			rw.V(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			for (; nIt.V; nIt.l())
			{
				rB cNode = nIt.D;
				rw.V(0, "  currentNode: " + cNode);
				for (rF fA = cNode.jC(); fA.V; fA.l())
				{
					rw.V(0, "    outedge: " + fA.J);
				}
				rw.V(0, "  first in : " + m_planarEmbedder.a(cNode));
				rw.V(0, "  first out: " + m_planarEmbedder.G(cNode));
			}

			// show edge directions
			rw.V(0, "EDGE DIRECTIONS");
			PrintEdgeDirections();
			rw.V(0, "**********************************************************");
		}

		#region --- Nested Type EdgeCosts ---
		/// <summary>
		/// Costs for the post-processor: a flagged edge costs 1, any other edge 10, so edges the
		/// worker inserted are ten times cheaper.
		/// </summary>
		internal sealed class EdgeCosts : KG
		{
			private rQ m_flags;

			public EdgeCosts(rQ flags)
			{
				m_flags = flags;
			}

			public override int w(object obj)
			{
				if (m_flags.p(obj))
				{
					return 1;
				}
				return 10;
			}
		}
		#endregion

		// #################### PRIVATE/PROTECTED VARIABLES ##########################
		private FBM m_graph;

		/// <summary>
		/// Holds the directions (0, 1 or 2) and the per-node first and last edges that every phase
		/// reads and writes; Pn dereferences it without a null check.
		/// </summary>
		private FVM m_planarEmbedder;

		private rQ m_treePar;

		/// <summary>
		/// Shared by the direction distribution, the worker, the rerouter and the insertion
		/// listener.
		/// </summary>
		private rQ m_nonTreeParEdgesMap;

		private rQ m_nonTreeParNodesMap;

		private rQ m_realNodesMap;

		private rY m_convertedNodesMap;

		private rQ m_crossesMap;

		private bool m_allowRandomizationInEdgeDistribution;

		private bool m_reroutingEnabled;

		private Fi m_timer;

		/// <summary>
		/// The three times are the int values of m_timer.c() read at the end of each phase.
		/// </summary>
		private int m_timeDistribution;

		private int m_timeInsertion;

		private int m_timeRerouting;

		private int m_directedEdgeCount;

		private int m_undirectedEdgeCount;

		private bool m_checksEnabled;

		/// <summary>
		/// -1 leaves rerouting unbounded.
		/// </summary>
		private int m_rerouteIterations = -1;

		/// <summary>
		/// Handed to the worker before distribution; the default is 50.
		/// </summary>
		private int m_numberOfRandomTests = 50;

		#region --- Access Support ---
		/// <summary>
		/// Sets the map that Pn works on; without it Pn throws before doing anything else.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e4(FBM value)
		{
			m_graph = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			m_reroutingEnabled = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int m()
		{
			return m_rerouteIterations;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			m_rerouteIterations = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return m_allowRandomizationInEdgeDistribution;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			m_allowRandomizationInEdgeDistribution = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return m_numberOfRandomTests;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			m_numberOfRandomTests = value;
		}

		/// <summary>
		/// Sets the embedder that Pn registers with the map and uses for every direction and first
		/// or last edge.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void hb(FVM value)
		{
			m_planarEmbedder = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(rQ value)
		{
			m_nonTreeParEdgesMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(rY value)
		{
			m_convertedNodesMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(rQ value)
		{
			m_treePar = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(rQ value)
		{
			m_realNodesMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(rQ value)
		{
			m_nonTreeParNodesMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(rQ value)
		{
			m_crossesMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return m_timeDistribution;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return m_timeInsertion;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return m_timeRerouting;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return m_directedEdgeCount;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int g()
		{
			return m_undirectedEdgeCount;
		}
		#endregion
	}
}
