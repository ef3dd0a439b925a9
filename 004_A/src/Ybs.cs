using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Ybs:Ybt{void Rh();void fP(Ybt a);void bO(double a,double b,double c);void Rs(Ybt a,double
b);void RU();void fD(double a);double ex();void ey(double a);double ez();void e0(double a);double
e1();void e2(double a);void bG(double a,double b,double c);void fM(double a);}}
