/*
 * Computes node coordinates by building one ConstraintGraph per axis over the layout graph. A
 * ConstraintGraph groups layout nodes joined by chain-type edges into segments (HBA), each with
 * its own node in a separate constraint graph. Its edges carry minimum distances taken from layout
 * edges and from layoutGraph.J() constraints. Distances sit in an edge map until
 * ComputeLongestPaths switches to matrix mode, which several methods require.
 * ConstraintGraphCompactor.Run creates both graphs, lets the optional pre-compactor, the compactor
 * and the post-processor work on them, then reads each node's x and y from its segments' O().
 */
using System;
using System.Text;
using System.Collections;

namespace Algorithms
{
internal class ConstraintGraphCompactor
{
/// <summary>
/// Axis codes; Horizontal and Vertical are passed to the ConstraintGraph constructor, and None as
/// PostProcessingMode skips post-processing.
/// </summary>
public const int Horizontal = 0;
public const int Vertical = 1;
public const int Both = 2;
public const int None = 3;
private VEA graph;
private FBA preCompactor;
private OBA compactor;
private bool flag;
private int initTime;
private int preCompactionTime;
private int compactionTime;
private int postProcessingTime;
private int postProcessingMode = None;
public ConstraintGraphCompactor()
{
}
public virtual  VEA LayoutGraph
{
set
{
graph = value;
}
}
public virtual  OBA Compactor
{
set
{
compactor = value;
}
}
public virtual  FBA PreCompactor
{
set
{
preCompactor = value;
}
}
public virtual  int PostProcessingMode
{
get
{
return postProcessingMode;
}
set
{
postProcessingMode = value;
}
}
public virtual  bool Flag
{
get
{
return flag;
}
set
{
flag = value;
}
}
/// <summary>
/// Compactor and LayoutGraph must be set first. Each phase's time is the int-cast timer.S() value
/// read after that phase, with timer.V() called before the next phase; a skipped phase leaves its
/// field unchanged.
/// </summary>
public virtual void Run(KRR coordinates)
{
USA timer = new USA();
ConstraintGraph horizontal = new ConstraintGraph(Horizontal, graph);
ConstraintGraph vertical = new ConstraintGraph(Vertical, graph);
initTime = (int)(timer.S());
timer.V();
if (preCompactor != null)
{
preCompactor.W(graph, horizontal, vertical);
preCompactionTime = (int)(timer.S());
timer.V();
}

compactor.W(graph, horizontal, vertical);
compactionTime = (int)(timer.S());
timer.V();
if (postProcessingMode != None)
{
BBA postProcessor;
postProcessor = new BBA();
postProcessor.R(postProcessingMode);
postProcessor.W(graph, horizontal, vertical);
postProcessingTime = (int)(timer.S());
}

// x comes from the node's horizontal segment and y from its vertical one, so every layout node
// must belong to a segment in both graphs.
IRR nodes = graph.O().CA();
while (nodes.Q)
{
VAR node = nodes.IR;
int y = vertical.GetSegment(node).O();
int x = horizontal.GetSegment(node).O();
coordinates.D(node, new IP(x, y));
nodes.P();
}

// Release runs only after all coordinates are read, since it nulls the graphs' segment data.
vertical.Release();
horizontal.Release();
}
public static void Print(ConstraintGraph constraintGraph, System.String title)
{
}
public virtual int GetInitTime()
{
return initTime;
}
public virtual int GetPreCompactionTime()
{
return preCompactionTime;
}
public virtual int GetCompactionTime()
{
return compactionTime;
}
public virtual int GetPostProcessingTime()
{
return postProcessingTime;
}
}





/// <summary> A graph theoretical view to constraints between geometrical entities
/// </summary>
internal class ConstraintGraph
{
public const short Horizontal = 0;
public const short Vertical = 1;
/// <summary>
/// Sentinel for no relation, returned for a missing edge and stored in unset matrix entries.
/// </summary>
private const int Infinity = System.Int32.MaxValue;
private int type;
private VEA sourceGraph;
/// <summary>
/// Constraint graph with one node per segment; its edge distances live in edgeMinDistance or, in
/// matrix mode, in distanceMatrix.
/// </summary>
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private NXR edgeMinDistance;
private NXR edgeExtraDistance;
private KRR constraintNodeSegment;
private KRR maxDistanceConstraints;
private KRR sourceNodeSegment;
private DBA distanceMatrix;
private int segmentCount;
private FXR segments;
private HBA[] segmentArray;
/// <summary>
/// False while distances sit in edgeMinDistance; set by ComputeLongestPaths and cleared by
/// BuildMinDistanceEdges.
/// </summary>
private bool matrixMode;

public ConstraintGraph(int direction, VEA layoutGraph)
{
type = direction;
sourceGraph = layoutGraph;
BuildSegments(direction, layoutGraph);
BuildConstraints();
}
public virtual void  BuildConstraints()
{
BuildMinDistanceEdges(type, sourceGraph);
BuildMaxDistanceConstraints(type, sourceGraph);
}
public virtual void  RebuildMinDistanceEdges()
{
BuildMinDistanceEdges(type, sourceGraph);
}
/// <summary>
/// After this, GetEdges, the matrix queries and the segment iterators can't be used, because their
/// backing fields are null.
/// </summary>
public virtual void  Release()
{
sourceGraph.O().AL(sourceNodeSegment);
graph = null;
distanceMatrix = null;
segments = null;
segmentArray = null;
}
public virtual QE  GetSegmentIterator()
{
return segments.YR();
}
public virtual ZY  GetSegmentCursor()
{
return segments.QR();
}
public virtual int  GetSegmentCount()
{
return segmentCount;
}
public virtual HBA GetSegment(VAR node)
{
return (HBA)sourceNodeSegment.O(node);
}
public virtual HBA GetSegment(OXR edge)
{
return GetSegment(edge.Q);
}
public virtual PXR  GetEdges()
{
return graph.GA();
}
public virtual double GetMinDistance(OXR edge)
{
// In matrix mode the distanceMatrix entry for the segments of edge.Q and edge.P is returned, not
// the edge's own edgeMinDistance value.
if (matrixMode)
return this.GetMinDistance(edge.Q, edge.P);
else
    return edgeMinDistance.G(edge);
}

public virtual double GetMinDistance(VAR source, VAR target)
{
if (matrixMode)
{
return distanceMatrix.R(GetSegmentOfConstraintNode(source).S(), GetSegmentOfConstraintNode(target).S());
}
else
{
OXR edge = source.ER(target);
if (edge == null)
return Infinity;
return edgeMinDistance.G(edge);
}
}

public virtual int GetMinDistance(HBA source, HBA target)
{
// Both segments must belong to this graph's axis and matrix mode must be on, otherwise an
// exception is thrown.
if (source.I() != type) throw new System.Exception("Invalid call to get min-dist !");
if (target.I() != type) throw new System.Exception("Invalid call to get min-dist !");
if (!(matrixMode)) throw new System.Exception("getMinDist not permitted in nonmatrix mode");
return distanceMatrix.R(source.S(), target.S());
}
public virtual HBA GetSegmentOfConstraintNode(VAR node)
{
return (HBA)constraintNodeSegment.O(node);
}
public virtual OXR SetMinDistance(HBA source, HBA target, int distance)
{
if (source.I() != type) throw new System.Exception("Invalid call to set min-dist !");
if (target.I() != type) throw new System.Exception("Invalid call to set min-dist !");
VAR sourceNode = source.M();
VAR targetNode = target.M();
// The gap is widened by source.V() and target.R(); for example distance 10 with V() = 3 and R() =
// 2 stores 15.
distance += (source.V() + target.R());
if (matrixMode)
{
// A new relation gets a fresh edge with extra distance 0, which is returned; an existing entry is
// only raised, never lowered, and the method then returns null.
if (distanceMatrix.R(source.S(), target.S()) == Infinity)
{
distanceMatrix.R(source.S(), target.S(), distance);
OXR newEdge = graph.GR(sourceNode, targetNode);
SetExtraDistance(newEdge, 0);
return newEdge;
}

if (distanceMatrix.R(source.S(), target.S()) < distance)
{
distanceMatrix.R(source.S(), target.S(), distance);
}

}
else
{
// Without a matrix, one edge per segment pair holds the largest distance asked for so far; the
// existing or new edge is returned.
OXR edge = sourceNode.ER(targetNode);
if (edge != null)
{
if (edgeMinDistance.G(edge) < distance)
{
edgeMinDistance.Q(edge, distance);
}

return edge;
}
else
{
edge = graph.GR(sourceNode, targetNode);
edgeMinDistance.Q(edge, distance);
SetExtraDistance(edge, 0);
return edge;
}

}

return null;
}
public virtual TBA GetMaxDistanceConstraint(HBA segment)
{
VAR node = segment.M();
// BuildMaxDistanceConstraints stores each TBA under both of its segments' constraint nodes, so
// either end finds it.
return (TBA)maxDistanceConstraints.O(node);
}
public virtual void SetExtraDistance(OXR edge, int distance)
{
edgeExtraDistance.P(edge, distance);
}
public virtual int GetExtraDistance(OXR edge)
{
System.Object value = edgeExtraDistance.O(edge);
if (value == null)
return 0;
return edgeExtraDistance.F(edge);
}
public virtual bool AreSeparated(HBA first, HBA second)
{
if (!matrixMode)
throw new System.Exception("areSeparated in non-matrix mode");
return !(distanceMatrix.R(first.S(), second.S()) == Infinity);
}

public virtual void Separate(HBA first, HBA second)
{
// Sources are first plus each node at the Q end of first's ZR() edges; targets are second plus
// each node at the P end of second's QR() edges. Each entry is raised to at least d(source, first)
// + d(second, target) + 1, e.g. 4 + 6 + 1 = 11; an Infinity entry gets that value and a new edge.
if (matrixMode)
{
HBA source = first;
PXR inEdges = first.M().ZR();
while (true)
{
PXR outEdges = second.M().QR();
HBA target = second;
while (true)
{
int current = distanceMatrix.R(source.S(), target.S());
if (current == Infinity)
{
OXR edge = graph.GR(source.M(), target.M());
distanceMatrix.R(source.S(), target.S(), (distanceMatrix.R(source.S(), first.S()) + distanceMatrix.R(second.S(), target.S())) + 1);
SetExtraDistance(edge, 0);
}
else
{
int distance = (distanceMatrix.R(source.S(), first.S()) + distanceMatrix.R(second.S(), target.S())) + 1;
if (distance > current)
{
distanceMatrix.R(source.S(), target.S(), distance);
}

}

if (!outEdges.Q)
break;
target = GetSegmentOfConstraintNode(outEdges.UR.P);
outEdges.P();
}

if (!inEdges.Q)
break;
source = GetSegmentOfConstraintNode(inEdges.UR.Q);
inEdges.P();
}
}
else
{
throw new System.Exception("separate in non-matrix mode");
}

}



/// <summary>
/// Starts a segment at each layout node with no startType edge in node.QR() and follows chainType
/// edges from it, assigning every chained node to that segment. Each segment gets a fresh
/// constraint node and the next index, so indices run 0 to segmentCount - 1.
/// </summary>
private void  BuildSegments(int direction, VEA layoutGraph)
{
zaldaNia.jalsaTro.Algorithms.Graph source = layoutGraph.O();
AEA chainType;
AEA startType;
short segmentType;
switch (direction)
{
case Vertical: 
{
chainType = AEA.bdb;
startType = AEA.bdd;
segmentType = Vertical;
break;
}

case Horizontal: 
{
chainType = AEA.bdc;
startType = AEA.bda;
segmentType = Horizontal;
break;
}

default: 
{
ZDL.U((System.Object)("Constraint Graph Constructor: Unknown type:" + direction));
return ;
}

}
graph = new zaldaNia.jalsaTro.Algorithms.Graph();
GN.AR(source, graph);
constraintNodeSegment = graph.XL();
sourceNodeSegment = source.XL();
segments = new FXR();
segmentCount = 0;
IRR nodes = source.CA();
while (nodes.Q)
{
VAR node = nodes.IR;
OXR edge = FindEdge(node, startType, layoutGraph);
if (edge == null)
{
VAR segmentNode = graph.KR();
HBA segment = new HBA(segmentNode, segmentCount, segmentType);
segments.K((System.Object)segment);
segmentCount++;
constraintNodeSegment.D(segmentNode, segment);
sourceNodeSegment.D(node, segment);
segment.L(node);
edge = FindEdge(node, chainType, layoutGraph);
while (edge != null)
{
VAR next = edge.P;
segment.L(next);
sourceNodeSegment.D(next, segment);
// Over the chain's edges the segment keeps running maxima of layoutGraph.LR and layoutGraph.H.
segment.R(System.Math.Max(layoutGraph.LR(edge), segment.R()));
segment.L(System.Math.Max(layoutGraph.H(edge), segment.V()));
edge = FindEdge(next, chainType, layoutGraph);
}

}

nodes.P();
}

segmentArray = new HBA[segmentCount];
QE iterator = segments.YR();
while (iterator.J)
{
HBA current = (HBA)iterator.T();
segmentArray[current.S()] = current;
}

edgeMinDistance = graph.RL();
edgeExtraDistance = graph.RL();
}
/// <summary>
/// Removes every constraint edge, leaves matrix mode, and adds min-distance edges from layout edges
/// where layoutGraph.Q holds, with gap layoutGraph.I(edge), and from layoutGraph.J() constraints,
/// with gap U().
/// </summary>
private void  BuildMinDistanceEdges(int direction, VEA layoutGraph)
{
matrixMode = false;
zaldaNia.jalsaTro.Algorithms.Graph source = layoutGraph.O();
PXR oldEdges = graph.GA();
while (oldEdges.Q)
{
graph.DR(oldEdges.UR);
oldEdges.P();
}

AEA forwardType;
AEA backwardType;
switch (direction)
{
case Horizontal: 
{
forwardType = AEA.bdb;
backwardType = AEA.bdd;
break;
}

case Vertical: 
{
forwardType = AEA.bdc;
backwardType = AEA.bda;
break;
}

default: 
{
ZDL.U((System.Object)this, 1, (System.Object)("Constraint Graph Constructor: Unknown type:" + direction));
return ;
}

}
PXR edges = source.GA();
while (edges.Q)
{
OXR edge = edges.UR;
if (layoutGraph.Q(edge))
{
HBA first = null;
HBA second = null;
if (layoutGraph.AR(edge).L(forwardType))
{
first = GetSegment(edge.Q);
second = GetSegment(edge.P);
}

if (layoutGraph.AR(edge).L(backwardType))
{
first = GetSegment(edge.P);
second = GetSegment(edge.Q);
}

if (first != null && second != null)
{
OXR constraintEdge = SetMinDistance(first, second, layoutGraph.I(edge));
int extraDistance = DOL.R(layoutGraph.XR(edge));
// Several layout edges may map to one constraint edge; the largest extra distance among them is
// kept.
if (GetExtraDistance(constraintEdge) < extraDistance)
{
SetExtraDistance(constraintEdge, extraDistance);
}

}

}

edges.P();
}

ZY constraints = layoutGraph.J();
while (constraints.Q)
{
LEA constraint = (LEA)constraints.AR;
// Constraints with R() == 2 are skipped here and BuildMaxDistanceConstraints skips R() == 1, so
// other values feed both.
if (constraint.R() != 2)
{
HBA first = null;
HBA second = null;
if (constraint.S().L(forwardType))
{
first = GetSegment(constraint.W());
second = GetSegment(constraint.L());
}

if (constraint.S().L(backwardType))
{
first = GetSegment(constraint.L());
second = GetSegment(constraint.W());
}

if (first != null && second != null)
{
SetMinDistance(first, second, constraint.U());
}

}

constraints.P();
}

}
/// <summary>
/// Fills distanceMatrix with 0 on the diagonal, Infinity elsewhere, then each edge's min distance,
/// and relaxes every edge against every row k in KAR.R order. This yields longest paths between all
/// segment pairs only if that order puts each node before the P ends of its edges. When a row first
/// reaches a node, an edge from row k's segment node is added.
/// </summary>
public virtual void  ComputeLongestPaths()
{
ZDL.U((System.Object)this, 3, (System.Object)"-----> All Pair Longest Path:");
matrixMode = true;
distanceMatrix = new DBA(segmentCount);
int i = 0;
while (i < segmentCount)
{
int j = 0;
while (j < segmentCount)
{
if (i == j)
{
distanceMatrix.R(i, j, 0);
}
else
{
distanceMatrix.R(i, j, Infinity);
}

j++;
}

i++;
}

PXR edges = graph.GA();
while (edges.Q)
{
OXR edge = edges.UR;
distanceMatrix.R(GetSegmentOfConstraintNode(edge.Q).S(), GetSegmentOfConstraintNode(edge.P).S(), DOL.R(edgeMinDistance.G(edge)));
edges.P();
}

TAR order = KAR.R(graph);
IRR nodes = order.EA();
while (nodes.Q)
{
VAR node = nodes.IR;
int index = GetSegmentOfConstraintNode(node).S();
PXR outEdges = node.QR();
while (outEdges.Q)
{
VAR target = outEdges.UR.P;
int targetIndex = GetSegmentOfConstraintNode(target).S();
int weight = distanceMatrix.R(index, targetIndex);
int k = 0;
while (k < segmentCount)
{
if (distanceMatrix.R(k, index) < Infinity)
{
// Example: d(k, index) = 5 and weight 3 give 8, which replaces d(k, target) only if that was
// Infinity or below 8.
int length = distanceMatrix.R(k, index) + weight;
if (length > distanceMatrix.R(k, targetIndex) || distanceMatrix.R(k, targetIndex) == Infinity)
{
if (distanceMatrix.R(k, targetIndex) == Infinity)
{
graph.GR(segmentArray[k].M(), target);
}

distanceMatrix.R(k, targetIndex, length);
}

}

k++;
}

outEdges.P();
}

nodes.P();
}

}
/// <summary>
/// Removes constraint edges implied by paths at least as long; it reads distanceMatrix, so
/// ComputeLongestPaths must run first.
/// </summary>
public virtual void  TransitiveReduction()
{
ZDL.U((System.Object)this, 3, (System.Object)"-----> Transitive Reduction:");
int[] topologicalNumber = new int[graph.XA];
KAR.R(graph, topologicalNumber);
ZDL.U((System.Object)this, 4, (System.Object)"Number edges:");
NXR edgeRank = graph.RL();
PXR edges = graph.GA();
while (edges.Q)
{
OXR edge = edges.UR;
// Edges are ranked by the number KAR.R gave their P end, and each node's edges are sorted by that
// rank, which decides which edges are examined first and so which survive.
int rank = topologicalNumber[edge.P.Z];
edgeRank.P(edge, rank);
edges.P();
}

ZDL.U((System.Object)this, 4, (System.Object)"Sort edges around nodes:");
IComparer comparer = new ConstraintGraph.EdgeRankComparer(edgeRank);
IRR nodes = graph.CA();
while (nodes.Q)
{
VAR node = nodes.IR;
ZDL.U((System.Object)this, 5, (System.Object)("Sort: " + GetSegmentOfConstraintNode(node)));
if (node.TR > 0)
{
node.RA(comparer);
}

nodes.P();
}

graph.LL(edgeRank);
// Row i holds the longest distance from segment i along kept edges; a node's row is built from the
// rows of its edges' P ends, so those must be finished first.
DBA reachable = new DBA(segmentCount);
IRR reversed = KAR.R(graph).EA();
reversed.RR();
while (reversed.Q)
{
VAR node = reversed.IR;
ZDL.U((System.Object)this, 4, (System.Object)("Examing node: " + GetSegmentOfConstraintNode(node)));
int index = GetSegmentOfConstraintNode(node).S();
int i = 0;
while (i < segmentCount)
{
reachable.R(index, i, System.Int32.MaxValue);
i++;
}

reachable.R(index, index, 0);
PXR outEdges = node.QR();
while (outEdges.Q)
{
OXR edge = outEdges.UR;
int targetIndex = GetSegmentOfConstraintNode(edge.P).S();
int weight = distanceMatrix.R(index, targetIndex);
ZDL.U((System.Object)this, 4, (System.Object)("Examing edge: " + GetSegmentOfConstraintNode(edge.P) + " W: " + weight));
// Example: kept A→B of weight 2 with d(B, C) = 3 gives reachable(A, C) = 5, so a later A→C of
// weight 4 is removed.
if (reachable.R(index, targetIndex) == Infinity || reachable.R(index, targetIndex) < weight)
{
int j = 0;
while (j < segmentCount)
{
if (reachable.R(targetIndex, j) != Infinity)
{
int length = distanceMatrix.R(targetIndex, j) + weight;
if (reachable.R(index, j) == Infinity || reachable.R(index, j) < length)
{
reachable.R(index, j, length);
}

}

j++;
}

}
else
{
graph.DR(edge);
ZDL.U((System.Object)this, 4, (System.Object)("Remove Edge ! "));
}

outEdges.P();
}

reversed.H();
}

}
/// <summary>
/// Collects layoutGraph.J() constraints whose R() is not 1 into TBA objects with limit U(), using
/// the same direction mapping as BuildMinDistanceEdges.
/// </summary>
private void  BuildMaxDistanceConstraints(int direction, VEA layoutGraph)
{
ZDL.U((System.Object)this, 5, (System.Object)"Init max-dist graph: ");
maxDistanceConstraints = graph.XL();
AEA forwardType;
AEA backwardType;
switch (direction)
{
case Vertical: 
{
forwardType = AEA.bdc;
backwardType = AEA.bda;
break;
}

case Horizontal: 
{
forwardType = AEA.bdb;
backwardType = AEA.bdd;
break;
}

default: 
{
ZDL.U((System.Object)this, 5, (System.Object)("Constraint Graph Constructor: Unknown type:" + direction));
return ;
}

}
ZY constraints = layoutGraph.J();
while (constraints.Q)
{
LEA constraint = (LEA)constraints.AR;
if (constraint.R() != 1)
{
HBA first = null;
HBA second = null;
if (constraint.S().L(forwardType))
{
first = GetSegment(constraint.W());
second = GetSegment(constraint.L());
}

if (constraint.S().L(backwardType))
{
first = GetSegment(constraint.L());
second = GetSegment(constraint.W());
}

if (first != null && second != null)
{
TBA maxDistance = new TBA(first, second, constraint.U());
maxDistanceConstraints.D(first.M(), maxDistance);
maxDistanceConstraints.D(second.M(), maxDistance);
}

}

constraints.P();
}

}
internal virtual System.String SegmentsToString()
{
System.Text.StringBuilder text = new System.Text.StringBuilder();
text.Append("Segments of type: " + type + "\n");
ZY cursor = segments.QR();
while (cursor.Q)
{
text.Append(cursor.AR.ToString() + "\n");
cursor.P();
}

return text.ToString();
}
/// <summary>
/// GetMinDistance on segments throws outside matrix mode, so this only works after
/// ComputeLongestPaths.
/// </summary>
internal virtual System.String MinDistancesToString()
{
System.Text.StringBuilder text = new System.Text.StringBuilder();
text.Append("Min Dist relations: " + type + "\n");
PXR edges = graph.GA();
while (edges.Q)
{
OXR edge = edges.UR;
HBA source = GetSegmentOfConstraintNode(edge.Q);
HBA target = GetSegmentOfConstraintNode(edge.P);
text.Append(edge.ToString() + " " + GetMinDistance(source, target) + "\n");
edges.P();
}

return text.ToString();
}
private OXR FindEdge(VAR node, AEA edgeType, VEA layoutGraph)
{
PXR edges = node.QR();
while (edges.Q)
{
OXR edge = edges.UR;
if (layoutGraph.AR(edge).L(edgeType))
{
return edge;
}

edges.P();
}

return null;
}
public virtual zaldaNia.jalsaTro.Algorithms.Graph  GetGraph()
{
return graph;
}
private sealed class EdgeRankComparer : IComparer
{
private readonly NXR ranks;
public EdgeRankComparer(NXR ranks)
{
this.ranks = ranks;
}
/// <summary>
/// Orders edges by their ints in the rank map, compared with MWR.J.
/// </summary>
public int Compare(System.Object e1, System.Object e2)
{
OXR first = (OXR)e1;
OXR second = (OXR)e2;
return MWR.J(ranks.F(first), ranks.F(second));
}

}
}

}
