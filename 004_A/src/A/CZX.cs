/*
 * Maps keys to values in a red-black binary search tree, ordered by an optional IComparer or else
 * by the keys' own IComparable. Lookups walk down from the root cep with Compare. Puts add a red
 * node and rebalance with FixAfterInsert, and removals splice one node out with DeleteEntry and
 * rebalance with FixAfterDelete; both rebalancers use the rotations XL and EL. The count cer is
 * kept alongside the tree. The key, value and entry views read the live count, while their
 * iterators gather a list of nodes when created and remove through the map.
 */
using System;
namespace A
{
	internal class CZX : EJX, System.ICloneable, ZZX
	{
		public virtual object LL()
		{
			// FirstEntry needs a non-null start, so an empty map is checked first and yields null.
			CZX.TZX entry = cep == null ? null : FirstEntry(cep);
			return entry == null?null:entry.O;
		}
		public override int K()
		{
			return cer;
		}
		public override bool I(System.Object key)
		{
			// A failed comparison, such as a key that isn't IComparable when no comparer is set,
			// is reported as not contained instead of thrown.
			try
			{
				return W(key) != null;
			}
			catch (System.InvalidCastException)
			{
				return false;
			}
			catch (System.ArgumentException)
			{
				return false;
			}
		}
		/// <summary>
		/// The tree is ordered by key only, so every node is visited through an explicit stack; a
		/// null value matches a stored null through the == test.
		/// </summary>
		public override bool Q(System.Object value)
		{
			CZX.TZX root = cep;
			if (root == null)
			{
				return false;
			}
			XFL stack = new XFL(16);
			stack.H(root);
			while (!stack.U)
			{
				CZX.TZX p = (CZX.TZX) stack.XM(stack.Count - 1);
				if (value == p.K || (value != null && value.Equals(p.K)))
				{
					return true;
				}

				CZX.TZX leftChild = p.J();
				if (leftChild != null)
				{
					stack.H(leftChild);
				}

				CZX.TZX rightChild = p.L();
				if (rightChild != null)
				{
					stack.H(rightChild);
				}
			}
			return false;
		}
		public override System.Object H(System.Object key)
		{
			EZX x = W(key);
			return x == null?null:x.K;
		}
		/// <summary>
		/// Binary search from the root: smaller keys go left, larger keys go right, and a
		/// comparison of zero returns that node; null means the key is absent.
		/// </summary>
		internal CZX.TZX W(System.Object key)
		{
			CZX.TZX p = cep;
			while (p != null)
			{
				int cmp = Compare(key, p.O);
				if (cmp < 0)
					p = OL(p);
				else if (cmp > 0)
					p = KL(p);
				else
					return p;
			}
			return null;
		}
		public virtual object ML()
		{
			CZX.TZX p = cep;
			p = LastEntry(p);
			return p == null?null:p.O;
		}
		/// <summary>
		/// The key and value views are created once and cached, while R builds a new entry view on
		/// each call.
		/// </summary>
		public override PJX F()
		{
			if (cdp == null)
				cdp = new CZX.KeySet(this);
			return cdp;
		}
		public override PFL U()
		{
			if (cdq == null)
				cdq = new CZX.ValueCollection(this);
			return cdq;
		}
		public override PJX R()
		{
			return new CZX.EntrySet(this);
		}
		/// <summary>
		/// Replaces the value in place and returns the old one when the key exists; otherwise adds
		/// a node, bumps the count and returns null, so null also comes back when an existing key
		/// held null.
		/// </summary>
		public override System.Object V(System.Object key, System.Object value)
		{
			CZX.TZX t = W(key);
			if (t != null)
			{
				System.Object oldValue = t.K;
				t.T(value);
				return oldValue;
			}
			AddEntry(new CZX.TZX(key, value, null, null, null, true));
			cer++;
			return null;
		}
		public override System.Object S(System.Object o)
		{
			CZX.TZX p = W(o);
			if (p != null)
			{
				System.Object oldValue = p.K;
				IL(p);
				return oldValue;
			}
			return null;
		}
		/// <summary>
		/// Removes a node that is in the tree and keeps cer in step; the returned node is the one
		/// physically unlinked, which may differ from p.
		/// </summary>
		internal System.Object IL(CZX.TZX p)
		{
			CZX.TZX ret = DeleteEntry(p);
			--cer;
			return ret;
		}
		public override void  G()
		{
			cep = null;
			cer = 0;
		}
		public override object Clone()
		{
			// The copy keeps the comparer but starts from an empty tree and a zero count before D
			// is called with this map, so it does not hold this map's root.
			CZX copy = (CZX) base.Clone();
			copy.comparer = comparer;
			copy.cep = null;
			copy.cer = 0;
			copy.D(this);
			return copy;
		}
		/// <summary>
		/// FixAfterDelete uses this to give the sibling its parent's color.
		/// </summary>
		public virtual void W(CZX.TZX t, bool newRed)
		{
			if (newRed)
				SetRed(t);
			else
				SetBlack(t);
		}
		public virtual System.Collections.IComparer WL()
		{
			return comparer;
		}
		public CZX()
		{
			// A null comparer makes Compare cast keys to IComparable.
			cer = 0;
			comparer = null;
		}
		public CZX(System.Collections.IComparer c)
		{
			comparer = c;
			cer = 0;
		}
		public CZX(JJX m)
		{
			cer = 0;
			comparer = null;
			D(m);
		}
		public CZX(ZZX m):this(m.WL())
		{
			D(m);
		}
		
