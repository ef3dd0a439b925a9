namespace A {
using System;

public class ZUE : JG {

  private sbyte mode;
  
  private Object selectedEdgesKey;
  private Object selectedNodesKey;

  /// <summary>
  /// The default selection keys are ADE.T for edges and ADE.L for nodes.
  /// </summary>
  public ZUE(YCE S) : base(S) {
    
    selectedEdgesKey = ADE.T; 
    selectedNodesKey = ADE.L;
  }

  public ZUE() : this(null) {
  }
  
  /// <summary>
  /// Only SA, WA and FA are accepted; any other value throws and leaves the mode unchanged.
  /// </summary>
  public virtual POE MF {
    set {
      switch((sbyte) value){
        case (sbyte)POE.SA:
        case (sbyte)POE.WA:
        case (sbyte)POE.FA:
          mode = (sbyte)value;
          return;
        case (sbyte)POE.VA:
        case (sbyte)POE.AA:
          break;
      }

      throw new System.ArgumentException("Argument '" + (sbyte)value + "' not allowed.");
    }
    get {
      
      return (POE)mode;
    }
  }

  public virtual System.Object DF {
    // Null is rejected because the key is later used to look up the node selection on the graph.
    set {
      
      if (value == null){
        throw new System.ArgumentException("null");
      }

      selectedNodesKey = value;
    }
    get {
      
      return selectedNodesKey;
    }
  }

  public virtual System.Object FT {
    set {
      
      if (value == null){
        throw new System.ArgumentException("null");
      }

      selectedEdgesKey = value;
    }
    get {
      
      return selectedEdgesKey;
    }
  }

  public override bool RF(FZE graph) {
    
    return LK(graph);
  }

  public override void PF(FZE graph) {
    TK(graph);

    // Graphs with no SS count are left untouched after TK has run.
    if (graph.SS <= 0) {
      return;
    }

    YSE filter = CreateFilter(graph);
    // A null filter means the selection map for the chosen mode is missing, so no edge is changed.
    if (filter == null) {
      return;
    }

    RY origin = RY.L;

    OBE sourceConstraints = graph.RE(VHE.S), targetConstraints = graph.RE(VHE.P);

    YBE edges = graph.ZS();
    while (edges.O) {
      ABE edge = edges.PE;
      if (filter.P(edge)) {
        // Each accepted edge is passed to EJE.G first and then has both of its ends reset.
        EJE.G(graph, edge, false);

        object sourceValue = sourceConstraints == null ? null : sourceConstraints.Q(edge);
        if (sourceValue is RHE) {
          RHE sourceConstraint = (RHE)sourceValue;
          // An end whose constraint has D set is left where it is. An end with no constraint is
          // moved to the origin.
          if (!sourceConstraint.D) {
            FQE sourceLayout = graph.IC(edge.O);
            graph.HN(edge, GetOffset(sourceConstraint, sourceLayout));
          }
        } else {
          graph.HN(edge, origin);
        }

        object targetValue = targetConstraints == null ? null : targetConstraints.Q(edge);
        if (targetValue is RHE) {
          RHE targetConstraint = (RHE)targetValue;
          if (!targetConstraint.D) {
            FQE targetLayout = graph.IC(edge.G);
            graph.UN(edge, GetOffset(targetConstraint, targetLayout));
          }
        } else {
          graph.UN(edge, origin);
        }
      }

      edges.G();
    }
  }

  private YSE CreateFilter(FZE graph) {
    
    // The mode value 0 falls into the default case, which accepts every edge.
    switch((sbyte)MF){
      case (sbyte)POE.FA:
        OBE selectedNodes = graph.RE(DF);
        if (selectedNodes != null){
          return new AdjacentNodeFilter(selectedNodes);
        }
        return null;
      
      case (sbyte)POE.SA:
        return new AcceptAllFilter();
      
      case (sbyte)POE.WA:
        OBE selectedEdges = graph.RE(FT);
        if (selectedEdges != null){
          return new SelectionFilter(selectedEdges);
        }
        return null;
      
      default:
        return new AcceptAllFilter();
    }
  }

  
  /// <summary>
  /// Returns the midpoint of one side of the node relative to its centre. For example, with width
  /// 40 and height 20: Pb gives (20, 0), Qb gives (0, -10), Sb gives (-20, 0) and Ob gives (0, 10).
  /// Any other side gives the origin.
  /// </summary>
  private static RY GetOffset(RHE constraint, FQE layout) {
    
    double halfWidth = layout.F * 0.5;
    double halfHeight = layout.V * 0.5;

    sbyte side = (sbyte)constraint.J;
    switch (side) {
      
      case (sbyte)RI.Pb:
        return new RY(halfWidth, 0.0);
      
      case (sbyte)RI.Qb: 
        return new RY(0.0, -halfHeight);
      
      case (sbyte)RI.Sb:
        return new RY(-halfWidth, 0.0);
      
      case (sbyte)RI.Ob: 
        return new RY(0.0, halfHeight);
      
      default: 
        return RY.L;
    }
  }

  /// <summary>
  /// An amorphous filter implementation that satisfies all filter
  /// requirements.
  /// </summary>
  private class AcceptAllFilter : YSE {
    public AcceptAllFilter() {
    }

    public virtual bool P(Object item) {
      return true;
    }
  }


  private class SelectionFilter : YSE {
    readonly OBE selection;

    internal SelectionFilter(OBE selection) {
      this.selection = selection;
    }

    public virtual bool P(Object item) {
      
      return this.selection.M(item);
    }
  }


  private class AdjacentNodeFilter : YSE {
    readonly OBE selection;

    internal AdjacentNodeFilter(OBE selection) {
      this.selection = selection;
    }

    public virtual bool P(Object item) {
      ABE edge = (ABE)item;
      // An edge passes when either of its end nodes is selected.
      return this.selection.M(edge.O) || this.selection.M(edge.G);
    }
  }
}
}
