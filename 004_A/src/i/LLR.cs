/*
 * AVL-style binary search tree built on LLk, whose top node is base.bso and whose item count is
 * base.h. ne descends by MR to insert an item or overwrite an equal one. RebalanceAfterInsert then
 * walks up parent links, updating bsp (right height minus left height) and rotating where one side
 * becomes two levels taller. nT removes through RemoveNode and RebalanceAfterRemove, which can
 * keep climbing because a rotation may shrink a subtree. Rotations relink under the same top node
 * object before calling LLk.o, so that node's parent link never changes; the Check and Print
 * methods validate or dump the tree.
 */
using System;
using System.Collections;
using System.IO;

namespace i
{
	internal sealed class LLr : LLk
	{
		public LLr(IComparer comparer) : base(comparer)
		{
		}

		internal void CheckTree()
		{
			if (!this.b())
			{
				this.CheckBalance(base.bso);
				this.CheckOrder(base.bso);
			}
		}

		internal void CheckContainment(LLc node)
		{
			// Visits every node: the loop walks the right chain while recursion covers each left
			// subtree, and any value nL rejects throws.
			while (node != null)
			{
				if (!base.nL(node.y))
				{
					throw new Exception(Leh.Q<object, object>("Internal error: containment trouble", node.y, 813, '\u033B'));
				}
				this.CheckContainment(node.M);
				node = node.w;
			}
		}

		internal void CheckOrder(LLc node)
		{
			if (node == null)
			{
				return;
			}
			// Only compares each node with its immediate children, requiring the left to compare
			// below it and the right above, so equal values fail too.
			if (node.M != null && this.MR(node.M.y, node.y) >= 0)
			{
				throw new InvalidOperationException("Internal error: compare values trouble");
			}
			if (node.w != null && this.MR(node.w.y, node.y) <= 0)
			{
				throw new InvalidOperationException("Internal error: compare values trouble");
			}
			this.CheckOrder(node.M);
			this.CheckOrder(node.w);
		}

		internal void PrintPathToRoot(LLc node)
		{
			if (node.J != null)
			{
				if (node.J.M == node)
				{
					PN.A<string, TextWriter>(Bz.a('\n', 26), Leh.Q<object, object>("left up ", node.J, 587, '\u025D'), 830, 771);
				}
				else
				{
					Bz.a('ϰ', 992).WriteLine("right up " + node.J);
				}
				this.PrintPathToRoot(node.J);
			}
		}

		internal void PrintTree(LLc node, string indent)
		{
			if (node == null)
			{
				return;
			}
			if (node == base.bso)
			{
				Bz.a('\u0083', 147).WriteLine(Leh.Q<object, object>(indent, node, 295, '\u0131'));
			}
			else
			{
				Bz.a('Ū', 378).WriteLine(string.Concat(new object[]
				{
					indent,
					((node.J.M == node) ? "[l] " : "[r] "),
					node
				}));
			}
			this.PrintTree(node.M, jP.h<string, string>(indent, " ", 68, 0));
			this.PrintTree(node.w, jP.h<string, string>(indent, " ", 655, 715));
		}

