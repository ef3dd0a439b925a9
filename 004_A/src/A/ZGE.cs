/*
 * Surrounds a grid (VCE) with temporary nodes and edges before running the core layouter, but only
 * when both a grid and an MYE router are found. These are four border strips as thick as the
 * router spacing ISE, plus corner nodes at every column and row boundary joined by edges. A filter
 * then limits which edges the router handles. Afterwards the temporary nodes are removed and the
 * router's mode and filter restored, and each column and row gets BE and O copied from its own
 * values.
 */
using System;
namespace A{public class ZGE:JG{public ZGE(){}
public ZGE(YCE coreLayouter):base(coreLayouter){}
/// <summary>
/// The probe swaps itself in as AV, so the PF run below reaches it instead of the core layouter.
/// The probe records the core layouter's RF result, and its RF puts the core layouter back.
/// </summary>
public override bool RF(FZE graph){if(AV==null){return true;}ZGE.CanLayoutProbe probe=new ZGE.CanLayoutProbe(this);PF(graph);return probe.RF(graph);}
private KSE CreateBorderNode(RY location,double width,double height,IEE gridNodes,FZE graph){KSE node=graph.IE();gridNodes.U(node,true);graph.TN(node,width,height);graph.RN(node,location);return node;}
/// <summary>
/// Corners are cached by location, so columns or rows that meet at a point share one node.
/// </summary>
private KSE GetOrCreateCornerNode(RY location,VAC cache,double width,double height,IEE gridNodes,FZE graph){KSE node=(KSE)cache.M(location);if(node!=null){return node;}node=graph.IE();gridNodes.U(node,true);graph.TN(node,width,height);graph.LN(node,location.T,location.R);cache.D(location,node);return node;}
public override void PF(FZE graph){MYE router=this.FindEdgeRouter();VCE grid=VCE.CE(graph);
if(grid!=null&&router!=null){IEE gridNodes=graph.XS();double minX=double.MaxValue,minY=double.MaxValue,maxX=double.MinValue,maxY=double.MinValue;
for(JU it=grid.O.JE();it.O;it.G()){LCE column=(LCE)it.SE;minX=Math.Min(minX,column.W);maxX=Math.Max(maxX,column.W+column.G);}
for(JU it=grid.U.JE();it.O;it.G()){ACE row=(ACE)it.SE;minY=Math.Min(minY,row.G);maxY=Math.Max(maxY,row.G+row.W);}
double spacing=router.ISE;
// Left, right, top and bottom strips, each spacing thick, lie just outside the grid's bounds.
this.CreateBorderNode(new RY(minX-spacing,minY),spacing,maxY-minY,gridNodes,graph);
this.CreateBorderNode(new RY(maxX,minY),spacing,maxY-minY,gridNodes,graph);
this.CreateBorderNode(new RY(minX,minY-spacing),maxX-minX,spacing,gridNodes,graph);
this.CreateBorderNode(new RY(minX,maxY),maxX-minX,spacing,gridNodes,graph);
VAC corners=new VAC();
for(JU it=grid.O.JE();it.O;it.G()){LCE column=(LCE)it.SE;
KSE topLeft=this.GetOrCreateCornerNode(new RY(column.W,minY),corners,spacing,spacing,gridNodes,graph);
KSE topRight=this.GetOrCreateCornerNode(new RY(column.W+column.G,minY),corners,spacing,spacing,gridNodes,graph);
KSE bottomLeft=this.GetOrCreateCornerNode(new RY(column.W,maxY),corners,spacing,spacing,gridNodes,graph);
KSE bottomRight=this.GetOrCreateCornerNode(new RY(column.W+column.G,maxY),corners,spacing,spacing,gridNodes,graph);
// Top and bottom edges are added for each column without a check, while side edges are added only
// when LS finds no existing link.
graph.ZE(topLeft,topRight);graph.ZE(bottomLeft,bottomRight);
if(!graph.LS(topLeft,bottomLeft))graph.ZE(topLeft,bottomLeft);
if(!graph.LS(topRight,bottomRight))graph.ZE(topRight,bottomRight);}
for(JU it=grid.U.JE();it.O;it.G()){ACE row=(ACE)it.SE;
KSE upperLeft=this.GetOrCreateCornerNode(new RY(minX,row.G),corners,spacing,spacing,gridNodes,graph);
KSE upperRight=this.GetOrCreateCornerNode(new RY(maxX,row.G),corners,spacing,spacing,gridNodes,graph);
KSE lowerLeft=this.GetOrCreateCornerNode(new RY(minX,row.G+row.W),corners,spacing,spacing,gridNodes,graph);
KSE lowerRight=this.GetOrCreateCornerNode(new RY(maxX,row.G+row.W),corners,spacing,spacing,gridNodes,graph);
if(!graph.LS(upperLeft,upperRight))graph.ZE(upperLeft,upperRight);
if(!graph.LS(lowerLeft,lowerRight))graph.ZE(lowerLeft,lowerRight);
if(!graph.LS(upperLeft,lowerLeft))graph.ZE(upperLeft,lowerLeft);
if(!graph.LS(upperRight,lowerRight))graph.ZE(upperRight,lowerRight);}
KDC hider=new KDC(graph);VSE nodesToHide=this.CollectNodesToHide(graph);if(!nodesToHide.G){hider.J(nodesToHide);}
object edgeFilterKey=router.FT;OBE originalFilter=graph.RE(edgeFilterKey);OBE nodeFilter=graph.RE(router.DF);POE originalMode=router.MF;
// The filter is built with the mode saved before MF is set to P, so it applies the caller's mode.
ZGE.GridEdgeFilter filter=new ZGE.GridEdgeFilter((sbyte)originalMode,originalFilter,nodeFilter,gridNodes);
router.MF=POE.P;graph.LC(edgeFilterKey,filter);
AV.PF(graph);
hider.Q();
// Every node in gridNodes, borders and corners alike, is removed once the hidden nodes are back.
for(REE it=graph.IS();it.O;it.G()){if(gridNodes.M(it.RE)){graph.QE(it.RE);}}
// The key is cleared first, so it stays empty when no filter was saved.
router.MF=originalMode;graph.TC(edgeFilterKey);if(originalFilter!=null){graph.LC(edgeFilterKey,originalFilter);}
graph.EC(gridNodes);
for(JU it=grid.O.JE();it.O;it.G()){LCE column=(LCE)it.SE;column.BE=column.W;column.O=column.G;}
for(JU it=grid.U.JE();it.O;it.G()){ACE row=(ACE)it.SE;row.BE=row.G;row.O=row.W;}
}else{AV.PF(graph);}}
/// <summary>
/// Collects the nodes whose descriptor T is set, but only when OIC.EE holds and descriptors exist.
/// </summary>
private VSE CollectNodesToHide(FZE graph){VSE nodes=new VSE();OBE descriptors=graph.RE(VCE.P);if(OIC.EE(graph)&&descriptors!=null){for(REE it=graph.IS();it.O;it.G()){RCE descriptor=(RCE)descriptors.Q(it.RE);if(descriptor!=null&&descriptor.T){nodes.M((object)it.RE);}}}return nodes;}
internal virtual MYE FindEdgeRouter(){YCE layouter=AV;while(layouter is EZE){if(layouter is MYE){return (MYE)layouter;}layouter=((EZE)layouter).AV;}return null;}
internal class CanLayoutProbe:JG{internal YCE originalCoreLayouter;internal EZE owner;internal bool canLayout=true;internal CanLayoutProbe(EZE layouter){originalCoreLayouter=layouter.AV;owner=layouter;layouter.AV=this;}public override void PF(FZE graph){if(!originalCoreLayouter.RF(graph)){this.canLayout=false;}}public override bool RF(FZE graph){owner.AV=originalCoreLayouter;return this.canLayout;}}
private sealed class GridEdgeFilter:PO{private readonly sbyte mode;private readonly OBE originalFilter;private readonly OBE nodeFilter;private readonly IEE gridNodes;public GridEdgeFilter(sbyte mode,OBE originalFilter,OBE nodeFilter,IEE gridNodes){this.mode=mode;this.originalFilter=originalFilter;this.nodeFilter=nodeFilter;this.gridNodes=gridNodes;}
/// <summary>
/// Mode 2 first rejects edges that the saved filter rejects. Mode 4 returns whether either endpoint
/// passes the node filter. In all other cases, edges whose source is a grid node are dropped.
/// </summary>
public override bool M(object item){ABE edge=(ABE)item;if(mode==2&&!originalFilter.M(edge)){return false;}if(mode==4){return nodeFilter.M(edge.O)||nodeFilter.M(edge.G);}return !gridNodes.M(edge.O);}}}}