		private void AddEntry(CZX.TZX t)
		{
			// The first node becomes the root directly; every later node is placed as a leaf and
			// then rebalanced.
			if (cep == null)
			{
				cep = t;
				return;
			}
			InsertEntry(t);
			FixAfterInsert(t);
		}
		
		private void InsertEntry(CZX.TZX t)
		{
			CZX.TZX parent = null;
			CZX.TZX p = cep;
			while (p != null)
			{
				parent = p;
				// Keys comparing equal go right, so a duplicate is ordered after the existing key;
				// V only reaches this for keys W did not find.
				if (Compare(t, p) >= 0)
					p = KL(p);
				else
					p = OL(p);
			}
			t.M(parent);
			if (parent == null)
				cep = t;
			else if (Compare(t, parent) >= 0)
				parent.L(t);
			else
				parent.W(t);
		}
		
		/// <summary>
		/// Rotates right around p: its left child l takes p's place under p's parent, l's right
		/// subtree becomes p's left subtree, and p becomes l's right child. In-order key order is
		/// unchanged, and a null p or a missing left child makes it a no-op.
		/// </summary>
		public virtual void  XL(CZX.TZX p)
		{
			if (p == null)
				return;
			CZX.TZX l = OL(p);
			if (l == null)
				return;
			p.W(KL(l));
			if (KL(l) != null)
				KL(l).M(p);
			l.M(ParentOf(p));
			if (ParentOf(p) == null)
				cep = l;
			else if (p == KL(ParentOf(p)))
				ParentOf(p).L(l);
			else
				ParentOf(p).W(l);
			l.L(p);
			p.M(l);
		}
		
		private CZX.TZX DeleteEntry(CZX.TZX t)
		{
			// A node with two children is not unlinked itself. Its in-order successor, which has
			// no left child, gives it its key and value and is removed instead. For example,
			// deleting 5 from a node whose subtrees hold 3 and 6, 8 leaves 6 in that node and
			// unlinks the node that held 6.
			if (OL(t) != null && KL(t) != null)
			{
				CZX.TZX s = Successor(t);
				t.W(s.O);
				t.T(s.K);
				t = s;
			}
			
			// The node now has at most one child, which is spliced into its place; removing a
			// black node shortens the black height on that path, so the fix-up starts at the
			// child.
			CZX.TZX child = OL(t) != null ? OL(t) : KL(t);
			if (child != null)
			{
				child.M(ParentOf(t));
				if (ParentOf(t) == null)
					cep = child;
				else if (t == OL(ParentOf(t)))
					ParentOf(t).W(child);
				else
					ParentOf(t).L(child);
				if (IsBlack(t))
					FixAfterDelete(child);
			}
			else if (t.W())
				cep = null;
			else
			{
				// A childless non-root node is fixed up while still attached, standing for the
				// spot that is short one black, and only then detached from its parent.
				if (IsBlack(t))
					FixAfterDelete(t);
				if (ParentOf(t) != null)
				{
					if (OL(ParentOf(t)) == t)
						ParentOf(t).W(null);
					else if (KL(ParentOf(t)) == t)
						ParentOf(t).L(null);
					t.M(null);
				}
			}
			return t;
		}
		
