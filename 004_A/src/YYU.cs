using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface YYU{void bM(Yin a,YCq b,YCq c);}}
