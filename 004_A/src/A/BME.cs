/*
 * Runs TK on a graph whose chosen edges are temporarily turned around. PF reads the edge set under
 * YC, and when YC is absent every edge is used. It rewires the four port and group providers keyed
 * by VHE so that each reversed edge sees its source and target values swapped. It then calls JG,
 * TK and JG again, and finally reinstalls the providers it found. HG reverses one edge while
 * keeping its labels' boxes in place, and WVE fills a GBE with the edges that run against the
 * ranking MX.S computes from a root.
 */
using System; 
 
using zaldaNia.jalsaTro.Algorithms; 
using zaldaNia.jalsaTro.Algorithms.Routing; 
using zaldaNia.jalsaTro.Geometry; 
 
namespace A 
{ 
 
  /// <summary> 
  ///   順序に反した辺(エッジ)を逆向きにする処理 
  /// </summary> 
  public class BME : JG 
  { 
    public BME() : this(null) 
    { 
    } 
 
    public BME(YCE S) : base(S) 
    { 
    } 
 
    /// <summary> 
    ///   逆向きにするエッジを指定するための Key 
    /// </summary> 
    public static readonly object YC = "y.layout.EdgeReversalStage.REVERSE_EDGES_DPKEY"; 
 
    public override bool RF(FZE S) 
    { 
      return LK(S); 
    }
      /// <summary>
      /// エッジを逆向きにしてレイアウトを行い、元に戻すメソッド
      /// </summary>
      /// <param name="S"></param>
      public override void PF(FZE S)
      {
          // All four providers are read before any is removed, because they feed the swapped maps
          // and are what gets reinstalled at the end.
          OBE sourcePortProvider = S.RE(VHE.S);

          OBE targetPortProvider = S.RE(VHE.P);

          OBE sourceGroupProvider = S.RE(VHE.L);

          OBE targetGroupProvider = S.RE(VHE.T);

          // The keys are cleared first, so during TK a key only has a provider if one is
          // registered below.
          S.TC(VHE.S);

          S.TC(VHE.P);

          S.TC(VHE.L);

          S.TC(VHE.T);

          OBE reversedEdges = S.RE(YC);

          // With no YC provider JG reverses every edge, so each whole provider moves to the
          // opposite key: S and P swap, and L and T swap.
          if (reversedEdges == null)
          {
              if (sourcePortProvider != null)
                  S.LC(VHE.P, sourcePortProvider);
              if (targetPortProvider != null)
                  S.LC(VHE.S, targetPortProvider);
              if (sourceGroupProvider != null)
                  S.LC(VHE.T, sourceGroupProvider);
              if (targetGroupProvider != null)
                  S.LC(VHE.L, targetGroupProvider);
          }
          else
          {
              VAC sourcePorts = new VAC();
              VAC targetPorts = new VAC();
              VAC sourceGroups = new VAC();
              VAC targetGroups = new VAC();
              // A reversed edge has its source value copied into the target map and its target
              // value into the source map; other edges keep their side. Example: a reversed edge
              // with source port value a and target value b ends with b in sourcePorts and a in
              // targetPorts.
              for (YBE cursor = S.ZS(); cursor.O; cursor.G())
              {
                  ABE edge = cursor.PE;
                  if (reversedEdges.M(edge))
                  {
                      BME.CopyValue(edge, sourcePortProvider, targetPorts);
                      BME.CopyValue(edge, targetPortProvider, sourcePorts);
                      BME.CopyValue(edge, sourceGroupProvider, targetGroups);
                      BME.CopyValue(edge, targetGroupProvider, sourceGroups);
                  }
                  else
                  {
                      BME.CopyValue(edge, sourcePortProvider, sourcePorts);
                      BME.CopyValue(edge, targetPortProvider, targetPorts);
                      BME.CopyValue(edge, sourceGroupProvider, sourceGroups);
                      BME.CopyValue(edge, targetGroupProvider, targetGroups);
                  }
              }
              if (!sourcePorts.I)
                  S.LC(VHE.S, TJC.K(sourcePorts));
              if (!targetPorts.I)
                  S.LC(VHE.P, TJC.K(targetPorts));
              if (!sourceGroups.I)
                  S.LC(VHE.L, TJC.K(sourceGroups));
              if (!targetGroups.I)
                  S.LC(VHE.T, TJC.K(targetGroups));
          }

          // The first JG turns the selected edges around, TK runs with them reversed, and the
          // second JG reverses the same selection again so each edge ends in its original
          // direction; both calls read YC, so the set must be the same each time.
          this.JG(S);
          TK(S);
          this.JG(S);
          // The swapped providers are dropped and the originals restored; keys that had no
          // provider at the start end with none.
          S.TC(VHE.S);
          S.TC(VHE.P);
          S.TC(VHE.L);
          S.TC(VHE.T);

          if (sourcePortProvider != null)
              S.LC(VHE.S, sourcePortProvider);
          if (targetPortProvider != null)
              S.LC(VHE.P, targetPortProvider);
          if (sourceGroupProvider != null)
              S.LC(VHE.L, sourceGroupProvider);
          if (targetGroupProvider != null)
              S.LC(VHE.T, targetGroupProvider);
      }

