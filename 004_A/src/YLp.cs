using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface YLp{void Tb(YbG a);void TL(YLM a);void Ts(RG a);void TR(YLa a);void Py();}}
