/*
 * Keeps values in a doubly linked chain of cells, with U as head, ch as tail, cg as element count
 * and ci as a modification counter. Every insert, unlink, splice and reverse goes through a small
 * set of linking methods (h, m, T, u, F, E and o), which keep U, ch and cg consistent and bump ci.
 * Index-based operations find a cell with j, walking from whichever end is nearer. The nested SA
 * and Sm iterators record ci when created and throw bj once it no longer matches, unless the
 * change came through the iterator itself. SB is a plain cursor that does no such check.
 */
using System;
using IndexOutOfRangeException = System.IndexOutOfRangeException;
using InvalidOperationException = System.InvalidOperationException;
using NotSupportedException = System.NotSupportedException;
using StringBuilder = System.Text.StringBuilder;
namespace E
{
	// Hold values in doubly linked list nodes.
	public class AI : jI
	{
		protected internal Ao U;
		protected internal Ao ch;
		protected internal int cg;
		// Modification count, checked by the iterators
		protected internal int ci;
		static AI()
		{
		}
		public AI() : base()
		{
			// Constructors that fill the list reset ci back to this value afterwards, so the adds
			// made while filling are not counted as modifications.
			ci = System.Int32.MinValue;
		}
		public AI(jE collection) : this(collection.M())
		{
		}
		public AI(jM iterator) : this()
		{
			while (iterator.P)
			{
				m(iterator.g());
			}
			ci = System.Int32.MinValue;
		}
		public AI(System.Collections.IEnumerator enumerator) : this()
		{
			while (enumerator.MoveNext())
			{
				m(enumerator.Current);
			}
			ci = System.Int32.MinValue;
		}
		public AI(Av cursor) : this()
		{
			// The cursor is rewound first, so the whole source is copied whatever its current
			// position; w(Av) below does not rewind.
			cursor.x();
			while (cursor.r)
			{
				m(cursor.P);
				cursor.v();
			}
			ci = System.Int32.MinValue;
		}
		public AI(Av cursor, Ax filter) : this()
		{
			cursor.x();
			for (; cursor.r; cursor.v())
			{
				if (filter.Z(cursor.P))
				{
					this.m(cursor.P);
				}
			}
			ci = System.Int32.MinValue;
		}
		public AI(object[] items) : this()
		{
			// Walking the array backwards and prepending each item keeps the array order; for
			// example, {a,b,c} prepends c, then b, then a, giving a,b,c.
			for (int index = items.Length - 1; index >= 0; --index)
			{
				h(items[index]);
			}
			ci = System.Int32.MinValue;
		}
		public static AI q(System.Collections.ICollection collection)
		{
			return new AI(collection.GetEnumerator());
		}
		public static AI s<E>(System.Collections.Generic.ICollection<E> collection)
		{
			return new AI((System.Collections.IEnumerator) collection.GetEnumerator());
		}
		public virtual Ao h(object item)
		{
			Ao cell = CreateCell(item);
			if (U == null)
			{
				U = ch = cell;
			}
			else
			{
				U.F = cell;
				cell.N = U;
				U = cell;
			}
			cg++;
			ci++;
			return cell;
		}
		public virtual Ao m(object item)
		{
			Ao cell = CreateCell(item);
			if (ch == null)
			{
				U = ch = cell;
			}
			else
			{
				ch.N = cell;
				cell.F = ch;
				ch = cell;
			}
			cg++;
			ci++;
			return cell;
		}
		public virtual void T(Ao cell)
		{
			cell.F = null;
			cell.N = null;
			if (ch == null)
			{
				U = ch = cell;
			}
			else
			{
				ch.N = cell;
				cell.F = ch;
				ch = cell;
			}
			ci++;
			cg++;
		}
		public virtual void u(Ao cell)
		{
			cell.F = null;
			cell.N = null;
			if (U == null)
			{
				U = ch = cell;
			}
			else
			{
				U.F = cell;
				cell.N = U;
				U = cell;
			}
			ci++;
			cg++;
		}
		public virtual bool Add(object item)
		{
			m(item);
			return true;
		}
		public virtual bool w(jE collection)
		{
			bool changed = false;
			jM iterator;
			if (collection is AI)
			{
				Ao cell = ((AI) collection).S;
				while (cell != null)
				{
					if (this.Add(cell.W))
					{
						changed = true;
					}
					cell = cell.s();
				}
			}
			else
			{
				iterator = collection.M();
				while (iterator.P)
				{
					if (this.Add(iterator.g()))
					{
						changed = true;
					}
				}
			}
			return changed;
		}
		public virtual void w(Av cursor)
		{
			while (cursor.r)
			{
				m(cursor.P);
				cursor.v();
			}
		}
		public virtual Ao N(object item, Ao refCell)
		{
			if (refCell == U)
			{
				return h(item);
			}
			if (refCell == null)
			{
				return m(item);
			}
			else
			{
				Ao cell = CreateCell(item);
				F(cell, refCell);
				return cell;
			}
		}
		public virtual void F(Ao cell, Ao refCell)
		{
			if (refCell == null)
			{
				u(cell);
				return;
			}
			else
			{
				if (refCell == U)
				{
					u(cell);
					return;
				}
				else 
				{
					if (ch == null)
					{
						cell.F = null;
						cell.N = null;
						U = ch = cell;
					}
					else
					{
						Ao previous = refCell.F;
						refCell.F = cell;
						cell.N = refCell;
						previous.N = cell;
						cell.F = previous;
					}
				}
			}
			cg++;
			ci++;
		}
		public virtual void E(Ao cell, Ao refCell)
		{
			if (refCell == null)
			{
				T(cell);
				return;
			}
			else
			{
				if (refCell == ch)
				{
					T(cell);
					return;
				}
				else 
				{
					if (U == null)
					{
						cell.F = null;
						cell.N = null;
						U = ch = cell;
					}
					else
					{
						Ao next = refCell.N;
						refCell.N = cell;
						cell.N = next;
						next.F = cell;
						cell.F = refCell;
					}
				}
			}
			cg++;
			ci++;
		}
		public virtual Ao S(object item, Ao refCell)
		{
			if (refCell == ch)
			{
				return m(item);
			}
			if (refCell == null)
			{
				return h(item);
			}
			Ao cell = CreateCell(item);
			this.E(cell, refCell);
			return cell;
		}
		public virtual int m
		{
			get
			{
				return cg;
			}
		}
		public virtual bool O
		{
			get
			{
				return cg == 0;
			}
		}
		public virtual void Clear()
		{
			if (cg > 0)
			{
				U = ch = null;
				cg = 0;
				ci++;
			}
		}
		public virtual object N
		{
			get
			{
				// Reads the head value; on an empty list U is null and this throws
				// NullReferenceException. F below reads the tail the same way.
				return U.S;
			}
		}
		public virtual object F()
		{
			// Reads the head value first, then unlinks the head cell through o.
			object first = N;
			o(S);
			return first;
		}
		public virtual Ao d(object item)
		{
			return h(item);
		}
		public virtual object E()
		{
			return N;
		}
		public virtual object F
		{
			get
			{
				return ch.S;
			}
		}
		public virtual object D()
		{
			return o(ch);
		}
		public virtual object I(int index)
		{
			// Returns null for an index out of range instead of throwing; j and the indexer throw
			// instead.
			if (index >= 0 && index < m)
			{
				int position = 0;
				Ao cell = U;
				while (cell != null)
				{
					if (index == position)
					{
						return cell.S;
					}
					cell = cell.N;
					++position;
				}
			}
			return null;
		}
		public virtual int IndexOf(object item)
		{
			int index = 0;
			Ao cell = U;
			while (cell != null)
			{
				// Matches by reference first, and calls the equality check only when the stored
				// value is non-null; a null item therefore matches only a null value.
				if (cell.S == item || (cell.S != null && AFp.SnC.B<object, object>(cell.S, item, 486, 505)))
				{
					return index;
				}
				cell = cell.N;
				++index;
			}
			return -1;
		}
		public virtual Ao S
		{
			get
			{
				return U;
			}
		}
		public virtual Ao A
		{
			get
			{
				return ch;
			}
		}
		public virtual Ao F(Ao cell)
		{
			return cell.N;
		}
		public virtual Ao W(Ao cell)
		{
			return cell.F;
		}
		public virtual Ao G(Ao cell)
		{
			return cell.N == null ? U : cell.N;
		}
		public virtual Ao V(Ao cell)
		{
			return cell.F == null ? ch : cell.F;
		}
		public virtual object P(Ao cell)
		{
			return cell.S;
		}
		public virtual void D(Ao cell, object item)
		{
			cell.S = item;
		}
		public virtual bool Remove(object item)
		{
			Ao cell = B(item);
			if (cell != null)
			{
				o(cell);
				return true;
			}
			return false;
		}
		public virtual bool M(jE collection)
		{
			int oldSize = m;
			hG lookup;
			if (collection is hG)
			{
				lookup = (hG) collection;
			}
			else
			{
				lookup = new hW(collection);
			}
			Ao cell = S;
			while (cell != null)
			{
				if (lookup.Contains(cell.W))
				{
					o(cell);
				}
				cell = cell.s();
			}
			return !(oldSize == m);
		}
		public virtual bool b(jE collection)
		{
			int oldSize = m;
			hG lookup;
			if (collection is hG)
			{
				lookup = (hG) collection;
			}
			else
			{
				lookup = new hW(collection);
			}
			Ao cell = S;
			while (cell != null)
			{
				if (!lookup.Contains(cell.W))
				{
					o(cell);
				}
				cell = cell.s();
			}
			return !(oldSize == m);
		}
		public virtual object o(Ao cell)
		{
			if (cell == U)
			{
				U = cell.N;
			}
			else
			{
				cell.F.N = cell.N;
			}
			if (cell == ch)
			{
				ch = cell.F;
			}
			else
			{
				cell.N.F = cell.F;
			}
			ci++;
			cg--;
			return cell.S;
		}
		public virtual object RemoveAt(Av cursor)
		{
			// The cursor must be an SB; its current cell is unlinked, but the cursor still points
			// at it.
			return o(((AI.SB) cursor).N);
		}
		public virtual Av g()
		{
			return new AI.SB(this);
		}
		public virtual jM M()
		{
			return new AI.SA(this, U);
		}
		public virtual Qt b()
		{
			return new AI.Sm(this, 0, U);
		}
		public virtual bool Contains(object item)
		{
			return B(item) != null;
		}
		public virtual bool J(jE collection)
		{
			jM iterator = collection.M();
			while (iterator.P)
			{
				object item = iterator.g();
				if (!Contains(item))
				{
					return false;
				}
			}
			return true;
		}
		public virtual Ao B(object item)
		{
			Ao cell = U;
			while (cell != null)
			{
				if (cell.S == item || (cell.S != null && AFp.SnC.B<object, object>(cell.S, item, 616, 631)))
				{
					return cell;
				}
				cell = cell.N;
			}
			return null;
		}
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(80);
			Ajv.SBo.N<StringBuilder>(builder, '[', 711, 696);
			// Every cell before the tail is written with a following comma, and the tail is
			// written last without one; an empty list gives "[]".
			for (Ao cell = U; cell != ch; cell = cell.N)
			{
				to.xY.L<object, StringBuilder>(builder, cell.S, 'B', 't');
				Ajv.SBo.N<StringBuilder>(builder, ',', 252, 131);
			}
			if (ch != null)
			{
				to.xY.L<object, StringBuilder>(builder, ch.S, '\u01BD', '\u018B');
			}
			builder.Append(']');
			return builder.ToString();
		}
		public virtual object[] J()
		{
			object[] items = new object[m];
			int index = 0;
			Ao cell = U;
			while (cell != null)
			{
				items[index] = cell.S;
				cell = cell.N;
				index++;
			}
			return items;
		}
		public virtual System.Array R(System.Array array)
		{
			// When the size check reports fewer slots than cg, a new array of cg slots is built
			// through jA.A. After copying, the slot just past the last element is set to null if
			// the array has room for it.
			if (An.Sw.S<System.Array>(array, 797, '\u0325') < cg)
			{
				array = jA.A(Ev.N<System.Type>(Ajv.U<object>(array, 1, '6'), 238, '\u0090'), cg);
			}
			int index = 0;
			Ao cell = U;
			while (cell != null)
			{
				AjA.h<System.Array, object>(array, cell.S, index++, 628, 575);
				cell = cell.N;
			}
			if (An.Sw.S<System.Array>(array, 238, '\u00D6') > index)
			{
				array.SetValue((object) null, index);
			}
			return array;
		}
		public virtual void L()
		{
			// Swaps F and N in each cell, then moves on through the old N, which is now stored in
			// F. Swapping U and ch afterwards completes the reversal; cg is unchanged.
			for (Ao cell = U; cell != null; )
			{
				Ao next = cell.N;
				cell.N = cell.F;
				cell.F = next;
				cell = cell.F;
			}
			Ao head = U;
			U = ch;
			ch = head;
			ci++;
		}
		public virtual void E(System.Collections.IComparer comparer)
		{
			if (cg > 1)
			{
				// Two elements are ordered with a single compare and swap. Otherwise the values
				// are copied out, handed to AB.V with the comparer and written back into the
				// existing cells in array order, so the cells themselves do not move.
				if (cg == 2 && comparer != null)
				{
					if (comparer.Compare(U.S, ch.S) > 0)
					{
						object first = U.S;
						U.S = ch.S;
						ch.S = first;
					}
				}
				else 
				{
					object[] items = J();
					AB.V((System.Array) items, comparer);
					int index = 0;
					Ao cell = U;
					while (cell != null)
					{
						cell.S = items[index++];
						cell = cell.N;
					}
				}
			}
		}
		public virtual void X()
		{
			if (cg > 1)
			{
				object[] items = J();
				AB.V((System.Array) items, null);
				int index = 0;
				Ao cell = U;
				while (cell != null)
				{
					cell.S = items[index++];
					cell = cell.N;
				}
			}
		}
		public virtual void L(AI other)
		{
			if (other.cg > 0)
			{
				if (U == null)
				{
					U = other.U;
					ch = other.ch;
				}
				else
				{
					if (other.U != null)
					{
						ch.N = other.U;
						other.U.F = ch;
						ch = other.ch;
					}
				}
				cg += other.cg;
				other.U = other.ch = null;
				other.cg = 0;
				other.ci++;
				ci++;
			}
		}
		private Ao CreateCell(object item)
		{
			return new Ao(item);
		}
		public virtual bool M(int index, jE collection)
		{
			// Inserting before the cell found at index keeps the collection's order. An index
			// equal to cg appends instead. The result comes from collection.O, not from counting
			// what was added.
			if (index != cg)
			{
				Ao cell = j(index);
				jM iterator = collection.M();
				while (iterator.P)
				{
					N(iterator.g(), cell);
				}
			}
			else
			{
				jM iterator = collection.M();
				while (iterator.P)
				{
					this.Add(iterator.g());
				}
			}
			return !collection.O;
		}
		public Ao j(int index)
		{
			Ao cell;
			int position;
			// Walks from the nearer end. With cg 10, index 7 is greater than 5, so the walk starts
			// at the tail (position 9) and takes two steps back. Index 5 walks forward five steps
			// from the head. Negative or too-large indexes fall through to the throw.
			if (index >= 0)
			{
				if (index < cg)
				{
					if (index > cg / 2)
					{
						position = cg - 1;
						cell = ch;
						while (position > index)
						{
							position--;
							cell = cell.F;
						}
					}
					else
					{
						position = index;
						for (cell = U; position > 0; --position)
						{
							cell = cell.N;
						}
					}
					return cell;
				}
			}
			throw new IndexOutOfRangeException(Bz.Q(index, 67, 12));
		}
		public virtual int g(object item)
		{
			// Scans from the tail backwards, so this gives the last matching index.
			int index = cg - 1;
			Ao cell = ch;
			while (cell != null)
			{
				if (cell.S == item || (cell.S != null && AFp.SnC.B<object, object>(cell.S, item, 306, 301)))
				{
					return index;
				}
				cell = cell.F;
				--index;
			}
			return -1;
		}
		public virtual object J(int index, object item)
		{
			Ao cell = j(index);
			object old = cell.S;
			cell.S = item;
			return old;
		}
		public virtual object Remove(int index)
		{
			return o(j(index));
		}
		public virtual Qt f(int index)
		{
			// An index equal to cg places the iterator after the tail. It is built at the tail
			// with index cg-1 and stepped once with g, which also leaves the tail as its last
			// returned cell.
			if (index != cg)
			{
				return new AI.Sm(this, index, j(index));
			}
			if (cg == 0)
			{
				return new AI.Sm(this, 0, null);
			}
			Qt iterator = new AI.Sm(this, index - 1, ch);
			iterator.g();
			return iterator;
		}
		public virtual object S(int index)
		{
			return j(index).S;
		}
		public virtual void R(int index, object item)
		{
			if (index == cg)
			{
				m(item);
			}
			else
			{
				N(item, j(index));
			}
		}
		public virtual jI g(int fromIndex, int toIndex)
		{
			throw new NotSupportedException();
		}
		public override bool Equals(object obj)
		{
			if (!(obj is jI))
			{
				return false;
			}
			if (obj == this)
			{
				return true;
			}
			jI other = (jI) obj;
			// Sizes are compared first, so the walk below cannot run past either list. A null item
			// equals only a null value.
			if (other.m != cg)
			{
				return false;
			}
			Ao cell = U;
			jM iterator = ((jE) other).M();
			while (iterator.P)
			{
				object item = iterator.g();
				if (cell.S != item && (item == null || !AFp.SnC.B<object, object>(item, cell.S, 24, 7)))
				{
					return false;
				}
				cell = cell.N;
			}
			return true;
		}
		public override int GetHashCode()
		{
			// Each cell mixes in as hash*31 plus the value's hash, with 0 for null. For example,
			// values hashing to 2 then null give 1*31+2=33, then 33*31=1023.
			int hash = 1;
			for (Ao cell = U; cell != null; cell = cell.s())
			{
				object item = cell.S;
				if (item != null)
				{
					hash = hash * 31 + Fh.wk.W<object>(item, 791, '\u032F');
				}
				else
				{
					hash *= 31;
				}
			}
			return hash;
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		public virtual void CopyTo(System.Array array, int index)
		{
			jG.Q(this, array, index);
		}
		public object Q
		{
			get
			{
				return this;
			}
		}
		public bool c
		{
			get
			{
				return false;
			}
		}
		public System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new jG.FS<object>(M());
		}
		void System.Collections.Generic.ICollection<object>.Add(object item)
		{
			this.Add(item);
		}
		public void CopyTo(object[] array, int index)
		{
			CopyTo((System.Array) array, index);
		}
		bool System.Collections.Generic.ICollection<object>.IsReadOnly
		{
			get { return false; }
		}
		int System.Collections.IList.Add(object item)
		{
			this.Add(item);
			// Returns the appended item's index, which is the new count minus one.
			return m - 1;
		}
		public void Insert(int index, object item)
		{
			R(index, item);
		}
		void System.Collections.IList.Remove(object item)
		{
			Remove(item);
		}
		void System.Collections.IList.RemoveAt(int index)
		{
			Remove(index);
		}
		object System.Collections.IList.this[int index]
		{
			get{ return this[index]; }
			set{ this[index] = value; }
		}
		bool System.Collections.IList.IsReadOnly
		{
			get { return false; }
		}
		public bool f
		{
			get
			{
				return false;
			}
		}
		void System.Collections.Generic.IList<object>.Insert(int index, object item)
		{
			Insert(index, item);
		}
		void System.Collections.Generic.IList<object>.RemoveAt(int index)
		{
			Remove(index);
		}
		[System.Runtime.CompilerServices.IndexerName("j")]
		public object this[int index]
		{
			get{ return S(index); }
			set{ J(index, value); }
		}

