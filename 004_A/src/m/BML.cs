/*
 * Orders nodes by the array l when it is set, and otherwise by BMO's graph node iteration.
 */
namespace M {
internal sealed class BML : BMO {
internal rF[] l;
public
BML
 (
) {
l =
 null;
}
protected
 override
 void
 Jo () {
}
internal
 override
 rt
 JJ () {
if (
l ==
 null) {
return
 base.JJ();
}
return new ArrayNodeIterator(this);
}
private sealed class ArrayNodeIterator : rt {
internal int index;
private readonly BML owner;
public ArrayNodeIterator (BML ordering) {
owner =ordering;
index = 0;
}
public
 bool
 HasNext {
get {
return
index <
owner.l.Length;
}
}
public
 object
 o () {
// Advances first, then returns the element at the previous index.
index++;
return
owner.l[index - 1];
}
public
 void
 F () {
}
}
}
}
