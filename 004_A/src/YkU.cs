using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b{public
interface YkU{void PI(RL a,object b);void PZ(RL a,object b);RL Dx();RL l{get;}void Db();bool OP(RL
a);object OD(RL a);bool c{get;}int Ds();}}
