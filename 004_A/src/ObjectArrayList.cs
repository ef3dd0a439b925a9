/*
 * Keeps elements in an object array whose first size slots are in use, growing it to twice its
 * length plus one when full. Every structural change (add, insert, remove, clear, resize) raises
 * modCount, which ListIterator snapshots so that a change made outside the iterator makes its next
 * call throw. Bulk adds and inserts pre-size the array and copy directly when the source is
 * another ObjectArrayList. SubList and Clone return independent copies rather than views.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that stores its elements in a growable object array.
/// </summary>
internal class ObjectArrayList : AbstractList, ICloneable
{
    [NonSerialized]
    private object[] elements;
    /// <summary>
    /// Number of slots in use; slots from size up to elements.Length are spare capacity.
    /// </summary>
    private int size;

    /// <summary>
    /// Starts with 20 percent headroom, e.g. a 10-element collection gives capacity 10 + 10/5 = 12.
    /// </summary>
    public ObjectArrayList(ICollection<object> collection) : this(collection.Count + collection.Count / 5)
    {
        AddAll(collection);
    }

    public ObjectArrayList(IEnumerable enumerable) : this()
    {
        AddAll(enumerable);
    }

    public ObjectArrayList(int initialSize)
    {
        // Zero is allowed; the first Add then grows the array to 0*2+1 = 1 slot.
        if (initialSize < 0)
        {
            throw new ArgumentException("Initial size must not be smaller than 0.");
        }
        elements = new object[initialSize];
        size = 0;
    }

    public ObjectArrayList() : this(10)
    {
    }

    public override bool Add(object item)
    {
        modCount++;
        // Growing only when every slot is taken means Add runs in amortized constant time.
        if (size >= elements.Length)
        {
            Grow();
        }
        elements[size++] = item;
        return true;
    }

    public override void Insert(int index, object item)
    {
        if (index < 0 || index > size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString() + " (boundary: " + size.ToString() + ")");
        }
        modCount++;
        // Grows when the insert would fill the last free slot, e.g. size 9 in a 10-slot array
        // grows to 21 before shifting.
        if (size + 1 >= elements.Length)
        {
            Grow();
        }
        // Shifts the tail one slot right, starting from the end, so no element is overwritten
        // before it has been moved.
        for (int i = size; i > index; i--)
        {
            elements[i] = elements[i - 1];
        }
        size++;
        elements[index] = item;
    }

    private void Grow()
    {
        // Doubling plus one also lets a zero-length array grow: 0 becomes 1, 10 becomes 21.
        Resize(elements.Length * 2 + 1);
    }

    public override bool AddAll(ICollection<object> collection)
    {
        // Another ObjectArrayList is copied in one block, raising modCount once instead of once
        // per element.
        if (collection is ObjectArrayList other)
        {
            if (other.size > 0)
            {
                modCount++;
                EnsureCapacity(size + other.size);
                Array.Copy(other.elements, 0, elements, size, other.size);
                size += other.size;
                return true;
            }
            return false;
        }
        int count = collection.Count;
        if (count > 0)
        {
            // Pre-sizing avoids repeated growth during the loop; each Add below still raises
            // modCount on its own.
            EnsureCapacity(size + count);
            IToggleable it = CollectionExtensions.AsIterator<object>(collection);
            while (it.IsEnabled())
            {
                Add(it.GetValue());
            }
            return true;
        }
        return false;
    }

    public override bool AddAll(IEnumerable enumerable)
    {
        // An ICollection reports its size, so the array can be pre-sized before the elements are
        // added.
        ICollection collection = enumerable as ICollection;
        if (collection != null)
        {
            int count = collection.Count;
            if (count <= 0)
            {
                return false;
            }
            EnsureCapacity(size + count);
            foreach (object item in collection)
            {
                Add(item);
            }
            return true;
        }
        // A plain enumerable has no known size, so the result is true only if it yielded at least
        // one item.
        bool changed = false;
        foreach (object item in enumerable)
        {
            Add(item);
            changed = true;
        }
        return changed;
    }

    public override bool InsertAll(int index, ICollection<object> collection)
    {
        // Inserting at the end is handed to AddAll before the range check, so index == size is
        // always accepted.
        if (index == size)
        {
            return AddAll(collection);
        }
        if (index < 0 || index > size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString() + " (boundary: " + size.ToString() + ")");
        }
        if (collection is ObjectArrayList other)
        {
            if (other.size > 0)
            {
                modCount++;
                EnsureCapacity(size + other.size);
                if (other == this)
                {
                    // Inserting the list into itself needs a snapshot, because the shift would
                    // overwrite source slots; [a,b] inserted at 1 copies [a,b], moves b to index 3
                    // and fills 1..2, giving [a,a,b,b].
                    object[] copy = ToArray();
                    Array.Copy(elements, index, elements, index + other.size, size - index);
                    Array.Copy(copy, 0, elements, index, copy.Length);
                }
                else
                {
                    Array.Copy(elements, index, elements, index + other.size, size - index);
                    Array.Copy(other.elements, 0, elements, index, other.size);
                }
                size += other.size;
                return true;
            }
            return false;
        }
        if (collection.Count > 0)
        {
            EnsureCapacity(size + collection.Count);
            IToggleable it = CollectionExtensions.AsIterator<object>(collection);
            // The offset places each element after the previous one, so the source order is kept.
            int offset = 0;
            while (it.IsEnabled())
            {
                Insert(index + offset, it.GetValue());
                offset++;
            }
            return true;
        }
        return false;
    }

    // The name the label placers use for GetIterator.
    public IToggleable GetCursor()
    {
        return GetIterator();
    }

    public override bool IsEmpty()
    {
        return size == 0;
    }

    public override int Count
    {
        get
        {
            return size;
        }
    }

    public override object RemoveAt(int index)
    {
        if (index < 0 || index >= size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString());
        }
        modCount++;
        object removed = elements[index];
        // Removing the last element needs no shift, only clearing its slot.
        if (index == size - 1)
        {
            elements[index] = null;
            size--;
            return removed;
        }
        size--;
        // Moves every later element one slot left to close the gap.
        for (int i = index; i < size; i++)
        {
            elements[i] = elements[i + 1];
        }
        return removed;
    }

    public override bool Remove(object item)
    {
        for (int i = 0; i < size; i++)
        {
            object element = elements[i];
            // Only the first equal element is removed; null matches only a null element.
            if (item == null ? element == null : item.Equals(element))
            {
                RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public override object Get(int index)
    {
        if (index < 0 || index >= size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString() + " (boundary: " + size.ToString() + ")");
        }
        return elements[index];
    }

    public override Array ToArray(Array arrayIn)
    {
        Array arrayOut;
        int count = Count;
        // A too-small array is replaced by a new one of the same element type; otherwise the
        // caller's array is filled in place.
        if (count > arrayIn.Length)
        {
            arrayOut = LangSupport.NewArray(arrayIn.GetType().GetElementType(), count);
        }
        else
        {
            arrayOut = arrayIn;
        }
        Array.Copy(elements, 0, arrayOut, 0, count);
        if (arrayOut.Length > count)
        {
            // With spare room a null marks the end, e.g. a 5-slot array and 3 elements sets slot 3
            // to null and leaves slot 4 untouched.
            arrayOut.SetValue(null, count);
        }
        return arrayOut;
    }

    public override void Clear()
    {
        // Clearing an empty list leaves modCount unchanged, so open iterators stay valid.
        if (size > 0)
        {
            modCount++;
            for (int i = 0; i < size; i++)
            {
                elements[i] = null;
            }
            size = 0;
        }
    }

    public override bool Contains(object item)
    {
        if (item == null)
        {
            for (int i = 0; i < size; i++)
            {
                if (elements[i] == null)
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < size; i++)
            {
                object element = elements[i];
                // The reference check skips the Equals call when the same object is stored.
                if (item == element || item.Equals(element))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override object Set(int index, object item)
    {
        if (index < 0 || index >= size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString() + " (boundary: " + size.ToString() + ")");
        }
        // Replacing an element is not a structural change, so modCount stays unchanged and open
        // iterators keep working.
        object previous = elements[index];
        elements[index] = item;
        return previous;
    }

    public override int IndexOf(object item)
    {
        for (int i = 0; i < size; i++)
        {
            object element = elements[i];
            if (item == null ? element == null : item.Equals(element))
            {
                return i;
            }
        }
        return -1;
    }

    // The names some callers use for the forward iterator of GetIterator.
    public IToggleable Iterator()
    {
        return GetIterator();
    }

    public virtual object Clone()
    {
        ObjectArrayList clone = (ObjectArrayList)MemberwiseClone();
        // The clone starts its own modCount, and its array holds exactly size slots, so its first
        // Add grows it.
        clone.modCount = 0;
        clone.elements = new object[size];
        Array.Copy(elements, 0, clone.elements, 0, size);
        return clone;
    }

    public virtual void EnsureCapacity(int capacity)
    {
        // Only grows; a capacity at or below the current length leaves the array as it is.
        if (elements.Length < capacity)
        {
            Resize(capacity);
        }
    }

    private void Resize(int capacity)
    {
        if (capacity != elements.Length)
        {
            // Even a pure capacity change counts as a modification, so an iterator created earlier
            // throws on its next call.
            modCount++;
            object[] resized = new object[capacity];
            Array.Copy(elements, 0, resized, 0, size);
            elements = resized;
        }
    }

    /// <summary>
    /// Returns a copy of the elements from <paramref name="fromIndex"/> (inclusive) to
    /// <paramref name="toIndex"/> (exclusive).
    /// </summary>
    public virtual IList<object> SubList(int fromIndex, int toIndex)
    {
        if (fromIndex < 0 || toIndex > size || fromIndex > toIndex)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + fromIndex.ToString() + ".." + toIndex.ToString() + " (boundary: " + size.ToString() + ")");
        }
        // The result is pre-sized to the range length and shares no storage with this list.
        ObjectArrayList list = new ObjectArrayList(toIndex - fromIndex);
        for (int i = fromIndex; i < toIndex; i++)
        {
            list.Add(elements[i]);
        }
        return list;
    }

    /// <summary>
    /// Returns an iterator that starts before the element at <paramref name="index"/> and can walk
    /// both ways; <c>GetListIterator(Count)</c> starts behind the last element.
    /// </summary>
    public virtual IListIterator GetListIterator(int index)
    {
        if (index < 0 || index > size)
        {
            throw new IndexOutOfRangeException("Index value out of range: " + index.ToString() + " (boundary: " + size.ToString() + ")");
        }
        return new ListIterator(this, index);
    }

    /// <summary>
    /// Walks the list by index in both directions. A change of the list other than through this
    /// iterator makes its next call throw.
    /// </summary>
    private sealed class ListIterator : IListIterator
    {
        private readonly ObjectArrayList list;
        /// <summary>
        /// Index of the element the next GetValue returns; Previous returns the element at cursor -
        /// 1.
        /// </summary>
        private int cursor;
        /// <summary>
        /// Index of the element last returned by GetValue or Previous, or -1 after Add, Toggle or
        /// before any move, which blocks Replace and Toggle.
        /// </summary>
        private int lastReturned = -1;
        private int expectedModCount;

        internal ListIterator(ObjectArrayList list, int index)
        {
            this.list = list;
            cursor = index;
            expectedModCount = list.modCount;
        }

        private void CheckForComodification()
        {
            if (expectedModCount != list.modCount)
            {
                throw new CustomException();
            }
        }

        /// <summary>
        /// Only compares indexes and does not check for outside changes; the next GetValue does.
        /// </summary>
        public bool IsEnabled()
        {
            return cursor < list.size;
        }

        public bool HasPrevious()
        {
            return cursor > 0;
        }

        public object GetValue()
        {
            CheckForComodification();
            if (cursor >= list.size)
            {
                throw new InvalidOperationException("No more elements in the list");
            }
            // Records the returned index, then advances past it.
            lastReturned = cursor++;
            return list.elements[lastReturned];
        }

        public object Previous()
        {
            CheckForComodification();
            if (cursor <= 0)
            {
                throw new InvalidOperationException("No previous element in the list");
            }
            // Steps back first, so after Previous lastReturned equals cursor.
            lastReturned = --cursor;
            return list.elements[lastReturned];
        }

        public int NextIndex()
        {
            return cursor;
        }

        public int PreviousIndex()
        {
            return cursor - 1;
        }

        public void Replace(object item)
        {
            if (lastReturned < 0)
            {
                throw new InvalidOperationException("Iterator not moved yet or current item already removed");
            }
            CheckForComodification();
            // Writes straight into the array, so lastReturned stays valid for a later Toggle or
            // Replace.
            list.elements[lastReturned] = item;
        }

        public void Add(object item)
        {
            CheckForComodification();
            list.Insert(cursor++, item);
            lastReturned = -1;
            // Insert may also resize and raise modCount more than once, so the snapshot is taken
            // again afterwards.
            expectedModCount = list.modCount;
        }

        public void Toggle()
        {
            if (lastReturned < 0)
            {
                throw new InvalidOperationException("Iterator not moved yet or current item already removed");
            }
            CheckForComodification();
            list.RemoveAt(lastReturned);
            // After GetValue the removed slot lies before the cursor and the cursor moves back,
            // e.g. cursor 3 after returning index 2 becomes 2; after Previous they are equal and
            // the cursor stays.
            if (lastReturned < cursor)
            {
                cursor--;
            }
            lastReturned = -1;
            expectedModCount = list.modCount;
        }
    }
}
