using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Ynf:Yqk{void hb(Ynq a);}}
