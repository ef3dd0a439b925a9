/*
 * Layout stage that keeps the nodes marked under OC in place. PF collects them and takes a
 * reference point of their area before and after running TK. It then shifts every node by the
 * difference, so that point ends where it started. UG chooses which point of the area is used, YG
 * adds edges between marked nodes to the area, and OG is passed to EJE.PE as its flag.
 */
using System; 
 
using zaldaNia.jalsaTro.Algorithms; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
  /// <summary> 
  ///   固定されているノードをレイアウト後も元の位置に保つ(FIXED_NODE_DPKEY が true を返すノード) 
  /// </summary> 
  public class EME : JG 
  { 
    /// <summary> 
    ///   FIXED_NODE_DPKEY が設定されてあるか?(OBE.get(node) == true) 
    /// </summary> 
    public static readonly object OC = "y.layout.FixNodeLayoutStage.FIXED_NODE_DPKEY"; 
 
    private bool _mIncludingEdges;
    private bool _mIncludingLabels;
    private sbyte _mPolicy = (sbyte)KME.Center; 
      public EME() 
      { 
      } 
 
    public EME(YCE S) : base(S) 
    { 
    } 
 
 
    /// <summary> 
    ///   固定点の決め方 
    /// </summary> 
    /// <exception cref="System.ArgumentException">
    /// 指定されたポリシーが存在しない場合の例外
    /// </exception> 
    public virtual KME UG 
    { 
      get 
      { 
        return (KME)_mPolicy; 
      } 
      set 
      { 
        // Only the five KME values are accepted; any other throws and leaves the stored policy
        // unchanged.
        switch (value) 
        { 
          case KME.Center: 
          case KME.UpperLeft: 
          case KME.UpperRight: 
          case KME.LowerRight: 
          case KME.LowerLeft: 
          { 
            _mPolicy = (sbyte)value; 
            break; 
          } 
          default: 
          { 
            throw new System.ArgumentException("Invalid policy: " + (sbyte)value); 
          } 
        } 
      } 
    } 
 
    /// <summary> 
    ///   固定ノード間のエッジを固定領域に含めるかどうか 
    /// </summary> 
    public virtual bool YG 
    { 
      get 
      { 
        return _mIncludingEdges; 
      } 
      set 
      { 
        _mIncludingEdges = value; 
      } 
    } 
 
    /// <summary> 
    ///   ラベルを固定領域に含めるかどうか 
    /// </summary> 
    public virtual bool OG 
    { 
      get 
      { 
        return _mIncludingLabels; 
      } 
      set 
      { 
        _mIncludingLabels = value; 
      } 
    } 

    public override bool RF(FZE S) 
    { 
      return LK(S); 
    }

      /// <summary>
      /// 固定されたノードを元の位置に戻す
      /// </summary>
      /// <param name="S"></param>
      public override void PF(FZE S)
      {
          OBE fixedNodes = S.RE(OC);

          // Without the OC provider no node is fixed and TK runs alone.
          if (fixedNodes == null)
          {
              TK(S);
              return;
          }

          VSE nodes = new VSE();
          for (REE cursor = S.IS(); cursor.O; cursor.G())
          {
              if (fixedNodes.M(cursor.RE))
              {
                  nodes.M(cursor.RE);
              }
          }

          RY before = this.GG(S, nodes);
          TK(S);
          RY after = this.GG(S, nodes);
          // A point is null when the area has negative width or height, and then no shift happens.
          // Example: before (40,20) and after (100,50) move every node by (-60,-30).
          if (before != null && after != null)
          {
              EJE.NE(S, S.IS(), before.T - after.T, before.R - after.R);
          }
      }
      /// <summary>
      /// 固定ノードの領域からポリシーに応じた固定点を求めるメソッド
      /// </summary>
      /// <param name="S">Graph</param>
      /// <param name="P">固定ノード</param>
      /// <returns>ポリシーから求めた位置</returns>
    protected virtual RY GG(FZE S, VSE P) 
    { 
      RY point = this.GG(this.WG(S, P));     
      return point; 
        }
    /// <summary>
    /// 領域の固定点をポリシーに合わせて求めるメソッド
    /// </summary>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException">
    /// 指定されたポリシーが存在しない場合の例外</exception>
    protected virtual RY GG(JY S) 
    { 
      // Negative W or BE marks an empty area, as with the -1 size WG returns.
      if (S == null || S.W < 0 || S.BE < 0) 
      { 
        return null; 
      } 
      KME policy = this.UG; 
      switch (policy) 
      { 
        case KME.Center: 
        { 
          return new RY(S.LE, S.TE); 
        } 
        case KME.UpperLeft: 
        { 
          return new RY(S.O, S.G); 
        } 
        // Example: O=10, G=20 and W=30 give (40,20).
        case KME.UpperRight: 
        { 
          return new RY(S.O + S.W, S.G); 
        } 
        case KME.LowerRight: 
        { 
          return new RY(S.O + S.W, S.G + S.BE); 
        } 
        case KME.LowerLeft: 
        { 
          return new RY(S.O, S.G + S.BE); 
        } 
      } 
      throw new System.ArgumentException("Invalid policy: " + (sbyte)policy); 
    } 
 
    /// <summary> 
    ///   固定ノードの領域を取得するメソッド 
    /// </summary> 
    /// <param name="P">固定ノード</param> 
    /// <returns> JY としてとってきた領域 </returns> 
    protected virtual JY WG(FZE S, VSE P) 
    { 
      // When P.G is true the area has width and height -1, which GG turns into null.
      if(P.G) 
      { 
        return new JY.DY(0, 0, -1, -1); 
      } 
 
      UBE edges = new UBE(); 
 
      // Edges are collected only with YG set, and an edge qualifies only when visited.M(edge)
      // returns true and both its O and G ends are in the fixed set.
      if(this.YG) 
      { 
        IAC nodeSet = new IAC((DES)P); 
        IAC visited = new IAC(); 
 
        YBE cursor = S.ZS(); 
        while (cursor.O) 
        { 
          ABE edge = cursor.PE; 
          if(visited.M(edge) && nodeSet.Contains(edge.O) && nodeSet.Contains(edge.G)) 
          { 
            edges.M(edge); 
          } 
          cursor.G(); 
        } 
      } 
 
      // The area covers P's nodes and the collected edges, with OG deciding the label flag.
      return EJE.PE(S, P.OS(), edges.DS(), this.OG); 
    } 
  } 
} 
