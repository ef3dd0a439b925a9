namespace A {
public enum WMQ:sbyte{Z=0,T=2,Q=1,V=3,R=5,I=-1}}
