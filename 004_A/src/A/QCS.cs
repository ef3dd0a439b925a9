/*
 * Keeps items sorted in an AVL tree whose nodes link to a left child (zp), a right child (L) and a
 * parent (zo), and store in R the right subtree height minus the left subtree height. Insertion
 * and removal change the tree at a leaf and then call the rebalancing methods. These walk up the
 * parent links and stop once a subtree keeps its height. Rotations rewire children through P
 * (right) and S (left) and then swap items, so the top node object of a rotated subtree stays in
 * place and no parent or root link needs redirecting. The check and print methods read the tree
 * and throw or write to the console.
 */
namespace A
{
	using System;

	/// A balanced (AVL) binary search tree in which each node also knows its parent.
	internal class QCS : ZCS
	{
		public QCS(System.Collections.IComparer P) : base(P)
		{
		}

		/// Checks the balance and the order of the whole tree.
		internal virtual void CheckTree()
		{
			// CheckBalance reads node fields without a null check, so an empty tree is skipped.
			if (!P())
			{
				CheckBalance(root);
				CheckOrder(root);
			}
		}

		/// Checks that every item of a subtree can be found.
		internal virtual void CheckContainment(LNS node)
		{
			if (node == null)
				return;
			// Fails when a search from the root with the comparer does not lead to this item.
			if (!P(node.T))
				throw new System.Exception("Internal error: containment trouble" + node.T);
			CheckContainment(node.zp);
			CheckContainment(node.L);
		}

		/// Checks that the items of a subtree are ordered.
		internal virtual void CheckOrder(LNS node)
		{
			if (node == null)
				return;
			// Comparisons are strict, so two equal items are rejected too; this matches I, which
			// replaces an equal item instead of adding it.
			if (node.zp != null && Compare(node.zp.T, node.T) >= 0)
				throw new System.InvalidOperationException("Internal error: compare values trouble");
			if (node.L != null && Compare(node.L.T, node.T) <= 0)
				throw new System.InvalidOperationException("Internal error: compare values trouble");
			CheckOrder(node.zp);
			CheckOrder(node.L);
		}

		/// Prints the path from a node up to the root.
		internal virtual void PrintUplinks(LNS node)
		{
			if (node.zo == null)
				return;
			// A node that is not its parent's left child is reported as reached from the right.
			if ((object) node.zo.zp != (object) node)
				System.Console.Out.WriteLine("right up " + node.zo);
			else
				System.Console.Out.WriteLine("left up " + node.zo);
			PrintUplinks(node.zo);
		}

		/// Debugging tree utility to print tree contents.
		internal virtual void Print(LNS node, string indent)
		{
			if (node != null)
			{
				if ((object) node == (object) root)
				{
					System.Console.Out.WriteLine(indent + node);
				}
				else
				{
					string side;
					if ((object) node.zo.zp == (object) node)
						side = "[l] ";
					else
						side = "[r] ";
					System.Console.Out.WriteLine(indent + side + node);
				}
				Print(node.zp, indent + " ");
				Print(node.L, indent + " ");
			}
		}

		/// Checks the balance values of a subtree and returns its height.
		internal virtual int CheckBalance(LNS node)
		{
			int balLeft = 0, balRight = 0;
			// A leaf has height 1 and must have balance 0.
			if (node.zp == null && node.L == null)
			{
				if (node.R == 0)
					return 1;
				throw new System.Exception("Internal error: balance trouble");
			}
			// With only a left child, that child must be a leaf and R must be -1; for example a
			// left height of 1 gives height 2.
			if (node.L == null)
			{
				balLeft = CheckBalance(node.zp);
				if (balLeft > 1 || node.R != -1)
					throw new System.Exception("Internal error: balance trouble");
				return balLeft + 1;
			}
			if (node.zp == null)
			{
				balRight = CheckBalance(node.L);
				if (balRight > 1 || node.R != 1)
					throw new System.Exception("Internal error: balance trouble");
				return balRight + 1;
			}
			balLeft = CheckBalance(node.zp);
			balRight = CheckBalance(node.L);
			// R must equal right height minus left height; for example heights 2 on the left and 3
			// on the right need R = 1.
			if (balRight - balLeft != node.R)
				throw new System.Exception("Internal error: balance trouble " + balLeft + " " + balRight);
			return System.Math.Max(balLeft, balRight) + 1;
		}

