using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An abstract base implementation of a collection, built on an iterator and a size.
/// </summary>
/// <remarks>
/// A subclass supplies <see cref="GetIterator"/> and <see cref="Count"/>. Every other operation
/// here works through the iterator, so a modifiable collection overrides <see cref="Add"/> and
/// returns an iterator whose <see cref="IToggleable.Toggle"/> removes. Such a subclass may
/// override the other operations with faster ones of its own.
/// </remarks>
internal abstract class AbstractCollection : IEnumerable, ICollection<object>, IEnumerable<object>
{
    protected AbstractCollection()
    {
    }

    /// <summary>
    /// Returns an iterator over the elements of this collection.
    /// </summary>
    public abstract IToggleable GetIterator();

    /// <summary>
    /// Gets the number of elements in this collection.
    /// </summary>
    public abstract int Count { get; }

    /// <summary>
    /// Returns <c>true</c> if this collection holds no element.
    /// </summary>
    public virtual bool IsEmpty()
    {
        return Count == 0;
    }

    /// <summary>
    /// Returns <c>true</c> if this collection holds an element equal to the item
    /// (<c>null</c> matches only <c>null</c>).
    /// </summary>
    public virtual bool Contains(object item)
    {
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            object element = it.GetValue();
            if (item == null ? element == null : item.Equals(element))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the elements of this collection in iteration order.
    /// </summary>
    public virtual object[] ToArray()
    {
        object[] result = new object[Count];
        int i = 0;
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            result[i++] = it.GetValue();
        }
        return result;
    }

