namespace l{public class Fxp:Yb{public Fxp(){}}}
