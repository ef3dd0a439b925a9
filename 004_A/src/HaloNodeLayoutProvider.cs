/*
 * Supplies helpers for laying out series-parallel groups: node locators that return a node's
 * layout box, an edge cost model that picks heights and bend lists for edges attached on the MinY
 * side of a box, and a label stage. HaloNodeLayoutProvider asks an inner locator for a box, grows
 * it by the group's insets, minimum size and halo, and writes the result to the group node.
 * BottomEdgeRouter keeps two running offsets that each EdgeCost call advances, so the order of
 * calls decides how edges are staggered. NonSeriesParallelLabelStage runs its core layout first
 * and only then labels flagged edges.
 */
using zaldaNia.Algorithms.Geometry;using zaldaNia.Layout.Grouping;using zaldaNia.Layout;using zaldaNia.Algorithms;using System.Collections.Generic;using System;using EdgeLayoutDescriptor = zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor;
internal class HaloNodeLayoutProvider: INodeLocator
{
private readonly INodeLocator innerLocator;
private readonly Node groupNode;
public HaloNodeLayoutProvider(INodeLocator locator,Node node)
{
this.innerLocator = locator;
this.groupNode = node;
}
/// <summary>
/// Grows the inner locator's box in three steps: insets first, then the group's minimum size, then
/// the halo. It writes the same result into the box and into the graph's size and location for the
/// group node. Example: a box of 0..100 by 0..50 with default insets becomes -15..115 by -15..65,
/// which is 130 by 80. With a halo of 5 on every side and no minimum-size change, it ends as 140 by
/// 90 starting at -20,-20.
/// </summary>
public virtual EdgeGroupBounds LocateNode(Node node,SeriesParallelContext context)
{
EdgeGroupBounds nodeLayout = this.innerLocator.LocateNode(node,context);
LayoutGraph graph = context.Graph();
zaldaNia.Layout.NodeHalo halo = zaldaNia.Layout.NodeHalo.GetHalo(graph,this.groupNode);
Insets insets = HaloNodeLayoutProvider.GetInsets(graph,this.groupNode);
double minX = nodeLayout.MinX();
double maxX = nodeLayout.MaxX();
double minY = nodeLayout.MinY();
double maxY = nodeLayout.MaxY();
minX -= insets.left;
maxX += insets.right;
minY -= insets.Top;
maxY += insets.bottom;
// The inset box is passed as origin and size, so any minimum size is applied to a box that already
// includes the insets, before the halo is added.
Rectangle2D groupBounds = GroupNodeExpander.ApplyMinimumSize(graph,this.groupNode,minX,minY,maxX - minX,maxY - minY);
groupBounds.SetFrame(groupBounds.X - halo.left,groupBounds.Y - halo.Top,groupBounds.Width + halo.left + halo.right,groupBounds.Height + halo.Top + halo.bottom);
// The returned object is the one the inner locator gave, changed in place, so the caller sees the
// enlarged rectangle in that same EdgeGroupBounds instance.
nodeLayout.SetRectangle(groupBounds.X,groupBounds.Y,groupBounds.Width,groupBounds.Height);
graph.SetSize(this.groupNode,groupBounds.Width,groupBounds.Height);
// The location is the outer rectangle's left and top, the same as the layout box's.
graph.SetLocation(this.groupNode,groupBounds.X,groupBounds.Y);
return nodeLayout;
}
/// <summary>
/// Uses the insets stored for the node under the grouping insets key; with no provider, or no value
/// for this node, every side falls back to 15.
/// </summary>
private static Insets GetInsets(LayoutGraph graph,Node node)
{
IDataProvider insetsDP = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
if(insetsDP != null && insetsDP.Get(node) != null)
{
return LangSupport.ToInsets(insetsDP.Get(node));
}
return HaloNodeLayoutProvider.DefaultInsets;
}
private static readonly  Insets DefaultInsets = new Insets(15,15,15,15);
}