		/// <summary>
		/// Repairs an extra black at x by moving up or rotating until x is red or the root, then
		/// colors x black. A red sibling is first recolored and rotated so the sibling is black. If
		/// both of the sibling's children are black, the sibling turns red and the shortfall moves
		/// to the parent. Otherwise a rotation makes the far child red if needed, the sibling takes
		/// the parent's color, parent and far child turn black, and a rotation at the parent ends
		/// the loop by setting x to the root.
		/// </summary>
		private void FixAfterDelete(CZX.TZX x)
		{
			while (x != cep && IsBlack(x))
			{
				if (x == OL(ParentOf(x)))
				{
					CZX.TZX sib = KL(ParentOf(x));
					if (IsRed(sib))
					{
						SetBlack(sib);
						SetRed(ParentOf(x));
						EL(ParentOf(x));
						sib = KL(ParentOf(x));
					}
					if (IsBlack(OL(sib)) && IsBlack(KL(sib)))
					{
						SetRed(sib);
						x = ParentOf(x);
					}
					else
					{
						if (IsBlack(KL(sib)))
						{
							SetBlack(OL(sib));
							SetRed(sib);
							XL(sib);
							sib = KL(ParentOf(x));
						}
						W(sib, IsRed(ParentOf(x)));
						SetBlack(ParentOf(x));
						SetBlack(KL(sib));
						EL(ParentOf(x));
						x = cep;
					}
				}
				else
				{
					// Mirror of the branch above, with left and right swapped.
					CZX.TZX sib = OL(ParentOf(x));
					if (IsRed(sib))
					{
						SetBlack(sib);
						SetRed(ParentOf(x));
						XL(ParentOf(x));
						sib = OL(ParentOf(x));
					}
					if (IsBlack(OL(sib)) && IsBlack(KL(sib)))
					{
						SetRed(sib);
						x = ParentOf(x);
					}
					else
					{
						if (IsBlack(OL(sib)))
						{
							SetBlack(KL(sib));
							SetRed(sib);
							EL(sib);
							sib = OL(ParentOf(x));
						}
						W(sib, IsRed(ParentOf(x)));
						SetBlack(ParentOf(x));
						SetBlack(OL(sib));
						XL(ParentOf(x));
						x = cep;
					}
				}
			}
			SetBlack(x);
		}
		
		/// <summary>
		/// Rotates left around p, the mirror of XL: its right child r takes p's place, r's left
		/// subtree becomes p's right subtree, and p becomes r's left child.
		/// </summary>
		public virtual void  EL(CZX.TZX p)
		{
			if (p == null)
				return ;
			CZX.TZX r = KL(p);
			if (r == null)
				return ;
			p.L(OL(r));
			if (OL(r) != null)
				OL(r).M(p);
			r.M(ParentOf(p));
			if (ParentOf(p) == null)
				cep = r;
			else
				if (OL(ParentOf(p)) == p)
				ParentOf(p).W(r);
			else
				ParentOf(p).L(r);
			r.W(p);
			p.M(r);
		}
		
		/// <summary>
		/// These accessors accept null, so the fix-ups can ask about children, parents and colors
		/// of missing nodes without checks.
		/// </summary>
		internal static CZX.TZX OL(CZX.TZX P)
		{
			if (P == null)
				return null;
			else
				return P.J();
		}
		
		internal static CZX.TZX KL(CZX.TZX P)
		{
			if (P == null)
				return null;
			else
				return P.L();
		}
		
		private static CZX.TZX ParentOf(CZX.TZX P)
		{
			if (P == null)
				return null;
			else
				return P.Q();
		}
		
		private static bool IsRed(CZX.TZX P)
		{
			
			// Null children count as black in the fix-ups, so this returns false and IsBlack
			// below returns true for null.
			return (P != null && P.I());
		}
		
		private static bool IsBlack(CZX.TZX P)
		{
			
			return (P == null || P.M());
		}
		
        /// <summary>
        /// Finds the next larger key: the leftmost node of the right subtree if there is one, else
        /// the first ancestor reached from its left side, or null for the largest key.
        /// </summary>
        private static CZX.TZX Successor(CZX.TZX t)
        {
            CZX.TZX r = t.L();
            if (r != null)
            {
                return FirstEntry(r);
            }
            CZX.TZX a = t.Q();
            CZX.TZX b = t;
            while (a != null && b == a.L())
            {
                b = a;
                a = a.Q();
            }
            return a;
        }
		private static CZX.TZX LastEntry(CZX.TZX P)
		{
			while (KL(P) != null)
			{
				P = KL(P);
			}
			return P;
		}
		private static CZX.TZX FirstEntry(CZX.TZX P)
		{
			// Unlike LastEntry, this needs a non-null start.
			while (P.J() != null)
			{
				P = P.J();
			}
			return P;
		}

