using System.Collections.Generic;

namespace Graph
{
  /// <summary>
  /// A mutable ordered list of <see cref="Node"/> instances.
  /// </summary>
  public class NodeList2 : ListBase, IEnumerable<Node>
  {
    public NodeList2() : base()
    {
    }

    /// <summary>
    /// The cursor must also be a ListSource, otherwise the cast throws InvalidCastException.
    /// </summary>
    public NodeList2(INodeCursor nc) : base((ListSource)nc)
    {
    }

    public NodeList2(INodeCursor nc, ListOptions options) : base((ListSource)nc, options)
    {
    }

    public NodeList2(ListSeed seed) : base(seed)
    {
    }

    public NodeList2(Node[] nodes)
    {
      for (int i = 0; i < nodes.Length; i++)
      {
        Add(nodes[i]);
      }
    }

    public NodeList2(Node node)
    {
      Add(node); 
    }

    /// <summary>
    /// A null list throws NullReferenceException when its cursor is requested.
    /// </summary>
    public NodeList2(NodeList2 list) : this(list.CreateCursor())
    {
    }

    /// <summary>
    /// Returns a cursor for the elements in this list.
    /// </summary>
    public virtual INodeCursor CreateCursor()
    {
      return new NodeCursor(this);
    }

    /// <summary>
    /// Returns the Node at the head of this list.
    /// </summary>
    public virtual Node GetHead()
    {
      return (Node)First;
    }

    /// <summary>
    /// Returns the Node at the tail of this list.
    /// </summary>
    public virtual Node GetTail()
    {
      return (Node)Last;
    }

    /// <summary>
    /// Returns the Node at the head and removes it
    /// from this list.
    /// </summary>
    public virtual Node GetRoot()
    {
      return (Node)popCell();
    }

    /// <summary>
    /// Returns this list as an array of nodes.
    /// </summary>
    public virtual Node[] ToArray()
    {
      // The cast goes through object so the compiler accepts it; it throws InvalidCastException if
      // the base call does not return a Node[].
      return (Node[])(object)ToArray(new Node[size()]);
    }

    public IEnumerator<Node> GetEnumerator()
    {
      // Enumeration uses the base Cursor(), not CreateCursor(), so an override of CreateCursor
      // does not change what foreach visits.
      return new Iteration.EnumeratorAdapter<Node>(Cursor());
    }

    /// <summary>
    /// Cursor over the nodes of a <see cref="NodeList2"/>.
    /// </summary>
    internal sealed class NodeCursor : ListBase.ListCursorBase, INodeCursor
    {
      public Node Node
      {
        get
        {
          return (Node)Data;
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

      internal NodeCursor(NodeList2 container) : base(container)
      {
        this.container = container;
      }
    }
  }
}
