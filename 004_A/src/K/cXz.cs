/*
 * Abstract holder for an item list and two settable collaborators of types cXB and cXQ. Subclasses
 * implement DM, and XA is an empty hook.
 */
namespace k {
internal abstract class cXz : cXM {
protected HQ cgg;
protected cXB cgh;
protected cXQ cgi;
public abstract void DM(cHe p0);
[System.Runtime.CompilerServices.SpecialName]
public virtual HQ e() {
return Xr.W(cgg);
}
public virtual void DJ(HQ items) {
// Clearing before adding makes DJ replace the list rather than append to it. cgg is created in the
// constructor.
cgg.Clear();
cgg.U(items);
}
[System.Runtime.CompilerServices.SpecialName]
public virtual cXB c() {
return cgh;
}
public virtual void Dw(cXB value) {
cgh = value;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual cXQ d() {
return cgi;
}
public virtual void Dz(cXQ value) {
cgi = value;
}
public virtual void XA() {
}
public cXz() {
cgg = new Xc();
}
}
}
