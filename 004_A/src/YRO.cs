using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface YRO{RL Rb();bool RL();void Rs();void sj(RL a,int b);void sE(RL a,int b);}}
