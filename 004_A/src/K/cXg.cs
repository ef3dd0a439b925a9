/*
 * Places offsets around a node layout for one of four orientations, optionally mirrored. oz and SU
 * return coordinates relative to the layout's center, swapping and negating dx and dy depending on
 * the orientation. oJ adds the center to make the result absolute. Orientations other than 0 to 3
 * throw.
 */
namespace k {
internal sealed class cXg : cXN {
private int orientation;
private bool mirrored;
private FF layout;
public cXg(FF nodeLayout, int nodeOrientation, bool isMirrored) {
layout = nodeLayout;
orientation = nodeOrientation;
mirrored = isMirrored;
}
public override double oz(double dx, double dy) {
if (!mirrored) {
switch (orientation) {
case 0:
// Orientation 0 with P 30 and dx 5 gives -15 + 5 = -10 from the center. oJ turns that into j + 15
// - 10 = j + 5.
return layout.P * -0.5 + dx;
case 1:
return layout.P * 0.5 + dy;
case 2:
return layout.P * 0.5 - dx;
case 3:
return layout.P * -0.5 - dy;
}
throw new System.Exception("Cannot be!");
}
// Mirroring negates oz for orientations 0 and 2, and negates SU for orientations 1 and 3.
switch (orientation) {
case 0:
return layout.P * 0.5 - dx;
case 1:
return layout.P * 0.5 + dy;
case 2:
return layout.P * -0.5 + dx;
case 3:
return layout.P * -0.5 - dy;
}
throw new System.Exception("Cannot be!");
}
public override double SU(double dx, double dy) {
if (!mirrored) {
switch (orientation) {
case 0:
return layout.p * -0.5 - dy;
case 1:
return layout.p * -0.5 + dx;
case 2:
return layout.p * 0.5 + dy;
case 3:
return layout.p * 0.5 - dx;
}
throw new System.Exception("Cannot be!");
}
switch (orientation) {
case 0:
return layout.p * -0.5 - dy;
case 1:
return layout.p * 0.5 - dx;
case 2:
return layout.p * 0.5 + dy;
case 3:
return layout.p * -0.5 + dx;
}
throw new System.Exception("Cannot be!");
}
public override cF oJ(double dx, double dy) {
return new cF(layout.j + layout.P * 0.5 + oz(dx, dy), layout.h + layout.p * 0.5 + this.SU(dx, dy));
}
/// <summary>
/// Returns either the invariant culture or null depending on a and b. It uses a state loop whose
/// transitions read fixed entries of shared arrays.
/// </summary>
internal static System.Globalization.CultureInfo h(short a, char b) {
object culture = null;
int counter = 0;
int state = 0;
char[] first = cyM.Tf;
char[] second = cWy.lu;
byte[] third = jX.lI;
int[] fourth = cFS.R;
char[] fifth = cXd.hC;
while (true) {
switch (state) {
case 2:
culture = System.Globalization.CultureInfo.InvariantCulture;
state = third[296] - 49;
break;
case 3:
state = fifth[372] - 23707;
break;
case 5:
culture = null;
state = second[205] - 4097;
break;
case 6:
state = 7;
break;
case 7:
state = ((b ^ a) - 87 ^ counter) == 0 ? 2 : 5;
break;
case 8:
case 11:
counter++;
state = (a * a + a) % 2 == 0 ? fourth[88] - 34756 : 6;
break;
case 9:
return culture as System.Globalization.CultureInfo;
case 10:
state = (a * a + a) % 2 == 0 ? fourth[88] - 34756 : 6;
break;
default:
counter = 0;
state = first[263] - 30727;
break;
}
}
}
}
}
