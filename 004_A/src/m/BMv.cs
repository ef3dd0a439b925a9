/*
 * An edge between two BMM with a mutable weight Y, returned by JA; JE returns true and Jk returns
 * false.
 */
namespace M {
internal sealed class BMv : BMC {
internal int Y;
public
BMv (
BMM
 source
, BMM
 target
, int weight
) : base (source, target) {
Y =
 weight;
}
internal
 override
 int
 JA () {
return
Y;
}
internal void to (
int
 weight
) {
Y =
 weight;
}
internal
 override
 bool
 JE () {
return true;
}
internal
 override
 bool
 Jk () {
return false;
}
}
}
