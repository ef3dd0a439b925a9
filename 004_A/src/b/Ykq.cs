namespace b{public enum Ykq:sbyte{P=0,y=1,K=2}}
