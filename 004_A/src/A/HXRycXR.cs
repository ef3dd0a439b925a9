namespace A
{
public class URR {
public URR() {
}
public static TAR[] R(zaldaNia.jalsaTro.Algorithms.Graph graph) {
KRR componentMap = UZL.R(new int[graph.XA]);
return S(graph, componentMap, URR.R(graph, componentMap));
}
/// <summary>
/// Every node is reset to -1 first because LabelComponent treats -1 as unvisited. Each unvisited
/// node met in graph order starts a new component numbered by count, so labels run from 0 to
/// count-1.
/// </summary>
public static int R(zaldaNia.jalsaTro.Algorithms.Graph graph, KRR componentMap) {
IRR nodes = graph.CA();
while (nodes.Q) {
componentMap.P(nodes.IR, -1);
nodes.P();
}
int count = 0;
QLA stack = new QLA(graph.XA);
IRR cursor = graph.CA();
while (cursor.Q) {
VAR node = cursor.IR;
if ( componentMap.F(node) == -1) {
LabelComponent(node, stack, componentMap, count++);
}
cursor.P();
}
return count;
}
/// <summary>
/// Adds one edge between each pair of consecutive components, so n components get n-1 new edges;
/// for example, 3 components yield edges from 0 to 1 and from 1 to 2. The returned collection holds
/// only those new edges.
/// </summary>
public static YXR L(zaldaNia.jalsaTro.Algorithms.Graph graph) {
YXR result = new YXR();
TAR[] components = URR.R(graph);
int i = 0;
while (i < components.Length - 1) {
OXR edge = graph.GR(components[i].HA(), components[i+1].NA());
result.K(edge);
i++;
}
return result;
}
/// <summary>
/// Labels must lie between 0 and count-1, because each node's label indexes directly into the array
/// of count containers.
/// </summary>
public static TAR[] S(zaldaNia.jalsaTro.Algorithms.Graph graph, KRR componentMap, int count) {
TAR[] components = new TAR[count];
int i = 0;
while (i < count) {
components[i] = new TAR();
i++;
}
IRR cursor = graph.CA();
while (cursor.Q) {
components[componentMap.F(cursor.IR)].J(cursor.IR);
cursor.P();
}
return components;
}
/// <summary>
/// The first two checks answer without any labeling. Otherwise the graph counts as connected when
/// it has at most one component.
/// </summary>
public static bool U(zaldaNia.jalsaTro.Algorithms.Graph graph) {
if (graph.SA) return true;
if (graph.AA < graph.XA-1) return false;
return URR.R(graph, UZL.R(new int[graph.XA])) <= 1;
}
/// <summary>
/// Iterative search that follows outgoing and incoming edges alike, so edge direction is ignored. A
/// node is labeled when it is pushed, not when it is popped, so it can never be pushed twice.
/// </summary>
private static void LabelComponent(VAR start, QLA stack, KRR componentMap, int component) {
stack.R(start);
componentMap.P(start, component);
while (!stack.L()) {
VAR node = (VAR) stack.S();
OXR outEdge = node.OR;
while (outEdge != null) {
VAR target = outEdge.P;
if ( componentMap.F(target) == -1) {
componentMap.P(target, component);
stack.R(target);
}
outEdge = outEdge.AR;
}
OXR inEdge = node.KR;
while (inEdge != null) {
VAR source = inEdge.Q;
if ( componentMap.F(source) == -1) {
componentMap.P(source, component);
stack.R(source);
}
inEdge = inEdge.LR;
}
}
}
public static YXR[] M(zaldaNia.jalsaTro.Algorithms.Graph graph) {
NXR componentMap = UZL.L(new int[graph.AA]);
int count = M(graph, componentMap);
return I(graph, componentMap, count);
}
public static int M(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR componentMap) {
return M(graph, componentMap, UZL.R(new bool[graph.XA]));
}
public static int M(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR componentMap, KRR articulationMap) {
URR.BiconnectedSearch search = new URR.BiconnectedSearch(componentMap, articulationMap);
search.SR(graph);
return search.componentCount;
}
/// <summary>
/// Edges labeled -1 belong to no component and are left out of every container.
/// </summary>
public static YXR[] I(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR componentMap, int count) {
YXR[] components = new YXR[count];
int i = 0;
while (i < count) {
components[i] = new YXR();
i++;
}
PXR cursor = graph.GA();
while (cursor.Q) {
int component = componentMap.F(cursor.UR);
if (component > -1) {
components[component].K(cursor.UR);
}
cursor.P();
}
return components;
}
/// <summary>
/// Picks one representative node per biconnected component, chains the representatives with new
/// edges, and returns those edges. With one component or none, nothing is added. A multi-edge
/// component gets a representative only if its edges touch exactly one distinct node marked in
/// articulationMap; the representative is then the endpoint of the component's first edge that is
/// not that node. A single-edge component uses an endpoint accepted by IsEndNode, with the source
/// tested first.
/// </summary>
public static YXR V(zaldaNia.jalsaTro.Algorithms.Graph graph) {
YXR addedEdges = new YXR();
KRR articulationMap = UZL.R(new bool[graph.XA]);
NXR componentMap = UZL.L(new int[graph.AA]);
int count = M(graph, componentMap, articulationMap);
YXR[] components = I(graph, componentMap, count);
if (components.Length > 1) {
TAR representatives = new TAR();
int i = 0;
while (i < components.Length) {
YXR component = components[i];
VAR representative = null;
if ( component.Count == 1) {
OXR edge = component.QA();
if (IsEndNode(edge.Q, true)) {
representative = edge.Q;
} else if (IsEndNode(edge.P, false)) {
representative = edge.P;
}
} else {
PXR cursor = component.ZA();
while (cursor.Q) {
OXR edge = cursor.UR;
if (articulationMap.K(edge.Q)) {
if (representative == null) {
representative = edge.Q;
} else if (representative != edge.Q) {
representative = null;
break;
}
}
if (articulationMap.K(edge.P)) {
if (representative == null) {
representative = edge.P;
} else if (representative != edge.P) {
representative = null;
break;
}
}
cursor.P();
}
if (representative != null) {
OXR first = component.QA();
if (first.Q == representative) {
representative = first.P;
} else {
representative = first.Q;
}
}
}
if (representative != null) {
representatives.K(representative);
}
i++;
}
// Representatives are taken out in order and each one is joined to the one before it: a, b, c give
// edges a-b and b-c.
VAR previous = representatives.P ? null : representatives.XL();
while (!representatives.P) {
VAR next = representatives.XL();
addedEdges.RR(graph.GR(previous, next));
previous = next;
}
}
return addedEdges;
}
/// <summary>
/// Returns true at once when node.VR is 1. Otherwise the difference of the two counts must be
/// exactly 1 in the asked direction, and every edge in that direction's list must have XR set.
/// </summary>
private static bool IsEndNode(VAR node, bool incoming) {
if ( node.VR == 1) {
return true;
}
if ( incoming) {
if ( node.TR - node.JR != 1) {
return false;
}
OXR inEdge = node.KR;
while (inEdge != null) {
if ( !inEdge.XR) {
return false;
}
inEdge = inEdge.LR;
}
} else {
if ( node.JR - node.TR != 1) {
return false;
}
OXR outEdge = node.OR;
while (outEdge != null) {
if ( !outEdge.XR) {
return false;
}
outEdge = outEdge.AR;
}
}
return true;
}
public static bool J(zaldaNia.jalsaTro.Algorithms.Graph graph) {
return M(graph, UZL.L(new int[graph.AA])) <= 1;
}
/// <summary>
/// Clears the whole visited array before searching, so only nodes reached from start end up true.
/// </summary>
public static void T(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR start, bool directed, bool[] visited) {
int i = 0;
 while (i < visited.Length) {
visited[i] = false;
i++;
}
MarkReachable(start, directed, visited, null);
}
public static void T(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR start, bool directed, bool[] hiddenEdges, bool[] visited) {
int i = 0;
 while (i < visited.Length) {
visited[i] = false;
i++;
}
MarkReachable(start, directed, visited, hiddenEdges);
}
public static TAR O(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR startNodes, int maxDistance) {
return CollectNeighborhood(graph, startNodes, maxDistance, 1);
}
public static TAR K(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR startNodes, int maxDistance) {
return CollectNeighborhood(graph, startNodes, maxDistance, -1);
}
public static TAR G(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR startNodes, int maxDistance) {
return CollectNeighborhood(graph, startNodes, maxDistance, 0);
}
/// <summary>
/// A direction of 1 follows outgoing edges only, -1 follows incoming edges only, and 0 follows
/// both. Start nodes are marked visited and are never returned. The loop runs at most maxDistance+1
/// passes: the first pass only expands the start nodes, and each later pass adds the level it
/// expands. For example, maxDistance 2 runs passes at 2, 1 and 0 and adds nodes at distance 1 and
/// 2; nodes found at distance 3 are collected but never added. An empty start set or a true
/// graph.SA gives an empty result.
/// </summary>
private static TAR CollectNeighborhood(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR startNodes, int maxDistance, int direction) {
TAR result = new TAR();
KRR visited = UZL.R(new bool[graph.XA]);
if (!graph.SA && !startNodes.P) {
TAR current = new TAR();
IRR cursor = startNodes.EA();
while (cursor.Q) {
VAR node = cursor.IR;
visited.Z(node, true);
current.J(node);
cursor.P();
}
bool firstLevel = true;
while (!current.P && maxDistance-- >= 0) {
TAR level = current;
current = new TAR();
IRR levelCursor = level.EA();
while (levelCursor.Q) {
VAR node = levelCursor.IR;
if ( direction >= 0) {
OXR outEdge = node.OR;
while (outEdge != null) {
VAR target = outEdge.P;
if ( !visited.K(target)) {
visited.Z(target, true);
current.J(target);
}
outEdge = outEdge.AR;
}
}
if ( direction <= 0) {
OXR inEdge = node.KR;
while (inEdge != null) {
VAR source = inEdge.Q;
if ( !visited.K(source)) {
visited.Z(source, true);
current.J(source);
}
inEdge = inEdge.LR;
}
}
levelCursor.P();
}
if (firstLevel) {
firstLevel = false;
} else {
result.RA(level);
}
}
}
return result;
}
/// <summary>
/// Breadth-first search that marks a node when it is queued, so each node enters the queue at most
/// once. Edges whose index is flagged in hiddenEdges are skipped; a null array skips none.
/// </summary>
private static void MarkReachable(VAR start, bool directed, bool[] visited, bool[] hiddenEdges) {
TAR queue = new TAR();
queue.RR(start);
visited[start.Z] = true;
 while (!queue.P) {
VAR node = queue.XL();
PXR edges = directed ? node.QR() : node.DR();
 while (edges.Q) {
OXR edge = edges.UR;
if ( hiddenEdges == null || !hiddenEdges[edge.Z]) {
VAR other = edge.H(node);
int index = other.Z;
if ( !visited[index]) {
visited[index] = true;
queue.RR(other);
}
}
edges.P();
}
}
}
public static TAR[] F(zaldaNia.jalsaTro.Algorithms.Graph graph) {
KRR componentMap = UZL.R(new int[graph.XA]);
return S(graph, componentMap, F(graph, componentMap));
}
/// <summary>
/// As in the weak version, every node is set to -1 before labeling.
/// </summary>
public static int F(zaldaNia.jalsaTro.Algorithms.Graph graph, KRR componentMap) {
 IRR cursor = graph.CA();
while (cursor.Q) {
componentMap.P(cursor.IR, -1);
cursor.P();
}
return LabelStronglyConnected(graph, componentMap);
}
public static bool D(zaldaNia.jalsaTro.Algorithms.Graph graph) {
return F(graph, UZL.R(new int[graph.XA])) <= 1;
}
/// <summary>
/// Iterative path-based search in which a preorder of 0 means unvisited, so numbering starts at 1.
/// currentEdge records each node's position in its outgoing edge list, so the scan resumes there
/// whenever the node is on top again. rootStack holds candidate component roots. An
/// already-numbered node reached while still on the path, or while still unassigned on
/// componentStack, pops every root numbered after it, merging those nodes into one component. When
/// a finished node is the top root, every componentStack node numbered at or after it forms the
/// next component.
/// </summary>
private static int LabelStronglyConnected(zaldaNia.jalsaTro.Algorithms.Graph graph, KRR componentMap) {
bool[] onDfsStack = new bool[graph.XA];
bool[] onComponentStack = new bool[graph.XA];
int[] preorder = new int[graph.XA];
OXR[] currentEdge = new OXR[graph.XA];
QLA dfsStack = new QLA(graph.XA);
QLA rootStack = new QLA(graph.XA);
QLA componentStack = new QLA(graph.XA);
int nextNumber = 1;
int componentCount = 0;
IRR cursor = graph.CA();
while (cursor.Q) {
VAR start = cursor.IR;
int startIndex = start.Z;
if ( preorder[startIndex] == 0) {
preorder[startIndex] = nextNumber;
nextNumber++;
dfsStack.R(start);
onDfsStack[startIndex] = true;
rootStack.R(start);
componentStack.R(start);
onComponentStack[startIndex] = true;
while (!dfsStack.L()) {
VAR node = (VAR) dfsStack.R();
int index = node.Z;
OXR edge;
if ( currentEdge[index] != null) {
edge = currentEdge[index].AR;
currentEdge[index] = edge;
} else {
edge = currentEdge[index] = node.OR;
}
if ( edge == null) {
VAR finished = (VAR) dfsStack.S();
int finishedIndex = finished.Z;
onDfsStack[finishedIndex] = false;
if ( rootStack.R() == finished) {
rootStack.S();
while (!componentStack.L() && preorder[finishedIndex] <= preorder[((VAR) componentStack.R()).Z]) {
VAR member = (VAR) componentStack.S();
onComponentStack[member.Z] = false;
componentMap.P(member, componentCount);
}
componentCount++;
}
} else {
VAR target = edge.P;
int targetIndex = target.Z;
if ( preorder[targetIndex] == 0) {
preorder[targetIndex] = nextNumber;
nextNumber++;
dfsStack.R(target);
onDfsStack[targetIndex] = true;
componentStack.R(target);
onComponentStack[targetIndex] = true;
rootStack.R(target);
} else if ( (onDfsStack[targetIndex] && preorder[targetIndex] <= preorder[index])
|| (!onDfsStack[targetIndex] && preorder[targetIndex] < preorder[index] && onComponentStack[targetIndex])) {
while (preorder[targetIndex] < preorder[((VAR) rootStack.R()).Z]) {
rootStack.S();
}
}
}
}
}
cursor.P();
}
return componentCount;
}
/// <summary>
/// Callbacks for the YN search that keep edges on edgeStack and per-node dfsNumber and lowPoint
/// values. An edge with XR set is popped right after it is pushed and labeled -1. When WR finds
/// node's lowPoint at least other's dfsNumber, the edges pushed since edge, plus edge itself,
/// become one component, and other is marked as an articulation node. The exception is when this
/// empties edgeStack: the first such case only sets rootComponentSeen, and a later one marks other.
/// </summary>
internal class BiconnectedSearch : YN {
internal int[] lowPoint;
internal int[] dfsNumber;
internal QLA edgeStack;
internal NXR componentMap;
internal KRR articulationMap;
internal bool rootComponentSeen;
internal int componentCount;
internal BiconnectedSearch(NXR componentMap, KRR articulationMap) {
this.articulationMap = articulationMap;
this.componentMap = componentMap;
rootComponentSeen = false;
}
public override void SR(zaldaNia.jalsaTro.Algorithms.Graph graph) {
lowPoint = new int[graph.RA];
dfsNumber = new int[graph.RA];
edgeStack = new QLA(graph.AA);
base.SR(graph);
}
protected override void XR(VAR node, int number) {
dfsNumber[node.Z] = lowPoint[node.Z] = number;
}
protected override void RR(OXR edge, VAR node, bool treeEdge) {
edgeStack.R(edge);
if (!treeEdge) {
if (!edge.XR) {
VAR other = edge.H(node);
lowPoint[other.Z] = System.Math.Min(lowPoint[other.Z], dfsNumber[node.Z]);
} else {
componentMap.P(edge, -1);
edgeStack.S();
}
}
}
/// <summary>
/// Clears rootComponentSeen, so the next component that empties edgeStack only sets the flag
/// instead of marking an articulation node.
/// </summary>
protected override void MR(VAR node) {
rootComponentSeen = false;
}
protected override void WR(OXR edge, VAR node) {
VAR other = edge.H(node);
if (lowPoint[node.Z] >= dfsNumber[other.Z]) {
while (edgeStack.R() != edge) {
componentMap.P(edgeStack.S(), componentCount);
}
componentMap.P(edgeStack.S(), componentCount);
componentCount++;
if (!edgeStack.L()) {
articulationMap.Z(other, true);
} else if (!rootComponentSeen) {
rootComponentSeen = true;
} else {
articulationMap.Z(other, true);
}
}
// lowPoint is passed from node to other only after any component has been cut off, so the cut test
// above sees node's own value.
lowPoint[other.Z] = System.Math.Min(lowPoint[other.Z], lowPoint[node.Z]);
}
}
}
} // namespace A
