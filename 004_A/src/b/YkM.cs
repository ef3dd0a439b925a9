namespace b{public enum YkM:sbyte{S=1,d=2,f=3,V=4,E=5,A=0}}
