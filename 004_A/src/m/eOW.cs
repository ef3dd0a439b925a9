/*
 * Collapses parallel edges: for each node it keeps the first edge reaching each neighbour, removes
 * every later edge to the same neighbour from the graph and files it under that first edge.
 * Removed edges collect in removedEdges, which w(eKe, Ws) copies into the caller's list. The map
 * from representative to group is handed to the graph through rD by w(). The graph overload must
 * run before the other two, since they read the state it sets.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Resources;
using zaldaNia.jalsaTro.Algorithms;
using k;
using T;
using Y;

namespace m {
    internal sealed class eOW {
        /// <summary>
        /// Grows across calls to w(Graph), since it is only created in the constructor.
        /// </summary>
        private Ws removedEdges;
        private WO parallelEdges;
        private zaldaNia.jalsaTro.Algorithms.Graph currentGraph;
        public eOW(){
            removedEdges=new Ws();
        }
        public void w(zaldaNia.jalsaTro.Algorithms.Graph input){
            currentGraph=input;
            parallelEdges=currentGraph.Vn();
            WR firstEdge=currentGraph.VP();
            WB nodes=currentGraph.VD();
            while(nodes.Q){
                WC node=nodes.f;
                Wm edges=node.YV();
                while(edges.Q){
                    Wv edge=edges.M;
                    WC opposite=edge.q(node);
                    // firstEdge is a scratch map from neighbour to the first edge seen toward it
                    // from the current node.
                    Wv representative=(Wv)(firstEdge.U(opposite));
                    // Meeting the representative itself again is skipped, so it is never added to
                    // its own group.
                    if(representative==edge){
                        edges.L();
                        continue;
                    }
                    if(representative==null){
                        firstEdge.U(opposite,edge);
                    }else{
                        if(parallelEdges.U(representative)==null){
                            parallelEdges.U(representative,new Ws());
                        }
                        Ws group=(Ws)(parallelEdges.U(representative));
                        group.Add(edge);
                        removedEdges.K(edge);
                        currentGraph.PB(edge);
                    }
                    edges.L();
                }
                // After removal only representatives remain at this node, so clearing the
                // neighbours they reach empties every entry set above before the next node reuses
                // the map.
                Wm resetEdges=node.YV();
                while(resetEdges.Q){
                    Wv resetEdge=resetEdges.M;
                    WC neighbor=resetEdge.q(node);
                    firstEdge.U(neighbor,null);
                    resetEdges.L();
                }
                nodes.L();
            }
            currentGraph.ra(firstEdge);
        }
        public void w(eKe a,Ws b){
            Wm edges=removedEdges.m();
            while(edges.Q){
                b.Add(edges.M);
                edges.L();
            }
        }
        public void w(){
            currentGraph.rD(parallelEdges);
        }
    }
}
