using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
  /// <summary>
  /// Names one item, e.g. the source node of a path search or the root of a tree layout.
  /// </summary>
  /// <typeparam name="TItem">The type of the item.</typeparam>
  /// <remarks>
  /// The item is given directly (<see cref="Item"/>) or as the first of the candidates that a
  /// <see cref="Mapper"/> or a <see cref="Delegate"/> accepts; the last property set wins.
  /// </remarks>
  public class SingleItem<TItem> where TItem : class
  {
    [CanBeNull]
    private TItem item;
    [CanBeNull]
    private IMapper<TItem, bool> mapper;
    [CanBeNull]
    private Predicate<TItem> del;

    /// <summary>
    /// Gets or sets the item itself.
    /// </summary>
    [CanBeNull]
    public TItem Item
    {
      get { return item; }
      set
      {
        ClearFields();
        item = value;
      }
    }

    /// <summary>
    /// Gets or sets a mapper: the item is the first candidate it maps to <c>true</c>.
    /// </summary>
    [CanBeNull]
    public IMapper<TItem, bool> Mapper
    {
      get { return mapper; }
      set
      {
        ClearFields();
        mapper = value;
      }
    }

    /// <summary>
    /// Gets or sets a predicate: the item is the first candidate it accepts.
    /// </summary>
    [CanBeNull]
    public Predicate<TItem> Delegate
    {
      get { return del; }
      set
      {
        ClearFields();
        del = value;
      }
    }

    /// <summary>
    /// Returns the item among <paramref name="allItems"/>, or <c>null</c> if none is specified or
    /// accepted. A directly given item is returned even if it is not among the candidates.
    /// </summary>
    [CanBeNull]
    internal TItem GetItem([NotNull] IEnumerable<TItem> allItems)
    {
      if (item != null)
      {
        return item;
      }
      if (mapper != null)
      {
        return allItems.FirstOrDefault(i => mapper[i]);
      }
      if (del != null)
      {
        return allItems.FirstOrDefault(i => del(i));
      }
      return null;
    }

    /// <summary>
    /// Returns a mapper that marks the item among <paramref name="allItems"/> with <c>true</c>,
    /// or <c>null</c> if no item is specified.
    /// </summary>
    [CanBeNull]
    internal IMapper<TItem, bool> ProvideMapper([NotNull] IEnumerable<TItem> allItems)
    {
      if (item == null && mapper == null && del == null)
      {
        return null;
      }
      TItem selected = GetItem(allItems);
      // Compared by reference, so exactly one item is marked, or none if nothing was accepted.
      return Mappers.FromDelegate(delegate(TItem i) { return selected != null && i == selected; });
    }

    private void ClearFields()
    {
      item = null;
      mapper = null;
      del = null;
    }
  }
}
