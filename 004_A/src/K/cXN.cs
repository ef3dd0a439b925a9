/*
 * Keeps evenly spaced slots along two axes. T and y are the origins, E and H the first offsets, C
 * and r the steps, and q and V the trailing margins. The getters f0 to f3 give where the last slot
 * ends for the current item count, with or without margin. SG and Sr hand out successive slot
 * coordinates from cursors that j resets. Every setter calls j, so any parameter change restarts
 * both cursors. Subclasses supply the coordinate math through oz, SU and oJ.
 */
namespace k {
internal abstract class cXN : pS {
protected double y;
protected double T;
protected double E;
protected double q;
protected double V;
private double nextX;
private double nextY;
public abstract cF oJ(double p0, double p1);
public abstract double oz(double p0, double p1);
public abstract double SU(double p0, double p1);
protected double r = 10d;
protected double H = 20d;
protected double C = 10d;
public cXN() {
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual double f0() {
// The item count comes from SV. With no items the extent is just the origin. With the defaults T
// 0, E 0 and C 10, three items give 0 + 0 + 2 * 10 = 20.
int count = this.SV();
if (count < 1) {
return T;
}
return T + E + (count - 1) * C;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual double f1() {
int count = this.SV();
if (count < 1) {
return y;
}
return y + H + (count - 1) * r;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual double f2() {
int count = this.SV();
if (count < 1) {
return T;
}
return T + E + (count - 1) * C + q;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual double f3() {
int count = this.SV();
if (count < 1) {
return y;
}
return y + H + (count - 1) * r + V;
}
public virtual void j() {
nextX = T + E;
nextY = y + H;
}
/// <summary>
/// With the defaults, successive calls return 0, 10, 20 and so on. Call j to start over.
/// </summary>
public virtual double SG() {
double current = nextX;
nextX += C;
return current;
}
public virtual double Sr() {
double current = nextY;
nextY += r;
return current;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void f6(double value) {
E = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void f7(double value) {
H = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void f8(double value) {
T = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void f9(double value) {
// Sets the step and the trailing margin to the same value. Call ga afterwards if the margin needs
// its own value.
C = q = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void ga(double value) {
q = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void gb(double value) {
y = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void gc(double value) {
r = V = value;
j();
}
[System.Runtime.CompilerServices.SpecialName]
public virtual void gd(double value) {
V = value;
j();
}
public virtual void VA(Hd a) {
gg().q(a);
}
public virtual int SV() {
// A null M counts as zero items. gg creates M on first use, so VA and Vy always work on an
// existing list.
if (M == null) {
return 0;
}
return M.j;
}
[System.Runtime.CompilerServices.SpecialName]
public virtual HU gg() {
if (M == null) {
M = new HU();
}
return M;
}
public virtual cF ow(double dx, double dy) {
return new cF(oz(dx, dy), this.SU(dx, dy));
}
public virtual void Vy(Hd a) {
gg().e(a);
}
}
}
