using System.Collections;
using System.Collections.Generic;

namespace Graphs
{
  /// <summary>
  /// A doubly-linked list specialized for YNodes.
  /// </summary>
  public class NodeCollection : YList, IEnumerable<YNode> {
    /// <summary>
    /// Creates an empty list.
    /// </summary>
    public NodeCollection() : base() {}

    
    /// <summary>
    /// Creates a copy of a given list, so that the copy and original list are
    /// independent of each other, i.e. modifying one does not change the other.
    /// </summary>
    /// <param name="list">the list to copy</param>
    public NodeCollection(IYNodeCursor list) : base(list) {}

    /// <summary>
    /// Creates a list with the elements of the given cursor that are accepted by the given filter.
    /// </summary>
    /// <param name="list">the list to copy</param>
    /// <param name="filter">the filter deciding which elements are taken</param>
    public NodeCollection(IYNodeCursor list, IYDataProvider filter) : base(list, filter) {}

    /// <summary>
    /// Creates a list with the elements of the given collection.
    /// </summary>
    /// <param name="collection">the collection to copy</param>
    public NodeCollection(IYCollection collection) : base(collection) {}

    
    /// <summary>
    /// Creates a list with the given elements.
    /// </summary>
    /// <param name="nodes">the list elements</param>
    public NodeCollection(YNode[] nodes) {
      // Appends in array order, so the list keeps the array's order. An empty array gives an empty
      // list, and a null array throws NullReferenceException on nodes.Length.
      for(int i = 0; i < nodes.Length; ++i) Add(nodes[i]);
    }
    
    
    /// <summary>
    /// Creates a list with one element.
    /// </summary>
    /// <param name="node">the list element</param>
    public NodeCollection(YNode node) {
      Add(node);
    }

    
    /// <summary>
    /// Creates a copy of a given list, so that the copy and original list are
    /// independent of each other, i.e. modifying one does not change the other.
    /// </summary>
    /// <param name="list">the list to copy</param>
    public NodeCollection(NodeCollection list) : this(list.GetCursor()) {}
    
    /// <summary>
    /// Creates a <see cref="IYNodeCursor"/> for this list.
    /// </summary>
    /// <returns>a new cursor for this list</returns>
    public virtual IYNodeCursor GetCursor() {
      // Each call builds a new cursor, so separate cursors over the same list keep separate
      // positions.
      return new NodeCursor(this);
    }

    /// <summary>
    /// Retrieves the first element of this list.
    /// </summary>
    /// <returns>The first element or null if the list is empty.</returns>
    public virtual YNode HeadNode() {
      // The cast passes null through, so an empty list yields null. An element that is not a YNode
      // throws InvalidCastException.
      return (YNode) FirstElement;
    }
    
    /// <summary>
    /// Retrieves the last element of this list.
    /// </summary>
    /// <returns>The last element or null if the list is empty.</returns>
    public virtual YNode TailNode() {
      return (YNode) LastElement;
    }
    
    /// <summary>
    /// Gets the element at the current cursor position.
    /// </summary>
    /// <returns>the current element or null if the cursor is not valid</returns>
    public virtual YNode CurrentNode() {
      // Null from Current() casts to null, which is how an invalid position reaches the caller.
      return (YNode) Current();
    }

    /// <summary>
    /// Returns an array of the list elements having correct type,
    /// so that no type casts are needed to use it.
    /// </summary>
    /// <returns>an array containing the list elements in correct order</returns>
    public virtual YNode[] ToArray() {
      // Sized from count, so an empty list yields an empty array, never null.
      YNode[] ret = new YNode[count];
      // The cast succeeds only if the returned array's runtime type is YNode[], which handing over
      // the typed ret allows.
      return (YNode[]) ToArray(ret);
    }

    #region IEnumerable Members

    /// <summary>
    /// Wraps the untyped enumerator so foreach yields YNode values without casts at the call site.
    /// </summary>
    public IEnumerator<YNode> GetEnumerator() { return new YEnumerators.SpecialEnumerator<YNode>(CreateEnumerator()); }

    #endregion
    // IYNodeCursor implementation

    internal sealed class NodeCursor : YImplBase, IYNodeCursor
    {
      /// <summary>
      /// A null current yields a null Node. Any other non-node value throws InvalidCastException
      /// here.
      /// </summary>
      public YNode Node { get { return (YNode)current; } }

      public void StepForward() {
        CheckFinal();
        if (!IsValid) {
          ToNext();
        }
      }

      public void StepBack() {
        CheckInitial();
        if (!IsValid) {
          ToPrev();
        }
      }

