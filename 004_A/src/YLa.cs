using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface YLa{double RE(Ybd a,YbG b);}}
