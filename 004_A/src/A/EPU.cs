using System;

namespace A {

#if JALSATRO_PUBLIC
	public
#else
	internal
#endif
	abstract class EPU : MBU, LH {

		protected int vn;

		/**
		 * Returns the collection element at the specified index. A given index is
		 * validated to be in the valid range.
		 * @exception IndexOutOfRangeException.
		 * if the index is out of range (index &lt; 0 || index >= Count)
		 */
		public abstract object QE(int index);

		public virtual void G(int index, object element) {
			throw new NotSupportedException("not supported by this list");
		}

		public override bool G(object element) {
			G(Count, element);
			return true;
		}

		public virtual bool F(int index, LBU collection) {
			TN iterator = collection.HU();
			int offset = 0;
			while (iterator.S) {
				G(index + offset, iterator.V());
				offset++;
			}
			return true;
		}

		public override void Clear() {
			UO(0, Count);
		}

		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}
			if (obj is LH) {
				LH other = (LH)obj;
				TN mine = HU();
				TN theirs = other.HU();
				while (mine.S) {
					if (!theirs.S) {
						return false;
					}
					object left = mine.V();
					object right = theirs.V();
					bool flag = (left == null) ? right == null : left.Equals(right);
					if (!flag) {
						return false;
					}
				}
				return !theirs.S;
			}
			return false;
		}

		public override int GetHashCode() {
			int hash = 1;
			TN iterator = HU();
			while (iterator.S) {
				object item = iterator.V();
				hash = (31 * hash) + ((item == null) ? 0 : item.GetHashCode());
			}
			return hash;
		}

		public virtual int IndexOf(object o) {
			ZH iterator = BU();
			int index = 0;
			while (iterator.S) {
				object item = iterator.V();
				if ((o == null) ? item == null : o.Equals(item)) {
					return index;
				}
				index++;
			}
			return -1;
		}

		public override TN HU() {
			return new ForwardIterator(this);
		}

		public virtual int UE(object element) {
			ZH iterator = BU();
			int lastIndex = -1;
			int index = 0;
			while (iterator.S) {
				object item = iterator.V();
				if ((element == null) ? item == null : element.Equals(item)) {
					lastIndex = index;
				}
				index++;
			}
			return lastIndex;
		}

		public virtual ZH BU() {
			return (BU(0));
		}

		public virtual ZH BU(int index) {
			return (new BidirectionalIterator(this, index));
		}

		public virtual object OE(int index) {
			throw new NotSupportedException("Method not supported by this list");
		}

		public virtual void UO(int from, int to) {
			ZH iterator = BU(from);
			for (int i = from; i < to; i++) {
				if (!iterator.S) {
					return;
				}
				iterator.V();
				iterator.R();
			}
		}

		public virtual object EE(int index, object element) {
			throw new NotSupportedException("not supported by this list");
		}

		public virtual LH WE(int from, int to) {
			if (from > to) {
				throw new ArgumentException("Given indices are out of order");
			}
			if (from < 0) {
				throw new IndexOutOfRangeException("Index value out of range");
			}
			if (to > Count) {
				throw new IndexOutOfRangeException("Index value out of range");
			}

			return (new SubList(this, this, from, to));
		}

		int System.Collections.IList.Add(object value) {
			G(value);
			return this.Count - 1;
		}

		public void Insert(int index, object value) {
			G(index, value);
		}

		void System.Collections.IList.Remove(object value) {
			Remove(value);
		}

		public void RemoveAt(int index) {
			OE(index);
		}

		public object this[int index] {
			get {
				return QE(index);
			}
			set {
				EE(index, value);
			}
		}

		public override bool IsReadOnly => false;

		public bool IsFixedSize => false;

		#region Helper classes

		private sealed class ForwardIterator : TN {
			private int expectedModCount;
			private bool noCurrent;
			private int cursor;
			private readonly EPU list;

			public ForwardIterator(EPU list) {
				this.list = list;
				expectedModCount = this.list.vn;
				noCurrent = true;
				cursor = 0;
			}

			public bool S {
				get {
					if (expectedModCount != list.vn) {
						throw (new bm());
					}
					return (cursor < list.Count);
				}
			}

			public object V() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				try {
					object result = list.QE(cursor);
					cursor++;
					noCurrent = false;
					return result;
				}
				catch (IndexOutOfRangeException) {
					throw new System.InvalidOperationException("Iterator has no next element");
				}
			}

			public void R() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				if (noCurrent) {
					throw new System.InvalidOperationException("Iterator not moved yet or current " +
															   "item already removed");
				}
				list.OE(cursor = cursor - 1);
				expectedModCount = list.vn;
				noCurrent = true;
			}
		}


		private sealed class BidirectionalIterator : ZH {
			private int expectedModCount;
			internal bool noCurrent;
			internal int lastIndex;
			internal int cursor;
			internal int end;
			private readonly int start;
			private readonly EPU list;

			public BidirectionalIterator(EPU list, int index) {
				this.list = list;
				start = index;
				expectedModCount = this.list.vn;
				noCurrent = true;
				lastIndex = -1;
				cursor = index;
				end = this.list.Count;
			}

			public void F(object element) {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				list.G(cursor, element);
				expectedModCount = list.vn;
				lastIndex = -1;
				cursor++;
				end++;
				noCurrent = true;
			}

			public bool S {
				get {
					if (expectedModCount != list.vn) {
						throw (new bm());
					}
					return (cursor < end);
				}
			}

			public bool M {
				get {
					if (expectedModCount != list.vn) {
						throw (new bm());
					}
					return (cursor > 0);
				}
			}

			public int I() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				return cursor;
			}

			public int H() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				return cursor - 1;
			}

			public object P() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				if (!M) {
					throw new System.InvalidOperationException("Iterator has no next element");
				}
				cursor--;
				object result = list.QE(cursor);
				lastIndex = cursor;
				noCurrent = false;
				return result;
			}

			public void G(object element) {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				if (lastIndex == -1) {
					throw new System.InvalidOperationException();
				}
				list.EE(lastIndex, element);
			}

			public object V() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				if (!S) {
					throw new System.InvalidOperationException("Iterator has no next element");
				}
				object result = list.QE(cursor);
				lastIndex = cursor;
				cursor++;
				noCurrent = false;
				return result;
			}

			public void R() {
				if (expectedModCount != list.vn) {
					throw (new bm());
				}
				if (noCurrent || lastIndex == -1) {
					throw new System.InvalidOperationException("Iterator not moved yet or current " +
															   "item already removed");
				}
				list.OE(lastIndex);
				expectedModCount = list.vn;
				if (lastIndex < cursor) {
					cursor--;
				}
				lastIndex = -1;
				end--;
				noCurrent = true;
			}
		}


		private class SubList : EPU {
			private int size;
			private readonly int offset;
			private int end;
			private int parentModCount;
			private int rootModCount;
			private readonly EPU parent;
			private readonly EPU root;

			internal SubList(EPU root, EPU parent, int from, int to) {
				this.root = root;
				this.parent = parent;
				this.Synchronize();
				this.end = to;
				offset = from;
				size = to - from;
			}

			public override void G(int index, object element) {
				this.CheckModification();
				int parentIndex = index + offset;
				if (parentIndex > end) {
					throw new IndexOutOfRangeException("Index value out of range: " + index);
				}
				vn++;
				size++;
				end++;
				parent.G(parentIndex, element);
				this.Synchronize();
			}

			private void Synchronize() {
				parentModCount = parent.vn;
				rootModCount = ((root != null) ? root.vn : 0);
			}

			private void CheckModification() {
				if (parentModCount != parent.vn) {
					throw (new bm());
				}
				if (root != null) {
					if (root.vn != rootModCount) {
						throw (new bm());
					}
				}
			}

			public override LH WE(int from, int to) {
				CheckModification();
				if (from > to) {
					throw new ArgumentException("Given indices are out of order");
				}
				if (from < 0) {
					throw new IndexOutOfRangeException("Index value out of range");
				}
				if (to > Count) {
					throw new IndexOutOfRangeException("Index value out of range");
				}

				return (new SubList(root, this, from, to));
			}

			public override bool F(int index, LBU collection) {
				CheckModification();
				int parentIndex = index + offset;
				if (parentIndex > end) {
					throw new IndexOutOfRangeException("Index value out of range: " + index);
				}
				size += collection.Count;
				end += collection.Count;
				vn++;
				bool changed = parent.F(parentIndex, collection);
				this.Synchronize();
				return changed;
			}

			public override void UO(int from, int to) {
				CheckModification();
				int parentFrom = from + offset;
				int parentTo = to + offset;
				if (parentFrom > end || (parentFrom == end && from != to)) {
					throw new IndexOutOfRangeException("Index value out of range: " + from);
				}
				parent.UO(parentFrom, parentTo);
				this.Synchronize();
				vn++;
				size -= Math.Min(to, size) - from;
			}

			public override object OE(int index) {
				CheckModification();
				int parentIndex = index + offset;
				if (parentIndex >= end) {
					throw new IndexOutOfRangeException("Index value out of range: " + index);
				}
				size--;
				vn++;
				object result = parent.OE(parentIndex);
				this.Synchronize();

				return result;
			}

			public override object EE(int index, object element) {
				CheckModification();
				int parentIndex = index + offset;
				if (parentIndex >= end) {
					throw new IndexOutOfRangeException("Index value out of range: " + index);
				}
				object result = parent.EE(parentIndex, element);
				this.Synchronize();
				return result;
			}

			public override bool F(LBU collection) {
				return F(this.Count, collection);
			}

			public override TN HU() {
				CheckModification();
				return base.HU();
			}

			public override object QE(int index) {
				CheckModification();
				int parentIndex = index + offset;
				if (parentIndex >= end) {
					throw new IndexOutOfRangeException("Index value out of range: " + index);
				}
				return parent.QE(parentIndex);
			}

			public override void Clear() {
				CheckModification();
				base.Clear();
				Synchronize();
			}

			public override int Count {
				get {
					CheckModification();
					return size;
				}
			}
		}

		#endregion
	}
}
