namespace S{/// <summary>
/// Decorator object that limits the bounding box determined by another algorithm to the bounding
/// box of only the nodes.
/// </summary>
internal sealed partial class DqK:av{
/// <summary>
/// Creates a new instance decorating a specified algorithm.
/// </summary>
public DqK(av decoratedAlgorithm,eP root,eK edges,eX matrixRecorder,eX nodeRecorder,ey insets){U=decoratedAlgorithm;Y=root;q=matrixRecorder;p=edges;w=nodeRecorder;
// Nested decorators are unwrapped so a() always returns the innermost algorithm rather than
// another DqK. Missing insets become zero margins.
if(decoratedAlgorithm is DqK){S=((DqK)(object)decoratedAlgorithm).a();}else{S=decoratedAlgorithm;}if(insets==null){N=new ey(0,0,0,0);}else{N=insets;}}private av U;private ey N;private eP Y;private eX q;private eX w;private av S;
[global::System.Runtime.CompilerServices.SpecialName]public av a(){return S;}
/// <summary>
/// Propagates the function call to the decorated algorithm.
/// </summary>
public void Rj(eP forbidden,Kq defaultMatrix){U.Rj(forbidden,defaultMatrix);}
/// <summary>
/// Propagates the function call to the decorated algorithm.
/// </summary>
public aC.KM b(Db boundsPack,Db bounds,KX graph,eP node,aG childConstraint){aC.KM rbPack=U.b(boundsPack,bounds,graph,node,childConstraint);Da bbn=H(graph,node,rbPack);rbPack.H(bbn.c_,bbn.D,((Dy)bbn).L,((Dy)bbn).D);w.h(Y,node);graph.H(Y,bbn.dn,bbn.dr);graph.T(Y,bbn.cy-rbPack.G,bbn.N-rbPack.b);return rbPack;}private Da H(KX graph,eP root,aC.KM rootBounds){Da result=null;for(eR outEdges=p.H();outEdges.L;){eP target=outEdges.A;if(target!=Y){DR location;if(target.E!=null){location=L(target,root,graph,rootBounds);}else{eP original=(eP)w.u(target);DR beTarget=L(original,root,graph,rootBounds);DR neRoot=graph.F(target);location=DR.N(beTarget,neRoot);}result=c(result,new Da(location,graph.r(target)));}outEdges.h();}result=new Da(result.c_-N.n,result.D-N.O,((Dy)result).L+N.n+N.S,((Dy)result).D+N.O+N.F);return result;}private DR L(eP node,eP root,KX graph,aC.KM rootBounds){
// Sums the translations of the nodes between node and root; the last step before the root uses the
// root matrix differently (G minus bis) than the inner steps, which add bis directly.
DR result;if(node==root){result=new DR(rootBounds.G,rootBounds.b);}else{double tx=0,ty=0;eP walker=node.H.c;while(walker!=root){eP subwalker=walker.H.c;aC.KM rb=L(walker);if(subwalker!=root){tx+=rb.bis;ty+=rb.bit;}else{tx+=rb.G-rb.bis;ty+=rb.b-rb.bit;}walker=subwalker;}RR rn=graph.Oh(node);result=new DR(rn.A+tx,rn.L+ty);}return result;}private aC.KM L(eP forNode){return (aC.KM)q.u(forNode);}
/// <summary>
/// Merges the two given bounding boxes so that the resulting one encloses both boxes.
/// </summary>
private Da c(Da part1Bounds,Da part2Bounds){if(part1Bounds==null){return part2Bounds;}if(part2Bounds==null){return part1Bounds;}double minX=DXH.S(part1Bounds.c_,part2Bounds.c_,'ʱ',692);double maxX=PR.x(part1Bounds.c_+((Dy)part1Bounds).L,part2Bounds.c_+((Dy)part2Bounds).L,617,527);double minY=DXH.S(part1Bounds.D,part2Bounds.D,'ÿ',250);double maxY=PR.x(part1Bounds.D+((Dy)part1Bounds).D,part2Bounds.D+((Dy)part2Bounds).D,129,231);return new Da(minX,minY,maxX-minX,maxY-minY);
}
/// <summary>
/// Propagates the function call to the decorated algorithm.
/// </summary>
public aT OV(aC boundsSet,KX graph,eP root){return U.OV(boundsSet,graph,root);}}}
