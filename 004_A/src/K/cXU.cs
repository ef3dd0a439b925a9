/*
 * Measures distances between boxes, shapes, segments and points. A shape whose (x, q) pair is (0,
 * 1), (0, -1), (1, 0) or (-1, 0) is measured as a box through m. Any other shape is first tested
 * for containment with tolerance 0.001, then measured side by side over its corner list. Each side
 * uses k, the point-to-segment distance.
 */
namespace k {
internal sealed partial class cXU {
private cXU() {
}
private static bool u(Hp shape) {
if (shape.x == 0d && (shape.q == -1d || shape.q == 1d)) {
return true;
}
if (shape.x == -1d && shape.q == 0d) {
return true;
}
return shape.x == 1d && shape.q == 0d;
}
internal static double u(HH box, Hp shape) {
if (u(shape)) {
return m(box, m(shape));
}
if (Hp.C(shape, box, 0.001)) {
return 0d;
}
return Q(box, Hp.d(shape));
}
internal static double m(HH first, HH second) {
if (HH.R(first, second)) {
return 0d;
}
double dx = Y(first, second, false);
double dy = Y(first, second, true);
return Hg.FH.Fs.S(dx * dx + dy * dy, 'Ʃ', 'ǖ');
}
/// <summary>
/// Returns the signed gap between two intervals. First [5, 8] and second [1, 3] give -2. The
/// reverse order gives 2. Any overlap gives 0.
/// </summary>
private static double e(double firstMin, double firstMax, double secondMin, double secondMax) {
if (secondMax < firstMin) {
return secondMax - firstMin;
}
if (firstMax < secondMin) {
return secondMin - firstMax;
}
return 0d;
}
private static double W(HW a, HW b) {
if (HW.h(a, b) != null) {
return 0d;
}
double c = k(a, b.q);
c = NF.xH.j(c, k(a, b.d), 21, '\u000C');
c = NF.xH.j(c, k(b, a.q), 178, '«');
c = System.Math.Min(c, k(b, a.d));
return c;
}
internal static double d(Hp shape, cF point) {
if (u(shape)) {
return R(m(shape), point);
}
if (Hp.H(shape, point, 0.001)) {
return 0d;
}
cF[] corners = Hp.d(shape);
double distance = double.MaxValue;
for (int index = 0; index < corners.Length; index++) {
// The modulo joins the last corner back to the first, which closes the polygon.
HW side = new HW(corners[index], corners[(index + 1) % corners.Length]);
distance = NF.xH.j(distance, k(side, point), 614, 'ɿ');
}
return distance;
}
internal static double k(HW segment, cF point) {
double startX = segment.q.ay;
double endX = segment.d.ay;
double startY = segment.q.az;
double endY = segment.d.az;
double pointX = point.a_;
double pointY = point.b_;
endX -= startX;
endY -= startY;
pointX -= startX;
pointY -= startY;
double projection = 0d;
// A zero or negative dot means the point lies behind the start, so the squared distance to the
// start is kept. A segment whose start equals its end also ends up here, which avoids a division
// by zero.
double dot = pointX * endX + pointY * endY;
if (dot > 0d) {
pointX = endX - pointX;
pointY = endY - pointY;
dot = pointX * endX + pointY * endY;
if (dot <= 0d) {
projection = 0d;
} else {
// For segment (0,0)-(4,0) and point (2,3), dot is 8. The flipped vector (2,-3) also gives 8, so
// projection is 64 / 16 = 4 and 13 - 4 = 9 goes to S. A non-positive second dot means the point
// lies past the end, so the squared distance to the end is kept.
projection = dot * dot / (endX * endX + endY * endY);
}
}
double squared = pointX * pointX + pointY * pointY - projection;
if (squared < 0d) {
return 0d;
}
return Hg.FH.Fs.S(squared, 'ͪ', '̕');
}
}
}