        private int Compare(CZX.TZX P, CZX.TZX O)
        {
            return Compare(P.O, O.O);
        }
        private int Compare(System.Object key1, System.Object key2)
        {
            // Two nodes are compared by their keys. Otherwise the comparer decides, or, when none
            // is set, key1 is cast to IComparable, which throws InvalidCastException for other
            // types.
            if (key1 is CZX.TZX && key2 is CZX.TZX)
            {
                CZX.TZX a = (CZX.TZX)key1;
                CZX.TZX b = (CZX.TZX)key2;
                return Compare(a, b);
            }

            if (comparer != null)
                return comparer.Compare(key1, key2);
            else
                return ((System.IComparable)key1).CompareTo(key2);
        }
		private void  FixAfterInsert(CZX.TZX P)
		{
			// The new node is colored red. While its parent is red, a red uncle means recoloring
			// and moving two levels up. A black uncle means first rotating an inner grandchild to
			// the outside, then recoloring and rotating at the grandparent. The root is blackened
			// at the end.
			SetRed(P);
			while (P != null && P != cep && IsRed(ParentOf(P)))
			{
				if (ParentOf(P) == OL(ParentOf(ParentOf(P))))
				{
					CZX.TZX y = KL(ParentOf(ParentOf(P)));
					if (IsRed(y))
					{
						SetBlack(ParentOf(P));
						SetBlack(y);
						SetRed(ParentOf(ParentOf(P)));
						P = ParentOf(ParentOf(P));
					}
					else
					{
						if (P == KL(ParentOf(P)))
						{
							P = ParentOf(P);
							EL(P);
						}
						SetBlack(ParentOf(P));
						SetRed(ParentOf(ParentOf(P)));
						XL(ParentOf(ParentOf(P)));
					}
				}
				else
				{
					CZX.TZX y = OL(ParentOf(ParentOf(P)));
					if (IsRed(y))
					{
						SetBlack(ParentOf(P));
						SetBlack(y);
						SetRed(ParentOf(ParentOf(P)));
						P = ParentOf(ParentOf(P));
					}
					else
					{
						if (P == OL(ParentOf(P)))
						{
							P = ParentOf(P);
							XL(P);
						}
						SetBlack(ParentOf(P));
						SetRed(ParentOf(ParentOf(P)));
						EL(ParentOf(ParentOf(P)));
					}
				}
			}
			SetBlack(cep);
		}
		private static void  SetBlack(CZX.TZX P)
		{
			if (P != null)
				P.H();
		}
		