		/// <summary>
		/// Forward-only iterator; next is the cell the following g call will return.
		/// </summary>
		internal sealed class SA : jM
		{
			private Ao next;
			private readonly AI list;
			private int expectedModCount;
			internal SA(AI list, Ao first)
			{
				next = first;
				this.list = list;
				expectedModCount = list.ci;
			}
			
			private void CheckForComodification()
			{
				if (expectedModCount != list.ci)
				{
					throw new bj();
				}
			}
			public bool HasNext
			{
				get
				{
					CheckForComodification();
					return next != null;
				}
			}
			public void R()
			{
				CheckForComodification();
				// Throws when nothing sits before next, meaning no element has been returned yet
				// or the list is empty.
				if ((next == null && list.ch == null) || (next != null && next.F == null))
				{
					throw new InvalidOperationException();
				}
				if (next != null)
				{
					// Removes the cell just before next, or the tail once iteration has passed the
					// end, then resyncs its counter so that its own removal does not trip the
					// check.
					list.o(next.F);
				}
				else
				{
					list.o(list.ch);
				}
				expectedModCount = list.ci;
			}
			public object g()
			{
				CheckForComodification();
				if (next != null)
				{
					object item = next.W;
					next = next.s();
					return item;
				}
				throw new InvalidOperationException();
			}
		}
		/// <summary>
		/// Two-way list iterator. index is the position of next, and lastReturned is the cell that
		/// k and R act on; it is cleared after an insert or removal.
		/// </summary>
		internal sealed class Sm : Qt
		{
			private readonly AI list;
			private int index;
			private Ao next;
			private int expectedModCount;
			private Ao lastReturned;
			internal Sm(AI list, int index, Ao next)
			{
				this.list = list;
				this.index = index;
				this.next = next;
				expectedModCount = list.ci;
			}
			