		/// add an item in the tree.
		public override void I(object item)
		{
			LNS parent = null;
			LNS current = root;
			if (current == null)
			{
				root = new LNS(item);
			}
			else
			{
				while (current != null)
				{
					parent = current;
					if (Compare(item, current.T) < 0)
					{
						current = current.zp;
					}
					else if (Compare(item, current.T) <= 0)
					{
						// an equal item replaces the old one
						current.T = item;
						return;
					}
					else
					{
						current = current.L;
					}
				}
				current = new LNS(item);
				// Equal items already returned, so here the new leaf is greater and goes right.
				if (Compare(item, parent.T) >= 0)
				{
					parent.P(current);
					// The parent had no right child, so R was 0 or -1. From 0 it now leans right
					// and its height grew, so the growth is passed up. From -1 it becomes balanced
					// at the same height.
					if (parent.R != -1)
					{
						parent.R = 1;
						RebalanceAfterInsert(parent);
					}
					else
					{
						parent.R = 0;
					}
				}
				else
				{
					parent.S(current);
					if (parent.R != 1)
					{
						parent.R = -1;
						RebalanceAfterInsert(parent);
					}
					else
					{
						parent.R = 0;
					}
				}
			}
			// The size grows only when a new node was linked.
			size++;
		}

		/// Rebalances the tree upwards after the subtree of the node got higher.
		internal virtual void RebalanceAfterInsert(LNS node)
		{
			if (node.zo == null)
				return;
			LNS parent = node.zo;
			if ((object) parent.zp == (object) node)
			{
				// The left side grew. From 0 the parent's height grows and the walk goes on, and
				// from 1 it becomes balanced and stops. From -1 the left is two levels taller, and
				// the node's own balance picks a single or a double rotation; both restore the old
				// height, so the walk stops.
				switch (parent.R)
				{
					case 0:
						parent.R = -1;
						RebalanceAfterInsert(parent);
						return;
					case 1:
						parent.R = 0;
						return;
					case -1:
						switch (node.R)
						{
							case -1:
								RotateRight(parent);
								parent.R = 0;
								parent.L.R = 0;
								return;
							case 1:
								// The inner node's balance is read before the rotation moves it.
								// When it is -1, its taller left subtree joins the left node,
								// which ends balanced, and its shorter right subtree joins the
								// right node, which ends at 1.
								int innerBalance = parent.zp.L.R;
								RotateLeftRight(parent);
								parent.R = 0;
								switch (innerBalance)
								{
									case -1:
										parent.zp.R = 0;
										parent.L.R = 1;
										return;
									case 0:
										parent.zp.R = 0;
										parent.L.R = 0;
										return;
									case 1:
										parent.zp.R = -1;
										parent.L.R = 0;
										return;
								}
								return;
						}
						return;
				}
				return;
			}
			// Mirror of the left case, with the signs reversed.
			if ((object) parent.L == (object) node)
			{
				switch (parent.R)
				{
					case 0:
						parent.R = 1;
						RebalanceAfterInsert(parent);
						return;
					case -1:
						parent.R = 0;
						return;
					case 1:
						switch (node.R)
						{
							case 1:
								RotateLeft(parent);
								parent.R = 0;
								parent.zp.R = 0;
								return;
							case -1:
								int innerBalance = parent.L.zp.R;
								RotateRightLeft(parent);
								parent.R = 0;
								switch (innerBalance)
								{
									case -1:
										parent.L.R = 1;
										parent.zp.R = 0;
										return;
									case 0:
										parent.L.R = 0;
										parent.zp.R = 0;
										return;
									case 1:
										parent.L.R = 0;
										parent.zp.R = -1;
										return;
								}
								return;
						}
						return;
				}
			}
		}

		/// do tree search for deletion
		public override void V(object item)
		{
			// An absent item leaves the tree and the size unchanged.
			LNS remove = Find(item);
			if (remove != null)
			{
				RemoveNode(remove);
				size--;
			}
		}

		internal virtual void RemoveNode(LNS node)
		{
			LNS parent = node.zo;
			if (node.zp == null && node.L == null)
			{
				// a leaf
				if (parent == null)
				{
					root = null;
					return;
				}
				// Rebalances while the leaf is still linked, since rebalancing finds the shrunken
				// side by comparing the parent's children with the node. Afterward node.zo is read
				// again, because rotations may have hung the leaf under another node object.
				RebalanceAfterRemove(node);
				if ((object) node.zo.zp != (object) node)
					node.zo.L = null;
				else
					node.zo.zp = null;
				return;
			}
			if (node.zp != null && node.L != null)
			{
				// two children: remove the following node instead
				LNS next = Min(node.L);
				SwapItems(node, next);
				RemoveNode(next);
				return;
			}
			// one child: take over its item
			if (node.zp == null)
				node.T = node.L.T;
			else
				node.T = node.zp.T;
			// In a valid AVL tree the single child is a leaf. After taking its item, this node
			// becomes a leaf one level lower, and that loss of height is passed upward.
			node.zp = node.L = null;
			node.R = 0;
			RebalanceAfterRemove(node);
		}

