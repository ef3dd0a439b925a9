using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Yfq:Yx{void RC(YfR a,object b);void Rv(YfR a,bool b);void RI(YfR a,double b);void RZ(YfR a,int
b);}}
