/*
 * Edge label model that describes a label as a distance and an angle from the edge's start point,
 * measured relative to the direction of its first segment. G turns a label box into such an SME,
 * and U turns an SME back into a box. Both derive the same start point and reference direction,
 * which keeps them inverse to each other. O offers the label's current place as its only
 * candidate, and H supplies the default SME that U uses when its parameter is null.
 */
using System; 
 
using zaldaNia.jalsaTro.Algorithms; 
using zaldaNia.jalsaTro.Algorithms.Labeling; 
using zaldaNia.jalsaTro.Algorithms.LabelModels; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
  /// <summary> 
  ///   始点からの距離と角度でエッジラベルを配置するクラス 
  /// </summary> 
  public class CME : IQE 
  { 
      public CME() 
      { 
      } 
      public virtual object H
      {
          get
          {
              return new SME(20, 20, 0);
          }
      }

      public virtual object G(TY S, NQE P, FQE L, FQE T)
      {
          if (EJE.T(S))
          {
              throw new System.ArgumentException("Invalid label bounds: " + S);
          }
          RY source = P.I;
          source = new RY(source.T + L.R + L.F / 2, source.R + L.K + L.V / 2);
          RY next;
          if (P.T() != 0)
          {
              next = P.R(0);
          }
          else
          {
              next = P.Z;
              next = new RY(next.T + T.R + T.F / 2, next.R + T.K + T.V / 2);
          }
          // Example: source (0,0) and next (10,0) give edgeAngle 0; a box centered at (0,20) gives
          // labelAngle π/2, so the SME stores distance 20 and angle π/2, and U rebuilds the same
          // center.
          double edgeAngle = this.GetAngle(source, next);
          AY bounds = S.U;
          RY center = new RY(bounds.KS + bounds.HE / 2, bounds.FS + bounds.UE / 2);
          double labelAngle = this.GetAngle(source, center);
          double angle = labelAngle - edgeAngle;
          double dx = center.T - source.T;
          double dy = center.R - source.R;
          double distance;
          // A center on the start point gives distance 0, and GetAngle returns 0 for coincident
          // points, so the stored angle is then minus edgeAngle.
          if (dx != 0 || dy != 0)
          {
              distance = Math.Sqrt(dx * dx + dy * dy);
          }
          else
          {
              distance = 0;
          }
          // The box's WE is kept as the third value so that U can put it back on the rebuilt box.
          return this.CreateDirection(distance, angle, S.WE);
      }
      private object CreateDirection(double S, double P, double L)
      {
          return new SME(S, P, L);
      }
      private double GetAngle(RY S, RY P)
      {
          double dx = P.T - S.T;
          double dy = P.R - S.R;
          if (dx == 0 && dy == 0)
          {
              return 0;
          }
          // Atan2 returns radians in (-π, π]; the difference taken in G is not normalized, so
          // stored angles can lie outside that range.
          return Math.Atan2(dy, dx);
      }
      public virtual TY U(LY S, NQE P, FQE L, FQE T, object R)
      {
          RY source = P.I;
          source = new RY(source.T + L.R + L.F / 2, source.R + L.K + L.V / 2);
          RY next;
          if (P.T() != 0)
          {
              next = P.R(0);
          }
          else
          {
              next = P.Z;
              next = new RY(next.T + T.R + T.F / 2, next.R + T.K + T.V / 2);
          }
          double edgeAngle = this.GetAngle(source, next);
          SME info;
          // A null parameter falls back to H, a new SME(20, 20, 0).
          if (R != null)
          {
              info = (SME)R;
          }
          else
          {
              info = (SME)H;
          }
          double angle = edgeAngle + info.P;
          double cos = Math.Cos(angle);
          double sin = Math.Sin(angle);
          TY box = new TY(0, 0, S.HE, S.UE);
          box.WE = info.T;
          AY bounds = box.U;
          // The corner is the target point minus half the rotated bounds, and ES receives corner
          // plus half the bounds: the point at distance info.S from the start along edgeAngle plus
          // info.P.
          RY corner = new RY(source.T + cos * info.S - bounds.HE / 2, source.R + sin * info.S - bounds.UE / 2);
          box.ES(corner.S + bounds.HE * 0.5, corner.P + bounds.UE * 0.5);
          return box;
      }

    /// <summary> 
    ///   ラベルの候補を作成するメソッド 
    /// </summary> 
    /// <param name="S"> ラベル </param> 
    /// <param name="P"> エッジの情報 </param> 
    /// <param name="L"> 始点ノードの情報 </param> 
    /// <param name="T"> 終点ノードの情報 </param> 
    /// <returns> ラベルの候補 </returns> 
    public virtual MBE O(UQE S, NQE P, FQE L, FQE T) 
    { 
      MBE candidates = new MBE(); 
 
      bool flag = S.Z.RE; 
 
      // The single candidate reuses the label's current K and F, with the flag read from S.Z.RE.
      candidates.M(new JQE(S.K, S.F, S, flag)); 
 
      return candidates; 
    } 
 
    /// <summary>ラベル方向指定</summary> 
    public class SME 
    { 
      /// <summary>
      /// S is the distance, P is the angle added to the edge direction, and L is the rotation
      /// written to the box's WE.
      /// </summary>
      internal double S;
      internal double P;
      internal double L;
      /// <summary>
      /// Defaults are distance 50, angle 0 and rotation 0.
      /// </summary>
      public SME() : this(50.0,0.0)
      {
      }

      /// <summary>
      /// 距離と角度を指定するコンストラクタ 
      /// </summary> 
      /// <param name="S"> 始点からラベル中心までの距離 </param> 
      /// <param name="P"> ラベルの方向 </param> 
      public SME(double S, double P) : this(S, P, 0.0)
      {
      }

      /// <summary>
      /// 距離、角度及びラベルの回転角を指定するコンストラクタ
      /// </summary>
      /// <param name="S"> 始点からラベル中心までの距離 </param>
      /// <param name="P"> ラベルの方向 </param>
      /// <param name="L"> ラベルの回転角 </param>
      public SME(double S, double P, double L)
      {
          this.S = S;
          this.P = P;
          this.L = L;
      }

      /// <summary>
      /// ラベルの回転角
      /// </summary>
      public virtual double T
      {
          get
          {
              return L;
          }
          set
          {
              L = value;
          }
      }

      /// <summary>
      /// 距離と角度を返す
      /// </summary>
      public virtual RY R
      {
          get
          {
              return new RY(S, P);
          }
      }

      /// <summary>
      /// 距離と角度をセットする
      /// </summary>
      public virtual void K(double S, double P)
      {
          this.S = S;
          this.P = P;
      }
      public override string ToString()
        {
            object[] parts = new object[5];
            parts[0] = GetType();
            parts[1] = " radius=";
            parts[2] = S;
            parts[3] = "  theta(deg)=";
            parts[4] = MU.V(P);

            return (string.Concat(parts));
        }
 
    } 
  } 
 
 
} 
