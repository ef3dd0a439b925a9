/*
 * Converts layout data between a fixed frame and a frame turned by one of eight 2×2 matrices of 0
 * and ±1 entries (jTN), with jTj as the two-component vector and jTW as strategies that shift a
 * GsR along its first axis relative to a list of shapes. W stores the two Gt tables, the WO and a
 * fresh list before calling the abstract md, so o, P and L, which read those fields, depend on W
 * having set them. W then writes the result back through mj and returns the stored shape.
 * Direction codes and side flags become vectors, are multiplied by the matrix or by its inverse
 * from jTN.A(), and are mapped back.
 */
using System;
using System.Collections;
using System.Text;
namespace p{
public abstract partial class Gsj:Gih{
/// <summary>
/// Defaults to 20.0; read and written through property b.
/// </summary>
internal double cpi=20.0;
protected WO cpj;
protected readonly Gsj.jTN cpk;
protected Gt cpl;
protected Gt cpm;
/// <summary>
/// Replaced by a new WX on each W call; P adds each shape it creates here.
/// </summary>
protected Wi K;
protected Gsj(Gsj.jTN matrix){
this.cpk=matrix;}
protected abstract GsR md(Wc node,Re direction);
protected abstract Re OS(Wc node);
/// <summary>
/// Base implementation returns null.
/// </summary>
public virtual Rb lO(Rd d,WO e,Wc f) {
return null;}
/// <summary>
/// The cpj result for the edge goes back through the inverse matrix via o; a null result stays
/// null.
/// </summary>
protected virtual GQ L(GZ edge) {
return Gsj.o(cpk, cpj.fW(edge));}
internal virtual Gsh.jCQ j(GZ edge,GsR shape) {return new Gsh.jCQ(cpk,cpj,edge,shape);
}
internal virtual Gsh.jCZ c(Wc node,GsR shape) {
return new Gsh.jCZ(this.o(node),shape);}
/// <summary>
/// o builds a GsR from cpm's entry without recording it, whereas P builds one from cpl's entry and
/// adds it to K.
/// </summary>
protected virtual GsR o(Wc node) {return new GsR(cpk, (Rd.QW)((Gt)cpm).g(node));
}
protected virtual GsR P(Wc node) {GsR shape=new GsR(cpk, (Rd.QW)((Gt)cpl).g(node));this.K.Add(shape);return shape;
}
/// <summary>
/// Flags are tested in the order W, V, I, m, and a side with none of them set is returned
/// unchanged; otherwise the vector is turned by the inverse matrix and mapped to a new side.
/// </summary>
private Qh j(Qh side) {
Gsj.jTj direction;
if (side.W) {
direction=Gsj.jTj.X;
}else if (side.V) {
direction=Gsj.jTj.R;
}else if (side.I) {
direction=Gsj.jTj.q;
}else if (side.m) {
direction=Gsj.jTj.J;
}else{
return side;
}
Gsj.jTj rotated=direction.Og(cpk.A());
if (object.Equals(rotated,Gsj.jTj.X)) {
return Qh.t(Qj.s);
}else if (object.Equals(rotated,Gsj.jTj.R)) {
return Qh.t(Qj.y);
}else if (object.Equals(rotated,Gsj.jTj.q)) {
return Qh.t(Qj.G);
}else if (object.Equals(rotated,Gsj.jTj.J)) {
return Qh.t(Qj.q);
}else{
throw new System.Exception("Should not reach... "+side);}}
/// <summary>
/// Codes 0–3 become X, R, q, J and are turned by cpk; -1 and -2 pass through unturned, and any
/// other code throws. Example with cpk = R: code 1 is (1,0), which times R gives (0,-1) = X, so 0.
/// </summary>
protected virtual sbyte E(Re direction) {
Gsj.jTj vector;
switch((sbyte)direction){
case 0:
vector=Gsj.jTj.X;
break;
case 1:
vector=Gsj.jTj.R;
break;
case 2:
vector=Gsj.jTj.q;
break;
case 3:
vector=Gsj.jTj.J;
break;
case -1:
return -1;
case -2:
return -2;
default:throw new ArgumentException("Not implemented for "+(sbyte)direction);}
Gsj.jTj rotated=vector.Og(cpk);
// object.Equals falls back to reference identity because jTj does not override Equals. It matches
// because Og(matrix) builds its result through jTj.B, which returns the shared instances for unit
// vectors.
if (object.Equals(rotated,Gsj.jTj.X)) {
return 0;
}else if (object.Equals(rotated,Gsj.jTj.R)) {
return 1;
}else if (object.Equals(rotated,Gsj.jTj.q)) {
return 2;
}else if (object.Equals(rotated,Gsj.jTj.J)) {
return 3;
}else{
throw new System.Exception("Should not reach... "+(sbyte)direction);}
}
protected virtual sbyte I(Re direction) {
Gsj.jTj vector;
switch((sbyte)direction){
case 0:
vector=Gsj.jTj.X;
break;
case 1:
vector=Gsj.jTj.R;
break;
case 2:
vector=Gsj.jTj.q;
break;
case 3:
vector=Gsj.jTj.J;
break;
case -1:
return -1;
case -2:
return -2;
default:throw new ArgumentException("Not implemented for "+(sbyte)direction);}
// Same as E but turned by the inverse. With cpk = R the inverse is W: code 1 gives (0,1) = q, so
// 2, and E(2) gives back 1.
Gsj.jTj rotated=vector.Og(cpk.A());
if (object.Equals(rotated,Gsj.jTj.X)) {
return 0;
}else if (object.Equals(rotated,Gsj.jTj.R)) {
return 1;
}else if (object.Equals(rotated,Gsj.jTj.q)) {
return 2;
}else if (object.Equals(rotated,Gsj.jTj.J)) {
return 3;
}else{
throw new System.Exception("Should not reach... "+(sbyte)direction);}
}
/// <summary>
/// The fields must be assigned before md runs, because o, P and L read them; K is reset so shapes
/// from an earlier call are not kept.
/// </summary>
public virtual Rd.QW W(Gt d,Gt e,WO f,Wc g,Re h) {
cpl=e;
cpm=d;
cpj=f;
K=new WX();
// h is converted through the inverse matrix before md sees it.
GsR shape=md(g,(Re)I(h));
shape.mj();
return shape.mQ();
}
public virtual Gsj.jTN a {
get {
return cpk;}
}
/// <summary>
/// B(0,0) == 0 means the matrix swaps axes. The sign of column 1's sum, or of column 0's in the
/// other case, decides a(-1); for R, column 1 is (-1,0), whose sum is -1.
/// </summary>
public virtual IComparer mJ() {
Gij.jTe comparer;
if (cpk.B(0,0)==0) {
comparer=new Gij.jTe(true);
if (cpk.G(1).o()<0) {
comparer.a(-1);}
}else{
comparer=new Gij.jTe(false);
if (cpk.G(0).o()<0) {
comparer.a(-1);}
}
return comparer;
}
/// <summary>
/// Example: d = R, whose inverse is W, turns point (1,0) into (0,1).
/// </summary>
public static GQ o(Gsj.jTN d,GQ e) {
if (e==null) {
return null;}
Gsj.jTj vector=Gsj.jTj.B(e.t, e.x);
Gsj.jTj rotated=vector.Og(d.A());
return new GQ(rotated.x(0), rotated.x(1));
}
public virtual double b {
get {
return cpi;}
set {
cpi=value;}
}
public virtual IComparer mO() {
return mJ();}
public class jTN{
/// <summary>
/// Arguments are m00, m01, m10, m11. The product of any two of these eight is again one of them,
/// which the lookup in t depends on.
/// </summary>
public static readonly Gsj.jTN cpn=new Gsj.jTN(1,0,0,1);
/// <summary>
/// Set in the static constructor to each matrix's inverse: R and W pair up, and the rest are their
/// own inverse. Matrices built elsewhere leave it null.
/// </summary>
internal Gsj.jTN q;
public static readonly Gsj.jTN R=new Gsj.jTN(0,-1,1,0);
public static readonly Gsj.jTN H=new Gsj.jTN(-1,0,0,-1);
public static readonly Gsj.jTN W=new Gsj.jTN(0,1,-1,0);
public static readonly Gsj.jTN X=new Gsj.jTN(1,0,0,-1);
public static readonly Gsj.jTN M=new Gsj.jTN(-1,0,0,1);
public static readonly Gsj.jTN cpo=new Gsj.jTN(0,-1,-1,0);
public static readonly Gsj.jTN cpp=new Gsj.jTN(0,1,1,0);
public static readonly Wi cpq;
static jTN() {
Wi all=new WX(10);
all.Add(Gsj.jTN.cpn);
all.Add(Gsj.jTN.R);
all.Add(Gsj.jTN.H);
all.Add(Gsj.jTN.W);
all.Add(Gsj.jTN.X);
all.Add(Gsj.jTN.M);
all.Add(Gsj.jTN.cpo);
all.Add(Gsj.jTN.cpp);
cpq=ue.Q(all);
Gsj.jTN.cpn.q=Gsj.jTN.cpn;
Gsj.jTN.R.q=Gsj.jTN.W;
Gsj.jTN.W.q=Gsj.jTN.R;
Gsj.jTN.H.q=Gsj.jTN.H;
Gsj.jTN.X.q=Gsj.jTN.X;
Gsj.jTN.M.q=Gsj.jTN.M;
Gsj.jTN.cpo.q=Gsj.jTN.cpo;
Gsj.jTN.cpp.q=Gsj.jTN.cpp;}
/// <summary>
/// Returns the entry of cpq with exactly equal values and throws ArgumentException if none matches.
/// </summary>
private static Gsj.jTN t(double m00,double m01,double m10,double m11) {
int index=0;
Gsj.jTN candidate;
for(;((index)<cpq.w);index+=1){
candidate=(Gsj.jTN)cpq.H(index);
if (candidate.B(0,0)==m00) {if (candidate.B(1,0) == m10) {if (candidate.B(0,1) == m01) {
if (candidate.B(1,1) == m11) {
return candidate;}}}}
}
object[] parts={"No matrix found for the values ",m00," ",m01," ",m10," ",m11};
throw new ArgumentException(Gsy.jTf.Y(
parts,
432,
451));}
private readonly double[][] N;
/// <summary>
/// F holds the columns and cpr the rows; for example, R (0,-1,1,0) has columns (0,1) and (-1,0).
/// </summary>
internal jTN(double m00,double m01,double m10,double m11) {
this.N=new double[2][];
for(int row=0;row < 2;row+=1){
this.N[row]=new double[2];}
this.N[0][0]=m00;
this.N[0][1]=m01;
this.N[1][0]=m10;
this.N[1][1]=m11;
this.F=new Gsj.jTj[2];
this.F[0]=Gsj.jTj.A(new double[]{
this.N[0][0],
this.N[1][0]});
this.F[1]=Gsj.jTj.A(new double[]{
this.N[0][1],
this.N[1][1]});
this.cpr=new Gsj.jTj[]{
Gsj.jTj.A(this.N[0]),
Gsj.jTj.A(this.N[1])};}
internal virtual double B(int row,int column) {
return this.N[(int)row][(int)column];}
private Gsj.jTj[] F;
private Gsj.jTj[] cpr;
internal virtual Gsj.jTj x(int row) {return this.cpr[row];
}
internal virtual Gsj.jTj G(int column) {
return this.F[column];}
/// <summary>
/// Entry (i,j) is row i of this dotted with column j of d, so the result is this × d. Example: R ×
/// W gives rows (0,-1) and (1,0) against columns (0,-1) and (1,0), which is cpn.
/// </summary>
public virtual Gsj.jTN A(Gsj.jTN d) {
double m00=(double)this.x(0).Og(d.G(0));
double m01=(double)this.x(0).Og(d.G(1));
double m10=(double)this.x(1).Og(d.G(0));
double m11=(double)this.x(1).Og(d.G(1));
return Gsj.jTN.t(m00, m01, m10, m11);}
public override string ToString() {
System.Text.StringBuilder builder=new System.Text.StringBuilder("Matrix:\n");
int row=0;
for(;((row)<this.N.Length);row+=1){
double[] values=this.N[row];
builder.Append(row+": ");
int column=0;
for(;((column)<values.Length);column+=1){builder.Append(values[column]);
builder.Append(' ');}builder.Append('\n');}return builder.ToString();
}
internal virtual Gsj.jTN A() {return ((Gsj.jTN)this).q;}
/// <summary>
/// Compares row by row through the value comparison Og(object).
/// </summary>
public virtual bool P(Gsj.jTN d) {
return this.cpr[0].Og((object)(d.cpr[0])) && this.cpr[1].Og((object)(d.cpr[1]));
}
}
public abstract partial class jTW{
public static readonly Gsj.jTW t=new Gsj.jTW.jTs();
public static readonly Gsj.jTW Y=new Gsj.jTW.jTd();
public static readonly Gsj.jTW x=new Gsj.jTW.jTP();
public static readonly Gsj.jTW G=new Gsj.jTW.jTU();
public static readonly Gsj.jTW A=new Gsj.jTW.jTK();
public static readonly Gsj.jTW P=new Gsj.jTW.jTv();
public static readonly Gsj.jTW I=new Gsj.jTW.jTm();
public static readonly Gsj.jTW[] cpt;
/// <summary>
/// Receives bounds computed over the whole list by B.
/// </summary>
protected abstract void lJ(GsR shape,Wi shapes,Gb bounds,double spacing);
internal void j(GsR shape, Wi shapes, double spacing) {lJ(shape, shapes, B(shapes), spacing);}
/// <summary>
/// Returns the starting bounds unchanged for an empty list.
/// </summary>
protected static Gb B(Wi shapes) {
Gb.jH bounds=new Gb.jH(double.MaxValue,double.MaxValue,0,
0);
WA cursor=((WP)shapes).l();
for(;cursor.d;){
GsR shape=(GsR)cursor.m();
double minX=shape.I();
if (minX<bounds.co) {
// Keeps the far edge co + x fixed when co drops: co 10, x 5, minX 4 gives x 11 and co 4, with the
// far edge still at 15.
if (bounds.co!=double.MaxValue) {bounds.x+=bounds.co-minX;}
bounds.co=minX;}
double minY=shape.x();
if (minY<bounds.cp) {
if (bounds.cp!=double.MaxValue) {bounds.cq+=bounds.cp-minY;}
bounds.cp=minY;}
double maxY=shape.Q();
// The height is grown against the current top. If a later shape lowers the top, a height already
// stored is made larger by the same amount.
if (maxY>(bounds.cp + bounds.cq)) {bounds.cq=maxY-bounds.cp;}
double maxX=shape.k();
if (maxX>(bounds.co + bounds.x)) {bounds.x=maxX-bounds.co;}}
return bounds;}
protected jTW() {
}
private sealed class jTs:Gsj.jTW{
public jTs() {
}
protected override void lJ(GsR shape, Wi shapes, Gb bounds, double spacing) {
// Shifts along the first axis by bounds.a minus s().a, so the two values match.
shape.Q((-(double)shape.s().a)+
bounds.a);
}
}
private sealed class jTd:Gsj.jTW{
public jTd() {
}
protected override void lJ(GsR shape,Wi shapes,Gb bounds,double spacing) {
Wc node=shape.mQ().ET();
QP nodeLayout = (QP)(object)node.t;
double median;
// Picks the middle element or elements by position, with no sorting; with four shapes it averages
// indices 2 and 1.
if(shapes.w % 2 == 0) {
GsR upper=(GsR)shapes.H(shapes.w / 2);
GsR lower=(GsR)shapes.H(shapes.w / 2 - 1);
median=(upper.R()+lower.R())/2;
}else {
GsR middle=(GsR)shapes.H(shapes.w / 2);
median=middle.R();}
// Builds a GsZ with the inverse matrix and the node's layout, then shifts so that its e() lands on
// the median.
GsZ transformed=new GsZ(shape.mD().A(),nodeLayout.lV(node));
shape.Q((-transformed.e())+
median);}
}
private sealed class jTP:Gsj.jTW{
public jTP() {
}
protected override void lJ(GsR shape, Wi shapes, Gb bounds, double spacing) {
// Shift is the target minus I(), where the target is bounds.B - s().J - spacing.
shape.Q((-shape.I())+
bounds.B-
shape.s().J-
spacing);
}
}
private sealed class jTU:Gsj.jTW{
public jTU() {
}
protected override void lJ(GsR shape, Wi shapes, Gb bounds, double spacing) {
// Example: I() 3, bounds.D 10 and spacing 2 give a shift of 9.
shape.Q((-shape.I())+
(bounds.D+spacing));
}
}
private sealed class jTK:Gsj.jTW{
public jTK() {
}
protected override void lJ(GsR shape, Wi shapes, Gb bounds, double spacing) {
shape.Q((-shape.I())+
bounds.B);
}
}
private sealed class jTv:Gsj.jTW{
public jTv() {
}
protected override void lJ(GsR shape, Wi shapes, Gb bounds, double spacing) {
shape.Q((-shape.I())+
bounds.D-
shape.s().J);
}
}
private sealed partial class jTm:Gsj.jTW{
public jTm() {
}
}
static jTW() {
// Lists six of the seven strategies, leaving out Y (jTd), in the order t, I, x, A, P, G.
Gsj.jTW.cpt=new Gsj.jTW[]{
Gsj.jTW.t,
Gsj.jTW.I,
Gsj.jTW.x,
Gsj.jTW.A,
Gsj.jTW.P,
Gsj.jTW.G};}
}
internal sealed class jTj{
/// <summary>
/// ToString labels X, R, q and J as NORTH, EAST, SOUTH and WEST; H is the zero vector, used for a
/// clamped move.
/// </summary>
internal static readonly Gsj.jTj X=new Gsj.jTj(0,-1);
internal static readonly Gsj.jTj R=new Gsj.jTj(1,0);
internal static readonly Gsj.jTj q=new Gsj.jTj(0,1);
internal static readonly Gsj.jTj J=new Gsj.jTj(-1,0);
internal static readonly Gsj.jTj H=new Gsj.jTj(0,0);
private readonly double[] t;
/// <summary>
/// Starts as NaN; o() stores the component sum here.
/// </summary>
private double cps=System.Double.NaN;
private jTj(double[] values) {
this.t=(double[])values;}
private jTj(double dx,double dy) : this(new double[]{dx,dy})
{}
/// <summary>
/// Dot product over this vector's length; other needs at least that many components.
/// </summary>
internal double Og(Gsj.jTj other) {
double sum=0;
int index=0;
for(;((index)<this.t.Length);index+=1){
double own=(double)this.t[index];
double theirs=(double)((Gsj.jTj)other).x(index);
sum+=own*theirs;}
return sum;}
internal double x(int index) {return this.t[index];
}
/// <summary>
/// Row vector times matrix: dx is this · column 0 and dy is this · column 1. For example, (1,0) × R
/// is (0,-1), which is X.
/// </summary>
internal Gsj.jTj Og(Gsj.jTN matrix) {
double dx=(double)this.Og(matrix.G(0));
double dy=(double)this.Og(matrix.G(1));
return Gsj.jTj.B(dx, dy);}
/// <summary>
/// Value comparison through ub.c on the arrays. This is not an Equals override, so object.Equals
/// and == still compare references.
/// </summary>
public bool Og(object other) {
if(((object)this)==other) {return true;
}if(other==null) {
return false;}if(((object)this).GetType()!=((object)other).GetType()) {
return false;}Gsj.jTj vector=(Gsj.jTj)other;
return ub.c(this.t, vector.t);}
public override string ToString() {
System.Text.StringBuilder builder=new System.Text.StringBuilder("Vector:\n");
int index=0;
for(;((index)<this.t.Length);index+=1){
double value=(double)this.t[index];
builder.Append(value).Append(' ');}
if(((object)this)==Gsj.jTj.X) {builder.Append("\n NORTH");
}else if(((object)this)==Gsj.jTj.R) {
builder.Append("\n EAST");}else if(((object)this)==Gsj.jTj.q) {
builder.Append("\n SOUTH");}
else if(((object)this)==Gsj.jTj.J) {
builder.Append("\n WEST");}return builder.ToString();
}
/// <summary>
/// Goes through A, so a scaled result equal to a named vector returns that shared instance.
/// </summary>
internal Gsj.jTj Og(double factor) {
double[] scaled=new double[this.t.Length];
int index=0;
for(;((index)<this.t.Length);index+=1){
double value=(double)this.t[index];
scaled[index]=value*factor;}return Gsj.jTj.A(scaled);}
/// <summary>
/// Sum of the components; for example, X (0,-1) gives -1 and R (1,0) gives +1.
/// </summary>
internal double o() {
if(Gfy.t(this.cps, 'ɖ', 'ȋ')) {
this.cps=0;
int index=0;
for(;((index)<this.t.Length);index+=1){
this.cps+=this.t[index];}}return this.cps;
}
/// <summary>
/// Identity checks, which match only for the shared instances returned by B.
/// </summary>
internal int n() {
if(((object)this)==Gsj.jTj.X) {return 0;
}else if(((object)this)==Gsj.jTj.R) {
return 1;}else if(((object)this)==Gsj.jTj.q) {
return 2;}else if(((object)this)==Gsj.jTj.J) {
return 3;}else{
throw new System.ArgumentException("not a direction "+((object)this));}}
internal static Gsj.jTj G(int direction) {if(direction==0) {
return Gsj.jTj.X;}else if(direction==1) {
return Gsj.jTj.R;
}else if(direction==2) {return Gsj.jTj.q;
}else if(direction==3) {return Gsj.jTj.J;
}else{throw new System.ArgumentException("Invalid direction "+direction);}}
internal static Gsj.jTj A(double[] values) {if (values.Length == 2) {
double dx=(double)values[0];
double dy=(double)values[1];
return Gsj.jTj.B(dx, dy);
}return new Gsj.jTj(values);}
/// <summary>
/// Returns the shared instance for (0,0) and the four unit vectors, which keeps every identity
/// comparison on jTj consistent; any other pair gets a new object.
/// </summary>
internal static Gsj.jTj B(double dx,double dy) {
if (Gsj.jTj.H.t[0] == dx && Gsj.jTj.H.t[1] == dy) {
return Gsj.jTj.H;
}else if (Gsj.jTj.X.t[0] == dx && Gsj.jTj.X.t[1] == dy) {
return Gsj.jTj.X;
}else if (Gsj.jTj.R.t[0] == dx && Gsj.jTj.R.t[1] == dy) {
return Gsj.jTj.R;
}else if (Gsj.jTj.q.t[0] == dx && Gsj.jTj.q.t[1] == dy) {
return Gsj.jTj.q;
}else if (Gsj.jTj.J.t[0] == dx && Gsj.jTj.J.t[1] == dy) {
return Gsj.jTj.J;
}else {
return new Gsj.jTj(dx,dy);}}
internal static Gsj.jTj P(GQ point) {
return Gsj.jTj.B(point.t, point.x);}
}
}
}
