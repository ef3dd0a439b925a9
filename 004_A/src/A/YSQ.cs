namespace A {
public enum YSQ:sbyte{Z=1,T=2,Q=3,V=4,R=5,I=0}}
