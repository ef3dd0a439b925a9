/*
 * Adds per-node margins snapped to a grid, then takes them off again by moving the nodes and their
 * edge ends. L builds an NtM for a node, stores it in the node map registered under key A, and
 * sets the node's size to its size plus the margins. Y first records, for every edge, the side
 * each end leaves its node on and both end points. Only then does it let each node's NtM restore
 * the node's size, shift its center and move those ends, so every edge is read before any node
 * moves. Y ends with Cleanup, after which L returns null and Y does nothing.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S
{
  internal sealed class DnM {
    private KX graph;
    private int gridSize;
    /// <summary>
    /// Node-to-NtM map; Cleanup sets it to null, and L and Y test that null as their stop
    /// condition.
    /// </summary>
    private eX minDistances;
    /// <summary>
    /// Per-edge DRs from GetSide for the source end and the target end; B uses them to pick which
    /// margin moves an end.
    /// </summary>
    private eL sourceSides;
    private eL targetSides;
    /// <summary>
    /// Edge end points as they were in Y before any node moved; B shifts these stored points, not
    /// the current ones.
    /// </summary>
    private eL sourcePoints;
    private eL targetPoints;
    public static readonly string A="MIN_DIST_DP_KEY";

    /// <summary>
    /// All five maps are taken from graph here and Cleanup passes them to DQ and DX, so one DnM
    /// serves one L/Y round.
    /// </summary>
    public DnM(KX graph, int gridSize) {
      this.graph=graph;
      this.gridSize=gridSize;
      sourceSides=graph.pb();
      targetSides=graph.pb();
      sourcePoints=graph.pb();
      targetPoints=graph.pb();
      minDistances=graph.pN();
      ((Graph)graph).B(A,minDistances);
    }

    /// <summary>
    /// The NtM constructor reads the node's current size before this method enlarges it with g(),
    /// so that pre-margin size is what B restores later.
    /// </summary>
    public NtM L(eP node, double top, double bottom, double left, double right) {
      if (minDistances==null) return null;
      NtM distance = new NtM(this,node,top,bottom,left,right);
      minDistances.h(node,distance);
      graph.r(node,distance.g());
      return distance;
    }

    private void Cleanup (  ) {
      graph.DQ(sourceSides);
      graph.DQ(targetSides);
      graph.DQ(sourcePoints);
      graph.DQ(targetPoints);
      graph.DH(A);
      graph.DX(minDistances);
      minDistances=null;
    }

    /// <summary>
    /// Classifies an edge end by its first two points; for the target end points.L() is called
    /// before the two reads. Equal a_ gives T when b_ grows and A otherwise, else ckj when a_ grows
    /// and ckk otherwise. Example: (5,0) then (5,10) gives T.
    /// </summary>
    private DRs GetSide(Dz edge,bool atSource) {
      DX points=graph.UQ(edge);
      if(!atSource){
        points.L();
      }
      DR first=(DR) points.J();
      DR second=(DR) points.J();

      if(first.a_==second.a_){
        if(first.b_<second.b_){
          return DRs.T;
        }
        return DRs.A;
      }

      if(first.a_<second.a_){
        return DRs.ckj;
      }
      return DRs.ckk;
    }

    /// <summary>
    /// Two passes in this order: all edges are recorded first, then each node that has an NtM is
    /// processed, and nodes without one are skipped.
    /// </summary>
    public void Y (  ) {
      if(minDistances==null)return;
      eD edges=graph.pj();
      while(edges.L){
        Dz edge=edges.h;
        sourceSides.h(edge,GetSide(edge,true));
        targetSides.h(edge,GetSide(edge,false));
        sourcePoints.h(edge,graph.Ux(edge));
        targetPoints.h(edge,graph.Ug(edge));
        ((Df) edges).h();
      }

      eR nodes=graph.pL();
      while(nodes.L){
        eP node=nodes.A;
        NtM distance=(NtM) minDistances.u(node);
        if(distance!=null){
          distance.B();
        }
        nodes.h();
      }
      // Runs even when no node had margins, so Y takes effect once per DnM.
      Cleanup();
    }

    /// <summary>
    /// Holds one node's four margins in order top, bottom, left, right, read through a, h, c and b,
    /// plus the size it had before L enlarged it.
    /// </summary>
    public sealed class NtM {
      private eP node;
      private int[] margins;
      private Dy originalSize;
      private readonly DnM owner;

      public NtM(DnM owner,eP node,double top,double bottom,double left,double right) {
        this.owner=owner;
        this.node=node;
        margins=new int[4];
        // Each input passes through DKX.NFt.H and eC.De, and negative results are clamped to 0.
        int topDistance=Math.Max(0,eC.De(DKX.NFt.H(top,988,'ϑ')));
        int bottomDistance=Math.Max(0,eC.De(DKX.NFt.H(bottom,913,'Μ')));
        int leftDistance=Math.Max(0,eC.De(DKX.NFt.H(left,375,'ź')));
        int rightDistance=Math.Max(0,eC.De(DKX.NFt.H(right,194,'Ï')));
        // Each margin is rounded up to the next multiple of gridSize. If top plus bottom then
        // spans an odd number of cells, one more cell goes to the side that needed less rounding,
        // with top winning a tie. Example: gridSize 10, top 7 and bottom 20 give extras 3 and 0,
        // so 10 + 20 spans three cells; bottom gets 10 more and the margins become 10 and 30.
        int topExtra;
        if(topDistance%owner.gridSize==0){
          topExtra=0;
        }else{
          topExtra=owner.gridSize-(topDistance%owner.gridSize);
        }
        int bottomExtra;
        if(bottomDistance%owner.gridSize==0){
          bottomExtra=0;
        }else{
          bottomExtra=owner.gridSize-(bottomDistance%owner.gridSize);
        }
        if((topDistance+topExtra+bottomDistance+bottomExtra)/owner.gridSize%2==1){
          if(topExtra<=bottomExtra){
            topExtra+=owner.gridSize;
          }else{
            bottomExtra+=owner.gridSize;
          }
        }
        int leftExtra;
        if(leftDistance%owner.gridSize==0){
          leftExtra=0;
        }else{
          leftExtra=owner.gridSize-(leftDistance%owner.gridSize);
        }
        int rightExtra;
        if(rightDistance%owner.gridSize==0){
          rightExtra=0;
        }else{
          rightExtra=owner.gridSize-(rightDistance%owner.gridSize);
        }
        // Same rounding and parity rule for left and right, with left winning a tie.
        if((leftDistance+leftExtra+rightDistance+rightExtra)/owner.gridSize%2==1){
          if(leftExtra<=rightExtra){
            leftExtra+=owner.gridSize;
          }else{
            rightExtra+=owner.gridSize;
          }
        }
        margins[0]=topDistance+topExtra;
        margins[1]=bottomDistance+bottomExtra;
        margins[2]=leftDistance+leftExtra;
        margins[3]=rightDistance+rightExtra;
        originalSize=owner.graph.r(node);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int a (  ) {
        return margins[0];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int h (  ) {
        return margins[1];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int c (  ) {
        return margins[2];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int b (  ) {
        return margins[3];
      }

      /// <summary>
      /// Uses the graph the node belongs to, not owner.graph. Top and bottom are added to the value
      /// from graph.Y, and left and right to the value from graph.J.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public Dy g (  ) {
        KX graph=(KX) node.E;
        double width=graph.J(node);
        double height=graph.Y(node);

        for(int index=0;index<margins.Length;index++){
          if(index==0){
            height+=margins[index];
            continue;
          }
          if(index==1){
            height+=margins[index];
            continue;
          }
          width+=margins[index];
        }
        return new Dy(width,height);
      }

      /// <summary>
      /// When every margin is 0 nothing changes, edges included. Otherwise the center moves by the
      /// left margin along a_ and by the top margin along b_, the size saved at construction is set
      /// back, and the edge ends are moved from their recorded points.
      /// </summary>
      public void B (  ) {
        if(Y()==true){
          DR center=owner.graph.F(node);
          DR newCenter=new DR(center.a_+c(),center.b_+a());
          owner.graph.r(node,originalSize);
          owner.graph.t(node,newCenter);
        }else return;
        // Source ends move by the margin of their side: A adds top to b_, T subtracts bottom, ckk
        // adds left to a_, ckj subtracts right. An end matching none of these keeps its position.
        eD outEdges=node.I();
        while(outEdges.L){
          Dz edge=outEdges.h;
          DR point=(DR) owner.sourcePoints.u(edge);
          DRs side=(DRs) owner.sourceSides.u(edge);
          if(side.Cl(DRs.A)){
            owner.graph.K(edge,new DR(point.a_,point.b_+a()));
          }else if(side.Cl(DRs.T)){
            owner.graph.K(edge,new DR(point.a_,point.b_-h()));
          }else if(side.Cl(DRs.ckk)){
            owner.graph.K(edge,new DR(point.a_+c(),point.b_));
          }else if(side.Cl(DRs.ckj)){
            owner.graph.K(edge,new DR(point.a_-b(),point.b_));
          }
          ((Df) outEdges).h();
        }
        // Target ends follow the same table but are set with l instead of K.
        eD inEdges=node.v();
        while(inEdges.L){
          Dz edge=inEdges.h;
          DR point=(DR) owner.targetPoints.u(edge);
          DRs side=(DRs) owner.targetSides.u(edge);
          if(side.Cl(DRs.A)){
            owner.graph.l(edge,new DR(point.a_,point.b_+a()));
          }else if(side.Cl(DRs.T)){
            owner.graph.l(edge,new DR(point.a_,point.b_-h()));
          }else if(side.Cl(DRs.ckk)){
            owner.graph.l(edge,new DR(point.a_+c(),point.b_));
          }else if(side.Cl(DRs.ckj)){
            owner.graph.l(edge,new DR(point.a_-b(),point.b_));
          }
          ((Df) inEdges).h();
        }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Dy d (  ) {
        return originalSize;
      }

      /// <summary>
      /// True when any margin is positive; B uses it to skip nodes that received no margin.
      /// </summary>
      public bool Y (  ) {
        for(int index=0;index<margins.Length;index++){
          if(margins[index]>0)return true;
        }
        return false;
      }

    }

  }
}
