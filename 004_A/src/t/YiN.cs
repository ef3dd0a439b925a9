using zaldaNia.jalsaTro.Algorithms;
using System;

namespace T
{
	/// <summary>
	/// This class provides functionality to link edges from one grouping node
	/// to another.
	/// </summary>
	internal sealed partial class YiN
	{
		private bool cks;
		private fY w;
		private fY ckt;
		private fY I;
		private fY cku;
		private fA B;
		private vv ckv;
		
		public YiN()
		{
			this.w= null;
			this.ckt= null;
			this.Q= null;
			this.n= null;
			this.I= null;
			this.cku= null;
			this.B= null;
			this.ckv = new vv();
		}
		
		/// <summary>
		/// overlayer mapping grouping node to its replacement.
		/// </summary>
	    public fY b()
	    {
	        return cku;
        }

	  public bool a()
	  {
	      return this.cks;
	  }

	    public void a(bool c) {
          cks= c;
        }

        public void V(YGs c) {
          ckv.Add(c);
        }
        
		/// <summary>
		/// remove listener.
		/// </summary>
        public void a(YGs c) {
          int index= ckv.IndexOf(c);
          if (index >= 0) {
            ckv.Remove(index);
          }
        }
        
        protected void gI(YZ src, YZ[] tgts) {
          // inform listeners
          for (int i= 0; i < ckv.get_Count(); ++i) {
            YGs l= (YGs) ckv.H(i);
            l.Lg(src, tgts);
          }
        }

        protected void gI(YZ[] srcs, YZ tgt) {
          // inform listeners
          for (int i= 0; i < ckv.get_Count(); ++i) {
            YGs l= (YGs) ckv.H(i);
            l.LH(srcs, tgt);
          }
        }

		/// <summary>
		/// Returns the bend point shared by the most edges of the box
		/// and adds these edges to the given list.
		/// </summary>
		internal Yp j(vt graph, YiN.bQf box, fB result, bool useTargets)
		{
            // Stays Yp.aq when no edge in the box has bends.
            Yp best= Yp.aq;
            Yi points= new Yi();
	        vU edgesByPoint= new vU();
			fp edgeCursor;
			if(useTargets)
			{
				edgeCursor= box.i();
			}
			else
			{
				edgeCursor= box.e();
			}
			while(edgeCursor.X)
			{
				YZ edge= edgeCursor.k;
				pR path= graph.mN(edge);
				if(path.xx() > 0)
				{
					Yp point;
					if(useTargets)
					{
						// For target-side edges the first bend is used, for source-side edges the
						// last, meaning the bend nearest the box.
						point= path.xH(0);
					}
					else
					{
						point= path.xH(path.xx()-1);
					}
					vv edges= (vv) edgesByPoint.mq(point);
					if(edges == null)
					{
						edges= new vv();
						edges.Add(edge);
						edgesByPoint.R(point, edges);
						points.Add(point);
					}
					else
					{
						edges.Add(edge);
					}
				}
				edgeCursor.v();
			}

		  int maxCount= 0;
		  vv bestEdges= null;
		  YB pointCursor= points.f(); 
		  while(pointCursor.X)
		  {
			Yp point= (Yp) pointCursor.h;
			vv edges= (vv) edgesByPoint.mq(point);
			int count= edges.get_Count();
			// A strictly greater count is needed, so on ties the earliest point in insertion order
			// wins; only the edges of the final best point are added to result.
			if(count > maxCount)
			{
				best= point;
				maxCount= count;
				bestEdges= edges;
			}
			pointCursor.v();
		  }
		  if(bestEdges != null)
		  {
			result.p((vf) bestEdges);
		  }
		  return best;
		}

		public void a(zaldaNia.jalsaTro.Algorithms.Graph c)
		{
			c.WK(I);
			c.WK(cku);
			c.WK(w);
			c.WK(ckt);
		}

		/// <summary>
		/// Remove all content groups from grouping manager.
		/// </summary>
		public void gI(vt graph, fA removedNodes)
		{
			if (null != Q)
			{ // we have edges to root

				// list of grouping nodes to in- and outgoing edges
				fp edgeCursor= Q.X();
				while(edgeCursor.X)
				{
					YZ c1= edgeCursor.k;
					// Each edge to the root is removed before listeners hear which edges it
					// replaces.
					graph.mp(c1);
					YiN.bQV h= (YiN.bQV) I.S(c1);
					gI(h.r(), c1);
					edgeCursor.v();
				}
				// F runs after the edges were removed above and re-routes them through their dummy
				// traces.
				F(graph);

				fN nodeCursor= graph.xG(); 
				while(nodeCursor.X)
				{
					fU node= nodeCursor.T;
					if(removedNodes.A(node))
					{
						graph.X(node);
					}
					nodeCursor.v();
				}

				// The map key and node map are released only after the removed nodes have been
				// dropped from the graph.
				graph.WO(H);
				graph.WX(B);
			}		
		}

