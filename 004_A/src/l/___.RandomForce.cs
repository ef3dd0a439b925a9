namespace l{internal sealed class FAY: FYh{public FYW YY(FYJ a,FYY b,FYt c){c.Yq(b.j().H(-1,1),b.j().H(-1,1),b.j().H(-1,1));return c;}public FAY():base(){}}}
