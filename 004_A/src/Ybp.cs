using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Ybp{bool fE(YbG a);double fO(YbG a);}}
