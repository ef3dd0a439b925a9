/*
 * Builds a list of alignment lines from the pairwise offsets between the nodes in nodes and those
 * in otherNodes. Each distinct m offset becomes a line spanning left to right, and each distinct w
 * offset becomes one spanning top to bottom, and a line is kept only when its position lies inside
 * area. When no line of the first kind survives and horizontal is set, one line at area.a().a_ is
 * added instead.
 */
using k;
using T;
using Y;
namespace m {
    internal sealed class eOL {
        public evG K(TK graph,Wp nodes,Wp otherNodes,evz.Rhz area,ex origin,bool horizontal) {
            evG lines=new eLN(evU.RhY.T);
            eJ otherBounds=Da.A(graph,otherNodes.r());
            eJ bounds=Da.A(graph,nodes.r());
            TR seenX=new TR();
            TR seenY=new TR();
            // The span reaches past bounds on both sides by graph.d times the other group's t (w
            // for top and bottom), so every line overruns the nodes' own box.
            double left=bounds.E-graph.d*otherBounds.t;
            double right=bounds.L+graph.d*otherBounds.t;
            double top=bounds.u-graph.d*otherBounds.w;
            double bottom=bounds.I+graph.d*otherBounds.w;
            bool found=false;
            WB outer=otherNodes.r();
            while(outer.Q){
                WC other=outer.f;
                WB inner=nodes.r();
                while(inner.Q){
                    WC node=inner.f;
                    double dx=graph.m(node)-graph.m(other);
                    // Add reports whether the offset is new, so each offset yields at most one
                    // line; e.g. m values 10 and 25 give dx 15, placed at otherBounds.D+15.
                    if(seenX.Add(dx)){
                        double rowPosition=otherBounds.D+dx;
                        if(rowPosition>=area.V&&rowPosition<=area.V+((WT)area).a){
                            int rowKey;
                            if(horizontal){
                                // When horizontal, the row key comes from m relative to origin.a_;
                                // otherwise it comes from the node's s measured against origin.
                                rowKey=Wi.yE(iB.Wj.W(graph.m(node)-origin.a_,'͊',803));
                            }
                            else{
                                rowKey=Wi.yE(ex.I(graph.s(node),origin));
                            }
                            // found tracks only this first kind of line; column lines never
                            // suppress the fallback below.
                            found=true;
                            lines.Add(new evU.RhY(new ex(left,rowPosition),new ex(right,rowPosition),rowKey));
                        }
                    }
                    // Column offsets are deduplicated separately and placed at otherBounds.K+dy,
                    // kept only within area.u to area.u+area.L.
                    double dy=graph.w(node)-graph.w(other);
                    if(seenY.Add(dy)){
                        double columnPosition=otherBounds.K+dy;
                        if(columnPosition>=area.u&&columnPosition<=area.u+area.L){
                            int columnKey=Wi.yE(ex.I(graph.s(node),origin));
                            lines.Add(new evU.RhY(new ex(columnPosition,top),new ex(columnPosition,bottom),columnKey));
                        }
                    }
                    inner.L();
                }
                outer.L();
            }
            // Without any in-range row line, a horizontal call still returns one line at
            // area.a().a_, while a non-horizontal call can return an empty list.
            if(!found){
                if(horizontal){
                    double fallbackPosition=area.a().a_;
                    int fallbackKey=Wi.yE(iB.Wj.W(fallbackPosition-origin.a_,'ˢ',651));
                    lines.Add(new evU.RhY(new ex(left,fallbackPosition),new ex(right,fallbackPosition),fallbackKey));
                }
            }
            return lines;
        }
        public eOL(){
        }
    }
}
