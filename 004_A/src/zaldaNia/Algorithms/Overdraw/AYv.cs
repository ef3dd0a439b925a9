using zaldaNia.Algorithms.Util;
using zaldaNia.Base;
using zaldaNia.Geometry;
using zaldaNia.Util;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// Base class that holds a set of nodes, a layout algorithm and an overlap
	/// remover.
	/// </summary>
	internal abstract class AYv : AYE
	{
		/// <summary>
		/// The nodes considered by this algorithm. </summary>
		protected jI K;
		/// <summary>
		/// The layout algorithm. </summary>
		protected AYd cba;

		/// <summary>
		/// The overlap remover. </summary>
		protected AYQ N;

		public abstract void vC(AAh graph);

		public virtual jI e()
		{
			// This returns what FA.n makes of the node set, rather than the field K itself.
			return FA.n(K);
		}

		public virtual void vd(jI unassignedNodes)
		{
			// The current set is replaced, not merged with the new nodes.
			K.Clear();
			K.w(unassignedNodes);
		}

		public virtual AYd c()
		{
			return cba;
		}

		public virtual void vL(AYd layout)
		{
			cba = layout;
		}

		public virtual AYQ d()
		{
			return N;
		}

		public virtual void vZ(AYQ overlapRemover)
		{
			N = overlapRemover;
		}


		/// <summary>
		/// This does nothing here; subclasses can override it.
		/// </summary>
		public virtual void gY()
		{
		}

		public AYv()
		{
			K = new jQ();
		}
	}
}
