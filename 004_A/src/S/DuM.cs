/*
 * Wraps a tree node held in Q and answers structural queries by passing them to that node, then
 * maps any nodes it gets back to their wrappers through the DuO held in clj. Both a(Duu) and
 * a(DuO) must be called before it(), iv() or reading children, because those calls use Q and clj.
 */
namespace S
{
	internal abstract class DuM : DRb
	{
		protected Duu Q;
		protected DuO clj;
		public DuM()
		{
		}
		public virtual Duu c()
		{
			return Q;
		}
		public virtual void a(Duu node)
		{
			Q = node;
		}
		public virtual DuO b()
		{
			return clj;
		}
		public virtual void a(DuO tree)
		{
			clj = tree;
		}
		public virtual Df it()
		{
			Df children = Q.it();
			return new DuM.NHy(this, children);
		}
		public virtual int iu()
		{
			return Q.iu();
		}
		public virtual DRb iv()
		{
			Duu parent = (Duu) Q.iv();
			// The parent node is looked up in the owner's value map, so callers get the wrapper
			// stored for that parent rather than the raw node.
			return (DRb) clj.yh(parent);
		}
		public virtual bool iw()
		{
			return Q.iw();
		}
		public virtual bool ix()
		{
			return Q.ix();
		}
		internal sealed class NHy : Df
		{
			internal Df Q;
			private readonly DuM owner;
			public NHy(DuM owner, Df inner)
			{
				this.owner = owner;
				Q = inner;
			}
			public void h()
			{
				Q.h();
			}
			public bool Ok
			{
				get
				{
					return Q.L;
				}
			}
			public void C()
			{
				Q.C();
			}
			public int Size
			{
				get
				{
					return Q.D;
				}
			}
			public void y()
			{
				Q.y();
			}
			public void G()
			{
				Q.G();
			}
			public object Current
			{
				get
				{
					// Each child is turned into its stored wrapper when it is read, so enumeration
					// yields the same kind of objects as iv().
					Duu node = (Duu) Q.N;
					return owner.clj.yh(node);
				}
			}
		}
	}
}
