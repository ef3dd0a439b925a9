/*
 * Keeps items in a doubly linked chain of QEE nodes with head P, tail L, count dg and change
 * counter T, and exposes them through the non-generic and generic list and collection interfaces.
 * The linking methods V, I, Z, Q, H, U and ME adjust dg and bump T. The IBE and ZBE iterators copy
 * T when created and throw bm when it no longer matches; they take a fresh copy after their own
 * inserts and removals. QBE is a plain cursor with no such check. Index access walks nodes from
 * whichever end is nearer.
 */
namespace A
{
	using System;
	using System.Collections;

	public class MBE : DBE
	{
		/// <summary>
		/// Node count, read by Count, G and the bounds checks in TC and UE.
		/// </summary>
		internal int dg;
		/// <summary>
		/// Head (P) and tail (L) of the chain; both are null when the list is empty.
		/// </summary>
		internal QEE P;
		internal QEE L;
		/// <summary>
		/// Change counter compared by the IBE and ZBE iterators; it starts at int.MinValue, and
		/// only its equality with an iterator's copy matters.
		/// </summary>
		internal int T;
		
		public MBE()
		{
			T = int.MinValue;
		}
		
		public MBE(DES S) : this(S.HE())
		{
		}
		
		/// <summary>
		/// Items are appended through I, which bumps T, so T is reset afterwards and a freshly
		/// filled list starts with the same counter as an empty one.
		/// </summary>
		public MBE(HG S)
		{
			while (S.I)
			{
				I(S.Z());
			}
			T = int.MinValue;
		}
		
		public MBE(System.Collections.IEnumerator S)
		{
			while (S.MoveNext())
			{
				I(S.Current);
			}
			T = int.MinValue;
		}
		
		public MBE(JU S)
		{
			S.BE();
			while (S.O)
			{
				I(S.SE);
				S.G();
			}
			T = int.MinValue;
		}
		
		/// <summary>
		/// Only items for which P.M returns true are appended.
		/// </summary>
		public MBE(JU S, OBE P)
		{
			S.BE();
			for (; S.O; S.G())
			{
				if (P.M(S.SE))
				{
					I(S.SE);
				}
			}
			T = int.MinValue;
		}

		
		/// <summary>
		/// Walks the array backwards and prepends, which keeps array order: for [a, b, c] it
		/// prepends c, then b, then a, giving a, b, c.
		/// </summary>
		public MBE(object[] S)
		{
            for (var index = S.Length - 1; index >= 0; index--)
            {
                V(S[index]);
            }
            T = int.MinValue;
        }

        public static MBE LC(System.Collections.ICollection S) {
            return new MBE(S.GetEnumerator());
        }
        
		public static MBE LC<S>(System.Collections.Generic.ICollection<S> a) {
            return new MBE(a.GetEnumerator());
        }

		/// <summary>
		/// Prepends a new node holding S and returns that node; an empty list gets it as both head
		/// and tail.
		/// </summary>
		public virtual QEE V(object S)
		{
    		var node = CreateNode(S);
			if (P != null)
			{
				P.P = node;
				node.S = P;
				P = node;
			}
			else
			{
				P = L = node;
			}
			dg++;
			T++;
			return node;
		}
		
		/// <summary>
		/// Appends a new node holding S and returns it; this is the path M, the constructors and
		/// the index-equal-to-Count cases use.
		/// </summary>
		public virtual QEE I(object S)
		{
    		var node = CreateNode(S);
			if (L != null)
			{
				L.S = node;
				node.P = L;
				L = node;
			}
			else
			{
				P = L = node;
			}
			dg++;
			T++;
			return node;
		}
		
		/// <summary>
		/// Z and Q attach an existing node at the tail or head. They clear its links first, so no
		/// pointers from an earlier chain survive.
		/// </summary>
		public virtual void Z(QEE S)
		{
			S.P = null;
			S.S = null;
			if (L != null)
			{
				L.S = S;
				S.P = L;
				L = S;
			}
			else
			{
				P = L = S;
			}
			T++;
			dg++;
		}
		
		public virtual void Q(QEE S)
		{
			S.P = null;
			S.S = null;
			if (P != null)
			{
				P.P = S;
				S.S = P;
				P = S;
			}
			else
			{
				P = L = S;
			}
			T++;
			dg++;
		}
		
		public virtual bool M(object S)
		{
			I(S);
			return true;
		}
		
