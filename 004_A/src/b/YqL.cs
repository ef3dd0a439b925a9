namespace b{public enum YqL:sbyte{t=0,M=1,E=2,x=3,j=4,l=5,r=6}}
