/*
 * Keeps per-group data, held as HNN objects in a tree obtained from the hierarchy, for the edges
 * of a graph. lO files each edge under the group that its two mapped end nodes share, while K, Jb,
 * ll and lG call a or Jc with the graph on one group's data or on all of it. lp swaps edges that
 * HNS.B does not accept for new edges between the ends chosen by HNS.f, collecting the new edges
 * in B and mapping each one to the edge it stands for in edgeMap. lH undoes this, and Q hands the
 * tree and map back when the work is done.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace E 
{   
	sealed internal class HNW : HNv, Hae
	{
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected Had hierarchy;
        protected HNa nodeTree;
        /// <summary>
        /// Maps each edge created by lp to the graph edge it replaced; lH and Jb(HZ) read it.
        /// </summary>
        private SB edgeMap;
       	public HNW(zaldaNia.jalsaTro.Algorithms.Graph graph, Had hierarchy) 
		{
            this.graph = graph;
            this.hierarchy = hierarchy;
            // The tree must exist before G registers this instance with it.
            nodeTree = this.hierarchy.G();
            B = new zaldaNia.jalsaTro.Algorithms.SW();
            edgeMap = this.graph.Rf();
			G();
        }
	    /// <summary>
	    /// Registers this instance with nodeTree; the constructor and lO both call it first.
	    /// </summary>
	    public void G() {
            nodeTree.JT((E.HNv)this);
        }
      	public void Q() {
            // Hands back the tree and map obtained in the constructor, so no method here should
            // run after Q.
            hierarchy.a(nodeTree);
            graph.oX(edgeMap);
        }

     	 public object gx()
		{
            return new HNN();
        }
      	public Hav gy() {
            return nodeTree.gy();
        }
      	public void lO() {
			G();
            zaldaNia.jalsaTro.Algorithms.HZ edge;
            zaldaNia.jalsaTro.Algorithms.Hay source, target;
            zaldaNia.jalsaTro.Algorithms.SH edges = graph.RC();
            // The edge is filed only if both ends map to the same iv() node; otherwise lO throws
            // and leaves the rest of the edges unfiled.
            while (edges.m) {
                edge = (zaldaNia.jalsaTro.Algorithms.HZ)edges.s;
                source = hierarchy.a(edge.j);
                target = hierarchy.a(edge.L);
                if (source.iv() != target.iv()) {
                    throw new System.Exception(
                                      "Replace edges by their representatives!");
                }
                HNN nodeData = (HNN)nodeTree.JT((zaldaNia.jalsaTro.Algorithms.HaT)source.iv());
                nodeData.Jc(edge);
                edges.J();
            }
        }
     	public void K(zaldaNia.jalsaTro.Algorithms.Hay node) {
            HNN nodeData = (HNN)nodeTree.JT((zaldaNia.jalsaTro.Algorithms.HaT)node);
            nodeData.a(graph);
        }
	    public void Jb(zaldaNia.jalsaTro.Algorithms.Hay node) {
            HNN nodeData = (HNN)nodeTree.JT((zaldaNia.jalsaTro.Algorithms.HaT)node);
            nodeData.Jc(graph);
        }
      	public void ll() {
            zaldaNia.jalsaTro.Algorithms.HaX.D(new pRn(this), nodeTree);
        }
      	public void lG() {
            zaldaNia.jalsaTro.Algorithms.HaX.D(new pRF(this), nodeTree);
        }
      	public void lp() {
            zaldaNia.jalsaTro.Algorithms.Hay source;
            zaldaNia.jalsaTro.Algorithms.Hay target;
            zaldaNia.jalsaTro.Algorithms.Hay sourceEnd = null;
            zaldaNia.jalsaTro.Algorithms.Hay targetEnd = null;
            zaldaNia.jalsaTro.Algorithms.Hav[] ends;
            zaldaNia.jalsaTro.Algorithms.HZ newEdge;
            zaldaNia.jalsaTro.Algorithms.HZ edge;
            zaldaNia.jalsaTro.Algorithms.SH edges = graph.RC();
            while (edges.m) {
                edge = (zaldaNia.jalsaTro.Algorithms.HZ)edges.s;
                source = hierarchy.a(edge.j);
                target = hierarchy.a(edge.L);
                // The cursor is advanced before the skip test so that continue still moves to the
                // next edge.
                edges.J();

                if(HNS.B(source, target)) continue;

                ends = HNS.f(source, target);
                sourceEnd = (zaldaNia.jalsaTro.Algorithms.Hay)ends[0];
                targetEnd = (zaldaNia.jalsaTro.Algorithms.Hay)ends[1];
                newEdge = graph.X(sourceEnd.a(), targetEnd.a());
                B.Add(newEdge);
                // Records the replaced edge before it goes to gI, so lH can pass it to gM later.
                edgeMap.q(newEdge, edge);
                graph.gI(edge);
            }
        }
      	public void lH() {
            // Restores each edge in B: the original from edgeMap goes back through gM, and the new
            // edge goes to Q.
            zaldaNia.jalsaTro.Algorithms.SH selfLoops = B.u();
            zaldaNia.jalsaTro.Algorithms.HZ e1,e2;
            while (selfLoops.m) {
                e1 = (zaldaNia.jalsaTro.Algorithms.HZ)selfLoops.s;
                e2 = (zaldaNia.jalsaTro.Algorithms.HZ)edgeMap.q(e1);
                graph.gM(e2);
                graph.Q(e1);
                selfLoops.J();
            }
            // B starts empty again, so a second lH call finds no edges to restore.
            B = new zaldaNia.jalsaTro.Algorithms.SW();
        }

	    public zaldaNia.jalsaTro.Algorithms.SW g() { return B; }
	    public zaldaNia.jalsaTro.Algorithms.HZ Jb(zaldaNia.jalsaTro.Algorithms.HZ edge) {
            // Returns the edge that lp replaced with the given edge.
            return (zaldaNia.jalsaTro.Algorithms.HZ)edgeMap.q(edge);
        }
		
		public sealed class pRn : zaldaNia.jalsaTro.Algorithms.HaI {
            private readonly HNW owner;

            public void JF(zaldaNia.jalsaTro.Algorithms.Hav node) {
                // Visitor for ll; it skips nodes whose iw() is true and calls a with the owner's
                // graph on every other node.
                if (node.iw())
                    return;
                HNN aNode=(HNN)node;
                aNode.a(owner.graph);
                
            }
			internal pRn(HNW owner)
			{ this.owner = owner; }
		}//class pRn
		public sealed class pRF : zaldaNia.jalsaTro.Algorithms.HaI {
            private readonly HNW owner;

            public void JF(zaldaNia.jalsaTro.Algorithms.Hav node) {
                // Works like pRn but calls Jc, and is used by lG.
                if (node.iw())
                    return;
                HNN aNode=(HNN)node;
                aNode.Jc(this.owner.graph);
                
            }
			internal pRF(HNW owner)
			{ this.owner = owner; }
		}//class pRF
	}//class HNW
}//namespace E
