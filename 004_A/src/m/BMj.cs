/*
 * Orders edges leaving node cje by the shape of their routed paths. For each edge, I.gL gives the
 * path points, read from cje's end: forwards when cje is the edge's R, backwards otherwise. This
 * yields the first segment and, for longer paths, the next point. Straight edges sort by
 * coordinate, turning edges before non-turning ones, and bent edges of the same kind by bend
 * distance.
 */
namespace M {
internal sealed class BMj : System.Collections.IComparer {
internal rH I;
internal rF cje;
internal static int[] qE;
public BMj(rH
 a
, rF
 b
) {
I =a;
cje = b;
}
public int Compare(object a, object b) {
Bz first = (Bz)a;
Bz second = (Bz)b;
bool firstStarts = (object)cje == (object)first.R;
bool secondStarts = (object)cje == (object)second.R;
BM firstPath = I.gL(first);
int firstCount = firstPath.l;
// A path of exactly two points has no bend. Paths need at least two points for the indexing to
// stay in range.
bool firstStraight = firstCount == 2;
int index = firstStarts ? 0 : firstCount - 1;
BS firstStart = (BS)firstPath.C(index);
index += firstStarts ? 1 : -1;
BS firstBend = (BS)firstPath.C(index);
bool firstVertical = IsVertical(firstStart, firstBend);
bool firstTurns = false;
if (!firstStraight) {
index += firstStarts ? 1 : -1;
BS firstNext = (BS)firstPath.C(index);
firstTurns = TurnsBack(firstStart, firstBend, firstNext);
}
BM secondPath = I.gL(second);
int secondCount = secondPath.l;
bool secondStraight = secondCount == 2;
index = secondStarts ? 0 : secondCount - 1;
BS secondStart = (BS)secondPath.C(index);
index += secondStarts ? 1 : -1;
BS secondBend = (BS)secondPath.C(index);
bool secondVertical = IsVertical(secondStart, secondBend);
bool secondTurns = false;
if (!secondStraight) {
index += secondStarts ? 1 : -1;
BS secondNext = (BS)secondPath.C(index);
secondTurns = TurnsBack(secondStart, secondBend, secondNext);
}
if (firstStraight && secondStraight) {
if (firstVertical != secondVertical) {
return 0;
}
// Example: two straight vertical edges with ax 3 and 5 give -1, so the one at 3 comes first. Edges
// with differing orientations compare equal.
double firstCoordinate = firstVertical ? firstStart.ax : firstStart.ay;
double secondCoordinate = secondVertical ? secondStart.ax : secondStart.ay;
if (firstCoordinate < secondCoordinate) {
return -1;
}
if (firstCoordinate > secondCoordinate) {
return 1;
}
return 0;
}
// A straight edge sorts after a turning edge and before a non-turning one.
if (firstStraight) {
return secondTurns ? 1 : -1;
}
if (secondStraight) {
return firstTurns ? -1 : 1;
}
if (firstTurns && !secondTurns) {
return -1;
}
if (!firstTurns && secondTurns) {
return 1;
}
double firstDistance = DistanceToNode(firstBend, firstVertical);
double secondDistance = DistanceToNode(secondBend, secondVertical);
if (firstTurns) {
if (firstDistance < secondDistance) {
return -1;
}
if (firstDistance > secondDistance) {
return 1;
}
return 0;
}
// For two non-turning edges the order is reversed, so the farther bend sorts first.
if (secondDistance < firstDistance) {
return -1;
}
if (secondDistance > firstDistance) {
return 1;
}
return 0;
}
private double DistanceToNode(BS
 point
, bool
 vertical
) {
if (vertical) {
return pI.B(point.ay - I.S(cje), '\u035B', 808);
}
return System.Math.Abs(point.ax - I.N(cje));
}
private bool TurnsBack(BS
 start
, BS
 bend
, BS
 next
) {
if (pI.B(start.ax - bend.ax, 'ð', 131) < pI.B(start.ay - bend.ay, 'ǎ', 445)) {
return next.ax <= bend.ax;
}
return next.ay <= bend.ay;
}
private bool IsVertical(BS
 start
, BS
 end
) {
return pI.B(start.ax - end.ax, 'ʁ', 754) < System.Math.Abs(start.ay - end.ay);
}
}
}
