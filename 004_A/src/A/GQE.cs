/*
 * Turns the AHE paths of ZDE entries around for a left-facing arrangement and back, taking the
 * orientation stored under PARTITION_ORIENTATION_DPKEY into account. T and R form a pair over
 * every ZDE array under JDE.S: T swaps each path for its FlipPath copy and remembers the original,
 * and R looks that original back up. K and F form a second pair per ZDE: K saves the path and
 * adjusted direction once, then installs an angled flipped path and aligns the label. F restores
 * the saved path, realigns the label and rotates its BS vector to the graph orientation.
 */
using System; 

using zaldaNia.jalsaTro.Algorithms; 
using zaldaNia.jalsaTro.Algorithms.Routing; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
    /// <summary> 
    ///   グラフのエッジを左向きにします。 
    /// </summary> 
    public class GQE 
    { 
      /// <summary>
      /// _mOldPaths maps a ZDE to the PathState saved by K; _mSwappedPaths maps each path made by T
      /// back to the path it replaced.
      /// </summary>
      private readonly IVC _mOldPaths; 
      private readonly IVC _mSwappedPaths; 
      public GQE() 
      { 
        _mOldPaths = new VAC(); 
        _mSwappedPaths = new VAC(); 
      } 
 
      /// <summary> 
      ///   グラフの向きを取得するためのキー 
      /// </summary> 
      private static readonly string OrientationKey = "PARTITION_ORIENTATION_DPKEY"; 
      /// <summary> 
      /// グラフの方向をオリエンテーションサインで取得するメソッド
      /// </summary> 
      /// <param name="S"></param> 
      /// <returns></returns> 
      private static sbyte GetOrientation(Graph S) 
      { 
        // Without the provider the orientation is 0; otherwise it is the AJE's MW cast to sbyte.
        OBE provider = S.RE(OrientationKey); 
        if (provider != null) 
        { 
          AJE info = (AJE)provider.Q(S); 
          return (sbyte) info.MW; 
        } 
        return 0; 
      } 
 
      /// <summary>
      /// True only when the AJE under the key reports JW for its own MW; every mirrored branch
      /// below depends on this.
      /// </summary>
      internal static bool S(Graph S) 
      { 
        OBE provider = S.RE(OrientationKey); 
        if (provider != null) 
        { 
          AJE info = (AJE)provider.Q(S); 
          return info.JW(info.MW); 
        } 
        return false; 
      } 
 
      /// <summary>エッジを左向きにします。</summary> 
      /// <param name="S">Graph として work 中の Graph を指定します。</param> 
      virtual public void T(Graph S) 
      {
        OBE provider = S.RE(JDE.S);
        if (provider != null)
        {
          for (YBE cursor = S.ZS(); cursor.O; cursor.G())
          {
            ZDE[] edges = (ZDE[])provider.Q(cursor.PE);
            if (edges == null)
            {
              continue;
            }
            for (int i = 0; i < edges.Length; i++)
            {
              ZDE edge = edges[i];
              AHE oldPath = edge.Q;
              AHE swappedPath = this.FlipPath(oldPath);
              // The map is keyed by the new path object, so R can find the original only while
              // that same object is still on the edge.
              this._mSwappedPaths.D(swappedPath, oldPath);
              edge.Q = swappedPath;
            }
          }
        }
      } 
 
      /// <summary>エッジを右向きにします。</summary> 
      /// <param name="S">Graph として work 中の Graph を指定します。</param> 
      virtual public void R(Graph S) 
      {
        OBE provider = S.RE(JDE.S);
        if (provider != null)
        {
          for (YBE cursor = S.ZS(); cursor.O; cursor.G())
          {
            ZDE[] edges = (ZDE[])provider.Q(cursor.PE);
            if (edges == null)
            {
              continue;
            }
            for (int i = 0; i < edges.Length; i++)
            {
              ZDE edge = edges[i];
              AHE swappedPath = edge.Q;
              // Restoring depends on T having run first, on this instance, for the same edges.
              AHE oldPath = (AHE)this._mSwappedPaths.M(swappedPath);
              edge.Q = oldPath;
            }
          }
        }
      } 
 
 
      /// <summary> 
      /// 引数の edge のポイントをセットする (左向き型のエッジに変更) 
      /// </summary> 
      /// <param name="P"></param> 
      virtual public void K(Graph S, ZDE P, AQE L) 
      { 
        // An edge already recorded is skipped, so repeated calls keep the first saved path and
        // direction until F removes the entry.
        if (_mOldPaths.Q(P)) 
          return; 
 
        AHE oldPath = P.Q; 
        AQE direction = GQE.AdjustDirection(S, L); 
        GQE.PathState state = new GQE.PathState(oldPath, direction); 
 
        _mOldPaths.D(P, state); 
 
        // The flipped copy is made angled for the adjusted direction, and the label is then
        // aligned to that result.
        AHE flippedPath = this.FlipPath(oldPath); 
        AHE angledPath = this.ToAngledPath(S, flippedPath, direction); 
        P.Q = angledPath; 
 
        GQE.Z(P, direction); 
      }

      private class PathState
      {
          internal readonly AHE Path;
          internal readonly AQE Direction;
          internal PathState(AHE S, AQE P)
          {
              this.Path = S;
              this.Direction = P;
          }

      }
 
      private AHE FlipPath(AHE S) 
      { 
        // Each property of the fresh copy is chosen from flags of S: PE, NE or neither pick U, RE,
        // TE or neither pick O, and so on; S itself is only read.
        AHE path = new AHE(S); 
        if (S.PE) 
        { 
          path.U = FME.L; 
        } 
        else if (S.NE) 
        { 
          path.U = FME.S; 
        } 
        else 
        { 
          path.U = FME.P; 
        } 
 
        if (S.RE) 
        { 
          path.O = FME.R; 
        } 
        else if (S.TE) 
        { 
          path.O = FME.K; 
        } 
        else 
        { 
          path.O = FME.F; 
        } 
 
        if (S.ME) 
        { 
          path.G = JME.S; 
        } 
        else if (S.DE) 
        { 
          path.G = JME.P; 
        } 
        else 
        { 
          path.G = JME.L; 
        } 
 
        if (S.VE) 
        { 
          path.BE = HME.P; 
        } 
        else 
        { 
          path.BE = HME.S; 
        } 
 
        if (S.AE) 
        { 
          path.EE = UME.S; 
        } 
        else 
        { 
          path.EE = UME.P; 
        } 
 
        if(S.ZE) 
        { 
          path.SE = YME.S; 
        } 
        else 
        { 
          path.SE = YME.P; 
        } 
 
        return path; 
      } 
 
 
      /// <summary> 
      /// 引数のポイントの左向きを戻します (右向きのエッジはそのまま) 
      /// </summary> 
      /// <param name="P"></param> 
      virtual public void F(Graph S, ZDE P) 
      { 
        //もともとの向きを回復させる 
        RY vector = P.L.BS; 
        // The vector is rotated before the path changes and written back last, after Z has
        // reassigned the label.
        RY oriented = this.OrientVector(S, vector); 
 
        GQE.PathState state = (GQE.PathState)_mOldPaths.M(P); 
        // With no saved state only the vector rotation applies; otherwise the label is aligned to
        // the flipped saved path, then the saved path is restored and the entry removed.
        if (state != null) 
        { 
          P.Q = this.FlipPath(state.Path); 
 
          GQE.Z(P, state.Direction); 
 
          P.Q = state.Path; 
          _mOldPaths.J(P); 
        } 
 
        P.L.BS = oriented; 
      } 
 
 
      /// <summary> 
      /// 直線エッジを引数のアングルで表現する 
      /// </summary> 
      private AHE ToAngledPath(Graph S, AHE P, AQE L) 
      { 
        AHE path = new AHE(P); 
        sbyte direction = this.GetDirection(S, P, L); 
 
        // The side comes from GetDirection, and G, BE, EE and SE are set to the same values for
        // every angled path.
        path.O = (FME)direction; 
        path.G = JME.S; 
 
        double angle = this.GetAngle(S, P, L); 
 
        // With KE set, IE negates the angle and QE adds π; Q below applies IE the same way but
        // subtracts π for QE.
        if (P.KE) 
        { 
          if (path.IE) 
          { 
            // A counter-rotating right-side angle turns the other way, so it is negated.
            angle = -angle; 
          } 
          if (path.QE) 
          { 
            angle += System.Math.PI; 
          } 
        } 
 
        path.W = angle; 
 
        path.BE = HME.P; 
        path.EE = UME.S; 
        path.SE = YME.S; 
 
        return path; 
      } 
 
 
 
      /// <summary> 
      /// ある直線エッジ p の横方向・縦方向 どっち向きか取得する 
      /// </summary> 
      private sbyte GetDirection(Graph S, AHE P, AQE L) 
      { 
        // Example: side 32 becomes 16 when DE is set and L is AQE.L or AQE.T, and returns to 32 if
        // the graph is also mirrored.
        sbyte direction = (sbyte) P.O; 
 
        if(P.DE && (L == AQE.L || L == AQE.T)) 
        { 
          direction = FlipSide(direction); 
        } 
        else if(P.JE && (L == AQE.L || L == AQE.P)) 
        { 
          direction = FlipSide(direction); 
        } 
 
        if(GQE.S(S)) 
        { 
          direction = FlipSide(direction); 
        } 
 
        return direction; 
      } 
 
      /// <summary> 
      /// ある直線エッジ p の角度を取得する 
      /// </summary> 
      private double GetAngle(Graph S, AHE P, AQE L) 
      { 
        double angle = P.W; 
 
        // Direction offsets are L 3π/2, T π, P 0 and S π/2, and VE suppresses all of them.
        // Mirroring then maps an angle a to π − a, so π/2 stays π/2 and 0 becomes π.
        if(P.VE) 
        { 
          angle += 0; 
        } 
        else if(L == AQE.L) 
        { 
          angle += System.Math.PI * (3.0/2); 
        } 
        else if(L == AQE.T) 
        { 
          angle += System.Math.PI; 
        } 
        else if(L == AQE.P) 
        { 
          angle += 0; 
        } 
        else if(L == AQE.S) 
        { 
          angle += System.Math.PI * (1.0/2); 
        } 
 
        if(GQE.S(S)) 
        { 
          angle = System.Math.PI - angle; 
        } 
 
        return angle; 
      } 
 
      /// <summary> 
      /// R2L/L2R を行ったとき、グラフの向きに合わせてベクトルを回転させる 
      /// </summary> 
      private RY OrientVector(Graph S, RY P) 
      { 
        sbyte orientation = GQE.GetOrientation(S); 
      // The mirrored and plain cases use different rotations: orientation 1 maps (x, y) to (y, x)
      // when mirrored and to (y, −x) otherwise. Orientations outside 0–3 return P unchanged.
      if(GQE.S(S))  
      { 
            switch (orientation) 
            { 
              case 0 : 
                { 
                  return new RY(-P.T, P.R); 
                } 
              case 1 : 
                { 
                  return new RY(P.R, P.T); 
                } 
              case 2 : 
                { 
                  return new RY(P.T, -P.R); 
                } 
              case 3 : 
                { 
                  return new RY(-P.R, -P.T); 
                } 
            } 
      } 
      else 
       { 
            switch (orientation) 
            { 
              case 0 : 
                { 
                  return P; 
                } 
              case 1 : 
                { 
                  return new RY(P.R, -P.T); 
                } 
              case 2 : 
                { 
                  return new RY(-P.T, -P.R); 
                } 
              case 3 : 
                { 
                  return new RY(-P.R, P.T); 
                } 
            } 
      } 
        return P; 
      } 
 
      private static AQE AdjustDirection(Graph S, AQE P) 
      { 
        AQE direction = P; 
        if(GQE.S(S) && P.I)  
        { 
          direction = P.V; 
        } 
        switch (GQE.GetOrientation(S)) 
        { 
          case 0 : 
            { 
              return direction; 
            } 
          case 1 : 
            { 
              return direction.F; 
            } 
          case 2 : 
            { 
              return direction.V; 
            } 
          case 3 : 
            { 
              return direction.K; 
            } 
        } 
        return null; 
      } 
      /// <summary> 
      ///  L2R,R2L のとき方向を自動的に判断します 
      /// </summary> 
      /// <param name="S"> 元の向き </param> 
      /// <param name="P"> 変更に用いる向き </param> 
      /// <param name="L"> 考慮に入れる向きのフラグ </param> 
      /// <returns> 適切な向き </returns> 
      public static AQE V(AQE S, sbyte P, int L) 
      { 
        AQE direction = S; 
        // Same mapping as AdjustDirection, but the orientation and the mirror test come from the
        // arguments through I.
        if(I(P, L) && S.I) 
        { 
          direction = S.V; 
        } 
        switch (P) 
        { 
          case 0: 
            { 
              return direction; 
            } 
          case 1: 
            { 
              return direction.F; 
            } 
          case 2: 
            { 
              return direction.V; 
            } 
          case 3: 
            { 
              return direction.K; 
            } 
        } 
        return null; 
      } 
 
      /// <summary> 
      /// 向きを考慮して回転させるか否かを判断する 
      /// </summary> 
      /// <param name="S">向き</param> 
      /// <param name="P">考慮に入れる向きのフラグ</param> 
      public static bool I(sbyte S, int P) 
      { 
        // The bit of P tested depends on the orientation: 0 tests 1, 3 tests 2, 2 tests 4 and 1
        // tests 8. Example: P = 5 is true for orientations 0 and 2, and values outside 0–3 give
        // false.
        switch (S) 
        { 
          case 1: 
            { 
              return ((8& P) != 0); 
            } 
          case 0: 
            { 
              return ((1& P) != 0); 
            } 
          case 2: 
            { 
              return ((4& P) != 0); 
            } 
          case 3: 
            { 
              return ((2& P) != 0); 
            } 
        } 
        return false; 
      } 
 
 
      /// <summary>左右をひっくり返す</summary> 
      private sbyte FlipSide(sbyte S) 
      { 
        // 32 and 16 swap; any other value, 8 included, becomes 8.
        switch (S) 
        { 
          case 32: 
            { 
              return 16; 
            } 
          case 16: 
            { 
              return 32; 
            } 
        } 
        return 8; 
      } 
 
 
      /// <summary> 
      /// 角度に応じて edge のラベルの向きを合わせる 
      /// </summary> 
      public static void Z(ZDE S, AQE P) 
      { 
        // The vector from Q is passed as L and T to the label's YE, and the label is assigned back
        // to S.L.
        IY vector = GQE.Q(S.Q, P); 
 
        TY label = S.L; 
 
        label.YE(vector.L, vector.T); 
 
        S.L = label; 
      } 
 
      public static IY Q(AHE S, AQE P) 
      { 
        double baseAngle = 0; 
 
        // FE fixes the base angle at 0; otherwise S gives 3π/2, P 0, L π/2 and T π, and any other
        // direction keeps 0.
        if(S.FE) 
        { 
          baseAngle = 0; 
        }else 
        { 
          if(AQE.S.Equals(P)) 
            baseAngle = (3.0/2.0) * System.Math.PI; 
          else if(AQE.P.Equals(P)) 
            baseAngle = 0; 
          else if(AQE.L.Equals(P)) 
            baseAngle = (1.0/2.0) * System.Math.PI; 
          else if(AQE.T.Equals(P)) 
            baseAngle = System.Math.PI; 
        } 
 
        double angle = S.W; 
 
        if(S.KE) 
        { 
          if(S.IE) 
            angle = - angle; 
          if(S.QE) 
            angle -= System.Math.PI; 
        } 
 
        // Example: base π/2 with W 0 gives M(π/2) = (1, 0).
        return M(baseAngle + angle); 
      } 
 
      public static IY M(double S) 
      { 
        // Returns (sin a, −cos a), so angle 0 gives (0, −1).
        return new IY(System.Math.Sin(S), - System.Math.Cos(S)); 
      } 
   } 
 
} 
