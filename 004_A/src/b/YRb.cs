namespace b{public enum YRb:sbyte{D=0,i=2,V=1,W=3,G=5,Y=-1}}
