/*
 * Lays out a large graph in pieces around a core layouter whose AV chain holds an MYE router.
 * Nodes are cut into spatial partitions by alternating x/y median splits, and the partition size
 * that gives the fewest obstacle boxes is chosen. Crossing edges are laid out once on a reduced
 * graph of boundary nodes plus box nodes, and then each partition is laid out alone. The router's
 * mode and its filter under key FT are replaced for the partition passes and restored afterwards.
 */
using System;
namespace A{public class JGE:JG{private int partitionThreshold=1000;public JGE(YCE coreLayouter){AV=coreLayouter;}public override bool RF(FZE graph){return AV.RF(graph);}public virtual int TNE{get{return partitionThreshold;}set{partitionThreshold=value;}}
/// <summary>
/// Throws before touching the graph when no MYE is in the AV chain. Graphs below the threshold, or
/// a router whose MF is not 0, go straight to the core layouter.
/// </summary>
public override void PF(FZE graph){MYE router=this.FindEdgeRouter();if(router==null){throw new System.InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");}
if(!this.ShouldPartition(graph,router)){AV.PF(graph);return;}
IEE partitions=graph.XS();int bestObstacleCount=int.MaxValue;int minSize=Math.Max(2,Math.Min(this.TNE/4,200));int bestSize=minSize;QX graphState=QX.EE(graph);
// Sizes grow by doubling from the smaller of a quarter of the threshold and 200 (at least 2), up to 2000; with
// the default threshold of 1000 that tries 200, 400, 800 and 1600. The loop always runs at least
// once.
for(int size=minSize;size<=Math.Max(minSize,2000);size=(int)(size*2d)){graphState.O();int candidateCount=this.AssignPartitions(graph,partitions,size);int nodesPerPartition=graph.XE/candidateCount;QVC candidateObstacles=this.FindObstacles(graph,(OBE)partitions);
// A size wins only when both its box count and its nodes per partition are below the best box
// count, and a null result never wins. E.g. 3000 nodes in 16 partitions gives 187 each, so 300
// boxes beat a best of 500, but 100 boxes cannot beat 150.
if(candidateObstacles!=null&&candidateObstacles.Count<bestObstacleCount&&nodesPerPartition<bestObstacleCount){bestObstacleCount=candidateObstacles.Count;bestSize=size;}}
// Partitions are reassigned because the trial loop left them at the last size tried.
int partitionCount=this.AssignPartitions(graph,partitions,bestSize);QVC obstacleBoxes=this.FindObstacles(graph,(OBE)partitions);
IEE boundaryNodes=graph.XS();XBE crossingEdgeMarks=graph.BC();UBE crossingEdges=new UBE();
// Edges whose endpoints lie in different partitions are crossing edges, and both of their
// endpoints become boundary nodes.
for(YBE it=graph.ZS();it.O;it.G()){ABE edge=it.PE;if(partitions.J(edge.O)!=partitions.J(edge.G)){crossingEdgeMarks.U(edge,true);crossingEdges.M((object)edge);boundaryNodes.U(edge.O,true);boundaryNodes.U(edge.G,true);}}
// Hiding every other edge and node leaves only crossing edges between boundary nodes for the first
// pass.
KDC edgeHider=new KDC(graph);for(YBE it=graph.ZS();it.O;it.G()){if(!crossingEdgeMarks.M(it.PE)){edgeHider.J(it.PE);}}
KDC nodeHider=new KDC(graph);for(REE it=graph.IS();it.O;it.G()){if(!boundaryNodes.M(it.RE)){nodeHider.J(it.RE);}}
// Each box becomes a temporary node sized W by BE and placed at O, G, holding the area of the
// hidden nodes until it is removed after the pass.
DBE obstacleNodes=null;if(obstacleBoxes!=null){obstacleNodes=new IES(obstacleBoxes.Count);for(HG it=obstacleBoxes.HE();it.I;){JY box=(JY)it.Z();KSE node=graph.IE();obstacleNodes.M((object)node);graph.TN(node,box.W,box.BE);graph.RN(node,box.O,box.G);}}
AV.PF(graph);
if(obstacleNodes!=null){for(HG it=obstacleNodes.HE();it.I;){graph.QE((KSE)it.Z());}}
nodeHider.Q();edgeHider.Q();
// Mode and filter are switched only after unhiding, and the new filter is built by TDC.K from the
// crossing marks. A null saved filter means the key is removed at the end rather than reset.
POE originalMode=router.MF;object edgeFilterKey=router.FT;OBE originalFilter=graph.RE(edgeFilterKey);router.MF=POE.P;graph.LC(edgeFilterKey,TDC.K(crossingEdgeMarks));
VDC partitionView=new VDC(graph,partitions);partitionView.D();VSE revealedNodes=new VSE();UBE revealedEdges=new UBE();
for(int i=0;i<partitionCount;i++){object partitionId=i;partitionView.Z(partitionId);this.RevealElements(revealedEdges,revealedNodes,crossingEdges,graph);AV.PF(graph);this.RehideElements(revealedEdges,revealedNodes,graph);partitionView.I(partitionId);}
partitionView.G();
if(originalFilter!=null){graph.LC(edgeFilterKey,originalFilter);}else{graph.TC(edgeFilterKey);}
router.MF=originalMode;graph.SC(crossingEdgeMarks);graph.EC(boundaryNodes);graph.EC(partitions);}
/// <summary>
/// Descends AV while the layouter is an EZE and returns the first MYE met, or null.
/// </summary>
internal virtual MYE FindEdgeRouter(){YCE layouter=AV;while(layouter is EZE){if(layouter is MYE){return (MYE)layouter;}layouter=((EZE)layouter).AV;}return null;}
internal virtual void RehideElements(UBE edges,VSE nodes,FZE graph){while(!edges.G){graph.YE(edges.US());}while(!nodes.G){graph.YE(nodes.XS());}}
/// <summary>
/// Clears both lists, then widens the visible nodes' bounding box by 10 on each side. For example,
/// a box at 0,0 sized 100 by 50 becomes -10,-10 sized 120 by 70.
/// </summary>
internal virtual void RevealElements(UBE edges,VSE nodes,UBE crossingEdges,FZE graph){JY nodeBox=new JY.DY();edges.Clear();nodes.Clear();JY bounds=EJE.PE(graph,graph.IS());bounds.V(bounds.O-10,bounds.G-10,bounds.W+20,bounds.BE+20);
for(YBE it=crossingEdges.DS();it.O;it.G()){ABE edge=it.PE;MBE points=graph.IN(edge);
// An edge with any path point inside bounds is revealed after its hidden endpoints (H null). Every
// restored element is recorded so that RehideElements can hide it again.
for(JU p=points.JE();p.O;p.G()){RY point=(RY)p.SE;if(bounds.J(point.S,point.P)){edges.M((object)edge);if(edge.O.H==null){graph.OE(edge.O);nodes.M((object)edge.O);}if(edge.G.H==null){graph.OE(edge.G);nodes.M((object)edge.G);}graph.OE(edge);break;}}
// An endpoint whose whole box lies inside bounds is restored even when no path point is inside.
FQE sourceBox=graph.JC(edge.O);nodeBox.V(sourceBox.R,sourceBox.K,sourceBox.F,sourceBox.V);if(edge.O.H==null&&bounds.H(nodeBox)){graph.OE(edge.O);nodes.M((object)edge.O);}
FQE targetBox=graph.JC(edge.G);nodeBox.V(targetBox.R,targetBox.K,targetBox.F,targetBox.V);if(edge.G.H==null&&bounds.H(nodeBox)){graph.OE(edge.G);nodes.M((object)edge.G);}}}
internal virtual int AssignPartitions(FZE graph,IEE partitions,int maxSize){KSE[] nodes=graph.VS();System.Collections.IComparer byX=new JGE.CoordinateComparer(graph,true);System.Collections.IComparer byY=new JGE.CoordinateComparer(graph,false);return this.AssignPartitions(partitions,maxSize,nodes,0,nodes.Length,byX,byY,true,0);}
/// <summary>
/// A range of n nodes becomes one partition when n-1 is below maxSize. Otherwise it is sorted on
/// the current axis and split at start+(n-1)/2, and the axis flips for each half. E.g. 5 nodes with
/// maxSize 2: 2 nodes form id 0, the other 3 split into ids 1 and 2, and the call returns 3.
/// </summary>
internal virtual int AssignPartitions(IEE partitions,int maxSize,KSE[] nodes,int start,int end,System.Collections.IComparer byX,System.Collections.IComparer byY,bool splitByX,int nextPartition){int last=end-start-1;if(last<maxSize){for(int i=start;i<end;i++){partitions.G(nodes[i],nextPartition);}nextPartition++;}else{TLE.Z(nodes,start,end,splitByX?byX:byY);nextPartition=this.AssignPartitions(partitions,maxSize,nodes,start,start+last/2,byX,byY,!splitByX,nextPartition);nextPartition=this.AssignPartitions(partitions,maxSize,nodes,start+last/2,end,byX,byY,!splitByX,nextPartition);}return nextPartition;}
internal virtual double GetAverageNodeSize(FZE graph){double total=0;if(!graph.CS){for(REE it=graph.IS();it.O;it.G()){total+=graph.SN(it.RE);total+=graph.CN(it.RE);}return total/(2*graph.XE);}return 0.0;}
/// <summary>
/// Cell sizes are tried starting from the average node size, halving while above 10 and doubling
/// while below 1000. An average of 30, for example, also tries 15 and 60 through 960. The size with
/// the fewest boxes wins, and ties keep the earlier size.
/// </summary>
internal virtual QVC FindObstacles(FZE graph,OBE partitions){double averageSize=this.GetAverageNodeSize(graph);IEE boundaryNodes=TJC.S(new bool[graph.XE]);
for(YBE it=graph.ZS();it.O;it.G()){ABE edge=it.PE;if(partitions.J(edge.O)!=partitions.J(edge.G)){boundaryNodes.U(edge.O,true);boundaryNodes.U(edge.G,true);}}
QVC obstacles=this.FindObstacles(graph,(OBE)boundaryNodes,averageSize);if(obstacles==null){return null;}
double bestCellSize=averageSize;double bestCount=obstacles.Count;
for(double cellSize=averageSize/2;cellSize>10;cellSize/=2){obstacles=this.FindObstacles(graph,(OBE)boundaryNodes,cellSize);if(obstacles!=null&&obstacles.Count<bestCount){bestCount=obstacles.Count;bestCellSize=cellSize;}}
for(double cellSize=averageSize*2;cellSize<1000;cellSize*=2){obstacles=this.FindObstacles(graph,(OBE)boundaryNodes,cellSize);if(obstacles!=null&&obstacles.Count<bestCount){bestCount=obstacles.Count;bestCellSize=cellSize;}}
return this.FindObstacles(graph,(OBE)boundaryNodes,bestCellSize);}
/// <summary>
/// Cells touched by boundary nodes are marked occupied. Each other node adds its touched cells as
/// boxes until it reaches an occupied cell. At that point its own box is added instead and its
/// remaining cells are skipped.
/// </summary>
internal virtual QVC FindObstacles(FZE graph,OBE boundaryNodes,double cellSize){QVC obstacles=new IAC();QVC occupiedCells=new IAC();JY.DY cell=new JY.DY();
for(REE it=graph.IS();it.O;it.G()){KSE node=it.RE;if(!boundaryNodes.M(node)){continue;}double x=graph.XC(node);double y=graph.BN(node);double width=graph.SN(node);double height=graph.CN(node);
for(double cellX=MAC.S(x/cellSize)*cellSize;cellX<x+width;cellX+=cellSize){for(double cellY=MAC.S(y/cellSize)*cellSize;cellY<y+height;cellY+=cellSize){cell.V(cellX,cellY,cellSize,cellSize);if(!occupiedCells.Contains(cell)){occupiedCells.M(cell.ME);}}}}
for(REE it=graph.IS();it.O;it.G()){KSE node=it.RE;if(boundaryNodes.M(node)){continue;}double x=graph.XC(node);double y=graph.BN(node);double width=graph.SN(node);double height=graph.CN(node);bool blocking=false;
for(double cellX=MAC.S(x/cellSize)*cellSize;cellX<x+width&&!blocking;cellX+=cellSize){for(double cellY=MAC.S(y/cellSize)*cellSize;cellY<y+height;cellY+=cellSize){cell.V(cellX,cellY,cellSize,cellSize);if(occupiedCells.Contains(cell)){cell.V(x,y,width,height);obstacles.M(cell.ME);blocking=true;break;}if(!obstacles.Contains(cell)){obstacles.M(cell.ME);}}}}
if(obstacles.G){return null;}
// Row merge: boxes are sorted by P, then S, and a box joins the running box when the NE/SE and CE
// checks match, growing it by next's width L. boxes[0] exists because an empty set already
// returned null.
JY.DY[] boxes=(JY.DY[])((DES)obstacles).GE(new JY.DY[obstacles.Count]);TLE.Z(boxes,new JGE.RowMajorComparer());JY.DY current=boxes[0];
for(int i=1;i<boxes.Length;i++){JY.DY next=boxes[i];if(current.NE!=next.SE||current.CE!=next.CE){current=next;continue;}obstacles.Remove(current);obstacles.Remove(next);current.V(current.S,current.P,current.L+next.L,current.T);obstacles.M(current);}
// Column merge of the row result: boxes are sorted by S, then P, and the running box grows by
// next's height T when PE/CE, SE and NE match.
boxes=(JY.DY[])((DES)obstacles).GE(new JY.DY[obstacles.Count]);TLE.Z(boxes,new JGE.ColumnMajorComparer());current=boxes[0];
for(int i=1;i<boxes.Length;i++){JY.DY next=boxes[i];if(current.PE!=next.CE||current.SE!=next.SE||current.NE!=next.NE){current=next;continue;}obstacles.Remove(current);obstacles.Remove(next);current.V(current.S,current.P,current.L,current.T+next.T);obstacles.M(current);}
return obstacles;}
/// <summary>
/// E.g. 600 nodes and 450 edges reach the default threshold of 1000.
/// </summary>
internal virtual bool ShouldPartition(FZE graph,MYE router){return router.MF==0&&graph.XE+graph.ES>=this.TNE;}
private sealed class RowMajorComparer:System.Collections.IComparer{public RowMajorComparer(){}public int Compare(object a,object b){JY.DY first=(JY.DY)a;JY.DY second=(JY.DY)b;int result=TLE.I(first.P,second.P);if(result!=0)return result;result=TLE.I(first.S,second.S);return result;}}
private sealed class ColumnMajorComparer:System.Collections.IComparer{public ColumnMajorComparer(){}public int Compare(object a,object b){JY.DY first=(JY.DY)a;JY.DY second=(JY.DY)b;int result=TLE.I(first.S,second.S);if(result!=0)return result;result=TLE.I(first.P,second.P);return result;}}
/// <summary>
/// Orders by XC when byX is set, else by BN, and breaks ties with the other coordinate.
/// </summary>
internal class CoordinateComparer:System.Collections.IComparer{internal FZE graph;internal bool byX;internal CoordinateComparer(FZE graph,bool byX){this.graph=graph;this.byX=byX;}public virtual int Compare(object a,object b){int result=this.byX?TLE.I(graph.XC((KSE)a),graph.XC((KSE)b)):TLE.I(graph.BN((KSE)a),graph.BN((KSE)b));if(result==0){result=this.byX?TLE.I(graph.BN((KSE)a),graph.BN((KSE)b)):TLE.I(graph.XC((KSE)a),graph.XC((KSE)b));}return result;}}}}
