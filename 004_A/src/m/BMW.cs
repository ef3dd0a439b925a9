/*
 * Pairs a head and a tail BMq and tracks a removed flag together with its entry in a BMt linked
 * list. V marks the pair removed and unlinks that entry. W only clears the flag and does not
 * relink the entry.
 */
namespace M {
internal sealed class BMW : BMM {
private BMq head;
private BMq tail;
private BMt listNode;
private bool removed;
internal BMW (BMq first, BMq second) {
head = first;
tail = second;
}
public
 override
 string
 ToString () {
// The q part is appended only when q is set.
if (
q !=
 null) {
object[] parts = new object[5];
parts[0] = Jq ();
parts[1] = "^";
parts[2] = tail.Jq ();
parts[3] = ": ";
parts[4] = Bay.f<object>(q, 514, 576);
return
pI.W (parts, 'ʕ', 743);
}
return
string.Concat (
Jq (), "^", tail.Jq ());
}
internal
 override
 string
 JB () {
return
Fd.N<object, object, object>(
Jq (), "^", tail.Jq (), 'ʤ', '˯');
}
internal
 override
 BMq
 JX () {
return
head;
}
internal BMq Y () {
return
tail;
}
internal void U() {
q.p();
if (
tail !=
 null) {
tail.O().R();
}
}
internal void V () {
removed = true;
if (
listNode !=
 null) {
listNode.T ();
}
listNode = null;
}
internal void W () {
removed = false;
}
internal void tk (
BMt
 node
) {
listNode = node;
}
internal
 override
 int
 Jq () {
return
head.Jq();
}
/// <summary>
/// True when the tail's x() is below level; x(int) tests for equality instead.
/// </summary>
internal bool tk (
int
 level
) {
return
tail.x () <
level;
}
internal bool x (
int
 level
) {
return
tail.x () ==
level;
}
internal
 override
 bool
 JP () {
return
removed;
}
}
}
