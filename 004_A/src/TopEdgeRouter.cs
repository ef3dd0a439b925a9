/*
 * Mirrors the bottom router for the source side of the box: it places edge runs at MaxY plus
 * spacing, attaches to each edge's source node and uses first segment lengths. EdgeCost shares
 * state with later calls through two running offsets, RightOffset counting down from the computed
 * spacing and LeftOffset counting up from zero, so the call order sets the stagger. SampleBends,
 * BuildBends, CanRoute and RouteEdge build bend lists from the same bounds and context settings.
 */
using zaldaNia.Algorithms.Geometry;using zaldaNia.Layout.Grouping;using zaldaNia.Layout;using zaldaNia.Algorithms;using System.Collections.Generic;using System;using EdgeLayoutDescriptor = zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor;
internal class TopEdgeRouter: IEdgeCostModel
{
private readonly  IList<object> edges;
private readonly  EdgeGroupBounds bounds;
private readonly  SeriesParallelContext context;
internal double LeftOffset;
internal double RightOffset;
public TopEdgeRouter(IList<object> edgeList,EdgeGroupBounds groupBounds,SeriesParallelContext layoutContext)
{
this.edges = edgeList;
this.bounds = groupBounds;
this.context = layoutContext;
if(layoutContext.HasSimpleRoutingStyle())
{
this.LeftOffset = 0;
this.RightOffset = SeriesParallelRouter.ComputeSpacing(edgeList,layoutContext.Graph(),true,layoutContext,groupBounds) - 2*layoutContext.OctilinearDiagonalOffset();
}
else
{
this.LeftOffset = 0;
this.RightOffset = SeriesParallelRouter.ComputeSpacing(edgeList,layoutContext.Graph(),true,layoutContext,groupBounds);
}
}
/// <summary>
/// Source nodes that fork return the source's own y. For port-distributed sources with a starting
/// spacing of 20 and a step of 5, three rightward edges move out by 20, 15 and 10, and three
/// leftward edges by 0, 5 and 10.
/// </summary>
public virtual double EdgeCost(YPoint source,YPoint target,Edge edge)
{
if(this.context.UsesForkAtNode(edge.Source))
{
return source.Y;
}
double attachOrderSpacing = this.context.MinimumEdgeToEdgeDistance();
double segmentSpacing = this.context.MinimumNodeToEdgeDistance();
double arcSize = System.Math.Min(this.context.OctilinearDiagonalOffset(),System.Math.Abs(source.X - target.X) * 0.5);
double maxSequenceSpacing = SeriesParallelRouter.MaxFirstSegmentLength(this.edges,this.context);
double y = this.bounds.MaxY() + System.Math.Max(maxSequenceSpacing,segmentSpacing) + (this.context.HasSimpleRoutingStyle()?arcSize:0);
if(this.context.IsPortDistributed(edge.Source))
{
if(target.X > source.X)
{
y += this.RightOffset;
this.RightOffset -= attachOrderSpacing;
}
else
{
if(target.X < source.X)
{
y += this.LeftOffset;
this.LeftOffset += attachOrderSpacing;
}
}
}
return y;
}
public virtual IList<object> GetCandidates()
{
return this.edges;
}
/// <summary>
/// The source node is the node this router attaches edges to, so forks are checked against it.
/// </summary>
public virtual Node GetTargetNode(Edge edge)
{
return edge.Source;
}
public virtual YPoint BendPoint(LayoutGraph graph,EdgeGroupBounds.EdgeEndPoint endPoint)
{
return graph.GetSourcePointAbs(endPoint.Edge());
}
public virtual YPoint ReferencePoint(LayoutGraph graph,EdgeGroupBounds.EdgeEndPoint endPoint)
{
return endPoint.Point();
}
/// <summary>
/// Measured from x2: with room 30, needed arc space 20 and a diagonal offset of 15, the diagonal is
/// 10, giving bends (x2-10, y) and (x2, y+10) for a rightward edge.
/// </summary>
public virtual IList<object> SampleBends(double x1,double x2,double y)
{
ObjectArrayList bends = new ObjectArrayList();
if(this.context.HasSimpleRoutingStyle())
{
EdgeGroupBounds.NodeBox inAttachArea = this.bounds.Bounds();
double attachAreaWidth = System.Math.Abs(x2 - (x1 < x2?inAttachArea.GetMinX():inAttachArea.GetMaxX()));
double neededArcSpace = System.Math.Max(SeriesParallelRouter.MaxFirstSegmentLength(this.edges,this.context),this.context.MinimumNodeToEdgeDistance());
double arcDiameter = System.Math.Min(this.context.OctilinearDiagonalOffset(),attachAreaWidth - (neededArcSpace < attachAreaWidth?neededArcSpace:0));
double henkel = x2 + (x1 < x2?- arcDiameter:arcDiameter);
bends.Add(new YPoint(henkel,y));
bends.Add(new YPoint(x2,y + arcDiameter));
}
else
{
bends.Add(new YPoint(x2,y));
}
return bends;
}
public virtual IList<object> BuildBends(double x1,double x2,double y,EdgeLayoutDescriptor descriptor)
{
ObjectArrayList bends = new ObjectArrayList();
EdgeGroupBounds.NodeBox outAttachArea = this.bounds.Bounds();
// Here left holds the box's MaxX and right its MinX. The branch test reduces to x1 differing from
// x2 with x2 below outAttachY, and the route then passes right (MinX) minus the minimum first
// segment length.
double outAttachY = outAttachArea.CenterX();
double left = outAttachArea.GetMaxX();
double right = outAttachArea.GetMinX();
// Routing style 0 gives three bends: at the side x on height y, at that x just past MaxY by the
// node-to-edge distance, then at x2 on that height.
if(this.context.RoutingStyle() == 0)
{
double minimumFirstSegmentLength = descriptor.MinimumFirstSegmentLength;
double arcSize = this.context.MinimumNodeToEdgeDistance();
double baseY = this.bounds.MaxY();
if(x1 > x2 && x2 < outAttachY || x1 < x2 && x2 < outAttachY)
{
bends.Add(new YPoint(right - minimumFirstSegmentLength,y));
bends.Add(new YPoint(right - minimumFirstSegmentLength,baseY + arcSize));
}
else
{
bends.Add(new YPoint(left + minimumFirstSegmentLength,y));
bends.Add(new YPoint(left + minimumFirstSegmentLength,baseY + arcSize));
}
bends.Add(new YPoint(x2,baseY + arcSize));
}
else
{
double attachX;
double arcSize = this.context.OctilinearDiagonalOffset();
double baseY = this.bounds.MaxY() + this.context.MinimumNodeToEdgeDistance();
if(x1 > x2 && x2 < outAttachY || x1 < x2 && x2 < outAttachY)
{
attachX = right - descriptor.MinimumFirstSegmentLength;
bends.Add(new YPoint(attachX,y));
bends.Add(new YPoint(attachX - arcSize,y + arcSize));
// If the run from the diagonal's end to x2 exceeds two arc sizes, it gets diagonal, straight and
// diagonal pieces. Otherwise a single bend joins the diagonals, shifted by the run's length.
if(System.Math.Abs(attachX - arcSize - x2) > arcSize * 2)
{
bends.Add(new YPoint(attachX - arcSize,baseY));
bends.Add(new YPoint(attachX,baseY + arcSize));
bends.Add(new YPoint(x2 - arcSize,baseY + arcSize));
}
else
{
bends.Add(new YPoint(attachX - arcSize,baseY + arcSize * 2 - System.Math.Abs(attachX - arcSize - x2)));
}
bends.Add(new YPoint(x2,baseY + 2*arcSize));
}
else
{
attachX = left + descriptor.MinimumFirstSegmentLength;
bends.Add(new YPoint(attachX,y));
bends.Add(new YPoint(attachX + arcSize,y + arcSize));
if(System.Math.Abs(attachX + arcSize - x2) > arcSize * 2)
{
bends.Add(new YPoint(attachX + arcSize,baseY));
bends.Add(new YPoint(attachX,baseY + arcSize));
bends.Add(new YPoint(x2 + arcSize,baseY + arcSize));
}
else
{
bends.Add(new YPoint(attachX + arcSize,baseY + (arcSize * 2) - System.Math.Abs(attachX + arcSize - x2)));
}
bends.Add(new YPoint(x2,baseY + 2*arcSize));
}
}
return bends;
}
/// <summary>
/// True when the ends differ by more than 0.01 and x2 lies strictly inside MinX..MaxX. It is also
/// true when x2 is within the minimum first segment length, plus the diagonal offset in the simple
/// style, of MaxX (when x2 is greater) or of MinX (otherwise).
/// </summary>
public virtual bool CanRoute(double x1,double x2,EdgeLayoutDescriptor descriptor)
{
double minimumFirstSegmentLength = descriptor.MinimumFirstSegmentLength;
double arcSpacing = this.context.HasSimpleRoutingStyle()?this.context.OctilinearDiagonalOffset():0;
EdgeGroupBounds.NodeBox outAttachArea = this.bounds.Bounds();
double left = outAttachArea.GetMinX();
double right = outAttachArea.GetMaxX();
if(System.Math.Abs(x2 - x1) > 0.01)
{
if(left < x2 && !(right <= x2))
{
return true;
}
if(System.Math.Abs(x2 - (x2 > x1?right:left)) < (minimumFirstSegmentLength + arcSpacing))
{
return true;
}
}
return false;
}
/// <summary>
/// Edges whose ends are at most 0.01 apart in x get no bends. With a forking source, one bend at x2
/// sits past MaxY by the larger of the side offset and the first segment length. Otherwise, bends
/// at x1 and x2 sit past MaxY by the segment length and by that length plus the side offset.
/// </summary>
public virtual IList<object> RouteEdge(Edge edge,double x1,double x2)
{
ObjectArrayList bends = new ObjectArrayList();
double maxSequenceSpacing = SeriesParallelRouter.MaxSideOffset(this.edges,true,this.context);
double minimumFirstSegmentLength = this.context.GetEdgeLayoutDescriptor(edge).MinimumFirstSegmentLength;
if(System.Math.Abs(x2 - x1) > 0.01)
{
double top = this.bounds.MaxY();
if(this.context.UsesForkAtNode(this.GetTargetNode(edge)))
{
bends.Add(new YPoint(x2,top + System.Math.Max(maxSequenceSpacing,minimumFirstSegmentLength)));
}
else
{
bends.Add(new YPoint(x1,top + minimumFirstSegmentLength));
bends.Add(new YPoint(x2,top + minimumFirstSegmentLength + maxSequenceSpacing));
}
}
return bends;
}
}
