/*
 * Keeps graph nodes in a bucket queue keyed by integer priority. Each Bucket is a VSE list of the
 * nodes sharing one priority, and predecessorsCursor holds the buckets in ascending priority with
 * no gaps, from W at the low end to CE at the high end. For each node, predecessorsToCursors
 * stores the cell of its bucket and arcsToPredecessors stores its cell inside that bucket; every
 * insert, move and removal updates both, and size counts the nodes held. PE removes from the low
 * end and LE from the high end, and O disposes both maps through the graph.
 */
namespace A{using System;using zaldaNia.jalsaTro.Algorithms;public class
JDC:KMC{internal IEE arcsToPredecessors;internal IEE
predecessorsToCursors;internal zaldaNia.jalsaTro.Algorithms.Graph graph;
internal MBE predecessorsCursor;internal int size;public JDC(zaldaNia.
jalsaTro.Algorithms.Graph graph){this.graph=graph;this.
predecessorsToCursors=graph.XS();this.arcsToPredecessors=graph.XS();
this.predecessorsCursor=new MBE();this.size=0;}public JDC(zaldaNia.
jalsaTro.Algorithms.Graph graph,OBE labelling,int low,int high):this(
graph,labelling,low,high,null){}public JDC(zaldaNia.jalsaTro.Algorithms.
Graph graph,OBE labelling,int low,int high,OBE comparator):this(graph){
initializeHeap(labelling,low,high,comparator);}virtual internal void
initializeHeap(OBE labelling,int low,int high,OBE comparator){VSE[]heads
=new VSE[high-low+1];for(int i=low;i<=high;++i){heads[i-low]=new JDC.
Bucket(i);}REE cursor=this.graph.IS();for(;cursor.O;cursor.G()){KSE
node=cursor.RE;if(comparator==null||comparator.M(node)){
// labelling.J(node)-low picks the bucket, so every label must lie in low..high. When a comparator
// is given, only nodes for which its M is true enter and are counted in size.
arcsToPredecessors.H(node,heads[labelling.J(node)-low].V(node));++size;}
}for(int i=0;i<heads.Length;++i){VSE head=heads[i];QEE headCell=
predecessorsCursor.I(head);REE gCursor=head.OS();for(;gCursor.O;gCursor
.G()){predecessorsToCursors.H(gCursor.RE,headCell);}}}public virtual
void O(){graph.EC(predecessorsToCursors);graph.EC(arcsToPredecessors);}
public virtual bool I{get{return size==0;}}public virtual bool Z(KSE
node){return predecessorsToCursors.Q(node)!=null;}public virtual int CE
(){return size;}public virtual void Q(KSE node,int k){size++;JDC.Bucket
key;if(predecessorsCursor.G){key=new JDC.Bucket(k);setCells(
predecessorsCursor.V(key),key.I(node),node);return;}key=(JDC.Bucket)
predecessorsCursor.W;if(key.GetPriority()>k){while(key.GetPriority()>k)
{key=new JDC.Bucket(key.GetPriority()-1);predecessorsCursor.V(key);}
// Example: with buckets 4 to 6, Q(node,2) prepends empty buckets 3 and 2 and files the node in
// bucket 2. This keeps priorities contiguous, so TE and RE can step one cell at a time.
setCells(predecessorsCursor.LE,key.I(node),node);return;}key=(JDC.
Bucket)predecessorsCursor.CE;if(key.GetPriority()<k){while(key.
GetPriority()<k){key=new JDC.Bucket(key.GetPriority()+1);
predecessorsCursor.I(key);}setCells(predecessorsCursor.TE,key.I(node),
node);return;}QEE c=predecessorsCursor.LE;while(c!=null){key=(JDC.
Bucket)c.K;if(key.GetPriority()==k){break;}c=c.T();}setCells(c,key.I(
node),node);}private void setCells(QEE bucketCell,QEE entryCell,KSE
node){this.predecessorsToCursors.H(node,bucketCell);this.
arcsToPredecessors.H(node,entryCell);}public virtual void J(KSE node,
int k){QEE cursor=(QEE)arcsToPredecessors.Q(node);QEE pCursor=(QEE)
predecessorsToCursors.Q(node);JDC.Bucket oldKey=(JDC.Bucket)pCursor.K;
// J lowers the priority by one bucket per RE call, and W raises it with TE. A k that does not move
// in the requested direction leaves the node where it is.
int ok=oldKey.GetPriority();for(;k<ok;ok--){RE(node);}}public virtual
int U(KSE node){QEE pCursor=(QEE)predecessorsToCursors.Q(node);JDC.
Bucket oldKey=(JDC.Bucket)pCursor.K;return oldKey.GetPriority();}public
virtual void W(KSE node,int k){QEE cursor=(QEE)arcsToPredecessors.Q(
node);QEE pCursor=(QEE)predecessorsToCursors.Q(node);JDC.Bucket oldKey=
(JDC.Bucket)pCursor.K;int ok=oldKey.GetPriority();for(;k>ok;ok++){TE(
node);}}public virtual KSE M{get{for(;((VSE)predecessorsCursor.W).G;
predecessorsCursor.BE()){}return((VSE)predecessorsCursor.W).XS();}}
public virtual void H(){REE nc=graph.IS();for(;nc.O;nc.G()){
predecessorsToCursors.H(nc.RE,null);arcsToPredecessors.H(nc.RE,null);}
predecessorsCursor.Clear();size=0;}public
virtual void G(KSE node){QEE cursor=(QEE)arcsToPredecessors.Q(node);QEE
pCursor=(QEE)predecessorsToCursors.Q(node);arcsToPredecessors.H(node,
null);predecessorsToCursors.H(node,null);VSE q=(VSE)pCursor.K;q.ME(
cursor);size--;}public virtual KSE D(){return PE();}public virtual KSE
PE(){for(;((VSE)predecessorsCursor.W).G;predecessorsCursor.BE()){}size
--;KSE node=((VSE)predecessorsCursor.W).XS();predecessorsToCursors.H(
node,null);arcsToPredecessors.H(node,null);return node;}public virtual
KSE LE(){for(;((VSE)predecessorsCursor.CE).G;predecessorsCursor.NE()){}
size--;KSE node=((VSE)predecessorsCursor.CE).XS();predecessorsToCursors
.H(node,null);arcsToPredecessors.H(node,null);return node;}public
virtual void TE(KSE node){QEE arcCursor=(QEE)arcsToPredecessors.Q(node)
;QEE tailsCursor=(QEE)predecessorsToCursors.Q(node);JDC.Bucket key=(JDC
.Bucket)tailsCursor.K;VSE newHead=null;QEE cs=tailsCursor.T();if(cs!=
null){newHead=(VSE)cs.K;predecessorsToCursors.H(node,cs);}else{newHead=
new JDC.Bucket(key.GetPriority()+1);predecessorsToCursors.H(node,
predecessorsCursor.I(newHead));}key.ME(arcCursor);arcsToPredecessors.H(
node,newHead.V(node));}public virtual void RE(KSE node){QEE arcCursor=(
QEE)arcsToPredecessors.Q(node);QEE tailsCursor=(QEE)
predecessorsToCursors.Q(node);JDC.Bucket key=(JDC.Bucket)tailsCursor.K;
// RE takes the neighbouring bucket one priority lower, or creates it at the front when the node
// sat in the first bucket. It then moves the node's cell there and repoints both maps.
VSE newHead=null;QEE cs=tailsCursor.R();if(cs!=null){newHead=(VSE)cs.K;
predecessorsToCursors.H(node,cs);}else{newHead=new JDC.Bucket(key.
GetPriority()-1);predecessorsToCursors.H(node,predecessorsCursor.V(
newHead));}key.ME(arcCursor);arcsToPredecessors.H(node,newHead.V(node))
;}internal static int findMaximumPriority(zaldaNia.jalsaTro.Algorithms.Graph
graph){int high=1;REE nc=graph.IS();for(;nc.O;nc.G()){high=System.Math.
Max(high,nc.RE.KE);}return high;}internal class NodeValueProvider:PO{
public NodeValueProvider(){}public override int J(object node){return(((
KSE)node).KE);}public override bool M(object node){return true;}}
internal class Bucket:VSE{internal int priority;internal Bucket(int v){
priority=v;}internal virtual int GetPriority(){return priority;}}}}