internal class BottomEdgeRouter: IEdgeCostModel
{
private readonly  IList<object> edges;
private readonly  EdgeGroupBounds bounds;
private readonly  SeriesParallelContext context;
/// <summary>
/// Running offsets that EdgeCost reads and advances; nothing resets them, so each later call for a
/// port-distributed target continues from where the previous one left them.
/// </summary>
internal double LeftOffset;
internal double RightOffset;
/// <summary>
/// LeftOffset starts at the spacing computed for the edge list, less two diagonal offsets in the
/// simple routing style, and counts down; RightOffset starts at zero and counts up.
/// </summary>
public BottomEdgeRouter(IList<object> edgeList,EdgeGroupBounds groupBounds,SeriesParallelContext layoutContext)
{
this.edges = edgeList;
this.bounds = groupBounds;
this.context = layoutContext;
if(layoutContext.HasSimpleRoutingStyle())
{
this.LeftOffset = SeriesParallelRouter.ComputeSpacing(edgeList,layoutContext.Graph(),false,layoutContext,groupBounds) - 2*layoutContext.OctilinearDiagonalOffset();
this.RightOffset = 0;
}
else
{
this.LeftOffset = SeriesParallelRouter.ComputeSpacing(edgeList,layoutContext.Graph(),false,layoutContext,groupBounds);
this.RightOffset = 0;
}
}
/// <summary>
/// Returns the height of the edge's horizontal run. For targets that use a fork, this is the
/// target's own y. Otherwise it is MinY minus the larger of the longest last segment and the
/// node-to-edge distance, minus an arc in the simple style. Example: a diagonal offset of 10 and an
/// x gap of 8 give an arc of 4.
/// </summary>
public virtual double EdgeCost(YPoint source,YPoint target,Edge edge)
{
if(this.context.UsesForkAtNode(edge.Target))
{
return target.Y;
}
double attachOrderSpacing = this.context.MinimumEdgeToEdgeDistance();
double segmentSpacing = this.context.MinimumNodeToEdgeDistance();
double arcSize = System.Math.Min(this.context.OctilinearDiagonalOffset(),System.Math.Abs(source.X - target.X) * 0.5);
double maxSequenceSpacing = SeriesParallelRouter.MaxLastSegmentLength(this.edges,this.context);
double y = this.bounds.MinY() - System.Math.Max(maxSequenceSpacing,segmentSpacing) - (this.context.HasSimpleRoutingStyle()?arcSize:0);
// For port-distributed targets, edges are staggered by direction. With a step of 5 and a starting
// LeftOffset of 30, three leftward edges move by 30, 25 and 20, while rightward edges move by 0, 5
// and 10. Edges whose ends share the same x get no extra offset.
if(this.context.IsPortDistributed(edge.Target))
{
double targetX = target.X;
double sourceX = source.X;
if(targetX > sourceX)
{
y -= this.RightOffset;
this.RightOffset += attachOrderSpacing;
}
else
{
if(targetX < sourceX)
{
y -= this.LeftOffset;
this.LeftOffset -= attachOrderSpacing;
}
}
}
return y;
}
public virtual IList<object> GetCandidates()
{
return this.edges;
}
public virtual Node GetTargetNode(Edge edge)
{
return edge.Target;
}
public virtual YPoint BendPoint(LayoutGraph graph,EdgeGroupBounds.EdgeEndPoint endPoint)
{
return endPoint.Point();
}
public virtual YPoint ReferencePoint(LayoutGraph graph,EdgeGroupBounds.EdgeEndPoint endPoint)
{
return graph.GetTargetPointAbs(endPoint.Edge());
}
/// <summary>
/// In the simple style the corner is cut by a diagonal. Its size is capped by the diagonal offset
/// and by the room left between x1 and the box side it faces. Example: room 30, needed arc space 20
/// and offset 15 give min(15, 10) = 10, so a rightward edge gets bends (x1, y-10) and (x1+10, y).
/// </summary>
public virtual IList<object> SampleBends(double x1,double x2,double y)
{
ObjectArrayList bends = new ObjectArrayList();
if(this.context.HasSimpleRoutingStyle())
{
EdgeGroupBounds.NodeBox inAttachArea = this.bounds.Bounds();
double attachAreaWidth = System.Math.Abs(x1 - (x1 < x2?inAttachArea.GetMinX():inAttachArea.GetMaxX()));
double neededArcSpace = System.Math.Max(SeriesParallelRouter.MaxLastSegmentLength(this.edges,this.context),this.context.MinimumNodeToEdgeDistance());
double arcDiameter = System.Math.Min(this.context.OctilinearDiagonalOffset(),attachAreaWidth - (neededArcSpace < attachAreaWidth?neededArcSpace:0));
double attachY = y - arcDiameter;
bends.Add(new YPoint(x1,attachY));
bends.Add(new YPoint(x1 + (x1 < x2?arcDiameter:- arcDiameter),y));
}
else
{
bends.Add(new YPoint(x1,y));
}
return bends;
}
/// <summary>
/// The side is picked by x1: the test holds when x1 differs from x2 and lies above outAttachY. The
/// route then passes right plus the minimum last segment length; otherwise it passes left minus
/// that length.
/// </summary>
public virtual IList<object> BuildBends(double x1,double x2,double y,EdgeLayoutDescriptor descriptor)
{
ObjectArrayList bends = new ObjectArrayList();
EdgeGroupBounds.NodeBox outAttachArea = this.bounds.Bounds();
double outAttachY = outAttachArea.CenterX();
double left = outAttachArea.GetMinX();
double right = outAttachArea.GetMaxX();
// Routing style 0 gives three bends: at x1 on MinY less the node-to-edge distance, then at the
// side x on that height, then at the side x on height y.
if(this.context.RoutingStyle() == 0)
{
double minimumLastSegmentLength = descriptor.MinimumLastSegmentLength;
YPoint dst;
if(x1 > x2 && x1 > outAttachY || x1 < x2 && x1 > outAttachY)
{
dst = new YPoint(right + minimumLastSegmentLength,y);
}
else
{
dst = new YPoint(left - minimumLastSegmentLength,y);
}
bends.Add(new YPoint(x1,this.bounds.MinY() - this.context.MinimumNodeToEdgeDistance()));
bends.Add(new YPoint(dst.X,this.bounds.MinY() - this.context.MinimumNodeToEdgeDistance()));
bends.Add(dst);
}
else
{
double arcSize = this.context.OctilinearDiagonalOffset();
double segmentSpacing = this.context.MinimumNodeToEdgeDistance();
double baseY = this.bounds.MinY() - segmentSpacing;
if(x1 > x2 && x1 > outAttachY || x1 < x2 && x1 > outAttachY)
{
double attachX = right + descriptor.MinimumLastSegmentLength;
bends.Add(new YPoint(x1,baseY - 2*arcSize));
// When the horizontal run is longer than two arc sizes, the corner gets diagonal, straight and
// diagonal pieces. Otherwise a single bend sits where the two diagonals meet, shifted by the short
// run's length.
if(System.Math.Abs(x1 - attachX - arcSize) > arcSize * 2)
{
bends.Add(new YPoint(x1 + arcSize,baseY - arcSize));
bends.Add(new YPoint(attachX,baseY - arcSize));
bends.Add(new YPoint(attachX + arcSize,baseY));
}
else
{
bends.Add(new YPoint(attachX + arcSize,baseY - 2*arcSize + System.Math.Abs(x1 - attachX - arcSize)));
}
bends.Add(new YPoint(attachX + arcSize,y - arcSize));
bends.Add(new YPoint(attachX,y));
}
else
{
double attachX0 = left - descriptor.MinimumLastSegmentLength;
bends.Add(new YPoint(x1,baseY - 2*arcSize));
if(System.Math.Abs(x1 - attachX0 + arcSize) > arcSize * 2)
{
bends.Add(new YPoint(x1 - arcSize,baseY - arcSize));
bends.Add(new YPoint(attachX0,baseY - arcSize));
bends.Add(new YPoint(attachX0 - arcSize,baseY));
}
else
{
bends.Add(new YPoint(attachX0 - arcSize,baseY - 2*arcSize + System.Math.Abs(x1 - attachX0 + arcSize)));
}
bends.Add(new YPoint(attachX0 - arcSize,y - arcSize));
bends.Add(new YPoint(attachX0,y));
}
}
return bends;
}
/// <summary>
/// Only edges whose ends differ in x by more than 0.01 qualify. Then x1 must lie strictly between
/// left and right, or be closer to left (when x2 is greater) or to right (otherwise) than the
/// minimum last segment length plus, in the simple style, the diagonal offset.
/// </summary>
public virtual bool CanRoute(double x1,double x2,EdgeLayoutDescriptor descriptor)
{
double minimumLastSegmentLength = descriptor.MinimumLastSegmentLength;
double arcSpacing = this.context.HasSimpleRoutingStyle()?this.context.OctilinearDiagonalOffset():0;
EdgeGroupBounds.NodeBox outAttachArea = this.bounds.Bounds();
double left = outAttachArea.GetMinX();
double right = outAttachArea.GetMaxX();
if(System.Math.Abs(x1 - x2) > 0.01)
{
if(left < x1 && !(right <= x1))
{
return true;
}
if(System.Math.Abs(x1 - (x2 > x1?left:right)) < (minimumLastSegmentLength + arcSpacing))
{
return true;
}
}
return false;
}
/// <summary>
/// Edges whose ends are at most 0.01 apart in x get no bends. Fork targets get one bend at x1, set
/// back by the larger of the maximal side offset and the minimum last segment length. Other edges
/// get two bends: the first set back by the sum of the two, the second at x2 set back by the
/// segment length alone.
/// </summary>
public virtual IList<object> RouteEdge(Edge edge,double x1,double x2)
{
ObjectArrayList bends = new ObjectArrayList();
double maxSequenceSpacing = SeriesParallelRouter.MaxSideOffset(this.edges,false,this.context);
double minimumFirstSegmentLength = this.context.GetEdgeLayoutDescriptor(edge).MinimumLastSegmentLength;
if(System.Math.Abs(x2 - x1) > 0.01)
{
double bottom = this.bounds.MinY();
if(this.context.UsesForkAtNode(edge.Target))
{
bends.Add(new YPoint(x1,bottom - System.Math.Max(maxSequenceSpacing,minimumFirstSegmentLength)));
}
else
{
bends.Add(new YPoint(x1,bottom - maxSequenceSpacing - minimumFirstSegmentLength));
bends.Add(new YPoint(x2,bottom - minimumFirstSegmentLength));
}
}
return bends;
}
}


