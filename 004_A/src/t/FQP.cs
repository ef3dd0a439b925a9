/*
 * Keeps values in an AVL search tree ordered by Pw, with bsj as the root and bsk as the count.
 * Each node holds its value in bsl, its lower and higher children in E and U, its parent in K, and
 * in V the right height minus the left height, kept within -1..1. Insertion and removal change the
 * tree locally, then ai or aq walks upward fixing the balance factors, rotating through at, aJ, Ov
 * or aw where a factor would reach 2 or -2. The remaining methods check or print the tree.
 */
using System;
using System.IO;
using System.Collections;

namespace t
{
	internal sealed class FQP : FQO
	{
		public FQP(System.Collections.IComparer comparer) : base(comparer)
		{
		}

		internal void G()
		{
			if (!b())
			{
				N(bsj);
				OB(bsj);
			}
		}

		internal void q(FQe node)
		{
			if (node == null) return;
			if (!OB(node.bsl))
			{
				throw new System.Exception("Internal error: containment trouble" + node.bsl);
			}
			q(node.E);
			q(node.U);
		}

		/// <summary>
		/// Each node is compared only with its direct children. A left child must sort strictly
		/// lower and a right child strictly higher, so an equal value also throws.
		/// </summary>
		internal void OB(FQe node)
		{
			if (node == null) return;
			if (node.E != null)
			{
				if (Pw(node.E.bsl, node.bsl) >= 0)
				{
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
			}
			if (node.U != null)
			{
				if (Pw(node.U.bsl, node.bsl) <= 0)
				{
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
			}
			OB(node.E);
			OB(node.U);
		}


		internal void G(FQe node)
		{
			if (node.K != null)
			{
				if (node.K.E != node)
				{
					System.Console.WriteLine("right up " + node.K);
				}
				else
				{
					System.IO.TextWriter writer = System.Console.Out;
					writer.WriteLine("left up " + node.K);
				}
				G(node.K);
			}
		}


		internal void Pw(FQe node, string indent)
		{
			if (node != null)
			{
				if (node == bsj)
				{
					System.Console.Out.WriteLine(indent + node);
				}
				else
				{
					System.IO.TextWriter writer = System.Console.Out;
					writer.WriteLine(indent + (node.K.E == node ? "[l] " : "[r] ") + node);
				}
				Pw(node.E, indent + " ");
				Pw(node.U, indent + " ");
			}
		}

		/// <summary>
		/// Returns the subtree height, with a leaf counting as 1, and throws unless V equals the
		/// right height minus the left height. A node with a single child must have a leaf there.
		/// </summary>
		internal int N(FQe node)
		{
			int leftHeight = 0;
			int rightHeight = 0;
			if (node.E == null)
			{
				if (node.U == null)
				{
					if (node.V != 0)
					{
						throw new System.Exception("Internal error: balance trouble");
					}
					return 1;
				}
				rightHeight = N(node.U);
				if (rightHeight > 1 || node.V != 1)
				{
					throw new System.Exception("Internal error: balance trouble");
				}
				return rightHeight + 1;
			}
			if (node.U == null)
			{
				leftHeight = N(node.E);
				if (leftHeight > 1 || node.V != -1)
				{
					throw new System.Exception("Internal error: balance trouble");
				}
				return leftHeight + 1;
			}
			leftHeight = N(node.E);
			rightHeight = N(node.U);
			if ((rightHeight - leftHeight) != node.V)
			{
				throw new System.Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
			}
			return System.Math.Max(leftHeight, rightHeight) + 1;
		}

		public override void Ow(object value)
		{
			FQe parent = null;
			FQe current = bsj;
			// The loop descends as a search does. An equal value replaces the stored one and
			// returns, leaving the count and the shape unchanged.
			while (current != null)
			{
				parent = current;
				if (Pw(value, parent.bsl) < 0)
				{
					current = current.E;
				}
				else
				{
					if (Pw(value, current.bsl) > 0)
					{
						current = current.U;
					}
					else
					{
						current.bsl = value;
						return;
					}
				}
			}
			current = new FQe(value);
			if (parent == null)
			{
				bsj = current;
			}
			else
			{
				// The comparison is repeated to learn which side the new leaf went on. If the
				// parent leaned the other way, it is now even and its height is unchanged. If it
				// was even, it now leans, its height grew, and ai carries that growth upward.
				if (Pw(value, parent.bsl) < 0)
				{
					parent.G(current);
					if (parent.V == 1)
					{
						parent.V = 0;
					}
					else
					{
						parent.V = -1;
						ai(parent);
					}
				}
				else
				{
					parent.j(current);
					if (parent.V == -1)
					{
						parent.V = 0;
					}
					else
					{
						parent.V = 1;
						ai(parent);
					}
				}
			}
			bsk++;
		}

		/// <summary>
		/// Called on a node whose subtree just grew by one level. On the left side, a parent at 0
		/// becomes -1 and the walk continues upward, a parent at 1 becomes 0 and the walk stops,
		/// and a parent at -1 would reach -2, so a rotation is made.
		/// </summary>
		internal void ai(FQe node)
		{
			if (node.K == null)
			{
				return;
			}
			FQe parent = node.K;
			int grandChildBalance;
			if (parent.E == node)
			{
				switch (parent.V)
				{
					case 0:
					{
						parent.V = -1;
						ai(parent);
						break;
					}

					case 1:
					{
						parent.V = 0;
						break;
					}

					case -1:
					{
						// A child leaning the same way takes one rotation that leaves both nodes
						// even. A child leaning the opposite way takes a double rotation whose new
						// factors come from the grandchild's old factor; for example, a grandchild
						// at 1 gives left -1 and right 0.
						if (node.V == -1)
						{
							aJ(parent);
							parent.V = 0;
							parent.U.V = 0;
						}
						else if (node.V == 1)
						{
							grandChildBalance = parent.E.U.V;
							aw(parent);
							parent.V = 0;
							switch (grandChildBalance)
							{
								case -1:
								{
									parent.E.V = 0;
									parent.U.V = 1;
									break;
								}
								case 0:
								{
									parent.E.V = 0;
									parent.U.V = 0;
									break;
								}
								case 1:
								{
									parent.E.V = -1;
									parent.U.V = 0;
									break;
								}
							}
						}
						break;
					}
				}
			}
			else if (parent.U == node)
			{
				switch (parent.V)
				{
					case 0:
					{
						parent.V = 1;
						ai(parent);
						break;
					}

					case -1:
					{
						parent.V = 0;
						break;
					}

					case 1:
					{
						if (node.V == 1)
						{
							at(parent);
							parent.V = 0;
							parent.E.V = 0;
						}
						else if (node.V == -1)
						{
							grandChildBalance = parent.U.E.V;
							Ov(parent);
							parent.V = 0;
							switch (grandChildBalance)
							{
								case -1:
								{
									parent.U.V = 1;
									parent.E.V = 0;
									break;
								}
								case 0:
								{
									parent.U.V = 0;
									parent.E.V = 0;
									break;
								}
								case 1:
								{
									parent.U.V = 0;
									parent.E.V = -1;
									break;
								}
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The count drops only when the value was found; removing an absent value changes nothing.
		/// </summary>
		public override void On(object value)
		{
			FQe node = Ov(value);
			if (node != null)
			{
				aa(node);
				bsk--;
			}
		}

		/// <summary>
		/// A node with one child must have a leaf there (see N), so the leaf's value is copied up
		/// and the leaf is dropped. A node with two children is paired through W with the node that
		/// base.G picks from its right subtree, and that second node is removed recursively. Only a
		/// leaf is unlinked directly.
		/// </summary>
		internal void aa(FQe node)
		{
			FQe parent = node.K;
			if (node.E != null || node.U != null)
			{
				if (node.E == null)
				{
					node.bsl = node.U.bsl;
					node.E = node.U = null;
					node.V = 0;
					aq(node);
				}
				else
				{
					if (node.U == null)
					{
						node.bsl = node.E.bsl;
						node.E = node.U = null;
						node.V = 0;
						aq(node);
					}
					else
					{
						FQe successor = base.G(node.U);
						W(node, successor);
						aa(successor);
					}
				}
			}
			else
			{
				if (parent != null)
				{
					// aq runs before the unlink because it decides which side shrank by checking
					// whether the parent's E still refers to this node.
					aq(node);
					if (node.K.E == node)
					{
						node.K.E = null;
					}
					else
					{
						node.K.U = null;
					}
				}
				else
				{
					bsj = null;
				}
			}
		}

		/// <summary>
		/// Called on a node whose subtree just lost a level; it mirrors ai. When the sibling is
		/// even, a single rotation keeps the height, sets the factors to -1 and 1, and stops. The
		/// other rotation cases shorten the subtree, so they continue upward.
		/// </summary>
		internal void aq(FQe node)
		{
			if (node.K == null)
			{
				return;
			}
			FQe parent = node.K;
			int grandChildBalance;
			if (parent.E == node)
			{
				switch (parent.V)
				{
					case -1:
					{
						parent.V = 0;
						aq(parent);
						break;
					}

					case 0:
					{
						parent.V = 1;
						break;
					}

					case 1:
					{
						switch (parent.U.V)
						{
							case 0:
							{
								at(parent);
								parent.V = -1;
								parent.E.V = 1;
								break;
							}
							case 1:
							{
								at(parent);
								parent.V = 0;
								parent.E.V = 0;
								aq(parent);
								break;
							}
							case -1:
							{
								grandChildBalance = parent.U.E.V;
								Ov(parent);
								parent.V = 0;
								switch (grandChildBalance)
								{
									case -1:
									{
										parent.E.V = 0;
										parent.U.V = 1;
										break;
									}
									case 0:
									{
										parent.U.V = 0;
										break;
									}
									case 1:
									{
										parent.E.V = -1;
										parent.U.V = 0;
										break;
									}
								}
								aq(parent);
								break;
							}
						}
						break;
					}
				}
			}
			else if (parent.U == node)
			{
				switch (parent.V)
				{
					case 1:
					{
						parent.V = 0;
						aq(parent);
						break;
					}

					case 0:
					{
						parent.V = -1;
						break;
					}

					case -1:
					{
						switch (parent.E.V)
						{
							case -1:
							{
								aJ(parent);
								parent.V = 0;
								parent.U.V = 0;
								aq(parent);
								break;
							}
							case 0:
							{
								aJ(parent);
								parent.V = 1;
								parent.U.V = -1;
								break;
							}
							case 1:
							{
								grandChildBalance = parent.E.U.V;
								aw(parent);
								parent.V = 0;
								switch (grandChildBalance)
								{
									case -1:
									{
										parent.U.V = 1;
										parent.E.V = 0;
										break;
									}
									case 0:
									{
										parent.E.V = 0;
										break;
									}
									case 1:
									{
										parent.U.V = 0;
										parent.E.V = -1;
										break;
									}
								}
								aq(parent);
								break;
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// A left rotation that leaves the top node object in place, so its own parent link is
		/// untouched. The right child is relinked under it on the left, holding the top's old left
		/// subtree and its own former left subtree, and W is then applied to the pair.
		/// </summary>
		internal void at(FQe node)
		{
			FQe right = node.U;
			node.j(right.U);
			right.j(right.E);
			right.G(node.E);
			node.G(right);
			W(node, right);
		}

		internal void aJ(FQe node)
		{
			FQe left = node.E;
			node.G(left.E);
			left.G(left.U);
			left.j(node.U);
			node.j(left);
			W(node, left);
		}

		/// <summary>
		/// A right-left double rotation done in one relinking. The right child's left child moves
		/// under the top node on the left, taking the top's old left subtree and its own left
		/// subtree, while its right subtree goes to the right child.
		/// </summary>
		internal void Ov(FQe node)
		{
			FQe right = node.U;
			FQe grandChild = right.E;
			right.G(grandChild.U);
			grandChild.j(grandChild.E);
			grandChild.G(node.E);
			node.G(grandChild);
			W(node, grandChild);
		}

		internal void aw(FQe node)
		{
			FQe left = node.E;
			FQe grandChild = left.U;
			left.j(grandChild.E);
			grandChild.G(grandChild.U);
			grandChild.j(node.U);
			node.j(grandChild);
			W(node, grandChild);
		}
	}
}
