using System;
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	/// <summary> 
	/// Maintains and checks the edge orientation of a planar embedding. 
	/// </summary> 
	sealed class Huq:HuI
	{
		// **********************************
		// *********** FIELDS ***************
		// **********************************

		private HNu m_natedge = null;

		private int iterations = -1;
		/// <summary>
		/// Default bound on reroute iterations. It is separate from the iteration count, whose
		/// default of -1 means no bound.
		/// </summary>
		private int m_maxiterations = 50;

		private Huu m_dataFacade;
		private SB _ScreenBox;
		private SB _EdgesOutofOuterFace;
		private SB _EdgesIntoOuterFace;
		private SB _NodesInFace;
		private Sa m_fnextprevedge = null;
		private SB _internalnodes;

		private bool doRandomization;
		private bool edgeRerouting;

		private Hd methodStack;

		private int state_self;
		private int state_retreat;
		private int state_merge;
		private int state_clean;
		private int state_internal;

		bool initialEmbedDone;

		public Huq()
		{
			m_dataFacade = null;
			_ScreenBox = null;
			_EdgesOutofOuterFace = null;
			_EdgesIntoOuterFace = null;
			_NodesInFace = null;
			m_fnextprevedge = null;
			_internalnodes = null;
			methodStack = new Hd();
		}

		// **********************************
		// *********** ACCESSORS ************
		// **********************************

		/// <summary>
		/// Sets the structure this algorithm works on.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e4(HNu value) { m_natedge = value; }

		/// <summary>
		/// Returns the number of reroute iterations. The default value is -1, i.e. there is no bound.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int m()
		{
			return iterations;
		}

		/// <summary>
		/// Sets the number of reroute iterations; -1 means that there is no bound.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			iterations = value;
		}

		/// <summary>
		/// Determines if the edges should be randomized before the embedding takes place.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return doRandomization;
		}

		/// <summary>
		/// Enables or disables the edge randomization.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			doRandomization = value;
		}

		/// <summary>
		/// Returns the maximum number of iterations for edge rerouting.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return m_maxiterations;
		}

		/// <summary>
		/// Change the maximum number of iterations for edge rerouting.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int i)
		{
			m_maxiterations = i;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void hb(Huu value)
		{
			m_dataFacade = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(SB value)
		{
			_EdgesOutofOuterFace = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Sa value)
		{
			m_fnextprevedge = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(SB value)
		{
			_ScreenBox = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(SB value)
		{
			_NodesInFace = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(SB value)
		{
			_EdgesIntoOuterFace = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(SB value)
		{
			_internalnodes = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return state_self;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return state_retreat;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return state_merge;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return state_clean;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int g()
		{
			return state_internal;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			this.edgeRerouting = value;
		}

		// **********************************
		// *********** METHODS ************
		// **********************************

		/// <summary>
		/// Recomputes the first in and first out edges of all nodes except the two given ones, 
		/// skipping marked edges, and clears the orientation of all marked edges.
		/// </summary>
		public void x(Huu odf, SB sbNodes, SN v1, SN v2)
		{
			// the graph containing the edges
			Graph graph = this.m_natedge.k();
			int startValenz, endValenz;

			// all nodes must be checked
			So node_running = graph.Rt();
			while (node_running.m)
			{
				SN node_current = node_running.w;

				if (node_current != v1 && node_current != v2)
				{
					SH outedge_enu3rator = node_current.pu();

					// skip edges without orientation
					while (outedge_enu3rator.m && odf.a(outedge_enu3rator.s) == 0) outedge_enu3rator.gW();

					startValenz = odf.a(outedge_enu3rator.s);
					endValenz = startValenz == 2 ? 1 : 2;

					// first edge with the other orientation
					while (outedge_enu3rator.m && odf.a(outedge_enu3rator.s) != endValenz) outedge_enu3rator.gW();
					if (odf.a(outedge_enu3rator.s) == 2) odf.IW(node_current, outedge_enu3rator.s);
					else odf.G(node_current, outedge_enu3rator.s);

					// first edge with the starting orientation again
					while (outedge_enu3rator.m && odf.a(outedge_enu3rator.s) != startValenz) outedge_enu3rator.gW();
					if (odf.a(outedge_enu3rator.s) == 2) odf.IW(node_current, outedge_enu3rator.s);
					else odf.G(node_current, outedge_enu3rator.s);
				}

				// replace a marked first out edge by the next unmarked outgoing edge
				HZ firstOut = this.m_dataFacade.i(node_current);
				if (firstOut != null)
				{
					// The entry is cleared first, so it stays null if the scan finds no unmarked
					// outgoing edge.
					this.m_dataFacade.G(node_current, null);
					// The scan walks the circular order from the old first out edge. It stops at
					// the first edge that is not outgoing, or after one full cycle back to the
					// start.
					SH curedge_enu3rator = node_current.L(firstOut);
					while (true)
					{
						HZ curedge = curedge_enu3rator.s;
						if (this.m_dataFacade.a(curedge) != 1) break;
						if (!sbNodes.V(curedge))
						{
							this.m_dataFacade.G(node_current, curedge);
							break;
						}
						curedge_enu3rator.gW();
						if (curedge_enu3rator.s == firstOut) break;
					}
				}

				// replace a marked first in edge by the next unmarked incoming edge
				HZ firstIn = this.m_dataFacade.a(node_current);
				if (firstIn != null)
				{
					// The HZ cast is needed to pick the edge overload of IW, because IW(SN, SN)
					// would also accept null.
					this.m_dataFacade.IW(node_current, (HZ)null);
					SH curedge_enu3rator = node_current.L(firstIn);
					while (true)
					{
						HZ curedge = curedge_enu3rator.s;
						if (this.m_dataFacade.a(curedge) != 2) break;
						if (!sbNodes.V(curedge))
						{
							this.m_dataFacade.IW(node_current, curedge);
							break;
						}
						curedge_enu3rator.gW();
						if (curedge_enu3rator.s == firstIn) break;
					}
				}

				node_running.J();
			}

			// marked edges lose their orientation
			SH edge_running = graph.RC();
			while (edge_running.m)
			{
				HZ edge = edge_running.s;
				if (sbNodes.V(edge)) this.m_dataFacade.IW(edge, 0);
				edge_running.J();
			}
		}

		/// <summary>
		/// Unmarks all edges unless the given face is already handled.
		/// </summary>
		private void ResetEdgeMarks(SW face, SB marks)
		{
			// When the face flag is already set, the marks are left as they are.
			if (!face.g)
			{
				this.m_natedge.a(face);
				SH edge_running = this.m_natedge.k().RC();
				while (edge_running.m)
				{
					marks.V(edge_running.s, false);
					edge_running.J();
				}
				// This call pairs with the face setup call above that surrounds the unmarking
				// loop.
				this.m_natedge.L();
			}
		}

		/// <summary>
		/// Clears the orientation of the given edges and of their natural edges and 
		/// recomputes the first in and first out edges of all nodes.
		/// </summary>
		private void ResetOrientation(SH edges)
		{
			// Each edge, every natural edge that belongs to it, and the reverse of each natural
			// edge all lose their orientation, so the pairs stay consistent.
			while (edges.m)
			{
				HZ edge = edges.s;
				this.m_dataFacade.IW(edge, 0);
				SH natural_running = this.m_natedge.JZ(edge);
				while (natural_running.m)
				{
					this.m_dataFacade.IW(natural_running.s, 0);
					this.m_dataFacade.IW(this.m_natedge.HC(natural_running.s), 0);
					natural_running.J();
				}
				edges.J();
			}

			So node_running = this.m_natedge.k().Rt();
			while (node_running.m)
			{
				SN node_current = node_running.w;

				// search the first incoming edge starting at the old one
				HZ firstIn = this.m_dataFacade.a(node_current);
				HZ newFirstIn = null;
				if (firstIn != null)
				{
					SH curedge_enu3rator = node_current.L(firstIn);
					// The do-while looks at the old first edge itself first, so a still-valid
					// first edge is kept. If a full cycle finds no match, the entry becomes null.
					do
					{
						HZ curedge = curedge_enu3rator.s;
						// Orientation 2 marks an incoming edge at this node and 1 an outgoing one,
						// matching the sink and source counts in Huu.w.
						if (this.m_dataFacade.a(curedge) == 2) newFirstIn = curedge;
						curedge_enu3rator.gW();
					} while (curedge_enu3rator.s != firstIn && newFirstIn == null);
				}
				this.m_dataFacade.IW(node_current, newFirstIn);

				// search the first outgoing edge starting at the old one
				HZ firstOut = this.m_dataFacade.i(node_current);
				HZ newFirstOut = null;
				if (firstOut != null)
				{
					SH curedge_enu3rator = node_current.L(firstOut);
					do
					{
						HZ curedge = curedge_enu3rator.s;
						if (this.m_dataFacade.a(curedge) == 1) newFirstOut = curedge;
						curedge_enu3rator.gW();
					} while (curedge_enu3rator.s != firstOut && newFirstOut == null);
				}
				this.m_dataFacade.G(node_current, newFirstOut);

				node_running.J();
			}
		}

		public void oX()
		{
			this.m_natedge.D();
			this.m_natedge.Fq();
		}


		/// <summary>
		/// Checks the embedding: planarity, outer face, edge directions and the st property.
		/// </summary>
		/// <param name="checkDirections"></param>
		/// <param name="checkST"></param>
		protected void CheckEmbedding(bool checkDirections, bool checkST)
		{
			// All checks are skipped until the initial embedding is done.
			if (!initialEmbedDone) return;

			if (!this.m_natedge.p()) throw new System.Exception("Not Planar!");

			if (!this.m_natedge.j()) throw new System.Exception("Outer Face not set !");

			if (checkDirections) CheckEdgeDirections();

			// The st check is the last step and holds only when Huu.w finds exactly one node with
			// only incoming edges and one with only outgoing edges.
			if (checkST && !m_dataFacade.w()) throw new System.Exception("Not an st graph !");
		}

		/// <summary>
		/// Tests all edges for having an orientation
		/// </summary>
		protected void CheckEdgeDirections()
		{
			SH o_enu3rator = m_natedge.k().RC();
			while (o_enu3rator.m)
			{
				HZ edge = o_enu3rator.s;
				// Any edge whose orientation is still 0 fails the check, and the exception names
				// that edge.
				if (m_dataFacade.a(edge) == 0)
				{
					throw new System.Exception("Edge has no direction ("
						+ edge + ") !");
				}
				o_enu3rator.J();
			}
		}


		/// <summary>
		/// Shows the initial settings
		/// </summary>
		private void WriteSettings()
		{
			Sq.G(this, 0, "***************************************");
			Sq.G(this, 0, "********   PLANAR EMBEDDING    ********");
			Sq.G(this, 0, "***************************************");
			Sq.G(this, 3, "\nSETTINGS:");
			Sq.G(this, 3, "  edge rerouting enabled    : "
				+ this.edgeRerouting);

			// An iteration count of -1 means there is no bound.
			if (iterations == -1)
			{
				Sq.G(this, 3, "  no reroute iterations bound");
			}
			else
			{
				Sq.G(this, 3, "  reroute iterations        : "
					+ this.iterations);
			}
			Sq.G(this, 3, "  allow randomization       : "
				+ doRandomization + "\n");
		}

		/// <summary>
		/// Output of edge directions
		/// </summary>
		private void WriteEdgeDirections()
		{
			Sq.E(0, "*** SHOWING EDGE DIRECTIONS ***");


			// all edges of the graph are examined
			SH o_enu3rator = this.m_natedge.k().RC();
			while (o_enu3rator.m)
			{
				Sq.E(0, " Edge: " + o_enu3rator.s +
					" direction: " + m_dataFacade.a(o_enu3rator.s));
				o_enu3rator.J();
			}
		}

		/// <summary>
		/// Output of the faces, the outer face, the circular edge order with the first in and 
		/// first out edges of every node, and the edge directions
		/// </summary>
		protected void WriteDebugInfo()
		{
			Sq.E(0, "\n******************* DEBUG INFORMATION *******************");

			Sq.E(0, "SHOWING FACES");

			// This cast assumes the structure set through e4 is an HBH; any other type throws
			// here.
			Haq u_enu3rator = ((HBH) this.m_natedge).w();

			while (u_enu3rator.m)
			{
				Sq.E(0, "  Face: " + u_enu3rator.hd());
				u_enu3rator.J();
			}

			Sq.E(0, "  outer face: " + m_natedge.s());
			So node_enu3rator = m_natedge.k().Rt();

			Sq.E(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			SN node_running;
			while (node_enu3rator.m)
			{
				node_running = node_enu3rator.w;

				Sq.E(0, "  currentNode: " + node_running);

				SH curedge_enu3rator = node_running.pu();
				while (curedge_enu3rator.m)
				{
					Sq.E(0, "    outedge: " + curedge_enu3rator.s);
					curedge_enu3rator.J();
				}

				Sq.E(0, "  first in : " + m_dataFacade.a(node_running));

				Sq.E(0, "  first out: " + m_dataFacade.i(node_running));
				node_enu3rator.J();
			}

			Sq.E(0, "EDGE DIRECTIONS");
			WriteEdgeDirections();
			Sq.E(0, "**********************************************************");
		}

		// **********************************
		// *********** DATA PROVIDERS & COMPARER ************
		// **********************************

		/// <summary>
		/// Maps marked edges to 1 and all other edges to 10.
		/// </summary>
		internal sealed class pUA:GM
		{
			private SB marked;
			public pUA(SB o)
			{
				marked = o;
			}

			public override int y(object edge)
			{
				// Marked edges get weight 1 and all other edges get 10.
				if (marked.V(edge))
				{
					return 1;
				}
				else
				{
					return 10;
				}
			}
		}
	}
}
