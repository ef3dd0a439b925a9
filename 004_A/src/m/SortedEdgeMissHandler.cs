/*
 * Tracks a set of dirty WC nodes, an ordered Ws of Wv edges and a current node set by the caller.
 * DoDirtyRemove passes the edges and then the dirty nodes to graph.Py, and DoDirtyInsert passes
 * the same items to graph.PB in the mirrored order. The two calls are meant to be used as a pair.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace m
{	
	internal sealed class SortedEdgeMissHandler
	{
		internal Wp dirty_; // dirty values
		internal Ws order_;
		internal WC current_;

		internal SortedEdgeMissHandler()
		{
			this.dirty_ = new Wp();
			this.order_  = new Ws();
		}

		internal void SetCurrent(WC node)
		{
			this.current_ = node;
		}

		internal WC GetCurrent()
		{
			return this.current_;
		}

		/// <summary>
		/// Edges are removed before the dirty nodes and reinserted after them in DoDirtyInsert.
		/// </summary>
		internal void DoDirtyRemove(Graph graph)
		{
			Wm om = this.order_.m();
			while(om.Q)
			{
				graph.Py(om.M);
				om.L();
			}

			WB db = this.dirty_.r();
			while(db.Q)
			{
				graph.Py(db.f);
				db.L();
			}
		}

		internal void DoDirtyInsert(Graph graph) 
		{
			WB db = this.dirty_.r();
			while(db.Q)
			{
				graph.PB(db.f);
				db.L();
			}
			
			Wm om = this.order_.m();
			while(om.Q)
			{
				graph.PB(om.M);
				om.L();
			}
		}

		internal void RegisterDirty(WC node)
		{
			this.dirty_.Y(node);
		}

		internal void RegisterDirty(Wv edge)
		{
			this.order_.Y(edge);
		}
		
		internal bool IsClean()
		{
			// True when order_ holds exactly one more entry than dirty_, for example two dirty
			// nodes and three edges.
			return (this.dirty_.u+1 == this.order_.u);
		}

		internal void Remove(WR nodes, WO edge_remover) 		
		{
			Wv orderdEdge;
			
			Wm om = this.order_.m();
			while(om.Q)
			{
				orderdEdge = om.M;
				// An edge goes to edge_remover once if either its c node or its M node is flagged
				// in nodes, and the cursor advances in every branch.
				if (nodes.O(orderdEdge.c))
				{
					edge_remover.U(orderdEdge, this);
					om.L();
				}
				else if (nodes.O(orderdEdge.M))
				{
					edge_remover.U(orderdEdge, this);
					om.L();
				}
				else
				{
					om.L();
				}
			}
		}
		
		internal Wm Head()
		{
			return this.order_.m();
		}
	}
}
