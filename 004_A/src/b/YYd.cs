namespace b{public enum YYd:sbyte{G=0,f=1,H=2}}
