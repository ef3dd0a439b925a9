using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface Yqd{void s(YOq a);void t(int a);void sZ();YOq u();void Rx();}}
