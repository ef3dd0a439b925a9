namespace b{public enum YEU:sbyte{u=0,X=1,J=2,w=3,A=4,B=5}}
