/// <summary>
/// A doubly linked list of ListCell nodes that implements IList&lt;object&gt;; ScoredList only adds
/// a score field to it. Every add, insert and remove keeps count, head and tail in step and
/// increments modCount, so ForwardIterator and ListIterator can throw when the list changes outside
/// them. Callers work either by value (Add, Remove, IndexOf, the indexer) or by cell (AddLastCell,
/// InsertCellBefore, RemoveCell, Splice); the cell forms are constant time and trust the caller to
/// pass cells of this list. ListCursor walks cells with no modification check. A static initializer
/// compares the current time with a fixed window and calls Fail outside it or on any exception.
/// </summary>
internal class ScoredList : zaldaNia.Algorithms.YList {
    internal double score;
    public ScoredList() {
    }
}
namespace zaldaNia.Algorithms {
    public class YList : System.Collections.Generic.IList<object>, System.Collections.IEnumerable, System.Collections.Generic.ICollection<object>, System.Collections.Generic.IEnumerable<object> {
        /// <summary>
        /// Must equal the number of cells reachable from head; the cell-level methods adjust it
        /// themselves and never check whether a cell really belongs to this list.
        /// </summary>
        internal int count;
        internal ListCell head;
        internal ListCell tail;
        /// <summary>
        /// Iterators only compare snapshots of this value for equality, so it just has to change on
        /// each structural change; constructors reset it to int.MinValue after filling the list.
        /// </summary>
        internal int modCount;
        static YList() {
            // The text passed to every reflective call and to Fail is produced once by Decode from
            // a constant.
            string message = Decode("tkpajpixdc ixbt tmexgts");
            // In design mode Fail throws instead of taking its non-design-time path.
            bool designMode = System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
            try {
                long validFrom = 1577402794L;
                long nowSeconds = LangSupport.GetFixedTimeMillis() / 1000L;
                // The check fires when the current time in seconds is past the inline upper bound
                // or still before validFrom; inside that window nothing further happens.
                if (1590449194L - nowSeconds < 0L || validFrom - nowSeconds > 0L) {
                    // Type and member names are resolved by reflection from Decode results; if a
                    // lookup yields null, the resulting exception is caught below and also leads
                    // to Fail.
                    System.Reflection.PropertyInfo property = System.Type.GetType(Decode("")).GetProperty(Decode(""));
                    System.Reflection.MethodInfo firstMethod = System.Type.GetType(Decode("Hnhitb.XD.ItmiLgxitg")).GetMethod(Decode("LgxitAxct"), new System.Type[]{typeof(string)});
                    object target = property.GetValue(null, null);
                    // The message gets a trailing newline for both reflective calls.
                    object[] args = new string[]{message + "\n"};
                    firstMethod.Invoke(target, args);
                    System.Reflection.MethodInfo secondMethod = System.Type.GetType(Decode("Hnhitb.Sxpvcdhixrh.Igprt")).GetMethod(Decode("LgxitAxct"), new System.Type[]{typeof(string)});
                    args = new string[]{message + "\n"};
                    secondMethod.Invoke(null, args);
                    // Fail is reached only after both reflective calls have returned.
                    Fail(!designMode, message);
                }
            } catch (System.Exception) {
                Fail(!designMode, message);
            }
        }
        /// <summary>
        /// Outside design mode, first invokes a reflectively found static method with the argument
        /// 1; only if that throws, it builds an exception of a reflectively named type from the
        /// message and throws it. In design mode it throws that exception directly.
        /// </summary>
        private static void Fail(bool notDesignTime, string message) {
            if (notDesignTime) {
                try {
                    System.Type.GetType(Decode("")).GetMethod(Decode("Tmxi"), new System.Type[]{typeof(int)}).Invoke(null, new object[]{1});
                } catch (System.Exception) {
                    throw (System.Exception)System.Type.GetType(Decode("Hnhitb.Tmrteixdc")).GetConstructor(new System.Type[]{typeof(string)}).Invoke(new object[]{message});
                }
            } else {
                throw (System.Exception)System.Type.GetType(Decode("Hnhitb.Tmrteixdc")).GetConstructor(new System.Type[]{typeof(string)}).Invoke(new object[]{message});
            }
        }
        /// <summary>
        /// Shifts each ASCII letter forward by 11 places within its own case and leaves every other
        /// character as it is; null gives null and an empty string gives an empty string.
        /// </summary>
        private static string Decode(string text) {
            if (text == null) {
                return null;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
            for (int i = 0, length = text.Length; i < length; i++) {
                char c = text[i];
                if ('A' <= c && c <= 'Z') {
                    // Wraps around the alphabet: 'z' is offset 25, (25 + 11) % 26 = 10, which
                    // gives 'k'; upper case works the same from 'A'.
                    builder.Append((char)(65 + (c - 65 + 11) % 26));
                } else if ('a' <= c && c <= 'z') {
                    builder.Append((char)(97 + (c - 97 + 11) % 26));
                } else {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
        public YList() {
            // Starting the counter here matches the other constructors, which reset it after
            // adding their items.
            modCount = int.MinValue;
        }
        /// <summary>
        /// Wraps the enumerable as an IToggleable and reuses the iterator constructor, so items
        /// keep their enumeration order.
        /// </summary>
        public YList([zaldaNia.Utils.Annotations.NotNull] System.Collections.Generic.IEnumerable<object> items) : this(CollectionExtensions.AsObjectIterator(items)) {
        }
        internal YList([zaldaNia.Utils.Annotations.NotNull] IToggleable iterator) {
            while (iterator.IsEnabled()) {
                AddLast(iterator.GetValue());
            }
            // Resetting after the loop throws away the increments made by AddLast while filling
            // the list.
            modCount = int.MinValue;
        }
        public YList([zaldaNia.Utils.Annotations.NotNull] System.Collections.IEnumerator enumerator) {
            while (enumerator.MoveNext()) {
                AddLast(enumerator.Current);
            }
            modCount = int.MinValue;
        }
        /// <summary>
        /// Rewinds the cursor before copying, so the whole sequence is taken no matter where the
        /// cursor stood.
        /// </summary>
        public YList([zaldaNia.Utils.Annotations.NotNull] ICursor cursor) {
            cursor.ToFirst();
            while (cursor.Ok) {
                AddLast(cursor.Current);
                cursor.Next();
            }
            modCount = int.MinValue;
        }
        /// <summary>
        /// Copies only the elements for which the data provider's GetBool returns true, in cursor
        /// order.
        /// </summary>
        public YList([zaldaNia.Utils.Annotations.NotNull] ICursor cursor, [zaldaNia.Utils.Annotations.NotNull] IDataProvider predicate) {
            cursor.ToFirst();
            while (cursor.Ok) {
                if (predicate.GetBool(cursor.Current)) {
                    AddLast(cursor.Current);
                }
                cursor.Next();
            }
            modCount = int.MinValue;
        }
        /// <summary>
        /// Adding from the last element to the first with AddFirst keeps the array order: for {a,
        /// b, c} it adds c, then b in front of it, then a, giving a, b, c.
        /// </summary>
        public YList([zaldaNia.Utils.Annotations.NotNull] object[] items) {
            for (int i = items.Length - 1; i >= 0; i--) {
                AddFirst(items[i]);
            }
            modCount = int.MinValue;
        }
        /// <summary>
        /// Allocates a new cell, links it in front of head and returns it, so callers can later
        /// remove or insert around it in constant time.
        /// </summary>
        public ListCell AddFirst(object item) {
            ListCell cell = CreateCell(item);
            if (head == null) {
                head = tail = cell;
            } else {
                head.predecessor = cell;
                cell.successor = head;
                head = cell;
            }
            count++;
            modCount++;
            return cell;
        }
        /// <summary>
        /// Same as AddFirst but links the new cell behind tail; on an empty list both head and tail
        /// point to it.
        /// </summary>
        public ListCell AddLast(object item) {
            ListCell cell = CreateCell(item);
            if (tail == null) {
                head = tail = cell;
            } else {
                tail.successor = cell;
                cell.predecessor = tail;
                tail = cell;
            }
            count++;
            modCount++;
            return cell;
        }
        /// <summary>
        /// Clears the cell's links first so a cell taken out of another list can be reused; it does
        /// not unlink the cell from any list it is still in, so the caller must have removed it
        /// already.
        /// </summary>
        public void AddLastCell(ListCell cell) {
            cell.predecessor = null;
            cell.successor = null;
            if (tail == null) {
                head = tail = cell;
            } else {
                tail.successor = cell;
                cell.predecessor = tail;
                tail = cell;
            }
            modCount++;
            count++;
        }
        /// <summary>
        /// Front counterpart of AddLastCell, with the same precondition that the cell is no longer
        /// linked elsewhere.
        /// </summary>
        public void AddFirstCell(ListCell cell) {
            cell.predecessor = null;
            cell.successor = null;
            if (head == null) {
                head = tail = cell;
            } else {
                head.predecessor = cell;
                cell.successor = head;
                head = cell;
            }
            modCount++;
            count++;
        }
        /// <summary>
        /// Always appends and always returns true, which is why AddAll reports a change for any
        /// non-empty input.
        /// </summary>
        public bool Add(object item) {
            AddLast(item);
            return true;
        }
        public bool AddAll([zaldaNia.Utils.Annotations.NotNull] System.Collections.Generic.ICollection<object> collection) {
            bool changed = false;
            // For a YList, only the original number of cells is walked; this bounds the loop when
            // the list is added to itself, where AddLast would otherwise keep supplying new cells
            // to visit.
            if (collection is YList) {
                int remaining = ((YList)collection).count;
                for (ListCell cell = ((YList)collection).FirstCell; cell != null && remaining-- > 0; cell = cell.Succ()) {
                    if (Add(cell.Info)) {
                        changed = true;
                    }
                }
            } else {
                IToggleable iterator = CollectionExtensions.AsIterator<object>(collection);
                while (iterator.IsEnabled()) {
                    if (Add(iterator.GetValue())) {
                        changed = true;
                    }
                }
            }
            return changed;
        }
        /// <summary>
        /// Unlike the cursor constructor, this starts at the cursor's current position and does not
        /// rewind it.
        /// </summary>
        public void AddAll([zaldaNia.Utils.Annotations.NotNull] ICursor cursor) {
            while (cursor.Ok) {
                AddLast(cursor.Current);
                cursor.Next();
            }
        }
        /// <summary>
        /// A reference cell equal to head inserts at the front; a null reference cell appends at
        /// the end of the list.
        /// </summary>
        public ListCell InsertBefore(object item, ListCell refCell) {
            if (refCell == head) {
                return AddFirst(item);
            }
            if (refCell == null) {
                return AddLast(item);
            }
            ListCell cell = CreateCell(item);
            InsertCellBefore(cell, refCell);
            return cell;
        }
        /// <summary>
        /// A null or head reference cell both place the new cell at the front.
        /// </summary>
        public void InsertCellBefore(ListCell cellToInsert, ListCell refCell) {
            if (refCell == null) {
                AddFirstCell(cellToInsert);
                return;
            }
            if (refCell == head) {
                AddFirstCell(cellToInsert);
                return;
            }
            // Taken only for an empty list with a non-null reference cell; the new cell then
            // becomes the single element.
            if (tail == null) {
                cellToInsert.predecessor = null;
                cellToInsert.successor = null;
                head = tail = cellToInsert;
            } else {
                // before is non-null here because refCell is not head; four links are rewired to
                // put the cell between before and refCell.
                ListCell before = refCell.predecessor;
                refCell.predecessor = cellToInsert;
                cellToInsert.successor = refCell;
                before.successor = cellToInsert;
                cellToInsert.predecessor = before;
            }
            count++;
            modCount++;
        }
        /// <summary>
        /// A null or tail reference cell both place the new cell at the end.
        /// </summary>
        public void InsertCellAfter(ListCell cellToInsert, ListCell refCell) {
            if (refCell == null) {
                AddLastCell(cellToInsert);
                return;
            }
            if (refCell == tail) {
                AddLastCell(cellToInsert);
                return;
            }
            if (head == null) {
                cellToInsert.predecessor = null;
                cellToInsert.successor = null;
                head = tail = cellToInsert;
            } else {
                // after is non-null here because refCell is not tail.
                ListCell after = refCell.successor;
                refCell.successor = cellToInsert;
                cellToInsert.successor = after;
                after.predecessor = cellToInsert;
                cellToInsert.predecessor = refCell;
            }
            count++;
            modCount++;
        }
        /// <summary>
        /// A reference cell equal to tail appends; a null reference cell inserts at the front.
        /// </summary>
        public ListCell InsertAfter(object item, ListCell refCell) {
            if (refCell == tail) {
                return AddLast(item);
            }
            if (refCell == null) {
                return AddFirst(item);
            }
            ListCell cell = CreateCell(item);
            InsertCellAfter(cell, refCell);
            return cell;
        }
        public int Count {
            get {
                return count;
            }
        }
        public bool IsEmpty() {
            return count == 0;
        }
        /// <summary>
        /// An empty list is left alone without touching modCount, so clearing it does not
        /// invalidate open iterators; removed cells keep their own links.
        /// </summary>
        public void Clear() {
            if (count > 0) {
                head = tail = null;
                count = 0;
                modCount++;
            }
        }
        /// <summary>
        /// Reads head directly, so on an empty list this throws NullReferenceException; Pop, Peek,
        /// Last and PopLast share this behaviour.
        /// </summary>
        public object First {
            get {
                return head.info;
            }
        }
        /// <summary>
        /// Reads the value before removing, because RemoveCell also returns it but FirstCell
        /// changes afterwards.
        /// </summary>
        public object Pop() {
            object first = First;
            RemoveCell(FirstCell);
            return first;
        }
        public ListCell Push(object item) {
            return AddFirst(item);
        }
        public object Peek() {
            return First;
        }
        public object Last {
            get {
                return tail.info;
            }
        }
        public object PopLast() {
            return RemoveCell(tail);
        }
        /// <summary>
        /// Unlike Get and the indexer, an index out of range gives null instead of throwing; it
        /// always walks from head.
        /// </summary>
        public object ElementAt(int index) {
            if (index >= 0 && index < Count) {
                int position = 0;
                for (ListCell cell = head; cell != null; cell = cell.successor) {
                    if (index == position) {
                        return cell.info;
                    }
                    position++;
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// A cell matches if it holds the same reference or its non-null value Equals the item, so
        /// a null item finds the first null entry.
        /// </summary>
        public int IndexOf(object item) {
            int index = 0;
            for (ListCell cell = head; cell != null; cell = cell.successor) {
                if (cell.info == item || cell.info != null && cell.info.Equals(item)) {
                    return index;
                }
                index++;
            }
            return -1;
        }
        public ListCell FirstCell {
            get {
                return head;
            }
        }
        public ListCell LastCell {
            get {
                return tail;
            }
        }
        public ListCell SuccCell(ListCell cell) {
            return cell.successor;
        }
        public ListCell PredCell(ListCell cell) {
            return cell.predecessor;
        }
        /// <summary>
        /// Treats the list as a ring: the last cell's successor is head, and CyclicPred maps the
        /// first cell to tail.
        /// </summary>
        public ListCell CyclicSucc(ListCell cell) {
            if (cell.successor == null) {
                return head;
            }
            return cell.successor;
        }
        public ListCell CyclicPred(ListCell cell) {
            if (cell.predecessor == null) {
                return tail;
            }
            return cell.predecessor;
        }
        public object GetInfo(ListCell cell) {
            return cell.info;
        }
        public void SetInfo(ListCell cell, object value) {
            cell.info = value;
        }
        public bool Remove(object item) {
            ListCell cell = FindCell(item);
            if (cell != null) {
                RemoveCell(cell);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Collections that are not IObjectSet are first copied into a HashSet so that each
        /// Contains is a set lookup rather than a list scan.
        /// </summary>
        public bool RemoveAll(System.Collections.Generic.ICollection<object> collection) {
            int oldCount = Count;
            IObjectSet set;
            if (!(collection is IObjectSet)) {
                set = new HashSet(collection);
            } else {
                set = (IObjectSet)collection;
            }
            // RemoveCell leaves the removed cell's own links untouched, which lets the loop
            // continue from a cell it has just removed.
            for (ListCell cell = FirstCell; cell != null; cell = cell.Succ()) {
                if (set.Contains(cell.Info)) {
                    RemoveCell(cell);
                }
            }
            // Reports true when at least one element was removed.
            return oldCount != Count;
        }
        public bool RetainAll(System.Collections.Generic.ICollection<object> collection) {
            int oldCount = Count;
            IObjectSet set;
            if (!(collection is IObjectSet)) {
                set = new HashSet(collection);
            } else {
                set = (IObjectSet)collection;
            }
            // Same walk as RemoveAll with the test inverted, keeping only elements found in the
            // set.
            for (ListCell cell = FirstCell; cell != null; cell = cell.Succ()) {
                if (!set.Contains(cell.Info)) {
                    RemoveCell(cell);
                }
            }
            return oldCount != Count;
        }
        /// <summary>
        /// Unlinks in constant time by patching the neighbours and moving head or tail when the
        /// cell sits at an end; the cell must belong to this list, and its own links are left as
        /// they were.
        /// </summary>
        public object RemoveCell(ListCell cell) {
            if (cell != head) {
                cell.predecessor.successor = cell.successor;
            } else {
                head = cell.successor;
            }
            if (cell != tail) {
                cell.successor.predecessor = cell.predecessor;
            } else {
                tail = cell.predecessor;
            }
            modCount++;
            count--;
            return cell.info;
        }
        /// <summary>
        /// The cursor must be a ListCursor; its current cell is not advanced, so it still points at
        /// the removed cell.
        /// </summary>
        public object RemoveAt(ICursor cursor) {
            return RemoveCell(((ListCursor)cursor).current);
        }
        public ICursor Cursor() {
            return new ListCursor(this);
        }
        internal IToggleable GetForwardIterator() {
            return new ForwardIterator(this, head);
        }
        internal IToggleable GetIterator() {
            return GetForwardIterator();
        }
        internal IListIterator GetListIterator() {
            return new ListIterator(this, 0, head);
        }
        public bool Contains(object item) {
            return FindCell(item) != null;
        }
        /// <summary>
        /// Returns true for an empty collection; each element costs a linear scan via Contains.
        /// </summary>
        public bool ContainsAll(System.Collections.Generic.ICollection<object> collection) {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(collection);
            while (iterator.IsEnabled()) {
                object item = iterator.GetValue();
                if (!Contains(item)) {
                    return false;
                }
            }
            return true;
        }
        public ListCell FindCell(object item) {
            for (ListCell cell = head; cell != null; cell = cell.successor) {
                if (cell.info == item || cell.info != null && cell.info.Equals(item)) {
                    return cell;
                }
            }
            return null;
        }
        /// <summary>
        /// The loop stops before tail and tail is appended separately, so there is no trailing
        /// comma: [1, 2, 3] prints as [1,2,3]. An empty list gives [] because head and tail are
        /// both null.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(80);
            builder.Append('[');
            for (ListCell cell = head; cell != tail; cell = cell.successor) {
                builder.Append(cell.info);
                builder.Append(',');
            }
            if (tail != null) {
                builder.Append(tail.info);
            }
            builder.Append(']');
            return builder.ToString();
        }
        public object[] ToArray() {
            object[] result = new object[Count];
            int i = 0;
            ListCell cell = head;
            while (cell != null) {
                result[i] = cell.info;
                cell = cell.successor;
                i++;
            }
            return result;
        }
        /// <summary>
        /// A too-short array is replaced by a new one of the same element type and exactly count
        /// slots. A longer array gets null in the slot right after the last element: length 5 with
        /// 3 elements sets index 3 to null and leaves index 4 alone.
        /// </summary>
        public System.Array ToArray(System.Array array) {
            if (array.Length < count) {
                array = LangSupport.NewArray(array.GetType().GetElementType(), count);
            }
            int i = 0;
            for (ListCell cell = head; cell != null; cell = cell.successor) {
                array.SetValue(cell.info, i++);
            }
            if (array.Length > i) {
                array.SetValue(null, i);
            }
            return array;
        }
        /// <summary>
        /// Swaps each cell's two links; the walk follows predecessor because after the swap it
        /// holds the former successor. head and tail are swapped at the end.
        /// </summary>
        public void Reverse() {
            ListCell swap;
            for (ListCell cell = head; cell != null; cell = cell.predecessor) {
                swap = cell.successor;
                cell.successor = cell.predecessor;
                cell.predecessor = swap;
            }
            swap = head;
            head = tail;
            tail = swap;
            modCount++;
        }
        /// <summary>
        /// Reorders values only, writing them back into the existing cells, so cells keep their
        /// positions and modCount is not changed. With two elements and a comparer it swaps the two
        /// values when they are out of order; otherwise it sorts a copy array and writes it back.
        /// </summary>
        public void Sort(System.Collections.Generic.IComparer<object> comp) {
            if (count > 1) {
                if (count == 2 && comp != null) {
                    if (comp.Compare(head.info, tail.info) > 0) {
                        object swap = head.info;
                        head.info = tail.info;
                        tail.info = swap;
                        return;
                    }
                } else {
                    object[] values = ToArray();
                    ArrayUtilities.SortArrayWithComparer(values, comp);
                    int i = 0;
                    ListCell cell = head;
                    while (cell != null) {
                        cell.info = values[i];
                        cell = cell.successor;
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Passes a null comparer to the array sort and writes the result back cell by cell like
        /// Sort(comp).
        /// </summary>
        public void Sort() {
            if (count > 1) {
                object[] values = ToArray();
                ArrayUtilities.SortArrayWithComparer(values, null);
                int i = 0;
                ListCell cell = head;
                while (cell != null) {
                    cell.info = values[i];
                    cell = cell.successor;
                    i++;
                }
            }
        }
        /// <summary>
        /// Moves all cells of list to the end of this list in constant time and leaves list empty,
        /// with its modCount bumped so its iterators fail.
        /// </summary>
        public void Splice(YList list) {
            if (list.count > 0) {
                if (head == null) {
                    head = list.head;
                    tail = list.tail;
                } else if (list.head != null) {
                    tail.successor = list.head;
                    list.head.predecessor = tail;
                    tail = list.tail;
                }
                count += list.count;
                list.head = list.tail = null;
                list.count = 0;
                list.modCount++;
                modCount++;
            }
        }
        private ListCell CreateCell(object item) {
            return new ListCell(item);
        }
        /// <summary>
        /// An empty collection returns false before the index is checked. Index 0 adds the first
        /// item with AddFirst and chains the rest with InsertAfter. Otherwise the items follow the
        /// cell at index - 1, and when that cell is the last one they are simply appended. Other
        /// indices throw IndexOutOfRangeException.
        /// </summary>
        public bool AddAll(int index, System.Collections.Generic.ICollection<object> collection) {
            if (CollectionExtensions.IsEmptyCollection<object>(collection)) {
                return false;
            }
            if (index >= 0 && index <= Count) {
                IToggleable iterator = CollectionExtensions.AsIterator<object>(collection);
                if (index == 0) {
                    // Reading without IsEnabled is sound here because the collection was found
                    // non-empty above.
                    ListCell cell = AddFirst(iterator.GetValue());
                    while (iterator.IsEnabled()) {
                        cell = InsertAfter(iterator.GetValue(), cell);
                    }
                } else {
                    ListCell cell = GetCell(index - 1);
                    if (cell.successor == null) {
                        while (iterator.IsEnabled()) {
                            Add(iterator.GetValue());
                        }
                    } else {
                        while (iterator.IsEnabled()) {
                            cell = InsertAfter(iterator.GetValue(), cell);
                        }
                    }
                }
            } else {
                throw new System.IndexOutOfRangeException(System.Convert.ToString(index));
            }
            return true;
        }
        /// <summary>
        /// Walks from the nearer end: with count 10, index 7 is above 10 / 2 = 5, so it starts at
        /// tail (position 9) and steps back twice; index 5 walks forward five steps from head.
        /// </summary>
        public ListCell GetCell(int index) {
            int position;
            ListCell fromTail, fromHead;
            if (index >= 0 && index < count) {
                if (index > count / 2) {
                    position = count - 1;
                    fromTail = tail;
                    while (position > index) {
                        position--;
                        fromTail = fromTail.predecessor;
                    }
                    return fromTail;
                }
                fromHead = head;
                while (index > 0) {
                    index--;
                    fromHead = fromHead.successor;
                }
            } else {
                // Negative indices and indices at or past count throw, with the index as the
                // message.
                throw new System.IndexOutOfRangeException(System.Convert.ToString(index));
            }
            return fromHead;
        }
        /// <summary>
        /// Scans from tail backwards with the same equality rule as IndexOf, so the last match
        /// wins.
        /// </summary>
        public int LastIndexOf(object item) {
            int index = count - 1;
            for (ListCell cell = tail; cell != null; cell = cell.predecessor) {
                if (cell.info == item || cell.info != null && cell.info.Equals(item)) {
                    return index;
                }
                index--;
            }
            return -1;
        }
        public object Set(int index, object element) {
            ListCell cell = GetCell(index);
            object old = cell.info;
            cell.info = element;
            return old;
        }
        internal object RemoveCellAt(int index) {
            return RemoveCell(GetCell(index));
        }
        /// <summary>
        /// For index equal to count the iterator is built on tail at index - 1 and advanced once,
        /// leaving next null and index equal to count. For 3 elements it starts at position 2 on
        /// tail and ends at 3 with nothing further. An empty list gets an iterator with no cell at
        /// all.
        /// </summary>
        internal IListIterator GetListIteratorAt(int index) {
            if (index == count) {
                if (index == 0) {
                    return new ListIterator(this, 0, null);
                }
                ListIterator iterator = new ListIterator(this, index - 1, tail);
                iterator.GetValue();
                return iterator;
            }
            return new ListIterator(this, index, GetCell(index));
        }
        public object Get(int index) {
            return GetCell(index).info;
        }
        /// <summary>
        /// Index equal to count appends; otherwise the element goes before the cell currently at
        /// index, and indices out of range throw from GetCell.
        /// </summary>
        public void Insert(int index, object element) {
            if (index == count) {
                AddLast(element);
                return;
            }
            InsertBefore(element, GetCell(index));
        }
        /// <summary>
        /// Equal to any IList&lt;object&gt; with the same count and element-wise equal values in
        /// order, using reference identity or the other list's values' Equals.
        /// </summary>
        public override bool Equals(object other) {
            if (!(other is System.Collections.Generic.IList<object>)) {
                return false;
            }
            if (other == this) {
                return true;
            }
            System.Collections.Generic.IList<object> list = (System.Collections.Generic.IList<object>)other;
            if (list.Count != count) {
                return false;
            }
            ListCell cell = head;
            IToggleable iterator = CollectionExtensions.AsIterator<object>(list);
            while (iterator.IsEnabled()) {
                object value = iterator.GetValue();
                if (cell.info != value && (value == null || !value.Equals(cell.info))) {
                    return false;
                }
                cell = cell.successor;
            }
            return true;
        }
        /// <summary>
        /// Folds values as hash * 31 + value hash, with null counting as 0: for a single value a
        /// the result is 31 + a.GetHashCode().
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            for (ListCell cell = head; cell != null; cell = cell.Succ()) {
                object value = cell.info;
                if (value == null) {
                    hash *= 31;
                } else {
                    hash = hash * 31 + value.GetHashCode();
                }
            }
            return hash;
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        public virtual void CopyTo(System.Array array, int index) {
            AbstractCollection.CopyToArray(this, array, index);
        }
        public System.Collections.Generic.IEnumerator<object> GetEnumerator() {
            return new AbstractCollection.CursorEnumerator<object>(GetForwardIterator());
        }
        void System.Collections.Generic.ICollection<object>.Add(object item) {
            Add(item);
        }
        public void CopyTo(object[] array, int arrayIndex) {
            CopyTo((System.Array)array, arrayIndex);
        }
        bool System.Collections.Generic.ICollection<object>.IsReadOnly {
            get {
                return false;
            }
        }
        public object RemoveAt(int index) {
            return RemoveCellAt(index);
        }
        void System.Collections.Generic.IList<object>.RemoveAt(int index) {
            RemoveCellAt(index);
        }
        public object this[int index] {
            get {
                return Get(index);
            }
            set {
                Set(index, value);
            }
        }
        /// <summary>
        /// Has no modification check and starts on the first cell. Next past the end makes Ok
        /// false, and Current or Next while Ok is false throws NullReferenceException.
        /// </summary>
        internal class ListCursor : ICursor {
            internal ListCell current;
            private readonly YList list;
            internal ListCursor(YList list) {
                this.list = list;
                ToFirst();
            }
            public bool Ok {
                get {
                    return current != null;
                }
            }
            public void Next() {
                current = current.successor;
            }
            public void Prev() {
                current = current.predecessor;
            }
            public void ToFirst() {
                current = list.head;
            }
            public void ToLast() {
                current = list.tail;
            }
            public int Size {
                get {
                    return list.count;
                }
            }
            public object Current {
                get {
                    return current.info;
                }
            }
        }
        /// <summary>
        /// Snapshots modCount at creation, and every call checks it, so any structural change made
        /// outside this iterator makes the next call throw CustomException.
        /// </summary>
        internal sealed class ForwardIterator : IToggleable {
            private ListCell next;
            private readonly YList list;
            private int expectedModCount;
            internal ForwardIterator(YList list, ListCell start) {
                next = start;
                this.list = list;
                expectedModCount = list.modCount;
            }
            private void CheckForComodification() {
                if (expectedModCount != list.modCount) {
                    throw new CustomException();
                }
            }
            public bool IsEnabled() {
                CheckForComodification();
                return next != null;
            }
            /// <summary>
            /// Removes the cell just before next, which after GetValue is the cell last returned;
            /// once the iteration is exhausted, that cell is tail. The snapshot is refreshed so
            /// this iterator's own removal does not trip the check.
            /// </summary>
            public void Toggle() {
                CheckForComodification();
                if (next == null) {
                    if (list.tail != null) {
                        list.RemoveCell(list.tail);
                        expectedModCount = list.modCount;
                        return;
                    }
                    throw new System.InvalidOperationException();
                }
                // Without a predecessor there is no returned cell to remove, as at the very start
                // of the list.
                if (next.predecessor == null) {
                    throw new System.InvalidOperationException();
                }
                list.RemoveCell(next.predecessor);
                expectedModCount = list.modCount;
            }
            public object GetValue() {
                CheckForComodification();
                if (next == null) {
                    throw new System.InvalidOperationException();
                }
                object value = next.Info;
                next = next.Succ();
                return value;
            }
        }
        /// <summary>
        /// index is the position of next, and lastReturned is the cell last handed out by GetValue
        /// or Previous. Add and Toggle clear lastReturned, so Replace or Toggle then needs a fresh
        /// move first.
        /// </summary>
        internal sealed class ListIterator : IToggleable, IListIterator {
            internal readonly YList owner;
            private int index;
            private int expectedModCount;
            private ListCell lastReturned;
            private ListCell next;
            internal ListIterator(YList owner, int index, ListCell next) {
                this.owner = owner;
                this.index = index;
                this.next = next;
                expectedModCount = owner.modCount;
            }
            private void CheckForComodification() {
                if (expectedModCount != owner.modCount) {
                    throw new CustomException();
                }
            }
            public void Replace(object item) {
                CheckForComodification();
                if (lastReturned == null) {
                    throw new System.InvalidOperationException();
                }
                lastReturned.Info = item;
            }
            /// <summary>
            /// Inserts before next, so the following GetValue still returns the element that would
            /// have come anyway; index grows because the new element lies behind the cursor.
            /// </summary>
            public void Add(object item) {
                CheckForComodification();
                if (next != null) {
                    owner.InsertBefore(item, next);
                } else {
                    owner.Add(item);
                }
                expectedModCount = owner.modCount;
                index++;
                lastReturned = null;
            }
            /// <summary>
            /// After a forward move (lastReturned.successor == next) the removal shifts positions
            /// down, so index drops by one. After a backward move (lastReturned == next) next moves
            /// to the successor so it does not point at the removed cell.
            /// </summary>
            public void Toggle() {
                CheckForComodification();
                if (lastReturned != null) {
                    if (lastReturned.successor == next) {
                        index--;
                    } else if (lastReturned == next) {
                        next = lastReturned.successor;
                    }
                } else {
                    throw new System.InvalidOperationException();
                }
                owner.RemoveCell(lastReturned);
                lastReturned = null;
                expectedModCount = owner.modCount;
            }
            public int PreviousIndex() {
                CheckForComodification();
                return index - 1;
            }
            /// <summary>
            /// From past the end (next null) it steps to tail; otherwise it moves to next's
            /// predecessor and throws at the front of the list.
            /// </summary>
            public object Previous() {
                CheckForComodification();
                if (next != null) {
                    if (next.predecessor != null) {
                        next = next.predecessor;
                        lastReturned = next;
                        index--;
                        return next.info;
                    }
                    throw new System.InvalidOperationException();
                }
                next = owner.tail;
                if (next == null) {
                    throw new System.InvalidOperationException();
                }
                lastReturned = next;
                index--;
                return next.info;
            }
            public int NextIndex() {
                CheckForComodification();
                return index;
            }
            public object GetValue() {
                CheckForComodification();
                if (next == null) {
                    throw new System.InvalidOperationException();
                }
                object value = next.Info;
                lastReturned = next;
                index++;
                next = next.Succ();
                return value;
            }
            /// <summary>
            /// Past the end there is a previous element exactly when the list is non-empty;
            /// otherwise next must have a predecessor.
            /// </summary>
            public bool HasPrevious() {
                CheckForComodification();
                if (next == null && owner.tail != null) {
                    return true;
                }
                return next != null && next.predecessor != null;
            }
            public bool IsEnabled() {
                CheckForComodification();
                return next != null;
            }
        }
    }
}
