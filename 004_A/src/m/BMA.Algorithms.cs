/*
 * Tree node that records a parent, a child list and a depth; a root has depth 0 and each child is
 * one deeper than the parent passed to its constructor.
 */
namespace M
{

	internal class BSd : BSS
	{
		protected BSd p;
		protected int j;


		public BSd() : this((BSd)null)
		{
		}

		public BSd(BSd parent) : this(parent, (BM)null)
		{
		}

		public BSd(BSd parent, BM children)
		{
			p = parent;
			g = children;
			// Depth is set only here, so calling x later leaves it unchanged unless a(int) is also
			// called.
			if (ix())
			{
				j = 0;
			}
			else
			{
				j = p.j + 1;
			}
		}

		public virtual Bt it()
		{
			if (iw() == true)
			{
				g = new BM();
			}

			return g.w();
		}

		public virtual void a(BM children)
		{
			g = children;
		}

		public virtual int iu()
		{
			return j;
		}

		public virtual void a(int depth)
		{
			j = depth;
		}

		public virtual BSS iv()
		{
			return p;
		}

		public virtual void x(BSd parent)
		{
			p = parent;
		}

		public virtual bool iw()
		{
			// A null list and an empty list both count as having no children.
			if (g == null || g.l == 0)
			{
				return true;
			}

			return false;
		}

		public virtual bool ix()
		{
			if (p == null)
			{
				return true;
			}

			return false;
		}

		public virtual void a(BSd child)
		{
			if (g == null)
			{
				g = new BM();
			}

			g.Add(child);
		}

		public virtual void m()
		{
			// A root has no parent list to detach from.
			if (ix() == false)
			{
				BSd parent = (BSd)iv();
				parent.g.Remove(this);
			}
		}
	}
}