		private static void  SetRed(CZX.TZX p)
		{
			if (p != null)
				p.P();
		}
		/// <summary>
		/// The value view's Contains runs the linear value search, and its iterator maps each entry
		/// to that entry's value.
		/// </summary>
		private class ValueCollection : ZFL
		{
			private readonly CZX map;
			internal ValueCollection(CZX map)
			{
				this.map = map;
			}
			public override bool Contains(object o)
			{
				return map.Q(o);
			}
			public override ZB DL()
			{
				return new ValueCollection.ValueIterator(new CZX.EntryIterator(map, map.cep));
			}
			public override int Count
			{
				get
				{
					return map.cer;
				}
			}
			private sealed class ValueIterator : EJX.LJX
			{
				public ValueIterator(CZX.EntryIterator outerGetEntryTaker) : base(outerGetEntryTaker)
				{
				}
				override public System.Object Q()
				{
					return ((EZX) W.Q()).K;
				}
			}
		}
		private class EntrySet : ZJX
		{
			private readonly CZX map;
			internal EntrySet(CZX map)
			{
				this.map = map;
			}
			public override ZB DL()
			{
				return new CZX.EntryIterator(map, map.cep);
			}
			public override int Count
			{
				get
				{
					return map.cer;
				}
			}
			/// <summary>
			/// Matches only when the key is present and the stored value equals the entry's value,
			/// with null equal only to null.
			/// </summary>
			public override bool Contains(object o)
			{
				if (o is EZX)
				{
					EZX entry = (EZX) o;
					EZX p = map.W(entry.O);
					if (p != null)
					{
						object k = entry.K;
						object v = p.K;
						return k == null?v == null:k.Equals(v);
					}
				}
				return false;
			}
		}
		private class KeySet : ZJX
		{
			private readonly CZX map;
			internal KeySet(CZX map)
			{
				this.map = map;
			}
			public override ZB DL()
			{
				return new CZX.KeySet.KeyIterator(new CZX.EntryIterator(map, map.cep));
			}
			public override int Count
			{
				get
				{
					return map.cer;
				}
			}
			public override bool Contains(object o)
			{
				return map.I(o);
			}
			private sealed class KeyIterator : EJX.LJX
			{
				public KeyIterator(CZX.EntryIterator outerGetEntryTaker) : base(outerGetEntryTaker)
				{
				}
				override public System.Object Q()
				{
					return ((EZX) W.Q()).O;
				}
			}
		}
		/// <summary>
		/// Tree node holding a key, a value, parent and child links, and a color bit. The child
		/// setters also set the child's parent, so callers only relink the parent's side. W(object)
		/// replaces the key, which DeleteEntry uses to move a successor's contents.
		/// </summary>
		public class TZX : EZX
		{
			public virtual CZX.TZX J()
			{
				return left;
			}
			public virtual void  W(CZX.TZX x)
			{
				left = x;
				if (x != null)
				{
					x.M(this);
				}
			}
			public virtual CZX.TZX L()
			{
				return right;
			}
			public virtual void  L(CZX.TZX x)
			{
				right = x;
				if (x != null)
				{
					x.M(this);
				}
			}
			virtual public object O
			{
				get{
				return key;
				}
				
			}
			public virtual void W(object key)
			{
				this.key = key;
			}
			virtual public object K
			{
				get{
				return value;
				}
				
			}
			public virtual CZX.TZX Q()
			{
				return parent;
			}
			public virtual void  M(CZX.TZX x)
			{
				parent = x;
			}
			public virtual bool I()
			{
				return red;
			}
			public virtual bool M()
			{
				return !red;
			}
			public virtual void  P()
			{
				red = true;
			}
			public virtual void  H()
			{
				red = false;
			}
			public virtual bool W()
			{
				return parent == null;
			}
			public virtual bool Z()
			{
				return (left == null) && (right == null);
			}
			public virtual object T(object value)
			{
				System.Object oldValue = this.value;
				this.value = value;
				return oldValue;
			}
			public override System.String ToString()
			{
				return "[ " + key + " -> " + value + " ]";
			}
			private System.Object key;
			private System.Object value;
			private CZX.TZX parent;
			private CZX.TZX left;
			private CZX.TZX right;
			private bool red;
			public TZX(System.Object key, System.Object value, CZX.TZX parent, CZX.TZX left, CZX.TZX right, bool red)
			{
				this.key = key;
				this.value = value;
				this.parent = parent;
				this.left = left;
				this.right = right;
				if (left != null)
					left.parent = this;
				if (right != null)
					right.parent = this;
				this.red = red;
			}
			public  override bool Equals(System.Object o)
			{
				return base.Equals(o);
			}
			public  override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
		/// <summary>
		/// V and IL keep this equal to the number of nodes, and G and Clone reset it to zero.
		/// </summary>
		internal int cer = 0;
		private System.Collections.IComparer comparer;
		internal CZX.TZX cep;
		/// <summary>
		/// Walks a list of nodes gathered at construction, so keys added later are not visited;
		/// removal goes through the map's IL.
		/// </summary>
		private class EntryIterator : ZB
		{

			/// <summary>
			/// Set after a removal, so removing the same element twice throws.
			/// </summary>
			private bool removed;
			private CZX.TZX current;
			private JG entries;
			private readonly CZX map;

			internal EntryIterator(CZX map, CZX.TZX root)
			{
				this.map = map;
				entries = new XFL();
				Fill(root);
			}
			private void Fill(CZX.TZX root)
			{
				// Iterative in-order walk: it descends left pushing nodes, then takes the last
				// stacked node, records it in entries and continues with that node's right
				// subtree.
				JG stack = new XFL();
				CZX.TZX node = root;
				while (!stack.U || node != null)
				{
					if (node != null)
					{
						stack.H(node);
						node = CZX.OL(node);
					}
					else
					{
						node = (CZX.TZX)stack.XM(stack.Count - 1);
						entries.H(0, node);
						node = CZX.KL(node);
					}
				}
			}

			public virtual bool T
			{
				get
				{
					return !entries.U;
				}
			}
			
			public virtual object Q()
			{
				// Each call clears the flag, so the element it returns can be removed once; it
				// throws when T reports no entries.
				if (removed)
				{
					removed = false;
				}
				if (T)
				{
                    current = (CZX.TZX)entries.XM(entries.Count - 1);
					return current;
				}
				throw new System.InvalidOperationException();
			}
			public virtual void  I()
			{
				if (removed)
					throw new System.InvalidOperationException("Iterator not moved yet or current item already removed");
				// The snapshot may hold a node whose contents moved to another node, so the live
				// node for the key is removed.
				CZX.TZX node = map.W(current.O);
				map.IL(node != null ? node : current);
				removed = true;
			}
		}
	}
}
