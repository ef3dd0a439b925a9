namespace K
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Doubly-linked list of objects that also gives access to the
    /// <see cref="ListCell"/>s which hold its items.
    /// Operations at both ends and on given cells take constant time,
    /// operations which reference items by index walk the list.
    /// </summary>
    public class LinkedList : IObjectList
    {
        /// <summary>
        /// Head cell, or null when the list is empty. Every change keeps first, last and size
        /// consistent with each other.
        /// </summary>
        private ListCell first;
        private ListCell last;
        private int size;
        /// <summary>
        /// Change counter that iterators compare against. Only equality is tested, so wrapping past
        /// Int32.MaxValue does no harm.
        /// </summary>
        private int version;

        public LinkedList() {
            // The counter starts at Int32.MinValue so it can climb through the whole int range
            // before it wraps.
            version = Int32.MinValue;
        }

        public LinkedList(IObjectCollection collection) : this(collection.Iterator()) {
        }

        public LinkedList(IIterator iterator) {
            while (iterator.HasNext) {
                AddLast(iterator.Next());
            }
            // The counter is set back to its start value because the AddLast calls above raised
            // it.
            version = Int32.MinValue;
        }

        public LinkedList(IEnumerator enumerator) {
            while (enumerator.MoveNext()) {
                AddLast(enumerator.Current);
            }
            version = Int32.MinValue;
        }

        public LinkedList(ICursor cursor) {
            // The list takes every item, because the cursor is moved to the first item before
            // reading. Any earlier position of the cursor is ignored.
            cursor.SpotFirst();
            while (cursor.IsValid) {
                AddLast(cursor.Current);
                cursor.ToNext();
            }
            version = Int32.MinValue;
        }

        public LinkedList(ICursor cursor, IFilter filter) {
            cursor.SpotFirst();
            while (cursor.IsValid) {
                if (filter.Accept(cursor.Current)) {
                    AddLast(cursor.Current);
                }
                cursor.ToNext();
            }
            version = Int32.MinValue;
        }

        public LinkedList(object[] array) {
            // Walking the array backwards while prepending keeps the array order. For example, {a,
            // b, c} becomes [a, b, c].
            for (int i = array.Length - 1; i >= 0; i--) {
                AddFirst(array[i]);
            }
            version = Int32.MinValue;
        }

        /// <summary>
        /// Converts the given collection into a <see cref="LinkedList"/>.
        /// There are no guarantees whether the new instance will reflect changes
        /// made to the collection at a later time.
        /// </summary>
        public static LinkedList Wrap(ICollection collection) {
            return new LinkedList(collection.GetEnumerator());
        }

        /// <summary>
        /// Converts the given collection into a <see cref="LinkedList"/>.
        /// </summary>
        public static LinkedList Wrap<V>(ICollection<V> collection) {
            // The cast picks the non-generic enumerator constructor for any element type V.
            return new LinkedList((IEnumerator)collection.GetEnumerator());
        }

        /**
         * Inserts the specified object at the beginning (front) of this list.
         */
        public virtual ListCell AddFirst(object o) {
            ListCell cell = InstantiateCell(o);

            if (first != null) {
                first.Predecessor = cell;
                cell.Successor = first;
                // Only first has to move. The old head keeps its successor, and last stays the
                // same.
                first = cell;
            } else {
                // When the list is empty, the new cell is both head and tail.
                last = first = cell;
            }

            size++;
            version++;

            return cell;
        }

        /**
         * Appends the specified object to the end (back) of this list.
         */
        public virtual ListCell AddLast(object o) {
            ListCell cell = InstantiateCell(o);

            if (last != null) {
                last.Successor = cell;
                cell.Predecessor = last;
                last = cell;
            } else {
                last = first = cell;
            }

            size++;
            version++;

            return cell;
        }

        /// <summary>
        /// Appends the specified cell at the end of this list.
        /// </summary>
        /// <param name="cell">cell to insert</param>
        public virtual void AppendCell(ListCell cell) {
            // Links left over from an earlier list are cleared so the cell cannot drag foreign
            // cells into this list. The cell must already be removed from any other list, because
            // that list is not updated here.
            cell.Predecessor = null;
            cell.Successor = null;

            if (last != null) {
                last.Successor = cell;
                cell.Predecessor = last;
                last = cell;
            } else {
                last = first = cell;
            }

            version++;
            size++;
        }

        /// <summary>
        /// Prepends the specified cell at the front of this list.
        /// </summary>
        /// <param name="cell">cell to insert</param>
        public virtual void PrependCell(ListCell cell) {
            // Links left over from an earlier list are cleared so the cell cannot drag foreign
            // cells into this list. The cell must already be removed from any other list, because
            // that list is not updated here.
            cell.Predecessor = null;
            cell.Successor = null;

            if (first != null) {
                first.Predecessor = cell;
                cell.Successor = first;
                first = cell;
            } else {
                last = first = cell;
            }

            version++;
            size++;
        }

        /**
         * Appends the specified object to the end (back) of this list.
         */
        public virtual bool Add(object o) {
            AddLast(o);
            return true;
        }

        /**
         * Appends all objects in the specified collection to the end (back) of this list.
         */
        public virtual bool AddAll(IObjectCollection items) {
            bool result = false;

            // When the source is a LinkedList, its cells are walked directly and no iterator is
            // created.
            if (items is LinkedList) {
                ListCell item = ((LinkedList)items).FirstCell;
                while (item != null) {
                    if (Add(item.Info)) {
                        result = true;
                    }
                    item = item.GetSuccessor();
                }
            } else {
                IIterator elements = items.Iterator();
                while (elements.HasNext) {
                    if (Add(elements.Next())) {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends all items from the current position of the cursor on to the end of this list.
        /// </summary>
        /// <param name="items">cursor to read from</param>
        public virtual void AddAll(ICursor items) {
            // The cursor is not reset, so only the items from its current position onward are
            // copied.
            while (items.IsValid) {
                AddLast(items.Current);
                items.ToNext();
            }
        }

        /// <summary>
        /// Inserts the specified object directly before the given cell.
        /// If the cell is null, the object is appended to the end of the list.
        /// </summary>
        public virtual ListCell InsertBefore(object o, ListCell succ) {
            // The head check comes before the null check. On an empty list first is null, so a
            // null succ prepends there, which is the same result as appending.
            if (succ == first) {
                return AddFirst(o);
            }
            if (succ == null) {
                return AddLast(o);
            }
            ListCell cell = InstantiateCell(o);
            InsertCellBefore(cell, succ);
            return cell;
        }

        /// <summary>
        /// Inserts the specified cell directly before the reference cell.
        /// If the reference cell is null, the cell is prepended to the list.
        /// </summary>
        public virtual void InsertCellBefore(ListCell cell, ListCell succ) {
            if (succ == null) {
                PrependCell(cell);
                return;
            }
            // Both a null reference and the head go through PrependCell, which keeps first up to
            // date.
            if (succ == first) {
                PrependCell(cell);
                return;
            }
            if (last != null) {
                ListCell pred = succ.Predecessor;
                succ.Predecessor = cell;
                cell.Successor = succ;
                // succ is not the head, so pred is not null and all four links can be set.
                pred.Successor = cell;
                cell.Predecessor = pred;
            } else {
                cell.Predecessor = null;
                cell.Successor = null;
                first = last = cell;
            }
            size++;
            version++;
        }

        /// <summary>
        /// Inserts the specified cell directly after the reference cell.
        /// If the reference cell is null, the cell is appended to the list.
        /// </summary>
        public virtual void InsertCellAfter(ListCell cell, ListCell pred) {
            if (pred == null) {
                AppendCell(cell);
                return;
            }
            // Both a null reference and the tail go through AppendCell, which keeps last up to
            // date.
            if (pred == last) {
                AppendCell(cell);
                return;
            }
            if (first != null) {
                ListCell succ = pred.Successor;
                pred.Successor = cell;
                cell.Successor = succ;
                // pred is not the tail, so succ is not null.
                succ.Predecessor = cell;
                cell.Predecessor = pred;
            } else {
                cell.Predecessor = null;
                cell.Successor = null;
                first = last = cell;
            }
            size++;
            version++;
        }

        /**
         * Inserts the specified object directly after the preceding cell.
         * If the specified preceding cell is null, the
         * object is prepended as first object in the list.
         */
        public virtual ListCell InsertAfter(object o, ListCell pred) {
            // The tail check comes first. On an empty list last is null, so a null pred appends
            // there, which is the same as prepending.
            if (pred == last) {
                return AddLast(o);
            }
            if (pred == null) {
                return AddFirst(o);
            }
            ListCell cell = InstantiateCell(o);
            InsertCellAfter(cell, pred);
            return cell;
        }

        /**
         * @return the current number of objects in this list.
         */
        public virtual int Count {
            get { return size; }
        }

        /**
         * @return true if there are no objects on this list.
         */
        public virtual bool IsEmpty {
            get { return size == 0; }
        }

        /**
         * Removes all of the objects from this collection.
         */
        public virtual void Clear() {
            // Clearing an empty list leaves the version as it is, so open iterators stay usable.
            if (size > 0) {
                // Dropping the end references is enough. The cells themselves keep their links.
                first = last = null;
                size = 0;
                version++;
            }
        }

        /**
         * @return the first object on this list without removing it.
         */
        public virtual object First {
            get {
                return first.Value;
            }
        }

        /**
         * Retrieves and removes the first object (front) off this list.
         */
        public virtual object RemoveFirst() {
            // The value is read before the cell is unlinked. On an empty list, First throws at
            // this point.
            object result = First;
            RemoveCell(FirstCell);
            return result;
        }

        /// <summary>
        /// Inserts the specified object at the front of this list.
        /// </summary>
        public virtual ListCell Push(object item) {
            return AddFirst(item);
        }

        /// <summary>
        /// Retrieves the first object of this list without removing it.
        /// </summary>
        public virtual object GetFirst() {
            return First;
        }

        /**
         * @return the last object on this list without removing it.
         */
        public virtual object Last {
            get {
                return last.Value;
            }
        }

        /**
         * Retrieves and removes the last element (back) off this list.
         */
        public virtual object RemoveLast() {
            return RemoveCell(last);
        }

        /// <summary>
        /// Returns the object at the given index, or null if the index is out of range.
        /// </summary>
        public virtual object ElementAt(int index) {
            // Out-of-range indexes return null instead of throwing, unlike GetElement and the
            // indexer.
            if (index < 0 || index >= Count) {
                return null;
            }
            int i = 0;
            ListCell cell = first;
            while (cell != null) {
                if (index == i) {
                    return cell.Value;
                }
                cell = cell.Successor;
                i++;
            }
            return null;
        }

        public virtual int IndexOf(object o) {
            int i = 0;
            ListCell cell = first;

            while (cell != null) {
                // The reference check covers a null search key: a null value equals a null key.
                // Otherwise the stored value's Equals decides.
                if (cell.Value == o ||
                    (cell.Value != null && cell.Value.Equals(o))) {
                    return i;
                }
                cell = cell.Successor;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// The first cell of this list.
        /// </summary>
        public virtual ListCell FirstCell {
            get { return first; }
        }

        /// <summary>
        /// The last cell of this list.
        /// </summary>
        public virtual ListCell LastCell {
            get { return last; }
        }

        /**
         * @return the cell following the specified one in this list.
         */
        public virtual ListCell Next(ListCell cell) {
            return cell.Successor;
        }

        /**
         * @return the cell preceding the specified one in this list.
         */
        public virtual ListCell Predecessor(ListCell cell) {
            return cell.Predecessor;
        }

        /**
         * @return the cell following the specified one in this list.
         * If the specified cell has no next cell then the
         * first cell is returned.
         */
        public virtual ListCell CyclicNext(ListCell cell) {
            if (cell.Successor == null) {
                return first;
            }
            return cell.Successor;
        }

        /**
         * @return the cell preceding the specified one in this list.
         * If the specified cell has no predecessor then the
         * last cell is returned.
         */
        public virtual ListCell CyclicPredecessor(ListCell cell) {
            if (cell.Predecessor == null) {
                return last;
            }
            return cell.Predecessor;
        }

        /// <summary>
        /// Returns the value stored by the cell.
        /// </summary>
        public virtual object Value(ListCell cell) {
            return cell.Value;
        }

        /// <summary>
        /// Stores the given value in the cell.
        /// </summary>
        public virtual void Set(ListCell cell, object item) {
            cell.Value = item;
        }

        /**
         * Removes the first occurrence of the specified object from this list.
         */
        public virtual bool Remove(object o) {
            ListCell cell = FindCell(o);
            if (cell != null) {
                RemoveCell(cell);
                return true;
            }
            return false;
        }

        /**
         * Removes all those objects in this list
         * that are elements of the specified collection.
         */
        public virtual bool RemoveAll(IObjectCollection collection) {
            int oldSize = Count;
            // An existing set is used as it is. Any other collection is first copied into a hash
            // set so each membership test is fast.
            IObjectSet set = collection is IObjectSet ? (IObjectSet)collection : new ObjectHashSet(collection);
            ListCell cell = FirstCell;
            while (cell != null) {
                if (set.Contains(cell.Info)) {
                    RemoveCell(cell);
                }
                // RemoveCell leaves the removed cell's own links untouched, so the walk can still
                // continue from it to the next cell.
                cell = cell.GetSuccessor();
            }
            return oldSize != Count;
        }

        /**
         * Removes all those objects in this list
         * that are not elements of the specified collection.
         */
        public virtual bool RetainAll(IObjectCollection collection) {
            int oldSize = Count;
            IObjectSet set = collection is IObjectSet ? (IObjectSet)collection : new ObjectHashSet(collection);
            ListCell cell = FirstCell;
            while (cell != null) {
                if (!set.Contains(cell.Info)) {
                    RemoveCell(cell);
                }
                // RemoveCell leaves the removed cell's own links untouched, so the walk can still
                // continue from it to the next cell.
                cell = cell.GetSuccessor();
            }
            return oldSize != Count;
        }

        /// <summary>
        /// Removes the specified cell from the list and <B>retrieves</B> its value.
        /// </summary>
        /// <param name="cell">the cell to remove</param>
        /// <returns>the value of the cell</returns>
        public virtual object RemoveCell(ListCell cell) {
            // The cell must belong to this list. Its neighbours' links are rewritten, and first,
            // last and size are adjusted.
            if (cell == first) {
                first = cell.Successor;
            } else {
                cell.Predecessor.Successor = cell.Successor;
            }

            if (cell == last) {
                last = cell.Predecessor;
            } else {
                cell.Successor.Predecessor = cell.Predecessor;
            }

            version++;
            size--;

            // The removed cell keeps its old Predecessor and Successor. The loops in RemoveAll and
            // RetainAll depend on this.
            return cell.Value;
        }

        /// <summary>
        /// Removes the item at the current position of the cursor.
        /// </summary>
        public virtual object RemoveAt(ICursor c) {
            // The cursor must be a ListCursor over this list. After the call it still points at
            // the removed cell.
            return RemoveCell(((ListCursor)c).m_current);
        }

        /// <summary>
        /// Creates a cursor over the cells of this list.
        /// </summary>
        /// <returns>the new cursor</returns>
        public virtual ICursor Cursor() {
            return new ListCursor(this);
        }

        public virtual IIterator Iterator() {
            return new IteratorImpl(this, first);
        }

        public virtual IListIterator ListIterator() {
            return new ListIteratorImpl(this, 0, first);
        }

        /**
         * Determines whether this collection
         * contains the specified object.
         * @return true if the collection contains o
         */
        public virtual bool Contains(object o) {
            return FindCell(o) != null;
        }

        /**
         * Determines whether this collection
         * contains all the objects in the specified one.
         * @return true if this collection contains all elements of the specified one.
         */
        public virtual bool ContainsAll(IObjectCollection other) {
            IIterator elements = other.Iterator();
            while (elements.HasNext) {
                if (!Contains(elements.Next())) {
                    return false;
                }
            }
            return true;
        }

        /**
         * Looks up the specified object.
         * @param o the lookup key
         * @return the cell containing the object, or null if the object is not found
         */
        public virtual ListCell FindCell(object o) {
            ListCell cell = first;

            while (cell != null) {
                if (cell.Value == o ||
                    (cell.Value != null && cell.Value.Equals(o))) {
                    return cell;
                }
                cell = cell.Successor;
            }
            return null;
        }

        /**
         * Renders this linked list as a human readable string.
         */
        public override string ToString() {
            StringBuilder buf = new StringBuilder(80); // approximate size

            buf.Append('[');

            ListCell cell = first;
            // Every value except the last is followed by a comma. An empty list prints "[]".
            while (cell != last) {
                buf.Append(cell.Value);
                buf.Append(',');
                cell = cell.Successor;
            }
            if (last != null) {
                buf.Append(last.Value);
            }

            buf.Append(']');
            return buf.ToString();
        }

        /**
         * Converts the collection to an array.
         */
        public virtual object[] ToArray() {
            object[] ret = new object[Count];
            int i = 0;
            ListCell cell = first;
            while (cell != null) {
                ret[i] = cell.Value;
                cell = cell.Successor;
                i++;
            }
            return ret;
        }

        /**
         * Copies all of the elements of this collection into the specified array.
         * The supplied array is reused, if it is able to hold all elements.
         * If the supplied array is too small, a new array is instantiated.
         * @param a the array to copy the objects to.
         * @return the array with copies of all elements.
         */
        public virtual Array ToArray(Array a) {
            // A new array with the same element type is made only when the given one is too short.
            if (a.Length < size) {
                // copy to new instance of the correct size
                a = Array.CreateInstance(a.GetType().GetElementType(), size);
            }

            int i = 0;
            ListCell cell = first;
            while (cell != null) {
                a.SetValue(cell.Value, i++);
                cell = cell.Successor;
            }

            // Only the single slot right after the copied items is set to null, as an end marker.
            // For example, 3 items in a 5-slot array set slot 3 to null and leave slot 4 as it
            // was.
            if (a.Length > i) {
                // Null out the element behind the copied ones
                a.SetValue(null, i);
            }

            return a;
        }

        /// <summary>
        /// Reverses the order of elements.
        /// </summary>
        public virtual void Reverse() {
            // Each cell swaps its two links. The next cell to visit is then found through
            // Predecessor, which now holds the old successor. Finally first and last are swapped.
            ListCell successor;
            ListCell cell = first;
            while (cell != null) {
                successor = cell.Successor;
                cell.Successor = cell.Predecessor;
                cell.Predecessor = successor;

                cell = cell.Predecessor;
            }
            successor = first;
            first = last;
            last = successor;
            version++;
        }

        /// <summary>
        /// Sorts the list.
        /// </summary>
        /// <param name="comparer">Compares two elements of the list.
        /// If null, the natural order of the elements is used.</param>
        public virtual void Sort(IComparer comparer)  {
            // Sorting moves values between the existing cells, so cell references stay valid but
            // may hold different items afterwards.
            if (size > 1) {
                // Two items with a comparer are handled by one compare and a swap, without
                // building an array.
                if (size == 2 && comparer != null) {
                    if (comparer.Compare(first.Value, last.Value) > 0) {
                        object temp = first.Value;
                        first.Value = last.Value;
                        last.Value = temp;
                    }
                } else {
                    object[] v = ToArray();
                    Comparers.Sort(v, comparer);
                    int k = 0;
                    ListCell cell = first;
                    while (cell != null) {
                        cell.Value = v[k];
                        cell = cell.Successor;
                        k++;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the list by the natural order of its elements.
        /// </summary>
        public virtual void Sort() {
            if (size > 1) {
                object[] v = ToArray();
                Comparers.Sort(v, null);
                ListCell cell = first;
                int k = 0;
                while (cell != null) {
                    cell.Value = v[k];
                    cell = cell.Successor;
                    k++;
                }
            }
        }

        /// <summary>
        /// Moves all items of the given list to the end of this list.
        /// The given list is empty afterwards.
        /// </summary>
        public virtual void JoinList(LinkedList list) {
            // Joining an empty list changes nothing and keeps both versions.
            if (list.size > 0) {
                if (first != null) {
                    if (list.first != null) {
                        last.Successor = list.first;
                        list.first.Predecessor = last;
                        last = list.last;
                    }
                } else {
                    first = list.first;
                    last = list.last;
                }

                size += list.size;

                // The other list is emptied and both versions are raised, so iterators on either
                // list fail on their next use.
                list.first = list.last = null;
                list.size = 0;
                list.version++;
                version++;
            }
        }

        private ListCell InstantiateCell(object o) {
            return new ListCell(o);
        }

        /**
         * Inserts all elements behind the element at the given index.
         */
        public virtual bool AddAll(int index, IObjectCollection items) {
            // Throws for an index outside 0..Count-1, so this cannot insert into an empty list.
            ListCell predecessor = IndexedCell(index);

            if (predecessor.Successor == null) {
                IIterator elements = items.Iterator();
                while (elements.HasNext) {
                    Add(elements.Next());
                }
            } else {
                IIterator elements = items.Iterator();
                while (elements.HasNext) {
                    // Each new cell becomes the predecessor of the next one, so the items keep the
                    // collection's order.
                    predecessor = InsertAfter(elements.Next(), predecessor);
                }
            }
            // The result depends only on whether the source is empty, not on what was inserted.
            return !items.IsEmpty;
        }

        /**
         * Returns the cell at the indexed position.
         */
        public ListCell IndexedCell(int index) {
            if (index < 0) {
                throw new IndexOutOfRangeException(Convert.ToString(index));
            }

            if (index >= size) {
                throw new IndexOutOfRangeException(Convert.ToString(index));
            }

            ListCell pred;
            int i;
            /* start from the end of the list, if that is closer */
            if (index <= size / 2) {
                i = 0;
                pred = first;
                while (i < index) {
                    pred = pred.Successor;
                    i++;
                }
            } else {
                i = size - 1;
                pred = last;
                while (i > index) {
                    pred = pred.Predecessor;
                    i--;
                }
            }
            return pred;
        }

        public virtual int LastIndexOf(object o) {
            int i = size - 1;
            ListCell cell = last;

            while (cell != null) {
                if (cell.Value == o ||
                    (cell.Value != null && cell.Value.Equals(o))) {
                    return i;
                }
                cell = cell.Predecessor;
                i--;
            }
            return -1;
        }

        public virtual object Set(int index, object o) {
            ListCell cell = IndexedCell(index);
            object obj = cell.Value;
            cell.Value = o;
            return obj;
        }

        public virtual object Remove(int index) {
            return RemoveCell(IndexedCell(index));
        }

        public virtual IListIterator ListIterator(int index) {
            if (index == size) {
                // Index equal to size: the iterator starts at the last cell and one Next moves it
                // past the end. m_next then becomes null and the index becomes size. On an empty
                // list the iterator starts past the end at position 0.
                if (last == null) {
                    return new ListIteratorImpl(this, index, null);
                }
                IListIterator iterator = new ListIteratorImpl(this, index - 1, last);
                iterator.Next();
                return iterator;
            }
            return new ListIteratorImpl(this, index, IndexedCell(index));
        }

        /**
         * Retrieves the element at the specified index.
         */
        public virtual object GetElement(int index) {
            return IndexedCell(index).Value;
        }

        /**
         * Inserts the specified object into the list at a specified index.
         */
        public virtual void Add(int index, object o) {
            // Index equal to size appends. Any other index must be in 0..Count-1 or IndexedCell
            // throws.
            if (index == size) {
                AddLast(o);
                return;
            }
            InsertBefore(o, IndexedCell(index));
        }

        public virtual IObjectList SubList(int start, int end) {
            throw new NotSupportedException();
        }

        /**
         * Compares the specified object with this list for equality.
         * Two lists are considered equal if and only if they hold
         * equal elements in the same order.
         *
         * @param 	o		another object
         */
        public override bool Equals(object o) {
            if (o is IObjectList) {
                if (o == this) {
                    return true;
                }
                IObjectCollection list = (IObjectList)o;
                // Lists of different length are never equal, and elements are compared in order. A
                // null from the other list matches only a null here.
                if (list.Count == size) {
                    ListCell cell1 = first;
                    IIterator cursor2 = list.Iterator();

                    while (cursor2.HasNext) {
                        object value2 = cursor2.Next();
                        if (cell1.Value != value2) {
                            if (value2 == null) {
                                return false;
                            }
                            if (!(value2.Equals(cell1.Value))) {
                                return false;
                            }
                        }
                        cell1 = cell1.Successor;
                    }
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Returns a hash code value for the list.
        /// The hash code is computed from every single element's
        /// hash code, each multiplied by a factor depending on its position.
        /// So two lists of the same length with equal elements in the same
        /// order generate the same hash code.
        /// </summary>
        /// <returns>a 32-bit integer for fast hashtable lookup.</returns>
        public override int GetHashCode() {
            int hashCode = 1;
            ListCell cell = first;
            while (cell != null) {
                // Each step multiplies by 31 and adds the next hash, with null counted as 0. For
                // [a, b] the result is 961 + 31*h(a) + h(b). An empty list hashes to 1.
                hashCode = 31 * hashCode + (cell.Value == null ? 0 : cell.Value.GetHashCode());
                cell = cell.GetSuccessor();
            }
            return hashCode;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Copies the contents of this collection into the given array.
        /// </summary>
        /// <param name="array">the target array</param>
        public virtual void CopyTo(Array array, int start) {
            CollectionHelper.CopyTo(this, array, start);
        }

        public object SyncRoot {
            get { return this; }
        }

        public bool IsSynchronized {
            get { return false; }
        }

        public IEnumerator<object> GetEnumerator() {
            return new CollectionHelper.IteratorEnumerator<object>(Iterator());
        }

        void ICollection<object>.Add(object item) {
            Add(item);
        }

        /// <summary>
        /// Copies the contents of this collection into the given array.
        /// </summary>
        public void CopyTo(object[] array, int start) {
            CopyTo((Array)array, start);
        }

        bool ICollection<object>.IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Inserts the given item at the end of the list.
        /// </summary>
        int IList.Add(object item) {
            Add(item);
            // The new item was appended, so its index is Count - 1.
            return Count - 1;
        }

        public void Insert(int index, object item) {
            Add(index, item);
        }

        /// <summary>
        /// Removes the given item from the collection.
        /// </summary>
        void IList.Remove(object item) {
            Remove(item);
        }

        void IList.RemoveAt(int index) {
            Remove(index);
        }

        object IList.this[int index] {
            get { return GetElement(index); }
            set { Set(index, value); }
        }

        bool IList.IsReadOnly {
            get { return false; }
        }

        public bool IsFixedSize {
            get { return false; }
        }

        void IList<object>.Insert(int index, object item) {
            Insert(index, item);
        }

        void IList<object>.RemoveAt(int index) {
            Remove(index);
        }

        public object this[int index] {
            get {
                return GetElement(index);
            }
            set {
                Set(index, value);
            }
        }

        /// <summary>
        /// Iterator over the items of a <see cref="LinkedList"/>.
        /// </summary>
        internal sealed class IteratorImpl : IIterator {
            private readonly LinkedList m_list;
            private ListCell m_next;
            private int checkVersion;

            internal IteratorImpl(LinkedList list, ListCell start) {
                m_next = start;
                m_list = list;
                // The version is captured when the iterator is created. Any list change that the
                // iterator did not make itself causes ConcurrentModificationException.
                checkVersion = list.version;
            }

            private void CheckVersion() {
                if (checkVersion != m_list.version) {
                    throw new ConcurrentModificationException();
                }
            }

            public bool HasNext {
                get {
                    CheckVersion();
                    return m_next != null;
                }
            }

            public void Remove() {
                CheckVersion();
                if (m_next != null) {
                    // The item returned last by Next is the cell before m_next, or the tail once
                    // the end is reached. Calling this before any Next throws.
                    if (m_next.Predecessor != null) {
                        m_list.RemoveCell(m_next.Predecessor);
                        // Re-syncing the version lets the iterator keep going after its own
                        // removal.
                        checkVersion = m_list.version;
                    } else {
                        throw new InvalidOperationException();
                    }
                } else if (m_list.last != null) {
                    m_list.RemoveCell(m_list.last);
                    checkVersion = m_list.version;
                } else {
                    throw new InvalidOperationException();
                }
            }

            public object Next() {
                CheckVersion();
                if (m_next != null) {
                    object o = m_next.Info;
                    m_next = m_next.GetSuccessor();
                    return o;
                }
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Bidirectional iterator over the items of a <see cref="LinkedList"/>.
        /// </summary>
        internal sealed class ListIteratorImpl : IListIterator {
            private readonly LinkedList m_list;
            private int m_index;
            private ListCell m_next;
            private ListCell m_lastReturned;
            private int checkVersion;

            internal ListIteratorImpl(LinkedList list, int index, ListCell next) {
                m_list = list;
                m_index = index;
                m_next = next;
                checkVersion = list.version;
            }

            private void CheckVersion() {
                if (checkVersion != m_list.version) {
                    throw new ConcurrentModificationException();
                }
            }

            public void Set(object o) {
                CheckVersion();
                // Only valid after Next or Previous and before any Add or Remove, which reset
                // m_lastReturned.
                if (m_lastReturned != null) {
                    m_lastReturned.Info = o;
                    return;
                }
                throw new InvalidOperationException();
            }

            public void Add(object o) {
                CheckVersion();
                if (m_next != null) {
                    m_list.InsertBefore(o, m_next);
                } else {
                    m_list.Add(o);
                }
                // The iterator's own insertion must not invalidate it. The new item lies before
                // the cursor, so the index moves up by one.
                checkVersion = m_list.version;
                m_index++;
                m_lastReturned = null;
            }

            public void Remove() {
                CheckVersion();
                if (m_lastReturned != null) {
                    // After Next the removed cell lies before the cursor, so the index drops by
                    // one. After Previous the removed cell is m_next, and the index is left as it
                    // is.
                    if (m_lastReturned.Successor == m_next) {
                        m_index--;
                    } else {
                        m_next = m_lastReturned.Successor;
                    }
                    m_list.RemoveCell(m_lastReturned);
                    m_lastReturned = null;
                    checkVersion = m_list.version;
                    return;
                }
                throw new InvalidOperationException();
            }

            public int PreviousIndex() {
                CheckVersion();
                return m_index - 1;
            }

            public object Previous() {
                CheckVersion();
                if (m_next != null) {
                    if (m_next.Predecessor == null) {
                        throw new InvalidOperationException();
                    }
                    m_next = m_next.Predecessor;
                    m_lastReturned = m_next;
                    m_index--;
                    return m_next.Value;
                }
                // Past the end, moving back goes to the tail.
                m_next = m_list.last;
                if (m_next == null) {
                    throw new InvalidOperationException();
                }
                m_index--;
                return m_next.Value;
            }

            public int NextIndex() {
                CheckVersion();
                return m_index;
            }

            public object Next() {
                CheckVersion();
                if (m_next != null) {
                    object o = m_next.Info;
                    m_lastReturned = m_next;
                    m_index++;
                    m_next = m_next.GetSuccessor();
                    return o;
                }
                throw new InvalidOperationException();
            }

            public bool HasPrevious {
                get {
                    CheckVersion();
                    if (m_next == null) {
                        return m_list.last != null;
                    }
                    return m_next.Predecessor != null;
                }
            }

            public bool HasNext {
                get {
                    CheckVersion();
                    return m_next != null;
                }
            }
        }

        /// <summary>
        /// Cursor over the items of a <see cref="LinkedList"/>.
        /// </summary>
        public class ListCursor : ICursor {
            internal readonly LinkedList m_list;
            internal ListCell m_current;

            /// <summary>
            /// Creates a new instance positioned at the first item.
            /// </summary>
            protected internal ListCursor(LinkedList list) {
                m_list = list;
                SpotFirst();
            }

            public virtual bool IsValid {
                get {
                    // The cursor follows live links and has no version check. A null current marks
                    // the position past either end.
                    return m_current != null;
                }
            }

            public virtual void ToNext() {
                // Throws when the cursor is not valid.
                m_current = m_current.Successor;
            }

            public virtual void ToPrevious() {
                m_current = m_current.Predecessor;
            }

            public virtual void SpotFirst() {
                m_current = m_list.first;
            }

            public virtual void SpotLast() {
                m_current = m_list.last;
            }

            public virtual int Size {
                get {
                    return m_list.size;
                }
            }

            public virtual object Current {
                get {
                    return m_current.Value;
                }
            }
        }
    }
}
