using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface YUq{double al();double am();Ybd an();Ybd ao();}}
