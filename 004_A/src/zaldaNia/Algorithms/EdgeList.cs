using System.Collections.Generic;
using zaldaNia.Utils.Annotations;


namespace zaldaNia.Algorithms
{
  /// <summary> A specialized <code>YList</code> for lists of edges.</summary>
  ///
  /// <remarks> Provides convenient methods to access and
  /// manipulate edge lists.</remarks>
  ///
  /// <seealso cref="YList">
  /// </seealso>
  /// <seealso cref="Graph">
  /// </seealso>
  /// <seealso cref="Edge">
  /// </seealso>
  public class EdgeList : YList, IEnumerable<Edge>
  {
    /// <summary> Constructs an empty <i>m</i> <code>EdgeList</code>.</summary>
    public EdgeList()
    {
    }

    /// <summary> Constructs an <i>m</i> <code>EdgeList</code> from an array of <code>Edges</code>.</summary>
    /// <param name="edges">An array of <code>Edges</code>.
    /// </param>
    public EdgeList([NotNull] Edge[] edges)
    {
      for (int index = 0; index < edges.Length; ++index)
      {
        AddLast(edges[index]);
      }
    }

    /// <summary> Constructs an <i>m</i> <code>EdgeList</code> from an <code>EdgeCursor</code>.</summary>
    /// <param name="cursor">An <code>EdgeCursor</code> which gives access to a list of <code>Edges</code>.
    /// </param>
    public EdgeList([NotNull] IEdgeCursor cursor) :
      base(cursor)
    {
    }

    /// <summary> Constructs an <i>m</i> <code>EdgeList</code> from an <code>EdgeCursor</code> with
    /// given <code>DataProvider</code>.
    /// </summary>
    /// <remarks> Only edges for which the predicate returns true are added.</remarks>
    /// <param name="cursor">An <code>EdgeCursor</code> which gives access to a list of <code>Edges</code>.
    /// </param>
    /// <param name="predicate">The predicate used to filter valid elements.
    /// </param>
    public EdgeList([NotNull] IEdgeCursor cursor, [NotNull] IDataProvider predicate) :
      base(cursor, predicate)
    {
    }

    internal EdgeList([NotNull] IToggleable source) :
      base(source)
    {
    }

    /// <summary>
    /// Constructs an <code>EdgeList</code> that contains the given edge.
    /// </summary>
    /// <param name="edge">The single edge of the list.</param>
    public EdgeList([NotNull] Edge edge)
    {
      AddLast(edge);
    }

    /// <summary>
    /// Constructs an <code>EdgeList</code> that contains the edges of the given list.
    /// </summary>
    /// <param name="edgeList">The list to copy.</param>
    public EdgeList([NotNull] EdgeList edgeList) : 
      this(edgeList.Edges())
    {

    }

    internal class EdgeListCursor : YList.ListCursor, ICursor, IEdgeCursor
    {
      private readonly EdgeList list;

      public Edge Edge
      {
        get { return (Edge)Current; }
      }

      /// <summary>
      /// Wraps from the last element to the first; on an empty list the cursor stays not Ok.
      /// </summary>
      public void CyclicNext()
      {
        Next();
        if (!Ok)
        {
          ToFirst();
        }
      }

      /// <summary>
      /// Wraps from the first element to the last.
      /// </summary>
      public void CyclicPrev()
      {
        Prev();
        if (!Ok)
        {
          ToLast();
        }
      }

      internal EdgeListCursor(EdgeList list)
        : base(list)
      {
        this.list = list;
      }
    }

    /// <summary>
    /// Gets a new <see cref="IEdgeCursor"/> to navigate the list.
    /// </summary>
    /// <returns>A cursor over the edges of this list.</returns>
    public IEdgeCursor Edges()
    {
      return new EdgeList.EdgeListCursor(this);
    }

    /// <summary>
    /// Returns the first edge of the list.
    /// </summary>
    /// <returns>The first edge.</returns>
    public Edge FirstEdge()
    {
      return ((Edge)First);
    }

    /// <summary>
    /// Returns the last edge of the list.
    /// </summary>
    /// <returns>The last edge.</returns>
    public Edge LastEdge()
    {
      return ((Edge)Last);
    }

    /// <summary>
    /// Removes and returns the first edge of the list.
    /// </summary>
    public Edge PopEdge()
    {
      return (Edge)(Pop());
    }

    /// <summary>
    /// Returns the edges of the list as an array.
    /// </summary>
    /// <returns>An array containing the edges in list order.</returns>
    public Edge[] ToEdgeArray()
    {
      return (Edge[])(ToArray(new Edge[Count]));
    }

    /// <summary>
    /// Returns an enumerator over the edges of the list.
    /// </summary>
    public IEnumerator<Edge> GetEnumerator()
    {
      return new AbstractCollection.CursorEnumerator<Edge>(GetForwardIterator());
    }
  }
}
