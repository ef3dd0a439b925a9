using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface YLh{Ybd fx(RL a);YUq fy(Yh a);int RO();double dk();double dl();double dm();double
dg();double dh();double di();double dp();double df();Ybt dj();int de();RW @do();}}
