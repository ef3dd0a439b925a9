using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface YOn{void sR(Yh a,Yh[] b);void sP(Yh[] a,Yh b);void bR(Yh a,YfR[] b,YfR[] c);void
bP(Yh a,YfR[] b,YfR[] c);}}
