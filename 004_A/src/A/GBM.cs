/*
 * Computes the repulsion on one node and adds it into the caller's result vector. On each call it
 * picks one of three strategies from the context's J() value. Below lowThreshold (0.5) the coarse
 * strategy treats the node's own grid cell node by node and every other cell as a weighted
 * aggregate. Up to highThreshold (0.8) the fine strategy also handles neighbour and distant cells.
 * At 0.8 or above the work goes to a separate XPM calculator. The strategies read this instance's
 * repulsion and exponent through their owner reference.
 */
using System;
namespace A {
  internal class GBM:LIM {
    private GBM.Strategy activeStrategy;
    private GBM.CoarseStrategy coarseStrategy;
    private GBM.FineStrategy fineStrategy;
    private GBM.DelegatingStrategy delegatingStrategy;
    private double repulsion;
    private XPM fallbackCalculator;
    public GBM():this(new XPM()) {
    }
    private int exponent=2;private double lowThreshold=0.5,highThreshold=0.8;
    public GBM(XPM calculator) {
      coarseStrategy=new GBM.CoarseStrategy(this);
      fineStrategy=new GBM.FineStrategy(this);
      delegatingStrategy=new GBM.DelegatingStrategy(this);fallbackCalculator=calculator;
    }
    public virtual RBM IG(NOM nodeData,OQM context,LBM result) {
      // The strategy is chosen and repulsion is stored before Apply, because AddRepulsion reads
      // owner.repulsion while the strategy runs.
      SelectStrategy(context);
      repulsion=context.SG();
      activeStrategy.Apply(nodeData,context,result);
      return result;
    }
    /// <summary>
    /// Example with the defaults: J() of 0.3 picks coarse, 0.6 picks fine, and 0.8 or more picks
    /// delegating. The setters don't check the thresholds' order, and if lowThreshold is at or
    /// above highThreshold the fine strategy is never chosen.
    /// </summary>
    private void SelectStrategy(OQM context) {
      if(context.J()<lowThreshold){activeStrategy=coarseStrategy;return;}
      if(context.J()<highThreshold){activeStrategy=fineStrategy;return;}
      activeStrategy=delegatingStrategy;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual int S() {
      return exponent;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual void S(int value
    ) {
      exponent=value;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double M() {
      return highThreshold;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual void S(
    double value) {
      highThreshold=value;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double G() 
    {return lowThreshold;}[System.Runtime.CompilerServices.SpecialName]
    public virtual void G(double value) {
      lowThreshold=value;
    }
    private abstract class Strategy {
      private readonly GBM owner;
      protected KOM layoutData;
      protected abstract void Compute(NOM nodeData,OQM context,LBM result);
      internal Strategy(GBM owner) {
        this.owner = owner;
      }
      internal virtual void Apply(NOM nodeData,OQM context,LBM result) {
        // layoutData must be set before Compute, since GetNodeData looks nodes up through it.
        layoutData=context.O();Compute(nodeData,context,result);
      }
      internal virtual void AddCellRepulsion(NOM nodeData,LBM result,TBM cell,RBM position){
        // The node itself is removed from the QMG built from the cell's nodes, so a node does not
        // repel itself.
        QMG nodes=new QMG(cell.H().NM());nodes.Remove(nodeData.OG());
        AddNodesRepulsion(nodeData,result,(ASG)nodes,position);
      }
      internal virtual void AddNeighbourCellsRepulsion(NOM nodeData,LBM result,FBM grid,TBM cell,RBM position){
        ASG cells=grid.G(cell);
        for(int i=0;i<cells.Count;++i){
          WBM neighbour=(WBM)cells.IM(i);AddNodesRepulsion(nodeData,result,(ASG)neighbour.H(),position);
        }
      }
      internal virtual void AddNodesRepulsion(NOM nodeData,LBM result,ASG nodes,RBM position){
        for(int i=0;i<nodes.Count;++i){
          VMG node=(VMG)nodes.IM(i);
          NOM other=GetNodeData(node);
          AddNodeRepulsion(nodeData,result,position,other);
        }
      }
      internal virtual void AddNodeRepulsion(NOM nodeData,LBM result,RBM position,NOM other) {
        // Nodes whose MG() is true add no repulsion.
        if(other.MG()){
          return;
        }
      RBM otherPosition=other.WG();
      // The offset points from the other node towards this one, so the added force pushes this
      // node away.
      double dx=position.V()-otherPosition.V(),dy=position.J()-otherPosition.J(),dz=position.Q()-otherPosition.Q();
      AddRepulsion(dx,dy,dz,other.PG(),1,nodeData,result);
      }
      internal virtual void AddRepulsion(double dx,double dy,double dz,double otherRadius,int weight,NOM
       nodeData,LBM result) {
      double distance=System.Math.Sqrt(dx*dx+dy*dy+dz*dz);
      // Coinciding positions give no direction and would divide by zero, so they add nothing.
      if (distance==0) {
        return;
      }
      double radius = nodeData.PG();
      double gap=distance-(radius+otherRadius);
      // The gap between the two circles is floored at 0.001, so overlapping nodes get a large but
      // finite push. Example: distance 4 with radii 2 and 3 gives gap -1, which is raised to
      // 0.001; distance 10 gives gap 5.
      gap=System.Math.Max(gap,0.001);
      // Dividing by distance makes dx, dy, dz a unit direction, so the added vector's length is
      // weight times ZAM.S(repulsion/gap, exponent).
      double factor=weight*ZAM.S(owner.repulsion/gap,owner.exponent)/distance;
      result.K(dx*factor,dy*factor,dz*factor);
      }
      internal virtual void AddSurroundingCellsRepulsion(NOM nodeData,LBM result,FBM grid,TBM cell,RBM position){
      ASG cells=grid.S(cell);
      for(int i=0;i<cells.Count;++i){
        WBM other=(WBM)cells.IM(i);
        AddNodesRepulsion(nodeData,result,(ASG)other.H(),position);
      }
      }
      internal virtual void AddDistantCellsRepulsion(NOM nodeData,LBM result,FBM grid,TBM cell,RBM position){
      ASG cells=grid.S(cell);
      for(int i=0;i<cells.Count;++i){
        WBM other=(WBM)cells.IM(i);
        // When the cell's G() exceeds its width D(), its nodes are handled one by one; otherwise
        // the whole cell acts as a single body.
        if(other.G()>other.D()){
      AddNodesRepulsion(nodeData,result,(ASG)other.H(),position);continue;
        }
      AddAggregateRepulsion(nodeData,result,other,position);
      }
      }
      private void AddAggregateRepulsion(NOM nodeData,LBM result,WBM cell,RBM position){
      if(cell.Z()==0){
        return;
      }
      double dx=position.V()-cell.T(),dy=position.J()-cell.SG(),dz=position.Q()-cell.S();
      // The cell acts as one body at its mean position, with x and y clamped to the cell. It has a
      // fixed radius of 15 and a weight equal to its node count, so a cell of 4 nodes pushes like
      // 4 nodes at one point. An empty cell is skipped above.
      AddRepulsion(dx,dy,dz,15,cell.Z(),nodeData,result);
      }
      internal virtual void AddAllCellsRepulsion(NOM nodeData,LBM result,FBM grid,TBM cell,RBM position){
      TBM[][]rows=grid.M();
      for(int i=0;i<rows.Length;++i){
        TBM[]row=rows[i];
        for(int j=0;j<row.Length;++j){
          WBM other=(WBM)row[j];
          // The node's own cell is skipped because the calling strategy handles it node by node
          // through AddCellRepulsion.
          if(other==cell){
            continue;
          }
          AddAggregateRepulsion(nodeData,result,other,position);
        }
      }
      }
      internal virtual NOM GetNodeData(VMG node) {
      return layoutData.K(node);
      }
    }
    private class CoarseStrategy:GBM.Strategy {
      private readonly GBM outer;
      internal CoarseStrategy(GBM outer):base(outer) {
        this.outer=outer;
      }
      protected override void Compute(NOM nodeData,OQM context,LBM result) {
        RBM position=nodeData.WG();
        FBM grid=TDM.S(context.O());
        // The cell is found from x and y only; z plays no part in the grid lookup.
        TBM cell=grid.M(position.V(),position.J());
        AddCellRepulsion(nodeData,result,cell,position);
        AddAllCellsRepulsion(nodeData,result,grid,cell,position);
      }
    }
    private class FineStrategy:GBM.Strategy {
      private readonly GBM outer;
      internal FineStrategy(GBM outer):base(outer) {
        this.outer=outer;
      }
      protected override void Compute(NOM nodeData,OQM context,LBM result) {
        RBM position=nodeData.WG();
        FBM grid=TDM.S(context.O());
        TBM cell=grid.M(position.V(),position.J());
        // Own cell node by node, then neighbour cells node by node, then distant cells node by
        // node or as aggregates, depending on their G() against their width.
        AddCellRepulsion(nodeData,result,cell,position);AddNeighbourCellsRepulsion(nodeData,result,grid,cell,position);AddDistantCellsRepulsion(nodeData,result,grid,cell,position);
      }
    }
    private class DelegatingStrategy:GBM.Strategy {
      private readonly GBM outer;
      internal DelegatingStrategy(GBM outer):base(outer) {
        this.outer=outer;
      }
      protected override void Compute(NOM nodeData,OQM context,LBM result) {
        // The grid and the stored repulsion are not used here; the same result object goes
        // straight to the fallback calculator.
        outer.fallbackCalculator.IG(nodeData,context,result);
      }
    }
  }
}
