namespace b{public enum YEY{D=0,i=1,V=2,W=3}}
