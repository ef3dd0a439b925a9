/*
 * A tree node that holds a parent link, a YList of children and a stored depth. A node with no
 * parent counts as a root at depth 0; one constructor derives depth from the parent, another takes
 * it as given. The children list is created on first add, and Detach asks the parent's list to
 * remove this node.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class ComponentItem : IIterator
{
  protected ComponentItem parent;
  protected YList children;
  protected int depth;

  public ComponentItem()
    : this(null)
  {
  }

  public ComponentItem(ComponentItem parentItem)
    : this(parentItem, null)
  {
  }

  public ComponentItem(ComponentItem parentItem, YList childList)
  {
    this.parent = parentItem;
    this.children = childList;
    // HasNext is true only when parent is null, so a root gets depth 0; otherwise a parent at
    // depth 2 gives depth 3.
    if (this.HasNext())
      this.depth = 0;
    else
      this.depth = this.parent.depth + 1;
  }

  public ComponentItem(ComponentItem parentItem, YList childList, int itemDepth)
  {
    this.parent = parentItem;
    this.children = childList;
    this.depth = itemDepth;
  }

  [SpecialName]
  public virtual ICursor GetCursor()
  {
    // A null or empty list is replaced by a new YList, so a leaf still yields a cursor.
    if (this.IsAtEnd())
      this.children = new YList();
    return this.children.Cursor();
  }

  public virtual void SetChildren(YList childList)
  {
    this.children = childList;
  }

  [SpecialName]
  public virtual int GetIndex()
  {
    // Returns the stored depth, not a position among siblings.
    return this.depth;
  }

  [SpecialName]
  public virtual void SetDepth(int itemDepth)
  {
    this.depth = itemDepth;
  }

  [SpecialName]
  public virtual IIterator GetParentItem()
  {
    return this.parent;
  }

  /// <summary>The parent item.</summary>
  public virtual ComponentItem GetParent() => this.parent;

  public virtual void SetParent(ComponentItem parentItem)
  {
    this.parent = parentItem;
  }

  [SpecialName]
  public virtual bool IsAtEnd()
  {
    if (this.children == null)
      return true;
    return this.children.Count == 0;
  }

  [SpecialName]
  public virtual bool HasNext()
  {
    return this.parent == null;
  }

  public virtual void AddChild(ComponentItem child)
  {
    if (this.children == null)
      this.children = new YList();
    this.children.Add(child);
  }

  public virtual void Detach()
  {
    // A node with no parent has no list to leave.
    if (this.HasNext())
      return;
    ((ComponentItem) this.GetParentItem()).children.Remove(this);
  }
}
