/*
 * Pulls a node's z toward zero with force -z times Fcl.H(d.h(), exponent); the nested TbI also
 * applies SY(factor) to the result whenever the node's hw() is true.
 */
namespace l{internal class FAu: FYh{public virtual FYW YY(FYJ c,FYY d,FYt e){FYW f=c.h0();e.e2(-f.e1()*Fcl.H(d.h(),exponent));return e;}
[System.Runtime.CompilerServices.SpecialName]public virtual int b(){return exponent;}
[System.Runtime.CompilerServices.SpecialName]public virtual void a(int c){exponent=c;}
private int exponent=1;public FAu(){}
public sealed class TbI: FAu{[System.Runtime.CompilerServices.SpecialName]public double a(){return factor;}
[System.Runtime.CompilerServices.SpecialName]public void a(double c){factor=c;}
public override FYW YY(FYJ c,FYY d,FYt e){base.YY(c,d,e);if(c.hw()){e.SY(factor);}return e;}
private double factor=1;public TbI(){}}}}
