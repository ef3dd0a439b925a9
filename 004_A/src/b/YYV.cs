namespace b{public enum YYV:sbyte{G=0,f=1,H=2,D=3,i=4}}