    /// <summary> 
    ///   指定されたエッジ (指定がなければ全てのエッジ) を逆向きにする 
    /// </summary> 
    /// <param name="S"></param> 
    public virtual void JG(FZE S) 
    { 
      OBE reversedEdges = S.RE(YC); 
 
      // A null YC provider means every edge is reversed; otherwise only edges for which M returns
      // true.
      if(reversedEdges != null) 
      { 
      YBE cursor = S.ZS(); 
      while (cursor.O) 
      { 
        if(reversedEdges.M(cursor.PE)) 
        { 
            this.HG(S, cursor.PE); 
        } 
        cursor.G(); 
      } 
      }else 
      { 
      YBE cursor = S.ZS(); 
      while (cursor.O) 
      { 
        this.HG(S, cursor.PE); 
        cursor.G(); 
      } 
      } 
    } 
 
    /// <summary> 
    ///   エッジを逆向きにし、ラベルの位置を保つ 
    /// </summary> 
    /// <param name="S"></param> 
    /// <param name="P"></param> 
    public virtual void HG(FZE S, ABE P) 
    { 
      UQE[] labels = S.MC(P); 
 
      TY[] boxes = new TY[labels.Length]; 
      int i = 0; 
      while (i < labels.Length) 
      { 
        boxes[i] = labels[i].K; 
      i++; 
      } 
 
      // The boxes are captured before S.UE(P) so the old label geometry survives the reversal.
      S.UE(P); 
 
      EJE.U(S.JC(P)); 
 
      int j = 0; 
      while (j < labels.Length) 
      { 
        // Each label's F is recomputed from its saved box through its V.G, which has the same
        // shape as CME.G, using the edge's new path and the IC of both ends; the box stays and
        // only the stored parameter changes.
        labels[j].F = labels[j].V.G(boxes[j], S.ZC(P), S.IC(P.O), S.IC(P.G)); 
        j++; 
      } 
    } 
 
    /// <summary> 
    ///   深さ優先探索の順序に反するエッジを逆向きにするエッジとしてマークする 
    /// </summary> 
    /// <param name="S"></param> 
    /// <param name="P"></param> 
    /// <param name="L"></param> 
    public static void WVE(FZE S, KSE P, GBE L) 
    { 
      // The root must be non-null and its H must be this graph, otherwise an ArgumentException is
      // thrown.
      if(P == null || P.H != S) 
      { 
        throw new System.ArgumentException("Root node does not belong to graph"); 
      } 
      // order holds one int per node (S.BS entries) and is filled by MX.S starting at root P.
      IEE order = TJC.S(new int[S.BS]); 
      MX.S(S, new VSE(P), false, order); 
      UX visitor = new BME.ReversalVisitor(order, L); 
      visitor.SE = false; 
      visitor.CE = false; 
      // The visitor writes true into L for an edge when the rank of its O end exceeds that of its
      // G end; edges already in order get no entry.
      visitor.NE(S, P); 
    } 
 
    /// <summary> 
    ///   エッジの情報を DataProvider から取得し、targetMap に代入 
    /// </summary> 
    private static void CopyValue(ABE S, OBE P, IVC L) 
    { 
      // Nothing is written when the provider or its value is null, so the map only has entries for
      // edges that had a value.
      if(P != null)
      {
        object value = P.Q(S);
        if (value != null)
        {
          L.D(S, value);
        }
      } 
    } 
 
 
 
    private sealed class ReversalVisitor : UX
    {
        private readonly IEE _mOrder;
        private readonly GBE _mReversedEdges;
        public ReversalVisitor(IEE S, GBE P)
        {
            this._mOrder = S;
            this._mReversedEdges = P;
        }
        protected override void EE(ABE S, KSE P, bool L)
        {
            if (this._mOrder.J(S.O) > this._mOrder.J(S.G))
            {
                this._mReversedEdges.U(S, true);
            }
        }

    }
 
  } 
 
} 
