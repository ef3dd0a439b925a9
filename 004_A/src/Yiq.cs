using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface Yiq{void S(YiY.FnU a);}}
