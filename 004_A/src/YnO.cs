using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b
{internal interface YnO:YOk{Rq d5();void d6(Ynq a);void d7(Yz a);RL d4();RL d3();}}
