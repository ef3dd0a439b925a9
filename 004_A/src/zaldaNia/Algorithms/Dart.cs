namespace zaldaNia.Algorithms
{
  /// <summary> Represents a dart in a PlanarGraph. Can be used to represent faces in a grph.</summary>
  ///
  /// <remarks> A graph with named dart instead of edges is a
  /// PlanarGraph. <see cref="PlanarGraph">.</see></remarks>

  public sealed class Dart
  {
    private readonly Edge associatedEdge;
    private readonly bool reversed;
    private readonly System.Collections.Generic.IList<Dart> face;
    private readonly Edge sourceEdge;
    /// <summary>
    /// Not readonly because opposite darts refer to each other and must be linked after both exist.
    /// </summary>
    private Dart oppositeDart;

    internal Dart(Edge associatedEdge, bool reversed, System.Collections.Generic.IList<Dart> face, Edge sourceEdge)
    {
      this.associatedEdge = associatedEdge;
      this.reversed = reversed;
      this.face = face;
      this.sourceEdge = sourceEdge;
    }

    /// <summary>
    /// Gets the edge associated with this dart.
    /// </summary>
    /// <returns>Returns the edge.</returns>
    public Edge AssociatedEdge
    {
      get { return associatedEdge; }
    }

    /// <summary>
    /// Tests if this dart is reversed.
    /// </summary>
    /// <returns>Returns true, if the dart is reversed, i.e. it is associated with an edge and goes targeNode->sourceNode</returns>
    public bool Reversed
    {
      get { return reversed; }
    }

    /// <summary>
    /// Gets the opposite dart.
    /// </summary>
    /// <remarks>
    /// For example if this dart is associated with the edge (a,b) the opposite dart would be associated with (b,a).
    /// </remarks>
    /// <returns>the opposite dart</returns>
    public Dart OppositeDart
    {
      get { return oppositeDart; }
    }

    internal void SetOppositeDart(Dart dart)
    {
      oppositeDart = dart;
    }

    /// <summary>
    /// Gets the list of darts representing the face of this dart.
    /// </summary>
    /// <returns>the face darts</returns>
    public System.Collections.Generic.IList<Dart> Face
    {
      get { return face; }
    }

    internal Edge GetSourceEdge()
    {
      return sourceEdge;
    }
  }
}