		/// <summary>
		/// For an MBE source the count is read before the loop and bounds the walk, so the walk
		/// stops after that many items even when M grows the source, as when a list is added to
		/// itself. Returns true if any M call reported a change.
		/// </summary>
		public virtual bool D(DES S)
		{
            var changed = false;
            if (S is MBE list)
            {
                var remaining = list.dg;
                for (var node = list.LE; node != null && remaining-- > 0; node = node.T())
                {
                    if (M(node.K))
                    {
                        changed = true;
                    }
                }
            }
            else
            {
                for (var hg = S.HE(); hg.I; )
                {
                    if (M(hg.Z()))
                    {
                        changed = true;
                    }
                }
            }
            return changed;
        }

		public virtual void D(JU S)
		{
			for (; S.O; S.G())
			{
				I(S.SE);
			}
		}
		
		/// <summary>
		/// Inserts before node P: the head case prepends, a null P appends, and other nodes are
		/// spliced in by H.
		/// </summary>
		public virtual QEE J(object S, QEE P)
		{
			if ((object) P == (object) this.P)
			{
				return V(S);
			}
            if (P == null) {
                return I(S);
            }
			var node = CreateNode(S);
			H(node, P);
			return node;
		}

		/// <summary>
		/// Links S just before P. A null P or the head both go through Q as a prepend; otherwise S
		/// is spliced between P.P and P.
		/// </summary>
		public virtual void H(QEE S, QEE P) {
			if (P == null) {
                Q(S);
                return;
            } else if ((object) P == (object) this.P) {
                Q(S);
                return;
            } else if (L == null) {
                S.P = null;
                S.S = null;
                this.P = L = S;
            } else {
				var previous = P.P;
				P.P = S;
				S.S = P;
				previous.S = S;
				S.P = previous;
            }
            dg++;
			T++;
		}

        /// <summary>
        /// Links S just after P. A null P or the tail both go through Z as an append; otherwise S
        /// is spliced between P and P.S.
        /// </summary>
        public virtual void U(QEE S, QEE P) {
			if (P == null) {
                Z(S);
                return;
            } else if ((object) P == (object) L) {
                Z(S);
                return;
            } else if (this.P == null) {
                S.P = null;
                S.S = null;
                this.P = L = S;
            } else {
                var next = P.S;
                P.S = S;
                S.S = next;
                next.P = S;
                S.P = P;
            }
            dg++;
			T++;
        }

		/// <summary>
		/// Inserts after node P: the tail case appends, a null P prepends, and other nodes are
		/// spliced in by U.
		/// </summary>
		public virtual QEE O(object S, QEE P)
		{
            if ((object) P == (object) L) {
				return I(S);
			}
            if (P == null) {
				return V(S);
            }
			var node = CreateNode(S);
			U(node, P);
			return node;
		}
		
		public virtual int Count => dg;

        public virtual bool G => dg == 0;
        
		/// <summary>
		/// T is bumped only when something was removed, so clearing an empty list does not
		/// invalidate open iterators.
		/// </summary>
		public virtual void Clear()
		{
			if (dg > 0)
			{
				P = L = null;
				dg = 0;
				T++;
			}
		}
		
		/// <summary>
		/// Head value; needs a non-empty list because P is dereferenced directly, as is L in CE.
		/// </summary>
		public virtual System.Object W => P.L;

        /// <summary>
        /// Removes the head node and returns its old value; NE does the same for the tail.
        /// </summary>
        public virtual object BE()
		{
    		object first = W;
			ME(LE);
			return first;
		}
		
		public virtual QEE EE(object S)
		{
			return V(S);
		}
		
		public virtual System.Object SE()
		{
			return W;
		}

        public virtual object CE => L.L;

        public virtual object NE()
		{
			return ME(L);
		}

		/// <summary>
		/// Unlike TC, an index outside 0 to Count - 1 yields null rather than an exception, so null
		/// cannot tell a stored null apart from a bad index.
		/// </summary>
		public virtual System.Object PE(int S)
		{
			if (S < 0)
			{
				return null;
			}
			if (S < Count)
			{
				int index = 0;
				for (QEE node = P; node != null; node = node.S)
				{
					if (S == index)
					{
						return node.L;
					}
					index++;
				}
			}
            return null;
        }

        /// <summary>
        /// Checks reference identity first, so a null obj matches the first null item; other null
        /// items are skipped before Equals is called on the stored value.
        /// </summary>
        public virtual int IndexOf(object obj) {
            var i = 0;
            for (var node = P; node != null; node = node.S, i++) {
                if (node.L == obj) {
                    return i;
                } else if (node.L == null) {
                    continue;
                }
                if (node.L.Equals(obj)) {
                    return i;
                }
            }
            return -1;
        }

