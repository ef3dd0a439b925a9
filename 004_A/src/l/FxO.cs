/*
 * Produces a node's box widened by margins: U gets a box from Au.H and hands it to v, which grows
 * it by four insets. The insets come from the provider registered under C when it yields a value
 * for the node, otherwise from the instance's own fields. u merges the boxes of several nodes, and
 * an empty list gives an all-zero box.
 */
using System.Security.Cryptography;
namespace l{public class FxO:dF{
private object insetsKey;private double topInset;private double bottomInset;private double leftInset;private double rightInset;private bool includeLabels;
public FxO():this(Av.H){}
public FxO(uv i):this(Av.H,i){}
/// <summary>
/// Without an inset value every side defaults to 15.
/// </summary>
public FxO(object pn){insetsKey=pn;topInset=bottomInset=leftInset=rightInset=15;}
public FxO(object pn,uv i){insetsKey=pn;topInset=i.h;bottomInset=i.a;leftInset=i.o;rightInset=i.E;}
public virtual bool x{get{return includeLabels;}set{includeLabels=value;}}
public virtual Fv U(uM layer,uA node,uu edges){Fv isBounds=Au.H(layer,layer.OF(),layer.Oi(),x);return v(layer,node,edges,isBounds);}
protected virtual Fv v(uM layer,uA node,uu edges,Fv isBounds){
double topOffset=topInset;double bottomOffset=bottomInset;double rightOffset=rightInset;double leftOffset=leftInset;
if(insetsKey!=null){Fs ccpmap=layer.xB(insetsKey);if(ccpmap!=null){uv ccp=ui.ws(ccpmap.U(node));if(ccp!=null){topOffset=ccp.h;bottomOffset=ccp.a;leftOffset=ccp.o;rightOffset=ccp.E;}}}
// With box values (100, 50, 40, 20) and all offsets 15, the result is (85, 35, 70, 50): the first
// two move back by left and top, and the last two grow by both sides.
Fv.Tb b=new Fv.Tb();b.p(isBounds.Q-leftOffset,isBounds.d-topOffset,isBounds.T+leftOffset+rightOffset,isBounds.O+topOffset+bottomOffset);return b;}
protected virtual Fv u(uM layer,uu nodes){
if(nodes.t){return new Fv.Tb(0,0,0,0);}
uY p=nodes.v();uA n=nodes.f();
Fv.Tb current=new Fv.Tb(layer.m(n),layer.v(n),layer.w(n),layer.i(n));
Fv.Tb b=new Fv.Tb(current.N,current.v,current.bz,current.P);
for(p.D();p.l;p.D()){n=p.t;current.N=layer.m(n);current.v=layer.v(n);current.bz=layer.w(n);current.P=layer.i(n);b.T(current);}
return b;}
public virtual uv I{get{return new uv(topInset,leftInset,bottomInset,rightInset);}set{topInset=value.h;leftInset=value.o;bottomInset=value.a;rightInset=value.E;}}
public virtual object C{get{return insetsKey;}set{insetsKey=value;}}
internal static void B<T0>(T0 algorithm,RSAParameters parameters,char key,short selector)where T0:RSA{
if((selector^key)-27==0){algorithm.ImportParameters(parameters);}}
}
}
