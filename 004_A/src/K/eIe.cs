/*
 * Tree node used by eII and eIB, holding a key, parent and child links, and a balance byte.
 * setLeft and setRight also point a non-null child's Parent back to this node.
 */
using System;

namespace K
{
    using String = System.String;

    using Std = Uh.Std;

    internal sealed class eIe
	{
		internal eIe Parent;
		internal eIe m_left;
		internal eIe m_right;
		internal object m_key;
		internal sbyte m_balance;

		public eIe(object key)
		{
			m_key = key;
		}

		internal void setLeft(eIe n)
		{
			m_left = n;
			if (n != null)
				n.Parent = this;
		}

		internal void setRight(eIe n)
		{
			m_right = n;
			if (n != null)
				n.Parent = this;
		}

        public eIe getLeft()
        {
            return m_left;
        }

        public eIe getRight()
        {
            return m_right;
        }

		public override String ToString()
		{
			return Std.asString(m_key) + " / " + m_balance;
		}
	}
}
