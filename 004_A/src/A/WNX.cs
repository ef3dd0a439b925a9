namespace A{public enum WNX:sbyte{Z=-1,T=0,Q=1,V=4,R=5,I=6}}
