/*
 * Axis-aligned rectangular grid cell given by its centre, width and height. It holds a list of
 * nodes and reports its edges, centre, size and node count.
 */
namespace A {
  internal class TBM {
    protected QMG apu;
    protected readonly double apv,apw,apx,apy;
    public TBM(double x,double y,double width,double height) {
      apu=new QMG();
      // apw and apv hold the centre x and y, and apx and apy hold the width and height.
      apx=width;apv=y;apw=x;apy=height;
    }
    public virtual void W(VMG node) {
      apu.Q(node);
    }
    public virtual void U(VMG node) {
      apu.Remove(node);
    }
    [System.Runtime.CompilerServices.SpecialName]public virtual QMG H() {
      return apu;
    }
    /// <summary>
    /// Example: centre x 10 and width 4 give a right edge of 12 here and a left edge of 8 from J().
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]public virtual double F() 
    {return apw+apx/2;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double V() 
    {return apv+apy/2;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double J() 
    {return apw-apx/2;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double Q() 
    {return apv-apy/2;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double O() 
    {return apv;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double P() 
    {return apw;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double D() 
    {return apx;}
    [System.Runtime.CompilerServices.SpecialName]public virtual double K() 
    {return apy;}
    [System.Runtime.CompilerServices.SpecialName]public virtual int Z() {
      return apu.Count;
    }
  }
}
