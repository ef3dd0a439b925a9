/*
 * Implements a self-balancing binary search tree on top of Ybb, ordering values through sn and
 * keeping in each YbL node a balance value brc. FF requires brc to equal the height of the brb
 * subtree minus the height of the t subtree, staying between -1 and 1. kG inserts by descent and
 * then retraces upward with FR, rotating where a balance would reach ±2. kO finds a node, removes
 * it with Fh and retraces with FP. The rotations FI, FJ, kh and FS relink nodes, and their callers
 * then fix the balances, while A, Y, kE, FF, Fl and sn check or print the structure.
 */
using System;
using System.Collections;

namespace b
{
	internal sealed class YbU : b.Ybb
	{
		public YbU(System.Collections.IComparer comparer) : base(comparer)
		{
		}
		/// <summary>
		/// Runs the height check before the order check; both throw on the first inconsistency, so
		/// returning normally means both passed.
		/// </summary>
		internal void A()
		{
			if (!this.b())
			{
				this.FF(this.q);
				this.kE(this.q);
			}
		}
		internal void Y(b.YbL node)
		{
			if (node != null)
			{
				// The cast selects the base class's kE overload for the stored value, which is a
				// different check from the kE(YbL) overload below.
				if (((b.Ybb)this).kE(node.T))
				{
					this.Y(node.t);
					this.Y(node.brb);
				}
				else
				{
					throw new System.Exception(jO.G<object, object>("Internal error: containment trouble", node.T, '#', 34));
				}
			}
		}
		internal void kE(b.YbL node)
		{
			if (node != null)
			{
				// Each node is compared only with its direct children: the t child must compare
				// below it and the brb child above it.
				if (node.t != null && this.sn(node.t.T, node.T) >= 0)
				{
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
				if (node.brb != null && this.sn(node.brb.T, node.T) <= 0)
				{
					throw new System.InvalidOperationException("Internal error: compare values trouble");
				}
				this.kE(node.t);
				this.kE(node.brb);
			}
		}
		internal void Fl(b.YbL node)
		{
			if (node.bra != null)
			{
				if (node.bra.t == node)
				{
					global::YRp.FSI.T<string, System.IO.TextWriter>(global::Ef.kU.l('Ϛ', 902), jO.G<object, object>("left up ", node.bra, 'ʽ', 700), 'ȴ', 548);
				}
				else
				{
					global::Ef.kU.l('ˊ', 662).WriteLine("right up " + node.bra);
				}
				this.Fl(node.bra);
			}
		}
		internal void sn(b.YbL node, string indent)
		{
			if (node != null)
			{
				if (node == this.q)
				{
					global::Ef.kU.l('Ư', 499).WriteLine(jO.G<object, object>(indent, node, 'ȝ', 540));
				}
				else
				{
					System.IO.TextWriter writer = global::Ef.kU.l('ɯ', 563);
					// Tags a node by which child slot of its parent it occupies; the node held in
					// q is printed without a tag.
					string side = node.bra.t == node ? "[l] " : "[r] ";
					writer.WriteLine(indent + side + node);
				}
				this.sn(node.t, za.D<string, string>(indent, " ", 17, ')'));
				this.sn(node.brb, za.D<string, string>(indent, " ", 369, 'ŉ'));
			}
		}
		internal int FF(b.YbL node)
		{
			int leftHeight = 0;
			int rightHeight = 0;
			// Returns the subtree height while checking every brc. Example: a leaf with brc 0
			// gives 1, and a node whose only child is a leaf in brb must have brc 1 and gives 2;
			// any other combination throws.
			if (node.t == null && node.brb == null)
			{
				if (node.brc == 0)
				{
					return 1;
				}
			}
			else
			{
				if (node.t == null)
				{
					rightHeight = this.FF(node.brb);
					// With one child missing, the other subtree may be at most one level high, or
					// the height difference would exceed one.
					if (rightHeight > 1)
					{
						throw new System.Exception("Internal error: balance trouble");
					}
					if (node.brc == 1)
					{
						return rightHeight + 1;
					}
				}
				else
				{
					if (node.brb == null)
					{
						leftHeight = this.FF(node.t);
						if (leftHeight > 1)
						{
							throw new System.Exception("Internal error: balance trouble");
						}
						if (node.brc == -1)
						{
							return leftHeight + 1;
						}
					}
					else
					{
						leftHeight = this.FF(node.t);
						rightHeight = this.FF(node.brb);
						// With two children, the stored balance must equal the exact height
						// difference; for example, heights 1 and 2 require brc 1.
						if (rightHeight - leftHeight != node.brc)
						{
							throw new System.Exception(EY.t(new object[]
							{
								"Internal error: balance trouble ",
								leftHeight,
								" ",
								rightHeight
							}, 337, 366));
						}
						return YCa.U(leftHeight, rightHeight, '8', 25) + 1;
					}
				}
			}
			throw new System.Exception("Internal error: balance trouble");
		}
		public override void kG(object value)
		{
			b.YbL parent = null;
			b.YbL current = this.q;
			if (current == null)
			{
				this.q = new b.YbL(value);
			}
			else
			{
				while (current != null)
				{
					parent = current;
					// Equal values compare both >= 0 and <= 0. In that case the stored value is
					// replaced and the method returns before bqz is incremented, so a duplicate
					// does not raise the count.
					if (this.sn(value, current.T) >= 0)
					{
						if (this.sn(value, current.T) <= 0)
						{
							current.T = value;
							return;
						}
						current = current.brb;
					}
					else
					{
						current = current.t;
					}
				}
				current = new b.YbL(value);
				// The new node goes on the side chosen by the same comparison used during the
				// descent.
				if (this.sn(value, parent.T) >= 0)
				{
					parent.u(current);
					// If the parent leaned the other way, it is now balanced with unchanged
					// height, so retracing stops. Otherwise it now leans toward the new node and
					// FR carries the growth upward.
					if (parent.brc == -1)
					{
						parent.brc = 0;
					}
					else
					{
						parent.brc = 1;
						this.FR(parent);
					}
				}
				else
				{
					parent.H(current);
					if (parent.brc == 1)
					{
						parent.brc = 0;
					}
					else
					{
						parent.brc = -1;
						this.FR(parent);
					}
				}
			}
			this.bqz++;
		}
		internal void FR(b.YbL node)
		{
			if (node.bra == null)
			{
				return;
			}
			b.YbL parent = node.bra;
			// Runs after node's subtree grew by one level. A parent leaning away becomes balanced
			// and stops the retrace, and a balanced parent starts leaning and passes the growth
			// upward. A parent already leaning toward node would reach ±2 and is rotated.
			if (parent.t == node)
			{
				switch (parent.brc)
				{
				case 1:
					parent.brc = 0;
					return;
				case 0:
					parent.brc = -1;
					this.FR(parent);
					return;
				case -1:
					// A lean in the same direction needs a single rotation (FJ), while an opposite
					// lean needs a double rotation (FS). After FS, the child balances depend on
					// the inner grandchild's balance, which is read before rotating.
					if (node.brc == -1)
					{
						this.FJ(parent);
						parent.brc = 0;
						parent.brb.brc = 0;
					}
					else if (node.brc == 1)
					{
						int grandChildBalance = parent.t.brb.brc;
						this.FS(parent);
						parent.brc = 0;
						// Example: if the inner grandchild had brc 1, the t child ends with -1,
						// the brb child with 0, and parent, now the subtree top, with 0.
						switch (grandChildBalance)
						{
						case -1:
							parent.t.brc = 0;
							parent.brb.brc = 1;
							break;
						case 0:
							parent.t.brc = 0;
							parent.brb.brc = 0;
							break;
						case 1:
							parent.t.brc = -1;
							parent.brb.brc = 0;
							break;
						}
					}
					return;
				}
			}
			else
			{
				if (parent.brb == node)
				{
					switch (parent.brc)
					{
					case -1:
						parent.brc = 0;
						return;
					case 0:
						parent.brc = 1;
						this.FR(parent);
						return;
					case 1:
						if (node.brc == 1)
						{
							this.FI(parent);
							parent.brc = 0;
							parent.t.brc = 0;
						}
						else if (node.brc == -1)
						{
							int grandChildBalance = parent.brb.t.brc;
							this.kh(parent);
							parent.brc = 0;
							switch (grandChildBalance)
							{
							case -1:
								parent.brb.brc = 1;
								parent.t.brc = 0;
								break;
							case 0:
								parent.brb.brc = 0;
								parent.t.brc = 0;
								break;
							case 1:
								parent.brb.brc = 0;
								parent.t.brc = -1;
								break;
							}
						}
						return;
					}
				}
			}
		}
		/// <summary>
		/// The count drops only when a node is found for the value.
		/// </summary>
		public override void kO(object value)
		{
			b.YbL node = this.kh(value);
			if (node != null)
			{
				this.Fh(node);
				this.bqz--;
			}
		}
		internal void Fh(b.YbL node)
		{
			b.YbL parent = node.bra;
			// A leaf is retraced with FP while still linked, because FP reads node.bra and which
			// child slot node occupies; it is unlinked only afterwards.
			if (node.t == null && node.brb == null)
			{
				if (parent == null)
				{
					this.q = null;
					return;
				}
				this.FP(node);
				if (node.bra.t == node)
				{
					node.bra.t = null;
					return;
				}
				node.bra.brb = null;
				return;
			}
			// With two children, node exchanges through Ybb.X with the node that H returns for the
			// brb subtree, and the deletion then recurses on that node.
			if (node.t != null && node.brb != null)
			{
				b.YbL successor = this.H(node.brb);
				b.Ybb.X(node, successor);
				this.Fh(successor);
				return;
			}
			// With exactly one child, which FF's rule limits to a single leaf, the child's value
			// is copied up and node becomes the leaf, so the height loss is retraced from node
			// itself.
			if (node.t == null)
			{
				node.T = node.brb.T;
			}
			else
			{
				node.T = node.t.T;
			}
			node.t = (node.brb = null);
			node.brc = 0;
			this.FP(node);
		}
		internal void FP(b.YbL node)
		{
			if (node.bra == null)
			{
				return;
			}
			b.YbL parent = node.bra;
			// Runs after node's side lost one level of height. A parent leaning toward node
			// becomes balanced and shrinks, so retracing continues, while a balanced parent just
			// leans the other way and stops. A parent leaning away would reach ±2 and is rotated.
			if (parent.t == node)
			{
				switch (parent.brc)
				{
				case -1:
					parent.brc = 0;
					this.FP(parent);
					return;
				case 0:
					parent.brc = 1;
					return;
				case 1:
					switch (parent.brb.brc)
					{
					case -1:
					{
						int grandChildBalance = parent.brb.t.brc;
						this.kh(parent);
						parent.brc = 0;
						switch (grandChildBalance)
						{
						case -1:
							parent.t.brc = 0;
							parent.brb.brc = 1;
							break;
						case 0:
							parent.brb.brc = 0;
							break;
						case 1:
							parent.t.brc = -1;
							parent.brb.brc = 0;
							break;
						}
						this.FP(parent);
						return;
					}
					// When the sibling was balanced, a single rotation leaves the subtree's height
					// unchanged, so retracing stops. In the other cases the height drops and FP
					// continues from parent.
					case 0:
						this.FI(parent);
						parent.brc = -1;
						parent.t.brc = 1;
						return;
					case 1:
						this.FI(parent);
						parent.brc = 0;
						parent.t.brc = 0;
						this.FP(parent);
						return;
					}
					return;
				}
				return;
			}
			if (parent.brb == node)
			{
				switch (parent.brc)
				{
				case 1:
					parent.brc = 0;
					this.FP(parent);
					return;
				case 0:
					parent.brc = -1;
					return;
				case -1:
					switch (parent.t.brc)
					{
					case -1:
						this.FJ(parent);
						parent.brc = 0;
						parent.brb.brc = 0;
						this.FP(parent);
						return;
					case 0:
						this.FJ(parent);
						parent.brc = 1;
						parent.brb.brc = -1;
						return;
					case 1:
					{
						int grandChildBalance = parent.t.brb.brc;
						this.FS(parent);
						parent.brc = 0;
						switch (grandChildBalance)
						{
						case -1:
							parent.brb.brc = 1;
							parent.t.brc = 0;
							break;
						case 0:
							parent.t.brc = 0;
							break;
						case 1:
							parent.brb.brc = 0;
							parent.t.brc = -1;
							break;
						}
						this.FP(parent);
						return;
					}
					}
					return;
				}
			}
		}
		internal void FI(b.YbL node)
		{
			// After any of the four rotations, callers read and write brc on node and on its
			// children as the new subtree top. Changing how these methods relink nodes or call
			// Ybb.X breaks the balance updates in FR and FP.
			b.YbL right = node.brb;
			node.u(right.brb);
			right.u(right.t);
			right.H(node.t);
			node.H(right);
			b.Ybb.X(node, right);
		}
		internal void FJ(b.YbL node)
		{
			b.YbL left = node.t;
			node.H(left.t);
			left.H(left.brb);
			left.u(node.brb);
			node.u(left);
			b.Ybb.X(node, left);
		}
		internal void kh(b.YbL node)
		{
			b.YbL right = node.brb;
			b.YbL rightLeft = right.t;
			right.H(rightLeft.brb);
			rightLeft.u(rightLeft.t);
			rightLeft.H(node.t);
			node.H(rightLeft);
			b.Ybb.X(node, rightLeft);
		}
		internal void FS(b.YbL node)
		{
			b.YbL left = node.t;
			b.YbL leftRight = left.brb;
			left.u(leftRight.t);
			leftRight.H(leftRight.brb);
			leftRight.u(node.brb);
			node.u(leftRight);
			b.Ybb.X(node, leftRight);
		}
	}
}
