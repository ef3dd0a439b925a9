/*
 * Computes an integer min-cost flow of a given amount from source to sink by repeated augmenting
 * paths over index-based arrays. After each augmentation a pass may raise edge costs. p loads
 * capacities from edge groups plus costs and neighbour links per edge, then loops. In each round A
 * fills predecessors and the path is walked back from the sink twice: first to find the push
 * amount, then to apply it. M then updates costs. The result is the sum of flow times cost, and
 * the per-edge flow is written to flow; a can afterwards check flows against capacities.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S {
internal sealed partial class Dnj: DRf {
  [System.Runtime.CompilerServices.SpecialName]
  public string a() {
    return cns.ToString();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void a(eX edgeNames) {
    cnt=edgeNames;
  }

  /// <summary>
  /// Arrays are sized by graph.M and graph.H and indexed by edge.h and node.K. Each edge's capacity
  /// is its group's b(), and cnr maps an edge to its group. A negative capacity throws before any
  /// flow is sent.
  /// </summary>
  public int p(Graph graph, eP source, eP sink, eL costs, eL flow, int amount, KD edgeGroups, 
      KD cycles, eL nextEdges, eL previousEdges) {
    L=graph.M;
    D=graph.H;
    E=graph;
    cnq=new int[L];
    G=new int[L];
    Q=new int[D];
    cnr=new DRw[L];
    P=new int[D];
    R=new int[L];
    object[] predecessors=new object[D];
    int[] residual=new int[L];
    cnv=new Dz[L];
    cnw=new Dz[L];
    this.x=new Dz[2][] {new Dz[4], new Dz[4]};
    this.cnx=new Dz[2][] {new Dz[4], new Dz[4]};
    cnu=cycles;
    J=new KD(graph.H);
    cns.U();
    N=new nX(graph);
    
    for(int n=0; n<edgeGroups.get_Count(); n++){
      DRw group=(DRw) edgeGroups.A(n);
      eD groupEdges=group.d();
      while(groupEdges.L){
        Dz edge=groupEdges.h;
        int index=edge.h;
        cnr[index]=group;
        cnq[index]=group.b();
        if(cnq[index]<0){
          throw new InvalidGraphStructureException("found negative capacity");
        }
        ((Df) groupEdges).h();
      }
    }
    
    // Residual starts equal to capacity; cnv and cnw hold the previous and next edge from the
    // given maps, which M uses to walk around a cycle.
    int remaining=amount;
    eD edgeCursor=E.pj();
    while(edgeCursor.L){
      Dz edge=edgeCursor.h;
      int index=edge.h;
      G[index]=costs.m(edge);
      residual[index]=cnq[index];
      cnv[edge.h]=(Dz) previousEdges.u(edge);
      cnw[edge.h]=(Dz) nextEdges.u(edge);
      ((Df) edgeCursor).h();
    }

    while(remaining>=1){
      cns.J++;
      A(source, sink, G, residual, R, predecessors);
      // delta starts as the amount still to send and shrinks to the smallest available capacity on
      // the path. Example: 5 remaining with 3 and 7 available gives delta 3, leaving 2 for the
      // next round.
      int delta=remaining;
      eP node=sink;
      while(node!=source){
        object predecessor=predecessors[node.K];
        if(!(predecessor is Dz)){
          throw new Exception("Unknown predecesor type !");
        }
        Dz edge=(Dz) predecessor;
        int index=edge.h;
        int available;
        // Arriving at the edge's target means the edge is used forward, so forward residual
        // applies, capped by what the edge's group may still carry. Arriving at its source means
        // existing flow is cancelled, so the flow R bounds the push.
        if(node==edge.J){
          available=residual[index];
          if(cnr[index].b()-cnr[index].P<available){
            available=cnr[index].b()-cnr[index].P;
          }
          node=edge.c;
        }else{
          available=R[index];
          node=edge.J;
        }
        if(available<delta){
          delta=available;
        }
      }
      // Applies delta along the same path. A forward step adds flow, charges the group's P and
      // reduces residual; a backward step cancels flow and restores residual without touching P.
      node=sink;
      while(node!=source){
        int nodeIndex=node.K;
        if(predecessors[nodeIndex] is Dz){
          Dz edge=(Dz) predecessors[nodeIndex];
          int index=edge.h;
          if(node==edge.J){
            R[index]+=delta;
            cnr[index].P+=delta;
            residual[index]-=delta;
            node=edge.c;
          }else{
            R[index]-=delta;
            residual[index]+=delta;
            node=edge.J;
          }
        }
      }
      remaining-=delta;
      // Costs may change here, so the next path search sees the raised values.
      M();
    }

    // total uses the costs as they stand after the last M call, which may include raised values
    // rather than only the costs passed in.
    int total=0;
    eD flowCursor=E.pj();
    while(flowCursor.L){
      Dz edge=flowCursor.h;
      int index=edge.h;
      total+=R[index]*G[index];
      flow.G(edge,R[index]);
      ((Df) flowCursor).h();
    }
    cns.Q();
    return total;
  }
  
  /// <summary>
  /// For each cycle of groups, walks backward via cnv from the first group's first edge, for at
  /// most the cycle length plus 3 steps. It looks for a start: an edge whose H partner carries
  /// flow, found after some flowing edge has been seen. Without a start the cycle is skipped.
  /// </summary>
  public void M() {
    for(int n=0; n<cnu.get_Count(); n++){
      KD cycle=(KD) cnu.A(n);
      if(cycle.get_Count()==0)continue;
      DRw group=(DRw) cycle.A(0);
      Dz edge=group.d().h;
      Dz start=null;
      Dz candidate=null;
      int steps=0;
      do{
        if(R[edge.h]>0){
          candidate=edge;
        }
        if(candidate!=null && R[H(edge).h]>0){
          start=H(edge);
        }
        edge=cnv[edge.h];
        steps++;
      }while(start==null && steps<cycle.get_Count()+3);
      if(start==null){
        continue;
      }
      // Walking forward via cnw from start, side selects which member of each pair is followed.
      // When the other member carries flow the walk switches side, and intervals grows on each
      // switch back from side 1. x records where each stretch begins and cnx the last flowing edge
      // seen in it.
      int intervals=0;
      x[0][0]=start;
      cnx[0][0]=start;
      int side=0;
      edge=cnw[start.h];
      while(edge!=start){
        Dz current;
        Dz opposite;
        if(side!=0){
          opposite=edge;
          current=H(edge);
        }else{
          current=edge;
          opposite=H(edge);
        }
        if(R[current.h]>0){
          cnx[side][intervals]=current;
        }
        if(R[opposite.h]>0){
          intervals+=side;
          if(intervals>3){
            throw new Exception("Too many intervals !!!!");
          }
          side=1-side;
          x[side][intervals]=opposite;
          cnx[side][intervals]=opposite;
        }
        edge=cnw[edge.h];
      }
      // Only a cycle with exactly 3 intervals, four stretches per side, has its costs changed.
      if(intervals!=3){
        continue;
      }
      // Within each recorded stretch the partner of every edge gets cost 10000; side 0 stretches
      // are walked forward and side 1 stretches backward.
      for(int m=0;m<4;m++){
        Dz l=x[0][m];
        while(l!=cnx[0][m]){
          G[H(l).h]=10000;
          l=cnw[l.h];
        }
        l=cnx[1][m];
        while(l!=x[1][m]){
          G[H(l).h]=10000;
          l=cnv[l.h];
        }
      }
    }
  }
  /// <summary>
  /// Returns the other edge of the pair held by this edge's group.
  /// </summary>
  private Dz H(Dz edge) {
    Dz[] pair=cnr[edge.h].a();
    return pair[0]==edge ? pair[1] : pair[0];
  }
  /// <summary>
  /// Logs and throws on the first edge whose flow is negative or above capacity, naming its ends
  /// through the map set by a(eX); it needs p to have run so that R exists.
  /// </summary>
  public void a(Graph graph) {
    eH.L(string.Empty);
    eH.L("Check invariant");
    eD edges=graph.pj();
    while(edges.L){
      Dz edge =edges.h;
      String description=cnt.u(edge.c)+" -> "+cnt.u(edge.J);
      int index=edge.h;
      if(R[index]<0){
        eH.L("Negative flow");
        throw new Exception("Negative flow: "+description);
      }
      if(R[index]>cnq[index]){
        eH.L("Flow > capacity");
        throw new Exception("flow > capacity: "+description);
      }
      ((Df) edges).h();
    }
  }

  private Graph E;
  private int[] cnq;
  private int[] G;
  private int[] Q;
  private int[] P;
  private int[] R;
  private DRw[] cnr;
  private int L;
  private int D;
  private Ntu cns=new Ntu();
  private nj N;
  private eX cnt;
  private KD J;
  private KD cnu;
  private Dz[] cnv;
  private Dz[] cnw;
  private Dz[][] x;
  private Dz[][] cnx;
  /// <summary>
  /// Run statistics: U resets the counters and restarts the timer at the start of p, Q stores the
  /// timer text at its end, and J counts augmentations.
  /// </summary>
  private sealed class Ntu{
    public void U (  ) {
      J=0;
      H=0;
      time="0";
      timer.E();
      timer.U();
    }

    public void Q (  ) {
      time=timer.ToString();
    }

    internal int J=0;
    internal int H=0;
    private String time;
    private DG timer=new DG();

    public override string ToString (  ) {
      return "\nMinCostFlow-Statistics:\n   Time: "+time
          +"\n   Augmentations : "+J
          +"\n   ExtractMins: "+H;
    }

  }

}
}
