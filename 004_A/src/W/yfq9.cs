using System;
using System.Collections;

namespace W{
	/// <summary>
	/// Self-balancing binary search tree built on KcJ. bV and bb change the tree and then walk
	/// upward through node.f, adjusting each node's w. Where a node that already leaned one way
	/// grows further on that side, they rotate. CheckBalance requires w to equal right height minus
	/// left height. The other methods only read the tree, and either throw or write text.
	/// </summary>
	sealed class AvlTree: KcJ{
		public AvlTree (IComparer comparer) : base (comparer){}

		/// <summary>
		/// When b() is true nothing is checked. Otherwise CheckBalance runs from byl before
		/// CheckOrder, and either one throws at the first violation it meets.
		/// </summary>
		internal void Validate(){
			if (b()){
				return;
			}
			CheckBalance (byl);
			CheckOrder (byl);
		}

		/// <summary>
		/// Walks the subtree in preorder and throws as soon as bE rejects a node's L. A null node
		/// ends that branch, so an empty subtree passes.
		/// </summary>
		internal void CheckContainment (KcQ node){
			if (node == null) {
				return;
			}
			if (bE (node.L) == false) {
				throw new Exception ("Internal error: containment trouble" + node.L);
			}
			CheckContainment (node.i);
			CheckContainment (node.P);
		}

		/// <summary>
		/// Compares each node only with its direct i and P children. XU of the i value against the
		/// node's value must be negative, and XU of the P value must be positive. Equal values in
		/// any parent/child pair therefore throw.
		/// </summary>
		internal void CheckOrder (KcQ node){
			if (node == null) {
				return;
			}
			if (node.i != null) {
				if (XU (node.i.L, node.L) >= 0) {
					throw new InvalidOperationException
							("Internal error: compare values trouble");
				}
			}
			if (node.P != null) {
				if (XU (node.P.L, node.L) <= 0) {
					throw new InvalidOperationException
							("Internal error: compare values trouble");
				}
			}
			CheckOrder (node.i);
			CheckOrder (node.P);
		}

		/// <summary>
		/// Writes one line per step from node up to the top: "left up" when node sits in its f's i
		/// slot, "right up" otherwise. Stops at a node whose f is null, so a node without f
		/// produces no output.
		/// </summary>
		internal void PrintPath (KcQ node){
			if (node.f == null) {
				return;
			}
			if (node.f.i == node) {
				KXB.y (466, 'ƌ').WriteLine ("left up " + node.f);
			} else {
				KXB.y (678, '˸').WriteLine ("right up " + node.f);
			}
			PrintPath (node.f);
		}

		/// <summary>
		/// Preorder dump in which each level adds one space to indent. A node other than byl is
		/// tagged [l] or [r] by which slot of its f holds it, so every such node must have a
		/// non-null f.
		/// </summary>
		internal void Print (KcQ node, string indent){
			if (node != null) {
				if (node == byl) {
					KXB.y (587, 'ȕ').WriteLine (indent + node);
				} else {
					KXB.y (61, 'c').WriteLine (indent + (node.f.i == node ? "[l] " : "[r] ") + node);
				}
				Print (node.i, indent + " ");
				Print (node.P, indent + " ");
			}
		}

		// checking is a pre-condition that binary tree must be otherwise correct
		internal int CheckBalance (KcQ node){
			int rightHeight, leftHeight;

			if (node.i == null && node.P == null) {
				if (node.w == 0) {
					return 1;
				}
				throw new Exception ("Internal error: balance trouble");
			}
			// With only a P side, that side may be at most one level high, so w must be +1.
			if (node.i == null) {
				rightHeight = CheckBalance (node.P);
				if (rightHeight > 1) {
					throw new Exception ("Internal error: balance trouble");
				}
				if (node.w == +1) {
					return rightHeight + 1;
				}
				throw new Exception ("Internal error: balance trouble");
			}
			if (node.P == null) {
				leftHeight = CheckBalance (node.i);
				if (leftHeight > 1) {
					throw new Exception ("Internal error: balance trouble");
				}
				if (node.w == -1) {
					return leftHeight + 1;
				}
				throw new Exception ("Internal error: balance trouble");
			}

			// With both sides present, w must equal rightHeight - leftHeight exactly.
			leftHeight = CheckBalance (node.i);
			rightHeight = CheckBalance (node.P);

			if (rightHeight - leftHeight != node.w) {
				throw new Exception ("Internal error: balance trouble " + leftHeight + " " + rightHeight);
			}
			return Math.Max (leftHeight, rightHeight) + 1;
		}

