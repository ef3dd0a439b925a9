namespace E {
	using zaldaNia.jalsaTro.Algorithms;

	using System;
	using ArrayList = System.Collections.ArrayList;

	/// <summary> 
	/// Base class for all RedBlack Tree operations. Implements search methods, 
	/// in-order traversal and a key swap helper. 
	/// </summary> 
	internal abstract class AcB {
		/// <summary> 
		/// Constructor that receives the comparator. 
		/// </summary> 
		public AcB(System.Collections.IComparer p_cmp) {
			cmp = p_cmp;
		}
		/// <summary> 
		/// <b>This function has to be overwritten.</b> 
		/// 
		/// <p> 
		/// This function removes p_elem from the tree. If p_elem is not mapped, 
		/// nothing happens. If p_elem was mapped, the data structure gets updated, 
		/// so that the invariant of the data structure is fulfilled again. 
		/// </p> 
		/// </summary> 
		public abstract void  pp(System.Object p_elem);
		/// <summary> 
		/// <b>This function has to be overwritten.</b> 
		/// 
		/// <p> 
		/// This function adds p_elem to the tree. 
		/// </p> 
		/// </summary> 
		public abstract void  pv(System.Object p_elem);
		/// <summary> 
		/// Method to retrieve the root element of the whole tree. 
		/// </summary> 
		public virtual AcR e() {
			// Null when the tree is empty.
			return bww;
		}
		public virtual void  I() {
			// The root is dropped and the count t is reset.
			bww = null;
			t = 0;
		}
		/// <summary> 
		/// Indicates, whether the tree is empty. 
		/// </summary> 
		public virtual bool b() {
			return bww == null;
		}
		/// <summary> 
		/// The minimal element in the tree is returned. If the tree is empty null 
		/// is returned. 
		/// </summary> 
		public virtual System.Object i() {
			if (!b()) {
				// The minimum is the leftmost node reached from the root; the empty check comes
				// first because F dereferences its argument.
				return F(bww).U;
			}
			else {
				return null;
			}
		}
		/// <summary> 
		/// The minimal element in the tree is returned and removed. If the tree is 
		/// empty null is returned. 
		/// </summary> 
		public virtual System.Object Q() {
			if (!b()) {
				// The value is read before removal because pp may swap mapped objects between
				// nodes, so the node itself cannot be relied on afterwards.
				System.Object tmp = F(bww).U;
				pp(tmp);
				return tmp;
			}
			else {
				return null;
			}
		}
		/// <summary> 
		/// Returns true, if p_elem is mapped in the tree. 
		/// </summary> 
		public virtual bool pk(System.Object p_elem) {
			return pq(p_elem) != null;
		}
		/// <summary> 
		/// The number of elements in the tree. 
		/// </summary> 
		public virtual int G() {
			// The count is maintained by subclasses in pv and pp.
			return t;
		}
		/// <summary> 
		/// Compares two elements with the comparator of this tree implementation. 
		/// </summary> 
		protected virtual int RC(System.Object p_key1, System.Object p_key2) {
			return cmp.Compare(p_key1, p_key2);
		}
		//-------------------------------------------------------------------------------- 
		//------------------------- ALGORITHMS -------------------------------------------- 

		/// <summary> 
		/// Search for a given element in the tree. Returns the node holding an 
		/// element that compares equal, or null. 
		/// </summary> 
		protected virtual AcR pq(System.Object p_elem) {
			// Descends left on smaller, right on greater; the first node comparing equal is
			// returned, so with duplicates under the comparator any one of them may match.
			AcR tmp = bww;
			while (tmp != null) {
				// The comparator is called twice per step; it must be consistent between the two
				// calls for the descent to be correct.
				if (RC(p_elem, tmp.U) < 0)
					tmp = tmp.j;
				else if (RC(p_elem, tmp.U) > 0)
					tmp = tmp.W;
				else
					return tmp;
			}
			return null;
		}
		/// <summary> 
		/// Swaps the mapped objects of the two nodes. 
		/// </summary> 
		protected static void  F(AcR p_left, AcR p_right) {
			// Only the mapped objects move; parent, child and colour links stay with their nodes.
			System.Object tmp = p_left.U;
			p_left.U = p_right.U;
			p_right.U = tmp;
		}
		/// <summary> 
		/// Retrieves the left-most element beginning at p_node. 
		/// </summary> 
		protected virtual AcR F(AcR p_node) {
			// Precondition: p_node is not null.
			while (p_node.j != null)
				p_node = p_node.j;
			return p_node;
		}
		/// <summary> 
		/// Retrieves the successor of p_node in tree ordering. 
		/// </summary> 
		protected virtual AcR D(AcR p_node) {
			if (p_node.W != null)
				// is there something on the right? 
				return F(p_node.W); // -> return its smallest value 
			// With no right subtree, the successor is the first ancestor reached from a left
			// child; it is null when p_node is the maximum.
			AcR tmp = p_node.bwx;
			while ((tmp != null) && (p_node == tmp.W)) {
				// climb up as long as there is a parent and  
				// we are at the right hand of our parent 
				p_node = tmp;
				tmp = tmp.bwx;
			}
			return tmp; // tmp is the smallest element greater than p_node 
		} 
		public virtual Av K() {
			return P().g();
		}
		/// <summary> 
		/// Returns an in-order list of all elements in the tree. 
		/// </summary> 
		public virtual AI P() {
			AI oList = new AI();
			if (e() != null) {
				// The root is checked before recursing because the recursive helper dereferences
				// the node it is given.
				D(e(), oList);
			}
			return oList;
		}
		/// <summary>
		/// Recursion depth equals tree height, which stays logarithmic only while the subclass
		/// keeps the red-black balance.
		/// </summary>
		private void  D(AcR p_node, AI p_list) {
			if (p_node.h() != null)
				D(p_node.h(), p_list);
			p_list.Add(p_node.U);
			if (p_node.c() != null)
				D(p_node.c(), p_list);
		}
		/// <summary> comparator for comparing instances.</summary> 
		private System.Collections.IComparer cmp;
		
		/// <summary>
		/// The root of the tree. 
		/// </summary> 
		protected AcR bww;
		
		/// <summary>
		/// The number of elements in the tree. 
		/// </summary> 
		protected int t;
	}
	
	/// <summary> 
	/// This class represents a node of the tree with pointers to 
	/// its parent and its two children. 
	/// </summary> 
	internal sealed class AcR {
		/// <summary> Returns the left child (may be null).</summary> 
		public AcR h() {
			return j;
		} 
		/// <summary> Returns the right child (may be null).</summary> 
		public AcR c() {
			return W;
		} 
		/// <summary> Method overriding the toString method of Object.</summary> 
		public override System.String ToString() {
			return string.Concat(AnQ.M<object>(U, 607, 625), " / ", bwy);
		}
		/// <summary> Pointer to its parent.</summary> 
		internal AcR bwx;
		// Pointer to its parent. 
		
		/// <summary> Pointer to its left child.</summary> 
		internal AcR j;
		// Pointer to its left child. 
		
		/// <summary> Pointer to its right child.</summary> 
		internal AcR W;
		// Pointer to its right child. 
		
		/// <summary> Mapped Object.</summary> 
		internal System.Object U;
		// Mapped Object. 
		
		/// <summary> Color of the node.</summary> 
		internal sbyte bwy;
		// Color of the node. 
		
		/// <summary> Constructor that receives a mapped element for this node.</summary> 
		public AcR(System.Object p_key) {
			U = p_key;
		}
		/// <summary> Appends the node to the left.</summary> 
		internal void  F(AcR p_node) {
			// Also sets the child's parent link so upward walks such as D stay consistent; a null
			// child is allowed.
			j = p_node;
			if (p_node != null)
				p_node.bwx = this;
		}
		/// <summary> Appends a node to the right.</summary> 
		internal void  D(AcR p_node) {
			// Same parent-link rule as for the left side.
			W = p_node;
			if (p_node != null)
				p_node.bwx = this;
		}
	}
}
