using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
namespace n
{
/// <summary>
/// The purpose of this algorithm is to calculate orthogonal layouts that have
/// one or more pairs of nodes on a common line.
/// This is the main class, that calls all the necessary methods.
/// </summary>
internal sealed class FIK : FWL
{
/// <summary>
/// Determines how the layout is carried out after the nodes are split.
/// </summary>
private int splittingOption = 1;
/// <summary>
/// Creates a new instance of the NodeSplitter algorithm
/// </summary>
public FIK()
:base()
{
}
/// <summary>
/// Determines how the layout is carried out after the nodes are split.
/// </summary>
[SpecialName]
public int a ()
{
return this.splittingOption;
}
/// <summary>
/// Determines how the layout is carried out after the nodes are split.
/// </summary>
[SpecialName]
public void a (int option)
{
this.splittingOption = option;
}
/// Realizes the core algorithm
public void BU (FWJ fwjBasis, FIn fiNodes1, FIn fiNodes2)
{
// The dependency info is built once, and both graphs are kept for every iteration.
FIq info = new FIq(fiNodes1, fiNodes2);
info.a (fwjBasis);
int shortest = int.MaxValue;
int nextRun = 0;
int runs = 1;
int length = 0;
bool canDo = true;
// The two directions alternate, vertical (cco) in run 1 and horizontal (H) in run 0, for as long
// as each pass strictly shortens the total edge length. The first pass always continues, since
// shortest starts at int.MaxValue.
while (canDo)
{
Bh.Y (this, FhL.C<object, object> ("New Iteration: ", (object) runs, 427, 409));
canDo = false;
switch (runs)
{
case 1:
nextRun = 0;
f (fwjBasis, fiNodes2, Fta.cco);
length = FIq.v (fwjBasis, fiNodes1, fiNodes2);
if (length < shortest)
{
canDo = true;
}
// shortest is overwritten even when the new length is not smaller. The loop stops at the first
// pass that does not improve.
shortest = length;
break;
case 0:
nextRun = 1;
f (fwjBasis, fiNodes1, Fta.H);
length = FIq.v (fwjBasis, fiNodes1, fiNodes2);
if (length < shortest)
{
canDo = true;
}
shortest = length;
break;
}
// Run 1 is always executed first, because runs starts at 1.
runs = nextRun;
Bh.Y (this, FhL.C<object, object> ("Total Edge Length: ", (object) length, 989, 1007));
}
}
/// This function is the central splitting function. It will split the nodes
/// accordingly to the given graph and sweeps over its segments.
public void f (FWJ fwjBasis, FIn fiNodes, Fta direction)
{
fiNodes.O ();
Fo queue = CreateEventQueue (fiNodes.BY ());
Fc cursor = queue.E ();
FIK.dRt sweepLine = new FIK.dRt (fiNodes);
// Events arrive in the order given by dRh: by coordinate, starts before ends, then by segment id.
while (cursor.g)
{
FIK.dRq current = (FIK.dRq) cursor.S;
switch (current.b ())
{
case 0:
{
FIY fiSeg = current.c ();
FIY[] fioInsertsNeighbourds = sweepLine.r (fiSeg);
FIY lowerNeighbourd = fioInsertsNeighbourds[0], higherNeighbourd = fioInsertsNeighbourds[1];
// A constraint of value 1 is added only between sweep-line neighbours with different ids that are
// not already joined through an edge between their end nodes.
if (lowerNeighbourd != null && lowerNeighbourd.k () != fiSeg.k () && !AreNeighbours (fwjBasis, lowerNeighbourd, fiSeg))
{
fiNodes.Be (lowerNeighbourd, fiSeg, 1);
}
if (higherNeighbourd != null && fiSeg.k () != higherNeighbourd.k () && !AreNeighbours (fwjBasis, fiSeg, higherNeighbourd))
{
fiNodes.Be (fiSeg, higherNeighbourd, 1);
}
break;
}
case 1:
{
sweepLine.Y (current.c ());
break;
}
}
cursor.x ();
}
// Any value other than 0, 1 or 2 runs no follow-up layout.
switch (this.splittingOption)
{
case 0:
FtB postProcessor = new FtB ();
postProcessor.C (fiNodes);
break;
case 1:
FtF orthogonalProcessor = new FtF ();
orthogonalProcessor.O (fiNodes);
break;
case 2:
FtW hierarchicProcessor = new FtW ();
hierarchicProcessor.a (true);
hierarchicProcessor.a (fiNodes);
break;
}
}
/// Constructs the queue with a start and an end entry for each segment
/// and returns it as a lexicographical ordered priority queue
protected Fo CreateEventQueue (Fc cursor)
{
Fo fo = new Fo ();
while (cursor.g)
{
FIY fiCurrent = (FIY) cursor.S;
// The start event uses the predecessor's id as its coordinate, and the end event uses the
// successor's id, both taken from the other graph.
FIK.dRq dRq1 = new FIK.dRq (fiCurrent.i ().k (), 0, fiCurrent);
FIK.dRq dRq2 = new FIK.dRq (fiCurrent.d ().k (), 1, fiCurrent);
fo.Add (dRq1);
fo.Add (dRq2);
cursor.x ();
}
fo.xw (new FIK.dRh (this));
return fo;
}
/// tests whether segment1 and segment2 are neighbours
protected static bool AreNeighbours (FWJ fwj, FIY first, FIY second)
{
if (first.d () == second.i ())
{
Fz fz = first.j ().O (second.e ());
return fz != null;
}
else if (second.d () == first.i ())
{
Fz fz = second.j ().O (first.e ());
return fz != null;
}
return false;
}
internal sealed class dRq
{
/// Current ORDER of the node
private double order;
private int type;
/// Querying segment
private FIY segment;
public dRq (double order, int type, FIY segment)
{
this.segment = segment;
this.order = order;
this.type = type;
}
/// Current ORDER of the node
[SpecialName]
public double a ()
{
return this.order;
}
[SpecialName]
public int b ()
{
return this.type;
}
[SpecialName]
public FIY c ()
{
return this.segment;
}
public override string ToString ()
{
if (this.type == 0)
{
return RD.W (new object [4]{"S: ", this.order, " ", this.segment}, '̦', 787);
}
else if (this.type == 1)
{
return RD.W (new object [4]{"E: ", this.order, " ", this.segment}, 'Ň', 370);
}
return null;
}
}
public sealed class dRh : System.Collections.IComparer
{
private readonly FIK owner;
internal static char[] KN;
/// <summary>
/// At equal coordinates a start (type 0) comes before an end (type 1), so segments that touch still
/// meet in the sweep line. Remaining ties are broken by segment id.
/// </summary>
public int Compare(object first, object second)
{
FIK.dRq vertex = ((FIK.dRq) first);
FIK.dRq otherVertex = ((FIK.dRq) second);
if (vertex.a () < otherVertex.a ())
{
return - 1;
}
if (vertex.a () > otherVertex.a ())
{
return 1;
}
if (vertex.b () == 1 && otherVertex.b () == 0)
{
return 1;
}
if (vertex.b () == 0 && otherVertex.b () == 1)
{
return - 1;
}
if (vertex.c ().k () < otherVertex.c ().k ())
{
return - 1;
}
if (vertex.c ().k () > otherVertex.c ().k ())
{
return 1;
}
return 0;
}
internal dRh (FIK owner)
{
this.owner = owner;
}
}
internal sealed class dRt
{
/// for working on all segments(processing queue entries);
internal FIn S;
/// Sorted according to the segment ids
internal Fo Q;
internal dRt (FIn nodes)
{
this.Q = new Fo ();
this.S = nodes;
}
/// inserts the segment into the sweepline order and returns its lower and higher neighbours
public FIY[] r (FIY segment)
{
// Either slot stays null when there is no lower or higher neighbour.
FIY[] neighbours = new FIY [2]{null, null};
Fv current = this.Q.K;
Fv previous = null;
while (current != null && ((FIY) this.Q.xe (current)).k () < segment.k ())
{
previous = current;
current = this.Q.xx (current);
}
this.Q.v (segment, current);
if (previous != null)
{
neighbours [0] = (FIY) this.Q.xe (previous);
}
if (current != null)
{
neighbours [1] = (FIY) this.Q.xe (current);
}
return neighbours;
}
/// removes the segment from the sweepline
public void Y (FIY segment)
{
// Removal goes by segment identity, not by position.
this.Q.Remove ((object) segment);
}
}
}
/// This class represents an elementary segment
/// Contains the Reference to the original node
/// and to the associated nodes in the graphs.
/// Also store the predecessor and successor of
/// each segment in the other graph
internal sealed class FIY
{
/// <summary>
/// original node of the segment
/// </summary>
private BI originalNode;
/// <summary>
/// node of the segment in the dependency graph
/// </summary>
private BI dependencyNode;
/// <summary>
/// current "order" of the segment
/// </summary>
private int order;
/// <summary>
/// type of segment
/// </summary>
private short type;
/// <summary>
/// predecessor of the segment
/// </summary>
private FIY predecessor;
/// <summary>
/// successor of the segment
/// </summary>
private FIY successor;
/// <summary>
/// Contains all nodes for this segment
/// </summary>
private Fo nodes;
/// <summary>
/// Id to distinguish segments
/// </summary>
private int id;
/// <summary>
/// Steps of iterations where the segment remained in the sweepline
/// </summary>
private int steps;
/// <summary>
/// Once ORDER(previousHeap); twice ORDER(currentHeap)
/// </summary>
private int heapOrder;
public FIY (BI node, int order, short type)
{
this.originalNode = node;
this.order = order;
this.type = type;
this.nodes = new Fo ();
}
/// <summary>
/// Adds a node to the segment
/// </summary>
public void b (BI node)
{
this.nodes.Add (node);
}
/// <summary>
/// node of the segment in the dependency graph
/// </summary>
[SpecialName]
public BI l()
{
return this.dependencyNode;
}
/// <summary>
/// node of the segment in the dependency graph
/// </summary>
[SpecialName]
public void a (BI node)
{
this.dependencyNode = node;
}
/// <summary>
/// original node of the segment
/// </summary>
[SpecialName]
public BI f ()
{
return this.originalNode;
}
/// <summary>
/// current "order" of the segment
/// </summary>
public int E ()
{
return this.order;
}
/// <summary>
/// type of segment
/// </summary>
[SpecialName]
public short g()
{
return this.type;
}
[SpecialName]
public bool b ()
{
return this.type == 1;
}
[SpecialName]
public bool n ()
{
return this.type == 0;
}
/// <summary>
/// Sets the predecessor and the successor of this segment
/// </summary>
public void J (FIY predecessor, FIY successor)
{
this.predecessor = predecessor;
this.successor = successor;
}
/// <summary>
/// predecessor of an ELEMENTARY segment
/// </summary>
[SpecialName]
public FIY i()
{
return this.predecessor;
}
/// <summary>
/// successor of an ELEMENTARY segment
/// </summary>
[SpecialName]
public FIY d()
{
return this.successor;
}
/// <summary>
/// Contains the first node of the line represented by the segment
/// </summary>
[SpecialName]
public BI e ()
{
return ((BI) this.nodes.c);
}
/// <summary>
/// Contains the last node of the line represented by the segment
/// </summary>
[SpecialName]
public BI j ()
{
return ((BI) this.nodes.d);
}
/// <summary>
/// Returns a list for the segment containing all nodes
/// of the graph, that are "splitted" by the segment
/// </summary>
[SpecialName]
public Fo m ()
{
return this.nodes;
}
/// <summary>
/// Id to distinguish segments
/// </summary>
[SpecialName]
public int k ()
{
return this.id;
}
/// <summary>
/// Id to distinguish segments
/// </summary>
[SpecialName]
public void c (int id)
{
this.id = id;
}
public override string ToString ()
{
StringBuilder sb = new StringBuilder ();
string s = string.Empty;
Bs cursor = this.nodes.m ();
while (cursor.c)
{
Bx.G<StringBuilder, string> (sb, s, 370, 'ĳ');
Fon.w<object, StringBuilder> (sb, cursor.d (), 778, 787);
s = "-";
}
return sb.ToString ();
}
/// <summary>
/// Steps of iterations where the segment remained in the sweepline
/// </summary>
[SpecialName]
public int a ()
{
return this.steps;
}
/// <summary>
/// Steps of iterations where the segment remained in the sweepline
/// </summary>
[SpecialName]
public void a (int steps)
{
this.steps = steps;
}
/// <summary>
/// Once ORDER(previousHeap); twice ORDER(currentHeap)
/// </summary>
[SpecialName]
public int h()
{
return this.heapOrder;
}
/// <summary>
/// Once ORDER(previousHeap); twice ORDER(currentHeap)
/// </summary>
[SpecialName]
public void b (int heapOrder)
{
this.heapOrder = heapOrder;
}
}
/// <summary>
/// a simple dependency matrix between the segments
/// </summary>
internal sealed class FIM
{
private int [][] matrix;
public FIM (int size)
{
this.matrix = (int[][])Bn.B (typeof(int), size, size);
}
public FIM (int rows, int columns)
{
this.matrix = (int [][]) Bn.B (typeof(int), rows, columns);
}
/// <summary>
/// Set the Integer-Value at (row,column) in the matrix to value
/// </summary>
public void v (int row, int column, int value)
{
this.matrix [row][column] = value;
}
/// <summary>
/// Returns the Integer-Value at (row,column) in the matrix
/// </summary>
public int px (int row, int column)
{
return this.matrix [row][column];
}
/// <summary>
/// Returns the Integer-Value for dependencies between the segments first and second in the matrix
/// </summary>
public int px(FIY first, FIY second)
{
// Looks up the entry by the segments' current order values, not by their ids.
return this.px (first.E (), second.E ());
}
}
internal sealed class FIc
{
protected internal FIY s;
protected internal FIY l;
protected double distance;
/// <summary>
/// first = first segment
/// second = second segment
/// distance = distance between the two segments
/// </summary>
public FIc (FIY first, FIY second, double distance)
{
this.s = first;
this.l = second;
this.distance = distance;
}
/// <summary>
/// first segment
/// </summary>
[SpecialName]
public FIY b ()
{
return this.s;
}
/// <summary>
/// second segment
/// </summary>
[SpecialName]
public FIY c ()
{
return this.l;
}
/// distance between the two segments
[SpecialName]
public double a ()
{
return this.distance;
}
}
/// Input: two graphs that describe the segments of the given graph
/// in two different directions.
/// Result: a dependency graph between the segments of both graphs.
/// This will be used to calculate the correct execution order in
/// the graphs to separate the segments
internal sealed class FIq
{
protected FWJ basis;
protected FIn firstGraph;
protected FIn secondGraph;
/// it is based on segments !
protected zaldaNia.jalsaTro.Algorithms.Graph dependencyGraph;
/// containing the segments as values
/// and the nodes of the dependency graph as keys
protected Ba nodeToSegment;
public FIq (FIn first, FIn second)
{
this.firstGraph = first;
this.secondGraph = second;
this.InitNeighbours ();
}
/// <summary>
/// Allows the setting of the layout basis
/// </summary>
[SpecialName]
public void a (FWJ basis)
{
this.basis = basis;
}
/// <summary>
/// Returns a list of all SEGMENT-PAIRS within the dependency graph in the order:
/// [source, target].
/// </summary>
[SpecialName]
public Fo c ()
{
Fo pairs = new Fo ();
BF cursorEDGEBF = this.dependencyGraph.YD ();
while (cursorEDGEBF.g)
{
Fz fzCur = cursorEDGEBF.J;
FIY [] fioTags = new FIY [2]{this.GetSegment (fzCur.X), this.GetSegment (fzCur.y)};
pairs.Add (fioTags);
cursorEDGEBF.x ();
}
return pairs;
}
/// Calculates the longest paths for both graphs
/// and determines all dependency relations
public void O ()
{
this.dependencyGraph = new zaldaNia.jalsaTro.Algorithms.Graph ();
this.nodeToSegment = this.dependencyGraph.YK ();
this.CreateDependencyNodes (this.firstGraph);
this.CreateDependencyNodes (this.secondGraph);
Bh.f (this, 3, "-->> All Pair longest path");
this.firstGraph.BT ();
this.secondGraph.BT ();
Bh.f (this, 3, "-->> Init Dependency Graph");
this.InitDependencies ();
Bh.f (this, 5, this.e ());
}
/// Returns the segment for a given node
protected FIY GetSegment (BI node)
{
return (FIY) this.nodeToSegment.t ((object) node);
}
/// Checks for two Segments whether one of them is dependent on the other
protected bool IsDependent (FIY first, FIY second)
{
// A pair counts as dependent when either graph already has an order path that fixes it around the
// other segment's predecessor or successor.
return this.firstGraph.pF (first, second.i ())
|| this.firstGraph.pF (second.d (), first)
|| this.secondGraph.pF (second, first.i ())
|| this.secondGraph.pF (first.d (), second);
}
/// Returns all possibilities to order the two segments
/// without breaking the sweepline algorithm (at most 4)
public BE O (FIY first, FIY second)
{
// There is one candidate ordering per side of the pair: predecessor or successor, in the first or
// second graph. A candidate is kept only if the reverse order is not already forced.
BR be = new BR (4);
if (!this.firstGraph.pF (second.i (), first))
{
be.Add (new FIE (first, second.i (), this.firstGraph));
}
if (!this.firstGraph.pF (first, second.d ()))
{
be.Add (new FIE (second.d (), first, this.firstGraph));
}
if (!this.secondGraph.pF (first.i (), second))
{
be.Add (new FIE (second, first.i (), this.secondGraph));
}
if (!this.secondGraph.pF (second, first.d ()))
{
be.Add (new FIE (first.d (), second, this.secondGraph));
}
return be;
}
/// Returns true if there is exactly one possibility to order the two segments;
/// that ordering is then applied.
protected bool SeparateSegments (FIY first, FIY second)
{
BE be = this.O (first, second);
// Exactly one candidate means the order is forced and is applied at once. Zero candidates is
// reported, and two or more are left undecided.
switch (be.D)
{
case 1:
FIE ie = (FIE) be.n (0);
ie.f ();
return true;
case 0:
TextWriter err = hP.O (249, '\u008A');
object[] args = new object [4]{"ERROR: No Possibilities to separate Segments: ", first, " ", second};
err.WriteLine (RD.W (args, 'Â', 247));
break;
}
return false;
}
/// The central function that determines which segments of the 2 graphs are dependent.
private void InitDependencies ()
{
// Rows are indexed by segment order in the first graph and columns by order in the second graph.
FIM deps = new FIM (this.firstGraph.f (), this.secondGraph.f ());
Bs cursorUP1, cursorUP2;
FIY srcSegCurrenntHeap, tgtSegPreviousHeap;
Bh.f (this, 3, "Init Dependency Matrix");
Fo visitedEdgesIntern = new Fo (), visitedEdgesExtern = new Fo ();
bool[] visitedEdgesPrev = new bool [this.secondGraph.f ()],
visitedEdgesCurr = new bool [this.firstGraph.f ()];
// For each face, every first-graph segment on its boundary is marked as depending on every
// second-graph segment on that boundary.
FtK forDAG = this.basis.Y ();
while (forDAG.g)
{
FtY activePolygon = forDAG.hd ();
visitedEdgesIntern.Clear ();
visitedEdgesExtern.Clear ();
// The visited flags are reset for each face, so a segment is recorded at most once per face but
// can appear on several faces.
for (int i = 0; i < visitedEdgesPrev.Length; i++)
{
visitedEdgesPrev [i] = false;
}
for (int i = 0; i < visitedEdgesCurr.Length; i++)
{
visitedEdgesCurr [i] = false;
}
BF polygonIterator = activePolygon.Y ();
while (polygonIterator.g)
{
BI segmentNode = polygonIterator.J.X;
tgtSegPreviousHeap = this.secondGraph.nB (segmentNode);
if (!visitedEdgesPrev [tgtSegPreviousHeap.E ()])
{
visitedEdgesExtern.Add (tgtSegPreviousHeap);
visitedEdgesPrev [tgtSegPreviousHeap.E ()] = true;
}
srcSegCurrenntHeap = this.firstGraph.nB (segmentNode);
if (!visitedEdgesCurr [srcSegCurrenntHeap.E ()])
{
visitedEdgesIntern.Add (srcSegCurrenntHeap);
visitedEdgesCurr [srcSegCurrenntHeap.E ()] = true;
}
polygonIterator.x ();
}
cursorUP1 = visitedEdgesIntern.m ();
while (cursorUP1.c)
{
srcSegCurrenntHeap = (FIY) cursorUP1.d ();
cursorUP2 = visitedEdgesExtern.m ();
while (cursorUP2.c)
{
tgtSegPreviousHeap = (FIY) cursorUP2.d ();
deps.v (srcSegCurrenntHeap.E (), tgtSegPreviousHeap.E (), 1);
}
}
forDAG.x ();
}
// Pairs that belong to a common node never depend on each other, so this reset runs after all
// faces have been processed.
Bt nodeCursor = this.basis.p ().Ya ();
while (nodeCursor.g)
{
BI node = nodeCursor.X;
deps.v (this.firstGraph.nB (node).E (), this.secondGraph.nB (node).E (), 0);
nodeCursor.x ();
}
// The dependency graph is emptied before it is rebuilt from the matrix.
BF edgeCursor = this.dependencyGraph.YD ();
edgeCursor.k ();
while (edgeCursor.g)
{
Fz edge = edgeCursor.J;
this.dependencyGraph.f (edge);
edgeCursor.I ();
}
cursorUP1 = this.firstGraph.BA ();
while (cursorUP1.c)
{
srcSegCurrenntHeap = (FIY) cursorUP1.d ();
cursorUP2 = this.secondGraph.BA ();
while (cursorUP2.c)
{
tgtSegPreviousHeap = (FIY) cursorUP2.d ();
if (deps.px (srcSegCurrenntHeap.E (), tgtSegPreviousHeap.E ()) == 1)
{
this.dependencyGraph.q (srcSegCurrenntHeap.l (), tgtSegPreviousHeap.l ());
}
}
}
// Pairs already ordered by either graph are dropped, so only undecided pairs remain.
BF dependencyCursor = this.dependencyGraph.YD ();
while (dependencyCursor.g)
{
Fz dependency = dependencyCursor.J;
if (this.IsDependent (this.GetSegment (dependency.X), this.GetSegment (dependency.y)))
{
this.dependencyGraph.f (dependency);
}
dependencyCursor.x ();
}
Bh.f (this, 3, "Check for simple Extensions");
bool hasExtensions = true;
// Applying one forced ordering can make others forced too, so the pass is repeated until no pair
// is resolved.
while (hasExtensions)
{
hasExtensions = false;
BF extensionCursor = this.dependencyGraph.YD ();
while (extensionCursor.g)
{
Fz extension = extensionCursor.J;
if (this.SeparateSegments (this.GetSegment (extension.X), this.GetSegment (extension.y)))
{
hasExtensions = true;
this.dependencyGraph.f (extension);
}
extensionCursor.x ();
}
}
}
private void CreateDependencyNodes (FIn segments)
{
Bs cursor = segments.BA ();
while (cursor.c)
{
FIY segment = (FIY) cursor.d ();
BI node = this.dependencyGraph.E ();
segment.a (node);
this.nodeToSegment.t ((object) node, (object) segment);
}
}
/// Return a string with the dependencies
[SpecialName]
public string e()
{
StringBuilder sb = new StringBuilder ();
Bx.G<StringBuilder, string> (sb, "Dependencies: ", 151, 'Ö');
Fc cursor = this.c ().E ();
while (cursor.g)
{
FIY[] tag = (FIY[]) cursor.S;
Bx.G<StringBuilder, string> (sb, RD.W (new object[4]{
tag [0], " -> ", tag [1], "\n"
}, 'ͺ', 847), 885, '̴');
cursor.x ();
}
return sb.ToString ();
}
/// Sets the predecessor and successor of all segments
/// of both graphs
private void InitNeighbours ()
{
this.AssignNeighbours (this.firstGraph, this.secondGraph);
this.AssignNeighbours (this.secondGraph, this.firstGraph);
}
/// <summary>
/// The first and last tags of each segment are looked up in the other graph to get its predecessor
/// and successor. A segment is assumed to hold at least two nodes.
/// </summary>
private void AssignNeighbours (FIn segments, FIn otherSegments)
{
Bs cursor = segments.BA ();
while (cursor.c)
{
FIY current = (FIY) cursor.d ();
Fc tagcursor = current.m ().E ();
BI tag1 = (BI) tagcursor.S;
tagcursor.k ();
BI tag2 = (BI) tagcursor.S;
current.J (otherSegments.nB (tag1), otherSegments.nB (tag2));
}
}
/// returns the total length of the edges measured in segment ids
public static int v (FWJ fwjBasis, FIn fiNodes1, FIn fiNodes2)
{
int length = 0;
BF cursorEdges = fwjBasis.p ().YD ();
while (cursorEdges.g)
{
Fz curr = cursorEdges.J;
if (fwjBasis.rB (curr).gV (Fta.H))
{
FIY fstnds = fiNodes1.nB (curr.X), fsttds = fiNodes1.nB (curr.y);
length += fsttds.k () - fstnds.k ();
}
if (fwjBasis.rB (curr).gV (Fta.cco))
{
FIY fstnds = fiNodes2.nB (curr.X), fsttds = fiNodes2.nB (curr.y);
length += fsttds.k () - fstnds.k ();
}
cursorEdges.x ();
}
return length;
}
}
/// <summary>
/// This class represents an ordering of two segments and is used by
/// the nodesplitting algorithm
/// </summary>
internal sealed class FIE
{
private FIY first;
private FIY second;
private FIn graph;
public FIE (FIY first, FIY second, FIn graph)
{
this.first = first;
this.second = second;
this.graph = graph;
}
/// executes the ordering
public void f ()
{
// Orders first before second in the graph this ordering was created for.
this.graph.C (this.first, this.second);
}
[SpecialName]
public bool d()
{
return this.first.b ();
}
/// first segment
[SpecialName]
public FIY b()
{
return this.first;
}
/// second segment
[SpecialName]
public FIY c()
{
return this.second;
}
public override string ToString ()
{
return zq.m<object, object, object> (this.first, " -> ", this.second, 119, 58);
}
}
/// This class represents a generic container for segments.
internal sealed class FIs
{
private Fo segments;
public FIs()
{
this.segments = new Fo ();
}
public FIs (FIY segment)
:this()
{
this.O (segment);
}
/// <summary>
/// Adds a segment to the container
/// </summary>
public void O (FIY segment)
{
this.segments.Add (segment);
}
/// <summary>
/// Returns a cursor over the segments of the container.
/// </summary>
public Fc i ()
{
return this.segments.E();
}
/// <summary>
/// Returns the first segment that has been added to the set
/// </summary>
[SpecialName]
public FIY a()
{
Fc aux = this.i();
FIY first = (FIY) aux.S;
return first;
}
/// <summary>
/// Orders every segment of "outerSegments" before every segment of "innerSegments"
/// in the given graph using the given value.
/// </summary>
public static void X (FIn graph, FIs outerSegments, FIs innerSegments, int value)
{
Fc cursor = outerSegments.i ();
while (cursor.g)
{
FIY outer = (FIY) cursor.S;
Fc cursorInner = innerSegments.i ();
while (cursorInner.g)
{
FIY inner = (FIY) cursorInner.S;
graph.Be (outer, inner, value);
cursorInner.x ();
}
cursor.x ();
}
}
public override string ToString ()
{
StringBuilder sb = new StringBuilder();
Fc cursor = this.i();
while (cursor.g)
{
FIY fiDebugSegment = (FIY) cursor.S;
Bx.G<StringBuilder, string> (sb, FnW.k<string, string> (nc.g<object> (fiDebugSegment, 'ϝ', 944), "  ", 'ƫ', 493), 528, 'ɑ');
cursor.x ();
}
return sb.ToString ();
}
}
/// Represents an event of the node splitting algorithm
internal sealed class FIu
{
/// first set of segments
private FIs firstSegments;
/// the other(second) set of segments
private FIs secondSegments;
/// Type of event(CONVEX, CONCAVE)
private int type;
/// direction of the segments
private Fta direction;
/// debugging reference to the event
private int id;
/// status whether a step(move event to event queue) is performed or not
private bool stepped;
/// status whether a "split" was performed or not
private bool splitted;
public FIu (FIs firstSegments, FIs secondSegments, int type, Fta direction, int id)
{
this.firstSegments = firstSegments;
this.secondSegments = secondSegments;
this.type = type;
this.direction = direction;
this.id = id;
}
/// Type of event(CONVEX, CONCAVE)
[SpecialName]
public int e()
{
return this.type;
}
/// Type of event(CONVEX, CONCAVE)
[SpecialName]
public void a (int type)
{
this.type = type;
}
/// debugging reference to the event
[SpecialName]
public int c ()
{
return this.id;
}
/// direction of the segments
[SpecialName]
public Fta d()
{
return this.direction;
}
/// first set of segments
[SpecialName]
public FIs g()
{
return this.firstSegments;
}
/// the other(second) set of segments
[SpecialName]
public FIs b()
{
return this.secondSegments;
}
/// status whether a step(move event to event queue) is performed or not
[SpecialName]
public bool f ()
{
return this.stepped;
}
/// status whether a step(move event to event queue) is performed or not
[SpecialName]
public void a (bool stepped)
{
this.stepped = stepped;
}
/// status whether a "split" was performed or not
[SpecialName]
public bool a ()
{
return this.splitted;
}
/// status whether a "split" was performed or not
[SpecialName]
public void b (bool splitted)
{
this.splitted = splitted;
}
public override string ToString ()
{
string type;
// Every type other than 1 is printed as convex.
if (this.type != 1)
{
type = "KONVEX";
}
else
{
type = "KONKAVE";
}
object[] ojArr = new object [4]{"type=", type, " dir=", this.direction};
return RD.W (ojArr, '̐', 805);
}
}
internal static class FIR
{
/// Way to store the included nodes of a face at a vertex
public static readonly string F = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
}
internal sealed class FIJ
{
internal FWJ k;
internal zaldaNia.jalsaTro.Algorithms.Graph cff;
public FIJ()
{
}
}
internal sealed class FID
{
private static readonly int Up, Right, Down, Left;
private static readonly string[] DirectionCycles;
/// boolean markers for edges
private Bv edgeMarkers;
private Fan embedding;
/// The node skeleton
private FWJ skeleton;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
static FID ()
{
FID.Up = Fta.v.O();
FID.Right = Fta.H.O();
FID.Down = Fta.cco.O();
FID.Left = Fta.t.O();
FID.DirectionCycles = new string [4]{null, null, null, null};
// Each string lists the four direction symbols clockwise, starting at its own direction, so index
// 0 is always the key direction.
FID.DirectionCycles [FID.Up] = "^>_<";
FID.DirectionCycles [FID.Right] = ">_<^";
FID.DirectionCycles [FID.Down] = "_<^>";
FID.DirectionCycles [FID.Left] = "<^>_";
}
public FID ()
{
this.edgeMarkers = new Bv ();
}
/// marks and hides the flagged edges of the given graph
public void a (zaldaNia.jalsaTro.Algorithms.Graph g)
{
// Flagged edges are recorded in edgeMarkers before being hidden from the graph.
BF cursorEdges = g.YD ();
while (cursorEdges.g)
{
if (cursorEdges.J.S)
{
this.edgeMarkers.L ((object) cursorEdges.J);
g.dp (cursorEdges.J);
}
cursorEdges.x ();
}
}
/// Sets the layout basis whose nodes are split.
[SpecialName]
public void a (FWJ basis)
{
// The embedding and the graph are both derived from the basis, so this must be called before any
// splitting.
this.skeleton = basis;
this.embedding = ((Fan) this.skeleton.o ());
this.graph = this.embedding.k ();
}
/// Determines the location of the splitting side
/// returns the direction UP, RIGHT, DOWN or LEFT
private Fta GetSplitDirection (BI node)
{
int[][] indegrees = this.skeleton.gI(node);
int[] num_fullbends = this.skeleton.gn(node);
// Each side is scored with two neighbouring sides: index 0 of one side plus index 2 of the next
// side clockwise, and the full bends of the same two sides. For example, UP pairs indegrees[Up][0]
// with indegrees[Right][2].
int max_occupied_ports = indegrees[FID.Up][0] + indegrees[FID.Right][2],
max_conncted_bends = num_fullbends[FID.Up] + num_fullbends[FID.Right],
max_occupied_ports_midclockneighbourds = indegrees[FID.Right][0] + indegrees[FID.Down][2],
max_conncted_bends_midclockneighbourds = num_fullbends[FID.Right] + num_fullbends[FID.Down],
max_occupied_ports_antipodal = indegrees[FID.Down][0] + indegrees[FID.Left][2],
max_conncted_bends_antipodal = num_fullbends[FID.Down] + num_fullbends[FID.Left],
max_occupied_ports_midcounterclockneighbourds = indegrees[FID.Left][0] + indegrees[FID.Up][2],
max_conncted_bends_midcounterclockneighbourds = num_fullbends[FID.Left] + num_fullbends[FID.Up];
// UP is the starting candidate; RIGHT, DOWN and LEFT replace it in that order only when they
// occupy strictly fewer ports, or tie on ports with strictly fewer bends, so ties keep the earlier
// direction.
int max_occupied_ports_outerface = max_occupied_ports,
max_conncted_bends_outerface = max_conncted_bends,
dir = FID.Up;
if (max_occupied_ports_midclockneighbourds < max_occupied_ports_outerface)
{
max_occupied_ports_outerface = max_occupied_ports_midclockneighbourds;
max_conncted_bends_outerface = max_conncted_bends_midclockneighbourds;
dir = FID.Right;
}
else if (max_occupied_ports_midclockneighbourds == max_occupied_ports_outerface)
{
if (max_conncted_bends_midclockneighbourds < max_conncted_bends_outerface)
{
max_occupied_ports_outerface = max_occupied_ports_midclockneighbourds;
max_conncted_bends_outerface = max_conncted_bends_midclockneighbourds;
dir = FID.Right;
}
}
if (max_occupied_ports_antipodal < max_occupied_ports_outerface)
{
max_occupied_ports_outerface = max_occupied_ports_antipodal;
max_conncted_bends_outerface = max_conncted_bends_antipodal;
dir = FID.Down;
}
else if (max_occupied_ports_antipodal == max_occupied_ports_outerface)
{
if (max_conncted_bends_antipodal < max_conncted_bends_outerface)
{
max_occupied_ports_outerface = max_occupied_ports_antipodal;
max_conncted_bends_outerface = max_conncted_bends_antipodal;
dir = FID.Down;
}
}
// The LEFT comparison is last, so the running minimum is not updated here; only the direction
// changes.
if (max_occupied_ports_midcounterclockneighbourds < max_occupied_ports_outerface)
{
dir = FID.Left;
}
else if (max_occupied_ports_midcounterclockneighbourds == max_occupied_ports_outerface)
{
if (max_conncted_bends_midcounterclockneighbourds < max_conncted_bends_outerface)
{
dir = FID.Left;
}
}
return Fta.C (dir);
}
/// Splits the node
private void SplitNode (BI node, Fta direction, Bv edges)
{
// A null or empty edge set leaves the node untouched.
if (edges == null || edges.D == 0)
{
return;
}
Fz outerEdge = null;
BF cursor = node.Qu ();
// The first edge with a positive value from go is taken as the outer edge. If there is none, the
// node is split through the embedding's alternative branch below.
while (cursor.g)
{
if (this.skeleton.go (cursor.J) > 0)
{
outerEdge = cursor.J;
break;
}
cursor.x ();
}
Fz prev = null;
Fz tgtinner = null;
if (outerEdge != null)
{
Fta outerDirection = this.skeleton.rB (outerEdge);
BF cursorInner = node.r (outerEdge);
// This walks the edges around the node, starting at the outer edge, and stops before the first one
// whose direction comes after the split direction. prev holds the last edge that does not.
for (int i = 0; i < cursorInner.f; i++)
{
Fz candidate = cursorInner.J;
if (IsSuccessor (outerDirection, this.skeleton.rB (candidate), direction))
{
break;
}
prev = candidate;
cursorInner.dI ();
}
// The edge that follows prev in the rotation becomes the insertion target for the first new port.
cursorInner = node.r (prev);
cursorInner.dI ();
tgtinner = cursorInner.J;
}
// The first edge of the set is taken out and handled separately. The distances for this edge come
// from its neighbours, while every later edge is chained onto the previous mid edge with distance
// 0.
Fz newSourcePort = edges.MO ();
this.graph.ds (newSourcePort);
Fz mid;
if (outerEdge != null)
{
this.embedding.P (tgtinner, newSourcePort);
mid = this.skeleton.gp (newSourcePort);
this.skeleton.QU (newSourcePort, FID.DirectionCycles [direction.O ()]);
this.skeleton.gF (newSourcePort);
this.skeleton.QV (newSourcePort, GetDistance (prev, newSourcePort));
this.skeleton.QV (mid, 1);
this.skeleton.QV (tgtinner, GetDistance (mid, tgtinner));
this.embedding.f ();
}
else
{
mid = this.embedding.L (newSourcePort);
this.skeleton.QU (newSourcePort, FID.DirectionCycles [direction.O ()]);
this.skeleton.gF (newSourcePort);
// Without an outer edge, the fixed distance 3 is used instead of one measured from neighbours.
this.skeleton.QV (newSourcePort, 3);
this.skeleton.QV (mid, 1);
this.embedding.Hk ();
this.embedding.d (((FGt) this.embedding).G ().hd ());
}
// From here on, each new edge is inserted next to the mid edge created in the previous step. This
// keeps the split edges in consecutive order.
tgtinner = mid;
BF remaining = edges.O ();
while (remaining.g)
{
Fz next = remaining.J;
this.graph.ds (next);
this.embedding.P (tgtinner, next);
Fz nextMid = this.skeleton.gp (next);
this.skeleton.QU (next, FID.DirectionCycles [direction.O ()]);
this.skeleton.gF (next);
this.skeleton.QV (next, 0);
this.skeleton.QV (nextMid, 1);
this.skeleton.QV (tgtinner, 0);
this.embedding.f ();
tgtinner = nextMid;
remaining.x ();
}
}
/// Helper method that tests whether the dir candidate comes after the dir limit,
/// starting from the dir start in the direction cycle
private bool IsSuccessor (Fta start, Fta candidate, Fta limit)
{
// The cycle is written twice so that IndexOf starting at any position in the first half still
// finds every direction within the next four characters.
string stringcycle = "^>_<^>_<";
int indexindex = Mu.Yw.E<string, string> (stringcycle, nc.g<object> (start, 'Ƞ', 589), 0, 126);
int indexc = FWY.dwM.dwO.H<string, string> (stringcycle, nc.g<object> (candidate, 'ʋ', 742), indexindex, 866, '͆');
int indexd = stringcycle.IndexOf (limit.ToString (), indexindex);
// Both indices are searched from the start position, so they count clockwise steps from start. A
// strictly larger index means candidate lies beyond limit; when candidate equals limit the result
// is false.
return indexc > indexd;
}
/// determines the distance from dir1 to dir2
private int GetDistance (Fz first, Fz second)
{
/// the corresponding 'clockwise' direction cycle;
string directionCycle = "^>_<^>_<";
char c1 = YY.iM.v<string> (this.skeleton.gI (first), 0, 940, 993);
char c2 = YY.iM.v<string> (this.skeleton.gI (second), 0, 554, 615);
int ind1 = Fao.V<string> (directionCycle, c1, 'ȁ', 517);
int ind2 = directionCycle.IndexOf (c2, ind1);
// For example, '>' (index 1) to '<' (index 3) gives 2.
return ind2 - ind1;
}
}
}
