/*
 * Extends XET with void methods that take doubles or another XET, plus parameterless double
 * getters H, J and O.
 */
namespace A{
internal interface TET:XET{void S();void M(XET Z);void U(double Z,double T,double Q);void L(XET Z,double T);void K();void W(double Z);double H();void ZX(double Z);
double J();void XX(double Z);double O();void TX(double Z);void QX(double Z,double T,double Q);void VX(double Z);}}
