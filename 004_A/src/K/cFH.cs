/*
 * Adds a feature that runs the base duplicate check, clears the layouter's a flag and registers a
 * DQQ stage. DQQ.So walks every node of the graph's grouping and sets values on that node's hint
 * from the ya lookup.
 */
namespace k {
internal sealed class cFH : cXS {
public override void DD(cHp layouter) {
base.DD(layouter);
((gl)layouter).a = false;
layouter.b(new cFH.DQQ());
}
public cFH() {
}
internal sealed class DQQ : cHN {
public void So(cHe layout, cHg graph) {
Xa grouping = graph.@do();
if (ya.Z(grouping)) {
return;
}
ya groups = new ya(grouping);
try {
for (HN cursor = grouping.Hg(); cursor.j; cursor.G()) {
Hg node = cursor.W;
cHg.Dey hint = graph.Gy(node);
if (groups.k(node) && ((cN)groups.Q(node)).j > 0) {
hint.a(true);
}
if ((object)groups.W(node) != (object)groups.U) {
hint.a(graph.GP(groups.W(node)));
}
}
} finally {
// Sits in finally, so groups.d() runs even when a hint call throws.
groups.d();
}
}
public DQQ() {
}
}
}
}
