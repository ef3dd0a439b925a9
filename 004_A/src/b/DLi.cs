using System;


#pragma warning disable 1591

namespace B
{
	/// <summary>
	/// Computes a planar embedding implicitly by assigning a direction to the
	/// edges of the graph, such that they form an st graph, and by reinserting
	/// the edges in stage order. Each node is mapped to its <b>one and only</b>
	/// first-incoming and first-outgoing edge.
	/// </summary>
	internal sealed class DLi : DLC 
	{
		/// <summary>
		/// Set the planar embedding defining the input graph.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e4(DVq pEmbedding)
		{
			embedding = pEmbedding;
		}

		/// <summary>
		/// Set the reroute flag. This flag indicates whether rerouting of edges 
		/// is done after the reinsertion into the embedding.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool pReroute)
		{
			reroute = pReroute;
		}

		/// <summary>
		/// Get the reroute iterations to be performed, -1 means no bound.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int m()
		{
			return rerouteIterations;
		}

		/// <summary>
		/// Set the reroute iterations, -1 means no bound.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int pIterations)
		{
			rerouteIterations = pIterations;
		}

		/// <summary>
		/// Get the randomization flag.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return randomize;
		}

		/// <summary>
		/// Set the randomization flag.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool pRandomize)
		{
			randomize = pRandomize;
		}

