using System.Collections;using System.Runtime.Serialization;namespace b{public interface YYa{YYW qG(RL
a);YYp qh(Yh a);YYE qO(Ub a);YYM qE(jG a);}}
