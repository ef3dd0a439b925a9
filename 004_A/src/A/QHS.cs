/*
 * Wraps an XYS element, axe, and a NOS, axf, and answers IHS queries by delegating to axe. Results
 * that are elements are passed through axf.S so callers get the objects registered in axf. Both
 * fields must be set before R, V, T, F or K is called.
 */
using System;
namespace A
{
///
/// Abstract base class implementing some functionality of the IHS interface.
/// 
internal abstract class QHS : IHS
{
protected XYS axe;
protected NOS axf;
public QHS()
{
}
[System.Runtime.CompilerServices.SpecialName]
public virtual XYS L()
{
return axe;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(XYS value)
{
axe = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual NOS P()
{
return axf;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void S(NOS value)
{
axf = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual JU R()
{
JU i = axe.R();
return new QHS.ZHS(this, i);
}
[System.Runtime.CompilerServices.SpecialName]
public virtual int V()
{
return axe.V();
}
/// <summary>
/// The parent is looked up through axf, so this returns the parent's registered object, not the XYS
/// parent itself.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public virtual IHS T()
{
XYS xys = (XYS)(object)axe.T();
return (IHS)axf.S(xys);
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool F()
{
return axe.F();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual bool K()
{
return axe.K();
}
/// <summary>
/// Forwards every cursor call to the inner cursor; only SE differs, mapping the current XYS element
/// through the owner's axf.
/// </summary>
internal class ZHS : JU
{
internal JU inner;
private readonly QHS owner;
public ZHS(QHS owner, JU inner)
{
this.owner = owner;
this.inner = inner;
}
public virtual void G()
{
inner.G();
}
public virtual bool O
{
get
{
return inner.O;
}
}
public virtual void W()
{
inner.W();
}
public virtual int CE
{
get
{
return inner.CE;
}
}
public virtual void BE()
{
inner.BE();
}
public virtual void EE()
{
inner.EE();
}
public virtual System.Object SE
{
get
{
XYS xys = (XYS)inner.SE;
return owner.axf.S(xys);
}
}
}
}
}
