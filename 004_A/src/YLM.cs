using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface YLM{void bU(Ybk.FxP a,YbG b,Ybs c);}}
