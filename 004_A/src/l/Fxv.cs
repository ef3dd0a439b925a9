/*
 * Before o.xV or Ye runs, Prepare walks groups from the top, collects each group the provider
 * under J accepts, and hides the nodes wrapper.E gives for them, while non-fixed groups are
 * searched further down. Both xV and xn call w afterwards, xn inside finally so w runs even when
 * Ye throws. GroupMover shifts a fixed group's nodes toward the group's position plus a stored
 * offset.
 */
namespace l{public partial class Fxv:Yb{
private Yh hider;private us nodeData;private us edgeData;private us offsets;private Fs storedFirstProvider;private Fs storedSecondProvider;private Fs selectionProvider;private sbyte mode;private cA layoutAlgorithm;
public Fxv(){}
public Fxv(cA layout):base(layout){}
public virtual Fxx S{get{return(Fxx)mode;}set{this.mode=(sbyte)value;}}
public virtual cA f{get{if(this.layoutAlgorithm==null){this.layoutAlgorithm=this.R();}return this.layoutAlgorithm;}set{this.layoutAlgorithm=value;}}
public override bool xV(uM graph){if(o!=null){Prepare(graph);bool b=o.xV(graph);w(graph);return b;}return true;}
public override void xn(uM graph){if(o!=null){Prepare(graph);try{Ye(graph);}finally{w(graph);}}}
internal virtual void Prepare(uM graph){
hider=new Yh(graph);nodeData=new Yg();edgeData=new Yg();offsets=new Yg();
Jg wrapper=new Jg(graph);
Fs fixedNodeMap=graph.xB(J);
// Without that provider every group counts as fixed.
if(fixedNodeMap==null)fixedNodeMap=new AcceptAllProvider();
bool[] allFixed={true};
uu selected=new uu();
VisitGroups(wrapper,new TLP(this,fixedNodeMap,selected,allFixed,wrapper,graph));
uu hidden=new uu();
for(uY i=selected.v();i.l;i.D()){hidden.p(wrapper.E(i.t));}
for(uY j=hidden.v();j.l;j.D()){hider.Yx(j.t);}
wrapper.b();
selectionProvider=graph.xB(Av.B);storedFirstProvider=graph.xB(Av.u);storedSecondProvider=graph.xB(Av.l);
// Providers are read before any change. If some group is not fixed, an existing selection provider
// is replaced by one that excludes fixed nodes; if all are fixed, all three keyed providers are
// removed.
if(!allFixed[0]){if(selectionProvider!=null){graph.h(Av.B,new FreeSelectionProvider(this,fixedNodeMap));}}
else{graph.wj(Av.B);graph.wj(Av.u);graph.wj(Av.l);}
}
/// <summary>
/// True only when the map yields an Ap whose J is set; a null map or any other value gives false.
/// </summary>
internal virtual bool IsFixed(Fz edge,Fs fixedNodeMap){if(fixedNodeMap==null){return false;}if(!(fixedNodeMap.U(edge)is Ap)){return false;}return((Ap)fixedNodeMap.U(edge)).J;}
/// <summary>
/// The worklist starts with the top-level children that wrapper.i accepts; an accepted group is
/// handled by kZ and not searched further, while a rejected one adds its accepted children.
/// </summary>
private void VisitGroups(Jg wrapper,IGroupVisitor nodeTester){
uu q=new uu();
for(uY i5=wrapper.X(wrapper.x).v();i5.l;i5.D()){uA n=i5.t;if(wrapper.i(n)){q.Add(n);}}
while(!q.t){
uA n=q.d();
if(nodeTester.kr(n)){nodeTester.kZ(n);}
else{uY children=wrapper.X(n).v();children.T();while(children.l){uA t=children.t;if(wrapper.i(t)){q.F(t);}children.S();}}
}
}
public static readonly object J=@"y.layout.grouping.FixedGroupLayoutStage.FIXED_GROUP_NODES_DPKEY";
public static readonly object G=@"y.layout.grouping.FixedGroupLayoutStage.INTER_EDGES_DPKEY";
private sealed class AcceptAllProvider:Yu{public AcceptAllProvider(){}public override object U(object dataHolder){return true;}public override bool r(object node){return true;}}
private sealed partial class TLP:IGroupVisitor{
private readonly Fs fixedProvider;private readonly bool[] result;private readonly Jg wrapper;private readonly uM graph;private readonly Fxv owner;
public TLP(Fxv owner,Fs finalFixedNodesMap,uu sel,bool[] allFixed,Jg wrapper,uM graph){this.owner=owner;this.fixedProvider=finalFixedNodesMap;this.N=sel;this.result=allFixed;this.wrapper=wrapper;this.graph=graph;}
public bool kr(uA n){if(fixedProvider.r(n)){this.N.Add(n);return true;}result[0]=false;return false;}
}
private sealed class FreeSelectionProvider:Yu{
private readonly Fs selection;private readonly Fs fixedNodes;private readonly Fxv owner;
public FreeSelectionProvider(Fxv owner,Fs finalFixedNodesMap){this.owner=owner;this.fixedNodes=finalFixedNodesMap;this.selection=owner.selectionProvider;}
public override object U(object dataHolder){return r(dataHolder);}
/// <summary>
/// A node stays selected only when the stored selection has it and it is not fixed.
/// </summary>
public override bool r(object node){return selection.r(node)&&!fixedNodes.r(node);}
}
private sealed class GroupMover:IGroupVisitor{
private readonly Fs fixedProvider;private readonly uM graph;private readonly Jg wrapper;private readonly Fxv owner;
public GroupMover(Fxv owner,uM graph,Jg wrapper){this.owner=owner;this.graph=graph;this.wrapper=wrapper;Fs provider=graph.xB(Fxv.J);this.fixedProvider=provider==null?new DefaultProvider():provider;}
public bool kr(uA n){return fixedProvider.r(n);}
/// <summary>
/// The shift passed to Au.j is group position plus offset minus the children's box corner: group
/// (100, 50), offset (10, 20) and corner (90, 40) give (20, 30). offsets must hold an Fc for each
/// handled group.
/// </summary>
public void kZ(uA n){uu children=wrapper.E(n);Fc offset=(Fc)owner.offsets.xq(n);Fv bounds=Au.H(graph,children.v());Au.j(graph,children.v(),graph.m(n)+offset.az-bounds.Q,graph.v(n)+offset.ba-bounds.d);}
private sealed class DefaultProvider:Yu{public DefaultProvider(){}public override object U(object dataHolder){return true;}public override bool r(object node){return true;}}
}
private interface IGroupVisitor{bool kr(uA n);void kZ(uA n);}
}
}
