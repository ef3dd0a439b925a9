using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b
{internal interface Yff{void Wb(YfO a);}}
