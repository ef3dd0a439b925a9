/*
 * Collects layout settings and, when TK runs, builds a three-stage pipeline through an MGS
 * builder, keeping what the builder yields for I() to return. The value from F() picks the first
 * stage and the value from K() picks the second. The third stage comes from the overridable Z()
 * and receives the flag, the distance, bge, bgg and the option value. LK accepts any graph. A
 * setting that matches no switch case gives a null stage, which is handed to the builder
 * unchanged.
 */
namespace A {
  internal class NWS : NO {
    private int optionValue = 3;
    private int distanceValue = 25;
    protected short bgd;
    protected short bge;
    protected short bgf;
    protected short bgg;
    private PGS result;
    private bool flag;
    public NWS(){
      // I() returns null until TK has completed.
      result = null;
      NF();
    }
    public virtual int Q(){
      return distanceValue;
    }
    public virtual void P(int value){
      distanceValue = value;
    }
    public virtual short K(){
      return bgd;
    }
    public virtual void S(short value){
      bgd = value;
    }
    public virtual short R(){
      return bge;
    }
    public virtual void P(short value){
      bge = value;
    }
    public virtual short F(){
      return bgf;
    }
    public virtual void L(short value){
      bgf = value;
    }
    public virtual short T(){
      return bgg;
    }
    public virtual void T(short value){
      bgg = value;
    }
    public virtual int S(){
      return optionValue;
    }
    public virtual void S(int value){
      optionValue = value;
    }
    public virtual void S(bool value){
      flag = value;
    }
    public virtual PGS I(){
      return result;
    }
    public override bool LK(FZE S){
      return true;
    }
    public override void TK(FZE S){
      MGS builder = new MGS();
      builder.S(distanceValue);
      UHS firstStage = L();
      NHS secondStage = P();
      EHS thirdStage = Z();
      thirdStage.P(flag);
      // This reads the overridable Q() instead of the field. A subclass can therefore change the
      // distance the third stage gets, while the builder still receives the field's value.
      thirdStage.J(Q());
      thirdStage.S(bge);
      thirdStage.P(bgg);
      thirdStage.S(optionValue);
      builder.S(firstStage);
      builder.S(secondStage);
      builder.S((BHS) thirdStage);
      builder.PF(S);
      result = builder.M();
    }
    protected virtual UHS L(){
      TSC plain;
      ESC second, fifth;
      // Values 0 to 3 give ESC stages that differ only in their T and L switches, and values 0 and
      // 2 also call P(-1). Value 4 gives a plain TSC. Any other value returns null.
      switch (F()) {
        case 2:
          ESC first = new ESC();
          first.P(true);
          first.T(false);
          first.L(true);
          first.P(-1);
          return first;
        case 0:
          second = new ESC();
          second.P(true);
          second.T(true);
          second.L(true);
          second.P(-1);
          return second;
        default:
          break;
        case 3:
          ESC fourth = new ESC();
          fourth.P(true);
          fourth.T(false);
          fourth.L(false);
          return fourth;
        case 4:
          plain = new TSC();
          return plain;
        case 1:
          fifth = new ESC();
          fifth.P(true);
          fifth.T(true);
          fifth.L(false);
          return fifth;
      }
      return null;
    }
    protected virtual NHS P(){
      PHS second;
      // Value 1 wraps a JGS and value 0 wraps an NXS. Any other value gives no stage.
      switch (K()) {
        case 1:
          PHS first = new PHS();
          first.S((DGS) new JGS());
          return first;
        case 0:
          second = new PHS();
          second.S((DGS) new NXS());
          return second;
        default:
          return null;
      }
    }
    protected virtual EHS Z(){
      return new EHS();
    }
  }
}
