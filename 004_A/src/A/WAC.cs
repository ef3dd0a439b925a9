/*
 * Sorted map kept as a red-black tree of HAC nodes, ordered by the optional comparer or else by
 * the keys' IComparable. S(object) finds a key by descending from the root cep. D either replaces
 * a found value or attaches a new red node and rebalances. J and IE unlink through DeleteNode and
 * FixAfterDelete, and all rebalancing goes through the rotations CE and NE. D increments the count
 * cer and IE decrements it. The collection views read the live map but iterate an in-order list
 * taken when the iterator is built.
 */
using System;
using System.Collections;
namespace A
{
	internal class WAC:AVC, ICloneable, ZAC
	{
		/// <summary>
		/// Root node; null when empty. Rotations and deletions reassign it when a node moves into
		/// the root position.
		/// </summary>
		internal HAC cep;
		/// <summary>
		/// When null, keys are compared through IComparable.
		/// </summary>
		private IComparer comparer;
		/// <summary>
		/// Entry count, also reset by U and Clone.
		/// </summary>
		internal int cer;
		public WAC()
		{
			cer = 0;
			comparer = null;
		}
		public WAC(IComparer S)
		{
			comparer = S;
			cer = 0;
		}
		public WAC(IVC S)
		{
			cer = 0;
			comparer = null;
			H(S);
		}
		/// <summary>
		/// Takes the source's comparer, so it is in place before H(S) runs.
		/// </summary>
		public WAC(ZAC S) : this(S.BE())
		{
			H(S);
		}
		/// <summary>
		/// Right rotation: S's left child takes S's place under its parent, or as root, and S
		/// becomes that child's right child, receiving its former right subtree. Key order is
		/// unchanged; this is a no-op if either node is null.
		/// </summary>
		public virtual void CE(HAC S)
		{
			if (S == null)
			{
				return;
			}
			HAC left = KE(S);
			if (left == null)
			{
				return;
			}
			S.S(FE(left));
			if (FE(left) != null)
			{
				FE(left).L(S);
			}
			left.L(ParentOf(S));
			if (ParentOf(S) == null)
			{
				cep = left;
			}
			else
			{
				if (S == FE(ParentOf(S)))
				{
					ParentOf(S).P(left);
				}
				else
				{
					ParentOf(S).S(left);
				}
			}
			left.P(S);
			S.L(left);
		}
		/// <summary>
		/// Left rotation, the mirror of CE.
		/// </summary>
		public virtual void NE(HAC S)
		{
			if (S == null)
			{
				return;
			}
			HAC right = FE(S);
			if (right == null)
			{
				return;
			}
			S.P(KE(right));
			if (KE(right) != null)
			{
				KE(right).L(S);
			}
			right.L(ParentOf(S));
			if (ParentOf(S) == null)
			{
				cep = right;
			}
			else
			{
				if (S == KE(ParentOf(S)))
				{
					ParentOf(S).S(right);
				}
				else
				{
					ParentOf(S).P(right);
				}
			}
			right.S(S);
			S.L(right);
		}
		private void AddNode(HAC node)
		{
			if (cep == null)
			{
				cep = node;
				return;
			}
			AttachNode(node);
			FixAfterInsert(node);
		}
		/// <summary>
		/// Binary-search-tree insertion: descend left on a smaller key and right otherwise, then
		/// hang the node under the last node visited. D calls this only after S found no equal key.
		/// </summary>
		private void AttachNode(HAC node)
		{
			HAC parent = null;
			HAC current = cep;

			while (current != null)
			{
				parent = current;
				if (Compare(node, current) < 0)
				{
					current = KE(current);
				}
				else
				{
					current = FE(current);
				}
			}
			node.L(parent);
			if (parent == null)
			{
				cep = node;
			}
			else if (Compare(node, parent) < 0)
			{
				parent.S(node);
			}
			else
			{
				parent.P(node);
			}
		}
		/// <summary>
		/// A node with two children stays in place and takes its successor's key and value; the
		/// successor, which has no left child, is unlinked instead. The returned object is the node
		/// actually unlinked.
		/// </summary>
		private HAC DeleteNode(HAC node)
		{
			HAC removed;
			HAC child;
			if (KE(node) != null && FE(node) != null)
			{
				removed = Successor(node);
				node.S(removed.F);
				node.I(removed.V);
			}
			else
			{
				removed = node;
			}
			if (KE(removed) != null)
			{
				child = KE(removed);
			}
			else
			{
				child = FE(removed);
			}
			if (child != null)
			{
				child.L(ParentOf(removed));
				if (ParentOf(removed) == null)
				{
					cep = child;
				}
				else
				{
					if (removed == KE(ParentOf(removed)))
					{
						ParentOf(removed).S(child);
					}
					else
					{
						ParentOf(removed).P(child);
					}
				}
				// Removing a black node leaves its path one black short; the repair starts at the
				// child that took its place.
				if (IsBlack(removed))
				{
					FixAfterDelete(child);
				}
			}
			else
			{
				// No child and no parent means removed was the only node.
				if (removed.S())
				{
					cep = null;
				}
				else
				{
					// The fix-up runs while removed is still linked, so it can reach the parent
					// and sibling; removed is detached afterwards.
					if (IsBlack(removed))
					{
						FixAfterDelete(removed);
					}
					if (ParentOf(removed) != null)
					{
						if (removed == KE(ParentOf(removed)))
						{
							ParentOf(removed).S((HAC) null);
						}
						else
						{
							if (removed == FE(ParentOf(removed)))
							{
								ParentOf(removed).P((HAC) null);
							}
						}
						removed.L((HAC) null);
					}
				}
			}
			return removed;
		}
		/// <summary>
		/// Here node carries an extra black. Each round either turns the sibling red and moves the
		/// deficit up to the parent, or rotates a red across from the sibling's side and ends by
		/// setting node to the root. A red node reached on the way up is simply blackened at the
		/// end.
		/// </summary>
		private void FixAfterDelete(HAC node)
		{
			while (node != cep && IsBlack(node))
			{
				HAC sibling;
				if (node == KE(ParentOf(node)))
				{
					sibling = FE(ParentOf(node));
					if (IsRed(sibling))
					{
						SetBlack(sibling);
						SetRed(ParentOf(node));
						NE(ParentOf(node));
						sibling = FE(ParentOf(node));
					}
					if (IsBlack(KE(sibling)) && IsBlack(FE(sibling)))
					{
						SetRed(sibling);
						node = ParentOf(node);
					}
					else
					{
						if (IsBlack(FE(sibling)))
						{
							SetBlack(KE(sibling));
							SetRed(sibling);
							CE(sibling);
							sibling = FE(ParentOf(node));
						}
						// The sibling takes the parent's color, the parent and the far nephew turn
						// black, and rotating the parent supplies the missing black.
						this.S(sibling, IsRed(ParentOf(node)));
						SetBlack(ParentOf(node));
						SetBlack(FE(sibling));
						NE(ParentOf(node));
						node = cep;
					}
				}
				else
				{
					sibling = KE(ParentOf(node));
					if (IsRed(sibling))
					{
						SetBlack(sibling);
						SetRed(ParentOf(node));
						CE(ParentOf(node));
						sibling = KE(ParentOf(node));
					}
					if (IsBlack(KE(sibling)) && IsBlack(FE(sibling)))
					{
						SetRed(sibling);
						node = ParentOf(node);
					}
					else
					{
						if (IsBlack(KE(sibling)))
						{
							SetBlack(FE(sibling));
							SetRed(sibling);
							NE(sibling);
							sibling = KE(ParentOf(node));
						}
						this.S(sibling, IsRed(ParentOf(node)));
						SetBlack(ParentOf(node));
						SetBlack(KE(sibling));
						CE(ParentOf(node));
						node = cep;
					}
				}
			}
			SetBlack(node);
		}
		internal static HAC KE(HAC S)
		{
			if (S != null)
			{
				return S.T();
			}
			return null;
		}
		internal static HAC FE(HAC S)
		{
			if (S != null)
			{
				return S.P();
			}
			return null;
		}
		private static HAC ParentOf(HAC node)
		{
			if (node != null)
			{
				return node.Z();
			}
			return null;
		}
		private static bool IsRed(HAC node)
		{
			return ((node != null) && node.Q());
		}
		/// <summary>
		/// A null child yields true here, so callers treat a missing child as black.
		/// </summary>
		private static bool IsBlack(HAC node)
		{
			return ((node == null) || node.L());
		}
		public virtual void S(HAC S, bool P)
		{
			if (P)
			{
				SetRed(S);
			}
			else
			{
				SetBlack(S);
			}
		}
		/// <summary>
		/// Returns the leftmost node of the right subtree, or else the first ancestor reached from
		/// a left child. DeleteNode only uses the first branch, since it calls this for nodes with
		/// two children.
		/// </summary>
		private static HAC Successor(HAC node)
		{
			HAC right = node.P();
			if (right != null)
			{
				return Leftmost(right);
			}
			HAC parent = node.Z();
			while (parent != null && node == parent.P())
			{
				node = parent;
				parent = parent.Z();
			}
			return parent;
		}
		/// <summary>
		/// A null start yields null, so SE returns null on an empty map.
		/// </summary>
		private static HAC Rightmost(HAC node)
		{
			for (; FE(node) != null; )
			{
				node = FE(node);
			}
			return node;
		}
		private static HAC Leftmost(HAC node)
		{
			for (; node.T() != null; )
			{
				node = node.T();
			}
			return node;
		}
		private int Compare(HAC first, HAC second)
		{
			return Compare(first.F, second.F);
		}
		/// <summary>
		/// Without a comparer the first key is cast to IComparable, so a key type lacking it throws
		/// InvalidCastException, which Q turns into false.
		/// </summary>
		private int Compare(object first, object second)
		{
			if (first is HAC && second is HAC)
			{
				HAC firstNode = (HAC) first;
				HAC secondNode = (HAC) second;
				return Compare(firstNode, secondNode);
			}
			if (comparer == null)
			{
				return ((IComparable) first).CompareTo(second);
			}
			return comparer.Compare(first, second);
		}
		/// <summary>
		/// The new node is made red, and the loop runs while its parent is red too. With a red
		/// uncle, the parent and uncle turn black and the grandparent red, and the loop continues
		/// two levels up. With a black uncle, an inner child is first rotated outward, then the
		/// parent is blackened and the grandparent rotated, which ends the loop.
		/// </summary>
		private void FixAfterInsert(HAC node)
		{
			SetRed(node);
			for (; node != null && node != cep && IsRed(ParentOf(node)); )
			{
				if (ParentOf(node) == KE(ParentOf(ParentOf(node))))
				{
					HAC uncle = FE(ParentOf(ParentOf(node)));
					
					if (IsRed(uncle))
					{
						SetBlack(ParentOf(node));
						SetBlack(uncle);
						SetRed(ParentOf(ParentOf(node)));
						node = ParentOf(ParentOf(node));
					}
					else
					{
						if (node == FE(ParentOf(node)))
						{
							node = ParentOf(node);
							NE(node);
						}
						SetBlack(ParentOf(node));
						SetRed(ParentOf(ParentOf(node)));
						CE(ParentOf(ParentOf(node)));
					}
				}
				else
				{
					HAC uncle = KE(ParentOf(ParentOf(node)));
					if (IsRed(uncle))
					{
						SetBlack(ParentOf(node));
						SetBlack(uncle);
						SetRed(ParentOf(ParentOf(node)));
						node = ParentOf(ParentOf(node));
					}
					else
					{
						if (node == KE(ParentOf(node)))
						{
							node = ParentOf(node);
							CE(node);
						}
						SetBlack(ParentOf(node));
						SetRed(ParentOf(ParentOf(node)));
						NE(ParentOf(ParentOf(node)));
					}
				}
			}
			SetBlack(cep);
		}
		private static void SetBlack(HAC node)
		{
			if (node != null)
			{
				node.M();
			}
		}
		private static void SetRed(HAC node)
		{
			if (node != null)
			{
				node.K();
			}
		}
		public override int V()
		{
			return cer;
		}
		/// <summary>
		/// Incomparable keys, reported as InvalidCastException or ArgumentException, give false
		/// instead of an exception.
		/// </summary>
		public override bool Q(object S)
		{
			try
			{
				return this.S(S) != null;
			}
			catch (InvalidCastException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
		/// <summary>
		/// Values are unordered, so every node is checked rather than a single key path. A match is
		/// the same reference or one that S.Equals accepts, so a null S matches only a null value.
		/// </summary>
		public override bool Z(object S)
		{
			HAC root = cep;
			if (root == null)
			{
				return false;
			}
			IES stack = new IES(16);
			stack.M(root);
			while (!stack.G)
			{
				HAC current = (HAC) stack.CS(stack.Count - 1);
				if (current.V == S)
				{
					return true;
				}
				if (S != null && S.Equals(current.V))
				{
					return true;
				}
				HAC left = current.T();
				if (left != null)
				{
					stack.M(left);
				}
				HAC right = current.P();
				if (right != null)
				{
					stack.M(right);
				}
			}
			return false;
		}
		public override object M(object S)
		{
			AAC entry = this.S(S);
			if (entry != null)
			{
				return entry.V;
			}
			return null;
		}
		/// <summary>
		/// Returns the node whose key compares equal to S, or null.
		/// </summary>
		internal HAC S(object S)
		{
			HAC node = cep;
			for (; node != null; )
			{
				int result = Compare(S, node.F);
				if (result == 0)
				{
					return node;
				}
				if (result < 0)
				{
					node = KE(node);
				}
				else
				{
					node = FE(node);
				}
			}
			return null;
		}
		public virtual IComparer BE()
		{
			return comparer;
		}
		public virtual object EE()
		{
			HAC node = Leftmost(cep);
			if (node != null)
			{
				return node.F;
			}
			return null;
		}
		public virtual object SE()
		{
			HAC node = cep;
			node = Rightmost(node);
			if (node != null)
			{
				return node.F;
			}
			return null;
		}
		/// <summary>
		/// An existing key only gets its value swapped, leaving tree and count alone. A new key
		/// returns null, and so does replacing a null value.
		/// </summary>
		public override object D(object S, object P)
		{
			HAC node = this.S(S);
			if (node != null)
			{
				object previous = node.V;
				node.I(P);
				return previous;
			}
			AddNode(new HAC(S, P, null, null, null, true));
			cer++;
			return null;
		}
		/// <summary>
		/// Reads V from the node before deletion, since a node with two children has its fields
		/// overwritten with the successor's.
		/// </summary>
		public override object J(object S)
		{
			HAC node = this.S(S);
			if (node != null)
			{
				object value = node.V;
				IE(node);
				return value;
			}
			return null;
		}
		/// <summary>
		/// Returns the node DeleteNode unlinked, which may be S's successor rather than S.
		/// </summary>
		internal object IE(HAC S)
		{
			HAC removed = DeleteNode(S);
			cer--;
			return removed;
		}
		public override void U()
		{
			cep = null;
			cer = 0;
		}
		/// <summary>
		/// Root and count are reset so the copy shares no nodes with this map before H(this) runs.
		/// </summary>
		public override object Clone()
		{
			WAC copy = (WAC) base.Clone();
			copy.comparer = comparer;
			copy.cep = null;
			copy.cer = 0;
			copy.H(this);
			return copy;
		}
		/// <summary>
		/// The key view is built once and cached in cdp; G caches the value view in cdq, while W
		/// makes a new entry view on each call.
		/// </summary>
		public override QVC O()
		{
			if (cdp == null)
			{
				cdp = new KeyCollection(this);
			}
			return cdp;
		}
		public override DES G()
		{
			if (cdq == null)
			{
				cdq = new ValueCollection(this);
			}
			return cdq;
		}
		public override QVC W()
		{
			return new EntryCollection(this);
		}
		private class ValueCollection:MES
		{
			readonly WAC map;
			internal ValueCollection(WAC map)
			{
				this.map = map;
			}
			public override bool Contains(object o)
			{
				return map.Z(o);
			}
			public override HG HE()
			{
				return new ValueIterator(new NodeIterator(map, map.cep));
			}
			public override int Count
			{
				get
				{
					return map.cer;
				}
			}
			private sealed class ValueIterator:KVC
			{
				public ValueIterator(WAC.NodeIterator S):base(S)
				{
				}
				public override object Z()
				{
					return ((AAC) S.Z()).V;
				}
			}
		}
		/// <summary>
		/// The child setters S(HAC) and P(HAC) also point the child's parent link at this node,
		/// while L(HAC) sets only this node's own parent.
		/// </summary>
		public class HAC:AAC
		{
			public HAC(object S, object P, HAC L, HAC T, HAC R, bool K)
			{
				entryKey = S;
				entryValue = P;
				parent = L;
				left = T;
				right = R;
				if (T != null)
				{
					T.parent = this;
				}
				if (R != null)
				{
					R.parent = this;
				}
				red = K;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual HAC Z()
			{
				return parent;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void L(HAC S)
			{
				parent = S;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual HAC T()
			{
				return left;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(HAC S)
			{
				left = S;
				if (S != null)
				{
					S.L(this);
				}
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual HAC P()
			{
				return right;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void P(HAC S)
			{
				right = S;
				if (S != null)
				{
					S.L(this);
				}
			}
			public virtual object F
			{
				get
				{
					return entryKey;
				}
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(object S)
			{
				entryKey = S;
			}
			public virtual object V
			{
				get
				{
					return entryValue;
				}
			}
			public virtual object I(object S)
			{
				object P = entryValue;
				entryValue = S;
				return P;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool Q()
			{
				return red;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool L()
			{
				return !red;
			}
			public virtual void K()
			{
				red = true;
			}
			public virtual void M()
			{
				red = false;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool S()
			{
				return parent == null;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool R()
			{
				return (left == null) && (right == null);
			}
			public override string ToString()
			{
				return "[ " + entryKey + " -> " + entryValue + " ]";
			}
			public override bool Equals(object obj)
			{
				return base.Equals(obj);
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			object entryKey;
			object entryValue;
			HAC parent;
			HAC left;
			HAC right;
			bool red;
		}
		private class EntryCollection:ZVC
		{
			public override HG HE()
			{
				return new NodeIterator(map, map.cep);
			}
			public override int Count
			{
				get
				{
					return map.cer;
				}
			}
			/// <summary>
			/// The entry is found by key, then the values are compared; a null value matches only a
			/// null stored value, and objects that are not AAC give false.
			/// </summary>
			public override bool Contains(object o)
			{
				if (o is AAC)
				{
					AAC entry = (AAC) o;
					AAC found = map.S(entry.F);
					if (found == null)
					{
						return false;
					}
					object expected = entry.V;
					object actual = found.V;
					if (expected == null)
					{
						return (actual == null);
					}
					return expected.Equals(actual);
				}
				return false;
			}

			internal EntryCollection(WAC map)
			{
				this.map = map;
			}

			readonly WAC map;
		}
		private class KeyCollection:ZVC
		{
			private readonly WAC map;
			internal KeyCollection(WAC map)
			{
				this.map = map;
			}
			public override HG HE()
			{
				return new KeyIterator(new NodeIterator(map, map.cep));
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
				return map.Q(o);
			}
			private sealed class KeyIterator:KVC
			{
				public KeyIterator(WAC.NodeIterator S):base(S)
				{
				}
				public override object Z()
				{
					return ((AAC) S.Z()).F;
				}
			}
		}
		/// <summary>
		/// Takes its node list once at construction, so nodes added later are not returned.
		/// </summary>
		private class NodeIterator:HG
		{
			internal NodeIterator(WAC map, HAC start)
			{
				owner = map;
				pending = new IES();
				Collect(start);
			}
			/// <summary>
			/// Iterative in-order walk: push nodes while going left; at a null, take the last
			/// pushed node, pass it to pending.M at position 0 and go right. Z reads the last
			/// position, so the smallest key comes first.
			/// </summary>
			private void Collect(HAC start)
			{
				DBE stack = new IES();
				HAC node = start;
				while (!stack.G || node != null)
				{
					if (node == null)
					{
						node = (HAC) stack.CS(stack.Count - 1);
						pending.M(0, (object) node);
						node = FE(node);
					}
					else
					{
						stack.M((object) node);
						node = KE(node);
					}
				}
			}
			public virtual bool I
			{
				get
				{
					return !pending.G;
				}
			}
			public virtual object Z()
			{
				currentRemoved = false;
				if (!I)
				{
					throw new InvalidOperationException();
				}
				current = (HAC) pending.CS(pending.Count - 1);
				return current;
			}
			/// <summary>
			/// Looks the node up again by key, because an earlier removal may have copied that key
			/// into another node object; falls back to current if the lookup finds nothing. A
			/// second call before the next Z throws.
			/// </summary>
			public virtual void Q()
			{
				if (currentRemoved)
				{
					throw new InvalidOperationException("Iterator not moved yet or current item already removed");
				}
				owner.IE(owner.S(current.F) ?? current);
				currentRemoved = true;
			}
			bool currentRemoved;
			HAC current;
			DBE pending;
			readonly WAC owner;
		}
	}
}
