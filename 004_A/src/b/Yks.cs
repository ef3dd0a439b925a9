namespace b{public enum Yks:sbyte{J=1,k=3,l=2,A=0}}
