/*
 * Builds a cycle that passes through the nodes of a graph. S first removes the node picked by a
 * degree-keyed queue, one at a time, until three remain. Before each removal it adds edges among
 * that node's neighbors. It then reads a cycle from the reduced graph, restores the graph and
 * removes the added edges. The second S overload then inserts each node that is still off the
 * cycle next to a neighbor on the cycle. T decides, through the two preserve flags, which edges
 * PEE collects before this runs.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A{internal class BPS:ZEE{
internal zaldaNia.jalsaTro.Algorithms.Graph currentGraph;internal bool preserveEdges;internal bool preserveEdgesAllowed;
public BPS():base(){
preserveEdges=false;preserveEdgesAllowed=false;
}public virtual REE T(zaldaNia.jalsaTro.Algorithms.Graph graph){
currentGraph=graph;UBE hiddenEdges=new UBE();
// The flags keep the rule that preserveEdges implies preserveEdgesAllowed, so a true P() always
// follows a true L().
if(!L()){hiddenEdges=PEE.P(graph);}
if(!P()){hiddenEdges.BS(PEE.V(graph));}
VSE cycle=this.S();
// Each collected edge goes to ME only after the cycle is built, so the edges PEE collected are
// handled only once the cycle is complete.
while(!hiddenEdges.G){graph.ME(hiddenEdges.US());}
return cycle.OS();}[System.Runtime.CompilerServices.SpecialName]public virtual bool L(){return preserveEdgesAllowed;}
[System.Runtime.CompilerServices.SpecialName]public virtual void P(bool value){preserveEdgesAllowed=value;if(!preserveEdgesAllowed){preserveEdges=false;}}
[System.Runtime.CompilerServices.SpecialName]public virtual bool P(){return preserveEdges;}
[System.Runtime.CompilerServices.SpecialName]public virtual void S(bool value){preserveEdges=value;if(preserveEdges){preserveEdgesAllowed=true;}}
internal virtual VSE S(){
// A graph with fewer than three nodes is returned as a sequence of all its nodes.
if(currentGraph.BS<3){return new VSE(currentGraph.IS());}
IEE labels=currentGraph.XS();IEE covered=currentGraph.XS();XBE addedEdges=currentGraph.BC();
// Degrees are the keys, and the graph's maximum degree from S(graph) is passed as the upper bound.
JDC queue=new JDC(currentGraph,new DegreeProvider(),0,S(currentGraph));
int remaining=currentGraph.BS;UBE allEdges=new UBE();UBE roundEdges=new UBE();
KDC hider=new KDC(currentGraph);
while(remaining>3){
KSE node=queue.PE();
// Each round's label equals the current remaining count, which is unique, so labels left from
// earlier rounds never match and the labels map never needs clearing.
int? label=remaining;
for(REE cursor=node.HE();cursor.O;cursor.G()){labels.H(cursor.RE,label);covered.U(cursor.RE,false);}
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
for(YBE edges=neighbor.JE();edges.O;edges.G()){
ABE edge=edges.PE;
if(labels.J(edge.G)==remaining){roundEdges.M(edge);covered.U(edge.O,true);covered.U(edge.G,true);}}}
// The node's neighbors need at least degree minus one edges among them. Uncovered neighbors are
// first paired off. A leftover one is joined to a non-adjacent neighbor. Finally the lowest-degree
// neighbor is linked to the others until the count is met.
if(roundEdges.Count<node.KE-1){
KSE pending=null;
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
if(labels.J(neighbor)==remaining&&!covered.M(neighbor)){
if(pending!=null){ABE edge=currentGraph.ZE(pending,neighbor);addedEdges.U(edge,true);roundEdges.M(edge);pending=null;}
else{pending=neighbor;}}}
if(pending!=null){
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
if(neighbor!=pending&&neighbor.WE(pending)==null){ABE edge=currentGraph.ZE(pending,neighbor);addedEdges.U(edge,true);roundEdges.M(edge);break;}}}
if(roundEdges.Count<node.KE-1){
int minDegree=int.MaxValue;KSE minNode=null;
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
if(neighbor.KE<minDegree){minNode=neighbor;minDegree=neighbor.KE;}}
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
if(minNode.WE(neighbor)==null&&minNode!=neighbor){
ABE edge=currentGraph.ZE(minNode,neighbor);addedEdges.U(edge,true);roundEdges.M(edge);
if(roundEdges.Count>=node.KE-1){break;}}}}}
// The neighbors' degrees change once the node is hidden, so the neighbors are passed to queue.RE,
// and both ends of each added edge are passed to queue.TE.
for(REE cursor=node.HE();cursor.O;cursor.G()){queue.RE(cursor.RE);}
for(YBE edges=roundEdges.DS();edges.O;edges.G()){
ABE edge=edges.PE;
if(addedEdges.M(edge)){queue.TE(edge.O);queue.TE(edge.G);}}
allEdges.BS(roundEdges);
hider.J(node);
remaining--;
}
hider.Q();
queue.O();
for(YBE edges=allEdges.DS();edges.O;edges.G()){
ABE edge=edges.PE;
if(edge.H!=null){
if(addedEdges.M(edge)){currentGraph.ME(edge);}
else{currentGraph.YE(edge);}}}
UBE cycleEdges=HSE.P(currentGraph);
VSE cycle=new VSE();
// If the first edge shares its O end with the second, the walk starts from its G end, so that
// following the first edge lands on the shared node.
ABE first=(ABE)cycleEdges.PE(0);ABE second=(ABE)cycleEdges.PE(1);
KSE current=null;
if(first.O==second.O||first.O==second.G){current=first.G;}
else{current=first.O;}
cycle.M(current);
for(YBE edges=cycleEdges.DS();edges.O;edges.G()){
ABE edge=edges.PE;
current=edge.W(current);
cycle.M(current);}
for(YBE edges=allEdges.DS();edges.O;edges.G()){
ABE edge=edges.PE;
if(!addedEdges.M(edge)&&edge.H==null){currentGraph.OE(edge);}}
currentGraph.EC(covered);
currentGraph.SC(addedEdges);
currentGraph.EC(labels);
S(cycle);
return cycle;}
internal virtual void S(VSE cycle){
// Each cycle node is mapped to its list cell. The queue is keyed by how many neighbors a node has
// on the cycle, and CycleNeighborCountProvider.M takes a node as a queue member only while it is
// off the cycle. The chosen node goes beside its first neighbor on the cycle, with the call picked
// by whether it is adjacent to that neighbor's successor.
if(cycle.Count<currentGraph.BS){
IEE cells=currentGraph.XS();QEE cell=cycle.LE;
while(cell!=null){KSE node=(KSE)cell.K;cells.H(node,cell);cell=cell.T();}
JDC queue=new JDC(currentGraph,new CycleNeighborCountProvider(cells),0,cycle.Count,new CycleNeighborCountProvider(cells));
while(!queue.I){
KSE node=queue.LE();
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
if(cells.Q(neighbor)!=null){
QEE neighborCell=(QEE)cells.Q(neighbor);
KSE next=(KSE)cycle.VE(neighborCell).K;
QEE inserted;
if(node.WE(next)==null){inserted=cycle.O(node,neighborCell);}
else{inserted=cycle.J(node,neighborCell);}
cells.H(node,inserted);
break;}}
for(REE cursor=node.HE();cursor.O;cursor.G()){
KSE neighbor=cursor.RE;
// Neighbors still off the cycle are passed to queue.TE because their count of neighbors on the
// cycle may have grown.
if(cells.Q(neighbor)==null){queue.TE(neighbor);}}}
currentGraph.EC(cells);
queue.O();}}
internal virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph){
int maxDegree=0;REE cursor=graph.IS();
// An empty graph yields 0.
while(cursor.O){maxDegree=System.Math.Max(maxDegree,cursor.RE.KE);cursor.G();}
return maxDegree;}
internal class CycleNeighborCountProvider:PO{
internal IEE cells;
internal CycleNeighborCountProvider(IEE cells):base(){
this.cells=cells;}
public override int J(object item){
int count=0;
for(REE cursor=((KSE)item).HE();cursor.O;cursor.G()){
if(cells.Q(cursor.RE)!=null){count++;}}
return count;
}
public override bool M(object item){
return cells.Q((KSE)item)==null;
}
}
internal class DegreeProvider:PO{
public DegreeProvider():base(){
}public override int J(object item){
return ((KSE)item).KE;
}
}
}
}
