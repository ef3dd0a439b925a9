using System.Text;


#pragma warning disable 1591

namespace B
{
	internal sealed class DLq : DVS
	{
		/// <summary>
		/// The mapper of nodes and their unique first-incoming and 
		/// first-outgoing edges.
		/// </summary>
		protected wV nodeEntries;

		/// <summary>
		/// A mapper of the edge indices.
		/// </summary>
		protected wM edgeIndices;

		/// <summary>
		/// The planar representation.
		/// </summary>
		protected DVq embedding;
	
		/// <summary>
		/// The underlying graph structure.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// Initialize an instance based on a given graph 
		/// <paramref name="pGraph"/>.
		/// </summary>
		public DLq(zaldaNia.jalsaTro.Algorithms.Graph pGraph)
		{
			embedding = null;
			graph = null;
			
			graph = pGraph;

			nodeEntries = pGraph.OQ();
			edgeIndices = pGraph.OE();
		}

		/// <summary>
		/// Set the planar representation and register this instance with it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(DVq pEmbedding)
		{
			embedding = pEmbedding;
			pEmbedding.b(this);
		}

		/// <summary>
		/// Release the node and edge mappers from the graph.
		/// </summary>
		public void X()
		{
			graph.TG(nodeEntries);
			graph.Tm(edgeIndices);
		}
    
		/// <summary>
		/// Make <paramref name="pNew"/> the first-incoming edge
		/// to <paramref name="pNode"/>.
		/// </summary>
		/// <param name="pNode">The target node.</param>
		/// <param name="pNew">The new first edge to target.</param>
		public void sN(wG pNode, Dz pNew)
		{
			GetEntry(pNode).SetFirstIn(pNew);
		}

		/// <summary>
		/// Make <paramref name="pNew"/> the first-outgoing 
		/// edge from <paramref name="pNode"/>.
		/// </summary>
		/// <param name="pNode">The source node.</param>
		/// <param name="pNew">The new first edge from source.</param>
		public void w(wG pNode, Dz pNew)
		{
			GetEntry(pNode).SetFirstOut(pNew);
		}
        
		/// <summary>
		/// Get the first-incoming edge to a given 
		/// node, <paramref name="pNode"/>.
		/// </summary>
		public Dz a(wG pNode)
		{
			return GetEntry(pNode).GetFirstIn();
		}

		/// <summary>
		/// Get the first-outgoing edge from a given
		/// node, <paramref name="pNode"/>.
		/// </summary>
		public Dz l(wG pNode)
		{
			return GetEntry(pNode).GetFirstOut();
		}
    
		/// <summary>
		/// Get the direction index of an edge,
		/// <paramref name="pEdge"/>.
		/// </summary>
		public int a(Dz pEdge)
		{
			return edgeIndices.q(pEdge);
		}

		/// <summary>
		/// Set the direction index of an edge <paramref name="pEdge"/>,
		/// to a given value, <paramref name="pIndex"/>.
		/// </summary>
		public void sN(Dz pEdge, int pIndex)
		{
			edgeIndices.q(pEdge, pIndex);
		}

		/// <summary>
		/// Replace a given, single edge, <paramref name="pToReplace"/> 
		/// with a path of edges, <paramref name="pNewEdges"/>.
		/// The new edges take over the index and the first edge roles of
		/// the replaced edge.
		/// </summary>
		/// <param name="pToReplace">The edge to be replaced.</param>
		/// <param name="pNewEdges">An array defining a path of new 
		/// edges.</param>
		public void WC(Dz pToReplace, Dz[] pNewEdges)
		{
			wG vSource = pToReplace.M;
			wG vTarget = pToReplace.H;

			int vIndex = edgeIndices.q(pToReplace);
			int vOpIndex = Opposite(vIndex);

			for (int vEdgeNo = 0; vEdgeNo < pNewEdges.Length; vEdgeNo++)
			{
				// Each path edge takes the replaced edge's index and its reverse takes the
				// opposite, so an edge of index 1 yields path edges of 1 and reverses of 2.
				edgeIndices.q(pNewEdges[vEdgeNo], vIndex);  // index
				edgeIndices.q(((zx)embedding).U(pNewEdges[vEdgeNo]),
				                // opposite index
				                vOpIndex);
			}

			Dz vIncoming = ((zx)embedding).U(pToReplace);
			Dz vReplFirst = pNewEdges[0];
			Dz vReplLast = ((zx)embedding).U(pNewEdges[pNewEdges.Length-1]);

			if (pToReplace == a(vSource))
			{
				sN(vSource, vReplFirst);
			}
			if (pToReplace == l(vSource))
			{
				w(vSource, vReplFirst);
			}

			// A null reverse means there is no target-side role to hand over, so the target's
			// first edges stay as they are.
			if (vIncoming == null)
			{
				return;
			}

			// Roles at the target were held by the reverse of the replaced edge, so they pass to
			// the reverse of the last path edge.
			if (vIncoming == a(vTarget))
			{
				sN(vTarget, vReplLast);
			}
			if (vIncoming == l(vTarget))
			{
				w(vTarget, vReplLast);
			}
		}

