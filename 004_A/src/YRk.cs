using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface YRk{double kx(YRE a);double ky(YRE a);Yb kb(YRE a);YRE sO(double a,double b);YRE kL(Yb a);IComparer
at();IComparer au();IComparer av();int bf(YRE a,YRE b,YRE c);int sG(YRt a,YRE b);bool bT(YRE a,YRE b,YRE
c);bool bW(YRE a,YRE b,YRE c);bool bj(YRE a,YRE b,YRE c);YRt sh(YRE a,YRE b);IComparer @as();bool
sU(YRE[] a,YRE b);}}