		/// Rebalances the tree upwards after the subtree of the node got lower.
		internal virtual void RebalanceAfterRemove(LNS node)
		{
			if (node.zo == null)
				return;
			LNS parent = node.zo;
			if ((object) parent.zp == (object) node)
			{
				// The left side shrank. From -1 the height drops and the walk continues; from 0
				// the height stays. From 1 the right is two levels taller, and the right child's
				// balance chooses the rotation.
				switch (parent.R)
				{
					case -1:
						parent.R = 0;
						RebalanceAfterRemove(parent);
						return;
					case 0:
						parent.R = 1;
						return;
					case 1:
						switch (parent.L.R)
						{
							case -1:
								int innerBalance = parent.L.zp.R;
								RotateRightLeft(parent);
								parent.R = 0;
								switch (innerBalance)
								{
									case -1:
										parent.zp.R = 0;
										parent.L.R = 1;
										break;
									case 0:
										parent.L.R = 0;
										break;
									case 1:
										parent.zp.R = -1;
										parent.L.R = 0;
										break;
								}
								RebalanceAfterRemove(parent);
								return;
							// A balanced right child gives a single rotation that keeps the
							// subtree height, so the walk stops.
							case 0:
								RotateLeft(parent);
								parent.R = -1;
								parent.zp.R = 1;
								return;
							case 1:
								RotateLeft(parent);
								parent.R = 0;
								parent.zp.R = 0;
								RebalanceAfterRemove(parent);
								return;
						}
						return;
				}
				return;
			}
			if ((object) parent.L == (object) node)
			{
				// Mirror of the left case: a shrunken right side makes the parent lean left or
				// forces a rotation chosen by the left child's balance.
				switch (parent.R)
				{
					case -1:
						switch (parent.zp.R)
						{
							case -1:
								RotateRight(parent);
								parent.R = 0;
								parent.L.R = 0;
								RebalanceAfterRemove(parent);
								return;
							case 0:
								RotateRight(parent);
								parent.R = 1;
								parent.L.R = -1;
								return;
							case 1:
								int innerBalance = parent.zp.L.R;
								RotateLeftRight(parent);
								parent.R = 0;
								switch (innerBalance)
								{
									case -1:
										parent.L.R = 1;
										parent.zp.R = 0;
										break;
									case 0:
										parent.zp.R = 0;
										break;
									case 1:
										parent.L.R = 0;
										parent.zp.R = -1;
										break;
								}
								RebalanceAfterRemove(parent);
								return;
						}
						return;
					case 0:
						parent.R = -1;
						return;
					case 1:
						parent.R = 0;
						RebalanceAfterRemove(parent);
						return;
				}
			}
		}

		internal virtual void RotateLeft(LNS node)
		{
			// The right child object becomes the left child, taking the old left subtree and its
			// own old left subtree. After the item swap, the top object holds the child's item and
			// the child object holds the top's old item.
			LNS child = node.L;
			node.P(child.L);
			child.P(child.zp);
			child.S(node.zp);
			node.S(child);
			SwapItems(node, child);
		}

		internal virtual void RotateRight(LNS node)
		{
			LNS child = node.zp;
			node.S(child.zp);
			child.S(child.L);
			child.P(node.L);
			node.P(child);
			SwapItems(node, child);
		}

		internal virtual void RotateRightLeft(LNS node)
		{
			// Double rotation: the right child's left child is lifted to the top by rewiring, and
			// its item is then swapped into the top node object.
			LNS child = node.L;
			LNS grandChild = child.zp;
			child.S(grandChild.L);
			grandChild.P(grandChild.zp);
			grandChild.S(node.zp);
			node.S(grandChild);
			SwapItems(node, grandChild);
		}

		internal virtual void RotateLeftRight(LNS node)
		{
			LNS child = node.zp;
			LNS grandChild = child.L;
			child.P(grandChild.zp);
			grandChild.S(grandChild.L);
			grandChild.P(node.L);
			node.P(grandChild);
			SwapItems(node, grandChild);
		}
	}
}
