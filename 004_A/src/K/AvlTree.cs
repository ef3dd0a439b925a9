/*
 * Keeps a height-balanced binary search tree on top of cNq. rI walks down from Y with gL to place
 * a value. RebalanceAfterInsert then climbs upward, updating the M values and rotating where one
 * side gets two levels taller; CheckBalance requires each M to equal right height minus left
 * height. rL removes through RemoveNode, which passes the lost level to RebalanceAfterRemove.
 * Validate and the Check methods throw on the first broken rule, and the Print methods write text.
 */
using System;
using System.Collections;
using System.IO;

namespace k
{
	internal sealed class AvlTree : cNq
	{
		public AvlTree(IComparer comparer) : base(comparer)
		{
		}

		internal void Validate()
		{
			if (!b())
			{
				this.CheckBalance(Y);
				this.CheckOrder(Y);
			}
		}

		internal void CheckContainment(cNN node)
		{
			if (node != null)
			{
				// Every value in the subtree must satisfy rd, checked in preorder; a null node
				// ends its branch, so an empty subtree passes.
				if (!rd(node.U))
				{
					throw new Exception("Internal error: containment trouble" + node.U);
				}
				this.CheckContainment(node.bop);
				this.CheckContainment(node.r);
			}
		}

		internal void CheckOrder(cNN node)
		{
			if (node == null)
			{
				return;
			}
			// Each node is compared only with its direct children: the bop child's value must give
			// gL below 0 against it and the r child's above 0, so equal values fail on either
			// side.
			if (node.bop != null && gL(node.bop.U, node.U) >= 0)
			{
				throw new InvalidOperationException("Internal error: compare values trouble");
			}
			if (node.r != null && gL(node.r.U, node.U) <= 0)
			{
				throw new InvalidOperationException("Internal error: compare values trouble");
			}
			this.CheckOrder(node.bop);
			this.CheckOrder(node.r);
		}

		internal void PrintPathToRoot(cNN node)
		{
			if (node.S != null)
			{
				if (node.S.bop == node)
				{
					cbE.A('ȱ', 'ɐ').WriteLine("left up " + node.S);
				}
				else
				{
					cbE.A('̵', '͔').WriteLine("right up " + node.S);
				}
				this.PrintPathToRoot(node.S);
			}
		}

		internal void PrintTree(cNN node, string indent)
		{
			if (node != null)
			{
				if (node == Y)
				{
					cbE.A('ƍ', 'Ǭ').WriteLine(indent + node);
				}
				else
				{
					TextWriter textWriter = cbE.A('ų', 'Ē');
					string side;
					if (node.S.bop == node)
					{
						side = "[l] ";
					}
					else
					{
						side = "[r] ";
					}
					textWriter.WriteLine(indent + side + node);
				}
				this.PrintTree(node.bop, indent + " ");
				this.PrintTree(node.r, indent + " ");
			}
		}

