using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using Object=System.Object;using System.Runtime.Serialization;namespace b
{internal interface Yqk{void e4(YOq a);void sn();void sC();}}
