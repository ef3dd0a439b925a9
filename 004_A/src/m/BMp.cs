/*
 * Compares edges by a score built from marks on edge.R or edge.m and from the constraints GW.f
 * returns for both ends.
 */
namespace M {
internal sealed class BMp : System.Collections.IComparer {
private rH data;
private Gp marked;
public BMp (rH a
, Gp b
) {
data =a;
marked = b;
}
public int Compare(object a, object b) {
return
Bj.Y (
Score(
(Bz)
a), Score ((Bz)b
)
);
}
private int Score (
Bz
 edge
) {
int score = 0;
if (
marked.Pu (
edge.R)) {
score += -128;
} else if (
marked.Pu (
edge.m)) {
score += -64;
}
score += Weight(GW.f(
data, edge, true
)
);
score += Weight(GW.f(
data, edge, false
)
);
return
score;
}
private int Weight (
rW
 constraints
) {
int sum = 0;
if (
constraints !=
 null
 && !
constraints.m) {
rt cursor = constraints.g();
while (
cursor.R) {
GU item = (GU)cursor.o();
// Each item starts at -16 if item.R and at -4 otherwise, and each of the four GO flags adds one.
// For example, item.R with two flags gives -14.
int value = item.R ? -16 : -4;
if (
item.W(GO.k)) {
value -= -1;
}
if (
item.W(GO.m)) {
value -= -1;
}
if (
item.W(GO.F)) {
value -= -1;
}
if (
item.W(GO.H)) {
value -= -1;
}
sum = Hy.I (value, sum, 74, 28)
;
}
}
return
sum;
}
}
}
