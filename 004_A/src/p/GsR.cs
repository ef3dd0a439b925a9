/*
 * Wraps a shape together with one of the Gsj.jTN matrices and keeps a second shape, Y, derived
 * from it through the matrix's A() partner. All edge queries, centres and moves below act on Y.
 * Direction-based moves do four things in turn: map a Gsj.jTj vector to a side index through OU,
 * measure the distance from that side to another, subtract a gap, and shift Y along the vector. mj
 * writes Y back into the stored shape through the matrix itself. Gsj.W calls mj before returning
 * mQ(), the stored shape.
 */
using System;
namespace p{
public partial class GsR{
/// <summary>
/// Shape given at construction; mQ returns it, and mj writes Y back into it.
/// </summary>
private Rd.QW t;
/// <summary>
/// Leaves t, cpu and Y all null.
/// </summary>
protected GsR() {
}
private Gsj.jTN cpu;
private Rd.QW Y;
/// <summary>
/// Both arguments are checked before use. Y is built once here through modificationMatrix.A(),
/// which is the inverse for the eight predefined matrices, while mj passes the matrix itself, so
/// the two directions of conversion use opposite matrices.
/// </summary>
internal GsR(Gsj.jTN modificationMatrix,Rd.QW originalShape) {
if (originalShape == null)
throw new ArgumentNullException("originalShape was null");
if (modificationMatrix == null)
throw new ArgumentNullException("modificationMatrix was null");

this.t=originalShape;
this.cpu=modificationMatrix;
this.Y=originalShape.F(modificationMatrix.A());}
internal virtual void n(double first,double second) {this.Y.v(first, second);
}
internal virtual void u(double first,double second,double third,double fourth) {
this.Y.v(first, second, third, fourth);}
internal virtual void D(double first,double second,double third,double fourth) {
this.Y.x(first, second, third, fourth);}
internal virtual Gf OU(int side) {
return this.Y.h(side);}
internal virtual Gb s() {
return this.Y.M;}
internal virtual double R() {
return this.Y.e_;}
internal virtual double n() {
return this.Y.T;}
internal virtual double Q() {
return this.Y.k;}
internal virtual double j() {
// Midpoint of Y.m and Y.o; for example, 2 and 8 give 5.
return (this.Y.m+this.Y.o) * 0.5;
}
internal virtual double D() {
return (this.Y.k+this.Y.D) * 0.5;
}
internal virtual double k() {
return this.Y.m;}
internal virtual double I() {
return this.Y.o;}
internal virtual double x() {
return this.Y.D;}
internal virtual double ms() {
return this.Y.B;}
internal virtual void mn() {
this.Y.v();}
/// <summary>
/// Offset helpers: I(offset) adds to k(), A adds to Q(), u subtracts from I(), and x subtracts from
/// x().
/// </summary>
internal virtual double I(double offset) {
return this.k()+offset;}
internal virtual double A(double offset) {
return this.Q()+offset;}
internal virtual double u(double offset) {
return this.I()-offset;}
internal virtual double x(double offset) {
return this.x()-offset;}
/// <summary>
/// The merge goes into this Y only, but both shapes are then written back, so other's stored shape
/// is rewritten as well.
/// </summary>
internal virtual void Od(GsR other) {this.Y.t(((GsR)other).Y);this.mj();
((GsR)other).mj();}
/// <summary>
/// j and L move along the first axis by +d and -d, and v and B along the second by +d and -d; Q and
/// F build the (dx, dy) pair passed to k.
/// </summary>
internal virtual void j(double distance) {
this.Q(distance);}
internal virtual void B(double distance) {
this.F(-distance);}
internal virtual void F(double distance) {this.k(0,
distance);}
internal virtual void v(double distance) {
this.F(distance);}
internal virtual void L(double distance) {
this.Q(-distance);}
internal virtual void Q(double distance) {this.k(distance,
0);}
internal virtual void k(double dx,double dy) {
this.Y.n(dx, dy);}
internal virtual Rd.QW mQ() {
return this.t;}
internal virtual void mj() {
this.Y.F(this.t, this.cpu);}
/// <summary>
/// Each wrapper fixes the vector: u uses q (0,1), A uses R (1,0), B uses J (-1,0), and G and w use
/// X (0,-1). Z, IN, II and IA are the same with gap 0. Only w lets a caller set clampNegative;
/// every other wrapper passes false.
/// </summary>
internal virtual Gsj.jTj u(Gf side,double gap) {return this.G(Gsj.jTj.q, side, gap, false);
}
internal virtual Gsj.jTj A(Gf side,double gap) {
return this.G(Gsj.jTj.R, side, gap, false);}
internal virtual Gsj.jTj B(Gf side,double gap) {
return this.G(Gsj.jTj.J, side, gap, false);}
internal virtual Gsj.jTj G(Gf side,double gap) {
return this.w(side, gap, false);}
internal virtual Gsj.jTj Z(Gf side) {
return this.G(Gsj.jTj.q, side, 0, false);}
internal virtual Gsj.jTj IN(Gf side) {
return this.G(Gsj.jTj.R, side, 0, false);}
internal virtual Gsj.jTj II(Gf side) {
return this.G(Gsj.jTj.J, side, 0, false);}
internal virtual Gsj.jTj IA(Gf side) {
return this.w(side, 0, false);}
internal virtual Gsj.jTj w(Gf side,double gap,bool clampNegative) {return this.G(Gsj.jTj.X, side, gap, clampNegative);
}
/// <summary>
/// Applies the computed vector as the move and returns it, so a clamped call returns H and moves by
/// (0,0).
/// </summary>
private Gsj.jTj G(Gsj.jTj direction,Gf side,double gap,bool clampNegative) {
Gsj.jTj movement=this.P(direction, side, gap, clampNegative);
this.k(movement.x(0), movement.x(1));
return movement;
}
private Gsj.jTj P(Gsj.jTj direction,Gf side,double gap,bool clampNegative) {
// Example: mT gives 10 and the gap is 4, so distance is 6 and direction R yields a move of (6,0).
// With clamping, mT 3 and gap 5 give -2, so H is returned.
double distance=this.mT(direction, side)-gap;
if(clampNegative && distance < 0) {return Gsj.jTj.H;
}
return direction.Og(distance);}
/// <summary>
/// o() is the component sum. X and J sum to -1, so the distance is side.j(border); R and q sum to
/// +1, so it is border.j(side).
/// </summary>
internal virtual double mT(Gsj.jTj direction,Gf side) {
double distance;
if(direction.o() < 0){distance=side.j(this.OU(direction));
}else{
distance=this.OU(direction).j(side);}
return distance;
}
internal virtual double mT(int direction,Gf side) {
return this.mT(Gsj.jTj.G(direction), side);
}
/// <summary>
/// The three checks against X, R and q select side indices 0, 1 and 2; a vector passing none of
/// them gets index 3.
/// </summary>
internal virtual Gf OU(Gsj.jTj direction) {
if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.X, 321, 306))
return this.OU(0);
if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.R, 168, 219))
return this.OU(1);
if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.q, 511, 396))
return this.OU(2);
return this.OU(3);}
internal virtual Gf Iu(Gf side) {
return this.I(Gsj.jTj.R, side);
}
internal virtual Gf Ip(Gf side) {
return this.I(Gsj.jTj.q, side);}
internal virtual Gf IY(Gf side) {
return this.I(Gsj.jTj.J, side);}
internal virtual Gf Ic(Gf side) {
return this.I(Gsj.jTj.X, side);}
/// <summary>
/// Calls h or t on the passed side with this shape's border, chosen by the sign of the direction,
/// and returns that same side object.
/// </summary>
private Gf I(Gsj.jTj direction,Gf side) {
Gf border=this.OU(direction);
if(direction.o() < 0) {
side.h(border);}else{
side.t(border);}return side;
}
internal virtual void Ig(Gf side) {
this.E(Gsj.jTj.R, side);
}
internal virtual void IW(Gf side) {
this.E(Gsj.jTj.q, side);}
internal virtual void Ix(Gf side) {
this.E(Gsj.jTj.J, side);}
internal virtual void Im(Gf side) {
this.E(Gsj.jTj.X, side);}
/// <summary>
/// Mirror of I: here the border is the receiver and the passed side is the argument.
/// </summary>
private void E(Gsj.jTj direction,Gf side) {
Gf border=this.OU(direction);if(direction.o() < 0) {border.h(side);
}else{
border.t(side);}
}
/// <summary>
/// Walks the list's cursor and merges each shape it yields through Od(GsR), which writes back both
/// shapes on every step.
/// </summary>
internal virtual void Od(Wi shapes) {
WA cursor=((WP)shapes).l();
for(;cursor.d;){
GsR shape=(GsR)cursor.m();
this.Od(shape);}
}
internal virtual Gb mg() {
return this.Y.N;}
/// <summary>
/// Shifts by the targets minus ms() and mR(); for example, ms() = 3 with targetX = 10 gives dx = 7.
/// </summary>
internal virtual void j(double targetX,double targetY) {this.k(targetX-
this.ms(),
targetY-
this.mR());}
/// <summary>
/// Ij applies the R then J border updates, and IK applies q then X.
/// </summary>
internal virtual void Ij(Gf side) {this.Ig(side);
this.Ix(side);}
internal virtual void IK(Gf side) {
this.IW(side);
this.Im(side);}
/// <summary>
/// Difference of Q() and x(); mu does the same with k() and I(), so 12 and 5 give 7.
/// </summary>
internal virtual double mp() {
return this.Q()-
this.x();}
internal virtual Gsj.jTN mD() {return this.cpu;
}
internal virtual double mu() {
return this.k()-
this.I()
;}
}
}
