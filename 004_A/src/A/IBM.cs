/*
 * Grid cell that keeps running integer sums of its nodes' rounded x and y and of their squares, so
 * the mean and spread can be read without scanning the nodes. Nodes must be added with R and
 * removed with L using the same coordinates, or the sums drift. The inherited add and remove
 * methods throw.
 */
using System;
namespace A {
  internal class IBM:TBM {
    private int sumX;private long sumSquaresX;private int sumY;private long sumSquaresY;
    public IBM(double x,double y,double width,double height):base(x,y,width,height) {
    }
    public override void W(VMG node) {
      throw new System.InvalidOperationException(
      "Please call addNode(Node,double,double) instead");
    }
    public virtual void R(VMG node,double x,double y) {
      apu.Q(node);
      sumX+=AQT.S(x);
      // The value is cast to long before squaring: a rounded coordinate of 50000 squared is
      // 2,500,000,000, which is beyond the int range.
      sumSquaresX+=(long)AQT.S(x)*AQT.S(x);
      sumY+=AQT.S(y);
      sumSquaresY+=(long)AQT.S(y)*AQT.S(y);
    }
    public virtual void L(VMG node,double x,double y) {
      apu.Remove(node);
      sumX-=AQT.S(x);
      sumSquaresX-=(long)AQT.S(x)*AQT.S(x);
      sumY-=AQT.S(y);
      sumSquaresY-=(long)AQT.S(y)*AQT.S(y);
    }
    public override void U(VMG node) {
      throw new System.InvalidOperationException(
        "Please call removeNode(Node,double,double) instead");
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double T() 
    {
      if(apu.Count==0){
        return apw;
      }
      // The mean of rounded values can fall outside the cell, so it is clamped to the cell's x
      // bounds; an empty cell reports its centre x.
      double mean=(double)sumX/(double)apu.Count;
      if(mean<J()){
        return J();
      }
      if(mean>F()){
        return F();
      }
      return mean;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double SG() 
    {
      if(apu.Count==0){
        return apv;
      }
      double mean=(double)sumY/(double)apu.Count;
      if(mean<Q()){
        return Q();
      }
      if(mean>V()){
        return V();
      }
      return mean;
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double M() 
    {
      return QBM.S(apu.Count,sumX,sumSquaresX);
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double I() 
    {
      return QBM.S(apu.Count,sumY,sumSquaresY);
    }
  }
}
