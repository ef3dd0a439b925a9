/*
 * Delegates to a CFZ core, with YFK and ZD forwarding to it; OT accepts only non-null graphs with
 * a non-null YFK.
 */
namespace A{
public
class HFZ:OP{private BM layouter;private CFZ core;public HFZ():this(new
BSZ()){}public HFZ(BM layouter){core=new CFZ();this.YFK=layouter;}public override bool OT(YFK
graph){if(graph==null||BB!=null&&!BB.OT(graph)){return false;}return this.YFK!=null;}
/// <summary>
/// BB, when set, runs on the graph before core.XT does.
/// </summary>
public override void XT(YFK graph){BM a=BB;if(a!=null)a.XT(graph);core.XT(graph);}public
virtual EOZ ZD{get{return core.ZD;}set{core.ZD=value;}}public virtual BM YFK{
get{return core.BB;}set{core.BB=value;}}}}
