using System;
using System.Xml;
using System.Collections;

namespace i
{
	/// <summary>
	/// The base of a binary search tree, ordered by the comparer; M is the left child and w the
	/// right child.
	/// </summary>
	abstract internal class LLk
	{
		private System.Collections.IComparer comparator;
		protected LLc	bso;
		protected int	h;
	
		abstract public void nT( object x );
		abstract public void ne( object x );

		public LLk( System.Collections.IComparer cmp )
		{
			comparator = cmp;
		}

		// Set the tree to empty
		public virtual void J()
		{
			bso = null;
		}
		
		// Is the tree empty
		public virtual bool b()
		{
			return bso == null;
		}

		// The root of the tree
		public virtual LLc e()
		{
			return bso;
		}
		
		public virtual Object i()
		{
			// Returns the smallest value without removing it.
			return (b() ? null : E(bso).y);
		}
		
		public virtual Object p()
		{
			if (b())
				return null;
			
			LLc smallest = E(bso);
			Object value = smallest.y;
			
			nT(value);
			
			return value;
		}
		
		public virtual bool nL( Object value )
		{
			return (nZ(value) != null);
		}

		public virtual int w()
		{
			return h;
		}

		/* Compares two entities under the comparer */
		protected virtual int MR( object object1, object object2 )
		{
			return comparator.Compare(object1, object2);
		}
		
		// Searches for the node holding the value
		protected virtual LLc nZ( Object value )
		{
			LLc node = bso;
			// Two values the comparer treats as equal match the same node, so a search can find an
			// equal value other than the one asked for.
			while (node != null)
			{
				if (MR(value, node.y) < 0)
					node = node.M;
				else if (MR(value, node.y) > 0)
					node = node.w;
				else
					return node;
			}
			return node;
		}

		protected static void o( LLc x, LLc y )
		{
			Object xval = x.y;
			x.y = y.y;
			y.y = xval;
		}
		
		// Find the smallest thing in the tree
		protected virtual LLc E( LLc thingy )
		{
			while (thingy.M != null)
				thingy = thingy.M;
			
			return thingy;
		}
		
		// Find the next biggest thing
		protected virtual LLc r( LLc X )
		{
			if (X.w != null)
				return E(X.w);
			
			LLc Y;
			
			while ((Y = X.J) != null && X == Y.w)
			{
				X = Y;
			}
			
			return Y;
		}
		
		public virtual LY y()
		{
			return r().p();
		}
		
		// Collects the values in order
		public virtual LF r()
		{
			LF list = new LF();
			
			if (e() != null)
			{
				A(e(), list);
			}
			
			return list;
		}
		
		// used for recursive stylee
		private void A( LLc node, LF list )
		{
			if (node.B() != null)
			{
				A(node.B(), list);
			}
			list.Add(node.y);
            if( node.X() != null )
            {
                A( node.X(), list );
            }
		}

		internal static string g<T0>(T0 node, int key, short check) where T0 : XmlNode
		{
			return node.LocalName;
		}
	}
}
