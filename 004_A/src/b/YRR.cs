namespace b{public enum YRR:sbyte{d=0,G=1,l=2,y=3,K=4}}