		/// <summary>
		/// Replaces the edges of the given path <paramref name="pPath"/> with a given new
		/// edge <paramref name="pNewEdge"/>.
		/// <b>Note:</b> Anything else than edges from a path yields undefined 
		/// behaviour !
		/// </summary>
		public void WL(Dz[] pPath, Dz pNewEdge)
		{
			Dz vOpNewEdge = ((zx)embedding).U(pNewEdge);
			Dz vFirst = pPath[0];
			Dz vSecond = ((zx)embedding).U(pPath[pPath.Length - 1]);

			// The path's two outer ends keep their first-edge roles by passing them to the new
			// edge at the first end and to its reverse at the second end.
			if (l(vFirst.M) == vFirst)
			{
				w(vFirst.M, pNewEdge);
			}
			if (a(vFirst.M) == vFirst)
			{
				sN(vFirst.M, pNewEdge);
			}
			if (l(vSecond.M) == vSecond)
			{
				w(vSecond.M, vOpNewEdge);
			}
			if (a(vSecond.M) == vSecond)
			{
				sN(vSecond.M, vOpNewEdge);
			}

			// The new edge copies the first path edge's index and its reverse gets the opposite,
			// e.g. 2 and 1.
			edgeIndices.q(pNewEdge, edgeIndices.q(vFirst));
			edgeIndices.q(vOpNewEdge, Opposite(edgeIndices.q(pNewEdge)));
		}

		public void Jv(Dz pEdge, DUK[] pFirst, DUK[] pSecond)
		{
			// Only the reverse edge is updated here, so after any change to an edge's index the
			// reverse stays opposite to it.
			int vIndex = edgeIndices.q(pEdge);
			// update the opposite edge
			edgeIndices.q(((zx)embedding).U(pEdge), Opposite(vIndex));
		}

		public void Js(Dz pEdge, DUK[] pFirst, DUK[] pSecond) {}

		/// <summary>
		/// Returns a new provider, which returns the direction index of a
		/// given edge.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DS e()
		{
			return new IndexProvider(this);
		}
        
		/// <summary>
		/// Check, if the current edge directions form an st graph, i.e. 
		/// there is exactly one node with incoming edges only and exactly one 
		/// node with outgoing edges only.
		/// </summary>
		/// <returns>true or false, indicating if the edge directions form an
		/// st graph or not.</returns>
		public bool l()
		{
			// Index 1 counts as outgoing and 2 as incoming; index 0 edges count toward neither,
			// and a node with only index 0 edges is neither source nor sink.
			int vSinks = 0;   // no. of nodes with incoming edges only
			int vSources = 0; // no. of nodes with outgoing edges only

			for (wU nc = graph.OT(); nc.C; nc.T()) 
			{
				int vOut = 0;
				int vIn = 0;

				for (wD ofc = nc.f.rY(); ofc.C; ofc.T()) 
				{
					int vIndex = a(ofc.b);

					if (vIndex == 1)
					{
						vOut++;
					}
					else if (vIndex == 2)
					{
						vIn++;
					}
				}

				if (vOut == 0)
				{
					if (vIn > 0)
					{
						vSinks++;
					}
				}
				else if (vIn == 0)
				{
					vSources++;
				}
			}

			// Zero or several sources or sinks both fail the check.
			return vSinks == 1 && vSources == 1;
		}

