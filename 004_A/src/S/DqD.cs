/*
 * Lays out a rooted tree by merging subtree contours. eh throws InvalidGraphStructureException
 * when MP.U rejects the graph. Unless the graph's h flag is set, it sorts every node's outgoing
 * edges with csf when csf is not null. It then runs U bottom-up, giving each node an Nrc that
 * holds left and right contours of Nrj entries (half width and offset to the level above) and F,
 * the node's offset from its parent. Q then runs top-down: the root gets first coordinate 0 and
 * each child gets its parent's coordinate plus F. The Nrc objects live in recorder p from
 * graph.pN(), which goes back through graph.DX(p) once every edge listed by MP.Na has been handed
 * back with graph.U.
 */
using System.Collections;
namespace S{internal sealed partial class DqD:Oq{private bC x;private KX K;private global::System.Collections.IComparer csf;private eX p;private int csg;private int csh;private double H=20;private double r=40;public DqD(){csf=new Dqe();}
/// <summary>
/// Specifies an instance that sorts the outgoing edges of a node.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public global::System.Collections.IComparer f(){return csf;}
/// <summary>
/// Specifies an instance that sorts the outgoing edges of a node.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public void a(global::System.Collections.IComparer value){csf=value;}
/// <summary>
/// Accessor pair for csh, which starts at 0 because the constructor never sets it.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public int e(){return csh;}
[global::System.Runtime.CompilerServices.SpecialName]public void a(int value){csh=value;}
/// <summary>
/// Accessor pair for csg, which also starts at 0.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public int c(){return csg;}
[global::System.Runtime.CompilerServices.SpecialName]public void b(int value){csg=value;}
/// <summary>
/// Specifies the gap that is kept between resulting nodes.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double d(){return H;}
/// <summary>
/// Specifies the gap that is kept between resulting nodes.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public void a(double value){H=value;}
/// <summary>
/// Accessor pair for r, which starts at 40.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double b(){return r;}
/// <summary>
/// In U, a leaf gets its own half width as both contours. A node with one child reuses that child's
/// contours, topped by its half width, and the child keeps F 0. Each later child is fitted against
/// the siblings merged so far: walking the merged right contour and the child's left contour level
/// by level, U keeps the smallest leftSum - rightSum - both half widths, then sets child.F = H -
/// minGap, so the tightest level ends exactly H apart. For example, a gap of 5 with H 20 gives F
/// 15. All children then shift by minus half the last child's F, which centres them under the
/// parent.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public void b(double value){r=value;}public override bool eA(KX graph){return MP.U(graph);}public override void eh(KX graph){if(!eA(graph)){throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");}eM edges=MP.Na(graph);K=graph;x=new bC(graph);RG.Q(graph);p=graph.pN();if(!((zaldaNia.jalsaTro.Algorithms.Graph)graph).h){fS();eP root=x.b();U(root);Q(x);B(x);}while(!edges.E){Dz edge=edges.v();RG.r(graph.Oi(edge));graph.U(edge);}graph.DX(p);}private void fS(){if(csf!=null){for(eR nodes=K.pL();nodes.L;nodes.h()){nodes.A.c(csf);}}}private DX[] Y(bC tree){DX[] layers=new DX[tree.c()];for(int i=0;i<layers.Length;i++){layers[i]=new DX();}tree.b();I(tree.b(),0,layers);return layers;}private void I(eP node,int level,DX[] layers){layers[level].K(node);for(eR children=node.De();children.L;children.h()){I(children.A,level+1,layers);}}private void Q(bC tree){eP root=tree.b();K.A(root,0,K.Q(root));P(root);}private void P(eP node){for(eR children=node.De();children.L;children.h()){eP child=children.A;DqD.Nrc recorder=(DqD.Nrc)p.u(child);K.A(child,K.U(node)+recorder.F,K.Q(child));P(child);}}private void U(eP node){if(x.L(node)){p.h(node,new DqD.Nrc(this,node));return;}eR t=node.De();eP u=t.A;t.h();U(u);DqD.Nrc child=(DqD.Nrc)p.u(u);DqD.Nrc nr1=new DqD.Nrc(this,child.X,child.A,0);if(!t.L){nr1.X.e(new DqD.Nrj(K.J(node)/2,0));nr1.A.e(new DqD.Nrj(K.J(node)/2,0));p.h(node,nr1);return;}while(t.L){u=t.A;t.h();U(u);child=(DqD.Nrc)p.u(u);Df rightContour=nr1.A.H();Df leftContour=child.X.H();double minGap=2147483647;double leftSum=0,rightSum=0;while(rightContour.L&&leftContour.L){DqD.Nrj rightPart=(DqD.Nrj)rightContour.N;rightContour.h();DqD.Nrj leftPart=(DqD.Nrj)leftContour.N;leftContour.h();rightSum+=rightPart.s;leftSum+=leftPart.s;minGap=DXH.S(minGap,leftSum-rightSum-rightPart.C-leftPart.C,'ǳ',502);}child.F=H-minGap;leftSum+=child.F;DqD.Nrj first=(DqD.Nrj)child.A.a;first.s=child.F;if(rightContour.L){double shift=rightSum-L(child.A);while(rightContour.L){DqD.Nrj rest=(DqD.Nrj)rightContour.N;rightContour.h();child.A.K(new DqD.Nrj(rest.C,rest.s+shift));shift=0;}}else if(leftContour.L){double shift=leftSum-L(nr1.X);while(leftContour.L){DqD.Nrj rest=(DqD.Nrj)leftContour.N;leftContour.h();nr1.X.K(new DqD.Nrj(rest.C,rest.s+shift));shift=0;}}nr1.A=child.A;}p.h(node,nr1);double center=-child.F/2;for(eR children=node.De();children.L;){eP next=children.A;children.h();DqD.Nrc moved=(DqD.Nrc)p.u(next);moved.F+=center;DqD.Nrj part=(DqD.Nrj)moved.A.a;part.s+=center;part=(DqD.Nrj)moved.X.a;part.s+=center;}nr1.X.e(new DqD.Nrj(K.J(node)/2,0));nr1.A.e(new DqD.Nrj(K.J(node)/2,0));}private double L(DX contour){double sum=0;Df parts=contour.H();while(parts.L){DqD.Nrj part=(DqD.Nrj)parts.N;sum+=part.s;parts.h();}return sum;}internal sealed class Nrj{internal double C;internal double s;internal Nrj(double halfWidth,double offset){C=halfWidth;s=offset;}public override string ToString(){return DLP.NXB.n(new object[]{"{offset:",s," hw:",C,"}"},968,967);}}internal sealed partial class Nrc{internal double F;private readonly DqD Q;internal Nrc(DqD owner):this(owner,new DX(),new DX(),0){}internal Nrc(DqD owner, eP node):this(owner){DqD.Nrj j=new DqD.Nrj(Q.K.J(node)/2,0);X.e(j);j=new DqD.Nrj(Q.K.J(node)/2,0);A.e(j);}internal Nrc(DqD owner,DX left,DX right,double offset){Q=owner;X=left;A=right;F=offset;}public override string ToString(){return XR.I<object,object>("offset=",(object)F,867,801);}}}public class Dqe:System.Collections.IComparer,Dv.NG{public virtual int Compare(object first,object second){eP sourceA=((Dz)first).J,sourceB=((Dz)second).J;KX graph=(KX)sourceA.E;return eC.De(100*(graph.U(sourceA)-graph.U(sourceB)));}public Dqe(){}}}
