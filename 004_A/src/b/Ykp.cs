namespace b{public enum Ykp:sbyte{H=1,t=2,u=3,s=4}}
