/*
 * Implements a doubly linked list of Hu entries. Each entry holds its element in P, points to the
 * next entry through M and to the previous one through E. The list keeps bx as head, bz as tail,
 * bw as the element count and ca as a modification counter that structural changes increment. The
 * Xh and XS cursors copy ca when created and throw bj once it no longer matches, except after
 * changes made through the cursor itself. XT walks the entries without that check. Positional
 * lookups walk from the nearer end, and sorting copies elements to an array and writes them back
 * into the existing entries.
 */
#pragma warning disable 109
#pragma warning disable 1634
#pragma warning disable 1635
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
namespace
E {
    public partial class ai : Sr {

        public ai()
            : base() {
            // Each constructor sets ca to int.MinValue last, so the increments made while filling
            // the list are discarded and new cursors start from the same baseline.
            ca = int.MinValue;
        }

        public ai(Sv collection)
            : this(collection.g()) {
        }

        /// <summary>
        /// Appends with X, so the list keeps the iterator's order.
        /// </summary>
        public ai(SI iterator) {
            while (iterator.HasNext) {
                X(iterator.F());
            }
            ca = int.MinValue;
        }

        public ai(IEnumerator iterator) {
            while (iterator.MoveNext()) {
                X(iterator.Current);
            }
            ca = int.MinValue;
        }

        /// <summary>
        /// Calls y first to rewind the cursor to its start, so any earlier position of it is
        /// ignored.
        /// </summary>
        public ai(HI it) {
            it.y();
            while (it.m) {
                X(it.G);
                it.J();
            }
            ca = int.MinValue;
        }

        /// <summary>
        /// Appends only the elements for which pred.V returns true. The cursor is still advanced
        /// past rejected elements.
        /// </summary>
        public ai(HI it, HF pred) {
            it.y();
            while (it.m) {
                if (pred.V(it.G)) {
                    X(it.G);
                }
                it.J();
            }
            ca = int.MinValue;
        }

        /// <summary>
        /// Walks the array from its end and prepends each element with G, so the list ends in array
        /// order: for [a,b,c] it prepends c, then b, then a, giving a,b,c.
        /// </summary>
        public ai(object[] elements) {
            int ii = elements.Length - 1;
            while (ii >= 0) {
                G(elements[ii]);
                ii--;
            }
            ca = int.MinValue;
        }

        public static ai B(ICollection collection) {
            return new ai(collection.GetEnumerator());
        }

        public static ai u<L>(ICollection<L> collection) {
            return new ai(collection.GetEnumerator());
        }

        /// <summary>
        /// Prepends. On an empty list the new entry becomes both head and tail. Otherwise it is
        /// linked before bx through E and M.
        /// </summary>
        public virtual Hu G(object element) {
            Hu entry = newEntry(element);
            if (bx == null) {
                bx = bz = entry;
            } else {
                bx.E = entry;
                entry.M = bx;
                bx = entry;
            }
            bw++;
            ca++;
            return entry;
        }

        /// <summary>
        /// Appends, mirroring G at the tail.
        /// </summary>
        public virtual Hu X(object element) {
            Hu entry = newEntry(element);
            if (bz == null) {
                bx = bz = entry;
            } else {
                bz.M = entry;
                entry.E = bz;
                bz = entry;
            }
            bw++;
            ca++;
            return entry;
        }

        /// <summary>
        /// Relinks an existing entry at the tail. Its old E and M are cleared first so stale
        /// neighbours are not kept. It does not unlink the entry from any list it is still in.
        /// </summary>
        public virtual void e(Hu entry) {
            entry.E = null;
            entry.M = null;
            if (bz == null) {
                bx = bz = entry;
            } else {
                bz.M = entry;
                entry.E = bz;
                bz = entry;
            }
            ca++;
            bw++;
        }

        /// <summary>
        /// Same as e but links the entry at the head.
        /// </summary>
        public virtual void T(Hu entry) {
            entry.E = null;
            entry.M = null;
            if (bx == null) {
                bx = bz = entry;
            } else {
                bx.E = entry;
                entry.M = bx;
                bx = entry;
            }
            ca++;
            bw++;
        }

        public virtual bool Add(object element) {
            X(element);
            return true;
        }

        /// <summary>
        /// For an ai source, the walk stops after the entry that was its last when the loop began.
        /// Adding a list to itself therefore copies only the original entries and does not run into
        /// the ones it is appending. The result is true if any Add call reported true.
        /// </summary>
        public virtual bool P(Sv collection) {
            bool flag = false;
            if (collection is ai) {
                Hu last = ((ai)collection).V;
                for (Hu entry = ((ai)collection).FirstEntry; entry != null; entry = entry == last ? null : entry.R()) {
                    if (Add(entry.i)) {
                        flag = true;
                    }
                }
            } else {
                SI e = collection.g();
                while (e.HasNext) {
                    if (Add(e.F())) {
                        flag = true;
                    }
                }
            }
            return flag;
        }

        public virtual void P(HI it) {
            while (it.m) {
                X(it.G);
                it.J();
            }
        }

        /// <summary>
        /// Inserts element before pos. If pos is the head it becomes the new head, and a null pos
        /// means append at the tail.
        /// </summary>
        public virtual Hu M(object element, Hu pos) {
            if (pos == bx) {
                return G(element);
            }
            if (pos == null) {
                return X(element);
            }
            Hu entry = newEntry(element);
            E(entry, pos);
            return entry;
        }

        /// <summary>
        /// Links an entry before pos. A null pos or the head delegates to T. For pos in the middle,
        /// the entry is spliced between pos.E and pos, so prev is not null there.
        /// </summary>
        public virtual void E(Hu entry, Hu pos) {
            if (pos == null || pos == bx) {
                T(entry);
                return;
            }
            if (bz == null) {
                entry.E = null;
                entry.M = null;
                bx = bz = entry;
            } else {
                Hu prev = pos.E;
                pos.E = entry;
                entry.M = pos;
                prev.M = entry;
                entry.E = prev;
            }
            bw++;
            ca++;
        }

        /// <summary>
        /// Links an entry after pos. A null pos or the tail delegates to e. For other positions,
        /// pos.M is not null and the entry is spliced between pos and it.
        /// </summary>
        public virtual void u(Hu entry, Hu pos) {
            if (pos == null || pos == bz) {
                e(entry);
                return;
            }
            if (bx == null) {
                entry.E = null;
                entry.M = null;
                bx = bz = entry;
            } else {
                Hu next = pos.M;
                pos.M = entry;
                entry.M = next;
                next.E = entry;
                entry.E = pos;
            }
            bw++;
            ca++;
        }

        /// <summary>
        /// Inserts after pos, mirroring M. Here a null pos means prepend, not append.
        /// </summary>
        public virtual Hu C(object element, Hu pos) {
            if (pos == bz) {
                return X(element);
            }
            if (pos == null) {
                return G(element);
            }
            Hu entry = newEntry(element);
            u(entry, pos);
            return entry;
        }

        public virtual int i {
            get {
                return bw;
            }
        }

        public virtual bool IsEmpty {
            get {
                return bw == 0;
            }
        }

        /// <summary>
        /// Only a non-empty list counts as modified, so clearing an empty list leaves open cursors
        /// valid.
        /// </summary>
        public virtual void Clear() {
            if (bw > 0) {
                bx = bz = null;
                bw = 0;
                ca++;
            }
        }

        /// <summary>
        /// Reads the head's element directly. On an empty list bx is null and this throws
        /// NullReferenceException, and R does the same for the tail.
        /// </summary>
        public virtual object First {
            get {
                return bx.P;
            }
        }

        /// <summary>
        /// Removes and returns the head element.
        /// </summary>
        public virtual object u() {
            object element = First;
            HW(FirstEntry);
            return element;
        }

        public virtual Hu Z(object element) {
            return G(element);
        }

        public virtual object h() {
            return First;
        }

        public virtual object R {
            get {
                return bz.P;
            }
        }

        public virtual object B() {
            return HW(bz);
        }

        /// <summary>
        /// Unlike J and Hl, this returns null for an index outside 0 to i-1 instead of throwing. It
        /// scans forward from the head.
        /// </summary>
        public virtual object HB(int index) {
            if (index < 0 || index >= i) {
                return null;
            }
            int i1 = 0;
            Hu entry = bx;
            while (entry != null) {
                if (i1 == index) {
                    return entry.P;
                }
                entry = entry.M;
                i1++;
            }
            return null;
        }

        /// <summary>
        /// Matches by reference first, which also finds a null element. Otherwise it uses HHM.X
        /// only when the stored element is not null. Returns -1 when nothing matches.
        /// </summary>
        public virtual int IndexOf(object element) {
            int i1 = 0;
            Hu entry = bx;
            while (entry != null) {
                if (entry.P == element || (entry.P != null && HHM.X<object, object>(entry.P, element, 679, 726))) {
                    return i1;
                }
                entry = entry.M;
                i1++;
            }
            return -1;
        }

        public virtual Hu FirstEntry {
            get {
                return bx;
            }
        }

        public virtual Hu V {
            get {
                return bz;
            }
        }

        public virtual Hu HH(Hu entry) {
            return entry.M;
        }

        public virtual Hu HS(Hu entry) {
            return entry.E;
        }

        /// <summary>
        /// Cyclic step: past the tail it wraps to the head. Ha wraps from the head to the tail in
        /// the same way.
        /// </summary>
        public virtual Hu Ho(Hu entry) {
            if (entry.M == null) {
                return bx;
            }
            return entry.M;
        }

        public virtual Hu Ha(Hu entry) {
            if (entry.E == null) {
                return bz;
            }
            return entry.E;
        }

        public virtual object HN(Hu entry) {
            return entry.P;
        }

        public virtual void l(Hu entry, object element) {
            entry.P = element;
        }

        /// <summary>
        /// Removes only the first entry that matches, as located by Hu.
        /// </summary>
        public virtual bool Remove(object element) {
            Hu entry = this.Hu(element);
            if (entry != null) {
                HW(entry);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every entry whose element the collection contains, wrapping a plain Sv in oa so
        /// Contains is available. The result is true when the count changed.
        /// </summary>
        public virtual bool g(Sv collection) {
            int size = i;
            oo c = collection is oo ? (oo)collection : new oa(collection);
            for (Hu entry = FirstEntry; entry != null; entry = entry.R()) {
                if (c.Contains(entry.i)) {
                    HW(entry);
                }
            }
            return size != i;
        }

        /// <summary>
        /// Keeps only the entries whose element the collection contains. The result is true when
        /// anything was removed.
        /// </summary>
        public virtual bool o(Sv collection) {
            int size = i;
            oo c = collection is oo ? (oo)collection : new oa(collection);
            for (Hu entry = FirstEntry; entry != null; entry = entry.R()) {
                if (!c.Contains(entry.i)) {
                    HW(entry);
                }
            }
            return size != i;
        }

        /// <summary>
        /// Unlinks the entry by updating either the head or tail pointer or the neighbouring
        /// entries. The entry's own E and M are left set, and its element is returned.
        /// </summary>
        public virtual object HW(Hu entry) {
            if (entry == bx) {
                bx = entry.M;
            } else {
                entry.E.M = entry.M;
            }
            if (entry == bz) {
                bz = entry.E;
            } else {
                entry.M.E = entry.E;
            }
            ca++;
            bw--;
            return entry.P;
        }

        /// <summary>
        /// Expects an ai.XT cursor and removes its current entry. The cursor is not moved by this.
        /// </summary>
        public virtual object RemoveAt(HI posIte) {
            return HW(((ai.XT)posIte).i);
        }

        public virtual HI f() {
            return new ai.XT(this);
        }

        public virtual SI g() {
            return new ai.Xh(this, bx);
        }

        public virtual Ga H() {
            return new ai.XS(this, 0, bx);
        }

        public virtual bool Contains(object element) {
            return !(this.Hu(element) == null);
        }

        public virtual bool F(Sv collection) {
            SI e = collection.g();
            while (e.HasNext) {
                object element = e.F();
                if (!Contains(element)) {
                    return false;
                }
            }
            return true;
        }

        public virtual Hu Hu(object element) {
            Hu e = bx;
            while (e != null) {
                if (e.P == element || (e.P != null && HHM.X<object, object>(e.P, element, 694, 711))) {
                    return e;
                }
                e = e.M;
            }
            return null;
        }

        public override string ToString() {
            StringBuilder strb = new StringBuilder(80);
            CN.R<StringBuilder>(strb, '[', 'ϣ', 910);
            Hu entry1 = bx;
            while (entry1 != bz) {
                HWv.L<StringBuilder, object>(strb, entry1.P, 152, 153);
                CN.R<StringBuilder>(strb, ',', 'Ύ', 995);
                entry1 = entry1.M;
            }
            if (bz != null) {
                HWv.L<StringBuilder, object>(strb, bz.P, 70, 71);
            }
            strb.Append(']');
            return strb.ToString();
        }

        /// <summary>
        /// Copies elements into a new array of length i in list order.
        /// </summary>
        public virtual object[] o() {
            object[] outArray = new object[i];
            int index = 0;
            Hu entry1 = bx;
            while (entry1 != null) {
                outArray[index] = entry1.P;
                entry1 = entry1.M;
                index++;
            }
            return outArray;
        }

        /// <summary>
        /// If HHM.Y reports fewer slots than bw, the array is replaced by one built through SC.R
        /// with bw as the size argument. Elements are then written from slot 0. If slots remain
        /// afterwards, only the one right after the last element is set to null.
        /// </summary>
        public virtual Array M(Array inArray) {
            if (HHM.Y<Array>(inArray, 728, 681) < bw) {
                inArray = SC.R(HSZ.pDw.S<Type>(HCZ.F<object>(inArray, 596, 604), 507, 506), bw);
            }
            int i1 = 0;
            for (Hu entry1 = bx; entry1 != null; entry1 = entry1.M) {
                Wo.F<object, Array>(inArray, entry1.P, i1++, 379, 294);
            }
            if (HHM.Y<Array>(inArray, 841, 824) > i1) {
                inArray.SetValue(null, i1);
            }
            return inArray;
        }

        /// <summary>
        /// Reverses the list in place by swapping each entry's M and E. Because M has just become
        /// the old E, advancing through E continues to the old next entry. The head and tail are
        /// swapped at the end.
        /// </summary>
        public virtual void q() {
            Hu entry2;
            Hu entry1 = bx;
            while (entry1 != null) {
                entry2 = entry1.M;
                entry1.M = entry1.E;
                entry1.E = entry2;
                entry1 = entry1.E;
            }
            entry2 = bx;
            bx = bz;
            bz = entry2;
            ca++;
        }

        /// <summary>
        /// Lists of zero or one element are left alone. With exactly two elements and a comparator,
        /// the two values are swapped when Compare returns a positive result. Otherwise the
        /// elements are copied to an array, passed with the comparator to HM.T, and written back
        /// into the same entries in order. Entries keep their identity and only their P values
        /// move.
        /// </summary>
        public virtual void Hq(IComparer comparator) {
            if (bw > 1) {
                if (bw == 2 && comparator != null) {
                    if (comparator.Compare(bx.P, bz.P) > 0) {
                        object element = bx.P;
                        bx.P = bz.P;
                        bz.P = element;
                    }
                } else {
                    object[] array = o();
                    HM.T(array, comparator);
                    int i1 = 0;
                    for (Hu entry = bx; entry != null; entry = entry.M) {
                        entry.P = array[i1];
                        i1++;
                    }
                }
            }
        }

        /// <summary>
        /// Same array round-trip as Hq, but passes a null comparator to HM.T.
        /// </summary>
        public virtual void N() {
            if (bw > 1) {
                object[] array = o();
                HM.T(array, null);
                int i1 = 0;
                Hu entry = bx;
                while (entry != null) {
                    entry.P = array[i1];
                    entry = entry.M;
                    i1++;
                }
            }
        }

        /// <summary>
        /// Moves all entries of the other list to the end of this one without copying them. The
        /// other list is then emptied and its ca is bumped, so its open cursors stop working.
        /// </summary>
        public virtual void HC(ai secondSTLinkedList) {
            if (secondSTLinkedList.bw > 0) {
                if (bx == null) {
                    bx = secondSTLinkedList.bx;
                    bz = secondSTLinkedList.bz;
                } else if (secondSTLinkedList.bx != null) {
                    bz.M = secondSTLinkedList.bx;
                    secondSTLinkedList.bx.E = bz;
                    bz = secondSTLinkedList.bz;
                }
                bw += secondSTLinkedList.bw;
                secondSTLinkedList.bx = secondSTLinkedList.bz = null;
                secondSTLinkedList.bw = 0;
                secondSTLinkedList.ca++;
                ca++;
            }
        }

        private Hu newEntry(object element) {
            return new Hu(element);
        }

        /// <summary>
        /// Hl throws for an index equal to bw. When the entry at index is the tail, elements are
        /// appended. Otherwise each new element is inserted after the previously inserted one,
        /// starting right after the entry at index, which keeps the collection's order. The result
        /// is true unless the collection is empty.
        /// </summary>
        public virtual bool g(int index, Sv collection) {
            Hu entry1 = Hl(index);
            if (entry1.M == null) {
                SI iterator1 = collection.g();
                while (iterator1.HasNext) {
                    Add(iterator1.F());
                }
            } else {
                SI iterator2 = collection.g();
                while (iterator2.HasNext) {
                    entry1 = C(iterator2.F(), entry1);
                }
            }
            return !collection.IsEmpty;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException outside 0 to bw-1 and walks from the nearer end. For
        /// bw=10: index 5 satisfies 5 &lt;= 5 and walks forward from the head, while index 7 starts
        /// at the tail (position 9) and steps back twice.
        /// </summary>
        public Hu Hl(int index) {
            if (index < 0 || index >= bw) {
                throw new IndexOutOfRangeException(ax.P(index, 312, 'ċ'));
            }
            if (index <= bw / 2) {
                Hu e = bx;
                while (index > 0) {
                    index--;
                    e = e.M;
                }
                return e;
            }
            int i = bw - 1;
            Hu entry1 = bz;
            while (i > index) {
                i--;
                entry1 = entry1.E;
            }
            return entry1;
        }

        /// <summary>
        /// Searches from the tail, so the highest matching index is returned, or -1 if there is
        /// none.
        /// </summary>
        public virtual int N(object element) {
            int i = bw - 1;
            Hu entry1 = bz;
            while (entry1 != null) {
                if (entry1.P == element || (entry1.P != null && HHM.X<object, object>(entry1.P, element, 200, 185))) {
                    return i;
                }
                entry1 = entry1.E;
                i--;
            }
            return -1;
        }

        /// <summary>
        /// Replaces the element at index and returns the old one.
        /// </summary>
        public virtual object H(int index, object element) {
            Hu entry1 = Hl(index);
            object retVal = entry1.P;
            entry1.P = element;
            return retVal;
        }

        public virtual object Remove(int index) {
            return HW(Hl(index));
        }

        /// <summary>
        /// An index equal to bw gives a cursor positioned after the tail. The cursor is created on
        /// the last entry and advanced once; on an empty list it is created past the end at once.
        /// </summary>
        public virtual Ga s(int index) {
            if (index == bw) {
                if (bz == null) {
                    return new ai.XS(this, 0, null);
                }
                Ga li = new ai.XS(this, index - 1, bz);
                li.F();
                return li;
            }
            return new ai.XS(this, index, Hl(index));
        }

        public virtual object J(int index) {
            return Hl(index).P;
        }

        /// <summary>
        /// An index equal to bw appends. Any other index inserts before the entry currently at that
        /// index, so the new element takes that index.
        /// </summary>
        public virtual void o(int index, object element) {
            if (index == bw) {
                X(element);
                return;
            }
            M(element, Hl(index));
        }

        /// <summary>
        /// Sublist views are not supported and always throw.
        /// </summary>
        public virtual Sr F(int from, int to) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Accepts any Sr with the same count and compares elements pairwise in order. Two elements
        /// match if they are the same reference, or if HHM.X holds with the other list's element as
        /// the receiver. A null in the other list matches only a null here.
        /// </summary>
        public override bool Equals(object o) {
            if (!(o is Sr)) {
                return false;
            }
            if (o == this) {
                return true;
            }
            Sr ll = (Sr)o;
            if (ll.i != bw) {
                return false;
            }
            Hu entry1 = bx;
            SI iter = ((Sv)ll).g();
            while (iter.HasNext) {
                object compObj = iter.F();
                if (entry1.P != compObj) {
                    if (compObj == null) {
                        return false;
                    }
                    if (!HHM.X<object, object>(compObj, entry1.P, 701, 716)) {
                        return false;
                    }
                }
                entry1 = entry1.M;
            }
            return true;
        }

        /// <summary>
        /// Combines element hashes with a multiplier of 31, and a null element adds 0. With element
        /// hashes 5 and 7: 1*31+5=36, then 36*31+7=1123.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            for (Hu entry1 = bx; entry1 != null; entry1 = entry1.R()) {
                object element = entry1.P;
                if (element != null) {
                    hash = hash * 31 + HuT.t<object>(element, 259, 'ħ');
                } else {
                    hash *= 31;
                }
            }
            return hash;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public virtual void CopyTo(Array array, int startIndex) {
            Sj.y(this, array, startIndex);
        }

        public object j {
            get {
                return this;
            }
        }

        public bool K {
            get {
                return false;
            }
        }

        public IEnumerator<object> GetEnumerator() {
            return new Sj.Vc<object>(g());
        }

        void System.Collections.Generic.ICollection<object>.Add(object item) {
            Add(item);
        }

        public void CopyTo(object[] array, int arrayIndex) {
            CopyTo((Array)array, arrayIndex);
        }

        bool System.Collections.Generic.ICollection<object>.IsReadOnly {
            get {
                return false;
            }
        }

        /// <summary>
        /// Returns the index of the appended element, which is the new count minus one.
        /// </summary>
        int System.Collections.IList.Add(object item) {
            Add(item);
            return i - 1;
        }

        public void Insert(int pos1, object element) {
            o(pos1, element);
        }

        void System.Collections.IList.Remove(object element) {
            Remove(element);
        }

        void System.Collections.IList.RemoveAt(int index) {
            Remove(index);
        }

        object System.Collections.IList.this[int index] {
            get {
                return J(index);
            }
            set {
                H(index, value);
            }
        }

        bool System.Collections.IList.IsReadOnly {
            get {
                return false;
            }
        }

        public bool IsFixedSize {
            get {
                return false;
            }
        }

        void System.Collections.Generic.IList<object>.Insert(int index, object item) {
            Insert(index, item);
        }

        void System.Collections.Generic.IList<object>.RemoveAt(int index) {
            Remove(index);
        }

        public object this[int index] {
            get {
                return J(index);
            }
            set {
                H(index, value);
            }
        }

        internal sealed partial class Xh : SI {

            /// <summary>
            /// s is the entry to be returned next, cc the list, and J the modification count this
            /// cursor expects.
            /// </summary>
            internal Xh(ai a, Hu c) {
                s = c;
                cc = a;
                J = a.ca;
            }

            private void doValidOps() {
                if (J != cc.ca) {
                    throw new bj();
                }
            }

            public bool HasNext {
                get {
                    doValidOps();
                    return !(s == null);
                }
            }

            /// <summary>
            /// Removes the entry just before the cursor, or the tail when the cursor has run past
            /// the end. J is then resynchronised so this cursor stays usable. It throws when there
            /// is no such entry.
            /// </summary>
            public void e() {
                doValidOps();
                if (s == null) {
                    if (cc.bz == null) {
                        throw new InvalidOperationException();
                    }
                    cc.HW(cc.bz);
                    J = cc.ca;
                    return;
                }
                if (s.E == null) {
                    throw new InvalidOperationException();
                }
                cc.HW(s.E);
                J = cc.ca;
            }

            /// <summary>
            /// Returns the current entry's element and moves the cursor on. It throws once the end
            /// has been passed.
            /// </summary>
            public object F() {
                doValidOps();
                if (s != null) {
                    object retVal = s.i;
                    s = s.R();
                    return retVal;
                }
                throw new InvalidOperationException();
            }
        }

        internal sealed partial class XS : Ga {

            /// <summary>
            /// P is the list, l the index of the next element, G the entry at that index (null past
            /// the end), and cd the expected modification count. X holds the entry last returned.
            /// </summary>
            internal XS(ai a, int b, Hu c) {
                P = a;
                l = b;
                G = c;
                cd = a.ca;
            }

            private void doValidOps() {
                if (cd != P.ca) {
                    throw new bj();
                }
            }

            public void e(object element) {
                doValidOps();
                if (X != null) {
                    X.i = element;
                    return;
                }
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Inserts before G, or appends when the cursor is past the end, and advances l so the
            /// next call to F still returns the same element. X is cleared, so set and remove need
            /// another move before they can be used.
            /// </summary>
            public void R(object element) {
                doValidOps();
                if (G == null) {
                    P.Add(element);
                } else {
                    P.M(element, G);
                }
                cd = P.ca;
                l++;
                X = null;
            }

            /// <summary>
            /// When X was returned by F, X.M is G, so the index of the next element drops by one.
            /// When X was returned by q, X is G itself, so the cursor moves to the entry after it.
            /// The list's count is resynchronised afterwards.
            /// </summary>
            public void e() {
                doValidOps();
                if (X != null) {
                    if (X.M == G) {
                        l--;
                    } else if (X == G) {
                        G = X.M;
                    }
                    P.HW(X);
                    X = null;
                    cd = P.ca;
                    return;
                }
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Index of the previous element: l-1, which is -1 at the start.
            /// </summary>
            public int M() {
                doValidOps();
                return l - 1;
            }

            /// <summary>
            /// When the cursor is past the end, this steps back to the tail. Otherwise it moves G
            /// one entry back, records it in X for set and remove, and decrements l. It throws at
            /// the head.
            /// </summary>
            public object q() {
                doValidOps();
                if (G == null) {
                    G = P.bz;
                    if (G == null) {
                        throw new InvalidOperationException();
                    }
                    l--;
                    return G.P;
                }
                if (G.E == null) {
                    throw new InvalidOperationException();
                }
                G = G.E;
                X = G;
                l--;
                return G.P;
            }

            public int N() {
                doValidOps();
                return l;
            }

            public object F() {
                doValidOps();
                if (G != null) {
                    object retVal = G.i;
                    X = G;
                    l++;
                    G = G.R();
                    return retVal;
                }
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Past the end, there is a previous element exactly when the list has a tail.
            /// </summary>
            public bool HasPrevious {
                get {
                    doValidOps();
                    if (G == null) {
                        return P.bz != null;
                    }
                    return !(G.E == null);
                }
            }

            public bool HasNext {
                get {
                    doValidOps();
                    return !(G == null);
                }
            }
        }

        public partial class XT : HI {
            /// <summary>
            /// Starts on the head. The cursor keeps no modification count, so changes to the list
            /// are not detected.
            /// </summary>
            protected internal XT(ai container) {
                ce = container;
                y();
            }

            public virtual bool m {
                get {
                    return !(i == null);
                }
            }

            /// <summary>
            /// Steps to the next entry. J and R dereference i, so they need the cursor to be on an
            /// entry, which m reports.
            /// </summary>
            public virtual void J() {
                i = i.M;
            }

            public virtual void R() {
                i = i.E;
            }

            public virtual void y() {
                i = ce.bx;
            }

            public virtual void X() {
                i = ce.bz;
            }
            public virtual int M {
                get {
                    return ce.bw;
                }
            }
            public virtual object G {
                get {
                    return i.P;
                }
            }
        }
    }
}
