/*
 * Keeps a height-balanced binary search tree of YYq nodes under YYA. Values are ordered by the
 * sign of LT, with smaller values on the R side and larger ones on the x side. Each node's B is
 * its x height minus its R height and stays within -1, 0 and 1. Insertion walks down from g and
 * attaches a leaf, then B propagates the growth upward. Removal finds the node, detaches it
 * through V, and u propagates the shrinkage. P, vW and r check these rules and throw on the first
 * violation, while Y and LT print the tree.
 */
using System;

namespace T
{
	internal sealed class YYU : YYA
	{
		public YYU(System.Collections.IComparer comparer) : base(comparer)
		{
		}
		internal void Y()
		{
			// Unless b() holds, checks heights and balances from g with P, then order with vW.
			if (!b()) {
				P(g);
				vW(g);
			}
		}
		internal void r(YYq node)
		{
			if (node != null) {
				// Every stored value must pass base.vW; the walk covers both sides.
				if (!base.vW(node.P)) {
					throw new System.Exception(Di.b<object, object>("Internal error: containment trouble", node.P, 'ϊ', 986));
				}
				r(node.R);
				r(node.x);
			}
		}
		internal void vW(YYq node)
		{
			if (node != null) {
				// Each node is compared only with its direct children.
				if (node.R != null && LT(node.R.P, node.P) >= 0) {
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
				
				if (node.x != null && LT(node.x.P, node.P) <= 0) {
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
				
				vW(node.R);
				vW(node.x);
			}
		}
		/// <summary>
		/// Prints the path from node upward through H, naming each step by which side of its H the
		/// node hangs on.
		/// </summary>
		internal void Y(YYq node)
		{
			if (node.H != null) {
				if ((System.Object) node.H.R != (System.Object) node) {
					YGm.G(806, '̞').WriteLine("right up " + node.H);
				} else {
					ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(223, 'ç'), Di.b<object, object>("left up ", node.H, '¼', 172), 'ɾ', 567);
				}
				Y(node.H);
			}
		}
		internal void LT(YYq node, string indent)
		{
			if (node != null) {
				// g is printed untagged; other nodes are tagged [l] when they are their H's R,
				// else [r]. Each level extends the indent through fU.CH.W.
				if (node == g) {
					YGm.G(443, 'ƃ').WriteLine(Di.b<object, object>(indent, node, '̮', 830));
				} else {
					YGm.G(643, 'ʻ').WriteLine(indent + ((System.Object) node.H.R == (System.Object) node ? "[l] " : "[r] ") + node);
				}
				LT(node.R, fU.CH.W<string, string>(indent, " ", 59, 65));
				LT(node.x, fU.CH.W<string, string>(indent, " ", 525, 631));
			}
		}
		/// <summary>
		/// Returns the subtree height with a leaf as 1, throwing when B differs from the x height
		/// minus the R height. Example: a node whose only child is a leaf R gives leftHeight 1,
		/// needs B = -1 and returns 2.
		/// </summary>
		internal int P(YYq node)
		{
			int leftHeight = 0;
			int rightHeight = 0;
			
			if (node.R != null && node.x != null) {
				leftHeight = P(node.R);
				rightHeight = P(node.x);
				if (rightHeight - leftHeight != node.B) {
					throw new System.Exception(OJ.m(new System.Object[]{"Internal error: balance trouble ", leftHeight, " ", rightHeight}, 404, 428));
				}
				return sA.wR.a(leftHeight, rightHeight, 344, 285) + 1;
			}
			
			if (node.R != null) {
				leftHeight = P(node.R);
				// A node with one child must have a leaf there and lean toward it.
				if (leftHeight > 1 || node.B != -1) {
					throw new System.Exception("Internal error: balance trouble");
				}
				return leftHeight + 1;
			}
			
			if (node.x != null) {
				rightHeight = P(node.x);
				if (rightHeight > 1 || node.B != 1) {
					throw new System.Exception("Internal error: balance trouble");
				}
				return rightHeight + 1;
			}
			
			if (node.B != 0) {
				throw new System.Exception("Internal error: balance trouble");
			}
			
			return 1;
		}
		public override void vU(System.Object value)
		{
			YYq pivot = null;
			YYq n = g;
			
			if (n == null) {
				g = new YYq(value);
				t++;
				return;
			}
			
			while (n != null) {
				pivot = n;
				if (LT(value, n.P) < 0) {
					n = n.R;
				} else if (LT(value, n.P) > 0) {
					n = n.x;
				} else {
					// An equal value replaces the stored one and the count stays the same.
					n.P = value;
					return;
				}
			}
			
			n = new YYq(value);
			
			// Pivot has no child on the side taken. Leaning away, it becomes 0 and its height is
			// unchanged. Otherwise it was 0, now leans, and has grown a level, so B passes that
			// upward.
			if (LT(value, pivot.P) < 0) {
				pivot.r(n);
				if (pivot.B == 1) {
					pivot.B = 0;
				} else {
					pivot.B = -1;
					B(pivot);
				}
			} else {
				pivot.k(n);
				if (pivot.B == -1) {
					pivot.B = 0;
				} else {
					pivot.B = 1;
					B(pivot);
				}
			}
			
			t++;
		}
		internal void B(YYq node)
		{
			// Node's subtree just grew one level and node.B is ±1, since every caller sets it just
			// before. A parent at 0 tips and passes the growth up; a parent leaning the other way
			// returns to 0 and stops. A parent already leaning toward node is restructured, after
			// which its height is back to what it was and nothing more happens.
			if (node.H != null) {
				YYq parent = node.H;
				
				if (parent.R == node) {
					switch (parent.B) {
						case 0: 
							parent.B = - 1;
							B(parent);
							break;
						
						case 1: 
							parent.B = 0;
							break;
						
						case - 1: 
							switch (node.B) {
								case - 1: 
									// Same-direction lean: after X, parent and parent.x both end
									// at 0.
									X(parent);
									parent.B = 0;
									parent.x.B = 0;
									break;
								
								case 1: 
									// Saved before G runs; the balances set below come from it.
									// Example: a value of 1 leaves parent.R at -1 and parent.x at
									// 0.
									int grandchildBalance = parent.R.x.B;
									
									G(parent);
									parent.B = 0;
									
									switch (grandchildBalance) {
										case - 1: 
											parent.R.B = 0;
											parent.x.B = 1;
											break;
										
										case 0: 
											parent.R.B = 0;
											parent.x.B = 0;
											break;
										
										case 1: 
											parent.R.B = - 1;
											parent.x.B = 0;
											break;
									}
									
									break;
							}
							
							break;
					}
				} else if (parent.x == node) {
					switch (parent.B) {
						case 0: 
							parent.B = 1;
							B(parent);
							break;
						
						case 1: 
							switch (node.B) {
								case - 1: 
									int grandchildBalance = parent.x.R.B;
									
									vN(parent);
									parent.B = 0;
									
									switch (grandchildBalance) {
										case - 1: 
											parent.x.B = 1;
											parent.R.B = 0;
											break;
										
										case 0: 
											parent.x.B = 0;
											parent.R.B = 0;
											break;
										
										case 1: 
											parent.x.B = 0;
											parent.R.B = - 1;
											break;
									}
									
									break;
								
								case 1: 
									O(parent);
									parent.B = 0;
									parent.R.B = 0;
									break;
							}
							
							break;
						
						case - 1: 
							parent.B = 0;
							break;
					}
				}
			}
		}
		/// <summary>
		/// The count is decremented only when the value is found; removing a missing value changes
		/// nothing.
		/// </summary>
		public override void vv(System.Object value)
		{
			YYq node = vN(value);
			if (node != null) {
				V(node);
				t--;
			}
		}
		internal void V(YYq node)
		{
			YYq parent = node.H;
			
			if (node.R == null) {
				if (node.x == null) {
					if (parent != null) {
						// u runs while the leaf is still linked, since it starts from node.H and
						// checks which side node hangs on.
						u(node);
						if (node.H.R == node) {
							node.H.R = null;
						} else {
							node.H.x = null;
						}
					} else {
						g = null;
						return ;
					}
				} else {
					// P allows a lone child only as a leaf, so its value moves up and node becomes
					// a leaf; node's height drops from 2 to 1, which u passes upward.
					node.P = node.x.P;
					node.R = node.x = null;
					node.B = 0;
					u(node);
				}
			} else if (node.x == null) {
				node.P = node.R.P;
				node.R = node.x = null;
				node.B = 0;
				u(node);
			} else {
				// With two children, base.r on the x subtree gives replacement; after YYA.k, V
				// recurses on replacement.
				YYq replacement = base.r(node.x);
				YYA.k(node, replacement);
				V(replacement);
			}
		}
		internal void u(YYq node)
		{
			YYq parent = node.H;
			
			if (parent != null) {
				if (parent.R == node) {
					switch (parent.B) {
						case - 1: 
							parent.B = 0;
							u(parent);
							return ;
						
						case 0: 
							parent.B = 1;
							break;
						
						case 1: 
							switch (parent.x.B) {
								case - 1: 
									int grandchildBalance = parent.x.R.B;
									
									vN(parent);
									parent.B = 0;
									
									switch (grandchildBalance) {
										case - 1: 
											parent.R.B = 0;
											parent.x.B = 1;
											break;
										
										case 0: 
											parent.x.B = 0;
											break;
										
										case 1: 
											parent.R.B = - 1;
											parent.x.B = 0;
											break;
									}
									
									u(parent);
									break;
								
								case 0: 
									// Balanced sibling: after O the subtree keeps its height, so
									// no recursion follows.
									O(parent);
									parent.B = - 1;
									parent.R.B = 1;
									return ;
								
								case 1: 
									// Sibling leaning the same way: both end at 0 and the subtree
									// is one shorter, so u continues upward.
									O(parent);
									parent.B = 0;
									parent.R.B = 0;
									u(parent);
									return ;
							}
							
							break;
					}
				} else if (parent.x == node) {
					switch (parent.B) {
						case - 1: 
							switch (parent.R.B) {
								case - 1: 
									X(parent);
									parent.B = 0;
									parent.x.B = 0;
									u(parent);
									break;
								
								case 0: 
									X(parent);
									parent.B = 1;
									parent.x.B = - 1;
									break;
								
								case 1: 
									int grandchildBalance = parent.R.x.B;
									
									G(parent);
									parent.B = 0;
									
									switch (grandchildBalance) {
										case - 1: 
											parent.x.B = 1;
											parent.R.B = 0;
											break;
										
										case 0: 
											parent.R.B = 0;
											break;
										
										case 1: 
											parent.x.B = 0;
											parent.R.B = - 1;
											break;
									}
									
									u(parent);
									break;
							}
							
							break;
						
						case 0: 
							parent.B = - 1;
							break;
						
						case 1: 
							parent.B = 0;
							u(parent);
							return ;
					}
				}
			}
		}
		/// <summary>
		/// O mirrors X and vN mirrors G. Each ends with YYA.k on node, and callers keep reading
		/// balances through node and its children afterward.
		/// </summary>
		internal void O(YYq node)
		{
			YYq child = node.x;
			node.k(child.x);
			child.k(child.R);
			child.r(node.R);
			node.r(child);
			YYA.k(node, child);
		}
		internal void X(YYq node)
		{
			YYq child = node.R;
			node.r(child.R);
			child.r(child.x);
			child.k(node.x);
			node.k(child);
			YYA.k(node, child);
		}
		internal void vN(YYq node)
		{
			YYq child = node.x;
			YYq grandchild = child.R;
			child.r(grandchild.x);
			grandchild.k(grandchild.R);
			grandchild.r(node.R);
			node.r(grandchild);
			YYA.k(node, grandchild);
		}
		internal void G(YYq node)
		{
			YYq child = node.R;
			YYq grandchild = child.x;
			child.k(grandchild.R);
			grandchild.r(grandchild.x);
			grandchild.k(node.x);
			node.k(grandchild);
			YYA.k(node, grandchild);
		}
	}
}
