using System.Collections.Generic;
using A;

namespace zaldaNia.jalsaTro.Algorithms{
//<p>Graph serves as base implementation of a directed graph. Nodes and edges
//are kept in lists, each node keeps the lists of its incident edges.</p>
//<p>Graph allows parallel edges and self loops.</p>
[System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=false, StripAfterObfuscation=false)]
[System.ComponentModel.LicenseProvider(typeof(FUE))]
public class Graph:OX
{
internal ASS P;
internal ASS L;
internal bool T;
internal bool R;
private OSS nodeOSF;
private OSS edgeOSF;

//named data providers registered with this graph
private VAC dataProviders;

RBE.BBE graphFactory;
private static readonly RBE.BBE defaultFactory;

//registered structure listeners, null if there are none
IES structureListeners;

static Graph()
{
    defaultFactory=new DefaultGraphFactory();
}

//<p>Create an empty instance of Graph.</p>
public Graph()
{
// Stays true when a LicenseException is thrown, because that exception is swallowed below.
bool droppedAllDemos=true;
try
{
KU.PU context;
// Only validates through LicenseManager when KU.S() allows it; otherwise a null licence string is
// passed to KU.P.
if(KU.S()){
System.ComponentModel.License license=System.ComponentModel.LicenseManager.Validate(typeof(Graph),this);
if(license!=null){
context=KU.P(license.ToString());
// The licence is disposed once its string has been passed to KU.P.
license.Dispose();
}else{
context=KU.P((string)null);
}
}else{
context=KU.P((string)null);
}
droppedAllDemos=context.P()==KU.LU.S;
}catch(System.ComponentModel.LicenseException){
}
P=new ASS();
L=new ASS();
nodeOSF=new OSS(3,5);
edgeOSF=new OSS(3,5);
T=false;
R=false;
dataProviders=new VAC(11);
// Static field: each newly constructed graph overwrites the value for every ASS instance.
ASS.wn=droppedAllDemos;
}

//<p>Create a copy of <tt>graph</tt>.</p>
public Graph(Graph graph) : this(graph, (JU) graph.IS() ){}

//<p>Create a copy of <tt>graph</tt> considering only the given nodes.</p>
public Graph(Graph graph, JU nodes):this()
{
// this() has already created fresh OSS instances; they are replaced here by copies taken from the
// source graph.
this.nodeOSF=graph.nodeOSF.L();
this.edgeOSF=graph.edgeOSF.L();
IEE nodeOwner=graph.XS();

// Consumes the given cursor. Each original node is mapped to its copy through nodeOwner, so edges
// can be resolved below.
while(nodes.O){
    KSE node=(KSE)nodes.SE;
    KSE newNode=node.J(this);
    nodeOwner.H(node,newNode);
    this.nodeOSF.S(node,newNode);
    nodes.G();
}//while

for(YBE edges=graph.ZS();edges.O;edges.G()){
    ABE edge=edges.PE;
    //filter edges belonging to unknown nodes
    KSE source=(KSE)nodeOwner.Q(edge.O);
    KSE target=(KSE)nodeOwner.Q(edge.G);
    // Edges with an endpoint outside the copied nodes have no mapped copy and are skipped.
    if(source==null ||target==null) continue;

    ABE newEdge=edge.J(this,source,target);
    this.edgeOSF.S(edge,newEdge);
}//for

// Listeners are cloned only when the source has some, so the null-means-none rule still holds.
if(graph.structureListeners!=null){
    this.structureListeners=(IES)graph.structureListeners.Clone();
}
// The new graph receives a clone of the source graph's provider table.
this.dataProviders=(VAC)graph.dataProviders.Clone();
// Hands the node-mapping owner back to the source graph after copying.
graph.EC(nodeOwner);
}

public virtual RBE.BBE FE{
    get{
        // Created lazily, so an override of VE is consulted on first access rather than in the
        // constructor.
        if(graphFactory==null) graphFactory=VE();
        return graphFactory;
    }
    set{graphFactory=value;}
}

protected virtual RBE.BBE VE()
{
return defaultFactory;
}
protected bool DP(){
// False both when there are no listeners and when the listener set is frozen.
return this.structureListeners!=null && !this.structureListeners.IsFrozen;
}

//<p>Returns a copy of this graph.</p>
public virtual Graph AE(){return new Graph(this);}

//<p>Creates and adds a node to this graph.</p>
public virtual KSE IE(){
    KSE ret= new KSE(this);
    if(this.structureListeners!=null ){
        this.WS(TEE.F(this,ret));
    }
    return ret;
}

//<p>Creates a new edge in this graph with endpoints <tt>source</tt> and <tt>target</tt>.</p>
public virtual ABE ZE(KSE source,KSE target)
{
    return ZE(source,null,target,null,EEE.P,EEE.P);
}

//<p>Creates a new edge in this graph with endpoints <tt>source</tt> and <tt>target</tt>,
//placed relative to the given edges in the incidence lists.</p>
public virtual ABE ZE(KSE source,ABE pred,KSE target, ABE succ,EEE srcPlacement,EEE tgtPlacement)
{
    ABE ret=new ABE(this,source,pred,target,succ,srcPlacement,tgtPlacement);
    if(this.structureListeners!=null){
        this.WS(TEE.V(this,ret));
    }
    return ret;
}

//<p>Removes <tt>node</tt> and all its incident edges from this graph.</p>
public virtual void QE(KSE node)
{
this.RemoveNodeInternal(node);
}
private void RemoveNodeInternal(KSE node)
{
// The ownership check comes before any event, so a foreign node throws without notifying
// listeners.
if(node.H!=this){
    throw new System.ArgumentException("Node not in this graph.");
}
if(this.structureListeners!=null){
// Brackets the whole removal in begin and end events, so the per-edge events fired by ME are
// nested inside one change.
this.OS();
this.WS(TEE.L(this,node));
}
ABE edge;
// Removes incident edges until both lists are empty. Each goes through the virtual ME, so
// overrides and their events apply per edge.
while((edge=node.L)!=null){
ME(edge);
}
while((edge=node.P)!=null){
ME(edge);
}
this.P.L(node);
node.S=null;
// Marks node indices as stale; RC renumbers them and clears the flag.
this.T=true;
if(this.structureListeners!=null){
this.WS(TEE.P(this,node));
this.GS();
}
}

//<p>Removes <tt>edge</tt> from this graph.</p>
public virtual void ME(ABE edge)
{
this.RemoveEdgeInternal(edge);
}
private void RemoveEdgeInternal(ABE edge)
{
if(edge.H!=this){
throw new System.ArgumentException("edge is not in graph");
}
if(this.structureListeners!=null){
// The pre-removal event fires while the edge is still linked, so listeners can see its endpoints.
this.WS(TEE.I(this,edge));
}
KSE source=edge.O;
KSE target=edge.G;
this.UnlinkFromAdjacencyLists(edge,source,target);
this.L.L(edge);
edge.LE(null);
// Marks edge indices as stale; KC renumbers them and clears the flag.
this.R=true;
if(this.structureListeners!=null){
this.WS(TEE.F(this,edge));
}
}

//<p>Inserts <tt>node</tt> into this graph.</p>
public virtual void DE(KSE node)
{
if(node.H!=null){
throw new System.ArgumentException("Node "+node+" already in a graph!!!");
}
// The index is the count before insertion, so the new node takes the next free index at the end.
node.V=this.P.L();
node.LE(this);
node.EE();
// Grows the node's slot array when it is shorter than the graph's current slot width.
if(((KBE)node).L.Length<this.nodeOSF.wv){
this.nodeOSF.S(node,((KBE)node).L.Length,this.nodeOSF.wv);
}
this.P.K(node);
this.T=true;
if(this.structureListeners!=null){
this.WS(TEE.S(this,node));
}
}

//<p>Inserts <tt>edge</tt> into this graph connecting its source and target.</p>
public virtual void JE(ABE edge)
{
if(edge.H!=null){
throw new System.ArgumentException("Edge "+edge+" already in a graph!!!");
}else if(edge.O.H!=this){
throw new System.ArgumentException("Source of edge "+edge+" not in graph");
}else if(edge.G.H!=this){
throw new System.ArgumentException("Target of edge "+edge+" not in graph");
}
if(((KBE)edge).L.Length<this.edgeOSF.wv){
this.edgeOSF.S(edge,((KBE)edge).L.Length,this.edgeOSF.wv);
}
// Reinserts next to edge.Z() when that edge still belongs to this graph; otherwise the edge is
// appended at the end.
if(edge.Z()!=null && ((ABE)edge.Z()).H==this){
this.L.S(edge,edge.Z(),1);
}else{
this.L.K(edge);
}
edge.LE(this);
edge.EE();
// update node lists
this.InsertIntoAdjacencyLists(edge,edge.O,null,edge.G,null,0,0);
this.R=true;
if(this.structureListeners!=null){
this.WS(TEE.L(this,edge));
}
}

//<p>Moves edge e1 relative to e2 and e3 in the incidence lists of its
//current source and target nodes.</p>
public virtual void HE(ABE e1,ABE e2,ABE e3,EEE src , EEE tgt ){
HE(e1,e1.O,e2,src,e1.G,e3,tgt);
}

//<p>Moves edge e1 relative to e2 and e3 in the incidence lists of
//the specified source and target nodes.
//e2 and e3 may be null, then <tt>src</tt> and <tt>tgt</tt> are the new endpoints.
//No integrity checking is done.</p>
public virtual void HE(ABE e1,KSE src,ABE e2,EEE pos_src, KSE tgt,ABE e3, EEE pos_tgt ){
if(this.structureListeners!=null){
this.WS(new TEE(this,SEE.I,e1));
}
KSE oldSource=e1.O;
KSE oldTarget=e1.G;
// An edge cannot be placed relative to itself, so the neighbour on the side chosen by pos_src is
// used instead. This must happen before unlinking.
if(e1==e2){
    e2=pos_src==default(EEE)?e2.NE:e2.SE;
}
// Same substitution for the target side, using pos_tgt.
if(e1==e3){
    e3=pos_tgt==default(EEE)?e3.PE:e3.CE;
}
this.UnlinkFromAdjacencyLists(e1,oldSource,oldTarget);
// A reference edge, when given, fixes the endpoint: the source of e2 or the target of e3. The
// explicit node is used only when the reference is null.
if(e2!=null) e1.R=e2.O;
else e1.R=src;
if(e3!=null) e1.K=e3.G;
else e1.K=tgt;
this.InsertIntoAdjacencyLists(e1,e1.R,e2,e1.K,e3,(int)pos_src,(int)pos_tgt);
if(this.structureListeners!=null){
this.WS(new TEE(this,SEE.Z,e1));
}
}

//<p>Changes the endpoints of edge e1 to <tt>src</tt> and <tt>tgt</tt>.
//No integrity checking is done.</p>
public virtual void HE(ABE e1,KSE src ,KSE tgt){
if(this.structureListeners!=null){
this.WS(new TEE(this,SEE.I,e1));
}
KSE oldSource=e1.O;
KSE oldTarget=e1.G;
// An edge that is in no graph has no incidence lists, so only its endpoints are set.
if(e1.H!=null){
// Relinks only the endpoints that actually change; a self-assignment would otherwise unlink and
// relink for nothing.
if(oldSource!=src){
oldSource.TS(e1);
e1.R=src;
src.ES(e1);
}
if(oldTarget!=tgt){
oldTarget.RS(e1);
e1.K=tgt;
tgt.NS(e1);
}
}else{
e1.R=src;
e1.K=tgt;
}
if(this.structureListeners!=null){
this.WS(new TEE(this,SEE.Z,e1));
}
}

//<p>Reverses the direction of <tt>edge</tt>.</p>
public virtual void UE(ABE edge) {
// Swaps the endpoints by calling HE with target and source exchanged.
HE(edge, edge.G, edge.O );
}

//<p>Removes <tt>edge</tt> without notifying the listeners.</p>
public virtual void YE(ABE edge){
IES backup=this.structureListeners;
// Nulling the field silences every listener check inside the call; the field is restored
// afterwards.
this.structureListeners=null;
this.RemoveEdgeInternal(edge);
this.structureListeners=backup;
}

//<p>Inserts <tt>edge</tt> without notifying the listeners.</p>
public virtual void OE(ABE edge){
IES backup=this.structureListeners;
this.structureListeners=null;
JE(edge);
this.structureListeners=backup;
}

//<p>Removes <tt>node</tt> without notifying the listeners.</p>
public virtual void YE(KSE node){
IES backup=this.structureListeners;
this.structureListeners=null;
// Goes through the virtual QE, so subclass behaviour still applies while events are suppressed.
this.QE(node);
this.structureListeners=backup;
}

//<p>Inserts <tt>node</tt> without notifying the listeners.</p>
public virtual void OE(KSE node){
IES backup=this.structureListeners;
this.structureListeners=null;
this.DE(node);
this.structureListeners=backup;
}

//<p>Moves <tt>node</tt> to the end of the node list. Its edges are not affected.</p>
public virtual void GE(KSE node)
{
if(node.H!=this){
throw new System.ArgumentException("Node not in this graph.");
}
// Unlink and reappend. Because only list order changes, incidence lists are untouched, but indices
// become stale.
this.P.L(node);
this.P.K(node);
this.T=true;
}

//<p>Moves <tt>node</tt> to the front of the node list. Its edges are not affected.</p>
public virtual void WE(KSE node)
{
if(node.H!=this){
throw new System.ArgumentException("Node not in this graph.");
}
this.P.L(node);
this.P.S(node,this.P.K(),1);
this.T=true;
}

//<p>Moves <tt>edge</tt> to the end of the edge list.</p>
public virtual void GE(ABE edge)
{
if(edge.H!=this){
throw new System.ArgumentException("Edge not in this graph.");
}
this.L.L(edge);
this.L.K(edge);
this.R=true;
}

//<p>Moves <tt>edge</tt> to the front of the edge list.</p>
public virtual void WE(ABE edge)
{
if(edge.H!=this){
throw new System.ArgumentException("Edge not in this graph.");
}
this.L.L(edge);
this.L.S(edge,this.L.K(),1);
this.R=true;
}

//<p>Returns the number of nodes managed by this graph.</p>
public virtual int XE{get{return this.P.L();}}

//<p>Returns the number of nodes managed by this graph.</p>
public virtual int BS{get{return this.P.L();}}

//<p>Returns the number of edges managed by this graph.</p>
public virtual int ES{get{return this.L.L();}}

//<p>Returns the number of edges managed by this graph.</p>
public virtual int SS{get{return this.L.L();}}

//<p>Determines if this graph is empty.</p>
public virtual bool CS{get{return this.P.P();}}

//<p>Removes all nodes and edges.</p>
public virtual void NS(){
// One begin/end pair wraps every removal. Always removes the current first node, and its edges go
// with it.
this.OS();
while(true){
if(this.P.P()) break;
this.QE((KSE)this.P.R());
}
this.GS();
}

//<p>Determines if <tt>node</tt> is in this graph.</p>
public virtual bool PS(KSE node)
{
return node.H==this;
}

//<p>Determines if <tt>edge</tt> is in this graph.</p>
public virtual bool PS( ABE edge){
return edge.H==this;
}

//<p>Determines if an edge connects <tt>source</tt> to <tt>target</tt>.</p>
public virtual bool LS(KSE source,KSE target)
{
if(source.H!=this){
throw new System.ArgumentException("source not in this graph.");
}
return source.OE(target)!=null;
}

//<p>Returns the first node managed by this graph</p>
public virtual KSE TS{get{return (KSE) this.P.R();}}

//<p>Returns the first edge managed by this graph</p>
public virtual ABE RS{get{return (ABE) this.L.R();}}

//<p>Returns the last node managed by this graph</p>
public virtual KSE KS{get{return (KSE) this.P.T();}}

//<p>Returns the last edge managed by this graph</p>
public virtual ABE FS{get{return (ABE) this.L.T();}}

//<p>Returns a new array containing all nodes, each at its index.</p>
public virtual KSE[] VS()
{
// Each element is placed at its own index U, so indices must lie within 0 to count-1.
KSE [] ret=new KSE[this.BS];
KSE node=(KSE) this.P.R();
while(node!=null){
ret[node.U]=node;
node=(KSE)((KBE)node).S;
}
return ret;
}

//<p>Returns a new array containing all edges, each at its index.</p>
public virtual ABE[] AS()
{
ABE [] ret=new ABE [this.SS];
ABE edge=(ABE) this.L.R();
while(edge!=null){
ret[edge.U]=edge;
edge=(ABE)((KBE)edge).S;
}
return ret;
}

//<p>Returns a cursor over all nodes in the order managed by this graph.</p>
public virtual REE IS(){
return P.S();
}

//<p>Returns a cursor over all edges in the order managed by this graph.</p>
public virtual YBE ZS(){
return L.S();
}

//<p>Moves the nodes of the given sequence and the edges between them into <tt>target</tt>.
//Edges leading to nodes outside the sequence are removed and returned.</p>
public virtual UBE QS(VSE sequence,Graph target)
{
REE cursor=sequence.OS();
UBE removedEdges=new UBE();
// Flags are indexed by node index, one entry per node of this graph.
sbyte[] buffer=new sbyte[XE]; //visit flags for nodes

while(cursor.O){
    KSE node=cursor.RE;
    buffer[node.U]=1;
    cursor.G();
}
// The cursor is rewound between the three passes. Order matters: all nodes are marked, then
// crossing edges are removed, then the rest is moved.
cursor.BE();

while(cursor.O){
    KSE node=cursor.RE;
    for(YBE edges=node.ME();edges.O;edges.G()){
        // The opposite end is unmarked, so the edge would cross graphs. It is detached here and
        // returned to the caller.
        if(buffer[edges.PE.W(node).U]==0){
            removedEdges.V(edges.PE);
            this.ME(edges.PE);
        }
    }
    cursor.G();
}

buffer=null;
cursor.BE();

while(cursor.O){
    KSE node=cursor.RE;
    for(YBE edges=node.JE();edges.O;edges.G()){
        ABE edge=edges.PE;
        this.L.L(edge);
        edge.LE(target);
        // Grows the element's slot array to the target graph's width, as DE and JE do.
        if(((KBE)edge).L.Length<target.edgeOSF.wv){
            target.edgeOSF.S(edge,((KBE)edge).L.Length,target.edgeOSF.wv);
        }
        target.L.K(edges.PE);
    }
    this.P.L(node);
    node.LE(target);
    if(((KBE)node).L.Length<target.nodeOSF.wv){
        target.nodeOSF.S(node,((KBE)node).L.Length,target.nodeOSF.wv);
    }
    target.P.K(node);
    cursor.G();
}

// Events fire only after all moves, once both graphs are consistent.
if(this.structureListeners!=null){
    this.WS(new TEE(this,SEE.M,sequence));
}
if(target.structureListeners!=null){
    target.WS(new TEE(target,SEE.Q,sequence));
}
// Both graphs now have index gaps or appended elements, so all four stale flags are set.
this.R=true;
this.T=true;
target.T=true;
target.R=true;
return removedEdges;
}

//<p>Factory method to create an empty instance of Graph.</p>
public virtual Graph MS()
{
return new Graph();
}

//<p>Sorts the edges of this graph according to the specified comparer.
//As a side effect, the indices of the edges are changed to represent the new order.</p>
public virtual void DS(System.Collections.IComparer S){
// A null comparer, or an empty list, leaves the order and flags unchanged.
if(S!=null){
if(!L.P()){
ABE[] all=AS();
TLE.Z(all,S);
// The list is cleared and refilled in sorted order. Because indices are rewritten to match, the
// stale flag can be cleared.
L.V();
for(int index=0;index<all.Length;index++){
ABE edge=all[index];
this.L.K(edge);//reinsert this edge in the new position
edge.F=index;
}
R=false;
}
}
}

//<p>Sorts the nodes of this graph according to the specified comparer.
//As a side effect, the indices of the nodes are changed to represent the new order.</p>
public virtual void JS(System.Collections.IComparer S) {
if(S!=null){
if(!P.P()){
KSE[] all=VS();
TLE.Z(all,S);
P.V();
for(int index=0;index<all.Length;index++){
KSE node=all[index];
this.P.K(node);
node.V=index;
}
T=false;
}
}
}

//<p>Sorts the incident edges of each node according to the specified comparers.</p>
public virtual void DS(System.Collections.IComparer first,System.Collections.IComparer second) {
// With two comparers, XE with first runs before BS with second for each node.
if(first==null && second==null){
return;
}
// A scratch buffer sized to the edge count, shared by all the per-node sorts.
ABE[] all=new ABE[ES];
if(first!=null && second!=null){
for(KSE node=(KSE)this.P.R();node!=null;node=(KSE)((KBE)node).S){
node.XE(first,all);
node.BS(second,all);
}
}else if(first!=null){
for(KSE node=(KSE)this.P.R();node!=null;node=(KSE)((KBE)node).S){
node.XE(first,all);
}
}else{
for(KSE node=(KSE)this.P.R();node!=null;node=(KSE)((KBE)node).S){
node.BS(second,all);
}
}
}

//<p>Add a listener for graph structure changes</p>
public virtual void HS(VEE listener)
{
// Listener registration locks on the graph instance.
lock(this){
if(this.structureListeners==null) this.structureListeners=new IES();
this.structureListeners.M(listener);
}
}

//<p>Remove a listener for graph structure changes</p>
public virtual void US(VEE listener)
{
lock(this){
if(this.structureListeners!=null){
this.structureListeners.Remove(listener);
// Dropped to null when empty, so the null checks elsewhere mean "no listeners".
if(this.structureListeners.get_Count()==0) this.structureListeners=null;
}
}
}

//<p>Return a snapshot of the registered structure listeners</p>
public virtual HG YS {get{
if(this.structureListeners==null){
// Returns a fresh copy, so changes to the result never affect the registered set.
return new IES(1).HE();
}else{
return new IES((DES)this.structureListeners).HE();
}
}}

//<p>Broadcast the start of a structure change</p>
public virtual void OS()
{
if(this.structureListeners!=null) this.WS(TEE.P(this));
}

//<p>Broadcast the start of a structure change</p>
public virtual void OS(object tag)
{
if(this.structureListeners!=null) this.WS(TEE.P(this,tag));
}

//<p>Broadcast the end of a structure change</p>
public virtual void GS()
{
if(this.structureListeners!=null) this.WS(TEE.S(this));
}

//<p>Broadcast the end of a structure change</p>
public virtual void GS(object tag)
{
if(this.structureListeners!=null) this.WS(TEE.S(this,tag));
}

//<p>Broadcast a graph structure event to all listeners</p>
protected virtual void WS(TEE S)
{
if(this.structureListeners!=null){
// Listeners are copied into an array first, so one of them can add or remove listeners during
// dispatch.
VEE[] listeners=new VEE[structureListeners.get_Count()];
structureListeners.GE(listeners);
for(int i=0;i<listeners.Length;i++){
listeners[i].L(S);
}
}
}

//<p>Return the node array owner associated with this graph.</p>
public virtual IEE XS(){return nodeOSF.S(P,"ANONYMOUS");}

//<p>Return the edge array owner associated with this graph.</p>
public virtual XBE BC(){return edgeOSF.P(L,"ANONYMOUS");}

//<p>Associate a node array owner with this graph.</p>
public virtual void EC(IEE owner){nodeOSF.S(owner,this.P);}

//<p>Associate an edge array owner with this graph.</p>
public virtual void SC(XBE owner){edgeOSF.S(owner,L);}

//<p>Return all node array owners associated with this graph.</p>
public virtual IEE[] NC { get{return nodeOSF.S();} }

//<p>Return all edge array owners associated with this graph.</p>
public virtual XBE[] PC{ get{return edgeOSF.P();} }

//<p>Return the source node of the provided edge</p>
public virtual object LE(object edge){return ((ABE)edge).O;}

//<p>Return the target node of the provided edge</p>
public virtual object TE(object edge){return ((ABE)edge).G;}

//<p>Create a snapshot of the current node list</p>
public virtual HG NE() { return GMC.R(this.IS()); }

//<p>Create a snapshot of the current edge list</p>
public virtual HG PE() { return GMC.R(this.ZS()); }

//<p>Get the data provider registered for the given key</p>
public virtual OBE RE(object key){return (OBE)dataProviders.M(key);}

//<p>Register a data provider for the given key</p>
public virtual void LC(object key,OBE provider)
{
if(provider==null) throw new System.ArgumentException("DataProvider must be non-null!");
dataProviders.D(key,provider);
}

//<p>Unregister the data provider for the given key</p>
public virtual void TC(object key)
{
dataProviders.J(key);
}

//<p>Retrieve the keys of the registered data providers</p>
public virtual object[] KE
{ get{ return ((DES)dataProviders.O()).GE();} }

protected static ABE JP(KSE node){return node.L;}

private void InsertIntoAdjacencyLists(ABE edge,KSE source,ABE sourceRef,KSE target,ABE targetRef,int sourcePos,int targetPos)
{
source.CS(edge,sourceRef,sourcePos);
target.LS(edge,targetRef,targetPos);
}
private void UnlinkFromAdjacencyLists(ABE edge,KSE source,KSE target)
{
source.TS(edge);
target.RS(edge);
}

/// <summary>
/// Renumbers nodes 0..n-1 in list order. For example, three nodes get 0, 1 and 2.
/// </summary>
internal virtual void RC(){
int index=0;
for(KSE tmp=(KSE)this.P.R();tmp!=null;tmp=(KSE)((KBE)tmp).S){
tmp.V=index++;
}
T=false;
}
internal virtual void KC(){
int index=0;
for(ABE tmp=(ABE)this.L.R();tmp!=null;tmp=(ABE)((KBE)tmp).S){
tmp.F=index++;
}
R=false;
}

internal virtual void FC(KSE node)
{
// Sizes the node's slots to the current width before it is appended with the next index.
node.I(this,this.nodeOSF.wv);
node.V=this.P.L();
this.P.K(node);
}

internal virtual void VC(ABE edge,KSE source,ABE e1,KSE target,ABE e2,int sourcePos,int targetPos){
// All checks run before anything is linked, so a failing call leaves the graph unchanged.
if(source.H!=this){
throw new System.ArgumentException(
"Both endpoints must reside in this graph.");
}else if(target.H!=this){
throw new System.ArgumentException(
"Both endpoints must reside in this graph.");
}else if(e1!=null && e1.O!=source ){
throw new System.ArgumentException(
"v must be source of e1.");
}else if(e2!=null && e2.G!=target){
throw new System.ArgumentException(
"w must be target of e2.");
}else{
edge.I(this,source,target,this.edgeOSF.wv);
edge.F=this.L.L();
this.L.K(edge);
this.InsertIntoAdjacencyLists(edge,edge.O,e1,edge.G,e2,sourcePos,targetPos);
}
}

public virtual void AC(){
System.Console.Out.WriteLine("Nodes slot size: "+this.nodeOSF.wv);
}

//<p>Create a formatted String describing the current state of the graph</p>
public override string ToString(){
// A capacity guess of 128 plus 4 per element. For example, 10 nodes and 20 edges give 248.
System.Text.StringBuilder ret=new System.Text.StringBuilder(128+ XE*4+ ES*4);
ret.Append("nodes #").Append(this.BS).Append(" [");
for(REE nodes=this.IS();nodes.O;){
ret.Append(nodes.RE.ToString());
nodes.G();
if(nodes.O){
ret.Append(',');
ret.Append(' ');
}
}
ret.Append("]\nedges #").Append(this.SS).Append(" [");
for(YBE edges=this.ZS();edges.O;){
ret.Append(edges.PE.ToString());
edges.G();
if(edges.O){
ret.Append(',');
ret.Append(' ');
}
}
ret.Append(']');
return ret.ToString();
}

//<p>Create an enumerable view of this graph's nodes.</p>
public IEnumerable<KSE> HP { get { return new ElementEnumerable<KSE> ( this.P ); } }

//<p>Create an enumerable view of this graph's edges.</p>
public IEnumerable<ABE> UP { get { return new ElementEnumerable<ABE>( this.L ); } }

private sealed class DefaultGraphFactory:RBE.BBE
{
public DefaultGraphFactory(){}
public KSE V(Graph graph,KSE node){return graph.IE();}
public ABE I(Graph graph,KSE source,KSE target,ABE edge){return graph.ZE(source,target);}
public Graph Z(){return new Graph();}
public void Q(Graph graph,Graph other){}
public void M(Graph graph,Graph other,IVC first,IVC second){}
}//DefaultGraphFactory

internal sealed class ElementEnumerable<TElement> : IEnumerable<TElement> where TElement : KBE
{
   private readonly ASS list;

   public ElementEnumerable( ASS list ) { this.list = list; }

   public IEnumerator<TElement> GetEnumerator ()
   {
       return new Enumerator( this.list );
   }

   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

internal sealed class Enumerator : IEnumerator<TElement>
{
   private readonly ASS list;
   private bool started;
   private TElement current;

   public Enumerator( ASS list ) { this.list = list; }

   public void Dispose ()
   {
       this.current = default(TElement);
   }

   public bool MoveNext()
   {
       // The first call starts at list.K(); later calls follow S. After the end, current stays
       // null and the result stays false.
       if(!this.started){
           this.current=(TElement)this.list.K();
           this.started=true;
       }else{
           this.current=this.current!=null?(TElement)this.current.S:default(TElement);
       }
       return this.current!=null;
   }

   public void Reset()
   {
       // Resetting restarts from the head on the next MoveNext.
       this.started=false;
       this.current=default(TElement);
   }

   public TElement Current
   {
       get{
           return this.current;
       }
   }

   object System.Collections.IEnumerator.Current
   {
       get{
           return this.current;
       }
   }
}

}
}
}
