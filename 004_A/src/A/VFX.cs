namespace A { public enum VFX:int{Z=0,T=1}}
