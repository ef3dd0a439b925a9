using System.Collections;using System.Runtime.Serialization;namespace b{internal interface Yih{int x(zaldaNia.jalsaTro.Algorithms.Graph
a,RL b,RL c,Yz d,Yz e,int f,Rt g,Rt h,Yz i,Yz j);}}