		/// <summary>
		/// Root the content group edges.
		/// </summary>
		private void F(vt graph)
		{
			// list of grouping nodes to in- and outgoing edges
			fp edgeCursor= Q.X();
			while(edgeCursor.X)
			{
				YZ edge= edgeCursor.k;
				pR path= graph.mN(edge);
				// Old bends are cleared before the source, original and target traces are appended
				// in that order.
				path.xb(); // discard former bends

				YiN.bQV mapping= (YiN.bQV) I.S(edge);
				t(graph, edge, mapping.d());
				t(graph, edge, mapping.c());
				t(graph, edge, mapping.a());

				edgeCursor.v();
			}
		}
		
		private bool d(fU node, bool[] active, bool[] visited, Yii modes)
		{
			bool found= false;
			fp edgeCursor= node.t();
			while(edgeCursor.X)
			{
				YZ edge= edgeCursor.k;
				// Each active edge is walked once; visited stops cycles from recursing forever.
				if(active[edge.a] && !visited[edge.a])
				{
					visited[edge.a]= true;          
					if(d(edge.M(node), active, visited, modes))
					{
						found= true;
					}
					if(modes.a(edge) != 0)
					{
						found= true;
					}
				}
				edgeCursor.v();
			}
			// When no edge in the subtree has a non-zero mode, edges with mode zero are switched
			// off.
			if(!found)
			{
				fp adjacentCursor= node.t();
				while(adjacentCursor.X)
				{
					YZ adjacent= adjacentCursor.k;
					if(modes.a(adjacent) == 0)
					{
						active[adjacent.a]= false;
					}
					adjacentCursor.v();
				}
			}
			return found;
		}

		public static readonly object H= "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";
		protected static readonly YD ckr= new YD(2, 2);
		private sealed partial class bQA:System.Collections.IComparer
		{
			private readonly vt E;
			public bQA(vt c)
			{
				E= c;
			}
		}

		private sealed partial class bQQ:System.Collections.IComparer
		{
			private readonly vt j;
			public bQQ(vt c)
			{
				j= c;
			 }
		}

		/// <summary>
		/// This utility class contains the boxes for content groups </summary>
		public sealed partial class bQf
		{
		    internal lA j;
			internal fU T;
			private readonly YiN ckw;
			
			public bQf(YiN c, fU g, lA k)
			{
				ckw= c;
				W= new fB();
				N= new fB();
				j= k;
				T= g;
			}

			/// <summary>
			/// Gets the node of the content box
			/// </summary>
			public lA b()
			{
				return j;
			}

			/// <summary>
			/// Returns the edges of this content box.
			/// </summary>
			public fB h()
			{
				fB edges = new fB();
				edges.p((YB) e());
				edges.p((YB) i());
				return edges;
			}

			/// <summary>
			/// Returns the rooted node
			/// </summary>
			public fU d()
			{
				return T;
			}

			public fp f()
			{
				return h().X();
			}

			/// <summary>
			/// Returns the source-side edges of this box.
			/// </summary>
			public fp e()
			{
				return W.X();
			}

			/// <summary>
			/// Returns the target-side edges of this box.
			/// </summary>
			public fp i()
			{
				return N.X();
			}

			public int O()
			{
				return M() + r();
			}

			public int M()
			{
				// The total count from O is the source-side edges plus the target-side edges.
				return ((Yi)W).X;
			}

			public int r()
			{
				return ((Yi)N).X;
			}

			public void F(YZ c)
			{
				W.Add(c);
			}

			public void V(YZ c)
			{
				N.Add(c);
			}
		}

		/// <summary>
		/// Container class for representation of the mapping of a source or a target
		/// node.
		/// </summary>
		internal sealed class bQV
		{
			internal YZ g;
			internal YZ u;
			internal YZ V;

			/// <summary>
			/// Null traces are skipped, and the order is source, original, then target.
			/// </summary>
			internal YZ[] r()
			{
				fB fc = new fB();
				if(g != null)
				{
					fc.Add(g);
				}
				if(V != null)
				{
					fc.Add(V);
				}
				if(u != null)
				{
					fc.Add(u);
				}
				return fc.n();
			}

			/// <summary>
			/// returns the source dummy </summary>
			public YZ d()
			{
				return g;
			}

			public void c(YZ sourceDummy)
			{
				g = sourceDummy;
			}

			/// <summary>
			/// returns the target dummy </summary>
			public YZ a()
			{
				return u;
			}

			public void b(YZ targetDummy)
			{
				u = targetDummy;
			}

			/// <summary>
			/// returns the original node </summary>
			public YZ c()
			{
				return V;
			}

			public void a(YZ original)
			{
				V = original;
			}

			public override string ToString()
			{
				return "\nedge contains:\n  source trace: " + g + "\n  original trace: " + V + "\n  target trace: " + u + "\n";
			}
		}

	}


}
