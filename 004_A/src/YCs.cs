using System.Collections;using System.Runtime.Serialization;namespace b{internal interface YCs{void a8(Yin a);bool
a9();double bg();int bh();bool PT();void PW();bool jf(RL a);bool jT(RL a);int jW(RL a);int jj(RL a);int jE(RL a);int
jO(RL a);}}
