using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface YLd{void fI(YLs a);void fZ(YbG a);bool RI();void Tx(YbG a);bool RZ();void RR(Yh a,double
b);void RP(RL a,double b);void RD(RL a,double b);void RM(RL a,double b);void Rq(RL a,double b);void Rk(RL
a,double b);void Rf(RL a,double b);void RT(RL a,Ybt b);void bh(RL a,double b,double c);void
Ty(RL a);Ybk.FxI RW(Ybk a,Object b);Ybk.FxP Rj(Ybk a,Object b);}}