			private void CheckForComodification()
			{
				if (this.expectedModCount != this.list.ci)
				{
					throw new bj();
				}
			}
			public void k(object item)
			{
				CheckForComodification();
				if (lastReturned != null)
				{
					lastReturned.W = item;
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
			public void p(object item)
			{
				CheckForComodification();
				// Inserts before next, or appends when iteration is past the end. index is raised
				// so the following g is unaffected.
				if (next != null)
				{
					list.N(item, next);
				}
				else
				{
					list.Add(item);
				}
				expectedModCount = list.ci;
				index++;
				lastReturned = null;
			}
			public void R()
			{
				CheckForComodification();
				if (lastReturned != null)
				{
					// After a forward step, lastReturned sits just before next, so removing it
					// shifts the index down by one. After a backward step, lastReturned equals
					// next, so next moves on to the following cell instead.
					if (lastReturned.N == next)
					{
						index--;
					}
					if (lastReturned == next)
					{
						next = lastReturned.N;
					}
					list.o(lastReturned);
					lastReturned = null;
					expectedModCount = list.ci;
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
			public int f()
			{
				CheckForComodification();
				return index - 1;
			}
			public object S()
			{
				CheckForComodification();
				// Past the end, stepping backwards lands on the tail.
				if (next == null)
				{
					next = list.ch;
					if (next != null)
					{
						lastReturned = next;
						index--;
						return next.S;
					}
				}
				else
				{
					if (next.F != null)
					{
						next = next.F;
						lastReturned = next;
						index--;
						return next.S;
					}
				}
				throw new InvalidOperationException();
			}
			public int k()
			{
				CheckForComodification();
				return index;
			}
			public object g()
			{
				CheckForComodification();
				if (next != null)
				{
					object item = next.W;
					lastReturned = next;
					index++;
					next = next.s();
					return item;
				}
				throw new InvalidOperationException();
			}
			public bool HasPrevious
			{
				get
				{
					CheckForComodification();
					if (next == null)
					{
						return list.ch != null;
					}
					return next.F != null;
				}
			}
			public bool HasNext
			{
				get
				{
					CheckForComodification();
					return next != null;
				}
			}
		}
		public class SB : Av
		{
			/// <summary>
			/// t is the list and N is the cursor's current cell; r stays true while the cursor is
			/// on a cell, and v or q past an end leaves it null.
			/// </summary>
			protected internal AI t;
			protected internal Ao N;
			protected internal SB(AI list)
			{
				t = list;
				x();
			}
			
			public virtual bool r
			{
				get
				{
					return N != null;
				}
			}
			public virtual void v()
			{
				N = N.N;
			}
			public virtual void q()
			{
				N = N.F;
			}
			public virtual void x()
			{
				N = t.U;
			}
			public virtual void O()
			{
				N = t.ch;
			}
			public virtual int E
			{
				get
				{
					return t.cg;
				}
			}
			public virtual object P
			{
				get
				{
					return N.S;
				}
			}
		}
	}
}