		internal int CheckBalance(LLc node)
		{
			int leftHeight = 0;
			int rightHeight = 0;
			// Heights count a leaf as 1, and a leaf must have bsp 0.
			if (node.M == null && node.w == null)
			{
				if (node.bsp == 0)
				{
					return 1;
				}
				throw new Exception("Internal error: balance trouble");
			}
			// With only a left child, that child must be a leaf and bsp must be -1; the right-only
			// case mirrors this with +1.
			if (node.w == null)
			{
				leftHeight = this.CheckBalance(node.M);
				if (leftHeight > 1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				if (node.bsp != -1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				return leftHeight + 1;
			}
			if (node.M == null)
			{
				rightHeight = this.CheckBalance(node.w);
				if (rightHeight > 1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				if (node.bsp != 1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				return rightHeight + 1;
			}
			leftHeight = this.CheckBalance(node.M);
			rightHeight = this.CheckBalance(node.w);
			// bsp must equal right height minus left height, e.g. heights 2 and 3 require bsp 1.
			if (rightHeight - leftHeight != node.bsp)
			{
				object[] array = new object[4];
				array[0] = "Internal error: balance trouble ";
				array[1] = leftHeight;
				array[2] = " ";
				array[3] = rightHeight;
				throw new Exception(LMF.YLb.R(array, 'ľ', 278));
			}
			return kL.W(leftHeight, rightHeight, 416, 503) + 1;
		}

		public override void ne(object item)
		{
			LLc parent = null;
			LLc current = base.bso;
			while (current != null)
			{
				parent = current;
				// Smaller items go left; otherwise the second MR test finds an equal item, which
				// replaces the stored value with no change to count or shape.
				if (this.MR(item, parent.y) < 0)
				{
					current = current.M;
					continue;
				}
				else
				{
					if (this.MR(item, current.y) <= 0)
					{
						current.y = item;
						return;
					}
					current = current.w;
					continue;
				}
			}
			if (parent == null)
			{
				base.bso = new LLc(item);
			}
			else
			{
				current = new LLc(item);
				// If parent had bsp 0, the new leaf makes it taller and the change climbs; if
				// parent leaned the other way, it becomes balanced and nothing above changes.
				if (this.MR(item, parent.y) < 0)
				{
					parent.r(current);
					if (parent.bsp != 1)
					{
						parent.bsp = -1;
						this.RebalanceAfterInsert(parent);
					}
					else
					{
						parent.bsp = 0;
					}
				}
				else
				{
					parent.l(current);
					if (parent.bsp != -1)
					{
						parent.bsp = 1;
						this.RebalanceAfterInsert(parent);
					}
					else
					{
						parent.bsp = 0;
					}
				}
			}
			base.h++;
		}

		internal void RebalanceAfterInsert(LLc node)
		{
			// node's subtree has just grown by one level; the climb stops at the top node.
			if (node.J == null)
			{
				return;
			}
			LLc parent = node.J;
			if (parent.M == node)
			{
				// As a left child: a parent at -1 is now two taller on the left and is rotated, 0
				// becomes -1 and keeps climbing, and +1 becomes 0 and stops.
				switch (parent.bsp)
				{
				case -1:
					switch (node.bsp)
					{
					// Left-left case, e.g. inserting 3, 2, 1: node 2 and parent 3 both reach -1,
					// one right rotation leaves 2 on top with 1 and 3 as children, and both bsp
					// become 0.
					case -1:
						this.RotateRight(parent);
						parent.bsp = 0;
						parent.w.bsp = 0;
						return;
					case 1:
					{
						// The grandchild's bsp is read before the double rotation moves it,
						// because it decides the two new child balances.
						int grandchildBalance = parent.M.w.bsp;
						this.RotateLeftRight(parent);
						parent.bsp = 0;
						switch (grandchildBalance)
						{
						case -1:
							parent.M.bsp = 0;
							parent.w.bsp = 1;
							break;
						case 0:
							parent.M.bsp = 0;
							parent.w.bsp = 0;
							break;
						case 1:
							parent.M.bsp = -1;
							parent.w.bsp = 0;
							break;
						}
						return;
					}
					}
					return;
				case 0:
					parent.bsp = -1;
					this.RebalanceAfterInsert(parent);
					return;
				case 1:
					parent.bsp = 0;
					return;
				}
			}
			else if (parent.w == node)
			{
				// Mirror of the left side: +1 with a right-leaning child takes a single left
				// rotation and a left-leaning child takes a double rotation.
				switch (parent.bsp)
				{
				case -1:
					parent.bsp = 0;
					return;
				case 0:
					parent.bsp = 1;
					this.RebalanceAfterInsert(parent);
					return;
				case 1:
					switch (node.bsp)
					{
					case 1:
						this.RotateLeft(parent);
						parent.bsp = 0;
						parent.M.bsp = 0;
						return;
					case -1:
					{
						int grandchildBalance = parent.w.M.bsp;
						this.RotateRightLeft(parent);
						parent.bsp = 0;
						switch (grandchildBalance)
						{
						case -1:
							parent.w.bsp = 1;
							parent.M.bsp = 0;
							break;
						case 0:
							parent.w.bsp = 0;
							parent.M.bsp = 0;
							break;
						case 1:
							parent.w.bsp = 0;
							parent.M.bsp = -1;
							break;
						}
						return;
					}
					}
					return;
				}
			}
		}

		/// <summary>
		/// The count is decremented only when the item is found; removing a missing item changes
		/// nothing.
		/// </summary>
		public override void nT(object item)
		{
			LLc node = this.nZ(item);
			if (node != null)
			{
				this.RemoveNode(node);
				base.h--;
			}
		}

		internal void RemoveNode(LLc node)
		{
			LLc parent = node.J;
			// With two children, LLk.o is applied to node and the node E returns for its right
			// subtree, and recursion removes that node instead.
			if (node.M != null && node.w != null)
			{
				LLc successor = E(node.w);
				LLk.o(node, successor);
				this.RemoveNode(successor);
				return;
			}
			if (node.M == null && node.w == null)
			{
				if (parent == null)
				{
					base.bso = null;
					return;
				}
				// Rebalancing runs before unlinking because it finds the side through parent.M ==
				// node. node.J is read again afterward because a rotation can give the leaf a new
				// parent; e.g. removing a left leaf whose parent has bsp 1 puts the leaf under the
				// parent's former right child.
				this.RebalanceAfterRemove(node);
				if (node.J.M == node)
				{
					node.J.M = null;
					return;
				}
				node.J.w = null;
				return;
			}
			else
			{
				// In a tree that passes CheckBalance, a lone child is a leaf, so copying its value
				// up and dropping both links removes exactly one level.
				if (node.M != null)
				{
					node.y = node.M.y;
				}
				else
				{
					node.y = node.w.y;
				}
				node.M = (node.w = null);
				node.bsp = 0;
				this.RebalanceAfterRemove(node);
				return;
			}
		}

		internal void RebalanceAfterRemove(LLc node)
		{
			if (node.J == null)
			{
				return;
			}
			LLc parent = node.J;
			if (parent.M == node)
			{
				// node's subtree has just lost a level. As a left child: a parent at -1 becomes 0
				// and keeps climbing, 0 becomes +1 with unchanged height and stops, and +1 needs a
				// rotation chosen by the right child's bsp.
				switch (parent.bsp)
				{
				case -1:
					parent.bsp = 0;
					this.RebalanceAfterRemove(parent);
					return;
				case 0:
					parent.bsp = 1;
					return;
				case 1:
					switch (parent.w.bsp)
					{
					case -1:
					{
						int grandchildBalance = parent.w.M.bsp;
						this.RotateRightLeft(parent);
						parent.bsp = 0;
						switch (grandchildBalance)
						{
						case -1:
							parent.M.bsp = 0;
							parent.w.bsp = 1;
							break;
						case 0:
							parent.w.bsp = 0;
							break;
						case 1:
							parent.M.bsp = -1;
							parent.w.bsp = 0;
							break;
						}
						this.RebalanceAfterRemove(parent);
						return;
					}
					// A right child with bsp 0 leaves the rotated subtree as tall as before, so
					// this rotation ends the climb.
					case 0:
						this.RotateLeft(parent);
						parent.bsp = -1;
						parent.M.bsp = 1;
						return;
					case 1:
						this.RotateLeft(parent);
						parent.bsp = 0;
						parent.M.bsp = 0;
						this.RebalanceAfterRemove(parent);
						return;
					}
					return;
				}
			}
			else if (parent.w == node)
			{
				switch (parent.bsp)
				{
				// Mirror of the left side, with a rotation chosen by the left child's bsp.
				case -1:
					switch (parent.M.bsp)
					{
					case -1:
						this.RotateRight(parent);
						parent.bsp = 0;
						parent.w.bsp = 0;
						this.RebalanceAfterRemove(parent);
						return;
					case 0:
						this.RotateRight(parent);
						parent.bsp = 1;
						parent.w.bsp = -1;
						return;
					case 1:
					{
						int grandchildBalance = parent.M.w.bsp;
						this.RotateLeftRight(parent);
						parent.bsp = 0;
						switch (grandchildBalance)
						{
						case -1:
							parent.w.bsp = 1;
							parent.M.bsp = 0;
							break;
						case 0:
							parent.M.bsp = 0;
							break;
						case 1:
							parent.w.bsp = 0;
							parent.M.bsp = -1;
							break;
						}
						this.RebalanceAfterRemove(parent);
						return;
					}
					}
					return;
				case 0:
					parent.bsp = -1;
					return;
				case 1:
					parent.bsp = 0;
					this.RebalanceAfterRemove(parent);
					return;
				}
			}
		}

		internal void RotateLeft(LLc node)
		{
			// node keeps its place and parent link; its right takes child's right subtree, child
			// shifts its left subtree to the right and takes node's old left, then becomes node's
			// left child.
			LLc child = node.w;
			node.l(child.w);
			child.l(child.M);
			child.r(node.M);
			node.r(child);
			LLk.o(node, child);
		}

		internal void RotateRight(LLc node)
		{
			// Mirror of RotateLeft: node's left takes child's left subtree, and child, now holding
			// its old right and node's old right subtrees, becomes node's right child.
			LLc child = node.M;
			node.r(child.M);
			child.r(child.w);
			child.l(node.w);
			node.l(child);
			LLk.o(node, child);
		}

		internal void RotateRightLeft(LLc node)
		{
			// Double rotation in one relinking: the grandchild moves to node's left holding node's
			// old left and its own left subtree, while child stays right and takes the
			// grandchild's right subtree.
			LLc child = node.w;
			LLc grandchild = child.M;
			child.r(grandchild.w);
			grandchild.l(grandchild.M);
			grandchild.r(node.M);
			node.r(grandchild);
			LLk.o(node, grandchild);
		}

		internal void RotateLeftRight(LLc node)
		{
			// Mirror of RotateRightLeft: the grandchild moves to node's right holding its own
			// right subtree and node's old right, while child keeps the left and takes the
			// grandchild's left subtree.
			LLc child = node.M;
			LLc grandchild = child.w;
			child.l(grandchild.M);
			grandchild.r(grandchild.w);
			grandchild.l(node.w);
			node.l(grandchild);
			LLk.o(node, grandchild);
		}
	}
}
