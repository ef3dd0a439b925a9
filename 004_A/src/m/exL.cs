/*
 * Computes a minimum-cost flow of bwj units from M to bwk by successive shortest paths. p() starts
 * with zero flow; while demand remains, R runs Dijkstra on reduced costs over the residual graph,
 * and p() pushes the path's bottleneck along it. R's potential update keeps later reduced costs
 * usable. P runs f and, if a path cannot be traced (exL.a), reruns the same query with eHJ. Arrays
 * are indexed by edge id t or node index s.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace m
{
	internal sealed partial class exL : eDz
	{
		/// <summary>
		/// Per edge id, an exD whose a(edge) gives the other edge of that pair.
		/// </summary>
		protected exD[]  D;
		
		private Graph       V;
		private int[]       S;
		private int[]       O/*costs*/, x, F, bwf;
		private int         bwg, bwh;
		private eHs         u;
		private Wz          T;
		private Wv[]        G, L;
		private int[]       bwi;

		internal object[] K;
		internal int bwj;
		internal WC M, bwk;
		internal WO bwl;
		internal eHa[] bwm;

		public int P(Graph graph, WC source, WC target, WO firstMap, WO secondMap, int value, Wz firstList, Wz secondList, WO thirdMap, WO fourthMap)
		{
			try
			{
				return f(graph, source, target, firstMap, secondMap, value, firstList, secondList, thirdMap, fourthMap);
			}
			catch (exL.a)
			{
				eHJ fallback = new eHJ();
				return fallback.P(graph, source, target, firstMap, secondMap, value, firstList, secondList, thirdMap, fourthMap);
			}
		}

		/// <summary>
		/// Starting at b's first edge, follows L while the current edge carries flow 1, zeroing
		/// capacity S on each edge's partner in D. It then repeats the walk from L of b's second
		/// edge.
		/// </summary>
		protected void Y(exD b)
		{
            Wv p = b.H[0];
            while (bwf[p.t] == 1)
            {
                S[this.D[p.t].a(p).t] = 0;
                p = L[p.t];
            }

            p = L[b.H[1].t];
            while (bwf[p.t] == 1)
            {
                S[D[p.t].a(p).t] = 0;
                p = L[p.t];
            }
		}
		
		/// <summary>
		/// The same L walk from H[0], followed by a walk along G from G[H[0].t] that continues
		/// while the partner edge's flow is 1. w below does the same for H[1].
		/// </summary>
		protected void m(exD b)
		{
			Wv i = b.H[0];
			while(bwf[i.t] == 1)
			{
				S[D[i.t].a(i).t] = 0;
				i = L[i.t];
			}
			
			i = G[b.H[0].t];
			while(bwf[D[i.t].a(i).t] == 1)
			{
				S[D[i.t].a(i).t] = 0;
				i = G[i.t];
			}
		}
		
		protected void w(exD b)
		{
			Wv i = b.H[1];
			while(bwf[i.t] == 1)
			{
				S[D[i.t].a(i).t] = 0;
				i = L[i.t];
			}
			i = G[b.H[1].t];
			while(bwf[D[i.t].a(i).t] == 1)
			{
				S[D[i.t].a(i).t] = 0;
				i = G[i.t];
			}
		}

		protected int p()
		{
			int ret = bwj;
			Wm edgesIterator = V.VA();
			
			//Initialize costs, remaining capacities and flows of all edges
			while(edgesIterator.Q)
			{
				Wv edge = edgesIterator.M;//current edge
				int id = edge.t;
				O[id] = bwl.L(edge);
				// bwi is the forward residual, starting at capacity S. The backward residual is
				// the current flow bwf.
				bwi[id] = S[id];
				bwf[id] = 0;
				edgesIterator.L();//advance iterator
			}
			
			//Initialize node potentials
			for(int k = 0; k < bwh; k++)
			{
				F[k] = 0;
			}
			
			while(ret >= 1)
			{
				// If bwk is not reached, K at bwk stays null, the type test below throws a, and P
				// catches it.
				R(M, bwk, O, bwi, bwf, K);
				
				//Bottleneck capacity along the shortest path
				int delta = ret;
				WC node = bwk;
				while(node != M)
				{
					object pred = K[node.s];
					if(!(pred is Wv))
						throw new a();
					Wv edge = (Wv)pred;
					int id = edge.t;
					int capacity;
					// Arriving at an edge's head M means the path used it forward, so the limit is
					// the residual bwi and the walk steps to the tail c. Otherwise the edge was
					// used backward and is limited by its flow. Example: 4 units remain and the
					// path has residuals 3 and 5 plus a backward edge with flow 2, so delta is 2
					// and ret becomes 2.
					if(node == edge.M)
					{
						capacity = bwi[id];
						node = edge.c;
					}
					else
					{
						capacity = bwf[id];
						node = edge.M;
					}
					if(capacity < delta)
						delta = capacity;
				}
				
				//Augment the flow along the path
				node = bwk;
				while(node != M)
				{
					Wv edge = (Wv)K[node.s];
					int id = edge.t;
					if(node == edge.M)
					{
						bwf[id] += delta;
						bwi[id] -= delta;
						node = edge.c;
					}
					else
					{
						bwf[id] -= delta;
						bwi[id] += delta;
						node = edge.M;
					}
				}
				ret -= delta;
			}
			
			int cost = 0;
			for(edgesIterator = V.VA(); edgesIterator.Q; edgesIterator.L())
			{
				Wv edge = edgesIterator.M;
				cost += bwf[edge.t]*O[edge.t];
			}
			
			return cost;
		}

		/// <summary> Shortest paths from the source using reduced costs; afterwards the node potentials are updated. </summary>
		private void R(WC source, WC target, int[] costs, int[] forward, int[] backward, object[] predecessors)
		{
			u.U();
			for(int i = 0; i < bwh; i++)
			{
				x[i] = System.Int32.MaxValue;
				predecessors[i] = null;
			}
			
			T.Clear();
			x[source.s] = 0;
			u.H(0, bwm[source.s]);
			
			// Stops as soon as the target is popped. T records every settled node for the
			// potential update.
			while(!u.a())
			{
				eHa item = u.q();
				u.p(item);
				WC node = item.C;
				int index = item.X;
				T.Add(node);
				if(node == target)
				{
					break;
				}
				// Reduced cost is x[u] + F[u] - F[v] + c, so x holds distances in reduced costs.
				// Backward edges use -c.
				int distance = x[index] + F[index];
				
				//Outgoing edges with remaining capacity
				for(Wv edge = node.E; edge != null; edge = edge.S)
				{
					int id = edge.t;
					if(forward[id] < 1)
						continue;
					int other = edge.M.s;
					int reduced = distance - F[other] + costs[id];
					if(reduced < x[other])
					{
						// MaxValue marks a node not yet in the heap, so it is inserted; otherwise
						// its key is decreased.
						if(x[other] == System.Int32.MaxValue)
							u.H(reduced, bwm[other]);
						else
							u.FI(bwm[other], reduced);
						x[other] = reduced;
						predecessors[other] = edge;
					}
				}
				
				//Incoming edges carrying flow
				for(Wv edge = node.m; edge != null; edge = edge.U)
				{
					int id = edge.t;
					if(backward[id] < 1)
						continue;
					int other = edge.c.s;
					int reduced = distance - F[other] - costs[id];
					if(reduced < x[other])
					{
						if(x[other] == System.Int32.MaxValue)
							u.H(reduced, bwm[other]);
						else
							u.FI(bwm[other], reduced);
						x[other] = reduced;
						predecessors[other] = edge;
					}
				}
			}
			
			int targetDistance = x[target.s];
			// Each settled node's potential moves by x - d, where d is the target distance. For
			// example, x = 3 and d = 5 lowers F by 2. The update is skipped when d is 0.
			if(targetDistance != 0)
			{
				for(int i = 0; i < T.get_Count(); i++)
				{
					int index = ((WC) T.I(i)).s;
					F[index] += x[index] - targetDistance;
				}
			}
		}
		
		public exL()
		{
		}
		
		[Serializable]
		internal sealed class a : System.Exception
		{
			internal a() : base("Unknown predecessor type !")
			{
			}
		}//a
	}//exL
}//package
