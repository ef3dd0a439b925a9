using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Ybz{Ybt bb(Ybd a,YbG b,Ybs c);}}
