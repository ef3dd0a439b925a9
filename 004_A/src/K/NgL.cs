/*
 * Keeps an AVL-balanced binary search tree on top of NgI. Its nodes hold a value h, children L and
 * y, parent A, and a balance N equal to right height minus left height. EF inserts and Eu deletes;
 * after either, D (after growth) or G (after shrinkage) walks up the parent chain, updating N and
 * calling the rotations fH, ff, Ez and fO when a node would reach ±2. The rotations rewire
 * children beneath the same top node object and then apply NgI.q to the pair, so the parent's link
 * is never touched. X, v, Ec and O check heights, ordering and containment, while M and Rm print
 * paths and the tree.
 */
using System;
using System.Collections;
using System.IO;
namespace K
{
	/// <summary>
	/// AVL tree (self-balancing one)
	/// </summary>
	internal sealed class NgL : NgI
	{
		public NgL(IComparer comparer):
			base(comparer)
		{
		}
		internal void X()
		{
			// Unless b() holds, runs both checks from the root s: v for heights and balance
			// factors, then Ec for ordering.
			if(!b())
			{
				v(s);
				Ec(s);
			}
		}
		internal void O(NgQ node)
		{
			if(node == null)
				return;
			// Every value reached by walking the subtree must also be found by the base class's Ec
			// lookup.
			if(!base.Ec(node.h))
				throw new Exception("Internal error: containment trouble"+node.h);
			O(node.L);
			O(node.y);
		}
		internal void Ec(NgQ node)
		{
			if(node == null)
				return;
			// Compares each node only with its direct children, then recurses into both.
			if( node.L != null && Rm(node.L.h,node.h) >= 0 )
				throw new InvalidOperationException("Internal error: compare values trouble");
			if( node.y != null && Rm(node.y.h,node.h) <= 0 )
				throw new InvalidOperationException("Internal error: compare values trouble");
			Ec(node.L);
			Ec(node.y);
		}
		internal void M(NgQ node)
		{
			if(node.A==null)
				return;
			// Prints each step from node up to the root, saying whether it was reached from the
			// left or the right child.
			if(node.A.L==node)
				Ngs.I<TextWriter,string>(Nxd.n(215,235),"left up "+node.A,957,1023);
			else
				Nxd.n(550,538).WriteLine("right up "+node.A);
			M(node.A);
		}
		internal void Rm(NgQ node,string indent)
		{
			if(node!=null)
			{
				// Prints one node per line, adding one space of indent per level and tagging
				// non-root nodes [l] or [r] by the side of the parent they hang on.
				if(node==s)
					Nxd.n(735,739).WriteLine(indent+node);
				else
					Nxd.n(608,604).WriteLine(indent+(node.A.L==node?"[l] ":"[r] ")+node);
				Rm(node.L,indent+" ");
				Rm(node.y,indent+" ");
			}
		}
		/// <summary>
		/// Balances the tree checking the tree validity on-the-fly. Throws an exception if tree is unbalanced.
		/// </summary>
		/// <param name="node"></param>
		internal int v(NgQ node)
		{
			// Returns the subtree height (a leaf counts 1) and throws if any N differs from right
			// height minus left height. For example, LD=2 and RD=3 require N=1.
			int LD=0;
			int RD=0;
			if(node.L!=null&&node.y!=null)
			{
				LD=v(node.L);
				RD=v(node.y);
				if(RD-LD==node.N)
					return NII.u(LD,RD,'\u0005',6)+1;
				throw new Exception("Internal error: balance trouble "+LD+" "+RD);
			}
			if(node.y!=null)
			{
				RD=v(node.y);
				// A lone child must be a leaf, and N must point toward it.
				if(RD>1||node.N!=1)
					throw new Exception("Internal error: balance trouble");
				return RD+1;
			}
			if(node.L!=null)
			{
				LD=v(node.L);
				if(LD>1||node.N!=-1)
					throw new Exception("Internal error: balance trouble");
				return LD+1;
			}
			if(node.N==0)
				return 1;
			throw new Exception("Internal error: balance trouble");
		}
		/// <summary>
		/// Inserts a value to the tree using AVL tree balancing algorithm.
		/// </summary>
		/// <param name="value">value to be added</param>
		public override void EF(object value)
		{
			NgQ parent=null;
			NgQ node=s;
			// Descends as in a plain search tree. An equal value overwrites h and returns before
			// A++, so the count grows only for new values.
			while(node!=null)
			{
				parent=node;
				if(Rm(value,node.h)<0)
					node=node.L;
				else if(Rm(value,node.h)>0)
					node=node.y;
				else
				{
					node.h=value;
					return;
				}
			}
			if(parent==null)
				s=new NgQ(value);
			else
			{
				node=new NgQ(value);
				// The chosen side of parent was empty, so its N was 0 or leaned the other way.
				// Leaning the other way becomes 0 with unchanged height; otherwise parent leans
				// and D carries the growth upward.
				if(Rm(value,parent.h)<0)
				{
					parent.O(node);
					if(parent.N==1)
						parent.N=0;
					else
					{
						parent.N=-1;
						D(parent);
					}
				}
				else
				{
					parent.M(node);
					if(parent.N==-1)
						parent.N=0;
					else
					{
						parent.N=1;
						D(parent);
					}
				}
			}
			A++;
		}
		internal void D(NgQ node)
		{
			// Called when node's subtree grew by one and node.N is ±1. A parent leaning away
			// becomes 0 and the walk stops, and a balanced parent leans and the walk continues. A
			// parent already leaning toward node is rotated, which restores the old height, so the
			// walk stops.
			if( node.A == null )
				return;
			NgQ parent=node.A;
			if(parent.L==node)
				switch(parent.N)
				{
					case -1:
						switch(node.N)
						{
							case -1:
								ff(parent);
								parent.N=0;
								parent.y.N=0;
								break;
							case 1:
								// The grandchild's balance must be read before fO moves it,
								// because it decides which outer node ends up leaning.
								int balance=parent.L.y.N;
								fO(parent);
								parent.N=0;
								switch(balance)
								{
									case -1:
										parent.L.N=0;
										parent.y.N=1;
										break;
									case 0:
										parent.L.N=0;
										parent.y.N=0;
										break;
									case 1:
										parent.L.N=-1;
										parent.y.N=0;
										break;
								}
								break;
						}
						break;
					case 0:
						parent.N=-1;
						D(parent);
						break;
					case +1:
						parent.N=0;
						break;
				}
			else if(parent.y==node)
				switch(parent.N)
				{
					case -1:
						parent.N=0;
						break;
					case 0:
						parent.N=1;
						D(parent);
						break;
					case +1:
						switch(node.N)
						{
							case -1:
								int balance=parent.y.L.N;
								Ez(parent);
								parent.N=0;
								switch(balance)
								{
									case -1:
										parent.y.N=1;
										parent.L.N=0;
										break;
									case 0:
										parent.y.N=0;
										parent.L.N=0;
										break;
									case 1:
										parent.y.N=0;
										parent.L.N=-1;
										break;
								}
								break;
							// Inserting 1, 2, 3 reaches here with parent 1 at N=+1 and node 2 at
							// N=+1. fH lifts the middle value, and both end at 0.
							case 1:
								fH(parent);
								parent.N=0;
								parent.L.N=0;
								break;
						}
						break;
				}
		}
		/// <summary>
		/// Deletes the value from the tree.
		/// </summary>
		/// <param name="value">value is deleted from the tree</param>
		public override void Eu(object value)
		{
			NgQ node=Ez(value);
			if(node!=null)
			{
				// A value Ez cannot find leaves both the tree and A unchanged.
				r(node);
				A--;
			}
		}
		internal void r(NgQ node)
		{
			NgQ parent=node.A;
			if(node.L!=null && node.y!=null)
			{
				// With two children, NgI.q is applied to node and the node base.O picks from the
				// right subtree, and that node is removed in its place.
				NgQ successor=base.O(node.y);
				NgI.q(node,successor);
				r(successor);
				return;
			}
			if(node.L==null && node.y==null)
			{
				if(parent==null)
					s=null;
				else
				{
					// G runs while the leaf is still linked, so its side test on the parent still
					// succeeds; the leaf is unlinked afterwards.
					G(node);
					if(node.A.L==node)
						node.A.L=null;
					else
						node.A.y=null;
				}
				return;
			}
			// v requires a lone child to be a leaf, so its value moves up and the child is
			// dropped, leaving a leaf with N 0.
			if(node.L==null)
				node.h=node.y.h;
			else
				node.h=node.L.h;
			node.L=node.y=null;
			node.N=0;
			G(node);
		}
		internal void G(NgQ node)
		{
			// Called when node's subtree shrank by one. A parent leaning toward node becomes 0 and
			// also shrank, so the walk continues. A balanced parent now leans away with unchanged
			// height. A parent leaning away is rotated.
			if(node.A==null)
				return;
			NgQ parent=node.A;
			if(parent.L==node)
				switch(parent.N)
				{
					case -1:
						parent.N=0;
						G(parent);
						break;
					case 0:
						parent.N=1;
						break;
					case +1:
						switch(parent.y.N)
						{
							case -1:
								int balance=parent.y.L.N;
								Ez(parent);
								parent.N=0;
								switch(balance)
								{
									case -1:
										parent.L.N=0;
										parent.y.N=1;
										break;
									case 0:
										parent.y.N=0;
										break;
									case 1:
										parent.L.N=-1;
										parent.y.N=0;
										break;
								}
								G(parent);
								break;
							// With a balanced sibling, one rotation keeps the subtree height, so
							// unlike cases -1 and 1 there is no further G call.
							case 0:
								fH(parent);
								parent.N=-1;
								parent.L.N=1;
								break;
							case 1:
								fH(parent);
								parent.N=0;
								parent.L.N=0;
								G(parent);
								break;
						}
						break;
				}
			else if(parent.y==node)
				switch(parent.N)
				{
					case -1:
						switch(parent.L.N)
						{
							case -1:
								ff(parent);
								parent.N=0;
								parent.y.N=0;
								G(parent);
								break;
							case 0:
								ff(parent);
								parent.N=1;
								parent.y.N=-1;
								break;
							case 1:
								int balance=parent.L.y.N;
								fO(parent);
								parent.N=0;
								switch(balance)
								{
									case -1:
										parent.y.N=1;
										parent.L.N=0;
										break;
									case 0:
										parent.L.N=0;
										break;
									case 1:
										parent.y.N=0;
										parent.L.N=-1;
										break;
								}
								G(parent);
								break;
						}
						break;
					case 0:
						parent.N=-1;
						break;
					case +1:
						parent.N=0;
						G(parent);
						break;
				}
		}
		internal void fH(NgQ node)
		{
			// Left rotation: the right child's subtrees and node's left subtree are rehung so that
			// child sits below node on the left.
			NgQ child=node.y;
			node.M(child.y);child.M(child.L);
			child.O(node.L);node.O(child);
			NgI.q(node,child);
		}
		internal void ff(NgQ node)
		{
			NgQ child=node.L;
			node.O(child.L);child.O(child.y);
			child.M(node.y);node.M(child);
			NgI.q(node,child);
		}
		internal void Ez(NgQ node)
		{
			NgQ child=node.y;
			NgQ grandChild=child.L;
			child.O(grandChild.y);grandChild.M(grandChild.L);
			grandChild.O(node.L);node.O(grandChild);
			NgI.q(node,grandChild);
		}
		internal void fO(NgQ node)
		{
			NgQ child=node.L;
			NgQ grandChild=child.y;
			child.M(grandChild.L);grandChild.O(grandChild.y);
			grandChild.M(node.y);node.M(grandChild);
			NgI.q(node,grandChild);
		}
	}
}