		/// <summary>
		/// Recompute the first-incoming and first-outgoing edges of all nodes 
		/// but <paramref name="pFirstExcluded"/> and 
		/// <paramref name="pSecondExcluded"/> from the current edge directions.
		/// </summary>
		/// <param name="pFirstExcluded">A node to leave unchanged.</param>
		/// <param name="pSecondExcluded">A node to leave unchanged.</param>
		public void sN(wG pFirstExcluded, wG pSecondExcluded) 
		{
			zaldaNia.jalsaTro.Algorithms.Graph vGraph = embedding.k();

			for (wU nc = vGraph.OT(); nc.C; nc.T()) 
			{
				if (yq.N<object,object>(pFirstExcluded, nc.f, 132, 129) ||
				    yq.N<object,object>(pSecondExcluded, nc.f, 403, 406)) 
				{
					continue;
				}

				// The edge cursor is used as a circular order around the node; the first edge of
				// the other direction starts the node's block for that direction.
				wD ofc = nc.f.rY();

				// skip edges without direction
				while (ofc.C && edgeIndices.q(ofc.b) == 0)
				{
					ofc.Bo();
				}

				int vFirstIndex = edgeIndices.q(ofc.b);
				// Any first index other than 2 makes 2 the other direction, so a node with only
				// index 0 edges searches for 2.
				int vOtherIndex = vFirstIndex != 2 ? 2 : 1;

				// the first edge of the other direction
				while (ofc.C && edgeIndices.q(ofc.b) != vOtherIndex)
				{
					ofc.Bo();
				}

				// If a cursor ran out, ofc.b is read past its end, so this relies on every
				// included node having edges of both directions.
				if (edgeIndices.q(ofc.b) != 2)
				{
					w(nc.f, ofc.b);
				}
				else
				{
					sN(nc.f, ofc.b);
				}

				// the next edge of the first direction
				while (ofc.C && edgeIndices.q(ofc.b) != vFirstIndex)
				{
					ofc.Bo();
				}

				if (edgeIndices.q(ofc.b) != 2)
				{
					w(nc.f, ofc.b);
				}
				else
				{
					sN(nc.f, ofc.b);
				}
			}
		}

		public string S()
		{
			StringBuilder s = new StringBuilder("\n");

			for (wU nc = embedding.k().OT(); nc.C; nc.T()) 
			{
				wG vNode = nc.f;

				DxD.C<string, StringBuilder>(s, jK.p(new object[] { "Node: ", vNode, " First Incoming: ", 
					a(vNode), " First Outgoing: ", l(vNode), "\n" }, 
					808, '\u033a'), 484, 487);
			}

			return s.ToString();
		}

		private static int Opposite(int pIndex)
		{
			// 0 maps to itself and any value other than 0, 1 or 2 yields -1.
			switch (pIndex)
			{
			case 1:
				return 2;
			case 0:
				return 0;
			default:
				break;
			case 2:
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// Get the entry of a node, creating it if necessary.
		/// </summary>
		protected Vek GetEntry(wG pNode)
		{
			// Entries are created lazily, so reading a node's first edges never returns a null
			// entry, only null edges.
			Vek vEntry = (Vek)nodeEntries.m(pNode);
			if (vEntry == null)
			{
				vEntry = CreateEntry();
				nodeEntries.m(pNode, vEntry);
			}
			return vEntry;
		}

		/// <summary>
		/// Create a new node entry.
		/// </summary>
		protected Vek CreateEntry()
		{
			return new Vek();
		}

		/// <summary>
		/// Provides the direction index of an edge.
		/// </summary>
		private sealed class IndexProvider : Uw
		{
			private readonly DLq owner;
			public IndexProvider(DLq pOwner)
			{
				owner = pOwner;
			}

			public override int q(object pEdge) 
			{
				return owner.a((Dz) pEdge);
			}
		}

		/// <summary>
		/// Inner class of <see cref="DLq"/>.
		/// </summary>
		public sealed class Vek 
		{
			/// <summary>
			/// The mapped first-incoming edge.
			/// </summary>
			private Dz firstIn;
      
			/// <summary>
			/// The mapped first-outgoing edge.
			/// </summary>
			private Dz firstOut;

			/// <summary>
			/// Set the edge mapped to be the first-incoming edge.
			/// </summary>
			internal void SetFirstIn(Dz pEdge)
			{
				firstIn = pEdge;
			}  

			/// <summary>
			/// Set the edge mapped to be the first-outgoing edge.
			/// </summary>
			internal void SetFirstOut(Dz pEdge)
			{
				firstOut = pEdge;
			}

			/// <summary>
			/// Return the mapped edge being the first-incoming.
			/// </summary>
			internal Dz GetFirstIn()
			{
				return firstIn;
			}

			/// <summary>
			/// Return the mapped edge being the first-outgoing.
			/// </summary>
			internal Dz GetFirstOut()
			{
				return firstOut;
			}
		}
	}
}
