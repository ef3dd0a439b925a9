using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface YfO{YfO iv();Yk it();bool ix();bool iw();int iu();}}
