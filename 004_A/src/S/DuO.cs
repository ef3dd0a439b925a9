/*
 * Pairs each node of a source tree with a value made by a factory and keeps the pairs in the
 * values map. yh(Dub) walks the source tree with an NHE visitor. Any value that is a DuM is bound
 * to its node and to this DuO, so it can find its children and parent. gy() and yh(Duu) then read
 * from the map.
 */
namespace S
{
	internal sealed class DuO : DuK
	{
		protected Duz Q;
		private KP values;
		public DuO(Duz source)
		{
			Q = source;
			values = new Ks();
		}
		public void E()
		{
			values.OT();
		}
		public Duz b()
		{
			return Q;
		}
		public DRb gy()
		{
			Duu root = (Duu) Q.gy();
			return (DRb) yh(root);
		}
		public void yh(Dub factory)
		{
			Due.D(new DuO.NHE(this, factory), Q);
		}
		public void L(Duu node, object value)
		{
			values.N(node, value);
		}
		public object yh(Duu node)
		{
			return values.Ox(node);
		}
		protected sealed class NHE : DRI
		{
			private Dub factory;
			private readonly DuO owner;
			public NHE(DuO owner, Dub factory)
			{
				this.owner = owner;
				this.factory = factory;
			}
			public void Cm(DRb treeNode)
			{
				Duu node = (Duu) treeNode;
				object value = factory.gx();
				owner.L(node, value);
				if (value is DuM)
				{
					((DuM) value).a(node);
					((DuM) value).a(owner);
				}
			}
		}
	}
}
