using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An abstract base implementation of a list, built on random access to its elements.
/// </summary>
/// <remarks>
/// A subclass supplies <see cref="Get"/> and <see cref="AbstractCollection.Count"/>; a modifiable
/// list also overrides <see cref="Set"/>, <see cref="Insert"/> and <see cref="RemoveAt"/>, and
/// bumps <see cref="modCount"/> on every change of its size so running iterators notice it.
/// </remarks>
internal abstract class AbstractList : AbstractCollection, IList<object>
{
    /// <summary>
    /// The number of times this list changed its size.
    /// </summary>
    [NonSerialized]
    protected int modCount;

    protected AbstractList()
    {
    }

    /// <summary>
    /// Returns the element at the given index.
    /// </summary>
    public abstract object Get(int index);

    /// <summary>
    /// Replaces the element at the given index (optional operation).
    /// </summary>
    /// <remarks>This implementation always throws a <see cref="NotSupportedException"/>.</remarks>
    /// <returns>the element that was at the index before</returns>
    public virtual object Set(int index, object item)
    {
        throw new NotSupportedException("Set is not supported by this list.");
    }

    /// <summary>
    /// Inserts the item at the given index (optional operation); the elements from that index on
    /// move up by one.
    /// </summary>
    /// <remarks>This implementation always throws a <see cref="NotSupportedException"/>.</remarks>
    public virtual void Insert(int index, object item)
    {
        throw new NotSupportedException("Insert is not supported by this list.");
    }

    /// <summary>
    /// Removes the element at the given index (optional operation); the elements after it move
    /// down by one.
    /// </summary>
    /// <remarks>This implementation always throws a <see cref="NotSupportedException"/>.</remarks>
    /// <returns>the removed element</returns>
    public virtual object RemoveAt(int index)
    {
        throw new NotSupportedException("RemoveAt is not supported by this list.");
    }

    /// <summary>
    /// Appends the item at the end of this list, through <see cref="Insert"/>.
    /// </summary>
    public override bool Add(object item)
    {
        Insert(Count, item);
        return true;
    }

    /// <summary>
    /// Inserts the elements of the given collection at the given index, in iteration order.
    /// </summary>
    /// <returns><c>true</c> if the list changed</returns>
    public virtual bool InsertAll(int index, ICollection<object> collection)
    {
        if (index < 0 || index > Count)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString());
        }
        bool changed = false;
        IToggleable it = CollectionExtensions.AsIterator<object>(collection);
        while (it.IsEnabled())
        {
            Insert(index++, it.GetValue());
            changed = true;
        }
        return changed;
    }

    /// <summary>
    /// Returns the index of the first element equal to the item, or -1.
    /// </summary>
    public virtual int IndexOf(object item)
    {
        int size = Count;
        for (int i = 0; i < size; i++)
        {
            object element = Get(i);
            if (item == null ? element == null : item.Equals(element))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the index of the last element equal to the item, or -1.
    /// </summary>
    public virtual int LastIndexOf(object item)
    {
        for (int i = Count - 1; i >= 0; i--)
        {
            object element = Get(i);
            if (item == null ? element == null : item.Equals(element))
            {
                return i;
            }
        }
        return -1;
    }

    public override bool Contains(object item)
    {
        return IndexOf(item) >= 0;
    }

    /// <summary>
    /// Removes all elements from the last one down to the first, through <see cref="RemoveAt"/>.
    /// </summary>
    public override void Clear()
    {
        for (int i = Count - 1; i >= 0; i--)
        {
            RemoveAt(i);
        }
    }

    /// <summary>
    /// Returns an iterator that walks the list by index; its Toggle removes through
    /// <see cref="RemoveAt"/>.
    /// </summary>
    public override IToggleable GetIterator()
    {
        return new IndexIterator(this);
    }

    /// <summary>
    /// The element operations under their other names.
    /// </summary>
    public object GetAt(int index)
    {
        return Get(index);
    }

    public object GetItem(int index)
    {
        return Get(index);
    }

    public object SetAt(int index, object item)
    {
        return Set(index, item);
    }

    public object SetItem(int index, object item)
    {
        return Set(index, item);
    }

    public object RemoveAtIndex(int index)
    {
        return RemoveAt(index);
    }

    public object this[int index]
    {
        get { return Get(index); }
        set { Set(index, value); }
    }

    void IList<object>.RemoveAt(int index)
    {
        RemoveAt(index);
    }

    /// <summary>
    /// Two lists are equal when they hold equal elements in the same order.
    /// </summary>
    public override bool Equals(object other)
    {
        if (other == this)
        {
            return true;
        }
        IList<object> list = other as IList<object>;
        if (list == null || list.Count != Count)
        {
            return false;
        }
        int size = Count;
        for (int i = 0; i < size; i++)
        {
            object element = Get(i);
            object otherElement = list[i];
            if (element == null ? otherElement != null : !element.Equals(otherElement))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Combines the element hash codes in list order, so equal lists hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 1;
        int size = Count;
        for (int i = 0; i < size; i++)
        {
            object element = Get(i);
            hash = 31 * hash + (element == null ? 0 : element.GetHashCode());
        }
        return hash;
    }

    /// <summary>
    /// Walks the list by index. A change of the list's size other than through this iterator
    /// makes its next call throw.
    /// </summary>
    private sealed class IndexIterator : IToggleable
    {
        private readonly AbstractList list;
        private int cursor;
        private int lastReturned = -1;
        private int expectedModCount;

        internal IndexIterator(AbstractList list)
        {
            this.list = list;
            expectedModCount = list.modCount;
        }

        private void CheckForComodification()
        {
            if (expectedModCount != list.modCount)
            {
                throw new CustomException();
            }
        }

        public bool IsEnabled()
        {
            return cursor < list.Count;
        }

        public object GetValue()
        {
            CheckForComodification();
            if (cursor >= list.Count)
            {
                throw new InvalidOperationException("No more elements in the list");
            }
            object value = list.Get(cursor);
            lastReturned = cursor++;
            return value;
        }

        public void Toggle()
        {
            if (lastReturned < 0)
            {
                throw new InvalidOperationException("Iterator not moved yet or current item already removed");
            }
            CheckForComodification();
            list.RemoveAt(lastReturned);
            cursor = lastReturned;
            lastReturned = -1;
            expectedModCount = list.modCount;
        }
    }
}