		public virtual QEE LE => P;

        public virtual QEE TE => L;

        public virtual QEE RE(QEE S) => S.S;

        public virtual QEE KE(QEE S) => S.P;

        public virtual QEE FE(QEE S) => S.S ?? P;

        public virtual QEE VE(QEE S) => S.P ?? L;

        public virtual object AE(QEE S) => S.L;

        public virtual void IE(QEE S, object P)
		{
			S.L = P;
		}

		public virtual bool Remove(object o)
		{
    		var node = OE(o);
			if (node != null)
			{
				ME(node);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Keeps only items contained in S and removes the rest; a source that is not already a QVC
		/// is wrapped in IAC for lookups. Returns true when the count changed.
		/// </summary>
		public virtual bool ZE(DES S)
		{
    		int count = Count;
			QVC qvc;
			if (S is QVC)
			{
				qvc = (QVC) S;
			}
			else
			{
				qvc = new IAC(S);
			}
			for (QEE q = LE; q != null; q = q.T())
			{
				if (!qvc.Contains(q.K))
				{
					ME(q);
				}
			}
			return !(count == Count);
		}
		
		/// <summary>
		/// Opposite of ZE: removes every item that S contains, with the same QVC wrapping and
		/// count-based result.
		/// </summary>
		public virtual bool QE(DES S)
		{
    		int count = Count;
			QVC qvc;
			if (S is QVC)
			{
				qvc = (QVC) S;
			}
			else
			{
				qvc = new IAC(S);
			}
			for (QEE q = LE; q != null; q = q.T())
			{
				if (qvc.Contains(q.K))
				{
					ME(q);
				}
			}
			return !(count == Count);
		}

		/// <summary>
		/// Unlinks S by pointing its neighbours, or the head and tail fields at the ends, past it.
		/// S's own links are left as they were, then its value is returned.
		/// </summary>
		public virtual object ME(QEE S)
		{
			if ((object) S == (object) P)
			{
				P = S.S;
			}
			else
			{
				S.P.S = S.S;
			}
			if ((object) S == (object) L)
			{
				L = S.P;
			}
			else
			{
				S.S.P = S.P;
			}
			T++;
			dg--;
			return S.L;
		}
		
		public virtual System.Object DE(JU S)
		{
            return ME(((QBE)S).S);
        }

		public virtual JU JE()
		{
			return new QBE(this);
		}
		
		public virtual HG HE()
		{
			return new IBE(this, P);
		}
		
		public virtual JBE UE()
		{
			return new ZBE(this, 0, P);
		}

		public virtual bool Contains(object o)
		{
			return !(OE(o) == null);
		}
		
		public virtual bool YE(DES S)
		{
			var hg = S.HE();
			while (hg.I)
			{
				var key = hg.Z();
				if (!Contains(key))
				{
					return false;
				}
			}
            return true;
        }
		
		public virtual QEE OE(object S)
		{
			for (var node = P; node != null; node = node.S)
			{
                if (node.L == S) {
                    return node;
                } else if (node.L == null) {
                    continue;
                }
				if (node.L.Equals(S))
				{
					return node;
				}
            }
            return null;
		}
		
		public override System.String ToString()
		{
			System.String text = "[";
			if (L != null)
			{
				for (QEE node = P; node != null && node != L; node = node.S)
				{
					text += node.L;
					text += ",";
				}
				text += L.L;
			}
			return text + "]";
		}
		
		public virtual object[] GE()
		{
			object[] array = new object[Count];
			int num = 0;
			for (QEE node = P; node != null; node = node.S)
			{
				array[num] = node.L;
				num++;
			}
			return array;
		}
		
		/// <summary>
		/// A target shorter than Count is replaced by a new array of the same element type from
		/// MAC.S. When room remains, the slot right after the last item is set to null: a length-5
		/// target holding 3 items gets null at index 3.
		/// </summary>
		public virtual System.Array GE(System.Array S)
		{
			if (S.Length < dg)
			{
				S = MAC.S(S.GetType().GetElementType(), dg);
			}

            var index = 0;
			for (QEE q = P; q != null; q = q.S)
			{
				S.SetValue(q.L, index++);
			}
			if (S.Length > index)
			{
				S.SetValue(null, index);
			}
			return S;
		}
		
		/// <summary>
		/// Swaps each node's P and S links, then swaps head and tail, reversing the order without
		/// moving any value.
		/// </summary>
		public virtual void WE()
		{
			QEE next;
			for (QEE q = P; q != null; q = next)
			{
				next = q.S;
				q.S = q.P;
				q.P = next;
			}
			next = P;
			P = L;
			L = next;
			T++;
		}
		
		/// <summary>
		/// Two items are compared once and their values swapped if needed, or passed to XE() when
		/// there is no comparer. Longer lists copy their values out, pass them with S to TLE.Z, and
		/// write them back into the same nodes in order, so the nodes themselves never move.
		/// </summary>
		public virtual void XE(System.Collections.IComparer S)
		{
			if (dg > 1)
			{
				if (dg == 2)
				{
					if (S != null)
					{
						if (S.Compare(P.L, L.L) > 0)
						{
                            var first = P.L;
							P.L = L.L;
							L.L = first;
						}
					}
					else
					{
						XE();
					}
				}
				else
				{
					object[] array = GE();
                    var index = 0;
					TLE.Z(array, S);
                    for (var node = P; node != null; node = node.S, index++) {
                        node.L = array[index];
                    }
				}
			}
		}
		
		public virtual void XE()
		{
			if (dg > 1)
			{
                var array = GE();
                var index = 0;
				TLE.Z(array, null);
                for (var node = P; node != null; node = node.S, index++) {
                    node.L = array[index];
                }
            }
		}
		
		/// <summary>
		/// Moves all of S's nodes onto this list's tail without copying, then empties S and bumps
		/// both counters so iterators on either list are invalidated.
		/// </summary>
		public virtual void BS(MBE S)
		{
			if (S.dg > 0)
			{
				if (P == null)
				{
					P = S.P;
					L = S.L;
				}
				else if (S.P != null)
				{
					L.S = S.P;
					S.P.P = L;
					L = S.L;
				}
				dg += S.dg;
				S.P = S.L = null;
				S.dg = 0;
				S.T++;
				T++;
			}
		}
		
		private QEE CreateNode(System.Object S)
		{
			return new QEE(S);
		}
		
		public virtual bool D(int S, DES P)
		{
			QEE node = S == dg ? null : TC(S);
			// Either an index equal to Count appends every item, or each item goes before the
			// element now at that index so the source order is kept.
			if (node == null)
			{
				for (HG hg = P.HE(); hg.I; )
				{
					M(hg.Z());
				}
			}
			else
			{
				for (HG hg = P.HE(); hg.I; )
				{
					J(hg.Z(), node);
				}
			}
			return !P.G;
		}
		
		/// <summary>
		/// Walks from the nearer end: with dg 10 and S 7, 7 is above 5, so the walk starts at the
		/// tail with num 9 and steps back twice. Indexes below 0 or at least Count throw
		/// IndexOutOfRangeException.
		/// </summary>
		public QEE TC(int S)
		{
			if (S < 0)
			{
				throw new System.IndexOutOfRangeException(System.Convert.ToString(S));
			}
			if (S < dg)
			{
				if (S <= dg / 2)
				{
					QEE node = P;
					while (S > 0)
					{
						S--;
						node = node.S;
					}
					return node;
				}
				int num = dg - 1;
				QEE node2 = L;
				while (num > S)
				{
					num--;
					node2 = node2.P;
				}
				return node2;
			}
			throw new System.IndexOutOfRangeException(System.Convert.ToString(S));
		}
		
		/// <summary>
		/// Last index of S, found by walking backwards from the tail while counting down from Count
		/// - 1; it uses the same identity, null-skip and Equals order as IndexOf.
		/// </summary>
		public virtual int ES(object S)
		{
    		int num = dg - 1;
			for (QEE node = L; node != null; node = node.P, num--)
			{
				if (node.L == S)
				{
					return num;
				}
				if (node.L == null)
				{
					continue;
				}
				if (node.L.Equals(S))
				{
					return num;
				}
			}
			return -1;
		}
		
		public virtual System.Object SS(int S, System.Object P)
		{
			QEE node = TC(S);
			System.Object result = node.L;
			node.L = P;
			return result;
		}
		
		public virtual object CS(int S)
		{
			return ME(TC(S));
		}
		
		public virtual JBE UE(int S)
		{
			// An index equal to Count puts the cursor past the end: on a non-empty list it starts on
			// the tail and is advanced once.
			if (S == dg)
			{
				if (S == 0)
				{
					return new ZBE(this, 0, null);
				}
				ZBE iterator = new ZBE(this, S - 1, L);
				iterator.Z();
				return iterator;
			}
			// Any other index must name an existing node, so TC throws for indexes above Count.
			return new ZBE(this, S, TC(S));
		}
		
		public virtual object NS(int S)
		{
			QEE node = TC(S);
			return node.L;
		}
		
		/// <summary>
		/// Index equal to Count appends; any other index inserts before the node found there, so TC
		/// rejects indexes above Count.
		/// </summary>
		public virtual void M(int S, object P)
		{
			if (S == dg)
			{
				I(P);
				return;
			}
			J(P, TC(S));
		}
		
		public virtual DBE PS(int S, int P)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary>
		/// Equal to any DBE with the same count whose HE iterator yields, in order, items that are
		/// identical or Equals-equal to this list's values. A null from the other list matches only
		/// a null here.
		/// </summary>
		public override bool Equals(object other)
		{
			if (other is DBE)
			{
				if ((object) other == (object) this)
				{
					return true;
				}
				DBE list = (DBE) other;
				if (list.Count != dg)
				{
					return false;
				}
				var node = P;
				for (var hg = list.HE(); hg.I; node = node.S)
				{
					object x = hg.Z();
					if (node.L == x)
					{
						continue;
					}
					if (x == null || !x.Equals(node.L))
					{
						return false;
					}
				}
				return true;
			}
			return false;
        }

        /// <summary>
        /// Folds values with multiplier 31, null adding 0: for values with hashes h1 and h2 the
        /// result is (31 + h1) * 31 + h2.
        /// </summary>
        public override int GetHashCode()
		{
			var num = 1;
			for (var node = P; node != null; node = node.T())
			{
                var xc = node.L;
                if (xc != null)
                {
                    num = num * 31 + xc.GetHashCode();
                }
                else
                {
                    num *= 31;
                }
            }
			return num;
		}

		
		IEnumerator IEnumerable.GetEnumerator()
		{
            return GetEnumerator();
        }

		public virtual void CopyTo(System.Array array, int index)
		{
			MES.S((DES) this, array, index);
		}

        public object SyncRoot => this;

        public bool IsSynchronized => false;

        public System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new MES.QES<object>(this.HE());
		}
		
		void System.Collections.Generic.ICollection<System.Object>.Add(object S)
		{
            M(S);
        }
		
		public void CopyTo(object[] array, int arrayIndex)
		{
			CopyTo((System.Array) array, arrayIndex);
		}

        bool System.Collections.Generic.ICollection<System.Object>.IsReadOnly => false;

        /// <summary>
        /// M appends, so the new item sits at index Count - 1.
        /// </summary>
        int IList.Add(object S)
		{
			M(S);
			return Count - 1;
		}
		
		public void Insert(int index, object value)
		{
			M(index, value);
		}
		
		void IList.Remove(object S)
		{
			Remove(S);
		}
		
		void IList.RemoveAt(int S)
		{
			CS(S);
		}

		object IList.this[int S]
		{
			get => NS(S);
            set => SS(S, value);
        }


		bool IList.IsReadOnly => false;

        public bool IsFixedSize => false;

		void System.Collections.Generic.IList<System.Object>.Insert(int S, object P)
		{
			Insert(S, P);
		}

		void System.Collections.Generic.IList<System.Object>.RemoveAt(int S)
		{
			CS(S);
		}

		public object this[int index]
		{
			get => NS(index);
            set => SS(index, value);
        }

        /// <summary>
        /// Forward iterator that reads node.K and advances with node.T(); every member first
        /// compares its saved T with the list's T.
        /// </summary>
        internal sealed class IBE : HG
		{
			private QEE current;
            private readonly MBE list;
			private int expectedModCount;

			internal IBE(MBE S, QEE P)
			{
				current = P;
				list = S;
				expectedModCount = S.T;
			}
			
			private void CheckModification()
			{
				if (expectedModCount != list.T)
				{
					throw new bm();
				}
			}
			
			public bool I
			{
				get
				{
					CheckModification();
					return current != null;
				}
			}

			/// <summary>
			/// Removes the node before the current position, which is the tail once iteration has
			/// finished, and then takes the list's new T so this iterator stays usable. It throws
			/// InvalidOperationException when there is no such node.
			/// </summary>
			public void Q()
			{
				CheckModification();
				if (current == null)
				{
					if (list.L == null)
					{
						throw new System.InvalidOperationException();
					}
					list.ME(list.L);
					expectedModCount = list.T;
					return;
				}
				else
				{
					if (current.P == null)
					{
						throw new System.InvalidOperationException();
					}
					list.ME(current.P);
					expectedModCount = list.T;
					return;
				}
			}
			
			public object Z()
			{
				CheckModification();
				if (current != null)
				{
					object k = current.K;
					current = current.T();
					return k;
				}
				throw new System.InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Two-way iterator: next is the node Z would return, and null means past the end. index is
		/// the position of next, and lastReturned is the node M and Q act on.
		/// </summary>
		internal sealed class ZBE : JBE
		{
			internal readonly MBE di;
            private int index;
			private int expectedModCount;
			private QEE lastReturned;
			private QEE next;
			
			internal ZBE(MBE S, int P, QEE L)
            {
				di = S;
				index = P;
				next = L;
				expectedModCount = S.T;
			}
			
			private void CheckModification()
			{
				if (expectedModCount != di.T)
				{
					throw new bm();
				}
			}
			
			public void M(object S)
			{
				CheckModification();
				if (lastReturned != null)
				{
					lastReturned.K = S;
					return;
				}
				throw new System.InvalidOperationException();
			}
			
			/// <summary>
			/// Inserts before next, or appends at the end, so a following Z still returns the same
			/// item. It moves index past the insert and clears lastReturned so M and Q cannot act
			/// on a stale node.
			/// </summary>
			public void D(object S)
			{
				CheckModification();
				if (next == null)
				{
					di.M(S);
				}
				else
				{
					di.J(S, next);
				}
				expectedModCount = di.T;
				index++;
				lastReturned = null;
			}
			
			/// <summary>
			/// If lastReturned came from Z, it sits just before next and index drops by one. If it
			/// came from H, it is next itself, and next moves to its successor first.
			/// </summary>
			public void Q()
			{
				CheckModification();
				if (lastReturned == null)
				{
					throw new System.InvalidOperationException();
				}
				if ((object) lastReturned.S == (object) next)
				{
					index--;
				}
				else if ((object) lastReturned == (object) next)
				{
					next = lastReturned.S;
				}
				di.ME(lastReturned);
				lastReturned = null;
				expectedModCount = di.T;
			}
			
			public int J()
			{
				CheckModification();
				return index - 1;
			}
			
			/// <summary>
			/// Steps back; from past the end it restarts at the tail, and each step makes the node
			/// both next and lastReturned.
			/// </summary>
			public object H()
			{
				CheckModification();
				if (next == null)
				{
					next = di.L;
					if (next == null)
					{
						throw new System.InvalidOperationException();
					}
					lastReturned = next;
					index--;
					return next.L;
				}
				else
				{
					if (next.P == null)
					{
						throw new System.InvalidOperationException();
					}
					next = next.P;
					lastReturned = next;
					index--;
					return next.L;
				}
			}
			
			public int U()
			{
				CheckModification();
				return index;
			}
			
			public object Z()
			{
				CheckModification();
				if (next != null)
				{
					System.Object i = next.K;
					lastReturned = next;
					index++;
					next = next.T();
					return i;
				}
				throw new System.InvalidOperationException();
			}
			
			/// <summary>
			/// True when a step back is possible: next has a predecessor or, past the end, the list
			/// has a tail.
			/// </summary>
			public bool O
			{
				get
				{
					CheckModification();
					if (next != null)
					{
						return next.P != null;
					}
					return di.L != null;
				}
			}
			
			public bool I
			{
				get
				{
					CheckModification();
					return next != null;
				}
			}
		}
		
		/// <summary>
		/// Plain cursor over the nodes, positioned at the head on creation; it does not check T, so
		/// changes to the list are not detected.
		/// </summary>
		public class QBE : JU
		{
			internal QEE S;
            private readonly MBE list;

			protected internal QBE(MBE S)
			{
				list = S;
				BE();
			}
			
			public virtual bool O
			{
				get => S != null;
			}
			
			public virtual void G()
			{
				S = S.S;
			}
			
			public virtual void W()
			{
				S = S.P;
			}
			
			public virtual void BE()
			{
				S = list.P;
			}
			
			public virtual void EE()
			{
				S = list.L;
			}

            public virtual int CE => list.dg;

            public virtual System.Object SE
			{
				get => S.L;
            }
		}
	}
}