		/// <summary>
		/// Get the percentage of edges to randomize ([0..100]).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return randomPercentage;
		}

		/// <summary>
		/// Set the percentage of edges to randomize ([0..100]).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int pPercentage)
		{
			randomPercentage = pPercentage;
		}
    
    
		[System.Runtime.CompilerServices.SpecialName]
		public void hb(DLq pDirectionData)
		{
			directionData = pDirectionData;
		}

		/// <summary>
		/// Set a mapping for the edges.
		/// The entries of the mapping are the edge stages 
		/// used for reinsertion.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(wM pStages)
		{
			edgeStages = pStages;
		}

		/// <summary>
		/// Set the data, which indicates whether an edge
		/// is to be assigned a specified direction or not.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(wV pFlags)
		{
			assignFlags = pFlags;
		}

		/// <summary>
		/// Set the data, which indicates whether an edge
		/// is due to have a specified direction.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e(wM pFlags)
		{
			directionFlags = pFlags;
		}

		/// <summary>
		/// Set the data holding a flag to due edges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void c(wM pFlags)
		{
			dueFlags = pFlags;
		}

		/// <summary>
		/// Set the mapping of predefined edge directions to edges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void d(wM pDirections)
		{
			predefinedDirections = pDirections;
		}

		/// <summary>
		/// Set the mapping of nodes to their preferred first-out edge.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(wM pFirstOut)
		{
			firstOutEdges = pFirstOut;
		}
    
    
		/// <summary>
		/// Get the time spent on the initial stage insertion.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return insertTime;
		}

		/// <summary>
		/// Get the time spent on the reinsertion of the directed edges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return embedTime;
		}

		/// <summary>
		/// Get the time spent on rerouting.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return rerouteTime;
		}

		/// <summary>
		/// Get the number of directed edges to be reinserted.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return reinsertedCount;
		}

		/// <summary>
		/// Get the number of edges without a direction.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int g()
		{
			return undirectedCount;
		}

		/// <summary>
		/// Invoke the planarity algorithm.
		/// </summary>
		public void WT()
		{
			ShowSettings();
      
			// The embedding must be set before running; the direction data is registered with it
			// next.
			if (embedding == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}

			// set the planar embedding
			directionData.a(embedding);
          
			// get some information
			wM vMarked = embedding.k().OE();

			DS vComp = directionData.e();
			DLa vPSM = new DLa(embedding);
			vPSM.E();
          
			// the edges without a direction
			wL vUnassigned = new wL();

			wD vEdgeCrs = embedding.k().OI();

			for (; vEdgeCrs.C; vEdgeCrs.T()) 
			{
				Dz vEdge = vEdgeCrs.b;

				// The edges without a direction are collected before insertion; they become the
				// candidates for rerouting.
				if (directionData.a(vEdge) == 0)
				{
					vUnassigned.Add(vEdge);
				}
			}
          
			// we can stop here as well
			if (embedding.k().b == 0) 
			{
				vPSM.X();
				embedding.d(((zx)embedding).Y().hd());
				return;
			}

			// calculate an ordering for the st-graph
			DLS vSTCalc = new DLS(embedding.k(), vComp, edgeStages);
			vSTCalc.f();

			// measure the time sofar
			timer.CB();

			// insert the edges in the correct stage ordering.
			DLN vInserter = new DjD();

			((DjD)vInserter).c(randomize);                 // ...randomize
			((DGw)(DjD)vInserter).a(randomPercentage);     // ...perc
			vInserter.d6(directionData);                   // ...the planar embedding
			vInserter.d7(edgeStages);                      // ...st number for edges
			vInserter.aI(embedding);

			insertTime = (int) timer.c();
			// CheckState does nothing unless checkConsistency is true.
			CheckState(true, true);

			// split the inserted edges by direction
			wL vUndirected = new wL();
			wL vDirected = new wL();

			for (wD vInserted = vInserter.g().h(); vInserted.C; vInserted.T()) 
			{
				Dz vEdge = vInserted.b;

				// The split reads the direction after insertion; index 0 edges are rerouted later
				// instead of being reinserted.
				if (vComp.q(vEdge) == 0)
				{
					vUndirected.Add(vEdge);
				}
				else
				{
					vDirected.Add(vEdge);
				}
			}

			vSTCalc.l(embedding, vUndirected, vDirected);
			vSTCalc.U();

			DLt vDirector = new DLt(assignFlags, directionData, directionFlags);
			vDirector.S(embedding);

			// mark the edges in both directions
			wL vMarkedEdges = vInserter.d2();

			// Both halves of each edge pair are marked so that a lookup on either side finds the
			// mark.
			for (wD vMarkedCrs = vMarkedEdges.h(); vMarkedCrs.C; vMarkedCrs.T()) 
			{
				vMarked.p(vMarkedCrs.b, true);
				vMarked.p(((zx)embedding).U(vMarkedCrs.b), true);
			}

			// The listener must be registered before reinsertion so that it sees every embedding
			// change, and it is removed at the end.
			DVS vListener = new DLy(embedding, edgeStages, dueFlags, vMarked, directionFlags, firstOutEdges);
			embedding.b(vListener);

			wG vEnd = vInserter.d4();
			wG vStart = vInserter.d3();

			timer.CB();

			DLz vReinserter = new DLz(embedding, directionData, vStart, vEnd);
			vReinserter.a(edgeStages);
			vReinserter.b(predefinedDirections);
			// The count is taken before the loop because reinsertion removes edges from the list.
			reinsertedCount = vDirected.C;

			// reinsert the directed edges
			while (!vDirected.A) 
			{
				Dz vFirst = (Dz) vDirected.H();
				vReinserter.A(vFirst, vDirected, vMarkedEdges);
				CheckState(true, true);
			}

			// First edges are recomputed before the marks are cleared, because the reset skips
			// marked edges while looking for new first edges.
			w(directionData, vMarked, vStart, vEnd);
			vPSM.X();
			ResetDirections(vInserter.d5());
			vDirector.Y(embedding);

			DjM vRerouter = new DjM(embedding);
			// Marked edges get priority 1 and all others get 10 while rerouting.
			wM vPriority = new MarkedPriority(vMarked);
			vRerouter.a(vPriority);
			vRerouter.Y(vUndirected);
			CheckState(false, false);

			undirectedCount = vUndirected.C;
			embedTime = (int) timer.c();

			timer.CB();

			// rerouteIterations of -1 means no bound on the rerouting.
			if (reroute) 
			{
				vRerouter.V(rerouteIterations, vUnassigned);
			}

			rerouteTime = (int) timer.c();
			embedding.h();
			// Marked edges go back into the embedding only after rerouting, and then the mark map
			// is released.
			ReinsertEdges(vMarkedEdges, vMarked);
			embedding.k().Tm(vMarked);
			embedding.a(vListener);
		}

		/// <summary>
		/// Store the planar embedding to the planar representation.
		/// </summary>
		public void Wp()
		{
			embedding.S();
			embedding.vu();
		}
    
		public void w(DLq pData, wM pMarked, wG pStart, wG pEnd) 
		{
			zaldaNia.jalsaTro.Algorithms.Graph vGraph = embedding.k();

			for (wU nc = vGraph.OT(); nc.C; nc.T()) 
			{
				wG vNode = nc.f;

				// Start and end nodes keep the first edges set during reinsertion; every other
				// node is recomputed from the circular edge order.
				if (!yq.N<object,object>(pStart, vNode, 717, 712) &&
				    !yq.N<object,object>(pEnd, vNode, 68, 65)) 
				{
					wD ofc = vNode.rY();

					// skip edges without direction
					while (ofc.C && pData.a(ofc.b) == 0)
					{
						ofc.Bo();
					}

					int vFirstIndex = pData.a(ofc.b);
					int vOtherIndex = vFirstIndex != 2 ? 2 : 1;

					// the first edge of the other direction
					while (ofc.C && pData.a(ofc.b) != vOtherIndex)
					{
						ofc.Bo();
					}

					if (pData.a(ofc.b) != 2)
					{
						pData.w(vNode, ofc.b);
					}
					else
					{
						pData.sN(vNode, ofc.b);
					}

					// the next edge of the first direction
					while (ofc.C && pData.a(ofc.b) != vFirstIndex)
					{
						ofc.Bo();
					}

					if (pData.a(ofc.b) != 2)
					{
						pData.w(vNode, ofc.b);
					}
					else
					{
						pData.sN(vNode, ofc.b);
					}
				}

				// skip marked edges for the first out
				Dz vFirstOut = directionData.l(vNode);
				// The first out is cleared first, so it stays null when the walk meets a
				// non-outgoing edge before finding an unmarked one.
				if (vFirstOut != null) 
				{
					directionData.w(vNode, null);
					wD ocn = vNode.X(vFirstOut);

					// The walk covers the contiguous run of outgoing edges from the old first edge
					// and stops at the first edge that is not outgoing or after one full turn.
					do 
					{
						Dz vEdge = ocn.b;

						if (directionData.a(vEdge) != 1) 
						{
							break;
						}

						if (!pMarked.p(vEdge)) 
						{
							directionData.w(vNode, vEdge);
							break;
						}

						ocn.Bo();
					}
					while (ocn.b != vFirstOut);
				}

				// skip marked edges for the first in
				Dz vFirstIn = directionData.a(vNode);
				if (vFirstIn != null) 
				{
					directionData.sN(vNode, (Dz)null);
					wD icn = vNode.X(vFirstIn);

					do 
					{
						Dz vEdge = icn.b;

						if (directionData.a(vEdge) != 2) 
						{
							break;
						}

						if (!pMarked.p(vEdge)) 
						{
							directionData.sN(vNode, vEdge);
							break;
						}

						icn.Bo();
					}
					while (icn.b != vFirstIn);
				}
			}

			// marked edges lose their direction
			for (wD ec = vGraph.OI(); ec.C; ec.T()) 
			{
				// Marks are cleared after the first-edge updates, because those updates read the
				// directions of marked edges.
				if (pMarked.p(ec.b)) 
				{
					directionData.sN(ec.b, 0);
				}
			}
		}

		/// <summary>
		/// Reinsert the given edges and clear the marks of all edges.
		/// </summary>
		private void ReinsertEdges(wL pEdges, wM pMarked)
		{
			if (!pEdges.A) 
			{
				embedding.a(pEdges);

				for (wD ec = embedding.k().OI(); ec.C; ec.T()) 
				{
					pMarked.p(ec.b, false);
				}

				embedding.h();
			}
		}

		/// <summary>
		/// Clear the directions of the given edges and of the edges returned 
		/// for them by the embedding, then recompute the first-incoming and 
		/// first-outgoing edges of all nodes.
		/// </summary>
		private void ResetDirections(wD pEdges)
		{
			for (; pEdges.C; pEdges.T()) 
			{
				Dz vEdge = pEdges.b;
				directionData.sN(vEdge, 0);

				// Both edges of each pair returned by aW lose their direction as well, so the
				// pairs stay consistent.
				for (wD fc = embedding.aW(vEdge); fc.C; fc.T()) 
				{
					directionData.sN(fc.b, 0);
					directionData.sN(((zx)embedding).U(fc.b), 0);
				}
			}

			for (wU nc = embedding.k().OT(); nc.C; nc.T()) 
			{
				wG vNode = nc.f;

				Dz vFirstIn = directionData.a(vNode);
				Dz vNewFirstIn = null;

				if (vFirstIn != null) 
				{
					wD icn = vNode.X(vFirstIn);

					// The walk starts at the old first edge and keeps the first incoming edge that
					// still has its direction; if none remains after a full turn, the result is
					// null.
					do 
					{
						if (directionData.a(icn.b) == 2) 
						{
							vNewFirstIn = icn.b;
						}

						icn.Bo();
					}
					while (icn.b != vFirstIn && vNewFirstIn == null);
				}

				directionData.sN(vNode, vNewFirstIn);

				Dz vFirstOut = directionData.l(vNode);
				Dz vNewFirstOut = null;

				if (vFirstOut != null) 
				{
					wD ocn = vNode.X(vFirstOut);

					do 
					{
						if (directionData.a(ocn.b) == 1) 
						{
							vNewFirstOut = ocn.b;
						}

						ocn.Bo();
					}
					while (ocn.b != vFirstOut && vNewFirstOut == null);
				}

				directionData.w(vNode, vNewFirstOut);
			}
		}

		private bool checkConsistency = false;
		private void CheckState(bool pCheckDirections, bool pCheckStGraph) 
		{
			if (!checkConsistency) 
			{
				return;
			}

			if (!embedding.p()) 
			{
				throw new Exception("Not Planar!");
			}

			if (!embedding.j()) 
			{
				throw new Exception("Outer Face not set !");
			}

			if (pCheckDirections) 
			{
				CheckDirections();
			}
          
			if (pCheckStGraph) 
			{
				if (!directionData.l()) 
				{
					throw new Exception("Not an st graph !");
				}
			}
		}

		private void CheckDirections() 
		{
			for (wD icc = embedding.k().OI(); icc.C; icc.T()) 
			{
				if (0 == directionData.a(icc.b)) 
				{
					throw new Exception(Ux.Ch.Ci.x<object,
					                               object,object>("Edge has no direction (", 
					                                              icc.b, ") !", 'ʨ',
					                                              762));
				}
			}
		}

		/// <summary>
		/// Show settings.
		/// </summary>
		private void ShowSettings() 
		{
			wx.M(this, 0, "***************************************");
			wx.M(this, 0, "********   PLANAR EMBEDDING    ********");
			wx.M(this, 0, "***************************************");
			wx.M(this, 3, "\nSETTINGS:");
			wx.M(this, 3, DK.dO.O<object,object>("  edge rerouting enabled    : ", 
			                                     reroute, 683, 743));

			// The value -1 is shown as no bound, not as a number.
			if (rerouteIterations != -1) 
			{
				wx.M(this, 3, DK.dO.O<object,object>("  reroute iterations        : ",
				                                     rerouteIterations, 496, 444));
			}
			else 
			{
				wx.M(this, 3, "  no reroute iterations bound");
			}

			wx.M(this, 3, string.Concat("  allow randomization       : ", randomize, "\n"));
		}

		/// <summary>
		/// Show the direction of each edge.
		/// </summary>
		private void ShowEdgeDirections()
		{
			wx.t(0, "*** SHOWING EDGE DIRECTIONS ***");
			wD vEdgeCrs = embedding.k().OI();

			while (vEdgeCrs.C) 
			{
				wx.t(0, jK.p(new object[] { " Edge: ", vEdgeCrs.b, 
				                   " direction: ", directionData.a(vEdgeCrs.b) }, 425, 'ƻ'));
				vEdgeCrs.T();
			}
		}

		/// <summary>
		/// Show faces, first edges and edge directions.
		/// </summary>
		private void DumpDebugInfo() 
		{
			wx.t(0, "\n******************* DEBUG INFORMATION *******************");

			wx.t(0, "SHOWING FACES");
			DUi vAllFaces = ((zx)embedding).Y();

			while (vAllFaces.C) 
			{
				wx.t(0, DK.dO.O<object,object>("  Face: ", 
				                               vAllFaces.hd(), 3, 79));
				vAllFaces.T();
			}

			wx.t(0, DK.dO.O<object,object>("  outer face: ", 
			                               embedding.s(), 84, 24));

			wU iNodeCrs = embedding.k().OT();
			wx.t(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");

			while (iNodeCrs.C) 
			{
				wG vCurrentNode = iNodeCrs.f;

				wx.t(0, DK.dO.O<object,object>("  currentNode: ", vCurrentNode,
				                               91, 23));  
				wD vOutCrs2 = vCurrentNode.rY();

				while (vOutCrs2.C) 
				{
					wx.t(0, DK.dO.O<object,object>("    outedge: ",
					                               vOutCrs2.b, 55, 123));
					vOutCrs2.T();
				}

				wx.t(0, DK.dO.O<object,object>("  first in : ", 
				                               directionData.a(vCurrentNode), 362, 294));
				wx.t(0, DK.dO.O<object,object>("  first out: ", 
				                               directionData.l(vCurrentNode), 669, 721));

				iNodeCrs.T();
			}
          
			wx.t(0, "EDGE DIRECTIONS");
			ShowEdgeDirections();
			wx.t(0, "**********************************************************");
		}

		/// <summary>
		/// The holder of edge directions and first edges.
		/// </summary>
		private DLq directionData;

		/// <summary>
		/// The stored planar embedding.
		/// </summary>
		private DVq embedding;

		/// <summary>
		/// The applied predefinition of edge orientation.
		/// </summary>
		private wM directionFlags;

		/// <summary>
		/// A mapping to have edge stages available.
		/// </summary>
		private wM edgeStages;

		/// <summary>
		/// A mapping of predefined edge directions to edges.
		/// </summary>
		private wM predefinedDirections;

		/// <summary>
		/// The data holding a flag to due edges.
		/// </summary>
		private wM dueFlags;

		/// <summary>
		/// The data indicating whether a direction is to be assigned.
		/// </summary>
		private wV assignFlags;

		/// <summary>
		/// The mapping of nodes to first outgoing edge.
		/// </summary>
		private wM firstOutEdges;

		/// <summary>
		/// Whether the reinsertion is randomized.
		/// </summary>
		private bool randomize;

		/// <summary>
		/// Do we have to reroute ?
		/// </summary>
		private bool reroute;

		/// <summary>
		/// The maximum number of reroute iterations, -1 means no bound. 
		/// </summary>
		private int rerouteIterations = -1;

		/// <summary>
		/// The percentage of randomization.
		/// </summary>
		private int randomPercentage = 50;

		/// <summary>
		/// The time spent on the initial stage insertion.
		/// </summary>
		private int insertTime;

		/// <summary>
		/// The time spent on the reinsertion of the directed edges.
		/// </summary>
		private int embedTime;

		/// <summary>
		/// The time spent on rerouting.
		/// </summary>
		private int rerouteTime;

		/// <summary>
		/// The number of directed edges to be reinserted.
		/// </summary>
		private int reinsertedCount;

		/// <summary>
		/// The number of edges without a direction.
		/// </summary>
		private int undirectedCount;

		/// <summary>
		/// The time watch.
		/// </summary>
		private DO timer;

		/// <summary>
		/// Initialize an instance.
		/// </summary>
		public DLi()
		{
			directionData = null;
			directionFlags = null;
			edgeStages = null;
			predefinedDirections = null;
			dueFlags = null;
			assignFlags = null;
			firstOutEdges = null;
			timer = new DO();
		}
    
		/// <summary>
		/// Yields 1 for marked edges and 10 for all others.
		/// </summary>
		internal sealed class MarkedPriority : Ey 
		{
			private wM marks;
			public MarkedPriority(wM pMarks) 
			{
				marks = pMarks;
			}

			/// <summary>
			/// The values 1 and 10 are fixed, so only the mark decides the priority, e.g. a marked
			/// edge gets 1.
			/// </summary>
			public override int q(object pEdge) 
			{
				if (marks.p(pEdge)) 
				{
					return 1;
				}

				return 10;
			}
		}
	}
}
