using System.Collections;using System.Runtime.Serialization;namespace b{internal interface YGs:Rx{IComparer
RW();object Rj();object RE();}}