      internal NodeCursor(NodeCollection list) : base(list) {
        // Holds the list with its typed reference next to the one passed to the base.
        _list = list;
      }
    }
  }
  
  
  /// <summary>
  /// A doubly-linked list specialized for YEdges.
  /// </summary>
  public class EdgeCollection : YList, IEnumerable<YEdge> {
    /// <summary>
    /// Creates an empty list.
    /// </summary>
    public EdgeCollection() : base() {}
        
    
    /// <summary>
    /// Creates a list with the given elements.
    /// </summary>
    /// <param name="edges">the list elements</param>
    public EdgeCollection(YEdge[] edges) {
      // Appends in array order, so the list keeps the array's order. An empty array gives an empty
      // list, and a null array throws NullReferenceException on edges.Length.
      for(int i = 0; i < edges.Length; ++i) Add(edges[i]);
    }
    
    
    /// <summary>
    /// Creates a list with one element.
    /// </summary>
    /// <param name="edge">the list element</param>
    public EdgeCollection(YEdge edge) {
      Add(edge);
    }
    
    /// <summary>
    /// Creates a copy of a given list, so that the copy and original list are
    /// independent of each other, i.e. modifying one does not change the other.
    /// </summary>
    /// <param name="cursor">the list to copy</param>
    public EdgeCollection(IYEdgeCursor cursor) : base(cursor) {}

    /// <summary>
    /// Creates a list with the elements of the given cursor that are accepted by the given filter.
    /// </summary>
    /// <param name="cursor">the list to copy</param>
    /// <param name="filter">the filter deciding which elements are taken</param>
    public EdgeCollection(IYEdgeCursor cursor, IYDataProvider filter) : base(cursor, filter) {}

    /// <summary>
    /// Creates a list with the elements of the given collection.
    /// </summary>
    /// <param name="collection">the collection to copy</param>
    public EdgeCollection(IYCollection collection) : base(collection) {}

    
    /// <summary>
    /// Creates a copy of a given list, so that the copy and original list are
    /// independent of each other, i.e. modifying one does not change the other.
    /// </summary>
    /// <param name="list">the list to copy</param>
    public EdgeCollection(EdgeCollection list) : this(list.GetCursor()) {}
    
    /// <summary>
    /// Creates a <see cref="IYEdgeCursor"/> for this list.
    /// </summary>
    /// <returns>a new cursor for this list</returns>
    public virtual IYEdgeCursor GetCursor() {
      // Each call builds a new cursor, so separate cursors over the same list keep separate
      // positions.
      return new EdgeCursor(this);
    }

    /// <summary>
    /// Retrieves the first element of this list.
    /// </summary>
    /// <returns>The first element or null if the list is empty.</returns>
    public virtual YEdge HeadEdge() {
      // The cast passes null through, so an empty list yields null. An element that is not a YEdge
      // throws InvalidCastException.
      return (YEdge) FirstElement;
    }
    
    /// <summary>
    /// Retrieves the last element of this list.
    /// </summary>
    /// <returns>The last element or null if the list is empty.</returns>
    public virtual YEdge TailEdge() {
      return (YEdge) LastElement;
    }
    
    /// <summary>
    /// Gets the element at the current cursor position.
    /// </summary>
    /// <returns>the current element or null if the cursor is not valid</returns>
    public virtual YEdge CurrentEdge() {
      return (YEdge) Current();
    }

    /// <summary>
    /// Returns an array of the list elements having correct type,
    /// so that no type casts are needed to use it.
    /// </summary>
    /// <returns>an array containing the list elements in correct order</returns>
    public virtual YEdge[] ToArray() {
      // Sized from count, so an empty list yields an empty array, never null.
      YEdge[] ret = new YEdge[count];
      // The cast succeeds only if the returned array's runtime type is YEdge[], which handing over
      // the typed ret allows.
      return (YEdge[]) ToArray(ret);
    }

    #region IEnumerable Members

    public IEnumerator<YEdge> GetEnumerator() { return new YEnumerators.SpecialEnumerator<YEdge>(CreateEnumerator()); }

    #endregion

    // IYEdgeCursor implementation

    internal sealed class EdgeCursor : YImplBase, IYEdgeCursor
    {
      /// <summary>
      /// A null current yields a null Edge. Any other non-edge value throws InvalidCastException
      /// here.
      /// </summary>
      public YEdge Edge { get { return (YEdge)current; } }

      public void StepForward() {
        CheckFinal();
        if (!IsValid) {
          ToNext();
        }
      }

      public void StepBack() {
        CheckInitial();
        if (!IsValid) {
          ToPrev();
        }
      }

      internal EdgeCursor(EdgeCollection list) : base(list) {
        // Holds the list with its typed reference next to the one passed to the base.
        _list = list;
      }
    }
  }
}
