using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{internal
interface YRn{YRn qa(YRn a);YRn qn(YRn a);YRn qC(YRn a);int RR();YRn RP();int qv(object a);double RD();}}
