namespace b{public enum YkY:sbyte{e=0,U=2,j=1}}
