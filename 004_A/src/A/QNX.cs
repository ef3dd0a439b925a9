/*
 * Public interface with three operations: S returns a double, while G and M return nothing.
 */
namespace A {
public interface QNX{
void G(HHX Z,TDX T,XDX Q);

double S(HHX Z,QDX T,XDX Q,PTX V,PTX R);

void M(HHX Z,TDX T,XDX Q);
}
}
