using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace p
{
	/// <summary>
	/// AVL-style tree over an IComparer: each node keeps a balance h of right height minus left
	/// height, always in -1..1.
	/// </summary>
	internal sealed class LLA:LLr
	{
		public LLA(IComparer comparer) : base(comparer)
		{
		}
		
		//	 test validity of tree 
		internal void  GE()
		{
			// Runs both structural checks only when b() is false; both throw on the first
			// violation found.
			if (!b())
			{
				F(K);
				fE(K);
			}
		}
		
		//	 recursively test if every stored value can be found in the tree 
		internal void  T(LLS node_Renamed)
		{
			if (node_Renamed == null)
				return ;
			
			// Every stored value must be found again by the base lookup; a miss means ordering and
			// structure disagree.
			if (!((LLr) this).fE(node_Renamed.u))
				throw new System.Exception("Internal error: containment trouble" + node_Renamed.u);
			
			T(node_Renamed.bwh);
			T(node_Renamed.D);
		}
		
		
		
		//	 recursively test if every child is in the right position relative to its parent and if the values are stored in order. 
		internal void  fE(LLS node_Renamed)
		{
			if (node_Renamed == null)
				return ;
			
			// Strict ordering: a left child must compare below its parent and a right child above,
			// so equal values never sit in two nodes.
			if (node_Renamed.bwh != null && cO(node_Renamed.bwh.u, node_Renamed.u) >= 0)
				throw new System.InvalidOperationException("Internal error: compare values trouble");
			if (node_Renamed.D != null && cO(node_Renamed.D.u, node_Renamed.u) <= 0)
				throw new System.InvalidOperationException("Internal error: compare values trouble");
			
			fE(node_Renamed.bwh);
			fE(node_Renamed.D);
		}
		
		
		internal void  U(LLS node_Renamed)
		{
			if (node_Renamed.V == null)
				return ;
			
			
			if (node_Renamed.V.bwh == node_Renamed)
			{
				Console.Out.WriteLine("left up " + node_Renamed.V);
			}
			else
			{
				Console.Out.WriteLine("right up " + node_Renamed.V);
			}
			U(node_Renamed.V);
		}
		
		
		/// <summary>
		/// Prints the subtree indented one space per level, tagging each non-root node [l] or [r]
		/// by which child slot it fills.
		/// </summary>
		internal void  cO(LLS node_Renamed, System.String tag)
		{
			if (node_Renamed != null)
			{
				if (node_Renamed == K)
					Console.Out.WriteLine(tag + node_Renamed);
				else
					Console.Out.WriteLine(string.Concat(tag, (node_Renamed.V.bwh == node_Renamed?"[l] ":"[r] "), node_Renamed));
				this.cO(node_Renamed.bwh, tag + " ");
				this.cO(node_Renamed.D, tag + " ");
			}
		}
		
		// determine the height at the node and check its balance (right height - left height)	 
		internal int F(LLS node_Renamed)
		{
			int lh = 0;
			int rh = 0;
			
			
			// A leaf must have balance 0 and height 1; a node with a single child may only have a
			// leaf there, so its balance is forced to +1 or -1.
			if (node_Renamed.bwh == null && node_Renamed.D == null)
			{
				if (node_Renamed.h == 0)
					return 1;
				throw new System.Exception("Internal error: balance trouble");
			}
			else if (node_Renamed.bwh == null)
			{
				rh = F(node_Renamed.D);
				if (rh > 1)
					throw new System.Exception("Internal error: balance trouble");
				if (node_Renamed.h != 1)
					throw new System.Exception("Internal error: balance trouble");
				return rh + 1;
			}
			else if (node_Renamed.D == null)
			{
				lh = F(node_Renamed.bwh);
				if (lh > 1)
					throw new System.Exception("Internal error: balance trouble");
				if (node_Renamed.h != - 1)
					throw new System.Exception("Internal error: balance trouble");
				return lh + 1;
			}
			
			// non-trivial children: get left and right node_Renamed heights recursively
			lh = F(node_Renamed.bwh);
			rh = F(node_Renamed.D);
			// if balance is wrong, fail
			if ((rh - lh) != node_Renamed.h)
				throw new System.Exception("Internal error: balance trouble " + lh + " " + rh);
			
			// Example: children of heights 2 and 3 give this node height 4 and require h = 1.
			return System.Math.Max(lh, rh) + 1;
		}


        /// <summary>
        /// Inserts a key; an equal key overwrites the stored value in place and returns, yet the
        /// count still rises below.
        /// </summary>
        public override void fv(object key)
		{
			LLS t_, p_;
			if (K != null)
			{
				
				p_ = null;
				t_ = K;
				while (t_ != null)
				{
					p_ = t_;
					if (cO(key, p_.u) < 0)
						t_ = t_.bwh;
					else if (cO(key, t_.u) > 0)
						t_ = t_.D;
					else
					{
						p_.u = key;
						return ;
					}
				}
				
				t_ = new LLS(key);
				// Keys equal to the parent never reach here, so >= 0 only sends larger keys to the
				// right.
				if (cO(key, p_.u) >= 0)
				{
					p_.l(t_);
					
					// retrace tree
					if (p_.h == - 1)
					{
						p_.h = 0;
					}
					else
					{
						p_.h = 1;
						this.LT(p_);
					}
				}
				else
				{
					p_.p(t_);
					
					// retrace tree
					if (p_.h == 1)
					{
						p_.h = 0;
					}
					else
					{
						p_.h = -1;
						this.LT(p_);
					}
				}
			}
			else
			{
				// create infrastructure
				K = new LLS(key);
			}
			bwg++;
		}
		
		
		/// <summary>
		/// Walks up after an insert grew this subtree by one; stops once a parent absorbs the
		/// growth or a rotation restores its old height.
		/// </summary>
		internal void  LT(LLS node_Renamed)
		{
			//	 case 1:  retrace not necessary 
			if (node_Renamed.V == null)
				return ;
			
			LLS parent_Renamed = node_Renamed.V;
			
			// case 2:  left child
			if (parent_Renamed.bwh == node_Renamed)
			{
				sbyte switchVariable = parent_Renamed.h;
				switch (switchVariable)
				{
					
					
					case 0: 
						parent_Renamed.h = - 1;
						this.LT(parent_Renamed);
						return ;
					
					case 1: 
						parent_Renamed.h = 0;
						return ;
					
					case - 1: 
						// Left-left case: a single right rotation leaves both nodes level.
						// Left-right case: a double rotation, after which the former grandchild's
						// balance decides the two new children's balances.
						if (node_Renamed.h == - 1)
						{
							this.LS(parent_Renamed);
							parent_Renamed.h = 0;
							parent_Renamed.D.h = 0;
						}
						else if (node_Renamed.h == 1)
						{
							// Read before the rotation moves this grandchild into the parent slot.
							int grandchildBalance = parent_Renamed.bwh.D.h;
							this.LA(parent_Renamed);
							parent_Renamed.h = 0;
							
							switch (grandchildBalance)
							{
								
								
								case - 1: 
									parent_Renamed.bwh.h = 0;
									parent_Renamed.D.h = 1;
									break;
								
								case 0: 
									parent_Renamed.bwh.h = 0;
									parent_Renamed.D.h = 0;
									break;
								
								case 1: 
									parent_Renamed.bwh.h = - 1;
									parent_Renamed.D.h = 0;
									break;
							}
						}
						return ;
					
					default: 
						return ;
					
				}
			}
			// case 3:  right child
			else if (parent_Renamed.D == node_Renamed)
			{
				sbyte switchVariable = parent_Renamed.h;
                
				switch (switchVariable)
				{
					
					
					case 0: 
						parent_Renamed.h = 1;
						this.LT(parent_Renamed);
						return ;
					
					case - 1: 
						parent_Renamed.h = 0;
						return ;
					
					case 1: 
						if (node_Renamed.h == 1)
						{
							this.Li(parent_Renamed);
							parent_Renamed.h = 0;
							parent_Renamed.bwh.h = 0;
						}
						else if (node_Renamed.h == - 1)
						{
							int grandchildBalance = parent_Renamed.D.bwh.h;
							fy(parent_Renamed);
							parent_Renamed.h = 0;
							
							switch (grandchildBalance)
							{
								
								
								case 0: 
									parent_Renamed.D.h = 0;
									parent_Renamed.bwh.h = 0;
									break;
								
								case 1: 
									parent_Renamed.D.h = 0;
									parent_Renamed.bwh.h = - 1;
									break;
								
								case - 1: 
									parent_Renamed.D.h = 1;
									parent_Renamed.bwh.h = 0;
									break;
							}
						}
						return ;

                    default:
                        return;
					
				}
			}
		}
		
		
		
		/// <summary>
		/// Removes the node holding key if one is found; the count drops only when a node was
		/// found.
		/// </summary>
		public override void  ft(object key)
		{
			LLS t;
			
			t = fy(key);
			if (t != null)
			{
				Lg(t);
				bwg--;
			}
		}
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  206
		// 
		internal void  Lg(LLS node_Renamed)
		{
			LLS parent_Renamed = node_Renamed.V;	// pointer to parent node 
			
			
			// case 1:  node to be deleted has 0 or 1 children
			if ((node_Renamed.bwh == null) || (node_Renamed.bwh != null && node_Renamed.D == null) || (node_Renamed.D != null && node_Renamed.bwh == null))
			{
				// delete node 
				if (node_Renamed.bwh == null && node_Renamed.D == null)
				{
					if (parent_Renamed == null)
						K = null;
					else
					{
						// retrace balance before the leaf is unlinked
						this.Lk(node_Renamed);
						if (node_Renamed.V.bwh == node_Renamed)
							node_Renamed.V.bwh = null;
						else
							node_Renamed.V.D = null;
					}
				}
				else if (node_Renamed.bwh == null)
				{
					// With one child, that child is a leaf under the balance rule, so its value is
					// pulled up and this node becomes a leaf.
					node_Renamed.u = node_Renamed.D.u;
					
					node_Renamed.bwh = node_Renamed.D = null;
					node_Renamed.h = 0;
					// retrace balance		 
					this.Lk(node_Renamed);
				}
				else
				{
					node_Renamed.u = node_Renamed.bwh.u;
					
					node_Renamed.bwh = node_Renamed.D = null;
					node_Renamed.h = 0;
					// retrace balance		 
					this.Lk(node_Renamed);
				}
			}
			//	 case 2: node to be deleted has two children 
			// delete node by promoting immediate successor
			// i.e., push down node one level 
			else
			{
				LLS q_;
				
				
				// p on the right subtree yields the in-order successor; R swaps its contents with
				// this node, so the successor's node, which has no left child, is the one removed.
				q_ = this.p(node_Renamed.D);
				LLr.R(node_Renamed, q_);
				this.Lg(q_);
			}
		}
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  206
		internal void  Lk(LLS node_Renamed)
		{
			//	 case 1:  retrace not necessary 
			if (node_Renamed.V == null)
				return ;
			
			LLS parent_Renamed = node_Renamed.V;
			
			// case 2:  left child
			if (parent_Renamed.bwh == node_Renamed)
			{
				sbyte switchVariable = parent_Renamed.h;
				switch (switchVariable)
				{
					
					
					case - 1: 
						parent_Renamed.h = 0;
						this.Lk(parent_Renamed);
						return ;
					
					case 0: 
						parent_Renamed.h = 1;
						return ;
					
					case 1: 
						// A sibling of balance 0 lets a single rotation keep the subtree height,
						// so retracing stops here; the other two cases shrink it and continue
						// upward.
						if (parent_Renamed.D.h == 0)
						{
							this.Li(parent_Renamed);
							parent_Renamed.h = -1;
							parent_Renamed.bwh.h = 1;
						}
						else if (parent_Renamed.D.h == 1)
						{
							this.Li(parent_Renamed);
							parent_Renamed.h = 0;
							parent_Renamed.bwh.h = 0;
							this.Lk(parent_Renamed);
						}
						else if (parent_Renamed.D.h == -1)
						{
							// Read before the double rotation relocates this grandchild.
							int grandchildBalance = parent_Renamed.D.bwh.h;
							fy(parent_Renamed);
							parent_Renamed.h = 0;
							
							switch (grandchildBalance)
							{
								
								
								case - 1: 
									parent_Renamed.bwh.h = 0;
									parent_Renamed.D.h = 1;
									break;
								
								case 0: 
									parent_Renamed.D.h = 0;
									break;
								
								case 1: 
									parent_Renamed.bwh.h = -1;
									parent_Renamed.D.h = 0;
									break;
							}
							this.Lk(parent_Renamed);
						}
						return ;
					
					
					default: 
						return ;
					
				}
			}
			
			// case 3:  right child 
			else if (parent_Renamed.D == node_Renamed)
			{
				sbyte switchVariable = parent_Renamed.h;
				
				switch (switchVariable)
				{
					
					
					case 0: 
						parent_Renamed.h = - 1;
						return ;
					
					case 1: 
						parent_Renamed.h = 0;
						this.Lk(parent_Renamed);
						return ;
					
					case - 1: 
						if (parent_Renamed.bwh.h == 0)
						{
							this.LS(parent_Renamed);
							parent_Renamed.h = 1;
							parent_Renamed.D.h = -1;
						}
						else if (parent_Renamed.bwh.h == - 1)
						{
							this.LS(parent_Renamed);
							parent_Renamed.h = 0;
							parent_Renamed.D.h = 0;
							this.Lk(parent_Renamed);
						}
						else if (parent_Renamed.bwh.h == 1)
						{
							int grandchildBalance = parent_Renamed.bwh.D.h;
							this.LA(parent_Renamed);
							parent_Renamed.h = 0;
							
							switch (grandchildBalance)
							{
								
								
								case - 1: 
									parent_Renamed.D.h = 1;
									parent_Renamed.bwh.h = 0;
									break;
								
								case 0: 
									parent_Renamed.bwh.h = 0;
									break;
								
								case 1: 
									parent_Renamed.D.h = 0;
									parent_Renamed.bwh.h = -1;
									break;
							}
							this.Lk(parent_Renamed);
						}
						return ;
					
					
					default: 
						return ;
					
				}
			}
		}
		
		
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  209 
		internal void  Li(LLS node_Renamed)
		{
			LLS q;
			
			q = node_Renamed.D; // right child of node_Renamed
			
			node_Renamed.l(q.D);
			q.l(q.bwh);
			q.p(node_Renamed.bwh);
			node_Renamed.p(q);
			
			LLr.R(node_Renamed, q);
		}
		
		
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  209
		internal void  LS(LLS node_Renamed)
		{
			LLS p;
			
			p = node_Renamed.bwh; // left child of node_Renamed
			
			node_Renamed.p(p.bwh);
			p.p(p.D);
			p.l(node_Renamed.D);
			node_Renamed.l(p);
			
			LLr.R(node_Renamed, p);
		}
		
		
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  210
		internal void  fy(LLS node_Renamed)
		{
			LLS p;
			LLS r;
			
			r = node_Renamed.D;
			p = r.bwh;
			
			r.p(p.D);
			p.l(p.bwh);
			p.p(node_Renamed.bwh);
			node_Renamed.p(p);
			
			LLr.R(node_Renamed, p);
		}
		
		
		// Foundations of Data Structures, by Ellis Horowitz and Sartaj Sahni
		// computer science press, 1987  210
		internal void  LA(LLS node_Renamed)
		{
			LLS p;
			LLS r;
			
			p = node_Renamed.bwh;
			r = p.D;
			
			p.l(r.bwh);
			r.p(r.D);
			r.l(node_Renamed.D);
			node_Renamed.l(r);
			
			LLr.R(node_Renamed, r);
		}
	}
}
