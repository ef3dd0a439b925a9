/*
 * Orders edges, or nodes, by one of seven keys chosen by the mode passed at construction, for use
 * wherever an IComparer is accepted. Node positions come from the shared nodeIndices array,
 * indexed by each node's Z value. Ranks come from GetSourceRank and GetTargetRank, and coordinates
 * come from the G values that the graph reports for an edge's ends. Multi-key modes return the
 * first nonzero HPC.S result and fall through to the next key only on a tie. Equality and hashing
 * depend on the mode and on the identity of the nodeIndices array.
 */
using System;
using System.Collections;
namespace A
{
  internal class EdgeComparer : IComparer
  {
    /// <summary>
    /// Mode values: SourceFirst and TargetFirst sort on up to four keys each; NodeIndex compares
    /// DBC objects rather than edges.
    /// </summary>
    public const sbyte SourceFirst = 0;
    public const sbyte TargetFirst = 1;
    public const sbyte NodeIndex = 2;
    public const sbyte TargetRank = 3;
    public const sbyte SourceRank = 4;
    public const sbyte SourceCoordinates = 5;
    public const sbyte TargetCoordinates = 6;
    /// <summary>
    /// Lookup table indexed by a node's Z value. It is held by reference and never copied, so later
    /// changes by the caller affect ordering.
    /// </summary>
    protected int[] nodeIndices;
    protected sbyte mode;

    public EdgeComparer(int[] nodeIndices, sbyte mode)
    {
      this.nodeIndices = nodeIndices;
      this.mode = mode;
    }

    /// <summary>
    /// Edge modes take the graph from o1's T and use it for both edges, so both are expected to
    /// belong to the same OFC.
    /// </summary>
    public virtual int Compare(object o1, object o2)
    {
      switch (this.mode)
      {
        case SourceFirst:
          KGC edge1 = (KGC) o1;
          KGC edge2 = (KGC) o2;
          OFC graph1 = (OFC) edge1.T;
          // First key: the nodeIndices position of each edge's Q end. The J end is only reached
          // when both ranks are also tied.
          int sourceComparison1 = HPC.S(this.nodeIndices[edge1.Q.Z], this.nodeIndices[edge2.Q.Z]);
          if (sourceComparison1 != 0)
          {
            return sourceComparison1;
          }
          // Source ranks come from the AWC that AWC.PC returns for the edge and the location from
          // NY. A null AWC ranks 0.
          int sourceRank1 = EdgeComparer.GetSourceRank(AWC.PC(graph1, edge1), graph1.NY(edge1));
          int sourceRank2 = EdgeComparer.GetSourceRank(AWC.PC(graph1, edge2), graph1.NY(edge2));
          int sourceRankComparison1 = HPC.S(sourceRank1, sourceRank2);
          if (sourceRankComparison1 != 0)
          {
            return sourceRankComparison1;
          }
          int targetComparison1 = HPC.S(this.nodeIndices[edge1.J.Z], this.nodeIndices[edge2.J.Z]);
          if (targetComparison1 != 0)
          {
            return targetComparison1;
          }
          int targetRank1 = EdgeComparer.GetTargetRank(AWC.IC(graph1, edge1), graph1.OY(edge1));
          int targetRank2 = EdgeComparer.GetTargetRank(AWC.IC(graph1, edge2), graph1.OY(edge2));
          return HPC.S(targetRank1, targetRank2);
        case TargetFirst:
          KGC edge3 = (KGC) o1;
          KGC edge4 = (KGC) o2;
          OFC graph2 = (OFC) edge3.T;
          // Mirror of SourceFirst: J end position and target rank come first, then Q end position
          // and source rank.
          int targetComparison2 = HPC.S(this.nodeIndices[edge3.J.Z], this.nodeIndices[edge4.J.Z]);
          if (targetComparison2 != 0)
          {
            return targetComparison2;
          }
          int targetRank3 = EdgeComparer.GetTargetRank(AWC.IC(graph2, edge3), graph2.OY(edge3));
          int targetRank4 = EdgeComparer.GetTargetRank(AWC.IC(graph2, edge4), graph2.OY(edge4));
          int targetRankComparison2 = HPC.S(targetRank3, targetRank4);
          if (targetRankComparison2 != 0)
          {
            return targetRankComparison2;
          }
          int sourceComparison2 = HPC.S(this.nodeIndices[edge3.Q.Z], this.nodeIndices[edge4.Q.Z]);
          if (sourceComparison2 != 0)
          {
            return sourceComparison2;
          }
          int sourceRank3 = EdgeComparer.GetSourceRank(AWC.PC(graph2, edge3), graph2.NY(edge3));
          int sourceRank4 = EdgeComparer.GetSourceRank(AWC.PC(graph2, edge4), graph2.NY(edge4));
          return HPC.S(sourceRank3, sourceRank4);
        case NodeIndex:
          // Only this mode casts its arguments to DBC instead of KGC.
          return HPC.S(this.nodeIndices[((DBC) o1).Z], this.nodeIndices[((DBC) o2).Z]);
        case TargetRank:
          KGC edge5 = (KGC) o1;
          KGC edge6 = (KGC) o2;
          OFC graph3 = (OFC) edge5.T;
          int targetRank5 = EdgeComparer.GetTargetRank(AWC.IC(graph3, edge5), graph3.OY(edge5));
          int targetRank6 = EdgeComparer.GetTargetRank(AWC.IC(graph3, edge6), graph3.OY(edge6));
          return HPC.S(targetRank5, targetRank6);
        case SourceRank:
          KGC edge7 = (KGC) o1;
          KGC edge8 = (KGC) o2;
          OFC graph4 = (OFC) edge7.T;
          int sourceRank5 = EdgeComparer.GetSourceRank(AWC.PC(graph4, edge7), graph4.NY(edge7));
          int sourceRank6 = EdgeComparer.GetSourceRank(AWC.PC(graph4, edge8), graph4.NY(edge8));
          return HPC.S(sourceRank5, sourceRank6);
        case SourceCoordinates:
          KGC edge9 = (KGC) o1;
          KGC edge10 = (KGC) o2;
          OFC graph5 = (OFC) edge9.T;
          int sourceComparison3 = HPC.S(this.nodeIndices[edge9.Q.Z], this.nodeIndices[edge10.Q.Z]);
          if (sourceComparison3 != 0)
          {
            return sourceComparison3;
          }
          // After a Q-end tie, edges are ordered by the G value of NY, then by the G value of OY
          // as the final tie-break.
          double sourcePosition1 = graph5.NY(edge9).G;
          double sourcePosition2 = graph5.NY(edge10).G;
          int sourcePositionComparison = HPC.S(sourcePosition1, sourcePosition2);
          if (sourcePositionComparison != 0)
          {
            return sourcePositionComparison;
          }
          return HPC.S(graph5.OY(edge9).G, graph5.OY(edge10).G);
        case TargetCoordinates:
          KGC edge11 = (KGC) o1;
          KGC edge12 = (KGC) o2;
          OFC graph6 = (OFC) edge11.T;
          int targetComparison3 = HPC.S(this.nodeIndices[edge11.J.Z], this.nodeIndices[edge12.J.Z]);
          if (targetComparison3 != 0)
          {
            return targetComparison3;
          }
          // Mirror of SourceCoordinates: OY's G first, then NY's G.
          double targetPosition1 = graph6.OY(edge11).G;
          double targetPosition2 = graph6.OY(edge12).G;
          int targetPositionComparison = HPC.S(targetPosition1, targetPosition2);
          if (targetPositionComparison != 0)
          {
            return targetPositionComparison;
          }
          return HPC.S(graph6.NY(edge11).G, graph6.NY(edge12).G);
        default:
          // Any mode outside 0 to 6 fails here on the first comparison, not at construction.
          throw new System.InvalidOperationException("Unknown mode " + this.mode);
      }
    }

