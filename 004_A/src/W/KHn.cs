/*
 * Abstract base that keeps a node list y and two replaceable parts, l and ccl, behind virtual
 * accessors. Subclasses implement VU and may override the empty YG.
 */
namespace W
{
	abstract internal class KHn : KHf
	{
		protected sl y;
		protected KHX l;
		protected KHM ccl;

		public abstract void VU(Kis layout);

		public virtual sl e()
		{
			return cQ.K(y);
		}

		public virtual void VC(sl nodes)
		{
			// The list is cleared before W receives nodes, so no earlier entry stays.
			y.Clear();
			y.W(nodes);
		}

		public virtual KHX c()
		{
			return l;
		}

		public virtual void Vf(KHX value)
		{
			l = value;
		}

		public virtual KHM d()
		{
			return ccl;
		}

		public virtual void VZ(KHM value)
		{
			ccl = value;
		}

		public virtual void YG()
		{
		}

		public KHn()
		{
				y = new su();
		}
	}
}
