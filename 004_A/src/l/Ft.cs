/*
 * Doubly linked list of object values that acts as deque, list and collection at once: each FJ
 * node holds its value in x, the next node in f and the previous in w, while the list keeps head
 * bq, tail br and count bp. Each structural change also bumps the counter bt, which the nested
 * iterators Tj and Tr snapshot and check on every call, so a change made outside them makes their
 * next call throw bj. Index-based members find nodes through r, and removal goes through u, which
 * unlinks a node but leaves its own links intact.
 */
using System.Collections;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	public partial class Ft : uO
	{
		static Ft()
		{

		}

		public Ft()
		{
			// bt starts at int.MinValue; the filling constructors reset it after adding, so every
			// new list starts its change counter at the same value however many values it holds.
			bt = int.MinValue;
		}

		public Ft(un ValsEnum) :
			this(ValsEnum.x())
		{
		}

		public Ft(up ValsEnum)
		{
			// Appends every value the up iterator yields, keeping its order.
			while (ValsEnum.J)
				this.P(ValsEnum.M());
			bt = int.MinValue;
		}

		public Ft(IEnumerator ValsEnum)
		{
			while (ValsEnum.MoveNext())
				this.P(ValsEnum.Current);
			bt = int.MinValue;
		}

		public Ft(Fp ValsEnum)
		{
			// Rewinds the cursor to its list's head first so the whole source is copied; the
			// cursor ends past the end.
			ValsEnum.o();
			while (ValsEnum.l)
			{
				P(ValsEnum.C);
				ValsEnum.D();
			}
			bt = int.MinValue;
		}

		public Ft(Fp ValsEnum, Fs t)
		{
			ValsEnum.o();
			while (ValsEnum.l)
			{
				// Only values that t.r accepts are appended.
				if (t.r(ValsEnum.C))
					P(ValsEnum.C);
				ValsEnum.D();
			}
			bt = int.MinValue;
		}

		public Ft(object[] initialContents)
		{
			// Walks the array backwards and prepends, so list order equals array order: for [a, b,
			// c] it prepends c, then b, then a.
			for (int index = initialContents.Length - 1; index >= 0; --index)
				this.j(initialContents[index]);
			bt = int.MinValue;
		}

		public static Ft S(ICollection c)
		{
			return new Ft(c.GetEnumerator());
		}

		public static Ft K<S>(System.Collections.Generic.ICollection<S> c)
		{
			return new Ft((IEnumerator)c.GetEnumerator());
		}

		public virtual FJ j(object a)
		{
			FJ fj = this.Q(a);
			// If nothing is currently in the deque, fill it in.
			if (bq == null)
				bq = br = fj;
			// Otherwise insert it in front, updating prev if necessary.
			else
			{
				bq.w = fj;
				fj.f = bq;
				bq = fj;
			}
			++bp;
			++bt;
			return fj;
		}

		public virtual FJ P(object a)
		{
			FJ fj = this.Q(a);
			// If nothing is currently in the deque, fill it.
			if (br == null)
				bq = br = fj;
			// Otherwise add it on back, updating next and prev if necessary.
			else
			{
				br.f = fj;
				fj.w = br;
				br = fj;
			}
			++bp;
			++bt;
			return fj;
		}

		/// <summary>
		/// Appends an existing node; clearing f matters because the append branch never sets it,
		/// and a leftover f would extend the list past its tail.
		/// </summary>
		public virtual void v(FJ ThrTmp)
		{
			ThrTmp.w = null;
			ThrTmp.f = null;
			// If no elements are present, add it.
			if (br == null)
				bq = br = ThrTmp;
			// Otherwise, append it after the tail.
			else
			{
				br.f = ThrTmp;
				ThrTmp.w = br;
				br = ThrTmp;
			}
			++bt;
			++bp;
		}

		/// <summary>
		/// Prepends an existing node; clearing w matters because the prepend branch never sets it,
		/// and a leftover w would reach before the head.
		/// </summary>
		public virtual void X(FJ a)
		{
			a.w = null;
			a.f = null;
			// If no elements are present, add it.
			if (bq == null)
				bq = br = a;
			// Otherwise, insert it before the head.
			else
			{
				bq.w = a;
				a.f = bq;
				bq = a;
			}
			++bt;
			++bp;
		}

		/// <summary>
		/// Always appends and returns true.
		/// </summary>
		public virtual bool Add(object o)
		{
			P(o);
			return true;
		}

		/// <summary>
		/// Adds every element of c at the back and returns true if any was added, which, since Add
		/// always returns true, means c was non-empty.
		/// </summary>
		public virtual bool p(un c)
		{
			bool flag = false;
			if (c is Ft)
			{
				// The count is read before adding and the walk stops after that many nodes, so
				// passing this list itself doubles it once instead of chasing the nodes being
				// appended.
				int n = ((Ft)c).bp;
				for (FJ fj = ((Ft)c).f; n > 0; fj = fj.J(), --n)
				{
					if (this.Add(fj.M))
						flag = true;
				}
			}
			else
			{
				up ValIter = c.x();
				while (ValIter.J)
				{
					if (this.Add(ValIter.M()))
						flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Appends from the cursor's current position to its end without rewinding it, unlike the
		/// Fp constructor.
		/// </summary>
		public virtual void p(Fp c)
		{
			while (c.l)
			{
				this.P(c.C);
				c.D();
			}
		}

		/// <summary>
		/// Inserts a before fj and returns the new node; fj at the head prepends and a null fj
		/// appends, so w is never handed null from here.
		/// </summary>
		public virtual FJ f(object a, FJ fj)
		{
			if (fj == bq)
				return j(a);
			if (fj == null)
				return P(a);

			FJ o = this.Q(a);
			// Add it to the list just before fj.
			w(o, fj);
			return o;
		}

		/// <summary>
		/// Splices an existing node in before fj and counts it; the branches that delegate to X
		/// return at once because X already does the counting.
		/// </summary>
		public virtual void w(FJ ThrTmp, FJ fj)
		{
			// Without fj, or before the head, the node goes to the front.
			if (fj == null)
			{
				X(ThrTmp);
				return;
			}
			if (fj == bq)
			{
				X(ThrTmp);
				return;
			}
			// If the deque is empty, the node becomes its only element.
			if (br == null)
			{
				ThrTmp.w = null;
				ThrTmp.f = null;
				bq = br = ThrTmp;
			}
			else
			{
				// fj is not the head here, so fj.w exists and the node goes between it and fj.
				FJ fj2 = fj.w;
				fj.w = ThrTmp;
				ThrTmp.f = fj;
				fj2.f = ThrTmp;
				ThrTmp.w = fj2;
			}
			++bp;
			++bt;
		}

		/// <summary>
		/// Mirror of w: splices the node in after fj, and a null fj or the tail appends through v.
		/// </summary>
		public virtual void s(FJ ThrTmp, FJ fj)
		{
			// Without fj, or after the tail, the node goes to the back.
			if (fj == null)
			{
				v(ThrTmp);
				return;
			}
			if (fj == br)
			{
				v(ThrTmp);
				return;
			}
			// If the deque is empty, the node becomes its only element.
			if (bq == null)
			{
				ThrTmp.w = null;
				ThrTmp.f = null;
				bq = br = ThrTmp;
			}
			else
			{
				// fj is not the tail here, so fj.f exists and the node goes between fj and it.
				FJ fj2 = fj.f;
				fj.f = ThrTmp;
				ThrTmp.f = fj2;
				fj2.w = ThrTmp;
				ThrTmp.w = fj;
			}
			++bp;
			++bt;
		}

		/// <summary>
		/// Inserts a after fj and returns the new node; here a null fj prepends, whereas f appends
		/// on null.
		/// </summary>
		public virtual FJ X(object a, FJ fj)
		{
			if (fj == br)
				return P(a);
			if (fj == null)
				return j(a);

			FJ tmp = this.Q(a);
			// Add it to the list just after fj.
			s(tmp, fj);
			return tmp;
		}

		public virtual int l
		{
			get { return bp; }
		}

		public virtual bool t
		{
			get { return bp == 0; }
		}

		/// <summary>
		/// Drops both ends in one step while the nodes keep their own links; an empty list returns
		/// early, so bt does not change.
		/// </summary>
		public virtual void Clear()
		{
			if (bp <= 0)
				return;
			bq = br = null;
			bp = 0;
			++bt;
		}

		/// <summary>
		/// Head value; on an empty list bq is null and reading x throws NullReferenceException.
		/// </summary>
		public virtual object M
		{
			get
			{
				return bq.x;
			}
		}

		/// <summary>
		/// Removes and returns the head value; an empty list throws through M.
		/// </summary>
		public virtual object Q()
		{
			object obj = this.M;
			this.u(f);
			return obj;
		}

		public virtual FJ F(object a)
		{
			return this.j(a);
		}

		public virtual object s()
		{
			return this.M;
		}

		/// <summary>
		/// Tail value; on an empty list br is null and reading x throws NullReferenceException.
		/// </summary>
		public virtual object Q
		{
			get
			{
				return br.x;
			}
		}

		/// <summary>
		/// Removes and returns the tail value; on an empty list u receives null and throws
		/// NullReferenceException.
		/// </summary>
		public virtual object J()
		{
			return this.u(br);
		}

		/// <summary>
		/// Positional read that returns null for an index outside 0..l-1 instead of throwing like
		/// C, so a null result may also be a stored null; it always walks from the head.
		/// </summary>
		public virtual object W(int i)
		{
			int index;
			if (i < 0)
			{
				return null;
			}
			if (i >= this.l)
			{
				return null;
			}
			index = 0;
			for (FJ fj = this.bq; fj != null; fj = fj.f)
			{
				if (i == index)
					return fj.x;
				++index;
			}
			return null;
		}

		/// <summary>
		/// Index of the first match from the head, or -1. A null o matches only stored nulls;
		/// otherwise a node matches by reference or when Fcr.T accepts the pair. Example: for [x,
		/// null, y], IndexOf(null) returns 1.
		/// </summary>
		public virtual int IndexOf(object o)
		{
			int i = 0;
			for (FJ fj = this.bq; fj != null; fj = fj.f)
			{
				if (fj.x == null)
				{
					if (o == null)
						return i;
				}
				else if (fj.x == o || Fcr.T<object, object>(fj.x, o, 295, 343))
					return i;
				++i;
			}
			return -1;
		}

		public virtual FJ f
		{
			get
			{
				return bq;
			}
		}

		public virtual FJ w
		{
			get
			{
				return br;
			}
		}

		public virtual FJ c(FJ fj)
		{
			return fj.f;
		}

		public virtual FJ N(FJ fj)
		{
			return fj.w;
		}

		/// <summary>
		/// Next node, wrapping from the tail to the head, so repeated steps never end on a
		/// non-empty list.
		/// </summary>
		public virtual FJ o(FJ fj)
		{
			if (fj.f != null)
				return fj.f;
			return this.bq;
		}

		/// <summary>
		/// Previous node, wrapping from the head to the tail.
		/// </summary>
		public virtual FJ D(FJ fj)
		{
			if (fj.w != null)
				return fj.w;
			return this.br;
		}

		public virtual object m(FJ fj)
		{
			return fj.x;
		}

		public virtual void D(FJ fj, object o)
		{
			fj.x = o;
		}

		/// <summary>
		/// Removes only the first matching node, as found by t.
		/// </summary>
		public virtual bool Remove(object o)
		{
			FJ fj = this.t(o);
			if (fj != null)
			{
				this.u(fj);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes every element c contains and reports whether the count changed; c is wrapped in
		/// YA when it is not already a Yc.
		/// </summary>
		public virtual bool x(un c)
		{
			int num = this.l;
			Yc yc = c is Yc ? (Yc)c : new YA(c);
			FJ fj = this.bq;
			while (fj != null)
			{
				if (yc.Contains(fj.M))
					this.u(fj);
				// Stepping on from a node that u just removed works because u leaves that node's
				// links untouched.
				fj = fj.J();
			}
			return num != this.l;
		}

		/// <summary>
		/// Keeps only elements c contains, using the same walk as x.
		/// </summary>
		public virtual bool Y(un c)
		{
			int num = this.l;
			Yc yc = c is Yc ? (Yc)c : new YA(c);
			FJ fj = this.bq;
			while (fj != null)
			{
				if (!yc.Contains(fj.M))
					this.u(fj);
				fj = fj.J();
			}
			return num != this.l;
		}

		/// <summary>
		/// Unlinks node, which must belong to this list, by pointing its neighbours (or head and
		/// tail) past it; its own f and w are kept, and its value is returned. A single-node list
		/// ends with both ends null.
		/// </summary>
		public virtual object u(FJ node)
		{
			if (node == bq)
				bq = node.f;
			else
				node.w.f = node.f;
			if (node == br)
				br = node.w;
			else
				node.f.w = node.w;
			++bt;
			--bp;
			return node.x;
		}

		/// <summary>
		/// Removes the cursor's current node; i must be a TV or the cast throws
		/// InvalidCastException. The cursor still points at the removed node, whose links still
		/// lead onward.
		/// </summary>
		public virtual object RemoveAt(Fp i)
		{
			return this.u(((Ft.TV)i).f);
		}

		public virtual Fp o()
		{
			return new Ft.TV(this);
		}

		public virtual up x()
		{
			return new Ft.Tj(this, this.bq);
		}

		public virtual Ol Y()
		{
			return new Ft.Tr(this, 0, this.bq);
		}

		public virtual bool Contains(object o)
		{
			return this.t(o) != null;
		}

		/// <summary>
		/// True when every element of c is found; each lookup scans this whole list, and an empty c
		/// gives true.
		/// </summary>
		public virtual bool A(un c)
		{
			up u = c.x();
			while (u.J)
			{
				object o = u.M();
				if (!this.Contains(o))
					return false;
			}
			return true;
		}

		/// <summary>
		/// First node whose value matches o under the IndexOf rule, or null.
		/// </summary>
		public virtual FJ t(object o)
		{
			for (FJ fj = this.bq; fj != null; fj = fj.f)
			{
				if (fj.x == null)
				{
					if (o == null)
						return fj;
				}
				else if (fj.x == o || Fcr.T<object, object>(fj.x, o, 912, 992))
					return fj;
			}
			return null;
		}

		/// <summary>
		/// The loop handles every node before the tail, each followed by the ',' call; the tail is
		/// written last with no trailing separator, and an empty list (head and tail both null)
		/// writes no element before the closing ']'.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(80);
			np.l<StringBuilder>(stringBuilder, '[', 'Ħ', 262);
			FJ fj = this.bq;
			while (true)
			{
				if (fj != this.br)
				{
					Fcd.D<object, StringBuilder>(stringBuilder, fj.x, 776, '̈');
					np.l<StringBuilder>(stringBuilder, ',', '\u0090', 176);
					fj = fj.f;
				}
				else
					break;
			}
			if (this.br != null)
				Fcd.D<object, StringBuilder>(stringBuilder, this.br.x, 57, '9');
			stringBuilder.Append(']');
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Snapshot of the values in head-to-tail order.
		/// </summary>
		public virtual object[] A()
		{
			object[] objArray = new object[this.l];
			int num = 0;
			for (FJ fj = this.bq; fj != null; fj = fj.f)
			{
				objArray[num] = fj.x;
				++num;
			}
			return objArray;
		}

		/// <summary>
		/// When Fts.D of a is below the count, a is replaced by the array ui.N builds for bp slots;
		/// if Fts.D reports more than were written, the slot just after the last element is set to
		/// null.
		/// </summary>
		public virtual System.Array M(System.Array a)
		{
			if (Fts.D<System.Array>(a, 548, 618) < bp)
				a = ui.N(eA.M<System.Type>(bh.M<object>(a, 235, 232), 140, 129), bp);
			int num = 0;
			for (FJ fj = bq; fj != null; fj = fj.f)
			{
				Oi.PM.M<System.Array, object>(a, fj.x, num, 470, 'Ơ');
				++num;
			}
			if (Fts.D<System.Array>(a, 659, 733) > num)
				a.SetValue(null, num);
			return a;
		}

		/// <summary>
		/// Reverses in place by swapping each node's f and w, then stepping through w, which now
		/// holds the old next; finally head and tail trade places. Example: a, b, c becomes c, b, a
		/// with no new nodes.
		/// </summary>
		public virtual void b()
		{
			FJ fj2,
			fj = bq;
			while (fj != null)
			{
				fj2 = fj.f;
				fj.f = fj.w;
				fj.w = fj2;
				fj = fj.w;
			}
			fj2 = bq;
			bq = br;
			br = fj2;
			++bt;
		}

		/// <summary>
		/// Orders the values, not the nodes: links stay as they are, only x fields are rewritten,
		/// and bt does not change. Zero or one element returns at once.
		/// </summary>
		public virtual void e(IComparer ad)
		{
			if (bp <= 1)
				return;
			// Two elements with a comparer need one comparison and at most one swap; with a null
			// comparer they take the array path.
			if (bp == 2 && ad != null)
			{
				if (ad.Compare(bq.x, br.x) > 0)
				{
					object obj = bq.x;
					bq.x = br.x;
					br.x = obj;
				}
				return;
			}
			// Copies the values out, passes them with the comparer to Fr.R, then writes them back
			// in node order.
			object[] arr = A();
			Fr.R((System.Array)arr, ad);
			int num = 0;
			for (FJ fj = bq; fj != null; fj = fj.f)
			{
				fj.x = arr[num];
				++num;
			}
		}

		public virtual void i()
		{
			this.e((IComparer)null);
		}

		/// <summary>
		/// Moves all of o's nodes onto this list's end without walking them and leaves o empty;
		/// both lists' bt grow. An empty o changes nothing.
		/// </summary>
		public virtual void H(Ft o)
		{
			if (o.bp <= 0)
				return;
			if (bq == null)
			{
				bq = o.bq;
				br = o.br;
			}
			else if (o.bq != null)
			{
				br.f = o.bq;
				o.bq.w = br;
				br = o.br;
			}
			bp += o.bp;
			o.bq = o.br = null;
			o.bp = 0;
			++o.bt;
			++bt;
		}

		private FJ Q(object a)
		{
			return new FJ(a);
		}

		/// <summary>
		/// Inserts c's values at position i; i may be 0 on an empty list, otherwise r requires 0
		/// &lt;= i &lt; l. With no node or the tail at i, all values are appended; otherwise each
		/// goes after at and at moves onto it, keeping c's order. Example: [a, b, c], i = 0, c =
		/// [p, q] gives [a, p, q, b, c]. Returns true when c has any element.
		/// </summary>
		public virtual bool x(int i, un c)
		{
			FJ at = (i == 0 && bp == 0) ? null : this.r(i);
			if (at == null || at.f == null)
			{
				up ValIter = c.x();
				while (ValIter.J)
					this.Add(ValIter.M());
			}
			else
			{
				up SrcIter = c.x();
				while (SrcIter.J)
					at = this.X(SrcIter.M(), at);
			}
			return !c.t;
		}

		/// <summary>
		/// Node at index i, walking from the nearer end; outside 0..bp-1 it throws
		/// IndexOutOfRangeException. Example: with 10 elements and i = 7, 7 &gt; 5, so the walk
		/// starts at the tail (index 9) and steps back twice.
		/// </summary>
		public FJ r(int i)
		{
			if (i < 0 || i >= bp)
				throw new System.IndexOutOfRangeException(zt.Tha.M(i, 358, 259));
			if (i <= bp / 2)
			{
				FJ fj = this.bq;
				while (i > 0)
				{
					--i;
					fj = fj.f;
				}
				return fj;
			}
			int index = bp - 1;
			FJ node = this.br;
			while (index > i)
			{
				--index;
				node = node.w;
			}
			return node;
		}

		/// <summary>
		/// Last index of o, scanning back from the tail under the IndexOf match rule; -1 when
		/// absent.
		/// </summary>
		public virtual int B(object o)
		{
			int num = bp - 1;
			for (FJ fj = this.br; fj != null; fj = fj.w)
			{
				if (fj.x == null)
				{
					if (o == null)
						return num;
				}
				else if (fj.x == o || Fcr.T<object, object>(fj.x, o, 417, 465))
					return num;
				--num;
			}
			return -1;
		}

		/// <summary>
		/// Replaces the value at i and returns the old one; nodes and bt are unchanged.
		/// </summary>
		public virtual object Y(int i, object o)
		{
			FJ r = this.r(i);
			object value = r.x;
			r.x = o;
			return value;
		}

		public virtual object Remove(int i)
		{
			return this.u(this.r(i));
		}

		/// <summary>
		/// List iterator placed before index i. For i equal to a non-zero count it is built one
		/// step back on the tail and advanced with M, which also records the tail as last returned.
		/// Example: with 3 elements and i = 3, it starts at index 2 on the tail and M leaves it at
		/// index 3 with no next node.
		/// </summary>
		public virtual Ol I(int i)
		{
			if (i == bp)
			{
				if (bp == 0)
					return new Ft.Tr(this, 0, null);
				Ol iterator = new Ft.Tr(this, i - 1, this.br);
				iterator.M();
				return iterator;
			}
			return new Ft.Tr(this, i, this.r(i));
		}

		public virtual object C(int i)
		{
			return this.r(i).x;
		}

		/// <summary>
		/// Inserts o so it ends up at index i; i equal to l appends, and any other i must be valid
		/// for r.
		/// </summary>
		public virtual void A(int i, object o)
		{
			if (i == bp)
				this.P(o);
			else
				this.f(o, this.r(i));
		}

		/// <summary>
		/// Sub-ranges are not supported; this always throws NotSupportedException.
		/// </summary>
		public virtual uO M(int i, int j)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Equal to any uO of the same count whose values match in order, by reference or when the
		/// other value is non-null and Fcr.T accepts it; a null in the other list matches only a
		/// null here.
		/// </summary>
		public override bool Equals(object o)
		{
			if (!(o is uO))
				return false;
			if (o == this)
				return true;
			uO uOVal = (uO)o;
			if (uOVal.l != bp)
				return false;
			FJ fj = this.bq;
			up ValIter = ((un)uOVal).x();
			while (ValIter.J)
			{
				object potVal = ValIter.M();
				if (fj.x != potVal)
				{
					if (potVal == null || !Fcr.T<object, object>(potVal, fj.x, 4, 116))
						return false;
				}
				fj = fj.f;
			}
			return true;
		}

		/// <summary>
		/// Starts at 1 and for each value multiplies by 31 and adds its Fxc.M hash, with nulls
		/// adding 0. Example: hashes 2 then 3 give 1*31+2 = 33, then 33*31+3 = 1026.
		/// </summary>
		public override int GetHashCode()
		{
			int num = 1;
			for (FJ fj = this.bq; fj != null; fj = fj.J())
			{
				object o = fj.x;
				num = num * 31 + (o == null ? 0 : Fxc.M<object>(o, 718, 758));
			}
			return num;
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public virtual void CopyTo(System.Array array, int index)
		{
			ub.Q((un)this, array, index);
		}

		public object I
		{
			get
			{
				return this;
			}
		}

		public bool E
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Adapts the x iterator to the generic enumerator through ub.hT.
		/// </summary>
		public System.Collections.Generic.IEnumerator<object> GetEnumerator() => new ub.hT<object>(this.x());

		void System.Collections.Generic.ICollection<object>.Add(
		  object item)
		{
			this.Add(item);
		}

		public void CopyTo(object[] array, int index)
		{
			this.CopyTo((System.Array)array, index);
		}

		bool System.Collections.Generic.ICollection<object>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the appended value's index, the new count minus one.
		/// </summary>
		int IList.Add(object value) { Add(value); return l - 1; }

		public void Insert(int index, object value) { A(index, value); }

		void IList.Remove(object value) { Remove(value); }

		void IList.RemoveAt(int index) { Remove(index); }

		object IList.this[int index]
		{
			get { return this.C(index); }
			set { this.Y(index, value); }
		}

		bool IList.IsReadOnly => false;

		public bool g
		{
			get
			{
				return false;
			}
		}

		void System.Collections.Generic.IList<object>.Insert(
		  int index,
		  object item)
		{
			this.Insert(index, item);
		}

		void System.Collections.Generic.IList<object>.RemoveAt(
		  int index)
		{
			this.Remove(index);
		}

		[System.Runtime.CompilerServices.IndexerName("R")]
		public object this[int index]
		{
			get
			{
				return this.C(index);
			}
			set
			{
				this.Y(index, value);
			}
		}

		internal sealed partial class Tj : up
		{
			/// <summary>
			/// Forward iterator: bv is the next node to return, N the list, and l the bt value it
			/// expects.
			/// </summary>
			internal Tj(Ft list, FJ start)
			{
				bv = start;
				N = list;
				this.l = list.bt;
			}

			/// <summary>
			/// Throws bj when the list's bt differs from the snapshot, meaning the list changed
			/// outside this iterator.
			/// </summary>
			private void f()
			{
				if (this.l != this.N.bt)
					throw new bj();
			}

			public bool HasNext
			{
				get
				{
					this.f();
					return this.bv != null;
				}
			}

			/// <summary>
			/// Removes the node just before bv, or the tail once bv has run off the end, then takes
			/// the new bt so the iterator stays usable; with nothing before bv it throws
			/// InvalidOperationException.
			/// </summary>
			public void e()
			{
				this.f();
				if (this.bv == null)
				{
					if (this.N.br != null)
					{
						this.N.u(this.N.br);
						this.l = this.N.bt;
						return;
					}
					throw new System.InvalidOperationException();
				}
				if (this.bv.w != null)
				{
					this.N.u(this.bv.w);
					this.l = this.N.bt;
					return;
				}
				throw new System.InvalidOperationException();
			}

			/// <summary>
			/// Returns bv's value and moves bv on; past the end it throws
			/// InvalidOperationException.
			/// </summary>
			public object M()
			{
				this.f();
				if (this.bv == null)
					throw new System.InvalidOperationException();
				object value = this.bv.M;
				this.bv = this.bv.J();
				return value;
			}
		}

		internal sealed partial class Tr : Ol
		{
			/// <summary>
			/// List iterator: f is the list, bw the index of the next element, v the next node
			/// (null past the end), N the node returned last (null when none), and w the expected
			/// bt.
			/// </summary>
			internal Tr(Ft list, int index, FJ next)
			{
				f = list;
				bw = index;
				v = next;
				w = list.bt;
			}

			private void l()
			{
				if (this.w != this.f.bt)
					throw new bj();
			}

			/// <summary>
			/// Replaces the value of the node returned last; without one it throws
			/// InvalidOperationException.
			/// </summary>
			public void e(object value)
			{
				this.l();
				if (this.N == null)
					throw new System.InvalidOperationException();
				this.N.M = value;
			}

			/// <summary>
			/// Inserts value just before the cursor, appending when v is null; bw grows so the next
			/// call still returns the same element, and N is cleared so e cannot follow.
			/// </summary>
			public void j(object value)
			{
				this.l();
				if (this.v == null)
					this.f.Add(value);
				else
					this.f.f(value, this.v);
				this.w = this.f.bt;
				++this.bw;
				this.N = null;
			}

			public void e()
			{
				this.l();
				if (this.N == null)
					throw new System.InvalidOperationException();
				if (this.N.f == this.v)
					--this.bw;
				else if (this.N == this.v)
					this.v = this.N.f;
				this.f.u(this.N);
				this.N = null;
				this.w = this.f.bt;
			}

			public int B()
			{
				this.l();
				return this.bw - 1;
			}

			/// <summary>
			/// Steps back: from past the end to the tail, otherwise to v's previous node; that node
			/// becomes both v and N and bw drops by one. At the start or on an empty list it throws
			/// InvalidOperationException.
			/// </summary>
			public object I()
			{
				this.l();
				if (this.v == null)
				{
					this.v = this.f.br;
					if (this.v == null)
						throw new System.InvalidOperationException();
					this.N = this.v;
					--this.bw;
					return this.v.x;
				}
				if (this.v.w == null)
					throw new System.InvalidOperationException();
				this.v = this.v.w;
				this.N = this.v;
				--this.bw;
				return this.v.x;
			}

			public int C()
			{
				this.l();
				return this.bw;
			}

			/// <summary>
			/// Returns v's value, records v as N, then advances v and bw.
			/// </summary>
			public object M()
			{
				this.l();
				if (this.v == null)
					throw new System.InvalidOperationException();
				object value = this.v.M;
				this.N = this.v;
				++this.bw;
				this.v = this.v.J();
				return value;
			}

			public bool HasPrevious
			{
				get
				{
					this.l();
					if (this.v != null)
						return this.v.w != null;
					// Past the end a previous element exists exactly when the list has a tail.
					return this.f.br != null;
				}
			}

			public bool HasNext
			{
				get
				{
					this.l();
					return this.v != null;
				}
			}
		}

		public partial class TV : Fp
		{
			/// <summary>
			/// Cursor over the list: f is the current node, starting at the head, and l turns false
			/// once f moves past either end.
			/// </summary>
			protected internal TV(Ft list)
			{
				bx = list;
				this.o();
			}

			public virtual bool l
			{
				get
				{
					return f != null;
				}
			}

			/// <summary>
			/// Moves f to the next node; with f already null it throws NullReferenceException.
			/// </summary>
			public virtual void D()
			{
				f = f.f;
			}

			public virtual void S()
			{
				f = f.w;
			}

			public virtual void o()
			{
				f = bx.bq;
			}

			public virtual void T()
			{
				f = bx.br;
			}

			/// <summary>
			/// Reports the list's count, not the cursor's position.
			/// </summary>
			public virtual int v
			{
				get
				{
					return bx.bp;
				}
			}

			public virtual object C
			{
				get
				{
					return f.x;
				}
			}
		}
	}
}
