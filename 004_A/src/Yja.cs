using System.Collections;using System.Runtime.Serialization;namespace b{internal interface Yja{bool
Ex(zaldaNia.jalsaTro.Algorithms.Graph a);bool jI(YOq a);}}
