namespace b{public enum YEq:sbyte{C=1,X=2,h=4,m=8}}