    /// <summary>
    /// Flags are tested in a fixed order: J wins over Q, and Q wins over T. Index and offset are
    /// read only when O is set, otherwise both are 0. Example: J set with an offset of 3 gives
    /// 9997, while Q with the same offset gives -9997.
    /// </summary>
    public static int GetTargetRank(AWC constraint, SZ location)
    {
      if (constraint == null)
      {
        return 0;
      }
      int index = constraint.O ? VSM.G(location.G) : 0;
      int offset = constraint.O ? VSM.G(location.M) : 0;
      if (constraint.J)
      {
        return 10000 - offset;
      }
      if (constraint.Q)
      {
        return -10000 + offset;
      }
      if (constraint.T)
      {
        // Example: T set with an index of 5 gives -20005, below every rank from the Q branch whose
        // offset is under 10000.
        return -20000 - index;
      }
      return index;
    }

    /// <summary>
    /// Like GetTargetRank, but the offset signs are reversed (J with offset 3 gives 10003) and flag
    /// Z replaces T. Example: Z set with an index of 2 gives -20002.
    /// </summary>
    public static int GetSourceRank(AWC constraint, SZ location)
    {
      if (constraint == null)
      {
        return 0;
      }
      int index = constraint.O ? VSM.G(location.G) : 0;
      int offset = constraint.O ? VSM.G(location.M) : 0;
      if (constraint.J)
      {
        return 10000 + offset;
      }
      if (constraint.Q)
      {
        return -10000 - offset;
      }
      if (constraint.Z)
      {
        return -20000 - index;
      }
      return index;
    }

    public override bool Equals(object o)
    {
      if (o is EdgeComparer)
      {
        if (this == o)
        {
          return true;
        }
        // The arrays are compared by reference, so two comparers over equal but separate arrays
        // are not equal.
        if (this.nodeIndices != ((EdgeComparer) o).nodeIndices)
        {
          return false;
        }
        return this.mode == ((EdgeComparer) o).mode;
      }
      return false;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      if (this.nodeIndices != null)
      {
        // Arrays do not override GetHashCode, so this is identity-based, matching the reference
        // check in Equals.
        hash = nodeIndices.GetHashCode();
      }
      // With a null array, the hash is just the mode value.
      hash = 31 * hash + mode;
      return hash;
    }
  }
}
