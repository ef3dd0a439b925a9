/*
 * Supplies iterators over a graph's nodes (JJ, starting from G.Mg()) and over one node's edges
 * (Dc, starting from node.h()). Each iterator returns the cursor's current item and then advances
 * the cursor. Removing through either iterator throws NotSupportedException.
 */
namespace M {
internal class BMO : BMn {
internal
BMO
 (
) {
}
internal
BMO
 (
zaldaNia
.
jalsaTro
.
Algorithms
.
Graph
 graph
) : base (graph) {
}
protected
 override
 void
 Jo () {
}
internal
 override
 rt
 Dc (
rF
 node
) {
return new EdgeIterator(node);
}
internal
 override
 rt
 JJ () {
return new NodeIterator(this);
}
private sealed class EdgeIterator : rt {
internal rB edges;
private readonly rF node;
public EdgeIterator (rF a) {
node =a;
edges = a.h();
}
public
 bool
 HasNext {
get {
return
edges.I;
}
}
public
 object
 o () {
// The current edge must be read before X() advances the cursor, or the first edge would be
// skipped.
Bz edge = edges.x;
edges.X();
return
edge;
}
public
 void
 F () {
throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
}
}
private sealed class NodeIterator : rt {
internal rG nodes;
private readonly BMO owner;
public NodeIterator (BMO ordering) {
owner =ordering;
nodes = owner.G.Mg ();
}
public
 bool
 HasNext {
get {
return
nodes.I;
}
}
public
 object
 o () {
rF node = nodes.a;
nodes.X();
return
node;
}
public
 void
 F () {
throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
}
}
}
}
