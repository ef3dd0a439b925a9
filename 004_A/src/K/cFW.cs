/*
 * Turns a target ratio (default 0.2) and the layout's width/height value into a factor. KK applies
 * the factor as offsets on the result: ex is scaled up by the factor and ez is divided by it.
 */
namespace k {
internal sealed class cFW : cXH {
private double ratio;
internal cFW(double value) {
ratio = value;
}
internal cFW() : this(0.2) {
}
public cHS KK(cHO context, cHe layout, cHr result) {
cHS transformer = context.h0();
double factor = a(layout);
if (NO.N(factor, 'ɇ', 562)) {
return result;
}
if (cXX.Q(factor, 257, 'Ĩ')) {
return result;
}
// Factors flagged by NO.N or cXX.Q, and factors below 1e-07, leave result unchanged. Otherwise ex
// 10, ez 10 and factor 2 give offsets 20 - 10 = 10 and 5 - 10 = -5.
if (factor < 1e-07) {
return result;
}
transformer.XS(layout.d().dj(), result);
result.KA(result.ex() * factor - result.ex(), result.ez() / factor - result.ez(), 0d);
return result;
}
[System.Runtime.CompilerServices.SpecialName]
public double a() {
return ratio;
}
[System.Runtime.CompilerServices.SpecialName]
public void a(double value) {
ratio = value;
}
internal double a(cHe layout) {
double width = layout.d().dg();
double height = layout.d().dh();
double current = width / height;
// Width 200 and height 100 give current 2, so ratio 0.2 passes 0.1 to S.
return Hg.FH.Fs.S(ratio / current, '͊', '̵');
}
}
}