    /// <summary>
    /// Copies the elements of this collection into the given array, or into a new array of the
    /// same element type if the given one is too small.
    /// </summary>
    /// <remarks>
    /// When the given array has room to spare, the slot just after the last element is set to
    /// <c>null</c>.
    /// </remarks>
    /// <returns>the array that holds the elements</returns>
    public virtual Array ToArray(Array arrayIn)
    {
        int size = Count;
        Array arrayOut = size > arrayIn.Length ? LangSupport.NewArray(arrayIn.GetType().GetElementType(), size) : arrayIn;
        int i = 0;
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            arrayOut.SetValue(it.GetValue(), i++);
        }
        if (arrayOut.Length > size)
        {
            arrayOut.SetValue(null, size);
        }
        return arrayOut;
    }

    /// <summary>
    /// Adds the item to this collection (optional operation).
    /// </summary>
    /// <remarks>This implementation always throws a <see cref="NotSupportedException"/>.</remarks>
    /// <returns><c>true</c> if the collection changed</returns>
    public virtual bool Add(object item)
    {
        throw new NotSupportedException("Add is not supported by this collection.");
    }

    /// <summary>
    /// Removes one element equal to the item, through the iterator's <see cref="IToggleable.Toggle"/>.
    /// </summary>
    /// <returns><c>true</c> if an element was removed</returns>
    public virtual bool Remove(object item)
    {
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            object element = it.GetValue();
            if (item == null ? element == null : item.Equals(element))
            {
                it.Toggle();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns <c>true</c> if this collection contains every element of the given collection.
    /// </summary>
    public virtual bool ContainsAll(ICollection<object> collection)
    {
        IToggleable it = CollectionExtensions.AsIterator<object>(collection);
        while (it.IsEnabled())
        {
            if (!Contains(it.GetValue()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds every element of the given collection, one by one through <see cref="Add"/>.
    /// </summary>
    /// <returns><c>true</c> if the collection changed</returns>
    public virtual bool AddAll(ICollection<object> collection)
    {
        bool changed = false;
        IToggleable it = CollectionExtensions.AsIterator<object>(collection);
        while (it.IsEnabled())
        {
            if (Add(it.GetValue()))
            {
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Adds every element of the given enumerable, one by one through <see cref="Add"/>.
    /// </summary>
    /// <returns><c>true</c> if the collection changed</returns>
    public virtual bool AddAll(IEnumerable enumerable)
    {
        bool changed = false;
        foreach (object item in enumerable)
        {
            if (Add(item))
            {
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Removes every element that the given collection contains.
    /// </summary>
    /// <returns><c>true</c> if the collection changed</returns>
    public virtual bool RemoveAll(ICollection<object> collection)
    {
        bool changed = false;
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            if (collection.Contains(it.GetValue()))
            {
                it.Toggle();
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Removes every element that the given collection does not contain.
    /// </summary>
    /// <returns><c>true</c> if the collection changed</returns>
    public virtual bool RetainAll(ICollection<object> collection)
    {
        bool changed = false;
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            if (!collection.Contains(it.GetValue()))
            {
                it.Toggle();
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Removes all elements, one by one through the iterator's <see cref="IToggleable.Toggle"/>.
    /// </summary>
    public virtual void Clear()
    {
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            it.GetValue();
            it.Toggle();
        }
    }

    /// <summary>
    /// The set operations under their other names: <see cref="IObjectSet.TryAdd"/> is
    /// <see cref="Add"/>, <see cref="IObjectSet.AsObjectCollection"/> is <see cref="GetIterator"/>
    /// and <see cref="IObjectSet.IsFixedSize"/> is <see cref="IsEmpty"/>.
    /// </summary>
    public bool TryAdd(object item)
    {
        return Add(item);
    }

    public IToggleable AsObjectCollection()
    {
        return GetIterator();
    }

    public bool IsFixedSize()
    {
        return IsEmpty();
    }

    /// <summary>
    /// Returns the elements in iteration order, enclosed in brackets and separated by ", ".
    /// </summary>
    public override string ToString()
    {
        StringBuilder buf = new StringBuilder("[");
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            object element = it.GetValue();
            // A collection that holds itself is printed as a placeholder to stop endless recursion.
            buf.Append(element == this ? "(this Collection)" : LangSupport.ToStringOrNull(element));
            if (it.IsEnabled())
            {
                buf.Append(", ");
            }
        }
        buf.Append("]");
        return buf.ToString();
    }

    #region ICollection<object> Members

    void ICollection<object>.Add(object item)
    {
        Add(item);
    }

    /// <summary>
    /// Copies the elements, in iteration order, into the array from the given index on.
    /// </summary>
    public virtual void CopyTo(object[] array, int arrayIndex)
    {
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            array[arrayIndex++] = it.GetValue();
        }
    }

    public virtual bool IsReadOnly
    {
        get { return false; }
    }

    #endregion

    #region IEnumerable<object> Members

    /// <summary>
    /// Enumerates the elements through a fresh <see cref="GetIterator"/>.
    /// </summary>
    public IEnumerator<object> GetEnumerator()
    {
        return new CursorEnumerator<object>(GetIterator());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Copies the elements of the collection, in enumeration order, into the array from the given
    /// index on; collections that implement <see cref="ICollection.CopyTo"/> use it.
    /// </summary>
    internal static void CopyToArray(IEnumerable collection, Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        foreach (object item in collection)
        {
            array.SetValue(item, index++);
        }
    }

    /// <summary>
    /// Adapts an iterator to <see cref="IEnumerator{T}"/>, casting each element to T. An iterator
    /// cannot start over, so Reset is not supported.
    /// </summary>
    internal sealed class CursorEnumerator<T> : IEnumerator<T>
    {
        private IToggleable iterator;
        private T current;

        internal CursorEnumerator(IToggleable iterator)
        {
            this.iterator = iterator;
        }

        public T Current
        {
            get { return current; }
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        public bool MoveNext()
        {
            if (iterator != null && iterator.IsEnabled())
            {
                current = (T)iterator.GetValue();
                return true;
            }
            current = default(T);
            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException("An iterator cannot be reset.");
        }

        public void Dispose()
        {
            iterator = null;
            current = default(T);
        }
    }

    #endregion
}
