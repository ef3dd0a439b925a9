using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{public
interface YYE{object R{get;}}}
