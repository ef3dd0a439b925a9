/*
 * Holds an integer K, a second integer F and a growing list of ABE edges. After every addition the
 * list is copied into the array R, which S() returns.
 */
using System;
namespace A {
  internal class LWS {
    public const int bgl = 0;
    public const int bgm = 1;
    public const int bgn = 2;
    public UBE bgo;
    public ABE[] R;
    public int K;
    public int F;
    public int V;
    public LWS(int value){
      bgo = new UBE();
      K = value;
    }
    public LWS(ABE edge, int value){
      bgo = new UBE();
      K = value;
      bgo.M((object) edge);
      R = (ABE[]) bgo.GE((Array) new ABE[1]);
    }
    public virtual int P(){
      return K;
    }
    public virtual void S(int value){
      K = value;
    }
    public virtual void P(ABE edge){
      bgo.M((object) edge);
      R = (ABE[]) bgo.GE((Array) new ABE[bgo.Count]);
    }
    public virtual YBE T(){
      return bgo.DS();
    }
    public virtual ABE[] S(){
      return R;
    }
    public virtual int L(){
      return F;
    }
    public virtual void P(int value){
      F = value;
    }
    /// <summary>
    /// Treats R as a pair and returns the edge other than the one given. R needs at least two
    /// entries whenever edge is R[0]. If edge is not in R, R[0] comes back.
    /// </summary>
    public virtual ABE S(ABE edge){
      if (R[0] != edge) {
        return R[0];
      }
      return R[1];
    }
  }
}
