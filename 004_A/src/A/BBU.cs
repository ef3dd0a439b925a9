using System;

namespace A {
#if JALSATRO_PUBLIC
	public
#else
	internal
#endif
	class BBU : EPU, ICloneable {

		[NonSerialized] private object[] elements;
		private int size;

		public BBU(LBU collection) : this(collection.Count + collection.Count / 5) {
			F(collection);
		}

		public BBU(int initialCapacity) {
			if (initialCapacity < 0) {
				throw new ArgumentException("Initial size must not be smaller than 0.");
			}
			elements = new object[initialCapacity];
			size = 0;
		}

		public BBU() : this(10) {}

		public override bool G(object element) {
			vn++;
			if (size >= elements.Length) {
				ExpandCapacity();
			}
			elements[size++] = element;
			return true;
		}

		public override void G(int index, object element) {
			if (index < 0) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}
			if (index > size) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}

			vn++;

			//Make space
			if (size + 1 >= elements.Length) {
				ExpandCapacity();
			}

			//Copy each entry one up
			for (int i = size; i > index; --i) {
				elements[i] = elements[i - 1];
			}
			size++; //Increase length

			//Put new entry on the vacant place
			elements[index] = element;
		}


		/** Expands the capacity of this list to twice the current capacity plus 1
		 */
		private void ExpandCapacity() {
			SetCapacity((elements.Length * 2) + 1);
		}

		private void SetCapacity(int capacity) {
			if (capacity != elements.Length) {
				vn++;
				var newElements = new object[capacity];
				var oldElements = (object[])elements;
				Array.Copy(oldElements, 0, newElements, 0, size);
				elements = newElements;
			}
		}

		public override bool F(LBU collection) {
			if (collection is BBU) {
				BBU other = (BBU)collection;
				if (other.size <= 0) {
					return false;
				}

				vn++;

				//Make enough space
				U(size + other.size);

				//Copy given array
				Array.Copy((object[])other.elements, 0, (object[])elements, size, other.size);
				size += other.size;
				return true;
			}
			TN iterator = collection.HU();
			int count = collection.Count;
			if (count <= 0) {
				return false;
			}
			U(size + count);
			while (iterator.S) {
				G(iterator.V());
			}
			return true;
		}

		public override bool F(int index, LBU collection) {
			if (index == size) { //Anhaengen
				return F(collection);
			}

			if (index < 0) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}
			if (index > size) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}
			if (!(collection is BBU)) {
				int count = collection.Count;
				if (count <= 0) {
					return false;
				}
				U(size + count);
				TN iterator = collection.HU();
				int offset = 0;
				while (iterator.S) {
					G(index + offset, iterator.V());
					offset++;
				}
				return true;
			}

			BBU other = (BBU)collection;
			if (other.size <= 0) {
				return false;
			}

			vn++;

			//Make enough space
			U(size + other.size);
			if (collection == this) { //Arrays uebereinanderkopieren
				object[] copy = MU();
				//Make space
				Array.Copy((object[])elements, index, (object[])elements, index + other.size, size - index);
				//Copy given array to position index of the new list:
				Array.Copy((object[])copy, 0, (object[])elements, index, copy.Length);
			}
			else {
				//Make space
				Array.Copy((object[])elements, index, (object[])elements, index + other.size, size - index);
				//Copy given array to position index of the new list:
				Array.Copy((object[])other.elements, 0, (object[])elements, index, other.size);
			}
			size += other.size;
			return true;
		}

		public override int Count => size;

		public override bool L => (size == 0);

		public override object OE(int index) {
			if ((index < 0) || (index >= size)) {
				throw new IndexOutOfRangeException("Index value out of range: " + index);
			}
			if (index == size - 1) {
				vn++;
				object last = elements[index];
				elements[index] = null;
				size--;
				return last;
			}
			vn++;
			var data = (object[])elements;

			object removed = data[index];

			size--;

			for (int i = index; i < size; i++) {
				data[i] = data[i + 1];
			}

			return removed;

		}

		public override bool Remove(object o) {
			Object[] data = elements;
			int count = size;
			for (int i = 0; i < count; i++) {
				if ((o == null) ? data[i] == null : o.Equals(data[i])) {
					OE(i);
					return true;
				}
			}
			return false;
		}

		public override object QE(int index) {
			if (index >= size || index < 0) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}
			return elements[index];
		}

		public override Array MU(Array array) {
			int count = Count;
			Array result;

			//Create enough space:
			if (count > array.Length) {
				//Create own array of the required size:
				Type arrayType = array.GetType();
				result = LWO.T(arrayType.GetElementType(), count);
			}
			else {
				result = array;
			}
			Array.Copy(elements, 0, result, 0, count);

			//Inserts a null-reference into space position:
			if (result.Length > count) {
				result.SetValue(null, count);
			}
			return result;
		}

		public override void Clear() {
			if (size > 0) {
				vn++;
				var data = elements;
				int count = size;
				for (int i = 0; i < count; ++i) {
					data[i] = null;
				}
				size = 0;
			}
		}

		public override bool Contains(object o) {
			Object[] data = elements;
			int count = size;
			if (o != null) {
				for (int i = 0; i < count; ++i) {
					if (o == data[i] || o.Equals(data[i]))
						return true;
				}
				return false;
			}
			else {
				for (int i = 0; i < count; i++) {
					if (data[i] == null) {
						return true;
					}
				}
				return false;
			}
		}

		public override object EE(int index, object element) {
			if (index >= size || index < 0) {
				throw new IndexOutOfRangeException("Index value out of range: " +
												   index + " (boundary: " + size + ')');
			}
			object previous = elements[index];
			elements[index] = element;
			return previous;
		}

		public override int IndexOf(object o) {
			Object[] data = elements;
			int count = size;
			if (o != null) {
				for (int i = 0; i < count; ++i) {
					if (o.Equals(data[i]))
						return i;
				}
				return -1;
			}
			else {
				for (int i = 0; i < count; i++) {
					if (data[i] == null) {
						return i;
					}
				}
				return -1;
			}
		}

		public virtual Object Clone() {
			var copy = (BBU)MemberwiseClone();
			copy.vn = 0;
			copy.elements = new object[this.size];
			Array.Copy(elements, 0, copy.elements, 0, this.size);
			return copy;
		}

		public virtual void U(int capacity) {
			if (elements.Length < capacity) {
				SetCapacity(capacity);
			}
		}
	}
}
