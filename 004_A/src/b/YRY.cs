namespace b{public enum YRY:sbyte{H=0,t=1,u=2,s=3}}