		/// <summary>
		/// Returns the subtree height, a leaf counting 1, and throws unless M equals right minus
		/// left height; e.g. bop and r subtrees of heights 2 and 1 need M == -1 and give 3. node
		/// must not be null.
		/// </summary>
		internal int CheckBalance(cNN node)
		{
			int leftHeight = 0;
			int rightHeight = 0;
			if (node.bop == null && node.r == null)
			{
				if (node.M != 0)
				{
					throw new Exception("Internal error: balance trouble");
				}
				return 1;
			}
			if (node.bop == null)
			{
				rightHeight = this.CheckBalance(node.r);
				if (rightHeight > 1 || node.M != 1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				return rightHeight + 1;
			}
			if (node.r == null)
			{
				leftHeight = this.CheckBalance(node.bop);
				if (leftHeight > 1 || node.M != -1)
				{
					throw new Exception("Internal error: balance trouble");
				}
				return leftHeight + 1;
			}
			leftHeight = this.CheckBalance(node.bop);
			rightHeight = this.CheckBalance(node.r);
			if (rightHeight - leftHeight != node.M)
			{
				throw new Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
			}
			return Math.Max(leftHeight, rightHeight) + 1;
		}

		public override void rI(object A_0)
		{
			cNN parent = null;
			cNN current = Y;
			if (current == null)
			{
				Y = new cNN(A_0);
				this.k++;
				return;
			}
			while (current != null)
			{
				parent = current;
				if (gL(A_0, current.U) < 0)
				{
					current = current.bop;
				}
				else if (gL(A_0, current.U) > 0)
				{
					current = current.r;
				}
				else
				{
					// An equal value overwrites U in place and returns before k is incremented, so
					// repeating a value never adds a node.
					current.U = A_0;
					return;
				}
			}
			current = new cNN(A_0);
			if (gL(A_0, parent.U) >= 0)
			{
				parent.i(current);
				if (parent.M != -1)
				{
					parent.M = 1;
					this.RebalanceAfterInsert(parent);
				}
				else
				{
					parent.M = 0;
				}
			}
			else
			{
				parent.G(current);
				if (parent.M != 1)
				{
					parent.M = -1;
					this.RebalanceAfterInsert(parent);
				}
				else
				{
					parent.M = 0;
				}
			}
			this.k++;
		}

		/// <summary>
		/// Runs after node's subtree grew one level. Every caller sets node.M to -1 or 1 just
		/// before the call, which is why the inner switches cover only those two values.
		/// </summary>
		internal void RebalanceAfterInsert(cNN node)
		{
			if (node.S == null)
			{
				return;
			}
			cNN parent = node.S;
			// On parent's bop side, M of 1 becomes 0 and the climb stops, and 0 passes the growth
			// further up. A value of -1 means that side is now two levels taller, so a rotation
			// rebalances and ends the climb.
			if (parent.bop == node)
			{
				switch (parent.M)
				{
				case -1:
					switch (node.M)
					{
					case -1:
						this.RotateRight(parent);
						parent.M = 0;
						parent.r.M = 0;
						break;
					case 1:
						// Read before RotateLeftRight moves that node; e.g. if it was 1, the new
						// bop child ends at -1 and the new r child at 0, with parent at 0.
						int balance = parent.bop.r.M;
						this.RotateLeftRight(parent);
						parent.M = 0;
						switch (balance)
						{
						case -1:
							parent.bop.M = 0;
							parent.r.M = 1;
							break;
						case 0:
							parent.bop.M = 0;
							parent.r.M = 0;
							break;
						case 1:
							parent.bop.M = -1;
							parent.r.M = 0;
							break;
						}
						break;
					}
					break;
				case 0:
					parent.M = -1;
					this.RebalanceAfterInsert(parent);
					break;
				case 1:
					parent.M = 0;
					break;
				}
			}
			else if (parent.r == node)
			{
				switch (parent.M)
				{
				case -1:
					parent.M = 0;
					break;
				case 0:
					parent.M = 1;
					this.RebalanceAfterInsert(parent);
					break;
				case 1:
					switch (node.M)
					{
					case -1:
						int balance = parent.r.bop.M;
						this.RotateRightLeft(parent);
						parent.M = 0;
						switch (balance)
						{
						case -1:
							parent.r.M = 1;
							parent.bop.M = 0;
							break;
						case 0:
							parent.r.M = 0;
							parent.bop.M = 0;
							break;
						case 1:
							parent.r.M = 0;
							parent.bop.M = -1;
							break;
						}
						break;
					case 1:
						this.RotateLeft(parent);
						parent.M = 0;
						parent.bop.M = 0;
						break;
					}
					break;
				}
			}
		}

		/// <summary>
		/// The count is decremented only when rp finds a node; removing an absent value changes
		/// nothing.
		/// </summary>
		public override void rL(object A_0)
		{
			cNN cNN = rp(A_0);
			if (cNN != null)
			{
				this.RemoveNode(cNN);
				this.k--;
			}
		}

		/// <summary>
		/// With two children the removal moves to the node P(node.r) returns, after H(node,
		/// successor), so the node finally unlinked has at most one child.
		/// </summary>
		internal void RemoveNode(cNN node)
		{
			cNN parent = node.S;
			if (node.bop != null && node.r != null)
			{
				cNN successor = P(node.r);
				H(node, successor);
				this.RemoveNode(successor);
				return;
			}
			if (node.bop != null || node.r != null)
			{
				// CheckBalance allows a lone child only if it is a leaf, so copying its U up and
				// clearing both links drops that leaf; node, now a leaf with M 0, reports the lost
				// level.
				if (node.bop == null)
				{
					node.U = node.r.U;
				}
				else
				{
					node.U = node.bop.U;
				}
				node.bop = (node.r = null);
				node.M = 0;
				this.RebalanceAfterRemove(node);
				return;
			}
			if (parent == null)
			{
				Y = null;
				return;
			}
			// Rebalancing runs before the unlink because RebalanceAfterRemove finds node's side by
			// comparing it with its S node's bop and r.
			this.RebalanceAfterRemove(node);
			if (node.S.bop == node)
			{
				node.S.bop = null;
			}
			else
			{
				node.S.r = null;
			}
		}

		/// <summary>
		/// Runs when node's subtree lost one level. A parent that becomes 0 also shrank, so the
		/// climb goes on; one that becomes -1 or 1 kept its height and stops. After a rotation,
		/// only a sibling M of 0 keeps the height and stops without recursing.
		/// </summary>
		internal void RebalanceAfterRemove(cNN node)
		{
			if (node.S == null)
			{
				return;
			}
			cNN parent = node.S;
			if (parent.bop == node)
			{
				switch (parent.M)
				{
				case -1:
					parent.M = 0;
					this.RebalanceAfterRemove(parent);
					break;
				case 0:
					parent.M = 1;
					break;
				case 1:
					switch (parent.r.M)
					{
					case -1:
						int balance = parent.r.bop.M;
						this.RotateRightLeft(parent);
						parent.M = 0;
						switch (balance)
						{
						case -1:
							parent.bop.M = 0;
							parent.r.M = 1;
							break;
						case 0:
							parent.r.M = 0;
							break;
						case 1:
							parent.bop.M = -1;
							parent.r.M = 0;
							break;
						}
						this.RebalanceAfterRemove(parent);
						break;
					case 0:
						this.RotateLeft(parent);
						parent.M = -1;
						parent.bop.M = 1;
						break;
					case 1:
						this.RotateLeft(parent);
						parent.M = 0;
						parent.bop.M = 0;
						this.RebalanceAfterRemove(parent);
						break;
					}
					break;
				}
			}
			else if (parent.r == node)
			{
				switch (parent.M)
				{
				case -1:
					switch (parent.bop.M)
					{
					case -1:
						this.RotateRight(parent);
						parent.M = 0;
						parent.r.M = 0;
						this.RebalanceAfterRemove(parent);
						break;
					case 0:
						this.RotateRight(parent);
						parent.M = 1;
						parent.r.M = -1;
						break;
					case 1:
						int balance = parent.bop.r.M;
						this.RotateLeftRight(parent);
						parent.M = 0;
						switch (balance)
						{
						case -1:
							parent.r.M = 1;
							parent.bop.M = 0;
							break;
						case 0:
							parent.bop.M = 0;
							break;
						case 1:
							parent.r.M = 0;
							parent.bop.M = -1;
							break;
						}
						this.RebalanceAfterRemove(parent);
						break;
					}
					break;
				case 0:
					parent.M = -1;
					break;
				case 1:
					parent.M = 0;
					this.RebalanceAfterRemove(parent);
					break;
				}
			}
		}

		/// <summary>
		/// Callers write M for parent and its new children right after each rotation, reading any
		/// old balance they need beforehand, and keep using parent as the top of the rotated
		/// subtree.
		/// </summary>
		internal void RotateLeft(cNN node)
		{
			cNN cNN = node.r;
			node.i(cNN.r);
			cNN.i(cNN.bop);
			cNN.G(node.bop);
			node.G(cNN);
			H(node, cNN);
		}

		internal void RotateRight(cNN node)
		{
			cNN cNN = node.bop;
			node.G(cNN.bop);
			cNN.G(cNN.r);
			cNN.i(node.r);
			node.i(cNN);
			H(node, cNN);
		}

		internal void RotateRightLeft(cNN node)
		{
			cNN cNN = node.r;
			cNN cNN2 = cNN.bop;
			cNN.G(cNN2.r);
			cNN2.i(cNN2.bop);
			cNN2.G(node.bop);
			node.G(cNN2);
			H(node, cNN2);
		}

		internal void RotateLeftRight(cNN node)
		{
			cNN cNN = node.bop;
			cNN cNN2 = cNN.r;
			cNN.i(cNN2.bop);
			cNN2.G(cNN2.r);
			cNN2.i(node.r);
			node.i(cNN2);
			H(node, cNN2);
		}
	}
}
