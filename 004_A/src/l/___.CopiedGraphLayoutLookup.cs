/*
 * Translates nodes and edges into their counterparts in the graph wrapped by the owner's layout
 * graph (u.ac().@do()), then into layout records through DL, DU or DF. Each lookup returns null as
 * soon as any link in that chain is missing.
 */
namespace l{internal sealed class FcK: Fci{public FcK(FYi owner){u=owner;}
[System.Runtime.CompilerServices.SpecialName]public Kl a(){Fcn layoutGraph=u.ac();if(layoutGraph==null){return null;}return (Kl)layoutGraph.@do();}
public uA op(object node){if(node==null){throw new System.ArgumentNullException("Node must not be null");}Kl copy=a();if(copy==null){return null;}return copy.yv(node);}
public Fz N(object edge){if(edge==null){throw new System.ArgumentNullException("Edge must not be null");}Kl copy=a();if(copy==null){return null;}return copy.yy(edge);}
/// <summary>
/// The counterpart must belong to a graph (N set); a NullReferenceException during the lookup also
/// yields null.
/// </summary>
public FYJ op(uA node){uA copied=op((object)node);if(copied!=null&&copied.N!=null){Fcn layoutGraph=u.ac();try{return layoutGraph.DL(copied);}catch(System.NullReferenceException){return null;}}
return null;}public Fcb op(Fz edge){Fz copied=N(edge);if(copied!=null&&copied.N!=null){Fcn layoutGraph=u.ac();try{return layoutGraph.DU(copied);}catch(System.NullReferenceException){return null;}}
// Items whose N is already the wrapped graph are used directly; anything else is first mapped.
return null;}public override FYc.TVL MG(FYc layoutGraph,object item){Fz edge;if(item is Fz&&(object)((Fz)item).N==(object)a()){edge=(Fz)item;}else{edge=N(item);}if(edge==null){return null;}return layoutGraph.DF(edge);}
public override FYc.TVd Mk(FYc layoutGraph,object item){uA node;if(item is uA&&(object)((uA)item).N==(object)a()){node=(uA)item;}else{node=op(item);}if(node==null){return null;}return layoutGraph.DF(node);}}}
