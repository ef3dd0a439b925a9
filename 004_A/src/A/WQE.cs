using System; 
 
using zaldaNia.jalsaTro.Algorithms; 
 
using zaldaNia.jalsaTro.Algorithms.Labeling; 
using zaldaNia.jalsaTro.Algorithms.LabelModels; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
  /// <summary> 
  ///   ノードのラベルを隣接ノードと反対側へ移動させるクラス 
  /// </summary> 
  public class WQE : QQE 
  { 
    /// <summary> 
    ///   ラベルを持つ Node 
    /// </summary> 
    private KSE _mMark; 
 
    /// <summary> 
    ///   再帰処理防止 
    /// </summary> 
    private bool _mRecursion ; 
 
 
    /// <summary> 
    ///   ノードの座標を取得する Graph 
    /// </summary> 
    private FZE _mGraphGrid; 
    /// <summary> 
    ///   引数の Graph と Node を使って初期化 
    /// </summary> 
    public WQE(FZE S, KSE P)
    {
      this._mGraphGrid = S;
      this._mMark = P;
      this._mRecursion = false;
    } 
 
 
    public virtual object V 
    { 
      get 
      { 
        return null; 
      } 
    }
    public virtual TY I(LY S, FQE P, object L) { 
      // ノードの中央にラベルを置いた座標を取る 
      double x = P.R + (P.F - S.HE) / 2; 
      double y = P.K + (P.V - S.UE) / 2;
      KSE node = this._mMark;
      // Without a mark node, with KE ≤ 0, or during a nested call, the centered box is returned.
      if (this._mRecursion || node == null || node.KE <= 0)
      {
        return new TY(new RY(x, 
          y + S.UE), S); 
      }
      // 再帰を禁止する 
      this._mRecursion = true; 
      try { 
        double dx = 0;
        double dy = 0;
        for (YBE cursor = node.ME(); cursor.O; cursor.G()) { 
          ABE edge = cursor.PE; 
          KSE opposite = edge.W(node); 
          // Positions come from the graph given at construction, not from P.
          dx += this._mGraphGrid.YC(node) - this._mGraphGrid.YC(opposite); 
          dy += this._mGraphGrid.OC(node) - this._mGraphGrid.OC(opposite); 
        } 
        dx /= node.KE; 
        dy /= node.KE; 
        if (dx != 0 || dy != 0) 
        {
          double length = Math.Sqrt(dx * dx + dy * dy);
          double size = Math.Sqrt(this._mGraphGrid.CN(node) * this._mGraphGrid.CN(node) + this._mGraphGrid.SN(node) * this._mGraphGrid.SN(node));
          // Example: the node at (0, 0) with one neighbour at (30, 40) gives (−30, −40) with
          // length 50; with size 20 it is scaled to length 30, giving (−18, −24).
          dx = dx * (size + 10.0) / length;
          dy = dy * (size + 10.0) / length; 
          return new TY(new RY(x + dx, 
            y + dy + S.UE), S); 
        }
      } finally { 
        // The flag is cleared on every exit, including the early return inside the try.
        this._mRecursion = false; 
      } 
      return new TY(new RY(x, 
        y + S.UE), S); 
    } 
 
    public virtual object Q(TY S, FQE P) 
    { 
      return null; 
    } 
 
    /// <summary> 
    ///   ラベルの候補を作るメソッド 
    /// </summary> 
    public virtual MBE Z(RQE S, FQE P) 
    { 
      MBE candidates = new MBE(); 
 
      TY box = I(S.K.DE, P, null); 
 
      candidates.M(new NJE(box, null, S, false)); 
 
      return candidates; 
    } 
  } 
 
} 
