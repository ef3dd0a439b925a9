using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b
{internal interface Ybd{Ybt h0();double h1();double h2();double h3();double h4();double h5();double
h6();Ybt h7();double h9();double ia();double ib();double ic();double ie();RL h8();bool hz();Ybd
hy();double id();double @if();bool hw();bool hx();}}
