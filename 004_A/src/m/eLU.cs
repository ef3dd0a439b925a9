/*
 * Keeps key/value pairs in a red-black binary search tree, ordered by an optional IComparer or,
 * without one, by the keys' own IComparable. F counts the entries. Lookups walk down from the root
 * bpe. V either overwrites a found node's value or links in a new red node and recolors and
 * rotates upward; removal unlinks a node with at most one child and then repairs colors. The key,
 * value and entry views all read the map itself, and each NodeIterator captures an in-order list
 * of nodes when it is created, so later edits do not change which nodes it visits.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace m
{
	
	internal sealed class eLU : xD, ICloneable, emi
	{
		
		/// <summary>
		/// Root of the tree, or null when the map is empty; rotations and removal can replace it.
		/// </summary>
		internal eLU.RcY bpe;

		
		/// <summary>
		/// When null, CompareKeys casts the first key to IComparable, so keys must implement it.
		/// </summary>
		private IComparer comparer;

		
		/// <summary>
		/// Entry count: V adds one only when it inserts a new node, eL subtracts one, and gg resets
		/// it to zero.
		/// </summary>
		internal int F;

		
		public eLU()
		{
			this.F = 0;
			this.comparer = null;
		}

		
		public eLU(IComparer comparer)
		{
			this.comparer = comparer;
			this.F = 0;
		}

		
		public eLU(TH map)
		{
			this.F = 0;
			this.comparer = null;
			// Both fields are set before gP, so the entries from map go into an empty tree.
			this.gP(map);
		}

		
		/// <summary>
		/// Right rotation: the left child (pivot) takes node's place under node's parent and node
		/// becomes the pivot's right child. The pivot's former right subtree becomes node's left
		/// subtree, which leaves the in-order key order unchanged. Does nothing when node or its
		/// left child is null.
		/// </summary>
		public void w(eLU.RcY node)
		{
			if (node == null)
			{
				return;
			}
			eLU.RcY pivot = RC(node);
			if (pivot == null)
			{
				return;
			}
			node.a(Rb(pivot));
			if (Rb(pivot) != null)
			{
				Rb(pivot).c(node);
			}
			pivot.c(ParentOf(node));
			// A parentless node was the root, so the pivot becomes the new root.
			if (ParentOf(node) == null)
			{
				this.bpe = pivot;
			}
			else if (node == Rb(ParentOf(node)))
			{
				ParentOf(node).b(pivot);
			}
			else
			{
				ParentOf(node).a(pivot);
			}
			pivot.b(node);
			node.c(pivot);
		}

		
		/// <summary>
		/// Mirror of w as a left rotation: the right child rises, node becomes its left child, and
		/// the right child's former left subtree moves under node.
		/// </summary>
		public void RH(eLU.RcY node)
		{
			if (node == null)
			{
				return;
			}
			eLU.RcY pivot = Rb(node);
			if (pivot == null)
			{
				return;
			}
			node.b(RC(pivot));
			if (RC(pivot) != null)
			{
				RC(pivot).c(node);
			}
			pivot.c(ParentOf(node));
			if (ParentOf(node) == null)
			{
				this.bpe = pivot;
			}
			else if (node == RC(ParentOf(node)))
			{
				ParentOf(node).a(pivot);
			}
			else
			{
				ParentOf(node).b(pivot);
			}
			pivot.a(node);
			node.c(pivot);
		}

		
		/// <summary>
		/// An empty tree takes the node as its root directly; otherwise the node is placed as a
		/// leaf and FixAfterInsertion restores the red-black rules.
		/// </summary>
		private void InsertNode(eLU.RcY node)
		{
			if (this.bpe == null)
			{
				this.bpe = node;
				return;
			}
			this.AddToTree(node);
			this.FixAfterInsertion(node);
		}

		
		/// <summary>
		/// Descends from the root, going right on equal or greater keys and left on smaller ones,
		/// then hangs the node under the last node visited. V looks the key up first, so it never
		/// sends a key that is already present.
		/// </summary>
		private void AddToTree(eLU.RcY node)
		{
			eLU.RcY parent = null;
			eLU.RcY current = this.bpe;
			while (current != null)
			{
				parent = current;
				if (this.CompareNodes(node, current) >= 0)
				{
					current = Rb(current);
				}
				else
				{
					current = RC(current);
				}
			}
			node.c(parent);
			if (parent == null)
			{
				this.bpe = node;
			}
			else if (this.CompareNodes(node, parent) >= 0)
			{
				parent.b(node);
			}
			else
			{
				parent.a(node);
			}
		}

		
		/// <summary>
		/// Deletes node from the tree and returns the node that was physically unlinked. With two
		/// children, the in-order successor's key and value are copied into node and the successor
		/// is unlinked instead, so the returned object can differ from the argument, and node then
		/// holds another entry.
		/// </summary>
		private eLU.RcY RemoveNode(eLU.RcY node)
		{
			eLU.RcY target;
			if (RC(node) != null && Rb(node) != null)
			{
				target = Successor(node);
				node.a(target.Key);
				node.gg(target.Value);
			}
			else
			{
				target = node;
			}
			eLU.RcY child;
			// target has at most one child here, and that child, or null, takes its place.
			if (RC(target) == null)
			{
				child = Rb(target);
			}
			else
			{
				child = RC(target);
			}
			if (child != null)
			{
				child.c(ParentOf(target));
				if (ParentOf(target) == null)
				{
					this.bpe = child;
				}
				else if (target == RC(ParentOf(target)))
				{
					ParentOf(target).a(child);
				}
				else
				{
					ParentOf(target).b(child);
				}
				// Removing a red node keeps every path's black count, so only a black target needs
				// repair, started at the child that replaced it.
				if (IsBlack(target))
				{
					this.FixAfterRemoval(child);
				}
			}
			else if (target.a())
			{
				this.bpe = null;
			}
			else
			{
				// With no child, target itself stands in for the empty spot during repair, which
				// is why it is fixed before it is detached from its parent.
				if (IsBlack(target))
				{
					this.FixAfterRemoval(target);
				}
				if (ParentOf(target) != null)
				{
					if (RC(ParentOf(target)) == target)
					{
						ParentOf(target).a(null);
					}
					else if (Rb(ParentOf(target)) == target)
					{
						ParentOf(target).b(null);
					}
					target.c(null);
				}
			}
			return target;
		}

		
		/// <summary>
		/// Repairs the missing black on node's paths after a black node was removed; null children
		/// count as black. With a red sibling, a rotation brings a black sibling into place. If
		/// both of the sibling's children are black, the sibling turns red and the deficit moves up
		/// to the parent. Otherwise rotations move the sibling's red child across, and setting node
		/// to the root ends the loop.
		/// </summary>
		private void FixAfterRemoval(eLU.RcY node)
		{
			while (node != this.bpe && IsBlack(node))
			{
				if (node == RC(ParentOf(node)))
				{
					eLU.RcY sibling = Rb(ParentOf(node));
					if (IsRed(sibling))
					{
						SetBlack(sibling);
						SetRed(ParentOf(node));
						this.RH(ParentOf(node));
						sibling = Rb(ParentOf(node));
					}
					if (IsBlack(RC(sibling)) && IsBlack(Rb(sibling)))
					{
						SetRed(sibling);
						node = ParentOf(node);
					}
					else
					{
						if (IsBlack(Rb(sibling)))
						{
							SetBlack(RC(sibling));
							SetRed(sibling);
							this.w(sibling);
							sibling = Rb(ParentOf(node));
						}
						this.Y(sibling, IsRed(ParentOf(node)));
						SetBlack(ParentOf(node));
						SetBlack(Rb(sibling));
						this.RH(ParentOf(node));
						node = this.bpe;
					}
				}
				else
				{
					eLU.RcY sibling2 = RC(ParentOf(node));
					if (IsRed(sibling2))
					{
						SetBlack(sibling2);
						SetRed(ParentOf(node));
						this.w(ParentOf(node));
						sibling2 = RC(ParentOf(node));
					}
					if (IsBlack(RC(sibling2)) && IsBlack(Rb(sibling2)))
					{
						SetRed(sibling2);
						node = ParentOf(node);
					}
					else
					{
						if (IsBlack(RC(sibling2)))
						{
							SetBlack(Rb(sibling2));
							SetRed(sibling2);
							this.RH(sibling2);
							sibling2 = RC(ParentOf(node));
						}
						this.Y(sibling2, IsRed(ParentOf(node)));
						SetBlack(ParentOf(node));
						SetBlack(RC(sibling2));
						this.w(ParentOf(node));
						node = this.bpe;
					}
				}
			}
			// Ends with node black, which absorbs the deficit once it reaches a red node or the
			// root.
			SetBlack(node);
		}

		
		/// <summary>
		/// Left child, or null for a null node, so callers can chain lookups without null checks.
		/// </summary>
		internal static eLU.RcY RC(eLU.RcY node)
		{
			if (node != null)
			{
				return node.d();
			}
			return null;
		}

		
		/// <summary>
		/// Right child, null-safe in the same way as RC.
		/// </summary>
		internal static eLU.RcY Rb(eLU.RcY node)
		{
			if (node != null)
			{
				return node.b();
			}
			return null;
		}

		
		private static eLU.RcY ParentOf(eLU.RcY node)
		{
			if (node != null)
			{
				return node.h();
			}
			return null;
		}

		
		private static bool IsRed(eLU.RcY node)
		{
			return node != null && node.i();
		}

		
		/// <summary>
		/// Null leaves count as black, as the red-black rules require.
		/// </summary>
		private static bool IsBlack(eLU.RcY node)
		{
			return node == null || node.c();
		}

		
		public void Y(eLU.RcY node, bool red)
		{
			if (red)
			{
				SetRed(node);
				return;
			}
			SetBlack(node);
		}

		
		/// <summary>
		/// In-order next node: the leftmost node of the right subtree, else the first ancestor
		/// reached from a left subtree. RemoveNode calls it only on a node with two children, so
		/// the right-subtree branch is the one taken there.
		/// </summary>
		private static eLU.RcY Successor(eLU.RcY node)
		{
			eLU.RcY right = node.b();
			if (right != null)
			{
				return First(right);
			}
			eLU.RcY parent = node.h();
			while (parent != null && node == parent.b())
			{
				node = parent;
				parent = parent.h();
			}
			return parent;
		}

		
		private static eLU.RcY Last(eLU.RcY node)
		{
			while (Rb(node) != null)
			{
				node = Rb(node);
			}
			return node;
		}

		
		private static eLU.RcY First(eLU.RcY node)
		{
			while (RC(node) != null)
			{
				node = RC(node);
			}
			return node;
		}

		
		private int CompareNodes(eLU.RcY first, eLU.RcY second)
		{
			return this.CompareKeys(first.Key, second.Key);
		}

		
		/// <summary>
		/// Without a comparer, a key that is not IComparable throws InvalidCastException, which Px
		/// catches.
		/// </summary>
		private int CompareKeys(object first, object second)
		{
			if (first is eLU.RcY && second is eLU.RcY)
			{
				eLU.RcY node = (eLU.RcY)first;
				eLU.RcY node2 = (eLU.RcY)first;
				return this.CompareNodes(node, node2);
			}
			if (this.comparer == null)
			{
				return ((IComparable)first).CompareTo(second);
			}
			return this.comparer.Compare(first, second);
		}

		
		/// <summary>
		/// Colors the new node red and walks up while its parent is also red. A red uncle means
		/// recoloring the parent and uncle black and the grandparent red, then continuing from the
		/// grandparent. A black uncle means at most two rotations around the parent and
		/// grandparent, after which the parent is black and the loop ends.
		/// </summary>
		private void FixAfterInsertion(eLU.RcY node)
		{
			SetRed(node);
			while (node != null && node != this.bpe && IsRed(ParentOf(node)))
			{
				if (ParentOf(node) == RC(ParentOf(ParentOf(node))))
				{
					eLU.RcY uncle = Rb(ParentOf(ParentOf(node)));
					if (IsRed(uncle))
					{
						SetBlack(ParentOf(node));
						SetBlack(uncle);
						SetRed(ParentOf(ParentOf(node)));
						node = ParentOf(ParentOf(node));
					}
					else
					{
						// An inner grandchild is first rotated outward, so that one rotation at
						// the grandparent finishes the case.
						if (node == Rb(ParentOf(node)))
						{
							node = ParentOf(node);
							this.RH(node);
						}
						SetBlack(ParentOf(node));
						SetRed(ParentOf(ParentOf(node)));
						this.w(ParentOf(ParentOf(node)));
					}
				}
				else
				{
					eLU.RcY uncle2 = RC(ParentOf(ParentOf(node)));
					if (IsRed(uncle2))
					{
						SetBlack(ParentOf(node));
						SetBlack(uncle2);
						SetRed(ParentOf(ParentOf(node)));
						node = ParentOf(ParentOf(node));
					}
					else
					{
						if (node == RC(ParentOf(node)))
						{
							node = ParentOf(node);
							this.w(node);
						}
						SetBlack(ParentOf(node));
						SetRed(ParentOf(ParentOf(node)));
						this.RH(ParentOf(ParentOf(node)));
					}
				}
			}
			// Forces the root black, since red-uncle recoloring can leave it red.
			SetBlack(this.bpe);
		}

		
		private static void SetBlack(eLU.RcY node)
		{
			if (node != null)
			{
				node.p();
			}
		}

		
		private static void SetRed(eLU.RcY node)
		{
			if (node != null)
			{
				node.o();
			}
		}

		
		public override int gO()
		{
			return this.F;
		}

		
		/// <summary>
		/// Treats a key that the comparer or IComparable rejects as absent rather than throwing.
		/// </summary>
		public override bool Px(object key)
		{
			try
			{
				return this.ee(key) != null;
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
		/// Visits the nodes by depth-first search with an explicit stack, so the cost is linear in
		/// the map size. A value matches by reference or by Equals, and a null value matches only a
		/// null stored value.
		/// </summary>
		public override bool PS(object value)
		{
			eLU.RcY node = this.bpe;
			if (node != null)
			{
				Wz pending = new Wz(16);
				pending.Add(node);
				while (!pending.Empty)
				{
					node = (eLU.RcY)pending.Remove(pending.Count - 1);
					if (node.Value == value)
					{
						return true;
					}
					if (value != null && value.Equals(node.Value))
					{
						return true;
					}
					eLU.RcY left = node.d();
					if (left != null)
					{
						pending.Add(left);
					}
					eLU.RcY right = node.b();
					if (right != null)
					{
						pending.Add(right);
					}
				}
			}
			return false;
		}

		
		public override object Pz(object key)
		{
			JN entry = this.ee(key);
			if (entry != null)
			{
				return entry.u;
			}
			return null;
		}

		
		/// <summary>
		/// Binary search from the root; returns the node with an equal key, or null.
		/// </summary>
		internal eLU.RcY ee(object key)
		{
			eLU.RcY node = this.bpe;
			while (node != null)
			{
				int num = this.CompareKeys(key, node.Key);
				if (num < 0)
				{
					node = RC(node);
				}
				else
				{
					if (num == 0)
					{
						return node;
					}
					node = Rb(node);
				}
			}
			return null;
		}

		
		public IComparer RL()
		{
			return this.comparer;
		}

		
		/// <summary>
		/// Smallest key, or null when the map is empty.
		/// </summary>
		public object RM()
		{
			eLU.RcY node = First(this.bpe);
			if (node != null)
			{
				return node.Key;
			}
			return null;
		}

		
		/// <summary>
		/// Largest key, or null when the map is empty.
		/// </summary>
		public object Ru()
		{
			eLU.RcY node = this.bpe;
			node = Last(node);
			if (node != null)
			{
				return node.Key;
			}
			return null;
		}

		
		/// <summary>
		/// Returns the previous value when the key exists (that value may itself be null), or null
		/// after inserting a new node.
		/// </summary>
		public override object V(object key, object value)
		{
			eLU.RcY node = this.ee(key);
			if (node != null)
			{
				object result = node.Value;
				node.gg(value);
				return result;
			}
			this.InsertNode(new eLU.RcY(key, value, null, null, null, true));
			this.F++;
			return null;
		}

		
		public override object gO(object key)
		{
			eLU.RcY node = this.ee(key);
			if (node != null)
			{
				// The value is read before eL because removing a node with two children overwrites
				// its key and value with the successor's.
				object value = node.Value;
				this.eL(node);
				return value;
			}
			return null;
		}

		
		/// <summary>
		/// Returns the unlinked node, which can differ from node when node had two children.
		/// </summary>
		internal object eL(eLU.RcY node)
		{
			eLU.RcY removed = this.RemoveNode(node);
			this.F--;
			return removed;
		}

		
		public override void gg()
		{
			this.bpe = null;
			this.F = 0;
		}

		
		/// <summary>
		/// Clearing bpe and F before gP means the copy starts empty and is filled from this map's
		/// entries, instead of keeping this map's root.
		/// </summary>
		public override object Clone()
		{
			eLU eLU = (eLU)base.Clone();
			eLU.comparer = this.comparer;
			eLU.bpe = null;
			eLU.F = 0;
			eLU.gP(this);
			return eLU;
		}

		
		/// <summary>
		/// The view is created once and cached in H, so repeated calls return the same key view; gR
		/// instead builds a new entry view on each call.
		/// </summary>
		public override TB gh()
		{
			if (this.H == null)
			{
				this.H = new eLU.KeyCollection(this);
			}
			return this.H;
		}

		
		public override WG gd()
		{
			if (this.L == null)
			{
				this.L = new eLU.ValueCollection(this);
			}
			return this.L;
		}

		
		public override TB gR()
		{
			return new eLU.EntryCollection(this);
		}

		
		private sealed class ValueCollection : TL
		{
			
			private readonly eLU map;

			
			public override bool Contains(object value)
			{
				return this.map.PS(value);
			}

			
			public override Wq g()
			{
				return new eLU.ValueCollection.ValueIterator(new eLU.NodeIterator(this.map, this.map.bpe));
			}

			
			public override int Count
			{
				get
				{
					return this.map.F;
				}
			}

			
			internal ValueCollection(eLU map)
			{
				this.map = map;
			}

			
			private sealed class ValueIterator : xD.MK
			{
				
				public ValueIterator(eLU.NodeIterator iterator) : base(iterator)
				{
				}

				
				public override object y()
				{
					return ((JN)this.e.y()).u;
				}
			}
		}

		
		private sealed class NodeIterator : Wq
		{
			
			private bool removed;

			
			private eLU.RcY current;

			
			private WU stack;

			
			private readonly eLU map;

			
			internal NodeIterator(eLU map, eLU.RcY root)
			{
				this.map = map;
				this.stack = new Wz();
				this.Fill(root);
			}

			
			/// <summary>
			/// Iterative in-order walk: go left while pushing nodes, then pop one, pass it to
			/// stack.R with index 0, and continue with its right subtree. y later removes nodes
			/// from the end of stack.
			/// </summary>
			private void Fill(eLU.RcY root)
			{
				WU pending = new Wz();
				eLU.RcY node = root;
				while (!pending.k || node != null)
				{
					if (node != null)
					{
						pending.Add(node);
						node = eLU.RC(node);
					}
					else
					{
						node = (eLU.RcY)pending.Remove(pending.u - 1);
						this.stack.R(0, node);
						node = eLU.Rb(node);
					}
				}
			}

			
			public bool s
			{
				get
				{
					return !this.stack.k;
				}
			}

			
			/// <summary>
			/// Returns the next node from the list built in the constructor and remembers it for F.
			/// Throws InvalidOperationException when s is false, and clears the removed flag so
			/// that F may be called again.
			/// </summary>
			public object y()
			{
				if (this.removed)
				{
					this.removed = false;
				}
				if (!this.s)
				{
					throw new InvalidOperationException();
				}
				this.current = (eLU.RcY)this.stack.Remove(this.stack.u - 1);
				return this.current;
			}

			
			/// <summary>
			/// Removes the last returned node. Because RemoveNode can move a successor's key and
			/// value into another node, the live node for the key is removed.
			/// </summary>
			public void F()
			{
				if (this.removed)
				{
					throw new InvalidOperationException("Iterator not moved yet or current item already removed");
				}
				this.map.eL(this.map.ee(this.current.Key) ?? this.current);
				this.removed = true;
			}
		}

		
		/// <summary>
		/// Tree node holding a key, a value, parent and child links, and a red flag.
		/// </summary>
		public sealed class RcY : JN
		{
			
			private object key;

			
			private object value;

			
			private eLU.RcY parent;

			
			private eLU.RcY left;

			
			private eLU.RcY right;

			
			private bool red;

			
			public RcY(object key, object value, eLU.RcY parent, eLU.RcY left, eLU.RcY right, bool red)
			{
				this.key = key;
				this.value = value;
				this.parent = parent;
				this.left = left;
				this.right = right;
				if (left != null)
				{
					left.parent = this;
				}
				if (right != null)
				{
					right.parent = this;
				}
				this.red = red;
			}

			
			[SpecialName]
			public eLU.RcY h()
			{
				return this.parent;
			}

			
			[SpecialName]
			public void c(eLU.RcY node)
			{
				this.parent = node;
			}

			
			[SpecialName]
			public eLU.RcY d()
			{
				return this.left;
			}

			
			/// <summary>
			/// Setting a child also sets that child's parent, so linking takes one call.
			/// </summary>
			[SpecialName]
			public void a(eLU.RcY node)
			{
				this.left = node;
				if (node != null)
				{
					node.c(this);
				}
			}

			
			[SpecialName]
			public eLU.RcY b()
			{
				return this.right;
			}

			
			[SpecialName]
			public void b(eLU.RcY node)
			{
				this.right = node;
				if (node != null)
				{
					node.c(this);
				}
			}

			
			public object Key
			{
				get
				{
					return this.key;
				}
			}

			
			/// <summary>
			/// Rewrites the key in place; RemoveNode relies on this to move a successor's entry
			/// into a node without relinking.
			/// </summary>
			[SpecialName]
			public void a(object newKey)
			{
				this.key = newKey;
			}

			
			public object Value
			{
				get
				{
					return this.value;
				}
			}

			
			/// <summary>
			/// Replaces the value and returns the old one.
			/// </summary>
			public object gg(object newValue)
			{
				object oldValue = this.value;
				this.value = newValue;
				return oldValue;
			}

			
			[SpecialName]
			public bool i()
			{
				return this.red;
			}

			
			[SpecialName]
			public bool c()
			{
				return !this.red;
			}

			
			public void o()
			{
				this.red = true;
			}

			
			public void p()
			{
				this.red = false;
			}

			
			/// <summary>
			/// True when the node has no parent, which holds for the root.
			/// </summary>
			[SpecialName]
			public bool a()
			{
				return this.parent == null;
			}

			
			[SpecialName]
			public bool e()
			{
				return this.left == null && this.right == null;
			}

			
			public override string ToString()
			{
				return string.Concat(new object[]
				{
					"[ ",
					this.key,
					" -> ",
					this.value,
					" ]"
				});
			}
		}

		
		private sealed class EntryCollection : emJ
		{
			
			private readonly eLU map;

			
			public override Wq g()
			{
				return new eLU.NodeIterator(this.map, this.map.bpe);
			}

			
			public override int Count
			{
				get
				{
					return this.map.F;
				}
			}

			
			/// <summary>
			/// Matches when an entry with key candidate.J exists and its u equals candidate.u, with
			/// null matching only null.
			/// </summary>
			public override bool Contains(object entry)
			{
				if (entry is JN)
				{
					JN candidate = (JN)entry;
					JN found = this.map.ee(candidate.J);
					if (found == null)
					{
						return false;
					}
					object value = candidate.u;
					object foundValue = found.u;
					if (value == null)
					{
						return foundValue == null;
					}
					return value.Equals(foundValue);
				}
				return false;
			}

			
			internal EntryCollection(eLU map)
			{
				this.map = map;
			}
		}

		
		private sealed class KeyCollection : emJ
		{
			
			private readonly eLU map;

			
			public override Wq g()
			{
				return new eLU.KeyCollection.KeyIterator(new eLU.NodeIterator(this.map, this.map.bpe));
			}

			
			public override int Count
			{
				get
				{
					return this.map.F;
				}
			}

			
			/// <summary>
			/// Delegates to Px, so keys that cannot be compared give false.
			/// </summary>
			public override bool Contains(object key)
			{
				return this.map.Px(key);
			}

			
			internal KeyCollection(eLU map)
			{
				this.map = map;
			}

			
			private sealed class KeyIterator : xD.MK
			{
				
				public KeyIterator(eLU.NodeIterator iterator) : base(iterator)
				{
				}

				
				public override object y()
				{
					return ((JN)this.e.y()).J;
				}
			}
		}
	}
}