/// <summary>
/// Returns the layout the context already holds for the node, unchanged.
/// </summary>
internal class DefaultNodeLayoutProvider: INodeLocator
{
public virtual EdgeGroupBounds LocateNode(Node node,SeriesParallelContext context)
{
return context.GetNodeLayout(node);
}
}


internal class NonSeriesParallelLabelStage: LayoutStageBase
{
private  object affectedLabelsKey;
private  ILayoutAlgorithm labelingAlgorithm;
private SeriesParallelContext context;
/// <summary>
/// Starts with no core layout. The default labeler places only edge labels, deterministically and
/// with ambiguity reduction, and takes the labels to handle from the affected-labels key.
/// </summary>
public NonSeriesParallelLabelStage() : base(null)
{
this.affectedLabelsKey = zaldaNia.Layout.SeriesParallel.SeriesParallelLayout.NonSeriesParallelEdgeLabelsDpKey;
zaldaNia.Layout.Labeling.GenericLabeling anotherLabelAlgorithm = new zaldaNia.Layout.Labeling.GenericLabeling();
anotherLabelAlgorithm.Deterministic = true;
anotherLabelAlgorithm.PlaceNodeLabels = false;
anotherLabelAlgorithm.PlaceEdgeLabels = true;
anotherLabelAlgorithm.ReduceAmbiguity = true;
anotherLabelAlgorithm.AffectedLabelsDpKey = this.affectedLabelsKey;
this.labelingAlgorithm = anotherLabelAlgorithm;
}
public virtual SeriesParallelContext GetLayoutContext()
{
return this.context;
}
public virtual void SetLayoutContext(SeriesParallelContext layoutContext)
{
this.context = layoutContext;
}
public virtual object GetAffectedLabelsKey()
{
return this.affectedLabelsKey;
}
public virtual void SetAffectedLabelsKey(object key)
{
this.affectedLabelsKey = key;
}
public virtual ILayoutAlgorithm GetLabelingAlgorithm()
{
return this.labelingAlgorithm;
}
public virtual void SetLabelingAlgorithm(ILayoutAlgorithm algorithm)
{
this.labelingAlgorithm = algorithm;
}
/// <summary>
/// Labels are placed only after the core layout has finished, so they follow the final edge paths.
/// This step runs only when a context is set, that context asks for integrated edge labeling, and
/// it supplies an edge data provider.
/// </summary>
public override void ApplyLayout(LayoutGraph graph)
{
this.ApplyLayoutCore(graph);
if(this.context != null && this.context.IsIntegratedEdgeLabeling())
{
IDataProvider edgeDataProvider = this.context.GetExtraDataProvider();
if(edgeDataProvider != null)
{
this.PlaceAffectedEdgeLabels(graph,edgeDataProvider);
}
}
}
private void PlaceAffectedEdgeLabels(LayoutGraph graph,IDataProvider edgeDataProvider)
{
if(this.labelingAlgorithm == null)
{
return ;
}
IDataMap affectedEdgeLabels = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
// The labeler runs only if at least one flagged edge carries a label; flagged edges with no labels
// leave this false.
bool laidOutEdgeFound = false;
IEdgeCursor edgeCursor = graph.GetEdgeCursor();
while(edgeCursor.Ok)
{
Edge edge = edgeCursor.Edge;
if(edgeDataProvider.GetBool(edge))
{
IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(edge);
for(int i = 0; i < labels.Length; i++)
{
affectedEdgeLabels.SetBool(labels[i],true);
laidOutEdgeFound = true;
}
}
edgeCursor.Next();
}
if(laidOutEdgeFound)
{
// Any provider already registered under the key is set aside while the map of flagged labels takes
// its place for the labeler run. It is put back afterwards, so the graph keeps its earlier
// registration.
IDataProvider oldEdgeLabelDP = null;
if(this.affectedLabelsKey != null)
{
oldEdgeLabelDP = graph.GetDataProvider(this.affectedLabelsKey);
graph.AddDataProvider(this.affectedLabelsKey,affectedEdgeLabels);
}
this.labelingAlgorithm.ApplyLayout(graph);
graph.RemoveDataProvider(this.affectedLabelsKey);
if(oldEdgeLabelDP != null)
{
graph.AddDataProvider(this.affectedLabelsKey,oldEdgeLabelDP);
}
}
}
}
