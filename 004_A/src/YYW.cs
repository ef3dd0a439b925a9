using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{public
interface YYW{RL C{get;}int G{get;}YYV q{get;}object u{get;}RL W{get;}}}
