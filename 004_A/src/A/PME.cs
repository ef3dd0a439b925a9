using System; 
 
using zaldaNia.jalsaTro.Algorithms; 
using zaldaNia.jalsaTro.Algorithms.Labeling; 
using zaldaNia.jalsaTro.Algorithms.LabelModels; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
  /// <summary> 
  ///   ノードに対するオフセットでラベルの位置を計算するクラス 
  /// </summary> 
  public class PME : QQE 
  { 
      public PME() 
      { 
      } 
      public virtual object V
      {
          get
          {
              return new NME(-20, -20);
          }
      }

      public virtual TY I(LY S, FQE P, object L)
      {
          NME info = (NME)L;
          double height = S.UE;
          // The height is applied along the up vector. Example: the default up (0, −1), V's offset
          // (−20, −20), height 10 and a node at (100, 50) give (80, 40).
          return new TY(info.S - height * info.L + P.R, info.P - height * info.T + P.K, S.HE, height, info.L, info.T);
      }

      public virtual MBE Z(RQE S, FQE P)
      {
          MBE candidates = new MBE();
        // そのままのやつを付ける 
        candidates.M(new NJE(S.K, S.F, S, false)); 
 
        return candidates; 
      } 

      public virtual object Q(TY S, FQE P)
      {
          if (EJE.T(S))
          {
              throw new System.ArgumentException("Invalid label bounds: " + S);
          }
          double upX = S.OE;
          double upY = S.GE;
          double height = S.UE;
          // Inverse of I. Example: OE 0, GE −1, height 10, QE and ME (80, 40) and a node at (100,
          // 50) give NME (−20, −20, 0, −1).
          return new NME(S.QE + height * upX - P.R, S.ME + height * upY - P.K, upX, upY);
      }

    /// <summary>各ラベルのX座標,Y座標 / ラベルを移動させた情報を保持</summary> 
    public class NME 
    { 
      internal double S;
      internal double P;
      internal double L;
      internal double T;
      /// <summary>
      /// The default is a zero offset with up vector (0, −1).
      /// </summary>
      public NME() : this(0d, 0d, 0d, -1.0)
      {
      }

      /// <summary>
      /// ラベルの向きを指定しないコンストラクタ 
      /// </summary>
      /// <param name="S"> X 方向のオフセット </param>
      /// <param name="P"> Y 方向のオフセット </param>
      public NME(double S, double P) : this(S, P, 0d, -1.0)
      {
      }

      /// <summary>
      /// オフセットとラベルの向きを指定するコンストラクタ
      /// </summary>
      internal NME(double S, double P, double L, double T)
      {
          this.S = S;
          this.P = P;
          this.L = L;
          this.T = T;
      }
      /// <summary>
      /// ラベルの座標を返す
      /// </summary>
      public virtual RY R
      {
          get
          {
              return new RY(S, P);
          }
      }

      /// <summary>
      /// ラベルの座標をセットする
      /// </summary>
      public virtual void K(double S, double P)
      {
          this.S = S;
          this.P = P;
      }
    } 
  } 
 
} 
