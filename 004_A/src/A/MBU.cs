using System;
using System.Collections;
using System.Text;

namespace A {
#if JALSATRO_PUBLIC
	public
#else
	internal
#endif
	abstract class MBU : LBU {

		protected MBU() {}

		public abstract TN HU();

		public abstract int Count { get; }

		public virtual bool G(object element) {
			throw new NotSupportedException("Method not supported by this collection");
		}

		public virtual bool F(LBU collection) {
			bool flag = false;
			TN iterator = collection.HU();
			while (iterator.S) {
				if (G(iterator.V())) {
					flag = true;
				}
			}
			return flag;
		}

		public virtual void Clear() {
			TN iterator = HU();
			while (iterator.S) {
				iterator.V();
				iterator.R();
			}
		}

		public virtual bool Contains(object o) {
			TN iterator = HU();
			while (iterator.S) {
				object value = iterator.V();
				if ((o == null) ? value == null : o.Equals(value)) {
					return true;
				}
			}
			return false;
		}

		public virtual bool PU(LBU collection) {
			TN iterator = collection.HU();
			while (iterator.S) {
				if (!Contains(iterator.V())) {
					return false;
				}
			}
			return true;
		}

		public virtual bool L => Count == 0;

		public virtual bool Remove(object o) {
			TN iterator = HU();
			while (iterator.S) {
				object item = iterator.V();
				if ((o == null) ? item == null : o.Equals(item)) {
					iterator.R();
					return true;
				}
			}
			return false;
		}

		public virtual bool RU(LBU collection) {
			bool flag = false;
			TN iterator = HU();
			while (iterator.S) {
				if (collection.Contains(iterator.V())) {
					flag = true;
					iterator.R();
				}
			}
			return flag;
		}

		public virtual bool GU(LBU collection) {
			bool flag = false;
			TN iterator = HU();
			while (iterator.S) {
				if (!collection.Contains(iterator.V())) {
					flag = true;
					iterator.R();
				}
			}
			return flag;
		}

		public virtual object[] MU() {
			Object[] result = new Object[this.Count];
			CopyTo(result, 0);
			return result;
		}

		public virtual Array MU(Array array) {
			Array result;
			//Create enough space:
			if (Count > array.Length) {
				//Create own array of the required size:
				Type arrayType = array.GetType();
				result = LWO.T(arrayType.GetElementType(), Count);
			}
			else {
				result = array;
			}
			//Copy references
			int position = 0;
			TN iterator = HU();
			while (iterator.S) {
				result.SetValue(iterator.V(), position++);
			}
			//Insert a null-reference after the end of the collection contents:
			if (position < result.Length) {
				result.SetValue(null, position);
			}
			return result;
		}

		public override string ToString() {
			var builder = new StringBuilder(GetType() + " [ ");
			TN iterator = HU();
			while (iterator.S) {
				object item = iterator.V();
				builder.Append((item == this) ? "(this Collection)" :
						LWO.Q(item));
				if (iterator.S) {
					builder.Append(", ");
				}
			}
			builder.Append(" ]");
			return builder.ToString();
		}

		public virtual IEnumerator GetEnumerator() {
			return (new PBU(HU()));
		}

		public virtual void CopyTo(Array array, int index) {
			TN iterator = HU();
			while (iterator.S) {
				array.SetValue(iterator.V(), index++);
			}
		}

		internal static void T(LBU collection, Array array, int index) {
			TN iterator = collection.HU();
			while (iterator.S) {
				array.SetValue(iterator.V(), index++);
			}
		}

		public virtual bool IsReadOnly => false;

		System.Collections.Generic.IEnumerator<object> System.Collections.Generic.IEnumerable<object>.GetEnumerator() {
			return new IBU<object>(HU());
		}

		void System.Collections.Generic.ICollection<object>.Add(object item) {
			G(item);
		}

		void System.Collections.Generic.ICollection<object>.CopyTo(object[] array, int arrayIndex) {
			T((LBU)this, array, arrayIndex);
		}

		public object SyncRoot => this;

		public bool IsSynchronized => false;

		#region Helper classes

#if JALSATRO_PUBLIC
		public
#else
		internal
#endif
		class PBU : IEnumerator {
			private readonly TN iterator;
			private bool hasCurrent;
			private object current;

			public PBU(TN iterator) {
				hasCurrent = false;
				current = null;
				this.iterator = iterator;
			}

			public bool MoveNext() {
				if (iterator.S) {
					current = iterator.V();
					hasCurrent = true;
					return true;
				}
				hasCurrent = false;
				return false;
			}

			public void Reset() {
				throw new NotSupportedException();
			}

			public object Current {
				get {
					if (hasCurrent) {
						return current;
					}
					throw new InvalidOperationException();
				}
			}
		}

#if JALSATRO_PUBLIC
		public
#else
		internal
#endif
		class IBU<T0> : System.Collections.Generic.IEnumerator<T0> {

			private readonly TN iterator;
			private bool hasCurrent;
			private object current;

			public IBU(TN iterator) {
				hasCurrent = false;
				current = null;
				this.iterator = iterator;
			}

			public bool MoveNext() {
				if (iterator.S) {
					current = iterator.V();
					hasCurrent = true;
					return true;
				}
				hasCurrent = false;
				return false;
			}

			public void Reset() {
				throw new NotSupportedException();
			}

			T0 System.Collections.Generic.IEnumerator<T0>.Current {
				get {
					if (hasCurrent) {
						return (T0)current;
					}
					throw new InvalidOperationException();
				}
			}

			public object Current {
				get {
					if (hasCurrent) {
						return current;
					}
					throw new InvalidOperationException();
				}
			}

			public void Dispose() {
				//empty implementation
			}
		}

		#endregion
	}
}
