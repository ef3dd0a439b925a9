/*
 * Records two segments and a distance between them; HWu keeps one per max-distance constraint.
 */
namespace E {

internal sealed class HWl {
protected internal HWC l;
protected internal HWC R;
protected double distance;
public HWl(HWC x, HWC X, double value) {
	l     = x;
	R    = X;
	distance = value;
}
public HWC b() {
	return l;
}
public HWC c() {
	return R;
}
public double a() {
	return distance;
}
}
}
