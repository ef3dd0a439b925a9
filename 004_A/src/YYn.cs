using System;using System.Collections;using System.Runtime.Serialization;using Object=System.Object;namespace b
{public interface YYn{RL sM(YYj a,object b);RL sq(YYj a,object b);Yh T(YYj a,RL b,RL c,object d,bool
e);Yh yT(YYj a,RL b,RL c,object d);Yh W(YYj a,RL b,RL c,object d,object e);}}
