/*
 * Binary tree node holding element o, with parent S, left child w and right child P; E and Q set a
 * child and point that child's S back to this node.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// 
	/// // A node of the binary tree.
	/// 
	internal sealed class DLy
	{
		internal DLy S;

		internal DLy w;

		internal DLy P;

		internal object o;

		internal sbyte cci;

		public DLy(object value)
		{
			o = value;
		}

		internal void E(DLy child)
		{
			w = child;
			if (child != null)
			{
				child.S = this;
			}
		}

		internal void Q(DLy child)
		{
			P = child;
			if (child != null)
			{
				child.S = this;
			}
		}

		public DLy B()
		{
			return w;
		}

		public DLy g()
		{
			return P;
		}

		public override string ToString()
		{
			return Kw.BL.F<object>(o, 971, 942) + " / " + cci;
		}
	}
}
