/*
 * Adds a running sum of rounded z and of its squares to the x and y cell statistics, giving a z
 * mean and a z spread. Nodes go in through S and out through G with all three coordinates. The
 * two-coordinate add and remove throw, so z can't be skipped.
 */
using System;
namespace A {
  internal class WBM:IBM {
    private int sumZ;private long sumSquaresZ;
    public WBM(double x,double y,double width,double height):base(x,y,width,height) {
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double G() 
    {
      return QBM.S(apu.Count,sumZ,sumSquaresZ);
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual double S() 
    {
      if(apu.Count==0){
        return 0;
      }
      // Unlike x and y, the z mean is not clamped, and it is 0 for an empty cell.
      return(double)sumZ/(double)apu.Count;
    }
    public virtual void G(VMG node,double x,double y,double z) {
      // NaN is rejected before anything changes, so a bad coordinate leaves the node list and all
      // sums untouched.
      if(double.IsNaN(x)){
        throw new System.ArgumentException("x is NaN");
      }
      if(double.IsNaN(y)){
        throw new System.ArgumentException("y is NaN");
      }
      if(double.IsNaN(z)){
        throw new System.ArgumentException("z is NaN");
      }
      // The base call is needed because this class's own L override throws.
      base.L(node,x,y);
      // z is rounded before it goes into the totals, like x and y.
      sumZ-=AQT.S(z);
      sumSquaresZ-=(long)AQT.S(z)*AQT.S(z);
    }
    public virtual void S(VMG node,double x,double y,double z) {
      if(double.IsNaN(x)){
        throw new System.ArgumentException("x is NaN");
      }
      if(double.IsNaN(y)){
        throw new System.ArgumentException("y is NaN");
      }
      if(double.IsNaN(z)){
        throw new System.ArgumentException("z is NaN");
      }
      base.R(node,x,y);
      sumZ+=AQT.S(z);
      sumSquaresZ+=(long)AQT.S(z)*AQT.S(z);
    }
    public override void R(VMG node,double x,double y) {
      throw new System.InvalidOperationException(
        "Please call addNode(Node,double,double,double) instead");
    }
    public override void L(VMG node,double x,double y) {
      throw new System.InvalidOperationException(
        "Please call removeNode(Node,double,double,double) instead");
    }
  }
}
