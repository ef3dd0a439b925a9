using System.Collections;using System.Runtime.Serialization;namespace b{internal interface YiE{void
ba(Yin a,YCq b,YCq c);}}
