namespace b{public enum Ykj:sbyte{l=1,c=4,H=3,X=2}}
