using YkR=zaldaNia.jalsaTro.Util;using System.Collections;using System.Runtime.Serialization;namespace b{internal
interface Yqt{void sI();void ad(Yin a);void ae(int a);void af(Yij a);}}
