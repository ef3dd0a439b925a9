/*
 * Maps AWQ keys to values; Tl accepts only AWQ, p looks values up.
 */
namespace O
{
sealed class AWW : Rt {
    cA values;
    public AWW () {values = new cA();}
    public override bool Tl (object a) {if (a is AWQ) {return true;}return false;}
    public override object p (object a) {return values.TS(a);}
    public void Y (AWQ a,object b) {values.DV(a,b);}
}
}
