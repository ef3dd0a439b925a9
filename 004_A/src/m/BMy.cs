namespace M {
/// <summary>
/// Accepts only rF keys; values are stored through m and looked up from the map.
/// </summary>
internal sealed class BMy : Gr {
private Ga map;
public BMy() {
map = new Ga();
}
public
 override
 bool
 gI (
object
 a
) {
if (
a
 is
 rF)
 {
return true;
}
return false;
}
public
 override
 object
 I (
object
 a
) {
return
map.gn(a);
}
public void m (
rF
 a
, object
 b
) {
map.u(a, b);
}
}
}
