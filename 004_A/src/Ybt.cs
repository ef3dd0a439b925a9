using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Ybt{double fL(Ybt a);double RG();Ybs RL(Ybt a,Ybs b);double fs(Ybt a);double fR(Ybt a);double
ex();double ez();double e1();bool eu();}}
