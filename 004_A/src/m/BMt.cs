/*
 * Doubly linked list node holding a BMW, with ciz as the previous node and e as the next. Q,
 * tE(BMW) and tE(BMI) insert before this node and need ciz to be set.
 */
namespace M {
internal sealed class BMt {
internal BMW k;
internal BMt ciz;
internal BMt e;
internal
BMt (
BMW value
, BMt previous
, BMt next
) {
k =
 value;
ciz =
 previous;
e =
 next;
}
internal BMW m () {
return k;
}
internal void tE (
BMt
 previous
) {
ciz =
 previous;
}
internal void x (
BMt
 next
) {
e =
 next;
}
internal BMt S () {
return ciz;
}
internal BMt i () {
return e;
}
/// <summary>
/// Unlinks by joining the neighbours to each other; this node keeps its own links.
/// </summary>
internal void T () {
ciz.x (
e);
e.tE (
ciz);
}
internal void Q (
BMt
 node
) {
node.tE (
ciz);
node.x (
this);
ciz.x (
node);
tE (
node);
}
internal void tE (
BMI
 range
) {
if (!
range.G ()) {
ciz.x (
range.T ());
range.T ().tE (
ciz);
tE (
range.K ());
range.K ().x (
this);
}
}
internal BMt tE (
BMW
 value
) {
BMt node = new BMt (value, ciz, this);
ciz.x (node);
tE (node);
return node;
}
}
}
