using System;using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b
{public interface YYp{object H{get;}YYt t{get;}Yh G{get;}}}
