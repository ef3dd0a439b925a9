using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface YqE{void b0(Yin a);void sv();int b1();}}
