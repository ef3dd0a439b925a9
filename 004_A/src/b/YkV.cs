namespace b{public enum YkV:sbyte{t=0,M=1,E=2,x=3,j=4,l=5,r=6,i=7}}
