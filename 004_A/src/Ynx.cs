using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface Ynx:bL{IComparer RM();object Rq();object Rk();}}