		/// <summary>
		/// Descends from byl comparing with XU. An equal value replaces the stored L and returns
		/// without touching r, so duplicates overwrite rather than add. Otherwise the new node is
		/// attached under the last node visited and r grows by one.
		/// </summary>
		public override void bV (Object a){
			KcQ parent = null;
			KcQ node = byl;

			// An empty tree takes the new node as byl and needs no balancing.
			if (node == null) {
				byl = new KcQ (a);
				r++;
				return;
			}
			while (node != null) {
				parent = node;
				if (XU (a, node.L) < 0) {
					node = node.i;
				} else if (XU (a, node.L) > 0) {
					node = node.P;
				} else {
					node.L = a;
					return;
				}
			}

			node = new KcQ (a);
			// If parent leaned the other way, the new node evens it to 0 and the height above is
			// unchanged, so nothing more is done. Otherwise parent leans toward the new node and
			// the growth is pushed upward. Example with an integer comparer, inserting 1, 2, 3:
			// the node holding 2 gets w +1, and its parent holding 1, already +1, is rotated left.
			if (XU (a, parent.L) < 0) {
				parent.y (node);
				if (parent.w == 1) {
					parent.w = 0;
				} else {
					parent.w = -1;
					RebalanceAfterInsert (parent);
				}
			} else {
				parent.S (node);
				if (parent.w == -1) {
					parent.w = 0;
				} else {
					parent.w = 1;
					RebalanceAfterInsert (parent);
				}
			}
			r++;
		}

