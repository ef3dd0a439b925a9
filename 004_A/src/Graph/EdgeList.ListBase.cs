using System.Collections.Generic;

namespace Graph
{
  /// <summary>
  /// A mutable ordered list of <see cref="Edge"/> instances.
  /// </summary>
  public class EdgeList : ListBase, IEnumerable<Edge>
  {
    public EdgeList() : base()
    {
    }

    /// <summary>
    /// Edges are added in array order; a null array throws NullReferenceException and an empty one
    /// leaves the list empty.
    /// </summary>
    public EdgeList(Edge[] edges)
    {
      for (int i = 0; i < edges.Length; i++)
      {
        Add(edges[i]);
      }
    }

    /// <summary>
    /// Throws InvalidCastException unless the cursor is also a ListSource.
    /// </summary>
    public EdgeList(IEdgeCursor ec) : base((ListSource)ec)
    {
    }

    public EdgeList(IEdgeCursor ec, ListOptions options) : base((ListSource)ec, options)
    {
    }

    public EdgeList(ListSeed seed) : base(seed)
    {
    }

    public EdgeList(Edge edge)
    {
      Add(edge); 
    }

    public EdgeList(EdgeList list) : this(list.CreateCursor())
    {
    }

    /// <summary>
    /// Returns a cursor for edges.
    /// </summary>
    public virtual IEdgeCursor CreateCursor()
    {
      return new EdgeCursor(this);
    }

    /// <summary>
    /// Returns the Edge at the head of this list.
    /// </summary>
    public virtual Edge GetHead()
    {
      return (Edge)First;
    }

    /// <summary>
    /// Returns the Edge at the tail of this list.
    /// </summary>
    public virtual Edge GetTail()
    {
      return (Edge)Last;
    }

    /// <summary>
    /// Removes the Edge at the head of this list
    /// and returns it.
    /// </summary>
    public virtual Edge GetRoot()
    {
      return (Edge)popCell();
    }

    /// <summary>
    /// Returns this list as an array of edges.
    /// </summary>
    public virtual Edge[] ToArray()
    {
      // Routing the cast through object lets it compile; a result that is not an Edge[] throws
      // InvalidCastException at run time.
      return (Edge[])(object)ToArray(new Edge[size()]);
    }

    public IEnumerator<Edge> GetEnumerator()
    {
      // Built on the base Cursor() rather than CreateCursor(), so overriding CreateCursor leaves
      // enumeration unchanged.
      return new Iteration.EnumeratorAdapter<Edge>(Cursor());
    }

    /// <summary>
    /// Cursor over the edges of an <see cref="EdgeList"/>.
    /// </summary>
    internal sealed class EdgeCursor : ListBase.ListCursorBase, IEdgeCursor
    {
      public Edge Edge
      {
        get
        {
          return (Edge)Data;
        }
      }

      public void Advance()
      {
        s();
        if (!ok)
        {
          t();
        }
      }

      public void Rewind()
      {
        h();
        if (!ok)
        {
          nK();
        }
      }

      internal EdgeCursor(EdgeList container) : base(container)
      {
        I = container;
      }
    }
  }
}