		/// <summary>
		/// Called with a node whose subtree just grew by one level; the cases are decided at its f.
		/// A w of 0 becomes a lean toward node, and the growth continues upward. A lean the other
		/// way becomes 0 and stops. A lean toward node is fixed by a single rotation when node
		/// leans the same way, or a double rotation when it leans the opposite way. Either rotation
		/// restores the earlier height, so the walk ends.
		/// </summary>
		internal void RebalanceAfterInsert (KcQ node){
			if (node.f == null) {
				return;
			}
			KcQ parent = node.f;
			int grandChildBalance;

			if (parent.i == node) {
				switch (parent.w) {
					case 0:
						parent.w = -1;
						RebalanceAfterInsert (parent);
						break;
					case +1:
						parent.w = 0;
						break;
					case -1:
						if (node.w == -1) {
							RotateRight (parent);
							parent.w = 0;
							parent.P.w = 0;
						} else if (node.w == +1) {
							// The grandchild's w is saved first because the rotation relinks it.
							// Afterwards the writes go to the objects now at parent.i and
							// parent.P, chosen from the saved value: -1 gives them 0 and +1.
							grandChildBalance = parent.i.P.w;
							RotateLeftRight (parent);
							parent.w = 0;
							switch (grandChildBalance) {
								case -1:
									parent.i.w = 0;
									parent.P.w = 1;
									break;
								case 0:
									parent.i.w = 0;
									parent.P.w = 0;
									break;
								case +1:
									parent.i.w = -1;
									parent.P.w = 0;
									break;
							}
						}
						break;
				}
			} else if (parent.P == node) {
				switch (parent.w) {
					case 0:
						parent.w = 1;
						RebalanceAfterInsert (parent);
						break;
					case -1:
						parent.w = 0;
						break;
					case +1:
						if (node.w == +1) {
							RotateLeft (parent);
							parent.w = 0;
							parent.i.w = 0;
						} else if (node.w == -1) {
							// Mirror of the i-side case. The saved grandchild w picks the new w of
							// parent.P and parent.i; for example, +1 gives parent.P 0 and parent.i
							// -1.
							grandChildBalance = parent.P.i.w;
							RotateRightLeft (parent);
							parent.w = 0;
							switch (grandChildBalance) {
								case -1:
									parent.P.w = 1;
									parent.i.w = 0;
									break;
								case 0:
									parent.P.w = 0;
									parent.i.w = 0;
									break;
								case +1:
									parent.P.w = 0;
									parent.i.w = -1;
									break;
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Finds the node through bi. A value that bi does not find leaves both the tree and r
		/// unchanged.
		/// </summary>
		public override void bb (Object a){
			KcQ node = bi (a);

			if (node != null) {
				RemoveNode (node);
				r--;
			}
		}

		/// <summary>
		/// With both i and P present, the node from J(node.P) is passed with node to KcJ.J and then
		/// removed in node's place. A node with no children is detached from its f, or clears byl
		/// if it has no f. A node with one child takes that child's L and drops both links.
		/// </summary>
		internal void RemoveNode (KcQ node){
			KcQ parent = node.f;

			if (node.i != null && node.P != null) {
				KcQ successor = J (node.P);
				KcJ.J (node, successor);
				RemoveNode (successor);
				return;
			}
			if (node.i == null && node.P == null) {
				if (parent == null) {
					// get rid of root node
					byl = null;
					return;
				}
				// Rebalancing runs before detaching, because RebalanceAfterRemove needs node.f and
				// node's slot in it to tell which side shrank.
				RebalanceAfterRemove (node);
				if (node.f.i == node) {
					node.f.i = null;
				} else {
					node.f.P = null;
				}
				return;
			}
			// Under the rules CheckBalance enforces, a lone child has no children of its own.
			// Clearing both links therefore drops only that child, and node then stands for the
			// shrunken subtree during rebalancing.
			if (node.i == null) {
				node.L = node.P.L;
			} else {
				node.L = node.i.L;
			}
			node.i = node.P = null;
			node.w = 0;
			RebalanceAfterRemove (node);
		}

		/// <summary>
		/// Called with a node whose subtree just lost one level; the cases are decided at its f. A
		/// lean toward node becomes 0 and the loss continues upward. A 0 becomes a lean away and
		/// stops, because the height is unchanged. A lean away needs a rotation chosen by the
		/// sibling's w. Only a sibling with w 0 keeps the height after rotating, so that case alone
		/// ends the walk.
		/// </summary>
		internal void RebalanceAfterRemove (KcQ node){
			if (node.f == null) {
				return;
			}
			KcQ parent = node.f;
			int grandChildBalance;

			if (parent.i == node) {
				switch (parent.w) {
					case -1:
						parent.w = 0;
						RebalanceAfterRemove (parent);
						break;
					case 0:
						parent.w = 1;
						break;
					case +1:
						switch (parent.P.w) {
							case -1:
								// Saved before RotateRightLeft relinks the grandchild. Its value
								// then sets the w of parent.i and parent.P.
								grandChildBalance = parent.P.i.w;
								RotateRightLeft (parent);
								parent.w = 0;
								switch (grandChildBalance) {
									case -1:
										parent.i.w = 0;
										parent.P.w = 1;
										break;
									case 0:
										parent.P.w = 0;
										break;
									case +1:
										parent.i.w = -1;
										parent.P.w = 0;
										break;
								}
								RebalanceAfterRemove (parent);
								break;
							case 0:
								RotateLeft (parent);
								// The sibling was level, so after the rotation parent leans -1 and
								// parent.i leans +1, and the total height is unchanged.
								parent.w = -1;
								parent.i.w = 1;
								break;
							case +1:
								RotateLeft (parent);
								parent.w = 0;
								parent.i.w = 0;
								RebalanceAfterRemove (parent);
								break;
						}
						break;
				}
			} else if (parent.P == node) {
				switch (parent.w) {
					case +1:
						parent.w = 0;
						RebalanceAfterRemove (parent);
						break;
					case 0:
						parent.w = -1;
						break;
					case -1:
						// Mirror of the i-side case, decided by parent.i's w. Again only the level
						// case (0) stops the upward walk.
						switch (parent.i.w) {
							case -1:
								RotateRight (parent);
								parent.w = 0;
								parent.P.w = 0;
								RebalanceAfterRemove (parent);
								break;
							case 0:
								RotateRight (parent);
								parent.w = 1;
								parent.P.w = -1;
								break;
							case +1:
								grandChildBalance = parent.i.P.w;
								RotateLeftRight (parent);
								parent.w = 0;
								switch (grandChildBalance) {
									case -1:
										parent.P.w = 1;
										parent.i.w = 0;
										break;
									case 0:
										parent.i.w = 0;
										break;
									case +1:
										parent.P.w = 0;
										parent.i.w = -1;
										break;
								}
								RebalanceAfterRemove (parent);
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Relinks node, its P child and that child's subtrees through S and y, then calls KcJ.J on
		/// node and right. Callers write the new w values to whatever then sits at parent, parent.i
		/// and parent.P, not to the local right.
		/// </summary>
		internal void RotateLeft (KcQ node){
			KcQ right = node.P;

			node.S (right.P);
			right.S (right.i);
			right.y (node.i);
			node.y (right);
			KcJ.J (node, right);
		}

		/// <summary>
		/// Mirror of RotateLeft, using node.i.
		/// </summary>
		internal void RotateRight (KcQ node){
			KcQ left = node.i;

			node.y (left.i);
			left.y (left.P);
			left.S (node.P);
			node.S (left);
			KcJ.J (node, left);
		}

		/// <summary>
		/// Performs the double rotation as one relinking of node, its P child and that child's i
		/// child, then calls KcJ.J on node and the grandchild.
		/// </summary>
		internal void RotateRightLeft (KcQ node){
			KcQ right = node.P;
			KcQ grandChild = right.i;

			right.y (grandChild.P);
			grandChild.S (grandChild.i);
			grandChild.y (node.i);
			node.y (grandChild);
			KcJ.J (node, grandChild);
		}

		internal void RotateLeftRight (KcQ node){
			KcQ left = node.i;
			KcQ grandChild = left.P;

			left.S (grandChild.i);
			grandChild.y (grandChild.P);
			grandChild.S (node.P);
			node.S (grandChild);
			KcJ.J (node, grandChild);
		}
	}

	/// <summary>
	/// Binary min-heap ordered by comparer on Entry.T, stored from slot 1, so slot k has its parent
	/// at k/2 and its children at 2k and 2k+1. Every move writes the new slot into Entry.B. That is
	/// how Remove and the key-change methods reach an entry without searching.
	/// </summary>
	sealed class ObjectHeap{
		/// <summary>
		/// Holds two slots beyond capacity: slot 0 is the SiftUp sentinel, and slot capacity+1
		/// takes SiftDown's copy when the heap is full.
		/// </summary>
		ObjectHeap.Entry[] entries;
		int size, capacity;

		IComparer comparer;
		public ObjectHeap (int initialCapacity, IComparer keyComparer){
			entries = new ObjectHeap.Entry[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
			comparer = keyComparer;
		}

		public ObjectHeap.Entry Add (Object key, Object value){
			// Grows in steps of 1024. For example, initialCapacity 10 starts with 12 slots, and
			// the eleventh Add raises capacity to 1034 and the array to 1036 slots.
			if (size == capacity) {
				capacity += 1024;
				ObjectHeap.Entry[] grown = new ObjectHeap.Entry[capacity + 2];
				Array.Copy (entries, 0, grown, 0, entries.Length);
				entries = grown;
			}
			size++;
			ObjectHeap.Entry entry = new ObjectHeap.Entry (key, value, size);
			SiftUp (size, entry);
			return entry;
		}

		public void Clear (){
			for (int index = entries.Length - 1; index >= 0; index--)
				entries[index] = null;
			size = 0;
		}

		internal void SiftUp (int index, ObjectHeap.Entry entry){
			// The entry itself goes into slot 0. When index reaches 1, the loop then compares the
			// entry with itself, a consistent comparer returns 0, and the loop ends without a
			// bounds check.
			entries[0] = entry;
			int parentIndex = index / 2;
			ObjectHeap.Entry parent = entries[parentIndex];
			while (comparer.Compare (parent.T, entry.T) > 0) {
				entries[index] = parent;
				parent.B = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = entries[parentIndex];
			}
			entries[index] = entry;
			entry.B = index;
		}

		internal void SiftDown (int index, ObjectHeap.Entry entry){
			// Picks the smaller child, taking the right one only when it exists (childIndex <
			// size). The walk stops once the entry's key is no larger than that child's.
			int childIndex = index << 1;
			entries[size + 1] = entries[size];
			while (childIndex <= size) {
				ObjectHeap.Entry child = entries[childIndex];
				if (childIndex < size && comparer.Compare (entries[childIndex + 1].T, child.T) < 0)
					child = entries[++childIndex];
				if (comparer.Compare (entry.T, child.T) <= 0)
					break;
				entries[index] = child;
				child.B = index;
				index = childIndex;
				childIndex <<= 1;
			}
			entries[index] = entry;
			entry.B = index;
		}

		public void Remove (ObjectHeap.Entry entry){
			// The last entry fills the removed slot. It sifts up if its key is no larger than the
			// removed one, and down otherwise. If the removed entry was itself the last, shrinking
			// size is enough.
			ObjectHeap.Entry last = entries[size];
			entries[size] = null;
			size--;
			if (entry == last) {
				// nothing to do
			} else if (comparer.Compare (last.T, entry.T) <= 0) {
				SiftUp (entry.B, last);
			} else {
				this.SiftDown (entry.B, last);
			}
		}

		/// <summary>
		/// Only sifts up, so it expects a key no larger than the old one; ChangeKey chooses the
		/// direction itself.
		/// </summary>
		public void DecreaseKey (ObjectHeap.Entry entry, Object key){
			entry.T = key;
			SiftUp (entry.B, entry);
		}

		public void ChangeKey (ObjectHeap.Entry entry, Object key){
			// Equal keys go to IncreaseKey, whose SiftDown leaves the entry in place when the heap
			// was already ordered.
			if (comparer.Compare (key, entry.T) < 0) {
				DecreaseKey (entry, key);
			} else {
				IncreaseKey (entry, key);
			}
		}

		public void IncreaseKey (ObjectHeap.Entry entry, Object key){
			entry.T = key;
			this.SiftDown (entry.B, entry);
		}

		/// <summary>
		/// Slot 1 holds the smallest key while the heap is non-empty.
		/// </summary>
		public ObjectHeap.Entry First (){
			return entries[1];
		}

		public bool IsEmpty (){
			return size == 0;
		}

		public int Count (){
			return size;
		}

		/// <summary>
		/// Handle returned by Add: T is the key, C the value, and B the current slot, which every
		/// sift updates.
		/// </summary>
		internal sealed class Entry{
			internal Object C;
			internal Object T;
			internal int B;

			internal Entry (Object key, Object value, int index){
				T = key;
				C = value;
				B = index;
			}
		}
	}

	/// <summary>
	/// Same slot-1-based min-heap layout as ObjectHeap, keyed by a double Q compared with &lt; and
	/// &gt; instead of a comparer. Node.n tracks each node's slot.
	/// </summary>
	sealed class DoubleHeap{
		private DoubleHeap.Node[] nodes;
		private int size, capacity;

		public DoubleHeap (int initialCapacity){
			this.nodes = new DoubleHeap.Node[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}

		public DoubleHeap.Node Add (double key, Object value){
			if (size == capacity) {
				capacity += 1024;
				DoubleHeap.Node[] grown = new DoubleHeap.Node[capacity + 2];
				Array.Copy (this.nodes, 0, grown, 0, this.nodes.Length);
				this.nodes = grown;
			}
			size++;
			DoubleHeap.Node node = new DoubleHeap.Node (key, value, size);
			SiftUp (size, node);
			return node;
		}

		public void Clear (){
			for (int index = 1; index <= size; index++)
				this.nodes[index] = null;
			size = 0;
		}

		public void SiftUp (int index, DoubleHeap.Node node){
			// At index 1 the parent read is the node itself, and Q > Q is false, which ends the
			// loop.
			this.nodes[0] = node;
			int parentIndex = index / 2;
			DoubleHeap.Node parent = this.nodes[parentIndex];
			while (parent.Q > node.Q) {
				this.nodes[index] = parent;
				parent.n = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = this.nodes[parentIndex];
			}
			this.nodes[index] = node;
			node.n = index;
		}

		public void SiftDown (int index, DoubleHeap.Node node){
			int childIndex = index << 1;
			this.nodes[size + 1] = this.nodes[size];
			while (childIndex <= size) {
				DoubleHeap.Node child = this.nodes[childIndex];
				if (childIndex < size && this.nodes[childIndex + 1].Q < child.Q)
					child = this.nodes[++childIndex];
				if (node.Q <= child.Q)
					break;
				this.nodes[index] = child;
				child.n = index;
				index = childIndex;
				childIndex <<= 1;
			}
			this.nodes[index] = node;
			node.n = index;
		}

		public void Remove (DoubleHeap.Node node){
			DoubleHeap.Node last = this.nodes[size];
			this.nodes[size] = null;
			size--;
			if (node == last) {
				// nothing to do
			} else if (!(last.Q > node.Q)) {
				SiftUp (node.n, last);
			} else {
				this.SiftDown (node.n, last);
			}
		}

		public void DecreaseKey (DoubleHeap.Node node, double key){
			node.Q = key;
			SiftUp (node.n, node);
		}

		public void IncreaseKey (DoubleHeap.Node node, double key){
			node.Q = key;
			this.SiftDown (node.n, node);
		}

		public void ChangeKey (DoubleHeap.Node node, double key){
			if (key < node.Q) {
				DecreaseKey (node, key);
			} else {
				this.IncreaseKey (node, key);
			}
		}

		public DoubleHeap.Node First (){
			return this.nodes[1];
		}

		public bool IsEmpty (){
			return size == 0;
		}

		public int Count (){
			return size;
		}

		/// <summary>
		/// Checks every slot from 2 upward against its parent; slot 5, for example, is checked
		/// against slot 2. At the first child smaller than its parent, it passes two messages to
		/// sY.y and returns false.
		/// </summary>
		public bool Check (){
			for (int index = 2; index <= size; index++) {
				if (this.nodes[index].Q < this.nodes[index / 2].Q) {
					sY.y ("check failed at " + index);
					sY.y ("child = " + this.nodes[index].Q + " parent = " + this.nodes[index / 2].Q);
					return false;
				}
			}
			return true;
		}

		internal sealed class Node{
			internal double Q;
			internal Object H;
			internal int n;

			internal Node (double key, Object value, int index){
				Q = key;
				H = value;
				n = index;
			}
		}
	}

	/// <summary>
	/// Same layout as the other heaps, with an int key K. Here SiftUp and SiftDown also clear their
	/// temporary slots when they finish.
	/// </summary>
	sealed class IntHeap{
		private IntHeap.Node[] nodes;
		private int size, capacity;

		public IntHeap (int initialCapacity){
			nodes = new IntHeap.Node[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}

		public IntHeap.Node Add (int key, Object value){
			if (size == capacity) {
				capacity += 1024;
				IntHeap.Node[] grown = new IntHeap.Node[capacity + 2];
				Array.Copy (nodes, 0, grown, 0, nodes.Length);
				nodes = grown;
			}
			size++;
			IntHeap.Node node = new IntHeap.Node (key, value, size);
			this.SiftUp (size, node);
			return node;
		}

		public void Clear (){
			for (int index = 1; index <= size; index++)
				nodes[index] = null;
			size = 0;
		}

		public void SiftUp (int index, IntHeap.Node node){
			nodes[0] = node;
			int parentIndex = index / 2;
			IntHeap.Node parent = nodes[parentIndex];
			while (parent.K > node.K) {
				nodes[index] = parent;
				parent.u = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = nodes[parentIndex];
			}
			nodes[index] = node;
			node.u = index;
			// Clears the slot 0 copy so that slot no longer references node.
			nodes[0] = null;
		}

		public void SiftDown (int index, IntHeap.Node node){
			int childIndex = index << 1;
			nodes[size + 1] = nodes[size];
			while (childIndex <= size) {
				IntHeap.Node child = nodes[childIndex];
				if (childIndex < size && nodes[childIndex + 1].K < child.K)
					child = nodes[++childIndex];
				if (node.K <= child.K)
					break;
				nodes[index] = child;
				child.u = index;
				index = childIndex;
				childIndex <<= 1;
			}
			nodes[index] = node;
			node.u = index;
			// Clears the copy made in slot size+1 before the loop.
			nodes[size + 1] = null;
		}

		public void Remove (IntHeap.Node node){
			IntHeap.Node last = nodes[size];
			nodes[size] = null;
			size--;
			if (node == last) {
				// nothing to do
			} else if (last.K <= node.K) {
				this.SiftUp (node.u, last);
			} else {
				this.SiftDown (node.u, last);
			}
		}

		public void DecreaseKey (IntHeap.Node node, int key){
			node.K = key;
			this.SiftUp (node.u, node);
		}

		public void IncreaseKey (IntHeap.Node node, int key){
			node.K = key;
			this.SiftDown (node.u, node);
		}

		public void ChangeKey (IntHeap.Node node, int key){
			if (key < node.K) {
				DecreaseKey (node, key);
			} else {
				this.IncreaseKey (node, key);
			}
		}

		public IntHeap.Node First (){
			return nodes[1];
		}

		public bool IsEmpty (){
			return size == 0;
		}

		public int Count (){
			return size;
		}

		public bool Check (){
			for (int index = 2; index <= size; index++)
				if (nodes[index].K < nodes[index / 2].K) {
					sY.y ("check failed at " + index);
					sY.y ("child = " + nodes[index].K + " parent = " + nodes[index / 2].K);
					return false;
				}
			return true;
		}

		/// <summary>
		/// K is the key, L the value, and u the current slot, which every sift updates.
		/// </summary>
		internal sealed class Node{
			internal int K;
			internal object L;
			internal int u;

			internal Node (int key, Object value, int index){
				K = key;
				L = value;
				u = index;
			}
		}
	}
}
